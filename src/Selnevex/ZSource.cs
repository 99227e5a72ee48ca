/*
 * Wraps one pooled clone of a template GameObject that carries an AudioSource, five filters and a
 * ZSourceController, and drives playback through that controller. The pool's factory creates a
 * source, SetSourceAudioObject gives it an asset, an UnPause method moves it to the active pool
 * and starts it, and Stop or Reset returns it to the available pool. Pause records the position
 * and stops output but leaves the source in its current pool. The handle field links it to a
 * ZHandle whose callbacks fire on pause and on stop.
 */
using UnityEngine;

//Selnevex instantiated AudioSource component
//Actively managed/pooled by ZPoolManager
namespace Selnevex
{
	public class ZSource : ZPoolable
	{
		private static GameObject sourceTemplate = null;

		/// <summary>
		/// Assigned in CreateInstance; every property and playback call below goes through it.
		/// </summary>
		protected ZSourceController Controller;
		internal bool Paused;
		/// <summary>
		/// Holds the pitch last applied by UpdateSourceAudioSettings, kept separate from the
		/// controller's pitch.
		/// </summary>
		internal float CurrentPitch = 1;
		internal ZHandle handle;
		internal ZAudio AudioObject;

		internal Transform Parent
		{
			get { return Controller.transform.parent; }
			set { Controller.transform.parent = value; }
		}
		internal Vector3 Position
		{
			get { return Controller.transform.position; }
			set { Controller.transform.position = value; }
		}
		internal Vector3 LocalPosition
		{
			get { return Controller.transform.localPosition; }
			set { Controller.transform.localPosition = value; }
		}

		public Transform SourceTransform { get { return Controller.transform; } }
		public bool IsPlaying { get { return Controller.IsPlaying; } }
		public bool IsPaused { get { return Paused; } }
		public float Volume { get { return Controller.Volume; } set { Controller.Volume = value; } }
		public float Pitch { get { return Controller.Pitch; } set { Controller.Pitch = value; } }
		public bool Loop { get { return Controller.Loop; } set { Controller.Loop = value; } }
		public bool Mute { get { return Controller.Mute; } set { Controller.Mute = value; } }
		public bool TimeAffected { get { return Controller.TimeAffected; } set { Controller.TimeAffected = value; } }

		/// <summary>
		/// Reads Volume and Pitch from the asset, so each call draws new random values within its
		/// ranges. Reading Clip later moves the clip choice forward.
		/// </summary>
		public bool SetSourceAudioObject(ZAudio input)
		{
			AudioObject = input;
			UpdateSourceAudioSettings(AudioObject.Volume, AudioObject.Pitch);
			return true;
		}

		public bool SetSourceAudioObject(ZAudio input, float volume, float pitch, AudioClip clip = null)
		{
			AudioObject = input;
			UpdateSourceAudioSettings(volume, pitch, clip);
			return true;
		}

		/// <summary>
		/// Copies every playback and effect setting from AudioObject onto the controller.
		/// AudioObject, its AudioSettings and its EffectsSettings must all be set, and the filter
		/// components must exist, as CreateInstance provides.
		/// </summary>
		public bool UpdateSourceAudioSettings(float volume, float pitch, AudioClip clip = null)
		{
			// Plays the clip ZCore already picked; only without one is Clip read, which advances the
			// asset's clip order.
			Controller.Clip = clip != null ? clip : AudioObject.Clip;

			Controller.Volume = volume;
			Controller.Loop = AudioObject.AudioSettings.Loop;
			Controller.SpatialBlend = AudioObject.AudioSettings.SpatialBlend;
			Controller.MixerGroup = AudioObject.outputMixer;
			Controller.Pan = AudioObject.AudioSettings.Pan;

			Controller.Pitch = pitch;
			CurrentPitch = pitch;
			Controller.Doppler = AudioObject.AudioSettings.DopplerLevel;
			Controller.ReverbZoneMix = AudioObject.AudioSettings.ReverbZoneMix;
			Controller.MinDistance = AudioObject.AudioSettings.MinDistance;
			Controller.MaxDistance = AudioObject.AudioSettings.MaxDistance;
			Controller.RolloffMode = AudioObject.AudioSettings.RolloffMode;

			// Each filter is enabled or disabled from the asset, and its parameters are written
			// either way.
			Controller.HighPassFilter.enabled = AudioObject.EffectsSettings.HighPassFilter;
			Controller.HighPassFilterFreq = AudioObject.EffectsSettings.HighPassFrequency;
			Controller.HighPassFilterQ = AudioObject.EffectsSettings.HighPassQ;

			Controller.LowPassFilter.enabled = AudioObject.EffectsSettings.LowPassFilter;
			Controller.LowPassFilterFreq = AudioObject.EffectsSettings.LowPassFrequency;
			Controller.LowPassFilterQ = AudioObject.EffectsSettings.LowPassQ;

			Controller.EchoFilter.enabled = AudioObject.EffectsSettings.EchoFilter;
			Controller.EchoFilter.decayRatio = AudioObject.EffectsSettings.EchoDecayRatio;
			Controller.EchoFilter.delay = AudioObject.EffectsSettings.EchoDelay;
			Controller.EchoFilter.dryMix = AudioObject.EffectsSettings.EchoDryMix;
			Controller.EchoFilter.wetMix = AudioObject.EffectsSettings.EchoWetMix;

			Controller.DistortionFilter.enabled = AudioObject.EffectsSettings.DistortionFilter;
			Controller.DistortionFilter.distortionLevel = AudioObject.EffectsSettings.DistortionLevel;

			Controller.ChorusFilter.enabled = AudioObject.EffectsSettings.ChorusFilter;
			Controller.ChorusFilter.depth = AudioObject.EffectsSettings.ChorusDepth;
			Controller.ChorusFilter.delay = AudioObject.EffectsSettings.ChorusDelay;
			Controller.ChorusFilter.dryMix = AudioObject.EffectsSettings.ChorusDryMix;
			Controller.ChorusFilter.rate = AudioObject.EffectsSettings.ChorusRate;
			Controller.ChorusFilter.wetMix1 = AudioObject.EffectsSettings.ChorusWetMix1;
			Controller.ChorusFilter.wetMix2 = AudioObject.EffectsSettings.ChorusWetMix2;
			Controller.ChorusFilter.wetMix3 = AudioObject.EffectsSettings.ChorusWetMix3;

			Controller.BypassFx = AudioObject.EffectsSettings.BypassFx;
			Controller.BypassEarFx = AudioObject.EffectsSettings.BypassListenerFx;

			Controller.TimeAffected = AudioObject.TimeAffected;
			return true;
		}

