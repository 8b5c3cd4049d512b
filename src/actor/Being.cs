/*
 * Being is the abstract base for living actors. Each frame it ticks a behaviour state machine, and
 * it tests moves with a fallback that sidesteps or slides around a blocking object. It keeps
 * health in the range up to 100 and turns damage, healing and death into events resolved on its
 * interactive object. ReceiveAction sends walk actions to NextWalkAction and keeps any other
 * action as pendingAction until UpdateAction clears it. The weapon follows every orientation
 * change, and the death path works only when the being is a FightingBeing.
 */
using game.action;
using game.component;
using game.fight.callback;
using game.fight.weapon;
using game.fsm.core;
using game.fsm.behaviour;
using game.fsm.move.being;
using game.interaction.behaviour;
using game.interaction.evnt.being;
using game.interactive;
using game.logger;
using game.sound;
using game.sprite;
using game.texture;
using game.zone;
using System;

namespace game.actor
{
    public abstract class Being : Actor
    {
        private static readonly Logger Logger = LogManager.GetLogger(typeof(Being));

        public static readonly float ANIMATE_FACTOR = 20;

        /// <summary>
        /// Created in InitStateMachine and rebuilt by the Behaviour setter. IsFriend, IsFoe,
        /// IsObject and TargetBeing treat a null machine as false or null, but ChangeMood and
        /// Update do not guard against it.
        /// </summary>
        protected BehaviourStateMachine behaviourStateMachine;
        /// <summary>
        /// Assigned only by the Behaviour setter. InitStateMachine builds its default Behaviour in
        /// a local, so this stays null until the setter runs, and while it is null CanDamage
        /// returns true.
        /// </summary>
        protected Behaviour behaviour;
        protected SoundFx walkingSound = null;

        /// <summary>
        /// Both flags are reset at the start of every UpdateMove and set by TestMove, so
        /// IsMoveEased and IsMoveBlocked describe only the current frame's move.
        /// </summary>
        protected bool moveEased = false;
        protected bool moveBlocked = false;

        /// <summary>
        /// Remembers the sidestep direction as [x, y], each -1, 0 or 1, from the last successful
        /// easing. Later frames then keep sliding the same way around an obstacle instead of
        /// recomputing it. It is cleared when a direct move succeeds or when easing fails.
        /// </summary>
        protected readonly int[] lastMoveEasing;
        /// <summary>
        /// Holds the last non-walk action from ReceiveAction. In this class UpdateAction just
        /// clears it.
        /// </summary>
        protected GameAction pendingAction = null;

        /// <summary>
        /// When true, easing slides around a blocker of any zone shape. When false, it slides only
        /// around circle and triangle zones.
        /// </summary>
        protected bool smartEasing = true;

        private Weapon weapon;
        /// <summary>
        /// Starts at 100. ChangeLife caps it at 100 after a non-lethal change, but the Health
        /// setter can store any value.
        /// </summary>
        private int health = 100;
        private bool alive;
        private float resistance;
        private bool _attacked;
        /// <summary>
        /// Blocks only negative offsets in ChangeLife. Healing still applies.
        /// </summary>
        private bool _invincible = false;

        public abstract TexturePack StillTexturePack { get; set; }
        public abstract TexturePack WalkingTexturePack { get; set; }

        public Being(string id, int tileX, int tileY, float z) : base(id, tileX, tileY, z)
        {
            this.alive = true;
            this.lastMoveEasing = new int[] { 0, 0 };
        }

        /// <summary>
        /// Installs the BeingStateMachine as the actor state machine and builds a behaviour state
        /// machine around a default behaviour with object mood, medium sight and normal speed.
        /// </summary>
        public override void InitStateMachine()
        {
            ActorStateMachine = new BeingStateMachine(this);
            Behaviour behaviour = new Behaviour(this);
            behaviour.MoodType = MoodType.OBJECT;
            behaviour.SightType = SightType.MEDIUM;
            behaviour.SpeedType = SpeedType.NORMAL;
            behaviourStateMachine = new BehaviourStateMachine(this, behaviour);
        }

