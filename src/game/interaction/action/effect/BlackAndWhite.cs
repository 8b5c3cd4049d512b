/*
 * Shifts the scene to black and white through BlendComponent, and resolves the base action only
 * when the blend invokes its callback.
 */
using game.actor;
using game.component;
using game.xml;

namespace game.interaction.action.effect;

public class BlackAndWhite : InteractionAction
{
    public int Value;
    public bool Inverted;

    public BlackAndWhite() : base(InteractionActionType.EFFECT_BLACK_AND_WHITE)
    {
    }

    public override void Resolve(Actor activator, Actor activated)
    {
        // base.Resolve sits inside the callback, so it runs when BlendComponent calls back, not
        // when ShiftToBlackAndWhite returns.
        BlendComponent.Instance.ShiftToBlackAndWhite(Value, Inverted, () => { base.Resolve(activator, activated); });
    }

    public override void ImportFromXmlAttributes(Xmlnode node)
    {
        Value = node.GetIntAttribute("value");
        Inverted = node.GetBoolAttribute("inverted");
    }
}
