using game.fsm.core;
using game.logger;

namespace game.actor.mimic
{
    /// <summary>
    /// After its attack the mimic is gone: hidden and disabled.
    /// </summary>
    public class MimicStateDead : MimicState
    {
        public MimicStateDead(MimicStateMachine stateMachine, Logger logger) : base(stateMachine, logger)
        {
        }

        public override bool OnEntry(IState previousState)
        {
            Parent.InteractiveObject.State = "dead";
            StateMachine.mimic.Remove(Parent);
            Parent.Visible = false;
            Parent.Enabled = false;

            return base.OnEntry(previousState);
        }
    }
}
