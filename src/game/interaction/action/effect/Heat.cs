/*
 * Applies a heat distortion to the scene with a percentage strength, or clears all scene effects,
 * and resolves at once either way.
 */
using game.actor;
using game.component;
using game.xml;

namespace game.interaction.action.effect;

public class Heat : InteractionAction
{
    public bool Value;
    public int Strength;

    public Heat() : base(InteractionActionType.EFFECT_HEAT)
    {
    }

    public override void Resolve(Actor activator, Actor activated)
    {
        // Both conditions must hold: value true with strength 0 still takes the reset branch.
        if (Value && Strength > 0)
        {
            // Strength 25 becomes 0.25f.
            SceneComponent.Instance.Heat(Strength / 100f);
        }
        else
        {
            SceneComponent.Instance.ResetAllEffects(false, false, false);
        }

        base.Resolve(activator, activated);
    }

    public override void ImportFromXmlAttributes(Xmlnode node)
    {
        Value = node.GetBoolAttribute("value");
        Strength = node.GetIntAttribute("strength");
    }
}
