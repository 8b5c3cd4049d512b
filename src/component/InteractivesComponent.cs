/*
 * Singleton component that holds the interactive objects of the loaded map, the hero among them,
 * and runs their per-frame update, initialisation and spatial queries. Objects usually enter
 * through AddInteractive, which stores them, initialises their actor and registers them with
 * SectorsManager; SetInteractives followed by InitInteractives is the bulk path. The hero is
 * created lazily by GetHero and placed on its own tile grids by InitHero. Collision, activation
 * and line-of-sight queries all start from FilterCollidingOccupiedZoneOfActor, which asks
 * SectorsManager for candidate zones, then filter them by enabled state, layer, visibility or
 * solidity before an exact Zones.Intersect or ContainsPoint test. FreezeFoeFlag is shared state
 * read by Update to skip foes.
 */
using System;
using System.Collections.Generic;
using game.actor;
using game.interactive;
using game.common;
using game.interaction;
using game.interaction.action.advanced;
using game.interaction.behaviour;
using game.interaction.evnt;
using game.interaction.evnt.tile;
using game.item;
using game.item.equip;
using game.logger;
using game.pool;
using game.timer;
using game.tile;
using game.zone;
using game.manager;
using game.sound;
using Microsoft.Xna.Framework;
using game.util;
using System.Linq;

namespace game.component
{
    /// <summary>
    /// Contain interactive objects with the hero.
    /// </summary>
    public class InteractivesComponent : MonogameComponent
    {
        /// <summary>
        /// Id in interaction trigger for performing action on interative with itself.
        /// </summary>
        public const String Dummy = "dummy";
        private static readonly Logger Logger = LogManager.GetLogger(typeof(InteractivesComponent));

        public static readonly Actor DummyTileActor = new Actor("dummy", 0, 0, 0);
        /// <summary>
        /// Returned by the blocking queries when a colliding zone has no parent actor, so callers
        /// get a non-null entry for a map zone; its actor is built from a name and three zeros.
        /// </summary>
        public static readonly InteractiveObject DummyTileInteractive = new InteractiveObject(DummyTileActor);

        /// <summary>
        /// Every added interactive, hero included; Update walks it each frame and InitInteractives
        /// rebuilds the id map from it.
        /// </summary>
        private readonly List<InteractiveObject> _interactiveList;

        // for interactive having goto action
        private readonly List<LabelAction> _gotoLabels;

        // keep track of interaction file loaded
        private readonly List<InteractionGroup> _groups;

        // only contain pnj and cameras interactives
        private readonly Dictionary<String, InteractiveObject> _interactiveMap;

        /// <summary>
        /// The single instance is built on first access to Instance; Lazy's default mode lets only
        /// one thread run the constructor.
        /// </summary>
        private static readonly Lazy<InteractivesComponent> Lazy = new(() => new InteractivesComponent());

        /// <summary>
        /// Probe zones holding one TileZone each, borrowed by IsLineClearBetweenActors to test one
        /// tile of the line at a time.
        /// </summary>
        private readonly PoolA<Zones> _tmpTileZonesPool;
        private readonly PoolA<List<Zones>> _tmpZonesListPool;

        public static InteractivesComponent Instance => Lazy.Value;

        private InteractivesComponent()
        {
            _interactiveList = new List<InteractiveObject>();
            _gotoLabels = new List<LabelAction>();
            _groups = new List<InteractionGroup>();
            _interactiveMap = new Dictionary<String, InteractiveObject>();

            // Scratch lists for the query methods; the reset delegate clears a list so a reused
            // one holds no zones from an earlier query.
            _tmpZonesListPool = PoolManager.Instance.GetPoolA("InteractivesComponent_TmpZoneList", 64,
                new PoolObjectBuilderImpl<List<Zones>>(() => new List<Zones>(), list =>
                {
                    list.Clear();
                    return list;
                }));
            // The reset delegate moves a probe back to base 0,0; IsLineClearBetweenActors sets
            // BaseX and BaseY itself before using one.
            _tmpTileZonesPool = PoolManager.Instance.GetPoolA("InteractivesComponent_TmpZones", 64,
                new PoolObjectBuilderImpl<Zones>(
                    () => new Zones() { new TileZone() },
                    (zones) =>
                    {
                        zones.BaseX = 0;
                        zones.BaseY = 0;
                        return zones;
                    }));
        }

        /// <summary>
        /// Actors get the game timer's milliseconds, not the MonoGame gameTime argument. The
        /// indexed loop rereads Count each pass, so an interactive appended during an actor update
        /// is visited in the same frame instead of making an enumerator throw.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            int gameTimeMilli = GameTimer.ElapsedMilliseconds;
            for (int it = 0; it < _interactiveList.Count; it++)
            {
                InteractiveObject entry = _interactiveList[it];
                // While FreezeFoeFlag is set, foe actors are skipped and so do not move or
                // animate.
                if (!_freezeFoeFlag || !entry.Actor.IsFoe())
                {
                    entry.Actor.Update(gameTimeMilli);
                }
            }

