namespace lornevia.util
{
	using System;
	using System.Collections;
    using com.ms.vjsharp.cor;
    using com.ms.vjsharp.lang;
    using com.ms.vjsharp.util;
	/// <summary>* This class provides an efficient implementation of a mapping of
	/// * integers to integers.</summary>
	public class IntIntHashtable
	{
		/// <summary> * An index into the PRIMES table.  The hash size is always PRIMES[primeIndex]
		/// </summary>
		private int primeIndex;
		/// <summary> * The rehash high water mark as a fraction of hash size.</summary>
		private const float highWaterFactor = 0.4f;
		/// <summary> * The rehash high water mark as a count of elements.</summary>
		private int highWaterMark;
		/// <summary> * The rehash low water mark as a fraction of hash size.</summary>
		private const float lowWaterFactor = 0f;
		/// <summary> * The rehash low water mark as a count of elements.</summary>
		private int lowWaterMark;
		/// <summary> * The number of values in the hashtable.
		/// </summary>
		private int count;
		/// <summary>
		/// Mask ANDed into every key before it is hashed or stored; the default of -1 has all bits
		/// set and leaves keys unchanged.
		/// </summary>
		private int eb = - 1;

		/// <summary> * The values held by the Hashtable
		/// </summary>
		private int[] values;
		/// <summary> * The keys of the Hashtable
		/// </summary>
		private int[] keyList;
		/// <summary> * Identifies an empty key slot
		/// </summary>
		private const int EMPTY = unchecked((int) 0x80000000);
		/// <summary> * Identifies a deleted key slot
		/// </summary>
		private const int DELETED = unchecked((int) 0x80000001);
		/// <summary> * The largest key value not used for DELETED or EMPTY
		/// </summary>
		private const int MAX_UNUSED = unchecked((int) 0x80000001);
		/// <summary> * Table of prime numbers to use as hash table sizes.
		/// * 
		/// * The table is a tradeoff between growing it too often and wasting memory when it is sparse.  Thus, the primes used roughly
		/// * double in size each time.
		/// </summary>
		private static readonly int[] PRIMES = new int[]{5, 11, 17, 29, 37, 53, 67, 79, 101, 127, 157, 191, 229, 277, 337, 411, 497, 599, 727, 877, 1063, 1277, 1549, 1861, 2237, 2693, 3229, 3881, 4657, 5591, 6719, 8059, 9677, 11613, 13931, 16721, 20063, 24071, 28883, 34660, 41593, 49918, 59903, 71891, 86263, 103523, 124237, 149093, 178902, 214675, 257615, 309134, 370961, 445153, 534161, 641017, 769298, 923130, 1107749, 1329266, 1595082, 1914091, 2296943, 2756315, 3307531, 3969093, 4762859, 5715421, 6858499, 8230156, 9876186, 11851418, 14221694, 17066023, 20479236, 24575131, 29490134, 35388172, 42465776, 50958942, 61150727, 73380887, 88057054, 105668473, 126802179, 152162606, 182595114, 219114162, 262337006, 314804398, 377765246, 453318347, 543982029, 652778443, 700013047};

		/// <summary> * Initializes a newly created IntIntHashtable with a default size and load factor. 
		/// </summary>
		public IntIntHashtable()
		{
			// Index 3 picks PRIMES[3] = 29 slots, so the high water mark is floatToInt(29 * 0.4) =
			// 11.
			initialize(3);
		}

        /// <summary> * Initializes a newly created IntIntHashtable with a default load factor.
        /// * 
        /// * @param	initialSize	an estimate of how many elements will be in the
        /// * 	the hashtable.
        /// </summary>

        public IntIntHashtable(int initialSize)
        {
            // Sizes the table so initialSize sits at the 0.4 high water mark: 100 becomes 250, and
            // the largest prime not above 250 is 229, at index 12.
            initialize(leastGreaterPrimeIndex((int)Utilities.floatToInt((initialSize / highWaterFactor))));
        }
		/** * Methods.
		*/
		/// <summary> * Clears the hashtable so that it contains no elements.
		/// </summary>
		public virtual void clear()
		{
			// Allocates fresh arrays of 29 slots instead of wiping the current ones, so a large
			// table shrinks as well.
			initialize(3);
		}

