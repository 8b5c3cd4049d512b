/*
 * Starts or stops the hero's crouch by firing a transition on its state machine, then resolves the
 * base action without waiting.
 */
using game.actor;
using game.component;
using game.fsm.core;
using game.fsm.move.hero;
using game.xml;

namespace game.interaction.action.hero;

public class HeroStateCrouch : InteractionAction
{
    public bool Crouch;

    public HeroStateCrouch() : base(InteractionActionType.HERO_STATE_CROUCH)
    {
    }

    public override void Resolve(Actor activator, Actor activated)
    {
        // true fires CROUCH_START and false fires CROUCH_STOP; how the machine reacts is left to
        // its transitions.
        InteractivesComponent.Instance.GetHero(true).ActorStateMachine.TriggerTransition(Crouch
            ? HeroTransitions.CROUCH_START
            : HeroTransitions.CROUCH_STOP);
        base.Resolve(activator, activated);
    }

    public override void ImportFromXmlAttributes(Xmlnode node)
    {
        Crouch = node.GetBoolAttribute("value");
    }
}
