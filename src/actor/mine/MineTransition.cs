/*
 * MineTransition is the transition type used by the mine machine; its protected internal
 * constructor limits creation to this assembly and subclasses.
 */
using game.fsm.core;

namespace game.actor.mine
{
    public class MineTransition : Transition
    {
        protected internal MineTransition(string name) : base(name)
        {
        }
    }
}
