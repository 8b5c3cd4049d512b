/*
 * Locks or unlocks the container that the Id resolves to, using the lock attribute. Targets that
 * are not an InteractiveContainer are ignored, and the child actions run in both cases.
 */
using game.actor;
using game.interactive;
using game.xml;

namespace game.interaction.action.container;

public class ContainerChangeLock : InteractionAction
{
    public string Id;
    public bool Lock;

    public ContainerChangeLock() : base(InteractionActionType.CONTAINER_CHANGE_LOCK) { }

    public override void Resolve(Actor activator, Actor activated)
    {
        var interactive = GetInteractiveObjectForId(Id, activator, activated);
        if (interactive is InteractiveContainer container)
        {
            container.Locked = Lock;
        }

        base.Resolve(activator, activated);
    }

    public override void ImportFromXmlAttributes(Xmlnode node)
    {
        Id = node.GetAttribute(ID);
        Lock = node.GetBoolAttribute("lock");
    }
}
