/*
 * Adds Quantity units of one item type to an item entry already inside a named interactive
 * container, then resolves the base action. Id and Container come from XML attributes. If either
 * is missing, or the container id does not resolve to an InteractiveContainer, nothing changes.
 */
using game.actor;
using game.component;
using game.interaction.item;
using game.interactive;
using game.item;

using game.xml;

namespace game.interaction.action.item;

public class ItemAddContainer : InteractionAction
{
    public string Id;
    public int Quantity;
    public string Container;

    public ItemAddContainer() : base(InteractionActionType.ITEM_ADD_CONTAINER)
    {
    }

    public override void Resolve(Actor activator, Actor activated)
    {
        if (Id != null && Container != null)
        {
            InteractiveObject interactiveObject =
                InteractivesComponent.Instance.GetInteractiveObject(Container);
            if (interactiveObject is InteractiveContainer)
            {
                foreach (Interaction interaction in ((InteractiveContainer)interactiveObject).ContentContainer
                             .Interactions)
                {
                    // Only the first ContentItem whose ItemType equals Id is updated, and no new
                    // entry is created when none matches. Example: Quantity 5 on an entry holding
                    // 3 leaves it at 8.
                    if (interaction is ContentItem && ((ContentItem)interaction).ItemType == Id)
                    {
                        int quantity = ((ContentItem)interaction).Quantity + Quantity;
                        ((ContentItem)interaction).Quantity = quantity;
                        break;
                    }
                }
            }
        }

        base.Resolve(activator, activated);
    }

    public override void ImportFromXmlAttributes(Xmlnode node)
    {
        Id = node.GetAttribute(ID);
        Quantity = node.GetIntAttribute("quantity");
        Container = node.GetAttribute("container");
    }
}
