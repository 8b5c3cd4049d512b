/*
 * Half-tile (32x16) floor light for the boss grid: red normally, green when attacking, and placed
 * 16 pixels lower in its tile when built with up set.
 */
using game.light;
using Microsoft.Xna.Framework;

namespace game.actor.security;

public class SecurityBossLight : SecurityLight
{
    private static Color GREEN = new(0, 153, 0);
    private static Color RED = new(153, 0, 0);

    private readonly bool _up;

    public SecurityBossLight(Actor parentActor, bool up) : base(parentActor, 32, 16)
    {
        _up = up;
    }

    protected override void UpdateColor()
    {
        Color = IsAttack ? GREEN : RED;
    }

    /// <summary>
    /// Hides the base setter with new, so this one runs only through SecurityBossLight references.
    /// </summary>
    public new virtual int PointPositionX
    {
        get => base.PointPositionX;
        set
        {
            base.PointPositionX = value;
            X = PointPositionX * Width;
        }
    }
    public override int PointPositionY
    {
        get => base.PointPositionY;
        set
        {
            base.PointPositionY = value;
            Y = PointPositionY * 32 + (_up ? 16 : 0);
        }
    }
}
