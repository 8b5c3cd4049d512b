/*
 * A panel that shows the name and description of the item being looked at, inside a nine-patch
 * box, with a close button. All of its text and its background stay hidden until setItem gets a
 * cell that holds an item. The close button clears the looked item on the Inventory and returns
 * focus to the item grid.
 */
using game.font;
using game.logger;
using game.ninepatch;
using game.texture;
using Microsoft.Xna.Framework;

namespace game.ui
{
    public class InventoryItemDetail : UiItem
    {
        private static readonly Logger Logger = LogManager.GetLogger(typeof(InventoryItemDetail));

        private static readonly int DEFAULT_Z = 1;

        protected BitmapText titleBitmapText;
        protected Ninepatch textNinepatch;
        protected internal BitmapText textBitmapText;
        protected ImageButton closeButton;


        public InventoryItemDetail(Inventory inventory, int x, int y, int z, int width, int height)
            : base("inventory-detail", x, y, z, width, height)
        {
            var fontNormal = BitmapFontsManager.Instance.GetFont();
            var fontBold = BitmapFontsManager.Instance.GetBoldFont();

            textNinepatch = new Ninepatch("text-ninepatch-" + Id,
                NinepatchManager.Instance.GetNinepatchData("ui_inventory2_container1"),
                0, 0, DEFAULT_Z, Width, Height);
            textNinepatch.Visible = false;
            AddChildComponent(textNinepatch);

            titleBitmapText = new BitmapText("title-text" + Id, fontBold, "", 0, 0, DEFAULT_Z);
            // CJK fonts get their own title colour, and all other fonts use Gray.
            titleBitmapText.ColorSet(BitmapFontsManager.Instance.IsCJK() ? CjkInventoryColor : Gray, false);
            titleBitmapText.Visible = false;
            titleBitmapText.SingleLine = true;
            titleBitmapText.X = 0;
            // The title is pinned to the top line of the nine-patch content area.
            titleBitmapText.Y = textNinepatch.ContentItem.Height - titleBitmapText.Font.LineHeight;
            textNinepatch.AddChildComponent(titleBitmapText);

            textBitmapText = new BitmapText("text-" + Id, fontNormal, "", 0, 0, DEFAULT_Z);
            textBitmapText.ColorSet(Gray, false);
            textBitmapText.Visible = false;
            textNinepatch.AddChildComponent(textBitmapText);

            textBitmapText.Text = " ";
            // The body text is one line shorter than the content area, which leaves the top line
            // free for the title.
            textBitmapText.Height = textNinepatch.ContentItem.Height - textBitmapText.Font.LineHeight;
            textBitmapText.Width = textNinepatch.ContentItem.Width;
            textBitmapText.X = 0;
            textBitmapText.Y = textBitmapText.Height - textBitmapText.Font.LineHeight;

            closeButton = new ImageButton("close-details",
                TextureManager.Instance.GetTexture("ui_inventory2_ico_exit_look"),
                Color.White,
                Color.Gray,
                Color.Gray,
                textNinepatch.ContentItem.Width - 5, textNinepatch.ContentItem.Height - 3, 0)
            {
                Callback = () =>
                {
                    inventory.LookItem(null);
                    inventory.FocusOnItems();
                }
            };
            AddChildComponent(closeButton);
        }

        /// <summary>
        /// Input stays off unless the cell holds an item. With a null cell or an empty cell, the
        /// earlier text remains and the panel gets no input. Updatable is off while the text and
        /// geometry are rebuilt, then turned back on.
        /// </summary>
        public void setItem(InventoryItemItem item)
        {
            Inputable = false;
            if (item != null && item.Item != null)
            {
                Updatable = false;
                Logger.Debug("Set item : " + item.Item.ResName);

                titleBitmapText.Text = game.text.TextManager.Instance.GetText(item.Item.Name);
                titleBitmapText.UpdateGeometry(0);
                titleBitmapText.Visible = true;
                textBitmapText.Text =
                    game.text.TextManager.Instance.GetText(item.Item.Description);
                textBitmapText.UpdateGeometry(0);
                textBitmapText.Visible = true;

                textNinepatch.Visible = true;
                Updatable = true;
                Inputable = true;
            }
        }

        public override TextureAtlas TextureAtlas
        {
            get { return UiComponent.UiAtlas; }
        }

        /// <summary>
        /// Input is turned off before the base hide, so the hidden panel can't take clicks.
        /// </summary>
        public override void Hide()
        {
            Inputable = false;
            base.Hide();
        }
    }
}
