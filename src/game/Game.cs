#region

using System;
using game.ai;
using game.camera;
using game.common;
using game.component;
using game.effect;
using game.input;
using game.level;
using game.logger;
using game.light;
using game.manager;
using game.setting;
using game.sound;
using game.text;
using game.texture;
using game.timer;
using game.ui;
using game.util;
using game.video;
using game.xml;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

#endregion

namespace game;

/// <summary>
/// Constructor sets timing and graphics, Initialize applies the display and adds the loader, and
/// LoadingDone builds managers and components once the loader finishes.
/// </summary>
public class Game : CommonGame
{
    public const int FORCED_FPS_MAX = 144;
    public const int FORCED_FPS_MIN = 30;
    
    private readonly int _initWidth;
    private readonly int _initHeight;
    private readonly bool _initWindowed;
    /// <summary>
    /// Read by the start action after loading: a non-blank value opens that level at LevelX,
    /// LevelY.
    /// </summary>
    public static string LevelToOpen { get; set; }
    public static int LevelX { get; set; }
    public static int LevelY { get; set; }
    public static bool UnlockVideos { get; set; }
    public static bool Debug { get; set; }
    public static bool NoSteam { get; set; }
    /// <summary>
    /// Forwards to SoundMusicComponent.DISABLED, so both always read the same value.
    /// </summary>
    public static bool NoSound { get => sound.SoundMusicComponent.DISABLED; set => sound.SoundMusicComponent.DISABLED = value; }
    public static bool NoVideo { get; set; }
    public static bool NoGC { get; set; }

    #region LastChanceLoadingScreenHack

    #region Actions

    /// <summary>
    /// <para>Action that will be called after the LoadManager has finished it's job.</para>
    /// <para>This leaves the game hanging alone with no updates or draws to wait.</para>
    /// </summary>
    public static Action<Game> AfterLoadAction;
    
    /// <summary>
    /// <para>Action that will be called after the managers have been instantiated in the initialization step.</para>
    /// <para>This is just so the launcher can disappear now.</para>
    /// </summary>
    public static Action<Game> AfterInitAction;

    /// <summary>
    /// <para>Action that will be called when starting the game.</para>
    /// </summary>
    public static Action<Game, GamepadEvent> AfterPushStartAction;
    #endregion

    #endregion

    #region Resize Actions

    /// IMPORTANT NOTICE ! :
    /// When no window border is present, resizing to smaller resolution doesn't work at all...
    /// Resolution seems permanently set to loaded game state.
    /// 
    /// I have tried :
    /// - GraphicsDevice.Reset() at the start of the this lambda (2023/03/11)
    ///
    /// and it is quite irreversible at the moment...
    /// When window border is present, it works as expected, so somewhere in this lambda, there is a detection
    /// of the client window which restros values as predefined in storage, which hinders greatly borderless resizing.
    ///
    /// It could be due to the client refresh mechanisms of "DisplayManager.ComputeScale"

    private Action _resizeLambda;

    #endregion

    private LoaderComponent _loaderComponent;

