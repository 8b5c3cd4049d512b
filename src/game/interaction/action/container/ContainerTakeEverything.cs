/*
 * Calls GetContent with the activator on the container that the Id resolves to. Targets that are
 * not an InteractiveContainer are skipped, and the child actions run afterwards either way.
 */
using game.actor;
using game.interactive;
using game.xml;

namespace game.interaction.action.container;

public class ContainerTakeEverything : InteractionAction
{
    public string Id;

    public ContainerTakeEverything() : base(InteractionActionType.CONTAINER_TAKE_EVERYTHING) { }

    public override void Resolve(Actor activator, Actor activated)
    {
        var interactive = GetInteractiveObjectForId(Id, activator, activated);
        if (interactive is InteractiveContainer container)
        {
            container.GetContent(activator);
        }

        base.Resolve(activator, activated);
    }

    public override void ImportFromXmlAttributes(Xmlnode node)
    {
        Id = node.GetAttribute(ID);
    }
}
