/*
 * Keeps actor records in its own Records<ActorPojos> store and forwards saving and restoring to
 * ActorRecordsManager with that store.
 */
using System.Collections.Generic;
using game.actor;
using game.persistence.pojo;

namespace game.persistence.compact
{
    public class CompactActorPersistenceManager : IActorPersistenceManager
    {
        protected internal Records<ActorPojos> Records = new Records<ActorPojos>();

        public void SaveActors()
        {
            ActorRecordsManager.SaveActors(Records);
        }

        public List<Actor> RestoreActors(bool restoreHeroToo)
        {
            return ActorRecordsManager.RestoreActors(Records, restoreHeroToo);
        }
    }
}
