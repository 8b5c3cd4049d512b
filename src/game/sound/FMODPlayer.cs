/*
 * Implements ISoundPlayer on the FMOD core API through ChaiFoxes.FMODAudio, with separate channel
 * groups for sound effects, two music slots and two ambient slots. Sound effects are tracked under
 * channel names in parallel dictionaries for playing, paused and sprite-bound sounds, and every
 * stop, pause and cleanup path must keep these in step. Each Update applies deferred volume
 * changes, moves the 3D listener and sprite sounds, recomputes ambient rolloff, then calls
 * FMODManager.Update. Music and ambients keep one channel and one loaded Sound per slot, and the
 * partial class's timer callbacks drive fades, intros, chaining and end notifications. Initialize
 * must run before playback.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ChaiFoxes.FMODAudio;
using game.actor;
using game.common;
using game.logger;
using game.sprite;
using game.timer;
using game.util;
using game.zone;
using game.camera;
using Microsoft.Xna.Framework;
using Channel = ChaiFoxes.FMODAudio.Channel;

namespace game.sound;

 public partial class FMODPlayer : ISoundPlayer
{

    #region VARIABLES

    private static readonly Logger Logger = LogManager.GetLogger(typeof(FMODPlayer));

    /// <summary>
    /// Set by the constructor; the nested callbacks reach the music channels and per-slot callback
    /// fields through it.
    /// </summary>
    private static FMODPlayer Instance;

    /// <summary>
    /// Created in Initialize. Each Update moves it to the camera and re-aims it.
    /// </summary>
    private Listener3D _listener3D;

    /// <summary>
    /// Every ambient channel is created in this group by PlayAmbient.
    /// </summary>
    private ChannelGroup _channelGroupAmbients; 
    /// <summary>
    /// Slot handles replaced by PlayAmbient. StopAmbient, IsPlayingAmbient and AdjustAmbientVolume
    /// all read them.
    /// </summary>
    private Channel _soundChannelAmbientChannel1;
    private Channel _soundChannelAmbientChannel2; 

    // The ambient sound artifact buffer
    private Sound _soundAmbient1; 
    /// <summary>
    /// The streamed Sound behind each ambient slot. It is disposed when the slot is replaced or
    /// stopped.
    /// </summary>
    private Sound _soundAmbient2; 
    private Channel _dummyChannel;

    // Sound need to adjust the volume while updating
    private bool _updateSoundVolume;  
    /// <summary>
    /// Only Initialize reads this, passing it to set3DSettings, so changing it later has no effect.
    /// </summary>
    private float _distanceFactor = 32.0f; // Game units per meter
    /// <summary>
    /// Only Initialize reads this, passing it to set3DSettings together with the distance factor.
    /// </summary>
    private float _rollofScale = 0.5f; // Rolloff Scale, used to attenuate the volume when a sound is further away

    // offset of hte listener behind the camera, to properly apply the pan effect
    private float _listenerOffsetZ = -50; 
    /// <summary>
    /// Set from AmbientPlay.MaxVolume whenever an ambient starts on the slot, then multiplied by
    /// the rolloff factor in AdjustAmbientVolume.
    /// </summary>
    private float _soundFactorGlobalAmbientChannel1 = 1; 
    private float _soundFactorGlobalAmbientChannel2 = 1; // The global volume factor for the ambient
    /// <summary>
    /// Recomputed from camera distance by ComputeAmbientVolume on each Update; it is 1 when the
    /// ambient has no source.
    /// </summary>
    private float _soundFactorRollofAmbientChannel1 = 1; 
    private float _soundFactorRollofAmbientChannel2 = 1;

    // The max loaded sound in cache
    private const int SoundCacheEntryCount = 150;

    private ChannelGroup _channelGroupSounds;
    /// <summary>
    /// Keyed by SoundFx.FileName, so SoundFx objects that share a file share one loaded Sound.
    /// </summary>
    private readonly Cache<Sound> _soundCache = new("sounds", SoundCacheEntryCount + 75); 
    /// <summary>
    /// The channel name is the key in this dictionary and in the three below it. Play adds to all
    /// of them together, and only for sounds it registers.
    /// </summary>
    private readonly Dictionary<string, SoundFx> _playingSounds = new();
    private readonly Dictionary<string, Channel> _playingSoundChannels = new();
    /// <summary>
    /// Paused sounds stay in the playing dictionaries too; these two only hold what PauseSound must
    /// resume.
    /// </summary>
    private readonly Dictionary<string, SoundFx> _pausedSounds = new();
    private readonly Dictionary<string, Channel> _pausedSoundChannels = new();
    /// <summary>
    /// Channels bound to a sprite. Update repositions them every frame, and sprite-based stop and
    /// lookup use this map.
    /// </summary>
    private readonly Dictionary<string, Sprite> _playingSoundsSprite = new();
    /// <summary>
    /// Rules as (spriteId, soundName): an empty first item applies to any sprite and an empty
    /// second to any sound. The set's value equality on tuples drops duplicate rules.
    /// </summary>
    private readonly HashSet<Tuple<string, string>> _preventedSoundFxForSprite = new();

    // Music need to adjust the volume while updating
    private bool _updateMusicVolume;
    private ChannelGroup _channelGroupMusic;
    /// <summary>
    /// Current channel of music slot 1. The private Play replaces it with the intro channel and
    /// later with the main-part channel.
    /// </summary>
    private Channel                 _soundChannelMusicChannel1;
    /// <summary>
    /// Kept so RemoveMusicCallbacks can cancel the fade-in and MusicFadeoutCallback can see whether
    /// a newer fade-in is still running.
    /// </summary>
    private UpdatableCallback       _fadeInCallbackMusicChannel1;
    /// <summary>
    /// Kept so a later Play of the same music can tell that a fade-out is in progress and restart
    /// the track instead of ignoring the request.
    /// </summary>
    private UpdatableCallback       _fadeOutCallbackMusicChannel1;
    /// <summary>
    /// Holds either the intro-to-main switch or the end-of-track notification, whichever the
    /// private Play registered last.
    /// </summary>
    private UpdatableCallback       _playedCallbackMusicChannel1;
    private Channel                 _soundChannelMusicChannel2;
    private UpdatableCallback       _fadeInCallbackMusicChannel2;
    private UpdatableCallback       _fadeOutCallbackMusicChannel2;
    private UpdatableCallback       _playedCallbackMusicChannel2;
    /// <summary>
    /// Set by ChainMusic; cancelling it keeps a stopped or replaced track from starting the chained
    /// music.
    /// </summary>
    private UpdatableCallback       _chainedCallbackMusicChannel1;
    private UpdatableCallback       _chainedCallbackMusicChannel2;
    /// <summary>
    /// The streamed Sound of each music slot. It is disposed when the slot loads new music or is
    /// stopped without a fade.
    /// </summary>
    private Sound _soundMusic1;
    private Sound _soundMusic2;

    #endregion


    /// <summary>
    /// Overwrites the static Instance, so the nested callbacks always address the player
    /// constructed most recently.
    /// </summary>
    public FMODPlayer()
    {
        Instance = this;
    }

    #region INTERFACE ISOUND_PLAYER

    public void Initialize()
    {
        try
        {
            Logger.Info("Initializing FMOD player");
            FMODManager.Init(FMODMode.Core, Path.Combine(SettingsGlobal.ContentDirectory, "media"), 256, 4, 32,
                             FMOD.INITFLAGS.CHANNEL_LOWPASS | FMOD.INITFLAGS.CHANNEL_DISTANCEFILTER);
            Logger.Info("Initializing FMOD player : FMODManager Initialized");
            // FMOD's set3DSettings takes the doppler scale, distance factor and rolloff scale, in
            // that order.
            CoreSystem.Native.set3DSettings(1.0f, _distanceFactor, _rollofScale);
                
            _channelGroupSounds = new ChannelGroup("sounds");
            _channelGroupAmbients = new ChannelGroup("ambients");
            _channelGroupMusic = new ChannelGroup("musics");

            // Starting orientation only; the first Update replaces both vectors with ones derived
            // from the camera.
            _listener3D = new Listener3D
            {
                UpOrientation = Vector3.UnitY,
                ForwardOrientation = Vector3.UnitZ
            };

            Logger.Info("Initialized FMOD player");
        }
        catch (Exception e)
        {
            // Failures are logged and not rethrown, so the caller continues even if FMOD did not
            // start.
            Logger.Error(e, "Error while initializing FMOD player");
        }
    }

    public void Update(GameTime gameTime)
    {
        // Volume changes are deferred to Update, so several UpdateMusicVolume calls in one frame
        // cost a single pass.
        if (_updateMusicVolume)
        {
            Logger.Debug("Music volume has to be adjusted");
            if (SoundMusicComponent.Instance.PlayingMusicChannel1 != null)
            {
                _soundChannelMusicChannel1.Volume = SoundMusicComponent.Instance.PlayingMusicChannel1.Volume * SoundMusicComponent.Instance.MaxMusicVolume;
            }
            if (SoundMusicComponent.Instance.PlayingMusicChannel2 != null)
            {
                _soundChannelMusicChannel2.Volume = SoundMusicComponent.Instance.PlayingMusicChannel2.Volume * SoundMusicComponent.Instance.MaxMusicVolume;
            }
            _updateMusicVolume = false;
        }

        if (_updateSoundVolume)
        {
            Logger.Debug("Sound volume has to be adjusted");
                
            // Each registered sound is reset to its own MaxVolume times the global sound volume,
            // for example 0.6 × 0.5 = 0.3. Sounds that Play did not register keep their old
            // volume.
            foreach (KeyValuePair<string, SoundFx> entry in _playingSounds)
            {
                float volume = entry.Value.MaxVolume;

                if (_playingSoundChannels.TryGetValue(entry.Key, out Channel channel))
                {
                    channel.Volume = volume * SoundMusicComponent.Instance.MaxSoundVolume;
                } 
                else
                {
                    Logger.Warn("Inconsistency between sounds while updating : {0}", entry.Key);
                }
            }
            _updateSoundVolume = false;
        }
            
        // The game plane's X and Y map to 3D X and Z, and CameraHeight is the listener's 3D Y.
        Camera camera = Camera.Get();
        float cameraX = camera.Frame.CenterX;
        float cameraY = camera.Frame.CenterY;

        // Set the listener 3D at the camera position
        _listener3D.Position3D = new Vector3(
            cameraX,
            SoundMusicComponent.Instance.CameraHeight,
            cameraY + _listenerOffsetZ);

        // and directed to where the camera points at
        Matrix listenerMatrix = Matrix.CreateLookAt(
            _listener3D.Position3D,
            new Vector3(cameraX, 0, cameraY),
            Vector3.UnitY);
        _listener3D.ForwardOrientation = listenerMatrix.Forward;
        _listener3D.UpOrientation = listenerMatrix.Up;

        // ForceSoundPosition only changes channel properties, so the keys being enumerated are not
        // modified during this loop.
        foreach (string channel in _playingSoundsSprite.Keys)
        {
            Sprite sprite = _playingSoundsSprite[channel];

            bool flagUsedPositionProvider = false;
            float xPos = cameraX;
            float yPos = cameraY;

            // An actor that has zones is placed at the centre of its first zone; any other sprite,
            // or an actor with no usable zone, uses X + WidthMid and Y.
            if (sprite is Actor actor)
            {
                Zones zones = actor.Zones;
                if (zones.Count > 0)
                {
                    Zone zone = zones[0];
                    if (zone != null)
                    {
                        xPos = zone.CenterX;
                        yPos = zone.CenterY;
                        flagUsedPositionProvider = true;
                    }
                }
            }
                    
            if (!flagUsedPositionProvider)
            {
                xPos = sprite.X + sprite.WidthMid;
                yPos = sprite.Y;
            }

            // The 2D point (x, y) becomes the 3D point (x, 0, y), the same plane the listener
            // looks at.
            ForceSoundPosition(channel, xPos, yPos);
        }

        // update ambient rolloff volume if needed
        if (SoundMusicComponent.Instance.PlayingAmbientChannel1 != null)
        {
            ComputeAmbientVolume(SoundMusicComponent.Instance.PlayingAmbientChannel1);
            AdjustAmbientVolume(SoundMusicComponent.CHANNEL_AMBIENT_1);
        }
        if (SoundMusicComponent.Instance.PlayingAmbientChannel2 != null)
        {
            ComputeAmbientVolume(SoundMusicComponent.Instance.PlayingAmbientChannel2);
            AdjustAmbientVolume(SoundMusicComponent.CHANNEL_AMBIENT_2);
        }

        // Called last, after all channel and listener changes for this frame have been made.
        FMODManager.Update();
    }

    public void Reset()
    {
    }

    /**
     * Stop all the sounds in the game
     */
    public void StopAll(bool fadeOut)
    {
        // stop playing the musics
        StopMusic(SoundMusicComponent.CHANNEL_MUSIC_1);
        // Both music slots stop without a fade and with no callback, which also cancels their
        // fade, played and chained callbacks if they are playing.
        StopMusic(SoundMusicComponent.CHANNEL_MUSIC_2);
            
        // Stop playing the sounds
        StopAllSounds();
            
        // Stop playing the ambients
        StopAmbient(SoundMusicComponent.CHANNEL_AMBIENT_1);
        // Each ambient slot's channel is stopped, its Sound disposed and its playing ambient
        // cleared.
        StopAmbient(SoundMusicComponent.CHANNEL_AMBIENT_2);
    }

    /// <summary>
    /// Preloads sounds into the cache by id so later Play calls can skip file loading.
    /// </summary>
    public void LoadSounds(ICollection<string> ids)
    {
        Logger.Debug("Loading sounds :");

        foreach (string id in ids)
        {
            LoadSound(SoundMusicComponent.Instance.GetSound(id));
        }

        ChaiFoxes.FMODAudio.Sound._linker.Log();
    }

    /// <summary>
    /// Returns the cached Sound for the fx's file, loading and caching it on a miss. Returns null
    /// when soundFx is null.
    /// </summary>
    private Sound LoadSound(SoundFx soundFx)
    {
        Sound sound = null;
        
        if (soundFx != null)
        {
            if (!_soundCache.Get(soundFx.FileName, out sound))
            {
                Logger.Debug("Adding sound {0} in cache", soundFx.FileName);
                sound = CoreSystem.LoadSound(Path.Combine("sound", soundFx.FileName));
                // The shared Sound is marked looping, and each channel's Loops count, set in Play,
                // decides how many times it repeats.
                sound.Looping = true;
                _soundCache.Add(soundFx.FileName, sound);
            }
        }

        return sound;
    }

    /**
     * Play a sound
     * @param sound: the sound to play
     * @param sourceSprite : source sprite if the sound is played by a sprite
     * @param channel : if param is defined then the sound is played on this channel, stopping what was playing on it
     */
    public void Play(SoundFx sound, Sprite sourceSprite = null, string channel = null, int loopCount = 0, Action finishedCallback = null)
    {
        // A caller-chosen channel name reserves that name: whatever was registered under it is
        // stopped before the new sound takes it over.
        bool playingOnReservedChannel = !string.IsNullOrEmpty(channel);

        if (SoundMusicComponent.Instance.PlaySounds)
        {
            if (sound != null)
            {
                // With no sprite the id is empty, which TestSoundPrevented compares against the
                // rules' first items like any other id.
                string spriteId = "";
                if (sourceSprite != null)
                {
                    spriteId = sourceSprite.Id;
                }

                // Test if the sound is prevented
                if (TestSoundPrevented(spriteId, sound.Name))
                {
                    return;
                }
                
                if (LogManager.IsTrace)
                {
                    Logger.Trace("Playing sound : {0} - looping : {1}   - existing {2}", sound, loopCount, sound.IsExisting);
                }

                try
                {
                    if (playingOnReservedChannel)
                    {
                        StopSound(channel);
                    }
                    
                    string channelName = playingOnReservedChannel ? channel : null;
                    // Generated names are the FileName followed by a random number, for example
                    // step.wav42, retried until unused. Stop(SoundFx, Sprite) and
                    // IsSoundPlayingForSprite find sounds by this FileName prefix, which a
                    // reserved name may not have.
                    while (channelName == null)
                    {
                        string generatedChannelId = sound.FileName + RandomUtil.Random(10000);
                        if (!_playingSoundChannels.ContainsKey(generatedChannelId))
                        {
                            channelName = generatedChannelId;
                        }
                    }
                    
                    // create an iteration of the sound
                    Channel soundChannelHandle = LoadSound(sound).Play(_channelGroupSounds, true);
                    soundChannelHandle.Looping = true;
                    // FMOD's loop count: -1 repeats forever, 0 plays once and n repeats n more
                    // times.
                    soundChannelHandle.Loops = loopCount;
                        
                    // Only sprite sounds are 3D. The start position uses Y + HeightMid as 3D Y,
                    // and Update later moves them to (x, 0, y).
                    if (sourceSprite != null)
                    {
                        // add position related effects
                        soundChannelHandle.Is3D = true;
                        soundChannelHandle.Position3D = new Vector3(sourceSprite.X + sourceSprite.WidthMid, sourceSprite.Y + sourceSprite.HeightMid, 0);
                    }

                    // We need toi register the instance if we have a callback that needs to be executed
                    // or if it's a 3D sound
                    // or if the timer iseenabled (so that callback can be executed)
                    if (finishedCallback != null || sourceSprite != null || TimerComponent.Instance.Enabled )
                    {
                        Logger.Trace("Registering sound {0}", channelName);
                        // enqueue a remove callback in order not to let useless soundfx in the queue
                        MusicFinishedCallback musicCallback;
                        // Finite loops eventually end, so the finished callback is wrapped with a
                        // cleanup that unregisters the channel. Infinite ones get the caller's
                        // callback as is.
                        if (loopCount >= 0)
                        {
                            Action onPlaybackFinished = () =>
                            {
                                // remove the played sound
                                Logger.Trace("Removing sound after playback {0}", channelName);
                                // The handle check keeps the cleanup from removing a newer sound
                                // that took over the same reserved channel name after this one was
                                // stopped.
                                if (_playingSoundChannels.TryGetValue(channelName, out Channel registeredChannel) && registeredChannel.Equals(soundChannelHandle))
                                {
                                    _playingSounds.Remove(channelName);
                                    _playingSoundChannels.Remove(channelName);
                                    _playingSoundsSprite.Remove(channelName);
                                }
                                if (finishedCallback != null)
                                {
                                    finishedCallback();
                                }
                            };
                            musicCallback = new MusicFinishedCallback(soundChannelHandle, onPlaybackFinished, true);
                        }
                        else
                        {
                            musicCallback = new MusicFinishedCallback(soundChannelHandle, finishedCallback, true);
                        }
                        TimerComponent.Instance.AddUpdatableCallback(musicCallback);

                        // Adding it to the playing sound mapping
                        _playingSounds[channelName] = sound;
                        _playingSoundChannels[channelName] = soundChannelHandle;
                        if (sourceSprite != null) 
                        {
                            _playingSoundsSprite[channelName] = sourceSprite;
                            Logger.Trace("Sound : {0} for sprite {1} is now playing on channel : {2}", sound, sourceSprite, channelName);
                        }
                        else
                        {
                            Logger.Trace("Sound : {0} is now playing on channel : {1}", sound, channelName);
                        }
                    }
                    // Volume is the sound's MaxVolume times the global sound volume, for example
                    // 0.8 × 0.5 = 0.4.
                    soundChannelHandle.Volume = sound.MaxVolume * SoundMusicComponent.Instance.MaxSoundVolume;

                    if (LogManager.IsTrace)
                    {
                        Logger.Trace("Sound : {0} is playing ? {1}", channelName, soundChannelHandle.IsPlaying);
                    }
                    soundChannelHandle.Resume();
                    if (LogManager.IsTrace)
                    {
                        Logger.Trace("Sound : {0} is playing ? {1}", channelName, soundChannelHandle.IsPlaying);
                    }
                }
                catch (Exception e)
                {
                    // Any failure while loading or starting is logged and not rethrown.
                    Logger.Error(e, "Error while playing sound : {0}", sound);
                }
            }
        }
    }

    public void Stop(SoundFx sound, Sprite source)
    {
        Logger.Trace("Stopping sound {0} for sprite {1}", sound, source);
        if (sound != null)
        {
            // If no sprites stops all non sprite sounds
            if (source == null)
            {
                try
                {
                    List<string> removedSounds = new();
                    foreach (string channel in _playingSounds.Keys)
                    {
                        if (sound.Equals(_playingSounds[channel]) && !_playingSoundsSprite.ContainsKey(channel))
                        {
                            if (_playingSoundChannels.TryGetValue(channel, out Channel handle))
                            {
                                removedSounds.Add(channel);

                                // Remove the paused sound if any
                                _pausedSounds.Remove(channel);
                                _pausedSoundChannels.Remove(channel);

                                _playingSoundChannels.Remove(channel);
                                handle.Stop();
                                Logger.Trace("Stopped sound {0} on channel {1}", sound, channel);
                            }
                        }
                        else
                        {
                            Logger.Warn("Sound {0} is not playing", sound);
                        }
                    }

                    // Removal from _playingSounds waits until after the loop because removing from
                    // a Dictionary while enumerating its keys throws.
                    foreach (string channel in removedSounds)
                    {
                        _playingSounds.Remove(channel);
                    }
                }
                catch (Exception e)
                {
                    Logger.Warn(e, "Error while stopping sound {0}", sound);
                }
            }
            else
            {
                // Here we stop behaviors soundFx
                try
                {
                    List<string> removedSounds = new();
                    foreach (string channel in _playingSoundsSprite.Keys)
                    {
                        // With a sprite, channels are matched by the FileName prefix of their name
                        // and by being bound to that same sprite.
                        if (channel.StartsWith(sound.FileName) && source == _playingSoundsSprite[channel])
                        {
                            Logger.Trace("Stop testing : channel = {0}  - source = {1}", channel, source);
                            if (_playingSoundChannels.TryGetValue(channel, out Channel handle))
                            {
                                Logger.Trace(" > adding channel {0}", channel);
                                removedSounds.Add(channel);

                                // Remove the paused sound if any
                                _pausedSounds.Remove(channel);
                                _playingSounds.Remove(channel);
                                _pausedSoundChannels.Remove(channel);
                                _playingSoundChannels.Remove(channel);

                                handle.Stop();
                                Logger.Trace("Stopped sound {0} for sprite {1} on channel", sound, source, channel);
                            }
                            else
                            {
                                Logger.Trace("Sound {0} for sprite {1} is not playing", sound, source);
                            }
                        }
                    }

                    // _playingSoundsSprite is the dictionary being enumerated above, so its
                    // entries are removed only after the loop.
                    foreach (string channel in removedSounds)
                    {
                        _playingSoundsSprite.Remove(channel);
                    }
                }
                catch (Exception e)
                {
                    Logger.Warn(e, "Error while stopping sound {0}", sound);
                }
            }
        }
    }

    public void Stop(Sprite source)
    {
        Logger.Trace("Stopping sounds for sprite {0}", source);
        List<string> removedSounds = new();
        foreach (string channel in _playingSoundsSprite.Keys)
        {
            // A sprite entry whose channel is no longer registered is neither stopped nor removed.
            if (source == _playingSoundsSprite[channel])
            {
                 if (_playingSoundChannels.TryGetValue(channel, out Channel handle))
                 {
                    handle.Stop();
                    removedSounds.Add(channel);

                    // Remove the paused sound if any
                    _pausedSounds.Remove(channel);
                    _playingSounds.Remove(channel);
                    _pausedSoundChannels.Remove(channel);
                    _playingSoundChannels.Remove(channel);
                }
                Logger.Trace("Stopped sounds for sprite {0}", source);
            }
        }

        // Deferred for the same reason as in Stop(SoundFx, Sprite): the loop enumerates this
        // dictionary's keys.
        foreach (string channel in removedSounds)
        {
            _playingSoundsSprite.Remove(channel);
        }
    }

    /// <summary>
    /// Pauses only channels that still report playing. They stay in the sprite map, so Update keeps
    /// positioning them while paused.
    /// </summary>
    public void Pause(Sprite source)
    {
        Logger.Trace("Pausing sounds for sprite {0}", source);
        foreach (string channel in _playingSoundsSprite.Keys)
        {
            if (source == _playingSoundsSprite[channel] && _playingSoundChannels.TryGetValue(channel, out Channel handle))
            {
                if (handle.IsPlaying)
                {
                    PauseSound(channel, true);
                    Logger.Trace("paused sound {0} for sprite {1} on channel", channel, source, channel);
                }
                else
                {
                    Logger.Warn("Sound {0} for sprite {1} is not playing", channel, source);
                }
            }
        }
    }

    public bool IsSoundPlayingForSprite(SoundFx sound, Sprite source)
    {
        Logger.Trace("Test if sound {0} is playing for sprite {1}", sound?.FileName, source?.Id);
        if (sound != null && source != null)
        {
            if (LogManager.IsTrace)
            {
                Logger.Trace("Currently playing sounds for sprite : ");
                foreach (KeyValuePair<string,Sprite> pair in _playingSoundsSprite)
                {
                    Logger.Trace("- channel : {0} - : sprite {1}", pair.Key, pair.Value.Id);
                }
            }
            
            // True when some channel bound to this sprite has a name starting with the sound's
            // FileName and still reports playing; for example, step.wav42 bound to the sprite
            // matches step.wav.
            return _playingSoundsSprite.Where(pair => pair.Value == source).Any(pair =>
            {
                string playingChannel = pair.Key;
                return playingChannel.StartsWith(sound.FileName) && _playingSoundChannels.TryGetValue(playingChannel, out Channel handle) && handle.IsPlaying;
            });
        }
        
        return false;
    }
    
    public bool IsSoundChannelPlaying(string channel)
    {
        // Unregistered channel names give false.
        return _playingSoundChannels.TryGetValue(channel, out Channel handle) && handle.IsPlaying;
    }

    /**
     * Stops the play of a sound
     * @param channel :  the channel to stop playing
     */
    public void StopSound(string channel)
    {
        Logger.Trace("Stopping sound channel {0}", channel);

        // stop the stream
        if (_playingSoundChannels.TryGetValue(channel, out Channel handle))
        {
            if (handle.IsPlaying)
            {
                handle.Stop();

                // cleanup
                _playingSoundsSprite.Remove(channel);

                // Remove the paused sound if any
                _pausedSounds.Remove(channel);
                _playingSounds.Remove(channel);
                _pausedSoundChannels.Remove(channel);
                _playingSoundChannels.Remove(channel);

                Logger.Trace("Stopped channel {0}", channel);
            }
            else
            {
                Logger.Warn("Channel {0} not stopped, not playing NOT NORMAL", channel);
            }
        }
        else
        {
            Logger.Trace("Channel {0} not stopped, not playing", channel);
        }
    }

    /**
     * Stops all sounds
     */
    public void StopAllSounds()
    {
        Logger.Debug("Stopping all sounds :");

        foreach (Channel playingChannel in _playingSoundChannels.Values)
        {
            playingChannel.Stop();
        }
        _playingSoundChannels.Clear();
        _playingSoundsSprite.Clear();
        _playingSounds.Clear();
        _pausedSounds.Clear();
        _pausedSoundChannels.Clear();
    }

    /**
     * Pause or continue the play of a sound
     * @param channel :  the channel to stop playing
     * @param pause : true to pause, false to continue paused sound
     */
    private void PauseSound(string channel, bool pause)
    {
        try
        {
            SoundFx fx = null;
            Channel handle = _dummyChannel;
            if (pause)
            {
                // A paused sound stays in _playingSounds and _playingSoundChannels, so a later
                // StopSound or StopAllSounds still finds it.
                fx = _playingSounds[channel];
                handle = _playingSoundChannels[channel];
            }
            else
            {
                _pausedSounds.TryGetValue(channel, out fx);
                if (fx != null)
                {
                    if (_pausedSoundChannels.TryGetValue(channel, out handle))
                    {
                        _pausedSounds.Remove(channel);
                    }
                }
            }
            if (fx != null)
            {
                Logger.Debug("{0}ausing sound : {1} ({2})", pause ? "P" : "Unp", fx.FileName, channel);
                if (pause)
                {
                    handle.Pause();

                    // register the paused sounds for a future playing
                    _pausedSounds[channel] = fx;
                    _pausedSoundChannels[channel] = handle;
                }
                else
                {
                    handle.Resume();

                    // cleanup
                    _pausedSounds.Remove(channel); 
                    _pausedSoundChannels.Remove(channel);
                }
            } 
        }
        catch (Exception e)
        {
            Logger.Error(e, "Error while pausing sound channel : {0}", channel);
        }

    }

       
    public void PauseStopAllSounds()
    {
        Logger.Debug("Pausing stop all sounds");
        // PauseSound only writes to the paused dictionaries, so the _playingSounds keys enumerated
        // here stay unchanged.
        foreach (string channel in _playingSounds.Keys)
        {
            PauseSound(channel, true);
        }
    }

    public void PauseStartAllSounds()
    {
        Logger.Debug("Pausing continue all sounds");
        // The keys are copied first because resuming removes entries from _pausedSounds, and
        // enumerating it directly while doing so would throw.
        string[] activeChannels = new String[_pausedSounds.Count];
            
        _pausedSounds.Keys.CopyTo(activeChannels, 0);
        for (int i = 0; i < activeChannels.Length; i++)
        {
            PauseSound(activeChannels[i], false);
        }
        activeChannels = null;
    }


    /// <summary>
    /// A null sound stores an empty sound name, which blocks every sound for the sprite. Removing a
    /// rule needs the exact same pair.
    /// </summary>
    public void PreventSoundPlaying(SoundFx sound, string spriteId, bool remove)
    {
        string soundId = sound == null ? "" : sound.Name;
        if (remove)
        {
            _preventedSoundFxForSprite.RemoveWhere(tuple => tuple.Item1 == spriteId && tuple.Item2 == soundId);
        }
        else
        {
            _preventedSoundFxForSprite.Add(new Tuple<string, string>(spriteId, soundId));
        }
    }

    /// <summary>
    /// Three rule forms: (sprite, empty) blocks all of a sprite's sounds, (empty, sound) blocks
    /// that sound everywhere, and (sprite, sound) blocks one pair. With rules {(hero, ""), ("",
    /// step)}, hero is silent and step never plays.
    /// </summary>
    private bool TestSoundPrevented(string spriteId, string soundId)
    {
        // Test on sprite id
        if (_preventedSoundFxForSprite.Any(tuple => tuple.Item1 == spriteId && string.IsNullOrEmpty(tuple.Item2)))
        {
            Logger.Trace("Playing sound prevented for sprite {}", spriteId);
            return true;
        }
        
        // Test on sound id
        if (_preventedSoundFxForSprite.Any(tuple => string.IsNullOrEmpty(tuple.Item1) && tuple.Item2 == soundId))
        {
            Logger.Trace("Playing sound prevented for sound {}", soundId);
            return true;
        }

        // Test on sprite id + soundid
        if (_preventedSoundFxForSprite.Any(tuple => tuple.Item1 == spriteId && tuple.Item2 == soundId))
        {
            Logger.Trace("Playing sound prevented for sprite {} and sound {}", spriteId, soundId);
            return true;
        }
        
        return false;
    }
    
    public void ClearPreventSounds()
    {
        _preventedSoundFxForSprite.Clear();
    }

    /// <summary>
    /// Flushed entries are disposed through the action passed to the cache.
    /// </summary>
    public void ClearUnusedSounds()
    {
        // Flush the non recently used of the level (keeping the most recently used anyway)
        _soundCache.FlushEntries(SoundCacheEntryCount, sound => sound.Dispose());
    }

    /**
     * Force the source position of a sound
     * @param channel: the sound channel to set the position
     * @param xPosition : the position on X of the sound
     * @param yPosition : the position on Y of the sound
     */
    private void ForceSoundPosition(string channel, float xPosition, float yPosition)
    {
        // Unregistered channels are ignored. Y is always 0, the listener's ground plane.
        if (_playingSoundChannels.TryGetValue(channel, out Channel handle))
        {
            // set properties of the channel
            handle.Position3D = new Vector3(xPosition, 0, yPosition);
        }
    }

    public void UpdateSoundVolume()
    {
        // Only raises the flag; the volumes change on the next Update.
        _updateSoundVolume = true;
    }

    #endregion

    #region Music
        
    /*
     * Utility method to get a channel from its name
     */
    private Channel GetChannel(MusicPlay musicPlay)
    {
        // Any name other than CHANNEL_MUSIC_2, including null, selects slot 1.
        return GetChannel(musicPlay.Channel);
    }
    private Channel GetChannel(string channel)
    {
        return (SoundMusicComponent.CHANNEL_MUSIC_2 == channel ? _soundChannelMusicChannel2 : _soundChannelMusicChannel1);
    }

    /**
     * Play a music track.
     * Supported aspect :
     * - loop the music
     * - loop/play the intro music and loop the main music
     */
    public void Play(MusicPlay musicPlay, int fadeInTime = 0, Action finishedCallback = null)
    {
        // Public entry for music: it honours the PlayMusic setting, ignores a repeat request for a
        // track already playing, clears the slot, then starts with or without a fade.
        try
        {
            if (SoundMusicComponent.Instance.PlayMusic)
            {
                if (musicPlay != null)
                {
                    if (LogManager.IsTrace)
                    {
                        Logger.Trace("Request playing music : {0}  - fade in {1}  - existing : {2}", musicPlay, fadeInTime, musicPlay.Music.IsExisting);
                        Logger.Trace(" Music 1 channel playing : {0}", _soundChannelMusicChannel1.IsPlaying);
                        Logger.Trace(" Music 2 channel playing : {0}", _soundChannelMusicChannel2.IsPlaying);
                    }

                    // Getting the channel we want to play on
                    Channel channel = GetChannel(musicPlay);

                    // is a music already playing on this channel
                    bool musicPlaying = channel.IsPlaying;

                    // test if it's the same music that is already playing
                    if ((musicPlay.Equals(SoundMusicComponent.Instance.PlayingMusicChannel1) || musicPlay.Equals(SoundMusicComponent.Instance.PlayingMusicChannel2)) && musicPlaying)
                    {
                        // 2 cases
                        // a fadeout is playing on the same channel : we need to play the new music
                        // else we do nothing
                        if (SoundMusicComponent.CHANNEL_MUSIC_1 == musicPlay.Channel && _fadeOutCallbackMusicChannel1 != null && !_fadeOutCallbackMusicChannel1.Done)
                        {
                            Logger.Trace("- A running fade out of the same music is currently running on the same channel - aborting");
                            // let the flow do it normaly
                        } 
                        else if (SoundMusicComponent.CHANNEL_MUSIC_2 == musicPlay.Channel && _fadeOutCallbackMusicChannel2 != null && !_fadeOutCallbackMusicChannel2.Done)
                        {
                            Logger.Trace("- A running fade out of the same music is currently running on the same channel - aborting");
                            // let the flow do it normaly
                        }
                        else
                        {
                            Logger.Trace("- Same music already playing on same channel - won't play");
                            return;
                        }
                    }

                    // Stopping the old channel and cancelling its callbacks before starting keeps
                    // a played or chained callback, which would see that channel stop, from firing
                    // on behalf of the new track.
                    if (musicPlaying)
                    {
                        Logger.Trace("- A music is already playing on same channel - stopping it");
                        // Stop the channel if there is a music playing
                        channel.Stop();
                        RemoveMusicCallbacks(musicPlay.Channel);
                    }

                    // Only a positive time fades in; zero or negative starts at full volume
                    // through the private Play.
                    if (fadeInTime > 0) 
                    {
                        FadeIn(musicPlay, fadeInTime, finishedCallback);
                    }
                    else
                    {
                        Play(musicPlay, finishedCallback);
                    } 
                }
            }
        }
        catch (Exception e)
        {
            Logger.Error(e, "Error while playing music : {0}", musicPlay);
        }
    }

    /**
     * Chain the provided music to another played already playing music :
     * This music will get played just after the current on finished.
     */
    public void ChainMusic(MusicPlay musicPlay, Action finishedCallback)
    {
        // Queues a track to start when the current one on its slot ends, or plays it at once if
        // the slot is idle.
        try
        {
            if (SoundMusicComponent.Instance.PlayMusic)
            {
                if (musicPlay != null)
                {
                    Logger.Trace("Request chaining music : {0}", musicPlay);
                    Music music = musicPlay.Music;
                    string channelName = musicPlay.Channel; 

                    Channel channel = (SoundMusicComponent.CHANNEL_MUSIC_2.Equals(musicPlay.Channel) ? _soundChannelMusicChannel2 : _soundChannelMusicChannel1);

                    if (channel.IsPlaying)
                    {
                        Logger.Trace("Channel {0} is playing - chaining", channelName);
                        // add to the queue
                        Logger.Trace("- queuing music");
                        // A loop count of 0 lets the current track end after its current pass
                        // instead of repeating, so the finished callback can see it stop.
                        channel.Loops = 0;
                        // This calls the private Play overload, so the chained start skips the
                        // PlayMusic check, the same-music test and the fade-in.
                        MusicFinishedCallback musicFinishedCallback = new(channel, () => Play(musicPlay, finishedCallback), true);
                        TimerComponent.Instance.AddUpdatableCallback(musicFinishedCallback);
                        if (SoundMusicComponent.CHANNEL_MUSIC_1 == channelName)
                        {
                            _chainedCallbackMusicChannel1 = musicFinishedCallback;
                        }
                        else if (SoundMusicComponent.CHANNEL_MUSIC_2 == channelName)
                        {
                            _chainedCallbackMusicChannel2 = musicFinishedCallback;
                        }
                    }
                    else
                    {
                        Logger.Trace("Channel {0} is not playing - can't chain", channelName);
                        // An idle slot gets an ordinary public Play with no fade.
                        Play(musicPlay, 0, finishedCallback);
                    }
                }
            }
        }
        catch (Exception e)
        {
            Logger.Error(e, "Error while playing music : {0}", musicPlay);
        }
    }

    /**
     * Fade in a loop music : we play it very slown then increase the volume to the target one progressively
     */
    private void FadeIn(MusicPlay musicPlay, int fadeInTime, Action finishedCallback)
    {
        if (LogManager.IsTrace)
        {
            Logger.Trace("Fading in music : {0}  - fade in {1}", musicPlay, fadeInTime);
        }

        // Play with no volume
        // hack : cahnge volume without changing music volume
        float noFadInVolume = musicPlay.Volume;
        // The private Play sets the channel volume to Volume × MaxMusicVolume, so Volume is zeroed
        // around the call to start silent and then restored, because the fade-in callback reads it
        // as its target.
        musicPlay.Volume = 0;
        // Value throws if the private Play failed and returned null; the caller's try block
        // catches and logs that.
        Channel playingChannel = Play(musicPlay, finishedCallback).Value;
        playingChannel.Volume = 0;
        musicPlay.Volume = noFadInVolume;

        // Register an fadein callback that will adjust volume till it reaches the target music volume
        // - compute the step
        // - register a callback
        MusicFadeInCallback callback = new(fadeInTime, musicPlay, playingChannel);
        TimerComponent.Instance.AddUpdatableCallback(callback);
        if (SoundMusicComponent.CHANNEL_MUSIC_1 == musicPlay.Channel)
        {
            _fadeInCallbackMusicChannel1 = callback;
        }
        else if (SoundMusicComponent.CHANNEL_MUSIC_2 == musicPlay.Channel)
        {
            _fadeInCallbackMusicChannel2 = callback;
        }
    }

    /**
     * Play the music
     * return the sound player
     */
    private Channel? Play(MusicPlay musicPlay, Action finishedCallback, bool skipIntro = false)
    {
        // Starts a track on its slot and returns the channel, or null on failure. When the music
        // has an intro and skipIntro is false, it plays the intro and schedules itself again with
        // skipIntro true for the main part.
        try
        {
            Music music = musicPlay.Music;
            bool loop = musicPlay.Loop;

            // The slot's playing music is recorded before loading, so the same-music test in the
            // public Play and the callbacks' volume lookups see it right away.
            if (SoundMusicComponent.CHANNEL_MUSIC_1 == musicPlay.Channel)
            {
                SoundMusicComponent.Instance.PlayingMusicChannel1 = musicPlay;
            }
            else if (SoundMusicComponent.CHANNEL_MUSIC_2 == musicPlay.Channel)
            {
                SoundMusicComponent.Instance.PlayingMusicChannel2 = musicPlay;
            }

            Channel playingChannel;
            if (music.HasIntro && !skipIntro)
            {
                // Load the intro music
                string intro = Path.Combine(music.ForcedPath == null ? "music" : music.ForcedPath, music.FileIntroName);
                Logger.Trace("Loading music at path : {0}", intro);

                Sound sound = musicPlay.Music.Obfuscated
                    ? CoreSystem.LoadStreamedSound(intro, buffer =>
                    {
                        buffer[0] = (byte)'O';
                        buffer[1] = (byte)'g';
                        buffer[2] = (byte)'g';
                        buffer[3] = (byte)'S';
                    })
                    : CoreSystem.LoadStreamedSound(intro);
                
                // play intro music only once
                sound.Loops = 1;
                playingChannel = sound.Play(_channelGroupMusic, true);
                // A loop count of 0 plays the intro once, so its finished callback sees it stop.
                playingChannel.Loops = 0;
                // When the intro ends, the main part plays on the same slot with the same finished
                // callback. Storing this as the played callback lets RemoveMusicCallbacks cancel
                // that switch.
                MusicFinishedCallback introFinishedCallback = new(playingChannel, () => Play(musicPlay, finishedCallback, true), true);
                TimerComponent.Instance.AddUpdatableCallback(introFinishedCallback);

                // register the music and intro channel
                if (SoundMusicComponent.CHANNEL_MUSIC_1 == musicPlay.Channel)
                {
                    // The slot's previous Sound is disposed as the new one takes its place.
                    _soundMusic1?.Dispose();
                    _soundMusic1 = sound;
                    _soundChannelMusicChannel1 = playingChannel;

                    // chain the music play
                    _playedCallbackMusicChannel1 = introFinishedCallback;
                } 
                else if (SoundMusicComponent.CHANNEL_MUSIC_2 == musicPlay.Channel)
                {
                    _soundMusic2?.Dispose();
                    _soundMusic2 = sound;
                    _soundChannelMusicChannel2 = playingChannel;
                    // chain the music play
                    _playedCallbackMusicChannel2 = introFinishedCallback;
                }
            }
            else
            {
                // there is no predefined intro : no need
                string main = Path.Combine(music.ForcedPath == null ? "music" : music.ForcedPath, music.FileMainName);
                Logger.Trace("Loading music at path : {0}", main);

                Sound sound = musicPlay.Music.Obfuscated
                    ? CoreSystem.LoadStreamedSound(main, buffer =>
                    {
                        buffer[0] = (byte)'O';
                        buffer[1] = (byte)'g';
                        buffer[2] = (byte)'g';
                        buffer[3] = (byte)'S';
                    })
                    : CoreSystem.LoadStreamedSound(main);
                
                // loop the music if requested
                sound.Loops = musicPlay.Loop ? -1 : 0;
                playingChannel = sound.Play(_channelGroupMusic, true);

                // register the music ame channel
                if (SoundMusicComponent.CHANNEL_MUSIC_1 == musicPlay.Channel)
                {
                    _soundMusic1?.Dispose();
                    _soundMusic1 = sound;
                    _soundChannelMusicChannel1 = playingChannel;
                }
                else if (SoundMusicComponent.CHANNEL_MUSIC_2 == musicPlay.Channel)
                {
                    _soundMusic2?.Dispose();
                    _soundMusic2 = sound;
                    _soundChannelMusicChannel2 = playingChannel;
                }

                // no loop : register a callback
                if (!loop && finishedCallback != null)
                {
                    Logger.Trace("- Adding played callback ( because no loop and finished callback provided )");
                        
                    // Register an callback that will execute the playedCallback function
                    MusicFinishedCallback callback = new(playingChannel, finishedCallback, true);
                    TimerComponent.Instance.AddUpdatableCallback(callback);

                    if (SoundMusicComponent.CHANNEL_MUSIC_1 == musicPlay.Channel)
                    {
                        _playedCallbackMusicChannel1 = callback;
                    }
                    else if (SoundMusicComponent.CHANNEL_MUSIC_2 == musicPlay.Channel)
                    {
                        _playedCallbackMusicChannel2 = callback;
                    }
                }
                else
                {
                    Logger.Trace("- no played callback needed ( because loop or no finished callback provided )");
                }
            }

            // Volume is set and playback resumed for whichever channel started, the intro's or the
            // main part's, and the music is marked not paused.
            playingChannel.Volume = musicPlay.Volume * SoundMusicComponent.Instance.MaxMusicVolume;
            playingChannel.Resume();
            musicPlay.Paused = false;
            return playingChannel;
        }
        catch (Exception e)
        {
            Logger.Error(e, "Error while playing music : {0}", musicPlay);
        }

        // Reached only after a logged failure; FadeIn's Value on this result then throws.
        return null;
    }
        
    /**
     * Stop the playing music
     * @param channel
     * @param fadeOutTime
     * @param callback
     */
    public void StopMusic(string channel, int fadeOutTime = 0, Action callback = null)
    {
        // A null channel does nothing.
        if (channel != null)
        {
            try
            {
                if (fadeOutTime > 0)
                {
                    Logger.Trace("Request fadeout music on channel : {0}", channel);
                }
                else
                {
                    Logger.Trace("Request stopping music on channel : {0}", channel);
                }

                // Any name other than CHANNEL_MUSIC_2 selects slot 1's handle.
                Channel handle = (SoundMusicComponent.CHANNEL_MUSIC_2 == channel ? _soundChannelMusicChannel2 : _soundChannelMusicChannel1);

                // just stop the channel
                bool isPlaying = handle.IsPlaying;
                Logger.Trace(" - Channel {0} is currently {1}playing", channel, isPlaying ? "" : "NOT ");
                // If the channel is not playing, nothing happens and the callback is not run.
                if (isPlaying)
                {
                    // All of the slot's callbacks are cancelled first, including any earlier
                    // fade-out, so a new fade-out replaces it.
                    RemoveMusicCallbacks(channel);

                    if (fadeOutTime > 0)
                    {
                        Logger.Trace("Fadeout the channel : {0} and adding stop callback", channel);
                        // Register an callback that will fadeout the music 
                        MusicFadeoutCallback callbackFadeout = new(channel, (ulong)fadeOutTime, callback);
                        TimerComponent.Instance.AddUpdatableCallback(callbackFadeout);
                        if (SoundMusicComponent.CHANNEL_MUSIC_1 == channel)
                        {
                            _fadeOutCallbackMusicChannel1 = callbackFadeout;
                        }
                        else if (SoundMusicComponent.CHANNEL_MUSIC_2 == channel)
                        {
                            _fadeOutCallbackMusicChannel2 = callbackFadeout;
                        }
                    }
                    else
                    {
                        // An immediate stop disposes the slot's Sound, clears its playing music
                        // and stops its channel.
                        if (SoundMusicComponent.CHANNEL_MUSIC_1 == channel)
                        {
                            if (_soundMusic1 != null)
                            {
                                _soundMusic1.Dispose();
                                _soundMusic1 = null;
                            }

                            SoundMusicComponent.Instance.PlayingMusicChannel1 = null;
                            _soundChannelMusicChannel1.Stop();
                        }
                        else if (SoundMusicComponent.CHANNEL_MUSIC_2 == channel)
                        {
                            if (_soundMusic2 != null)
                            {
                                _soundMusic2.Dispose();
                                _soundMusic2 = null;
                            }

                            SoundMusicComponent.Instance.PlayingMusicChannel2 = null;
                            _soundChannelMusicChannel2.Stop();
                        }

                        Logger.Trace("Stopping music on channel : {0}", channel);
                        handle.Stop();

                        if (callback != null)
                        {
                            Logger.Trace("Calling callback after stopping");
                            // Runs synchronously, before StopMusic returns.
                            callback();
                        }
                        else
                        {
                            Logger.Trace("No callback to call after stopping");
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Logger.Error(e, "Error while stopping music on channel : {0}", channel);
            }
        }
    }

    /**
     * Remove the played and fadein callback registered for this channel
     */
    private void RemoveMusicCallbacks(string channel)
    {
        // see if there is registered callbacks (cannot be done on endedcallbacks because
        // playedcallback are not registered on end)
        if (SoundMusicComponent.CHANNEL_MUSIC_1 == channel)
        {
            Logger.Trace("Cleaning music callbacks on channel {0} ", channel);
            
            // Callbacks are cancelled by setting Done rather than by removing them from
            // TimerComponent. Ones already done are left alone.
            if (_fadeInCallbackMusicChannel1 != null && !_fadeInCallbackMusicChannel1.Done)
            {
                Logger.Trace("- A running fade in callback is currently running on the channel {0} - killing it", channel);
                _fadeInCallbackMusicChannel1.Done = true;
            }
            if (_fadeOutCallbackMusicChannel1 != null && !_fadeOutCallbackMusicChannel1.Done)
            {
                Logger.Trace("- A running fade out callback is currently running on the channel {0} - killing it", channel);
                _fadeOutCallbackMusicChannel1.Done = true;
            }
            if (_playedCallbackMusicChannel1 != null && !_playedCallbackMusicChannel1.Done)
            {
                Logger.Trace("- A running played callback is currently running on the channel {0} - killing it", channel);
                _playedCallbackMusicChannel1.Done = true;
            }
            if (_chainedCallbackMusicChannel1 != null && !_chainedCallbackMusicChannel1.Done)
            {
                Logger.Trace("- A running chained callback is currently running on the channel {0} - killing it", channel);
                _chainedCallbackMusicChannel1.Done = true;
            }
        }
        else if (SoundMusicComponent.CHANNEL_MUSIC_2 == channel)
        {
            Logger.Trace("Cleaning music callbacks on channel " + channel);
            
            // Slot 2 gets the same four cancellations as slot 1.
            if (_fadeInCallbackMusicChannel2 != null && !_fadeInCallbackMusicChannel2.Done)
            {
                Logger.Trace("- A running fade in callback is currently running on the channel {0} - killing it", channel);
                _fadeInCallbackMusicChannel2.Done = true;
            }
            if (_fadeOutCallbackMusicChannel2 != null && !_fadeOutCallbackMusicChannel2.Done)
            {
                Logger.Trace("- A running fade out callback is currently running on the channel {0} - killing it", channel);
                _fadeOutCallbackMusicChannel2.Done = true;
            }
            if (_playedCallbackMusicChannel2 != null && !_playedCallbackMusicChannel2.Done)
            {
                Logger.Trace("- A running played callback is currently running on the channel {0} - killing it", channel);
                _playedCallbackMusicChannel2.Done = true;
            }
            if (_chainedCallbackMusicChannel2 != null && !_chainedCallbackMusicChannel2.Done)
            {
                Logger.Trace("- A running chained callback is currently running on the channel {0} - killing it", channel);
                _chainedCallbackMusicChannel2.Done = true;
            }
        }
    }
        
    /**
     * Pause the playing music
     * @param channel
     */
    public void PauseMusic(string channel)
    {
        // A null channel does nothing; otherwise the slot's channel is paused only if it reports
        // playing.
        if (channel != null)
        {
            try
            {
                Logger.Trace("Request pausing music on channel : {0}", channel);
                Channel handle = (SoundMusicComponent.CHANNEL_MUSIC_2 == channel ? _soundChannelMusicChannel2 : _soundChannelMusicChannel1);

                // just pause the channel
                bool isPlaying = handle.IsPlaying;
                Logger.Trace(" - Channel {0} is currently {1}playing", channel, isPlaying ? "" : "NOT ");
                if (isPlaying)
                {
                    Logger.Trace("Pausing music on channel : {0}", channel);
                    handle.Pause();
                }
            }
            catch (Exception e)
            {
                Logger.Error(e, "Error while pausing music on channel : {0}", channel);
            }
        }
    }

    /**
     * Resume the paused music
     * @param channel
     */
    public void ResumeMusic(string channel)
    {
        if (channel != null)
        {
            try
            {
                Logger.Trace("Request resuming music on channel : {0}", channel);
                Channel handle = (SoundMusicComponent.CHANNEL_MUSIC_2 == channel ? _soundChannelMusicChannel2 : _soundChannelMusicChannel1);

                // just resume the channel
                bool isPlaying = handle.IsPlaying;
                Logger.Trace(" - Channel {0} is currently {1}playing", channel, isPlaying ? "" : "NOT ");
                // Resume is requested only when the channel does not report playing.
                if (!isPlaying)
                {
                    Logger.Trace("Resuming music on channel : {0}", channel);
                    handle.Resume();
                }
            }
            catch (Exception e)
            {
                Logger.Error(e, "Error while resuming music on channel : {0}", channel);
            }
        }
    }

    public bool IsMusicChannelPlaying(string channel)
    {
        // Any name other than CHANNEL_MUSIC_2 reports slot 1.
        return (SoundMusicComponent.CHANNEL_MUSIC_2 == channel ? _soundChannelMusicChannel2 : _soundChannelMusicChannel1).IsPlaying;
    }
        
    public void UpdateMusicVolume()
    {
        _updateMusicVolume = true;
    }

    #endregion

    #region Ambients

    /**
    * The play function
    */
    public void Play(AmbientPlay ambient, Action finishedCallback)
    {
        // Honours the PlayAmbients setting. If the same ambient is already playing on its slot
        // nothing changes; otherwise the slot is stopped and restarted with the ambient's
        // MaxVolume as its global factor.
        try
        {
            if (SoundMusicComponent.Instance.PlayAmbients)
            {
                if (ambient != null)
                {
                    Logger.Trace("Playing ambient : {0} - looping : {1} ", ambient, ambient.Loop);
                    // play and update finished callback if needed
                    if (!IsPlayingAmbient(ambient))
                    {
                        StopAmbient(ambient.Channel);
                        SetGlobalAmbientVolumeFactor(ambient.Channel, ambient.MaxVolume);
                        PlayAmbient(ambient, finishedCallback);
                    }
                    else
                    {
                        Logger.Trace("Already playing ambient {0}", ambient);
                    }
                }
                else
                {
                    Logger.Trace("Cannot play ambient : null");
                }
            }
        }
        catch (Exception e)
        {
            Logger.Error(e, "Error while playing ambient : {0}", ambient);
        }
    }

    /**
     * Play an ambient
     */
    private void PlayAmbient(AmbientPlay ambient, Action finishedCallback)
    {
        // Loads the ambient as a stream, starts it paused at volume 0, resumes it, then stores its
        // Sound and channel for its slot.
        try
        {
            Sound ambientSound = CoreSystem.LoadStreamedSound(Path.Combine("ambient", ambient.Ambient.FileName));
            // Loop is the channel loop count: -1 repeats forever, 0 plays once and n repeats n
            // more times.
            ambientSound.Loops = ambient.Loop;
            Channel ambientSoundChannelHandle = ambientSound.Play(_channelGroupAmbients, true);
            ambientSoundChannelHandle.Volume = 0;

            // loop finited... register a callback if needed
            if (ambient.Loop > 0 && finishedCallback != null)
            {
                Logger.Trace("- Adding ambient played callback ( because finited loop and finished callback provided )");
                MusicFinishedCallback callback = new(ambientSoundChannelHandle, finishedCallback, true);
                TimerComponent.Instance.AddUpdatableCallback(callback);
            }
            else
            {
                Logger.Trace("- no played callback needed ( because infinite loop or no finished callback provided )");
            }
                
            ambientSoundChannelHandle.Resume();
                
            // AdjustAmbientVolume works on the slot's stored handle; once the slot records this
            // ambient below, every Update recomputes and applies its volume.
            ComputeAmbientVolume(ambient);
            AdjustAmbientVolume(ambient.Channel);

            // cleaning 
            if (SoundMusicComponent.CHANNEL_AMBIENT_1 == ambient.Channel)
            {
                _soundAmbient1?.Dispose();
                _soundAmbient1 = ambientSound;
                _soundChannelAmbientChannel1 = ambientSoundChannelHandle;
                SoundMusicComponent.Instance.PlayingAmbientChannel1 = ambient;
            }
            else if (SoundMusicComponent.CHANNEL_AMBIENT_2 == ambient.Channel)
            {
                _soundAmbient2?.Dispose();
                _soundAmbient2 = ambientSound;
                _soundChannelAmbientChannel2 = ambientSoundChannelHandle;
                SoundMusicComponent.Instance.PlayingAmbientChannel2 = ambient;
            }
        }
        catch (Exception e)
        {
            Logger.Error(e, "Error while playing ambient : {0}", ambient);
        }
    }

    /*
     * Stop the playing ambient
     */
    public void Stop(AmbientPlay ambientPlay, bool fadeout = true)
    {
        // Stops at once; the fadeout flag is not read.
        StopAmbient(ambientPlay.Channel);
    }

    /**
     * Stop an ambient
     */
    private void StopAmbient(string channel)
    {
        try
        {
            Logger.Trace("Stopping ambient on channel  {0} ", channel);

            // Names other than the two ambient slots leave everything unchanged.
            if (SoundMusicComponent.CHANNEL_AMBIENT_1 == channel)
            {
                if (_soundChannelAmbientChannel1.IsPlaying)
                {
                    _soundChannelAmbientChannel1.Stop();
                }

                if (_soundAmbient1 != null)
                {
                    _soundAmbient1.Dispose();
                    _soundAmbient1 = null;
                }

                SoundMusicComponent.Instance.PlayingAmbientChannel1 = null;
            }
            else if (SoundMusicComponent.CHANNEL_AMBIENT_2 == channel)
            {
                if (_soundChannelAmbientChannel2.IsPlaying)
                {
                    _soundChannelAmbientChannel2.Stop();
                }

                if (_soundAmbient2 != null)
                {
                    _soundAmbient2.Dispose();
                    _soundAmbient2 = null;
                }
                SoundMusicComponent.Instance.PlayingAmbientChannel2 = null;
            }
        }
        catch (Exception e)
        {
            Logger.Error(e, "Error while stopping ambient : {0}", channel);
        }
    }

    /// <summary>
    /// Unknown slot names return 0.
    /// </summary>
    private float GetGlobalAmbientVolumeFactor(string channel)
    {
        if (SoundMusicComponent.CHANNEL_AMBIENT_1 == channel)
        {
            return _soundFactorGlobalAmbientChannel1;
        }
        if (SoundMusicComponent.CHANNEL_AMBIENT_2 == channel)
        {
            return _soundFactorGlobalAmbientChannel2;
        }
        return 0;
    }

    private void SetGlobalAmbientVolumeFactor(string channel, float factor)
    {
        if (SoundMusicComponent.CHANNEL_AMBIENT_1 == channel)
        {
            _soundFactorGlobalAmbientChannel1 = factor;
        }
        else if (SoundMusicComponent.CHANNEL_AMBIENT_2 == channel)
        {
            _soundFactorGlobalAmbientChannel2 = factor;
        }
    }

    /** 
     * The ambient volume factor (depends on distance) 
     */
    private float GetRollofAmbientVolumeFactor(string channel)
    {
        if (SoundMusicComponent.CHANNEL_AMBIENT_1 == channel)
        {
            return _soundFactorRollofAmbientChannel1;
        }
        if (SoundMusicComponent.CHANNEL_AMBIENT_2 == channel)
        {
            return _soundFactorRollofAmbientChannel2;
        }
        return 0;
    }

    private void SetRollofAmbientVolumeFactor(string channel, float factor)
    {
        if (SoundMusicComponent.CHANNEL_AMBIENT_1 == channel)
        {
            _soundFactorRollofAmbientChannel1 = factor;
        }
        else if (SoundMusicComponent.CHANNEL_AMBIENT_2 == channel)
        {
            _soundFactorRollofAmbientChannel2 = factor;
        }
    }

    /// <summary>
    /// True only when this same AmbientPlay is recorded for its slot and the slot's channel reports
    /// playing.
    /// </summary>
    private bool IsPlayingAmbient(AmbientPlay ambient)
    {
        if (ambient != null)
        {
            if (SoundMusicComponent.CHANNEL_AMBIENT_1 == ambient.Channel && ambient == SoundMusicComponent.Instance.PlayingAmbientChannel1 && _soundChannelAmbientChannel1.IsPlaying)
            {
                return true;
            }
            if (SoundMusicComponent.CHANNEL_AMBIENT_2 == ambient.Channel && ambient == SoundMusicComponent.Instance.PlayingAmbientChannel2 && _soundChannelAmbientChannel2.IsPlaying)
            {
                return true;
            }
        }

        return false;
    }

    /**
     * If an ambient source is provided then the ambient volume depends on its distance to the camera
     */
    private void ComputeAmbientVolume(AmbientPlay ambient)
    {
        // An ambient without a source plays at full rolloff whatever the camera's position.
        if (ambient.Source == null)
        {
            SetRollofAmbientVolumeFactor(ambient.Channel, 1f);
            return;
        }
            
        // Both the camera centre and the source centre are truncated to whole numbers before the
        // distance is taken.
        int x1 = (int) Camera.Get().Frame.CenterX;
        int y1 = (int) Camera.Get().Frame.CenterY;
        int x2 = (int) ambient.Source.CenterX;
        int y2 = (int) ambient.Source.CenterY;
        float dx = x1 - x2;
        float dy = y1 - y2;
        float distance = (float) Math.Sqrt(Math.Pow(dx, 2) + Math.Pow(dy, 2));

        // MaxRadius works as the full-volume radius and MinRadius as the silent radius. With 100
        // and 300: a distance of 50 gives 1, 400 gives 0, and 200 gives 1 − 100/200 = 0.5.
        if (distance < ambient.MaxRadius) 
        {
            SetRollofAmbientVolumeFactor(ambient.Channel, 1f);
        } 
        else if (distance > ambient.MinRadius) 
        {
            SetRollofAmbientVolumeFactor(ambient.Channel, 0);
        } 
        else 
        {
            float factor = 1f - (distance - ambient.MaxRadius) /((ambient.MinRadius) - ambient.MaxRadius);
            SetRollofAmbientVolumeFactor(ambient.Channel, factor);
        }
    }

    private void AdjustAmbientVolume(string channel)
    {
        Channel handle = (SoundMusicComponent.CHANNEL_AMBIENT_2 == channel ? _soundChannelAmbientChannel2 : _soundChannelAmbientChannel1);
        // Slot volume is global factor × rolloff × global sound volume, for example 0.8 × 0.5 × 1
        // = 0.4. Ambients use the sound volume setting, not the music one.
        handle.Volume = GetGlobalAmbientVolumeFactor(channel) * GetRollofAmbientVolumeFactor(channel) * SoundMusicComponent.Instance.MaxSoundVolume;
    }

    #endregion
}
