// Stand-in for UnityEngine.ParticleSystem (Unity engine particles): plays for its duration in game time (or until stopped when looping), from
// the start each time its object turns active when set to play on awake; no particles are simulated.
using System.Linq;

namespace UnityEngine
{
    public enum ParticleSystemStopBehavior { StopEmittingAndClear = 0, StopEmitting = 1 }

    public sealed class ParticleSystem : Component
    {
        static bool _ticking;

        float _duration = 5f;
        bool _loop = true;
        bool _playOnAwake = true;
        bool _playing;
        bool _active;
        float _time;

        /// <summary>Length of one emission cycle in seconds.</summary>
        public float duration => _duration;

        public bool isPlaying => _playing;

        public float startSize { get; set; } = 1f;

        public MainModule main => new MainModule(this);

        /// <summary>Plays this system and the systems on its active children, as Unity's Play() does.</summary>
        public void Play()
        {
            foreach (var system in GetComponentsInChildren<ParticleSystem>())
                system.Begin();
        }

        void Begin()
        {
            if (!_playing)
                _time = 0f;
            _playing = true;
            if (!_ticking)
            {
                _ticking = true;
                Stubs.Engine.FrameTick += Tick;
            }
        }

        internal override void OnStubAwake() => _active = false;

        // As in Unity, a system stops with its object, and one set to play on awake plays each time its object turns active.
        internal override void OnStubActive(bool active)
        {
            if (!active)
                Stop(false, ParticleSystemStopBehavior.StopEmittingAndClear);
            else if (!_active && _playOnAwake)
                Begin();
            _active = active;
        }

        public void Stop() => Stop(true, ParticleSystemStopBehavior.StopEmitting);

        public void Stop(bool withChildren, ParticleSystemStopBehavior stopBehavior)
        {
            _playing = false;
            _time = 0f;
            if (withChildren)
                foreach (var child in GetComponentsInChildren<ParticleSystem>())
                    if (child != this)
                        child.Stop(false, stopBehavior);
        }

        /// <summary>Advances every playing system by the scaled frame time; a non-looping one stops after its duration, and one on an inactive object stops.</summary>
        static void Tick(float deltaTime)
        {
            foreach (var system in Stubs.Engine.Live<ParticleSystem>().Where(s => s._playing))
            {
                if (!system.gameObject.activeInHierarchy)
                {
                    system.Stop(false, ParticleSystemStopBehavior.StopEmittingAndClear);
                    continue;
                }
                system._time += deltaTime;
                if (!system._loop && system._time >= system._duration)
                    system.Stop(false, ParticleSystemStopBehavior.StopEmitting);
            }
        }

        /// <summary>The main settings; setting through a copy writes back to the system, as in Unity.</summary>
        public struct MainModule
        {
            readonly ParticleSystem _system;

            internal MainModule(ParticleSystem system) { _system = system; }

            public bool loop
            {
                get => _system._loop;
                set => _system._loop = value;
            }

            public float duration
            {
                get => _system._duration;
                set => _system._duration = value;
            }

            public bool playOnAwake
            {
                get => _system._playOnAwake;
                set => _system._playOnAwake = value;
            }
        }
    }
}
