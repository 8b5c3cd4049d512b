/*
 * Applies the strong variant of the scene blur through SceneComponent, or clears all scene effects
 * and resolves at once when neither parameter is positive.
 */
using game.actor;
using game.component;
using game.xml;

namespace game.interaction.action.effect;

public class BlurStrong : InteractionAction
{
    public int Value;
    public float Strength;

    public BlurStrong() : base(InteractionActionType.EFFECT_BLUR_STRONG)
    {
    }

    public override void Resolve(Actor activator, Actor activated)
    {
        // Negative and zero values both fall to the reset branch, so only a positive Value or
        // Strength starts the strong blur.
        if (Value > 0 || Strength > 0)
        {
            // base.Resolve runs only when SceneComponent invokes this callback.
            SceneComponent.Instance.BlurStrong(Value, Strength, () => { base.Resolve(activator, activated); });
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
    }
}
