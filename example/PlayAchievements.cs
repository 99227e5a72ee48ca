// Play-throughs of the achievements: unlocks and progress reach Steam through the game's AchievementManager.
using System.Linq;
using Stubs;
using UnityEngine;

namespace Example
{
    public static partial class Play
    {
        /// <summary>
        /// The level's first thief is eaten as in play: once it is in, a trap's instakill (Thief.Instakill) leaves it
        /// without health, and the vacuum touching a limb makes the limb's KillBox call Thief.Explode(direction,
        /// wasPlayer: true, contact), which has the player eat it (Player.EatThief).
        /// </summary>
        public static bool EatFirstThief()
        {
            if (!Engine.RunUntil(() => Engine.Live<Thief>().Any(t => t.gameObject.activeInHierarchy), 60f)) return false;
            var thief = Engine.Live<Thief>().First(t => t.gameObject.activeInHierarchy);
            thief.Instakill();
            Engine.Step();
            var limb = thief.GetComponentInChildren<KillBox>().transform.position;
            thief.Explode((limb - Player.Instance.transform.position).normalized, true, limb);
            Engine.RunSeconds(2f);
            return true;
        }

        /// <summary>
        /// Another thief eaten: the two calls Player.EatThiefCo makes once the suck ends (the level holds too few
        /// thieves for fifty, so the run makes them itself), then a frame.
        /// </summary>
        public static void ThiefEaten()
        {
            AchievementManager.Instance.SetAchievement(Achievement.ID.FirstBlood);
            AchievementManager.Instance.TrackAchievement(Achievement.ID.FiftyKills, 1);
            Engine.Step();
        }

        static int _shown;

        static void SaySteam(string when)
        {
            foreach (var notice in SteamHost.Progress.Skip(_shown))
                Say($"  Steam progress notice at {notice.Time:0.0} s: {notice.Name} {notice.Current}/{notice.Max}");
            _shown = SteamHost.Progress.Count;
            Say($"{when}: Steam unlocked [{string.Join(", ", SteamHost.Unlocked)}], FiftyKills stat {SteamHost.Stat("FiftyKills")}, saved progress {PunkPlayerPrefs.GetInt("FiftyKills", 0)}");
        }

        /// <summary>
        /// The first thief eaten unlocks FirstBlood; FiftyKills progress adds up, is saved, reaches Steam at most
        /// once per 10 s and unlocks at 50; then nothing more is taken; clearing one and all reach Steam.
        /// </summary>
        public static bool Achievements()
        {
            _shown = 0;
            bool started = StartLevel(1);
            Say($"Level {GameUI.CurrentLevel} started: {started}; Steam client connected: {Steamworks.SteamUserStats.GetAchievement("FirstBlood", out _)}");

            bool eaten = EatFirstThief();
            SaySteam($"First thief eaten by the vacuum by {Time.time:0.0} s ({eaten})");
            ThiefEaten();
            Engine.RunSeconds(2f);
            ThiefEaten();
            SaySteam($"Two more eaten by {Time.time:0.0} s");
            Engine.RunSeconds(10f);
            SaySteam($"Queued progress sent by {Time.time:0.0} s");

            AchievementManager.Instance.ClearAchievementProgress(Achievement.ID.FiftyKills);
            SaySteam("FiftyKills progress cleared (the manager's call; no menu makes it)");

            for (int i = 0; i < 50; i++) { ThiefEaten(); Engine.RunSeconds(0.5f); }
            SaySteam($"Fifty more eaten by {Time.time:0.0} s");
            bool fifty = SteamHost.Unlocked.Contains("FiftyKills");
            ThiefEaten();
            Engine.RunSeconds(11f);
            bool noMore = SteamHost.Stat("FiftyKills") == 50;
            SaySteam($"One more eaten after the unlock (the count stays at 50: {noMore})");
            Say("Achievements unlocked this round: " + string.Join(", ", SteamHost.Unlocked));

            AchievementManager.Instance.ForceClearAchievements();
            SaySteam("All achievements cleared (the manager's call; no menu makes it)");
            Say($"Errors: {Engine.ExceptionCount}");
            return started && eaten && fifty && noMore && SteamHost.Unlocked.Count == 0 && Engine.ExceptionCount == 0;
        }
    }
}
