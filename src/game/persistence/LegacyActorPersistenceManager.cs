/*
 * Stores actors for a save state: actors are copied into Records just before the generic layer
 * writes the state file, and RestoreActors rebuilds them from the Records last loaded.
 */
using System.Collections.Generic;
using game.actor;
using game.logger;
using game.persistence.pojo;

namespace game.persistence
{
    public class LegacyActorPersistenceManager : LegacyAbstractPersistenceManager<ActorPojos>, IActorPersistenceManager
    {

        private static readonly Logger LOGGER = LogManager.GetLogger(typeof(LegacyActorPersistenceManager));

        // Actor record handling
        private static readonly string ACTOR = "a";

        public override void SaveStateAs(string name)
        {
            // Actors must be captured into Records before the base class serializes, otherwise the
            // file would hold the previous snapshot.
            SaveActors();
            base.SaveStateAs(name);
        }

        public void SaveActors()
        {
            ActorRecordsManager.SaveActors(Records);
        }

        public List<Actor> RestoreActors(bool restoreHeroToo)
        {
            return ActorRecordsManager.RestoreActors(Records, restoreHeroToo);
        }

        protected override string RecordName
        {
            get
            {
                return ACTOR;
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
