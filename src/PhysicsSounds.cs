/*
 * Plays CollisionSound for impacts with an impulse above 1, at most once per second. Timer counts
 * up every frame and resets only when a sound plays, so nothing sounds during the first second.
 */
using UnityEngine;

public class PhysicsSounds : MonoBehaviour {
    public ZObject CollisionSound;

    private float Timer;
    // Update is called once per frame
    void Update() {
        Timer += Time.deltaTime;
    }

    void OnCollisionEnter(Collision col) {
        if (Timer > 1) {
            if (col.impulse.magnitude > 1)
            {
                CollisionSound.Play();
                Timer = 0;
            }
        }
    }
}
