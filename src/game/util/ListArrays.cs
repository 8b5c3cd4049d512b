/*
 * Growable lists backed by arrays and extended through a shared abstract base. The base tracks the
 * logical size and the growth factor, while each subclass owns its backing arrays and fills in the
 * create, expand and clear steps. The variants are one struct array, two parallel struct arrays,
 * int pairs, one reference array, and a struct key paired with a reference value. Each Add grows
 * capacity only when the arrays are full. Size counts the stored elements, and the array length is
 * the capacity. Copy clears the list, then appends the source.
 */
#region Using

using System;
using System.Globalization;
using System.Linq;
using game.logger;

#endregion

namespace game.util
{
    public abstract class ListArray
    {
        #region Static Fields

        protected static readonly Logger Logger = LogManager.GetLogger(typeof(ListArray));

        /// <summary>
        /// Capacity multiplier used on each expansion when the caller gives none or gives one that
        /// is too small.
        /// </summary>
        protected static readonly float DefaultFactorIncrement = 1.5f;
        protected static readonly int DefaultSize = 16;
        #endregion

        #region Private Fields

        private string _id;
        /// <summary>
        /// Number of used slots. Every subclass keeps its elements in slots 0 to _size-1, and
        /// anything past that is not part of the list.
        /// </summary>
        private int _size;
        private float _incrementSizeFactor;

        #endregion

        #region Internal Constructors

        internal ListArray(string id)
            : this(id, DefaultSize)
        {
        }

        protected ListArray(string id, int startingSize)
            : this(id, startingSize, DefaultFactorIncrement)
        {
        }

        protected ListArray(string id, int startingSize, float incrementSizeFactor)
        {
            this._id = id;
            _size = 0;
            // This calls the subclass's override from the base constructor, before any subclass
            // constructor body runs. Overrides must therefore use only startingSize.
            this.CreateArray(startingSize);
            // A factor of 1 or less would never enlarge the array through multiplication, so it is
            // replaced with the default. The check runs after the arrays are already created,
            // because creation uses only startingSize.
            if (incrementSizeFactor <= 1.0f)
            {
                Logger.Warn("Increment size factor {0} too low for array {1}, setting to default : {2}", incrementSizeFactor.ToString(CultureInfo.InvariantCulture),
                    id, ListArray.DefaultFactorIncrement.ToString(CultureInfo.InvariantCulture));
                incrementSizeFactor = DefaultFactorIncrement;
            }
            _incrementSizeFactor = incrementSizeFactor;
        }

        #endregion

        #region Declared Functions

        protected abstract void CreateArray(int startingSize);
        protected abstract void ExpandArray();

        /// <summary>
        /// ClearArray must run before _size is reset, because it wipes only slots below Size. With
        /// the order reversed it would wipe nothing.
        /// </summary>
        public void Clear()
        {
            ClearArray();
            _size = 0;
        }

        protected abstract void ClearArray();

        #endregion

        protected string Id
        {
            get { return this._id; }
        }

        /// <summary>
        /// Same value as Count. The protected setter lets subclasses move the end of the list in
        /// Add and Remove.
        /// </summary>
        public int Size
        {
            get { return this._size; }
            protected set { this._size = value; }
        }

        public int Count
        {
            get { return _size; }
        }

        internal float IncrementSizeFactor
        {
            get { return _incrementSizeFactor; }
            private set { _incrementSizeFactor = value; }
        }

        /// <summary>
        /// The length + 1 floor keeps growth going when the multiply truncates to no gain. For
        /// example, 16 gives max(17, 24) = 24, 1 gives max(2, 1) = 2, and 0 gives 1.
        /// </summary>
        protected int ExpandedLength(int length)
        {
            return Math.Max(length + 1, (int) (length * IncrementSizeFactor));
        }
    }

