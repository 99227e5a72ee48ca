// Stand-in for UnityEngine.AudioClip and AudioListener (Unity engine audio): a blank clip with a name and a length; a listener that hears nothing.
namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        internal AudioClip(string name, float length)
        {
            this.name = name;
            this.length = length;
        }

        /// <summary>Length in seconds (set by the host; there are no samples).</summary>
        public float length { get; }
    }

    public sealed class AudioListener : Behaviour
    {
    }
}
