/*
 * On hack, swings both doors open, spawns a pooled Frost object at the fridge's position and keeps
 * it for five seconds. It then clears and repools the Frost object and swings the doors shut.
 */
using UnityEngine;

public class Fridge : Hackable
{
    public GameObject Frost;
    Frost _frost;

    public GameObject LeftDoor;
    public GameObject RightDoor;
    bool _open = false;

    public override void Hack()
    {
        if (InUse) return;

        base.Hack();
        Freeze();
    }

    public void Freeze()
    {
        StartCoroutine(FreezeCo());
    }

    System.Collections.IEnumerator FreezeCo()
    {
        // _open is toggled before each RotateDoors call: the first toggle opens the doors and the
        // second closes them.
        _open = !_open;
        InUse = true;
        RotateDoors();
        yield return new WaitForSeconds(0.25f);

        Transform t = PoolController.GetFromPool(Frost);
        // _frost points at this spawn's component, so Clear below unfreezes the thieves it caught.
        _frost = t.GetComponentInChildren<Frost>();
        t.position = transform.position;


        yield return new WaitForSeconds(5.0f);
        _frost.Clear();

        PoolController.Repool(t.gameObject);

        _open = !_open;
        RotateDoors();

        InUse = false;
    }

    private void RotateDoors()
    {
        var angles = LeftDoor.transform.localEulerAngles;
        // Open puts the left door at +90 degrees of yaw and the right door at -90. Both take 0.15
        // seconds, within the 0.25-second wait.
        LeanTween.rotateLocal(LeftDoor, _open ? new Vector3(angles.x, 90.0f, angles.z) : new Vector3(angles.x, 0.0f, angles.z), 0.15f);

        angles = RightDoor.transform.localEulerAngles;
        LeanTween.rotateLocal(RightDoor, _open ? new Vector3(angles.x, -90.0f, angles.z) : new Vector3(angles.x, 0.0f, angles.z), 0.15f);
    }
}
