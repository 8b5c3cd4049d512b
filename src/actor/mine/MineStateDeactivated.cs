/*
 * Entering this state turns the mine off, stores STATE_DEACTIVATED in InteractiveObject.State
 * (which IsDeactivated reads), shows the deactivated pack and invokes the optional deactivation
 * callback. The machine gives this state no outgoing transitions.
 */
using game.fsm.core;
using game.logger;

namespace game.actor.mine
{
    public class MineStateDeactivated : MineState
    {
        public MineStateDeactivated(MineStateMachine stateMachine, Logger logger) : base(stateMachine, logger)
        {
        }

        public override bool OnEntry(IState previousState)
        {
            Parent.On = false;
            Parent.InteractiveObject.State = MineStateMachine.STATE_DEACTIVATED;
            Parent.SetTexturePack(Parent.PackDeactivated);
            Parent.OnDeactivatedCallback?.Invoke(Parent);
            return base.OnEntry(previousState);
        }
    }
}
