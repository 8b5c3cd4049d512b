/*
 * Turns on a chromatic glitch with amplitude, force and speed from XML, or resets all scene
 * effects when value is false; both paths resolve immediately.
 */
using game.actor;
using game.component;
using game.xml;

namespace game.interaction.action.effect;

public class GlitchChromatic : InteractionAction
{
    public bool Value;
    public int Amplitude;
    public int Force;
    public int Speed;

    public GlitchChromatic() : base(InteractionActionType.EFFECT_GLITCH_CHROMATIC)
    {
    }

    public override void Resolve(Actor activator, Actor activated)
    {
        // Value alone picks the branch; Amplitude, Force and Speed are not checked here.
        if (Value)
        {
            SceneComponent.Instance.GlitchChromatic(Amplitude, Force, Speed);
        }
        else
        {
            SceneComponent.Instance.ResetAllEffects(false, false, false);
        }

        // Unlike the blur actions, this call does not wait on a callback, so the action completes
        // in the same call.
        base.Resolve(activator, activated);
    }

    public override void ImportFromXmlAttributes(Xmlnode node)
    {
        Value = node.GetBoolAttribute("value");
        Amplitude = node.GetIntAttribute("amplitude");
        Force = node.GetIntAttribute("force");
        Speed = node.GetIntAttribute("speed");
    }
}
