// Stand-in for the Steamworks API (the Steam client's user stats), kept in memory; it is not the Steam service and reaches no server.
using System.Collections.Generic;
using UnityEngine;

namespace Steamworks
{
    public static class SteamAPI
    {
        /// <summary>Starts the link to the Steam client; false when no client is running (Stubs.SteamHost.ClientRunning).</summary>
        public static bool Init()
        {
            SteamUserStats.Initialised = Stubs.SteamHost.ClientRunning;
            return SteamUserStats.Initialised;
        }
    }

    /// <summary>
    /// The current user's achievements and int stats. Changes are made to a local copy that StoreStats sends on (the
    /// host reads what was stored). Every call answers false until SteamAPI.Init has succeeded.
    /// </summary>
    public static class SteamUserStats
    {
        internal static bool Initialised;
        internal static readonly List<string> Achieved = new List<string>();
        internal static readonly Dictionary<string, int> Stats = new Dictionary<string, int>();

        public static bool SetAchievement(string name)
        {
            if (!Initialised) return false;
            if (!Achieved.Contains(name)) Achieved.Add(name);
            return true;
        }

        public static bool GetAchievement(string name, out bool achieved)
        {
            achieved = Initialised && Achieved.Contains(name);
            return Initialised;
        }

        public static bool ClearAchievement(string name)
        {
            if (!Initialised) return false;
            Achieved.Remove(name);
            return true;
        }

        public static bool SetStat(string name, int value)
        {
            if (!Initialised) return false;
            Stats[name] = value;
            return true;
        }

        /// <summary>Shows the user a progress notice for a locked achievement; false when it is already achieved.</summary>
        public static bool IndicateAchievementProgress(string name, uint current, uint max)
        {
            if (!Initialised || Achieved.Contains(name)) return false;
            Stubs.SteamHost.progress.Add(new Stubs.SteamProgress(name, current, max, Time.time));
            return true;
        }

        /// <summary>Sets every stat back to 0, and clears the achievements too when asked; StoreStats sends it on.</summary>
        public static bool ResetAllStats(bool achievementsToo)
        {
            if (!Initialised) return false;
            Stats.Clear();
            if (achievementsToo) Achieved.Clear();
            return true;
        }

        public static bool StoreStats()
        {
            if (!Initialised) return false;
            Stubs.SteamHost.Store(Achieved, Stats);
            return true;
        }
    }
}
