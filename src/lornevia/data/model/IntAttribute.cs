/*
 * Stores an attribute's integer values in an int array that may be longer than the number of
 * values in use, the count being kept in the inherited _count. Writers either replace the contents
 * (set, alloc, wrap) or append and insert through ensureCapacity after checking maxOccurs; set,
 * add, insert and wrap clear dbNull and raise the changed event. Values with type code 16 are read
 * through a 32-bit mask, so comparison and text output treat them as unsigned, while other type
 * codes keep their sign. Text output joins the values with a space for XML and a backslash for
 * DICOM.
 */
using java.lang;
using java.util;
namespace lornevia.data.model
{
    
    
    /// <summary> This DataAttribute implements ints.</summary>
    public sealed class IntAttribute : DataAttribute
    {
        
        /// <summary>
        /// One shared zero-length array stands for no values, so emptying never allocates.
        /// </summary>
        private static readonly int[] empty = new int[0];
        
        /// <summary>
        /// Backing array; entries at index _count and above are spare capacity.
        /// </summary>
        private int[] cw;
        
        /// <summary> Constructs a new IntAttribute instance.
        /// 
        /// </summary>
        /// <param name="definition">The definition governing this DataEntity.</param>
        public IntAttribute(EntityDefinition definition) : 
                base(definition)
        {
            this.cw = IntAttribute.empty;
        }
        
        /// <summary> Constructs a copy of the given IntAttribute.
        /// 
        /// </summary>
        /// <param name="source">The IntAttribute instance to copy.</param>
        public IntAttribute(IntAttribute source) : 
                base(source)
        {
            this.cw = IntAttribute.empty;
            this.dbNull = source.dbNull;
            this._count = source._count;
            if ((this._count > 0))
            {
                // Only a source holding values is asked for toArray; otherwise the shared empty
                // array stays.
                this.cw = ((int[])(source.toArray()));
            }
        }
        
        /// <summary> Returns whether the definition is compatible with this IntAttribute.
        /// <p>Note that some types are physically the same type, and so are accepted.
        /// 
        /// </summary>
        /// <param name="definition">the definition to check</param>
        /// <returns> whether the definition is compatible</returns>
        public override bool compatible(AttributeDefinition definition)
        {
            int hashCode1;
            if ((definition == null))
            {
                return false;
            }
            // True when the type code has either bit of 24 (8 or 16) set: 16 & 24 gives 16 and is
            // accepted, 4 & 24 gives 0 and is refused.
            hashCode1 = (((definition.getTypeCode() & 24) == 0) ? 0 : 1);
            return (hashCode1 != 0);
        }
        
        /// <summary> Ensures that the underlying array can hold the specified number of integers.
        /// <p>Any object contained in the old internal representation will be dealt with by the garbage collector.
        /// 
        /// </summary>
        /// <param name="size">the requested capacity</param>
        public override void alloc(int size)
        {
            // Unlike realloc, the old values are dropped and _count becomes size, so after
            // alloc(3) there are three zero values and alloc(0) empties the attribute.
            if ((size > 0))
            {
                this.cw = new int[size];
            }
            else
            {
                this.cw = IntAttribute.empty;
            }
            this._count = size;
        }
        
        /// <summary> Ensures that the underlying array can hold the specified number of integers.
        /// <p>Any object contained in the old internal representation will be dealt with by the garbage collector.
        /// 
        /// </summary>
        /// <param name="size">the requested capacity</param>
        public override void realloc(int size)
        {
            // Refuses to shrink below the values in use; otherwise copies the first _count values
            // into a new array of exactly size and leaves _count alone, so count 3 with realloc(8)
            // gives capacity 8 holding the same three values.
            if ((size < this._count))
            {
                throw new IllegalArgumentException();
            }
            else if ((size != this.cw.Length))
            {
                int[] resized = new int[size];
                java.lang.System.arraycopy(this.cw, 0, resized, 0, this._count);
                this.cw = resized;
            }
        }
        
        public override void wipe(int fromIndex, int toIndex)
        {
            // Zeroes indexes fromIndex up to but not including toIndex, without changing _count.
            Arrays.fill(this.cw, fromIndex, toIndex, 0);
        }
        
        public override void wipe(object array, int fromIndex, int toIndex)
        {
            Arrays.fill(((int[])(array)), fromIndex, toIndex, 0);
        }
        
        public override int capacity()
        {
            // Capacity is the array length and may exceed the number of values.
            return this.cw.Length;
        }
        
        public override object inner()
        {
            // Hands out the backing array itself, so writes through it raise no changed event.
            return this.cw;
        }
        
