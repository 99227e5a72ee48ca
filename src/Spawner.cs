/*
 * Plays a break-in at a window when OpenWindow runs. A pooled spawn particle is placed at the
 * window's position and facing. Then up to ten rounds of break-in sound and particles play 0.7 to
 * 1.2 seconds apart, ending early once GameUI leaves the in-game display. FinalSpawn replays the
 * sound and the same particles once more.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Spawner : MonoBehaviour
{
    public Transform window;
    public GameObject SpawnParticle;
    public ZObject breakInSound;
    private ZHandle breakingHandle;
    private ParticleSystem breakInParticles;

    public void OpenWindow()
    {
        StartCoroutine(BreakInCo());
    }
    
    public void StopWindowSounds()
    {
        if (breakingHandle != null)
        {
            breakingHandle.Stop();
        }
    }


    private IEnumerator BreakInCo()
    {
        Transform t = PoolController.GetFromPool(SpawnParticle);
        breakInParticles = t.GetComponent<ParticleSystem>();
        t.position = window.position;
        t.forward = window.forward;

        for (int i = 0; i < 10; i++)
        {
            if (GameUI.Instance.CurrentMenuDisplay != GameUI.MenuDisplay.InGame)
            {
                yield break;
            }
            
            // Each round replaces the stored handle, so StopWindowSounds stops only the most
            // recent sound.
            breakingHandle = ZObjectMethods.Play(breakInSound, transform);
            breakInParticles.Play();
            yield return new WaitForSeconds(UnityEngine.Random.Range(0.7f, 1.2f));
        }

    }

    /// <summary>
    /// Uses the particle system fetched in BreakInCo, so OpenWindow must have run first.
    /// </summary>
    public void FinalSpawn()
    {
        ZObjectMethods.Play(breakInSound, transform);    
        breakInParticles.Play();
    }

    private void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.red;
        Gizmos.DrawLine(transform.position, transform.position + transform.forward);
        Gizmos.DrawSphere(transform.position, 0.25f);
        // Assumes the spawner sits under a parent transform, and draws the parent Room's gizmos as
        // well.
        Room r = transform.parent.GetComponent<Room>();
        if (r != null)
        {
            r.OnDrawGizmosSelected();
        }
    }
}
