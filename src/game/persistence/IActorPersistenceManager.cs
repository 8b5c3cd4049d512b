using System.Collections.Generic;
using game.actor;

namespace game.persistence
{
    public interface IActorPersistenceManager
    {
        List<Actor> RestoreActors(bool restoreHeroToo);

        void SaveActors();
    }
}
