// Stand-in for UnityEngine.Collision and UnityEngine.ContactPoint (Unity physics): what OnCollisionEnter receives about the other body and the contact.
namespace UnityEngine
{
    public struct ContactPoint
    {
        internal ContactPoint(Vector3 point)
        {
            this.point = point;
        }

        public Vector3 point { get; }
    }

    /// <summary>
    /// Seen from the receiver: the other collider and its rigidbody, the other's velocity relative
    /// to the receiver, and the impulse the receiver took.
    /// </summary>
    public class Collision
    {
        internal Collision(Collider collider, Rigidbody rigidbody, Vector3 relativeVelocity, Vector3 impulse, ContactPoint[] contacts)
        {
            this.collider = collider;
            this.rigidbody = rigidbody;
            this.relativeVelocity = relativeVelocity;
            this.impulse = impulse;
            this.contacts = contacts;
        }

        /// <summary>The collider that was hit.</summary>
        public Collider collider { get; }

        /// <summary>The other collider's rigidbody, or null when it has none.</summary>
        public Rigidbody rigidbody { get; }

        public Vector3 relativeVelocity { get; }

        public Vector3 impulse { get; }

        public ContactPoint[] contacts { get; }

        /// <summary>The other body's object: its rigidbody's when it has one, else its collider's.</summary>
        public GameObject gameObject => rigidbody != null ? rigidbody.gameObject : collider != null ? collider.gameObject : null;

        public Transform transform => rigidbody != null ? rigidbody.transform : collider != null ? collider.transform : null;
    }
}
