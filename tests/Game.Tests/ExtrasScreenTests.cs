using System.Collections.Generic;
using game.sound;
using game.ui;
using game.video;
using Xunit;

namespace Game.Tests
{
    /// <summary>The extras menu's screens, used as the user uses them, inside the running game.</summary>
    [Collection("game")]
    public class ExtrasScreenTests
    {
        private readonly GameFixture _game;

        public ExtrasScreenTests(GameFixture game) => _game = game;

        [Fact]
        public void AWatchedVideoReplaysThroughTheSlideshowAndComesBackToTheListAndAnUnwatchedOneIsRefused()
        {
            var cutscenes = CutsceneComponent.Instance;
            var watched = _game.Run(() => new List<string>(cutscenes.WatchedVideos));
            try
            {
                var screen = _game.Run(() =>
                {
                    cutscenes.WatchedVideos.Remove("Tape_02");
                    if (!cutscenes.WatchedVideos.Contains("Tape_01")) cutscenes.WatchedVideos.Add("Tape_01");
                    return UiComponent.Instance.ShowVideosScreen("button.videoclub", "ui_ico_videoclub", "ui_start_background_videoclub",
                        new List<string> { "Tape_01", "Tape_02" });
                });
                Assert.True(_game.WaitFor(() => UiComponent.Instance.CurrentUiComponentInstanceOf(typeof(VideosScreen)), 10000));

                _game.Run(() => { screen.PlayItem(1); return 0; });
                Assert.False(_game.WaitFor(() => !UiComponent.Instance.CurrentUiComponentInstanceOf(typeof(VideosScreen)), 1000));

                _game.Run(() => { screen.PlayItem(0); return 0; });
                Assert.True(_game.WaitFor(() => UiComponent.Instance.CurrentUiComponentInstanceOf(typeof(Slide)) && cutscenes.IsPlaying, 10000));
                Assert.True(_game.WaitFor(() => UiComponent.Instance.CurrentUiComponentInstanceOf(typeof(VideosScreen)), 15000));
                Assert.False(_game.Run(() => cutscenes.IsPlaying));
            }
            finally
            {
                _game.Run(() =>
                {
                    cutscenes.WatchedVideos.Clear();
                    cutscenes.WatchedVideos.AddRange(watched);
                    cutscenes.SaveWatchedVideos();
                    UiComponent.Instance.ShowStartMenu();
                    return 0;
                });
            }
        }

        [Fact]
        public void TheSoundtrackChainsToTheNextMusicWhenOneEnds()
        {
            string Playing() => SoundMusicComponent.Instance.PlayingMusicChannel1?.Music?.Name?.ToLowerInvariant();
            try
            {
                var screen = _game.Run(() => UiComponent.Instance.ShowOstScreen());
                Assert.True(_game.WaitFor(() => UiComponent.Instance.CurrentUiComponentInstanceOf(typeof(OstScreen)), 10000));

                Assert.Equal("meet_and_greet_01", _game.Run(() => { screen.PlayItem(0); return Playing(); }));
                Assert.True(_game.WaitFor(() => Playing() == "a great place to work", 10000));
            }
            finally
            {
                // leaving the soundtrack stops it and goes back to the extras menu
                _game.Run(() => { UiComponent.Instance.ShowStartMenu(); return 0; });
                _game.WaitFor(() => UiComponent.Instance.CurrentUiComponentInstanceOf(typeof(ExtrasMenu)), 10000);
                _game.Run(() => { UiComponent.Instance.ShowStartMenu(); return 0; });
            }
        }
    }
}
