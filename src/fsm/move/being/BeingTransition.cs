/*
 * Transition type for being-only keys; creation is limited to this assembly and derived classes.
 */
using game.fsm.move.actor;

namespace game.fsm.move.being;

public class BeingTransition : ActorTransition
{
    protected internal BeingTransition(string name) : base(name)
    {
    }
}
