/*
 * Generic usable item. It offers one UseItemAction, and its ExecuteUseItemAction returns false,
 * meaning nothing was used, unless a subclass such as Pen or Candy overrides it.
 */
using System.Collections.Generic;
using game.item.action;

namespace game.item.use
{
    public class UseItem : Item
    {
        public UseItem(int sortOrder, int maxCount) : this(null, sortOrder, maxCount)
        {
        }

        public UseItem(string className, int sortOrder, int maxCount) : base(ItemType.USE, className, sortOrder, maxCount)
        {
        }

        public override List<ItemAction> ItemActions
        {
            get
            {
                return new List<ItemAction> {new UseItemAction(this)};
            }
        }

        public virtual bool ExecuteUseItemAction()
        {
            return false;
        }
    }
}
