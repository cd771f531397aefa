using System;
using System.Collections;
using System.ComponentModel;
using java.lang;
using java.util;
using com.ms.vjsharp.cor;
using com.ms.vjsharp.lang;

namespace lornevia.util
{
	/// <summary>
	/// Hashtable mapping 32-bit integer keys into object references
	/// 
	/// @version 1.0
	/// 
	/// @since Version 1.1
	/// </summary>
	public class IntHashtable
	{
		/// <summary>
		/// Hashtable growth and size control components
		/// </summary>
		///
		private int primeIndex;
		/// <summary>
		/// Growth starts once count passes 40% of the table length. For example, a 101-slot table
		/// has highWaterMark 40.
		/// </summary>
		private const float highWaterFactor = 0.4f;
		private int highWaterMark;
		private const float lowWaterFactor = 0f;
		private int lowWaterMark;

		private int count;
        /// <summary>
        /// A mask of -1 keeps every bit. put, get and remove apply the mask before hashing, and the
        /// masked key is what gets stored.
        /// </summary>
        private int keyMask = -1;

        /// <summary>
        /// values[i] belongs to keyList[i]. Empty and deleted slots hold null, which get relies on
        /// to report a missing key.
        /// </summary>
        private object[] values;

        /// <summary>
        /// Each slot holds a masked key, EMPTY (int.MinValue) or DELETED (one above it). Anything
        /// at or below DELETED is not a live key, so those two key values can never be stored.
        /// </summary>
        private int[] keyList;

        /// <summary>
        /// EMPTY implies the slot is empty and a 'stop' value so lookups may stop
        /// </summary>
        private const int EMPTY = -2147483648;

        /// <summary>
        /// All Deleted keys marked by DELETED
        /// </summary>
        private const int DELETED = -2147483647;

        /// <summary>
        /// All unused keys must be less than or equal to this value
        /// </summary>
        private const int MAX_UNUSED = -2147483647;

        /// <summary>
        /// Prime ordering for hash size strategies
        /// </summary>
        private static readonly int[] PRIMES =
        {
            17, 37, 67, 131, 257, 521, 1031, 2053, 4099, 8209, 16411, 32771, 65537, 131101, 262147, 524309,
            1048583, 2097169, 4194319, 8388617, 16777259, 33554467, 67108879, 134217757, 268435459, 536870923,
            1073741827, 2147483647
        };

		/// <summary> Create new IntHashtable with default initial capacity
		/// 
		/// </summary>
        public IntHashtable()
        {
            IntHashtable enclosingInstance = this;
            this.initialize(3);
        }

        /// <summary> Create new IntHashtable with explicitly set initial capacity
        /// 
        /// </summary>
        /// <param name="initialSize">
        /// Initial storage requirements in minimal terms.
        /// </param>
        public IntHashtable(int initialSize)
        {
            IntHashtable enclosingInstance = this;
            // Scales the request by the high-water factor before choosing a PRIMES index. For
            // example, 10 becomes 25.
            this.initialize(leastGreaterPrimeIndex(com.ms.vjsharp.util.Utilities.floatToInt(initialSize / IntHashtable.highWaterFactor)));
        }

        /// <summary> Remove all entries in the this hashtable
        /// 
        /// </summary>
        public virtual void clear()
        {
            IntHashtable enclosingInstance = this;
            this.initialize(3);
        }

        /// <seealso cref="isEmpty()">
        /// 
        /// </seealso>
        public virtual int size()
        {
            return count;
        }

        /// <seealso cref="mask()">
        /// </seealso>
        public virtual void mask(int mask)
        {
            // Entries already stored keep their keys as masked before the change. Only later calls
            // use the new mask.
            keyMask = mask;
        }

        /// <seealso cref="mask(int)">
        /// </seealso>
        public virtual int mask()
        {
            return keyMask;
        }

        /// <seealso cref="size()">
        /// 
        /// </seealso>
        public virtual bool isEmpty()
        {
            int i = ((count == 0)?1:0);
            return (i != 0);
        }

