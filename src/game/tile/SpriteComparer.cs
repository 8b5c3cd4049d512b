/*
 * Sorts sprites by descending ZOrder: ZOrder 5 comes before 2.
 */
using System.Collections.Generic;
using game.sprite;

namespace game.tile;

public class SpriteComparer : IComparer<Sprite>
{
    public int Compare(Sprite sprite1, Sprite sprite2)
    {
        return sprite2.ZOrder - sprite1.ZOrder;
    }   
}
