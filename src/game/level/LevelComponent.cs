using System;
using game.action;
using game.ai;
using game.camera;
using game.common;
using game.component;
using game.actor;
using game.interaction.evnt;
using game.persistence;
using game.sound;
using game.input;
using game.light;
using game.story;
using game.manager;
using game.logger;
using game.interaction.evnt.map;
using game.timer;
using game.ui;
using game.util;
using game.item;
using Microsoft.Xna.Framework;

namespace game.level
{
    public class LevelComponent : MonogameComponent
    {
        private static readonly Logger Logger = LogManager.GetLogger(typeof(LevelComponent));

        private static readonly Lazy<LevelComponent> Lazy = new Lazy<LevelComponent>(() => new LevelComponent());

        public static LevelComponent Instance
        {
            get { return Lazy.Value; }
        }


        private Map _currentMap; // loaded from maps

        private Boolean _readyToLoadNextLevel = true; // only true when fade is finished

        private String _nextLevelId;
        private int _nextLevelHeroX;
        private int _nextLevelHeroY;
        private int _nextLevelHeroOffsetX;
        private int _nextLevelHeroOffsetY;
        private Boolean _nextLevelUseFadeOnLoad;
        private bool _nextLevelUseFadeAfterLoad;

        private ICallbackListener _fadeOutListener;
        private ICallbackListener _fadeInListener;

        long _levelLoadTime = 0;

        private LevelComponent()
        {
        }

        public override void Reset()
        {
            ResetCurrentMap();
        }

        public override void Update(GameTime gameTime)
        {
            if (_currentMap != null)
            {
                _currentMap.Update(GameTimer.ElapsedMilliseconds);
            }

            if (_nextLevelId != null)
            {
                if (_readyToLoadNextLevel)
                {
                    // save next level id
                    var nextLevelTmp = _nextLevelId;

                    // reset next level id for next time
                    _nextLevelId = null;

                    // load level
                    LoadLevel(nextLevelTmp, _nextLevelHeroX, _nextLevelHeroY,
                        _nextLevelHeroOffsetX, _nextLevelHeroOffsetY, _nextLevelUseFadeOnLoad, _nextLevelUseFadeAfterLoad);
                    
                    // reset to default for LoadLevel() calls without extra params
                    _nextLevelUseFadeOnLoad = true;
                    _nextLevelUseFadeAfterLoad = true;
                }
                else
                {
                    Logger.Debug("Not yet ready to load ... wait");
                }
            }

            if (global::game.Game.DrawDebug && _currentMap != null)
            {
                for (var i = 0; i < _currentMap.Zones.Count; i++)
                {
                    _currentMap.Zones[i].VisualDebug(0, 0);
                }
            }
        }
        
        private void FadeToLoad(string levelId, int heroX, int heroY, int heroOffsetX, int heroOffsetY, bool fadeAfterLoad , bool useEndLogic, int time = 500)
        {
            // this built callback to achieve load level after fadeIn
            Action loadLevelAfterFadeIn = () =>
            {
                // remove fadein listener
                ScreenFaderComponent.Instance.RemoveFadeListener(_fadeInListener);

                // reset blend quad to prevent blendFx alpha interference
                BlendComponent.Instance.ResetBlendQuad();

                // load new level
                _LoadLevel(levelId, heroX, heroY, heroOffsetX, heroOffsetY, fadeAfterLoad , useEndLogic);
            };

            if (time > 0)
            {
                Logger.Debug("Fade to load : Request start fadein for {0}", time);

                // build fadein listener
                var fadeInListener = new CallbackListenerImpl(null, null, null, null, null, null);
                _fadeInListener = fadeInListener;
                fadeInListener.Set(null, null, null, null, loadLevelAfterFadeIn, null);

                // add listener
                ScreenFaderComponent.Instance.AddFadeListener(_fadeInListener);

                // start fade
                ScreenFaderComponent.Instance.StartFadeIn(time);
            }
            else
            {
                Logger.Debug("Fade to load : no fade - loading now");
                loadLevelAfterFadeIn();
            }
        }

