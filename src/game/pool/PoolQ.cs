/*
 * Object pool backed by a ConcurrentQueue, so objects come out in the order they were returned.
 * Objects built by a PoolObjectBuilder are created up front, handed out by Get and returned by
 * GiveBack, which resets them through the builder before queuing. When the pool is empty, an
 * extendable pool builds a new object and a fixed one throws. With logging on, gets and returns
 * are counted per caller id through the base Pool counters, which GetLog reports along with queue
 * size. CheckDuplicates looks for the same object queued twice by comparing hash codes.
 */
using game.logger;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Collections.Concurrent;

namespace game.pool
{
    public class PoolQ<T> : Pool
    {

        private static readonly game.logger.Logger Logger = LogManager.GetLogger(typeof(PoolQ<>));

        private readonly ConcurrentQueue<T> _stack;
        private readonly PoolObjectBuilder<T> _builder;
        /// <summary>
        /// Counts objects built because the pool was empty, but only while logging is on; GetLog
        /// adds it to InitialSize to get the total.
        /// </summary>
        private int _extendedCount = 0;

        protected internal PoolQ(string id, PoolObjectBuilder<T> builder, bool extendable = true, bool log = false)
            : this(id, DefaultInitialSize, builder, extendable, log)
        {
        }

        /// <summary>
        /// Create a Pool of T objects of initial size
        /// </summary>
        /// <param name="id">the id of this pool</param>
        /// <param name="initialSize">the initial number of objects in the pool</param>
        /// <param name="builder">a builder to create new instance of the object</param>
        /// <param name="extendable">true if the pool can be have extra objects based on what's been requested, false if the pool has a max of Size objects</param>
        /// <param name="log">enabling logs and count</param>
        protected internal PoolQ(string id, int initialSize, PoolObjectBuilder<T> builder, bool extendable = true, bool log = false)
            : base(id, initialSize, extendable, log)
        {
            _builder = builder;
            _stack = new ConcurrentQueue<T>();
            // At least one object is built up front even for a size of zero or less; the base Pool
            // has already received the unclamped size.
            if (initialSize < 1) initialSize = 1;

            for (int i = 0; i < initialSize; i++)
            {
                _stack.Enqueue(builder.Build());
            }
        }


        /// <summary>
        /// Pool object of Type T
        /// </summary>
        /// <param name="logId">Id of object using the pool (log purpose)</param>
        /// <param name="logReason">reason of getting new object (log purpose)</param>
        /// <returns></returns>
        public T Get(String logId = null, string logReason = null)
        {
            T @out;
            // The emptiness check and the dequeue below are separate steps, so another thread may
            // take the last object in between; if TryDequeue then fails, a new object is built
            // instead.
            if (_stack.Count == 0)
            {
                // An empty pool that cannot extend logs an error and throws
                // IndexOutOfRangeException instead of growing.
                if (Extendable)
                {
                    @out = _builder.Build();
                }
                else
                {
                    var s = string.Format("No more available items in pool {0} of size {1}", Id, InitialSize);
                    Logger.Error(s);
                    throw new IndexOutOfRangeException(s);
                }
                if (Log)
                {
                    if (logger.LogManager.IsDebug) Logger.Debug("Pool {0} empty, created new object. Reason : {1}:{2}", Id, logId, logReason);
                    CountGet(logId, 1);
                    _extendedCount++;
                }
            }
            else
            {
                if (_stack.TryDequeue(out @out))
                {
                    if (Log)
                    {
                        if (logger.LogManager.IsDebug) Logger.Debug("Pool {0} : Taken a object from pool. {1} objects left. Reason : {2}:{3}", Id, _stack.Count, logId, logReason);
                        CountGet(logId, 1);
                    }
                }
                else
                {
                    Logger.Error("Pool {0} : Error while trying to pop object", Id);
                    @out = _builder.Build();
                    if (Log)
                    {
                        if (logger.LogManager.IsDebug) Logger.Debug("Pool {0} Error, created new object. Reason : {1}:{2}", Id, logId, logReason);
                        CountGet(logId, 1);
                    }
                }
            }
            return @out;
        }

