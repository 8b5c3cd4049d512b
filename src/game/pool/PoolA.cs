/*
 * Pool of reference objects, all built up front by a PoolObjectBuilder. _objects holds every
 * instance, and _locked mirrors it: a slot holds the same instance while it is lent and null while
 * it is free. Get hands out an object together with its index, and GiveBack must receive that
 * index; it frees the slot and runs the builder's Reset. When no slot is free, the arrays grow if
 * the pool is extendable; otherwise Get throws. All state changes run under _syncLock.
 */
using System;
using System.Text;
using System.Collections.Generic;
using game.logger;

namespace game.pool {
	
	public class PoolA<T> : Pool where T : class {
		private static readonly Logger Logger = LogManager.GetLogger(typeof(PoolA<>));
		
		private readonly object _syncLock = new object();
		private readonly PoolObjectBuilder<T> _builder;
		private T[] _objects;
		private T[] _locked;
		/// <summary>
		/// Slot freed most recently, which Get tries before scanning. -1 means there is no such
		/// slot.
		/// </summary>
		private int _lastGivenBackIndex = -1;

		internal protected PoolA(String id, PoolObjectBuilder<T> builder, bool extendable = false, bool log = false) : this(id, Pool.DefaultInitialSize, builder, extendable, log) { }

		/// <summary>
		/// The arrays get at least one slot, but the base receives the size as passed, so the
		/// InitialSize shown by GetLog can be 0 or negative while the arrays hold one object.
		/// </summary>
		internal protected PoolA(String id, int initialSize, PoolObjectBuilder<T> builder, bool extendable = false, bool log = false) : base(id, initialSize, extendable, log) {
			this._builder = builder;
			if (initialSize < 1) {
				initialSize = 1;
			}
			_objects = new T[initialSize];
			_locked = new T[initialSize];
			for (int i = 0; i < initialSize; i++) {
				_objects[i] = builder.Build();
			}
		}

		public T Get(out int indexToGiveBack, String logId = null, String logReason = null) {
			lock (_syncLock) {
				int nextIndex = -1;
				// Example: after GiveBack at index 3, the next Get reuses 3 if it is still free;
				// otherwise it scans from 0 for the first null slot.
				if (_lastGivenBackIndex != -1 && _locked[_lastGivenBackIndex] == null) {
					nextIndex = _lastGivenBackIndex;
				} else {
					for (int i = 0; i < _locked.Length; i++) {
						if (_locked[i] == null) {
							nextIndex = i;
							break;
						}
					}
				}

				if (nextIndex == -1) {
					if (Extendable) {
						// Extend keeps existing entries at their indexes, so the old length is the
						// first new, free slot.
						int lastIndex = _locked.Length;
						Extend(logId, logReason);
						nextIndex = lastIndex;
					} else {
						String message = String.Format("No more available items in pool {0} of size {1}", Id, _locked.Length);
						Logger.Error(message);
						throw new IndexOutOfRangeException(message);
					}
				}

				indexToGiveBack = nextIndex;
				T temp = _objects[nextIndex];
				_locked[nextIndex] = temp;
				if (Log) {
					if (LogManager.IsDebug) {
						Logger.Debug("Pool {0} : Taken a object from pool at index #{1}. Reason : {2}:{3}", this.Id, nextIndex.ToString(), logId, logReason);
					}
					CountGet(logId, 1);
				}
				return temp;
			}
		}

		private void Extend(String logId = null, String logReason = null) {
			lock (_syncLock) {
				// Grows by half, and by at least one: 16 becomes 24, and 1 becomes max(1, 2) = 2.
				// Taking the lock again from inside Get works because C# monitors are reentrant.
				var newSize = Math.Max((int)(_locked.Length * 1.5f), _locked.Length + 1);
				Logger.Warn("Expanding array {2} from size {0} to size {1}", _locked.Length.ToString(), newSize.ToString(), Id);

				T[] temp = this._objects;
				this._objects = new T[newSize];
				// Existing objects keep their indexes, so indexes already handed out stay valid;
				// only the added slots get newly built objects.
				Array.Copy(temp, 0, this._objects, 0, temp.Length);
				for (int i = temp.Length; i < newSize; i++) {
					_objects[i] = _builder.Build();
				}
				temp = null;

				T[] temp2 = this._locked;
				this._locked = new T[newSize];
				Array.Copy(temp2, 0, this._locked, 0, temp2.Length);
				temp2 = null;

				if (Log) {
					if (LogManager.IsDebug) {
						Logger.Debug("Pool {0} empty, created new object. Reason : {1}:{2}", this.Id, logId, logReason);
					}
					CountGet(logId, 1);
				}
			}
		}

