using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Lazily created singleton. Progress is held in memory and persisted through PunkPlayerPrefs,
/// keyed by the ID name.
/// </summary>
public class AchievementManager
{
    private static AchievementManager _instance;
    public static AchievementManager Instance { get { return _instance ?? (_instance = new AchievementManager()); } }

	private readonly Dictionary<Achievement.ID, Achievement> _cachedAchievements = new Dictionary<Achievement.ID, Achievement>();

    private readonly Dictionary<Achievement.ID, int> _currentAchievementProgress = new Dictionary<Achievement.ID, int>();
    private readonly Dictionary<Achievement.ID, bool> _completedAchievements = new Dictionary<Achievement.ID, bool>();
    
	private AchievementList _list;
	
	private readonly IAchievementPlatform _platform;
	private readonly MonoBehaviour _trackingObject;
    private float _lastUpdateTime;
    private Coroutine _trackingUpdateCoroutine;
    private readonly HashSet<Achievement.ID> _waitingAchievementIds = new HashSet<Achievement.ID>();
    
    /// <summary>
    /// Stored progress equal to this marks an achievement as completed; IsAchievementComplete
    /// compares against it.
    /// </summary>
    private const int CompleteValue = -3;

	/// <summary>
	/// Static, so once tracking is switched off it stays off for the rest of the session.
	/// </summary>
	private static bool _trackAchievements = true;

    public AchievementManager()
    {
		_platform = new SteamAchievementPlatform();
        if (_platform == null)
		{
			_trackAchievements = false;
			return;
		}

		if (!_platform.Setup())
		{
			Debug.LogError("The AchievementManager platform failed to initialize.");
			_trackAchievements = false;
			return;
		}
		
		// This class is not a MonoBehaviour, so a separate object hosts its coroutines.
		// DontDestroyOnLoad keeps queued tracking updates alive across scene loads.
		_trackingObject = new GameObject("AchievementManagerTracking", typeof(AchievementUpdater)).GetComponent<AchievementUpdater>();
		Object.DontDestroyOnLoad(_trackingObject.gameObject);
    }
    
    public void SetList(AchievementList list)
    {
		// The first list set wins; later calls are ignored.
		if (_list == null)
			_list = list;
    }

    /// <summary>
    /// Sets an achievement as achieved. Should be called instead of using the platform class directly.
    /// </summary>
    /// <param name="id">The achievement to set as completed.</param>
    public void SetAchievement(Achievement.ID id)
    {
		if (!_trackAchievements)
			return;

		Debug.Log("Achievement unlocked " + id);

        // Recorded locally and saved so IsAchievementComplete can answer from the cache or prefs
        // when the platform cannot.
        _completedAchievements[id] = true;
        SaveAchievementProgress(id.ToString(), CompleteValue);
        _platform.SetAchievement(id);
    }

    /// <summary>
    /// Tracks an achievement completion amount. Used to track increment progress towards an achievement.
    /// </summary>
    /// <param name="id">The achievement to increment.</param>
    /// <param name="amount">The amount to increment.</param>
    public void TrackAchievement(Achievement.ID id, int amount = 1)
    {
		if (!_trackAchievements)
			return;

		// Completed achievements take no further progress.
		if (IsAchievementComplete(id))
            return;

		int completionAmount;
        // On first use in a session the total is seeded from saved progress, which defaults to 0.
        if (!_currentAchievementProgress.TryGetValue(id, out completionAmount))
        {
            completionAmount = LoadAchievementProgress(id.ToString());
        }
        
        completionAmount += amount;
        _currentAchievementProgress[id] = completionAmount;

        // Must run after the dictionary write, because Progress validation reads
        // _currentAchievementProgress[id].
        if (CheckComplete(id))
        {
			SetAchievement(id);
        }
        else
        {
            // Progress is saved only on the not-complete path.
            SaveAchievementProgress(id.ToString(), completionAmount);
            if (_platform.UpdatesTracking())
                CheckTrackingUpdate(id);
        }
    }

