/*
 * Remembers the first thief whose rigidbody enters the trigger and ignores later ones until
 * disabling clears it.
 */
using UnityEngine;

public class TrapZone : MonoBehaviour
{
    public Thief TrappedThief { get; private set; }

    private void OnDisable()
    {
        TrappedThief = null;
    }

    private void OnTriggerEnter(Collider other)
    {
        if (TrappedThief == null && other.attachedRigidbody != null)
        {
            Thief thief = other.attachedRigidbody.GetComponent<Thief>();
            if (thief != null)
            {
                TrappedThief = thief;    
            }
        }
    }
}
