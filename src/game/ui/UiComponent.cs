/*
 * Owns the root UI item and a single modal UI item (a menu, screen, dialog, prompt or subtitle).
 * It fades that item in and out, pauses other game components while it is up, and draws the whole
 * UI tree. Show and hide calls only record the requested item in _nextUiItem. Each Update compares
 * it with _currentUiItem and starts a fade-in from nothing, a fade-out to nothing, or an immediate
 * swap between two items. Freezing works as a request flag that UpdateFreeze applies once and then
 * marks as settled. Dialogs, prompts and subtitles come from pools and go back when hidden.
 * Toasts, screen shake, a front-most item and the mouse pointer are handled alongside.
 */
using System;
using System.Collections.Generic;
using game.ai;
using game.camera;
using game.common;
using game.component;
using game.effect;
using game.input;
using game.level;
using game.light;
using game.logger;
using game.manager;
using game.pool;
using game.setting;
using game.sound;
using game.text;
using game.texture;
using game.timer;
using game.ui;
using game.util;
using game.video;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Texture = game.texture.Texture;

namespace game.ui;

public class UiComponent : MonogameDrawableComponent
{
    private static readonly Logger Logger = LogManager.GetLogger(typeof(UiComponent));
    /// <summary>
    /// Lazy singleton. The constructor is private, so the only instance is reached through
    /// Instance.
    /// </summary>
    private static readonly Lazy<UiComponent> Lazy = new Lazy<UiComponent>(() => new UiComponent());

    public static readonly int InputBlockTime = 100;
    /// <summary>
    /// FadeTimer is mutable and sets both the length in milliseconds of every fade and the alpha
    /// change per millisecond (255 / FadeTimer). With 200, alpha moves 1.275 per millisecond.
    /// </summary>
    public static int FadeTimerDefault = 200;
    public static int FadeTimer = FadeTimerDefault;

    /// <summary>
    /// The world and projection matrices stay fixed between resizes. The view matrix is a stack
    /// because DrawComponent pushes one translated copy per nesting level and pops it after the
    /// children.
    /// </summary>
    private Matrix _worldMatrix = Matrix.Identity;
    private Stack<Matrix> _viewMatrix = new Stack<Matrix>();
    private Matrix _projectionMatrix = Matrix.Identity;

    /// <summary>
    /// These stacks mirror the view matrix stack in DrawComponent: the accumulated pixel origin and
    /// the clipped scissor rectangle of each ancestor. Draw resets both every frame.
    /// </summary>
    private Stack<Point> _originStack = new Stack<Point>();
    private Stack<Rectangle> _scissorRectangleStack = new Stack<Rectangle>();

    /// <summary>
    /// Orders items by ascending Z, so Z 0 sorts before Z 255 (0 - 255 &lt; 0). Equal Z falls back
    /// to an ordinal compare of atlas names, with a missing atlas compared as the text "null".
    /// Items sharing an atlas therefore end up adjacent.
    /// </summary>
    private readonly Comparison<UiItem> _componentSorter = (o1, o2) =>
    {
        int c = o1.Z - o2.Z;

        if (c == 0)
        {
            c = string.Compare(o1.TextureAtlas != null ? o1.TextureAtlas.Name : "null",
                o2.TextureAtlas != null ? o2.TextureAtlas.Name : "null", StringComparison.Ordinal);
        }

        return c;
    };

    /// <summary>
    /// Set by Resize. It supplies the viewport size to the effect, the full-window scissor, and the
    /// height used to flip scissor Y.
    /// </summary>
    private Rectangle _windowRectangle;
    private UiEffect _uiEffect;

    /// <summary>
    /// Reusable buffer for SortComponentList. It is reallocated only when the child count differs
    /// from its length.
    /// </summary>
    public UiItem[] SorterArray;

    /// <summary>
    /// Draw clears the back buffer with ClearColor only when its alpha is non-zero. ShowUiComponent
    /// sets it to black for a few menus and to transparent otherwise.
    /// </summary>
    public Color ClearColor = Color.Transparent;
    /// <summary>
    /// Mask is a 10000 by 10000 image added as a child of the root item so that it covers the
    /// window. MaskColor is transparent until DisplayMaskUi darkens it.
    /// </summary>
    public Color MaskColor = Color.Transparent;
    public Image Mask;

    private EpilepsyWarningScreen _epilepsyWarningScreen;
    private SplashScreen _splashScreen;
    private StartScreen _startScreen;
    private WarningSaveScreen _warningSaveScreen;
    private StartMenu _startMenu;
    private LoadMenu _loadMenu;
    private OptionMenu _optionMenu;
    private ExtrasMenu _extrasMenu;
    private InGameMenu _inGameMenu;
    private DeathMenu _deathMenu;
    private GammaScreen _gammaScreen;
    private BindKeyScreen _bindKeyScreen;
    private GamepadScreen _gamepadScreen;
    private AchievementScreen _achievementScreen;
    private VideosScreen _videosScreen;
    private ImagesScreen _imagesScreen;
    private OstScreen _ostScreen;
    private CreditsScreen _creditsScreen;
    private Inventory _inventory;
    private Toast _toast;
    private SaveDialog _saveDialog;
    private Hud _hud;
    private PoolQ<Dialog> _poolDialog;
    private PoolQ<Prompt> _poolPrompt;
    private PoolQ<SubtitleDialog> _poolSubtitle;
    /// <summary>
    /// The mouse pointer is not a child of _mainItem. Draw draws it separately after the tree, so
    /// it sits on top and does not move with the shake offset. The offsets shift the image relative
    /// to the pointer position.
    /// </summary>
    private Image _mouse;
    private int _mouseOffsetX = -6;
    private int _mouseOffsetY = 2;
    /// <summary>
    /// The pointer is shown only while MouseManager's MouseFreezeTime is at most this value.
    /// </summary>
    private ulong _mouseGraceTime = 2000;

    /// <summary>
    /// _mainItem is the root of everything drawn. _frontItem is the one item forced to Z 255.
    /// _currentUiItem is the modal item on screen. _nextUiItem is the one requested, which Update
    /// moves toward.
    /// </summary>
    private UiItem _mainItem;
    private UiItem _frontItem;
    private UiItem _currentUiItem;
    private UiItem _nextUiItem;

    /// <summary>
    /// A _fadeTimer at or below zero means the pending fade has not been armed yet. _alpha runs
    /// from 0 to 255 and Draw applies it to the whole UI effect, HUD included.
    /// </summary>
    private int _fadeTimer;
    private float _alpha = 255;
    private bool _fadeHideComponentFlag;
    private bool _fadeShowComponentFlag;