    private void CheckTrackingUpdate(Achievement.ID id)
    {
        // Throttles platform pushes to one immediate push per 10 s; later ones are batched, and
        // while a batch waits, new updates join it. Example: a push at t=3, then another at t=7,
        // queues the second and sends it at about t=17.
        if (_trackingUpdateCoroutine == null && Time.time - _lastUpdateTime > 10f)
        {
            _platform.TrackAchievement(id, _currentAchievementProgress[id], GetMaxAchievementProgress(id));
            _lastUpdateTime = Time.time;
        }
        else
        {
            // The HashSet collapses repeated updates for one id into a single call.
            _waitingAchievementIds.Add(id);
            if (_trackingUpdateCoroutine == null)
                _trackingUpdateCoroutine = _trackingObject.StartCoroutine(UpdateTracking());
        }
    }

    private IEnumerator UpdateTracking()
    {
        yield return new WaitForSeconds(10f);
        // Sends each id's value at flush time, not the value it had when queued.
        foreach (var waitingId in _waitingAchievementIds)
        {
            _platform.TrackAchievement(waitingId, _currentAchievementProgress[waitingId], GetMaxAchievementProgress(waitingId));
        }
        _lastUpdateTime = Time.time;
        _waitingAchievementIds.Clear();
        // Cleared so the next throttled update starts a new coroutine.
        _trackingUpdateCoroutine = null;
    }

    private bool CheckComplete(Achievement.ID id)
    {
		var achievement = GetAchievementDetails(id);

		if (achievement == null)
			return false;

		switch (achievement.ValidationType)
        {
			case Achievement.Validation.OneOff:
                return true;
			case Achievement.Validation.Progress:
				// An Amount of 0 or less completes on the first track.
				return achievement.Amount <= _currentAchievementProgress[id];
			case Achievement.Validation.Custom:
                return CustomValidation(id);
        }
        
        return false;
    }

	/// <summary>
	/// A linear scan runs once per id and then uses the cache; ids not found are not cached and are
	/// rescanned on every call. Requires SetList first, otherwise _list is null and this throws.
	/// </summary>
	private Achievement GetAchievementDetails(Achievement.ID id)
	{
		Achievement result;
		if (_cachedAchievements.TryGetValue(id, out result))
			return result;


		foreach(var a in _list.Achievements)
		{
			if (a.Identifier == id)
			{
				_cachedAchievements[id] = a;
				return a;
			}
		}

		return null;
	}

    private int GetMaxAchievementProgress(Achievement.ID id)
    {
        var achievement = GetAchievementDetails(id);

        // -1 means no matching entry; it is passed on to the platform as the max.
        if (achievement == null)
            return -1;

        return achievement.Amount;
    }

    private bool CustomValidation(Achievement.ID id)
    {
        return false;
    }
    
    
    private bool IsAchievementComplete(Achievement.ID id)
    {
        bool isComplete;
        // The platform's answer takes precedence; the local cache and saved value are used only
        // when it cannot answer.
        if (_platform.IsAchievementComplete(id, out isComplete))
        {
            return isComplete;
        }
       
        if (!_completedAchievements.TryGetValue(id, out isComplete))
        {
            // Read from prefs once per id, then cached.
            isComplete = LoadAchievementProgress(id.ToString()) == CompleteValue;
            _completedAchievements[id] = isComplete;
        }
        return isComplete;
    }

    /// <summary>
    /// Clears all progress for a single achievement.
    /// </summary>
    /// <param name="id">The achievement to clear.</param>
    public void ClearAchievementProgress(Achievement.ID id)
    {
		if (!_trackAchievements)
			return;

		// Completed achievements are not cleared.
		if (IsAchievementComplete(id))
            return;

        _currentAchievementProgress[id] = 0;
        SaveAchievementProgress(id.ToString(), 0);
        _platform.ClearAchievementProgress(id);
    }

    /// <summary>
    /// Clears all progress. NOTE: Cannot be undone!
    /// </summary>
    public void ForceClearAchievements()
    {
		if (!_trackAchievements)
			return;

        // The local totals and saved prefs are cleared along with the platform.
        _completedAchievements.Clear();
        foreach (Achievement.ID id in System.Enum.GetValues(typeof(Achievement.ID)))
        {
            _currentAchievementProgress[id] = 0;
            SaveAchievementProgress(id.ToString(), 0);
        }
        _platform.ForceClearAchievements();
    }

    private int LoadAchievementProgress(string id)
    {
        return PunkPlayerPrefs.GetInt(id, 0);
    }

    private void SaveAchievementProgress(string id, int progress)
    {
        PunkPlayerPrefs.SetInt(id, progress);
    }
}
