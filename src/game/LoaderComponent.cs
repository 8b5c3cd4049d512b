/*
 * Shows a loading screen (a logo and a growing progress bar) while content loading runs on
 * background tasks. Initialize builds a tree of LoadTask items, and Update starts queued tasks up
 * to THREAD_MAX at a time; when a task finishes, its dependent tasks are appended to the queue, so
 * a child never starts before its parent ends. Font parsing and the texture manager fill a second
 * queue of per-texture tasks, drained up to THREAD_TEXTURE_MAX at a time. When both done counters
 * reach their totals, the callback given to SetLoadingDoneAction runs once and the component
 * disables itself.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using game.ai;
using game.batch;
using game.common;
using game.component;
using game.effect;
using game.font;
using game.input;
using game.interaction;
using game.item;
using game.logger;
using game.manager;
using game.ninepatch;
using game.sound;
using game.sprite;
using game.story;
using game.text;
using game.texture;
using game.util;
using game.zone;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

#endregion

namespace game;

public class LoaderComponent : MonogameDrawableComponent
{
    /// <summary>
    /// Integer scale from DisplayManager.ComputeScale, used to enlarge the logo and the bar height.
    /// </summary>
    private int _scale;
    private Matrix _worldMatrix = Matrix.Identity;
    private Matrix _projectionMatrix = Matrix.Identity;
    private Matrix _viewMatrix = Matrix.Identity;
    /// <summary>
    /// Bar size in unscaled units; both are multiplied by _scale when the bar quad is built.
    /// </summary>
    private int quadFrontWidth = 230;
    private int quadFrontHeight = 10;
    
    
    private BaseEffect _effectLoad;
    private Batches _batchesLoad;
    private Quad _quadFrontLoad;

    private BaseEffect _effectLogo;
    private Batches _batchesLogo;
    private Quad _quadLogo;
    private Texture2D _textureLogo;

    /// <summary>
    /// Invoked once when loading completes; Update clears it before calling it.
    /// </summary>
    private Action _loadingDoneAction;
    
    /// <summary>
    /// The total is set once by CountLoadTasks over the whole task tree. The done count rises once
    /// per finished task.
    /// </summary>
    private int _actionTotalCount;
    private int _actionDoneCount;

    /// <summary>
    /// With the value 1, general load tasks run strictly one after another.
    /// </summary>
    public static int THREAD_MAX = 1;
    
    private LinkedList<LoadTask> _loadTaskList = new LinkedList<LoadTask>();
    
    private bool _textureLoadingReady;
    private bool _textureLoading;
    /// <summary>
    /// Green added to the background at full progress, so the clear colour's green goes from 0.02
    /// towards 0.42.
    /// </summary>
    private float _colorFloatMax = 0.4f;
    /// <summary>
    /// Placeholder total until the texture task replaces it with the atlas count; font parsing then
    /// adds the font count, and Update finally resets it to the texture queue length.
    /// </summary>
    private int _textureTotalCount = 54;
    private int _textureDoneCount = 0;
    private int _taskCount;
    private int _taskTextureCount;
    public static int THREAD_TEXTURE_MAX = 1;
    /// <summary>
    /// Atlases collected by the texture task, later turned into tasks at the front of
    /// _loadTexturesTaskList.
    /// </summary>
    private List<TextureAtlas> _texturesToLoad = new List<TextureAtlas>();
    private LinkedList<LoadTask> _loadTexturesTaskList = new LinkedList<LoadTask>();


    private static readonly Logger Logger = LogManager.GetLogger(typeof(LoaderComponent));

    public LoaderComponent()
    {
    }

    public override void Initialize()
    {
        // In MonoGame, the base Initialize calls LoadContent, which loads _textureLogo; the logo
        // quad below reads its size, so this call must stay first.
        base.Initialize();

        var windowWidth = GraphicsDevice.Viewport.Width;
        var windowHeight = GraphicsDevice.Viewport.Height;
        // Pixel-unit projection with the origin at the bottom left and y pointing up.
        _projectionMatrix = Matrix.CreateOrthographicOffCenter(0f, windowWidth, 0f, windowHeight, 0, 100000);

        _viewMatrix = Matrix.CreateLookAt(Vector3.UnitZ, -Vector3.UnitZ, Vector3.UnitY);

        // ** LOAD **//

        _scale = DisplayManager.ComputeScale(windowWidth, windowHeight);

        _batchesLogo = new Batches("LoaderComponent_Logo", 1, 512, false);
        _batchesLogo.Id = "logo";
        _batchesLogo.GetTextureFunc = _ => _textureLogo;
        _quadLogo = new Quad(0, 0, -10, _textureLogo.Width, _textureLogo.Height, null, Color.White);
        _quadLogo.Scale = _scale;
        // Centering is computed in logo units. For example, a 1920-pixel-wide window at scale 2 is
        // 960 units, so a 400-unit logo gets X = (960 - 400) / 2 = 280.
        _quadLogo.X = (windowWidth / _scale - _textureLogo.Width) / 2;
        _quadLogo.Y = (windowHeight / _scale - _textureLogo.Height) / 2;
        _quadLogo.ComputeVerticesPosition();

        // Ugly fix : bottom left of screen is 0,1 instead of 0,0 for some reason
        _quadLogo.Vertex1TextureCoordinates = new Vector2(0f, 1f);
        _quadLogo.Vertex2TextureCoordinates = new Vector2(1f, 1f);
        _quadLogo.Vertex3TextureCoordinates = new Vector2(0f, 0f);
        _quadLogo.Vertex4TextureCoordinates = new Vector2(1f, 0f);

        _batchesLoad = new Batches("LoaderComponent_Load", 1, 512, false);
        _batchesLoad.Id = "Load";
        // The bar uses flat vertex colours, with no texture.
        _batchesLoad.SetNoTexture();
        // Draw overwrites this quad's X, Y and Width every frame, so only its height lasts from
        // here.
        _quadFrontLoad = new Quad((windowWidth - quadFrontWidth * _scale) / 2, _quadLogo.Y + quadFrontHeight * _scale,
            -10, quadFrontWidth * _scale, quadFrontHeight * _scale, null, Color.Green);
        _quadFrontLoad.ComputeVerticesPosition();

        // Root task: loads the texture manager and collects the non-manual atlases. Its four
        // dependents are queued only after it finishes.
        var textureLoadTask = new LoadTask("Texture Load Task", () =>
        {
            TextureManager.Instance.ContentManager = Game.Content;
            TextureManager.Instance.LoadContent();
            _texturesToLoad.AddRange(TextureManager.Instance.TextureAtlases.Where(atlas => !atlas.Manual).ToList());
            _textureTotalCount = _texturesToLoad.Count;
        });

        _loadTaskList.AddLast(textureLoadTask);

        // Parses each font now but defers its texture into the texture queue. It then sets
        // _textureLoadingReady, which holds back atlas loading until the font tasks are queued.
        textureLoadTask.DependentTasks.Add(new LoadTask("Bitmap fonts parsing", () =>
        {
            var fontList = BitmapFontsManager.Instance.GetFontList();
            _textureTotalCount += fontList.Length;
            foreach (var font in fontList)
            {
                var data = BitmapFontsManager.Instance.LoadFontContent(Game.Content, font);
                _loadTexturesTaskList.AddLast(new LoadTask("Bitmap fonts texture load", () =>
                {
                    var path = System.IO.Path.Combine("fonts", "_" + font);
                    Logger.Info($"adding font texture to load : {path}");
                    data.Atlas.Texture = TextureManager.Instance.LoadTexture(path); 
                }));
            }
            _textureLoadingReady = true;
        }));

        textureLoadTask.DependentTasks.Add(new LoadTask("Zones load content", ()=>{ ZoneManager.Instance.LoadContent(Game.Content); }));

        // Items parsing is nested under the texture pack task, so it runs only after texture packs
        // are loaded.
        var textureManagerIndependentTasks = new LoadTask("Texture Pack load content", () =>
            TexturePackManager.Instance.LoadContent(Game.Content));
        textureManagerIndependentTasks.DependentTasks.Add(new LoadTask("Items parsing", () => ItemManager.Instance.ParseItems()));
        textureLoadTask.DependentTasks.Add(textureManagerIndependentTasks);
        var ninepatchTask = new LoadTask("Ninepatch parsing", () => NinepatchManager.Instance.ParseNinepatches());
        ninepatchTask.DependentTasks.Add(new LoadTask("Ninepatch load ninepatchs", () => NinepatchManager.Instance.LoadAllNinepatches()));
        textureLoadTask.DependentTasks.Add(ninepatchTask);
        // These four tasks do not depend on textures and are queued right behind the texture task.
        _loadTaskList.AddLast(new LoadTask("Sound Music load content", () => { SoundMusicComponent.Instance.LoadContent(Game.Content); }));
        _loadTaskList.AddLast(new LoadTask("Story parsing", () => { StoryManager.Instance.ParseStories(); }));
        _loadTaskList.AddLast(new LoadTask("Global Macros parsing", () => { InteractionMacro.ParseGlobalMacros(); }));
        _loadTaskList.AddLast(new LoadTask("Text bundles init", () => { TextManager.Instance.InitBundles(); }));

        // For the tree above this counts 11 actions: 5 top-level tasks, 4 children of the texture
        // task, and 1 child each under texture packs and ninepatch parsing.
        CountLoadTasks(_loadTaskList);

        Logger.Debug("Counted {0} actions to perform", _actionTotalCount);
    }

    /// <summary>
    /// Depth-first walk; each task with a non-null Action adds one, however deep it sits.
    /// </summary>
    private void CountLoadTasks(IEnumerable<LoadTask> loadTasks)
    {
        foreach (var loadTask in loadTasks)
        {
            if (loadTask.Action != null)
            {
                _actionTotalCount++;
            }

            CountLoadTasks(loadTask.DependentTasks);
        }
    }

    protected override void LoadContent()
    {
        base.LoadContent();
        _effectLoad = new BaseEffect("effect1",
            Game.Content.Load<Effect>($"{EffectManager.BasePath}/LoadEffect"));
        _effectLogo = new BaseEffect("effect2",
            Game.Content.Load<Effect>($"{EffectManager.BasePath}/LoadEffect2"));
        _textureLogo = Game.Content.Load<Texture2D>($"{SettingsGlobal.ContentDirectory}/atlas/loading{RandomUtil.Random(2)}");
        
        MouseManager.Instance.LoadCursors();
    }

    public override void Update(GameTime gameTime)
    {
        base.Update(gameTime);

        // At most one new task starts per frame, even if THREAD_MAX is raised.
        if (_taskCount < THREAD_MAX && _loadTaskList.Count > 0)
        {
            _taskCount++;
            Logger.Debug("Adding new task {0}/{1}", _taskCount, THREAD_MAX);
            var loadTask = _loadTaskList.First.Value;
            _loadTaskList.RemoveFirst();
            // Runs on the thread pool. A thrown exception is logged and the task still counts as
            // done, so a failed step cannot stall the completion check.
            new Task(() =>
            {
                if (loadTask.Action != null)
                {
                    Logger.Debug("Invoking load task : {0}", loadTask.Name);
                    try
                    {
                        loadTask.Action.Invoke();
                    }
                    catch (Exception e)
                    {
                        Logger.Info("Load task {0} failed : {1}", loadTask.Name, e);
                    }
                }

                _actionDoneCount++;
                Logger.Debug("Task done adding {0} dependent tasks", loadTask.DependentTasks.Count);
                // Children go to the end of the queue. For example, font parsing runs after Text
                // bundles init, because that was already queued when the texture task finished.
                foreach (var dependentTask in loadTask.DependentTasks)
                {
                    _loadTaskList.AddLast(dependentTask);
                }

                // The slot is released only after the children are queued, so the next Update
                // already sees them.
                _taskCount--;
            }).Start();
        }

        // Runs once, when the atlases are known and the font tasks are queued. Atlas tasks are
        // pushed to the front, ahead of the font tasks, and the total becomes the whole queue
        // length: 50 atlases and 5 fonts give 55.
        if (_texturesToLoad.Count > 0 && _textureLoadingReady && !_textureLoading)
        {
            _textureLoading = true;
            Logger.Debug("Loading {0} textures", _textureTotalCount);
            _texturesToLoad.ForEach(atlas => _loadTexturesTaskList.AddFirst(new LoadTask("Textures loading",
                () => { TextureManager.Instance.LoadTexture(atlas); })));
            Logger.Info("Total Loading {0} tasks", _loadTexturesTaskList.Count);
            _textureTotalCount = _loadTexturesTaskList.Count;
        }

        // Uses the same one-start-per-frame pattern as the general queue, with its own slot
        // counter.
        if (_textureLoading && _taskTextureCount < THREAD_TEXTURE_MAX && _loadTexturesTaskList.Count > 0)
        {
            _taskTextureCount++;
            Logger.Debug("Adding new texture task {0}/{1}", _taskTextureCount, THREAD_TEXTURE_MAX);
            var loadTask = _loadTexturesTaskList.First.Value;
            _loadTexturesTaskList.RemoveFirst();
            new Task(() =>
            {
                if (loadTask.Action != null)
                {
                    Logger.Info("Invoking load task : {0}", loadTask.Name);
                    try
                    {
                        loadTask.Action.Invoke();
                    }
                    catch (Exception e)
                    {
                        Logger.Info("Load task {0} failed : {1}", loadTask.Name, e);
                    }
                }

                // Counted even when loading fails, so the done count can still reach the total.
                _textureDoneCount++;
                Logger.Info("Texture loaded {0}/{1}", _textureDoneCount, _textureTotalCount);
                _taskTextureCount--;
            }).Start();
        }

        // Completion needs both counters at their totals and a callback still set. Because the
        // callback is set to null after it runs, this branch runs at most once.
        if (_textureDoneCount == _textureTotalCount && _actionDoneCount == _actionTotalCount &&
            _loadingDoneAction != null)
        {
            Logger.Info("Finished loading, invoking start action");
            // The callback is cleared before it is invoked; Game.LoadingDone, for example, removes
            // this component from the game's components.
            var action = _loadingDoneAction;
            _loadingDoneAction = null;
            action.Invoke();
            Enabled = false;
            Visible = false;
            return;
        }

        // The logo batch is rebuilt here each frame and drawn in Draw.
        _batchesLogo.Clear();
        _batchesLogo.AddQuad(_quadLogo);
        _batchesLogo.Finish();
    }

    public override void Draw(GameTime gameTime)
    {
        base.Draw(gameTime);

        // The +1 keeps the bar from starting empty. With 11 actions and the placeholder 54
        // textures, the first frame gives 1/65, about 0.015.
        var percent = (float)(_actionDoneCount + _textureDoneCount + 1) / (_actionTotalCount + _textureTotalCount);

        // The background brightens towards green as percent grows.
        GraphicsDevice.Clear(new Color(0.02f, 0.02f + _colorFloatMax * percent, 0.02f));

        GraphicsDevice.DepthStencilState = DepthStencilState.None;
        GraphicsDevice.BlendState = BlendState.AlphaBlend;
        GraphicsDevice.SamplerStates[0] = SamplerState.PointClamp;

        _effectLoad.WorldMatrix = _worldMatrix;
        _effectLoad.ProjectionMatrix = _projectionMatrix;
        _effectLoad.ViewMatrix = _viewMatrix;
        _effectLoad.ViewportWidth = GraphicsDevice.Viewport.Width;
        _effectLoad.ViewportHeight = GraphicsDevice.Viewport.Height;

        _batchesLoad.Clear();
        // Bar width is the viewport width scaled by progress.
        var width = GraphicsDevice.Viewport.Width * percent;
        _quadFrontLoad.Width = width;
        // A red copy is drawn 2 × scale pixels to the right, then the green bar at x 0 covers it,
        // leaving a thin red edge at the bar's leading end.
        _quadFrontLoad.X = _scale * 2;
        _quadFrontLoad.Y = 0;
        _quadFrontLoad.SetVerticesColor(new Color(255, 0, 0));
        _quadFrontLoad.ComputeVerticesPosition();
        _quadFrontLoad.ComputeTextureCoordinates();
        _batchesLoad.AddQuad(_quadFrontLoad);
        _quadFrontLoad.X = 0;
        _quadFrontLoad.ComputeVerticesPosition();
        _quadFrontLoad.SetVerticesColor(new Color(127, 255, 0));
        _batchesLoad.AddQuad(_quadFrontLoad);
        _batchesLoad.Draw(GraphicsDevice, _effectLoad);

        
        _effectLogo.WorldMatrix = _worldMatrix;
        _effectLogo.ProjectionMatrix = _projectionMatrix;
        _effectLogo.ViewMatrix = _viewMatrix;
        _effectLogo.ViewportWidth = GraphicsDevice.Viewport.Width;
        _effectLogo.ViewportHeight = GraphicsDevice.Viewport.Height;
        _batchesLogo.Draw(GraphicsDevice, _effectLogo);
    }

    public override void Reset()
    {
    }

    public void SetLoadingDoneAction(Action action)
    {
        _loadingDoneAction = action;
    }
}

/// <summary>
/// A named action with child tasks that are queued after it finishes. A null Action is skipped when
/// the task runs and is not counted by CountLoadTasks.
/// </summary>
public class LoadTask
{
    public string Name;
    public Action Action;
    public List<LoadTask> DependentTasks = new List<LoadTask>();

    public LoadTask(string name, Action action)
    {
        Name = name;
        Action = action;
    }
}
