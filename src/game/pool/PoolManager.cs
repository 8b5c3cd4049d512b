/*
 * Lazily created singleton that builds pools and registers each one in one of two lists, queue
 * pools or array pools, so they can be removed by id and inspected together. CheckDuplicates and
 * Log walk both lists and skip any pool whose id starts with "Batch".
 */
using System;
using System.Collections.Generic;
using game.logger;

namespace game.pool {
	public class PoolManager {
		private static readonly Logger Logger = LogManager.GetLogger(typeof(PoolManager));
		private static readonly Lazy<PoolManager> Lazy = new Lazy<PoolManager>(() => {
			return new PoolManager();
		});

		public static PoolManager Instance => Lazy.Value;

		private List<Pool> _queuePools = new List<Pool>();

		private List<Pool> _arrayPools = new List<Pool>();

		/// <summary>
		/// ORed into the log flag of every pool these factories create.
		/// </summary>
		bool forceLog;

		public PoolQ<T> GetPoolQ<T>(String id, int initialSize, PoolObjectBuilder<T> builder, bool extendable = true, bool log = false) {
			if (forceLog && !id.StartsWith("Batch_")) {
				log = true;
			}
			PoolQ<T> pool = new PoolQ<T>(id, initialSize, builder, extendable, forceLog || log);
			this._queuePools.Add(pool);
			return pool;
		}

		public PoolQ<T> GetPoolQ<T>(String id, PoolObjectBuilder<T> builder, bool extendable = true, bool log = false) {
			PoolQ<T> pool = new PoolQ<T>(id, builder, extendable, forceLog || log);
			this._queuePools.Add(pool);
			return pool;
		}

		public PoolA<T> GetPoolA<T>(String id, int initialSize, PoolObjectBuilder<T> builder, bool extendable = false, bool log = false) where T : class {
			if (forceLog && !id.StartsWith("Batch_")) {
				log = true;
			}
			// The pool stays registered with the manager until RemovePool is called with its id.
			PoolA<T> pool = new PoolA<T>(id, initialSize, builder, extendable, forceLog || log);
			this._arrayPools.Add(pool);
			return pool;
		}

		public PoolA<T> GetPoolA<T>(String id, PoolObjectBuilder<T> builder, bool extendable = false, bool log = false) where T : class {
			PoolA<T> pool = new PoolA<T>(id, builder, extendable, forceLog || log);
			this._arrayPools.Add(pool);
			return pool;
		}

		public void RemovePool(String id) {
			// Removes every pool with that id from both lists. Ids are not checked for uniqueness,
			// so several pools can be removed at once.
			_queuePools.RemoveAll(pool1 => pool1.Id == id);
			_arrayPools.RemoveAll(pool1 => pool1.Id == id);
		}

		public void CheckDuplicates() {
			Logger.Debug("Checking Duplicates objects in pools:");
			for (int i = 0; i < _queuePools.Count; i++) {
				if (_queuePools[i].Id.StartsWith("Batch") == false) {
					// The returned count is not used; each pool logs its own warnings.
					_queuePools[i].CheckDuplicates();
				}
			}
			for (int i = 0; i < _arrayPools.Count; i++) {
				if (_arrayPools[i].Id.StartsWith("Batch") == false) {
					_arrayPools[i].CheckDuplicates();
				}
			}
			Logger.Debug("Checking Duplicates Done");
		}

		public void Log() {
			Logger.Debug("Listing existing non batch pools :");
			for (int i = 0; i < _queuePools.Count; i++) {
				Pool pool = _queuePools[i];
				if (pool.Id.StartsWith("Batch") == false) {
					Logger.Debug(pool.GetLog());
				}
			}
			for (int i = 0; i < _arrayPools.Count; i++) {
				Pool pool = _arrayPools[i];
				if (pool.Id.StartsWith("Batch") == false) {
					Logger.Debug(pool.GetLog());
				}
			}
			Logger.Debug("Listing existing non batch pools done");
		}
		
	}
}
