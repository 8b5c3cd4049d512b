using game.fsm.core;

namespace game.actor.revil
{
    public class RevilTransition : Transition
    {
        protected internal RevilTransition(string name) : base(name)
        {
        }
    }
}
