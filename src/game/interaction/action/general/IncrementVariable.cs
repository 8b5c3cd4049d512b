/*
 * Adds an integer to a persisted variable stored as a string. Missing, blank or unparsable stored
 * text counts as 0, and the result is written back as text before the base action resolves. Parse
 * errors are logged rather than thrown, so the write always happens.
 */
using System;
using game.actor;
using game.logger;
using game.persistence;
using game.xml;

namespace game.interaction.action.general;

public class IncrementVariable : InteractionAction
{
    private static readonly Logger Logger = LogManager.GetLogger(typeof(IncrementVariable));

    public string Name;
    public int Value;

    public IncrementVariable() : base(InteractionActionType.GENERAL_VARIABLE_INCREMENT)
    {
    }

    public override void Resolve(Actor activator, Actor activated)
    {
        var valStr = PersistenceManager.Instance.VariablePersistenceManager.GetVarString(Name);

        Logger.Debug("Increment variable {0} with value {1} by {2}", Name, valStr, Value);
        // Null, empty and whitespace-only values all become "0" before parsing.
        if (string.IsNullOrWhiteSpace(valStr))
        {
            valStr = "0";
            Logger.Debug("Variable was not initialized or not a number, defaulting to 0");
        }

        try
        {
            var pValue = 0;
            try
            {
                // int.Parse throws on text such as "abc" or on numbers outside the int range; the
                // inner catch keeps pValue at 0.
                pValue = int.Parse(valStr);
            }
            catch (Exception e)
            {
                Logger.Error(e, "Error while parsing variable, defaulting to 0");
            }

            // Stored "5" with Value 3 gives 8; stored "abc" with Value 3 gives 3, after the parse
            // error is logged.
            pValue += Value;

            Logger.Debug(">   {0} >> {1}", valStr, pValue);
            valStr = $"{pValue}";
        }
        catch (Exception e)
        {
            Logger.Warn(e, "Error while incrementing variable");
        }

        // Runs even when the outer catch fired, writing back valStr as it stood at that point.
        PersistenceManager.Instance.VariablePersistenceManager.SetVariable(Name, valStr);
        base.Resolve(activator, activated);
    }

    public override void ImportFromXmlAttributes(Xmlnode node)
    {
        // The name and value attributes are read once at import, so each Resolve adds the same
        // amount.
        Name = node.GetAttribute(Interaction.NAME);
        Value = node.GetIntAttribute("value");
    }
}
