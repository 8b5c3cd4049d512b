/*
 * Wraps Steamworks as a lazily created singleton that acts as the achievement manager. Init starts
 * the Steam API once, hooks warning messages and logs the user. It then requests stats and
 * registers itself as the achievement implementation. Each achievement operation calls CheckStats,
 * sets or clears the achievement(s), then calls StoreStats once. Update pumps Steam callbacks, and
 * Exit shuts the API down.
 */
using System;
using System.Collections.Generic;
using System.Text;
using game.common;
using game.logger;
using game.manager;
using Steamworks;

namespace game
{
    public class SteamManager : IAchievementManager
    {
        // Create a new instance of log
        private static readonly Logger Logger = LogManager.GetLogger(typeof(SteamManager));

        /// <summary>
        /// These two flags let Init be called again: the Steam startup and achievement setup each
        /// run only until they have completed.
        /// </summary>
        private bool initialized;
        private bool achievementsInitialized;

        /// <summary>
        /// Lazy&lt;T&gt; built from a factory is thread-safe by default, so only one instance is
        /// ever created.
        /// </summary>
        private static readonly Lazy<SteamManager> Lazy =
            new Lazy<SteamManager>(() => new SteamManager());

        protected internal static SteamManager Instance => Lazy.Value;

        private SteamManager()
        {
        }

        public bool Init()
        {
            try
            {
                if (!initialized)
                {
                    Logger.Info("Steam Manager Init");
                    // On failure, initialized stays false, so a later Init call retries
                    // SteamAPI.Init.
                    initialized = SteamAPI.Init();
                    if (!initialized)
                    {
                        Logger.Error("[Steamworks.NET] SteamAPI_Init() failed.");
                        return false;
                    }

                    SteamAPI.RunCallbacks();

                    Logger.Info("Steam Manager Initialized");
                    SteamClient.SetWarningMessageHook(
                        new SteamAPIWarningMessageHook_t(SteamAPIDebugTextHook));

                    string name = SteamFriends.GetPersonaName();
                    CSteamID steamId = SteamUser.GetSteamID();
                    Logger.Info("Steam user : {0} (#{1})", name, steamId);
                }

                // This flag is set to true here even when CheckStats found no achievements. After
                // that, later CheckStats calls do nothing.
                if (!achievementsInitialized)
                {
                    Logger.Info("Steam Achievements Init");
                    CheckStats();
                    Logger.Info("Setting SteamManager as Achievement Manager");
                    manager.AchievementManager.Instance.AchievementManagerImpl = Instance;
                    achievementsInitialized = true;
                }

                return true;
            }
            catch (Exception e)
            {
                Logger.Warn(e, "Steam initialization failed");
                return false;
            }
        }

        public bool DisplayScreen()
        {
            return false;
        }

        public Dictionary<string, bool> ListAchievements()
        {
            return null;
        }

        public void Update(int elapsedMilliseconds)
        {
            SteamAPI.RunCallbacks();
        }

        /// <summary>
        /// Acts only while achievementsInitialized is false. A count of 0 leaves the flag false, so
        /// the next call requests stats again.
        /// </summary>
        private void CheckStats()
        {
            if (!achievementsInitialized)
            {
                // Request user stats.
                bool checkStats = SteamUserStats.RequestCurrentStats();
                if (checkStats)
                {
                    uint numAchievements = SteamUserStats.GetNumAchievements();
                    achievementsInitialized = numAchievements != 0;
                    Logger.Info("Found {0} achievements ", numAchievements.ToString());
                    for (uint i = 0; i < numAchievements; i++)
                    {
                        string achievement = SteamUserStats.GetAchievementName(i);
                        SteamUserStats.GetAchievement(achievement, out bool achieved);
                        Logger.Debug(" - #{0} {1} - {2}locked", i.ToString(), achievement,
                            achieved ? "un" : "");
                    }
                }
                else
                {
                    Logger.Warn("Not able to load steam stats");
                }
            }
        }

        /// <summary>
        /// Returns true regardless of whether the Steam calls succeed.
        /// </summary>
        public bool UnlockAchievement(string id)
        {
            CheckStats();
            SteamUserStats.SetAchievement(id);
            SteamUserStats.StoreStats();
            return true;
        }

        /// <summary>
        /// Walks indices 0 to count-1, sets each achievement by name, and commits all of them with
        /// a single StoreStats call.
        /// </summary>
        public bool UnlockAllAchievements()
        {
            CheckStats();
            // get number of achievements
            uint numAchievements = SteamUserStats.GetNumAchievements();
            for (uint i = 0; i < numAchievements; i++)
            {
                string achievementName = SteamUserStats.GetAchievementName(i);
                SteamUserStats.SetAchievement(achievementName);
            }

            SteamUserStats.StoreStats();
            return true;
        }

        public bool LockAchievement(string id)
        {
            CheckStats();
            SteamUserStats.ClearAchievement(id);
            SteamUserStats.StoreStats();
            return true;
        }

        /// <summary>
        /// Mirrors UnlockAllAchievements but clears each achievement instead, again committing with
        /// one StoreStats.
        /// </summary>
        public bool ResetAchievements()
        {
            CheckStats();
            // get number of achievements
            uint numAchievements = SteamUserStats.GetNumAchievements();
            for (uint i = 0; i < numAchievements; i++)
            {
                string achievementName = SteamUserStats.GetAchievementName(i);
                SteamUserStats.ClearAchievement(achievementName);
            }

            SteamUserStats.StoreStats();
            return true;
        }

        public bool Exit()
        {
            SteamAPI.Shutdown();
            return true;
        }

        /// <summary>
        /// Logs every Steam warning at Warn level, writing "null" when no text is given; nSeverity
        /// is not used.
        /// </summary>
        private static void SteamAPIDebugTextHook(int nSeverity,
            StringBuilder pchDebugText)
        {
            Logger.Warn(pchDebugText != null ? pchDebugText.ToString() : "null");
        }
    }
}
