namespace game.persistence
{
    public interface IVariablePersistenceManager
    {
        bool IsVarExist(string varName);

        bool IsVarHasValue(string varName, string varValue);

        string GetVarString(string varName);

        void SetVariable(string varName, string varValue);
    }
}
