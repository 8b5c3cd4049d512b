// Stand-in for Steamworks.NET (SteamUserStats): the user's achievements, kept in memory for the process. The ids are
// the app's list read by SteamAPI.Init; as with Steam, calls fail before Init and RequestCurrentStats, or on an
// unknown id (which also queues a warning for the warning hook).
using System.Collections.Generic;

namespace Steamworks
{
    public static class SteamUserStats
    {
        internal static bool StatsReceived;
        private static readonly List<string> AchievementNames = new List<string>();
        private static readonly Dictionary<string, bool> Achieved = new Dictionary<string, bool>();

        internal static void LoadAchievementList(string[] lines)
        {
            AchievementNames.Clear();
            foreach (string line in lines)
            {
                string name = line.Trim();
                if (name.Length > 0 && !name.StartsWith("#") && !AchievementNames.Contains(name))
                {
                    AchievementNames.Add(name);
                    if (!Achieved.ContainsKey(name))
                    {
                        Achieved[name] = false;
                    }
                }
            }
        }

        public static bool RequestCurrentStats()
        {
            StatsReceived = SteamAPI.Initialized;
            return StatsReceived;
        }

        public static uint GetNumAchievements()
        {
            return StatsReceived ? (uint)AchievementNames.Count : 0;
        }

        public static string GetAchievementName(uint iAchievement)
        {
            return StatsReceived && iAchievement < AchievementNames.Count ? AchievementNames[(int)iAchievement] : "";
        }

        public static bool GetAchievement(string pchName, out bool pbAchieved)
        {
            pbAchieved = false;
            if (!IsKnown(pchName, "GetAchievement"))
            {
                return false;
            }

            pbAchieved = Achieved[pchName];
            return true;
        }

        public static bool SetAchievement(string pchName)
        {
            if (!IsKnown(pchName, "SetAchievement"))
            {
                return false;
            }

            Achieved[pchName] = true;
            return true;
        }

        public static bool ClearAchievement(string pchName)
        {
            if (!IsKnown(pchName, "ClearAchievement"))
            {
                return false;
            }

            Achieved[pchName] = false;
            return true;
        }

        public static bool StoreStats()
        {
            return StatsReceived;
        }

        private static bool IsKnown(string name, string call)
        {
            if (!StatsReceived)
            {
                return false;
            }

            if (name == null || !AchievementNames.Contains(name))
            {
                SteamAPI.Warn(call + ": achievement '" + name + "' is not defined for this app");
                return false;
            }

            return true;
        }
    }
}
