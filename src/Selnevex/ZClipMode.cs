namespace Selnevex
{
	/// <summary>
	/// How ZUtils.GetNextIndex picks the next clip of a ZAudio. Weighted is not implemented yet and
	/// keeps the last index.
	/// </summary>
	public enum ZClipMode
	{
		Sequence,
		Random,
		Weighted
	}
}
