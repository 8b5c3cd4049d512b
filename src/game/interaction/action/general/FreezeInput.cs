/*
 * Freezes input for a duration read from XML and resolves the base action from a timer set to that
 * same duration.
 */
using game.actor;
using game.input;
using game.timer;
using game.xml;

namespace game.interaction.action.general;

public class FreezeInput : InteractionAction
{
    public int Value;

    public FreezeInput() : base(InteractionActionType.GENERAL_FREEZE_INPUT)
    {
    }

    public override void Resolve(Actor activator, Actor activated)
    {
        InputComponent.Instance.FreezeInput(Value);

        // Value serves both as the freeze length and the timer delay, so resolution lines up with
        // input coming back.
        TimerComponent.Instance.AddTimedCallback(Value, 1, true, true, () => { base.Resolve(activator, activated); });
    }

    public override void ImportFromXmlAttributes(Xmlnode node)
    {
        Value = node.GetIntAttribute("value");
    }
}
