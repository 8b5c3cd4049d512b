using System.Text;
using game.input;
using game.setting;
using game.storage;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace Game.Tests
{
    [Collection("Storage")]
    public class SettingsTests
    {
        static void ReadSettingsFrom(string text)
        {
            StorageManager.Instance.WriteBytes("/settings.txt", Encoding.UTF8.GetBytes(text), false);
            SettingsManager.Instance.ReadSettings();
        }

        [Fact]
        public void SettingsTxtIsReadAppliedAndWrittenBack()
        {
            StorageManager.Instance.StorageImpl = new MemoryStorageManager();
            StorageManager.Instance.Init();
            try
            {
                ReadSettingsFrom("music.volume=42\ngamma=90\ntext.reveal=false\ninput.keyboard.up=38\nnot.a.setting=1\nlanguage=");

                Assert.Equal(42, SettingsManager.Instance.MusicVolume);
                Assert.Equal(90, SettingsManager.Instance.Gamma);
                Assert.False(SettingsManager.Instance.TextReveal);
                Assert.Equal(Keys.Up, InputComponent.KEY_UP.Keycode1);

                SettingsManager.Instance.SaveSettings();
                string written = Encoding.UTF8.GetString(StorageManager.Instance.ReadBytes("/settings.txt", false));
                Assert.Contains("music.volume=42\n", written);
                Assert.Contains("input.keyboard.up=38\n", written);
                Assert.Contains("graphics.resolution=0x0\n", written);
                Assert.DoesNotContain("not.a.setting", written);
            }
            finally
            {
                ReadSettingsFrom("music.volume=70\ngamma=120\ntext.reveal=true\ninput.keyboard.up=87");
            }
        }
    }
}