    /// <summary>
    /// Single-array list of value types.
    /// </summary>
    public class ListArrayStruct<T>
        : ListArray
        where T : struct
    {
        #region Private Fields

        private T[] _data;
        private T[] _dataSwap;

        #endregion

        public ListArrayStruct(string id)
            : this(id, DefaultSize)
        {
        }

        public ListArrayStruct(string id, int startingSize)
            : this(id, startingSize, DefaultFactorIncrement)
        {
        }

        public ListArrayStruct(string id, int startingSize, float incrementSizeFactor)
            : base(id, startingSize, incrementSizeFactor)
        {
        }

        protected override void CreateArray(int startingSize)
        {
            _data = new T[startingSize];
        }

        /// <summary>
        /// Copies the whole old array, including slots past Size, into the larger one. _dataSwap
        /// holds the old array only for the copy.
        /// </summary>
        protected override void ExpandArray()
        {
            var newLength = ExpandedLength(_data.Length);
            Logger.Debug("Expanding array {2} from size {0} to size {1}", _data.Length.ToString(), newLength.ToString(),
                Id);
            _dataSwap = _data;
            _data = new T[newLength];

            Array.Copy(_dataSwap, 0, _data, 0, _dataSwap.Length);
            _dataSwap = null;
        }

        protected override void ClearArray()
        {
            // Only used slots are reset to default. Slots past Size were never written or are
            // already stale.
            for (var i = 0; i < Size; i++)
            {
                _data[i] = default(T);
            }
        }

        public ListArrayStruct<T> Add(T value)
        {
            // Expansion happens only when every slot is used, so one expansion is always enough
            // for one element.
            if (Size == _data.Length)
            {
                this.ExpandArray();
            }

            _data[this.Size++] = value;

            return this;
        }

        public ListArrayStruct<T> Add(ListArrayStruct<T> sourceListArray)
        {
            // Expands step by step until the combined count fits. With capacity 16, Size 10 and a
            // 20-element source, capacity goes 16 → 24 → 36.
            while (Size + sourceListArray.Count > _data.Length)
            {
                this.ExpandArray();
            }

            for (var index = 0; index < sourceListArray.Count; index++)
            {
                // Reads through the source's public indexer, which checks bounds on each element.
                _data[this.Size++] = sourceListArray[index];
            }

            return this;
        }

        public ListArrayStruct<T> Copy(ListArrayStruct<T> sourceListArray)
        {
            Clear();
            return Add(sourceListArray);
        }

        public T this[int index]
        {
            get
            {
                // Only the upper bound is checked here. A negative index reaches the array access,
                // which throws the same exception type.
                if (index >= this.Size)
                {
                    throw new IndexOutOfRangeException(string.Format("Index {0} is out of bond for array {2} of size {1}", index, Size, Id));
                }

                return _data[index];
            }
        }
    }

