/*
 * Hacking frees the window's rigidbody, throws it forward and swaps to the broken facade. When it
 * then hits a layer in BreakMask, it breaks apart, plays a sound, shakes the camera and destroys
 * itself.
 */
using UnityEngine;

public class HackableWindow : Hackable
{
    public Rigidbody Rb;
    [Header("Breaking")]
    public GameObject Original;
    public GameObject remainder;
    public ZObject breakSound;
    public Light LinkedLight;
    public Texture lightCookie;
    public LayerMask BreakMask;

    public override void Hack()
    {
        if (HasUsesLeft == false)
            return;
        base.Hack();
        LaunchWindow();
    }

    void LaunchWindow()
    {
        Rb.isKinematic = false;
        // The window moves at 7 units per second along its forward axis and rolls at 1 radian per
        // second about z.
        Rb.velocity = transform.forward * 7;
        Rb.angularVelocity = new Vector3(0, 0, 1);
        ToggleFacade();
    }

    private void ToggleFacade()
    {
        DisableAfterUsageMax();
        Original.SetActive(false);
        remainder.SetActive(true);
        Gibs.SetActive(true);
        if(LinkedLight != null)
        {
            LinkedLight.cookie = lightCookie;
        }
    }

    private void OnCollisionEnter(Collision col)
    {
        // The bit for the hit object's layer must be set in the mask; for example, layer 8 tests
        // the mask value against 256.
        if ((BreakMask.value & (1 << col.gameObject.layer)) != 0)
        {
            ToggleFacade();
            BreakApart();

            breakSound.Play(transform.position);

            FollowCamera.Instance.Shake(0.1f, 0.4f);

            Destroy(gameObject);
        }
    }
}
