/*
 * Runs a timed cold blast when hacked: the flap swings open, a pooled frost particle and the hurt
 * child's Frost trigger run for _particleDuration, then both are cleared and the flap swings shut.
 * InUse stays true until the flap has closed, so Hack ignores repeat calls until then.
 */
using UnityEngine;

public class AirConditioner : Hackable
{
    [Header("AirCon Parts")]
    [SerializeField] private float _particleDuration = 5.0f;
    [SerializeField] private float _rotationDuration = 1f;
    [SerializeField] private GameObject _frostParticle = null;
    [SerializeField] private Transform _particlePos = null;
    [SerializeField] private GameObject _flap = null;
    [SerializeField] private GameObject _hurtChild = null;

    private Frost _frost = null;

    private bool _open = false;

    private void Start()
    {
        _frost = _hurtChild.GetComponent<Frost>();
        _hurtChild.SetActive(false);
    }

    public override void Hack()
    {
        if (InUse) return;

        base.Hack();
        StartCoroutine(FreezeCo());
    }

    private System.Collections.IEnumerator FreezeCo()
    {
        _open = true;
        InUse = true;
        RotateFlap();

        // One wait is reused for both flap moves and matches the tween length in RotateFlap, so
        // the blast starts once the flap is open.
        WaitForSeconds rotationWait = new WaitForSeconds(_rotationDuration);
        yield return rotationWait;
        _hurtChild.SetActive(true);

        Transform t = PoolController.GetFromPool(_frostParticle);
        t.position = _particlePos.position;
        t.rotation = _particlePos.rotation;
        t.localScale = _particlePos.localScale;

        yield return new WaitForSeconds(_particleDuration);
        _hurtChild.SetActive(false);

        _frost.Clear();

        PoolController.Repool(t.gameObject);

        _open = false;
        RotateFlap();

        yield return rotationWait;

        // Clear runs again after the closing wait, unfreezing any thief added to the Frost list
        // since the first call.
        _frost.Clear();

        InUse = false;
    }

    private void RotateFlap()
    {
        var angles = _flap.transform.localEulerAngles;
        // Open sets the flap's z angle to -60 and closed sets it to 0, keeping x and y.
        LeanTween.rotateLocal(_flap, _open ? new Vector3(angles.x, angles.y, -60f) : new Vector3(angles.x, angles.y, 0f), _rotationDuration);
    }
}
