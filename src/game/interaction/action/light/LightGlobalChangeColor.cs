/*
 * Changes the current map's global light color and copies it to the light component's ambient
 * color, then resolves the base action.
 */
using game.actor;
using game.level;
using game.light;

using game.xml;

namespace game.interaction.action.light;

public class LightGlobalChangeColor : InteractionAction
{
    public Microsoft.Xna.Framework.Color Color;

    public LightGlobalChangeColor() : base(InteractionActionType.LIGHT_GLOBAL_CHANGE_COLOR)
    {
    }

    public override void Resolve(Actor activator, Actor activated)
    {
        Map map = LevelComponent.Instance.CurrentMap;
        map.GlobalLightColor = Color;
        // Reading the value back from the map keeps the ambient color equal to what the map
        // stores.
        LightComponent.Instance.AmbientLightColor = map.GlobalLightColor;
        base.Resolve(activator, activated);
    }

    public override void ImportFromXmlAttributes(Xmlnode node)
    {
        Color = node.GetColorAttribute("color");
    }
}
