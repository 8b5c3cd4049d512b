/*
 * Switches on the CRT scene effect and resolves the base action straight away, without waiting on
 * any callback.
 */
using game.actor;
using game.component;
using game.xml;

namespace game.interaction.action.effect;

public class Crt : InteractionAction
{
    public bool Value;

    public Crt() : base(InteractionActionType.EFFECT_CRT)
    {
    }

    public override void Resolve(Actor activator, Actor activated)
    {
        // The value attribute read into Value plays no part here; the call takes no arguments.
        SceneComponent.Instance.CRT();
        base.Resolve(activator, activated);
    }

    public override void ImportFromXmlAttributes(Xmlnode node)
    {
        Value = node.GetBoolAttribute("value");
    }
}
