/*
 * Sets the color of the light named by the XML id, then resolves the base action.
 */
using game.actor;
using game.light;

using game.xml;

namespace game.interaction.action.light;

public class LightChangeColor : InteractionAction
{
    public string Id;
    public Microsoft.Xna.Framework.Color Color;

    public LightChangeColor() : base(InteractionActionType.LIGHT_CHANGE_COLOR)
    {
    }

    public override void Resolve(Actor activator, Actor activated)
    {
        Light light = LightComponent.Instance.GetLight(Id);
        // An unknown light id is ignored without a log entry, and base.Resolve still runs.
        if (light != null)
            light.Color = Color;
        base.Resolve(activator, activated);
    }

    public override void ImportFromXmlAttributes(Xmlnode node)
    {
        Id = node.GetAttribute(ID);
        Color = node.GetColorAttribute("color");
    }
}
