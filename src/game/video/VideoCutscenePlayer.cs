/*
 * Plays named video cutscenes through the MonoGame VideoPlayer and draws each decoded frame as a
 * textured quad, scaled to fit the window while keeping its aspect ratio. It also drives
 * subtitles, scrolling text and a separate audio track. Initialize fills a table of video
 * descriptors through VideoParser, keyed by lowercase name, and PlayCutscene looks an entry up,
 * prepares subtitles and scrolls, starts the player and freezes the game UI. Update then moves a
 * state machine from REQUEST_START to PLAYING, optionally through PAUSED, then to FINISHED and
 * END, where EndCutscene releases everything and runs the caller's callback. Key and gamepad
 * releases and Abort only set request flags, and the next Update acts on them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using game.batch;
using game.common;
using game.effect;
using game.input;
using game.logger;
using game.sound;
using game.sprite;
using game.timer;
using game.ui;
using game.util;
using game.xml;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;
using XnaVideo = Microsoft.Xna.Framework.Media.Video;

namespace game.video
{
    public class VideoCutscenePlayer : CutscenePlayer, ISubtitleDisplayer, IScrollerDisplayer, IAllInputListener, IKeyListener, IGamepadListener, IMouseListener
    {
        private static readonly Logger Logger = LogManager.GetLogger(typeof(VideoCutscenePlayer));

        private BaseEffect _effect;
        private Batches _batches;
        private Quad _videoQuad;
        /// <summary>
        /// Descriptors keyed by lowercased name, filled during Initialize; PlayCutscene lowercases
        /// the requested id before looking it up.
        /// </summary>
        private Dictionary<string, Video> _videos;
        private VideoPlayer _videoPlayer;
        private SubtitlePlayer _subtitlePlayer;
        private ScrollerPlayer _scrollerPlayer;
        /// <summary>
        /// Descriptor of the loaded cutscene; PlayCutscene attaches the loaded XNA video to it, and
        /// UpdateVideoQuad reads that video's size.
        /// </summary>
        private Video _video;
        /// <summary>
        /// Caller's completion action, run by EndCutscene; Abort clears it so a stopped cutscene
        /// does not call back.
        /// </summary>
        private Action _videoCallback;
        private MediaState _previousMediaState;
        /// <summary>
        /// Current playback phase; Draw renders only in PLAYING or PAUSED.
        /// </summary>
        private VideoState _videoState;
        /// <summary>
        /// Request flags set by input handlers or Abort and consumed in Update, so the player is
        /// only stopped, paused or resumed inside Update.
        /// </summary>
        private bool _requestPause;
        private bool _requestStop;
        /// <summary>
        /// Last PlayPosition seen by Update, in milliseconds; it is reset to 0 when playback
        /// starts, and the input handlers ignore skip requests while it is below 2000.
        /// </summary>
        private double _videoPlayerTotalElapsedMilliseconds;
        /// <summary>
        /// Integer running total of the millisecond steps handed to subtitles and scrolls; Update
        /// pulls it forward when it falls more than 1 ms behind the player position.
        /// </summary>
        private int _videoPlayerTotalElapsedMillisecondsForSubtitles;
        /// <summary>
        /// Texture the batch samples for the video quad through GetTextureFunc; it starts as the
        /// loading atlas image and Draw replaces it with the player's current frame.
        /// </summary>
        public static Texture2D VideoTexture;
        public static Texture2D VideoTextureDefault;
        private double _timer;
        private int retries;
        private Matrix _worldMatrix = Matrix.Identity;
        private Matrix _projectionMatrix = Matrix.Identity;
        private Matrix _viewMatrix = Matrix.Identity;

        public VideoCutscenePlayer()
        {
            _videos = new Dictionary<string, Video>();
        }

        public bool Inputable { get; set; }

        /// <summary>
        /// If parsing, effect lookup, batch creation or texture loading throws, the component puts
        /// a SlideshowCutscenePlayer into CutsceneComponent and initializes it, so later cutscene
        /// requests go to the slideshow player.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            try
            {
                new VideoParser().Parse(_videos);
                _effect = EffectManager.Instance.GetStandardEffect();
                _batches = new Batches("VideoCutscenePlayer", 1, 512, false, false, false);
                // The quad is built with a null texture, so the batch takes its texture from the
                // static VideoTexture at each draw.
                _batches.GetTextureFunc = quad => VideoTexture;
                VideoTextureDefault = Game.Content.Load<Texture2D>(string.Format("{0}/atlas/loading1", SettingsGlobal.ContentDirectory));
                VideoTexture = Game.Content.Load<Texture2D>(string.Format("{0}/atlas/loading1", SettingsGlobal.ContentDirectory));
            }
            catch (Exception exception)
            {
                Logger.Error(exception, "Error while initializing Video player");
                CutsceneComponent.Instance.CutscenePlayer = new SlideshowCutscenePlayer();
                CutsceneComponent.Instance.CutscenePlayer.Initialize();
            }
        }

        /// <summary>
        /// Returns whether the Theorafile video decoder reports itself available, and logs the
        /// check before and after.
        /// </summary>
        public bool CheckLib()
        {
            Logger.Info("Checking DesktopGL Video decoder");
            bool available = Theorafile.Check();
            Logger.Info("Checked DesktopGL Video decoder : {0}", available);
            return available;
        }

        /// <summary>
        /// Uses an orthographic projection with the origin at bottom-left and one unit per window
        /// pixel, and a camera at z=1 looking down -Z, so the quad at z=-10 lies inside the 0 to
        /// 100000 depth range.
        /// </summary>
        public override void Resize(Rectangle windowRectangle)
        {
            _projectionMatrix = Matrix.CreateOrthographicOffCenter(0f, windowRectangle.Width, 0f, windowRectangle.Height, 0f, 100000f);
            _viewMatrix = Matrix.CreateLookAt(Vector3.UnitZ, -Vector3.UnitZ, Vector3.UnitY);
            // The quad is created only once; later resizes only refit it through UpdateVideoQuad.
            if (_videoQuad == null)
            {
                _videoQuad = new Quad(0f, 0f, -10f, windowRectangle.Width, windowRectangle.Height, null, Color.White);
                _videoQuad.ComputeVerticesPosition();
                // Gives vertices 1 and 2 texture V=1 and vertices 3 and 4 V=0, which maps the
                // bottom of the texture and the top onto opposite sides of the quad for this Y-up
                // projection.
                _videoQuad.Vertex1TextureCoordinates = new Vector2(0f, 1f);
                _videoQuad.Vertex2TextureCoordinates = new Vector2(1f, 1f);
                _videoQuad.Vertex3TextureCoordinates = new Vector2(0f, 0f);
                _videoQuad.Vertex4TextureCoordinates = new Vector2(1f, 0f);
            }
            UpdateVideoQuad();
        }

        /// <summary>
        /// Fits the video into the display manager's window frame at the largest scale that keeps
        /// its aspect ratio, then centres it. Example: a 1280x720 video in a 1920x1200 frame gives
        /// scaleX 1.5 and scaleY about 1.667, so scale 1.5, a 1920x1080 quad, X 0 and Y 60. It does
        /// nothing until a video has been loaded.
        /// </summary>
        private void UpdateVideoQuad()
        {
            if (_video == null || _video.VideoXna == null)
            {
                return;
            }

            int windowWidth = game.manager.DisplayManager.Instance.WindowFrame.Width;
            int windowHeight = game.manager.DisplayManager.Instance.WindowFrame.Height;
            float scaleX = (float)windowWidth / _video.VideoXna.Width;
            float scaleY = (float)windowHeight / _video.VideoXna.Height;
            float scale = scaleX <= scaleY ? scaleX : scaleY;
            int width = (int)(_video.VideoXna.Width * scale);
            int height = (int)(_video.VideoXna.Height * scale);
            _videoQuad.X = (windowWidth - width) / 2;
            _videoQuad.Y = (windowHeight - height) / 2;
            _videoQuad.Width = width;
            _videoQuad.Height = height;
            _videoQuad.ExtraSize = 0f;
            _videoQuad.ComputeVerticesPosition();
        }

        public override void Reset()
        {
            Logger.Warn("Not Implemented");
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
            // Play has already been called by PlayCutscene, but audio, subtitles, scrolls and
            // input listeners start only once the player reports Playing, so they begin with the
            // first frames.
            if (_videoState == VideoState.REQUEST_START)
            {
                if (_videoPlayer.State == MediaState.Playing)
                {
                    Logger.Debug("> Changing state to Playing");
                    // The audio track plays as non-looping music on channel 1 after all other
                    // sound is stopped, and its completion action stops that channel; no audio
                    // starts when music is disabled.
                    if (SoundMusicComponent.Instance.PlayMusic)
                    {
                        Logger.Debug("> Start Playing cutscene audio : {0}", _video.AudioFile);
                        MusicPlay musicPlay = new MusicPlay();
                        musicPlay.Music = new Music(_video.VideoFile, null, _video.AudioFile, CutsceneComponent.FOLDER_VIDEO);
                        musicPlay.Channel = SoundMusicComponent.CHANNEL_MUSIC_1;
                        musicPlay.Loop = false;
                        musicPlay.Volume = 1f;
                        musicPlay.Paused = false;
                        SoundMusicComponent.Instance.StopAll(false);
                        SoundMusicComponent.Instance.Play(musicPlay, 0, () => SoundMusicComponent.Instance.StopMusic(musicPlay.Channel, 0, null));
                    }
                    _subtitlePlayer.PlaySubtitles();
                    _scrollerPlayer.PlayScrolls();
                    KeyboardManager.Instance.AddListener(this);
                    GamepadManager.Instance.AddListener(this);
                    Inputable = true;
                    _videoState = VideoState.PLAYING;
                    _videoPlayerTotalElapsedMilliseconds = 0d;
                    Logger.Debug(" > Video State changed to : {0}", _videoState.ToString());
                }
            }
            else if (_videoState == VideoState.PLAYING)
            {
                // Time scaling is switched off on every playing frame and allowed again only in
                // EndCutscene.
                MonogameComponent.GAME.TimeFactorAllowed = false;
                UpdateVideoQuad();
                if (_videoPlayer.State == MediaState.Stopped)
                {
                    Logger.Debug("Changed state to STOPPED");
                    Inputable = false;
                    KeyboardManager.Instance.RemoveListener(this);
                    GamepadManager.Instance.RemoveListener(this);
                    _videoState = VideoState.FINISHED;
                    Logger.Debug(" > Video State changed to : {0}", _videoState.ToString());
                }
                else
                {
                    // The step is the change in player position since the last frame. While the
                    // position stays at 0 the decoder has not advanced, so the game timer's
                    // elapsed time is used instead and subtitles still move.
                    double elapsed = _videoPlayer.PlayPosition.TotalMilliseconds - _videoPlayerTotalElapsedMilliseconds;
                    _videoPlayerTotalElapsedMilliseconds = _videoPlayer.PlayPosition.TotalMilliseconds;
                    if (elapsed == 0d && _videoPlayer.PlayPosition.TotalMilliseconds == 0d)
                    {
                        Logger.Warn("Approximating playback time !");
                        elapsed = GameTimer.ElapsedMilliseconds;
                    }
                    // Truncating to int makes the subtitle clock fall behind, and it is corrected
                    // only when it lags the player position by more than 1 ms. Example from 0:
                    // positions 16.7, 33.4 and 50.1 give steps 16 and 16 with drifts 0 and 1, then
                    // at 50.1 the total is 48 and the drift is 2, so the step becomes 18 and the
                    // total 50.
                    int step = (int)elapsed;
                    _videoPlayerTotalElapsedMillisecondsForSubtitles += step;
                    int drift = (int)(_videoPlayerTotalElapsedMilliseconds - _videoPlayerTotalElapsedMillisecondsForSubtitles);
                    if (drift > 1)
                    {
                        step += drift;
                        _videoPlayerTotalElapsedMillisecondsForSubtitles += drift;
                    }
                    if (_subtitlePlayer != null)
                    {
                        _subtitlePlayer.Update(step);
                    }
                    if (_scrollerPlayer != null)
                    {
                        _scrollerPlayer.Update(step);
                    }
                }

                // Checked again because the Stopped branch above can have moved the state to
                // FINISHED in this same frame.
                if (_videoState == VideoState.PLAYING)
                {
                    // Stop takes precedence over pause. The state stays PLAYING, so the next
                    // Update sees the player Stopped and moves to FINISHED.
                    if (_requestStop)
                    {
                        _requestStop = false;
                        Logger.Debug(" > Video Stop requested");
                        _videoPlayer.Stop();
                    }
                    else if (_requestPause)
                    {
                        _requestPause = false;
                        Logger.Debug(" > Video Pause requested");
                        _videoPlayer.Pause();
                        // TimerComponent is limited to important timers while paused and released
                        // again on resume or stop.
                        TimerComponent.Instance.OnlyImportant = true;
                        _videoState = VideoState.PAUSED;
                    }
                }
            }
            else if (_videoState == VideoState.PAUSED)
            {
                // Stopping from pause returns to PLAYING so the normal Stopped check finishes the
                // cutscene on the next frame.
                if (_requestStop)
                {
                    _requestStop = false;
                    Logger.Debug(" > Video Stop requested");
                    _videoPlayer.Stop();
                    TimerComponent.Instance.OnlyImportant = false;
                    _videoState = VideoState.PLAYING;
                }
                else if (_requestPause)
                {
                    _requestPause = false;
                    Logger.Debug(" > Video Resume requested");
                    _videoPlayer.Resume();
                    TimerComponent.Instance.OnlyImportant = false;
                    _videoState = VideoState.PLAYING;
                }
            }
            else if (_videoState == VideoState.FINISHED)
            {
                // FINISHED lasts one Update; moving to END first stops Draw from rendering before
                // EndCutscene runs.
                _videoState = VideoState.END;
                Logger.Debug(" > Video State changed to : {0}", _videoState.ToString());
                EndCutscene();
            }
        }

        public override void Draw(GameTime gameTime)
        {
            // Renders nothing before the player reports Playing or after the cutscene ends.
            if (_videoState != VideoState.PLAYING && _videoState != VideoState.PAUSED)
            {
                return;
            }

            _effect.WorldMatrix = _worldMatrix;
            _effect.ProjectionMatrix = _projectionMatrix;
            _effect.ViewMatrix = _viewMatrix;
            _effect.CameraPosition = Vector2.Zero;
            _effect.ViewportWidth = _videoQuad.Width;
            _effect.ViewportHeight = _videoQuad.Height;
            GraphicsDevice.DepthStencilState = DepthStencilState.None;
            GraphicsDevice.BlendState = BlendState.AlphaBlend;
            // Clamp addressing keeps samples at the quad edges from wrapping to the opposite side
            // of the frame.
            GraphicsDevice.SamplerStates[0] = SamplerState.AnisotropicClamp;
            try
            {
                // If fetching the frame throws, the previous VideoTexture is kept and drawn again.
                VideoTexture = _videoPlayer.GetTexture();
            }
            catch (Exception exception)
            {
                Logger.Warn(exception, "Error while getting video texture");
            }
            if (VideoTexture != null)
            {
                _batches.Clear();
                _batches.AddQuad(_videoQuad, false);
            }
            else
            {
                // With no texture the screen is cleared to gray and the batch from the last frame
                // is drawn as it stands.
                GraphicsDevice.Clear(Color.Gray);
            }
            _batches.Draw(GraphicsDevice, _effect);
            base.Draw(gameTime);
        }

        /// <summary>
        /// Returns true once playback has been started. For an unknown id or any exception it
        /// returns false and schedules EndCutscene 100 ms later through the timer, so the callback
        /// still runs. The video is marked watched before the lookup, so unknown ids are recorded
        /// as well.
        /// </summary>
        public override bool PlayCutscene(string id, Action callback)
        {
            Logger.Info("Request playing video {0}", id.ToLowerInvariant());
            try
            {
                CutsceneComponent.Instance.SetVideoWatched(id);
            }
            catch (Exception exception)
            {
                Logger.Error(exception, "Error while saving watched video");
            }
            Thread.Sleep(100);
            // Stored before the lookup so that the delayed EndCutscene on the failure path can
            // invoke it.
            _videoCallback = callback;
            try
            {
                Video video;
                if (_videos.TryGetValue(id.ToLowerInvariant(), out video))
                {
                    XnaVideo videoXna = ContentManager.Load<XnaVideo>(string.Format("{0}/media/video/{1}", SettingsGlobal.ContentDirectory, video.VideoFile));
                    Logger.Info("Video file is {0}", videoXna.FileName);
                    Logger.Debug("> Preparing subtitles");
                    try
                    {
                        // Fresh subtitle and scroll players are created for each cutscene, and
                        // both read the same subtitles file. Failures here are logged, and
                        // playback goes on.
                        _subtitlePlayer = new SubtitlePlayer();
                        if (video.Subtitles != null)
                        {
                            _subtitlePlayer.PrepareSubtitles(this, string.Format("{0}/media/video/{1}", SettingsGlobal.ContentDirectory, video.Subtitles));
                        }
                    }
                    catch (Exception exception)
                    {
                        Logger.Error(exception, "Error while preparing subtitles");
                    }
                    Logger.Debug("> Preparing scrolls");
                    try
                    {
                        _scrollerPlayer = new ScrollerPlayer();
                        if (video.Subtitles != null)
                        {
                            _scrollerPlayer.PrepareScrolls(this, string.Format("{0}/media/video/{1}", SettingsGlobal.ContentDirectory, video.Subtitles));
                        }
                    }
                    catch (Exception exception)
                    {
                        Logger.Error(exception, "Error while preparing scrolls");
                    }
                    Logger.Debug("> Preparing playback");
                    // Stops all sound before the player starts; the cutscene audio itself starts
                    // later in Update.
                    SoundMusicComponent.Instance.StopAll(false);
                    _video = video;
                    _video.VideoXna = videoXna;
                    // A single VideoPlayer is created on first use and reused for later cutscenes.
                    if (_videoPlayer == null)
                    {
                        _videoPlayer = new VideoPlayer();
                        Logger.Debug("> Instanced new video player");
                    }
                    else
                    {
                        Logger.Debug("> Reusing already instanced video player");
                    }
                    UpdateVideoQuad();
                    Logger.Debug(" > Requesting video player start");
                    // Set before Play so that the next Update waits for the player to report
                    // Playing.
                    _videoState = VideoState.REQUEST_START;
                    Logger.Debug(" > Video State changed to : {0}", _videoState.ToString());
                    Logger.Debug("PLAY !");
                    _videoPlayer.Play(videoXna);
                    IsPlaying = true;
                    UiComponent.Instance.FreezeGame(UiComponent.FreezeType.FREEZE_CUTSCENE);
                    UiComponent.Instance.ForceHideCurrentComponent();
                    UiComponent.Instance.FreezeGame(UiComponent.FreezeType.FREEZE_CUTSCENE);
                    return true;
                }
                Logger.Error("Video {0} not found", id);
            }
            catch (Exception exception)
            {
                Logger.Error(exception, "Error while trying to play video {0}", id);
                _videoState = VideoState.END;
            }
            // Reached for an unknown id or after an exception, including one thrown after Play was
            // called.
            TimerComponent.Instance.AddTimedCallback(100, () => EndCutscene());
            return false;
        }

        /// <summary>
        /// Clears the callback so EndCutscene will not invoke it, and leaves the stop to the next
        /// Update; it returns true whatever the state is.
        /// </summary>
        public override bool Abort()
        {
            _videoCallback = null;
            _requestStop = true;
            return true;
        }

        /// <summary>
        /// End path for both a finished video and a failed start through the delayed timer
        /// callback. The callback runs after IsPlaying is cleared and the UI is unfrozen, and
        /// TimeFactorAllowed is restored only after the callback returns; the callback is not
        /// cleared, so a later call invokes it again.
        /// </summary>
        private void EndCutscene()
        {
            Logger.Debug(" > End of cutscene : {0}", _videoState.ToString());
            if (_subtitlePlayer != null)
            {
                _subtitlePlayer.StopSubtitles();
            }
            if (_scrollerPlayer != null)
            {
                _scrollerPlayer.StopScrolls();
            }
            SoundMusicComponent.Instance.StopAll(false);
            MemUtil.Collect(false);
            IsPlaying = false;
            UiComponent.Instance.UnfreezeGame();
            if (_videoCallback != null)
            {
                _videoCallback.Invoke();
            }
            MonogameComponent.GAME.TimeFactorAllowed = true;
        }

        public SubtitleDialog GetSubtitle()
        {
            return UiComponent.Instance.GetSubtitleDialog();
        }

        /// <summary>
        /// When the dialog is displayed, its text and its shadow text both start revealing from the
        /// beginning.
        /// </summary>
        public void ShowSubtitle(SubtitleDialog dialog)
        {
            dialog.DisplayCallback = () =>
            {
                dialog.TextBitmapText.StartReveal(0, Dialog.DefaultLineCount, 0);
                dialog.TextShadowBitmapText.StartReveal(0, Dialog.DefaultLineCount, 0);
            };
            UiComponent.Instance.ShowComponent(dialog);
        }

        /// <summary>
        /// Hides whichever UI component is current, not necessarily the dialog passed in.
        /// </summary>
        public void HideSubtitle(SubtitleDialog dialog)
        {
            UiComponent.Instance.HideCurrentComponent();
        }

        public void ShowScroller(Scroller scroller)
        {
            UiComponent.Instance.ShowComponent(scroller);
        }

        /// <summary>
        /// Like HideSubtitle, this hides the current UI component whatever scroller is passed.
        /// </summary>
        public void HideScroller(Scroller scroller)
        {
            UiComponent.Instance.HideCurrentComponent();
        }

        public void KeyPressed(KeyEvent e)
        {
        }

        public void KeyLongPressed(KeyEvent e)
        {
        }

        /// <summary>
        /// A menu key release requests a stop unless the player position is still under 2000 ms;
        /// Update performs the stop.
        /// </summary>
        public void KeyReleased(KeyEvent e)
        {
            if (InputComponent.KEY_MENU.IsTriggeredFor(e))
            {
                if (_videoPlayerTotalElapsedMilliseconds < 2000d)
                {
                    Logger.Debug("Requesting stop canceled - too little time has passed");
                    return;
                }
                Logger.Debug("Requesting stop");
                _requestStop = true;
            }
        }

        public void ButtonPressed(GamepadEvent gamepadEvent)
        {
        }

        public void ButtonLongPressed(GamepadEvent gamepadEvent)
        {
        }

        /// <summary>
        /// The same rule as KeyReleased, applied to the gamepad UI back button.
        /// </summary>
        public void ButtonReleased(GamepadEvent gamepadEvent)
        {
            if (InputComponent.BUTTON_UI_BACK.IsTriggeredFor(gamepadEvent))
            {
                if (_videoPlayerTotalElapsedMilliseconds < 2000d)
                {
                    Logger.Debug("Requesting stop canceled - too little time has passed");
                    return;
                }
                Logger.Debug("Requesting stop");
                _requestStop = true;
            }
        }

        public void MousePressed(MouseEvent e)
        {
        }

        public void MouseLongPressed(MouseEvent e)
        {
        }

        public void MouseReleased(MouseEvent e)
        {
        }

        public void MouseClicked(MouseEvent e)
        {
        }

        public void MouseDoubleClicked(MouseEvent e)
        {
        }

        public void MouseScrolled(MouseEvent e)
        {
        }

        public void MouseMoved(MouseEvent e)
        {
        }

        public void MouseEntered(MouseEvent e)
        {
        }

        public void MouseExited(MouseEvent e)
        {
        }
    }

    /// <summary>
    /// Reads the media descriptor under the content directory and registers one Video for each
    /// video node, keyed by lowercased name; a later node with the same name replaces an earlier
    /// one. XmlParser's reported errors are logged, and any exception that escapes parsing is
    /// swallowed, keeping the entries already added.
    /// </summary>
    public class VideoParser
    {
        private static readonly Logger Logger = LogManager.GetLogger(typeof(VideoParser));

        private readonly string _descriptorPath = "{0}/data/media";

        public void Parse(Dictionary<string, Video> videos)
        {
            string descriptorPath = string.Format(_descriptorPath, SettingsGlobal.ContentDirectory);
            Logger.Info(" - descriptor path : {0}", descriptorPath);
            try
            {
                Action<Xmlnode> onNode = node =>
                {
                    if (node.Name != "video")
                    {
                        return;
                    }
                    string name = node.GetAttribute("name", null);
                    string file = node.GetAttribute("file", null);
                    Color backgroundColor = node.GetColorAttribute("background_color", default(Color));
                    string subtitles = node.GetAttribute("subtitles", null);
                    // An empty subtitles attribute becomes null, so PlayCutscene skips preparing
                    // subtitles and scrolls.
                    if (string.IsNullOrEmpty(subtitles))
                    {
                        subtitles = null;
                    }
                    // Only the base name of the file attribute is kept, because PlayCutscene
                    // builds the media/video path itself, and the audio file is that base name
                    // plus .ogg. Example: file cut/intro.ogv gives video file intro and audio file
                    // intro.ogg.
                    string videoFile = Path.GetFileNameWithoutExtension(file);
                    string audioFile = videoFile + ".ogg";
                    Video video = new Video(videoFile, audioFile, backgroundColor, subtitles);
                    videos[name.ToLowerInvariant()] = video;
                    Logger.Debug(" - listed video : {0}", name.ToLowerInvariant());
                };
                XmlParser.Parse(descriptorPath, onNode, null, (message, exception) => Logger.Error(exception, message));
            }
            catch (Exception)
            {
            }
        }
    }
}
