// Stand-in for UnityEngine.Texture, Texture2D and RenderTexture (Unity engine rendering): textures of a size with no pixels, since nothing is drawn.
namespace UnityEngine
{
    public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

    public enum RenderTextureFormat { ARGB32 = 0, Depth = 1, ARGBHalf = 2, Shadowmap = 3, RGB565 = 4, Default = 7 }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    public sealed class Texture2D : Texture
    {
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            this.width = width;
            this.height = height;
        }
    }

    public class RenderTexture : Texture
    {
        bool _created;

        public RenderTexture(int width, int height, int depth) : this(width, height, depth, RenderTextureFormat.Default) { }

        public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
        {
            this.width = width;
            this.height = height;
        }

        /// <summary>The render target of immediate drawing (null = the screen).</summary>
        public static RenderTexture active { get; set; }

        /// <summary>Creates the (blank) texture on the GPU side; true once created.</summary>
        public bool Create() => _created = true;

        /// <summary>Frees the texture's GPU side; it is created again when next used.</summary>
        public void Release() => _created = false;
    }
}
