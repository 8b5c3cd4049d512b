/*
 * Lazily created singleton that forwards platform queries to an optional NativeManagerImpl. When
 * no implementation is set, Init returns false, the language is "en", the time is DateTime.UtcNow,
 * and Update and Exit do nothing.
 */
using System;
using game.common;
using game.logger;

namespace game.manager
{
    public class NativeManager : INativeManager
    {

        static readonly Logger Logger = LogManager.GetLogger(typeof(NativeManager));
        static readonly Lazy<NativeManager> Lazy = new(() => new NativeManager());

        public static NativeManager Instance => Lazy.Value;

        public INativeManager? NativeManagerImpl;

        public bool Init(CommonGame game)
        {
            Logger.Info("Initializing Native Manager");

            return NativeManagerImpl != null && NativeManagerImpl.Init(game);
        }

        public void Update(int elapsedMilliseconds)
        {
            NativeManagerImpl?.Update(elapsedMilliseconds);
        }

        public string GetLanguage()
        {
            Logger.Info("Get Language");

            if (NativeManagerImpl != null)
            {
                return NativeManagerImpl.GetLanguage();
            }

            return "en";
        }

        public DateTime GetTime()
        {
            if (NativeManagerImpl != null)
            {
                return NativeManagerImpl.GetTime();
            }

            // The fallback is UTC, so any local time adjustment comes only from an implementation.
            return DateTime.UtcNow;
        }

        public void Exit()
        {
            Logger.Info("Exiting Native Manager");
            NativeManagerImpl?.Exit();
        }
    }
}
