/*
 * Sets whether InputComponent handles UI actions to the XML value, then resolves the base action
 * at once.
 */
using game.actor;
using game.input;
using game.xml;

namespace game.interaction.action.general;

public class BlockUi : InteractionAction
{
    public bool Value;

    public BlockUi() : base(InteractionActionType.GENERAL_UI_BLOCK)
    {
    }

    public override void Resolve(Actor activator, Actor activated)
    {
        // The flag is written straight through, so true and false both take effect and stay until
        // another action changes it.
        InputComponent.Instance.HandleActionUi = Value;
        base.Resolve(activator, activated);
    }

    public override void ImportFromXmlAttributes(Xmlnode node)
    {
        Value = node.GetBoolAttribute("value");
    }
}
