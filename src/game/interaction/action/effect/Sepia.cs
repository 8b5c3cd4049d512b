/*
 * Shifts the scene to sepia through BlendComponent, and resolves the base action only from the
 * callback the blend invokes.
 */
using game.actor;
using game.component;
using game.xml;

namespace game.interaction.action.effect;

public class Sepia : InteractionAction
{
    public int Value;
    public bool Inverted;

    public Sepia() : base(InteractionActionType.EFFECT_SEPIA)
    {
    }

    public override void Resolve(Actor activator, Actor activated)
    {
        // Value and Inverted pass through unchanged; base.Resolve waits for BlendComponent to call
        // back.
        BlendComponent.Instance.ShiftToSepia(Value, Inverted, () => { base.Resolve(activator, activated); });
    }

    public override void ImportFromXmlAttributes(Xmlnode node)
    {
        Value = node.GetIntAttribute("value");
        Inverted = node.GetBoolAttribute("inverted");
    }
}