        // -------------------------------------------------------------------------
        public override void @set(object val)
        {
            // A null value marks the attribute DBNull without touching the stored values.
            if ((val == null))
            {
                this.setDBNull(true);
            }
            else if ((lornevia.util.Platform.Convert.isIntArray(val) == true))
            {
                int[] values = ((int[])(val));
                int cap = values.Length;
                // An over-long array is refused before alloc(0), so the old values survive the
                // exception.
                if ((cap > this.maxOccurs()))
                {
                    throw new IndexOutOfBoundsException();
                }
                this.alloc(0);
                this.@add(values);
            }
            else
            {
                // Any other value is converted to one int by add(object) and becomes the sole
                // value.
                this.alloc(0);
                this.@add(val);
            }
        }
        
        public override object getAt(int i)
        {
            return new Integer(this.@get(i));
        }
        
        // -------------------------------------------------------------------------
        public override void setAt(int i, object value)
        {
            this.@set(i, lornevia.util.Platform.Convert.toInt32(value));
        }
        
        // -------------------------------------------------------------------------
        public int @get(int i)
        {
            // Only the upper bound against _count is checked here; spare capacity beyond _count is
            // not readable.
            if ((i >= this._count))
            {
                throw new IndexOutOfBoundsException();
            }
            return this.cw[i];
        }
        
        // -------------------------------------------------------------------------
        public void @set(int i, int value)
        {
            // assertSetIndex validates the index; the write then clears DBNull and raises the
            // changed event.
            this.assertSetIndex(i);
            this.cw[i] = value;
            this.dbNull = false;
            this.raiseChangedEvent();
        }
        
        // -------------------------------------------------------------------------
        public void @add(int value)
        {
            if ((this._count == this.maxOccurs()))
            {
                throw new IndexOutOfBoundsException();
            }
            // The post-increment passes the old count as the index but raises _count before set
            // runs, so the new slot already counts as in use when set checks it.
            this.ensureCapacity((this._count + 1));
            this.@set(this._count++, value);
        }
        
        // -------------------------------------------------------------------------
        public override void @add(object val)
        {
            // Unlike set(object), add refuses null.
            if ((val == null))
            {
                throw new IllegalArgumentException();
            }
            else if ((lornevia.util.Platform.Convert.isIntArray(val) == true))
            {
                int[] vals = ((int[])(val));
                int adding = vals.Length;
                // The whole array is checked against maxOccurs and copied at once, raising a
                // single changed event; an empty array still clears DBNull and raises it.
                if ((adding > 0))
                {
                    int cap = this._count + adding;
                    if ((cap > this.maxOccurs()))
                    {
                        throw new IndexOutOfBoundsException();
                    }
                    this.ensureCapacity(cap);
                    lornevia.util.Platform.Convert.arraycopy(vals, 0, this.cw, this._count, adding);
                    this._count = cap;
                }
                this.dbNull = false;
                this.raiseChangedEvent();
            }
            else
            {
                // A scalar goes through add(int), which checks maxOccurs and grows by one.
                this.@add(lornevia.util.Platform.Convert.toInt32(val));
            }
        }
        
        // -------------------------------------------------------------------------
        public void insert(int index, int value)
        {
            // INSERT A SINGLE VALUE
            //  -----
            // 0 1 2 3 4 <- index
            //  -----
            // 0 1     4 value(2)
            //    ^---------move (4 - 2) to (4 -2 + 1)
            int metac = this._count + 1;
            if ((metac > this.maxOccurs()))
            {
                throw new IndexOutOfBoundsException();
            }
            this.ensureCapacity(metac);
            // Shifts the _count - index values from index up by one before _count grows; with
            // _count 5 and index 2, three values move to 3..5 and _count becomes 6, then set
            // writes the new value and raises the changed event.
            java.lang.System.arraycopy(this.cw, index, this.cw, (index + 1), (this._count - index));
            this._count = metac;
            this.dbNull = false;
            this.@set(index, value);
        }
        
        // -------------------------------------------------------------------------
        public override void insert(int index, object value)
        {
            // Arrays go to the three-argument insert with their full length; anything else is
            // converted to one int.
            if (value.GetType().IsArray)
            {
                this.insert(index, value, java.lang.reflect.Array.getLength(value));
            }
            else
            {
                this.insert(index, lornevia.util.Platform.Convert.toInt32(value));
            }
        }
        
        // -------------------------------------------------------------------------
        public int indexOf(int value)
        {
            // Compares raw ints, without the type-code mask used by compareTo.
            for (int i = 0; (i < this._count); i++)
            {
                if ((this.@get(i) == value))
                {
                    return i;
                }
            }
            return -1;
        }
        
        // -------------------------------------------------------------------------
        public int lastIndexOf(int value)
        {
            for (int i = (this._count - 1); (i >= 0); i -= 1)
            {
                if ((this.@get(i) == value))
                {
                    return i;
                }
            }
            return -1;
        }
        
        // -------------------------------------------------------------------------
        public bool isTrue(int index)
        {
            return (this.@get(index) != 0);
        }
        
        // -------------------------------------------------------------------------
        public bool isTrue()
        {
            // True only for exactly one value that is nonzero; no values or several values give
            // false.
            return ((this.size() == 1) 
                        && this.isTrue(0));
        }
        
