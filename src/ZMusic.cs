using Selnevex;
using UnityEngine;

/// <summary>
/// A music asset. ZCore plays it from the separate music-source pool with only its own volume and
/// pitch; syncType and BPM decide how a synced resume lines up with the beat.
/// </summary>
[CreateAssetMenu(menuName = "Selnevex/ZMusic", order = 42)]
public class ZMusic : ZAudio
{
    public ZSyncType syncType = ZSyncType.None;

    /// <summary>
    /// Must be above 0: one bar is four beats of 60 / BPM seconds.
    /// </summary>
    public float BPM = 120;
}
