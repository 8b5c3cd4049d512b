/*
 * Kills the targeted being through Kill, naming the activator, and then resolves the child
 * actions. An Id that resolves to nothing or to a non-being only skips the kill.
 */
using game.actor;
using game.interactive;
using game.xml;

namespace game.interaction.action.being;

public class BeingKill : InteractionAction
{
    public string Id;

    public BeingKill() : base(InteractionActionType.BEING_KILL) { }

    public override void Resolve(Actor activator, Actor activated)
    {
        var interactive = GetInteractiveObjectForId(Id, activator, activated);

        if (interactive != null)
        {
            if (interactive.Actor is Being being)
            {
                being.Kill(activator, true);
            }
        }

        base.Resolve(activator, activated);
    }

    public override void ImportFromXmlAttributes(Xmlnode node)
    {
        Id = node.GetAttribute(ID);
    }
}
