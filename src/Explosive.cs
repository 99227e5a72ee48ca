/*
 * Plays a short explosion when hacked while uses remain: the optional visual grows from zero to
 * ScaleAmount over ExplodeDuration and is then hidden. On the hack after which HasUsesLeft reads
 * false, the mesh filter gets the replacement mesh and RemovedOnDestroy is hidden.
 */
using System.Collections;
using UnityEngine;

public class Explosive : Hackable
{
    public GameObject ExplodeVisual;
    public float ExplodeDuration = 0.15f;
    public float ScaleAmount = 10.0f;

    [Header("Used Visualisation")]
    public Mesh ExplodedReplacementMesh;
    public GameObject RemovedOnDestroy;
    public MeshFilter Filter;

    // Start is called before the first frame update
    void Start()
    {
        if (ExplodeVisual != null)
            ExplodeVisual.SetActive(false);
    }

    public override void Hack()
    {
        if (HasUsesLeft == false)
            return;
        base.Hack();
        Explode();
    }

    [ContextMenu("Explode")]
    public void Explode()
    {
        // Explode does not check uses, so the context menu can trigger it directly.
        StartCoroutine(ExplodeCo());
    }

    IEnumerator ExplodeCo()
    {
        if (ExplodeVisual != null)
        {
            ExplodeVisual.transform.localScale = Vector3.zero;
            // With the defaults, the visual grows from 0 to 10 times unit scale in 0.15 seconds,
            // the same time the coroutine waits before hiding it.
            LeanTween.scale(ExplodeVisual, ScaleAmount * Vector3.one, ExplodeDuration).setEaseInOutQuad();
        }

        if (ExplodeVisual != null)
            ExplodeVisual.SetActive(true);

        InUse = true;

        DisableAfterUsageMax();

        // HasUsesLeft is read after this hack's DisableAfterUsageMax call, and the swap also needs
        // Filter to be set.
        if (HasUsesLeft == false && Filter != null)
        {
            if (ExplodedReplacementMesh != null)
                Filter.mesh = ExplodedReplacementMesh;

            if (RemovedOnDestroy != null)
                RemovedOnDestroy.SetActive(false);
        }

        yield return new WaitForSeconds(ExplodeDuration);

        if (ExplodeVisual != null)
            ExplodeVisual.SetActive(false);

        InUse = false;
    }
}