    public static UiComponent Instance => Lazy.Value;

    private UiComponent()
    {
    }

    /// <summary>
    /// Order matters here. UiAtlas must be loaded before the root item that takes it is built. The
    /// root must exist before Mask and the HUD are added to it as children.
    /// </summary>
    public override void Initialize()
    {
        base.Initialize();

        InitializeDialogPool();

        _uiEffect = EffectManager.Instance.GetUiEffect();

        UiAtlas = TextureManager.Instance.GetTextureAtlas("ui_0");

        _mainItem = new UiItemThrottlingInputImpl("main-ui-component", 0, 0, 0, 0, 0, UiAtlas);

        Mask = new Image("mask", TextureManager.Instance.GetTexture("ui_mask"), 0, 0, 0, 10000, 10000);
        Mask.ColorSet(MaskColor);
        _mainItem.AddChildComponent(Mask);

        _mouse = new Image("mouse", TextureManager.Instance.GetTexture("ui_mouse_pointer"), 0, 0, 0);

        ForceShowHud();
    }

    /// <summary>
    /// Each named pool is removed before it is requested again, so calling this a second time, as
    /// ReloadOptions does, replaces the pool rather than reusing the earlier one.
    /// </summary>
    public void InitializeDialogPool()
    {
        PoolManager.Instance.RemovePool("Dialog");
        _poolDialog = PoolManager.Instance.GetPoolQ("Dialog", 2,
            new PoolObjectBuilderImpl<Dialog>(() => new Dialog(), dialog => dialog), true);
        
        PoolManager.Instance.RemovePool("Prompt");
        _poolPrompt = PoolManager.Instance.GetPoolQ("Prompt", 2,
            new PoolObjectBuilderImpl<Prompt>(() => new Prompt(), prompt => prompt), true);
        
        PoolManager.Instance.RemovePool("Subtitle");
        _poolSubtitle = PoolManager.Instance.GetPoolQ("Subtitle", 2,
            new PoolObjectBuilderImpl<SubtitleDialog>(() => new SubtitleDialog(), subtitle => subtitle), true);
    }

    /// <summary>
    /// Builds an orthographic projection with left 0, right Width, bottom 0 and top Height, so UI Y
    /// grows upward. Resetting the root position also cancels any shake offset in effect.
    /// </summary>
    public override void Resize(Rectangle windowRectangle)
    {
        base.Resize(windowRectangle);

        _windowRectangle = windowRectangle;

        _projectionMatrix = Matrix.CreateOrthographicOffCenter(0, windowRectangle.Width, 0, windowRectangle.Height, 0
            , 100000);

        _mainItem.X = 0;
        _mainItem.Y = 0;

        SetDefaultScale();
    }

    public void SetDefaultScale()
    {
        ForceScale(DisplayManager.Instance.UiScale);
    }

    /// <summary>
    /// The root item's size is in UI units, which is the window size divided by the scale. For
    /// example, a 1920x1080 frame at scale 3 gives a 640x360 root. The pointer gets the same scale
    /// so that its position math in Update matches.
    /// </summary>
    public void ForceScale(int uiscale)
    {
        _mainItem.Scale = uiscale;
        _mainItem.Width = MathUtils.CeilPositive((float) DisplayManager.Instance.WindowFrame.Width / uiscale);
        _mainItem.Height = MathUtils.CeilPositive((float) DisplayManager.Instance.WindowFrame.Height / uiscale);
        _mainItem.PositionChanged = true;
        _mainItem.GeometryChanged = true;
        
        _mouse.Scale = uiscale;
    }

    /// <summary>
    /// Resetting only removes the dimming mask and the clear color. The current item and the freeze
    /// state are left as they are.
    /// </summary>
    public override void Reset()
    {
        HideMaskUi();
    }

    public override void Update(GameTime gameTime)
    {
        // Milliseconds elapsed this frame. The fade, shake and item updates all use this value.
        int step = GameTimer.ElapsedMilliseconds;

        // Fade-out. The first frame with an unarmed timer arms it and detaches the input listeners
        // (HideUiComponent with fade true). Later frames lower alpha until the timer runs out, and
        // then the item is actually removed. With FadeTimer 200 and 16 ms frames, alpha drops by
        // 20.4 per frame and the fade ends on the 13th frame, when the timer reaches -8.
        if (_fadeHideComponentFlag)
        {
            if (_fadeTimer <= 0)
            {
                _fadeTimer = FadeTimer;
                HideUiComponent(true);
            }
            else
            {
                _fadeTimer -= step;
                _alpha -= step * (255f / FadeTimer);

                if (_alpha < 0)
                {
                    _alpha = 0;
                }

                if (_fadeTimer <= 0)
                {
                    _alpha = 0;
                    _fadeHideComponentFlag = false;
                    HideUiComponentEnd();
                }
            }
        }
        else if (_fadeShowComponentFlag)
        {
            // Fade-in. Arming adds and displays the item at once, but input listeners wait for
            // ShowUiComponentEnd. Alpha restarts at 0, so the whole UI fades up from invisible.
            if (_fadeTimer <= 0)
            {
                _fadeTimer = FadeTimer;
                ShowUiComponent(_nextUiItem, true);
                _alpha = 0f;
            }
            else
            {
                _fadeTimer -= step;
                _alpha += step * (255f / FadeTimer);

                if (_alpha > 255)
                {
                    _alpha = 255;
                }

                Logger.Trace("alpha : {0}", _alpha);

                if (_fadeTimer <= 0)
                {
                    _alpha = 255;
                    _fadeShowComponentFlag = false;
                    ShowUiComponentEnd();
                }
            }
        }
        else if (_currentUiItem != _nextUiItem)
        {
            if (_currentUiItem == null)
            {
                _fadeShowComponentFlag = true;
            }
            else if (_nextUiItem == null)
            {
                _fadeHideComponentFlag = true;
            }
            else
            {
                SwapUiComponent(_nextUiItem);
            }
        }

        // Toasts requested by ShowToast appear here, on the update thread. If several are
        // requested before one Update, only the last text is shown.
        if (_pendingToastText != null)
        {
            ShowToastNow(_pendingToastText);
            _pendingToastText = null;
        }

        // The shake jitters the whole root item. Every _shakingSpeed milliseconds it moves to
        // RandomUtil.Random(force) minus force / 2, which is an integer half, for example 5 for a
        // force of 10 or 11. When the total time runs out, the root snaps back to 0,0.
        if (_shaking)
        {
            _shakingUpdateRemainingTime -= step;

            if (_shakingUpdateRemainingTime <= 0)
            {
                _shakingUpdateRemainingTime = _shakingSpeed;
                _mainItem.X = RandomUtil.Random(_shakingForce) - _shakingForce / 2;
                _mainItem.Y = RandomUtil.Random(_shakingForce) - _shakingForce / 2;
            }

            _shakingRemainingTime -= step;

            if (_shakingRemainingTime <= 0)
            {
                _shaking = false;
                _mainItem.X = 0;
                _mainItem.Y = 0;
            }
        }

        _mainItem.Update(step);
        
        // The pointer needs the mouse enabled, a modal item on screen, and recent mouse activity
        // within the grace time.
        _mouse.Visible = MouseManager.Instance.Enabled && _currentUiItem != null
                                                       && MouseManager.Instance.MouseFreezeTime <= _mouseGraceTime;
        if (_mouse.Visible)
        {
            // Converts window coordinates, where Y grows downward, into scaled UI coordinates,
            // where Y grows upward. Subtracting the image height puts its top edge at the pointer.
            // For example, with a height of 1080, a mouse Y of 100 and scale 3, the Y base is 980
            // / 3, then minus the height, plus 2.
            _mouse.X = MouseManager.Instance.MouseState.X / _mouse.Scale + _mouseOffsetX;
            _mouse.Y = (ScreenUiHeight - MouseManager.Instance.MouseState.Y) / _mouse.Scale - _mouse.Height + _mouseOffsetY;
            _mouse.Update(step);
        }

        // Runs every frame so that freeze requests set anywhere during the frame take effect here.
        UpdateFreeze();
    }

