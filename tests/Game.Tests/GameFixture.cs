using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using game;
using game.logger;
using game.ui;
using Microsoft.Xna.Framework;
using Xunit;

// The game's managers are process-wide singletons: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    /// <summary>
    /// The game started as Program.Main starts it (windowed, no MSAA: Xvfb's llvmpipe has none), on its own thread;
    /// tests run their work inside its update loop. It records the screens the start sequence shows.
    /// </summary>
    public sealed class GameFixture : IDisposable
    {
        public game.Game Game;
        public readonly List<Type> Screens = new List<Type>();
        private readonly ConcurrentQueue<Action> _work = new ConcurrentQueue<Action>();
        private readonly Thread _thread;

        public GameFixture()
        {
            _thread = new Thread(() =>
            {
                LogManager.Manager = new NLogManager(false);
                game.manager.NativeManager.Instance.NativeManagerImpl = new DesktopNativeManager();
                MonogameProgram.Run(new[] { "-windowed", "-msaa", "false" }, g =>
                {
                    Game = g;
                    g.Components.Add(new Pump(this));
                });
            }) { IsBackground = true };
            _thread.Start();
            WaitFor(() => Screens.Contains(typeof(StartMenu)), 60000);
        }

        public T Run<T>(Func<T> work)
        {
            var result = new TaskCompletionSource<T>();
            _work.Enqueue(() =>
            {
                try { result.SetResult(work()); }
                catch (Exception e) { result.SetException(e); }
            });
            Assert.True(result.Task.Wait(20000), "the game loop did not run the work");
            return result.Task.Result;
        }

        /// <summary>Loads a level as a door does, without fades, with the hero on tile (x, y), and plays it unfrozen.</summary>
        public void LoadLevel(string level, int x, int y, Action before = null)
        {
            var previous = Run(() =>
            {
                var map = game.level.LevelComponent.Instance.CurrentMap;
                before?.Invoke();
                game.ui.UiComponent.Instance.HideCurrentComponent();
                game.level.LevelComponent.Instance.LoadLevel(level, x, y, 0, 0, false, false);
                return map;
            });
            Assert.True(WaitFor(() => game.level.LevelComponent.Instance.CurrentMap is { } map && map != previous && map.Name == level
                && game.component.InteractivesComponent.Instance.GetHero(true) != null && game.component.InteractivesComponent.Instance.Enabled, 20000), level);
            Run(() => { game.ui.UiComponent.Instance.UnfreezeGame(); return 0; });
        }

        /// <summary>Loads a level as <see cref="LoadLevel"/> does and gives its custom map.</summary>
        public T Load<T>(string level, int x, int y) where T : game.level.custo.CustomMap
        {
            LoadLevel(level, x, y);
            return Run(() => (T)game.level.LevelComponent.Instance.CurrentMap.CustomMap);
        }

        /// <summary>Runs a custom action of the map as the level's advanced_java_action of that id does, the hero activating it.</summary>
        public void Act(game.level.custo.CustomMap map, string id) => Run(() =>
        {
            map.CustomActions[id](new game.interaction.action.advanced.JavaAction { Id = id }, game.component.InteractivesComponent.Instance.GetHero(true));
            return 0;
        });

        public bool WaitFor(Func<bool> condition, int milliseconds)
        {
            for (var end = DateTime.UtcNow.AddMilliseconds(milliseconds); DateTime.UtcNow < end; Thread.Sleep(50))
            {
                if (Game != null && Run(condition)) return true;
            }
            return false;
        }

        public void Dispose()
        {
            Run(() => { Game.Exit(); return 0; });
            _thread.Join(10000);
        }

        private sealed class Pump : GameComponent
        {
            private static readonly Type[] StartScreens = { typeof(EpilepsyWarningScreen), typeof(SplashScreen), typeof(StartMenu) };
            private readonly GameFixture _fixture;

            public Pump(GameFixture fixture) : base(fixture.Game) => _fixture = fixture;

            public override void Update(GameTime gameTime)
            {
                var ui = Game.Components.OfType<UiComponent>().FirstOrDefault();
                var shown = StartScreens.FirstOrDefault(t => ui != null && ui.CurrentUiComponentInstanceOf(t));
                if (shown != null && !_fixture.Screens.Contains(typeof(StartMenu)) && _fixture.Screens.LastOrDefault() != shown) _fixture.Screens.Add(shown);
                // only what was queued before this update: work queued meanwhile waits a frame
                for (var queued = _fixture._work.Count; queued > 0 && _fixture._work.TryDequeue(out var work); queued--) work();
            }
        }
    }

    [CollectionDefinition("game")]
    public class GameCollection : ICollectionFixture<GameFixture>
    {
    }
}
