/*
 * A concrete UI item that keeps the texture atlas given at construction and returns it for the
 * abstract atlas property.
 */
using game.texture;

namespace game.ui;

public class UiItemImpl : UiItem
{
    private TextureAtlas _textureAtlas;

    public UiItemImpl(string id, int x, int y, int z, int width, int height, TextureAtlas textureAtlas) : base(id, x,
        y, z, width, height)
    {
        _textureAtlas = textureAtlas;
    }

    public override TextureAtlas TextureAtlas => _textureAtlas;
}
