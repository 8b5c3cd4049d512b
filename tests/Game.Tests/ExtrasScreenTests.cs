using System.Collections.Generic;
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
    }
}
