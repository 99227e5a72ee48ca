// Stand-in for UnityEngine.Renderer and its kinds (mesh, skinned, sprite, line, trail), MeshFilter, Mesh and Sprite (Unity engine rendering): they keep their state; nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Renderer : Component
    {
        Material _material;
        int _materialOwner;                 // instance id of the renderer that made _material its own copy
        readonly MaterialPropertyBlock _block = new MaterialPropertyBlock(); // values of the last SetPropertyBlock

        public bool enabled { get; set; } = true;

        public Material sharedMaterial
        {
            get => _material;
            set { _material = value; _materialOwner = 0; }
        }

        /// <summary>This renderer's own material: the shared one is copied on first access (as Unity does); an assigned one is used as given.</summary>
        public Material material
        {
            get
            {
                if (_material != null && _materialOwner != GetInstanceID())
                {
                    _material = new Material(_material);
                    _materialOwner = GetInstanceID();
                }
                return _material;
            }
            set { _material = value; _materialOwner = GetInstanceID(); }
        }

        /// <summary>Copies the block's values onto this renderer (null clears them).</summary>
        public void SetPropertyBlock(MaterialPropertyBlock properties) => MaterialPropertyBlock.Copy(properties, _block);

        /// <summary>Copies the values last given to SetPropertyBlock into dest.</summary>
        public void GetPropertyBlock(MaterialPropertyBlock dest) => MaterialPropertyBlock.Copy(_block, dest);
    }

    public class MeshRenderer : Renderer { }

    public class SkinnedMeshRenderer : Renderer
    {
        readonly Dictionary<int, float> _blendShapeWeights = new Dictionary<int, float>();

        public void SetBlendShapeWeight(int index, float value) => _blendShapeWeights[index] = value;

        public float GetBlendShapeWeight(int index) => _blendShapeWeights.TryGetValue(index, out var weight) ? weight : 0f;
    }

    public sealed class SpriteRenderer : Renderer { }

    public sealed class TrailRenderer : Renderer { }

    public class LineRenderer : Renderer
    {
        Vector3[] _positions = Array.Empty<Vector3>();

        public int positionCount
        {
            get => _positions.Length;
            set
            {
                var positions = new Vector3[Math.Max(0, value)];
                Array.Copy(_positions, positions, Math.Min(_positions.Length, positions.Length));
                _positions = positions;
            }
        }

        public void SetPosition(int index, Vector3 position) => _positions[index] = position;

        public Vector3 GetPosition(int index) => _positions[index];
    }

    public sealed class MeshFilter : Component
    {
        public Mesh mesh { get; set; }
    }

    public class Mesh : Object
    {
        public Mesh() { }
    }

    public class Sprite : Object
    {
        internal Sprite(string name) { this.name = name; }
    }
}