    // compute freeze between fadeIn/fadeOut
    // and at UNFREEZE type
    private void UpdateFreeze()
    {
        // The three freeze requests are applied once. _FreezeGame then sets FROZEN, so later
        // frames skip it. UNFREEZE is likewise turned into NOT_FROZEN by _UnfreezeGame.
        if (FreezeFlag == FreezeType.FREEZE_ALL || FreezeFlag == FreezeType.FREEZE_DIALOG
                                                || FreezeFlag == FreezeType.FREEZE_CUTSCENE)
        {
            _FreezeGame();
        }

        if (FreezeFlag == FreezeType.UNFREEZE)
        {
            _UnfreezeGame();
        }
    }

    public override void Draw(GameTime gameTime)
    {
        _viewMatrix.Clear();
        // The base view places the camera at z = 1 looking toward -z with Y up. DrawComponent
        // pushes a translated copy of it for each nested level.
        _viewMatrix.Push(Matrix.CreateLookAt(Vector3.UnitZ, -Vector3.UnitZ, Vector3.UnitY));

        _uiEffect.WorldMatrix = _worldMatrix;
        _uiEffect.ProjectionMatrix = _projectionMatrix;
        _uiEffect.CameraPosition = Vector2.Zero;
        _uiEffect.ViewportWidth = _windowRectangle.Width;
        _uiEffect.ViewportHeight = _windowRectangle.Height;
        _uiEffect.UpdateGlobalTime();
        // A single alpha applies to everything drawn this frame, which is how the fades dim the
        // entire UI.
        _uiEffect.Alpha = _alpha / 255f;
        _uiEffect.Gamma = SettingsManager.Instance.Gamma / 100f;
        GraphicsDevice.DepthStencilState = DepthStencilState.None;
        GraphicsDevice.BlendState = BlendState.NonPremultiplied;
        // PointClamp samples texels without filtering and without wrapping at texture edges.
        GraphicsDevice.SamplerStates[0] = SamplerState.PointClamp;

        // Seeding each stack with a root origin and a full-window scissor guarantees DrawComponent
        // always has a parent value to Peek.
        _originStack.Clear();
        _originStack.Push(new Point(0, 0));
        _scissorRectangleStack.Clear();
        _scissorRectangleStack.Push(new Rectangle(0, 0, _windowRectangle.Width, _windowRectangle.Height));
        _uiEffect.Scissoring = new Rectangle(0, 0, _windowRectangle.Width, _windowRectangle.Height);

        if (ClearColor.A != 0)
        {
            GraphicsDevice.Clear(ClearColor);
        }

        // The mouse is drawn last, over the tree, using the root origin and the base view.
        DrawComponent(_mainItem);
        DrawComponent(_mouse);

        base.Draw(gameTime);
    }

    /// <summary>
    /// Copies the root's children into the reusable array, clears the list, sorts with
    /// _componentSorter and re-adds them in that order. Array.Sort is not stable, so items with
    /// equal Z and atlas name may swap places.
    /// </summary>
    private void SortComponentList()
    {
        if (SorterArray == null || SorterArray.Length != _mainItem.Children.Count)
        {
            SorterArray = new UiItem[_mainItem.Children.Count];
        }

        for (int i = 0; i < _mainItem.Children.Count; i++)
        {
            SorterArray[i] = _mainItem.Children[i];
        }

        _mainItem.Children.Clear();

        Array.Sort(SorterArray, _componentSorter);

        for (int i = 0; i < SorterArray.Length; i++)
        {
            _mainItem.AddChildComponent(SorterArray[i]);
        }
    }

    /// <summary>
    /// Depth-first draw. An invisible item skips its whole subtree. A child's drawing offset is the
    /// accumulated origin plus the parent's X and Y times its scale, so an item at X 10 and scale 3
    /// moves its children 30 pixels.
    /// </summary>
    private void DrawComponent(UiItem item)
    {
        if (item.Visible)
        {
            Point origin = _originStack.Peek();

            Rectangle itemRect = item.ScissorRectangle;
            // The item's scissor rectangle is moved into window pixels and clipped to the
            // parent's, so a child can never draw outside any ancestor.
            Rectangle sr =
                new Rectangle(itemRect.X + origin.X, itemRect.Y + origin.Y, itemRect.Width, itemRect.Height).IntersectWith(
                    _scissorRectangleStack.Peek());
            _scissorRectangleStack.Push(sr);

            // Flips the rectangle from bottom-up Y to top-down Y. For example, with a 720-pixel
            // window, a rectangle at Y 100 with height 50 becomes Y 570.
            Rectangle scissor = new Rectangle(sr.X, _windowRectangle.Height - (sr.Y + sr.Height), sr.Width, sr.Height);
            _uiEffect.Scissoring = scissor;

            
            // Only items with something to draw issue a draw call. Their children are still
            // visited either way.
            if (item.HasData())
            {
                _uiEffect.ViewMatrix = _viewMatrix.Peek();
                item.Draw(GraphicsDevice, _uiEffect);
            }

            _originStack.Push(_originStack.Peek() + new Point(item.X * item.Scale, item.Y * item.Scale));
            
            Matrix viewMatrix = _viewMatrix.Peek();
            viewMatrix.Translation += new Vector3(item.X * item.Scale, item.Y * item.Scale, 0);
            _viewMatrix.Push(viewMatrix);
            
            for (int i = 0; i < item.Children.Count; i++)
            {
                DrawComponent(item.Children[i]);
            }

            // The pops undo this level's three pushes, so siblings start again from the parent's
            // origin, scissor and view.
            _originStack.Pop();
            _scissorRectangleStack.Pop();
            _viewMatrix.Pop();
        }
    }

