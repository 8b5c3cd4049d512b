/*
 * Walking variant of the static mine. It keeps a standing and a walking texture pack for each of
 * the idle, detect and warn states, and picks between them by whether the actor state machine is
 * in a moving state. AfterInit saves the behaviour's speed and registers two listeners. One, on
 * the actor state machine, flips Moving as BeingStateMoving is entered or left, which reapplies
 * the texture at once. The other, on the mine state machine, stops the mine while it explodes or
 * deactivates and restores the saved speed in any other state. A finished deactivation kills the
 * mine.
 */
using game.fsm.core;
using game.fsm.move.being;
using game.interaction.behaviour;
using game.sound;
using game.texture;

namespace game.actor.mine
{
    public class MineMoving : MineStatic
    {
        /// <summary>
        /// Walking packs for idle, detect and warn. The standing packs are the base-class fields
        /// packIdle, packDetect and packWarn.
        /// </summary>
        private TexturePack _packIdleWalking;
        private TexturePack _packDetectWalking;
        private TexturePack _packWarnWalking;

        /// <summary>
        /// Backing field for Moving. PackIdle, PackDetect and PackWarn read it directly to choose
        /// the standing or the walking pack.
        /// </summary>
        private bool _moving;

        /// <summary>
        /// Speed captured in AfterInit and written back by the mine-state listener whenever the
        /// mine enters a state other than exploding, deactivating or deactivated.
        /// </summary>
        private SpeedType _originalSpeed;

        public MineMoving(string id, int tileX, int tileY, float z = 0) : base(id, tileX, tileY, z)
        {
        }

        /// <summary>
        /// Exploding, deactivating and deactivated get one pack each with no walking variant. The
        /// mine-state listener sets the speed to STOP in those states.
        /// </summary>
        protected override void InitTexturePacks()
        {
            packIdle = TexturePackManager.Instance.GetTexturePackForActor("foe_mine_02_idle_stand", this);
            _packIdleWalking = TexturePackManager.Instance.GetTexturePackForActor("foe_mine_02_idle_walk", this);

            packDetect = TexturePackManager.Instance.GetTexturePackForActor("foe_mine_02_detect_stand", this);
            _packDetectWalking = TexturePackManager.Instance.GetTexturePackForActor("foe_mine_02_detect_walk", this);

            packWarn = TexturePackManager.Instance.GetTexturePackForActor("foe_mine_02_warn_stand", this);
            _packWarnWalking = TexturePackManager.Instance.GetTexturePackForActor("foe_mine_02_warn_walk", this);

            packExploding = TexturePackManager.Instance.GetTexturePackForActor("foe_mine_01_exploding", this);
            packDeactivating = TexturePackManager.Instance.GetTexturePackForActor("foe_mine_01_deactivating", this);
            packDeactivated = TexturePackManager.Instance.GetTexturePackForActor("foe_mine_01_deactivated", this);
        }

        public override bool AfterInit()
        {
            // This must be read before the listeners are registered. If a STOP set by the
            // mine-state listener were captured here, the mine could never walk again.
            _originalSpeed = Behaviour.SpeedType;

            StateMachineListener<StateMachine> innerActorStateMachineListener = new InnerActorStateMachineListener(this);
            innerActorStateMachineListener.Active = true;
            ActorStateMachine.AddStateMachineListener(innerActorStateMachineListener);

            StateMachineListener<StateMachine> innerMineStaticMachineListener = new InnerMineStaticMachineListener(this);
            innerMineStaticMachineListener.Active = true;
            MineStateMachine.AddStateMachineListener(innerMineStaticMachineListener);

            // Once deactivation completes, the mine removes itself by killing itself.
            OnDeactivatedCallback = (mine) =>
            {
                Kill(this, false);
            };

            WalkingSound = SoundMusicComponent.Instance.GetSound("Mine Walk");

            return true;
        }

        /// <summary>
        /// Both still and walking requests resolve the same way. The stand or walk choice comes
        /// from _moving, not from which property the caller reads.
        /// </summary>
        public override TexturePack StillTexturePack => FindTexturePack();

        public override TexturePack WalkingTexturePack => FindTexturePack();

