/*
 * Being-specific transition keys, used only through its statics since the class is abstract.
 * Because it inherits ActorTransitions, MOVE, STOP and the other actor keys are reachable through
 * this class too.
 */
using game.fsm.move.actor;

namespace game.fsm.move.being;

public abstract class BeingTransitions : ActorTransitions
{
    protected BeingTransitions()
    {
    }

    public static readonly BeingTransition USE = new BeingTransition("use");
    public static readonly BeingTransition ATTACK = new BeingTransition("attack");
    public static readonly BeingTransition HIT = new BeingTransition("hit");
    public static readonly BeingTransition DIE = new BeingTransition("die");
}
