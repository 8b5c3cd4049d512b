/*
 * Builds the hero's movement state machine on top of the being machine. CreateStates makes the
 * hero-only states (sprinting, pushing, item change, crouching, swimming) and swaps in hero
 * versions of the hit and moving states. InitStates then wires transitions between these states
 * and the inherited ones, so it relies on CreateStates having run first. Every Update recomputes
 * the sprint flag before the base update runs the current state, so states that read Sprinting see
 * the value for the current frame. The walking-sound methods choose the sprint sound or the walk
 * sound by checking whether the current state is the sprinting state.
 */
using game.actor;
using game.fsm.move.actor;
using game.fsm.move.being;
using game.input;
using game.logger;
using game.sound;

namespace game.fsm.move.hero
{
    public class HeroStateMachine : BeingStateMachine
    {
        /// <summary>
        /// One static logger is shared by every instance and is also handed to the base
        /// constructor.
        /// </summary>
        private static readonly Logger Logger = LogManager.GetLogger(typeof(HeroStateMachine));

        private ActorState _statePushing;
        private ActorState _stateChangingItem;
        /// <summary>
        /// The swimming fields are typed HeroStateSwimming, and the crouch hit field is a plain
        /// ActorState, because the crouch hit reuses the generic being hit state.
        /// </summary>
        private HeroStateSprinting _stateSprinting;
        private HeroStateCrouched _stateCrouchedIdle;
        private HeroStateCrouched _stateCrouchedMoving;
        private ActorState _stateCrouchedHit;
        private HeroStateSwimming _stateSwimIdle;
        private HeroStateSwimming _stateSwimMoving;
        private HeroStateSwimming _stateSwimHit;
        private HeroStateSwimming _stateSwimDead;
        /// <summary>
        /// Rewritten on every Update from the forced-run flag and the run input. A value set
        /// through Sprinting therefore lasts only until the next Update.
        /// </summary>
        private bool _sprinting;

        public HeroStateMachine(Hero parent) : base(parent, Logger)
        {
        }

        public override bool CreateStates()
        {
            base.CreateStates();

            // These run after base.CreateStates, so they replace whatever the base assigned to
            // stateHit and stateMoving. The method returns true whatever the base returned.
            stateHit = new HeroStateHit(this);
            stateMoving = new HeroStateMoving(this);
            _statePushing = new HeroStatePushing(this);
            _stateChangingItem = new HeroStateChangingItem(this);
            _stateSprinting = new HeroStateSprinting(this);
            _stateCrouchedIdle = new HeroStateCrouchedIdle(this);
            _stateCrouchedMoving = new HeroStateCrouchedMoving(this);
            // Crouched hits use the generic BeingStateHit, not HeroStateHit. Its own wiring sends
            // STOP back to crouched idle instead of normal idle.
            _stateCrouchedHit = new BeingStateHit(this);
            _stateSwimIdle = new HeroStateSwimmingIdle(this);
            _stateSwimMoving = new HeroStateSwimmingMoving(this);
            _stateSwimHit = new HeroStateSwimmingHit(this);
            _stateSwimDead = new HeroStateSwimmingDead(this);

            return true;
        }

