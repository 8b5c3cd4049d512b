/*
 * Forwards every achievement operation to an optional implementation stored in
 * AchievementManagerImpl, reached through a lazily created shared Instance. When no implementation
 * is set, Update does nothing and every boolean operation reports false. ListAchievements then
 * falls back to GetAchievementList, a static catalogue built from text keys with every entry
 * locked. LocalAchievementManager uses that same catalogue in its Init.
 */
using game.logger;
using System.Collections.Generic;
using System.Linq;

namespace game.manager
{
    public class AchievementManager : IAchievementManager
    {
        static readonly Logger Logger = LogManager.GetLogger(typeof(AchievementManager));
        static readonly System.Lazy<AchievementManager> Lazy = new(() => new AchievementManager());

        public static AchievementManager Instance => Lazy.Value;

        public IAchievementManager? AchievementManagerImpl;

        /// <summary>
        /// Always returns false, even when an implementation is set; the implementation's own Init
        /// result is discarded.
        /// </summary>
        public bool Init()
        {
            AchievementManagerImpl?.Init();
            return false;
        }

        public void Update(int elapsedMilliseconds)
        {
            AchievementManagerImpl?.Update(elapsedMilliseconds);
        }

        public bool DisplayScreen()
        {
            return AchievementManagerImpl != null && AchievementManagerImpl.DisplayScreen();
        }

        public static Dictionary<string, bool> GetAchievementList()
        {
            Logger.Info("Creating default achievement list");

            Dictionary<string, bool> achievements = new();

            // read dictionary to list achievements
            HashSet<string> achievementKeys = text.TextManager.Instance.GetKeys(s => s.StartsWith("achievement") && s.EndsWith(".aname"));

            Logger.Info("Listing {0} achievements", achievementKeys.Count);
            foreach (string key in achievementKeys)
            {
                // Keeps only the text before the first dot, so a key such as "achievement_x.aname"
                // becomes "achievement_x". Keys that share that prefix collapse into a single
                // entry that starts locked.
                string final = key.Split(new[] { '.' })[0];
                Logger.Debug(" - {0}", final);

                achievements[final] = false;
            }

            return achievements;
        }

        public Dictionary<string, bool> ListAchievements()
        {
            Dictionary<string, bool>? result = null;
            if (AchievementManagerImpl != null)
            {
                result = AchievementManagerImpl.ListAchievements();
            }

            // The catalogue is used both when no implementation is set and when the implementation
            // returns null.
            result ??= GetAchievementList();

            return result;
        }

        public bool UnlockAchievement(string code)
        {
            // This and the remaining operations report false when no implementation is set.
            // Otherwise they return whatever the implementation returns.
            return AchievementManagerImpl != null && AchievementManagerImpl.UnlockAchievement(code);
        }

        public bool UnlockAllAchievements()
        {
            return AchievementManagerImpl != null && AchievementManagerImpl.UnlockAllAchievements();
        }

        public bool LockAchievement(string code)
        {
            return AchievementManagerImpl != null && AchievementManagerImpl.LockAchievement(code);
        }

        public bool ResetAchievements()
        {
            return AchievementManagerImpl != null && AchievementManagerImpl.ResetAchievements();
        }

        public bool Exit()
        {
            return AchievementManagerImpl != null && AchievementManagerImpl.Exit();
        }
    }
}
