// Stand-in for UnityEngine.RaycastHit (Unity physics): where a ray or cast hit which collider.
namespace UnityEngine
{
    public struct RaycastHit
    {
        internal RaycastHit(Collider collider, Vector3 point, float distance)
        {
            this.collider = collider;
            this.point = point;
            this.distance = distance;
        }

        public Collider collider { get; }
        public Vector3 point { get; set; }
        /// <summary>How far along the cast the hit is (0 for a shape that started overlapping).</summary>
        public float distance { get; set; }

        public Rigidbody rigidbody => collider != null ? collider.attachedRigidbody : null;

        /// <summary>The hit rigidbody's transform, or the collider's when it has no rigidbody.</summary>
        public Transform transform
        {
            get
            {
                Rigidbody body = rigidbody;
                if (body != null) return body.transform;
                return collider != null ? collider.transform : null;
            }
        }
    }
}