        private void FadeAfterLoad(System.Action callbackOnFinish, int time = 500)
        {
            Action processLevelAfterFadeOut = () =>
            {
                // remove fadeout listener
                ScreenFaderComponent.Instance.RemoveFadeListener(_fadeOutListener);

                if (callbackOnFinish != null)
                {
                    callbackOnFinish();
                }

                _readyToLoadNextLevel = true;
                CommonGame.TimeFactorAllowed = true;
            };

            if (time > 0)
            {
                Logger.Debug("Fade after load : Request start fadeout for {0}", time);

                // build fadeout listener
                var fadeOutListener = new CallbackListenerImpl(null, null, null, null, null, null);
                _fadeOutListener = fadeOutListener;
                fadeOutListener.Set(null, null, null, null, processLevelAfterFadeOut, null);

                // add listener
                ScreenFaderComponent.Instance.AddFadeListener(_fadeOutListener);

                // start fade
                ScreenFaderComponent.Instance.StartFadeOut(time);
            }
            else
            {
                Logger.Debug("Fade after load : no fade - queuing action");
                CommonGame.QueueAction(processLevelAfterFadeOut);
            }
        }

        public void ChangeLevelOnNextUpdate(String levelId, int heroX, int heroY, int offX, int offY, Boolean useFadeOnLoad, Boolean useFadeAfterLoad)
        {
            _nextLevelId = levelId;
            _nextLevelHeroX = heroX;
            _nextLevelHeroY = heroY;
            _nextLevelHeroOffsetX = offX;
            _nextLevelHeroOffsetY = offY;
            _nextLevelUseFadeOnLoad = useFadeOnLoad;
            _nextLevelUseFadeAfterLoad = useFadeAfterLoad;
        }
        public void LoadLevel(string levelId, int heroX, int heroY, int heroOffsetX, int heroOffsetY, bool fadeToLoad = true, bool fadeAfterLoad = true, bool useEndLogic = true)
        {
#if DEBUG
            _levelLoadTime = PerfChrono.ElapsedMilliseconds;
#endif//DEBUG

            _readyToLoadNextLevel = false;

            // disable time factor to hide speed
            CommonGame.TimeFactorAllowed = false;

            //prevent hero sound playing
            var heroActor = InteractivesComponent.Instance.GetHero(false);
            if (heroActor != null)
            {
                if (heroActor.ActorStateMachine != null)
                {
                    Logger.Debug("Stopping hero sound");
                    heroActor.ActorStateMachine.StopWalkingSound();
                }
            }

            //prevent input, interactive solving, and ui handling during load process
            InteractivesComponent.Instance.Enabled = false;
            InputComponent.Instance.Enabled = false;
            InputComponent.Instance.FreezeInputForDialog(true); // in case loading from dialog scripting

            FadeToLoad(levelId, heroX, heroY, heroOffsetX, heroOffsetY, fadeAfterLoad , useEndLogic, fadeToLoad ? 500 : 0);
        }

