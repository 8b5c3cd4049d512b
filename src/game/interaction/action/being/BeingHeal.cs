/*
 * Adds Heal to the targeted being's life through ChangeLife, with the activator as the source.
 * Non-being targets are skipped, and the child actions still run.
 */
using game.actor;
using game.interactive;
using game.xml;

namespace game.interaction.action.being;

public class BeingHeal : InteractionAction
{
    public string Id;
    public int Heal;

    public BeingHeal() : base(InteractionActionType.BEING_HEAL) { }

    public override void Resolve(Actor activator, Actor activated)
    {
        var interactive = GetInteractiveObjectForId(Id, activator, activated);

        if (interactive != null)
        {
            if (interactive.Actor is Being being)
            {
                being.ChangeLife(activator, Heal);
            }
        }

        base.Resolve(activator, activated);
    }

    public override void ImportFromXmlAttributes(Xmlnode node)
    {
        Id = node.GetAttribute(ID);
        // This is read as an integer from the value attribute and passed to ChangeLife unchanged,
        // with no check on its sign.
        Heal = node.GetIntAttribute("value");
    }
}
