// Host side of the Steamworks stand-in (not part of Steamworks): starts or withholds the client, shows what the game stored.
using System.Collections.Generic;
using Steamworks;

namespace Stubs
{
    /// <summary>A progress notice the game showed through IndicateAchievementProgress, at game time Time.</summary>
    public readonly record struct SteamProgress(string Name, uint Current, uint Max, float Time);

    /// <summary>What the Steam client holds for the user. Engine.Reset clears it and lets the client run again.</summary>
    public static class SteamHost
    {
        static readonly List<string> unlocked = new List<string>();
        static readonly Dictionary<string, int> stats = new Dictionary<string, int>();
        internal static readonly List<SteamProgress> progress = new List<SteamProgress>();

        static SteamHost()
        {
            Engine.OnReset(() =>
            {
                ClientRunning = true;
                SteamUserStats.Initialised = false;
                SteamUserStats.Achieved.Clear();
                SteamUserStats.Stats.Clear();
                unlocked.Clear();
                stats.Clear();
                progress.Clear();
            });
        }

        /// <summary>Whether a Steam client is running for SteamAPI.Init to connect to.</summary>
        public static bool ClientRunning { get; set; } = true;

        /// <summary>The stored achievements, in the order they were first stored.</summary>
        public static IReadOnlyList<string> Unlocked => unlocked;

        /// <summary>A stored stat (0 when never stored).</summary>
        public static int Stat(string name) => stats.TryGetValue(name, out int value) ? value : 0;

        /// <summary>Every progress notice shown, in order.</summary>
        public static IReadOnlyList<SteamProgress> Progress => progress;

        internal static void Store(List<string> achieved, Dictionary<string, int> values)
        {
            unlocked.RemoveAll(name => !achieved.Contains(name));
            foreach (var name in achieved) if (!unlocked.Contains(name)) unlocked.Add(name);
            stats.Clear();
            foreach (var pair in values) stats[pair.Key] = pair.Value;
        }
    }
}
