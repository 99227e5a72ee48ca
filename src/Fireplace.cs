/*
 * On hack, turns on the hurt child and a pooled flare particle at _particlePos for
 * _particleDuration. It then hides the normal fire for _cooldownDuration before relighting it, and
 * InUse covers the whole cycle.
 */
using UnityEngine;

public class Fireplace : Hackable
{
    [Header("Fireplace Parts")]
    [SerializeField] private GameObject _fireFlareParticle = null;
    [SerializeField] private Transform _particlePos = null;
    /// <summary>
    /// This and _cooldownDuration default to 0, so their waits end almost at once unless set in the
    /// inspector.
    /// </summary>
    [SerializeField] private float _particleDuration = 0;
    [SerializeField] private GameObject _hurtChild = null;
    [SerializeField] private GameObject _standardFire = null;
    [SerializeField] private float _cooldownDuration = 0;

    private void Start()
    {
        _hurtChild.SetActive(false);
    }

    public override void Hack()
    {
        if (InUse) return;

        base.Hack();
        StartCoroutine(ActivateMachine());
    }

    private System.Collections.IEnumerator ActivateMachine()
    {
        InUse = true;
        DisableAfterUsageMax();
        _hurtChild.SetActive(true);

        Transform t = PoolController.GetFromPool(_fireFlareParticle);
        t.position = _particlePos.position;
        t.rotation = _particlePos.rotation;
        t.localScale = _particlePos.localScale;

        yield return new WaitForSeconds(_particleDuration);
        _hurtChild.SetActive(false);
        // The standard fire stays off through the cooldown and comes back only when InUse is about
        // to clear.
        _standardFire.SetActive(false);

        PoolController.Repool(t.gameObject);

        yield return new WaitForSeconds(_cooldownDuration);
        _standardFire.SetActive(true);

        InUse = false;
    }
}
