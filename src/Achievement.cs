using System;
using UnityEngine;

/// <summary>
/// Serializable so entries can be edited inside AchievementList's array.
/// </summary>
[Serializable]
public class Achievement
{
	/// <summary>
	/// The unique identifier for the achievement.
	/// </summary>
	public ID Identifier;
	
	/// <summary>
	/// The displayed achievement title.
	/// </summary>
	public string Title;
	
	/// <summary>
	/// The displayed achievement description.
	/// </summary>
	public string Description;

	/// <summary>
	/// The displayed achievement description when the achievement is still locked.
	/// </summary>
	public string LockedDescription;
	
	/// <summary>
	/// The type of prize for completing the achievement.
	/// </summary>
	public Grade Value;
	
	/// <summary>
	/// Experimental.  Whether the achievement should be hidden before it is completed.
	/// </summary>
	public bool Hidden;
	
	/// <summary>
	/// How the achievement should be validated for progress.
	/// </summary>
	public Validation ValidationType;
	
	/// <summary>
	/// The amount required to complete the achievement when using the Progress validation.
	/// </summary>
	public int Amount;

	/// <summary>
	/// (Required, but can be transparent) Oculus-specific icons for achievement
	/// </summary>
	public IconPair OculusIcons;

	/// <summary>
	/// (Required, but can be transparent) PS4-specific icon for achievement
	/// </summary>
	public Texture2D PS4Icon;

	/// <summary>
	/// (Required, but can be transparent) Steam-specific icons for achievement
	/// </summary>
	public IconPair SteamIcons;
	
	/// <summary>
	/// The grouping for the achievement for Steam, PSN or Oculus. Required unless Validation method is Custom.
	/// </summary>
	public enum ID
	{
		/// <summary>
		/// Unity serializes these as integers, so inserting or reordering members shifts values
		/// already stored in assets. The member names, via ToString, are also the save keys in
		/// AchievementManager, so renaming one orphans its saved progress.
		/// </summary>
		FirstBlood,
		Ice,
		Fan,
		Soap,
		KnifeHack,
		Coffee,
		Shower,
		Fireplace,
		Window,
        Collateral,
        FiftyKills,
        Accuracy,
        FullyClean,
        Chase,

        /// <summary>
        /// Custom, here for legacy achievements.
        /// </summary>
        SRank,
        CompleteAll
	}
	
	/// <summary>
	/// The prize value given for a completed achievement.
	/// </summary>
	public enum Grade
	{
		/// <summary>
		/// Stored as integers too; keep the order stable.
		/// </summary>
		Bronze,
		Silver,
		Gold,
		Platinum
	}
	
	/// <summary>
	/// The type for how progress should be tracked.
	/// <b>OneOff</b> will award immediately.
	/// <b>Progress</b> will utilize the amount of a single stat as tracked by TrackAchievement()
	/// <b>Custom</b> will utilize a custom solution provided.
	/// </summary>
	public enum Validation
	{
		/// <summary>
		/// In AchievementManager, OneOff completes on the first TrackAchievement call, Progress
		/// once the tracked total reaches Amount, and Custom defers to CustomValidation.
		/// </summary>
		OneOff,
		Progress,
		Custom
	}

    [Serializable]
    public struct IconPair
    {
        public Texture2D Unlocked;
        public Texture2D Locked;
    }
}