    /// <summary>
    /// A dialog freeze only stops foes and input and hides the hero's expression, while timers,
    /// camera, tiles and lights keep running. A full freeze and a cutscene freeze disable all of
    /// those and pause sounds. A cutscene freeze also enters cutscene mode, which later stops
    /// ShowUiComponent and HideUiComponentEnd from changing the freeze or showing the HUD.
    /// </summary>
    private void _FreezeGame()
    {
        Logger.Debug("Freeze game");
        if (FreezeFlag == FreezeType.FREEZE_DIALOG)
        {
            InteractivesComponent.Instance.FreezeFoeFlag = true;
            InputComponent.Instance.Enabled = false;
            InputComponent.Instance.FreezeInputForDialog();
            var hero = InteractivesComponent.Instance.GetHero();
            if (hero != null)
            {
                hero.Expression.Hidden = true;
            }
        }
        else if (FreezeFlag == FreezeType.FREEZE_ALL)
        {
            TimerComponent.Instance.Enabled = false;
            Camera.Get().Enabled = false;
            InputComponent.Instance.Enabled = false;
            InputComponent.Instance.FreezeInputForDialog();
            TileLayerComponent.Instance.Enabled = false;
            InteractivesComponent.Instance.Enabled = false;
            LightComponent.Instance.Enabled = false;
            SoundMusicComponent.Instance.PauseStopAllSounds();
        }
        else if (FreezeFlag == FreezeType.FREEZE_CUTSCENE)
        {
            TimerComponent.Instance.Enabled = false;
            Camera.Get().Enabled = false;
            InputComponent.Instance.Enabled = false;
            InputComponent.Instance.FreezeInputForDialog();
            TileLayerComponent.Instance.Enabled = false;
            InteractivesComponent.Instance.Enabled = false;
            LightComponent.Instance.Enabled = false;
            SoundMusicComponent.Instance.PauseStopAllSounds();
            _cutsceneMode = true;
        }

        FreezeFlag = FreezeType.FROZEN;
    }

    /// <summary>
    /// Re-enables every system no matter which freeze type was applied. Pending input actions are
    /// reset before input is turned back on, and cutscene mode ends.
    /// </summary>
    private void _UnfreezeGame()
    {
        Logger.Debug("Unfreeze game");
        FreezeFlag = FreezeType.NOT_FROZEN;
        InteractivesComponent.Instance.FreezeFoeFlag = false;
        var hero = InteractivesComponent.Instance.GetHero();
        if (hero != null)
        {
            hero.Expression.Hidden = false;
        }

        TimerComponent.Instance.Enabled = true;
        Camera.Get().Enabled = true;
        InputComponent.Instance.ResetActionToDispatch();
        InputComponent.Instance.FreezeInputForDialog(false);
        InputComponent.Instance.Enabled = true;
        TileLayerComponent.Instance.Enabled = true;
        InteractivesComponent.Instance.Enabled = true;
        LightComponent.Instance.Enabled = true;
        SoundMusicComponent.Instance.PauseStartAllSounds();

        _cutsceneMode = false;
    }

    /// <summary>
    /// Drops the cached screens so the next Show call builds fresh ones. The splash screen, start
    /// screen, toast, HUD, pools and pointer are kept.
    /// </summary>
    public void ClearAllComponents()
    {
        _startMenu = null;
        _loadMenu = null;
        _optionMenu = null;
        _extrasMenu = null;
        _inGameMenu = null;
        _deathMenu = null;
        _gammaScreen = null;
        _bindKeyScreen = null;
        _gamepadScreen = null;
        _achievementScreen = null;
        _videosScreen = null;
        _imagesScreen = null;
        _ostScreen = null;
        _inventory = null;
        _creditsScreen = null;
        _warningSaveScreen = null;
        _epilepsyWarningScreen = null;
        _saveDialog = null;
    }

    private string _pendingToastText;

    public void ShowToast(string text)
    {
        _pendingToastText = text;
    }

    /// <summary>
    /// Shared atlas loaded in Initialize and passed to the root item.
    /// </summary>
    public static TextureAtlas UiAtlas;

    /// <summary>
    /// The toast is created once and added straight to the root as a child. It never goes through
    /// the current and next item path, so it shows alongside any modal item. The text goes through
    /// TextManager.GetText before Setup.
    /// </summary>
    private Toast ShowToastNow(string text)
    {
        if (_toast == null)
        {
            _toast = new Toast();
            Instance.AddUiComponent(_toast);
        }

        _toast.Setup(TextManager.Instance.GetText(text));
        _toast.Display();

        return _toast;
    }

    /// <summary>
    /// Takes a dialog from the pool and configures it but does not show it. It returns to the pool
    /// in HideUiComponentEnd once hidden.
    /// </summary>
    public Dialog BuildDialog(DialogTheme theme, string title, string text, Texture textureIcon, Texture textureImage,
        int[] imageOffset, bool leftIcon, bool rightIcon, int timer, Dialog previousDialog,
        Action displayCallback, Action closeCallback)
    {
        Dialog dialog = _poolDialog.Get();
        dialog.Setup(theme, title, text, textureIcon, textureImage, imageOffset, leftIcon, rightIcon, timer,
            previousDialog, displayCallback, closeCallback);

        return dialog;
    }

    public Dialog ShowDialog(DialogTheme theme, string title, string text, Texture textureIcon, Texture textureImage,
        int[] imageOffset, bool leftIcon, bool rightIcon, int timer, Action displayCallback, Action closeCallback)
    {
        Logger.Debug("Showing dialog");

        Dialog previousDialog = null;
        // If a dialog is already current, it is handed to the new one as previousDialog.
        if (_currentUiItem is Dialog dialog)
        {
            previousDialog = dialog;
        }

        Dialog td = BuildDialog(theme, title, text, textureIcon, textureImage, imageOffset, leftIcon, rightIcon, timer,
            previousDialog, displayCallback, closeCallback);

        return ShowDialog(td);
    }

