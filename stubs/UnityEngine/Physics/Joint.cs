// Stand-in for UnityEngine.Joint (Unity physics joints): keeps a point of its body (anchor) on the connected body; it limits no angles.
namespace UnityEngine
{
    public class Joint : Component
    {
        private Rigidbody _connectedBody;
        private Vector3 _anchor = Vector3.zero;

        // Where the anchor sits on the connected body, taken the first time the joint is solved (as Unity's auto-configured connected anchor).
        internal Vector3 connectedAnchor;
        internal bool connectedAnchorSet;

        public Rigidbody connectedBody
        {
            get => _connectedBody;
            set => _connectedBody = value;
        }

        /// <summary>The joint's point in its own body's local space.</summary>
        public Vector3 anchor
        {
            get => _anchor;
            set => _anchor = value;
        }

        internal override void OnStubAwake()
        {
            base.OnStubAwake();
            connectedAnchorSet = false;
            Physics.EnsureRunning();
        }
    }
}
