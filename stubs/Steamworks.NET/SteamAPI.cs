// Stand-in for Steamworks.NET (SteamAPI, SteamClient): a Steam client session held in this process, with no Steam
// client behind it. Init reads the app's achievement list from achievements.txt beside this assembly.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Steamworks
{
    public delegate void SteamAPIWarningMessageHook_t(int nSeverity, StringBuilder pchDebugText);

    public static class SteamAPI
    {
        internal const string AchievementListFile = "achievements.txt";

        internal static bool Initialized;
        internal static SteamAPIWarningMessageHook_t WarningHook;
        private static readonly Queue<string> PendingWarnings = new Queue<string>();

        // Fails, as SteamAPI_Init does without its app configuration, when the achievement list can't be read.
        public static bool Init()
        {
            if (Initialized)
            {
                return true;
            }

            string directory = Path.GetDirectoryName(typeof(SteamAPI).Assembly.Location);
            string path = Path.Combine(string.IsNullOrEmpty(directory) ? AppContext.BaseDirectory : directory,
                AchievementListFile);
            if (!File.Exists(path))
            {
                return false;
            }

            SteamUserStats.LoadAchievementList(File.ReadAllLines(path));
            Initialized = true;
            return true;
        }

        // Hands the warnings queued since the last call to the hook set with SteamClient.SetWarningMessageHook.
        public static void RunCallbacks()
        {
            while (PendingWarnings.Count > 0)
            {
                string message = PendingWarnings.Dequeue();
                if (Initialized && WarningHook != null)
                {
                    WarningHook(1, new StringBuilder(message));
                }
            }
        }

        public static void Shutdown()
        {
            Initialized = false;
            WarningHook = null;
            PendingWarnings.Clear();
            SteamUserStats.StatsReceived = false;
        }

        internal static void Warn(string message)
        {
            PendingWarnings.Enqueue(message);
        }

        internal static void CheckInitialized()
        {
            if (!Initialized)
            {
                throw new InvalidOperationException("Steamworks is not initialized.");
            }
        }
    }

    public static class SteamClient
    {
        public static void SetWarningMessageHook(SteamAPIWarningMessageHook_t pFunction)
        {
            SteamAPI.CheckInitialized();
            SteamAPI.WarningHook = pFunction;
        }
    }
}
