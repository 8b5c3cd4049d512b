/*
 * Keeps named save states on storage: an index file lists each save's metadata, and each save's
 * full data sits in its own file named after the save. The constructor loads the index, and
 * CheckConsistency then drops entries whose files are gone and adopts save files the index lacks.
 * SaveState gathers actor, inventory and variable records from the three sub-managers and
 * serializes each into a byte section of a CompactPojo. It writes that pojo to its own file, then
 * rewrites the index with the sections emptied. RestoreState reads a save file back and hands each
 * section to its sub-manager.
 */
using System;
using System.Collections.Generic;
using System.IO;
using game.util;

namespace game.persistence.compact
{
    public class CompactPersistenceManager : IPersistenceManager
    {
        /// <summary>
        /// Prefix of per-save file names: SaveState() builds names from it, and CheckConsistency
        /// only adopts files whose names start with it.
        /// </summary>
        public static readonly string SAVE_PREFIX = "save_";
        /// <summary>
        /// Index file holding the whole _records collection; Save writes it and the constructor
        /// reads it.
        /// </summary>
        public static readonly string SAVE_FILE = "save.dbx";
        private static readonly logger.Logger Logger = logger.LogManager.GetLogger(typeof(CompactPersistenceManager));
        
        public IActorPersistenceManager ActorPersistenceManager => _actorPersistenceManager;
        public IInventoryPersistenceManager InventoryPersistenceManager => _inventoryPersistenceManager;
        public IVariablePersistenceManager VariablePersistenceManager => _variablePersistenceManager;

        private readonly CompactActorPersistenceManager _actorPersistenceManager;
        private readonly CompactInventoryPersistenceManager _inventoryPersistenceManager;
        private readonly CompactVariablePersistenceManager _variablePersistenceManager;
        /// <summary>
        /// Index of saves keyed by name. Entries hold metadata only, because their three data
        /// arrays are emptied before insertion; the full data lives in the file named after each
        /// entry.
        /// </summary>
        private readonly Records<pojo.CompactPojo> _records;

