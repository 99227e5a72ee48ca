/*
 * Spins the fan mount once on hack, then drops the fan as a free physics body: rootCols are moved
 * onto the Fan body, the nested rigidbody is removed, and the fan is unparented and spun.
 */
using UnityEngine;

public class CeilingFan : Hackable
{
    public Rigidbody Fan;
    public Collider[] rootCols;
    public Rigidbody nestedBody;

    void Start()
    {
        Fan.isKinematic = true;
    }

    public override void Hack()
    {
        if (HasUsesLeft == false)
            return;
        base.Hack();

        DisableAfterUsageMax();
        // DropFan runs when the tween completes, after 1400 degrees of yaw in 0.55 seconds with an
        // expo ease-in.
        LeanTween.rotateY(gameObject, 1400, 0.55f).setEase(LeanTweenType.easeInExpo).setOnComplete(DropFan);
    }

    private void DropFan()
    {
        foreach (Collider c in rootCols)
            c.transform.parent = Fan.transform;

        Destroy(nestedBody);

        Fan.maxAngularVelocity = 20.0f;
        Fan.angularVelocity = Vector3.up * 25.0f;

        Fan.transform.SetParent(null);
        Fan.isKinematic = false;

        InUse = false;
    }
}
