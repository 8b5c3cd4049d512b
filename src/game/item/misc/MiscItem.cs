/*
 * Item with no actions: ItemActions returns the same empty list that each instance holds.
 */
using System.Collections.Generic;
using game.item.action;

namespace game.item.misc
{
    public class MiscItem : Item
    {
        private List<ItemAction> _itemActions = new List<ItemAction>();
        
        public MiscItem(string className, int sortOrder, int maxCount) : base(ItemType.MISC, className, sortOrder, maxCount)
        {
        }

        public override List<ItemAction> ItemActions => _itemActions;
    }
}
