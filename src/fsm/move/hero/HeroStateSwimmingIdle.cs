using game.action;
using game.fsm.core;
using game.fsm.move.actor;
using game.fsm.move.being;
using game.texture;

namespace game.fsm.move.hero
{
    /// <summary>
    /// Idle state in water. It applies move vectors while no walk action is queued, and switches to
    /// swim moving as soon as one is queued.
    /// </summary>
    public class HeroStateSwimmingIdle : HeroStateSwimming
    {
        public HeroStateSwimmingIdle(BeingStateMachine stateMachine) : base(stateMachine)
        {
        }

        public override TexturePack TexturePack
        {
            get
            {
                return Parent.SwimmingIdleTexturePack;
            }
        }

        public override bool OnUpdate(int elapsedMilliseconds)
        {
            if (Parent.NextWalkAction != null)
            {
                // If the MOVE transition is accepted, the new current state is updated in the same
                // frame, so movement starts without a one-frame delay. This state's base update
                // still runs afterwards and refreshes the expression.
                if (StateMachine.TriggerTransition(ActorTransitions.MOVE))
                {
                    StateMachine.CurrentState.OnUpdate(elapsedMilliseconds);
                }
            }
            else
            {
                HandleMoveVectors(elapsedMilliseconds);
            }

            return base.OnUpdate(elapsedMilliseconds);
        }
    }

}