    /// <summary>
    /// Only records the request. The dialog appears on the next Update, instantly if another item
    /// is current and with a fade-in otherwise.
    /// </summary>
    public Dialog ShowDialog(Dialog dialog)
    {
        Logger.Debug("Showing dialog");

        SetNextComponent(dialog);

        return dialog;
    }

    public Prompt BuildPrompt(DialogTheme theme, string title, string text, Texture iconTexture, Texture imageTexture,
        int[] imageOffset, bool leftIcon, bool rightIcon, List<game.interaction.action.output.PromptChoice> choices,
        int timer, Dialog previousDialog, Action<game.interaction.action.output.PromptChoice> closeCallback)
    {
        Prompt prompt = _poolPrompt.Get();
        prompt.Setup(theme, title, text, iconTexture, imageTexture, imageOffset, leftIcon, rightIcon, choices, timer,
            previousDialog, closeCallback);

        return prompt;
    }

    public Prompt ShowPrompt(DialogTheme theme, string title, string text, Texture iconTexture, Texture imageTexture,
        int[] imageOffset, bool leftIcon, bool rightIcon, List<game.interaction.action.output.PromptChoice> choices,
        int timer, Action<game.interaction.action.output.PromptChoice> closeCallback)
    {
        Logger.Debug("Showing prompt");

        Dialog previousDialog = null;
        if (_currentUiItem != null && _currentUiItem is Dialog dialog)
        {
            previousDialog = dialog;
        }

        Prompt prompt = BuildPrompt(theme, title, text, iconTexture, imageTexture, imageOffset, leftIcon, rightIcon,
            choices, timer, previousDialog, closeCallback);

        return ShowPrompt(prompt);
    }

    public Prompt ShowPrompt(Prompt prompt)
    {
        Logger.Debug("Showing prompt");

        SetNextComponent(prompt);

        return prompt;
    }

    /// <summary>
    /// Returns a pooled subtitle that has not been set up. The caller must call Setup before
    /// ShowSubtitle.
    /// </summary>
    public SubtitleDialog GetSubtitleDialog()
    {
        return _poolSubtitle.Get();
    }

    public SubtitleDialog ShowSubtitle(string text)
    {
        Logger.Debug("Showing SubtitleDialog");

        SubtitleDialog subtitleDialog = GetSubtitleDialog();

        subtitleDialog.Setup(text);

        return ShowSubtitle(subtitleDialog);
    }

    public SubtitleDialog ShowSubtitle(SubtitleDialog subtitleDialog)
    {
        Logger.Debug("Showing SubtitleDialog");

        SetNextComponent(subtitleDialog);

        return subtitleDialog;
    }

    public SaveDialog ShowSaveDialog(Action closeCallback)
    {
        Logger.Debug("Showing save dialog screen");

        if (_saveDialog == null)
        {
            _saveDialog = new SaveDialog();
        }

        // Closing first requests the hide and then calls the caller's action. closeCallback is
        // called without a null check, so it must not be null.
        _saveDialog.CloseCallback = () =>
        {
            HideCurrentComponent();
            closeCallback();
        };

        SetNextComponent(_saveDialog);

        return _saveDialog;
    }

    /// <summary>
    /// The callback is set and the same inventory is returned whether or not it opens. The request
    /// is made only when a hero exists and allows it; otherwise an error sound plays.
    /// </summary>
    public Inventory ShowInventory(Action closeCallback = null)
    {
        Logger.Debug("Showing inventory");
        if (_inventory == null)
        {
            _inventory = new Inventory();
        }

        _inventory.CloseCallback = closeCallback;

        var hero = InteractivesComponent.Instance.GetHero();
        if (hero != null && hero.CanOpenInventory())
        {
            SetNextComponent(_inventory);
        }
        else
        {
            Logger.Debug("Can't open inventory");
            SoundMusicComponent.Instance.Play(
                SoundMusicComponent.Instance.GetSound("fx_error_machine"));
        }

        return _inventory;
    }

    public InGameMenu ShowInGameMenu()
    {
        Logger.Debug("Showing ingame menu");

        if (_inGameMenu == null)
        {
            _inGameMenu = new InGameMenu();
        }
        
        SetNextComponent(_inGameMenu);

        return _inGameMenu;
    }

    public InGameMenu ShowInGameMenuIfIngame()
    {
        // Opens the menu only when no modal item is on screen and no cutscene is playing, and
        // returns null otherwise. It checks _currentUiItem, so a request made earlier in the same
        // frame is not seen.
        if (_currentUiItem == null && !CutsceneComponent.Instance.IsPlaying)
        {
            return ShowInGameMenu();
        }
        else
        {
            return null;
        }
    }

    public DeathMenu ShowDeathMenu()
    {
        Logger.Debug("Showing death menu");

        if (_deathMenu == null)
        {
            _deathMenu = new DeathMenu();
        }

        SetNextComponent(_deathMenu);

        return _deathMenu;
    }

    public LoadMenu ShowLoadMenu(Action closeCallback)
    {
        Logger.Debug("Showing load menu");

        if (_loadMenu == null)
        {
            _loadMenu = new LoadMenu();
        }

        _loadMenu.CloseCallback = closeCallback;

        SetNextComponent(_loadMenu);

        return _loadMenu;
    }

    public StartScreen ShowStartScreen()
    {
        Logger.Debug("Showing start screen");

        if (_startScreen == null)
        {
            _startScreen = new StartScreen();
        }

        SetNextComponent(_startScreen);

        PlayMainTheme();
        return _startScreen;
    }

    /// <summary>
    /// Plays only when music is enabled. It loops the main theme on music channel 1 at volume 0.6.
    /// </summary>
    private void PlayMainTheme()
    {
        if (SoundMusicComponent.Instance.PlayMusic)
        {
            MusicPlay mip = new MusicPlay();
            mip.Music = SoundMusicComponent.Instance.GetMusic("Main Theme");
            mip.Channel = SoundMusicComponent.CHANNEL_MUSIC_1;
            mip.Loop = true;
            mip.Volume = 0.6f;
            mip.Paused = false;
            SoundMusicComponent.Instance.Play(mip);
        }
    }

