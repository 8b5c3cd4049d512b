/*
 * Shakes the UI through UiComponent and resolves the base action from a timer set to the shake's
 * own duration.
 */
using game.actor;
using game.timer;
using game.ui;
using game.xml;

namespace game.interaction.action.effect;

public class ShakeUi : InteractionAction
{
    public int Time;
    public int Force;
    public int Speed;

    public ShakeUi() : base(InteractionActionType.EFFECT_SHAKE_UI)
    {
    }

    public override void Resolve(Actor activator, Actor activated)
    {
        // This shake returns no callback, so the end is tracked by the timer below.
        UiComponent.Instance.Shake(Time, Force, Speed);

        // base.Resolve is deferred by Time; a Time of 0 hands TimerComponent a zero delay.
        TimerComponent.Instance.AddTimedCallback(Time, 1, true, false, () => { base.Resolve(activator, activated); });
    }

    public override void ImportFromXmlAttributes(Xmlnode node)
    {
        Time = node.GetIntAttribute("time");
        Force = node.GetIntAttribute("force");
        Speed = node.GetIntAttribute("speed");
    }
}
