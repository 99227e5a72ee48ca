// Stand-in for UnityEngine.Camera (Unity engine rendering): keeps its settings and does real projection maths; nothing is drawn, but image-effect callbacks run each frame.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }

    [Flags]
    public enum DepthTextureMode { None = 0, Depth = 1, DepthNormals = 2, MotionVectors = 4 }

    public class Camera : Behaviour
    {
        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
        public int cullingMask { get; set; } = -1;
        public DepthTextureMode depthTextureMode { get; set; }
        public RenderTexture targetTexture { get; set; }

        /// <summary>Width over height of what the camera renders to (its target texture, else the screen).</summary>
        public float aspect => (float)PixelWidth / PixelHeight;

        int PixelWidth => targetTexture != null ? targetTexture.width : Math.Max(1, Screen.width);
        int PixelHeight => targetTexture != null ? targetTexture.height : Math.Max(1, Screen.height);

        /// <summary>The camera the host marked (Stubs.RenderHost.MainCamera) if it is usable, else the first enabled camera on an active object.</summary>
        public static Camera main
        {
            get
            {
                var marked = Stubs.RenderHost.MainCamera;
                if (marked != null && marked.isActiveAndEnabled)
                    return marked;
                return Stubs.Engine.Live<Camera>().FirstOrDefault(c => c.isActiveAndEnabled);
            }
        }

        /// <summary>A ray from the near plane through a screen pixel (x, y from the bottom-left; z ignored).</summary>
        public Ray ScreenPointToRay(Vector3 pos)
        {
            float tanHalf = MathF.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            float nx = 2f * pos.x / PixelWidth - 1f;
            float ny = 2f * pos.y / PixelHeight - 1f;
            Transform t = transform;
            Vector3 dir = t.forward + t.right * (nx * tanHalf * aspect) + t.up * (ny * tanHalf);
            Vector3 origin = t.position + dir * nearClipPlane;
            return new Ray(origin, dir.normalized);
        }

        /// <summary>Pixel position of a world point (x, y from the bottom-left), with z its depth in front of the camera.</summary>
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Transform t = transform;
            Vector3 d = position - t.position;
            float x = Vector3.Dot(d, t.right), y = Vector3.Dot(d, t.up), z = Vector3.Dot(d, t.forward);
            float tanHalf = MathF.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            float nx = x / (z * tanHalf * aspect), ny = y / (z * tanHalf);
            return new Vector3((nx + 1f) * 0.5f * PixelWidth, (ny + 1f) * 0.5f * PixelHeight, z);
        }

        /// <summary>Renders once with a replacement shader: nothing is drawn.</summary>
        public void RenderWithShader(Shader shader, string replacementTag) { }

        // ---- the render step: once per frame, every enabled camera "renders" and its image effects are called ----

        internal override void OnStubAwake() => Stubs.RenderHost.EnsureRendering();

        static readonly Dictionary<Type, MethodInfo> _imageEffects = new Dictionary<Type, MethodInfo>();

        internal static void RenderAll()
        {
            foreach (var camera in Stubs.Engine.Live<Camera>())
                if (camera.isActiveAndEnabled)
                    camera.RenderImageEffects();
        }

        /// <summary>Calls OnRenderImage(source, destination) on the enabled scripts of this camera's object, chained as Unity chains them.</summary>
        void RenderImageEffects()
        {
            var effects = gameObject.GetComponents<MonoBehaviour>()
                .Where(b => b != null && b.isActiveAndEnabled && ImageEffect(b.GetType()) != null)
                .ToList();
            if (effects.Count == 0)
                return;
            var source = new RenderTexture(PixelWidth, PixelHeight, 24) { name = name + " source" };
            for (int i = 0; i < effects.Count; i++)
            {
                var destination = i == effects.Count - 1
                    ? targetTexture
                    : new RenderTexture(PixelWidth, PixelHeight, 0) { name = name + " effect " + i };
                Stubs.Engine.Call(effects[i], ImageEffect(effects[i].GetType()), new object[] { source, destination });
                source = destination;
            }
        }

        static MethodInfo ImageEffect(Type type)
        {
            if (_imageEffects.TryGetValue(type, out var method))
                return method;
            for (var t = type; t != null && method == null; t = t.BaseType)
                method = t.GetMethod("OnRenderImage", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly,
                    null, new[] { typeof(RenderTexture), typeof(RenderTexture) }, null);
            return _imageEffects[type] = method;
        }
    }
}
