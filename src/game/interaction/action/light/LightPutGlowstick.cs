/*
 * Places a glowstick on the floor at fixed coordinates, with a color chosen by name in XML, then
 * resolves the base action.
 */
using game.actor;
using game.component;
using game.light;

using game.xml;

namespace game.interaction.action.light;

public class LightPutGlowstick : InteractionAction
{
    public Microsoft.Xna.Framework.Color Color;
    public int X;
    public int Y;

    public LightPutGlowstick() : base(InteractionActionType.LIGHT_PUT_GLOWSTICK)
    {
    }

    public override void Resolve(Actor activator, Actor activated)
    {
        // The new object is not stored here; it is given the hero's floor glowstick grid along
        // with X, Y and Color.
        new GlowstickOnTheFloor(InteractivesComponent.Instance.GetHero(true).GetGlowstickOnTheFloorGrid(), X, Y, Color);
        base.Resolve(activator, activated);
    }

    public override void ImportFromXmlAttributes(Xmlnode node)
    {
        // The names green, blue, orange and yellow map to the matching glowstick colors. A missing
        // attribute defaults to "red", and any unknown name also falls back to red. Matching is
        // case sensitive, so "Green" gives red.
        switch (node.GetAttribute("color", "red"))
        {
            case "green":
                Color = GlowstickLight.GLOWSTICK_COLOR_GREEN;
                break;
            case "blue":
                Color = GlowstickLight.GLOWSTICK_COLOR_BLUE;
                break;
            case "orange":
                Color = GlowstickLight.GLOWSTICK_COLOR_ORANGE;
                break;
            case "yellow":
                Color = GlowstickLight.GLOWSTICK_COLOR_YELLOW;
                break;
            default:
                Color = GlowstickLight.GLOWSTICK_COLOR_RED;
                break;
        }
        X = node.GetIntAttribute("x");
        Y = node.GetIntAttribute("y");
    }
}
