// Stand-in for UnityEngine.BoxCollider (Unity physics): a box of the given centre and size in local space.
namespace UnityEngine
{
    public class BoxCollider : Collider
    {
        private Vector3 _center = Vector3.zero;
        private Vector3 _size = Vector3.one;

        public Vector3 center
        {
            get => _center;
            set => _center = value;
        }

        public Vector3 size
        {
            get => _size;
            set => _size = value;
        }

        internal override Bounds LocalBox() => new Bounds(_center, _size);
    }
}
