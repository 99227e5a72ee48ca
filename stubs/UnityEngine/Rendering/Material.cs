// Stand-in for UnityEngine.Material, MaterialPropertyBlock and Shader (Unity engine rendering): shader properties are kept by name; nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Material : Object
    {
        internal readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public Material(Shader shader)
        {
            this.shader = shader;
            name = shader != null ? shader.name : "";
        }

        /// <summary>A copy of source: same shader, same property values.</summary>
        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            foreach (var pair in source.values)
                values[pair.Key] = pair.Value;
        }

        public Shader shader { get; set; }

        public void SetFloat(string name, float value) => values[name] = value;
        public void SetInt(string name, int value) => values[name] = (float)value;
        public void SetColor(string name, Color value) => values[name] = value;
        public void SetVector(string name, Vector4 value) => values[name] = value;
        public void SetTexture(string name, Texture value) => values[name] = value;

        public float GetFloat(string name) => values.TryGetValue(name, out var v) && v is float f ? f : 0f;
        public int GetInt(string name) => (int)GetFloat(name);
        public Color GetColor(string name) => values.TryGetValue(name, out var v) ? v is Color c ? c : v is Vector4 w ? (Color)w : default : default;
        public Vector4 GetVector(string name) => values.TryGetValue(name, out var v) ? v is Vector4 w ? w : v is Color c ? (Vector4)c : default : default;
        public Texture GetTexture(string name) => values.TryGetValue(name, out var v) ? v as Texture : null;

        /// <summary>Activates a shader pass for immediate drawing: nothing is drawn; true as for a valid pass.</summary>
        public bool SetPass(int pass) => true;
    }

    public sealed class MaterialPropertyBlock
    {
        internal readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public void SetFloat(string name, float value) => values[name] = value;
        public void SetInt(string name, int value) => values[name] = (float)value;
        public void SetVector(string name, Vector4 value) => values[name] = value;
        public void SetMatrix(string name, Matrix4x4 value) => values[name] = value;
        public void SetTexture(string name, Texture value) => values[name] = value;

        public float GetFloat(string name) => values.TryGetValue(name, out var v) && v is float f ? f : 0f;
        public int GetInt(string name) => (int)GetFloat(name);
        public Vector4 GetVector(string name) => values.TryGetValue(name, out var v) && v is Vector4 w ? w : default;
        public Matrix4x4 GetMatrix(string name) => values.TryGetValue(name, out var v) && v is Matrix4x4 m ? m : default;
        public Texture GetTexture(string name) => values.TryGetValue(name, out var v) ? v as Texture : null;

        public void Clear() => values.Clear();

        internal static void Copy(MaterialPropertyBlock from, MaterialPropertyBlock to)
        {
            to.values.Clear();
            if (from != null)
                foreach (var pair in from.values)
                    to.values[pair.Key] = pair.Value;
        }
    }

    public class Shader : Object
    {
        internal static readonly Dictionary<string, object> globals = new Dictionary<string, object>();

        internal Shader(string name) { this.name = name; }

        /// <summary>Sets a global shader array (kept as a copy, readable through Stubs.RenderHost.Global).</summary>
        public static void SetGlobalVectorArray(string name, Vector4[] values)
        {
            Stubs.RenderHost.EnsureResetHook();
            // The stored array is replaced whole, so a later longer or shorter array keeps its own
            // length; Unity keeps the length first set, capping longer arrays and leaving elements
            // past a shorter one unchanged.
            globals[name] = (Vector4[])values.Clone();
        }
    }
}
