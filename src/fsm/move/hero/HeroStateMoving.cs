/*
 * Walking state for the hero. Each update takes the queued walk action and first checks whether to
 * start sprinting, then whether to start pushing. If neither applies, it makes the queued action
 * current and moves and turns the hero. When no action is queued, it clears the current action and
 * asks for STOP. Move vectors are applied on every update. The walking sound starts on entry and
 * stops on exit, and HeroStateSprinting reuses all of this through HandleRun.
 */
using game.fsm.core;
using game.fsm.move.being;
using game.interaction.behaviour;
using game.texture;

namespace game.fsm.move.hero
{
    public class HeroStateMoving : HeroState
    {
        public HeroStateMoving(HeroStateMachine stateMachine) : base(stateMachine)
        {
        }

        public override TexturePack TexturePack
        {
            get
            {
                return Parent.WalkingTexturePack;
            }
        }

        public override bool OnEntry(IState previousState)
        {
            Parent.PixelPerfect = false;
            Parent.Loop = true;
            ((BeingStateMachine)StateMachine).PlayWalkingSound();
            return base.OnEntry(previousState);
        }

        public override bool OnUpdate(int elapsedMilliseconds)
        {
            if (Parent.NextWalkAction != null)
            {
                // Sprinting is checked before pushing, so a hero who is sprinting into an object
                // keeps sprinting.
                if (HandleRun())
                {
                    return false;
                }
                else if (Parent.PushedActor != null)
                {
                    // Pushing starts only while the hero's action move vector still has speed or
                    // has not expired. Otherwise control falls through to normal walking. The
                    // queued action is left in place here, so the pushing state uses it on its
                    // next update.
                    if (Parent.ActionMoveVector.Speed != 0 || !Parent.ActionMoveVector.Expired)
                    {
                        StateMachine.TriggerTransition(HeroTransitions.PUSH);
                        HandleMoveVectors(elapsedMilliseconds);

                        return false;
                    }
                }
                Parent.CurrentWalkAction = Parent.NextWalkAction;
                Parent.NextWalkAction = null;
                HandleMoveActionForMove(elapsedMilliseconds);
                HandleMoveActionForOrientation(elapsedMilliseconds);
            }
            else
            {
                // Move vectors are still applied below, so any remaining vectors keep moving the
                // hero while STOP is requested.
                Parent.CurrentWalkAction = null;
                StateMachine.TriggerTransition(HeroTransitions.STOP);
            }
            HandleMoveVectors(elapsedMilliseconds);

            return false;
        }

        /// <summary>
        /// A badly injured hero cannot start sprinting. Returning true ends this update and leaves
        /// NextWalkAction queued for the sprinting state.
        /// </summary>
        protected virtual bool HandleRun()
        {
            if (((HeroStateMachine)StateMachine).Sprinting && !Parent.BadlyInjured)
            {
                StateMachine.TriggerTransition(HeroTransitions.SPRINT_START);

                return true;
            }

            return false;
        }

        public override bool OnExit(IState nextState)
        {
            ((BeingStateMachine)StateMachine).StopWalkingSound();
            return base.OnExit(nextState);
        }
    }

}
