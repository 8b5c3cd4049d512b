/*
 * Stores pairs as two parallel arrays, a T1 array and a T2 array, where the entry at index n of
 * each together forms one pair and only the first Size slots are live. The base ListArray owns
 * Size, Id and the growth size from ExpandedLength, and this class overrides its CreateArray,
 * ExpandArray and ClearArray hooks for both arrays. Add and Copy read _data1.Length, so
 * CreateArray must have run before either is called. Lookups and removals are linear scans using
 * object.Equals, and removal shifts later pairs left so the insertion order is kept.
 */
using System;
using System.Linq;


namespace game.util
    {
    /// <summary>
    ///     Enhanced collection with the support of KeyValue
    ///     See <see cref="T:game.util.ListArray" />
    /// </summary>
    public class ListArrayObjs<T1, T2> : ListArray
        where T1 : class
        where T2 : class
        {
        #region Fields

        /// <summary>
        /// Keys of the pairs; it has the same length as _data2 at all times because CreateArray and
        /// ExpandArray always allocate both with the same size.
        /// </summary>
        private T1[] _data1;

        /// <summary>
        /// The swap fields hold an old array only while ExpandArray copies it and are set back to
        /// null right after.
        /// </summary>
        private T1[] _data1Swap;
        private T2[] _data2;
        private T2[] _data2Swap;

        #endregion

        #region Constructors

        public ListArrayObjs(
            string id)
            : this(
                id,
                DefaultSize)
            {
            }

        public ListArrayObjs(
            string id,
            int startingSize)
            : this(
                id,
                startingSize,
                DefaultFactorIncrement)
            {
            }

        public ListArrayObjs(
            string id,
            int startingSize,
            float incrementSizeFactor)
            : base(
                id,
                startingSize,
                incrementSizeFactor)
            {
            }

        #endregion

        #region Utilities

        protected override void CreateArray(
            int startingSize)
            {
            // Both arrays get the same capacity so an index always addresses a matching pair.
            _data1 = new T1[startingSize];
            _data2 = new T2[startingSize];
            }


        protected override void ExpandArray()
            {
            // The whole old capacity is copied, not just Size slots, so every live pair keeps its
            // index in the larger arrays.
            int size = ExpandedLength(_data1.Length);

            Logger.Warn("Expanding array {2} from size {0} to size {1}", _data1.Length.ToString(), size.ToString(), Id);

            _data1Swap = _data1;
            _data1 = new T1[size];
            Array.Copy(_data1Swap, 0, _data1, 0, _data1Swap.Length);
            _data1Swap = null;

            _data2Swap = _data2;
            _data2 = new T2[size];
            Array.Copy(_data2Swap, 0, _data2, 0, _data2Swap.Length);
            _data2Swap = null;
            }


        protected override void ClearArray()
            {
            // Only the live slots below Size are reset to null; slots beyond Size are not touched.
            for ( int n = 0; n < Size; n++ )
                {
                _data1[ n ] = default;
                _data2[ n ] = default;
                }
            }


        public ListArrayObjs<T1, T2> Add(
            T1 value1,
            T2 value2)
            {
            // expand if size too big
            if ( Size == _data1.Length )
                ExpandArray();

            _data1[ Size ] = value1;
            // Size is incremented only on this second write, so both values land at the same
            // index.
            _data2[ Size++ ] = value2;
            return this;
            }


        public void Apply(
            Action<T1, T2> action)
            {
            // Pairs are visited in index order from 0 to Size - 1.
            for ( int n = 0; n < Size; n++ )
                {
                action(_data1[ n ], _data2[ n ]);
                }
            }


        public bool RemoveKey(
            T1 key)
            {
            int index = -1;
            for ( int n = 0; n < Size; n++ )
                {
                // Only the first matching key is removed; static object.Equals treats two nulls as
                // equal, so a null key can be found.
                if ( Equals(Data1[ n ], key) )
                    {
                    index = n;
                    break;
                    }
                }

            if ( index == -1 )
                return false;

            // Later pairs move one slot left to keep order; for keys [a, b, c], removing b gives
            // Size 2 and keys [a, c].
            Size--;
            for ( int n = index; n < Size; n++ )
                {
                Data1[ n ] = Data1[ n + 1 ];
                Data2[ n ] = Data2[ n + 1 ];
                }
            return true;
            }


        public bool RemoveValue(
            T2 value)
            {
            // Same as RemoveKey, but the first pair whose T2 value matches is removed.
            int index = -1;
            for ( int n = 0; n < Size; n++ )
                {
                if ( Equals(Data2[ n ], value) )
                    {
                    index = n;
                    break;
                    }
                }

            if ( index == -1 )
                return false;

            Size--;
            for ( int n = index; n < Size; n++ )
                {
                Data1[ n ] = Data1[ n + 1 ];
                Data2[ n ] = Data2[ n + 1 ];
                }
            return true;
            }


        public bool ContainsData1(
            T1 val1)
            {
            for ( int i = 0; i < Size; i++ )
                {
                // Only the live slots are searched, so values left beyond Size are never found.
                if ( Equals(_data1[ i ], val1) )
                    return true;
                }
            return false;
            }


        public bool ContainsData2(
            T2 val2)
            {
            for ( int i = 0; i < Size; i++ )
                {
                if ( Equals(_data2[ i ], val2) )
                    return true;
                }
            return false;
            }

        public void Get(
            int index,
            out T1 val1,
            out T2 val2)
            {
            // The bound is checked against Size, not capacity, so slots past the live pairs are
            // rejected with the array Id in the message.
            if ( index >= Size )
                throw new IndexOutOfRangeException(string.Format("Index {0} is out of bound for array {2} of size {1}", index, Size, Id));
            
            val1 = _data1[ index ];
            val2 = _data2[ index ];
            }
        
        /// <summary>
        /// Clear runs before copying, so the source pairs replace this list's contents; capacity
        /// then grows as many times as needed until Size plus the source count fits, and only
        /// references to the T1 and T2 objects are copied.
        /// </summary>
        public ListArrayObjs<T1, T2> Copy(ListArrayObjs<T1, T2> sourceListArray)
            {
            // clear list before copy
            Clear();
            
            // expand if size too big
            while ( Size + sourceListArray.Count > _data1.Length )
                ExpandArray();

            for ( int i = 0; i < sourceListArray.Count; i++ )
                {
                _data1[ Size ] = sourceListArray._data1[ i ];
                _data2[ Size++ ] = sourceListArray._data2[ i ];
                }
            return this;
            }

        #endregion

        #region Properties

        /// <summary>
        /// Gives subclasses the backing arrays; their Length is the capacity, not the number of
        /// live pairs.
        /// </summary>
        protected T1[] Data1
            {
            get { return _data1; }
            }

        protected T2[] Data2
            {
            get { return _data2; }
            }

        #endregion
        }
    }
