// Stand-in for the UnityEngine audio filter components (low/high pass, echo, distortion, chorus): they keep their values; nothing is filtered.
namespace UnityEngine
{
    public sealed class AudioLowPassFilter : Behaviour
    {
        /// <summary>
        /// Unity's low-pass filter also exposes customCutoffCurve, which this stub does not have.
        /// </summary>
        public float cutoffFrequency { get; set; } = 5000f;
        public float lowpassResonanceQ { get; set; } = 1f;
    }

    public sealed class AudioHighPassFilter : Behaviour
    {
        public float cutoffFrequency { get; set; } = 5000f;
        public float highpassResonanceQ { get; set; } = 1f;
    }

    public sealed class AudioEchoFilter : Behaviour
    {
        public float delay { get; set; } = 500f;
        public float decayRatio { get; set; } = 0.5f;
        public float dryMix { get; set; } = 1f;
        public float wetMix { get; set; } = 1f;
    }

    public sealed class AudioDistortionFilter : Behaviour
    {
        public float distortionLevel { get; set; } = 0.5f;
    }

    public sealed class AudioChorusFilter : Behaviour
    {
        public float dryMix { get; set; } = 0.5f;
        public float wetMix1 { get; set; } = 0.5f;
        public float wetMix2 { get; set; } = 0.5f;
        public float wetMix3 { get; set; } = 0.5f;
        public float delay { get; set; } = 40f;
        public float rate { get; set; } = 0.8f;
        public float depth { get; set; } = 0.03f;
    }
}
