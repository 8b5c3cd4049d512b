/*
 * Shared transition keys for actor state machines. Each key is a single static instance, so wiring
 * and triggering refer to the same objects. BeingTransitions derives from this class and adds its
 * own keys.
 */
namespace game.fsm.move.actor;

public class ActorTransitions
{
    public ActorTransitions()
    {
    }

    public static readonly ActorTransition MOVE = new ActorTransition("move");
    public static readonly ActorTransition STOP = new ActorTransition("stop");
    public static readonly ActorTransition FREEZE = new ActorTransition("freeze");
    public static readonly ActorTransition UNFREEZE = new ActorTransition("unfreeze");
    public static readonly ActorTransition BLOCK = new ActorTransition("block");
    public static readonly ActorTransition UNBLOCK = new ActorTransition("unblock");
    public static readonly ActorTransition PLAY_ANIMATION = new ActorTransition("play_animation");
}
