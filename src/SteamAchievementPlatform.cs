using Steamworks;

/// <summary>
/// The Steam achievements platform. Each achievement is kept on Steam under its ID name, and so is
/// the stat that holds a Progress achievement's count.
/// </summary>
public class SteamAchievementPlatform : IAchievementPlatform
{
	public bool Setup()
	{
		return SteamAPI.Init();
	}

	public void SetAchievement(Achievement.ID id)
	{
		SteamUserStats.SetAchievement(id.ToString());
		SteamUserStats.StoreStats();
	}

	/// <summary>
	/// Steam shows the player a notice for progress, so progress is pushed.
	/// </summary>
	public bool UpdatesTracking()
	{
		return true;
	}

	public void TrackAchievement(Achievement.ID id, int current, int max)
	{
		SteamUserStats.SetStat(id.ToString(), current);
		SteamUserStats.StoreStats();

		// A max of -1 means the list has no entry, so there is nothing to show progress against.
		if (max > 0)
			SteamUserStats.IndicateAchievementProgress(id.ToString(), (uint)current, (uint)max);
	}

	public bool IsAchievementComplete(Achievement.ID id, out bool isComplete)
	{
		return SteamUserStats.GetAchievement(id.ToString(), out isComplete);
	}

	public void ClearAchievementProgress(Achievement.ID id)
	{
		SteamUserStats.SetStat(id.ToString(), 0);
		SteamUserStats.ClearAchievement(id.ToString());
		SteamUserStats.StoreStats();
	}

	public void ForceClearAchievements()
	{
		SteamUserStats.ResetAllStats(true);
		SteamUserStats.StoreStats();
	}
}