        public override bool InitStates()
        {
            // The base wiring runs first, and the hero transitions are then added on top of
            // inherited states such as stateIdle and stateMoving. In the crouch and swim states,
            // USE maps back to that mode's idle state, and HIT and DIE go to that mode's own hit
            // and dead states. CROUCH_START and SWIM_START lead to the idle variant from stateIdle
            // and to the moving variant from stateMoving.
            base.InitStates();

            // SPRINTING
            AddState(_stateSprinting)
                .SetTransition(HeroTransitions.SPRINT_STOP, stateMoving)
                .SetTransition(HeroTransitions.BLOCK, stateBlocked)
                .SetTransition(HeroTransitions.FREEZE, stateFrozen)
                .SetTransition(HeroTransitions.STOP, stateIdle)
                .SetTransition(BeingTransitions.HIT, stateHit)
                .SetTransition(BeingTransitions.DIE, stateDead)
                .SetTransition(HeroTransitions.CHANGE_ITEM, _stateChangingItem)
                .SetTransition(HeroTransitions.CROUCH_START, _stateCrouchedIdle)
                .SetTransition(BeingTransitions.USE, stateUsing)
                .SetTransition(HeroTransitions.PUSH, _statePushing)
                .SetTransition(HeroTransitions.PLAY_ANIMATION, statePlayAnimation)
                ;

            // MOVING
            stateMoving
                .SetTransition(HeroTransitions.SPRINT_START, _stateSprinting);

            // PUSHING
            AddState(_statePushing)
                .SetTransition(HeroTransitions.BLOCK, stateBlocked)
                .SetTransition(HeroTransitions.FREEZE, stateFrozen)
                .SetTransition(HeroTransitions.STOP, stateIdle)
                .SetTransition(HeroTransitions.MOVE, stateMoving)
                .SetTransition(BeingTransitions.HIT, stateHit)
                .SetTransition(BeingTransitions.DIE, stateDead)
                .SetTransition(HeroTransitions.PLAY_ANIMATION, statePlayAnimation)
                ;

            // MOVING
            stateMoving
                .SetTransition(HeroTransitions.PUSH, _statePushing);

            // IDLE
            stateIdle
                .SetTransition(HeroTransitions.PUSH, _statePushing);

            // CHANGING_ITEM
            AddState(_stateChangingItem)
                .SetTransition(HeroTransitions.BLOCK, stateBlocked)
                .SetTransition(HeroTransitions.FREEZE, stateFrozen)
                .SetTransition(HeroTransitions.STOP, stateIdle)
                .SetTransition(HeroTransitions.MOVE, stateMoving)
                .SetTransition(BeingTransitions.HIT, stateHit)
                .SetTransition(BeingTransitions.DIE, stateDead)
                ;

            // MOVING
            stateMoving
                .SetTransition(HeroTransitions.CHANGE_ITEM, _stateChangingItem);

            // IDLE
            stateIdle
                .SetTransition(HeroTransitions.CHANGE_ITEM, _stateChangingItem);

            // CROUCHED_IDLE
            AddState(_stateCrouchedIdle)
                .SetTransition(HeroTransitions.MOVE, _stateCrouchedMoving)
                .SetTransition(HeroTransitions.CROUCH_STOP, stateIdle)
                .SetTransition(HeroTransitions.CHANGE_ITEM, _stateChangingItem)
                .SetTransition(BeingTransitions.USE, _stateCrouchedIdle)
                .SetTransition(HeroTransitions.STOP, _stateCrouchedIdle)
                .SetTransition(BeingTransitions.HIT, _stateCrouchedHit)
                .SetTransition(BeingTransitions.DIE, stateDead)
                .SetTransition(HeroTransitions.PLAY_ANIMATION, statePlayAnimation)
                ;

            // IDLE
            stateIdle
                .SetTransition(HeroTransitions.CROUCH_START, _stateCrouchedIdle);

            // CROUCHED_MOVING
            AddState(_stateCrouchedMoving)
                .SetTransition(HeroTransitions.STOP, _stateCrouchedIdle)
                .SetTransition(HeroTransitions.CROUCH_STOP, stateMoving)
                .SetTransition(HeroTransitions.CHANGE_ITEM, _stateChangingItem)
                .SetTransition(BeingTransitions.USE, _stateCrouchedIdle)
                .SetTransition(BeingTransitions.HIT, _stateCrouchedHit)
                .SetTransition(BeingTransitions.DIE, stateDead)
                ;

            // MOVING
            stateMoving
                .SetTransition(HeroTransitions.CROUCH_START, _stateCrouchedMoving)
                .SetTransition(HeroTransitions.PLAY_ANIMATION, statePlayAnimation)
                ;

            // CROUCH_HIT
            AddState(_stateCrouchedHit)
                .SetTransition(HeroTransitions.STOP, _stateCrouchedIdle)
                .SetTransition(BeingTransitions.DIE, stateDead)
                .SetTransition(HeroTransitions.PLAY_ANIMATION, statePlayAnimation)
                ;

            // SWIM_IDLE
            AddState(_stateSwimIdle)
                .SetTransition(HeroTransitions.MOVE, _stateSwimMoving)
                .SetTransition(HeroTransitions.SWIM_STOP, stateIdle)
                .SetTransition(HeroTransitions.CHANGE_ITEM, _stateChangingItem)
                .SetTransition(BeingTransitions.USE, _stateSwimIdle)
                .SetTransition(HeroTransitions.STOP, _stateSwimIdle)
                .SetTransition(BeingTransitions.HIT, _stateSwimHit)
                .SetTransition(BeingTransitions.DIE, _stateSwimDead)
                .SetTransition(HeroTransitions.PLAY_ANIMATION, statePlayAnimation)
                ;

            // IDLE
            stateIdle
                .SetTransition(HeroTransitions.SWIM_START, _stateSwimIdle);

            // SWIM_MOVING
            AddState(_stateSwimMoving)
                .SetTransition(HeroTransitions.STOP, _stateSwimIdle)
                .SetTransition(HeroTransitions.SWIM_STOP, stateMoving)
                .SetTransition(HeroTransitions.CHANGE_ITEM, _stateChangingItem)
                .SetTransition(BeingTransitions.USE, _stateSwimIdle)
                .SetTransition(BeingTransitions.HIT, _stateSwimHit)
                .SetTransition(BeingTransitions.DIE, _stateSwimDead);
            // From swim moving, SWIM_STOP lands in stateMoving, while from swim idle it lands in
            // stateIdle. DIE in any swim state leads to _stateSwimDead, which is added with no
            // outgoing transitions.
            ;

            // MOVING
            stateMoving
                .SetTransition(HeroTransitions.SWIM_START, _stateSwimMoving)
                .SetTransition(HeroTransitions.PLAY_ANIMATION, statePlayAnimation)
                ;

            // SWIM_HIT
            AddState(_stateSwimHit)
                .SetTransition(HeroTransitions.STOP, _stateSwimIdle)
                .SetTransition(BeingTransitions.DIE, _stateSwimDead)
                .SetTransition(HeroTransitions.PLAY_ANIMATION, statePlayAnimation)
                ;

            // SWIM_DEAD
            AddState(_stateSwimDead)
                ;

            // The method returns the result of this base.InitStates call.
            return base.InitStates();
        }

