/*
 * A hack starts a single cycle: the door opens, after 0.15 s the hurt child and a pooled water
 * particle run for _particleDuration, then both stop and the door closes again only if uses
 * remain.
 */
using System.Collections;
using UnityEngine;

public class WashingMachine : Hackable
{
    [SerializeField]
    [Header("Machine Parts")]
    private GameObject _waterParticle;

    [SerializeField]
    private Transform _particlePos;

    [SerializeField]
    private float _particleDuration;

    [SerializeField]
    private GameObject _door;

    [SerializeField]
    private GameObject _hurtChild;
    
    private bool _open = false;
    
    // Use this for initialization
    void Start()
    {
        _hurtChild.SetActive(false);
    }

    // variation in hack contributed by parent class Hackable
    public override void Hack()
    {
        // InUse stays true for the whole cycle, so hacks during it are ignored.
        if (!InUse)
        {
            base.Hack();

            StartCoroutine(ActivateMachine());
        }
    }

    IEnumerator ActivateMachine()
    {
        _open = true;
        InUse = true;
        
        // Runs after base.Hack counted the use: with UsageNumber 1 the machine leaves the manager
        // now, finishes this cycle and keeps its door open.
        DisableAfterUsageMax();
        RotateDoors();
        // Matches the 0.15 s door tween, so hurting starts once the door is open.
        yield return new WaitForSeconds(0.15f);

        _hurtChild.SetActive(true);

        Transform particle = PoolController.GetFromPool(_waterParticle);
        particle.position = _particlePos.position;
        particle.rotation = _particlePos.rotation;
        particle.localScale = _particlePos.localScale;
        
        yield return new WaitForSeconds(_particleDuration);

        _hurtChild.SetActive(false);
        PoolController.Repool(particle.gameObject);

        _open = false;
        if(HasUsesLeft)
            RotateDoors();

        InUse = false;
    }

    private void RotateDoors()
    {
        Vector3 doorRot = _door.transform.localEulerAngles;
        // Only the Y angle of 90 or 0 is set; the X and Z angles are kept.
        LeanTween.rotateLocal(_door, (_open) ? new Vector3(doorRot.x, 90, doorRot.z) : new Vector3(doorRot.x, 0 , doorRot.z), 0.15f);
    }
}