        /// <returns> An Iterator over the values of this hashtable
        /// </returns>
        public virtual java.util.Iterator iterator()
        {
            return new IntHashtable.Iter(this);
        }

		/// <summary> Associate the given key with the given value Maintains a high-high
		/// water-mark that controls appropriate hashtable (re)size.
		/// 
		/// </summary>
		/// <param name="key">
		/// Key for which to associate the provided value.
		/// </param>
		/// <param name="value">
		/// Non-null value to create an association with the given key.
		/// </param>
        public virtual object put(int key, object value)
        {
            IntHashtable enclosingInstance = this;
            // Checked before inserting, so the table can hold one entry above highWaterMark before
            // it grows. Rehashing also discards tombstones.
            if (count > highWaterMark)
            {
                enclosingInstance.rehash();
            }
            int idx = enclosingInstance.find(key & keyMask);
            // An empty or deleted slot means the key is new. For an existing key, only the value
            // is replaced and count is unchanged.
            if (keyList[idx] <= DELETED)
            {
                keyList[idx] = key & keyMask;
                count++;
            }
            object old = values[idx];
            // A null value is stored and counted, but it reads back the same as a missing key.
            values[idx] = value;
            return old;
        }

		/// <summary> Fetch the value by the given key
		/// 
		/// </summary>
		/// <param name="key">
		/// Key to find associated value
		/// 
		/// </param>
		/// <returns> The associated object value. A null value implies not in this
		/// hashtable.
		/// 
		/// </returns>
        public virtual object get(int key)
        {
            IntHashtable enclosingInstance = this;
            // find returns either the key's slot or a free slot holding null, so a missing key
            // yields null.
            return values[enclosingInstance.find(key & keyMask)];
        }

		/// <summary> Remove entry associated with the given key
		/// 
		/// </summary>
		/// <param name="key">
		/// Key to find associated value
		/// 
		/// </param>
		/// <returns> The associated object value. A null value implies not in this
		/// hashtable.
		/// 
		/// </returns>
		/// <seealso cref="get(int)">
		/// </seealso>
        public virtual object remove(int key)
        {
            IntHashtable enclosingInstance = this;
            int idx = enclosingInstance.find(key & keyMask);
            object result = values[idx];
            // Only a live slot is touched. It becomes a tombstone rather than EMPTY, so keys
            // further along the same probe path stay reachable.
            if (keyList[idx] > DELETED)
            {
                keyList[idx] = DELETED;
                values[idx] = null;
                count--;
                if (count < lowWaterMark)
                {
                    enclosingInstance.rehash();
                }
            }
            return result;
        }

