using System.IO;
using game.component;
using game.timer;
using game.ui;
using game.util;
using Xunit;

namespace Game.Tests
{
    [Collection("game")]
    public class LaunchTests
    {
        private readonly GameFixture _game;

        public LaunchTests(GameFixture game) => _game = game;

        [Fact]
        public void SwitchesAreParsedAsMonogameProgramReadsThem()
        {
            var arguments = new Arguments(new[] { "-windowed", "-width", "800", "--level=office", "/x:12", "-vsync", "false", "-ddebug" });

            Assert.True(arguments.HasParam("windowed"));
            Assert.True(arguments.GetBoolParam("windowed"));
            Assert.Equal(800, arguments.GetIntParam("width"));
            Assert.Equal("office", arguments.GetStringParam("level"));
            Assert.Equal(12, arguments.GetIntParam("x"));
            Assert.False(arguments.GetBoolParam("vsync", true));
            Assert.True(arguments.HasParam("ddebug"));
            Assert.False(arguments.HasParam("nosteam"));
        }

        [Fact]
        public void TheLevelSwitchOpensTheLevelOnceOnItsTileWhenTheSplashScreenCloses()
        {
            int Loads() => File.ReadAllText("logs/game.log").Split("Done loading level room_two").Length;
            var before = Loads();
            // what MonogameProgram sets for -level room_two -x 3 -y 4; the splash screen closes into the start action of Game
            _game.Run(() =>
            {
                (game.Game.LevelToOpen, game.Game.LevelX, game.Game.LevelY) = ("room_two", 3, 4);
                return UiComponent.Instance.ShowSplashScreen();
            });
            Assert.True(_game.WaitFor(() => InteractivesComponent.Instance.Enabled && InteractivesComponent.Instance.GetHero(true) is { TileX: 3, TileY: 4 }
                && !UiComponent.Instance.CurrentUiComponentInstanceOf(typeof(SplashScreen)) && Loads() > before, 20000));
            // and no other load follows while more game time passes than the splash screen's timer (2 s)
            var timer = _game.Run(() => TimerComponent.Instance.AddTimedCallback(3000, 1, false, true, null));
            Assert.True(_game.WaitFor(() => timer.Done, 20000));
            Assert.Equal(before + 1, Loads());
            _game.Run(() => game.Game.LevelToOpen = null);
        }
    }
}
