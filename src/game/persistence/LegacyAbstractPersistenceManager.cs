/*
 * Base for the save-state managers. Each concrete manager supplies a record name and a logger. The
 * generic layer keeps a Records<T> collection and serializes it to one storage file per state,
 * then reads it back on load. Paths join the state name with the record name, so each manager has
 * its own file for the same state. InitManager must run before ClearRecords, LoadState or
 * SaveStateAs, because the Records field starts unset. Errors during init, load and save are
 * logged and not thrown.
 */
using System;
using System.IO;
using game.logger;
using game.storage;

namespace game.persistence
{
    public abstract class LegacyAbstractPersistenceManager
    {
        protected abstract String RecordName
        {
            get;
        }

        protected abstract Logger Logger
        {
            get;
        }

        /// <summary>
        /// Builds a state's file name. For example, state STATE_5 in a manager whose RecordName is
        /// "a" gives STATE_5_a.dbx.
        /// </summary>
        public String GetRecordManagerPath(String name)
        {
            return string.Format("{0}_{1}.dbx", name, RecordName);
        }

        public abstract void ClearRecords();
        public abstract void LoadState(String stateName);
        public abstract void SaveStateAs(String stateName);
        public abstract void DeleteState(String stateName);
        public abstract void InitManager();
    }

    public abstract class LegacyAbstractPersistenceManager<T> : LegacyAbstractPersistenceManager where T : class
    {
        protected Records<T> Records;

        /// <summary>
        /// Drops the current collection and starts a new empty one; ResetCurrentState calls this
        /// after ClearRecords to reset a manager.
        /// </summary>
        public override void InitManager()
        {
            Logger.Debug("Init manager {0}", GetType().Name);
            try
            {
                Clear();
                Records = new Records<T>();
            }
            catch (Exception e)
            {
                Logger.Error(e, "Error at {0} manager init", GetType().Name);
            }
        }

        public void Clear()
        {
            Records = null;
        }

        public override void ClearRecords()
        {
            Records.Clear();
        }

        public override void LoadState(String name)
        {
            // Declared outside the try so the finally block can run the storage release action
            // even when reading or deserializing throws.
            Tuple<Stream, Action> pair = null;
            try
            {
                Logger.Debug("{0} Load state : {1}", GetType().Name, name);
                pair = StorageManager.Instance.Read(GetRecordManagerPath(name), true, RecordName);
                using Stream stream = pair.Item1;
                Records<T> objLoaded = PersistenceManager.Deserialize<Records<T>>(stream);
                // The loaded collection replaces the current one only after deserializing
                // succeeds; on any earlier exception the previous Records stays in place.
                Records.Clear();
                Records = objLoaded;
            }
            catch (Exception e)
            {
                Logger.Error(e, "Error at record loading {0} : {1}", RecordName, name);
            }
            finally
            {
                // Ensure disposing handler
                pair?.Item2?.Invoke();
            }
        }

        public override void SaveStateAs(String name)
        {
            Logger.Debug("{0} Save state as : {1}", GetType().Name, name);
            try
            {
                // Serializes into memory first, so storage is written only after the whole
                // collection has been serialized.
                using (var ms = new MemoryStream())
                {
                    Logger.Debug("Serializing");
                    PersistenceManager.Serialize(ms, Records);
                    Logger.Debug("Serializing Done");
                    byte[] buffer = ms.ToArray();
                    StorageManager.Instance.WriteBytes(GetRecordManagerPath(name), buffer, true, RecordName);
                }
            }
            catch (Exception e)
            {
                Logger.Error(e, "Error while serializing {0}:{1}", RecordName, name);
            }
        }

        public override void DeleteState(String stateName)
        {
            Logger.Debug("{0} Deleting state : {1}", GetType().Name, stateName);

            // Removes only this manager's file; the in-memory Records is not touched.
            StorageManager.Instance.Delete(GetRecordManagerPath(stateName));
        }
    }
}
