using game.logger;

namespace game
{
    /// <summary>
    /// The desktop platform: the PC native manager with its Steam initialisation
    /// </summary>
    public class DesktopNativeManager : PcNativeManager
    {
    }

    public static class Program
    {
        public static void Main(string[] args)
        {
            LogManager.Manager = new NLogManager(false);
            manager.NativeManager.Instance.NativeManagerImpl = new DesktopNativeManager();
            MonogameProgram.Run(args);
        }
    }
}
