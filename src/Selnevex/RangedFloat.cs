using System;

namespace Selnevex
{
	/// <summary>
	/// A min and max pair, bounded in the inspector by MinMaxRange. Equal values give a fixed value
	/// with no random draw; the default (0, 0) is 0 dB or 0 semitones.
	/// </summary>
	[Serializable]
	public struct RangedFloat
	{
		public float minValue;
		public float maxValue;
	}
}
