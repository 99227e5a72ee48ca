// Stand-in for UnityEngine.SphereCollider (Unity physics): a sphere of the given centre and radius; its world box is that of the scaled sphere.
using System;

namespace UnityEngine
{
    public class SphereCollider : Collider
    {
        private Vector3 _center = Vector3.zero;
        private float _radius = 0.5f;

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

        internal override Bounds LocalBox() => new Bounds(_center, Vector3.one * (_radius * 2f));

        /// <summary>A sphere stays a sphere under rotation: the radius scales by the largest axis scale (as Unity).</summary>
        internal override Bounds WorldBounds()
        {
            Vector3 s = transform.lossyScale;
            float scale = Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z)));
            return new Bounds(transform.TransformPoint(_center), Vector3.one * (_radius * scale * 2f));
        }
    }
}
