/*
 * Checks whether a file exists, either relative to a shared, settable base directory or, when
 * BaseLocation is empty, at the path exactly as given.
 */
#region Using

using game.logger;
using System.IO;

#endregion

namespace game.util
{
    public abstract class FileUtil
    {
        #region Static Fields

        private static readonly Logger Logger = LogManager.GetLogger(typeof(FileUtil));
        public static string BaseLocation = string.Empty;

        #endregion

        public static bool FileExists(string path)
        {
            // Path.Combine returns path unchanged when path is already rooted, so absolute paths
            // ignore BaseLocation.
            return File.Exists(BaseLocation == string.Empty ? path : Path.Combine(BaseLocation, path));
        }
    }
}
