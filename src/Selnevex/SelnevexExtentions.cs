/*
 * Stops an AudioSource from playing on awake and sets logarithmic distance rolloff.
 */
using UnityEngine;

namespace Selnevex
{
	public static class SelnevexExtentions
	{
		public static void ResetState(this AudioSource source)
		{
			source.playOnAwake = false;
			source.rolloffMode = AudioRolloffMode.Logarithmic;
		}
	}
}
