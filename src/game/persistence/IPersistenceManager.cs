using System.Collections.Generic;
using game.persistence.pojo;

namespace game.persistence
{
    public interface IPersistenceManager
    {
        IActorPersistenceManager ActorPersistenceManager { get; }

        IInventoryPersistenceManager InventoryPersistenceManager { get; }

        IVariablePersistenceManager VariablePersistenceManager { get; }

        bool CheckConsistency();

        void DeleteState(string name);

        List<SavePojo> ListPojoByDate();

        void ResetCurrentState();

        void RestoreLastState();

        void RestoreState(string stateName);

        void SaveState();

        void SaveState(string stateName);
    }
}