            // Sector zones are refreshed once, after every actor has moved, so queries in the next
            // frame see this frame's positions.
            SectorsManager.Instance.UpdateInteractiveZones();
        }

        /// <summary>
        /// Dropping _hero makes the next GetHero build a fresh hero. Goto labels, groups and
        /// FreezeFoeFlag are left as they were.
        /// </summary>
        public override void Reset()
        {
            _interactiveMap.Clear();

            _interactiveList.Clear();

            _hero = null;
        }

        /// <summary>
        /// SetInteractives only fills the list, so this is what initialises those objects. The hero
        /// is skipped here; InitHero puts it into the map.
        /// </summary>
        public void InitInteractives()
        {
            _interactiveMap.Clear();
            foreach (InteractiveObject interactive in _interactiveList)
            {
                if (interactive.Actor is Hero) continue;
                InitInteractive(interactive);
            }
        }

        /// <summary>
        /// The order matters: zones and the texture pack must exist before the state machine,
        /// behaviour and position fix, and init events run only once the actor is fully set up.
        /// AddInteractive calls this for every new object.
        /// </summary>
        public void InitInteractive(InteractiveObject interactive)
        {
            Logger.Debug("Init Interactive {0}", interactive.Id);
            // Indexed by Id, so a second interactive with the same Id replaces the first in the
            // map while both stay in the list.
            _interactiveMap[interactive.Id] = interactive;
            Actor actor = interactive.Actor;
            actor.InitFxs();

            actor.ResetStopAnimation();
            actor.Loop = true;

            // Characters never start animated; other types animate only when Animated is set, and
            // AnimationFinished is always its inverse.
            if (ActorType.CHARACTER == interactive.Type)
            {
                Logger.Trace("Init Interactive {0} : not animated", interactive.Id);
                actor.Animate = false;
                actor.AnimationFinished = true;
            }
            else
            {
                Logger.Trace("Init Interactive {0} : {1} animated", interactive.Id,
                    interactive.Animated ? "" : "not");
                actor.Animate = interactive.Animated;
                actor.AnimationFinished = !interactive.Animated;
                if (interactive.Animated)
                {
                    String textureName = actor.Texture.Name;
                }
            }

            // Draw order is computed from the actor's state before zones are built.
            actor.UpdateZOrdering();

            actor.InitZones();
            // Occupied tiles are computed with no tile offset, matching the actor's current
            // position.
            actor.Zones.ComputeOccupiedTilesCoordinates(0, 0);

            // Characters with Id "hero" skip texture packs and behaviours here; InitHero does the
            // hero's own setup.
            if (ActorType.CHARACTER == interactive.Type && "hero" != interactive.Id)
            {
                Logger.Debug("Init Interactive {0} : textures", interactive.Id);
                actor.InitTexturePack();
            }

            actor.InitStateMachine();

            if (ActorType.CHARACTER == interactive.Type && "hero" != interactive.Id)
            {
                Logger.Debug("Init Interactive {0} : behaviour", interactive.Id);
                try
                {
                    // Only the first interaction of the behaviours group becomes the actor's
                    // behaviour. A failed cast of the interactive, actor or interaction lands in
                    // the catch below, which logs and leaves the behaviour unset.
                    var ic = ((InteractiveCharacter)interactive).Behaviours;
                    if (ic != null && ic.Interactions != null && ic.Interactions.Count > 0)
                    {
                        ((Being)actor).Behaviour = (Behaviour)ic.Interactions[0];
                    }
                }
                catch (Exception)
                {
                    Logger.Debug("Error while trying to set behaviour for {0}", interactive.Id);
                }
            }

            try
            {
                if (actor.TexturePack != null)
                {
                    // Offsets come from the texture pack for the current orientation; for example
                    // offsets [16, 48] move the actor by (-16, -48). If the lookup throws, the
                    // catch logs a warning and the position stays unchanged.
                    int[] orientationOffsets = actor.TexturePack.OrientationOffsets[actor.CurrentOrientation];
                    // offset so that base of the quad in the center of the tile
                    actor.AddPosition(-orientationOffsets[0], -orientationOffsets[1]);
                }
            }
            catch (Exception e)
            {
                Logger.Warn(e, "Error while trying to fix actor position");
            }

            // OnInit interactions fire once, right away, with no second actor. OnJavaEvent
            // interactions with a test become timed callbacks, built from the test's Timer and -1,
            // that re-run the test.
            foreach (var interaction in interactive.Events.Interactions)
            {
                if (interaction is OnInit)
                {
                    interaction.Resolve(actor, null);
                }
                else if (interaction is OnJavaEvent)
                {
                    var ev = (OnJavaEvent)interaction;
                    var jTest = ev.JavaEventTest;
                    if (jTest != null)
                    {
                        var callback = new TimedCallbackImpl(jTest.Timer, -1);
                        // The lambda captures callback so it can mark itself done: only after a
                        // successful test whose Repeat is false; a repeating test is never marked
                        // done here.
                        callback.Action = () =>
                        {
                            if (jTest.Resolve())
                            {
                                if (!jTest.Repeat)
                                {
                                    callback.Done = true;
                                }
                            }
                        };
                        TimerComponent.Instance.AddUpdatableCallback(callback);
                    }
                }
            }

            // Runs last, after init events have fired.
            actor.AfterInit();
        }

