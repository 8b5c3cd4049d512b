/*
 * Implements the desktop native manager. Init logs every assembly found and then attempts Steam
 * startup. Steam is skipped when Game.NoSteam is set or the Steamworks.NET assembly is absent, and
 * the outcome is exposed through SteamInitialized. The remaining members are small: language from
 * the current culture, UTC time, and OS checks; Update and Exit do nothing.
 */
using System;
using game.logger;
using game.manager;

namespace game
{
    public abstract class PcNativeManager : INativeManager
    {
        // Create a new instance of log
        private static readonly Logger Logger = LogManager.GetLogger(typeof(PcNativeManager));

        /// <summary>
        /// Set only by a successful SteamManager.Init, and set back to false on the disabled and
        /// exception paths.
        /// </summary>
        private Boolean _steamInitialized = false;

        /// <summary>
        /// Always returns true, even when Steam fails; callers must read SteamInitialized to learn
        /// the Steam outcome.
        /// </summary>
        public virtual bool Init(common.CommonGame game)
        {
            Logger.Info("Assemblies : ");
            foreach (String assembly in AssemblyLoader.ListAssembliesPresent())
            {
                Logger.Info(" - {0}", assembly);
            }

            InitSteam();
            return true;
        }

        private void InitSteam()
        {
            if (game.Game.NoSteam)
            {
                Logger.Info("Steamworks initialization deactivated");
                _steamInitialized = false;
                return;
            }

            Logger.Info("Steamworks initialize");
            // SteamManager is only referenced after this assembly check passes.
            if (AssemblyLoader.Check("Steamworks.NET"))
            {
                Logger.Info("Steamworks assembly found");

                try
                {
                    SteamManager steamManager = SteamManager.Instance;
                    _steamInitialized = steamManager.Init();
                }
                catch (Exception e)
                {
                    _steamInitialized = false;
                    Logger.Warn(e, "Error while initializing Steam manager");
                }
            }
            else
            {
                Logger.Warn("Steamworks assembly NOT found");
            }

            if (!_steamInitialized)
            {
                Logger.Warn("Steamworks NOT initialized");
            }
        }

        public void Update(int elapsedMilliseconds)
        {
        }

        public string GetLanguage()
        {
            // Returns a two-letter ISO code, for example "en" for an en-US culture.
            return System.Threading.Thread.CurrentThread.CurrentCulture.TwoLetterISOLanguageName;
        }

        public DateTime GetTime()
        {
            return DateTime.UtcNow;
        }

        public void Exit()
        {
        }

        public Boolean SteamInitialized
        {
            get { return _steamInitialized; }
        }

        public static bool IsWindows()
        {
            return System.Runtime.InteropServices.RuntimeInformation.IsOSPlatform(System.Runtime.InteropServices.OSPlatform.Windows);
        }

        public static bool IsMacOs()
        {
            return System.Runtime.InteropServices.RuntimeInformation.IsOSPlatform(System.Runtime.InteropServices.OSPlatform.OSX);
        }

        public static bool IsLinux()
        {
            return System.Runtime.InteropServices.RuntimeInformation.IsOSPlatform(System.Runtime.InteropServices.OSPlatform.Linux);
        }
    }
}
