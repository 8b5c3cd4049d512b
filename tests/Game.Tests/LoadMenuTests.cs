using System.Linq;
using game.input;
using game.component;
using game.level;
using game.persistence;
using game.storage;
using game.ui;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace Game.Tests
{
    /// <summary>The load menu, as Continue shows it, inside the running game.</summary>
    [Collection("game")]
    public class LoadMenuTests
    {
        private readonly GameFixture _game;

        public LoadMenuTests(GameFixture game) => _game = game;

        [Fact]
        public void TheDeleteKeyDeletesTheSelectedSaveFromTheListAndTheDisk()
        {
            // a save made in play, as the in-game menu's Shift+F5 makes it
            _game.LoadLevel("game_start", 10, 10);
            var before = _game.Run(() => PersistenceManager.Instance.ListPojoByDate().Select(p => p.Name).ToList());
            var saved = _game.Run(() =>
            {
                PersistenceManager.Instance.SaveState();
                return PersistenceManager.Instance.ListPojoByDate().Last().Name;
            });
            try
            {
                Assert.DoesNotContain(saved, before);
                var menu = _game.Run(() => UiComponent.Instance.ShowLoadMenu(() => UiComponent.Instance.ShowStartMenu()));
                Assert.True(_game.WaitFor(() => UiComponent.Instance.CurrentUiComponentInstanceOf(typeof(LoadMenu)), 10000));

                // the newest save is the first row, selected when the menu shows
                var after = _game.Run(() =>
                {
                    menu.KeyListener.KeyPressed(new KeyEvent { Key = Keys.Delete, Pressed = true });
                    return PersistenceManager.Instance.ListPojoByDate().Select(p => p.Name).ToList();
                });

                Assert.Equal(before, after);
                StorageManager.Instance.FileExists(saved, out var exists);
                Assert.False(exists);
            }
            finally
            {
                _game.Run(() =>
                {
                    PersistenceManager.Instance.DeleteState(saved);
                    UiComponent.Instance.QuitGame();
                    return 0;
                });
                _game.WaitFor(() => UiComponent.Instance.CurrentUiComponentInstanceOf(typeof(StartMenu)), 10000);
            }
        }

        [Fact]
        public void EnterAfterTheMouseMovedOffTheRowsLoadsNothing()
        {
            _game.LoadLevel("game_start", 10, 10);
            var saved = _game.Run(() =>
            {
                PersistenceManager.Instance.SaveState();
                return PersistenceManager.Instance.ListPojoByDate().Last().Name;
            });
            try
            {
                var menu = _game.Run(() => UiComponent.Instance.ShowLoadMenu(() => UiComponent.Instance.ShowStartMenu()));
                Assert.True(_game.WaitFor(() => UiComponent.Instance.CurrentUiComponentInstanceOf(typeof(LoadMenu)), 10000));
                _game.Run(() =>
                {
                    // the first move of the mouse unselects the rows
                    menu.MouseListener.MouseMoved(new MouseEvent());
                    menu.KeyListener.KeyPressed(new KeyEvent { Key = Keys.Enter, Pressed = true });
                    return 0;
                });

                Assert.True(_game.Run(() => UiComponent.Instance.CurrentUiComponentInstanceOf(typeof(LoadMenu)) && LevelComponent.Instance.CurrentMap?.Name == "game_start"));
            }
            finally
            {
                _game.Run(() =>
                {
                    PersistenceManager.Instance.DeleteState(saved);
                    UiComponent.Instance.QuitGame();
                    return 0;
                });
                _game.WaitFor(() => UiComponent.Instance.CurrentUiComponentInstanceOf(typeof(StartMenu)), 10000);
            }
        }

        [Fact]
        public void TheLastRowLoadsTheGlitchCorridorAndTheGamePlaysOn()
        {
            // the row shows once a save exists
            _game.LoadLevel("game_start", 10, 10);
            var saved = _game.Run(() =>
            {
                PersistenceManager.Instance.SaveState();
                return PersistenceManager.Instance.ListPojoByDate().Last().Name;
            });
            var menu = _game.Run(() => UiComponent.Instance.ShowLoadMenu(() => UiComponent.Instance.ShowStartMenu()));
            Assert.True(_game.WaitFor(() => UiComponent.Instance.CurrentUiComponentInstanceOf(typeof(LoadMenu)), 10000));
            _game.Run(() =>
            {
                menu.KeyListener.KeyPressed(new KeyEvent { Key = Keys.End, Pressed = true });
                menu.KeyListener.KeyPressed(new KeyEvent { Key = Keys.Enter, Pressed = true });
                PersistenceManager.Instance.DeleteState(saved);
                return 0;
            });

            Assert.True(_game.WaitFor(() => LevelComponent.Instance.CurrentMap?.Name == "02_Glitch_Memory_Corridor"
                && InteractivesComponent.Instance.Enabled && InputComponent.Instance.Enabled, 20000));
            Assert.Equal((5, 5), _game.Run(() => (InteractivesComponent.Instance.GetHero().TileX, InteractivesComponent.Instance.GetHero().TileY)));
        }
    }
}
