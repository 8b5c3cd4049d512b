/*
 * Marks a jump target named by Id for GotoAction; with no Resolve override, resolving it runs the
 * inherited child handling.
 */
using game.xml;

namespace game.interaction.action.advanced;

public class LabelAction : InteractionAction
{
    public string Id;

    public LabelAction() : base(InteractionActionType.ADVANCED_GOTO_LABEL_ACTION) { }

    public override void ImportFromXmlAttributes(Xmlnode node)
    {
        Id = node.GetAttribute(ID);
    }
}
