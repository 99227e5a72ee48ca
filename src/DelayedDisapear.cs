using System.Collections;
using UnityEngine;

public class DelayedDisapear : MonoBehaviour
{
    void Awake()
    {
        Disapear(5f, GetComponent<Renderer>());
    }

    public void Disapear(float delay, Renderer rend)
    {
        StartCoroutine(Delay(delay, rend));
    }

    /// <summary>
    /// Shows for delay + 1 s, then flickers over four 0.3 s waits, so with the 5 s from Awake it is
    /// destroyed about 7.2 s after Awake.
    /// </summary>
    IEnumerator Delay(float delay, Renderer r)
    {
        yield return new WaitForSeconds(delay);
        yield return new WaitForSeconds(1);
        r.enabled = false;

        // One wait object is reused for every flicker step.
        var wait = new WaitForSeconds(0.3f);

        yield return wait;
        r.enabled = true;
        yield return wait;
        r.enabled = false;
        yield return wait;
        r.enabled = true;
        yield return wait;
        r.enabled = false;

        Destroy(gameObject);
    }
}
