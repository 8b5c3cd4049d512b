using game.fsm.core;
using game.logger;

namespace game.actor.revil
{
    /// <summary>
    /// Revil hunts the hero with its behaviour and stabs him when in reach.
    /// </summary>
    public class RevilStateIdle : RevilState
    {
        public RevilStateIdle(RevilStateMachine stateMachine, Logger logger) : base(stateMachine, logger)
        {
        }

        public override bool OnEntry(IState previousState)
        {
            Parent.BehaviourStateMachine.Enabled = true;
            Parent.SetTexturePack(Parent.StillTexturePack);

            return base.OnEntry(previousState);
        }
    }
}
