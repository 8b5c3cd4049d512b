using game.manager;
using game.storage;
using Xunit;

namespace Game.Tests
{
    [Collection("Storage")]
    public class AchievementTests
    {
        [Fact]
        public void LocalAchievementsAreUnlockedLockedAndResetInADbx()
        {
            StorageManager.Instance.StorageImpl = new MemoryStorageManager();
            StorageManager.Instance.Init();
            var manager = new LocalAchievementManager();
            manager.Init();

            Assert.True(manager.UnlockAchievement("achievement_03"));
            Assert.False(manager.UnlockAchievement("achievement_03"));
            manager.UnlockAchievement("achievement_07");
            Assert.Equal(new[] { "achievement_03", "achievement_07" }, new LocalAchievementManager().UnlockedAchievements);

            // -resetachievement ID
            manager.LockAchievement("achievement_03");
            Assert.Equal(new[] { "achievement_07" }, new LocalAchievementManager().UnlockedAchievements);

            // -resetachievements
            manager.ResetAchievements();
            Assert.Empty(new LocalAchievementManager().UnlockedAchievements);
            Assert.True(StorageManager.Instance.FileExists(manager.GetRecordManagerPath(), out bool exists) && exists);
        }
    }
}
