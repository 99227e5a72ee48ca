/*
 * Plain serializable data classes hold per-sound playback settings and per-sound filter settings.
 * Both derive from the empty ZSetting base and carry no logic of their own. The Range and Tooltip
 * attributes only shape editing in the Inspector, so values assigned from code are not limited to
 * the ranges shown.
 */
using System;
using UnityEngine;


namespace Selnevex
{
    ///
    /// Setting object for ZAudio
    ///


    [Serializable]
    public class ZAudioSettings : ZSetting
    {
        [Range(0, 255)]                     public int          Priority = 128;
        public bool                Loop;
        
        /// <summary>
        /// The volume range is in decibels from -80 to 0, where 0 dB means no attenuation, rather
        /// than a linear 0–1 amount.
        /// </summary>
        [MinMaxRange(-80, 0)]
        [Tooltip("Volume in Decibels.")]
        public RangedFloat Volume;
        
        /// <summary>
        /// Semitone offsets: +12 is one octave up and -24 is two octaves down.
        /// </summary>
        [MinMaxRange(-24, 24)]
        [Tooltip("Pitches the sound up or down in semitones.")]
        public RangedFloat Pitch;

        /// <summary>
        /// -1 pans fully left, 0 is centred and 1 pans fully right.
        /// </summary>
        [Range(-1, 1)]
        [Tooltip("Pans a playing sound in a stereo way (left or right).")]
        public float       Pan;
        
        
        /// <summary>
        /// This field has no Range attribute, unlike its neighbours. Its default of 1 follows
        /// Unity's spatialBlend convention, where 1 is fully 3D and 0 is 2D.
        /// </summary>
        public float       SpatialBlend   = 1;
        
        /// <summary>
        /// A value of 0 turns the Doppler pitch shift off, and the Inspector allows up to 5.
        /// </summary>
        [Range(0, 5)]
        [Tooltip("Factor to pitch shift the sound by while moving.")]
        public float                DopplerLevel = 1;

        /// <summary>
        /// Unity rolloff curve, shaped together with MinDistance and MaxDistance below.
        /// </summary>
        [Tooltip("Determines how the audio will roll off between min & max distance. ##Custom Not Yet Implemented for SELNEVEX")]
        public AudioRolloffMode RolloffMode;
        /// <summary>
        /// The upper limit of 1.1 allows slightly more than a full send into the reverb zones.
        /// </summary>
        [Range(0, 1.1f)]
        [Tooltip("The amount by which the signal from the ZAudio will be mixed into the global reverb associated with the Reverb Zones.")]
        public float            ReverbZoneMix = 1;

        /// <summary>
        /// With the defaults, rolloff spans 199 units, from 1 to 200.
        /// </summary>
        [Tooltip("Distance before the audio volume beings to rolloff.")]
        public float MinDistance = 1;
        [Tooltip("Distance the audio becomes inaudible.")]
        public float MaxDistance = 200;
    }

    /// <summary>
    /// Holds five filter toggles, followed by each filter's parameter group.
    /// </summary>
    [Serializable]
    public class ZEffectSettings : ZSetting
    {
        public bool SpatializePostFx;
        public bool BypassFx;
        public bool BypassListenerFx;
        
        public bool LowPassFilter;
        public bool HighPassFilter;
        public bool EchoFilter;
        public bool DistortionFilter;
        public bool ChorusFilter;

        /// <summary>
        /// 22000 is the top of the range, and ZSourceController.LowPassFilterFreq treats any value
        /// at or above 22000 as turning the low-pass filter off rather than setting a cutoff.
        /// </summary>
        [Range(10, 22000)]
        [Tooltip("Lowpass cutoff frequency in hz")]
        public float LowPassFrequency = 22000;
        [Range(1, 10)]
        [Tooltip("Determines how much the filter's self-resonance is dampened.")]
        public float LowPassQ         = 1.0f;
        
        /// <summary>
        /// 10 is the bottom of the range, and ZSourceController.HighPassFilterFreq treats any value
        /// at or below 10 as turning the high-pass filter off.
        /// </summary>
        [Range(10, 22000)]
        [Tooltip("Highpass cutoff frequency in hz.")]
        public float HighPassFrequency = 10;
        [Range(1, 10)]
        [Tooltip("Determines how much the filter's self-resonance isdampened.")]
        public float HighPassQ         = 1.0f;
        
        [Range(0, 1)]
        [Tooltip("Echo decay per delay.")]
        public float EchoDecayRatio = 0.5f;
        /// <summary>
        /// With the default of 500 ms, repeats arrive every half second, each scaled by
        /// EchoDecayRatio.
        /// </summary>
        [Range(10, 5000)]
        [Tooltip("Echo delay in ms.")]
        public float EchoDelay      = 500;
        [Range(0, 1)]
        [Tooltip("Volume of original signal to pass to output.")]
        public float EchoDryMix     = 1.0f;
        [Range(0, 1)]
        [Tooltip("Volume of echo signal to pass to output.")]
        public float EchoWetMix     = 1.0f;

        [Range(0, 1)]
        [Tooltip("Distortion value.")]
        public float DistortionLevel = 0.5f;

        [Range(0.1f, 100f)]
        [Tooltip("Chorus delay in ms.")]
        public float ChorusDelay     =  40f;
        [Range(0f, 1)]
        [Tooltip("Chorus modulation depth.")]
        public float ChorusDepth     = 0.03f;
        [Range(0, 1)]
        [Tooltip("Volume of original signal to pass to output.")]
        public float ChorusDryMix    = 0.5f;
        [Range(0, 20)]
        [Tooltip("Chorus modulation rate in hz.")]
        public float ChorusRate      = 0.8f;
        [Range(0, 1)]
        [Tooltip("Volume of 1st chorus tap.")]
        public float ChorusWetMix1   = 0.5f;
        [Range(0, 1)]
        [Tooltip("Volume of 2nd chorus tap. This tap is 90 degrees out of phase of the first tap.")]
        public float ChorusWetMix2   = 0.5f;
        [Range(0, 1)]
        [Tooltip("Volume of 3rd chorus tap. This tap is 90 degrees out of phase of the second tap.")]
        public float ChorusWetMix3   = 0.5f;
    }

    /// <summary>
    /// Empty base class shared by ZAudioSettings and ZEffectSettings; it adds no fields.
    /// </summary>
    [Serializable]
    public class ZSetting
    {
        
    }
}