    #region Monogame Functions
    public Game(int width = 0, int height = 0, bool windowed = false, bool vsync = true, bool msaa = true,
        int maxFPS = FORCED_FPS_MAX,
        string level = null, int x = 0, int y = 0)
    {
        // Any failure here is only logged, so construction still completes.
        try
        {
            // Set by default the game instance to MonogameComponent.
            MonogameComponent.GAME = this;
            Logger.Info("STARTING GAME (v{0} b{1})", VersionUtil.Version, VersionUtil.Build);

            Logger.Info("Parameters :");
            Logger.Info(" - width : {0}", width);
            Logger.Info(" - height : {0}", height);
            Logger.Info(" - windowed : {0}", windowed);
            Logger.Info(" - vsync : {0}", vsync);
            Logger.Info(" - msaa : {0}", msaa);
            Logger.Info(" - maxFPS : {0}", maxFPS);
            Logger.Info(" - level : {0}", level);
            Logger.Info(" - x : {0}", x);
            Logger.Info(" - y : {0}", y);

            DisplayManager.ListScreenResolutions(true);

            // The requested size may be replaced by the validated display mode; only the validated
            // values are kept for Initialize.
            var dM = DisplayManager.ValidateSettingsDisplay(width, height, windowed);
            width = dM.Width;
            height = dM.Height;
            Logger.Info("Display mode after validation :  {0}x{1}", width, height);

            _initWidth = width;
            _initHeight = height;
            _initWindowed = windowed;

            LevelToOpen = level;
            LevelX = x;
            LevelY = y;


            
            // VSYNC drops FPS to 60 or any acceptable VSYNC range, so we need to be sure we can go beyond it.
            maxFPS = MathUtils.Constraint(maxFPS, FORCED_FPS_MIN, FORCED_FPS_MAX);
            IsFixedTimeStep = true;
            // TicksPerSecond is 10,000,000, so 144 FPS gives 69,444 ticks (about 6.9 ms) per fixed
            // step and 30 FPS gives 333,333 ticks (about 33.3 ms).
            TargetElapsedTime = TimeSpan.FromTicks(TimeSpan.TicksPerSecond / maxFPS);


            GraphicsDeviceManager graphics;
            // Windowed mode sets no back buffer size here; the validated size reaches the device
            // in Initialize through DisplayManager.ChangeDisplay with _initWidth and _initHeight.
            if (windowed) {
                graphics = new GraphicsDeviceManager(this) {
                    GraphicsProfile = GraphicsProfile.HiDef, // MS +5
                    PreferMultiSampling = msaa,
                    SynchronizeWithVerticalRetrace = vsync
                };
            } else {
                graphics = new GraphicsDeviceManager(this) {
                    GraphicsProfile = GraphicsProfile.HiDef, // Should get set anyway after DisplayManager.ApplyChanges
                    PreferMultiSampling = msaa,
                    SynchronizeWithVerticalRetrace = vsync,
                    PreferredBackBufferWidth = width,
                    PreferredBackBufferHeight = height
                };
            }
            Logger.Info(
                "Graphics init    :    msaa = {0}    vsync = {1}    fixed = {2}    forced = {3}",
                graphics.PreferMultiSampling,
                graphics.SynchronizeWithVerticalRetrace,
                IsFixedTimeStep,
                TargetElapsedTime);
            
            new DisplayManager(this, graphics);
            
            Logger.Info(
                "Graphics applied :    msaa = {0}    vsync = {1}    fixed = {2}    forced = {3}",
                graphics.PreferMultiSampling,
                graphics.SynchronizeWithVerticalRetrace,
                IsFixedTimeStep,
                TargetElapsedTime);

            // Resizes DisplayManager first, then every component implementing IMonogameComponent,
            // to the current client bounds; other components are passed over.
            _resizeLambda = () =>
            {
                // A zero or negative client size, as while minimized, is skipped so nothing is
                // resized to an empty area.
                if (Window.ClientBounds.Size.X <= 0 || Window.ClientBounds.Size.Y <= 0) {
                    Logger.Info("Resizing components skipped - size = 0");
                    return;
                }
                Logger.Info("Resizing components");
                DisplayManager.Instance.Resize(Window.ClientBounds);
                foreach (var gameComponent in Components) {
                    var mComponent = gameComponent as IMonogameComponent;
                    mComponent?.Resize(Window.ClientBounds);
                }
            };
            Logger.Info("DONE CONSTRUCTOR");
        } catch (Exception ex)
        {
            HandleException(ex);
        }
    }

