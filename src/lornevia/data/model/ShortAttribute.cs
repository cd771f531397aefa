/*
 * Keeps a growable list of 16-bit integers in a short array whose first _count slots are live and
 * whose remaining length is spare capacity. A mask chosen at construction decides how every read
 * widens a stored short: type 2 reads signed, type 4 reads unsigned, and typeCode recovers the
 * type from it. Single-value writes end in set(int, int), which truncates, clears the DB-null flag
 * and raises the changed event; add and insert first raise _count and grow the array through
 * ensureCapacity. Bulk array adds and wrap place raw bits directly, while comparison, searching
 * and both text forms read through the mask.
 */
using com.ms.vjsharp.lang;

namespace lornevia.data.model
{
    using System;

    /// <summary>
    /// Holds unsigned 16-bit values; values are stored as short and widened through mask on every
    /// read.
    /// </summary>
    public sealed class ShortAttribute : DataAttribute
    {
        /// <summary>
        /// Shared zero-length array used whenever there is nothing to hold; with length zero it can
        /// never be written through.
        /// </summary>
        private static readonly short[] empty = new short[0];
        private short[] items;
        /// <summary>
        /// Holds -1 or 65535, fixed once constructed, and applied on every read.
        /// </summary>
        private int mask;

        #region Constructors
        /// <summary>
        /// Defaults to type 4, so values read back unsigned.
        /// </summary>
        public ShortAttribute(EntityDefinition definition) : this(definition, 4)
        {
        }

        public ShortAttribute(EntityDefinition definition, int type)
            : base(definition)
        {
            items = empty;
            switch (type)
            {
                case 2:
                case 4:
                    // Type 2 uses mask -1, which keeps the sign, so a stored -1 reads as -1; type
                    // 4 uses 65535, so the same bits read as 65535.
                    mask = type != 2 ? 65535 : -1;
                    return;
            }
            // Reached for any type other than 2 and 4, since both of those cases return first; for
            // example type 8 throws here.
            throw new java.lang.IllegalArgumentException("Illegal type code.");
        }

        public ShortAttribute(ShortAttribute source)
            : base(source)
        {
            items = empty;
            dbNull = source.dbNull;
            mask = source.mask;
            _count = source._count;
            // With no live values the copy keeps the empty array, even when the source had spare
            // capacity.
            if (_count > 0)
            {
                // Relies on toArray returning a fresh array, so the copy does not share storage
                // with the source.
                items = ((short[])source.toArray());
            }
        }
        #endregion


        #region Public Methods
        [com.ms.vjsharp.cor.JavaFlags(4)]
        public override bool compatible(AttributeDefinition definition)
        {
            // A missing definition is never compatible.
            if (definition == null)
            {
                return false;
            }
            // Matches either the type 2 or the type 4 code.
            return (definition.getTypeCode() & 6) != 0;
        }

        [com.ms.vjsharp.cor.JavaFlags(4)]
        public override void alloc(int size)
        {
            // Existing values are dropped rather than copied; set passes 0 here to clear the list
            // before adding.
            if (size > 0)
            {
                items = new short[size];
            }
            else
            {
                items = empty;
            }
            _count = size;
        }

        [com.ms.vjsharp.cor.JavaFlags(4)]
        public override void realloc(int size)
        {
            if (size < _count)
            {
                throw new java.lang.IllegalArgumentException();
            }
            // For example, a count of 3 resized to 8 keeps slots 0 to 2, and slots 3 to 7 start at
            // zero; an equal length keeps the current array.
            if (size != items.Length)
            {
                short[] resized = new short[size];
                java.lang.System.arraycopy(items, 0, resized, 0, _count);
                items = resized;
            }
        }

        [com.ms.vjsharp.cor.JavaFlags(4)]
        public override void wipe(int fromIndex, int toIndex)
        {
            // Zeroes slots from fromIndex up to but not including toIndex, as Arrays.fill does.
            java.util.Arrays.fill(items, fromIndex, toIndex, 0);
        }

        [com.ms.vjsharp.cor.JavaFlags(4)]
        public override void wipe(object array, int fromIndex, int toIndex)
        {
            java.util.Arrays.fill((short[])array, fromIndex, toIndex, 0);
        }

