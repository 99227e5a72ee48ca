// Host API (not Unity's) for the audio stand-ins: creates blank clips and mixers, and logs every sound started.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;

namespace Stubs
{
    public static class AudioHost
    {
        static bool _ticking;

        /// <summary>Every Play/PlayDelayed that started a clip: source object name, clip name, volume, pitch. Cleared by Engine.Reset.</summary>
        public static readonly List<(string source, string clip, float volume, float pitch)> Played =
            new List<(string source, string clip, float volume, float pitch)>();

        /// <summary>A blank clip of the given length in seconds (what an imported sound file would be).</summary>
        public static AudioClip Clip(string name, float length) => new AudioClip(name, length);

        /// <summary>A mixer exposing the given parameters with their starting values.</summary>
        public static AudioMixer Mixer(string name, params (string parameter, float value)[] exposed)
        {
            var mixer = new AudioMixer(name);
            foreach (var (parameter, value) in exposed)
                mixer.exposed[parameter] = value;
            return mixer;
        }

        public static AudioMixerGroup Group(AudioMixer mixer, string name) => new AudioMixerGroup(mixer, name);

        public static AudioMixerSnapshot Snapshot(AudioMixer mixer, string name) => new AudioMixerSnapshot(mixer, name);

        /// <summary>The snapshot the mixer last transitioned to, or null.</summary>
        public static AudioMixerSnapshot LastSnapshot(AudioMixer mixer) => mixer.lastSnapshot;

        internal static void EnsureTicking()
        {
            if (_ticking)
                return;
            _ticking = true;
            Engine.FrameTick += _ => AudioSource.Tick();
            Engine.OnReset(() => Played.Clear());
        }
    }
}
