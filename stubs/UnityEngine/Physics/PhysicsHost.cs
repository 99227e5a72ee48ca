// Host-side controls of the stand-in physics (not Unity API): gravity switch, layer collision matrix, mesh collider sizes, and delivering a collision by hand.
using System;
using UnityEngine;

namespace Stubs
{
    public static class PhysicsHost
    {
        private static readonly bool[,] _ignoredLayers = new bool[32, 32];

        /// <summary>Gravity is off by default so bodies lying on floors (not simulated) do not fall forever.</summary>
        public static bool UseGravity { get; set; }

        public static Vector3 Gravity { get; set; } = new Vector3(0f, -9.81f, 0f);

        /// <summary>The layer collision matrix: contacts (not queries) between these layers are not reported.</summary>
        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
        {
            Physics.EnsureRunning();
            _ignoredLayers[layer1, layer2] = ignore;
            _ignoredLayers[layer2, layer1] = ignore;
        }

        internal static bool IgnoresLayers(int layer1, int layer2) => _ignoredLayers[layer1 & 31, layer2 & 31];

        /// <summary>Sets the local-space box a MeshCollider stands for (default: a unit box around its origin).</summary>
        public static void SetMeshBounds(MeshCollider collider, Bounds localBounds) => collider.meshBounds = localBounds;

        /// <summary>
        /// Delivers OnCollisionEnter to both objects as Unity would for a contact between them:
        /// a is told relativeVelocity (b's velocity minus a's) and impulse (what a took), b the
        /// opposite values. Each side's Collision names the other's collider (its first collider,
        /// own or in children) and rigidbody; the contact point is between the two colliders.
        /// Messages go to each object and to its rigidbody's object when that is another one.
        /// </summary>
        public static void Collide(GameObject a, GameObject b, Vector3 relativeVelocity, Vector3 impulse)
        {
            Collider colliderA = FirstCollider(a), colliderB = FirstCollider(b);
            Rigidbody bodyA = BodyOf(a, colliderA), bodyB = BodyOf(b, colliderB);

            Vector3 point = colliderA != null && colliderB != null
                ? Physics.OverlapCentre(colliderA.WorldBounds(), colliderB.WorldBounds())
                : (a.transform.position + b.transform.position) * 0.5f;

            var toA = new Collision(colliderB, bodyB, relativeVelocity, impulse, new[] { new ContactPoint(point) });
            var toB = new Collision(colliderA, bodyA, -relativeVelocity, -impulse, new[] { new ContactPoint(point) });
            Deliver(a, bodyA, toA);
            Deliver(b, bodyB, toB);
        }

        private static void Deliver(GameObject receiver, Rigidbody body, Collision collision)
        {
            if (receiver == null || !receiver.activeInHierarchy) return;
            Engine.SendMessageToObject(receiver, "OnCollisionEnter", collision);
            if (body != null && body.gameObject != receiver && body.gameObject.activeInHierarchy)
                Engine.SendMessageToObject(body.gameObject, "OnCollisionEnter", collision);
        }

        private static Collider FirstCollider(GameObject go)
        {
            Collider own = go.GetComponent<Collider>();
            return own != null ? own : go.GetComponentInChildren<Collider>();
        }

        private static Rigidbody BodyOf(GameObject go, Collider collider)
        {
            if (collider != null && collider.gameObject == go) return collider.attachedRigidbody;
            for (Transform t = go.transform; t != null; t = t.parent)
            {
                Rigidbody body = t.GetComponent<Rigidbody>();
                if (body != null) return body;
            }
            return null;
        }

        internal static void ResetSettings()
        {
            UseGravity = false;
            Gravity = new Vector3(0f, -9.81f, 0f);
            Array.Clear(_ignoredLayers, 0, _ignoredLayers.Length);
        }
    }
}
