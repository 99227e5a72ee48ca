using Selnevex;

/// <summary>
/// Handle of a playing ZMusic; it moves between the music-handle pools instead of the sound ones.
/// </summary>
public class ZMusicHandle : ZHandle
{
    public static ZMusicHandle CreateZMusicHandle()
    {
        return new ZMusicHandle();
    }

    /// <summary>
    /// Resumes with beat sync, so the music's syncType decides where playback starts.
    /// </summary>
    public override void Play()
    {
        ZMusicSource musicSource = _source as ZMusicSource;
        if (musicSource != null)
        {
            musicSource.UnPause(true);
            return;
        }

        base.Play();
    }

    protected override bool UnPool()
    {
        return ZPoolManager.Instance.PutMusicHandleActive(this);
    }

    protected override bool Pool()
    {
        return ZPoolManager.Instance.PutMusicHandleAvailable(this);
    }
}
