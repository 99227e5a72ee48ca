using Selnevex;
using UnityEngine;

/// <summary>
/// Base asset of every Selnevex object. ZAudio is the concrete sound and ZMusic the music; the
/// ZObjectMethods extensions play them through pooled sources.
/// </summary>
public abstract class ZObject : ScriptableObject
{
    public abstract ZHandle Play(AudioSource source);

    /// <summary>
    /// A new asset takes the default mixer group of the loaded config. Before ZSetup has loaded a
    /// config there is nothing to read, and the mixer is left unset.
    /// </summary>
    void Reset()
    {
        ZAudio audio = this as ZAudio;
        if (audio != null && ZManager.Config != null)
        {
            audio.outputMixer = ZManager.Config.DefaultMixerGroup;
        }
    }
}
