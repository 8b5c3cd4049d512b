/*
 * Behaviour state named "Dead" that adds nothing beyond what the base behaviour state provides.
 */
using game.component;
using game.expression;

namespace game.fsm.behaviour
{
    public class BehaviourStateDead : BehaviourState
    {
        public BehaviourStateDead(BehaviourStateMachine stateMachine) : base(stateMachine)
        {

        }

        public override string Name => "Dead";
    }
}