		public float SeekPos { get { return Controller.SeekPos; } }
		/// <summary>
		/// The position is read before Stop, while playback is still running; pass it to an UnPause
		/// method to resume from there.
		/// </summary>
		public void Pause(out float playbackPosition)
		{
			playbackPosition = SeekPos;

			Paused = true;
			if(handle != null && handle.OnPause != null)
			{
				handle.OnPause();
			}
			Controller.Stop(true);
		}

		/// <summary>
		/// UnPool runs before playing so the source is tracked as active, and a negative position
		/// starts from zero. The four variants differ only in the controller call: plain or 2D, and
		/// immediate or delayed by time.
		/// </summary>
		public virtual void UnPause(float playbackPosition = 0)
		{
			UnPool();

			Paused = false;
			if(playbackPosition < 0)
				playbackPosition = 0;

			Controller.Play(playbackPosition);
		}


		public virtual void UnPause2D(float playbackPosition = 0)
		{
			UnPool();
			Paused = false;
			if(playbackPosition < 0)
				playbackPosition = 0;

			Controller.Play2D(playbackPosition);
		}

		public virtual void UnPauseDelayed(float playbackPosition, float time)
		{
			UnPool();
			Paused = false;
			if(playbackPosition < 0)
				playbackPosition = 0;

			Controller.PlayDelayed(playbackPosition, time);
		}

		public virtual void UnPauseDelayed2D(float playbackPosition, float time)
		{
			UnPool();
			Paused = false;
			if(playbackPosition < 0)
				playbackPosition = 0;

			Controller.PlayDelayed2D(playbackPosition, time);
		}


		/// <summary>
		/// OnStop fires before Reset, which clears handle._source and resets the handle.
		/// </summary>
		public void Stop()
		{
			if(handle != null && handle.OnStop != null)
			{
				handle.OnStop();
			}

			Reset();
		}

		protected override bool UnPool()
		{
			return ZPoolManager.Instance.PutSourceActive(this);
		}

		protected override bool Pool()
		{
			return ZPoolManager.Instance.PutSourceAvailable(this);
		}

		/// <summary>
		/// The template is built on first use and kept across scene loads; ZMusicSource keeps a
		/// separate one. Each call clones the template under ZManager.Transform and pairs the
		/// clone's controller with a new ZSource.
		/// </summary>
		public static ZSource CreateInstance()
		{
			if(sourceTemplate == null)
			{
				sourceTemplate = new GameObject("ZAudioSource");

				ZSourceController controller = sourceTemplate.AddComponent<ZSourceController>();
				controller.Source = sourceTemplate.AddComponent(typeof(AudioSource)) as AudioSource;
				controller.Source.ResetState();
				controller.LowPassFilter = sourceTemplate.AddComponent(typeof(AudioLowPassFilter)) as AudioLowPassFilter;
				controller.HighPassFilter = sourceTemplate.AddComponent(typeof(AudioHighPassFilter)) as AudioHighPassFilter;
				controller.EchoFilter = sourceTemplate.AddComponent(typeof(AudioEchoFilter)) as AudioEchoFilter;
				controller.DistortionFilter = sourceTemplate.AddComponent(typeof(AudioDistortionFilter)) as AudioDistortionFilter;
				controller.ChorusFilter = sourceTemplate.AddComponent(typeof(AudioChorusFilter)) as AudioChorusFilter;

				controller.Init();

				//Dont destroy on load is gross... but persistance is still cleaner with ZPool
				Object.DontDestroyOnLoad(sourceTemplate);
			}

			GameObject clone = Object.Instantiate(sourceTemplate);
			clone.transform.parent = ZManager.Transform;

			ZSource source = new ZSource();
			source.Controller = clone.GetComponent<ZSourceController>();
			// The controller gets its back-reference to this source before Init runs on the clone.
			source.Controller.InternalSource = source;
			source.Controller.Init();

			return source;
		}


		/// <summary>
		/// Returns the source to the available pool of its kind through the virtual Pool, so a
		/// ZMusicSource goes to the music pool. The handle is unlinked and reset, and the object is
		/// moved back under ZManager.Transform at the world origin.
		/// </summary>
		public override void Reset()
		{
			base.Reset();
			Controller.Stop(false);

			if(handle != null)
			{
				handle._source = null;
				handle.Reset();
			}
			Paused = false;
			Parent = ZManager.Transform;
			Position = Vector3.zero;

			// A failed repool is logged, and the source stays out of the available pool.
			if(!Pool())
			{
				Debug.LogError("Failed to repool ZSource.");
				return;
			}
		}


		/// <summary>
		/// Does nothing here; ZMusicSource overrides it to record bar timing.
		/// </summary>
		public virtual void Sync(float currentTime)
		{}
	}
}
