using System;
using System.Collections.Generic;
using game.logger;
using game.timer;

namespace game.util
{
    /// <summary>
    /// Keyed store in which each entry carries the GameTimer time of its last Add or Get, so the
    /// least recently used entries can be evicted. Every public method takes _lock, and _cache and
    /// _lastTimeUsed always hold the same keys.
    /// </summary>
    public class Cache<T> where T : class
    {
        private static readonly Logger Logger = LogManager.GetLogger(typeof(Cache<>));

        private readonly string _id;
        private readonly Dictionary<string, T> _cache;
        private readonly Dictionary<string, UInt64> _lastTimeUsed;
        private readonly object _lock = new object();

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="id">The cache id</param>
        /// <param name="size">An estimation of the number of object the cache will be filled with</param>
        public Cache(string id, int size = 16)
        {
            this._id = id;
            this._cache = new Dictionary<string, T>(size);
            this._lastTimeUsed = new Dictionary<string, UInt64>(size);
        }

        /// <summary>
        /// Add an entry in the cache
        /// </summary>
        /// <param name="id">The object id</param>
        /// <param name="objUsed">The object</param>
        public bool Add(string id, T objUsed)
        {
            lock (_lock)
            {
                // The && short-circuits, so an existing id leaves its timestamp untouched: a
                // duplicate Add returns false and keeps the first object and its time.
                if (_cache.TryAdd(id, objUsed) && _lastTimeUsed.TryAdd(id, GameTimer.TotalMilliseconds))
                    return true;
                return false;
            }
        }

        /// <summary>
        /// Retrieves an object from the cache and updates its last time used attribute
        /// </summary>
        /// <param name="id">The object id</param>
        /// <param name="result">The value found in the cache. Is null if not found</param>
        /// <returns>True if the value was found</returns>
        public bool Get(string id, out T result)
        {
            lock (_lock)
            {
                if (_cache.TryGetValue(id, out result))
                {
                    // Only a hit refreshes the time. On a miss, result is left as default.
                    _lastTimeUsed[id] = GameTimer.TotalMilliseconds;
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Removes entries from the cache. 
        /// They are removed in an increasing order based on their last time used value
        /// </summary>
        /// <param name="entriesToKeep">The number of entries that should remain after this method call
        /// Set to -1 to clear all data (default method behaviour)</param>
        /// <param name="actionToPerformOnRemovedItem">If not null, an action performed on each item removed from the cache</param>
        public void FlushEntries(int entriesToKeep = -1, Action<T> actionToPerformOnRemovedItem = null)
        {
            lock (_lock)
            {
                // Not enough data in the cache : nothing to do
                if (entriesToKeep >= _cache.Count)
                {
                    Logger.Debug("Flushing cache {0} : not enough data", _id);
                    return;
                }

                // Purge all the data
                if (entriesToKeep == -1)
                {
                    Logger.Debug("Flushing cache {0} : clearing data", _id);
                    // The removal action sees every value before both dictionaries are cleared.
                    foreach (T objRemoved in _cache.Values)
                        actionToPerformOnRemovedItem?.Invoke(objRemoved);
                    _cache.Clear();
                    _lastTimeUsed.Clear();
                    return;
                }

                // Order the entries by time ascending
                List<Tuple<string, UInt64>> lastTimeUsed = new List<Tuple<string, UInt64>>(_lastTimeUsed.Count);
                foreach (var kvp in _lastTimeUsed)
                    lastTimeUsed.Add(new Tuple<string, ulong>(kvp.Key, kvp.Value));
                lastTimeUsed.Sort((tuple1, tuple2) => (int)(tuple1.Item2 - tuple2.Item2));

                // Remove the required entries
                int itemsToRemove = lastTimeUsed.Count - entriesToKeep;
                // Example: with 10 entries and entriesToKeep 3, the 7 entries with the oldest
                // times are removed.
                for (int i = 0; i < itemsToRemove; i++)
                {
                    string id = lastTimeUsed[i].Item1;
                    // The object is read before removal so the action still receives it. The
                    // action runs while the lock is held.
                    T objRemoved = _cache[id];
                    _cache.Remove(id);
                    _lastTimeUsed.Remove(id);
                    actionToPerformOnRemovedItem?.Invoke(objRemoved);
                }

                // Flush the temp variable
                lastTimeUsed.Clear();
                Logger.Debug("Flushing cache {0} : clearing data. {1} removed - {2} remaining", _id, itemsToRemove.ToString(), _cache.Count.ToString());
            }
        }
    }
}
