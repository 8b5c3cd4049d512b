/*
 * Rumbles the gamepad for a given time at a percentage intensity, and resolves the base action
 * once a timer of that time runs out.
 */
using game.actor;
using game.input;
using game.timer;
using game.xml;

namespace game.interaction.action.general;

public class GamepadRumble : InteractionAction
{
    public int Value;
    public int Time;

    public GamepadRumble() : base(InteractionActionType.GENERAL_RUMBLE_GAMEPAD)
    {
    }

    public override void Resolve(Actor activator, Actor activated)
    {
        // Value is divided by 100: 75 becomes 0.75f.
        GamepadManager.Instance.Rumble(Time, Value / 100f);

        // This uses the two-argument timer overload, unlike the other timed actions here.
        TimerComponent.Instance.AddTimedCallback(Time, () => { base.Resolve(activator, activated); });
    }

    public override void ImportFromXmlAttributes(Xmlnode node)
    {
        Value = node.GetIntAttribute("value");
        Time = node.GetIntAttribute("time");
    }
}
