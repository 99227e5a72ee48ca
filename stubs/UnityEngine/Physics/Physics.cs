// Stand-in for UnityEngine.Physics (Unity physics queries): ray, sphere and box casts against every live collider's world axis-aligned box.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Queries honour the layer mask (bit 1 &lt;&lt; layer of the collider's object) and
    /// QueryTriggerInteraction (UseGlobal hits triggers, as Unity's default). Only enabled colliders
    /// on active objects count. As in Unity, Raycast, SphereCast and BoxCast do not report colliders
    /// the ray or shape starts inside; SphereCastAll reports them with distance 0 and point zero.
    /// The fixed-step simulation lives in PhysicsSimulation.cs.
    /// </summary>
    public partial class Physics
    {
        public static bool Raycast(Ray ray, float maxDistance, int layerMask) =>
            Raycast(ray, out _, maxDistance, layerMask, QueryTriggerInteraction.UseGlobal);

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask) =>
            Raycast(ray, out hitInfo, maxDistance, layerMask, QueryTriggerInteraction.UseGlobal);

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask, QueryTriggerInteraction queryTriggerInteraction) =>
            Nearest(Cast(ray.origin, ray.direction, Vector3.zero, 0f, maxDistance, layerMask, queryTriggerInteraction, false), out hitInfo);

        public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask) =>
            Nearest(Cast(origin, direction.normalized, Vector3.zero, radius, maxDistance, layerMask, QueryTriggerInteraction.UseGlobal, false), out hitInfo);

        public static RaycastHit[] SphereCastAll(Ray ray, float radius, float maxDistance, int layerMask)
        {
            List<RaycastHit> hits = Cast(ray.origin, ray.direction, Vector3.zero, radius, maxDistance, layerMask, QueryTriggerInteraction.UseGlobal, true);
            hits.Sort((a, b) => a.distance.CompareTo(b.distance));
            return hits.ToArray();
        }

        /// <summary>Sweeps a box (its half extents turned by orientation, then boxed axis-aligned) along direction.</summary>
        public static bool BoxCast(Vector3 center, Vector3 halfExtents, Vector3 direction, out RaycastHit hitInfo, Quaternion orientation, float maxDistance, int layerMask, QueryTriggerInteraction queryTriggerInteraction)
        {
            Vector3 r = orientation * Vector3.right * halfExtents.x;
            Vector3 u = orientation * Vector3.up * halfExtents.y;
            Vector3 f = orientation * Vector3.forward * halfExtents.z;
            Vector3 boxExtents = new Vector3(
                Math.Abs(r.x) + Math.Abs(u.x) + Math.Abs(f.x),
                Math.Abs(r.y) + Math.Abs(u.y) + Math.Abs(f.y),
                Math.Abs(r.z) + Math.Abs(u.z) + Math.Abs(f.z));
            return Nearest(Cast(center, direction.normalized, boxExtents, 0f, maxDistance, layerMask, queryTriggerInteraction, false), out hitInfo);
        }

        private static bool Nearest(List<RaycastHit> hits, out RaycastHit hitInfo)
        {
            hitInfo = default;
            if (hits.Count == 0) return false;
            hitInfo = hits[0];
            foreach (RaycastHit hit in hits)
                if (hit.distance < hitInfo.distance) hitInfo = hit;
            return true;
        }

        /// <summary>Whether a collider takes part in a query with this mask and trigger setting.</summary>
        internal static bool Queryable(Collider collider, int layerMask, QueryTriggerInteraction triggers)
        {
            if (!collider.IsLive) return false;
            if ((layerMask & (1 << collider.gameObject.layer)) == 0) return false;
            return !(collider.isTrigger && triggers == QueryTriggerInteraction.Ignore);
        }

        /// <summary>
        /// Sweeps a point (boxExtents zero, radius zero), a sphere (radius) or an axis-aligned box
        /// (boxExtents) from origin along the unit direction up to maxDistance, against each
        /// collider's world box grown by the swept shape.
        /// Shapes overlapping a collider at the start are skipped, or, with includeStartOverlaps,
        /// reported with distance 0 and point zero (as Unity's *All casts).
        /// </summary>
        private static List<RaycastHit> Cast(Vector3 origin, Vector3 direction, Vector3 boxExtents, float radius,
            float maxDistance, int layerMask, QueryTriggerInteraction triggers, bool includeStartOverlaps)
        {
            var hits = new List<RaycastHit>();
            Vector3 grow = boxExtents + Vector3.one * radius;
            foreach (Collider collider in Stubs.Engine.Live<Collider>())
            {
                if (!Queryable(collider, layerMask, triggers)) continue;
                Bounds box = collider.WorldBounds();

                bool startsInside = radius > 0f
                    ? (box.ClosestPoint(origin) - origin).sqrMagnitude <= radius * radius
                    : new Bounds(box.center, box.size + boxExtents * 2f).Contains(origin);
                if (startsInside)
                {
                    if (includeStartOverlaps)
                        hits.Add(new RaycastHit(collider, Vector3.zero, 0f));
                    continue;
                }

                Bounds grown = new Bounds(box.center, box.size + grow * 2f);
                if (!EnterBox(origin, direction, grown, out float distance)) continue;
                if (distance > maxDistance) continue;

                Vector3 shapeCentre = origin + direction * distance;
                Vector3 point = radius == 0f && boxExtents == Vector3.zero ? shapeCentre : box.ClosestPoint(shapeCentre);
                hits.Add(new RaycastHit(collider, point, distance));
            }
            return hits;
        }

        /// <summary>Slab test of a ray starting outside the box: the distance at which it enters.</summary>
        private static bool EnterBox(Vector3 origin, Vector3 direction, Bounds box, out float distance)
        {
            distance = 0f;
            Vector3 lo = box.min, hi = box.max;
            float tEnter = float.NegativeInfinity, tExit = float.PositiveInfinity;
            for (int axis = 0; axis < 3; axis++)
            {
                float o = Axis(origin, axis), d = Axis(direction, axis);
                float low = Axis(lo, axis), high = Axis(hi, axis);
                if (Math.Abs(d) < 1e-9f)
                {
                    if (o < low || o > high) return false;
                    continue;
                }
                float t1 = (low - o) / d, t2 = (high - o) / d;
                if (t1 > t2) (t1, t2) = (t2, t1);
                if (t1 > tEnter) tEnter = t1;
                if (t2 < tExit) tExit = t2;
            }
            // No axis to enter along (a zero direction) means the ray never reaches a box it starts outside.
            if (float.IsNegativeInfinity(tEnter) || tEnter > tExit || tEnter < 0f) return false;
            distance = tEnter;
            return true;
        }

        internal static float Axis(Vector3 v, int axis) => axis == 0 ? v.x : axis == 1 ? v.y : v.z;
    }
}
