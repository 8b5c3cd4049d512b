/*
 * Represents a movable game entity that sits on a 32-pixel tile grid. Each enabled frame it
 * updates its effects, retries any pending zone change, runs its state machine, then dispatches
 * enter, leave and move start or end events to its interactive object. Movement works in steps:
 * ComputeMove sums the move vectors into one shared two-element buffer, and UpdateMove tests that
 * buffer against tiles and blocking objects before applying it. A diagonal move that is blocked is
 * retried on one axis only. After each applied move the actor recomputes its tile and its
 * intersections with other actors, and each intersection change is recorded on both actors.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using game.action;
using game.component;
using game.expression;
using game.fsm.move.actor;
using game.fx;
using game.interaction.behaviour;
using game.interactive;
using game.light;
using game.logger;
using game.physic;
using game.sprite;
using game.util;
using game.zone;
using Microsoft.Xna.Framework;
using LogManager = game.logger.LogManager;

namespace game.actor
{
    /// <summary>
    /// Pixel positions map to tiles by dividing by 32, so tile (3,5) starts at draw position
    /// (96,160).
    /// </summary>
    public class Actor : AnimatedOrientedSprite
    {
        private static readonly Logger Logger = LogManager.GetLogger(typeof(Actor));

        /// <summary>
        /// The walk-driven move vector, created around a dummy action; ComputeMove adds its output
        /// after all other vectors on every call.
        /// </summary>
        private readonly WalkActionMoveVector _actionMoveVector;
        /// <summary>
        /// Extra move vectors such as pushes; ComputeMove drops each one once it reports Expired.
        /// </summary>
        private readonly List<MoveVector> _moveVectors;
        /// <summary>
        /// Reused [x, y] buffer that holds the move for the current frame. ComputeMove overwrites
        /// it, TestMove may trim it, and UpdateMove zeroes it when the move is refused.
        /// </summary>
        private readonly float[] _moveValue;
        /// <summary>
        /// Scratch list that the interactive queries fill; whatever reads it must do so before the
        /// next query reuses it.
        /// </summary>
        protected readonly List<InteractiveObject> TmpInteractiveObjects;

        /// <summary>
        /// Active collision zones; the instance never changes and only its contents are swapped by
        /// SetZones and the Zones setter.
        /// </summary>
        private readonly Zones _zones;

        /// <summary>
        /// Snapshot of the zones present right after InitZones, kept for later restoration through
        /// GetDefaultZones.
        /// </summary>
        private readonly Zones _defaultZones;

        private readonly List<Light> _lights;
        private readonly List<ActorFx> _fxs;
        private readonly Expression _expression;
        public static readonly int AnimateSpeed = 150;

        /// <summary>
        /// Actors whose zones overlap this one as of the last UpdateIntersections; entering and
        /// exiting queue actors until UpdateEvents dispatches them.
        /// </summary>
        private readonly ListArrayObj<Actor> _intersectingActors;
        private readonly ListArrayObj<Actor> _enteringActors;
        private readonly ListArrayObj<Actor> _exitingActors;
        /// <summary>
        /// Working copy used by UpdateIntersections to find actors that stopped overlapping.
        /// </summary>
        private readonly ListArrayObj<Actor> _tmpActors;
        /// <summary>
        /// Whether OnMoveStart has fired without a matching OnMoveEnd; UpdateEvents uses it so each
        /// event fires once per transition.
        /// </summary>
        private bool _hasMoved;
        private GameAction _currentWalkAction;
        private GameAction _nextWalkAction;

        /// <summary>
        /// Tile computed by UpdateMove from the first zone's center and adopted by EnterTile.
        /// </summary>
        private int _nextTileX;
        private int _nextTileY;
        private int _previousTileX;
        private int _previousTileY;

        private float _targetX;
        private float _targetY;

        private SpeedType _speedType;
        private float _walkSpeed;
        private ActorStateMachine _actorStateMachine;
        private InteractiveObject _blockingInteractiveObject;
        private bool _blockedByTile;
        /// <summary>
        /// Zones waiting to be applied. They stay here while TestIfZonesAreBlocked reports them
        /// blocked and are retried on every Update.
        /// </summary>
        protected Zones PendingZones;
        private InteractiveObject _interactive;

        /// <summary>
        /// The base receives the pixel position of the tile's top-left corner. Setting SpeedType
        /// here also initialises WalkSpeed.
        /// </summary>
        public Actor(string id, int tileX, int tileY, float z = 0) : base(32*tileX, 32*tileY, z, 0)
        {
            TimeBetweenFrame = AnimateSpeed;
            TileX = tileX;
            TileY = tileY;
            Id = id;
            SpeedType = SpeedType.NORMAL;
            _zones = new Zones(this, 0, 0);
            _defaultZones = new Zones(this, 0, 0);
            _lights = new List<Light>();
            _fxs = new List<ActorFx>();
            _expression = new Expression(this);
            _actionMoveVector = new WalkActionMoveVector(GameAction.DummyAction, 0, true);
            _moveVectors = new List<MoveVector>();
            _moveValue = new float[2];
            _intersectingActors = new ListArrayObj<Actor>("Actor_intersecting_actors");
            _enteringActors = new ListArrayObj<Actor>("Actor_entering_actors");
            _exitingActors = new ListArrayObj<Actor>("Actor_exiting_actors");
            _tmpActors = new ListArrayObj<Actor>("Actor_tmp_actors", 32);
            TmpInteractiveObjects = new List<InteractiveObject>();
        }

        /// <summary>
        /// Must be called before the first enabled Update, which calls the state machine without a
        /// null check.
        /// </summary>
        public virtual void InitStateMachine()
        {
            _actorStateMachine = new ActorStateMachine(this);
        }

        /// <summary>
        /// Copies whatever zones are in _zones after cloning into _defaultZones. Calling it twice
        /// appends the zones again.
        /// </summary>
        public virtual void InitZones()
        {
            ZoneManager.Instance.CloneZones(this);

            foreach (Zone zone in _zones)
            {
                _defaultZones.Add(zone);
            }
        }


        /**{@inheritDoc}*/
        public override void Update(int elapsedMilliseconds)
        {
            // Enabled is false while no interactive object is set, so nothing below runs and
            // UpdateEvents never reaches a null _interactive.
            if (Enabled)
            {
                int i;

                for (i = 0; i < _fxs.Count; i++)
                {
                    _fxs[i].Update(elapsedMilliseconds);
                }

                // Retried before the state machine runs, so a zone change blocked last frame can
                // apply as soon as room frees up.
                UpdatePendingZones();

                _actorStateMachine.Update(elapsedMilliseconds);

                // The blocking flags are cleared here, so after Update they describe only move
                // tests made from this point on, and nothing from the state machine step.
                _blockingInteractiveObject = null;
                _blockedByTile = false;
                base.Update(elapsedMilliseconds);
                // Runs after base.Update so it sees the move value and intersections from this
                // frame's movement.
                UpdateEvents();
                _expression.Update(elapsedMilliseconds);
                if (Game.DrawDebug)
                {
                    VisualDebugComponent.Instance.DrawTileOutline(TileX, TileY, Color.Blue);
                    _zones.VisualDebug(0, 0);

                    for (i = 0; i < _zones.OccupiedTilesCoordinates.Count; i++)
                    {
                        _zones.OccupiedTilesCoordinates.Get(i, out int tileX, out int tileY);
                        VisualDebugComponent.Instance.DrawTileSolid(tileX, tileY, new Color(1f, 0, 1f, 0.1f));
                    }
                }
            }
        }

        /// <summary>
        /// After an orientation change, requests the zones the texture pack defines for the new
        /// orientation. The request applies only if the new zones fit; otherwise it stays pending.
        /// </summary>
        protected override bool HandleOrientationChange()
        {
            bool res = base.HandleOrientationChange();

            if (TexturePack != null)
            {
                RequestZonesChange(TexturePack.OrientationZones[CurrentOrientation]);
            }

            return res;
        }

        /// <summary>
        /// Applies the move left in _moveValue by ComputeMove. With zones, the tile follows the
        /// first zone's center and intersections are refreshed. Without zones, the tile follows the
        /// draw position, and a tile change only asks the tile layer to redo clipping. Example: a
        /// zone center at (70,40) gives tile (2,1).
        /// </summary>
        public virtual void UpdateMove(int elapsedMilliseconds)
        {
            float[] move = _moveValue;
            if (move[0] != 0 || move[1] != 0)
            {
                // TestMove may rewrite move to a single axis, so the applied values can differ
                // from the computed ones.
                if (TestMove(move))
                {
                    if (Zones.Count > 0)
                    {
                        X += move[0];
                        Y += move[1];

                        // Zone coordinates must follow the new X and Y before the center is read,
                        // or the tile would lag one move behind.
                        Zones.UpdateCoordinates();

                        float centerX = Zones[0].CenterX;
                        float centerY = Zones[0].CenterY;

                        // The cast truncates toward zero, so a center at -10 still maps to tile 0.
                        _nextTileX = (int) (centerX / 32f);
                        _nextTileY = (int) (centerY / 32f);

                        if (_nextTileX != TileX || _nextTileY != TileY)
                        {
                            EnterTile();
                        }

                        UpdateIntersections();
                    }
                    else
                    {
                        int currentTileX = (int) (X / 32f);
                        int currentTileY = (int) (Y / 32f);

                        X += move[0];
                        Y += move[1];

                        int nextTileX = (int) (X / 32f);
                        int nextTileY = (int) (Y / 32f);

                        if (nextTileX != currentTileX || nextTileY != currentTileY)
                        {
                            TileLayerComponent.Instance.SetAllGridNeedClippingUpdate(true);
                        }
                    }
                }
                else
                {
                    // A refused move is zeroed so that UpdateEvents sees a standstill.
                    _moveValue[0] = 0;
                    _moveValue[1] = 0;
                }

                // TestMoveHere left the occupied tiles computed at a trial offset; this recomputes
                // them for the actual resting position.
                _zones.ComputeOccupiedTilesCoordinates(0f, 0f);
            }
        }

        /// <summary>
        /// Advances every move vector by the elapsed time and returns their sum. With addToMove
        /// false the vectors still advance, but the returned buffer stays zero. The result is the
        /// shared _moveValue array, not a copy.
        /// </summary>
        public float[] ComputeMove(int elapsedMilliseconds, bool addToMove)
        {
            _moveValue[0] = 0f;
            _moveValue[1] = 0f;

            int i;
            for (i = 0; i < _moveVectors.Count; i++)
            {
                MoveVector moveVec = _moveVectors[i];

                if (moveVec.Expired)
                {
                    _moveVectors.RemoveAt(i);
                    // Steps back after RemoveAt so the element that shifted into slot i is not
                    // skipped.
                    i--;
                }
                else
                {
                    float[] temp = moveVec.Update(elapsedMilliseconds);
                    if (addToMove)
                    {
                        _moveValue[0] += temp[0];
                        _moveValue[1] += temp[1];
                    }
                }
            }

            float[] v = _actionMoveVector.Update(elapsedMilliseconds);
            if (addToMove)
            {
                _moveValue[0] += v[0];
                _moveValue[1] += v[1];
            }

            return _moveValue;
        }

        /// <summary>
        /// Tries the full move first, and for a diagonal move falls back to X alone, then Y alone.
        /// Example: a move of (2,3) against a wall is tried as (2,3), then (2,0), then (0,3). The
        /// first success writes that version into move, so sliding along a wall zeroes the other
        /// component.
        /// </summary>
        protected virtual bool TestMove(float[] move)
        {
            bool res = TestMoveHere(move, true, true);

            // we're moving diagonally and this 'dir' is blocked try moving on X only
            if (!res && move[0] != 0 && move[1] != 0)
            {
                res = TestMoveHere(move, true, false);
            }

            // we're moving diagonally and this 'dir' is blocked try moving on Y only
            if (!res && move[0] != 0 && move[1] != 0)
            {
                res = TestMoveHere(move, false, true);
            }

            return res;
        }

        /// <summary>
        /// Recomputes the occupied tiles at the trial offset, checks those tiles, and only if they
        /// are free asks the interactive layer about blocking objects. As side effects it records
        /// whether a tile blocked the move and, through IsMovePossible, which object did. On
        /// success it stores the tested components back into move.
        /// </summary>
        protected bool TestMoveHere(float[] move, bool useX = true, bool useY = true)
        {
            float tx = useX ? move[0] : 0;
            float ty = useY ? move[1] : 0;

            // Rounds the trial offset through MathUtils.CeilSmart before testing; the move written
            // back keeps the unrounded values.
            float xoffset = MathUtils.CeilSmart(tx);
            float yoffset = MathUtils.CeilSmart(ty);

            _zones.ComputeOccupiedTilesCoordinates(xoffset, yoffset);

            _blockedByTile = !IsTileFreeForNextMove();

            bool res = !_blockedByTile;
            if (res)
            {
                res = IsMovePossible(xoffset, yoffset);
            }

            if (res)
            {
                move[0] = tx;
                move[1] = ty;
            }

            return res;
        }

		/// <summary>
        /// Tester ce point de vu lock
        /// </summary>
        public bool TestIfPositionPossible(int targetX, int targetY)
        {
          
			// Integer division truncates toward zero, so pixel 70 lands in tile 2.
			int txTarget = targetX / 32;
			int tyTarget = targetY / 32;
			
            if (IsTileFree(txTarget, tyTarget))
            {
                // The blocking query gets both the tile shift and the pixel shift from the current
                // position, measured against the current zones.
                int offsetX = (int) (targetX - X);
                int offsetY = (int) (targetY - Y);
                InteractivesComponent.Instance.GetInteractiveObjectForZonesBlockingActorsWithTileOffset(this, Zones, txTarget - TileX,tyTarget - TileY, offsetX, offsetY, true, TmpInteractiveObjects, true);
				// The position counts as free only when the query leaves no object in the scratch
				// list.
				if (( TmpInteractiveObjects.Count == 0 ? null : TmpInteractiveObjects[ 0 ] ) == null)
				{
					return true;
				}
				
				return false;
            }
            else
            {
              
                return false;
            }
        }
		
        /// <summary>
        /// Compares the actors found overlapping now with the set from the last call. Example:
        /// previously {A,B}, now {B,C} makes C entering, keeps B, and leaves A in _tmpActors as
        /// exiting. Each change is also pushed to the other actor, so both sides get matching
        /// events.
        /// </summary>
        public virtual void UpdateIntersections()
        {
            InteractivesComponent.Instance.GetInteractiveObjectsIntersectingActor(this, 0, 0, false, TmpInteractiveObjects, true);

            int i;

            _tmpActors.Clear();
            // _tmpActors starts as the old intersecting set; every actor still overlapping is
            // removed from it, so whatever remains has left.
            _tmpActors.Add(_intersectingActors);

            for (i = 0; i < TmpInteractiveObjects.Count; i++)
            {
                InteractiveObject instance = TmpInteractiveObjects[i];

                if (!_intersectingActors.Contains(instance.Actor))
                {
                    Actor actor = instance.Actor;
                    AddEnteringActor(actor);

                    actor.AddEnteringActor(this);
                }
                else
                {
                    _tmpActors.Remove(instance.Actor);
                }
            }

            for (i = 0; i < _tmpActors.Count; i++)
            {
                Actor actor = _tmpActors[i];

                AddExitingActor(actor);
                actor.AddExitingActor(this);
            }
        }

        /// <summary>
        /// Queues the actor for an OnEnter event and marks it as intersecting; both steps skip
        /// duplicates, so symmetric calls from both actors stay harmless.
        /// </summary>
        public void AddEnteringActor(Actor actor)
        {
            if (!_enteringActors.Contains(actor))
            {
                _enteringActors.Add(actor);
            }

            if (!_intersectingActors.Contains(actor))
            {
                _intersectingActors.Add(actor);
            }
        }

        /// <summary>
        /// Queues an OnLeave event and drops the actor from the intersecting set; repeated calls
        /// queue it only once.
        /// </summary>
        public void AddExitingActor(Actor actor)
        {
            if (!_exitingActors.Contains(actor))
            {
                _exitingActors.Add(actor);
            }

            _intersectingActors.Remove(actor);
        }

        /// <summary>
        /// Drains the enter and exit queues into the interactive object, then compares the current
        /// move with _hasMoved. OnMoveStart fires on the first nonzero move and OnMoveEnd when the
        /// move returns to zero. Callers must ensure _interactive is set; Update does this through
        /// Enabled.
        /// </summary>
        public void UpdateEvents()
        {
            int i;
            Actor inst;

            /* ENTER EVENTS */
            for (i = 0; i < _enteringActors.Count; i++)
            {
                inst = _enteringActors[i];

                _interactive.OnEnter(inst);
            }

            // Each queue is cleared right after dispatch, so every event fires once.
            _enteringActors.Clear();
            // Enter End

            /* LEAVE Events */
            for (i = 0; i < _exitingActors.Count; i++)
            {
                inst = _exitingActors[i];

                _interactive.OnLeave(inst);
            }

            _exitingActors.Clear();

            // moved events
            float[] move = MoveValue;

            if (_hasMoved)
            {
                if (move[0] == 0 && move[1] == 0)
                {
                    _hasMoved = false;
                    _interactive.OnMoveEnd();
                }
            }
            else if (move[0] != 0 || move[1] != 0)
            {
                _hasMoved = true;
                _interactive.OnMoveStart();
            }
        }


        /// <summary>
        /// While disabled the action is dropped, not queued.
        /// </summary>
        public virtual void ReceiveAction(GameAction action)
        {
            if (Enabled)
            {
                _nextWalkAction = action;
            }
        }

        /// <summary>
        /// In this class it is called only from the branch of UpdateMove where at least one zone
        /// exists, so the trace can read Zones[0]. Overrides that call it from elsewhere must keep
        /// that condition.
        /// </summary>
        protected virtual void EnterTile()
        {
            _previousTileX = TileX;
            _previousTileY = TileY;

            TileX = _nextTileX;
            TileY = _nextTileY;

            if (LogManager.IsTrace)
            {
                Logger.Trace("Actor {0} entered tile [{1}:{2}] with position {3}:{4}", Id, TileX, TileY, Zones[0].CenterX, Zones[0].CenterY);
            }
        }


        /// <summary>
        /// Snaps the actor to the tile center and clears both walk actions. Update(0) then runs one
        /// frame with no elapsed time so zones and events settle at the new spot; it does nothing
        /// while disabled. Animation is switched off last, after that frame.
        /// </summary>
        public void InitTilePosition(int tileX1, int tileY1)
        {
            TileX = tileX1;
            TileY = tileY1;
            CenterOnTile();
            CurrentWalkAction = null;
            NextWalkAction = null;
            UpdateQuadPosition();
            Update(0);
            Animate = false;
        }

        public void InitFxs()
        {
            // Only effects switched on are initialised.
            foreach (ActorFx fx in _fxs.Where(fx => fx.On))
            {
                fx.Init();
            }
        }

        public virtual bool AfterInit()
        {
            return true;
        }

        public virtual bool AfterRestore()
        {
            return true;
        }

        public void CenterOnTile()
        {
            X = Sprite.CalculateTileDrawCenterX(TileX);
            Y = Sprite.CalculateTileDrawCenterY(TileY);
        }

        public virtual void Remove(Actor remover)
        {
            // remover may be null, as the null-conditional shows; it is passed on unchanged to the
            // interactive object.
            Logger.Debug("Removing actor {0} from existence, source : {1}", Id, remover?.Id);
            TileLayerComponent.Instance.RemoveSprite(this);

            Animate = false;
            Visible = false;

            if (_interactive != null)
            {
                _interactive.Remove(remover);
            }

            if (Lights != null)
            {
                LightComponent.Instance.RemoveLight(Lights);
            }
        }

        public virtual bool IsFriend()
        {
            return false;
        }

        public virtual bool IsFoe()
        {
            return false;
        }

        public virtual bool IsObject()
        {
            // Reads _interactive without a null check, so it needs an interactive object set, as
            // does IsContainer.
            return _interactive.Type == ActorType.OBJECT;
        }

        public bool IsContainer()
        {
            return ActorType.CONTAINER == _interactive.Type;
        }

        public bool IsNearBeing(Sprite targetSprite)
        {
            if (targetSprite == null)
            {
                return false;
            }

            return IsNearBeing(targetSprite.TileX, targetSprite.TileY);
        }

        /// <summary>
        /// True only for the four orthogonal neighbours. Example: from (3,4), tile (4,4) is near,
        /// but (4,5) and (3,4) are not.
        /// </summary>
        public bool IsNearBeing(int targetTileX, int targetTileY)
        {
            int dtx = targetTileX - TileX;
            int dty = targetTileY - TileY;

            return ((dtx == 1 || dtx == -1) && dty == 0) || ((dty == 1 || dty == -1) && dtx == 0);
        }

        /**
	 *
	 * indique si les tiles nécessaires pour l'occupations par les zones de each sont libres ou non
	 *
	 * @return true if the area is free, false, otherwise.
	 */
        protected bool IsTileFreeForNextMove()
        {
            // With no occupied tiles the loop never runs and the area counts as free.
            bool res = true;

            for (int i = 0; i < _zones.OccupiedTilesCoordinates.Count; i++)
            {
                _zones.OccupiedTilesCoordinates.Get(i, out var tileX, out var tileY);

                res = IsTileFree(tileX, tileY);

                if (!res)
                {
                    // The first blocked tile ends the loop; with debug drawing on, that tile is
                    // highlighted first.
                    if (!Game.DrawDebug)
                    {
                        break;
                    }

                    VisualDebugComponent.Instance.DrawTileSolid(tileX, tileY, new Color(0, 1, 0, 0.1f));

                    break;
                }
            }

            return res;
        }

        public bool IsTileFree(int testTileX, int testTileY)
        {
            return TileLayerComponent.Instance.IsTileAvailable(this, testTileX, testTileY, ParentLayer);
        }

        public virtual bool IsMovePossible(float offsetX, float offsetY)
        {
            // Non-solid actors skip the object query, so _blockingInteractiveObject keeps the null
            // set at the start of Update.
            if (InteractiveObject.IsNotSolid())
            {
                return true;
            }

            InteractivesComponent.Instance.GetInteractiveObjectBlockingActors(this, offsetX, offsetY, true, TmpInteractiveObjects, true);
            InteractiveObject obj = TmpInteractiveObjects.Count == 0 ? null : TmpInteractiveObjects[0];
            _blockingInteractiveObject = obj;

            return obj == null;
        }

        /// <summary>
        /// Compares centers along the current facing, and ties count as in front. Null input, or
        /// any orientation other than the four tested, gives false.
        /// </summary>
        public bool IsInFront(Actor anotherBeing)
        {
            if (anotherBeing != null)
            {
                if (CurrentOrientation == OrientationType.UP)
                {
                    return CenterY <= anotherBeing.CenterY;
                }

                if (CurrentOrientation == OrientationType.DOWN)
                {
                    return CenterY >= anotherBeing.CenterY;
                }

                if (CurrentOrientation == OrientationType.RIGHT)
                {
                    return CenterX <= anotherBeing.CenterX;
                }

                if (CurrentOrientation == OrientationType.LEFT)
                {
                    return CenterX >= anotherBeing.CenterX;
                }
            }

            return false;
        }

        /// <summary>
        /// Chooses a walk action from the offset between the target and the first zone's center, or
        /// without zones from a point at half the width and a quarter of the height. Near-equal
        /// large offsets pick a diagonal, and small offsets on both axes favour horizontal.
        /// Example: (10,-8) picks WalkDownRightAction, and (2,3) picks WalkRightAction because the
        /// small-offset rule sets horizontal and horizontal is checked before vertical. A zero
        /// offset matches no case and returns null.
        /// </summary>
        public GameAction CalculateWalkActionToTarget(int targetX1, int targetY1)
        {
            GameAction walkAction = null;
            int xsource = (int)(X + WidthMid);
            int ysource = (int)(Y + HeightQuarter);

            if (Zones.Count > 0)
            {
                Zone zone11 = Zones[0];

                xsource = zone11.CenterX;
                ysource = zone11.CenterY;
            }

            int dx = targetX1 - xsource;
            int dy = targetY1 - ysource;

            int cpt = 0;
            while (walkAction == null && cpt < 5)
            {
                cpt++;
                int absdx = Math.Abs(dx);
                int absdy = Math.Abs(dy);

                bool dirVertical = absdx < absdy;
                bool dirHorizontal = absdx > absdy;

                // Diagonal needs both offsets above 2 and within 3 of each other: (10,8)
                // qualifies, but (10,2) and (10,4) do not.
                bool diagonalism = (absdx > 2) &&
                                   (absdy > 2) &&
                                   (Math.Abs(absdx - absdy) < 4);

                if (absdx < 4 && absdx > 0 && absdy < 4 && absdy > 0)
                {
                    dirHorizontal = true;
                }

                // Catches equal, nonzero offsets not settled above; with the current thresholds,
                // the diagonal and small-offset rules already cover these.
                if (!dirVertical && !dirHorizontal && !diagonalism && absdx != 0 && absdy != 0)
                {
                    dirHorizontal = true;
                }

                if (diagonalism)
                {
                    if (dx >= 0)
                    {
                        if (dy <= 0)
                        {
                            walkAction = GameAction.WalkDownRightAction;
                        }
                        else if (dy > 0)
                        {
                            walkAction = GameAction.WalkUpRightAction;
                        }
                    }
                    else if (dx < 0)
                    {
                        if (dy <= 0)
                        {
                            walkAction = GameAction.WalkDownLeftAction;
                        }
                        else if (dy > 0)
                        {
                            walkAction = GameAction.WalkUpLeftAction;
                        }
                    }
                }
                else if (dirHorizontal)
                {
                    if (dx >= 0)
                    {
                        walkAction = GameAction.WalkRightAction;
                    }
                    else if (dx < 0)
                    {
                        walkAction = GameAction.WalkLeftAction;
                    }
                }
                else if (dirVertical)
                {
                    if (dy <= 0)
                    {
                        walkAction = GameAction.WalkDownAction;
                    }
                    else if (dy > 0)
                    {
                        walkAction = GameAction.WalkUpAction;
                    }
                }
            }

            return walkAction;
        }


        /// <summary>
        /// Aims at the sprite's draw X and Y, not its center; a null sprite gives null.
        /// </summary>
        public GameAction CalculateWalkActionToTarget(Sprite targetSprite)
        {
            if (targetSprite == null)
            {
                return null;
            }

            return CalculateWalkActionToTarget((int) targetSprite.X, (int) targetSprite.Y);
        }


        /**
         *
	 * Gets the most suitable orientation to match a walk action.
	 * This method is typically called before performing a tile jump when moving a being
	 * for example.
	 *
	 * If the action is walk up or down, the current orientation is returned
	 *
	 * @param	the walk action
	 *
	 * @return the most suitable orientation or null if there is no match
	 */
        public OrientationType CalculateBestOrientationFromWalkAction(GameAction walkAction)
        {
            // Null is returned whenever no rule matches, including diagonals that already agree
            // with the vertical facing.
            OrientationType res = null;

            // When the texture pack lacks vertical textures, only left and right are produced. Up
            // and down keep the current orientation.
            if (TexturePack != null && TexturePack.MissingVerticalTextures)
            {
                if (walkAction == GameAction.WalkRightAction
                    || walkAction == GameAction.WalkDownRightAction
                    || walkAction == GameAction.WalkUpRightAction)
                {
                    res = OrientationType.RIGHT;
                }
                else if (walkAction == GameAction.WalkLeftAction
                         || walkAction == GameAction.WalkDownLeftAction
                         || walkAction == GameAction.WalkUpLeftAction)
                {
                    res = OrientationType.LEFT;
                }
                else if (walkAction == GameAction.WalkUpAction
                         || walkAction == GameAction.WalkDownAction)
                {
                    res = CurrentOrientation;
                }
            }
            else
            {
                if (walkAction == GameAction.WalkDownAction)
                {
                    res = OrientationType.DOWN;
                }
                else if (walkAction == GameAction.WalkUpAction)
                {
                    res = OrientationType.UP;
                }
                else if (walkAction == GameAction.WalkRightAction)
                {
                    res = OrientationType.RIGHT;
                }
                else if (walkAction == GameAction.WalkLeftAction)
                {
                    res = OrientationType.LEFT;
                }
                else if (walkAction == GameAction.WalkDownLeftAction)
                {
                    // Walking down-left while already facing down keeps res null, so the down
                    // facing is not replaced by a side one.
                    if (CurrentOrientation != OrientationType.DOWN)
                    {
                        res = OrientationType.LEFT;
                    }
                }
                else if (walkAction == GameAction.WalkDownRightAction)
                {
                    if (CurrentOrientation != OrientationType.DOWN)
                    {
                        res = OrientationType.RIGHT;
                    }
                }
                else if (walkAction == GameAction.WalkUpLeftAction)
                {
                    if (CurrentOrientation != OrientationType.UP)
                    {
                        res = OrientationType.LEFT;
                    }
                }
                else if (walkAction == GameAction.WalkUpRightAction)
                {
                    if (CurrentOrientation != OrientationType.UP)
                    {
                        res = OrientationType.RIGHT;
                    }
                }
            }

            return res;
        }

        /// <summary>
        /// Updates the given zones' coordinates, then reports blocked when any occupied tile is
        /// unavailable or any interactive object overlaps them. Tiles are checked first and end the
        /// test early.
        /// </summary>
        public bool TestIfZonesAreBlocked(Zones zones1)
        {
            zones1.UpdateCoordinates();

            for (int i = 0; i < zones1.OccupiedTilesCoordinates.Count; i++)
            {
                zones1.OccupiedTilesCoordinates.Get(i, out var x, out var y);

                if (!IsTileFree(x, y))
                {
                    return true;
                }
            }

            InteractivesComponent.Instance.GetInteractiveObjectForZonesBlockingActors(this, zones1, 0, 0, false, TmpInteractiveObjects, true);

            return TmpInteractiveObjects.Count > 0;
        }


        /// <summary>
        /// The setter copies the zone entries into the existing _zones instance and updates their
        /// coordinates; it does the same as SetZones.
        /// </summary>
        public Zones Zones
        {
            get { return _zones; }
            set
            {
                _zones.Clear();

                foreach (Zone t in value)
                {
                    _zones.Add(t);
                }

                _zones.UpdateCoordinates();
            }
        }

        protected void SetZones(Zones zones1)
        {
            _zones.Clear();

            foreach (Zone t in zones1)
            {
                _zones.Add(t);
            }

            _zones.UpdateCoordinates();
        }

        public Zones GetDefaultZones()
        {
            return _defaultZones;
        }


        /**
         * indique à l'entité qu'elle doit changer de zonne.
         */
        public virtual void RequestZonesChange(Zones zones1)
        {
            // Applies the new zones at once if they fit. Otherwise they stay pending and every
            // Update retries them.
            PendingZones = zones1;
            UpdatePendingZones();
        }

        public void UpdatePendingZones(bool force = false)
        {
            // The pending zones take the current base position first, so the test checks them
            // where the actor stands now.
            if (PendingZones != null)
            {
                PendingZones.BaseX = _zones.BaseX;
                PendingZones.BaseY = _zones.BaseY;

                // force applies the zones without the blocking test.
                if (force || !TestIfZonesAreBlocked(PendingZones))
                {
                    SetZones(PendingZones);
                    PendingZones = null;
                }
            }
        }

        public virtual GameAction CurrentWalkAction
        {
            get => _currentWalkAction;
            set => _currentWalkAction = value;
        }

        /// <summary>
        /// Horizontal midpoint of the draw rectangle: X 100 and width 32 give 116.
        /// </summary>
        public float CenterX => RectDraw.X + RectDraw.Width / 2f;

        /// <summary>
        /// Bottom plus half the height; with bottom 164 and height 32 this gives 180.
        /// </summary>
        public float CenterY => RectDraw.Bottom + (RectDraw.Height / 2f);

        public float XOrientation => CurrentOrientation.GetXOrientation();

        public float YOrientation => CurrentOrientation.GetYOrientation();

        public float WalkSpeed
        {
            get => _walkSpeed;
            set => _walkSpeed = value;
        }

        public int PreviousTileY
        {
            get => _previousTileY;
            set => _previousTileY = value;
        }

        public int PreviousTileX
        {
            get => _previousTileX;
            set => _previousTileX = value;
        }

        /// <summary>
        /// After the shift, zones and intersections are refreshed before the tile is recomputed.
        /// Tile X comes from the horizontal center, tile Y from the draw Y.
        /// </summary>
        public override void AddPosition(float x, float y)
        {
            base.AddPosition(x, y);
            Zones.UpdateCoordinates();
            UpdateIntersections();
            TileX = CalculateTileXFromDrawX(CenterX);
            TileY = CalculateTileYFromDrawY(Y);
        }

        public override void SetPosition(float drawX, float drawY)
        {
            SetPosition(drawX, drawY, true);
        }

        /// <summary>
        /// With updateTile false the position and intersections change but TileX and TileY keep
        /// their old values.
        /// </summary>
        public void SetPosition(float x, float y, bool updateTile)
        {
            base.SetPosition(x, y);
            Zones.UpdateCoordinates();
            UpdateIntersections();

            if (updateTile)
            {
                TileX = CalculateTileXFromDrawX(CenterX);
                TileY = CalculateTileYFromDrawY(Y);
            }
        }

        public virtual GameAction NextWalkAction
        {
            get => _nextWalkAction;
            set => _nextWalkAction = value;
        }

        public override string ToString()
        {
            return string.Format("Id : {0} // {1}", Id, base.ToString());
        }

        public InteractiveObject InteractiveObject
        {
            get => _interactive;
            set => _interactive = value;
        }

        public virtual ActorStateMachine ActorStateMachine
        {
            get => _actorStateMachine;
            protected set => _actorStateMachine = value;
        }

        public List<Light> Lights => _lights;

        public List<ActorFx> Fxs => _fxs;

        public Expression Expression => _expression;

        public float TargetX
        {
            get => _targetX;
            set => _targetX = value;
        }

        public float TargetY
        {
            get => _targetY;
            set => _targetY = value;
        }

        public SpeedType SpeedType
        {
            get => _speedType;
            // Keeps WalkSpeed in step with the chosen speed type; setting WalkSpeed directly
            // afterwards overrides it.
            set
            {
                _speedType = value;
                WalkSpeed = _speedType.WalkSpeed;
            }
        }

        public WalkActionMoveVector ActionMoveVector => _actionMoveVector;
        public List<MoveVector> MoveVectors => _moveVectors;

        public float[] MoveValue => _moveValue;

        /// <summary>
        /// The getter is false without an interactive object, while the setter needs one and
        /// dereferences it directly.
        /// </summary>
        public virtual bool Enabled
        {
            get => _interactive != null && _interactive.Enabled;
            set => _interactive.Enabled = value;
        }

        public virtual bool Crawling => false;

        public virtual bool Flying => false;

        /// <summary>
        /// The object that blocked the most recent solid move test since Update cleared it, or
        /// null.
        /// </summary>
        public InteractiveObject BlockingInteractiveObject => _blockingInteractiveObject;

        /// <summary>
        /// Result of the most recent tile check in TestMoveHere since Update cleared it.
        /// </summary>
        public bool BlockedByTile => _blockedByTile;
    }
}