		/// <summary> * Returns the number of key-value mappings held in this hash table.  * 
		/// </summary>
		/// <returns>
		/// the number of key-value mappings held in this hashtable.
		/// </returns>
		public virtual int size()
		{
			return count;
		}

		public virtual void mask(int mask)
		{
			// Changing the mask while entries are held can stop earlier keys from being found,
			// because stored keys were masked with the old value.
			this.eb = mask;
		}

		public virtual int mask()
		{
			return eb;
		}

		/// <summary> * Tests if the hash table contains no key-value mappings. 
		/// * 
		/// * @return	<b>true</b> if the hashtable is empty; <b>false</b> otherwise.
		/// </summary>
		/// <returns>
		/// <b>true</b> if the hashtable is empty; <b>false</b> otherwise.
		/// </returns>
		public virtual bool isEmpty()
		{
			return count == 0;
		}

		/// <summary> * Maps the specified key to the specified value in the hashtable.
		/// * The value can be retrieved by calling 
		/// * the <b>get</b> method with a key that is equal to the original key. 
		/// * 
		/// * @param  key   	an integer in the range [0, 0x7FFFffff]
		/// * @param  value 	a <b>int</b>
		/// * @return The previous value of the specified key in this hashtable.
		/// </summary>
		/// <param name="key">an integer in the range [0, 0x7FFFffff]
		/// </param>
		public virtual int put(int key, int value)
		{
			// Growth is checked before the insert, so count can go one past highWaterMark before
			// the next put rehashes.
			if (count > highWaterMark)
			{
				rehash();
			}
			// The masked key is both the hashed key and the stored key; find throws if the masked
			// key is EMPTY or DELETED.
			int slot = find(key & eb);
			// Both EMPTY and DELETED are at or below MAX_UNUSED, so this marks a fresh slot,
			// counted once; an existing key only has its value replaced.
			if (keyList[slot] <= MAX_UNUSED)
			{
				keyList[slot] = key & eb;
				count++;
			}
			// A fresh slot always holds 0, so a new key returns 0, the same as a key whose value
			// was 0.
			int oldValue = values[slot];
			values[slot] = value;
			return oldValue;
		}

		/// <summary> * Returns the value to which the specified key is mapped in this
		/// * hashtable.
		/// * 
		/// * @param	key   an integer
		/// * @return The value to which the key is mapped in this hashtable.
		/// </summary>
		/// <param name="key">an integer
		/// </param>
		public virtual int get(int key)
		{
			// A missing key lands on an empty or deleted slot, whose value is always 0, so absence
			// reads as 0.
			return values[find(key & eb)];
		}

		/// <summary> * Removes the key (and its corresponding value) from this hash table.
		/// * 
		/// * @param	key   key that needs to be removed.
		/// * @return The value to which the key had been mapped in this hashtable.
		/// </summary>
		public virtual int remove(int key)
		{
			int slot = find(key & eb);
			int val = values[slot];
			// Only a real key is turned into DELETED, leaving a tombstone so later probes keep
			// walking past this slot.
			if (keyList[slot] > MAX_UNUSED)
			{
				keyList[slot] = DELETED;
				values[slot] = 0;
				count--;
				// lowWaterFactor is 0, so lowWaterMark is 0 and this shrink never fires while the
				// factor stays 0.
				if (count < lowWaterMark)
				{
					rehash();
				}
			}
			return val;
		}

		/// <param name="that">the other object to be compared for equality with
		/// the current instance
		/// </param>
		/// <returns>
		/// <b>true</b> if the argument is an instance of
		/// <see cref="IntIntHashtable"/> that contains the
		/// same index/int mappings as in the current instance
		/// </returns>
		/// <summary> * Compares the specified Object with this Hashtable for equality, as per the definition
		/// * in the Object class.
		/// </summary>
		public override bool Equals(System.Object that)
		{
		    if (ObjectImpl.getClass(that) != ObjectImpl.getClass(this))
		    {
		        return false;
		    }
		    IntIntHashtable other = (IntIntHashtable) that;
		    // Equal counts plus every key here matching in the other table means the key sets are
		    // equal as well.
		    if (other.size() != count)
		    {
		        return false;
		    }
		    for (int i = 0; i < keyList.Length; i++)
		    {
		        int key = keyList[i];
		        if (key > MAX_UNUSED)
		        {
		            int value = other.get(key);
		            // get returns 0 for a missing key, so a missing key and a key mapped to 0
		            // compare the same.
		            if (value == 0 ? values[i] != 0 : value != values[i])
		            {
		                return false;
		            }
		        }
		    }
		    return true;
		}

