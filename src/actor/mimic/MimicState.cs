/*
 * MimicState is the base for mimic states; it exposes the machine cast to MimicStateMachine (the
 * cast throws for any other machine type) and that machine's Parent mimic.
 */
using game.fsm.core;
using game.logger;

namespace game.actor.mimic
{
    public class MimicState : State
    {
        protected Mimic Parent => StateMachine.Parent;
        new public MimicStateMachine StateMachine => (MimicStateMachine) base.StateMachine;
        
        public MimicState(MimicStateMachine stateMachine, Logger logger) : base(stateMachine, logger)
        {
        }
    }
}
