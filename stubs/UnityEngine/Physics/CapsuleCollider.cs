// Stand-in for UnityEngine.CapsuleCollider (Unity physics): a capsule (centre, radius, height along axis direction 0=X 1=Y 2=Z), bounded by its box.
using System;

namespace UnityEngine
{
    public class CapsuleCollider : Collider
    {
        private Vector3 _center = Vector3.zero;
        private float _radius = 0.5f;
        private float _height = 2f;
        private int _direction = 1;

        public Vector3 center
        {
            get => _center;
            set => _center = value;
        }

        public float radius
        {
            get => _radius;
            set => _radius = value;
        }

        public float height
        {
            get => _height;
            set => _height = value;
        }

        public int direction
        {
            get => _direction;
            set => _direction = value;
        }

        /// <summary>
        /// The capsule acts as this box, so its corners count in hits, unlike Unity's rounded
        /// capsule; defaults give size (1, 2, 1).
        /// </summary>
        internal override Bounds LocalBox()
        {
            float width = _radius * 2f;
            float length = Math.Max(_height, width);
            Vector3 size = _direction == 0 ? new Vector3(length, width, width)
                : _direction == 2 ? new Vector3(width, width, length)
                : new Vector3(width, length, width);
            return new Bounds(_center, size);
        }
    }
}
