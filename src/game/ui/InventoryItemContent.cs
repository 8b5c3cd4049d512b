/*
 * Builds and pages an 8-slot item grid (two rows of four) for the inventory tab that is selected,
 * and tracks which slot is selected. DisplayItems asks the inventory persistence manager for one
 * page of items that match the tab's ItemTypes, then swaps every slot for a new InventoryItemItem.
 * Keyboard, gamepad and mouse moves go through PreviousItem, NextItem, PreviousItemLine and
 * NextItemLine, which change itemIndexOnThisPage and may turn the page. Each move ends in
 * SelectItemIndex, which clamps the index to the filled slots and passes the chosen cell to the
 * Inventory. The arrow buttons only set flags, and Update acts on them on the next frame.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using game.input;
using game.item;
using game.logger;
using game.persistence;
using game.sound;
using game.texture;
using Microsoft.Xna.Framework;

namespace game.ui
{
    public class InventoryItemContent : UiItem
    {
        private static readonly Logger Logger = LogManager.GetLogger(typeof(InventoryItemContent));

        private static readonly int DEFAULT_Z = 1;

        private readonly Inventory inventory;
        /// <summary>
        /// Fixed at 8 slots per page and 4 per row in the constructor, so a page always has two
        /// rows.
        /// </summary>
        private readonly int itemCountPerPage;
        private readonly int itemCountPerRow;

        /// <summary>
        /// Slot containers of the page on screen, indexed 0..7, with row 0 holding slots 0..3.
        /// </summary>
        private readonly InventoryItemItem[] itemInventoryContainers;
        /// <summary>
        /// Scratch copy of the previous slots, used only so DisplayItems can remove them from the
        /// child list before it adds new ones.
        /// </summary>
        private readonly InventoryItemItem[] oldItemInventoryContainers;
        /// <summary>
        /// Holds the items of the last FilterItem call: one page after DisplayItems, or up to 100
        /// items after FindItem.
        /// </summary>
        private readonly List<item.Item> tmpItems;

        private int itemIndexOnThisPage;
        /// <summary>
        /// Despite its name, this holds the index of the last filled slot, not a count (3 items
        /// gives 2), and it is the upper clamp in SelectItemIndex.
        /// </summary>
        private int itemCountOnThisPage;
        private int pageIndex; // page number to show
        private bool isLastPage;

        private int itemMargin = 8;
        private ImageButton previousButton;
        private ImageButton nextButton;
        /// <summary>
        /// The arrow callbacks set these flags, and Update reads and clears them, so the page
        /// changes outside the button's own input handling.
        /// </summary>
        private bool previousPageFlag;
        private bool nextPageFlag;

        public InventoryItemContent(Inventory inventory, int x, int y, int z, int width, int height)
            : base("item-inventory-content", x, y, z, width, height)
        {
            this.inventory = inventory;
            this.itemCountPerPage = 8;
            this.itemCountPerRow = 4;

            this.itemInventoryContainers = new InventoryItemItem[itemCountPerPage];
            this.oldItemInventoryContainers = new InventoryItemItem[itemCountPerPage];
            this.tmpItems = new List<item.Item>();

            // The up arrow turns to the previous page, and the down arrow at a lower Y turns to
            // the next one.
            previousButton = new ImageButton("previous-button",
                TextureManager.Instance.GetTexture("ui_inventory2_arrow_up_on"),
                TextureManager.Instance.GetTexture("ui_inventory2_arrow_up_off"), 132, 152, 0)
            {
                Callback = () => { previousPageFlag = true; }
            };
            AddChildComponent(previousButton);

            nextButton = new ImageButton("next-button",
                TextureManager.Instance.GetTexture("ui_inventory2_arrow_down_on"),
                TextureManager.Instance.GetTexture("ui_inventory2_arrow_down_off"), 134, 4, 0)
            {
                Callback = () => { nextPageFlag = true; }
            };
            AddChildComponent(nextButton);
        }

        public override void Update(int elapsedMilliseconds)
        {
            // The page changes here, before base.Update runs the children. Going back selects slot
            // 7, which SelectItemIndex clamps down to the last filled slot. Going forward selects
            // slot 0.
            if (previousPageFlag)
            {
                PreviousPage();
                previousPageFlag = false;
                SelectItemIndex(itemCountPerPage - 1);
                Inputable = true;
                previousButton.Inputable = true;
                nextButton.Inputable = true;
                // Arrows show only where a move is possible: there is no previous arrow on page 0
                // and no next arrow on the last page.
                previousButton.Visible = pageIndex != 0;
                nextButton.Visible = !isLastPage;
            }
            else if (nextPageFlag)
            {
                NextPage();
                nextPageFlag = false;
                SelectItemIndex(0);
                Inputable = true;
                previousButton.Inputable = true;
                nextButton.Inputable = true;
                previousButton.Visible = pageIndex != 0;
                nextButton.Visible = !isLastPage;
            }

            base.Update(elapsedMilliseconds);
        }

        public void DisplayItems()
        {
            // The old slots are kept so that each one can be detached in the loop below before its
            // replacement is added.
            Array.Copy(itemInventoryContainers, 0, oldItemInventoryContainers, 0, itemCountPerPage);
            tmpItems.Clear();

            // FilterItem fills tmpItems with at most itemCountPerPage items for pageIndex. Its
            // result is negated, so a false return marks this as the last page.
            isLastPage = !PersistenceManager.Instance.InventoryPersistenceManager.FilterItem(
                tmpItems, pageIndex, itemCountPerPage, ((InventoryItemTab)inventory.TabSelected).ItemTypes, true);

            int x_step = 10;
            int y_step = 8;

            int itemX = itemMargin;
            // The top row gets the highest Y, and each later row sits 72 (8 gap + 64 cell) lower.
            int itemY = Height - 8 - itemMargin - InventoryItemItem.ITEM_HEIGHT;
            for (int i = 0; i < itemCountPerPage; i++)
            {
                // Worked example: i = 5 gives row 1 and column 1, so X = 8 + 1 × 74 = 82 and Y =
                // itemY − 72.
                int y_num = i / itemCountPerRow;

                item.Item item = null;
                // Slots past the end of tmpItems get a null item and are drawn as empty,
                // non-interactive cells.
                if (i < tmpItems.Count)
                {
                    item = tmpItems[i];
                }

                if (item != null)
                {
                    itemCountOnThisPage = i;
                }
                
                var oldIic = oldItemInventoryContainers[i];
                if (oldIic != null)
                {
                    RemoveChildComponent(oldIic);
                }
                
                InventoryItemItem iic = new InventoryItemItem(this, item,
                    itemX + i % itemCountPerRow * (x_step + InventoryItemItem.ITEM_WIDTH),
                    itemY - (y_step + InventoryItemItem.ITEM_HEIGHT) * y_num, DEFAULT_Z);
                iic.index = i;
                // Column 3 is flagged as the last column, and any slot in row 1 as the last row.
                iic.lastColumn = (i + 1) % itemCountPerRow == 0;
                iic.lastRow = y_num > 0;
                iic.UpdateText();
                iic.Inputable = item != null;
                itemInventoryContainers[i] = iic;

                itemInventoryContainers[i].Visible = true;
                AddChildComponent(iic);
            }

            previousButton.Visible = pageIndex != 0;
            nextButton.Visible = !isLastPage;
        }

        /// <summary>
        /// Clamps num first to the slot array and then to the last filled slot. For example, num 7
        /// with three items becomes 2. A negative num, or any exception thrown while selecting,
        /// clears the selection and sets the index to -1.
        /// </summary>
        protected internal void SelectItemIndex(int num)
        {
            try
            {
                if (num >= 0)
                {
                    if (num >= itemInventoryContainers.Length)
                    {
                        num = itemInventoryContainers.Length - 1;
                    }

                    if (num > itemCountOnThisPage)
                    {
                        num = itemCountOnThisPage;
                    }

                    SelectItem(itemInventoryContainers[num]);
                    itemIndexOnThisPage = num;
                }
                else
                {
                    SelectItem(null);
                    itemIndexOnThisPage = -1;
                }
            }
            catch (Exception)
            {
                SelectItem(null);
                itemIndexOnThisPage = -1;
            }
        }

        /// <summary>
        /// Turns the highlight on for the matching container and off for all others, then tells the
        /// Inventory which cell is selected, or null.
        /// </summary>
        protected void SelectItem(InventoryItemItem selectedItemInventoryContainer)
        {
            foreach (var iic in itemInventoryContainers)
            {
                if (iic == null)
                {
                    continue;
                }

                if (iic == selectedItemInventoryContainer)
                {
                    iic.SetItemState(true);
                }
                else
                {
                    iic.SetItemState(false);
                }
            }

            if (selectedItemInventoryContainer != null)
            {
                inventory.SelectItem(selectedItemInventoryContainer);
            }
            else
            {
                inventory.SelectItem(null);
            }
        }

        /// <summary>
        /// Sets the index to -1, which clears both the highlight and the Inventory's selection.
        /// </summary>
        public void ResetItemIndex()
        {
            ResetItemIndex(-1);
        }

        public void ResetItemIndex(int val)
        {
            itemIndexOnThisPage = val;
            SelectItemIndex(val);
        }

        /// <summary>
        /// Moving left from slot 0 goes to slot 7 of the previous page, which SelectItemIndex then
        /// clamps. On page 0 the index stays at 0 and is selected again.
        /// </summary>
        public void PreviousItem()
        {
            if (tmpItems.Count == 0)
            {
                return;
            }

            if (itemIndexOnThisPage == 0)
            {
                if (PreviousPage())
                {
                    itemIndexOnThisPage = itemCountPerPage - 1;
                }
            }
            else
            {
                itemIndexOnThisPage--;
            }
            
            SelectItemIndex(itemIndexOnThisPage);
        }

        /// <summary>
        /// Moving right from slot 7 turns the page and lands on slot 0. On the last page it won't
        /// step onto an empty slot, so the index drops back by one.
        /// </summary>
        public void NextItem()
        {
            if (tmpItems.Count == 0)
            {
                return;
            }

            if (itemIndexOnThisPage == itemCountPerPage - 1)
            {
                if (NextPage())
                {
                    itemIndexOnThisPage = 0;
                }
            }
            else
            {
                itemIndexOnThisPage++;

                if (isLastPage)
                {
                    var itemInventoryContainer = itemInventoryContainers[itemIndexOnThisPage];
                    if (itemInventoryContainer == null || itemInventoryContainer.Item == null)
                    {
                        itemIndexOnThisPage--;
                    }
                }
            }

            SelectItemIndex(itemIndexOnThisPage);
        }

        /// <summary>
        /// Moving up from the top row of page 0 with the keyboard, or with no gamepad attached,
        /// clears the selection and moves focus to the tabs.
        /// </summary>
        public void PreviousItemLine(bool fromKeyboard)
        {
            int indexAfterMove = itemIndexOnThisPage - itemCountPerRow;
            if ((pageIndex == 0) && indexAfterMove < 0 && ((!GamepadManager.Instance.HasGamepad) || fromKeyboard))
            {
                ResetItemIndex();
                inventory.FocusOnTab();
                return;
            }

            // In every other case, leaving the top row keeps the column and moves to the bottom
            // row (index 1 becomes 5), then tries to show the previous page.
            if (indexAfterMove < 0)
            {
                itemIndexOnThisPage = itemIndexOnThisPage + itemCountPerRow;
                PreviousPage();
            }
            else
            {
                itemIndexOnThisPage = indexAfterMove;
            }

            SelectItemIndex(itemIndexOnThisPage);
        }

        /// <summary>
        /// On the last page the move is refused if it would pass the last filled slot or leave the
        /// page. Otherwise, leaving the bottom row keeps the column on the next page (index 6
        /// becomes 2).
        /// </summary>
        public void NextItemLine()
        {
            int indexAfterMove = itemIndexOnThisPage + itemCountPerRow;

            if (isLastPage)
            {
                if (indexAfterMove > itemCountOnThisPage)
                {
                    return;
                }

                if (indexAfterMove >= itemCountPerPage)
                {
                    return;
                }
            }

            if (indexAfterMove >= itemCountPerPage)
            {
                itemIndexOnThisPage = itemIndexOnThisPage - itemCountPerRow;
                NextPage();
            }
            else
            {
                itemIndexOnThisPage = indexAfterMove;
            }

            SelectItemIndex(itemIndexOnThisPage);
        }

        /// <summary>
        /// Loads up to 100 matching items from page 0 and finds the item's overall position. The
        /// page is position / 8 and the slot is position % 8, so position 13 gives page 1 and slot
        /// 5. The grid is redrawn only when the page differs, and an item that isn't found clears
        /// the selection.
        /// </summary>
        public void FindItem(item.Item item)
        {
            PersistenceManager.Instance.InventoryPersistenceManager.FilterItem(tmpItems, 0, 100,
                ((InventoryItemTab)inventory.TabSelected).ItemTypes, true);
            var itemIndex = tmpItems.IndexOf(item);
            if (itemIndex != -1)
            {
                var pageIndex = itemIndex / this.itemCountPerPage;
                if (this.pageIndex != pageIndex)
                {
                    this.pageIndex = pageIndex;
                    DisplayItems();
                }

                this.itemIndexOnThisPage = itemIndex % itemCountPerPage;
                SelectItemIndex(itemIndexOnThisPage);
            }
            else
            {
                SelectItemIndex(-1);
            }
        }

        /// <summary>
        /// Changes only the page number. A call to DisplayItems is needed for the grid to show it.
        /// </summary>
        public void ResetPage()
        {
            pageIndex = 0;
        }

        /// <summary>
        /// Returns true and redraws the grid only when a later page exists. Both navigation methods
        /// depend on this return value.
        /// </summary>
        public bool NextPage()
        {
            bool next = false;
            if (!isLastPage)
            {
                pageIndex++;
                next = true;
                DisplayItems();
            }

            return next;
        }

        /// <summary>
        /// Returns true and redraws the grid only when the page is above 0.
        /// </summary>
        public bool PreviousPage()
        {
            bool prev = false;
            if (pageIndex > 0)
            {
                pageIndex--;
                prev = true;
                DisplayItems();
            }

            return prev;
        }

        public int ItemCountPerPage
        {
            get { return itemCountPerPage; }
        }

        public Inventory Inventory
        {
            get { return inventory; }
        }

        /// <summary>
        /// Scans the current slot containers for one that holds an item.
        /// </summary>
        public bool HasItems
        {
            get
            {
                foreach (var contains in itemInventoryContainers)
                {
                    if (contains.Item != null)
                    {
                        return true;
                    }
                }

                return false;
            }
        }

        /// <summary>
        /// True when the selected slot is in row 1, meaning index 4..7.
        /// </summary>
        public bool IsSecondRow
        {
            get { return itemIndexOnThisPage >= itemCountPerRow; }
        }

        public override TextureAtlas TextureAtlas
        {
            get { return UiComponent.UiAtlas; }
        }
    }
}