        /// <summary>
        /// A missing or unreadable index is logged and leaves _records empty, and CheckConsistency
        /// can then rebuild entries from save files found on storage.
        /// </summary>
        public CompactPersistenceManager()
        {
            _records = new Records<pojo.CompactPojo>();
            // Read returns the stream plus a cleanup callback, and the finally block runs that
            // callback whether or not deserializing succeeded.
            Tuple<Stream, Action> read = null;
            try
            {
                read = storage.StorageManager.Instance.Read(SAVE_FILE);
                using (var st = read.Item1)
                {
                    if (st != null)
                    {
                        var records = PersistenceManager.Deserialize<Records<pojo.CompactPojo>>(st);
                        _records.Clear();
                        int i = 0;
                        if (records != null)
                        {
                            Logger.Info("Existing states");
                            foreach (var pojo in records.Entries)
                            {
                                // Date is read as Unix milliseconds here.
                                Logger.Info("-#{2} {0} - {3} of date {1}", pojo.Name,
                                    TimeUtil.FromUnixTimeMilliseconds(pojo.Date), i++, pojo.Map
                                );
                                // A later entry with the same Name replaces an earlier one.
                                _records[pojo.Name] = pojo;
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
                if(read != null && read.Item2 != null)
                {
                    read.Item2();
                }
            }

            // Runs after the index load and before the sub-managers exist; it uses only _records
            // and the storage files.
            CheckConsistency();

            _actorPersistenceManager = new CompactActorPersistenceManager();
            _inventoryPersistenceManager = new CompactInventoryPersistenceManager();
            _variablePersistenceManager = new CompactVariablePersistenceManager();
        }

        /// <summary>
        /// Restores the entry with the greatest Date. Date is wrapped as DateTime ticks only to
        /// compare values, so its unit does not matter: with dates 1000 and 2000 the 2000 entry
        /// wins, and on a tie the first in Entries order stays. An entry needs a Date above 0 to be
        /// picked. With an empty index saveName stays null, and RestoreState receives null.
        /// </summary>
        public void RestoreLastState()
        {
            Logger.Info("Restoring last state...");
            string saveName = null;
            var saveDatetimeMax = new DateTime(0);
            foreach (var pojo in _records.Entries)
            {
                var saveDatetime = new DateTime(pojo.Date);
                if (saveDatetime > saveDatetimeMax)
                {
                    saveName = pojo.Name;
                    saveDatetimeMax = saveDatetime;
                }
            }

            RestoreState(saveName);
        }

        /// <summary>
        /// Looks up the index entry, prepares the restore, then reads the full pojo from the file
        /// of the same name and feeds its three sections to the sub-managers before the final
        /// PersistenceRecordsManager.RestoreState. Every exception ends in the outer catch and is
        /// only logged, so the caller gets no failure signal.
        /// </summary>
        public void RestoreState(string stateName)
        {
            try
            {
                var pojo = _records[stateName];
                if (pojo != null)
                {
                    PersistenceRecordsManager.PrepareRestoreState(this);

                    Tuple<Stream, Action> read = null;
                    try
                    {
                        read = storage.StorageManager.Instance.Read(pojo.Name);
                        using (var st = read.Item1)
                        {
                            Logger.Debug("Reading Save data");
                            // From here on, pojo is the object read from the save file, carrying
                            // the three data sections that the index entry lacks.
                            pojo = PersistenceManager.Deserialize<pojo.CompactPojo>(st);
                        }
                    }
                    catch (Exception e)
                    {
                        Logger.Error(e, "Error while trying to load state {0}", stateName);
                        // Rethrown after logging, so the outer catch stops the restore before any
                        // section is applied.
                        throw;
                    }
                    finally
                    {
                        if(read != null && read.Item2 != null)
                        {
                            read.Item2();
                        }
                    }

                    using (var st = new MemoryStream())
                    {
                        Logger.Debug("Reading Actors data");
                        var bytes = pojo.ActorsData;
                        st.Write(bytes, 0, bytes.Length);
                        // Write leaves the position at the end, and rewinding lets Deserialize
                        // start at the first byte; each section repeats this pattern.
                        st.Seek(0, SeekOrigin.Begin);
                        _actorPersistenceManager.Records = PersistenceManager.Deserialize<Records<pojo.ActorPojos>>(st);
                    }

                    using (var st = new MemoryStream())
                    {
                        Logger.Debug("Reading Inventory data");
                        var bytes = pojo.ItemsData;
                        st.Write(bytes, 0, bytes.Length);
                        st.Seek(0, SeekOrigin.Begin);
                        _inventoryPersistenceManager.Records =
                            PersistenceManager.Deserialize<Records<pojo.ItemPojo>>(st);

                        // The inventory records must be assigned before this point, because
                        // UpdateItemsFromState maps them onto the freshly reinitialised live
                        // Items.
                        item.ItemManager.Instance.ReinitItems();
                        InventoryRecordsManager.UpdateItemsFromState(_inventoryPersistenceManager.Records,
                            _inventoryPersistenceManager.Items);
                    }

                    using (var st = new MemoryStream())
                    {
                        Logger.Debug("Reading Vars data");
                        var bytes = pojo.VariablesData;
                        st.Write(bytes, 0, bytes.Length);
                        st.Seek(0, SeekOrigin.Begin);
                        _variablePersistenceManager.Records = PersistenceManager.Deserialize<Records<string>>(st);
                    }

                    PersistenceRecordsManager.RestoreState(pojo);
                }
                else
                {
                    Logger.Error("Error while trying to restoring unexisting state {0}", stateName);
                }
            }
            catch(Exception e)
            {
                Logger.Error(e, "Error while trying to restoring record {0}", stateName);
            }
        }

        /// <summary>
        /// Builds a name from SAVE_PREFIX and the current Unix millisecond count, e.g. save_12345
        /// at 12345. If two saves land in the same millisecond, that name is already indexed, and
        /// the loop spins until the clock moves on.
        /// </summary>
        public void SaveState()
        {
            string saveName = null;
            while (saveName == null)
            {
                saveName = SAVE_PREFIX + TimeUtil.ToUnixTimeMilliseconds().ToString();
                if (_records.Ids.Contains(saveName))
                {
                    saveName = null;
                }
            }

            SaveState(saveName);
        }

        /// <summary>
        /// Live actors and items are copied into their records first. The pojo is then built, its
        /// sections serialized and its file written; only after that is the index entry added and
        /// the index rewritten. If SavePojo fails, the index stays unchanged. Any exception is
        /// logged and swallowed, and an indexed entry with the same name is replaced.
        /// </summary>
        public void SaveState(string stateName)
        {
            Logger.Info("Saving state : {0} ", stateName);
            try
            {
                _actorPersistenceManager.SaveActors();
                InventoryRecordsManager.UpdateStateFromItems(_inventoryPersistenceManager.Records,
                    _inventoryPersistenceManager.Items);

                var pojo = PersistenceRecordsManager.SaveState<pojo.CompactPojo>(stateName);

                using (var st = new MemoryStream())
                {
                    Logger.Debug("Writing Actors data");
                    PersistenceManager.Serialize(st, _actorPersistenceManager.Records);
                    var bytes = st.ToArray();
                    pojo.ActorsData = bytes;
                }

                using (var st = new MemoryStream())
                {
                    Logger.Debug("Writing Items data");
                    PersistenceManager.Serialize(st, _inventoryPersistenceManager.Records);
                    var bytes = st.ToArray();
                    pojo.ItemsData = bytes;
                }

                using (var st = new MemoryStream())
                {
                    Logger.Debug("Writing Vars data");
                    PersistenceManager.Serialize(st, _variablePersistenceManager.Records);
                    var bytes = st.ToArray();
                    pojo.VariablesData = bytes;
                }

                SavePojo(pojo);
                // The arrays are emptied rather than nulled: the index keeps only metadata, and
                // CompactPojo.Export reads each array's Length.
                pojo.ActorsData = Array.Empty<byte>();
                pojo.ItemsData = Array.Empty<byte>();
                pojo.VariablesData = Array.Empty<byte>();
                _records[pojo.Name] = pojo;
                Save();
                Logger.Info("Saved state : {0} ", stateName);
            }
            catch (Exception e)
            {
                Logger.Error(e, "Error while saving state {0}", stateName);
            }
        }

        /// <summary>
        /// Serializes the whole pojo, sections included, into the file named by pojo.Name. Errors
        /// are logged and rethrown, so SaveState and CheckConsistency stop before the index file is
        /// rewritten.
        /// </summary>
        private void SavePojo(pojo.CompactPojo pojo)
        {
            try
            {
                Logger.Debug("Writing Save  data");
                using (var st = new MemoryStream())
                {
                    Logger.Debug("-serializing pojo");
                    PersistenceManager.Serialize(st, pojo);
                    Logger.Debug("-serialized pojo");
                    Logger.Debug("-writing pojo");
                    storage.StorageManager.Instance.WriteBytes(pojo.Name, st.ToArray());
                    Logger.Debug("-written pojo");
                }
            }
            catch (Exception e)
            {
                Logger.Error(e, "Error while serializing data");
                throw;
            }
        }

        /// <summary>
        /// Rewrites SAVE_FILE from _records; a failure is logged and rethrown.
        /// </summary>
        private void Save()
        {
            try
            {
                using (var st = new MemoryStream())
                {
                    Logger.Debug("-serializing save data");
                    PersistenceManager.Serialize(st, _records);
                    Logger.Debug("-serialized save data");
                    Logger.Debug("-writing save data");
                    storage.StorageManager.Instance.WriteBytes(SAVE_FILE, st.ToArray());
                    Logger.Debug("-written save data");
                }
            }
            catch (Exception e)
            {
                Logger.Error(e, "Error while serializing data");
                throw;
            }
        }

        /// <summary>
        /// Removes the index entry, rewrites the index, then deletes the save file. A name missing
        /// from the index deletes nothing, not even a file of that name. A file still on storage
        /// after the index is rewritten is adopted again by CheckConsistency on the next
        /// construction when its name starts with SAVE_PREFIX and has no dot.
        /// </summary>
        public void DeleteState(string name)
        {
            Logger.Info("Delete State {0}", name);
            if (_records.Remove(name))
            {
                Save();
                storage.StorageManager.Instance.Delete(name);
                Logger.Info("Deleted State {0}", name);
            }
            else
            {
                Logger.Warn("Deleted State failed : {0} not found", name);
            }
        }

        /// <summary>
        /// Returns a new list of the index entries, oldest Date first, or an empty list when there
        /// are none. List.Sort is not stable, so entries with equal Date come out in no fixed
        /// order.
        /// </summary>
        public List<pojo.SavePojo> ListPojoByDate()
        {
            List<pojo.SavePojo> result = new List<game.persistence.pojo.SavePojo>();
            if (_records != null && _records.Count() > 0)
            {
                foreach (var save in _records.Entries)
                {
                    result.Add(save);
                }

                result.Sort((pojo1, pojo2) => pojo1.Date.CompareTo(pojo2.Date));
            }

            return result;
        }

        /// <summary>
        /// Clears only the live data held by the sub-managers; the index and the save files are
        /// left as they are.
        /// </summary>
        public void ResetCurrentState()
        {
            _actorPersistenceManager.Records.Clear();
            _inventoryPersistenceManager.Items.Clear();
            _inventoryPersistenceManager.Records.Clear();
            _variablePersistenceManager.Records.Clear();
        }

        /// <summary>
        /// Both passes only collect changes, which are applied afterwards. Index entries without a
        /// file are dropped. Unindexed root files named with SAVE_PREFIX and no dot that
        /// deserialize to a non-null pojo are adopted, rewritten through SavePojo and keyed by the
        /// Name stored inside them, not by the file name. The index is rewritten only if something
        /// changed, the result is always true, and exceptions from SavePojo or Save propagate.
        /// </summary>
        public bool CheckConsistency()
        {
            Logger.Info("Checking consistency ...");
            List<string> recordsToRemove = new List<string>();
            List<pojo.CompactPojo> recordsToAdd = new List<pojo.CompactPojo>();

            Logger.Debug("Checking for missing records : ");
            for (int i = _records.Entries.Count - 1; i >= 0; i--)
            {
                var record = _records.Entries[i];
                bool exists;
                storage.StorageManager.Instance.FileExists(record.Name, out exists);
                Logger.Debug(" - record {0} exists : {1}", record.Name, exists);
                if (!exists)
                {
                    recordsToRemove.Add(record.Name);
                }
            }

            Logger.Debug("Checking for extra records : ");
            foreach (var file in storage.StorageManager.Instance.ListFiles(""))
            {
                var filename = Path.GetFileName(file);
                bool shouldAdd = false;
                pojo.CompactPojo pojo = null;
                if (filename.StartsWith(SAVE_PREFIX))
                {
                    // Files with an extension are skipped, so only bare save_ names are
                    // candidates.
                    if (!filename.Contains("."))
                    {
                        if (!_records.Ids.Contains(filename))
                        {
                            Tuple<Stream, Action> read = null;
                            try
                            {
                                read = storage.StorageManager.Instance.Read(filename);
                                using (var st = read.Item1)
                                {
                                    pojo = PersistenceManager.Deserialize<pojo.CompactPojo>(st);
                                    shouldAdd = pojo != null;
                                }
                            }
                            catch (Exception e)
                            {
                                // An unreadable candidate is logged and skipped, with shouldAdd
                                // left false.
                                Logger.Error(e, "Error while checking load state {0}", filename);
                            }
                            finally
                            {
                                if (read != null && read.Item2 != null)
                                {
                                    read.Item2();
                                }
                            }
                        }
                    }
                }

                Logger.Debug(" - record {0} should be added : {1}", filename, shouldAdd);
                if (shouldAdd)
                {
                    recordsToAdd.Add(pojo);
                }
            }

            Logger.Info("Checked consistency : {0} to add - {1} to remove", recordsToAdd.Count,
                recordsToRemove.Count);

            if (recordsToRemove.Count > 0 || recordsToAdd.Count > 0)
            {
                foreach (var name in recordsToRemove)
                {
                    _records.Remove(name);
                    Logger.Info("Removed record {0}", name);
                }

                foreach (var pojo in recordsToAdd)
                {
                    SavePojo(pojo);
                    pojo.ActorsData = Array.Empty<byte>();
                    pojo.ItemsData = Array.Empty<byte>();
                    pojo.VariablesData = Array.Empty<byte>();
                    _records[pojo.Name] = pojo;
                    Logger.Info("Added record {0}", pojo.Name);
                }

                Save();
                Logger.Info("Save data consistency restored");
            }

            return true;
        }
    }
}
