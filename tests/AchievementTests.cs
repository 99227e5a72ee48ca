// Achievements: unlocks and progress reach the Steam stand-in through the game's AchievementManager.
using System.Collections.Generic;
using System.Linq;
using Example;
using Stubs;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Each test drives a round through Play and Engine, then checks what reached SteamHost and the
    /// kill count saved under "FiftyKills" in PunkPlayerPrefs.
    /// </summary>
    public class AchievementTests : GameTest
    {
        // Past 10 s of game time, so the first push is not held back by the throttle.
        static void StartRoundAfterTwelveSeconds()
        {
            Assert.True(Play.StartLevel(1));
            Engine.RunUntil(() => Time.time > 12f, 10f);
        }

        [Fact]
        public void FirstThiefEatenUnlocksFirstBloodOnSteam()
        {
            Assert.True(Play.StartLevel(1));
            Assert.True(Play.EatFirstThief());
            // A single eaten thief unlocks only FirstBlood, yet it already counts as one saved
            // kill toward FiftyKills.
            Assert.Equal(new[] { "FirstBlood" }, SteamHost.Unlocked);
            Assert.Equal(1, PunkPlayerPrefs.GetInt("FiftyKills", 0));
            Assert.Equal(0, Engine.ExceptionCount);
        }

        [Fact]
        public void FiftyKillsAddsUpIsSavedPushedEveryTenSecondsUnlocksAtFiftyThenTakesNoMore()
        {
            StartRoundAfterTwelveSeconds();
            for (int i = 0; i < 3; i++) { Play.ThiefEaten(); Engine.RunSeconds(1f); }
            Assert.Equal(3, PunkPlayerPrefs.GetInt("FiftyKills", 0));
            // The kills came at about 12, 13 and 14 s. The first was pushed at once; the other two
            // fall inside the 10 s throttle.
            Assert.Single(SteamHost.Progress);
            Engine.RunSeconds(10f);
            // Ten seconds on, a second push carries the saved total of 3. Both pushes have a
            // maximum of 50.
            Assert.Equal(new uint[] { 1, 3 }, SteamHost.Progress.Select(p => p.Current));
            Assert.All(SteamHost.Progress, p => Assert.Equal(50u, p.Max));
            Assert.True(SteamHost.Progress[1].Time - SteamHost.Progress[0].Time >= 10f);

            // Kills 4 to 50 come in one frame with no waiting, and the fiftieth still unlocks
            // FiftyKills.
            for (int i = 3; i < 50; i++) Play.ThiefEaten();
            Assert.Contains("FiftyKills", SteamHost.Unlocked);
            Play.ThiefEaten();
            // The 11 s wait leaves room for another push, yet the 51st kill leaves the stat at 50.
            Engine.RunSeconds(11f);
            Assert.Equal(50, SteamHost.Stat("FiftyKills"));
            Assert.Equal(0, Engine.ExceptionCount);
        }

        [Fact]
        public void ClearingOneAndAllReachSteam()
        {
            StartRoundAfterTwelveSeconds();
            Play.ThiefEaten();
            Play.ThiefEaten();
            // Both kills come in the same frame, so only the first was pushed.
            Assert.Equal(1, SteamHost.Stat("FiftyKills"));
            AchievementManager.Instance.ClearAchievementProgress(Achievement.ID.FiftyKills);
            AchievementManager.Instance.ClearAchievementProgress(Achievement.ID.FirstBlood);
            Assert.Equal(0, SteamHost.Stat("FiftyKills"));
            Assert.Equal(0, PunkPlayerPrefs.GetInt("FiftyKills", 0));
            // Clearing FirstBlood's progress leaves it unlocked; only ForceClearAchievements below
            // removes unlocks.
            Assert.Equal(new[] { "FirstBlood" }, SteamHost.Unlocked);

            AchievementManager.Instance.ForceClearAchievements();
            Assert.Empty(SteamHost.Unlocked);
            Play.ThiefEaten();
            // After the forced clear, the next kill unlocks FirstBlood again.
            Assert.Equal(new[] { "FirstBlood" }, SteamHost.Unlocked);
            Assert.Equal(0, Engine.ExceptionCount);
        }

        [Fact]
        public void WithoutASteamClientTrackingIsOff()
        {
            var errors = new List<string>();
            System.Action<string, string> log = (kind, text) => { if (kind == "Error") errors.Add(text); };
            Engine.Logged += log;
            Play.Boot();
            // The client is turned off after Boot and before RunUntil runs the frames that reach
            // the main menu. The failure must be logged by then.
            SteamHost.ClientRunning = false;
            Assert.True(Engine.RunUntil(() => Play.MainMenuVisible, 30f));
            Play.ThiefEaten();
            // The handler is removed before the asserts, so a failing assert leaves no handler on
            // Engine.Logged.
            Engine.Logged -= log;
            Assert.Contains("The AchievementManager platform failed to initialize.", errors);
            Assert.Empty(SteamHost.Unlocked);
            Assert.Equal(0, PunkPlayerPrefs.GetInt("FiftyKills", 0));
            Assert.Equal(0, Engine.ExceptionCount);
        }
    }
}
