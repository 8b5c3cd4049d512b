/*
 * A lazily created singleton component that keeps sound effects, music and ambients in registries
 * keyed by lower-case name. It forwards playback to an ISoundPlayer chosen in Initialize:
 * DummySoundPlayer when DISABLED is set, the FMOD player otherwise. LoadContent runs
 * SoundMusicParser, which fills the registries through Put. Sound effect calls return quietly
 * while no player exists, but music and ambient calls use the player without a check, so
 * Initialize must come first. The component also stores the current music and ambient channel
 * requests, the play flags and the volume ceilings; a volume change is passed to the player only
 * when the value actually differs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using game.common;
using game.logger;
using game.setting;
using game.sprite;
using game.timer;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;

namespace game.sound
{
    public class SoundMusicComponent : MonogameComponent, ISoundPlayer
    {
        private static readonly Logger Logger = LogManager.GetLogger(typeof(SoundMusicComponent));
        
        /// <summary>
        /// A format string: {0} receives SettingsGlobal.ContentDirectory, as in Ambient, Music and
        /// SoundFx.
        /// </summary>
        public static readonly string FOLDER_MEDIA = "{0}/media";

        public static readonly string FOLDER_SOUND = "sound";

        public static readonly string FOLDER_MUSIC = "music";

        public static readonly string FOLDER_AMBIENT = "ambient";

        public static readonly int DEFAULT_FADE_OUT = 1000;

        public static readonly int DEFAULT_FADE_IN = 1000;
        
        public static readonly int CAMERA_HEIGHT_POSITION = 150;

        public static readonly int TIMER_PRECISION = 1;
        
        public static readonly string CHANNEL_AMBIENT_1 = "Ambient1";
        
        public static readonly string CHANNEL_AMBIENT_2 = "Ambient2";
        
        public static readonly string CHANNEL_MUSIC_1 = "Music1";
        
        public static readonly string CHANNEL_MUSIC_2 = "Music2";
        
        /// <summary>
        /// Lazy builds exactly one instance on the first read of Instance; the private constructor
        /// blocks any other creation.
        /// </summary>
        private static readonly Lazy<SoundMusicComponent> Lazy = new Lazy<SoundMusicComponent>(() => { return new SoundMusicComponent(); });
        public static SoundMusicComponent Instance
        {
            get { return SoundMusicComponent.Lazy.Value; }
        }

        private ISoundPlayer _soundPlayer;

        /// <summary>
        /// Read only when Initialize creates the player, so it must be set before the first
        /// Initialize call.
        /// </summary>
        public static bool DISABLED;
        
        // AMBIENT SOUNDS ***************************************************************************
        
        private readonly Dictionary<string, Ambient> _ambients = new Dictionary<string, Ambient>();
        
        private bool _playAmbients;

        /// <summary>
        /// Default sound ceiling, replaced in Initialize when SettingsManager is available.
        /// </summary>
        private float _maxSoundVolume = 0.9f;

        private AmbientPlay _playingAmbientChannel1;

        private AmbientPlay _playingAmbientChannel2;

        private int _cameraHeight = CAMERA_HEIGHT_POSITION;
        
        // SOUND FX *********************************************************************************
        
        private readonly Dictionary<string, SoundFx> _sounds = new Dictionary<string, SoundFx>();

        private bool _playSounds;

        // MUSIC ************************************************************************************

        private readonly Dictionary<string, Music> _musics = new Dictionary<string, Music>();

        private bool _playMusic;

        /// <summary>
        /// Default music ceiling, replaced in Initialize when SettingsManager is available.
        /// </summary>
        private float _maxMusicVolume = 0.7f;

        private MusicPlay _playingMusicChannel1;
        
        private MusicPlay _playingMusicChannel2;

        private SoundMusicComponent()
        {
            // All three flags start on; this class only stores them.
            PlayAmbients = true;
            PlayMusic = true;
            PlaySounds = true;
        }

        public override void Initialize()
        {
            base.Initialize();
            Logger.Info("Initializing Sound Player...");

            // The player is created only once; a later Initialize call reuses it but calls its
            // Initialize again.
            if (_soundPlayer == null)
            {
                if (DISABLED)
                {
                    _soundPlayer = new DummySoundPlayer();
                }
                else
                {
                    _soundPlayer = new FMODPlayer();
                }
            }
			
            if (_soundPlayer != null)
            {
                _soundPlayer.Initialize();
            }

            Logger.Info("Initialized Sound Player of type : {0}", _soundPlayer.GetType());

            if (SettingsManager.Instance != null)
            {
                // Settings volumes are divided by 100, e.g. 80 becomes 0.8. The setters push a
                // changed value to the player created just above.
                this.MaxSoundVolume = SettingsManager.Instance.SoundVolume/100f;
                this.MaxMusicVolume = SettingsManager.Instance.MusicVolume/100f;
            }
        }

        /// <summary>
        /// Parsing runs synchronously, so every entry can be found by GetSound, GetMusic and
        /// GetAmbient once this method returns.
        /// </summary>
        public void LoadContent(ContentManager contentManager)
        {
            Logger.Info("Loading sounds content ...");
            
            SoundMusicParser parser = new SoundMusicParser();
            parser.Parse();
            
            Logger.Info("Loading sounds content ...");
        }

        /// <summary>
        /// The runtime type picks the registry, and the same name overwrites the earlier entry.
        /// Null and other types are ignored. Keys are stored exactly as given, while lookups
        /// lower-case the id, so only lower-case names can be found; the parser lower-cases them
        /// before calling Put.
        /// </summary>
        protected internal void Put(string name, object sound)
        {
            if (sound != null)
            {
                if (sound is SoundFx)
                {
                    _sounds[name] = (SoundFx) sound;
                }
                else if (sound is Music)
                {
                    _musics[name] = (Music) sound;
                }
                else if (sound is Ambient)
                {
                    _ambients[name] = (Ambient) sound;
                }
                
            }
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            if (_soundPlayer != null)
            {

                _soundPlayer.Update(gameTime);
            }
        }
        
        public override void Reset()
        {
            if (_soundPlayer == null)
            {
                return;
            }
            _soundPlayer.Reset();
        }

        public void StopAll(bool fadeOut)
        {
            if (_soundPlayer == null)
            {
                return;
            }
            _soundPlayer.StopAll(fadeOut);
        }

        /// <summary>
        /// The lookup lower-cases the id, e.g. "Mine Beep" finds "mine beep". A null or unknown id
        /// returns null.
        /// </summary>
        public SoundFx GetSound(string id)
        {                        
            SoundFx result = null;
            if (id != null)
            {
                _sounds.TryGetValue(id.ToLowerInvariant(), out result);
            }
            return result;
        }

        public void LoadSounds(ICollection<string> ids)
        {
            if (_soundPlayer == null)
            {
                return;
            }
            _soundPlayer.LoadSounds(ids);
        }
	    
        /// <summary>
        /// Before Initialize, sound effect calls do nothing and sound queries return false.
        /// </summary>
        public void Play(SoundFx sound, Sprite sourceSprite = null, string channel = null, int loopCount = 0, Action finishedCallback = null)
        {
            if (_soundPlayer == null)
            {
                return;
            }
            _soundPlayer.Play(sound, sourceSprite, channel, loopCount, finishedCallback);
        }

        public void Stop(SoundFx sound, Sprite source)
        {
            if (_soundPlayer == null)
            {
                return;
            }
            _soundPlayer.Stop(sound, source);
        }

        public void Stop(Sprite source)
        {
            if (_soundPlayer == null)
            {
                return;
            }
            _soundPlayer.Stop(source);
        }

        public void Pause(Sprite source)
        {
            if (_soundPlayer == null)
            {
                return;
            }
            _soundPlayer.Pause(source);
        }

        public bool IsSoundPlayingForSprite(SoundFx sound, Sprite source)
        {
            if (_soundPlayer == null)
            {
                return false;
            }
            return _soundPlayer.IsSoundPlayingForSprite(sound, source);
        }

        public bool IsSoundChannelPlaying(string channel)
        {
            if (_soundPlayer == null)
            {
                return false;
            }
            return _soundPlayer.IsSoundChannelPlaying(channel);
        }

        public void StopSound(string channel)
        {
            if (_soundPlayer == null)
            {
                return;
            }
            _soundPlayer.StopSound(channel);
        }

        public void StopAllSounds()
        {
            if (_soundPlayer == null)
            {
                return;
            }
            _soundPlayer.StopAllSounds();
        }

        public void PauseStopAllSounds()
        {
            if (_soundPlayer == null)
            {
                return;
            }
            _soundPlayer.PauseStopAllSounds();
        }

        public void PauseStartAllSounds()
        {
            if (_soundPlayer == null)
            {
                return;
            }
            _soundPlayer.PauseStartAllSounds();
        }

        public void PreventSoundPlaying(SoundFx sound, string source, bool clear)
        {
            if (_soundPlayer == null)
            {
                return;
            }
            _soundPlayer.PreventSoundPlaying(sound, source, clear);
        }

        public void ClearPreventSounds()
        {
            if (_soundPlayer == null)
            {
                return;
            }
            _soundPlayer.ClearPreventSounds();
        }

        public void ClearUnusedSounds()
        {
            if (_soundPlayer == null)
            {
                return;
            }
            _soundPlayer.ClearUnusedSounds();
        }
        
        public bool PlaySounds
        {
            get { return _playSounds; }
            set { _playSounds = value; }
        }

        /// <summary>
        /// Lower-cases the id like GetSound; a null or unknown id gives null.
        /// </summary>
        public Music GetMusic(string id)
        {
            Music result = null;
            if (id != null)
            {
                _musics.TryGetValue(id.ToLowerInvariant(), out result);
            }
            return result;
        }

        /// <summary>
        /// No null check here: calling any music method before Initialize throws a
        /// NullReferenceException.
        /// </summary>
        public void Play(MusicPlay musicPlay, int fadeInTime = 0, Action finishedCallback = null)
        {
            _soundPlayer.Play(musicPlay, fadeInTime, finishedCallback);
        }

        public void ChainMusic(MusicPlay musicPlay, Action finishedCallback)
        {
            _soundPlayer.ChainMusic(musicPlay, finishedCallback);
        }

        public void StopMusic(string channel, int fadeOutTime = 0, Action callback = null)
        {
            _soundPlayer.StopMusic(channel, fadeOutTime, callback);
        }

        public void PauseMusic(string channel)
        {
            _soundPlayer.PauseMusic(channel);
        }

        public void ResumeMusic(string channel)
        {
            _soundPlayer.ResumeMusic(channel);
        }

        public bool IsMusicChannelPlaying(string channel)
        {
            return _soundPlayer.IsMusicChannelPlaying(channel);
        }

        public bool PlayMusic
        {
            get { return _playMusic; }
            set
            {
                _playMusic = value;
            }
        }

        /// <summary>
        /// Only stored here; this component does not set or clear the channel requests itself.
        /// </summary>
        public MusicPlay PlayingMusicChannel1
        {
            get { return _playingMusicChannel1; }
            set { _playingMusicChannel1 = value; }
        }

        public MusicPlay PlayingMusicChannel2
        {
            get { return _playingMusicChannel2; }
            set { _playingMusicChannel2 = value; }
        }

        public Ambient GetAmbient(string id)
        {
           
            Ambient result = null;
            if (id != null)
            {
                _ambients.TryGetValue(id.ToLowerInvariant(), out result);
            }
            return result;
        }

        /// <summary>
        /// Like the music methods, the ambient methods need Initialize to have run first.
        /// </summary>
        public void Play(AmbientPlay ambient, Action finishedCallback = null)
        {
            _soundPlayer.Play(ambient, finishedCallback);
        }

        public void Stop(AmbientPlay ambientPlay, bool fadeout = true)
        {
            _soundPlayer.Stop(ambientPlay, fadeout);
        }

        public bool PlayAmbients
        {
            get { return _playAmbients; }
            set { _playAmbients = value; }
        }

        public AmbientPlay PlayingAmbientChannel1
        {
            get { return _playingAmbientChannel1; }
            set { _playingAmbientChannel1 = value; }
        }

        public AmbientPlay PlayingAmbientChannel2
        {
            get { return _playingAmbientChannel2; }
            set { _playingAmbientChannel2 = value; }
        }

        public int CameraHeight
        {
            get { return _cameraHeight; }
            set { _cameraHeight = value; }
        }
        
        public float MaxMusicVolume
        {
            get { return _maxMusicVolume; }
            set
            {
                // An exact match returns early, so setting the same value does not reach the
                // player. Otherwise the new ceiling is stored before the player is asked to
                // reapply it.
                if (_maxMusicVolume == value)
                {
                    return;
                }
                _maxMusicVolume = value;
                UpdateMusicVolume();
            }
        }
     
        public void UpdateMusicVolume()
        {
            if (_soundPlayer != null)
            {
                _soundPlayer.UpdateMusicVolume();
            }
        }
        
        public float MaxSoundVolume
        {
            get { return _maxSoundVolume; }
            set
            {
                // Same rule as MaxMusicVolume: only a changed value is stored and passed on
                // through UpdateSoundVolume.
                if (_maxSoundVolume == value)
                {
                    return;
                }
                _maxSoundVolume = value;
                UpdateSoundVolume();
            }
        }

        public void UpdateSoundVolume()
        {
            if (_soundPlayer != null)
            {
                _soundPlayer.UpdateSoundVolume();
            }
        }
        
    }
}
