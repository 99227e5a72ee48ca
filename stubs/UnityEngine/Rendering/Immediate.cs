// Stand-in for UnityEngine.Graphics, GL, Gizmos and GUI (Unity immediate-mode drawing): every call is accepted and nothing is drawn.
namespace UnityEngine
{
    public sealed class Graphics
    {
        public static void Blit(Texture source, RenderTexture dest) { }
    }

    public sealed class GL
    {
        public const int QUADS = 7;

        public static void PushMatrix() { }
        public static void PopMatrix() { }
        public static void LoadOrtho() { }
        public static void Begin(int mode) { }
        public static void End() { }
        public static void MultiTexCoord(int unit, Vector3 v) { }
        public static void MultiTexCoord2(int unit, float x, float y) { }
        public static void Vertex3(float x, float y, float z) { }

        /// <summary>The projection as the GPU would take it; the stand-in has no graphics API conventions, so it is returned unchanged.</summary>
        public static Matrix4x4 GetGPUProjectionMatrix(Matrix4x4 proj, bool renderIntoTexture) => proj;
    }

    public class Gizmos
    {
        public static Color color { get; set; } = Color.white;

        public static void DrawCube(Vector3 center, Vector3 size) { }
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawRay(Vector3 from, Vector3 direction) { }
        public static void DrawSphere(Vector3 center, float radius) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
    }

    public class GUI
    {
        /// <summary>An on-screen text field: nothing is shown and nothing is typed, so the text comes back unchanged.</summary>
        public static string TextField(Rect position, string text) => text;
    }
}
