/*
 * Swimming movement state. It takes walk actions the same way the walking state does. Whenever the
 * walk direction changes, it leaves a decaying momentum vector in the old direction, so the hero
 * drifts. At most one such vector is active at a time. On exit to another swimming state it adds
 * momentum for the last direction. The walking sound starts on entry and stops on exit, except
 * when the next state is HeroStateMoving or a subclass of it.
 */
using game.action;
using game.component;
using game.fsm.core;
using game.fsm.move.actor;
using game.fsm.move.being;
using game.interactive;
using game.physic;
using game.texture;
using game.sound;

namespace game.fsm.move.hero
{
    public class HeroStateSwimmingMoving : HeroStateSwimming
    {
        /// <summary>
        /// The most recent current action that was a walk action. It is cleared on entry and set to
        /// null after a non-walk action, which stops momentum from being added for that action.
        /// </summary>
        private GameAction previousWalkAction;
        /// <summary>
        /// The momentum vector added most recently. It is removed from the hero before a new one is
        /// added.
        /// </summary>
        private WalkActionMoveVector swimMomentumVector;

        public HeroStateSwimmingMoving(BeingStateMachine stateMachine) : base(stateMachine)
        {
        }

        public override bool OnEntry(IState previousState)
        {
            Parent.PixelPerfect = false;
            bool result = base.OnEntry(previousState);
            ((BeingStateMachine)StateMachine).PlayWalkingSound();
            previousWalkAction = null;

            return result;
        }

        public override TexturePack TexturePack
        {
            get
            {
                return Parent.SwimmingMovingTexturePack;
            }
        }

        public override bool OnUpdate(int elapsedMilliseconds)
        {
            if (Parent.NextWalkAction != null)
            {
                Parent.CurrentWalkAction = Parent.NextWalkAction;
                Parent.NextWalkAction = null;
                HandleMoveActionForMove(elapsedMilliseconds);
                HandleMoveActionForOrientation(elapsedMilliseconds);
            }
            else
            {
                Parent.CurrentWalkAction = null;
                StateMachine.TriggerTransition(ActorTransitions.STOP);
            }
            HandleMoveVectors(elapsedMilliseconds);

            return base.OnUpdate(elapsedMilliseconds);
        }

        protected override bool HandleMoveActionForOrientation(int elapsedMilliseconds)
        {
            bool result = base.HandleMoveActionForOrientation(elapsedMilliseconds);
            // Momentum is added only when the base handled the orientation and the current action
            // is a different object from the remembered one.
            if (result && previousWalkAction != Parent.CurrentWalkAction)
            {
                if (previousWalkAction != null)
                {
                    addMomentum(previousWalkAction);
                }
                previousWalkAction = Parent.CurrentWalkAction.IsWalkAction ? Parent.CurrentWalkAction : null;
            }
            return result;
        }

        public override bool OnExit(IState nextState)
        {
            if (nextState is HeroStateSwimming)
            {
                addMomentum(previousWalkAction);
            }

            bool result = base.OnExit(nextState);

            // The stop is skipped when moving out of the water into walking, because that state
            // starts the walking sound itself on entry.
            if (!(nextState is HeroStateMoving))
            {
                ((BeingStateMachine)StateMachine).StopWalkingSound();
            }

            return result;
        }

        private void addMomentum(GameAction walkAction)
        {
            // Momentum uses the fixed LIGHTMEDIUM weight and HIGH momentum, whatever the hero's
            // own values. Speed is WalkSpeed × 0.001 / weight, the third argument is momentum ×
            // 500, and SlowFactor is 0.0001 / momentum.
            float weight = MovableType.LIGHTMEDIUM.Weight;
            float momentum = MovableType.HIGH.Momentum;

            if (swimMomentumVector != null && Parent.MoveVectors.Contains(swimMomentumVector))
            {
                Parent.MoveVectors.Remove(swimMomentumVector);
            }
            swimMomentumVector = new WalkActionMoveVector(walkAction, Parent.WalkSpeed * 0.001f / weight, (long) (momentum * 500f));
            swimMomentumVector.SlowFactor = (float) (0.0001 / momentum);
            Parent.MoveVectors.Add(swimMomentumVector);
        }
    }
}