    /// <summary>
    /// Stores pairs as two parallel arrays of equal length, where element i of each array forms one
    /// pair. The two arrays are always created and expanded together, so checking capacity against
    /// _data1 alone covers both.
    /// </summary>
    public class ListArrayStructs<T>
        : ListArray
        where T : struct
    {
        #region Private Fields

        private T[] _data1;
        private T[] _data2;
        private T[] _dataSwap;

        #endregion

        public ListArrayStructs(string id)
            : this(id, DefaultSize)
        {
        }

        public ListArrayStructs(string id, int startingSize)
            : this(id, startingSize, DefaultFactorIncrement)
        {
        }

        public ListArrayStructs(string id, int startingSize, float incrementSizeFactor)
            : base(id, startingSize, incrementSizeFactor)
        {
        }

        protected override void CreateArray(int startingSize)
        {
            _data1 = new T[startingSize];
            _data2 = new T[startingSize];
        }

        protected override void ExpandArray()
        {
            var newLength = ExpandedLength(_data1.Length);
            Logger.Warn("Expanding array {2} from size {0} to size {1}", _data1.Length.ToString(), newLength.ToString(),
                Id);
            _dataSwap = _data1;
            _data1 = new T[newLength];

            Array.Copy(_dataSwap, 0, _data1, 0, _dataSwap.Length);
            // The second array is expanded to the same newLength as the first, which keeps the two
            // lengths equal.
            _dataSwap = _data2;
            _data2 = new T[newLength];

            Array.Copy(_dataSwap, 0, _data2, 0, _dataSwap.Length);
            _dataSwap = null;
        }

        protected override void ClearArray()
        {
            for (var i = 0; i < Size; i++)
            {
                _data1[i] = default(T);
                _data2[i] = default(T);
            }
        }

        public ListArrayStructs<T> Add(T value1, T value2)
        {
            if (Size == _data1.Length)
            {
                this.ExpandArray();
            }

            _data1[this.Size] = value1;
            // Size is incremented only on the second write, so both values land at the same index.
            _data2[this.Size++] = value2;

            return this;
        }

        /// <summary>
        /// Visits pairs in insertion order. Because T is a struct, the action gets copies and
        /// cannot change the stored elements.
        /// </summary>
        public void Apply(Action<T, T> action)
        {
            for (var i = 0; i < Size; i++)
            {
                action(_data1[i], _data2[i]);
            }
        }

        /// <summary>
        /// Matches with Equals on both halves and returns at the first pair that matches.
        /// ListArrayPoints overrides this with a direct int comparison.
        /// </summary>
        public virtual bool Contains(T val1, T val2)
        {
            for (var i = 0; i < Size; i++)
            {
                if (_data1[i].Equals(val1) && _data2[i].Equals(val2))
                {
                    return true;
                }
            }

            return false;
        }

        public void Get(int index, out T val1, out T val2)
        {
            if (index >= Size)
            {
                throw new IndexOutOfRangeException(string.Format("Index {0} is out of bound for array {2} of size {1}", index, Size, Id));
            }

            val1 = _data1[index];
            val2 = _data2[index];
        }

        /// <summary>
        /// Reads the source's private arrays directly, without going through bounds-checked access,
        /// after growing this list to fit.
        /// </summary>
        public ListArrayStructs<T> Copy(ListArrayStructs<T> sourceListArray)
        {
            Clear();

            while (this.Size + sourceListArray.Count > _data1.Length)
            {
                this.ExpandArray();
            }

            for (var header = 0; header < sourceListArray.Count; header++)
            {
                _data1[this.Size] = sourceListArray._data1[header];
                _data2[this.Size++] = sourceListArray._data2[header];
            }

            return this;
        }

        protected T[] Data1
        {
            get { return this._data1; }
        }

        protected T[] Data2
        {
            get { return this._data2; }
        }
    }

