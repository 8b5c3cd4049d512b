/*
 * Shows the hero's primary equipped item in a fixed 120x48 corner area: its icon at (8,8) and its
 * count text at (44,8). UpdateItemHud refreshes both the icon and the text, while
 * UpdatePrimaryItemText refreshes only the count. Either one clears its part when there is no hero
 * or no equipped item.
 */
using game.component;
using game.font;
using game.item.equip;
using game.logger;
using game.texture;
using Microsoft.Xna.Framework;

namespace game.ui;

public class Hud : UiItem
{
    private static readonly Logger Logger = LogManager.GetLogger(typeof(Hud));
    private TextureAtlas _textureAtlas;
    private readonly Image _itemImage;
    private readonly BitmapText _itemText;

    public Hud(string id, int x, int y, int z, int width, int height) : base(id, x, y, z, width, height, 1)
    {
        // the children are clipped to the hud: it covers the top left corner where the equipped item shows
        Width = 120;
        // The width and height passed to the constructor are overridden by this fixed size.
        Height = 48;
        _itemImage = new Image("hud-item", null, 8, 8, z);
        AddChildComponent(_itemImage);
        _itemText = new BitmapText("hud-item-count", BitmapFontsManager.Instance.GetFont(), "", 44, 8, z, 60, 24);
        AddChildComponent(_itemText);
    }

    public override TextureAtlas TextureAtlas => _textureAtlas;

    public void UpdateItemHud()
    {
        EquipItem item = InteractivesComponent.Instance.GetHero(false)?.PrimaryEquipedItem;
        _itemImage.Texture = item?.Texture;
        UpdatePrimaryItemText();
    }

    public void UpdatePrimaryItemText()
    {
        EquipItem item = InteractivesComponent.Instance.GetHero(false)?.PrimaryEquipedItem;
        // Without a hero or an item the text becomes empty; the debug log then prints a null name.
        _itemText.Text = item != null ? item.GetStringCount() : "";
        Logger.Debug("Hud shows item {0} : {1}", item?.Name, _itemText.Text);
    }
    
    public void ForceVisibility(bool value, bool reset)
    {
        Visible = value;
    }
}
