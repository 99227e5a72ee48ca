/*
 * Sticks into a thief it hits: it parents itself to the thief's rigidbody, leaves the player's
 * grip, blows the thief away by the impact velocity and removes its own component.
 */
using UnityEngine;

public class Knife : MonoBehaviour
{
    void OnCollisionEnter(Collision collision)
    {
        if (collision.rigidbody != null)
        {
            Thief thief = collision.rigidbody.GetComponent<Thief>();

            if(thief != null)
            {
                transform.SetParent(collision.rigidbody.transform);

                Player.Instance.ForceRemoveIfHolding(gameObject);

                thief.BlowAway(collision.relativeVelocity);

                // Removes only this component, so the knife stays attached but stops reacting.
                Destroy(this);
            }
        }
    }
}
