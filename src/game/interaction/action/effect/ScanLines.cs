/*
 * Switches on the scan-lines scene effect and resolves the base action immediately.
 */
using game.actor;
using game.component;
using game.xml;

namespace game.interaction.action.effect;

public class ScanLines : InteractionAction
{
    public bool Value;

    public ScanLines() : base(InteractionActionType.EFFECT_SCAN_LINES)
    {
    }

    public override void Resolve(Actor activator, Actor activated)
    {
        // ScanLines takes no arguments, so the value attribute read into Value does not change
        // what happens here.
        SceneComponent.Instance.ScanLines();
        base.Resolve(activator, activated);
    }

    public override void ImportFromXmlAttributes(Xmlnode node)
    {
        Value = node.GetBoolAttribute("value");
    }
}
