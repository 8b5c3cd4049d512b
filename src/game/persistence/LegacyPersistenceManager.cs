/*
 * Coordinates save states. It keeps an index of saved states, mapping each name to a SavePojo with
 * date and map, in its own STATES file. It also drives the actor, inventory and variable managers,
 * each writing one file per state. The constructor loads the index and initializes the three
 * managers, then deletes any indexed state whose files are not all present and trims the index to
 * the cap. Saving has each manager write its file, then rewrites the index. Restoring loads each
 * manager's file and passes the SavePojo to PersistenceRecordsManager; deleting removes every file
 * and the index entry.
 */
using game.actor;
using game.logger;
using game.persistence.pojo;
using game.storage;
using game.ui;
using game.util;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace game.persistence
{
    public class LegacyPersistenceManager : LegacyAbstractPersistenceManager<SavePojo>, IPersistenceManager
    {

        private static readonly Logger LOGGER = LogManager.GetLogger(typeof(LegacyPersistenceManager));
        private static readonly string STATE_PREFIX = "STATE_";
        public static readonly string STATE_AUTO_PREFIX = STATE_PREFIX + "AUTO_";
        // state handle
        private static readonly String STATES = "STATES";
        /// <summary>
        /// Cap on indexed states; CheckStateCount deletes the oldest entries beyond it.
        /// </summary>
        private static readonly int MAX_STATE_COUNT = 999;
        /// <summary>
        /// Sub-managers in a fixed order (actor, inventory, variable); save, load, delete and reset
        /// all loop over this list in that order.
        /// </summary>
        private readonly List<LegacyAbstractPersistenceManager> _persistents;
        private readonly LegacyActorPersistenceManager _actorPersistenceManager;
        private readonly LegacyInventoryPersistenceManager _inventoryPersistenceManager;
        private readonly LegacyVariablePersistenceManager _variablePersistenceManager;

        /**
         * Récupère les datas du fichier de save
         */
        public LegacyPersistenceManager()
        {
            // Held outside the try so the finally block can run the storage release action even if
            // deserializing throws.
            Tuple<Stream, Action> pair = null;
            try
            {
                // The empty index is created first, so the manager stays usable with no states
                // when the file is missing or cannot be read.
                Records = new Records<SavePojo>();
                pair = StorageManager.Instance.Read(GetRecordManagerPath(STATES), true);
                using (Stream stream = pair.Item1)
                {
                    // A null stream is treated as no saved data yet, not as an error.
                    if (stream != null)
                    {
                        Records<SavePojo> objLoaded = PersistenceManager.Deserialize<Records<SavePojo>>(stream);
                        Records.Clear();
                        var i = 0;
                        if (objLoaded != null)
                        {
                            Logger.Info("Existing states (" + objLoaded.Count() + ") :");
                            foreach (SavePojo savePojo in objLoaded.Entries)
                            {
                                Logger.Info("-#{2} {0} - {3} of date {1}", savePojo.Name, TimeUtil.FromUnixTimeMilliseconds(savePojo.Date), i++, savePojo.Map);
                                // Entries are keyed by their own Name, so a later entry with the
                                // same name replaces an earlier one.
                                Records[savePojo.Name] = savePojo;
                            }
                        }
                    }
                    else
                    {
                        Logger.Warn("No persistence data. First Launch ?");
                    }
                }
            }
            catch (Exception e)
            {
                Logger.Error(e, "Error while trying to init persistence");
            }
            finally
            {
                // Ensure disposing handler
                pair?.Item2?.Invoke();
            }

            _actorPersistenceManager = new LegacyActorPersistenceManager();
            _inventoryPersistenceManager = new LegacyInventoryPersistenceManager();
            _variablePersistenceManager = new LegacyVariablePersistenceManager();

            _persistents = new List<LegacyAbstractPersistenceManager>();
            _persistents.Add(_actorPersistenceManager);
            _persistents.Add(_inventoryPersistenceManager);
            _persistents.Add(_variablePersistenceManager);

            foreach (var persistent in _persistents)
            {
                // Each sub-manager needs InitManager before use because its Records starts unset.
                persistent.InitManager();
            }
            Logger.Info("Checking Consistency");
            // Every indexed state should have one file per sub-manager, hence three paths per
            // record. For example, id STATE_5 expects STATE_5_a.dbx, STATE_5_i.dbx and
            // STATE_5_v.dbx.
            var expected = new List<string>(Records.Count() * 3);
            foreach (var id in Records.Ids)
            {
                foreach (var persistent in _persistents)
                {
                    expected.Add(persistent.GetRecordManagerPath(id));
                }
            }

            // FileExists reports success along with the missing paths; when it returns false the
            // check is skipped and no state is deleted.
            if (StorageManager.Instance.FileExists(expected, out _, out var missing))
            {
                if (missing.Count == 0)
                {
                    Logger.Info("Checked Consistency successfully");
                }
                else
                {
                    Logger.Info("Checked Consistency failed for states : ");
                    // Recovers each state id from a missing path by keeping the text before the
                    // last underscore, then only the part after the last backslash. For example,
                    // saves\STATE_5_i.dbx becomes saves\STATE_5 and then STATE_5. Distinct keeps
                    // one id per prefix even when several of a state's files are missing.
                    IEnumerable<string> idsToDelete = missing.Select(s => s.Substring(0, s.LastIndexOf("_", System.StringComparison.Ordinal))).Distinct()
                        .Select(s => s.Contains("\\") ? s.Substring(s.LastIndexOf("\\", System.StringComparison.Ordinal) + 1) : s);
                    foreach (var id in idsToDelete)
                    {
                        Logger.Info("- {0}", id);
                    }

                    Logger.Info("Deleting states :");
                    // idsToDelete is a lazy query, so it is evaluated again here from missing;
                    // DeleteState removes the whole state, including the files that do exist, and
                    // rewrites the index.
                    foreach (string t in idsToDelete)
                    {
                        DeleteState(t);
                    }
                }
            }
            else
            {
                Logger.Error("Not being able to check consistency, skipping");
            }

            // Trims the index to the cap after the consistency deletions.
            CheckStateCount();
        }


        public void RestoreLastState()
        {

            Logger.Debug("Restoring last state...");
            // Keeps the entry with the largest Date, and ties keep the first one seen; Date values
            // are wrapped as DateTime ticks only to compare them. With no entries, or none with a
            // Date above zero, lastState stays null and is still passed to RestoreState.
            String lastState = null;
            DateTime lastDate = new DateTime(0);
            foreach (SavePojo savePojo in Records.Entries)
            {
                SavePojo s = savePojo;
                var date = new DateTime(s.Date);
                if (date > lastDate)
                {
                    lastState = savePojo.Name;
                    lastDate = date;
                }
            }

            RestoreState(lastState);
        }

        /// <summary>
        /// Restore a state from name
        /// </summary>
        /// <param name="stateName">the state name whose loaded</param>
        public void RestoreState(String stateName)
        {
            // Only states present in the index are restored; an unknown name is logged and nothing
            // is loaded.
            SavePojo savePojo = Records[stateName];
            if (savePojo != null)
            {
                // PrepareRestoreState runs before any sub-manager loads its file, and RestoreState
                // with the SavePojo runs after all three have loaded.
                PersistenceRecordsManager.PrepareRestoreState(this);

                foreach (LegacyAbstractPersistenceManager persistence in _persistents)
                {
                    persistence.LoadState(stateName);
                }

                PersistenceRecordsManager.RestoreState(savePojo);
            }
            else
            {
                Logger.Error("Error while trying to restoring unexisting state {0}", stateName);
            }
        }

        /// <summary>
        /// auto save state
        /// </summary>
        public void SaveState()
        {
            // Auto names are STATE_ followed by the current Unix time in milliseconds. If that
            // name is already indexed, for example after two saves in the same millisecond, the
            // loop retries until the clock gives a new value.
            String s = null;
            while (s == null)
            {
                s = STATE_PREFIX + TimeUtil.ToUnixTimeMilliseconds();
                if (Records.Ids.Contains(s))
                {
                    s = null;
                }
            }
            SaveState(s);
        }

        /// <summary>
        /// Save state
        /// </summary>
        /// <param name="stateName">the state name used to save datas</param>
        public void SaveState(String stateName)
        {
            Logger.Info("Saving state : {0} ", stateName);
            // Trimming runs before the new entry is added, so it counts only the states that
            // already exist.
            CheckStateCount();
            try
            {
                // The SavePojo is built before the sub-managers write and is added to the index
                // only after all of them have returned.
                SavePojo p = PersistenceRecordsManager.SaveState<SavePojo>(stateName);

                foreach (LegacyAbstractPersistenceManager persistence in _persistents)
                {
                    persistence.SaveStateAs(stateName);
                }
                Records[stateName] = p;

                try
                {
                    // The whole index, including the new entry, is rewritten to the STATES file; a
                    // failure here is logged, and the sub-manager files already written remain.
                    using var ms = new MemoryStream();
                    PersistenceManager.Serialize(ms, Records);
                    byte[] buffer = ms.ToArray();
                    StorageManager.Instance.WriteBytes(GetRecordManagerPath(STATES), buffer, true);
                }
                catch (Exception e)
                {
                    Logger.Error(e, "Error while serializing {0}:{1}", RecordName, stateName);
                }
            }
            catch (Exception e)
            {
                Logger.Error(e, "Error while saving state {0}", stateName);
            }
        }

        private void CheckStateCount()
        {
            try
            {
                Logger.Debug("Checking state count : {0}", Records.Count());
                int over = Records.Count() - MAX_STATE_COUNT;
                if (over > 0)
                {
                    Logger.Debug(" > {0} records to remove", over);
                    // Takes the oldest entries: with 1001 indexed states, over is 2 and the two
                    // earliest Dates are deleted. GetRange copies them into a new list, so
                    // DeleteState removing them from the index does not disturb this loop.
                    List<SavePojo> toRemove = ListPojoByDate().GetRange(0, over);
                    foreach (SavePojo pojo in toRemove)
                    {
                        Logger.Debug("Requesting Delete State {0} {2} of date {1}", pojo.Name, TimeUtil.FromUnixTimeMilliseconds(pojo.Date), pojo.Map);
                        DeleteState(pojo.Name);
                    }
                }
            }
            catch (Exception e)
            {
                Logger.Error(e, "Error while cleaning states");
            }
        }

        /**
         * Supprime un etat
         */
        public override void DeleteState(String name)
        {
            Logger.Debug("Delete State {0}", name);
            foreach (LegacyAbstractPersistenceManager persistence in _persistents)
            {
                // Each sub-manager delete has its own try, so one failing file does not stop the
                // other deletions or the index update.
                try
                {
                    persistence.DeleteState(name);
                }
                catch (Exception)
                {
                    Logger.Error("Error while removing state {0}", name);
                }
            }
            // The index entry is removed even if a file delete failed; the index is then written
            // back so the state no longer appears after a restart.
            Records.Remove(name);

            try
            {
                using var ms = new MemoryStream();
                PersistenceManager.Serialize(ms, Records);
                byte[] buffer = ms.ToArray();
                StorageManager.Instance.WriteBytes(GetRecordManagerPath(STATES), buffer, true);
            }
            catch (Exception e)
            {
                Logger.Error(e, "Error while serializing {0}", RecordName);
            }
            Logger.Debug("Deleted State {0}", name);
        }

        protected override String RecordName
        {
            get
            {
                return STATES;
            }
        }

        public List<SavePojo> ListPojoByDate()
        {
            // Returns a new empty list when nothing is indexed.
            if (Records == null || Records.Count() == 0)
            {
                return new List<SavePojo>();
            }
            // Sorts the index's own entry list in place, oldest Date first, and returns that same
            // list rather than a copy, so callers see later changes to the index.
            Records.Entries.Sort((pojo1, pojo2) => pojo1.Date.CompareTo(pojo2.Date));
            return Records.Entries;
        }

        /// <summary>
        /// Reset current state
        /// </summary>
        public void ResetCurrentState()
        {
            // The live inventory dictionary is emptied directly, since ClearRecords and
            // InitManager reset only Records.
            _inventoryPersistenceManager.Items.Clear();
            foreach (LegacyAbstractPersistenceManager persistence in _persistents)
            {
                // ClearRecords empties the current collection, then InitManager replaces it with a
                // new empty one.
                persistence.ClearRecords();
                persistence.InitManager();
            }
        }

        public bool CheckConsistency()
        {
            Logger.Warn("Consistency check not implemented");
            // Always returns false after logging a warning.
            return false;
        }

        protected override Logger Logger
        {
            get
            {
                return LOGGER;
            }
        }


        public IActorPersistenceManager ActorPersistenceManager
        {
            get
            {
                return _actorPersistenceManager;
            }
        }

        public IInventoryPersistenceManager InventoryPersistenceManager
        {
            get
            {
                return _inventoryPersistenceManager;
            }
        }

        public IVariablePersistenceManager VariablePersistenceManager
        {
            get
            {
                return _variablePersistenceManager;
            }
        }
    }
}