        /// <summary>
        /// Reuses the hero already in the list or creates one, then places it on the first tile
        /// layer at the given tile plus pixel offset. A new hero goes through AddInteractive and so
        /// through InitInteractive, which already ran its init events.
        /// </summary>
        public void InitHero(int tileX, int tileY, int offsetX, int offsetY)
        {
            Logger.Debug("Init Hero with position tile : {0}:{1} and offset {2}:{3}", tileX, tileY, offsetX, offsetY);
            bool heroExisting = false;
            foreach (InteractiveObject interactive in _interactiveList)
            {
                if (interactive.Actor is Hero)
                {
                    _hero = interactive;
                    heroExisting = true;
                    break;
                }
            }

            Logger.Debug("Trying to reuse existing hero : {0}", heroExisting);
            if (!heroExisting)
            {
                // Creates the hero only when _hero is null; an existing _hero that is not in the
                // list is added as it is.
                GetHero();
                AddInteractive(_hero);
                Logger.Debug(" > creating new hero");
            }

            // A hero with no actor state machine yet needs the full setup below: state machine,
            // zones and a reset to default states.
            bool lateInit = _hero.Actor.ActorStateMachine == null;

            _interactiveMap[_hero.Id] = _hero;
            // Defaults used when the first layer has no people grid. Otherwise the hero grid
            // shares its draw order and sits right after it: a people grid at index 5 puts the
            // hero grid at 6 and the hero floor grid at 7; with no grid they are 9 and 10.
            int gridDrawOrder = 3;
            int gridIndex = 9;
            var grid = TileLayerComponent.Instance.TileLayers[0].PeopleGrid;
            if (grid != null)
            {
                gridDrawOrder = grid.DrawOrder;
                gridIndex = grid.Index + 1;
            }

            TileGrid heroGridSet = TileLayerComponent.Instance.AddTileGrid(TileGrid.GridHero, gridDrawOrder, gridIndex, TileLayerComponent.Instance.TileLayers[0]);
            TileLayerComponent.Instance.AddTileGrid(TileGrid.GridHeroFloor, gridDrawOrder, gridIndex + 1, TileLayerComponent.Instance.TileLayers[0]);

            // _hero is set by now, so this only casts its actor.
            Hero hero = GetHero();

            if (lateInit)
            {
                Logger.Debug("Init Hero state machine");
                hero.InitStateMachine();
            }

            Logger.Debug("Init Hero position");
            TileLayerComponent.Instance.AddSprite(heroGridSet, hero);

            // The offset is added after the tile position so it is relative to that tile; the quad
            // is then moved to match.
            hero.InitTilePosition(tileX, tileY);
            hero.AddPosition(offsetX, offsetY);

            hero.UpdateQuadPosition();

            if (lateInit)
            {
                hero.InitZones();
            }

            // Zone coordinates follow the new position, so collision queries see the hero where it
            // was just placed.
            hero.Zones.UpdateCoordinates();

            hero.ResetStopAnimation();

            hero.Loop = true;

            hero.InitFxs();

            hero.Expression.Init();

            // force state to walking
            hero.SpeedType = SpeedType.NORMAL;

            Logger.Debug("Init Hero state machine state");
            // A hero that had a state machine keeps it and uses the after-map-load reset; the
            // behaviour machine always goes back to default.
            if (lateInit)
            {
                hero.ActorStateMachine.ResetToDefaultState();
                hero.BehaviourStateMachine.ResetToDefaultState();
            }
            else
            {
                hero.ActorStateMachine.ResetToDefaultStateAfterMapLoad();
                hero.BehaviourStateMachine.ResetToDefaultState();
            }

            // The glowstick wins over the flashlight; the flashlight branch also needs a
            // FlashlightItem. Each item is set again through null.
            if (hero.GlowstickEquipped)
            {
                EquipItem glowstick = (EquipItem)ItemManager.Instance.GetItemInInventory(ItemManager.GLOWSTICK);
                hero.PrimaryEquipedItem = null;
                hero.PrimaryEquipedItem = glowstick;
            }
            else if (hero.FlashlightEquipped && hero.FlashlightItem != null)
            {
                Flashlight flashlight = hero.FlashlightItem;
                hero.PrimaryEquipedItem = null;
                hero.PrimaryEquipedItem = flashlight;
            }

            // The hero grid is flagged for culling so the new position is taken into account.
            TileLayerComponent.Instance.GetTileGridSet(heroGridSet).NeedCullingUpdate = true;

            // on init calls
            if (!heroExisting)
            {
                return;
            }

            foreach (var interaction in hero.InteractiveObject.Events.Interactions)
            {
                if (interaction is OnInit)
                {
                    interaction.Resolve(hero, null);
                }
                else if (interaction is OnJavaEvent)
                {
                    var ev = (OnJavaEvent)interaction;
                    var jTest = ev.JavaEventTest;
                    if (jTest != null)
                    {
                        var callback = new TimedCallbackImpl(jTest.Timer, -1);
                        callback.Action = () =>
                        {
                            if (jTest.Resolve())
                            {
                                if (!jTest.Repeat)
                                {
                                    callback.Done = true;
                                }
                            }
                        };
                        TimerComponent.Instance.AddUpdatableCallback(callback);
                    }
                }
            }
        }

