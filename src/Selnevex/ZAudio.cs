/*
 * A Unity asset that holds a set of clips with playback and effect settings, and can configure and
 * start a given AudioSource from them. The clip is chosen through ZUtils.GetNextIndex, which reads
 * and updates LastPlayed, so every read of Clip and every call to Play moves the selection
 * forward. Volume and Pitch are drawn fresh on each read from the dB and semitone ranges in
 * AudioSettings, then converted to linear gain and a pitch ratio.
 */
using UnityEngine;
using UnityEngine.Audio;

using System;
using System.Collections.Generic;
using Debug = UnityEngine.Debug;

namespace Selnevex
{
	[Serializable]
	[CreateAssetMenu(menuName = "Selnevex/ZSound", order = 41)]
	public class ZAudio : ZObject
	{
		public List<AudioClip> Items = new List<AudioClip>();
		public ZClipMode ClipMode = ZClipMode.Random;

		public AudioMixerGroup outputMixer;
		public ZAudioSettings AudioSettings;
		public ZEffectSettings EffectsSettings;
		public bool TimeAffected = true;

		/// <summary>
		/// Sets how many recent picks Random mode avoids; LastPlayed holds that history, newest
		/// first, and is not serialized.
		/// </summary>
		public int DontRepeatLast = 0;
		[NonSerialized]
		public List<int> LastPlayed = new List<int>();

		public override ZHandle Play(AudioSource source)
		{
			source.clip = Items[ZUtils.GetNextIndex(this)];
			source.outputAudioMixerGroup = outputMixer;
			source.volume = Volume;
			source.pitch = Pitch;
			source.panStereo = AudioSettings.Pan;
			source.loop = AudioSettings.Loop;
			source.dopplerLevel = AudioSettings.DopplerLevel;
			source.priority = AudioSettings.Priority;
			source.spatialize = AudioSettings.SpatialBlend > 0;
			source.spatialBlend = AudioSettings.SpatialBlend;
			source.reverbZoneMix = AudioSettings.ReverbZoneMix;
			source.minDistance = AudioSettings.MinDistance;
			source.maxDistance = AudioSettings.MaxDistance;
			source.rolloffMode = AudioSettings.RolloffMode;

			source.Play();
			return null;
		}

		public AudioClip Clip
		{
			get { return Items[ZUtils.GetNextIndex(this)]; }
		}

		public float Volume
		{
			get
			{
				// With no AudioSettings, 0 dB gives full gain 1.0. A range of -6 to -6 dB skips
				// the random draw and gives about 0.5.
				float decibels = 0;
				if(AudioSettings != null)
				{
					decibels = AudioSettings.Volume.maxValue;
					if(AudioSettings.Volume.minValue != AudioSettings.Volume.maxValue)
					{
						decibels = UnityEngine.Random.Range(AudioSettings.Volume.minValue, AudioSettings.Volume.maxValue);
					}
				}

				return ZUtils.DecibelToLinear(decibels);
			}
		}

		public float Pitch
		{
			get
			{
				// A fixed 12 semitones gives a pitch of 2.0, and 0 gives 1.0.
				float semitones = 0;
				if(AudioSettings != null)
				{
					semitones = AudioSettings.Pitch.maxValue;
					if(AudioSettings.Pitch.minValue != AudioSettings.Pitch.maxValue)
					{
						semitones = UnityEngine.Random.Range(AudioSettings.Pitch.minValue, AudioSettings.Pitch.maxValue);
					}
				}
				return ZUtils.SemitoneToPitch(semitones);
			}
		}
	}
}
