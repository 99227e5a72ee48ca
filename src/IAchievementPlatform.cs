/// <summary>
/// The store or console service that AchievementManager reports to. AchievementManager keeps the
/// local progress and calls this only while tracking is on.
/// </summary>
public interface IAchievementPlatform
{
    /// <summary>
    /// Connects to the service; false switches achievement tracking off for the session.
    /// </summary>
    bool Setup();

    /// <summary>
    /// Unlocks the achievement on the service.
    /// </summary>
    void SetAchievement(Achievement.ID id);

    /// <summary>
    /// Whether the service wants progress pushes; AchievementManager throttles them to one per
    /// 10 seconds.
    /// </summary>
    bool UpdatesTracking();

    /// <summary>
    /// Reports progress; max is the achievement's Amount, or -1 when the list has no entry for it.
    /// </summary>
    void TrackAchievement(Achievement.ID id, int current, int max);

    /// <summary>
    /// Returns true when the service could answer; its answer then takes precedence over the
    /// local record.
    /// </summary>
    bool IsAchievementComplete(Achievement.ID id, out bool isComplete);

    /// <summary>
    /// Clears the progress of one achievement on the service.
    /// </summary>
    void ClearAchievementProgress(Achievement.ID id);

    /// <summary>
    /// Clears every achievement on the service.
    /// </summary>
    void ForceClearAchievements();
}
