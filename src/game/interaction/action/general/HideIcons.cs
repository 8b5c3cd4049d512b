/*
 * Shows or hides expression icons by setting the static Expression.EXPRESSIONS_DISPLAYED flag,
 * then resolves the base action immediately.
 */
using game.actor;
using game.expression;
using game.xml;

namespace game.interaction.action.general;

public class HideIcons : InteractionAction
{
    public bool Value;

    public HideIcons() : base(InteractionActionType.GENERAL_HIDE_ICONS)
    {
    }

    public override void Resolve(Actor activator, Actor activated)
    {
        // The flag is inverted: value true hides icons, and since it is static the change holds
        // for every expression until reset.
        Expression.EXPRESSIONS_DISPLAYED = !Value;
        base.Resolve(activator, activated);
    }

    public override void ImportFromXmlAttributes(Xmlnode node)
    {
        Value = node.GetBoolAttribute("value");
    }
}