        /// <summary>
        /// Maps the current mine state to a pack. For idle, detect and warn, the Pack properties
        /// then choose by _moving. Exploding reuses the warn pack, and a null or unlisted state
        /// falls back to PackIdle.
        /// </summary>
        private TexturePack FindTexturePack()
        {
            MineState currentState = (MineState) MineStateMachine.CurrentState;
            if (currentState is MineStateIdle)
            {
                return PackIdle;
            }
            else if (currentState is MineStateDetect)
            {
                return PackDetect;
            }
            else if (currentState is MineStateWarn)
            {
                return PackWarn;
            }
            else if (currentState is MineStateDeactivated)
            {
                return PackDeactivated;
            }
            else if (currentState is MineStateDeactivating)
            {
                return PackDeactivating;
            }
            else if (currentState is MineStateExploding)
            {
                return PackWarn;
            }
            return PackIdle;
        }

        /// <summary>
        /// The setter does nothing when the value is unchanged, so repeated enter or exit events do
        /// not reset the animation. A real change reapplies FindTexturePack immediately, so the
        /// sprite swaps between stand and walk without waiting for a mine-state change.
        /// </summary>
        private bool Moving
        {
            get => _moving;
            set
            {
                if (_moving == value)
                {
                    return;
                }
                _moving = value;

                SetTexturePack(FindTexturePack());
            }
        }

        /// <summary>
        /// For example, a mine in MineStateIdle that is moving gets _packIdleWalking; once it stops
        /// it gets packIdle.
        /// </summary>
        public override TexturePack PackIdle
        {
            get
            {
                if (!_moving)
                {
                    return packIdle;
                }
                else
                {
                    return _packIdleWalking;
                }
            }
        }

        public override TexturePack PackDetect
        {
            get
            {
                if (!_moving)
                {
                    return packDetect;
                }
                else
                {
                    return _packDetectWalking;
                }
            }
        }

        public override TexturePack PackWarn
        {
            get
            {
                if (!_moving)
                {
                    return packWarn;
                }
                else
                {
                    return _packWarnWalking;
                }
            }
        }

        /// <summary>
        /// Watches the actor state machine and reports entry into and exit from BeingStateMoving to
        /// the parent's Moving flag.
        /// </summary>
        private class InnerActorStateMachineListener : StateMachineListener<StateMachine>
        {
            private readonly MineMoving _parent;

            public InnerActorStateMachineListener(MineMoving mine) : base(mine.ActorStateMachine)
            {
                _parent = mine;
            }

            public override void OnAfterStateEnter(IState enteringState, IState previousState)
            {
                if (enteringState is BeingStateMoving)
                {
                    _parent.Moving = true;
                }
                base.OnAfterStateEnter(enteringState, previousState);
            }

            /// <summary>
            /// Moving is cleared only when the moving state itself is exited. Exits from other
            /// states leave it alone.
            /// </summary>
            public override void OnAfterStateExit(IState exitingState, IState nextState)
            {
                if (exitingState is BeingStateMoving)
                {
                    _parent.Moving = false;
                }
                base.OnAfterStateExit(exitingState, nextState);
            }
        }

        /// <summary>
        /// Registered on the mine state machine in AfterInit. It drives the mine's speed from the
        /// mine's own state.
        /// </summary>
        private class InnerMineStaticMachineListener : StateMachineListener<StateMachine>
        {
            private readonly MineMoving _parent;

            public InnerMineStaticMachineListener(MineMoving mine) : base(mine.ActorStateMachine)
            {
                _parent = mine;
            }

            public override void OnAfterStateEnter(IState enteringState, IState previousState)
            {
                // Any state not in this list restores _originalSpeed. Going from warn back to
                // idle, for example, keeps the mine walking at its starting speed.
                if (enteringState is MineStateExploding || enteringState is MineStateDeactivating || enteringState is MineStateDeactivated)
                {
                    _parent.SpeedType = SpeedType.STOP;
                }
                else
                {
                    _parent.SpeedType = _parent._originalSpeed;
                }
                base.OnAfterStateEnter(enteringState, previousState);
            }
        }
    }
}