        /// <summary>
        /// Returns the current TexturePack as it is. BeingDefault overrides this to look up and
        /// assign the still and walk packs.
        /// </summary>
        public override TexturePack InitTexturePack(string textureName, params int[] frames)
        {
            if (textureName == null && Texture != null)
            {
                Logger.Debug("> forcing texture name to default : {0} ", Texture.Name);
                textureName = Texture.Name;
            }

            return TexturePack;
        }

        public override void Update(int elapsedMilliseconds)
        {
            // The behaviour machine ticks only while Enabled and before the base update. The base
            // update runs in every case.
            if (Enabled)
            {
                behaviourStateMachine.Update(elapsedMilliseconds);
            }

            base.Update(elapsedMilliseconds);

            if (Game.Debug)
            {
                // Only in debug mode: the weapon is pointed the way the being faces and then draws
                // its debug shapes.
                if (Weapon != null)
                {
                    Weapon.SetCurrentOrientation(CurrentOrientation);
                    Weapon.DrawDebug();
                }
            }
        }

        public override void UpdateMove(int elapsedMilliseconds)
        {
            // A dead being skips the base movement, so both flags stay false for it.
            moveBlocked = false;
            moveEased = false;
            if (Alive)
            {
                base.UpdateMove(elapsedMilliseconds);
            }
        }

        protected override bool TestMove(float[] move)
        {
            // Tries the move as given first. If that fails, TestMoveEasing may rewrite the move
            // array in place, so the caller ends up moving along the eased direction.
            bool moveTested = TestMoveHere(move, true, true);
            if (moveTested)
            {
                moveEased = false;
                // A direct move succeeded, so the remembered sidestep direction is dropped.
                lastMoveEasing[0] = 0;
                lastMoveEasing[1] = 0;
            }
            else
            {
                moveTested = TestMoveEasing(move);
                moveEased = moveTested;
            }
            // Blocked means that both the direct test and every easing attempt failed.
            moveBlocked = !moveTested;
            return moveTested;
        }

