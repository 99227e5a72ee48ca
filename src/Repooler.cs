/*
 * Returns its particle object to PoolController ten seconds after the particle system's duration.
 */
using System.Collections;
using UnityEngine;

public class Repooler : MonoBehaviour
{
    void Awake()
    {
        StartCoroutine(ParticleRePool(GetComponent<ParticleSystem>().duration + 10.0f));
    }

    private IEnumerator ParticleRePool(float dur)
    {
        yield return new WaitForSeconds(dur);
        PoolController.Repool(gameObject);
    }
}
