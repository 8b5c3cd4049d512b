/*
 * Moves a container's item content into the player's inventory when resolved. For each content
 * item it works out the free room for that type, either from the stack already held or from the
 * item definition. It takes as much as fits, credits the inventory and keeps the rest in the
 * container. Emptied items are dropped after the loop, and the item HUD is refreshed.
 */
using System;
using System.Collections.Generic;
using game.actor;
using game.interactive;
using game.item;
using game.level;
using game.logger;
using game.persistence;
using game.ui;

namespace game.interaction.item {
    public class ContentContainer : InteractionContainer {
        private static readonly Logger Logger = LogManager.GetLogger(typeof(ContentContainer));

        public ContentContainer() : base("Content") {
        }

        /// <summary>
        /// Every child must be a ContentItem and ParentContainer an InteractiveContainer, because
        /// both are cast without checks.
        /// </summary>
        public override void Resolve(Actor activator, Actor activated) {
            List<ContentItem> itemsToRemove = new List<ContentItem>();
            Logger.Debug("Listing {0} content items", Interactions.Count);
            for (var i = 0; i < Interactions.Count; i++) {
                var itemToPut = (ContentItem)Interactions[i];
                Logger.Debug("- item {0}", itemToPut.ItemType);
                var remainingSpaceInInventory = 0;

                var itemInInventory = PersistenceManager.Instance.InventoryPersistenceManager.GetItem(itemToPut.ItemType);
                if (itemInInventory != null) {
                    // MaxCount 0 marks an unlimited stack, recorded as -1; otherwise the room is
                    // MaxCount minus Count, e.g. MaxCount 10 with 7 held gives 3.
                    if (itemInInventory.MaxCount == 0)
                        remainingSpaceInInventory = -1;
                    else
                        remainingSpaceInInventory = itemInInventory.MaxCount - itemInInventory.Count;
                }
                else {
                    // Nothing of this type is held yet, so the room is the full MaxCount of the
                    // item definition; when ItemManager throws ArgumentException, a MiscItem built
                    // for that type decides instead.
                    Item itemToCheckMaxStack;
                    try {
                        itemToCheckMaxStack = ItemManager.Instance.GetItem(itemToPut.ItemType);
                    }
                    catch (ArgumentException) {
                        itemToCheckMaxStack = new game.item.misc.MiscItem(itemToPut.ItemType, 5, 0);
                    }

                    if (itemToCheckMaxStack.MaxCount == 0)
                        remainingSpaceInInventory = -1;
                    else
                        remainingSpaceInInventory = itemToCheckMaxStack.MaxCount;
                }

                // Worked case: Quantity 5 with room 3 takes 3 and leaves 2 in the container; with
                // room -1, all 5 are taken and the item is removed below.
                var quantityToTake = 0;
                if (remainingSpaceInInventory == -1)
                    quantityToTake = itemToPut.Quantity;
                else
                    quantityToTake = itemToPut.Quantity < remainingSpaceInInventory
                        ? itemToPut.Quantity
                        : remainingSpaceInInventory;

                var remainingQuantity = itemToPut.Quantity - quantityToTake;

                Logger.Debug("Took {0}/{1} of item {2} in container {3}", quantityToTake, itemToPut.Quantity,
                    itemToPut.ItemType, (ParentContainer as InteractiveContainer).Id);

                PersistenceManager.Instance.InventoryPersistenceManager.ChangeItem(itemToPut.ItemType,
                    quantityToTake);

                itemToPut.Quantity = remainingQuantity;

                if (remainingQuantity == 0)
                    itemsToRemove.Add(itemToPut);
            }

            // Removal waits until after the index loop, since removing inside it would shift the
            // list and skip the next item.
            foreach (var itemToRemove in itemsToRemove)
                Interactions.Remove(itemToRemove);

            UiComponent.Instance.GetHud().UpdateItemHud();
            // Then resolves the remaining children through the base loop.
            base.Resolve(activator, activated);
        }

        /// <summary>
        /// True when any ContentItem still has a Quantity above zero.
        /// </summary>
        public bool HasContent(Actor activator) {
            foreach (var revealItem in Interactions)
                if (revealItem is ContentItem && ((ContentItem)revealItem).Quantity > 0)
                    return true;

            return false;
        }

        /// <summary>
        /// Answers from the first item of that type only: true when its Quantity is above zero.
        /// </summary>
        public bool HasItem(Actor activator, string itemType) {
            foreach (var revealItem in Interactions)
                if (revealItem is ContentItem && itemType == ((ContentItem)revealItem).ItemType)
                    return ((ContentItem)revealItem).Quantity > 0;

            return false;
        }

        public override string ToString() {
            return $"CONTENT - {base.ToString()}";
        }
    }
}