    /// <summary>
    /// Input devices are disabled at once and any modal item is removed without a fade. The fade to
    /// black starts with 0 as its second argument. The teardown is queued on CommonGame, and
    /// devices are re-enabled only at the end of that queued action. Without a postQuitAction, the
    /// start menu is shown afterward.
    /// </summary>
    public void QuitGame(Action preQuitAction = null, Action postQuitAction = null)
    {
        Logger.Info("Quitting game");
        KeyboardManager.Instance.Enabled = false;
        MouseManager.Instance.Enabled = false;
        GamepadManager.Instance.Enabled = false;

        if (_currentUiItem != null)
        {
            ForceHideCurrentComponent();
        }

        ScreenFaderComponent.Instance.StartFade(Color.Black, 0);
        CommonGame.QueueAction(() =>
        {
            Logger.Debug("Executing quit queued action");
            if (preQuitAction != null)
            {
                preQuitAction();
            }

            if (CutsceneComponent.Instance.IsPlaying)
            {
                CutsceneComponent.Instance.CutscenePlayer.Abort();
            }

            SoundMusicComponent.Instance.StopAll(false);

            TimerComponent.Instance.Enabled = false;
            TileLayerComponent.Instance.Enabled = false;
            Camera.Get().Enabled = false;
            InteractivesComponent.Instance.Enabled = false;
            PathFinderComponent.Instance.Enabled = false;
            SoundMusicComponent.Instance.StopAllSounds();
            LightComponent.Instance.Reset();
            TimerComponent.Instance.Reset();
            InteractivesComponent.Instance.Reset();
            LevelComponent.Instance.Reset();
            PathFinderComponent.Instance.Reset();
            ScreenFaderComponent.Instance.Reset();

            if (postQuitAction == null)
            {
                Instance.ShowStartMenu();
            }
            else
            {
                postQuitAction();
            }

            InputComponent.Instance.FreezeInput();
            KeyboardManager.Instance.Enabled = true;
            MouseManager.Instance.Enabled = true;
            GamepadManager.Instance.Enabled = true;
        });
    }

    /// <summary>
    /// Cached like most screens. It starts the same looping theme that PlayMainTheme plays.
    /// </summary>
    public StartMenu ShowStartMenu()
    {
        Logger.Debug("Showing start menu");

        if (_startMenu == null)
        {
            _startMenu = new StartMenu();
        }

        SetNextComponent(_startMenu);

        if (SoundMusicComponent.Instance.PlayMusic)
        {
            MusicPlay mip = new MusicPlay();
            mip.Music = SoundMusicComponent.Instance.GetMusic("Main Theme");
            mip.Channel = SoundMusicComponent.CHANNEL_MUSIC_1;
            mip.Loop = true;
            mip.Volume = 0.6f;
            mip.Paused = false;
            SoundMusicComponent.Instance.Play(mip);
        }

        return _startMenu;
    }

    public void ShowOptions(Action closeCallback)
    {
        Logger.Debug("Showing options menu");

        if (_optionMenu == null)
        {
            _optionMenu = new OptionMenu();
        }

        _optionMenu.CloseCallback = closeCallback;

        SetNextComponent(_optionMenu);
    }

    /// <summary>
    /// Rebuilds the options menu while keeping its close callback, and opens it with the given
    /// button selected. It reads _optionMenu first, so ShowOptions must have created one before.
    /// The old menu is still current, so Update swaps to the new one without a fade. The dialog
    /// pools are also rebuilt.
    /// </summary>
    public void ReloadOptions(int buttonIndexToSelectOnOpening)
    {
        Logger.Debug("Reloading options menu");

        Action closeCallback = _optionMenu.CloseCallback;
        _optionMenu = new OptionMenu();
        _optionMenu.SetButtonIndexToSelectOnOpening(buttonIndexToSelectOnOpening);
        _optionMenu.CloseCallback = closeCallback;

        InitializeDialogPool();

        SetNextComponent(_optionMenu);

        if (_mouse.Visible)
        {
            ((game.common.CommonGame) Game).QueueAction(() => { MouseManager.Instance.SimulateMove(); });
        }
    }

    /// <summary>
    /// Unlike most screens, a new gamma screen is built on every call.
    /// </summary>
    public GammaScreen ShowGammaScreen()
    {
        Logger.Debug("Showing gamma screen");

        _gammaScreen = new GammaScreen();

        SetNextComponent(_gammaScreen);

        return _gammaScreen;
    }

    public SplashScreen ShowSplashScreen()
    {
        Logger.Debug("Showing splash screen");

        if (_splashScreen == null)
        {
            _splashScreen = new SplashScreen();
        }

        SetNextComponent(_splashScreen);

        return _splashScreen;
    }

    public WarningSaveScreen ShowWarningSaveScreen()
    {
        Logger.Debug("Showing warning save screen");

        if (_warningSaveScreen == null)
        {
            _warningSaveScreen = new WarningSaveScreen();
        }

        SetNextComponent(_warningSaveScreen);

        return _warningSaveScreen;
    }

    public EpilepsyWarningScreen ShowEpilepsyWarningScreen()
    {
        Logger.Debug("Showing epilepsy warning screen");

        if (_epilepsyWarningScreen == null)
        {
            _epilepsyWarningScreen = new EpilepsyWarningScreen();
        }

        SetNextComponent(_epilepsyWarningScreen);

        return _epilepsyWarningScreen;
    }

    public ExtrasMenu ShowExtrasMenu()
    {
        Logger.Debug("Showing extras menu");

        if (_extrasMenu == null)
        {
            _extrasMenu = new ExtrasMenu();
        }

        SetNextComponent(_extrasMenu);

        PlayMainTheme();

        return _extrasMenu;
    }

    /// <summary>
    /// Cached, but re-initialized with the given title, icon, background and list on every call.
    /// </summary>
    public VideosScreen ShowVideosScreen(string title, string icon, string background, List<string> videos)
    {
        Logger.Debug("Showing videos screen");

        if (_videosScreen == null)
        {
            _videosScreen = new VideosScreen();
        }

        _videosScreen.Init(title, icon, background, videos);
        SetNextComponent(_videosScreen);

        return _videosScreen;
    }

    public AchievementScreen ShowAchievementScreen(Action closeCallback)
    {
        Logger.Debug("Showing achievements screen");

        if (_achievementScreen == null)
        {
            _achievementScreen = new AchievementScreen();
        }

        _achievementScreen.CloseCallback = closeCallback;

        SetNextComponent(_achievementScreen);

        return _achievementScreen;
    }

    public CreditsScreen ShowCreditsScreen()
    {
        Logger.Debug("Showing credits screen");

        if (_creditsScreen == null)
        {
            _creditsScreen = new CreditsScreen();
        }

        SetNextComponent(_creditsScreen);

        return _creditsScreen;
    }

