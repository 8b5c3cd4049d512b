/*
 * Starts a wavering drunk effect on the scene through SceneComponent, or resets all scene effects
 * when neither Value nor Strength is positive; the effect path resolves only from SceneComponent's
 * callback.
 */
using game.actor;
using game.component;
using game.xml;

namespace game.interaction.action.effect;

public class Drunk : InteractionAction
{
    public int Value;
    public float Strength;
    public float StrengthMin;
    public float Speed;

    public Drunk() : base(InteractionActionType.EFFECT_DRUNK)
    {
    }

    public override void Resolve(Actor activator, Actor activated)
    {
        // StrengthMin and Speed do not take part in this test, so only Value or Strength can turn
        // the effect on.
        if (Value > 0 || Strength > 0)
        {
            // All four imported values are forwarded unchanged, and base.Resolve is deferred to
            // the callback.
            SceneComponent.Instance.Drunk(Value, Strength, StrengthMin, Speed,
                () => { base.Resolve(activator, activated); });
        }
        else
        {
            SceneComponent.Instance.ResetAllEffects(false, false, false);
            base.Resolve(activator, activated);
        }
    }

    public override void ImportFromXmlAttributes(Xmlnode node)
    {
        Value = node.GetIntAttribute("value");
        Strength = node.GetFloatAttribute("strength");
        StrengthMin = node.GetFloatAttribute("strengthMin");
        Speed = node.GetFloatAttribute("speed");
    }
}