        /// <summary>
        /// The flag is true when forced running is on, or when input is accepted and run is
        /// pressed. For example, if ForceRun is false and Inputable is false, the flag is false
        /// even while run is held.
        /// </summary>
        public override void Update(int elapsedMilliseconds)
        {
            _sprinting = game.interaction.action.hero.HeroStateRun.ForceRun
                || (InputComponent.Instance.Inputable && InputComponent.Instance.IsRunPressed);

            base.Update(elapsedMilliseconds);
        }

        /// <summary>
        /// The sprint sound is chosen only while the sprinting state is current. If the chosen
        /// sound is null, nothing is played or logged.
        /// </summary>
        public override void PlayWalkingSound()
        {
            Hero hero = (Hero)Parent;
            var sound = CurrentState == _stateSprinting ? hero.SprintingSound : hero.WalkingSound;
            var type = CurrentState == _stateSprinting ? "sprinting" : "walking";
            if (sound != null)
            {
                Logger.Debug("Play {0} sound for {1}", type, Parent);
                SoundMusicComponent.Instance.Play(sound, Parent, walkingSoundChannel);
            }
        }

        /// <summary>
        /// The channel is stopped only when the chosen sound exists, even though StopSound itself
        /// only needs the channel.
        /// </summary>
        public override void StopWalkingSound()
        {
            Hero hero = (Hero)Parent;
            var sound = CurrentState == _stateSprinting ? hero.SprintingSound : hero.WalkingSound;
            var type = CurrentState == _stateSprinting ? "sprinting" : "walking";
            if (sound != null)
            {
                Logger.Debug("Stop {0} sound for {1}", type, Parent);
                SoundMusicComponent.Instance.StopSound(walkingSoundChannel);
            }
        }

        /// <summary>
        /// Read by HeroStateMoving and HeroStateSprinting to decide whether to start or stop
        /// sprinting.
        /// </summary>
        public bool Sprinting
        {
            get
            {
                return _sprinting;
            }
            set
            {
                _sprinting = value;
            }
        }

        public ActorState StateChangingItem
        {
            get { return _stateChangingItem; }
        }
    }
}
