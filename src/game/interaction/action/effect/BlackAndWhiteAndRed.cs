/*
 * Shifts the scene to black, white and red through BlendComponent, and resolves the base action
 * only from the callback the blend invokes.
 */
using game.actor;
using game.component;
using game.xml;

namespace game.interaction.action.effect;

public class BlackAndWhiteAndRed : InteractionAction
{
    public int Value;
    public bool Inverted;

    public BlackAndWhiteAndRed() : base(InteractionActionType.EFFECT_BLACK_AND_WHITE_AND_RED)
    {
    }

    public override void Resolve(Actor activator, Actor activated)
    {
        // base.Resolve is deferred into the callback, so nothing after this action's own
        // resolution runs before BlendComponent calls back.
        BlendComponent.Instance.ShiftToBlackAndWhiteAndRed(Value, Inverted, () => { base.Resolve(activator, activated); });
    }

    public override void ImportFromXmlAttributes(Xmlnode node)
    {
        Value = node.GetIntAttribute("value");
        Inverted = node.GetBoolAttribute("inverted");
    }
}
