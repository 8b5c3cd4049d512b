/*
 * Sprint version of the moving state. On entry it switches to the EVEN_FASTER speed type and a
 * frame time of 100. On exit it restores NORMAL speed and the actor's default animation speed.
 * HandleRun is reversed: it asks for SPRINT_STOP when the sprint flag drops or the hero becomes
 * badly injured.
 */
using game.texture;
using game.interaction.behaviour;
using game.actor;

namespace game.fsm.move.hero
{
    public class HeroStateSprinting : HeroStateMoving
    {
        public HeroStateSprinting(HeroStateMachine stateMachine) : base(stateMachine)
        {
        }

        public override bool OnEntry(core.IState previousState)
        {
            Parent.PixelPerfect = false;
            Parent.Loop = true;
            Parent.SpeedType = SpeedType.EVEN_FASTER;
            Parent.TimeBetweenFrame = 100;

            return base.OnEntry(previousState);
        }

        public override TexturePack TexturePack
        {
            get
            {
                return Parent.RunningTexturePack;
            }
        }

        /// <summary>
        /// Returning true leaves the queued walk action in place for stateMoving, which SPRINT_STOP
        /// leads to.
        /// </summary>
        protected override bool HandleRun()
        {
            if (!((HeroStateMachine)StateMachine).Sprinting || Parent.BadlyInjured)
            {
                StateMachine.TriggerTransition(HeroTransitions.SPRINT_STOP);

                return true;
            }

            return false;
        }

        public override bool OnExit(core.IState nextState)
        {
            Parent.SpeedType = SpeedType.NORMAL;
            Parent.TimeBetweenFrame = game.actor.Actor.AnimateSpeed;

            return base.OnExit(nextState);
        }
    }

}
