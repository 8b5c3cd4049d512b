/*
 * Drives the player-controlled fighting actor: it picks its sprite packs, pushes movable objects,
 * finds what it can activate, acts on queued input actions, and handles its equipped glowstick or
 * flashlight. The constructor fills a texture-pack library with name formats whose placeholders
 * take a type, a health state and an option. GetTexturePack resolves those names from the current
 * type, health and option fields through a chain of fallbacks. Each Update runs glowstick pickup
 * detection, the flashlight update, z-ordering while pushing, activation detection, the expression
 * and then the pending action, in that order. Equipment changes go through PrimaryEquipedItem,
 * whose setter routes to EquipGlowstick or EquipFlashlight; those create or remove lights, swap
 * the texture option and refresh the HUD. TestMove starts a push when a movable solid object
 * blocks the hero, and keeps it only while a pushing probe zone still touches that object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using game.action;
using game.callback;
using game.component;
using game.expression;
using game.fsm;
using game.fsm.behaviour;
using game.fsm.core;
using game.fsm.move.being;
using game.fsm.move.hero;
using game.input;
using game.interaction.behaviour;
using game.interaction.evnt.being;
using game.interactive;
using game.item;
using game.item.equip;
using game.level;
using game.light;
using game.logger;
using game.persistence;
using game.physic;
using game.sound;
using game.sprite;
using game.texture;
using game.tile;
using game.timer;
using game.ui;
using game.util;
using game.zone;
using Microsoft.Xna.Framework;

namespace game.actor
{
    public class Hero: FightingBeing
    {
        /// <summary>
        /// The default fields are set before any pack is registered, because
        /// SetTexturePack(StillTexturePack) further down resolves names from them. Each format is
        /// registered with one value list per placeholder it contains. For example, TEXTURE_STAND
        /// has three placeholders ({0} type, {1} health, {2} option) and gets three lists, while
        /// TEXTURE_HIT has only {0} and gets only the type list.
        /// </summary>
        public Hero(int tileX, int tileY, float z = 0) : base(ID, tileX, tileY, z)
        {
            // Index order matters: EquipGlowstick picks index 1 for the glowstick option and index
            // 0 for the plain one, and index 0 is also the default option.
            _heroTexturePackOptions = new List<string> {"plain", "glowstick", "flashlight_01", "lantern"};
            _heroTexturePackTypeDefault = PACK_TYPE_NORMAL;
            _heroTexturePackHealthDefault = PACK_HEALTH_HEALTHY;
            _heroTexturePackOptionDefault = _heroTexturePackOptions[0];

            _texturePackType = _heroTexturePackTypeDefault;
            _texturePackHealth = _heroTexturePackHealthDefault;
            _texturePackOption = _heroTexturePackOptionDefault;

            _texturePackLibrary = new TexturePackLibrary(this);
            // TEXTURE_DEFAULT has no placeholders and is registered with a null list;
            // GetTexturePack uses it as the last fallback when no formatted name resolves.
            _texturePackLibrary.Add(TEXTURE_DEFAULT, (List<List<string>>) null);
            _texturePackLibrary.Add(TEXTURE_STAND, new List<List<string>> {HeroTexturePackTypes, HeroTexturePackHealths, _heroTexturePackOptions});
            _texturePackLibrary.Add(TEXTURE_WALK, new List<List<string>> {HeroTexturePackTypes, HeroTexturePackHealths, _heroTexturePackOptions});
            _texturePackLibrary.Add(TEXTURE_RUN, new List<List<string>> {HeroTexturePackTypes, HeroTexturePackHealths, _heroTexturePackOptions});
            _texturePackLibrary.Add(TEXTURE_HIT, new List<List<string>> {HeroTexturePackTypes});
            _texturePackLibrary.Add(TEXTURE_DEATH, new List<List<string>> {HeroTexturePackTypes});
            _texturePackLibrary.Add(TEXTURE_CRAWL_WAIT, new List<List<string>> {HeroTexturePackTypes, HeroTexturePackHealths});
            _texturePackLibrary.Add(TEXTURE_CRAWL_MOVE, new List<List<string>> {HeroTexturePackTypes, HeroTexturePackHealths});
            _texturePackLibrary.Add(TEXTURE_SWIM_WAIT, new List<List<string>> {HeroTexturePackTypes, HeroTexturePackHealths});
            _texturePackLibrary.Add(TEXTURE_SWIM_MOVE, new List<List<string>> {HeroTexturePackTypes, HeroTexturePackHealths});
            _texturePackLibrary.Add(TEXTURE_SWIM_WAIT, new List<List<string>> {HeroTexturePackTypes, HeroTexturePackHealths});
            // The swim hit and swim death names have no placeholders and are registered without
            // lists; their properties look them up directly by passing a null type and a null
            // option.
            _texturePackLibrary.Add(TEXTURE_SWIM_HIT);
            _texturePackLibrary.Add(TEXTURE_SWIM_DEATH);
            _texturePackLibrary.Add(TEXTURE_PICK, new List<List<string>> {HeroTexturePackTypes, HeroTexturePackHealths, _heroTexturePackOptions});
            _texturePackLibrary.Add(TEXTURE_PUSH, new List<List<string>> {HeroTexturePackTypes});
            _texturePackLibrary.Add(TEXTURE_PUT_GLOWSTICK, new List<List<string>> {HeroTexturePackTypes});

            // StillTexturePack goes through GetTexturePack, so it relies on the three current
            // type, health and option fields assigned above.
            SetTexturePack(StillTexturePack);
            SetCurrentOrientation(OrientationType.DOWN, true);
            UpdateQuadTexture();
            
            Loop = true;
            SpeedType = SpeedType.NORMAL;
            
            // The hero's interactive object is solid and permanent; TestMove checks IsSolidFor on
            // the objects that block it.
            InteractiveObject = new InteractiveCharacter(this);
            InteractiveObject.SetSolid(true);
            InteractiveObject.Permanent = true;
            
            smartEasing = false;

            _pushedActor = null;

            Enabled = true;
        }

        /// <summary>
        /// The state machine is created before the sounds are assigned on purpose. The
        /// SprintingSound setter only calls StopWalkingSound or ChangeWalkingSound when
        /// ActorStateMachine is not null.
        /// </summary>
        public override void InitStateMachine()
        {
            ActorStateMachine = new HeroStateMachine(this);

            WalkingSound = SoundMusicComponent.Instance.GetSound(SOUND_WALK_NORMAL);
            SprintingSound = SoundMusicComponent.Instance.GetSound(SOUND_SPRINT_NORMAL);

            Behaviour behaviour = new Behaviour(this);
            behaviour.MoodType = MoodType.FRIEND;
            behaviour.SightType = SightType.MEDIUM;
            behaviour.SpeedType = SpeedType.NORMAL;
            // The behaviour takes its walk from WalkType.INPUT, and the BehaviourStateMachine is
            // built from this configured behaviour.
            behaviour.Walk = Walk.GetWalk(WalkType.INPUT);

            behaviourStateMachine = new BehaviourStateMachine(this, behaviour);
        }

        /// <summary>
        /// Builds two thin probe rectangles, centred on the hero, that TestMove uses to decide
        /// whether a blocking object is being pushed. The horizontal probe is 6 units wider than
        /// the first left-facing walking zone and 6 tall. For a zone with Left -5 and Right 5, the
        /// width is 16, dx is -8 and dy is -3. The vertical probe is 6 wide, and its height is Top
        /// minus Bottom plus 6. This needs WalkingTexturePack to resolve, so the texture library
        /// must already be filled.
        /// </summary>
        public override void InitZones()
        {
            Zone zone = WalkingTexturePack.OrientationZones[OrientationType.LEFT][0];
            _pushingHorizontalZones = new Zones(this, 0, 0);
            int width = zone.Right - zone.Left + 6;
            int height = 6;
            int dx = -width / 2;
            int dy = -height / 2;
            _pushingHorizontalZones.Add(new SquareZone(dx, dy, width, height));

            zone = WalkingTexturePack.OrientationZones[OrientationType.DOWN][0];
            _pushingVerticalZones = new Zones(this, 0, 0);
            width = 6;
            height = zone.Top - zone.Bottom + 6;
            dx = -width / 2;
            dy = -height / 2;
            _pushingVerticalZones.Add(new SquareZone(dx, dy, width, height));
        }

        /// <summary>
        /// Clears per-level wiring: queued move vectors, interaction events and state machine
        /// listeners. Assigning null to DamageSounds falls back to the default injury sounds
        /// through its setter. Both state machines are null-checked because Reset may run before
        /// InitStateMachine.
        /// </summary>
        public void Reset()
        {
            MoveVectors.Clear();

            InteractiveObject.Events.Interactions.Clear();
            DamageSounds = null;

            if (ActorStateMachine != null)
            {
                ActorStateMachine.StateMachineListeners.Clear();
            }
            if (BehaviourStateMachine != null)
            {
                BehaviourStateMachine.StateMachineListeners.Clear();
            }
        }

        /// <summary>
        /// The order matters. Glowstick pickup is evaluated before the expression, and activation
        /// before the action, so UpdateExpression and UpdateAction see values from this same frame.
        /// </summary>
        public override void Update(int elapsedMilliseconds)
        {
            base.Update(elapsedMilliseconds);

            UpdateGlowstickPicking();
            UpdateFlashlight(elapsedMilliseconds);

            // While an object is being pushed, the hero's z-order is tied to that object's
            // z-order, as UpdateZOrdering does.
            if (_pushedActor != null)
            {
                UpdateZOrdering();
            }

            UpdateActivation(elapsedMilliseconds);
            UpdateExpression(elapsedMilliseconds);
            UpdateAction(elapsedMilliseconds);

            // Draws the hero's origin as an orange debug point every frame.
            VisualDebugComponent.Instance.DrawPoint(X, Y, Color.Orange);
        }

        /// <summary>
        /// The flashlight's light mask and offsets depend on the facing, so they are rebuilt
        /// whenever the base class reports an orientation change.
        /// </summary>
        protected override bool HandleOrientationChange()
        {
            bool changed = base.HandleOrientationChange();

            if (_flashlightEquipped)
            {
                UpdateFlashlightOrientation();
            }
            return changed;
        }

        /// <summary>
        /// Extends the base move test with pushing. It returns whether the move is allowed and
        /// records the outcome in moveEased and moveBlocked.
        /// </summary>
        protected override bool TestMove(float[] move)
        {
            // An existing push ends when the probe for the current facing, shifted by the rounded
            // move, no longer intersects the pushed actor's zones.
            if (_pushedActor != null)
            {
                _pushingHorizontalZones.UpdateCoordinates();
                _pushingVerticalZones.UpdateCoordinates();

                if (Game.DrawDebug)
                {
                    _pushingHorizontalZones.VisualDebug(0, 0, true, Color.Red);
                    _pushingVerticalZones.VisualDebug(0, 0, true, Color.Red);
                }

                // The vertical probe is used when the hero faces up or down, and the horizontal
                // probe for any other orientation.
                var pushingZones = CurrentOrientation == OrientationType.DOWN || CurrentOrientation == OrientationType.UP ? _pushingVerticalZones : _pushingHorizontalZones;
                if (!Zones.Intersect(pushingZones, MathUtils.CeilSmart(MoveValue[0]), MathUtils.CeilSmart(MoveValue[1]), _pushedActor.Zones, 0f, 0f))
                {
                    _pushedActor = null;
                }
            }

            // The destination is tested on both axes. When the move is allowed, a previous eased
            // slide is cleared.
            bool canMove = TestMoveHere(move, true, true);

            if (canMove)
            {
                moveEased = false;
            }

            // A push only holds for movement along one axis, so a diagonal move (both components
            // non-zero) drops it.
            if (_pushedActor != null && MoveValue[0] != 0f && MoveValue[1] != 0f)
            {
                _pushedActor = null;
            }

            // A new push can start only if the move failed, nothing is being pushed yet and some
            // interactive object caused the block.
            if (!canMove && _pushedActor == null && BlockingInteractiveObject != null)
            {
                // Only axis-aligned moves may start a push, which matches the diagonal rule above.
                if (MoveValue[0] == 0f || MoveValue[1] == 0f)
                {
                    // The blocker must be both movable and solid for the hero.
                    if (BlockingInteractiveObject.Movable && BlockingInteractiveObject.IsSolidFor(this))
                    {
                        _pushingHorizontalZones.UpdateCoordinates();
                        _pushingVerticalZones.UpdateCoordinates();

                        if (Game.DrawDebug)
                        {
                            _pushingHorizontalZones.VisualDebug(0, 0, true, Color.Red);
                            _pushingVerticalZones.VisualDebug(0, 0, true, Color.Red);
                        }

                        var pushingZones = CurrentOrientation == OrientationType.DOWN || CurrentOrientation == OrientationType.UP ? _pushingVerticalZones : _pushingHorizontalZones;
                        // The blocker becomes the pushed actor only if the facing probe, offset by
                        // the rounded move, overlaps the blocker's actor zones.
                        if (Zones.Intersect(pushingZones, MathUtils.CeilSmart(MoveValue[0]), MathUtils.CeilSmart(MoveValue[1]), BlockingInteractiveObject.Actor.Zones, 0f, 0f))
                        {
                            _pushedActor = BlockingInteractiveObject.Actor;
                        }
                    }
                }
            }

            // Easing around the blocker is tried only when no push started and the blocker allows
            // eased moves; moveEased records whether the eased move succeeded.
            if (!canMove && _pushedActor == null && BlockingInteractiveObject != null && BlockingInteractiveObject.MoveEased)
            {
                canMove = TestMoveEasing(move);
                moveEased = canMove;
            }

            moveBlocked = !canMove;

            return canMove;
        }

        /// <summary>
        /// Looks for an activable object just ahead of the hero. The probe is shifted by
        /// ACTIVATION_OFFSET (10) times the facing direction. For example, an orientation with x 1
        /// and y 0 gives an offset of (10, 0). The field is reset first, so it stays null when
        /// nothing is in reach, and only the first result is kept.
        /// </summary>
        public void UpdateActivation(int elapsedMilliseconds)
        {
            _activableInteractiveObject = null;

            float activationX = CurrentOrientation.GetXOrientation() * ACTIVATION_OFFSET;
            float activationY = CurrentOrientation.GetYOrientation() * ACTIVATION_OFFSET;
            // TmpInteractiveObjects is a shared buffer that the glowstick methods also fill, so
            // its contents are only meaningful right after each query.
            InteractivesComponent.Instance.GetActivableInteractiveObjectsIntersectingActor(this, activationX, activationY, true, TmpInteractiveObjects, true);
            if (TmpInteractiveObjects.Count > 0)
            {
                _activableInteractiveObject = TmpInteractiveObjects[0];
            }
        }

        /// <summary>
        /// Runs only when Game.Debug is set. Priority order: the expression of the activable
        /// object, then HAND when a glowstick can be picked, otherwise the default expression. The
        /// reset to the default is skipped when the current expression is already NO_EXPRESSION.
        /// </summary>
        public void UpdateExpression(int elapsedMilliseconds)
        {
            if (Game.Debug)
            {
                if (_activableInteractiveObject != null)
                {
                    Expression.ExpressionType = _activableInteractiveObject.ActivationExpressionType;
                    return;
                }

                if (_canPickGlowstick)
                {
                    Expression.ExpressionType = ExpressionType.HAND;
                    return;
                }
                
                if (Expression.ExpressionType != ExpressionType.NO_EXPRESSION)
                {
                    Expression.ExpressionType = _defaultExpressionType;
                }
            }
        }
        
        /// <summary>
        /// Consumes at most one queued action per frame. A short activation goes to the object in
        /// reach if there is one, and otherwise falls through to UseObject. A long activation
        /// always goes to UseObject. The next and previous actions cycle equipment only when
        /// CanQuickSwitch allows it. Any pending action is cleared afterwards, including ones not
        /// handled here.
        /// </summary>
        public override void UpdateAction(int elapsedMilliseconds)
        {
            if (pendingAction != null)
            {
                if (pendingAction == GameAction.ActivateObjectAction)
                {
                    if (_activableInteractiveObject != null)
                    {
                        ActivateObject(_activableInteractiveObject);
                    }
                    else
                    {
                        UseObject(pendingAction);
                    }
                }
                else if (pendingAction == GameAction.ActivateLongObjectAction)
                {
                    UseObject(pendingAction);
                }
                else if (pendingAction == GameAction.NextObject1Action && CanQuickSwitch())
                {
                    NextEquipItem();
                }
                else if (pendingAction == GameAction.PreviousObject1Action && CanQuickSwitch())
                {
                    PreviousEquipItem();
                }
                
                pendingAction = null;
            }
        }
        
        /// <summary>
        /// While pushing, the pushed actor's z-order is recomputed first, so the hero's value is
        /// derived from a current number. Facing down puts the hero one above it, and any other
        /// facing one below. For example, a pushed ZOrder of 40 gives 41 facing down and 39
        /// otherwise.
        /// </summary>
        public override void UpdateZOrdering()
        {
            if (_pushedActor != null)
            {
                if (CurrentOrientation == OrientationType.DOWN)
                {
                    _pushedActor.UpdateZOrdering();
                    ZOrder = _pushedActor.ZOrder + 1;
                }
                else
                {
                    _pushedActor.UpdateZOrdering();
                    ZOrder = _pushedActor.ZOrder - 1;
                }
            }
            else
            {
                base.UpdateZOrdering();
            }
        }

        /// <summary>
        /// Starts a USE transition on the state machine. The object's OnActivate runs only through
        /// ActivateCallback.OnSuccess, and nothing happens on failure. A null object is ignored.
        /// </summary>
        public void ActivateObject(InteractiveObject interactiveObject)
        {
            if (interactiveObject != null)
            {
                StateAction action = new StateAction(ActorStateMachine, BeingTransitions.USE, new ActivateCallback {interactiveObject = interactiveObject, hero = this});
                ActorStateMachine.TriggerAction(action);
            }
        }

        /// <summary>
        /// A long press places a glowstick when CheckCanPutGlowstickOnTheFloor(true) passes, and
        /// the current map's OnItemUse is then notified for every call. A short press picks up a
        /// glowstick only if one lies under the hero, it can be taken and the hero is not aiming.
        /// </summary>
        protected override void UseObject(GameAction pendingAction)
        {
            Logger.Debug("useObject() at position  {0}:{1}", TileX, TileY);

            // Aiming means any AngleMoveVector is queued. This is computed before the glowstick is
            // placed, so placing does not affect the later check.
            bool isAimingSomething = MoveVectors.Any(vector => vector is AngleMoveVector);

            if (pendingAction == GameAction.ActivateLongObjectAction && CheckCanPutGlowstickOnTheFloor(true))
            {
                PutGlowstickOnTheFloor();
            }
            LevelComponent.Instance.CurrentMap.OnItemUse(this, null);

            // Slightly rough, ugly, but there is no better way to detect that I'm currently picking or aiming something ATM.
            if (pendingAction == GameAction.ActivateObjectAction && _hasGlowstickOnFloor && _canPickGlowstick && !isAimingSomething)
            {
                PickGlowstickOnTheFloor();
            }
        }

        protected override void UseObjectSecondaryAction()
        {
            Logger.Debug("useObjectSecondaryAction() at position  {0}:{1}", TileX, TileY);
        }

        public void NextEquipItem()
        {
            ChangeEquipItem(1);
        }

        public void PreviousEquipItem()
        {
            ChangeEquipItem(-1);
        }

        /// <summary>
        /// Cycles through the equippable inventory with -1 meaning nothing equipped, so "empty
        /// hands" is one step of the cycle. With 3 items and index 2, offset +1 gives 3, which
        /// wraps to -1 and unequips. With nothing equipped (-1) and offset -1 the result is -2,
        /// which wraps to 2, the last item. An equipped item missing from the list gives IndexOf -1
        /// and is treated as nothing equipped.
        /// </summary>
        public void ChangeEquipItem(int offset)
        {
            var equips = PersistenceManager.Instance.InventoryPersistenceManager.GetEquipItems(true);
            if (equips.Count > 0)
            {
                int index = -1;
                if (_primaryEquipedItem != null)
                {
                    index = equips.IndexOf(_primaryEquipedItem);
                }

                index += offset;
                if (index >= equips.Count)
                {
                    index = -1;
                }

                if (index < -1)
                {
                    index = equips.Count - 1;
                }

                // Any exception while selecting or applying the item is logged as a warning rather
                // than propagated.
                try
                {
                    EquipItem eqItem = null;
                    if (index != -1)
                    {
                        eqItem = equips[index];
                    }

                    ChangeEquipItem(eqItem);
                }
                catch (Exception e)
                {
                    Logger.Warn(e, "Error while trying to find change equip item");
                }
            }
        }

        /// <summary>
        /// A different, non-null item is equipped through a ChangeEquipItemAction on the state
        /// machine. A null item or the item already equipped leads to RemoveEquipItem, so choosing
        /// the current item again acts as a toggle-off.
        /// </summary>
        public void ChangeEquipItem(EquipItem newItem)
        {
            if (newItem != null && newItem != _primaryEquipedItem)
            {
                ActorStateMachine.TriggerAction(new ChangeEquipItemAction(this, newItem));
            }
            else
            {
                RemoveEquipItem();
            }
        }

        /// <summary>
        /// Passes the currently equipped item to the same action type; nothing happens when no item
        /// is equipped.
        /// </summary>
        public void RemoveEquipItem()
        {
            if (_primaryEquipedItem != null)
            {
                ActorStateMachine.TriggerAction(new ChangeEquipItemAction(this, _primaryEquipedItem));
            }
        }

        /// <summary>
        /// Recomputes each frame whether a glowstick can be picked up, from three conditions. The
        /// hero must be in one of the listed idle, moving, crouched or swimming states. An object
        /// whose Id starts with the glowstick name must overlap the hero. The inventory must have
        /// room.
        /// </summary>
        public void UpdateGlowstickPicking()
        {
            bool canPickGlowstick = ActorStateMachine.CurrentState is BeingStateIdle || ActorStateMachine.CurrentState is HeroStateMoving ||
                                    ActorStateMachine.CurrentState is HeroStateCrouchedMoving || ActorStateMachine.CurrentState is HeroStateCrouchedIdle ||
                                    ActorStateMachine.CurrentState is HeroStateSwimmingIdle;

            if (canPickGlowstick)
            {
                _hasGlowstickOnFloor = false;
                InteractivesComponent.Instance.GetInteractiveObjectsIntersectingActor(this, 0f, 0f, false, TmpInteractiveObjects, true);
                for (int i = 0; i < TmpInteractiveObjects.Count; i++)
                {
                    InteractiveObject interactiveObject = TmpInteractiveObjects[i];
                    if (interactiveObject.Id != null && interactiveObject.Id.StartsWith(ItemManager.GLOWSTICK))
                    {
                        _hasGlowstickOnFloor = true;
                        break;
                    }
                }
            }
            else
            {
                _hasGlowstickOnFloor = false;
            }

            Glowstick glowstick = (Glowstick)PersistenceManager.Instance.InventoryPersistenceManager.GetItem(ItemManager.GLOWSTICK);
            // Room exists when no glowstick item is held, when MaxCount is 0, or when Count
            // differs from MaxCount. For example, Count 3 with MaxCount 3 means no room, while
            // Count 2 with MaxCount 3 means room.
            bool hasPlaceInInventory = glowstick == null || glowstick.MaxCount == 0 || glowstick.Count != glowstick.MaxCount;
            bool canPickUp = canPickGlowstick && _hasGlowstickOnFloor && hasPlaceInInventory;

            // The HUD is refreshed only when the pickable state flips, not every frame.
            if (canPickUp != _canPickGlowstick)
            {
                UiComponent.Instance.GetHud().UpdateItemHud();
            }
            
            _canPickGlowstick = canPickUp;
        }

        /// <summary>
        /// Returns true only if every check passes. The hero must not be crawling, must have the
        /// glowstick equipped when checkIfEquipped is set, and must not be aiming. The spot 4 units
        /// ahead in the facing direction must accept a move, tested only on the facing axis. No
        /// glowstick may already lie under the hero, and the inventory must hold at least one.
        /// </summary>
        public bool CheckCanPutGlowstickOnTheFloor(bool checkIfEquipped = false)
        {
            bool isAimingSomething = MoveVectors.Any(vector => vector is AngleMoveVector);

            if (!Crawling)
            {
                if (!checkIfEquipped || _glowstickEquipped)
                {
                    if (!isAimingSomething)
                    {
                        float[] move = {4*CurrentOrientation.GetXOrientation() , 4*CurrentOrientation.GetYOrientation()};
                        bool canOmMoveHere = TestMoveHere(move, CurrentOrientation.IsHorizontal(), CurrentOrientation.IsVertical());
                        if (canOmMoveHere)
                        {
                            if (!_hasGlowstickOnFloor && ((Glowstick) PersistenceManager.Instance.InventoryPersistenceManager.GetItem(ItemManager.GLOWSTICK)).Count > 0)
                            {
                                return true;
                            }
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Placing is limited to the normal pack type, as is picking up; the placement itself is
        /// carried out by the state change.
        /// </summary>
        public void PutGlowstickOnTheFloor()
        {
            if (CanPutPickGlowsticks())
            {
                ActorStateMachine.TriggerChange(new PutGlowstickOnTheFloorChange(this));
            }
        }

        /// <summary>
        /// Finds the tile grid named GridHeroFloor in the parent tile layer. First throws
        /// InvalidOperationException when no grid has that name.
        /// </summary>
        public TileGrid GetGlowstickOnTheFloorGrid()
        {
            return ParentGrid.ParentTileLayer.TileGrids.First(grid => grid.Name == TileGrid.GridHeroFloor);
        }

        /// <summary>
        /// When the inventory holds no glowstick item yet, the item is fetched from ItemManager so
        /// its Count and MaxCount can still be read for the room check. The first overlapping
        /// object whose Id starts with the glowstick name is the one picked.
        /// </summary>
        private void PickGlowstickOnTheFloor()
        {
            if (CanPutPickGlowsticks())
            {
                Glowstick glowstick = (Glowstick) PersistenceManager.Instance.InventoryPersistenceManager.GetItem(ItemManager.GLOWSTICK);
                if (glowstick == null)
                {
                    glowstick = (Glowstick) ItemManager.Instance.GetItem(ItemManager.GLOWSTICK);
                }

                if (glowstick.MaxCount == 0 || glowstick.Count != glowstick.MaxCount)
                {
                    InteractiveObject interactiveObject = null;
                    InteractivesComponent.Instance.GetInteractiveObjectsIntersectingActor(this, 0f, 0f, false, TmpInteractiveObjects, true);
                    foreach (InteractiveObject item in TmpInteractiveObjects)
                    {
                        if (item.Id != null && item.Id.StartsWith(ItemManager.GLOWSTICK))
                        {
                            interactiveObject = item;
                            break;
                        }
                    }

                    if (interactiveObject != null)
                    {
                        Logger.Debug("picking glowstick stick " + interactiveObject.Id);
                        ActorStateMachine.TriggerChange(new PickGlowstickOnTheFloorChange(this, interactiveObject));
                    }
                }
            }
        }

        /// <summary>
        /// Only an equipped flashlight item receives per-frame updates.
        /// </summary>
        private void UpdateFlashlight(int elapsedMilliseconds)
        {
            if (_flashlightEquipped)
            {
                _flashlightItem.Update(elapsedMilliseconds);
            }
        }

        /// <summary>
        /// The flashlight's TexturePackName is a format filled with "crawl", "swim" or "walk";
        /// crawling takes precedence over swimming. The first texture for the current orientation
        /// becomes the light mask, and the orientation offsets position the light. The quad
        /// position is forced before Init re-initialises the light. When the name is missing, every
        /// available key is logged to help find the mismatch.
        /// </summary>
        private void UpdateFlashlightOrientation()
        {
            // Force orientation on Crawling value because some sprites are missing
            string walkTextureName = string.Format(_flashlightItem.TexturePackName, Crawling ? "crawl" : (Swimming ? "swim" : "walk"));
            if (_flashlightItem.TexturePackLibrary.TryGetValue(walkTextureName, out TexturePack pack))
            {
                Texture textureMask = pack.OrientationTextures[CurrentOrientation][0];
                _flashlightLight.UseTexture(textureMask);

                int[] offsets = pack.OrientationOffsets[CurrentOrientation];
                _flashlightLight.OffsetX = offsets[0];
                _flashlightLight.OffsetY = offsets[1];
                _flashlightLight.ForceQuadPositionUpdate();

                _flashlightLight.Init();
            }
            else
            {
                Logger.Error("Error while trying to find pack with name {0}", walkTextureName);
                Logger.Debug("Textures in pack lib : ");
                foreach (string item in _flashlightItem.TexturePackLibrary.Keys)
                {
                    Logger.Debug(" - {0}", item);
                }
            }
        }

        private void EquipGlowstick(bool equip)
        {
            EquipGlowstick(equip, false);
        }

        /// <summary>
        /// Equips or unequips the glowstick held in the inventory. The force flag skips the usual
        /// check against the current _glowstickEquipped flag. When no glowstick is in the
        /// inventory, the flags stay as they are, but the HUD and texture refresh below still run.
        /// </summary>
        private void EquipGlowstick(bool equip, bool force)
        {
            bool objEquip = false;
            bool objUnequip = false;

            EquipItem glowstick = (EquipItem)ItemManager.Instance.GetItemInInventory(ItemManager.GLOWSTICK);
            if (glowstick != null)
            {
                if (equip && (!_glowstickEquipped || force))
                {
                    glowstick.OnEquip();
                    if (glowstick != _primaryEquipedItem)
                    {
                        _primaryEquipedItem = glowstick;
                    }
                    _glowstickEquipped = true;
                    objEquip = true;
                }
                else if (!equip && (_glowstickEquipped || force))
                {
                    glowstick.OnUnequip();
                    if (glowstick == _primaryEquipedItem)
                    {
                        _primaryEquipedItem = null;
                    }
                    _glowstickEquipped = false;
                    objUnequip = true;
                }
            }

            if (objEquip)
            {
                // A new glowstick light is created for every equip; it starts on, with its colour
                // set to black.
                _glowstickLight = LightComponent.Instance.CreateGlowstickLight(this, GLOWSTICK_LIGHT_ID);
                _glowstickLight.On = true;
                _glowstickLight.Color = Color.Black;
            }
            if (objUnequip)
            {
                // On unequip, the light's base colour is handed back to the LightComponent before
                // the light is removed.
                LightComponent.Instance.PushGlowstickColor(_glowstickLight.BaseColor);
                LightComponent.Instance.RemoveGlowstickLight(_glowstickLight, true);
            }

            // Any exception from the HUD refresh is swallowed, so the texture option below is
            // still updated.
            try
            {
                UiComponent.Instance.GetHud().UpdateItemHud();
            }
            catch (Exception)
            {
            }

            // The texture option follows the flag: "glowstick" while equipped and "plain"
            // otherwise. The current state's pack is reapplied so the sprite changes immediately.
            _texturePackOption = _glowstickEquipped ? _heroTexturePackOptions[1] : _heroTexturePackOptions[0];
            if (ActorStateMachine.CurrentState is BeingState)
            {
                SetTexturePack(((BeingState) ActorStateMachine.CurrentState).TexturePack);
            }
        }

        private void EquipFlashlight(string type, bool equip)
        {
            EquipFlashlight(type, equip, false);
        }

        /// <summary>
        /// Same pattern as EquipGlowstick, for a flashlight found by item type. The light is
        /// created only when none exists and is added both to the hero's Lights and to the
        /// LightComponent. Unequipping fades it out and drops the reference, so the next equip
        /// builds a new one.
        /// </summary>
        private void EquipFlashlight(string type, bool equip, bool force)
        {
            bool objEquip = false;
            bool objUnequip = false;

            Flashlight flashlight = (Flashlight)ItemManager.Instance.GetItemInInventory(type);
            if (flashlight != null)
            {
                if (equip && (!_flashlightEquipped || force))
                {
                    flashlight.OnEquip();
                    if (flashlight != _primaryEquipedItem)
                    {
                        _primaryEquipedItem = flashlight;
                    }
                    _flashlightItem = flashlight;
                    _flashlightEquipped = true;
                    objEquip = true;
                }
                else if (!equip && (_flashlightEquipped || force))
                {
                    flashlight.OnUnequip();
                    if (flashlight == _primaryEquipedItem)
                    {
                        _primaryEquipedItem = null;
                    }
                    _flashlightItem = null;
                    _flashlightEquipped = false;
                    objUnequip = true;
                }
            }

            if (objEquip)
            {
                if (_flashlightLight == null)                   
                {
                    _flashlightLight = new FlashlightLight(this, _flashlightItem);
                    Lights.Add(_flashlightLight);
                    LightComponent.Instance.AddLight(_flashlightLight);
                }
                
                _flashlightLight.On = true;
                // The mask and offsets are set immediately, so a newly equipped flashlight matches
                // the current facing without waiting for an orientation change.
                UpdateFlashlightOrientation();
            }
            if (objUnequip)
            {
                LightComponent.Instance.RemoveLightWithFading(_flashlightLight, false, null);
                _flashlightLight = null;
            }

            try
            {
                UiComponent.Instance.GetHud().UpdateItemHud();
            }
            catch (Exception)
            {
            }

            // The flashlight's own options name becomes the texture option only when it is
            // equipped and was found. The quad texture and position are refreshed as well as the
            // pack.
            _texturePackOption = (_flashlightEquipped && flashlight != null) ? flashlight.FlashlightOptionsName : _heroTexturePackOptions[0];
            
            if (ActorStateMachine.CurrentState is BeingState)
            {
                SetTexturePack(((BeingState) ActorStateMachine.CurrentState).TexturePack);
                UpdateQuadTexture();
                UpdateQuadPosition();
            }
        }

        /// <summary>
        /// Input is frozen first for every death. When no ON_DEATH event is attached, the hero
        /// unequips, plays the death sound, stops looping its animation and, after 2000 ms, shows
        /// the death menu and unfreezes input with FreezeInput(0). The base handler runs in every
        /// case.
        /// </summary>
        public override bool OnDeath(Actor hitter)
        {
            // Freeze inputs
            InputComponent.Instance.FreezeInput(int.MaxValue);

            if (InteractiveObject.GetEventForType(BeingEventType.ON_DEATH) == null)
            {
                PrimaryEquipedItem = null;

                SoundFx sound = SoundMusicComponent.Instance.GetSound("Death Hero");
                SoundMusicComponent.Instance.Play(sound, this, null, 0, null);
                Loop = false;
                InputComponent.Instance.FreezeInput(int.MaxValue);
                
                TimerComponent.Instance.AddTimedCallback(2000, 0, true, false, () =>
                {
                    UiComponent.Instance.ShowDeathMenu();
                    InputComponent.Instance.FreezeInput(0);
                });
            }

            return base.OnDeath(hitter);
        }

        /// <summary>
        /// Feedback is scaled from the damage amount. A screen shake starts unless one is already
        /// running. A sepia shift runs for 200 ms, then its callback starts a 1300 ms shift with
        /// the flag set to true. For amount 10, the rumble gets 200 + 100 = 300 as its first
        /// argument and 0.1 + 40/100 = 0.5 as its second.
        /// </summary>
        public override bool OnDamage(Actor hitter, int amount)
        {
            if (!BlendComponent.Instance.Shaking)
            {
                BlendComponent.Instance.Shake(200, 10, 10);
            }

            if (!BlendComponent.Instance.ColorEffectRunning)
            {
                BlendComponent.Instance.ShiftToSepia(200, false, () => { BlendComponent.Instance.ShiftToSepia(1300, true, null); });
            }

            if (_playSoundWhenHurt)
            {
                // A random name is drawn from DamageSounds, which never returns null because of
                // its getter.
                SoundFx sound = SoundMusicComponent.Instance.GetSound(RandomUtil.Random(DamageSounds));
                SoundMusicComponent.Instance.Play(sound, this, null, 0, null);
            }

            GamepadManager.Instance.Rumble(200 + 10 * amount, 0.1f + 4 * amount / 100f);

            return base.OnDamage(hitter, amount);
        }

        /// <summary>
        /// With null type and null option, the name is looked up as given; this is how the swim hit
        /// and swim death packs are read. Otherwise the current health variant is first synced to
        /// BadlyInjured, as a side effect on _texturePackHealth. Candidate names are then tried
        /// from the most specific towards defaults. For TEXTURE_WALK with "devil", injured and
        /// "lantern", "hero_devil_injured_walk_lantern" is tried first, then
        /// "hero_devil_healthy_walk_lantern", then "hero_normal_injured_walk_lantern", and so on,
        /// ending with TEXTURE_DEFAULT.
        /// </summary>
        public TexturePack GetTexturePack(string textureName, string type, string option)
        {
            if (type == null && option == null)
            {
                return _texturePackLibrary[textureName];
            }

            if (_texturePackHealth == PACK_HEALTH_HEALTHY && BadlyInjured)
            {
                _texturePackHealth = PACK_HEALTH_INJURED;
            }
            else if (_texturePackHealth == PACK_HEALTH_INJURED && !BadlyInjured)
            {
                _texturePackHealth = PACK_HEALTH_HEALTHY;
            }
           
            // string.Format ignores arguments beyond the placeholders a format has, so
            // "hero_{0}_hit" with type "devil" yields "hero_devil_hit".
            _texturePackLibrary.TryGetValue(string.Format(textureName, type, _texturePackHealth, option), out TexturePack pack);
            if (pack == null)
            {
                _texturePackLibrary.TryGetValue(string.Format(textureName, type, _heroTexturePackHealthDefault, option), out pack);
            }
            if (pack == null)
            {
                _texturePackLibrary.TryGetValue(string.Format(textureName, _heroTexturePackTypeDefault, _texturePackHealth, option), out pack);
            }
            if (pack == null)
            {
                _texturePackLibrary.TryGetValue(string.Format(textureName, type, _texturePackHealth, _heroTexturePackOptionDefault), out pack);
            }
            if (pack == null)
            {
                _texturePackLibrary.TryGetValue(string.Format(textureName, _heroTexturePackTypeDefault, _texturePackHealth, _heroTexturePackOptionDefault), out pack);
            }
            if (pack == null)
            {
                _texturePackLibrary.TryGetValue(string.Format(textureName, _texturePackHealth, _heroTexturePackHealthDefault, _heroTexturePackOptionDefault), out pack);
            }
            if (pack == null)
            {
                _texturePackLibrary.TryGetValue(string.Format(textureName, _heroTexturePackTypeDefault, _heroTexturePackHealthDefault, option), out pack);
            }
            if (pack == null)
            {
                _texturePackLibrary.TryGetValue(string.Format(textureName, _heroTexturePackTypeDefault, _heroTexturePackHealthDefault, _heroTexturePackOptionDefault), out pack);
            }
            if (pack == null)
            {
                _texturePackLibrary.TryGetValue(TEXTURE_DEFAULT, out pack);
            }
           
            return pack;
        }

        public override TexturePack StillTexturePack
        {
            get {  return GetTexturePack(TEXTURE_STAND, _texturePackType, _texturePackOption); }
        }

        public override TexturePack WalkingTexturePack
        {
            get { return GetTexturePack(TEXTURE_WALK, _texturePackType, _texturePackOption);  }
        }

        public override TexturePack HitTexturePack
        {
            get { return GetTexturePack(TEXTURE_HIT, _texturePackType, _texturePackOption);  }
        }

        public override TexturePack DeadTexturePack
        {
            get { return GetTexturePack(TEXTURE_DEATH, _texturePackType, _texturePackOption);  }
        }

        /// <summary>
        /// The crawl, swim, push and place-glowstick formats have no {2}, so the empty option
        /// passed here never appears in the name.
        /// </summary>
        public TexturePack CrawlingMovingTexturePack
        {
            get { return GetTexturePack(TEXTURE_CRAWL_MOVE, _texturePackType, "");  }
        }

        public TexturePack CrawlingIdleTexturePack
        {
            get { return GetTexturePack(TEXTURE_CRAWL_WAIT, _texturePackType, "");  }
        }

        public TexturePack SwimmingMovingTexturePack
        {
            get { return GetTexturePack(TEXTURE_SWIM_MOVE, _texturePackType, "");  }
        }

        public TexturePack SwimmingIdleTexturePack
        {
            get { return GetTexturePack(TEXTURE_SWIM_WAIT, _texturePackType, "");  }
        }

        /// <summary>
        /// Passing null for both type and option makes GetTexturePack skip the fallback chain and
        /// read the fixed name directly.
        /// </summary>
        public TexturePack SwimmingHitTexturePack
        {
            get { return GetTexturePack(TEXTURE_SWIM_HIT, null, null); }
        }

        public TexturePack SwimmingDeathTexturePack
        {
            get { return GetTexturePack(TEXTURE_SWIM_DEATH, null, null); }
        }

        public TexturePack RunningTexturePack
        {
            get { return GetTexturePack(TEXTURE_RUN, _texturePackType, _texturePackOption);  }
        }

        public TexturePack PushTexturePack
        {
            get { return GetTexturePack(TEXTURE_PUSH, _texturePackType, "");  }
        }

        public TexturePack PutGlowstickOnFloorTexturePack
        {
            get { return GetTexturePack(TEXTURE_PUT_GLOWSTICK, _texturePackType, "");  }
        }

        public TexturePack PickGlowstickTexturePack
        {
            get { return GetTexturePack(TEXTURE_PICK, _texturePackType, _texturePackOption);  }
        }

        /// <summary>
        /// Placing and picking glowsticks, like quick switching, is allowed only with the normal
        /// pack type; the inventory also opens with the devil type.
        /// </summary>
        public bool CanPutPickGlowsticks()
        {
            return PACK_TYPE_NORMAL == _texturePackType;
        }

        public bool CanQuickSwitch()
        {
            return PACK_TYPE_NORMAL == _texturePackType;
        }

        public bool CanOpenInventory()
        {
            return PACK_TYPE_NORMAL == _texturePackType || PACK_TYPE_DEVIL == _texturePackType;
        }

        public InteractiveObject ActivableInteractiveObject
        {
            get { return _activableInteractiveObject; }
        }

        public ExpressionType DefaultExpressionType
        {
            get { return _defaultExpressionType; }
            set { _defaultExpressionType = value; }
        }

        /// <summary>
        /// Does nothing when the value matches the current item. The old item is unequipped through
        /// its specific path (glowstick, flashlight or plain OnUnequip), and the new one is
        /// equipped the same way. The field is then assigned directly, so it ends as the given
        /// value whatever the helper methods set along the way. Finally the state's texture pack
        /// and the HUD are refreshed.
        /// </summary>
        public EquipItem PrimaryEquipedItem
        {
            get { return _primaryEquipedItem; }
            set
            {
                if (value != _primaryEquipedItem)
                {
                    if (_primaryEquipedItem != null)
                    {
                        if (_primaryEquipedItem.ResName == ItemManager.GLOWSTICK)
                        {
                            EquipGlowstick(false);
                        }
                        else if (_primaryEquipedItem is Flashlight)
                        {
                            EquipFlashlight(_primaryEquipedItem.ResName, false);
                        }
                        else
                        {
                            _primaryEquipedItem.OnUnequip();
                        }
                    }

                    if (value != null)
                    {
                        if (value.ResName == ItemManager.GLOWSTICK)
                        {
                            EquipGlowstick(true);
                        }
                        else if (value is Flashlight)
                        {
                            EquipFlashlight(value.ResName, true);
                        }
                        else
                        {
                            value.OnEquip();
                        }
                    }

                    _primaryEquipedItem = value;

                    if (ActorStateMachine.CurrentState is BeingState)
                    {
                        SetTexturePack(((BeingState) ActorStateMachine.CurrentState).TexturePack);
                    }

                    UiComponent.Instance.GetHud().UpdateItemHud();
                }
            }
        }

        public bool FlashlightEquipped
        {
            get { return _flashlightEquipped; }
        }

        public Flashlight FlashlightItem
        {
            get { return _flashlightItem; }
        }

        public bool GlowstickEquipped
        {
            get { return _glowstickEquipped; }
        }
        
        /// <summary>
        /// The setter assigns ParentActor on the given light, so the value must not be null.
        /// </summary>
        public GlowstickLight GlowstickLight
        {
            get { return _glowstickLight; }
            set
            {
                _glowstickLight = value;
                _glowstickLight.ParentActor = this;
            }
        }

        public bool ItemEquipBlocked
        {
            get { return _itemEquipBlocked; }
            set
            {
                _itemEquipBlocked = value;
            }
        }

        /// <summary>
        /// Hides the base property with the hero-specific type. The getter casts the base value, so
        /// it throws if the base holds another state machine type; only InitStateMachine sets it.
        /// </summary>
        public new HeroStateMachine ActorStateMachine
        {
            get { return (HeroStateMachine) base.ActorStateMachine; }
            private set { base.ActorStateMachine = value; }
        }

        public Actor PushedActor
        {
            get { return _pushedActor; }
            set { _pushedActor = value; }
        }

        /// <summary>
        /// Clearing the walk action also ends any push in progress.
        /// </summary>
        public override GameAction CurrentWalkAction
        {
            get { return base.CurrentWalkAction; }
            set
            {
                if (value == null)
                {
                    PushedActor = null;
                }
                base.CurrentWalkAction = value;
            }
        }

        /// <summary>
        /// Crawling and Swimming come from the type of the current state. Flying reports the same
        /// as Swimming.
        /// </summary>
        public override bool Crawling
        {
            get { return ActorStateMachine.CurrentState is HeroStateCrouched; }
        }

        public bool Swimming
        {
            get { return ActorStateMachine.CurrentState is HeroStateSwimming; }
        }

        public override bool Flying
        {
            get { return Swimming; }
        }

        /// <summary>
        /// With Health 30, the hero is Injured (below 50) but not BadlyInjured (below 25), so the
        /// healthy texture variants are still used.
        /// </summary>
        public bool Injured
        {
            get { return Health < INJURED_HEALTH; }
        }

        public bool BadlyInjured
        {
            get { return Health < INJURED_BAD_HEALTH; }
        }

        public bool PlaySoundWhenHurt
        {
            set { _playSoundWhenHurt = value; }
        }

        /// <summary>
        /// Setting null stops the walking sound, and setting a sound switches to it. Both calls are
        /// skipped while the state machine does not exist yet.
        /// </summary>
        public SoundFx SprintingSound
        {
            get { return _sprintingSound; }
            set
            {
                if (value == null && ActorStateMachine != null)
                {
                    ActorStateMachine.StopWalkingSound();
                }

                _sprintingSound = value;

                if (value != null && ActorStateMachine != null)
                {
                    ActorStateMachine.ChangeWalkingSound();
                }
            }
        }

        /// <summary>
        /// Changing the type immediately reapplies the still pack. Changing the option only stores
        /// it, and takes effect the next time a pack is set.
        /// </summary>
        public string TexturePackType
        {
            get { return _texturePackType; }
            set
            {
                _texturePackType = value;
                SetTexturePack(StillTexturePack);
            }
        }

        public string TexturePackOption
        {
            get { return _texturePackOption; }
            set
            {
                _texturePackOption = value;
            }
        }

        /// <summary>
        /// Null maps to the default injury sounds in both the getter and the setter, so callers
        /// always get an array.
        /// </summary>
        public string[] DamageSounds
        {
            get
            {
                if (_damageSounds == null)
                {
                    _damageSounds = _defaultDamageSounds;
                }
                return _damageSounds;
            }
            set
            {
                if (value == null)
                {
                    value = _defaultDamageSounds;
                }
                _damageSounds = value;
            }
        }
        
        /// <summary>
        /// Carries the hero and the target object into the USE transition; OnFailure does nothing.
        /// </summary>
        private class ActivateCallback : SimpleSuccessCallback
        {
            internal Hero hero;
            internal InteractiveObject interactiveObject;

            public override void OnSuccess()
            {
                interactiveObject.OnActivate(hero);
            }

            public override void OnFailure()
            {
            }
        }
        
        private static readonly Logger Logger = LogManager.GetLogger(typeof(Hero));

        public static string ID = "hero";

        /// <summary>
        /// The distance, in the facing direction, at which UpdateActivation probes for activable
        /// objects.
        /// </summary>
        public static readonly int ACTIVATION_OFFSET = 10;

        /// <summary>
        /// Health thresholds: below 50 counts as Injured, and below 25 selects the injured texture
        /// variants in GetTexturePack.
        /// </summary>
        public static readonly int INJURED_HEALTH = 50;
        public static readonly int INJURED_BAD_HEALTH = 25;
        
        /// <summary>
        /// The fully expanded stand name with the default type, health and option. It is the final
        /// fallback in GetTexturePack.
        /// </summary>
        public static readonly string TEXTURE_DEFAULT = "hero_normal_healthy_stand_plain";
        public static readonly string TEXTURE_STAND = "hero_{0}_{1}_stand_{2}";
        public static readonly string TEXTURE_WALK = "hero_{0}_{1}_walk_{2}";
        public static readonly string TEXTURE_RUN = "hero_{0}_{1}_run_{2}";
        public static readonly string TEXTURE_HIT = "hero_{0}_hit";
        public static readonly string TEXTURE_DEATH = "hero_{0}_death";
        public static readonly string TEXTURE_CRAWL_WAIT = "hero_{0}_crawl_wait_plain";
        public static readonly string TEXTURE_CRAWL_MOVE = "hero_{0}_crawl_move_plain";
        public static readonly string TEXTURE_SWIM_WAIT = "hero_{0}_swim_wait_plain";
        public static readonly string TEXTURE_SWIM_MOVE = "hero_{0}_swim_move_plain";
        public static readonly string TEXTURE_SWIM_HIT = "hero_swim_hit";
        public static readonly string TEXTURE_SWIM_DEATH = "hero_swim_death";
        public static readonly string TEXTURE_PICK = "hero_{0}_{1}_pick_{2}";
        public static readonly string TEXTURE_PUSH = "hero_{0}_push_plain";
        public static readonly string TEXTURE_PUT_GLOWSTICK = "hero_{0}_place_glowstick";

        public static readonly string PACK_TYPE_NORMAL = "normal";
        public static readonly string PACK_TYPE_NOINVENTORY = "noinventory";
        public static readonly string PACK_TYPE_NOSUITCASE = "nosuitcase";
        public static readonly string PACK_TYPE_DEVIL = "devil";
        public static readonly string PACK_TYPE_COCOON = "cocoon";
        public static readonly string PACK_TYPE_DOMORI = "domori";

        public static readonly string PACK_HEALTH_HEALTHY = "healthy";
        public static readonly string PACK_HEALTH_INJURED = "injured";

        /// <summary>
        /// These lists supply the {0} and {1} values registered with each format in the
        /// constructor.
        /// </summary>
        public static readonly List<string> HeroTexturePackTypes = new List<string>{PACK_TYPE_NORMAL, PACK_TYPE_NOINVENTORY, PACK_TYPE_NOSUITCASE, PACK_TYPE_DEVIL, PACK_TYPE_COCOON, PACK_TYPE_DOMORI};
        private static readonly List<string> HeroTexturePackHealths = new List<string>{PACK_HEALTH_HEALTHY, PACK_HEALTH_INJURED};

        public static string SOUND_WALK_NORMAL = "footsteps_normal_mix";
        public static string SOUND_SPRINT_NORMAL = "footsteps_run_mix";

        public static readonly string GLOWSTICK_LIGHT_ID = "glowstick_light_hero";

        private readonly string[] _defaultDamageSounds = {"Hero injure 01", "Hero injure 02", "Hero injure 03"};
        /// <summary>
        /// Null until first read or set; DamageSounds then replaces null with the defaults.
        /// </summary>
        private string[] _damageSounds;

        private readonly TexturePackLibrary _texturePackLibrary;
        private readonly List<string> _heroTexturePackOptions;
        private readonly string _heroTexturePackTypeDefault;
        private readonly string _heroTexturePackHealthDefault;
        private readonly string _heroTexturePackOptionDefault;
        private string _texturePackType;
        private string _texturePackHealth;
        private string _texturePackOption;
        private bool _itemEquipBlocked;

        private EquipItem _primaryEquipedItem;
        
        /// <summary>
        /// _canPickGlowstick and _hasGlowstickOnFloor are recomputed by UpdateGlowstickPicking each
        /// frame and read by UseObject and UpdateExpression.
        /// </summary>
        private bool _glowstickEquipped;
        private GlowstickLight _glowstickLight;
        private bool _canPickGlowstick;
        private bool _hasGlowstickOnFloor;

        private bool _flashlightEquipped;
        private Flashlight _flashlightItem;
        private FlashlightLight _flashlightLight;

        private bool _playSoundWhenHurt = true;

        private SoundFx _sprintingSound;

        /// <summary>
        /// A non-null _pushedActor means a push is in progress. TestMove sets and clears it using
        /// the two probe zones built in InitZones.
        /// </summary>
        private Actor _pushedActor;
        private Zones _pushingHorizontalZones;
        private Zones _pushingVerticalZones;
        private InteractiveObject _activableInteractiveObject;
        private ExpressionType _defaultExpressionType = ExpressionType.NO_EXPRESSION;
    }
} // namespace game.actor
