/*
 * Settings asset with a debug logging switch, the starting and maximum sizes of the pools
 * ZPoolManager builds, and a default mixer group.
 */
using UnityEngine;
using UnityEngine.Audio;

namespace Selnevex
{
	[CreateAssetMenu(menuName = "Selnevex/ZConfig", order = 216)]
	public class ZConfig : ScriptableObject
	{
		public bool DebugMode = false;
		public int MinSourcesCount = 24;
		public int MaxSourcesCount = 60;
		public int MinMusicSourcesCount = 1;
		public int MaxMusicSourcesCount = 8;
		[Tooltip("Default mixer group for new Selnevex Objects")]
		public AudioMixerGroup DefaultMixerGroup;
	}
}