        /// <summary>
        /// Uses the tester's own zones.
        /// </summary>
        public void FilterCollidingOccupiedZoneOfActor(Actor tester, int tileOffsetX, int tileOffsetY,
            List<Zones> tileCollidingZones, bool clearList, bool testMapZones, bool rangeTest)
        {
            FilterCollidingOccupiedZoneOfActor(tester.Zones, tileOffsetX, tileOffsetY, tileCollidingZones, clearList, testMapZones, rangeTest);
        }

        /// <summary>
        /// Will fill "tileCollidingZones" with the interactive zones ( and map zones if "testMapZones" is true ) colliding with the occupied tiles of "zones".
        /// </summary>
        public void FilterCollidingOccupiedZoneOfActor(Zones zones, int tileOffsetX, int tileOffsetY, List<Zones> tileCollidingZones,
            bool clearList, bool testMapZones, bool rangeTest)
        {
            // With clearList false, results are appended to what the caller already holds.
            if (clearList)
            {
                tileCollidingZones.Clear();
            }

            // Map zones, when wanted, are added before interactive zones, so they come first in
            // the list. The tile offset and rangeTest go straight to SectorsManager.
            if (testMapZones)
            {
                SectorsManager.Instance.GetCollidingMapZonesForZones(zones, tileOffsetX, tileOffsetY, rangeTest, tileCollidingZones);
            }
            SectorsManager.Instance.GetCollidingInteractiveZonesForZones(zones, tileOffsetX, tileOffsetY, rangeTest, tileCollidingZones);
        }

        /// <summary>
        /// Test if the provided "tester" is colliding with another interactive based on all his occupied zone. If so the list "interactiveObjects" is filled with the other interactives colliding.
        /// </summary>
        public void GetInteractiveObjectBlockingActors(Actor tester, float offsetX, float offsetY, bool onlyFirst,
            List<InteractiveObject> interactiveObjects, bool clearList)
        {
            // Applies the pixel offset to the tester's own zones.
            GetInteractiveObjectForZonesBlockingActors(tester, tester.Zones, offsetX, offsetY, onlyFirst, interactiveObjects, clearList);
        }

        public void GetInteractiveObjectForZonesBlockingActors(Actor tester, Zones zones, float offsetX, float offsetY, bool onlyFirst,
            List<InteractiveObject> interactiveObjects, bool clearList)
        {
            // Tile offset zero: only the pixel offset moves the zones.
            GetInteractiveObjectForZonesBlockingActorsWithTileOffset(tester, zones, 0, 0, offsetX, offsetY, onlyFirst, interactiveObjects, clearList);
        }

        /// <summary>
        /// Candidates come from the tile offset and include map zones. A candidate with an actor is
        /// skipped when it is the tester, disabled, or either side is not solid for the other; a
        /// map zone goes straight to the exact test. Only the tested zones move by the pixel
        /// offset; colliders stay at zero.
        /// </summary>
        public void GetInteractiveObjectForZonesBlockingActorsWithTileOffset(Actor tester, Zones zones, int tileOffsetX, int tileOffsetY, float offsetX, float offsetY, bool onlyFirst,
            List<InteractiveObject> interactiveObjects, bool clearList)
        {
            if (clearList)
            {
                interactiveObjects.Clear();
            }
            int listPoolObjId;
            List<Zones> localZones
                = _tmpZonesListPool.Get(out listPoolObjId, null);

            // The pooled list is cleared here and filled with candidates.
            FilterCollidingOccupiedZoneOfActor(zones, tileOffsetX, tileOffsetY, localZones, true, true, false);

            for (int i = 0; i < localZones.Count; i++)
            {
                Zones collider = localZones[i];

                var colliderActor = collider.ParentActor;
                if (colliderActor != null)
                {
                    InteractiveObject colliderActorInteractive = colliderActor.InteractiveObject;
                    if (colliderActor == tester || !colliderActorInteractive.Enabled || !tester.InteractiveObject.IsSolidFor(colliderActor) || !colliderActorInteractive.IsSolidFor(tester))
                    {
                        continue;
                    }
                }

                if (!Zones.Intersect(zones, offsetX, offsetY, collider, 0, 0)) continue;
                if (colliderActor != null)
                {
                    interactiveObjects.Add(colliderActor.InteractiveObject);
                    if (onlyFirst)
                    {
                        break;
                    }
                }
                else
                {
                    // A map zone has no interactive of its own, so the shared dummy entry stands
                    // for it.
                    interactiveObjects.Add(DummyTileInteractive);
                    if (onlyFirst)
                    {
                        break;
                    }
                }
            }

            // The borrowed list goes back on every path, since the loop only breaks.
            _tmpZonesListPool.GiveBack(localZones, listPoolObjId);
        }