        [com.ms.vjsharp.cor.JavaFlags(4)]
        public override int capacity()
        {
            return items.Length;
        }

        [com.ms.vjsharp.cor.JavaFlags(4)]
        public override object inner()
        {
            return items;
        }

        public override void set(object val)
        {
            if (val == null)
            {
                setDBNull(true);
            }
            else if (lornevia.util.Platform.Convert.isShortArray(val))
            {
                short[] values = (short[])val;
                // Checked before alloc(0) clears anything, so an oversized array leaves the
                // current values in place.
                if (values.Length > maxOccurs())
                {
                    throw new java.lang.IndexOutOfBoundsException();
                }
                alloc(0);
                add(values);
            }
            else
            {
                // A single non-array value replaces the whole list, leaving exactly one item.
                alloc(0);
                add(val);
            }
        }

        public override object getAt(int i)
        {
            // Boxes the masked value, so callers see the same signed or unsigned reading as get.
            return new java.lang.Integer(get(i));
        }

        public override void setAt(int i, object value)
        {
            set(i, lornevia.util.Platform.Convert.toInt32(value));
        }

        public int get(int i)
        {
            // Only the upper bound is checked here; a negative index fails at the array access
            // instead.
            if (i >= _count)
            {
                throw new java.lang.IndexOutOfBoundsException();
            }
            // For example, a stored short of -1 reads as 65535 under mask 65535 and as -1 under
            // mask -1.
            return items[i] & mask;
        }

        public void set(int i, int value)
        {
            assertSetIndex(i);
            // The value is truncated to its low 16 bits; for example 70000 is stored as 4464.
            items[i] = ((short)value);
            dbNull = false;
            raiseChangedEvent();
        }

        public void add(int value)
        {
            if (_count == maxOccurs())
            {
                throw new java.lang.IndexOutOfBoundsException();
            }
            ensureCapacity(_count + 1);
            int index = _count;
            // The count is raised before set is called so that the new slot already lies inside
            // the live range.
            _count = index + 1;
            set(index, value);
        }

        public override void add(object val)
        {
            if (val == null)
            {
                // Null is refused here, unlike set(object), which treats null as marking the
                // attribute DB null.
                throw new java.lang.IllegalArgumentException();
            }
            if (lornevia.util.Platform.Convert.isShortArray(val))
            {
                short[] values = (short[])val;
                if (values.Length > 0)
                {
                    int newCount = _count + values.Length;
                    if (newCount > maxOccurs())
                    {
                        throw new java.lang.IndexOutOfBoundsException();
                    }
                    ensureCapacity(newCount);

                    // The shorts are copied as raw bits, with no masking on the way in.
                    lornevia.util.Platform.Convert.arraycopy(values, 0, items, _count, values.Length);
                    // The count rises only after the copy; an empty array still clears the DB-null
                    // flag and raises the event.
                    _count = newCount;
                }
                dbNull = false;
                raiseChangedEvent();
            }
            else
            {
                // Any other value is converted to an int and appended through add(int), which
                // truncates it to 16 bits.
                add(lornevia.util.Platform.Convert.toInt32(val));
            }
        }

        public void insert(int index, int value)
        {
            int newCount = _count + 1;
            if (newCount > maxOccurs())
            {
                throw new java.lang.IndexOutOfBoundsException();
            }
            ensureCapacity(newCount);
            // Shifts the tail right by one before the new value goes in; for example with _count 3
            // and index 1, slots 1 and 2 move to 2 and 3.
            java.lang.System.arraycopy(items, index, items, index + 1, _count - index);
            _count = newCount;
            dbNull = false;
            set(index, value);
        }

        public override void insert(int index, object value)
        {
            // Arrays go to the bulk insert in the base class; any other value is converted to a
            // single integer.
            if (com.ms.vjsharp.lang.ObjectImpl.getClass(value).isArray())
            {
                insert(index, value, java.lang.reflect.Array.getLength(value));
            }
            else
            {
                insert(index, lornevia.util.Platform.Convert.toInt32(value));
            }
        }

        public int indexOf(int value)
        {
            for (int i = 0; i < _count; i++)
            {
                // Compares against the masked value, so with mask 65535, looking for -1 never
                // matches.
                if (get(i) == value)
                {
                    return i;
                }
            }
            return -1;
        }

