// Host-side controls of the stand-in physics (not Unity API): gravity, layer collision matrix and mesh collider sizes.
using System;
using UnityEngine;

namespace Stubs
{
    public static class PhysicsHost
    {
        private static readonly bool[,] _ignoredLayers = new bool[32, 32];

        /// <summary>Pulls every simulated body whose useGravity is on (Unity's default).</summary>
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

        internal static void ResetSettings()
        {
            Gravity = new Vector3(0f, -9.81f, 0f);
            Array.Clear(_ignoredLayers, 0, _ignoredLayers.Length);
        }
    }
}
