/*
 * Sets the on state of a light effect, found by its own id within a named light, then resolves the
 * base action.
 */
using game.actor;
using game.light;

using game.xml;

namespace game.interaction.action.light;

public class LightFxChangeState : InteractionAction
{
    public string Id;
    public string LightId;
    public bool State;

    public LightFxChangeState() : base(InteractionActionType.LIGHT_FX_CHANGE_STATE)
    {
    }

    public override void Resolve(Actor activator, Actor activated)
    {
        Light light = LightComponent.Instance.GetLight(LightId);
        if (light != null)
            foreach (LightFx lightFx in light.LightFxs)
            {
                // Every effect on the light with a matching Id is switched, not only the first. An
                // unknown light leaves all effects unchanged.
                if (Id == lightFx.Id) lightFx.On = State;
            }

        base.Resolve(activator, activated);
    }

    public override void ImportFromXmlAttributes(Xmlnode node)
    {
        Id = node.GetAttribute(ID);
        LightId = node.GetAttribute("light_id");
        State = node.GetBoolAttribute("state");
    }
}
