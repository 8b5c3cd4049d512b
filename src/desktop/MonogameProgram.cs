/*
 * Boots the desktop game, from process-wide handlers through to running the game loop. Storage and
 * settings are initialized first, and the saved graphics settings give the starting window
 * options. Command-line arguments are read next and override those values. Two static callbacks
 * are then registered on Game, and they read the local flags later through their closures. The
 * Game is constructed, its static flags are copied in, the optional platform action runs, and Run
 * blocks until the game ends.
 */
using System;
using game.logger;
using game.persistence;
using game.persistence.compact;
using game.setting;
using game.storage;
using game.util;
using game.video;

namespace game
{
    public abstract class MonogameProgram
    {
        // Create a new instance of log
        private static readonly Logger Logger = LogManager.GetLogger(typeof(MonogameProgram));
        
        /// <summary>
        /// The platformAction, when given, receives the constructed game after the static flags are
        /// set and just before Run, so platform code can adjust it; null skips this step.
        /// </summary>
        public static void Run(string[] args, Action<Game> platformAction = null)
        {
            // Registered before anything else so that failures during startup are logged too.
            AppDomain.CurrentDomain.UnhandledException +=
                UnhandledExceptionTrapper;

            // On process exit the native manager is shut down before the achievement manager.
            AppDomain.CurrentDomain.ProcessExit += (s, e) =>
            {
                manager.NativeManager.Instance.Exit();
                manager.AchievementManager.Instance.Exit();
            };

            Logger.Info("Starting Program");

            // Width and height stay 0 unless the saved resolution or an argument supplies them.
            // vsync and maxFps have no initializer because both TryParse branches below always
            // assign them.
            bool windowed = false;
            int width = 0;
            int height = 0;
            bool msaa = true;
            bool vsync;
            int maxFps;
            bool debug = false;
            bool noSteam = false;
            bool noSound = false;
            bool noVideo = false;
            bool noMigration = false;
            bool forceMigration = false;
            bool resetAchievements = false;
            string resetAchievement = null;
            bool unlockAchievements = false;
            string unlockAchievement = null;
            string levelToOpen = null;
            int levelX = 0;
            int levelY = 0;

            // Storage gets its PC implementation and is initialized before settings are created
            // and read.
            game.storage.StorageManager.Instance.StorageImpl = new PcStorageManager();
            game.storage.StorageManager.Instance.Init();

            // The new object is not stored; the next line reaches the settings through
            // SettingsManager.Instance.
            new SettingsManager();
            SettingsManager.Instance.ReadSettings();

            // Expects the form WIDTHxHEIGHT: "1920x1080" splits into ["1920","1080"], giving width
            // 1920 and height 1080. "1920x1080x2" yields three parts and is ignored, and a
            // non-numeric part leaves both values at 0.
            string resolution = SettingsGeneral.GFX_RESOLUTION.Value;
            if (!String.IsNullOrWhiteSpace(resolution) && resolution.Contains("x"))
            {
                string[] resArray = resolution.Split('x');
                if (resArray.Length == 2 && Int32.TryParse(resArray[0], out int pwidth) &&
                    Int32.TryParse(resArray[1], out int pheight))
                {
                    width = pwidth;
                    height = pheight;
                }
            }

            // When parsing fails TryParse writes false, so a missing or invalid setting means
            // fullscreen.
            Boolean.TryParse(SettingsGeneral.GFX_WINDOWED.Value, out windowed);

            // A missing or invalid vsync setting falls back to true.
            if (!Boolean.TryParse(SettingsGeneral.GFX_VSYNC.Value, out vsync))
            {
                vsync = true;
            }

            // A missing or invalid frame cap falls back to 144.
            if (!Int32.TryParse(SettingsGeneral.GFX_MAX_FPS.Value, out maxFps))
            {
                maxFps = 144;
            }

            // Each parameter that is present replaces the value taken from settings. Presence-only
            // flags such as windowed can only switch an option on, never off.
            if (args != null && args.Length > 0)
            {
                Arguments arguments = new Arguments(args);
                Logger.Info("Launch parameters");
                Logger.Info(arguments.ListParameters());
                if (arguments.HasParam("windowed"))
                {
                    windowed = true;
                }

                if (arguments.HasParam("width"))
                {
                    width = arguments.GetIntParam("width");
                }

                if (arguments.HasParam("height"))
                {
                    height = arguments.GetIntParam("height");
                }

                if (arguments.HasParam("vsync"))
                {
                    vsync = arguments.GetBoolParam("vsync");
                }

                if (arguments.HasParam("maxfps"))
                {
                    maxFps = arguments.GetIntParam("maxfps");
                }

                if (arguments.HasParam("msaa"))
                {
                    msaa = arguments.GetBoolParam("msaa");
                }

                // The names matched here must stay exactly as written ("ddebug", and later
                // "dunlockachievements" and "dunlockachievement"), since launch lines depend on
                // them.
                if (arguments.HasParam("ddebug"))
                {
                    debug = true;
                }

                if (arguments.HasParam("nosteam"))
                {
                    noSteam = true;
                }

                if (arguments.HasParam("nosound"))
                {
                    noSound = true;
                }

                if (arguments.HasParam("novideo"))
                {
                    noVideo = true;
                }

                if (arguments.HasParam("nomigration"))
                {
                    noMigration = true;
                }

                if (arguments.HasParam("forcemigration"))
                {
                    forceMigration = true;
                }

                if (arguments.HasParam("resetachievements"))
                {
                    resetAchievements = true;
                }

                if (arguments.HasParam("resetachievement"))
                {
                    resetAchievement = arguments.GetStringParam("resetachievement");
                }

                if (arguments.HasParam("dunlockachievements"))
                {
                    unlockAchievements = true;
                }

                if (arguments.HasParam("dunlockachievement"))
                {
                    unlockAchievement = arguments.GetStringParam("dunlockachievement");
                }

                // The level name and its x and y are always passed to the Game constructor. They
                // are copied into the static fields only when the name is not blank.
                if (arguments.HasParam("level"))
                {
                    levelToOpen = arguments.GetStringParam("level");
                }

                if (arguments.HasParam("x"))
                {
                    levelX = arguments.GetIntParam("x");
                }

                if (arguments.HasParam("y"))
                {
                    levelY = arguments.GetIntParam("y");
                }
            }
            else
            {
                Logger.Info("No launch parameters");
            }


            // Runs only when video is enabled, and it reads Game.NoVideo, which is set before
            // game.Run(). If the library check fails or anything throws, the cutscene player is
            // left untouched and the problem is logged. The installed lambda returns the same
            // player instance on every call.
            Game.AfterLoadAction = delegate(Game game)
            {
                if (!Game.NoVideo)
                {
                    try
                    {
                        Logger.Info("Setting video player");
                        VideoCutscenePlayer videoCutscenePlayer = new VideoCutscenePlayer();
                        if (videoCutscenePlayer.CheckLib())
                        {
                            video.CutsceneComponent.GetCutscenePlayer = gamee => videoCutscenePlayer;
                        }
                        else
                        {
                            Logger.Warn("Video cutscene player could not be set, defaulting to slideshow");
                        }
                    }
                    catch (Exception e)
                    {
                        Logger.Error(e, "Error while setting cutscene player");
                    }
                }
            };

            // Order matters: persistence is created first, then the native manager. Native init
            // comes before the achievement check so it can install its own implementation
            // (SteamManager.Init does this). LocalAchievementManager is only a fallback when none
            // was set.
            Game.AfterInitAction = delegate(Game game)
            {
                Logger.Info("After Init Start : ");

                Logger.Info("Initializing Persistence");
                new PersistenceManager(new CompactPersistenceManager());

                Logger.Info("Initializing Native Manager");
                manager.NativeManager.Instance.Init(game);

                Logger.Info("Setting Achievement manager");
                if (manager.AchievementManager.Instance.AchievementManagerImpl == null)
                {
                    manager.AchievementManager.Instance.AchievementManagerImpl = new manager.LocalAchievementManager();
                }
                manager.AchievementManager.Instance.Init();

                // Reset runs before unlock. In each pair the all-achievements flag wins over a
                // single id.
                if (resetAchievements)
                {
                    manager.AchievementManager.Instance.ResetAchievements();
                }
                else if (!String.IsNullOrWhiteSpace(resetAchievement))
                {
                    manager.AchievementManager.Instance.LockAchievement(resetAchievement);
                }

                if (unlockAchievements)
                {
                    manager.AchievementManager.Instance.UnlockAllAchievements();
                }
                else if (!String.IsNullOrWhiteSpace(unlockAchievement))
                {
                    manager.AchievementManager.Instance.UnlockAchievement(unlockAchievement);
                }

                // The hook receives the game held by UiComponent rather than the callback's own
                // parameter, plus a default second argument.
                if (Game.AfterPushStartAction != null)
                {
                    Game.AfterPushStartAction.Invoke((Game) ui.UiComponent.Instance.Game, default);
                }

                // Migration is skipped with nomigration. Otherwise a true result from
                // CheckMigration(forceMigration) triggers a persistence consistency check.
                // Exceptions are logged and do not stop startup.
                try
                {
                    if (noMigration)
                    {
                        Logger.Info("Skipping saves migration");
                    }
                    else if (new MigrationSaves().CheckMigration(forceMigration))
                    {
                        PersistenceManager.Instance.CheckConsistency();
                    }
                }
                catch (Exception e)
                {
                    Logger.Error(e, "Error while migrating saves");
                }
            };

            // The using block disposes the game once Run returns.
            using (var game = new Game(width, height, windowed, vsync, msaa, maxFps, levelToOpen, levelX, levelY))
            {
                Game.Debug = debug;
                Game.NoSteam = noSteam;
                Game.NoSound = noSound;
                Game.NoVideo = noVideo;
                if (!String.IsNullOrWhiteSpace(levelToOpen))
                {
                    Game.LevelToOpen = levelToOpen;
                    Game.LevelX = levelX;
                    Game.LevelY = levelY;
                }

                if (platformAction != null)
                {
                    platformAction(game);
                }

                game.Run();
            }
        }

        protected MonogameProgram()
        {
        }

        /// <summary>
        /// Only logs the exception text; the handler does not stop the process from terminating.
        /// </summary>
        private static void UnhandledExceptionTrapper(Object sender, UnhandledExceptionEventArgs e)
        {
            Logger.Error("Global unhandled Exception occured ");
            Logger.Error(e.ExceptionObject.ToString());
        }
    }
}