		public void GiveBack(T obj, int indexToGiveBack, String logId = null, String logReason = null) {
			lock (_syncLock) {
				_GiveBack(obj, indexToGiveBack, logId, logReason);
			}
		}

		private void _GiveBack(T obj, int indexToGiveBack, String logId = null, String logReason = null) {
			if (indexToGiveBack == -1 || indexToGiveBack >= _locked.Length) {
				String message = String.Format("Wrong index #{2} to return object to pool {0} of size {1}", Id, _locked.Length, indexToGiveBack);
				Logger.Error(message);
				throw new IndexOutOfRangeException(message);
			}

			// A mismatch only produces a warning: the slot is still freed, and obj, not the
			// instance held in the slot, is passed to Reset.
			if (!Equals(_locked[indexToGiveBack], obj)) {
				Logger.Warn("Pool {0} : Given back object at index #{1} is not identical to expected. Reason : {2}:{3}", this.Id, indexToGiveBack.ToString(), logId, logReason);
			}
			_locked[indexToGiveBack] = null;
			_lastGivenBackIndex = indexToGiveBack;
			_builder.Reset(obj);
			if (Log) {
				if (LogManager.IsDebug) {
					Logger.Debug("Pool {0} : Given back object at index #{1}. Reason : {2}:{3}", this.Id, indexToGiveBack.ToString(), logId, logReason);
				}
				CountGive(logId, 1);
			}
		}

		public void GiveBack(List<T> objects, String logId = null, String logReason = null) {
			if (LogManager.IsDebug) {
				Logger.Debug("Pool {0} : Giving back a list of objects. Reason : {2}:{3}", this.Id, "", logId, logReason);
			}
			lock (_syncLock) {
				for (var i = 0; i < objects.Count; i++) {
					var obj = objects[i];
					if (obj != null) {
						// The slot is found with Array.IndexOf on _locked. An object that is not
						// currently lent gives -1, which _GiveBack rejects by throwing; the loop
						// then stops, and the objects before it have already been returned.
						_GiveBack(obj, Array.IndexOf(_locked, obj), logId, logReason);
					}
				}
			}
		}

		public void Reset(String logId = null, String logReason = null) {
			if (LogManager.IsDebug) {
				Logger.Debug("Pool {0} : Reset. Reason : {2}:{3}", this.Id, "", logId, logReason);
			}
			lock (_syncLock) {
				for (var i = 0; i < _locked.Length; i++) {
					var obj = _locked[i];
					if (obj != null) {
						_GiveBack(obj, i, logId, logReason);
					}
				}
				// Cleared after every slot has been freed, so the next Get scans from index 0.
				_lastGivenBackIndex = -1;
			}
		}

		public override String GetLog() {
			int lockedCount = 0;
			for (int i = 0; i < _locked.Length; i++) {
				if (_locked[i] != null) {
					lockedCount++;
				}
			}
			StringBuilder stringBuilder = new StringBuilder();
			// Free count is the number of slots minus the lent ones; for example, 24 slots with 5
			// lent prints 19/24.
			stringBuilder.Append(String.Format("PoolA of {0} with id {1}. Stack : {2}/{3} ( init {4} )", typeof(T), Id, _locked.Length - lockedCount, _locked.Length, InitialSize));
			if (Log) {
				var total = 0;
				// The total sums every tally still present in Counter.
				foreach (KeyValuePair<String, int> entry in Counter) {
					total += entry.Value;
					stringBuilder.Append(String.Format("\n- id {0} has {1} objects", entry.Key, entry.Value.ToString()));
				}
				stringBuilder.Append(String.Format("\n ---> total objects : {0}", total));
			}

			return stringBuilder.ToString();
		}

		public override int CheckDuplicates() {
			int found = 0;
			for (int i = 0; i < _objects.Length; i++) {
				T value = _objects[i];
				for (int j = i + 1; j < _objects.Length; j++) {
					// Compares hash codes, not references, and counts each matching pair once;
					// three objects sharing one hash code count as 3.
					if (_objects[j].GetHashCode() == value.GetHashCode()) {
						found++;
						Logger.Warn("Duplicates found in pool {0}", Id);
					}
				}
			}
			return found;
		}
	}

}
