// Stand-in for UnityEngine.Light (Unity engine rendering): keeps its colour, range and cookie; nothing is lit.
namespace UnityEngine
{
    public sealed class Light : Behaviour
    {
        public Color color { get; set; } = Color.white;
        public float range { get; set; } = 10f;
        public Texture cookie { get; set; }
    }
}
