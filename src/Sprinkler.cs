/*
 * Hack places one water puddle under the sprinkler after 0.4 seconds, and further hacks are
 * ignored while that puddle exists. If the puddle has a HurtOnTrigger, its CollideAction later
 * repools the puddle and frees the sprinkler; otherwise the sprinkler is freed at once.
 */
using UnityEngine;

public class Sprinkler : Hackable
{
    [Header("Sprinkler Bits")]
    public GameObject WaterPuddle;
    HurtOnTrigger _slipScript;
    GameObject _activePuddle = null;

    public override void Hack()
    {
        // A non-null _activePuddle blocks new hacks even after InUse is cleared.
        if (_activePuddle == null && HasUsesLeft)
        {
            base.Hack();
            StartCoroutine(Delay());
        }
    }

    private System.Collections.IEnumerator Delay()
    {
        InUse = true;
        _activePuddle = PoolController.GetFromPool(WaterPuddle).gameObject;
        // The puddle is taken from the pool but hidden until MakePuddle positions it.
        _activePuddle.SetActive(false);
        _slipScript = _activePuddle.GetComponent<HurtOnTrigger>();
        yield return new WaitForSeconds(0.4f);
        MakePuddle();
    }

    private void MakePuddle()
    {
        _activePuddle.SetActive(true);
        // The puddle is placed at world height 0 below the sprinkler and given a random
        // whole-degree yaw from 0 to 359.
        _activePuddle.transform.position = new Vector3(transform.position.x, 0.0f, transform.position.z);
        _activePuddle.transform.rotation = Quaternion.Euler(new Vector3(0.0f, Random.Range(0, 360), 0.0f));

         if (_slipScript != null)
        {
            _slipScript.CollideAction = () =>
            {
                InUse = false; 
                PoolController.Repool(_activePuddle);
                _activePuddle = null;
            };
        }
        else
        {
            InUse = false;
            _activePuddle = null;
        }

        DisableAfterUsageMax();
    }
}
