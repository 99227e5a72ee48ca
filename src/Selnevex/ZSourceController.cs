/*
 * Wraps one AudioSource and five filter components, exposing their settings as properties and
 * driving play, stop and time-scale behaviour for a paired ZSource. Every Play variant enables
 * both the AudioSource and this component so that Update runs; Init disables the filters, the
 * source and the component again. Each frame, Update ends the ZSource once playback stops while it
 * is not paused. It then follows ZManager.TimeScale by scaling pitch or pausing at zero, and
 * finally reports the playback time through InternalSource.Sync.
 */
using UnityEngine;

namespace Selnevex
{
    ///
    /// Main controller for all ZSource behaviors
    ///
    [AddComponentMenu("")]
    [DisallowMultipleComponent]
    [ExecuteInEditMode]
    public class ZSourceController : MonoBehaviour
    {
        //internal
        public ZSource InternalSource;

        //sound components
        public AudioSource            Source;
        public AudioLowPassFilter     LowPassFilter;
        public AudioHighPassFilter    HighPassFilter;
        public AudioEchoFilter        EchoFilter;
        public AudioDistortionFilter  DistortionFilter;
        public AudioChorusFilter      ChorusFilter;
        //internal

        [HideInInspector]
        public float  SeekPos { get { return Source.time; } }
        /// <summary>
        /// Stores the value that Update's own Pause call returns when the time scale hits zero. A
        /// value of -1 means no such pause is pending, so pauses made elsewhere are never resumed
        /// by Update.
        /// </summary>
        private float _pauseTimeFromTimeScale = -1f;

        /// <summary>
        /// Set by every Play variant and cleared by Init. Until it is set, Update does nothing, so
        /// an enabled but never-played source is not treated as finished.
        /// </summary>
        private bool startedPlaying = false;

        /// <summary>
        /// This is the only accessor here that tolerates a missing Source. The others dereference
        /// it directly, so Source must be assigned before they are used.
        /// </summary>
        public bool IsPlaying
        {
            get
            {
                if (Source == null)
                    return false;
                return Source.isPlaying;
            }
        }

        
        public AudioClip Clip
        {
            get { return Source.clip; }
            set { Source.clip = value; }
        }

        public float Volume
        {
            get { return Source.volume; }
            // Values are clamped to 0–1, so setting 1.5 stores 1 and -0.2 stores 0.
            set { Source.volume = Mathf.Clamp01(value); }
        }

        public float Pitch
        {
            get { return Source.pitch; }
            // Pitch is passed through unclamped. While TimeAffected is set, Update overwrites it
            // every frame.
            set { Source.pitch = value; }
        }

        public bool Loop
        {
            get { return Source.loop; }
            set { Source.loop = value; }
        }

        public float SpatialBlend
        {
            get { return Source.spatialBlend; }
            set { Source.spatialBlend = value; }
        }

        public UnityEngine.Audio.AudioMixerGroup MixerGroup
        {
            get { return Source.outputAudioMixerGroup; }
            set { Source.outputAudioMixerGroup = value; }
        }

        public float Pan
        {
            get { return Source.panStereo; }
            // Clamped to -1–1, so 2 becomes 1.
            set { Source.panStereo = Mathf.Clamp(value, -1f, 1f); }
        }

        /// <summary>
        /// One flag drives both spatialize and spatializePostEffects, so they cannot be set apart
        /// through this property.
        /// </summary>
        public bool Spatialize
        {
            get { return Source.spatialize; }
            set
            {
                Source.spatialize            = value;
                Source.spatializePostEffects = value;
            }
        }

        public float Spread
        {
            get { return Source.spread; }
            set { Source.spread = value; }
        }

        public float Doppler
        {
            get { return Source.dopplerLevel; }
            set { Source.dopplerLevel = value; }
        }

        public float ReverbZoneMix
        {
            get { return Source.reverbZoneMix; }
            set { Source.reverbZoneMix = value; }
        }

        public bool BypassFx
        {
            get { return Source.bypassEffects; }
            set { Source.bypassEffects = value; }
        }

        /// <summary>
        /// Maps to the AudioSource's bypassListenerEffects.
        /// </summary>
        public bool BypassEarFx
        {
            get { return Source.bypassListenerEffects; }
            set { Source.bypassListenerEffects = value; }
        }

        public AudioRolloffMode RolloffMode
        {
            get { return Source.rolloffMode; }
            set { Source.rolloffMode = value; }
        }

        public float MinDistance
        {
            get { return Source.minDistance; }
            set { Source.minDistance = value; }
        }

        public float MaxDistance
        {
            get { return Source.maxDistance; }
            set { Source.maxDistance = value; }
        }

        public bool Mute
        {
            get { return Source.mute; }
            set { Source.mute = value; }
        }

        public float LowPassFilterFreq
        {
            get
            {
                // A missing or disabled filter reads as 22000, the same value the setter treats as
                // off.
                if (LowPassFilter == null || !LowPassFilter.enabled)
                    return 22000;
                return LowPassFilter.cutoffFrequency;
            }
            set
            {
                var freqSetting = value;
                // Any value at or above 22000 disables the filter instead of setting a cutoff, for
                // example 30000. A lower value writes the cutoff but never re-enables the filter,
                // so enabling it is left to other code.
                if (freqSetting >= 22000)
                {
                    if (LowPassFilter != null)
                        LowPassFilter.enabled = false;
                    return;
                }
                
                if (LowPassFilter == null)
                    return;

                // Values below 10 are raised to 10, so 5 becomes a 10 Hz cutoff.
                if (freqSetting < 10)
                    freqSetting = 10;

                LowPassFilter.cutoffFrequency = freqSetting;
            }
        }

