using System.Collections.Generic;

namespace game.manager
{
    public interface IAchievementManager
    {
        bool Init();

        void Update(int elapsedMilliseconds);

        bool DisplayScreen();

        Dictionary<string, bool> ListAchievements();

        bool UnlockAchievement(string code);

        bool UnlockAllAchievements();

        bool LockAchievement(string code);

        bool ResetAchievements();

        bool Exit();
    }
}