    /// <summary>
    /// A list of int pairs, which Remove names x and y.
    /// </summary>
    public class ListArrayPoints
        : ListArrayStructs<int>
    {
        public ListArrayPoints(string id)
            : this(id, DefaultSize)
        {
        }

        public ListArrayPoints(string id, int startingSize)
            : this(id, startingSize, DefaultFactorIncrement)
        {
        }

        public ListArrayPoints(string id, int startingSize, float incrementSizeFactor)
            : base(id, startingSize, incrementSizeFactor)
        {
        }

        public override bool Contains(int val1, int val2)
        {
            for (var i = 0; i < Size; i++)
            {
                if (Data1[i] == val1 && Data2[i] == val2)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Appends one pair at a time through Add, so capacity grows by single expansions as needed
        /// instead of being sized up front as in Copy.
        /// </summary>
        public void Add(ListArrayPoints points)
        {
            for (var index = 0; index < points.Count; index++)
            {
                this.Add(points.Data1[index], points.Data2[index]);
            }
        }

        /// <summary>
        /// Removes only the first matching pair and shifts later pairs down one slot, keeping their
        /// order. Removing (2,2) from [(1,1),(2,2),(3,3)] leaves Size 2 with [(1,1),(3,3)].
        /// </summary>
        public bool Remove(int x, int y)
        {
            var index = -1;

            for (var i = 0; i < Size; i++)
            {
                if (Data1[i] == x && Data2[i] == y)
                {
                    index = i;
                    break;
                }
            }

            if (index == -1)
            {
                return (false);
            }

            // Size is decremented before the shift so that the loop stops at the last pair that
            // must move and reads at most up to the old last index.
            Size--;
            for (var i = index; i < Size; i++)
            {
                Data1[i] = Data1[i + 1];
                Data2[i] = Data2[i + 1];
            }

            return (true);
        }

        /// <summary>
        /// Used slots are filled with int.MinValue instead of the default 0.
        /// </summary>
        protected override void ClearArray()
        {
            for (var i = 0; i < Size; i++)
            {
                Data1[i] = int.MinValue;
                Data2[i] = int.MinValue;
            }
        }
    }

    /// <summary>
    /// Single-array list of reference types. Comparisons use the static object.Equals, which
    /// accepts null on either side.
    /// </summary>
    public class ListArrayObj<T>
        : ListArray
        where T : class
    {
        #region Private Fields

        private T[] _data;
        private T[] _dataSwap;

        #endregion

        public ListArrayObj(string id)
            : this(id, DefaultSize)
        {
        }

        public ListArrayObj(string id, int startingSize)
            : this(id, startingSize, DefaultFactorIncrement)
        {
        }

        public ListArrayObj(string id, int startingSize, float incrementSizeFactor)
            : base(id, startingSize, incrementSizeFactor)
        {
        }

        protected override void CreateArray(int startingSize)
        {
            _data = new T[startingSize];
        }

        protected override void ExpandArray()
        {
            var newLength = ExpandedLength(_data.Length);
            Logger.Debug("Expanding array {2} from size {0} to size {1}", _data.Length.ToString(), newLength.ToString(),
                Id);
            _dataSwap = _data;
            _data = new T[newLength];

            Array.Copy(_dataSwap, 0, _data, 0, _dataSwap.Length);
            _dataSwap = null;
        }

        protected override void ClearArray()
        {
            for (var i = 0; i < Size; i++)
            {
                _data[i] = default(T);
            }
        }

        public ListArrayObj<T> Add(T value)
        {
            if (Size == _data.Length)
            {
                this.ExpandArray();
            }

            _data[Size++] = value;

            return this;
        }

        public ListArrayObj<T> Add(ListArrayObj<T> sourceListArray)
        {
            while (Size + sourceListArray.Count > _data.Length)
            {
                this.ExpandArray();
            }

            for (var index = 0; index < sourceListArray.Count; index++)
            {
                _data[this.Size++] = sourceListArray[index];
            }
            
            return this;
        }

        public ListArrayObj<T> Copy(ListArrayObj<T> sourceListArray)
        {
            this.Clear();
            return Add(sourceListArray);
        }

        public bool Contains(T val)
        {
            for (var i = 0; i < Size; i++)
            {
                if (Equals(_data[i], val))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Removes only the first matching element and shifts later elements down one slot, so
        /// order is kept. Returns false and changes nothing when there is no match.
        /// </summary>
        public bool Remove(T val)
        {
            var index = -1;

            for (var i = 0; i < Size; i++)
            {
                if (Equals(_data[i], val))
                {
                    index = i;
                    break;
                }
            }

            if (index == -1)
            {
                return (false);
            }

            this.Size--;
            for (var i = index; i < Size; i++)
            {
                _data[i] = _data[i + 1];
            }

            return (true);
        }

        public T this[int index]
        {
            get
            {
                if (index >= this.Size)
                {
                    throw new IndexOutOfRangeException(string.Format("Index {0} is out of bond for array {2} of size {1}", index, Size, Id));
                }

                return _data[index];
            }
        }
    }

    /// <summary>
    /// Pairs a value-type key with a reference-type value in two parallel arrays that are always
    /// resized together. Lookups and removals scan in order and act on the first match. Keys are
    /// not required to be unique.
    /// </summary>
    public class ListArrayStructObj<T1, T2>
        : ListArray
        where T1 : struct
        where T2 : class
    {
        #region Private Fields

        private T1[] _data1;
        private T1[] _data1Swap;
        private T2[] _data2;
        private T2[] _data2Swap;

        #endregion

        public ListArrayStructObj(string id)
            : this(id, DefaultSize)
        {
        }

        public ListArrayStructObj(string id, int startingSize)
            : this(id, startingSize, DefaultFactorIncrement)
        {
        }

        public ListArrayStructObj(string id, int startingSize, float incrementSizeFactor)
            : base(id, startingSize, incrementSizeFactor)
        {
        }

        protected override void CreateArray(int startingSize)
        {
            _data1 = new T1[startingSize];
            _data2 = new T2[startingSize];
        }

        protected override void ExpandArray()
        {
            var newLength = ExpandedLength(_data1.Length);
            Logger.Warn("Expanding array {2} from size {0} to size {1}", _data1.Length.ToString(), newLength.ToString(),
                Id);
            // Each array is copied into its own larger array, and its swap field is cleared
            // straight away. The second array gets the same newLength, so both capacities stay
            // equal.
            _data1Swap = _data1;
            _data1 = new T1[newLength];
            Array.Copy(_data1Swap, 0, _data1, 0, _data1Swap.Length);
            _data1Swap = null;

            _data2Swap = _data2;
            _data2 = new T2[newLength];
            Array.Copy(_data2Swap, 0, _data2, 0, _data2Swap.Length);
            _data2Swap = null;
        }

        protected override void ClearArray()
        {
            for (var i = 0; i < Size; i++)
            {
                _data1[i] = default(T1);
                _data2[i] = default(T2);
            }
        }

        public ListArrayStructObj<T1, T2> Add(T1 value1, T2 value2)
        {
            if (Size == _data1.Length)
            {
               this.ExpandArray();
            }

            _data1[Size] = value1;
            _data2[Size++] = value2;

            return this;
        }

        public void Apply(Action<T1, T2> action)
        {
            for (var i = 0; i < Size; i++)
            {
                action(_data1[i], _data2[i]);
            }
        }

        /// <summary>
        /// Finds the first pair whose key matches by Equals and removes the whole pair, shifting
        /// both arrays down together so that keys and values stay aligned.
        /// </summary>
        public bool RemoveKey(T1 key)
        {
            var index = -1;

            for (var i = 0; i < Size; i++)
            {
                if (Data1[i].Equals(key))
                {
                    index = i;
                    break;
                }
            }

            if (index == -1)
            {
                return (false);
            }

            Size--;
            for (var i = index; i < Size; i++)
            {
                Data1[i] = Data1[i + 1];
                Data2[i] = Data2[i + 1];
            }

            return (true);
        }

        /// <summary>
        /// Same as RemoveKey, but matches on the value, using null-tolerant object.Equals.
        /// </summary>
        public bool RemoveValue(T2 value)
        {
            var index = -1;

            for (var i = 0; i < Size; i++)
            {
                if (Equals(Data2[i], value))
                {
                    index = i;
                    break;
                }
            }

            if (index == -1)
            {
                return (false);
            }

            Size--;
            for (var i = index; i < Size; i++)
            {
                Data1[i] = Data1[i + 1];
                Data2[i] = Data2[i + 1];
            }

            return (true);
        }

        public bool ContainsData1(T1 val1)
        {
            for (var i = 0; i < Size; i++)
            {
                if (_data1[i].Equals(val1))
                {
                    return true;
                }
            }

            return false;
        }

        public bool ContainsData2(T2 val2)
        {
            for (var i = 0; i < Size; i++)
            {
                if (Equals(_data2[i], val2))
                {
                    return true;
                }
            }

            return false;
        }

        public void Get(int index, out T1 val1, out T2 val2)
        {
            if (index >= Size)
            {
                throw new IndexOutOfRangeException(string.Format("Index {0} is out of bound for array {2} of size {1}", index, Size, Id));
            }

            val1 = _data1[index];
            val2 = _data2[index];
        }

        /// <summary>
        /// Sizes the arrays for the whole source up front, then copies both halves straight from
        /// the source's private arrays.
        /// </summary>
        public ListArrayStructObj<T1, T2> Copy(ListArrayStructObj<T1, T2> sourceListArray)
        {
            Clear();

            while (Size + sourceListArray.Count > _data1.Length)
            {
                ExpandArray();
            }

            for (var index = 0; index < sourceListArray.Count; index++)
            {
                _data1[Size] = sourceListArray._data1[index];
                _data2[Size++] = sourceListArray._data2[index];
            }

            return this;
        }

        protected T1[] Data1
        {
            get { return this._data1; }
        }

        protected T2[] Data2
        {
            get { return this._data2; }
        }
    }
}