        private void _LoadLevel(string levelId, int heroX, int heroY, int heroOffsetX, int heroOffsetY, Boolean fadeAfterLoad , Boolean isExitingPreviousMap)
        {
            Logger.Debug("loading level " + levelId);

            try
            {
                void reset()
                {
                    //freeze clockwork
                    Logger.Debug("stopping clockwork");

                    TimerComponent.Instance.Enabled = false;
                    InputComponent.Instance.Enabled = false;
                    UiComponent.Instance.Enabled = false;
                    BloodBorderComponent.Instance.Enabled = false;
                    BlendComponent.Instance.Enabled = false; // block eye fx backup before loading new level
                    LightComponent.Instance.Enabled = false;
                    SceneComponent.Instance.Enabled = false;
                    TileLayerComponent.Instance.Enabled = false;
                    global::game.camera.Camera.Get().Enabled = false;
                    InteractivesComponent.Instance.Enabled = false;
                    PathFinderComponent.Instance.Enabled = false;

                    SoundMusicComponent.Instance.StopAllSounds();
                    SoundMusicComponent.Instance.ClearPreventSounds();

                    if (global::game.Game.Debug)
                    {
                        VisualDebugComponent.Instance.Enabled = false;
                    }

                    // clean hiding spot from old images
                    Logger.Debug("cleaning dust under furniture");
                    LightComponent.Instance.ClearLights();

                    // reset timer to manage new callback , other reset will be done next
                    TimerComponent.Instance.Reset();

                    // reset blend / scene fx to prevent black screen in next level
                    BlendComponent.Instance.ResetAllEffects();
                    SceneComponent.Instance.ResetAllEffects();
                    BloodBorderComponent.Instance.Reset();

                    // reset pathFinder images
                    PathFinderComponent.Instance.Reset();

                    // reset ui
                    UiComponent.Instance.Reset();

                    // reset hero
                    if (InteractivesComponent.Instance.GetHero(true) != null)
                    {
                        InteractivesComponent.Instance.GetHero(true).Reset();
                    }
                }

                reset();

                // save if no map was loaded before
                var noPreviousMap = (_currentMap == null);

                // current map clean
                if (_currentMap != null && isExitingPreviousMap)
                {
                    Logger.Debug("calling map exit logic + actor persistence");

                    // call exit script
                    _currentMap.Exit();

                    // persist actors states, before parsing the new map
                    // the parser object will be destructed
                    PersistenceManager.Instance.ActorPersistenceManager.SaveActors();
                }

                Logger.Debug("parsing level");

                _currentMap = ParseLevel(levelId);

                Logger.Debug("init level");

                // create electrons using map data
                SectorsManager.Instance.ResetSectors(); // reset sectors before creating new elements

                // init tiles
                TileLayerComponent.Instance.InitTileGrids();

                InteractivesComponent.Instance.InitInteractives();

                InteractivesComponent.Instance.InitHero(heroX, heroY, heroOffsetX, heroOffsetY);

                Logger.Debug("restoring actor states");
                foreach (var actor in PersistenceManager.Instance.ActorPersistenceManager.RestoreActors(noPreviousMap))
                {
                    if ( actor.Zones != null )
                        actor.Zones.UpdateCoordinates();

                    // update quad position
                    actor.UpdateQuadPosition();

                    // update quad texture
                    actor.UpdateQuadTexture();

                    actor.AfterRestore();
                }

                _currentMap.Init();

                SectorsManager.Instance.InitMapSectors();
                SectorsManager.Instance.InitInteractiveSectors();

                Logger.Debug("lighting");

                // set global lighting values
                if (!_currentMap.GlobalLightOn)
                {
                    _currentMap.GlobalLightColor = Color.White;
                    _currentMap.GlobalLightOn = true;
                }

                LightComponent.Instance.AmbientLightColor = _currentMap.GlobalLightColor;
                LightComponent.Instance.AmbientLight.On = _currentMap.GlobalLightOn;
                LightComponent.Instance.InitLights();
                TileLayerComponent.Instance.BackgroundColor = _currentMap.BackgroundColor;

                Logger.Debug("preparing cam");

                // config and set camera on hero
                var cam = global::game.camera.Camera.Get();

                if (cam != null) // in case of death
                {
                    cam.Init();
                    cam.SetBoundaries(_currentMap.CameraBoundaries);
                    cam.TrackedSprite = InteractivesComponent.Instance.GetHero(true);
                    cam.CenterOnSprite();
                }

                // update ui
                if (UiComponent.Instance.GetHud() != null)
                {
                    UiComponent.Instance.GetHud().UpdateItemHud();
                }

                // execute the GC
                MemUtil.Collect(false);

                //unfreeze clockwork
                Logger.Debug("restarting clockwork");

                TileLayerComponent.Instance.Enabled = true;

                InteractivesComponent.Instance.FreezeFoeFlag = false;
                InteractivesComponent.Instance.Enabled = true;
                BloodBorderComponent.Instance.Enabled = true;
                SceneComponent.Instance.Enabled = true;
                BlendComponent.Instance.Enabled = true; // reenable eye fx backup
                LightComponent.Instance.Enabled = true;
                UiComponent.Instance.Enabled = true;
                global::game.camera.Camera.Get().Enabled = true;
                InputComponent.Instance.Enabled = true;
                InputComponent.Instance.HandleActionUi = true;
                TimerComponent.Instance.Enabled = true;

                SoundMusicComponent.Instance.PlaySounds = true;
                SoundMusicComponent.Instance.PlayMusic = true;
                SoundMusicComponent.Instance.PlayAmbients = true;

                // to wait screen fading before quad position set by cam objects
                TimerComponent.Instance.AddTimedCallback(10, () => { PathFinderComponent.Instance.Enabled = true; });

                if (_currentMap != null)
                {
                    try
                    {
                        // debug - inform
                        Logger.Debug("Looking for stories on before start event");

                        var be = StoryManager.Instance.WaitingBeforeStartEvent;
                        if (be != null)
                        {
                            be.Resolve(InteractivesComponent.Instance.GetHeroInteractive().Actor, null);
                        }
                        else
                        {
                            Logger.Debug("No stories on before start event");
                        }

                        // weak whats supposed to happen when a level is reloaded / new game
                        Logger.Debug("Launching map OnBeforeStart");
                        _currentMap.OnBeforeStart(InteractivesComponent.Instance.GetHeroInteractive().Actor);
                    }
                    catch (Exception e)
                    {
                        Logger.Warn(e, "Error while calling onBeforeStart event");
                    }
                }

                Action startOnStartAction = () =>
                {
                    // unfreeze input after dialog done
                    InputComponent.Instance.FreezeInputForDialog(false);

                    if (_currentMap != null)
                    {
                        try
                        {
                            // check if hero is dead before triggering starting event
                            if (InteractivesComponent.Instance.GetHero(true).Health <= 0)
                            {
                                Logger.Debug("The hero should be dead , forcing");
                                InteractivesComponent.Instance.GetHero(true).Kill(null, true);
                            }

                            // debug - inform
                            Logger.Debug("Looking for stories start event");

                            var es = StoryManager.Instance.WaitingStartEvent;
                            if (es != null)
                            {
                                es.Resolve(InteractivesComponent.Instance.GetHeroInteractive().Actor, null);
                            }
                            else
                            {
                                Logger.Debug("No stories start event");
                            }

                            // weak whats supposed to happen when a level is reloaded / new game
                            Logger.Debug("Launching map OnStart");
                            _currentMap.OnStart(InteractivesComponent.Instance.GetHero(true));
                        }
                        catch (Exception e)
                        {
                            Logger.Warn(e, "Error while calling onStart event");
                        }
                    }
                };

                // fade	
                FadeAfterLoad(startOnStartAction, fadeAfterLoad ? 500 : 0);

                // reactive debug elements
                if (global::game.Game.Debug)
                {
                    VisualDebugComponent.Instance.Enabled = true;
                }
            }
            catch (Exception e)
            {
                Logger.Error(e, "Error while loading level");

                // give control back so another level can be requested
                InputComponent.Instance.FreezeInputForDialog(false);
                InputComponent.Instance.Enabled = true;
                UiComponent.Instance.Enabled = true;
                TimerComponent.Instance.Enabled = true;
                FadeAfterLoad(null, fadeAfterLoad ? 500 : 0);
            }

            Logger.Info("Done loading level {0} - map events will be resolved", levelId);
        }

        /// <summary>
        /// Take a levelId as a parameter and parse the corresponding level
        /// </summary>
        /// <param name="levelName">Level identier</param>
        /// <returns>The created object Map containing all the level data</returns>
        public Map ParseLevel(string levelName)
        {
            var levelParser = new LevelParser(levelName);
            return levelParser.Parse();
        }

        public Map CurrentMap
        {
            get { return _currentMap; }
        }

        public Map ResetCurrentMap()
        {
            return _currentMap = null;
        }
    }
}
