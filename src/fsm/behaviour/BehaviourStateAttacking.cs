/*
 * Behaviour state named "Attacking" that adds nothing beyond what the base behaviour state
 * provides.
 */
using game.component;

namespace game.fsm.behaviour
{
    public class BehaviourStateAttacking : BehaviourState
    {
        public BehaviourStateAttacking(BehaviourStateMachine stateMachine) : base(stateMachine)
        {

        }

        public override string Name => "Attacking";
    }
}
