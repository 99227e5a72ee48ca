namespace Selnevex
{
	/// <summary>
	/// How a ZMusic resumes when ZMusicSource.UnPause is asked to sync: None restarts from the
	/// start, Bar waits for the next four-beat boundary, Match resumes at the last synced position.
	/// </summary>
	public enum ZSyncType
	{
		None,
		Bar,
		Match
	}
}
