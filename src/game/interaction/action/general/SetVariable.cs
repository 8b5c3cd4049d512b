/*
 * Writes a string from XML into a persisted variable by name, then resolves the base action
 * immediately.
 */
using game.actor;
using game.persistence;
using game.xml;

namespace game.interaction.action.general;

public class SetVariable : InteractionAction
{
    public string Name;
    public string Value;

    public SetVariable() : base(InteractionActionType.GENERAL_VARIABLE_SET)
    {
    }

    public override void Resolve(Actor activator, Actor activated)
    {
        // The value is stored as given, with no parsing, so the same variable can also be read by
        // IncrementVariable.
        PersistenceManager.Instance.VariablePersistenceManager.SetVariable(Name, Value);
        base.Resolve(activator, activated);
    }

    public override void ImportFromXmlAttributes(Xmlnode node)
    {
        Name = node.GetAttribute(Interaction.NAME);
        Value = node.GetAttribute("value");
    }
}
