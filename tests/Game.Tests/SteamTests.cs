using game;
using Steamworks;
using Xunit;

namespace Game.Tests
{
    public class SteamTests
    {
        [Fact]
        public void SteamManagerUnlocksAndClearsAnAchievement()
        {
            Assert.True(SteamManager.Instance.Init());
            Assert.Same(SteamManager.Instance, game.manager.AchievementManager.Instance.AchievementManagerImpl);

            Assert.True(game.manager.AchievementManager.Instance.UnlockAchievement("achievement_03"));
            Assert.True(SteamUserStats.GetAchievement("achievement_03", out bool unlocked));
            Assert.True(unlocked);

            Assert.True(game.manager.AchievementManager.Instance.LockAchievement("achievement_03"));
            SteamUserStats.GetAchievement("achievement_03", out unlocked);
            Assert.False(unlocked);
        }
    }
}
