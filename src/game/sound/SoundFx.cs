/*
 * Describes one sound effect. The constructor checks once whether the file exists in the sound
 * folder under the content media directory. If it does, it stores a media-relative path; if not,
 * Path stays null and a warning is logged. MaxVolume starts at 1 and can be changed by any caller.
 */
using System.IO;
using game.common;
using game.logger;
using game.util;

namespace game.sound
{
    public class SoundFx
    {
        private static readonly Logger Logger = LogManager.GetLogger(typeof(SoundFx));

        private readonly string _path;

        private readonly string _name;
        
        private readonly string _fileName;
        
        private bool _isExisting;

        private float _maxVolume = 1;

        public SoundFx(string name, string fileName)
        {
            _name = name;
            _fileName = fileName;
            string testPath = System.IO.Path.Combine(string.Format(SoundMusicComponent.FOLDER_MEDIA, SettingsGlobal.ContentDirectory), SoundMusicComponent.FOLDER_SOUND, fileName);
            if (FileUtil.FileExists(testPath))
            {
                _isExisting = true;
                // The relative path is built with '/', e.g. "sound/" + fileName, not with
                // Path.Combine as in Ambient.
                _path = SoundMusicComponent.FOLDER_SOUND + "/" + fileName;
                return;
            }
            _path = null;
            Logger.Warn("Sound file {0} is not existing at path {1}", name, testPath);
        }

        public string Path => _path;

        public string FileName => _fileName;

        public string Name => _name;

        public bool IsExisting => _isExisting;

        public float MaxVolume
        {
            get => _maxVolume;
            set
            {
                _maxVolume = value;
            }
        }

        public override string ToString()
        {
            return string.Format("{0} - {1}", _name, _path);
        }
    }
}
