/*
 * A tab bound to a list of item types. Its Id joins those types. Selecting it switches the shared
 * item grid to that filter.
 */
using System.Collections.Generic;
using game.font;
using game.item;
using game.logger;
using game.sound;
using game.texture;
using Microsoft.Xna.Framework;

namespace game.ui
{
    public partial class InventoryItemTab : InventoryTab
    {
        private static readonly Logger Logger = LogManager.GetLogger(typeof(InventoryItemTab));

        private readonly InventoryItemContent itemInventoryContent;
        private readonly List<ItemType> itemTypes;

        public InventoryItemTab(Inventory inventory, List<ItemType> itemTypes, Texture tabOnTexture, Texture tabOffTexture,
            Texture tabHoverTexture, int x, int y, int z)
            : base("tab-" + string.Join("-", itemTypes), inventory, tabOnTexture, tabOffTexture, tabHoverTexture, x, y, z)
        {
            this.itemTypes = itemTypes;
            // The grid is read from the Inventory here, so the Inventory must create it before it
            // builds its tabs.
            itemInventoryContent = inventory.ItemInventoryContent;
        }

        public override void Display()
        {
            base.Display();
            Inputable = true;
        }

        public override void Hide()
        {
            Inputable = false;
            base.Hide();
        }

        public override void SetTabState(bool on)
        {
            base.SetTabState(on);

            // The order matters here: the page is reset to 0 first, the grid is then rebuilt from
            // it, and only after that is the selection cleared against the new cells.
            if (on)
            {
                SoundMusicComponent.Instance.Play(SoundMusicComponent.Instance.GetSound("fx_ui_switch"));

                itemInventoryContent.ResetPage();
                itemInventoryContent.DisplayItems();
                itemInventoryContent.ResetItemIndex();
            }
        }

        public override string ToString()
        {
            return base.ToString() + " - " +
                   ((itemTypes.Count > 0) ? "" : "");
        }

        public List<ItemType> ItemTypes
        {
            get { return itemTypes; }
        }
    }
}
