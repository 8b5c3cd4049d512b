/*
 * Starts or stops the hero's swim state by firing a transition on its state machine, then resolves
 * the base action immediately.
 */
using game.actor;
using game.component;
using game.fsm.core;
using game.fsm.move.hero;
using game.xml;

namespace game.interaction.action.hero;

public class HeroStateSwim : InteractionAction
{
    public bool Swim;

    public HeroStateSwim() : base(InteractionActionType.HERO_STATE_SWIM)
    {
    }

    public override void Resolve(Actor activator, Actor activated)
    {
        // true fires SWIM_START and false SWIM_STOP; unlike HeroStateRun, no shared flag records
        // the choice.
        InteractivesComponent.Instance.GetHero(true).ActorStateMachine.TriggerTransition(Swim
            ? HeroTransitions.SWIM_START
            : HeroTransitions.SWIM_STOP);
        base.Resolve(activator, activated);
    }

    public override void ImportFromXmlAttributes(Xmlnode node)
    {
        Swim = node.GetBoolAttribute("value");
    }
}
