using game.logger;
using game.texture;
using Microsoft.Xna.Framework;

namespace game.ui;

public class Hud : UiItem
{
    private static readonly Logger Logger = LogManager.GetLogger(typeof(Hud));
    private TextureAtlas _textureAtlas;

    public Hud(string id, int x, int y, int z, int width, int height) : base(id, x, y, z, width, height, 1)
    {
    }

    public override TextureAtlas TextureAtlas => _textureAtlas;

    public void UpdateItemHud()
    {
    }

    public void UpdatePrimaryItemText()
    {
    }
    
    public void ForceVisibility(bool value, bool reset)
    {
    }
}
