/*
 * Shows a localized toast message and resolves the base action at once, without waiting for the
 * toast.
 */
using game.actor;
using game.component;
using game.text;
using game.ui;

using game.xml;

namespace game.interaction.action.output;

public class ToastAction : InteractionAction
{
    public string Value;

    public ToastAction() : base(InteractionActionType.OUTPUT_TOAST)
    {
    }

    public override void Resolve(Actor activator, Actor activated)
    {
        UiComponent.Instance.ShowToast(TextManager.Instance.GetText(Value));
        base.Resolve(activator, activated);
    }

    public override void ImportFromXmlAttributes(Xmlnode node)
    {
        Value = node.GetAttribute("value");
    }
}
