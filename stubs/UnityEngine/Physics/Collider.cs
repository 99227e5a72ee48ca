// Stand-in for UnityEngine.Collider (Unity physics): base of all colliders; a local box that gives a world axis-aligned box used by queries and contacts.
namespace UnityEngine
{
    public class Collider : Component
    {
        private bool _enabled = true;
        private bool _isTrigger;

        /// <summary>A disabled collider is skipped by queries and contacts (Collider is not a Behaviour, but can be switched off).</summary>
        public bool enabled
        {
            get => _enabled;
            set => _enabled = value;
        }

        public bool isTrigger
        {
            get => _isTrigger;
            set => _isTrigger = value;
        }

        /// <summary>The Rigidbody on this object or on the nearest parent that has one.</summary>
        public Rigidbody attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    Rigidbody body = t.GetComponent<Rigidbody>();
                    if (body != null) return body;
                }
                return null;
            }
        }

        /// <summary>World-space axis-aligned box around the collider; empty when disabled or inactive (as Unity).</summary>
        public Bounds bounds => IsLive ? WorldBounds() : new Bounds(Vector3.zero, Vector3.zero);

        /// <summary>Enabled and on an active object: takes part in queries and contacts.</summary>
        internal bool IsLive => this != null && _enabled && gameObject.activeInHierarchy;

        /// <summary>The collider's shape as a box in its own (local) space: centre and size.</summary>
        internal virtual Bounds LocalBox() => new Bounds(Vector3.zero, Vector3.one);

        /// <summary>Axis-aligned world box holding the local box after position, rotation and scale of the hierarchy.</summary>
        internal virtual Bounds WorldBounds()
        {
            Bounds local = LocalBox();
            Vector3 c = local.center, e = local.extents;
            Bounds world = new Bounds(transform.TransformPoint(c), Vector3.zero);
            for (int i = 0; i < 8; i++)
            {
                Vector3 corner = new Vector3(
                    c.x + ((i & 1) == 0 ? -e.x : e.x),
                    c.y + ((i & 2) == 0 ? -e.y : e.y),
                    c.z + ((i & 4) == 0 ? -e.z : e.z));
                world.Encapsulate(transform.TransformPoint(corner));
            }
            return world;
        }

        internal override void OnStubAwake()
        {
            base.OnStubAwake();
            Physics.EnsureRunning();
        }
    }
}
