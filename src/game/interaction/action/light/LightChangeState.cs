/*
 * Switches the named light on or off, then resolves the base action.
 */
using game.actor;
using game.light;

using game.xml;

namespace game.interaction.action.light;

public class LightChangeState : InteractionAction
{
    public string Id;

    public bool State;

    public LightChangeState() : base(InteractionActionType.LIGHT_CHANGE_STATE)
    {
    }

    public override void Resolve(Actor activator, Actor activated)
    {
        Light light = LightComponent.Instance.GetLight(Id);
        if (light != null)
            light.On = State;
        base.Resolve(activator, activated);
    }

    public override void ImportFromXmlAttributes(Xmlnode node)
    {
        Id = node.GetAttribute(ID);
        // State is true only for the exact string "on"; any other value gives false and turns the
        // light off.
        State = "on" == node.GetAttribute("state");
    }
}
