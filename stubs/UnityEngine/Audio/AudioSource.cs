// Stand-in for UnityEngine.AudioSource (Unity engine audio): keeps its settings and plays blank clips in real time; nothing is heard.
using UnityEngine.Audio;

namespace UnityEngine
{
    public enum AudioRolloffMode { Logarithmic = 0, Linear = 1, Custom = 2 }

    public sealed class AudioSource : Behaviour
    {
        float _volume = 1f;
        float _time;
        bool _playing;
        float _delay;
        bool _seeked; // time was set since the last Play, so a restart keeps that position

        public AudioClip clip { get; set; }
        public AudioMixerGroup outputAudioMixerGroup { get; set; }
        public float volume { get => _volume; set => _volume = Mathf.Clamp01(value); }
        public float pitch { get; set; } = 1f;
        public float panStereo { get; set; }
        public float spatialBlend { get; set; }
        public bool spatialize { get; set; }
        public bool spatializePostEffects { get; set; }
        public float reverbZoneMix { get; set; } = 1f;
        public float dopplerLevel { get; set; } = 1f;
        public float spread { get; set; }
        public float minDistance { get; set; } = 1f;
        public float maxDistance { get; set; } = 500f;
        public AudioRolloffMode rolloffMode { get; set; } = AudioRolloffMode.Logarithmic;
        public int priority { get; set; } = 128;
        public bool loop { get; set; }
        public bool mute { get; set; }
        public bool bypassEffects { get; set; }
        public bool bypassListenerEffects { get; set; }
        public bool playOnAwake { get; set; } = true;

        /// <summary>True from Play (or PlayDelayed, during its delay too) until Stop or the clip's end; a disabled source does not play.</summary>
        public bool isPlaying => _playing && isActiveAndEnabled;

        /// <summary>Playback position in seconds within the clip.</summary>
        public float time
        {
            get => _time;
            set
            {
                _time = clip == null ? 0f : Mathf.Clamp(value, 0f, clip.length);
                _seeked = true;
            }
        }

        public void Play() => Begin(0f);

        public void PlayDelayed(float delay) => Begin(Mathf.Max(0f, delay));

        public void Stop()
        {
            _playing = false;
            _delay = 0f;
            _time = 0f;
            _seeked = false;
        }

        void Begin(float delay)
        {
            if (!isActiveAndEnabled)
            {
                Debug.LogWarning("Can not play a disabled audio source");
                return;
            }
            if (clip == null)
                return;
            if (_playing && !_seeked)
                _time = 0f;
            _seeked = false;
            _playing = true;
            _delay = delay;
            Stubs.AudioHost.Played.Add((name, clip.name, volume, pitch));
            Stubs.AudioHost.EnsureTicking();
        }

        /// <summary>Advances every playing source by the real (unscaled) frame time times |pitch|.</summary>
        internal static void Tick()
        {
            float dt = Time.unscaledDeltaTime;
            foreach (var source in Stubs.Engine.Live<AudioSource>())
                if (source._playing)
                    source.Advance(dt);
        }

        void Advance(float dt)
        {
            // Unity stops a source whose component or object is switched off.
            if (!isActiveAndEnabled || clip == null)
            {
                Stop();
                return;
            }
            if (_delay > 0f)
            {
                _delay -= dt;
                if (_delay > 0f)
                    return;
                dt = -_delay;
                _delay = 0f;
            }
            _time += dt * System.Math.Abs(pitch);
            float length = clip.length;
            if (_time < length)
                return;
            if (loop && length > 0f)
                _time %= length;
            else if (!loop)
                Stop();
            else
                _time = 0f;
        }
    }
}
