/*
 * Tracks the window and graphics device of the game and derives an integer pixel scale by
 * comparing the viewport with a virtual height of 255. The constructor publishes itself in the
 * static Instance and calls Resize with an empty rectangle. That call records the window bounds
 * but leaves the scale at 1 until a later Resize passes non-empty bounds. Static helpers list the
 * adapter's modes and choose a display mode for requested settings. ChangeDisplay applies
 * resolution and fullscreen changes to the GraphicsDeviceManager, can defer a fullscreen toggle
 * through CommonGame.QueueAction, forces a game resize, and recentres the window in windowed mode.
 */
using game.common;
using game.logger;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace game.manager
{
    public class DisplayManager
    {
        static readonly Logger Logger = LogManager.GetLogger(typeof(DisplayManager));

        /// <summary>
        /// Assigned by the constructor, so it holds the most recently constructed DisplayManager
        /// and stays null until one exists.
        /// </summary>
        public static DisplayManager Instance;

        /// <summary>
        /// ComputeScale divides the viewport by this height and also derives a 16:10 virtual width
        /// from it, 255 × 16 / 10 = 408.
        /// </summary>
        public static int VIRTUAL_HEIGHT = 255;

        private Rectangle _windowFrame;
        /// <summary>
        /// Both scales start at 1 and are only recomputed by Resize with non-empty bounds; UiScale
        /// is always set to the same value as Scale.
        /// </summary>
        private int _scale = 1;
        private int _uiScale = 1;

        public DisplayManager(Microsoft.Xna.Framework.Game game, GraphicsDeviceManager graphicsDeviceManager)
        {
            Game = game;
            GameWindow = game.Window;
            GraphicsDeviceManager = graphicsDeviceManager;
            Instance = this;

            Resize(Rectangle.Empty);
        }

        /// <summary>
        /// The argument works only as a flag: its contents are never read, only whether it is
        /// empty. The window frame is always refreshed from GameWindow.ClientBounds, while the
        /// scale is computed from the device viewport rather than from the argument.
        /// </summary>
        public void Resize(Rectangle windowClientBounds)
        {
            _windowFrame = GameWindow.ClientBounds;

            if (!windowClientBounds.IsEmpty)
            {
                _scale = ComputeScale(GraphicsDeviceManager.GraphicsDevice.Viewport.Width, GraphicsDeviceManager.GraphicsDevice.Viewport.Height);
                _uiScale = _scale;
            }
        }

        public void LogParameters()
        {
            Logger.Info("Current Graphics Parameters : ");
            Logger.Info(" - HardwareModeSwitch : {0}", GraphicsDeviceManager.HardwareModeSwitch);
            Logger.Info(" - IsFullScreen : {0}", GraphicsDeviceManager.IsFullScreen);
            Logger.Info(" - PreferMultiSampling : {0}", GraphicsDeviceManager.PreferMultiSampling);
            Logger.Info(" - SynchronizeWithVerticalRetrace : {0}", GraphicsDeviceManager.SynchronizeWithVerticalRetrace);
            Logger.Info(" - Default BackBuffer Size : {0}x{1}", GraphicsDeviceManager.DefaultBackBufferWidth, GraphicsDeviceManager.DefaultBackBufferHeight);
            Logger.Info(" - Preferred BackBuffer Size : {0}x{1}", GraphicsDeviceManager.PreferredBackBufferWidth, GraphicsDeviceManager.PreferredBackBufferHeight);
            Logger.Info(" - Viewport : {0}x{1}", GraphicsDeviceManager.GraphicsDevice.Viewport.Width, GraphicsDeviceManager.GraphicsDevice.Viewport.Height);
            Logger.Info(" - PreferHalfPixelOffset : {0}", GraphicsDeviceManager.PreferHalfPixelOffset);
        }

        /// <summary>
        /// Worked example for a 1920x1080 viewport: the height zoom is 1080 / 255 ≈ 4.24 and the
        /// width zoom is 1920 / 408 ≈ 4.71. The smaller value, 4.24, rounds to 4. Each zoom is
        /// clamped to at least 1, so the result is never below 1.
        /// </summary>
        public static int ComputeScale(int width, int height)
        {
            Logger.Debug("Computing best zoom for height {0} for resolution {1}x{2}", VIRTUAL_HEIGHT, width, height);

            // try first zoom based on height
            float accurateZoomHeight = height / (float)VIRTUAL_HEIGHT;
            // Clamping keeps very small windows from producing a zoom below 1, which could round
            // to 0.
            accurateZoomHeight = accurateZoomHeight < 1 ? 1 : accurateZoomHeight;
            Logger.Debug("Accurate zoom for height is {0}", accurateZoomHeight);

            // second zoom based on width
            float virtualWidth = VIRTUAL_HEIGHT * 16 / 10.0f;
            Logger.Debug("Computing best zoom for width {0} for resolution {1}x{2}", virtualWidth, width, height);

            float accurateZoomWidth = width / virtualWidth;
            accurateZoomWidth = accurateZoomWidth < 1 ? 1 : accurateZoomWidth;
            Logger.Debug("Accurate zoom for width is {0}", accurateZoomWidth);

            // pickup the smallest zoom for none stretching
            var res = (int)System.Math.Round(accurateZoomHeight <= accurateZoomWidth ? accurateZoomHeight : accurateZoomWidth);

            // Because the value is rounded rather than truncated, it can exceed the exact fit. For
            // 1280x720 the zooms are 2.82 and 3.14, so the result is 3, and 3 × 255 = 765 is
            // taller than 720.
            Logger.Info("Computed scale : {0}", res);
            return res;
        }

        /// <summary>
        /// Flattens the supported modes of every adapter into "WxH" strings in enumeration order.
        /// Duplicates across adapters are kept. The log flag only silences logging and does not
        /// change the result.
        /// </summary>
        public static System.Collections.Generic.List<string> ListScreenResolutions(bool log = true)
        {
            var result = new System.Collections.Generic.List<string>();

            if (log) Logger.Info("Listing Screens resolutions");
            int i = 0;
            foreach (GraphicsAdapter adapter in GraphicsAdapter.Adapters)
            {
                if (log) Logger.Info("Screen #{0} {1}", i, adapter.Description);
                if (log) Logger.Info("> Current display mode : {0}x{1}", adapter.CurrentDisplayMode.Width, adapter.CurrentDisplayMode.Height);
                foreach (DisplayMode res in adapter.SupportedDisplayModes)
                {
                    var resolution = string.Format("{0}x{1}", res.Width, res.Height);
                    if (log) Logger.Info("- {0}", resolution);
                    result.Add(resolution);
                }

                i++;
            }

            return result;
        }

        /// <summary>
        /// An exact width and height match on the default adapter wins. Otherwise a windowed
        /// request walks the modes until it reaches the current desktop mode, remembering the last
        /// mode seen before it that is strictly smaller in both dimensions. A fullscreen request
        /// takes the last listed mode. Example: windowed 1000x700 is unsupported, the desktop is
        /// 1920x1080 and the listed modes are 1280x720, 1600x900, 1920x1080, so the result is
        /// 1600x900.
        /// </summary>
        public static DisplayMode ValidateSettingsDisplay(int width, int height, bool windowed)
        {
            Logger.Info("Validating display settings");
            DisplayMode? display = null;

            Logger.Info("Finding closest compatible display mode for {2} {0}x{1}", width, height, windowed ? "windowed" : "fullscreen");

            foreach (DisplayMode res in GraphicsAdapter.DefaultAdapter.SupportedDisplayModes)
            {
                if (res.Width == width && res.Height == height)
                {
                    display = res;
                    break;
                }
            }

            if (display == null)
            {
                Logger.Info(" > No compatible display mode found- using default settings");

                if (windowed)
                {
                    Logger.Info("> Windowed mode : defaulting to the best resolution under the current one");
                    DisplayMode? dispWindowed = null;

                    // try to find the best resolution for a windows mode
                    // the best resolution is the largest one but still under the resolution of the user
                    foreach (DisplayMode res in GraphicsAdapter.DefaultAdapter.SupportedDisplayModes)
                    {
                        // The result depends on the order in which the adapter lists modes. Only
                        // modes that come before the current mode are considered, and if the
                        // current mode comes first, the current mode itself is chosen.
                        if (res.Equals(GraphicsAdapter.DefaultAdapter.CurrentDisplayMode))
                        {
                            display = dispWindowed != null ? dispWindowed : res;
                            break;
                        }

                        if (res.Height < GraphicsAdapter.DefaultAdapter.CurrentDisplayMode.Height && res.Width < GraphicsAdapter.DefaultAdapter.CurrentDisplayMode.Width)
                        {
                            dispWindowed = res;
                        }
                    }
                }
                else
                {
                    Logger.Info("> Fullscreen mode : defaulting to the max resolution");
                    // Starting from the current mode means an empty mode list still yields a mode;
                    // otherwise the last enumerated mode replaces it.
                    DisplayMode? dispMax = GraphicsAdapter.DefaultAdapter.CurrentDisplayMode;
                    foreach (DisplayMode res in GraphicsAdapter.DefaultAdapter.SupportedDisplayModes)
                    {
                        dispMax = res;
                    }

                    display = dispMax;
                }
            }

            // Covers the windowed case in which the current mode never appears among the supported
            // modes, so the loop leaves display null.
            display ??= GraphicsAdapter.DefaultAdapter.CurrentDisplayMode;

            return display;
        }

        public GraphicsDeviceManager GraphicsDeviceManager { get; private set; }

        public GameWindow GameWindow { get; private set; }

        public Microsoft.Xna.Framework.Game Game { get; private set; }

        public int Scale => _scale;

        public int UiScale => _uiScale;

        /// <summary>
        /// Runs in order: set the preferred back buffer size, toggle or re-toggle fullscreen, apply
        /// changes, force a game resize, and recentre the window. It does nothing beyond logging
        /// when the size and the fullscreen state already match.
        /// </summary>
        public void ChangeDisplay(bool fullscreen, int width, int height)
        {
            Logger.Info("Changing display to {0} {1}x{2}", fullscreen ? "fullscreen" : "windowed", width, height);
            LogParameters();

            // doApply records that the device needs ApplyChanges; doResize records that the back
            // buffer size changed and a game resize is needed.
            bool doApply = false;
            bool doResize = false;

            // change resolution 
            if (GraphicsDeviceManager.PreferredBackBufferWidth != width || GraphicsDeviceManager.PreferredBackBufferHeight != height)
            {
                GraphicsDeviceManager.PreferredBackBufferWidth = width;
                GraphicsDeviceManager.PreferredBackBufferHeight = height;
                doApply = true;
                doResize = true;
            }

            bool displayChanged = false;
            bool gameResized = false;

            // change fullscreen parameter
            if (GraphicsDeviceManager.IsFullScreen != fullscreen)
            {
                Logger.Info("Toggling fullscreen/windowed");
                GraphicsDeviceManager.ToggleFullScreen();
                // The toggle itself changes the device state, so doApply is cleared and
                // ApplyChanges is not called a second time. displayChanged still marks that a
                // change happened.
                doApply = false;
                displayChanged = true;
            }
            else if (doResize && GraphicsDeviceManager.IsFullScreen)
            {
                // fullscreen resize need a fullscreen toggle to reinit correct size
                GraphicsDeviceManager.IsFullScreen = false;
                ((CommonGame)Game).QueueAction(() =>
                {
                    // Runs later through the game's queue. First ApplyChanges below applies the
                    // new size in windowed mode, because doApply is still true. Then this toggle
                    // switches back to fullscreen at the new size.
                    GraphicsDeviceManager.ToggleFullScreen();
                });
            }

            // change graphic device
            if (doApply)
            {
                Logger.Info("Applying graphic changes");
                GraphicsDeviceManager.ApplyChanges();
                displayChanged = true;
            }

            // change viewport
            if (doResize)
            {
                // The cast requires the running game to be of the Game type that provides
                // ForceResize; any other game type throws InvalidCastException here.
                Logger.Info("Triggering game resize");
                ((Game)Game).ForceResize();
                gameResized = true;
            }

            if (displayChanged || gameResized)
            {
                Logger.Info("Changed display done :");
                // change windows position only in windowed mode
                if (!fullscreen)
                {
                    Logger.Info("Centering window :");
                    var deviceMode = GraphicsAdapter.DefaultAdapter.CurrentDisplayMode;
                    var desktopWidth = deviceMode.Width;
                    var desktopHeight = deviceMode.Height;
                    // might not be the best computation if the windows have shadows
                    var positionX = (desktopWidth - GraphicsDeviceManager.PreferredBackBufferWidth) / 2;
                    var positionY = (desktopHeight - GraphicsDeviceManager.PreferredBackBufferHeight) / 2;

                    // Example: a 1920x1080 desktop with a 1280x720 back buffer gives position
                    // (320, 180).
                    Logger.Info("- computed position : {0}:{1}", positionX, positionY);
                    // When the back buffer is at least as large as the desktop along an axis, the
                    // centred coordinate is zero or negative and is replaced by a fixed 64-pixel
                    // offset.
                    if (positionX <= 0)
                    {
                        positionX = 64;
                    }

                    if (positionY <= 0)
                    {
                        positionY = 64;
                    }

                    Logger.Info("- secured position : {0}:{1}", positionX, positionY);

                    GameWindow.Position = new Point(positionX, positionY);
                }

                // log change
                LogParameters();
            }
            else
            {
                Logger.Info("Changed display not done, parameters are identical");
            }
        }

        /// <summary>
        /// Holds the client bounds captured at the last Resize, not a live value.
        /// </summary>
        public Rectangle WindowFrame => _windowFrame;
    }
}
