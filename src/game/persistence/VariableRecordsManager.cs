/*
 * Reads and writes named string variables in a Records<string> store, keyed by variable name.
 */
using game.actor;
using LogManager = game.logger.LogManager;

namespace game.persistence
{
    internal static class VariableRecordsManager
    {
        internal static bool IsVarExist(Records<string> records, string varName)
        {
            return records.Ids.Contains(varName);
        }

        /// <summary>
        /// Returns false whenever the current value is null, even if varValue is null too;
        /// otherwise it is an ordinal string comparison.
        /// </summary>
        internal static bool IsVarHasValue(Records<string> records, string varName, string varValue)
        {
            string curVar = GetVarString(records, varName);
            return (curVar != null) && (curVar == varValue);
        }

        internal static string GetVarString(Records<string> records, string varName)
        {
            return records[varName];
        }

        internal static void SetVariable(Records<string> records, string varName, string varValue)
        {
            records[varName] = varValue;
        }
    }
}