		/// <summary> Test for equality of the key and value associations held by
		/// two hashtables of the same class.
		/// 
		/// </summary>
		/// <returns> A boolean indication of structural equality.
		/// 
		/// </returns>
        public override bool Equals(object that)
        {
            // Both tables must have the same runtime class.
            if ((object)ObjectImpl.getClass(that) != (object)ObjectImpl.getClass(this))
            {
                return false;
            }
            IntHashtable other = (IntHashtable) that;
            if (other.size() != count)
            {
                return false;
            }
            for (int index = 0; index < keyList.Length; index++)
            {
                int key = keyList[index];
                if (key > DELETED)
                {
                    object theirValue = other.get(key);
                    bool mismatch;
                    // A null stored here matches a key missing from the other table, since get
                    // returns null for both.
                    if (theirValue == null)
                    {
                        if (values[index] == null)
                            mismatch = false;
                        else
                            mismatch = true;
                    }
                    else
                        mismatch = !theirValue.Equals(values[index]);
                    if (mismatch)
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        public override int GetHashCode()
        {
            int result = 465;
            int multiplier = 1362796821;
            for (int i = 0; i < keyList.Length; i++)
            {
                if (keyList[i] > DELETED)
                    result += keyList[i] * multiplier;
            }

            for (int index = 0; index < values.Length; index++)
            {
                if (values[index] != null)
                    result += values[index] is System.String ? StringImpl.hashCode((System.String)values[index]) : ObjectImpl.hashCode(values[index]);
            }

            return result;
        }

        public virtual System.Object MemberwiseClone()
        {
            object o = this;
            com.ms.vjsharp.lang.ObjectImpl.clone(o);
            IntHashtable result = (IntHashtable) base.MemberwiseClone();
            // The arrays are copied so the clone's slots are independent. The stored values
            // themselves are shared.
            result.values = (System.Object[])values.Clone();
            result.keyList = (int[])keyList.Clone();
            return result;
        }

        /// <exception cref="NegativeArraySizeException">
        /// Exception thrown if an attempt is made to create a negative
        /// sized hashtable.
        /// 
        /// </exception>
        /// <summary> Initialize the hashtable to the given size, according to the prime
        /// ordered scheme. A clear state is created with all instance fields
        /// updated.
        /// 
        /// </summary>
        /// <param name="primeIndex">Index in <see cref="PRIMES">this class's list of primes</see>to choose as the size of the table.
        /// 
        /// </param>
        private void initialize(int primeIndex)
        {
            // Indexes out of range are clamped to the first or last PRIMES entry.
            if (primeIndex < 0)
            {
                primeIndex = 0;
            }
            else if (primeIndex >= PRIMES.Length)
            {
                java.lang.System.@out.println("TOO BIG");
                primeIndex = PRIMES.Length - 1;
            }
            this.primeIndex = primeIndex;
            int size = PRIMES[primeIndex];
            IntHashtable enclosingInstance = this;
            int length = size;
            if (length >= 0)
            {
            }
            else
                throw new NegativeArraySizeException();
            enclosingInstance.values = new System.Object[length];
            length = size;
            if (length >= 0)
            {
            }
            else
                throw new NegativeArraySizeException();
            enclosingInstance.keyList = new int[length];
            for (int i = 0; i < size; i++)
            {
                // Every slot starts EMPTY, which is what ends a probe in find.
                keyList[i] = IntHashtable.EMPTY;
                values[i] = null;
            }
            count = 0;
            lowWaterMark = com.ms.vjsharp.util.Utilities.floatToInt(size * IntHashtable.lowWaterFactor);
            highWaterMark = com.ms.vjsharp.util.Utilities.floatToInt(size * IntHashtable.highWaterFactor);
        }

        /// <summary>
        /// Growth tactics that exploit predefined sizes that exhibit noted
        /// good hashing characteristics
        /// </summary>
        private void rehash()
        {
            IntHashtable enclosingInstance = this;
            object[] oldValues = values;
            int[] oldKeyList = keyList;
            int newPrimeIndex = primeIndex;
            // Grows one step when above the high mark and shrinks two steps when below the low
            // mark. Otherwise it rebuilds at the same size, which only clears tombstones.
            if (count > highWaterMark)
                newPrimeIndex++;
            else if (count < lowWaterMark)
                newPrimeIndex -= 2;
            // initialize resets count to zero, and putInternal counts the live entries back in.
            enclosingInstance.initialize(newPrimeIndex);
            for (int i = oldValues.Length - 1; i >= 0; i--)
            {
                int k = oldKeyList[i];
                // Stored keys are already masked and the new table has no tombstones, so
                // putInternal can insert them directly.
                if (k > DELETED)
                    putInternal(k, oldValues[i]);
            }
        }

		/// <summary> Put a given value under the specified key independent every other
		/// hashtable mutation
		/// 
		/// </summary>
		/// <param name="key">
		/// Key to associate with the given value
		/// 
		/// </param>
		/// <param name="value">
		/// Value to associate with the given key
		/// 
		/// </param>
		/// <seealso cref="put(int, Object)">
		/// 
		/// </seealso>
        public virtual void putInternal(int key, object value)
        {
            // Skips masking and the high-water check. rehash calls it on a freshly initialized
            // table.
            IntHashtable enclosingInstance = this;
            int idx = enclosingInstance.find(key);
            if (keyList[idx] <= DELETED)
            {
                keyList[idx] = key;
                count++;
            }
            values[idx] = value;
        }

        /// <summary> Locate the slot where the value lies or may lie. Uses a search order
        /// determined dynamically (perhaps cyclically) in the case where the
        /// area of search is determined to be occupied (perhaps by other
        /// containment values) so that the slot nearest the value's "natural"
        /// slot is chosen. A value is <b>not </b> otherwise removed on a query
        /// where it was not found.
        /// 
        /// Hence, if the key does not linger there, probably the best slot for its
        /// placement (usually for future use), will remain.
        /// 
        /// </summary>
        /// <param name="key">
        /// Key to search for and for which we maintain a slot preference
        /// 
        /// </param>
        /// <returns> The based (index) offset the given key is currently
        /// associated with.
        /// </returns>
        private int find(int key)
        {
            // Keys at or below DELETED would be mistaken for slot markers.
            if (key <= DELETED)
            {
                throw new java.lang.IllegalArgumentException("key can't be less than 0xFFFFFFFE");
            }
            int firstDeleted = -1;
            // C# % keeps the sign of the dividend, so -7 % 5 is -2. That is why the index is
            // negated.
            int initialIndex = (key ^ 67108864) % keyList.Length;
            if (initialIndex < 0)
            {
                initialIndex = -initialIndex;
            }
            int increment = 0;
            for (;;)
            {
                int test = keyList[initialIndex];
                if (test == key)
                {
                    return initialIndex;
                }
                // A tombstone is remembered but does not end the search, because the key may lie
                // further along.
                if (test <= DELETED)
                {
                    if (test == IntHashtable.EMPTY)
                    {
                        // When the key is absent, the first tombstone on its path is returned so
                        // an insert reuses it.
                        if (firstDeleted >= 0)
                        {
                            initialIndex = firstDeleted;
                        }
                        return initialIndex;
                    }
                    if (firstDeleted < 0)
                        firstDeleted = initialIndex;
                }
                if (increment == 0)
                {
                    // The step is |key % (length-1)| + 1, which lies between 1 and length-1. For
                    // example, length 7 and key 15 give step 4. With a prime length, any such step
                    // visits every slot before repeating.
                    increment = key % (keyList.Length - 1);
                    if (increment < 0)
                        increment = -increment;
                    increment++;
                }
                initialIndex = (initialIndex + increment) % keyList.Length;
                // The probe has returned to the first tombstone without meeting EMPTY, so that
                // tombstone is the slot to use.
                if (initialIndex == firstDeleted)
                {
                    return initialIndex;
                }
            }
        }

        /// <summary>
        /// Find a prime order preferred index for the supplied source index
        /// </summary>
        private static int leastGreaterPrimeIndex(int source)
        {
            // With PRIMES in ascending order, this returns the index of the last entry not above
            // source. It returns 0 when source is below the first entry, and the last index when
            // source is above all of them.
            int i = 0;
            while (i < PRIMES.Length)
            {
                if (source < PRIMES[i])
                    break;
                i++;
            }
            return i != 0 ? i - 1 : 0;
        }


		public override System.String ToString()
		{
			return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
		}

        private sealed class Iter : java.util.Iterator
        {
            /// <summary>
            /// remain is read from count only once, so the table must not change during iteration.
            /// </summary>
            private int remain;
            private int index;
            [EditorBrowsable(EditorBrowsableState.Never)]
            private IntHashtable table;
            public bool hasNext()
            {
                return ((remain > 0)?1:0) != 0;
            }

            public object next()
            {
                if (remain <= 0)
                {
                    throw new NoSuchElementException();
                }
                // Skips EMPTY and DELETED slots. Only values are returned, never keys.
                while (table.keyList[index] <= IntHashtable.DELETED)
                    index++;
                remain--;
                return table.values[index++];
            }

            public void  remove()
            {
                throw new UnsupportedOperationException();
            }

            public  Iter(IntHashtable table)
            {
                this.table = table;
                if (table == null)
                {
                    com.ms.vjsharp.lang.ObjectImpl.getClass(table);
                }
                remain = this.table.count;
                index = 0;
            }

            public System.Object MemberwiseClone()
            {
                System.Object o = this;
                com.ms.vjsharp.lang.ObjectImpl.clone(o);
                return base.MemberwiseClone();
            }

            public override System.String ToString()
            {
                return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
            }
        }
    }
}