        public float LowPassFilterQ
        {
            get
            {
                // A missing or disabled filter reads as Q 1. The setter below still writes Q into
                // a disabled filter.
                if (LowPassFilter == null || !LowPassFilter.enabled)
                    return 1;
                return LowPassFilter.lowpassResonanceQ;
            }
            set
            {
                if (LowPassFilter == null)
                    return;

                LowPassFilter.lowpassResonanceQ = value;
            }
        }

        public float HighPassFilterFreq
        {
            get
            {
                if (HighPassFilter == null || !HighPassFilter.enabled)
                    return 10;
                return HighPassFilter.cutoffFrequency;
            }
            set
            {
                var freqSetting = value;
                // Mirrors the low-pass setter: any value at or below 10 disables the filter, and
                // values above 22000 are capped. For example, 25000 sets a 22000 Hz cutoff.
                if (freqSetting <= 10)
                {
                    if (HighPassFilter != null)
                        HighPassFilter.enabled = false;

                    return;
                }

                if (HighPassFilter == null)
                    return;

                if (freqSetting > 22000)
                    freqSetting = 22000;

                HighPassFilter.cutoffFrequency = freqSetting;
            }
        }

        public float HighPassFilterQ
        {
            get
            {
                if (HighPassFilter == null || !HighPassFilter.enabled)
                    return 1;
                return HighPassFilter.highpassResonanceQ;
            }
            set
            {
                if (HighPassFilter == null)
                    return;

                HighPassFilter.highpassResonanceQ = value;
            }
        }

        /// <summary>
        /// When true, Update ties pitch and pausing to ZManager.TimeScale.
        /// </summary>
        public bool TimeAffected { get; set; }

        /// <summary>
        /// Dereferences Source and all five filters, so every one of them must be assigned before
        /// this runs.
        /// </summary>
        public void Init()
        {
            // Reset to stock settings
            LowPassFilter.enabled    = false;
            HighPassFilter.enabled   = false;
            EchoFilter.enabled       = false;
            DistortionFilter.enabled = false;
            ChorusFilter.enabled     = false;

            // Go to sleep
            Source.enabled = false;
            // Disabling the component stops Update. Clearing startedPlaying keeps a later enable
            // from triggering the stop check before Play is called.
            enabled        = false;
            startedPlaying = false;
        }

        ///
        /// Play the source.
        ///

        public void Play()
        {
            Source.enabled = true;
            enabled        = true;

            Source.Play();
            startedPlaying = true;
        }

        ///
        /// Play the source and jump to a specific time
        ///

        public void Play(float seekTo)
        {
            Source.enabled = true;
            enabled        = true;

            // Time is set before Play so that playback starts from seekTo.
            Source.time = seekTo;
            Source.Play();
            startedPlaying = true;
        }

        ///
        /// Play the source 2d sound and jump to a specific time
        ///

        public void Play2D(float seekTo)
        {
            Source.enabled = true;
            enabled        = true;

            Source.time         = seekTo;
            // A spatialBlend of 0 makes playback fully 2D. Init does not reset it, so it stays 0
            // until SpatialBlend is assigned again.
            Source.spatialBlend = 0;
            Source.Play();
            startedPlaying = true;
        }

        ///
        /// Play the source sound delayed for a specific time
        ///

        public void PlayDelayed(float seekTo, float time)
        {
            Source.enabled = true;
            enabled        = true;

            Source.time = seekTo;
            // Here time is the delay in seconds before playback starts from seekTo.
            Source.PlayDelayed(time);
            startedPlaying = true;
        }

        ///
        /// Play the source 2d sound delayed for a specific time
        ///

        public void PlayDelayed2D(float seekTo, float time)
        {
            Source.enabled = true;
            enabled        = true;

            Source.time         = seekTo;
            Source.spatialBlend = 0;
            Source.PlayDelayed(time);
            startedPlaying = true;
        }

        ///
        /// Stop the source from playing
        ///

        public void Stop(bool pause = false)
        {
            // With pause true, nothing is reset and Update keeps running. Update will then call
            // InternalSource.Stop unless the ZSource reports Paused.
            Source.Stop();

            if (!pause)
                Init();
        }

        ///
        /// Unity Events
        ///

        private void Update()
        {
            if (startedPlaying)
            {
                // A source that stopped while not paused ends the ZSource. Returning skips syncing
                // and time-scale handling for it.
                if (!IsPlaying && !InternalSource.Paused)
                {
                    InternalSource.Stop();
                    return; // Nothing more to do.
                }

                if (TimeAffected)
                {
                    if (ZManager.TimeScale > 0)
                    {
                        // Pitch is the ZSource pitch multiplied by the time scale clamped to
                        // 0.2–1.8. For example, CurrentPitch 2 at time scale 0.5 gives 1, and
                        // CurrentPitch 1 at time scale 3 gives 1.8.
                        Pitch = InternalSource.CurrentPitch * Mathf.Clamp(ZManager.TimeScale, 0.2f, 1.8f);
                        // Only a pause that Update itself made at time scale 0 is resumed, using
                        // the stored value, which is then reset to -1.
                        if (InternalSource.Paused && _pauseTimeFromTimeScale >= 0)
                        {
                            InternalSource.UnPause(_pauseTimeFromTimeScale);
                            _pauseTimeFromTimeScale = -1f;
                        }
                    }
                    else if (!InternalSource.Paused)
                    {
                        // At time scale 0, the ZSource is paused and the value Pause hands back is
                        // kept for the UnPause above.
                        InternalSource.Pause(out _pauseTimeFromTimeScale);
                    }
                }
                // Runs every frame after playback starts, even while paused, passing the
                // AudioSource's current time.
                InternalSource.Sync(Source.time);
            }
        }
    }
}
