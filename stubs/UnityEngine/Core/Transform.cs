// Stand-in for UnityEngine.Transform and RectTransform (Unity engine object model): the hierarchy with local and world position, rotation and scale.
using System;
using System.Collections;
using System.Collections.Generic;
using Stubs;

namespace UnityEngine
{
    /// <summary>
    /// Unity's Transform also has Find, Translate, RotateAround, InverseTransformVector and the
    /// sibling-index methods, which this stub lacks.
    /// </summary>
    public class Transform : Component, IEnumerable
    {
        internal Vector3 localPos = Vector3.zero;
        internal Quaternion localRot = Quaternion.identity;
        internal Vector3 localScl = Vector3.one;
        internal Transform parentTf;
        internal readonly List<Transform> children = new List<Transform>();

        internal Transform() { }

        // ---- hierarchy ----
        public Transform parent
        {
            get => parentTf;
            set => SetParent(value, true);
        }

        public void SetParent(Transform p) => SetParent(p, true);

        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == parentTf) return;
            if (p != null && (p == this || p.IsChildOf(this)))
            {
                Debug.LogError($"Cannot make '{p.name}' the parent of '{name}': it is one of its children.");
                return;
            }
            Vector3 wp = position, ws = lossyScale;
            Quaternion wr = rotation;
            var scene = go.scene;
            parentTf?.children.Remove(this);
            parentTf = p;
            p?.children.Add(this);
            if (p == null) go.sceneData = scene.data;
            if (worldPositionStays)
            {
                position = wp;
                rotation = wr;
                localScl = p == null ? ws : Divide(ws, p.lossyScale);
            }
            Engine.RefreshActive(go);
        }

        internal bool IsChildOf(Transform ancestor)
        {
            for (var t = this; t != null; t = t.parentTf)
                if (t == ancestor) return true;
            return false;
        }

        public Transform root
        {
            get
            {
                var t = this;
                while (t.parentTf != null) t = t.parentTf;
                return t;
            }
        }

        public int childCount => children.Count;

        public Transform GetChild(int index)
        {
            // Throws ArgumentOutOfRangeException here, while Unity throws a UnityException with
            // this message.
            if (index < 0 || index >= children.Count) throw new ArgumentOutOfRangeException(nameof(index), "Transform child out of bounds");
            return children[index];
        }

        // As Unity: walks the children by index, so detaching children while enumerating skips some.
        public IEnumerator GetEnumerator()
        {
            for (int i = 0; i < childCount; i++) yield return GetChild(i);
        }

        // ---- local ----
        public Vector3 localPosition { get => localPos; set => localPos = value; }
        public Quaternion localRotation { get => localRot; set => localRot = value; }
        public Vector3 localScale { get => localScl; set => localScl = value; }
        public Vector3 localEulerAngles { get => localRot.eulerAngles; set => localRot = Quaternion.Euler(value); }

        // ---- world ----
        public Vector3 position
        {
            get => parentTf == null ? localPos : parentTf.TransformPoint(localPos);
            set => localPos = parentTf == null ? value : parentTf.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => parentTf == null ? localRot : parentTf.rotation * localRot;
            set => localRot = parentTf == null ? value : Quaternion.Inverse(parentTf.rotation) * value;
        }

        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }

        public Vector3 lossyScale => parentTf == null ? localScl : Vector3.Scale(parentTf.lossyScale, localScl);

        public Vector3 forward
        {
            get => rotation * Vector3.forward;
            set => rotation = Quaternion.LookRotation(value);
        }

        /// <summary>
        /// Get-only here, while Unity's right and up can also be set to turn the transform.
        /// </summary>
        public Vector3 right => rotation * Vector3.right;
        public Vector3 up => rotation * Vector3.up;

        public void SetPositionAndRotation(Vector3 position, Quaternion rotation)
        {
            this.position = position;
            this.rotation = rotation;
        }

        public Matrix4x4 localToWorldMatrix
        {
            get
            {
                var local = Matrix4x4.TRS(localPos, localRot, localScl);
                return parentTf == null ? local : parentTf.localToWorldMatrix * local;
            }
        }

        public Matrix4x4 worldToLocalMatrix => localToWorldMatrix.inverse;

        public Vector3 TransformPoint(Vector3 point)
        {
            var p = localRot * Vector3.Scale(point, localScl) + localPos;
            return parentTf == null ? p : parentTf.TransformPoint(p);
        }

        public Vector3 InverseTransformPoint(Vector3 point)
        {
            var p = parentTf == null ? point : parentTf.InverseTransformPoint(point);
            return Divide(Quaternion.Inverse(localRot) * (p - localPos), localScl);
        }

        public Vector3 TransformDirection(Vector3 direction) => rotation * direction;

        public Vector3 InverseTransformDirection(Vector3 direction) => Quaternion.Inverse(rotation) * direction;

        public Vector3 TransformVector(Vector3 vector)
        {
            var v = localRot * Vector3.Scale(vector, localScl);
            return parentTf == null ? v : parentTf.TransformVector(v);
        }

        // ---- changes ----
        public void LookAt(Transform target) => LookAt(target.position, Vector3.up);

        /// <summary>
        /// Internal here, while Unity's LookAt taking a world position and an up vector is public,
        /// so scripts can reach only the Transform overload.
        /// </summary>
        internal void LookAt(Vector3 worldPosition, Vector3 worldUp)
        {
            var dir = worldPosition - position;
            if (dir.sqrMagnitude > 1e-12f) rotation = Quaternion.LookRotation(dir, worldUp);
        }

        public void Rotate(Vector3 eulers) => localRot = localRot * Quaternion.Euler(eulers);

        public void Rotate(Vector3 axis, float angle) => localRot = localRot * Quaternion.AngleAxis(angle, axis.normalized);

        static Vector3 Divide(Vector3 v, Vector3 s) =>
            new Vector3(s.x == 0f ? v.x : v.x / s.x, s.y == 0f ? v.y : v.y / s.y, s.z == 0f ? v.z : v.z / s.z);
    }

    /// <summary>
    /// Only sizeDelta is kept, and it changes nothing else, while Unity's RectTransform also has
    /// anchors, pivot, anchoredPosition and rect.
    /// </summary>
    public sealed class RectTransform : Transform
    {
        internal RectTransform() { }

        public Vector2 sizeDelta { get; set; } = new Vector2(100f, 100f);
    }
}
