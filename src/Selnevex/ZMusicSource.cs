/*
 * A ZSource variant for music that is kept in the music pools and starts only through the
 * controller's 2D play calls. Unpausing first moves it to the active music pool, then starts
 * playback with any negative position clamped to zero. Sync stores a playback time in static
 * fields shared by every music source. UnPause(true) reads those fields to start on the next bar
 * or at the matching position, so Sync must have run on some music source before a synced unpause.
 */
using UnityEngine;

//Selnevex instantiated AudioSource component
//Actively managed/pooled by ZPoolManager
namespace Selnevex
{
	public class ZMusicSource : ZSource
	{
		private static GameObject musicSourceTemplate = null;

		public override void UnPause(float playbackPosition)
		{
			UnPool();

			Paused = false;
			if (playbackPosition < 0)
				playbackPosition = 0;

			Controller.Play2D(playbackPosition);
		}


		/// <summary>
		/// Static, so one Sync call sets the values every music source reads; both start at zero.
		/// </summary>
		static float timeToNextBar;
		static float lastSyncedPos;
		public void UnPause(bool sync = false)
		{
			if(sync)
			{
				// Expects AudioObject to be a ZMusic. None starts from the beginning, Bar starts
				// from the beginning after timeToNextBar seconds, and Match starts at the last
				// synced time.
				switch((AudioObject as ZMusic).syncType)
				{
					case ZSyncType.None:
						UnPause2D(0);
						break;
					case ZSyncType.Bar:
						UnPauseDelayed2D(0, timeToNextBar);
						break;
					case ZSyncType.Match:
						UnPause2D(lastSyncedPos);
					break;
				}
			}
			else
			{
				UnPause2D(0);
			}
		}


		public override void UnPause2D(float playbackPosition)
		{
			UnPool();
			Paused = false;
			if(playbackPosition < 0)
				playbackPosition = 0;

			Controller.Play2D(playbackPosition);
		}

		public override void UnPauseDelayed(float playbackPosition, float time)
		{
			UnPool();
			Paused = false;
			if(playbackPosition < 0)
				playbackPosition = 0;

			Controller.PlayDelayed2D(playbackPosition, time);
		}

		public override void UnPauseDelayed2D(float playbackPosition, float time)
		{
			UnPool();
			Paused = false;
			if(playbackPosition < 0)
				playbackPosition = 0;

			Controller.PlayDelayed2D(playbackPosition, time);
		}

		/// <summary>
		/// Pool and UnPool override the base versions, so music sources move between the music
		/// pools instead of the effect source pools.
		/// </summary>
		protected override bool UnPool()
		{
			return ZPoolManager.Instance.PutMusicSourceActive(this);
		}

		protected override bool Pool()
		{
			return ZPoolManager.Instance.PutMusicSourceAvailable(this);
		}

		public static ZSource CreateMusicInstance()
		{
			// The template is built on first use with its AudioSource and five filters. Each
			// instance is a clone of it, parented under ZManager.Transform, with a new
			// ZMusicSource linked to the clone's controller.
			if(musicSourceTemplate == null)
			{
				musicSourceTemplate = new GameObject("ZAudioSource");

				ZSourceController controller = musicSourceTemplate.AddComponent<ZSourceController>();
				controller.Source = musicSourceTemplate.AddComponent(typeof(AudioSource)) as AudioSource;
				controller.Source.ResetState();
				controller.LowPassFilter = musicSourceTemplate.AddComponent(typeof(AudioLowPassFilter)) as AudioLowPassFilter;
				controller.HighPassFilter = musicSourceTemplate.AddComponent(typeof(AudioHighPassFilter)) as AudioHighPassFilter;
				controller.EchoFilter = musicSourceTemplate.AddComponent(typeof(AudioEchoFilter)) as AudioEchoFilter;
				controller.DistortionFilter = musicSourceTemplate.AddComponent(typeof(AudioDistortionFilter)) as AudioDistortionFilter;
				controller.ChorusFilter = musicSourceTemplate.AddComponent(typeof(AudioChorusFilter)) as AudioChorusFilter;

				controller.Init();

				//Dont destroy on load is gross... but persistance is still cleaner with ZPool
				Object.DontDestroyOnLoad(musicSourceTemplate);
			}

			GameObject clone = Object.Instantiate(musicSourceTemplate);
			clone.transform.parent = ZManager.Transform;

			ZMusicSource source = new ZMusicSource();
			source.Controller = clone.GetComponent<ZSourceController>();
			source.Controller.InternalSource = source;
			source.Controller.Init();

			return source;
		}


		public override void Sync(float currentTime)
		{
			lastSyncedPos = currentTime;
			// One bar is taken as four beats. At 120 BPM that is 0.5 s times 4 = 2 s, so a time of
			// 5 s sits 1 s into the bar and timeToNextBar becomes 1 s. A BPM of zero or less gives a
			// bar of 0, and the modulo then yields NaN.
			float barLength = ZUtils.BpmToSeconds((AudioObject as ZMusic).BPM) * 4f;
			float timeIntoBar = currentTime % barLength;
			timeToNextBar = barLength - timeIntoBar;
		}
	}
}
