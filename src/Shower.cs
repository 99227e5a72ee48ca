/*
 * Opens the shower doors and waits up to _waitForThiefMax seconds for the TrapZone to report a
 * thief. If one is caught, the shower pulls it inside, closes the doors, runs steam and particles
 * for _particleDuration, then reopens, ejects and blows the thief away. In both cases the doors
 * end closed and InUse clears last. Every RotateDoors call flips _open, so door state alternates.
 */
using System.Collections;
using UnityEngine;

public class Shower : Hackable
{
    [Header("Shower Particles")] 
    [SerializeField] private GameObject _showerParticle = null;
    [SerializeField] private Transform _particlePos = null;
    [SerializeField] private float _particleDuration = 3.0f;

    [Header("Shower Door")]
    [SerializeField] private GameObject _leftDoor = null;
    [SerializeField] private GameObject _rightDoor = null;
    [SerializeField] private float _rotationDuration = 0.15f;

    [Header("Shower Other")]
    [SerializeField] private Transform _thiefHoldPos = null;
    [SerializeField] private Transform _thiefSafePos = null;
    [SerializeField] private TrapZone _trapZone = null;
    [SerializeField] private float _waitForThiefMax = 2.0f;
    [SerializeField] private float _cooldownDuration = 0;
    
    private bool _open = false;
    private Thief _captiveThief = null;

    public ZObject SteamSound;
    public ZHandle steamHandle;

    void Start()
    {
        _trapZone.gameObject.SetActive(false);
    }

    public override void Hack()
    {
        if (InUse) return;

        base.Hack();
        StartCoroutine(ActivateShower());
    }

    private System.Collections.IEnumerator ActivateShower()
    {
        // The steam sound starts once and keeps playing at zero volume; later runs only raise and
        // lower its volume.
        if(steamHandle == null)
        {
            steamHandle = SteamSound.Play(transform.position);
            steamHandle.Volume = 0.0f;
        }

        InUse = true;
        // Setting _open to false makes the next RotateDoors call open the doors, whatever state
        // was left before.
        _open = false;

        var rotateWait = new WaitForSeconds(_rotationDuration);
        RotateDoors();
        yield return rotateWait;

        _trapZone.gameObject.SetActive(true);

        float time = 0;
        _captiveThief = null;

        // Polls once per frame; for example, with 2 seconds at 60 frames per second, the zone is
        // checked about 120 times before the shower gives up.
        while (time < _waitForThiefMax)
        {
            time += Time.deltaTime;
            _captiveThief = _trapZone.TrappedThief;
            if (_captiveThief != null)
                break;

            yield return null;
        }

        // The zone is switched off once waiting ends, so thieves arriving later are not reported.
        _trapZone.gameObject.SetActive(false);

        if (_captiveThief != null)
        {
            GameSystem.Instance.TrapsSuccessful++;

            _captiveThief.Agent.enabled = false;

            LeanTween.move(_captiveThief.gameObject, _thiefHoldPos, 0.25f);

            yield return new WaitForSeconds(0.25f);

            // For a caught thief the door calls go open above, close here, open after the shower,
            // then close at the end, so the doors finish shut.
            RotateDoors();
            yield return rotateWait;

            _captiveThief.Shower(true);
            steamHandle.Volume = 1f;

            Transform t = PoolController.GetFromPool(_showerParticle);
            t.position = _particlePos.position;
            t.rotation = _particlePos.rotation;
            t.localScale = _particlePos.localScale;

            yield return new WaitForSeconds(_particleDuration);

            _captiveThief.Shower(false);
            steamHandle.Volume = 0f;

            PoolController.Repool(t.gameObject);

            RotateDoors();
            yield return rotateWait;

            LeanTween.move(_captiveThief.gameObject, _thiefSafePos, 0.1f);

            // Fixed waits of 0.25 and 0.1 seconds match the move tweens, so each step starts after
            // the thief arrives.
            yield return new WaitForSeconds(0.1f);

            _captiveThief.BlowAway(transform.right);

            AchievementManager.Instance.SetAchievement(Achievement.ID.Shower);

            yield return new WaitForSeconds(_cooldownDuration);
        }

        // Without a thief this is the second door call, closing the doors opened at the start.
        RotateDoors();
        yield return rotateWait;

        InUse = false;
    }

    private void RotateDoors()
    {
        _open = !_open;

        var angles = _leftDoor.transform.localEulerAngles;
        // Open sets the left door to -45 degrees of yaw and the right door to +45; closed sets
        // both to 0.
        LeanTween.rotateLocal(_leftDoor, _open ? new Vector3(angles.x, -45.0f, angles.z) : new Vector3(angles.x, 0.0f, angles.z), _rotationDuration);

        angles = _rightDoor.transform.localEulerAngles;
        LeanTween.rotateLocal(_rightDoor, _open ? new Vector3(angles.x, 45.0f, angles.z) : new Vector3(angles.x, 0.0f, angles.z), _rotationDuration);
    }
}
