/*
 * When hacked, every thief within _alertRadius hears a loud sound at the focal point and is
 * flagged as searching for _activeTime seconds. Afterwards the flag is cleared on those thieves
 * that still exist.
 */
using System.Collections.Generic;
using UnityEngine;

public class Distraction : Hackable
{
    [Header("Distraction")]
    [SerializeField] private Transform _focalPoint;
    [SerializeField] private float _alertRadius = 4.0f;
    [SerializeField] private float _activeTime = 3.0f;

    public override void Hack()
    {
        if (InUse) return;
        base.Hack();
        StartCoroutine(ActivateDistraction());
    }

    private System.Collections.IEnumerator ActivateDistraction()
    {
        InUse = true;
        // The list is taken once, so thieves that enter the radius during the active time are
        // neither alerted nor reset.
        List<Thief> thieves = FindThievesInRadius(_alertRadius);

        foreach (var thief in thieves)
        {
            thief.HearSound(100.0f, _focalPoint.position);
            thief.SearchingForDistraction = true;

            // Each alerted thief adds one, so a single hack can count several times.
            GameSystem.Instance.TrapsSuccessful++;
        }

        yield return new WaitForSeconds(_activeTime);

        foreach (var thief in thieves)
        {
            //Thieves could actually have been destroyed mid-distraction.
            if (thief != null)
                thief.SearchingForDistraction = false;
        }

        InUse = false;
    }
}
