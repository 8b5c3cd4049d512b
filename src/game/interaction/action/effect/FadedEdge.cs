/*
 * Fades the screen edges by a percentage read from XML, then resolves the base action immediately.
 */
using game.actor;
using game.component;
using game.xml;

namespace game.interaction.action.effect;

public class FadedEdge : InteractionAction
{
    public bool Value;
    public int Strength;

    public FadedEdge() : base(InteractionActionType.EFFECT_FADED_EDGE)
    {
    }

    public override void Resolve(Actor activator, Actor activated)
    {
        // Strength is an integer percentage turned into a float: 50 becomes 0.5f, and 0 passes 0f.
        SceneComponent.Instance.FadeEdges(Strength / 100f);
        base.Resolve(activator, activated);
    }

    public override void ImportFromXmlAttributes(Xmlnode node)
    {
        Value = node.GetBoolAttribute("value");
        Strength = node.GetIntAttribute("strength");
    }
}