        /// <summary>
        /// Give back a previously taken object
        /// </summary>
        /// <param name="obj"></param>
        public void GiveBack(T obj, string logId = null, string logReason = null)
        {
            // A null object is ignored: it is neither reset nor queued, and it is not counted.
            if (obj == null)
            {
                if (Log && logger.LogManager.IsDebug)
                {
                    Logger.Warn("Pool {0} : Given back NULL object. Count : {1}. Reason : {2}:{3}", Id, _stack.Count, logId, logReason);
                }
                return;
            }
            // The builder resets the object before it is queued, so the next Get receives it
            // already reset.
            _builder.Reset(obj);
            _stack.Enqueue(obj);
            if (Log)
            {
                if (logger.LogManager.IsDebug) Logger.Debug("Pool {0} : Given back object. Count : {1}. Reason : {2}:{3}", Id, _stack.Count, logId, logReason);
                CountGive(logId, 1);
            }
        }

        /// <summary>
        /// Give back a list of previously taken objects
        /// </summary>
        /// <param name="objects"></param>
        public void GiveBack(List<T> objects, string logId = null, string logReason = null)
        {
            // An empty list returns early without counting.
            if (objects.Count == 0)
            {
                if (Log && logger.LogManager.IsDebug)
                {
                    Logger.Debug("Pool {0} : Given back 0 object. Count : {1}. Reason :  {2}:{3}", Id, _stack.Count, logId, logReason);
                }
                return;
            }

            for (int i = 0; i < objects.Count; i++)
            {
                var o = objects[i];
                // Null entries are skipped and not queued.
                if (o != null)
                {
                    _builder.Reset(o);
                    _stack.Enqueue(o);
                }
                else
                {
                    if (Log && logger.LogManager.IsDebug)
                    {
                        Logger.Warn("Pool {0} : Given back a NULL object in the list.", Id);
                    }
                }
            }

            if (Log)
            {
                if (logger.LogManager.IsDebug) Logger.Debug("Pool {0} : Given back {2} objects. Count : {1}. Reason : {3}:{4}", Id, _stack.Count, objects.Count, logId, logReason);
                CountGive(logId, objects.Count);
            }
        }

        public override String GetLog()
        {
            StringBuilder @out = new StringBuilder();
            // Reports queued objects over the total ever created. For example, 3/12 ( init 10 )
            // means two logged extensions and nine objects currently taken.
            @out.Append(string.Format("PoolQ of {0} with id {1}. Stack : {2}/{3} ( init {4} )", typeof(T), Id, _stack.Count, InitialSize + _extendedCount, InitialSize));
            if (Log)
            {
                var count = 0;
                // Adds up the per-id counts kept by the base Pool to print the total.
                foreach (KeyValuePair<string, int> e in Counter)
                {
                    count += e.Value;
                    @out.Append(string.Format("\n- id {0} has {1} objects", e.Key, e.Value));
                }
                @out.Append(string.Format("\n ---> total objects : {0}", count));
            }
            return @out.ToString();
        }

        public override int CheckDuplicates()
        {
            int duplicate = 0;
            // Works on a snapshot array, so queue changes during the scan do not affect it; the
            // pairwise scan is quadratic in queue length.
            T[] current = _stack.ToArray();
            for (int i = 0; i < current.Length; i++)
            {
                T ocurrent = current[i];
                for (int j = i + 1; j < current.Length; j++)
                {
                    T jcurrent = current[j];
                    // Pairs are matched by GetHashCode, so two distinct objects with equal hash
                    // codes also count. Each matching pair counts once, so an object queued three
                    // times gives 3.
                    if (jcurrent.GetHashCode() == ocurrent.GetHashCode())
                    {
                        duplicate++;
                        Logger.Warn("Duplicates found in pool {0}", Id);
                    }
                }
            }
            current = null;
            return duplicate;
        }
    }
}
