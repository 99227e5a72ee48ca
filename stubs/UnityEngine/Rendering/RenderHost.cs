// Host API (not Unity's) for the rendering stand-ins: creates shaders, compute shaders and sprites, marks the main camera, and reads what the GPU was given.
using UnityEngine;

namespace Stubs
{
    public static class RenderHost
    {
        static bool _rendering;
        static bool _resetHook;

        /// <summary>The camera Camera.main returns while it is enabled on an active object (Unity finds it by its "MainCamera" tag).</summary>
        public static Camera MainCamera { get; set; }

        /// <summary>A shader as Shader.Find would return it from the project's assets.</summary>
        public static Shader Shader(string name) => new Shader(name);

        /// <summary>A compute shader with the named kernels (FindKernel returns their index).</summary>
        public static ComputeShader ComputeShader(string name, params string[] kernels) => new ComputeShader(name, kernels);

        /// <summary>A sprite as an imported image would be (no pixels).</summary>
        public static Sprite Sprite(string name) => new Sprite(name);

        /// <summary>A global shader value set through Shader.SetGlobal* (arrays are copies), or null.</summary>
        public static object Global(string name) => UnityEngine.Shader.globals.TryGetValue(name, out var value) ? value : null;

        /// <summary>The last Dispatch on a compute shader (kernel index and thread groups), or null if none.</summary>
        public static (int kernel, int x, int y, int z)? LastDispatch(ComputeShader shader) => shader.lastDispatch;

        /// <summary>How many times Dispatch was called on a compute shader.</summary>
        public static int DispatchCount(ComputeShader shader) => shader.dispatchCount;

        /// <summary>A value bound to a compute shader by name (SetInt, SetTexture, SetBuffer), or null: e.g. the buffer a kernel would fill.</summary>
        public static object Bound(ComputeShader shader, string name) => shader.values.TryGetValue(name, out var value) ? value : null;

        /// <summary>Once per frame, at the end of the frame, every enabled camera renders: its scripts' OnRenderImage are called (nothing is drawn).</summary>
        internal static void EnsureRendering()
        {
            EnsureResetHook();
            if (_rendering)
                return;
            _rendering = true;
            Engine.EndFrame += Camera.RenderAll;
        }

        internal static void EnsureResetHook()
        {
            if (_resetHook)
                return;
            _resetHook = true;
            Engine.OnReset(() =>
            {
                MainCamera = null;
                RenderTexture.active = null;
                UnityEngine.Shader.globals.Clear();
            });
        }
    }
}
