/*
 * Crouched moving state drawn with looping crawling textures. Each update moves the pending walk
 * action into the current one and applies movement and orientation. With no action pending, it
 * clears the current action and fires STOP. Move vectors apply either way. The walking sound
 * starts on entry and stops on exit unless the next state is HeroStateMoving.
 */
using game.sprite;
using game.texture;
using game.fsm.core;
using game.fsm.move.actor;
using game.fsm.move.being;

namespace game.fsm.move.hero
{
    public class HeroStateCrouchedMoving : HeroStateCrouched
    {
        public HeroStateCrouchedMoving(BeingStateMachine stateMachine) : base(stateMachine)
        {
        }

        public override bool OnEntry(IState previousState)
        {
            // The base exit turns this back on, so pixel-perfect mode is off only while crawling.
            Parent.PixelPerfect = false;
            Parent.Loop = true;

            bool entry = base.OnEntry(previousState);
            ((BeingStateMachine)StateMachine).PlayWalkingSound();
            return entry;
        }

        public override TexturePack TexturePack => Parent.CrawlingMovingTexturePack;

        public override bool OnUpdate(int elapsedMilliseconds)
        {
            // cf. ActorWalkActionBroadcaster
            if (Parent.NextWalkAction != null)
            {
                // Trigger move action either from ActorWalkActionBroadcaster or auto-move
                Parent.CurrentWalkAction = Parent.NextWalkAction;
                // Clearing it means the next update stops the crawl unless a new action was queued
                // in the meantime.
                Parent.NextWalkAction = null;

                HandleMoveActionForMove(elapsedMilliseconds);
                HandleMoveActionForOrientation(elapsedMilliseconds);
            }
            else
            {
                // Reset walk action to null so to stop move
                Parent.CurrentWalkAction = null;

                // WALK to crouched idle
                StateMachine.TriggerTransition(ActorTransitions.STOP);
            }

            HandleMoveVectors(elapsedMilliseconds);
            return base.OnUpdate(elapsedMilliseconds);
        }

        public override bool OnExit(IState nextState)
        {
            bool exit = base.OnExit(nextState);
            if (nextState is not HeroStateMoving)
            {
                ((BeingStateMachine)StateMachine).StopWalkingSound();
            }
            return exit;
        }
    }
}