        /// <summary>
        /// Unlike the blocking query, map zones are left out, zones without an actor are ignored,
        /// the collider must be on the tester's layer, and solidity plays no part.
        /// </summary>
        public void GetInteractiveObjectsIntersectingActor(Actor tester, float offsetX, float offsetY, bool onlyFirst,
            List<InteractiveObject> interactiveObjects, bool clearList = true)
        {
            if (clearList)
            {
                interactiveObjects.Clear();
            }

            int listPoolObjId;
            List<Zones> localZones
                = _tmpZonesListPool.Get(out listPoolObjId, null);

            FilterCollidingOccupiedZoneOfActor(tester, 0, 0, localZones, true, false, false);
            TileLayer oLayer = tester.ParentLayer;
            for (int it = 0; it < localZones.Count; it++)
            {
                Zones collider = localZones[it];
                var actor = collider.ParentActor;
                if (actor != null)
                {
                    InteractiveObject interactive = actor.InteractiveObject;
                    // An actor with no interactive object is skipped rather than dereferenced.
                    if (interactive == null || !interactive.Enabled || interactive.Actor == tester || actor.ParentLayer != oLayer)
                    {
                        continue;
                    }
                    if (!Zones.Intersect(tester.Zones, offsetX, offsetY, collider, 0, 0)) continue;
                    interactiveObjects.Add(interactive);
                    if (onlyFirst)
                    {
                        break;
                    }
                }
            }

            _tmpZonesListPool.GiveBack(localZones, listPoolObjId);
        }

        /// <summary>
        /// Always applies the orientation test.
        /// </summary>
        public void GetActivableInteractiveObjectsIntersectingActor(Actor tester, float offsetX, float offsetY,
            bool onlyFirst, List<InteractiveObject> interactiveObjects, bool clearList)
        {
            GetActivableInteractiveObjectsIntersectingActor(tester, tester.Zones, offsetX, offsetY,
                onlyFirst, true, interactiveObjects, clearList);
        }

        /// <summary>
        /// Collects interactives that the tester could activate: enabled, on the same layer, with
        /// at least one ON_ACTIVATE interaction, and optionally facing rules met, with zones
        /// overlapping.
        /// </summary>
        public void GetActivableInteractiveObjectsIntersectingActor(Actor tester, Zones zonesToTest, float offsetX,
            float offsetY, bool onlyFirst, bool useOrientationTest,
            List<InteractiveObject> interactiveObjects, bool clearList)
        {
            if (clearList)
            {
                interactiveObjects.Clear();
            }

            int listPoolObjId;
            List<Zones> localZones
                = _tmpZonesListPool.Get(out listPoolObjId, null);

            // Only the sign of each pixel offset is kept as a tile offset: offsetX -5 and offsetY
            // 12 give (-1, 1), so the sector lookup looks one tile toward the motion; zero stays
            // zero.
            int tileOffsetX = offsetX < 0 ? -1 : (offsetX > 0 ? 1 : 0);
            int tileOffsetY = offsetY < 0 ? -1 : (offsetY > 0 ? 1 : 0);
            // Map zones are excluded and rangeTest is on.
            FilterCollidingOccupiedZoneOfActor(zonesToTest, tileOffsetX, tileOffsetY, localZones, true, false, true);
            TileLayer testerLayer = tester.ParentLayer;
            for (int it = 0; it < localZones.Count; it++)
            {
                Zones collider = localZones[it];

                var colliderActor = collider.ParentActor;
                if (colliderActor != null)
                {
                    InteractiveObject colliderInteractive = colliderActor.InteractiveObject;
                    if (!colliderInteractive.Enabled || colliderInteractive.Actor == tester || colliderActor.ParentLayer != testerLayer)
                    {
                        continue;
                    }
                    OnActivate eOnAction = (OnActivate)colliderInteractive.GetEventForType(TileEventType.ON_ACTIVATE);
                    if (eOnAction == null || eOnAction.Interactions.Count <= 0)
                    {
                        continue;
                    }
                    // CanBeActivated decides from the collider interactive and the tester;
                    // useOrientationTest false skips it.
                    if (useOrientationTest && !eOnAction.CanBeActivated(colliderInteractive, tester))
                    {
                        continue;
                    }

                    // The exact test uses all zones of the collider actor, not just the candidate
                    // zone, so a hit on any of them counts.
                    if (!Zones.Intersect(zonesToTest, offsetX, offsetY, colliderInteractive.Actor.Zones, 0, 0)) continue;

                    interactiveObjects.Add(colliderInteractive);

                    if (onlyFirst)
                    {
                        break;
                    }
                }
            }

            _tmpZonesListPool.GiveBack(localZones, listPoolObjId);
        }

