// Stand-in for UnityEngine.Time (Unity engine time): simulated frame time driven by Stubs.Engine.Step, scaled and unscaled.
using System;

namespace UnityEngine
{
    public static class Time
    {
        internal static double timeExact, unscaledExact, realtimeExact, fixedTimeExact;
        static float frameDelta, frameUnscaledDelta, timeScaleValue = 1f, fixedDelta = 0.02f;
        static bool inFixed;

        /// <summary>Scaled frame time (fixedDeltaTime inside FixedUpdate, as in Unity).</summary>
        public static float deltaTime => inFixed ? fixedDelta : frameDelta;
        public static float unscaledDeltaTime => frameUnscaledDelta;
        public static float time => (float)(inFixed ? fixedTimeExact : timeExact);
        public static float unscaledTime => (float)unscaledExact;
        /// <summary>
        /// Grows only by the simulated step passed to Advance, unlike Unity, where it follows the
        /// wall clock even while a frame stalls.
        /// </summary>
        public static float realtimeSinceStartup => (float)realtimeExact;
        public static int frameCount { get; private set; }

        public static float timeScale
        {
            get => timeScaleValue;
            set => timeScaleValue = Math.Clamp(value, 0f, 100f);
        }

        public static float fixedDeltaTime
        {
            get => fixedDelta;
            set => fixedDelta = Math.Max(value, 0.0001f);
        }

        internal static void Advance(float dt)
        {
            frameCount++;
            frameUnscaledDelta = dt;
            frameDelta = dt * timeScaleValue;
            timeExact += frameDelta;
            unscaledExact += dt;
            realtimeExact += dt;
        }

        internal static void BeginFixed(float dt)
        {
            fixedTimeExact += dt;
            inFixed = true;
        }

        internal static void EndFixed() => inFixed = false;

        internal static void Reset()
        {
            timeExact = unscaledExact = realtimeExact = fixedTimeExact = 0;
            frameDelta = frameUnscaledDelta = 0f;
            timeScaleValue = 1f;
            fixedDelta = 0.02f;
            inFixed = false;
            frameCount = 0;
        }
    }
}
