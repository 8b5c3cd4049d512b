/*
 * Turns the scene's water effect on with the strength divided by 5, so strength 10 gives 2.0. When
 * value is false or strength is zero or below, it calls ResetAllEffects rather than a water-only
 * reset.
 */
using game.actor;
using game.component;
using game.xml;

namespace game.interaction.action.effect;

public class Water : InteractionAction
{
    public bool Value;
    public int Strength;

    public Water() : base(InteractionActionType.EFFECT_WATER) { }

    public override void Resolve(Actor activator, Actor activated)
    {
        if (Value && Strength > 0)
        {
            SceneComponent.Instance.Water(Strength / 5f);
        }
        else
        {
            SceneComponent.Instance.ResetAllEffects();
        }

        base.Resolve(activator, activated);
    }

    public override void ImportFromXmlAttributes(Xmlnode node)
    {
        Value = node.GetBoolAttribute("value");
        Strength = node.GetIntAttribute("strength");
    }
}
