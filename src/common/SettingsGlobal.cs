/*
 * Holds the content directory name as a global, writable static.
 */
namespace game.common
{
    public class SettingsGlobal
    {
        public static string ContentDirectory = "content";

        public SettingsGlobal()
        {

        }
    }
}
