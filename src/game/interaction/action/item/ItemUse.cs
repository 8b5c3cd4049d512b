/*
 * Runs the first item action of an owned inventory item, then resolves the base action.
 */
using game.actor;
using game.persistence;

using game.xml;

namespace game.interaction.action.item;

public class ItemUse : InteractionAction
{
    public string Id;

    public ItemUse() : base(InteractionActionType.ITEM_USE)
    {
    }

    public override void Resolve(Actor activator, Actor activated)
    {
        game.item.Item item = PersistenceManager.Instance.InventoryPersistenceManager.GetItem(Id);
        // Nothing runs when the item is absent or its count is zero or less. When it runs, the
        // action used is the one at index 0.
        if (item != null && item.Count > 0) item.ExecuteAction(item.ItemActions[0]);
        base.Resolve(activator, activated);
    }

    public override void ImportFromXmlAttributes(Xmlnode node)
    {
        Id = node.GetAttribute(ID);
    }
}