    public BindKeyScreen ShowBindKeyScreen()
    {
        Logger.Debug("Showing bind key wizard");

        if (_bindKeyScreen == null)
        {
            _bindKeyScreen = new BindKeyScreen();
        }

        SetNextComponent(_bindKeyScreen);

        return _bindKeyScreen;
    }

    /// <summary>
    /// Built new on every call, like the gamma screen.
    /// </summary>
    public GamepadScreen ShowGamepadScreen()
    {
        Logger.Debug("Showing gamepad screen");

        _gamepadScreen = new GamepadScreen();

        SetNextComponent(_gamepadScreen);

        return _gamepadScreen;
    }

    /// <summary>
    /// Neither this screen nor the links screen is kept in a field. Each call builds one that only
    /// the modal slot refers to.
    /// </summary>
    public DemoEndScreen ShowDemoEndScreen(Action closeCallback)
    {
        Logger.Debug("Showing demo end screen");

        DemoEndScreen screen = new DemoEndScreen();
        screen.CloseCallback = closeCallback;
        SetNextComponent(screen);

        return screen;
    }
    
    public LinksScreen ShowLinkscreen(Action closeCallback)
    {
        Logger.Debug("Showing links screen");

        LinksScreen screen = new LinksScreen();
        screen.CloseCallback = closeCallback;
        SetNextComponent(screen);

        return screen;
    }

    public ImagesScreen ShowImagesScreen(string name, string icon, string background, List<string> images)
    {
        Logger.Debug("Showing images screen");

        if (_imagesScreen == null)
        {
            _imagesScreen = new ImagesScreen();
        }

        _imagesScreen.Init(name, icon, background, images);
        SetNextComponent(_imagesScreen);

        return _imagesScreen;
    }

    public OstScreen ShowOstScreen()
    {
        Logger.Debug("Showing ost screen");

        if (_ostScreen == null)
        {
            _ostScreen = new OstScreen();
        }

        SetNextComponent(_ostScreen);

        return _ostScreen;
    }

    /// <summary>
    /// At most one item is in front. The previous one is removed and its Z reset to 0, and the new
    /// one gets Z 255 and is added to the root. Passing null only removes the current front item.
    /// </summary>
    public UiItem ShowFrontComponent(UiItem uiItem)
    {
        Logger.Debug("showing component in front : {0}", uiItem?.Id);

        if (_frontItem != null)
        {
            _mainItem.RemoveChildComponent(_frontItem);
            _frontItem.Z = 0;
        }

        if (uiItem != null)
        {
            _frontItem = uiItem;
            _frontItem.Z = 255;
            _mainItem.AddChildComponent(uiItem);
        }

        return uiItem;
    }

    public void HideFrontComponent()
    {
        if (_frontItem != null)
        {
            Logger.Debug("hiding component in front : {0}", _frontItem.Id);

            _mainItem.RemoveChildComponent(_frontItem);
            _frontItem.Z = 0;
            _frontItem = null;
        }
    }

    /// <summary>
    /// A generic request for any item, with the same deferred swap or fade rules as the specific
    /// Show methods.
    /// </summary>
    public UiItem ShowComponent(UiItem uiItem)
    {
        Logger.Debug("showing component");

        SetNextComponent(uiItem);

        return uiItem;
    }

    /// <summary>
    /// Only clears the request, so Update fades the current item out.
    /// </summary>
    public void HideCurrentComponent()
    {
        Logger.Debug("hideCurrentComponent");

        _nextUiItem = null;
    }

    /// <summary>
    /// Removes the item right away with no fade. The request is cleared first so Update does not
    /// bring it back.
    /// </summary>
    public void ForceHideCurrentComponent()
    {
        Logger.Debug("forceHideCurrentComponent");

        _nextUiItem = null;
        HideUiComponent(false);
    }

    /// <summary>
    /// Detaches keyboard and gamepad listeners from the root. With fade true, removal waits until
    /// Update finishes the fade-out. Nothing happens when no item is current.
    /// </summary>
    private void HideUiComponent(bool fade)
    {
        Logger.Debug("hideUiComponent");

        if (_currentUiItem != null)
        {
            KeyboardManager.Instance.RemoveListener(_mainItem);
            GamepadManager.Instance.RemoveListener(_mainItem);

            if (!fade)
            {
                HideUiComponentEnd();
            }
        }
    }

    /// <summary>
    /// Hides and removes the item, then returns pooled types to their pool. Prompt is tested before
    /// Dialog. Cached menus stay in their fields. Alpha goes back to 255 so the HUD stays visible.
    /// Outside cutscene mode the HUD is shown and an unfreeze is requested for the next
    /// UpdateFreeze.
    /// </summary>
    private void HideUiComponentEnd()
    {
        if (_currentUiItem != null)
        {
            _currentUiItem.Hide();
            RemoveUiComponent(_currentUiItem);

            if (_currentUiItem is Prompt)
            {
                _poolPrompt.GiveBack((Prompt) _currentUiItem);
            }
            else if (_currentUiItem is Dialog)
            {
                _poolDialog.GiveBack((Dialog) _currentUiItem);
            }
            else if (_currentUiItem is SubtitleDialog && !(_currentUiItem is SaveDialog))
            {
                // don't reuse save dialog since still checked for visibility even if not in the component list
                _poolSubtitle.GiveBack((SubtitleDialog) _currentUiItem);
            }
        }

        _currentUiItem = null;

        _alpha = 255;

        if (!_cutsceneMode)
        {
            ShowHud();
            FreezeFlag = FreezeType.UNFREEZE;
        }
    }

    /// <summary>
    /// Only one request is held, so the last call before an Update wins.
    /// </summary>
    private void SetNextComponent(UiItem newUiItem)
    {
        _nextUiItem = newUiItem;
    }

    /// <summary>
    /// Set by a cutscene freeze and cleared by an unfreeze. While it is set, showing or hiding
    /// items leaves the freeze state and HUD alone.
    /// </summary>
    private bool _cutsceneMode = false;

