/*
 * Named transition type for actor machines; protected internal limits creation to this assembly
 * and derived classes.
 */
using game.fsm.core;

namespace game.fsm.move.actor;

public class ActorTransition : Transition
{
    protected internal ActorTransition(string name) : base(name)
    {
    }
}
