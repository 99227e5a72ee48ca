/*
 * Turns on a hurt child for _steamDuration when hacked, then keeps InUse set for a further
 * _cooldown, so Hack is ignored until both waits pass.
 */
using UnityEngine;

public class CoffeeMachine : Hackable
{
    [Header("Coffee Machine Bits")]
    [SerializeField] private GameObject _hurtChild = null;
    [SerializeField] private float _steamDuration = 3.0f;
    [SerializeField] private float _cooldown = 5.0f;

    private void Start()
    {
        _hurtChild.SetActive(false);
    }

    public override void Hack()
    {
        if (InUse) return;
        base.Hack();
        Steam();
    }

    [ContextMenu("Steam")]
    public void Steam()
    {
        // Unlike Hack, Steam does not check InUse, so the context menu can start it directly.
        StartCoroutine(SteamCo());
    }

    private System.Collections.IEnumerator SteamCo()
    {
        InUse = true;
        _hurtChild.SetActive(true);

        DisableAfterUsageMax();
        yield return new WaitForSeconds(_steamDuration);
        _hurtChild.SetActive(false);

        // With the defaults, one cycle locks the machine for 3 + 5 = 8 seconds.
        yield return new WaitForSeconds(_cooldown);
        InUse = false;
    }
}
