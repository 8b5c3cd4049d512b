/*
 * Stores named string variables for a save state: every query and update goes to
 * VariableRecordsManager with this manager's Records, which the generic base writes to the state
 * file under record name "v".
 */
using game.logger;
using System;

namespace game.persistence
{
    public class LegacyVariablePersistenceManager : LegacyAbstractPersistenceManager<string>, IVariablePersistenceManager
    {

        private static readonly Logger LOGGER = LogManager.GetLogger(typeof(LegacyVariablePersistenceManager));

        // Variable record handling
        private static readonly String VARS = "v";

        public bool IsVarExist(string varName)
        {
            return VariableRecordsManager.IsVarExist(Records, varName);
        }

        public bool IsVarHasValue(string varName, string varValue)
        {
            return VariableRecordsManager.IsVarHasValue(Records, varName, varValue);
        }

        public string GetVarString(string varName)
        {
            return VariableRecordsManager.GetVarString(Records, varName);
        }

        public void SetVariable(string varName, string varValue)
        {
            // Changes Records in place, so the value reaches storage only on the next SaveStateAs.
            VariableRecordsManager.SetVariable(Records, varName, varValue);
        }


        protected override String RecordName
        {
            get
            {
                return VARS;
            }
        }
        protected override Logger Logger
        {
            get
            {
                return LOGGER;
            }
        }
    }
}