        // -------------------------------------------------------------------------
        public override int indexOf(object value)
        {
            // Null is never found.
            return ((value == null) 
                        ? -1
                        : this.indexOf(lornevia.util.Platform.Convert.toInt32(value)));
        }
        
        // -------------------------------------------------------------------------
        public override int lastIndexOf(object value)
        {
            return ((value == null) 
                        ? -1
                        : this.lastIndexOf(lornevia.util.Platform.Convert.toInt32(value)));
        }
        
        // -------------------------------------------------------------------------
        public override int typeCode()
        {
            return this.definition().getTypeCode();
        }
        
        // -------------------------------------------------------------------------
        public override object MemberwiseClone()
        {
            return new IntAttribute(this);
        }
        
        // -------------------------------------------------------------------------
        public override int compareTo(object value)
        {
            // Elements are compared only when base.compareTo returns int.MaxValue; any other
            // result is returned unchanged, and value is then assumed to be an IntAttribute.
            int n = base.compareTo(value);
            if ((n == int.MaxValue))
            {
                // COMPARE
                // Handles IS/SL/SS/UL/US
                IntAttribute that = ((IntAttribute)(value));
                int tot = this._count;
                if ((tot > that._count))
                {
                    tot = that._count;
                }
                // Compares element by element over the shorter length; the first difference
                // decides, and if all shared elements match the shorter attribute sorts first.
                // Masked values fit in a long, so the subtraction cannot overflow: with type code
                // 16, -1 becomes 4294967295 and sorts above 1, otherwise -1 sorts below 1.
                long mask = this.mask();
                for (int i = 0; (i < tot); i++)
                {
                    long lhs = (this.cw[i] & mask);
                    long rhs = (that.cw[i] & mask);
                    long diff = lhs - rhs;
                    if ((diff != 0))
                    {
                        return ((diff >= 0) 
                                    ? 1
                                    : -1);
                    }
                }
                if ((this._count < that._count))
                {
                    return -1;
                }
                else
                {
                    return ((this._count == that._count) 
                                ? 0
                                : 1);
                }
            }
            return n;
        }
        
        // -------------------------------------------------------------------------
        public override string toXmlString()
        {
            // No values give the empty string.
            if ((this._count == 0))
            {
                return "";
            }
            else
            {
                StringBuffer buffer = new StringBuffer();
                long mask = this.mask();
                for (int i = 0; (i < this._count); i++)
                {
                    // Each masked value is followed by a space and the last one is trimmed by
                    // setLength, so [1, -1] with type code 16 gives "1 4294967295".
                    buffer.append(Long.toString((this.cw[i] & mask)));
                    buffer.append(' ');
                }
                buffer.setLength((buffer.length() - 1));
                return buffer.ToString();
            }
        }
        
        // -------------------------------------------------------------------------
        // Note: To ease any confusion, DICOM defines backslash as the separator even
        //       for ISO_IR 13 and 14.
        public override string toDcmString()
        {
            if ((this._count == 0))
            {
                return "";
            }
            else
            {
                StringBuffer buffer = new StringBuffer();
                long mask = this.mask();
                for (int i = 0; (i < this._count); i++)
                {
                    // Same as toXmlString with a backslash separator: [1, 2] gives "1\2".
                    buffer.append(Long.toString((this.cw[i] & mask)));
                    buffer.append('\\');
                }
                buffer.setLength((buffer.length() - 1));
                return buffer.ToString();
            }
        }
        
        private long mask()
        {
            // Type code 16 keeps only the low 32 bits so values read as unsigned; the all-ones
            // mask leaves other values with their sign.
            return (this.typeCode() == 16)
                        ? 4294967295L
                        : -1L;
        }
        
        public override DataAttribute wrap(object o)
        {
            return this.wrap(((int[])(o)));
        }
        
        public override DataAttribute wrap(object o, int count)
        {
            return this.wrap(((int[])(o)), count);
        }
        
        public IntAttribute wrap(int[] value)
        {
            // Wraps the whole array, or marks DBNull for null.
            return this.wrap(value, (value == null)
                            ? 0
                            : value.Length);
        }
        
        public IntAttribute wrap(int[] value, int count)
        {
            // Null marks the attribute DBNull; a count below zero, beyond the array, or above
            // maxOccurs throws before any change. Otherwise the caller's array is adopted rather
            // than copied, so later changes to it show through this attribute.
            if ((value == null))
            {
                this.setDBNull(true);
            }
            else if (((count < 0) 
                        || ((count > value.Length) 
                        || (count > this.maxOccurs()))))
            {
                throw new IndexOutOfBoundsException();
            }
            else
            {
                this.cw = value;
                this._count = count;
                this.dbNull = false;
            }
            // The changed event is raised in both the null and the adopted case.
            this.raiseChangedEvent();
            return this;
        }
    }
}