        public int lastIndexOf(int value)
        {
            // Scans from the end, so the highest matching index is returned.
            for (int i = _count - 1; i >= 0; i--)
            {
                if (get(i) == value)
                {
                    return i;
                }
            }
            return -1;
        }

        public override int indexOf(object value)
        {
            if (value == null)
            {
                return -1;
            }
            return indexOf(lornevia.util.Platform.Convert.toInt32(value));
        }

        public override int lastIndexOf(object value)
        {
            if (value == null)
            {
                return -1;
            }
            return lastIndexOf(lornevia.util.Platform.Convert.toInt32(value));
        }

        public override int typeCode()
        {
            // Recovers the type code the constructor was given from the mask.
            return mask != 65535 ? 2 : 4;
        }

        public override object MemberwiseClone()
        {
            // Builds the result through the copy constructor instead of a shallow field copy, so
            // mask, count and values are carried over.
            return new ShortAttribute(this);
        }

        public override int compareTo(object value)
        {
            int result = base.compareTo(value);
            if (result != int.MaxValue)
            {
                return result;
            }
            // Only reached when the base comparison returns int.MaxValue; value is then cast, and
            // a different attribute type makes the cast throw.
            ShortAttribute other = (ShortAttribute)value;
            int common = _count;
            if (common > other._count)
            {
                common = other._count;
            }
            for (int i = 0; i < common; i++)
            {
                // Both values are at most 16 bits, so the difference cannot overflow an int.
                int difference = (items[i] & mask) - (other.items[i] & mask);
                if (difference != 0)
                {
                    // A negative result orders this first; for example under mask 65535, values 1
                    // and 65535 give -65534, while under mask -1, stored -1 against 1 gives -2.
                    return difference;
                }
            }
            if (_count < other._count)
            {
                return -1;
            }
            // With an equal common prefix, the shorter list sorts first and equal lengths compare
            // equal.
            return _count == other._count ? 0 : 1;
        }

        public override string toXmlString()
        {
            if (_count == 0)
            {
                return "";
            }
            java.lang.StringBuffer buffer = new java.lang.StringBuffer();
            for (int i = 0; i < _count; i++)
            {
                buffer.append(java.lang.Integer.toString(items[i] & mask));
                // Values are separated by a space; for example 1 and 2 give "1 2" once the
                // trailing space is dropped.
                buffer.append(' ');
            }
            // Drops the trailing separator; the earlier return for _count 0 keeps this from going
            // negative.
            buffer.setLength(buffer.length() - 1);
            return buffer.ToString();
        }

        public override string toDcmString()
        {
            if (_count == 0)
            {
                return "";
            }
            java.lang.StringBuffer buffer = new java.lang.StringBuffer();
            for (int i = 0; i < _count; i++)
            {
                buffer.append(java.lang.Integer.toString(items[i] & mask));
                // Values are joined with a backslash; for example, 1 and 2 give "1\2".
                buffer.append('\\');
            }
            // Removes the final backslash; the early return keeps this from running on an empty
            // buffer.
            buffer.setLength(buffer.length() - 1);
            return buffer.ToString();
        }

        public override DataAttribute wrap(object o)
        {
            return wrap((short[])o);
        }

        public override DataAttribute wrap(object o, int count)
        {
            return wrap((short[])o, count);
        }

        public ShortAttribute wrap(short[] value)
        {
            return wrap(value, (value == null ? 0 : value.Length));
        }

        public ShortAttribute wrap(short[] value, int count)
        {
            if (value == null)
            {
                setDBNull(true);
            }
            else
            {
                // count must fit both the given array and maxOccurs.
                if (count < 0 || count > value.Length || count > maxOccurs())
                {
                    throw new java.lang.IndexOutOfBoundsException();
                }
                // The caller's array is adopted without copying, and unlike the sequence version,
                // no listeners are notified of the change.
                items = value;
                // Slots from count to the end of the adopted array keep whatever they held and
                // become spare capacity.
                _count = count;
                dbNull = false;
            }
            raiseChangedEvent();
            return this;
        }
        #endregion
    } // class ShortAttribute
} // namespace lornevia.data.model