        /// <summary>
        /// Test collisions check (point is essentially the zone.CenterX, zone.CenterY)
        /// </summary>
        public bool IsLineClearBetweenActors(Actor startActor, Actor endActor, int precision, bool testVisibility = false,
            bool testSolidity = false)
        {
            return IsLineClearBetweenActors(startActor, startActor.Zones[0].CenterX, startActor.Zones[0].CenterY, endActor, endActor.Zones[0].CenterX, endActor.Zones[0].CenterY, precision, testVisibility, testSolidity);
        }

        /// <summary>
        /// Test collisions check (point is essentially the zone.CenterX, zone.CenterY)
        /// </summary>
        public bool IsLineClearBetweenActors(Actor startActor, int startPointX, int startPointY, Actor endActor, int endPointX, int endPointY, int precision, bool testVisibility = false, bool testSolidity = false)
        {
            // Discards the collision point.
            return IsLineClearBetweenActors(startActor, startPointX, startPointY, endActor, endPointX, endPointY, precision,
                testVisibility, testSolidity, out _);
        }

        /// <summary>
        /// Test collisions check (point is essentially the zone.CenterX, zone.CenterY)
        /// </summary>
        public bool IsLineClearBetweenActors(Actor startActor, int startPointX, int startPointY, Actor endActor, int endPointX, int endPointY, int precision, bool testVisibility, bool testSolidity, out Point collisionPoint)
        {
            // In debug drawing, the tested line is kept on screen by a lasting timer callback.
            if (global::game.Game.DrawDebug)
            {
                TimerComponent.Instance.AddLastingCallback(500, true, false,
                    () => VisualDebugComponent.Instance.DrawLine(
                        startPointX, startPointY, endPointX, endPointY, Color.Red)
                );
            }

            // Stays at PointNull unless a zone hit is found; a blocked tile alone clears the
            // result without setting this point.
            collisionPoint.X = MathUtils.PointNull.X;
            collisionPoint.Y = MathUtils.PointNull.Y;
            bool clear = true;

            int deltaX = (endPointX - startPointX);
            int deltaY = (endPointY - startPointY);
            // Truncated to whole pixels: a distance of 100.9 counts as 100.
            int vectorLength = (int)Math.Sqrt(Math.Pow(deltaX, 2) + Math.Pow(deltaY, 2));

            // With start equal to end, Atan2 gives 0, the first step already passes the length,
            // and only the end point is tested.
            float angle = (float)Math.Atan2(deltaY, deltaX);

            float stepDeltaX = (float)(Math.Cos(angle) * precision);
            float stepDeltaY = (float)(Math.Sin(angle) * precision);

            float stepPointX = startPointX;
            float stepPointY = startPointY;

            int tileX = -1;
            int tileY = -1;

            bool endPassed = false;

            int localZonesPoolObjId;
            Zones tmpZones = _tmpTileZonesPool.Get(out localZonesPoolObjId, null);
            int colliderZonesListPoolObjId;
            List<Zones> colliderZones = _tmpZonesListPool.Get(out colliderZonesListPoolObjId, null);

            while (!endPassed && clear)
            {
                colliderZones.Clear();

                stepPointX += stepDeltaX;
                stepPointY += stepDeltaY;

                // Example: start (0,0), end (100,0), precision 3. Steps go right by 3; at the 34th
                // the point is at 102, beyond 100, so it is clamped to (100,0) and that end point
                // is still tested before the loop ends.
                endPassed = (int)Math.Sqrt(Math.Pow(stepPointX - startPointX, 2) + Math.Pow(stepPointY - startPointY, 2)) > vectorLength;
                if (endPassed)
                {
                    stepPointX = endPointX;
                    stepPointY = endPointY;
                }

                // Tiles are 32 pixels and the cast truncates: x 40 gives tile 1, base 32.
                int newX = (int)(stepPointX / 32f);
                int newY = (int)(stepPointY / 32f);
                // The probe's occupied tiles are recomputed only when the point enters a new tile,
                // since many steps share one tile.
                if (newX != tileX || newY != tileY)
                {
                    tileX = newX;
                    tileY = newY;

                    tmpZones.BaseX = tileX * 32;
                    tmpZones.BaseY = tileY * 32;
                    tmpZones.UpdateCoordinates();
                }

                ListArrayPoints occupiedTilesCoordinates = tmpZones.OccupiedTilesCoordinates;
                int occupiedTileCount = occupiedTilesCoordinates.Count;
                for (int it = 0; it < occupiedTileCount; it++)
                {
                    occupiedTilesCoordinates.Get(it, out var i, out var j);

                    // A tile counts as blocking only if it is not available to the start actor on
                    // its own layer.
                    if (TileLayerComponent.Instance.IsTileAvailable(startActor, i, j, startActor.ParentLayer))
                    {
                        continue;
                    }

                    if (global::game.Game.DrawDebug)
                    {
                        VisualDebugComponent.Instance.DrawTileSolid(i, j, new Color(0, 0, 1, 0.1f));
                    }
                    // The zone check below still runs for this step, and it may set the collision
                    // point.
                    clear = false;
                    break;
                }

                // Candidates around the probe tile, map zones included, with rangeTest on.
                Instance.FilterCollidingOccupiedZoneOfActor(tmpZones, 0, 0, colliderZones, true, true, true);

                int colliderZonesCount = colliderZones.Count;
                for (int it = 0; it < colliderZonesCount; it++)
                {
                    Zones other = colliderZones[it];
                    if (other.ParentActor != null)
                    {
                        // The two end actors and disabled actors never block; zones without an
                        // actor pass every filter here.
                        if (other.ParentActor == startActor || other.ParentActor == endActor || !other.ParentActor.InteractiveObject.Enabled)
                        {
                            continue;
                        }
                        // For visibility only opaque, visible actors block.
                        if (testVisibility && (!other.ParentActor.InteractiveObject.Opaque || !other.ParentActor.InteractiveObject.Visible))
                        {
                            continue;
                        }
                        // For solidity both sides must be solid for each other.
                        if (testSolidity && (!other.ParentActor.InteractiveObject.IsSolidFor(startActor) || !startActor.InteractiveObject.IsSolidFor(other.ParentActor)))
                        {
                            continue;
                        }
                    }
                    // The step point is truncated to whole pixels for the containment test.
                    if (!Zones.ContainsPoint(other, 0, 0, (int)stepPointX, (int)stepPointY))
                    {
                        continue;
                    }

                    if (global::game.Game.DrawDebug)
                    {
                        other.VisualDebug(0, 0, false, Color.Blue);
                    }
                    clear = false;
                    collisionPoint.X = (int)stepPointX;
                    collisionPoint.Y = (int)stepPointY;
                    break;
                }

                if (global::game.Game.DrawDebug)
                {
                    VisualDebugComponent.Instance.DrawPoint(stepPointX, stepPointY,
                        clear ? Color.Yellow : Color.Magenta);
                }
            }

            // Both pooled objects go back only after the loop has finished.
            _tmpZonesListPool.GiveBack(colliderZones, colliderZonesListPoolObjId);
            _tmpTileZonesPool.GiveBack(tmpZones, localZonesPoolObjId);

            return clear;
        }

