/*
 * A UiItemImpl subclass that adds a last-action time field and an input timing constant; its
 * constructor passes every argument to the base.
 */
using game.texture;
using Microsoft.Xna.Framework;

namespace game.ui;

public class UiItemThrottlingInputImpl : UiItemImpl
{
    private long _lastActionTime;
    private const int TimeInput = 50;

    public UiItemThrottlingInputImpl(string id, int x, int y, int z, int width, int height, TextureAtlas textureAtlas)
        : base(id, x, y, z, width, height, textureAtlas)
    {
    }
}