    private void ShowUiComponent(UiItem newUiItem, bool fade)
    {
        // Dialogs and subtitles request a dialog freeze and anything else a full freeze.
        // UpdateFreeze applies it immediately rather than waiting for the end of Update.
        if (!_cutsceneMode)
        {
            if (newUiItem is Dialog || newUiItem is SubtitleDialog)
            {
                FreezeFlag = FreezeType.FREEZE_DIALOG;
            }
            else
            {
                FreezeFlag = FreezeType.FREEZE_ALL;
            }

            UpdateFreeze();
        }

        Logger.Debug("showUiComponent {0}", newUiItem);

        if (newUiItem != null)
        {
            // Toasts, dialogs, the death menu, subtitles, slides and scrollers appear without the
            // dimming mask. Every other item darkens the scene behind it.
            if (newUiItem is Toast || newUiItem is Dialog || newUiItem is DeathMenu
                || newUiItem is SubtitleDialog || newUiItem is Slide || newUiItem is Scroller)
            {
                HideMaskUi();
            }
            else
            {
                DisplayMaskUi();
            }

            // These menus get a black clear color, so Draw clears the back buffer before drawing
            // the UI.
            if (newUiItem is OptionMenu || newUiItem is LoadMenu || newUiItem is StartMenu
                || newUiItem is GamepadScreen || newUiItem is AchievementScreen)
            {
                ClearColor = Color.Black;
            }
            else
            {
                ClearColor = Color.Transparent;
            }

            _currentUiItem = newUiItem;
            AddUiComponent(_currentUiItem);
            // The item is added to the root, given the current UI scale and displayed, in that
            // order. Input listeners follow immediately without a fade, or when the fade-in ends.
            _currentUiItem.Scale = DisplayManager.Instance.UiScale;
            _currentUiItem.Display();

            if (!fade)
            {
                ShowUiComponentEnd();
            }
        }
    }

    private void ShowUiComponentEnd()
    {
        // Listeners are attached to the root item, not the current item. Input reaches the whole
        // UI tree once the modal item is fully shown.
        KeyboardManager.Instance.AddListener(_mainItem);
        GamepadManager.Instance.AddListener(_mainItem);
        MouseManager.Instance.AddListener(_mainItem);
    }

    /// <summary>
    /// Both steps run without a fade, so alpha stays at its current value and the new item appears
    /// at once.
    /// </summary>
    private void SwapUiComponent(UiItem newUiItem)
    {
        Logger.Debug("swapUiComponent {0}", newUiItem);

        HideUiComponent(false);
        ShowUiComponent(newUiItem, false);
    }

    public void ExitGame()
    {
        Game.Exit();
    }

    /// <summary>
    /// The HUD is created and added to the root once, then displayed and made inputable. The mask
    /// and clear color are also reset.
    /// </summary>
    private void ForceShowHud()
    {
        Logger.Debug("Force showing hud");
        if (_hud == null)
        {
            _hud = new Hud("hud", 0, 0, 0, 0, 0);
            AddUiComponent(_hud);
        }

        HideMaskUi();

        _hud.Display();
        _hud.Inputable = true;
    }

    public void ShowHud()
    {
        Logger.Debug("request showing hud");

        ForceShowHud();
    }

    public void HideHud()
    {
        Logger.Debug("Hiding hud");
        if (_hud != null)
        {
            _hud.Hide();
        }
    }

    public void DisplayMaskUi()
    {
        // Black at alpha 150 out of 255, roughly 59 percent opacity, over the whole window.
        MaskColor = new Color(0, 0, 0, 150);
        Mask.ColorSet(MaskColor);
    }

    /// <summary>
    /// Also resets the clear color, so a black-cleared menu background goes away with the mask.
    /// </summary>
    public void HideMaskUi()
    {
        ClearColor = Color.Transparent;
        MaskColor = Color.Transparent;
        Mask.ColorSet(MaskColor);
    }

    private bool _shaking;
    private int _shakingRemainingTime;
    private int _shakingUpdateRemainingTime;
    private int _shakingSpeed;
    private int _shakingForce;

    /// <summary>
    /// A shake starts only if time, force and speed are all positive; otherwise any shake stops and
    /// the root is re-centred. The jitter countdown is not reset here, so the first move comes when
    /// any leftover countdown runs out, which is the next Update if it is at or below zero.
    /// </summary>
    public void Shake(int time, int force, int speed)
    {
        _shaking = time > 0 && force > 0 && speed > 0;
        _shakingRemainingTime = time;
        _shakingForce = force;
        _shakingSpeed = speed;

        if (!_shaking)
        {
            _mainItem.X = 0;
            _mainItem.Y = 0;
        }
    }

    public void SetEffectCrt()
    {
        _uiEffect.SetCRTEffect();
    }

    public void SetEffectNone()
    {
        _uiEffect.SetNoEffect();
    }

    /// <summary>
    /// Null is ignored. Re-showing the front item after each addition re-adds it after the new
    /// child in the root's list, which DrawComponent draws in order.
    /// </summary>
    public void AddUiComponent(UiItem item)
    {
        if (item != null)
        {
            _mainItem.AddChildComponent(item);
            if (_frontItem != null) ShowFrontComponent(_frontItem);
        }
    }

    public void RemoveUiComponent(UiItem item)
    {
        if (item != null)
        {
            _mainItem.RemoveChildComponent(item);
        }
    }

    /// <summary>
    /// These are window frame sizes in pixels, not scaled UI units.
    /// </summary>
    public int ScreenUiHeight => DisplayManager.Instance.WindowFrame.Height;

    public int ScreenUiWidth => DisplayManager.Instance.WindowFrame.Width;

    public Hud GetHud()
    {
        return _hud;
    }

    /// <summary>
    /// Only records the request. It takes effect at the next UpdateFreeze in Update.
    /// </summary>
    public void FreezeGame(FreezeType freeze = FreezeType.FREEZE_ALL)
    {
        FreezeFlag = freeze;
    }

    public void UnfreezeGame()
    {
        FreezeFlag = FreezeType.UNFREEZE;
    }

    /// <summary>
    /// Also true while a request is pending, including UNFREEZE, until _UnfreezeGame sets
    /// NOT_FROZEN.
    /// </summary>
    public bool IsFrozen => FreezeFlag != FreezeType.NOT_FROZEN;

    public bool CurrentUiComponentInstanceOf(Type type)
    {
        // Requires an exact type match, so a subclass of type does not count.
        return _currentUiItem != null && _currentUiItem.GetType() == type;
    }

    public UiItem NextUiItem => _nextUiItem;

    private FreezeType _freezeFlag = FreezeType.NOT_FROZEN;

    private FreezeType FreezeFlag
    {
        get => _freezeFlag;
        set => _freezeFlag = value;
    }

    /// <summary>
    /// UNFREEZE and the three FREEZE values are requests that UpdateFreeze consumes. FROZEN and
    /// NOT_FROZEN are the settled states it leaves behind.
    /// </summary>
    public enum FreezeType
    {
        UNFREEZE,
        FREEZE_ALL,
        FREEZE_DIALOG,
        FREEZE_CUTSCENE,
        FROZEN,
        NOT_FROZEN
    }
}
