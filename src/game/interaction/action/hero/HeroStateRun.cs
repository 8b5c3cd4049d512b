/*
 * Starts or stops the hero's sprint through a state-machine transition, records the choice in a
 * shared static flag, and resolves the base action immediately.
 */
using game.actor;
using game.component;
using game.fsm.core;
using game.fsm.move.hero;
using game.xml;

namespace game.interaction.action.hero;

public class HeroStateRun : InteractionAction
{
    public bool Sprint;
    /// <summary>
    /// Static, so each HeroStateRun writes the same flag, and the last one resolved decides its
    /// value.
    /// </summary>
    public static bool ForceRun;

    public HeroStateRun() : base(InteractionActionType.HERO_STATE_RUN)
    {
    }

    public override void Resolve(Actor activator, Actor activated)
    {
        InteractivesComponent.Instance.GetHero(true).ActorStateMachine.TriggerTransition(Sprint
            ? HeroTransitions.SPRINT_START
            : HeroTransitions.SPRINT_STOP);
        // Set after the transition, so the flag always matches the transition just fired.
        ForceRun = Sprint;
        base.Resolve(activator, activated);
    }

    public override void ImportFromXmlAttributes(Xmlnode node)
    {
        Sprint = node.GetBoolAttribute("value");
    }
}
