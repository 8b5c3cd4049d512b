/*
 * Shakes the scene through BlendComponent and resolves the base action from a timer set to the
 * same duration, rather than from the shake itself.
 */
using game.actor;
using game.component;
using game.timer;
using game.xml;

namespace game.interaction.action.effect;

public class Shake : InteractionAction
{
    public int Time;
    public int Force;
    public int Speed;

    public Shake() : base(InteractionActionType.EFFECT_SHAKE)
    {
    }

    public override void Resolve(Actor activator, Actor activated)
    {
        // The shake call takes no callback, so its end is not reported back to this action.
        BlendComponent.Instance.Shake(Time, Force, Speed);

        // Time drives both the shake and this timer, so changing one without the other puts the
        // resolution out of step with the visible shake.
        TimerComponent.Instance.AddTimedCallback(Time, 1, true, false, () => { base.Resolve(activator, activated); });
    }

    public override void ImportFromXmlAttributes(Xmlnode node)
    {
        Time = node.GetIntAttribute("time");
        Force = node.GetIntAttribute("force");
        Speed = node.GetIntAttribute("speed");
    }
}
