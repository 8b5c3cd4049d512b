/*
 * Reads the media descriptor XML from the content directory and turns each sound, music and
 * ambient node into an entry that it registers with SoundMusicComponent. Each entry checks its own
 * file when it is built. Entries are registered even when the file is missing; existence only
 * decides whether the listing is logged at trace or debug level. Nodes with other names are
 * ignored, and parse errors go to the logger.
 */
using System;
using game.common;
using game.logger;
using game.util;
using game.xml;

namespace game.sound
{
    public class SoundMusicParser
    {
        private static readonly Logger Logger = LogManager.GetLogger(typeof(SoundMusicParser));

        /// <summary>
        /// {0} receives SettingsGlobal.ContentDirectory.
        /// </summary>
        public static readonly string DescriptorPath = "{0}/data/media";

        public void Parse()
        {
            string path = string.Format(DescriptorPath, SettingsGlobal.ContentDirectory);
            Logger.Info(" - descriptor path : {0}", path);
            Action<Xmlnode> callback = (Xmlnode node) =>
            {
                if (node.Name == "sound")
                {
                    // Names are lower-cased so their keys match the lower-cased lookups in
                    // GetSound, GetMusic and GetAmbient.
                    string name = node.GetAttribute("name", null).ToLowerInvariant();
                    string file = node.GetAttribute("file", null);
                    SoundFx sound = new SoundFx(name, file);
                    SoundMusicComponent.Instance.Put(name.ToLowerInvariant(), sound);
                    if (sound.IsExisting)
                    {
                        Logger.Trace("- listed sound : {0} ( {1} )", name.ToLowerInvariant(), file);
                    }
                    else
                    {
                        Logger.Debug("- listed sound : {0} ( {1} ) NOT EXISTING", name.ToLowerInvariant(), file);
                    }
                }
                else if (node.Name == "music")
                {
                    string name = node.GetAttribute("name", null).ToLowerInvariant();
                    // Music nodes use main_file and an optional intro_file; a null intro tells
                    // Music that the track has no intro.
                    string file = node.GetAttribute("main_file", null);
                    string introFile = node.GetAttribute("intro_file", null);
                    Music music = new Music(name, introFile, file);
                    SoundMusicComponent.Instance.Put(name.ToLowerInvariant(), music);
                    if (music.IsExisting)
                    {
                        Logger.Trace("- listed music : {0} ( {1} )", name.ToLowerInvariant(), file);
                    }
                    else
                    {
                        Logger.Debug("- listed music : {0} ( {1} ) NOT EXISTING", name.ToLowerInvariant(), file);
                    }
                }
                else if (node.Name == "ambient")
                {
                    string name = node.GetAttribute("name", null).ToLowerInvariant();
                    string file = node.GetAttribute("file", null);
                    Ambient ambient = new Ambient(name, file);
                    SoundMusicComponent.Instance.Put(name.ToLowerInvariant(), ambient);
                    if (ambient.IsExisting)
                    {
                        Logger.Trace("- listed ambient : {0} ( {1} )", name.ToLowerInvariant(), file);
                    }
                    else
                    {
                        Logger.Debug("- listed ambient : {0} ( {1} ) NOT EXISTING", name.ToLowerInvariant(), file);
                    }
                }
            };
            // The error handler gets a message and an exception and logs both at error level;
            // parsing itself stays with XmlParser.
            XmlParser.Parse(path, callback, null, (string s, Exception exception) =>
            {
                Logger.Error(exception, s);
            });
        }
    }
}
