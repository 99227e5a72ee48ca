/*
 * Passes collision impulses between ImpactObjects: on contact, a movable object sends its own
 * velocity direction and speed to the other, which freezes briefly and is then pushed.
 */
using UnityEngine;
using System.Collections;

public class ImpactObject : MonoBehaviour 
{
    Rigidbody _rigidbody;

    public bool Immovable = false;

    protected void Start()
    {
        if (!Immovable)
        {
            _rigidbody = GetComponent<Rigidbody>();
        }  
    }

    public void ReceiveCollision(Vector3 direction, float force)
    {
        if (!Immovable && _rigidbody != null)
        {
            StartCoroutine(ReceiveCollisionCo(direction, force));
            Debug.Log($"dir: {direction}, force: {force}");
        }
    }

    IEnumerator ReceiveCollisionCo(Vector3 direction, float force)
    {
        // The body is frozen for the hit-stop time in unscaled seconds, and physics is restored
        // one frame before the push is added.
        _rigidbody.isKinematic = true;
        yield return new WaitForSecondsRealtime(Player.Instance.HitStopTime);
        _rigidbody.isKinematic = false;
        yield return null;
        // Direction (1,0,0) with force 4 adds (200, 2, 0).
        _rigidbody.AddForce(Vector3.up * 2 + direction * force * 50);
    }


    void OnCollisionEnter(Collision collision)
    {
        ImpactObject other = collision.gameObject.GetComponent<ImpactObject>();

        if (!Immovable && other != null)
        {
            other.ReceiveCollision(_rigidbody.velocity.normalized, _rigidbody.velocity.magnitude);
        }
    }
}
