/*
 * Forces the HUD shown or hidden through UiComponent, passing a reset flag as well, and resolves
 * the base action immediately.
 */
using game.actor;
using game.ui;
using game.xml;

namespace game.interaction.action.general;

public class DisplayHud : InteractionAction
{
    public bool Value;
    public bool Reset;

    public DisplayHud() : base(InteractionActionType.GENERAL_DISPLAY_HUD)
    {
    }

    public override void Resolve(Actor activator, Actor activated)
    {
        UiComponent.Instance.GetHud().ForceVisibility(Value, Reset);
        base.Resolve(activator, activated);
    }

    public override void ImportFromXmlAttributes(Xmlnode node)
    {
        Value = node.GetBoolAttribute("value");
        // Value is passed as the second argument for reset, so an XML node without a reset
        // attribute gets a fallback that matches its value.
        Reset = node.GetBoolAttribute("reset", Value);
    }
}
