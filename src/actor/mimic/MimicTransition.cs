using game.fsm.core;

namespace game.actor.mimic
{
    public class MimicTransition : Transition
    {
        protected internal MimicTransition(string name) : base(name)
        {
        }
    }
}
