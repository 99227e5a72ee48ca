// Stand-in for UnityEngine.Audio (Unity audio mixer): a mixer keeps its exposed parameters and the snapshot last transitioned to; nothing is mixed.
using System.Collections.Generic;

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        internal readonly Dictionary<string, float> exposed = new Dictionary<string, float>();
        internal AudioMixerSnapshot lastSnapshot;

        internal AudioMixer(string name) { this.name = name; }

        /// <summary>Sets an exposed parameter; false (and nothing kept) if the mixer does not expose that name.</summary>
        public bool SetFloat(string name, float value)
        {
            if (!exposed.ContainsKey(name))
                return false;
            exposed[name] = value;
            return true;
        }

        public bool GetFloat(string name, out float value) => exposed.TryGetValue(name, out value);
    }

    public class AudioMixerGroup : Object
    {
        internal AudioMixerGroup(AudioMixer mixer, string name)
        {
            audioMixer = mixer;
            this.name = name;
        }

        public AudioMixer audioMixer { get; }
    }

    public class AudioMixerSnapshot : Object
    {
        internal readonly AudioMixer mixer;
        internal float transitionTime;

        internal AudioMixerSnapshot(AudioMixer mixer, string name)
        {
            this.mixer = mixer;
            this.name = name;
        }

        /// <summary>Makes this the mixer's current snapshot (the blend over timeToReach is not simulated).</summary>
        public void TransitionTo(float timeToReach)
        {
            transitionTime = timeToReach;
            mixer.lastSnapshot = this;
        }
    }
}