        /// <summary>
        /// The three wrappers sweep the actor's zone with a precision of 3, solidity on and
        /// visibility off. The point-only forms pass no end actor, so no actor near the end point
        /// is excused.
        /// </summary>
        public bool TestIfWayClearBetweenActors(Actor startActor, Zone startActorZone, Actor endActor, Zone endActorZone)
        {
            return TestIfWayClear(startActor, startActorZone, startActorZone.CenterX, startActorZone.CenterY,
                endActor, endActorZone.CenterX, endActorZone.CenterY,
                3, false, true);
        }

        public bool TestIfWayClearBetweenPointsForActorZone(Actor actor, Zone actorZone, int startX, int startY, int endX, int endY)
        {
            return TestIfWayClear(actor, actorZone, startX, startY,
                null, endX, endY,
                3, false, true);
        }

        public bool TestIfWayClearBetweenPointsForActorZone(Actor actor, Zone actorZone, int endX, int endY)
        {
            return TestIfWayClear(actor, actorZone, actorZone.CenterX, actorZone.CenterY,
                null, endX, endY,
                3, false, true);
        }

        private bool TestIfWayClear(Actor actor, Zone actorZone, int startX, int startY, Actor endActor, int endX, int endY,
            int precision, bool testVisibility, bool testSolidity)
        {
            // With solidity tested, an actor whose Solid is SolidFalse is never blocked.
            if (testSolidity && actor.InteractiveObject.Solid == InteractiveObject.SolidFalse)
            {
                return true;
            }

            // Each corner of the zone is placed relative to the start and end points through its
            // offset from the zone centre. Example: Left 10, Right 30, Top 5, Bottom 25, centre
            // (20,15), start (100,100) give corners x 90 or 110 and y 90 or 110.
            int startxq1 = startX + actorZone.Left - actorZone.CenterX;
            int endxq1 = endX + actorZone.Left - actorZone.CenterX;
            int startxq2 = startX + actorZone.Right - actorZone.CenterX;
            int endxq2 = endX + actorZone.Right - actorZone.CenterX;

            int startyq2 = startY + actorZone.Top - actorZone.CenterY;
            int endyq2 = endY + actorZone.Top - actorZone.CenterY;
            int startyq3 = startY + actorZone.Bottom - actorZone.CenterY;
            int endyq3 = endY + actorZone.Bottom - actorZone.CenterY;

            // Four corner lines in order top-left, bottom-left, top-right, bottom-right; the first
            // blocked one ends the test.
            if (!Instance.IsLineClearBetweenActors(actor, startxq1, startyq2, endActor, endxq1, endyq2, precision,
                testVisibility, testSolidity))
            {
                return false;
            }
            if (!Instance.IsLineClearBetweenActors(actor, startxq1, startyq3, endActor, endxq1, endyq3, precision,
                testVisibility, testSolidity))
            {
                return false;
            }
            if (!Instance.IsLineClearBetweenActors(actor, startxq2, startyq2, endActor, endxq2, endyq2, precision,
                testVisibility, testSolidity))
            {
                return false;
            }
            return Instance.IsLineClearBetweenActors(actor, startxq2, startyq3, endActor, endxq2, endyq3, precision,
                testVisibility, testSolidity);
        }

