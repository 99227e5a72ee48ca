/*
 * Attached to a thief body part, this component reports player hits to its owning Thief and can
 * pull the part toward the player before removing it. Init must run first, because
 * OnCollisionEnter reads master. Suck disables the collider and gravity, then runs SuckCo. SuckCo
 * spins the part through Giggle, unparents it, lerps it to a point in front of the player and
 * destroys the object.
 */
using UnityEngine;
using System.Collections;

public class KillBox : MonoBehaviour {

    public Thief master;
    private LayerMask killMask;

    private Rigidbody body;

    public bool sucking;

    private bool killedByPlayer;

    public void Init(Thief t, LayerMask mask) {
        master = t;
        killMask = mask;
    }

    public void Suck(float dur) {
        // Repeated calls return here, so only one SuckCo ever runs for a part.
        if (sucking) {
            return;
        }

        body = GetComponent<Rigidbody>();
        GetComponent<Collider>().enabled = false;
        body.useGravity = false;
        sucking = true;

        StartCoroutine(SuckCo(dur));
    }

    private IEnumerator SuckCo(float dur) {
        // Leg and forearm parts only lose this component and are not pulled, but their collider
        // and gravity stay off from Suck.
        if (gameObject.name == "RightLeg" || gameObject.name == "LeftLeg" || gameObject.name == "RightForeArm" || gameObject.name == "LeftForeArm") {
            Destroy(this);
            yield break;
        }

        StartCoroutine(Giggle());
        transform.parent = null;
        Vector3 startPos = transform.position;
        Vector3 targetPos = Player.Instance.transform.position + Player.Instance.transform.forward * 0.3f + Vector3.up * 0.3f;
        // The distance doubles as the pull length in timer units, and the timer grows by 0.6 per
        // second, so a 3-unit pull takes about 5 seconds.
        float pullDuration = Vector3.Distance(startPos, targetPos);

        float timer = 0;

        while (timer < pullDuration) {
            timer += Time.deltaTime * 0.6f;
            // The 0.1 lower bound makes the part jump a tenth of the way on the first frame.
            float a = Mathf.Clamp(timer / pullDuration, 0.1f, 1);
            transform.position = Vector3.Lerp(startPos, targetPos, a);
            yield return null;
        }

        yield return new WaitForSeconds(dur - pullDuration);

        Destroy(gameObject);
    }

    private IEnumerator Giggle() {
        body.angularVelocity = Random.onUnitSphere * Random.Range(500f, 1500f);
        yield return new WaitForSeconds(0.5f);
        body.angularVelocity = Random.onUnitSphere * Random.Range(500f, 1500f);
        yield return new WaitForSeconds(0.25f);
        body.angularVelocity = Random.onUnitSphere * Random.Range(500f, 1500f);
        yield return new WaitForSeconds(0.25f);
    }

    private void OnCollisionEnter(Collision col) {
        // Only layer 9 contacts count, and hits are ignored once the part is being pulled or its
        // owner is dead.
        if (col.gameObject.layer != 9 || sucking || master.dead) {
            return;
        }

        if (master.Health <= 0) {
            killedByPlayer = col.gameObject.layer == 9;
            master.Explode(col.relativeVelocity.normalized, killedByPlayer, col.contacts[0].point);
        } else {
            // Surviving owners get their knockdown extended only by impacts stronger than 5, along
            // the direction of the impulse.
            if (col.impulse.magnitude > 5) {
                master.ExtendKnockDown(col.impulse.normalized, 5);
            }
        }
    }

}
