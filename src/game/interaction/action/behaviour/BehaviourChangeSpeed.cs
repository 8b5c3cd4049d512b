/*
 * Copies a speed type onto the targeted being and onto its behaviour. Targets that are not beings,
 * beings without a behaviour, and actions with no parsed speed are skipped, but the child actions
 * still run.
 */
using System;
using game.actor;
using game.interaction.behaviour;
using game.xml;

namespace game.interaction.action.behaviour;

public class BehaviourChangeSpeed : InteractionAction
{
    public string Id;
    public SpeedType SpeedType;

    public BehaviourChangeSpeed() : base(InteractionActionType.BEHAVIOUR_CHANGE_SPEED)
    {
    }

    public override void Resolve(Actor activator, Actor activated)
    {
        var interactive = GetInteractiveObjectForId(Id, activator, activated);
        if (interactive != null && SpeedType != null && interactive.Actor is Being being &&
            being.Behaviour != null)
        {
            being.Behaviour.SpeedType = SpeedType;
            being.SpeedType = SpeedType;
        }

        base.Resolve(activator, activated);
    }

    public override void ImportFromXmlAttributes(Xmlnode node)
    {
        Id = node.GetAttribute(ID);
        // If SpeedType.Get throws, the error is swallowed and SpeedType stays null on a fresh
        // action, which the null check in Resolve then skips.
        try
        {
            SpeedType = SpeedType.Get(node.GetAttribute("speed"));
        }
        catch (Exception)
        {
        }
    }
}