        /// <summary>
        /// The actor is initialised before sector registration, so its zones and occupied tiles
        /// exist when SectorsManager receives it.
        /// </summary>
        public void AddInteractive(InteractiveObject interactive)
        {
            _interactiveList.Add(interactive);
            InitInteractive(interactive);
            SectorsManager.Instance.AddInteractive(interactive);
        }

        /// <summary>
        /// Remove all reference to the interactive : interactiveList, interactiveMap and Sectors ( not the TileLayer, caller should take care of it )
        /// </summary>
        public bool RemoveInteractive(InteractiveObject interactiveObject)
        {
            // The map removal runs only when the list removal succeeded, and sector removal only
            // when both did. An object in the list but not in the map leaves the list, stays in
            // sectors, and the method returns false.
            bool success = _interactiveList.Remove(interactiveObject) && _interactiveMap.Remove(interactiveObject.Id);
            if (success)
            {
                SectorsManager.Instance.RemoveInteractive(interactiveObject);
            }

            return success;
        }

        public InteractiveObject GetInteractiveObject(String id)
        {
            // Returns null for an unknown Id.
            _interactiveMap.TryGetValue(id, out var ret);
            return ret;
        }

        /// <summary>
        /// The live list itself, so callers' changes affect Update and queries.
        /// </summary>
        public List<InteractiveObject> InteractiveObjects => _interactiveList;

        /// <summary>
        /// The live id map, returned by reference.
        /// </summary>
        public Dictionary<String, InteractiveObject> GetInteractives()
        {
            return _interactiveMap;
        }

        /// <summary>
        /// Copies the entries in without initialising them or registering them with SectorsManager.
        /// </summary>
        public void SetInteractives(List<InteractiveObject> interactives)
        {
            _interactiveList.Clear();
            _interactiveList.AddRange(interactives);
        }

        /// <summary>
        /// The setter copies values into the existing list, so references held elsewhere stay
        /// valid.
        /// </summary>
        public List<LabelAction> GotoLabels
        {
            get => _gotoLabels;
            set
            {
                _gotoLabels.Clear();
                _gotoLabels.AddRange(value);
            }
        }

        public List<InteractionGroup> Groups
        {
            get => _groups;
            set
            {
                _groups.Clear();
                _groups.AddRange(value);
            }
        }

        /// <summary>
        /// Set by GetHero or InitHero and cleared by Reset.
        /// </summary>
        private InteractiveObject _hero;

        private bool _freezeFoeFlag;

        public InteractiveObject GetHeroInteractive()
        {
            return _hero;
        }

        /// <summary>
        /// Creates the hero at 0,0 when none exists but does not add it to the list; InitHero does
        /// that. With initIfNotExisting false it returns null instead.
        /// </summary>
        public Hero GetHero(bool initIfNotExisting = true)
        {
            if (_hero == null)
            {
                if (initIfNotExisting)
                {
                    _hero = new Hero(0, 0).InteractiveObject;
                }
                else
                {
                    return null;
                }
            }

            return (Hero)_hero.Actor;
        }

        /// <summary>
        /// Turning the flag on pauses sound for each foe in the list; turning it off resumes
        /// nothing here. Update reads the flag every frame.
        /// </summary>
        public bool FreezeFoeFlag
        {
            get => _freezeFoeFlag;
            set
            {
                _freezeFoeFlag = value;
                if (_freezeFoeFlag)
                {
                    foreach (Actor actor in _interactiveList.Select(o => o.Actor).Where(actor => actor.IsFoe()))
                    {
                        SoundMusicComponent.Instance.Pause(actor);
                    }
                }
            }
        }
    }
}