        /// <summary>
        /// Tries fallback moves in a fixed order. A diagonal move tries two single-axis tests and
        /// stops there if both fail. A straight move first tries each perpendicular diagonal. It
        /// then tries to slide sideways around the first zone of BlockingInteractiveObject. The
        /// array is left holding whichever move passed, or the original move on failure.
        /// </summary>
        protected bool TestMoveEasing(float[] move)
        {

            bool moveTested = false;
            // moveValue is the larger absolute component, so a move of (0, -3) gives 3. It is the
            // step length used for every sidestep below.
            float moveValue = Math.Abs(move[0]) > Math.Abs(move[1]) ? Math.Abs(move[0]) : Math.Abs(move[1]);

            // try only x
            if (move[0] != 0 && move[1] != 0)
            {
                moveTested = TestMoveHere(move, true, false);
            }

            // try only y
            if (!moveTested && move[0] != 0 && move[1] != 0)
            {
                moveTested = TestMoveHere(move, false, true);
            }

            // try one axis if one is to 0
            if (!moveTested)
            {
                if (move[0] == 0 || move[1] == 0)
                {
                    // This is a vertical move. It tries (-v, y) and then (v, y): for example (0,
                    // -3) becomes (-3, -3) and then (3, -3).
                    if (move[0] == 0)
                    {
                        move[0] = -1 * moveValue;
                        moveTested = TestMoveHere(move, true, true);
                        if (!moveTested)
                        {
                            move[0] = 1 * moveValue;
                            moveTested = TestMoveHere(move, true, true);
                        }
                        // restore value if nothing was tested
                        if (!moveTested)
                        {
                            move[0] = 0;
                        }
                    }
                    else
                    {
                        // This is a horizontal move, so the same two diagonals are tried by
                        // changing the y component.
                        move[1] = -1 * moveValue;
                        moveTested = TestMoveHere(move, true, true);
                        if (!moveTested)
                        {
                            move[1] = 1 * moveValue;
                            moveTested = TestMoveHere(move, true, true);
                        }

                        // restore value if nothing was tested
                        if (!moveTested)
                        {
                            move[1] = 0;
                        }

                    }

                    // try easing
                    if (!moveTested)
                    {
                        Zone moveZone = null;
                        // Any exception while reading the blocker's zones leaves moveZone null,
                        // and easing is skipped without error.
                        try
                        {
                            if (BlockingInteractiveObject != null && BlockingInteractiveObject.Actor != null && BlockingInteractiveObject.Actor.Zones != null && BlockingInteractiveObject.Actor.Zones.Count > 0)
                            {
                                moveZone = BlockingInteractiveObject.Actor.Zones[0];
                            }
                        }
                        catch (Exception)
                        {
                        }

                        if (moveZone != null)
                        {
                            if (smartEasing || moveZone.ZoneShape == ZoneShape.CIRCLE || moveZone.ZoneShape == ZoneShape.TRIANGLE)
                            {
                                // move[0] is zero here only for a vertical move, because a failed
                                // sidestep restored it above.
                                if (move[0] == 0)
                                {
                                    // Saves the original vertical component so it can be put back
                                    // if the slide fails.
                                    float next = move[1];

                                    int offset;
                                    if (lastMoveEasing[0] != 0)
                                    {
                                        offset = lastMoveEasing[0];
                                    }
                                    else
                                    {
                                        // Slides away from the blocker. If the blocker's centre X
                                        // is 100 and this being's is 90, the offset is -1, and a
                                        // move of (0, -3) becomes (-3, 0). A remembered offset
                                        // takes priority, so the direction does not flip from
                                        // frame to frame.
                                        offset = moveZone.CenterX >= Zones[0].CenterX ? -1 : 1;
                                    }
                                    move[0] = offset * moveValue;
                                    move[1] = 0;
                                    moveTested = TestMoveHere(move, true, true);
                                    if (!moveTested)
                                    {
                                        move[0] = 0;
                                        move[1] = next;

                                        // The slide failed, so the move is restored and the memory
                                        // is cleared.
                                        lastMoveEasing[0] = 0;
                                        lastMoveEasing[1] = 0;
                                    }
                                    else
                                    {
                                        lastMoveEasing[0] = offset;
                                        lastMoveEasing[1] = 0;
                                    }
                                }
                                else
                                {
                                    // Mirror case for a horizontal move: it slides along Y away
                                    // from the blocker's centre, or the remembered way.
                                    float next = move[0];

                                    int offset;
                                    if (lastMoveEasing[1] != 0)
                                    {
                                        offset = lastMoveEasing[1];
                                    }
                                    else
                                    {
                                        offset = moveZone.CenterY >= Zones[0].CenterY ? -1 : 1;
                                    }
                                    move[0] = 0;
                                    move[1] = offset * moveValue;
                                    moveTested = TestMoveHere(move, true, true);
                                    if (!moveTested)
                                    {
                                        move[0] = next;
                                        move[1] = 0;

                                        lastMoveEasing[0] = 0;
                                        lastMoveEasing[1] = 0;
                                    }
                                    else
                                    {
                                        lastMoveEasing[0] = 0;
                                        lastMoveEasing[1] = offset;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return moveTested;
        }

        /// <summary>
        /// The base version only discards the pending action.
        /// </summary>
        public virtual void UpdateAction(int elapsedMilliseconds)
        {
            if (pendingAction != null)
            {
                pendingAction = null;
            }
        }

        public override void UpdateZOrdering()
        {
            try
            {
                // Falls back to the base ordering when the being has no interactive object or no
                // zones.
                if (InteractiveObject == null || Zones.Count == 0)
                {
                    base.UpdateZOrdering();
                }
                else
                {
                    // Sorts by the bottom of the first zone. For a bottom of 70 and grid index 2,
                    // the window is 70/32 = 2 and ZOrder = 200000 + 700 - 2 = 200698. A being
                    // lower on screen sorts higher, and the grid index breaks ties.
                    // base.UpdateZOrdering runs after ZOrder is set.
                    int zOrderBottom = Zones[0].Bottom;
                    int window = (zOrderBottom / 32);
                    ZOrder = window * 100000 + (zOrderBottom) * 10 - ParentGrid.Index;
                    base.UpdateZOrdering();
                }
            }
            catch (Exception t)
            {
                // Any failure is logged and the base ordering is used instead.
                Logger.Warn(t, "Error while computing zone based z sort");
                base.UpdateZOrdering();
            }
        }

        public override void ReceiveAction(GameAction action)
        {
            // Null actions and any action received while disabled are dropped.
            if (action != null && Enabled)
            {
                if (action.IsWalkAction)
                {
                    // Walk actions go to NextWalkAction and never replace pendingAction.
                    NextWalkAction = action;
                    return;
                }

                pendingAction = action;
            }
        }

        protected virtual void UseObject(GameAction pendingAction)
        {
            // The action passed in is not read. It always triggers the weapon attack.
            UseWeapon();
        }

        protected virtual void UseObjectSecondaryAction()
        {
        }

        ///*
        // * BEHAVIOUR OBJECT METHODS
        // */

        public virtual Behaviour Behaviour
        {
            // Only a live being accepts a new behaviour. The current state of the old machine is
            // deactivated before a fresh machine is built, and SpeedType is copied from the new
            // behaviour. For a dead being the value is logged and ignored.
            set
            {
                if (Alive)
                {
                    behaviour = value;
                    behaviourStateMachine?.CurrentState?.SetActive(false, null);
                    behaviourStateMachine = new BehaviourStateMachine(this, behaviour);
                    SpeedType = behaviour.SpeedType;
                }
                else
                {
                    Logger.Debug("Cannot set behaviour for being {0} as he's dead", Id);
                }
            }
            get
            {
                return behaviour;
            }
        }

        public void ChangeMood(MoodType moodType)
        {
            behaviourStateMachine.ChangeMood(moodType);
        }

        /// <summary>
        /// The target is stored in the behaviour state machine, so it belongs to whichever machine
        /// is current. Setting it is a no-op, and reading it gives null, while no machine exists.
        /// </summary>
        public Being TargetBeing
        {
            set
            {
                if (behaviourStateMachine != null)
                {
                    behaviourStateMachine.TargetBeing = value;
                }
            }
            get
            {
                return behaviourStateMachine == null ? null : behaviourStateMachine.TargetBeing;
            }
        }

        ///*
        // * FIGHT INTERFACE METHODS 
        // */
        public override bool IsFriend()
        {
            // All three fight-role queries return false when there is no behaviour state machine.
            return (behaviourStateMachine != null) && behaviourStateMachine.IsFriend();
        }

        public override bool IsFoe()
        {
            return (behaviourStateMachine != null) && behaviourStateMachine.IsFoe();
        }

        public override bool IsObject()
        {
            return (behaviourStateMachine != null) && behaviourStateMachine.IsObject();
        }

        public bool IsSneaking()
        {
            // True only when the interactive object is an InteractiveCharacter whose Sneaking flag
            // is set.
            return InteractiveObject is InteractiveCharacter && (((InteractiveCharacter)InteractiveObject).Sneaking);
        }

        public bool IsBeingInReach(Being targetBeing)
        {
            return IsBeingInReach(targetBeing, CurrentOrientation);
        }

        /// <summary>
        /// Points the weapon the requested way for the reach check, then restores the being's own
        /// orientation, so the probe leaves the weapon as it was. Returns false when there is no
        /// weapon.
        /// </summary>
        public virtual bool IsBeingInReach(Being targetBeing, OrientationType orientation)
        {
            if (Weapon == null) return false;
            Weapon.SetCurrentOrientation(orientation);
            bool result = Weapon.IsBeingInReach(targetBeing);
            Weapon.SetCurrentOrientation(CurrentOrientation);
            return result;
        }

        public bool UseWeapon()
        {
            // Triggers the attack change and always reports success.
            ActorStateMachine.TriggerChange(new AttackChange(this));
            return true;
        }

        /// <summary>
        /// A positive offset heals and a negative one damages. Nothing changes once health is zero
        /// or below. For health 30 and offset -40, health becomes -10 and the kill path runs unless
        /// callback.OnKill returns false, in which case health stays at -10 and later calls are
        /// ignored. An invincible being keeps its health, but the damage callback and OnDamage
        /// still run because they check the sign of the offset. After a non-lethal change the
        /// result is capped, so 90 + 25 becomes 100, and a Being hitter becomes the target, heals
        /// included.
        /// </summary>
        public void ChangeLife(Actor hitter, int lifeOffset, FightCallback callback = null)
        {
            Logger.Info("{0} is {1} by {2} for {3} points", Id, (lifeOffset > 0 ? "healed" : "damaged"), (hitter != null ? hitter.Id : "no one"), lifeOffset);
            if (health > 0)
            {
                if (lifeOffset > 0 || (lifeOffset < 0 && !_invincible)) {
                    health += lifeOffset;
                }
                Logger.Info("{0} life is {1} points", Id, health);
                if (health <= 0)
                {
                    if (callback == null || callback.OnKill(hitter, this, lifeOffset))
                    {
                        Kill(hitter, true);
                    }
                }
                else
                {
                    if (lifeOffset < 0)
                    {
                        if (callback == null || callback.OnDamage(hitter, this, lifeOffset))
                        {
                            OnDamage(hitter, -lifeOffset);
                        }
                    }
                    else if (lifeOffset > 0)
                    {
                        if (callback == null || callback.OnHeal(hitter, this, lifeOffset))
                        {
                            OnHeal(hitter, lifeOffset);
                        }
                    }
                    if (health > 100)
                    {
                        health = 100;
                    }

                    if (hitter is Being)
                    {
                        TargetBeing = (Being)hitter;
                    }
                }
            }
        }

        /// <summary>
        /// Death is cancelled when OnBeforeDeath returns true, which in this class means an
        /// ON_BEFORE_DEATH event existed and was resolved. The cast requires this being to be a
        /// FightingBeing. The death change and the DIE transition are triggered first. Then health,
        /// the alive flag, expression visibility and solidity are cleared, the z-order is
        /// refreshed, and finally the ON_DEATH event runs.
        /// </summary>
        public void Kill(Actor hitter, bool animate)
        {
            if (!OnBeforeDeath(hitter))
            {
                BehaviourStateMachine.TriggerChange(animate ? new DeathChange((FightingBeing)this) : (Change)new InstantDeathChange((FightingBeing)this));
                ActorStateMachine.TriggerTransition(BeingTransitions.DIE);

                health = 0;
                alive = false;
                Expression.Visible = false;
                InteractiveObject.SetSolid(false);
                ForceZOrderingUpdate();
                OnDeath(hitter);
            }
        }

        public bool CanDamage(Being otherBeing)
        {
            // Only beings whose behaviours share a mood type cannot damage each other. If either
            // behaviour is null, damage is allowed.
            return (behaviour == null || otherBeing.Behaviour == null || behaviour.MoodType != otherBeing.Behaviour.MoodType);
        }

        public void Attack(Being otherBeing)
        {
            // reset expression when attacking
            Expression.ExpressionType = game.expression.ExpressionType.NO_EXPRESSION;

            ActorStateMachine.TriggerChange(new AttackChange(this));
        }

        public virtual void Attacked(Being otherBeing)
        {
        }

        public override bool SetCurrentOrientation(OrientationType currentOrientation, bool force)
        {
            bool orientationChanged = base.SetCurrentOrientation(currentOrientation, force);
            // The weapon is turned only when the orientation really changed.
            if (orientationChanged && weapon != null)
            {
                weapon.SetCurrentOrientation(currentOrientation);
            }
            return orientationChanged;
        }

        public virtual bool OnDamage(Actor hitter, int amount)
        {
            // Each hook returns true when an event of its type exists and was resolved, and false
            // when there is none.
            return Resolve(InteractiveObject.GetEventForType(BeingEventType.ON_DAMAGE), hitter);
        }

        public virtual bool OnBeforeDeath(Actor hitter)
        {
            return Resolve(InteractiveObject.GetEventForType(BeingEventType.ON_BEFORE_DEATH), hitter);
        }

        public virtual bool OnDeath(Actor hitter)
        {
            return Resolve(InteractiveObject.GetEventForType(BeingEventType.ON_DEATH), hitter);
        }

        public bool OnHeal(Actor hitter, int amount)
        {
            return Resolve(InteractiveObject.GetEventForType(BeingEventType.ON_HEAL), hitter);
        }

        private bool Resolve(BeingEvent beingEvent, Actor activator)
        {
            // The result shows only whether an event existed. It does not reflect what
            // beingEvent.Resolve did.
            bool ret = false;
            if (beingEvent != null)
            {
                Logger.Debug("resolving {0} for {1} by {2}", beingEvent as object, Id, activator as object);
                ret = true;
                beingEvent.Resolve(activator, this);
            }

            return ret;
        }

        public Weapon Weapon
        {
            set
            {
                weapon = value;
            }
            get
            {
                return weapon;
            }
        }

        public int Health
        {
            // Bypasses the cap and the kill handling, so setting 0 here does not kill the being.
            set
            {
                health = value;
            }
            get
            {
                return health;
            }
        }

        public float Resistance
        {
            set
            {
                resistance = value;
            }
            get
            {
                return resistance;
            }
        }

        public bool Alive
        {
            // Changes only the flag. Health and the state machines are left alone.
            set
            {
                alive = value;
            }

            get
            {
                return alive;
            }
        }

        public bool IsAttacked
        {
            set
            {
                // Logs and stores only real changes.
                if (_attacked != value)
                {
                    Logger.Debug("{0} : Set attacked to {1} , was {2}", Id, value, _attacked);
                    _attacked = value;
                }
            }

            get
            {
                return _attacked;
            }
        }

        public SoundFx WalkingSound
        {
            get
            {
                return this.walkingSound;
            }
            set
            {
                // When cleared, the playing walking sound is stopped before the field is emptied.
                // When set, the value is stored first so that ChangeWalkingSound picks up the new
                // sound. Both steps are skipped before a state machine exists.
                if (value == null && ActorStateMachine != null)
                {
                    ActorStateMachine.StopWalkingSound();
                }
                this.walkingSound = value;
                if (value != null && ActorStateMachine != null)
                {
                    ActorStateMachine.ChangeWalkingSound();
                }
            }
        }

        /// <summary>
        /// Hides the base property with a typed view. The cast throws if the base holds a machine
        /// that is not a BeingStateMachine.
        /// </summary>
        public new BeingStateMachine ActorStateMachine
        {
            get
            {
                return (BeingStateMachine)base.ActorStateMachine;
            }
            protected set
            {

                base.ActorStateMachine = value;
            }
        }

        public BehaviourStateMachine BehaviourStateMachine
        {
            get
            {
                return behaviourStateMachine;
            }
        }

        public bool IsMoveEased
        {
            get
            {
                return moveEased;
            }
        }

        public bool IsMoveBlocked
        {
            get
            {
                return moveBlocked;
            }
        }

        public GameAction PendingAction
        {
            get
            {
                return pendingAction;
            }
        }

        public bool Invincible
        {
            get
            {
                return _invincible;
            }
            set
            {
                _invincible = value;
            }
        }
    }
}
