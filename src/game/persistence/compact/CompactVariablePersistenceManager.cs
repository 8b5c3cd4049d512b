/*
 * Holds the game's string variables in one Records<string> and answers each query by handing that
 * collection to VariableRecordsManager.
 */
using System.Diagnostics.CodeAnalysis;

namespace game.persistence.compact
{
    public class CompactVariablePersistenceManager : IVariablePersistenceManager
    {
        /// <summary>
        /// Assignable within the assembly, so CompactPersistenceManager can swap in the restored
        /// collection and serialize it on save.
        /// </summary>
        protected internal Records<string> Records = new Records<string>();

        public bool IsVarExist(string varName)
        {
            return VariableRecordsManager.IsVarExist(this.Records, varName);
        }

        public bool IsVarHasValue(string varName, string varValue)
        {
            return VariableRecordsManager.IsVarHasValue(this.Records, varName, varValue);
        }

        public string GetVarString(string varName)
        {
            return VariableRecordsManager.GetVarString(this.Records, varName);
        }

        public void SetVariable(string varName, string varValue)
        {
            VariableRecordsManager.SetVariable(this.Records, varName, varValue);
        }
    }
}
