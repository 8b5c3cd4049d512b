using System.IO;
using game.common;
using game.logger;
using game.util;

namespace game.sound
{
    public class Music
    {
        private static readonly Logger Logger = LogManager.GetLogger(typeof(Music));

        private string _name;

        private bool _isExisting;

        private string _forcedPath;
        
        private string _fileMainName;

        private readonly bool _hasIntro;

        private string _fileIntroName;

        private bool _obfuscated;

        public Music(string name, string fileNameIntro, string fileName, string forcedPath = null)
        {
            _name = name;
            _forcedPath = forcedPath;
            _fileMainName = fileName;

            // A non-null forcedPath replaces the music folder, giving
            // {content}/media/{forcedPath}/{fileName}; otherwise the path is
            // {content}/media/music/{fileName}.
            string testPath = Path.Combine(string.Format(SoundMusicComponent.FOLDER_MEDIA, SettingsGlobal.ContentDirectory), forcedPath != null ? forcedPath : SoundMusicComponent.FOLDER_MUSIC, fileName);
            if (FileUtil.FileExists(testPath))
            {
                _isExisting = true;
            }
            else
            {
                // If neither name exists, the warning shows the .dat path, because testPath was
                // already changed.
                testPath = Path.ChangeExtension(testPath, "dat");
                if (FileUtil.FileExists(testPath))
                {
                    _fileMainName = Path.GetFileName(testPath);
                    _isExisting = true;
                    _obfuscated = true;
                }
                else
                {
                    Logger.Warn("Music file {0} is not existing at path {1}", name, testPath);
                }
            }


            if (fileNameIntro != null)
            {
                _hasIntro = true;
                _fileIntroName = fileNameIntro;
                testPath = Path.Combine(string.Format(SoundMusicComponent.FOLDER_MEDIA, SettingsGlobal.ContentDirectory), forcedPath != null ? forcedPath : SoundMusicComponent.FOLDER_MUSIC, fileNameIntro);
                if (FileUtil.FileExists(testPath))
                {
                    _isExisting = true;
                }
                else
                {
                    testPath = Path.ChangeExtension(testPath, "dat");
                    if (FileUtil.FileExists(testPath))
                    {
                        _fileIntroName = Path.GetFileName(testPath);
                        _isExisting = true;
                    }
                    else
                    {
                        Logger.Warn("Music intro file {0} is not existing at path {1}", fileNameIntro, testPath);
                    }
                }
            }
            else
            {
                // A null intro name means HasIntro is false and FileIntroName is null.
                _hasIntro = false;
                _fileIntroName = null;
            }
        }

        public string Name => _name;

        public string FileMainName => _fileMainName;

        public bool HasIntro => _hasIntro;

        public string FileIntroName => _fileIntroName;

        public bool IsExisting => _isExisting;

        public string ForcedPath => _forcedPath;

        public bool Obfuscated => _obfuscated;

        public override string ToString()
        {
            return string.Format("{0} - {1}", _name, _fileMainName);
        }
    }
}
