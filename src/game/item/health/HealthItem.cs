/*
 * Usable item that carries a health restore amount. It reuses UseItem's construction, then
 * relabels its type as HEALTH and offers a HealthItemAction in place of the plain use action.
 */
using System.Collections.Generic;
using game.item.action;
using game.item.use;

namespace game.item.health
{
    public class HealthItem : UseItem
    {
        public int HealthRestore;

        public HealthItem(int healthRestore, int sortOrder, int maxCount) : this(null, healthRestore, sortOrder, maxCount)
        {
        }

        public HealthItem(string className, int healthRestore, int sortOrder, int maxCount) : base(className, sortOrder, maxCount)
        {
            // Overwrites the USE type that the base constructor set.
            type = ItemType.HEALTH;
            
            HealthRestore = healthRestore;
        }

        public override List<ItemAction> ItemActions
        {
            get
            {
                return new List<ItemAction> {new HealthItemAction(this) };
            }
        }
    }
}
