/*
 * While idle, the mine shows its idle pack; if the mine is on and any enabled Being, not only the
 * hero, enters the detect zone, it triggers DETECT.
 */
using game.fsm.core;
using game.logger;

namespace game.actor.mine
{
    public class MineStateIdle : MineState
    {
        public MineStateIdle(MineStateMachine stateMachine, Logger logger) : base(stateMachine, logger)
        {
        }

        public override bool OnEntry(IState previousState)
        {
            Parent.SetTexturePack(Parent.PackIdle);
            return base.OnEntry(previousState);
        }

        public override bool OnUpdate(int elapsedMilliseconds)
        {
            if (Parent.On && TestDetect(Parent.zonesDetect, false, true))
            {
                StateMachine.TriggerTransition(MineTransitions.DETECT);
            }
            return base.OnUpdate(elapsedMilliseconds);
        }
    }
}
