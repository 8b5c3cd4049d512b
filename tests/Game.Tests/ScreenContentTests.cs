using System.Collections.Generic;
using System.Linq;
using game.manager;
using game.setting;
using game.text;
using Xunit;

namespace Game.Tests
{
    /// <summary>The texts the options and achievements screens show, from the bundles under content/string.</summary>
    [Collection("settings")]
    public class ScreenContentTests
    {
        [Fact]
        public void EachLocaleTheOptionsOfferHasItsOwnNameAndChangingItReloadsTheTexts()
        {
            var names = new HashSet<string>();
            try
            {
                foreach (var locale in SettingsManager.Instance.AvailableLocales)
                {
                    SettingsGeneral.LOCALE.Value = locale;
                    TextManager.Instance.InitBundles();
                    Assert.True(names.Add(TextManager.Instance.GetText("locale.name", null, true)), locale);
                }
            }
            finally
            {
                SettingsGeneral.LOCALE.Value = "en";
                TextManager.Instance.InitBundles();
            }

            Assert.Equal(14, names.Count);
        }

        [Fact]
        public void TheLocalAchievementManagerListsTheAchievementsOfTheTextKeys()
        {
            SettingsGeneral.LOCALE.Value = "en";
            TextManager.Instance.InitBundles();
            var manager = new LocalAchievementManager();
            manager.Init();

            var achievements = manager.ListAchievements();

            Assert.Equal(48, achievements.Count);
            Assert.Contains("achievement_00", achievements.Keys);
            Assert.All(achievements.Keys, id => Assert.NotEqual(id + ".aname", TextManager.Instance.GetText(id + ".aname")));
        }
    }
}