    protected override void Initialize()
    {
        try {
            Logger.Info("INITIALIZE");
            // Applies the validated size and fullscreen flag before the window settings below.
            DisplayManager.Instance.ChangeDisplay(!_initWindowed, _initWidth, _initHeight);
            
            Window.AllowUserResizing = false;
            Window.AllowAltF4 = true;
            // Only the exact string "true" turns borderless on; any other value, including "True",
            // keeps the border.
            Window.IsBorderless = SettingsGeneral.GFX_BORDERLESS.Value == "true";
            IsMouseVisible = false;
            
            // Components present at this point get update and draw orders 110, 120, 130 and so on
            // in collection order; the loader and the components added in LoadingDone are not
            // numbered here.
            var drawOrder = 100;
            foreach (var gameComponent in Components)
            {
                drawOrder += 10;
                var updatableComponent = gameComponent as GameComponent;
                var drawableComponent = gameComponent as DrawableGameComponent;
                if (updatableComponent != null) updatableComponent.UpdateOrder = drawOrder;
                if (drawableComponent != null) drawableComponent.DrawOrder = drawOrder;
            }

            // Resizes on every client size change from here on, so the lambda must already be set
            // by the constructor.
            Window.ClientSizeChanged += (object sender, EventArgs args) => { _resizeLambda.Invoke(); };
            
            new XmlManager(this);

            // Load first with a loading component.
            _loaderComponent = new LoaderComponent();
            _loaderComponent.SetLoadingDoneAction(LoadingDone);
            Components.Add(_loaderComponent);

            GraphicsDevice.RasterizerState = RasterizerState.CullNone;

            Logger.Info("INITIALIZE DONE");
            base.Initialize();
        } catch (Exception e) {
            HandleException(e);
        }
    }

    private void LoadingDone()
    {
        // The loader is disabled and removed before any manager is added, and the reference
        // dropped so the collection below can reclaim it.
        _loaderComponent.Enabled = false;
        Components.Remove(_loaderComponent);
        _loaderComponent = null;
        MemUtil.Collect();
        
        // Add Managers that need to be kept independent from launcher.
        if (AfterLoadAction != null) {
            Logger.Debug("Invoking After Load Action");
            // Runs before the input, texture, effect and component instances below are set up.
            AfterLoadAction.Invoke(this);
        }
        
        // Instantiate managers for the first time.
        
        // Set inputs to activate them
        _ = KeyboardManager.Instance;
        GamepadManager.Instance.ListGamepads();
        
        // Init Statics
        // These need to be defined in Content.Manager load content.
        // They are not made into reinitializing components.
        TextureManager.Instance.ContentManager = Content;
        // These need to be defined in Content.Manager load content.
        new Camera();
        EffectManager.Instance.ContentManager = Content;
        
        var cutsceneComponent = CutsceneComponent.Instance;
        cutsceneComponent.ContentManager = Content;
        
        // These need to be defined to be able to free memory and reset states.
        Components.Add(InputComponent.Instance);
        Components.Add(FpsComponent.Instance);
        Components.Add(TimerComponent.Instance);
        
        Components.Add(LevelComponent.Instance);
        Components.Add(InteractivesComponent.Instance);
        Components.Add(SoundMusicComponent.Instance);
        Components.Add(PathFinderComponent.Instance);
        Components.Add(TileLayerComponent.Instance);
        Components.Add(SceneComponent.Instance);
        Components.Add(LightComponent.Instance);

        Components.Add(BlendComponent.Instance);
        Components.Add(BloodBorderComponent.Instance);
        Components.Add(ScreenFaderComponent.Instance);
        Components.Add(VisualDebugComponent.Instance);
        Components.Add(cutsceneComponent);

        Components.Add(UiComponent.Instance);
        Components.Add(Camera.Get());


        // We just need to ensure the screen resizing is done AFTER the camera is initialized.
        Logger.Debug("Resize");
        _resizeLambda.Invoke();
        
        if (AfterInitAction != null)
        {
            Logger.Debug("Invoking After Init Action");
            AfterInitAction.Invoke(this);
        }

        var startAction = new Action(() =>
        {
            // A non-blank level name from the constructor hides the current UI and opens that
            // level at LevelX, LevelY; otherwise the start menu is shown.
            if (!string.IsNullOrWhiteSpace(LevelToOpen))
            {
                UiComponent.Instance.HideCurrentComponent();
                LevelComponent.Instance.LoadLevel(LevelToOpen, LevelX, LevelY, 0, 0, true);
            }
            else
            {
                UiComponent.Instance.ShowStartMenu();
            }

            // Mouse input is enabled only once the start action runs, after the intro screens
            // unless Debug is set.
            MouseManager.Instance.Enabled = true;
        });

        // Debug skips intro
        if (!Debug)
        {
            // Once everything is loaded, wait a little to let the game start rendering a bit and go on to game stuff
            QueueAction(() =>
                UiComponent.Instance.ShowEpilepsyWarningScreen().CloseCallback = () =>
                    UiComponent.Instance.ShowSplashScreen().CloseCallback = () => { startAction(); });
        }
        else { QueueAction(startAction); }
    }

