/*
 * Base for object pools: holds the pool id, sizing flags and, when logging is on, a per-id tally
 * of objects lent minus objects returned. PoolA adds to the tally on each loan through CountGet
 * and subtracts on each return through CountGive. CountLog reports one id's tally, flags a
 * non-zero one, and can clear it.
 */
using System;
using System.Collections.Generic;
using game.logger;

namespace game.pool {
	public abstract class Pool {
		private static readonly Logger Logger = LogManager.GetLogger(typeof(Pool));
		
		public readonly String Id;
		/// <summary>
		/// Only created when log is true; every method that touches it returns first when Log is
		/// false, so it is never read while null.
		/// </summary>
		protected readonly Dictionary<String, int> Counter;

		protected readonly int InitialSize;
		protected readonly bool Extendable;
		protected static int DefaultInitialSize = 16;
		protected readonly bool Log;

		public abstract String GetLog();
		public abstract int CheckDuplicates();


		protected Pool(String id, int initialSize, bool extendable, bool log) {
			Id = id;
			InitialSize = initialSize;
			this.Extendable = extendable;
			this.Log = log;
			if (log) {
				Counter = new Dictionary<String, int>();
			}

		}

		protected void CountGet(String logId, int count) {
			if (!Log) {
				return;
			}
			
			if (String.IsNullOrWhiteSpace(logId) == false) {
				int counter;
				if (Counter.TryGetValue(logId, out counter)) {
					Counter[logId] = counter + count;
				} else {
					Counter[logId] = count;
				}
			}
		}

		protected void CountGive(String logId, int count) {
			if (!Log) {
				return;
			}
			
			if (String.IsNullOrWhiteSpace(logId) == false) {
				int counter;
				if (Counter.TryGetValue(logId, out counter)) {
					
					Counter[logId] = counter - count;
				} else {
					// Returning under an id with no tally is logged as an error and leaves the
					// counter unchanged. An id that was tallied can go negative.
					Logger.Error("Pool {0} : Trying to give back an extra object for id : {1}", this.Id, logId);
				}
			}
		}

		/// <summary>
		/// With warn, a non-zero tally is reported as unexpected. With clear, the id's entry is
		/// removed even when it had no tally.
		/// </summary>
		internal protected void CountLog(String logId, bool warn = true, bool clear = true) {
			if (!Log) {
				return;
			}
			if (String.IsNullOrWhiteSpace(logId) == false) {
				int counter;
				if (Counter.TryGetValue(logId, out counter)) {
					Logger.Debug("Pool {0} : {2} objects counted for id : {1}", this.Id, logId, counter.ToString());
					if (warn && counter != 0) {
						Logger.Warn("Pool {0} : unexpected non-zero value found for id : {1}", this.Id, logId);
					}
				} else {
					Logger.Debug("Pool {0} : no count for id : {1}", this.Id, logId);
				}
				if (clear) {
					Counter.Remove(logId);
				}
			}
		}
	}
}