		/// <summary> * Creates a shallow copy of this Hashtable. All the structure of the
		/// * hashtable itself is copied, but the keys and values are not cloned.
		/// * This is a relatively expensive operation.
		/// * 
		/// * @return   a clone of the hashtable (<b>unsynchronized</b>).
		/// </summary>
		[JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
		public virtual object MemberwiseClone()
		{
            ObjectImpl.clone(this);

            IntIntHashtable clone = (IntIntHashtable)base.MemberwiseClone();

            values = (int[])ObjectImpl.clone(values);
            keyList = (int[])ObjectImpl.clone(keyList);

            return (object)clone;
		}

		/// <summary> * Sizes and initializes the hashtable arrays.  
		/// * 
		/// * @param primeIndex index to use in prime table, must be > 0 and < PRIMES.length 
		/// </summary>
		private void  initialize(int primeIndex)
		{
			// Set hash size
			if (primeIndex < 0)
			{
				// Clamps the index so PRIMES is never read out of range; rehash can pass -2 or one
				// past the end.
				primeIndex = 0;
			}
			else if (primeIndex >= PRIMES.Length)
			{
                java.lang.System.@out.println("TOO BIG");

				primeIndex = PRIMES.Length - 1;
			}
			this.primeIndex = primeIndex;
			int newSize = PRIMES[primeIndex];

			// Allocate hash arrays
			values = new int[newSize];
			// Every slot must start as EMPTY, because find stops probing only at EMPTY.
			keyList = new int[newSize];
            
			for (int i = 0; i < newSize; i++)
			{
				keyList[i] = EMPTY;
				values[i] = 0;
			}
			count = 0;
			// Both marks are counts taken from the new size, so they must be reset on every
			// resize.
			lowWaterMark = Utilities.floatToInt((newSize * lowWaterFactor));
			highWaterMark = Utilities.floatToInt((newSize * highWaterFactor));
		}

		/// <summary> * Recomputes the hash table size and re-built the table after it has
		/// * either grown too large or become too small.
		/// </summary>
		private void  rehash()
		{
            // Old arrays are kept because initialize replaces the fields and sets count to 0, and
            // putInternal then counts the entries again.
            var oldValues = values; 

            var oldKeyList = keyList; 

			int newPrime = primeIndex;
			if (count > highWaterMark)
			{
				newPrime += 1;
			}
			else if (count < lowWaterMark)
			{
				// Shrinks by two primes; the index is clamped at 0 in initialize.
				newPrime += - 2;
			}
			initialize(newPrime);
			for (int i = oldValues.Length - 1; i >= 0; i--)
			{
				int key = oldKeyList[i];
				// Skips EMPTY and DELETED, so tombstones are dropped and the new table starts with
				// none.
				if (key > MAX_UNUSED)
				{
					// Keys are already masked, so they are put back without masking again.
					putInternal(key, oldValues[i]);
				}
			}
		}

		/// <summary> * Puts the specified key,value pair into the hashtable
		/// * 
		/// * @param key   key to be added
		/// * @param value value to be added
		/// </summary>
		public virtual void putInternal(int key, int value)
		{
			int slot = find(key);
			// As in put, EMPTY and a reused DELETED slot both count as fresh, so the key is stored
			// and counted.
			if (keyList[slot] <= MAX_UNUSED)
			{
				keyList[slot] = key;
				count++;
			}
			values[slot] = value;
		}

		/// <summary> * Finds the array index of the hash entry for the specified key.  If 
		/// * there is no such entry, returns the index of where it would reside.
		/// * 
		/// * @param key   key to find.
		/// * @return the array index of the slot where the key resides or
		/// * where it would be inserted.
		/// </summary>
		private int find(int key)
		{
            // EMPTY and DELETED are the two lowest int values; either one would collide with the
            // slot markers.
            if (key <= MAX_UNUSED)
            {
                throw new java.lang.IllegalArgumentException("key can't be less than 0xFFFFFFFE");
            }

            int firstDeleted = - 1;
            // The remainder of a negative key is negative, so it is negated to give a valid index
            // below the length.
            int index = (key ^ 0x4000000) % keyList.Length;
            if (index < 0)
            {
                index = (- index);
            }
                
            int increment = 0;
            for (; ; )
            {
                int currentKey = keyList[index];
                if (currentKey == key)
                {
                    return index;
                }
                if (currentKey <= MAX_UNUSED)
                {
                    if (currentKey == EMPTY)
                    {
                        // Reuses the first tombstone seen, so the key goes in near the start of
                        // its probe chain.
                        if (firstDeleted >= 0)
                        {
                            index = firstDeleted;
                        }
                        return index;
                    }
                    if (firstDeleted < 0)
                    {
                        firstDeleted = index;
                    }
                }
                if (increment == 0)
                {
                    // Step is from 1 to length - 1 and shares no factor with the length, so the
                    // probe can reach every slot.
                    increment = (key % (keyList.Length - 1));
                    if (increment < 0)
                    {
                        increment = (- increment);
                    }
                    increment++;
                    if (gcd(increment, keyList.Length) != 1)
                    {
                        increment = 1;
                    }
                }
                index = (index + increment) % keyList.Length;
                // Returning to the first tombstone means the whole cycle was walked with no EMPTY
                // found; that slot is reused.
                if (index == firstDeleted)
                {
                    return index;
                }
            }
		}

		/// <summary> * Returns the index in the primes table of the largest prime that is
		/// * not larger than the specified source.
		/// * 
		/// * @param source a positive number to use as a lower bound
		/// </summary>
		private static int leastGreaterPrimeIndex(int source)
		{
			int i;
			for (i = 0; i < PRIMES.Length; i++)
			{
				if (source < PRIMES[i])
				{
					break;
				}
			}
            
			// Index of the largest prime not above source; a source below 5 gives 0.
			return i != 0 ? i - 1 : 0;
		}

		private static int gcd(int a, int b)
		{
			while (b != 0)
			{
				int t = a % b;
				a = b;
				b = t;
			}
			return a;
		}

		[JavaFlags(4227073)]
		public override System.String ToString()
		{
			return ObjectImpl.jloToString(this);
		}

	    // Iterator 
		[JavaFlags(50)]
		private sealed class Iter
		{
			private int remain;

			[JavaFlags(32770)]
			
            private IntIntHashtable owner;
			private int index;
			
			public bool hasNext()
			{
			    return remain > 0;
			}

		    public int next()
		    {
		        if (remain <= 0)
		        {
		            throw new java.util.NoSuchElementException();
		        }
		        // Walks past EMPTY and DELETED slots; remain is the count at construction, so
		        // changing the table after that can walk past the end.
		        while (owner.keyList[index] <= MAX_UNUSED)
		        {
		            index++;
		        }
		        remain--;
		        // Post-increment makes the next call start after the slot just returned.
		        return owner.values[index++];
		    }

			public void  remove()
			{
				throw new java.lang.UnsupportedOperationException();
			}
			
			[JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
			[JavaFlags(4227077)]
			public object MemberwiseClone()
			{
				ObjectImpl.clone(this);
				return (object)base.MemberwiseClone();
			}
			
			[JavaFlags(4227073)]
			
			public override System.String ToString()
			{
				return ObjectImpl.jloToString(this);
			}

			// CTOR 
			private Iter(IntIntHashtable a)
			{
				owner = a;
				if (a == null)
				{
					ObjectImpl.getClass(a);
				}
				// Snapshots count, so the number of values returned is fixed when the iterator is
				// made.
				remain = this.owner.count;
				index = 0;
			}
		}
	}
}