    protected override void LoadContent()
    {
        try
        {
            base.LoadContent();
        } catch (Exception e)
        {
            HandleException(e);
        }
    }

    protected override void UnloadContent()
    {
        try
        {
            base.UnloadContent();
        } catch (Exception e)
        {
            HandleException(e);
        }
    }

    protected override void Update(GameTime gameTime)
    {
        try
        {
            var milliseconds = GameTimer.ElapsedMilliseconds;

            // Keyboard, mouse and gamepad are polled only while the window has focus; native and
            // achievement updates run regardless.
            if (IsActive)
            {
                KeyboardManager.Instance.Update(milliseconds);
                MouseManager.Instance.Update(milliseconds);
                GamepadManager.Instance.Update(milliseconds);
            }

            NativeManager.Instance.Update(milliseconds);
            AchievementManager.Instance.Update(milliseconds);

            base.Update(gameTime);
        } catch (Exception e)
        {
            HandleException(e);
        }
    }

    protected override void Draw(GameTime gameTime)
    {
        try
        {
            // Drawing starts on the back buffer even if a component left a render target bound,
            // and the screenshot below reads that back buffer.
            GraphicsDevice.SetRenderTarget(null);
            
            base.Draw(gameTime);

            // Runs after base.Draw so the capture holds the finished frame; the flag is cleared
            // first so one request saves one file.
            if (InputComponent.Instance.ScreenshotFlag)
            {
                InputComponent.Instance.ScreenshotFlag = false;
                var parameters = GraphicsDevice.PresentationParameters;
                // One Color per pixel: 1920 x 1080 gives 2,073,600 entries.
                var data = new Color[parameters.BackBufferWidth * parameters.BackBufferHeight];
                GraphicsDevice.GetBackBufferData(data);
                // Milliseconds in the name keep several shots in the same second apart; the file
                // goes to the working directory.
                var file = $"screenshot_{DateTime.Now:yyyyMMdd_HHmmss_fff}.png";
                using (var texture = new Texture2D(GraphicsDevice, parameters.BackBufferWidth, parameters.BackBufferHeight))
                using (var stream = System.IO.File.Create(file))
                {
                    texture.SetData(data);
                    texture.SaveAsPng(stream, texture.Width, texture.Height);
                }
                Logger.Info("Screenshot saved: {0}", file);
            }
        } catch (Exception e)
        {
            HandleException(e);
        }
    }

    protected void Reset()
    {
        try
        {
            Logger.Info("Resetting components");
        } catch (Exception e)
        {
            HandleException(e);
        }
    }

    protected override void Dispose(bool disposing)
    {
        try
        {
            base.Dispose(disposing);
        } catch (Exception e)
        {
            HandleException(e);
        }
    }

    protected override void OnExiting(object sender, ExitingEventArgs args) {
        Logger.Info("Request game exiting");
        base.OnExiting(sender, args);
    }

    #endregion

    #region Utils

    private static readonly Logger Logger = LogManager.GetLogger(typeof(Game));

    /// <summary>
    /// Exceptions caught in the game hooks end here: they are logged and not rethrown, so the loop
    /// keeps running.
    /// </summary>
    public void HandleException(Exception e)
    {
        Logger.Error(e, "Game unhandled exception occured");
    }

    public void UpdateWindowTitle() {
        Window.Title = $"Yuppie Psycho";
    }

    /// <summary>
    /// Same resize as a window size change, including the zero-size skip.
    /// </summary>
    public void ForceResize() {
        _resizeLambda.Invoke();
    }

    public static bool DrawDebug => VisualDebugComponent.Instance.DrawDebug;

    #endregion
}
