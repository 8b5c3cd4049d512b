using System.Text;
using game.input;
using game.setting;
using game.storage;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace Game.Tests
{
    /// <summary>What the options, gamma and key binding screens change, written to settings.txt and read back at the next start.</summary>
    [Collection("settings")]
    public class ScreenSettingsTests
    {
        private static string SettingsFile()
        {
            return Encoding.UTF8.GetString(StorageManager.Instance.ReadBytes("/settings.txt", false));
        }

        [Fact]
        public void OptionsAreWrittenToSettingsAndReadBackAtTheNextStart()
        {
            StorageManager.Instance.StorageImpl = new MemoryStorageManager();
            StorageManager.Instance.Init();
            var settings = SettingsManager.Instance;
            SettingsGeneral.LOCALE.Value = "fr";
            SettingsGeneral.MUSIC_VOLUME.Value = "42";
            SettingsGeneral.SOUND_VOLUME.Value = "17";
            SettingsGeneral.GAMMA.Value = "180";
            settings.SaveSettings();
            Assert.Contains("language=fr", SettingsFile());

            SettingsGeneral.LOCALE.Value = "en";
            SettingsGeneral.MUSIC_VOLUME.Value = "70";
            SettingsGeneral.GAMMA.Value = "120";
            settings.ReadSettings();

            Assert.Equal("fr", settings.Locale);
            Assert.Equal(42, settings.MusicVolume);
            Assert.Equal(17, settings.SoundVolume);
            Assert.Equal(180, settings.Gamma);
        }

        [Fact]
        public void AKeyBindingIsSavedAndAppliedToTheInputComponent()
        {
            StorageManager.Instance.StorageImpl = new MemoryStorageManager();
            StorageManager.Instance.Init();
            SettingsKeyboard.KEY_UP.Value = ((int)Keys.Z).ToString();
            SettingsManager.Instance.SaveSettings();
            SettingsManager.Instance.LoadKeySettings();

            Assert.Contains("input.keyboard.up=" + (int)Keys.Z, SettingsFile());
            Assert.Equal(Keys.Z, InputComponent.KEY_UP.Keycode1);
            Assert.Equal(Keys.Up, InputComponent.KEY_UP.KeycodeHardcoded);
            SettingsKeyboard.KEY_UP.Value = SettingsKeyboard.KEY_UP.DefaultValue;
        }
    }
}
