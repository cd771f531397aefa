/*
 * Stores an ordered, growable array of DataSet items as an attribute value. The _count field
 * tracks how many leading slots are live, and the backing array may be longer. Placing an item in
 * a slot or taking one out usually goes through invoke, revoke or commute. These notify weakly
 * held AttributeChangeListener sinks and move the current update depth onto or off the item.
 * Single-item writes go through set(int, DataSet), which also clears dbNull and raises the changed
 * event. The copy constructor shares item references, while copy() duplicates each item.
 */
namespace lornevia.data.model
{
    using System;
    using com.ms.vjsharp.lang;

    public sealed class SequenceAttribute : DataAttribute
    {
        /// <summary>
        /// Shared zero-length array used for empty sequences, so items is not left null by the
        /// constructors or alloc.
        /// </summary>
        private static readonly DataSet[] empty = new DataSet[0];
        /// <summary>
        /// Backing storage. Only the first _count entries are live, and its length is what
        /// capacity() reports.
        /// </summary>
        private DataSet[] items;

        #region Constructors
        public SequenceAttribute(EntityDefinition definition) : base(definition)
        {
            items = empty;
        }

        /// <summary>
        /// Copies item references, not the data sets themselves. The new array is sized to _count,
        /// so spare capacity is dropped: a source with capacity 8 and 3 items gives a copy with
        /// capacity 3.
        /// </summary>
        public SequenceAttribute(SequenceAttribute source) : base(source)
        {
            items = empty;
            dbNull = source.dbNull;
            _count = source._count;
            if (_count > 0)
            {
                items = new DataSet[_count];
                java.lang.System.arraycopy(source.items, 0, items, 0, _count);
            }
        }
        #endregion


        #region Public Methods
        [com.ms.vjsharp.cor.JavaFlags(4)]
        public override bool compatible(AttributeDefinition definition)
        {
            if (definition == null)
            {
                return false;
            }
            // Accepts a definition only when bit 512 of its type code is set, which is the same
            // value typeCode() returns for this class.
            return (definition.getTypeCode() & 512) != 0;
        }

        /// <summary>
        /// Replaces the storage without notifying listeners, and every slot reads null until it is
        /// filled. set(object) revokes the existing items before calling this.
        /// </summary>
        [com.ms.vjsharp.cor.JavaFlags(4)]
        public override void alloc(int size)
        {
            if (size > 0)
            {
                items = new DataSet[size];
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
            // Refuses to shrink below the live count, because copying _count entries would not fit
            // the new array.
            if (size < _count)
            {
                throw new java.lang.IllegalArgumentException();
            }
            // The same length keeps the array. Otherwise the live entries move to a fresh array:
            // count 2, capacity 4 and size 10 give a 10-slot array with the two items at 0 and 1.
            if (size != items.Length)
            {
                DataSet[] resized = new DataSet[size];
                java.lang.System.arraycopy(items, 0, resized, 0, _count);
                items = resized;
            }
        }

        /// <summary>
        /// Nulls the half-open range [fromIndex, toIndex) without telling listeners and without
        /// changing _count.
        /// </summary>
        [com.ms.vjsharp.cor.JavaFlags(4)]
        public override void wipe(int fromIndex, int toIndex)
        {
            java.util.Arrays.fill(items, fromIndex, toIndex, null);
        }

        /// <summary>
        /// Same as the other wipe but on an array the caller supplies, which must be a DataSet[].
        /// </summary>
        [com.ms.vjsharp.cor.JavaFlags(4)]
        public override void wipe(object array, int fromIndex, int toIndex)
        {
            java.util.Arrays.fill((DataSet[])array, fromIndex, toIndex, null);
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

        /// <summary>
        /// The backing array is reachable through inner(); this accessor always throws.
        /// </summary>
        public override object getInnerArray()
        {
            throw new java.lang.UnsupportedOperationException();
        }

        public override void set(object val)
        {
            // A null value marks the attribute as DB null, which revokes the live items through
            // the setDBNull override below.
            if (val == null)
            {
                setDBNull(true);
            }
            else if (val is DataSet)
            {
                // A single data set replaces the whole sequence. The existing items are revoked
                // before alloc(0) drops them, so listeners see each removal before the new add.
                if (_count > 0)
                {
                    revoke(0, _count - 1);
                }
                alloc(0);
                add(val);
            }
            else
            {
                // Any other value must be a DataSet[]. Its length is checked against maxOccurs
                // before anything is revoked, so an oversized array leaves the sequence untouched.
                DataSet[] values = (DataSet[])val;
                if (values.Length > maxOccurs())
                {
                    throw new java.lang.IndexOutOfBoundsException();
                }
                if (_count > 0)
                {
                    revoke(0, _count - 1);
                }
                alloc(0);
                add(values);
            }
        }

        public override object getAt(int i)
        {
            return get(i);
        }

        public override void setAt(int i, object value)
        {
            set(i, (DataSet)value);
        }

        public DataSet get(int i)
        {
            // Only the upper bound is checked against _count; a negative index is left to the
            // runtime's array bounds check.
            if (i >= _count)
            {
                throw new java.lang.IndexOutOfBoundsException();
            }
            return items[i];
        }

        public void set(int i, DataSet value)
        {
            // commute must read items[i] before the slot is overwritten, so listeners and update
            // depth move from the old item to the new one. dbNull is then cleared and a change
            // event raised.
            assertSetIndex(i);
            commute(items[i], value);
            items[i] = value;
            dbNull = false;
            raiseChangedEvent();
        }

        public override void add(object val)
        {
            if (val is DataSet || val == null)
            {
                // A single data set or null grows the sequence by one, but only while the count is
                // below maxOccurs.
                if (_count == maxOccurs())
                {
                    throw new java.lang.IndexOutOfBoundsException();
                }
                ensureCapacity(_count + 1);
                // The new slot is nulled first so a stale reference left in spare capacity is
                // never passed to listeners or endUpdate as the replaced item. _count grows before
                // set so the new index is already live.
                items[_count] = null;
                int index = _count;
                _count = index + 1;
                set(index, (DataSet)val);
            }
            else
            {
                // A non-DataSet value must be an array. It is copied in bulk, and invoke then
                // announces each non-null element.
                DataSet[] values = (DataSet[])val;
                if (values.Length > 0)
                {
                    int newCount = _count + values.Length;
                    // Nothing is copied when the total would exceed maxOccurs. With count 2, three
                    // values and maxOccurs 4, newCount is 5 and the call throws.
                    if (newCount > maxOccurs())
                    {
                        throw new java.lang.IndexOutOfBoundsException();
                    }
                    ensureCapacity(newCount);
                    java.lang.System.arraycopy(values, 0, items, _count, values.Length);
                    invoke(values);
                    _count = newCount;
                }
                // An empty array still clears dbNull and raises a change event.
                dbNull = false;
                raiseChangedEvent();
            }
        }


        public override void insert(int index, object val)
        {
            if (val is DataSet)
            {
                // A single item opens a slot at index by shifting the tail right, then fills it
                // through set.
                int newCount = _count + 1;
                if (newCount > maxOccurs())
                {
                    throw new java.lang.IndexOutOfBoundsException();
                }
                ensureCapacity(newCount);
                // With [A,B,C] and index 1, B and C move to slots 2 and 3, giving [A,B,B,C] before
                // the next steps.
                java.lang.System.arraycopy(items, index, items, index + 1, _count - index);
                _count = newCount;
                dbNull = false;
                // After the shift the slot still holds its old item, B in that example. Nulling it
                // keeps commute from reporting B as removed and ending its update while B stays in
                // the sequence.
                items[index] = null;
                set(index, (DataSet)val);
            }
            else
            {
                // A null value is not a DataSet, so it lands here and throws; arrays go to the
                // three-argument insert.
                DataSet[] values = (DataSet[])val;
                if (values == null)
                {
                    throw new java.lang.IllegalArgumentException();
                }
                insert(index, values, values.Length);
            }
        }

        public override int typeCode()
        {
            return 512;
        }

        /// <summary>
        /// Shallow clone through the copy constructor: it gets a new array that holds the same
        /// DataSet references.
        /// </summary>
        public override object MemberwiseClone()
        {
            return new SequenceAttribute(this);
        }

        /// <summary>
        /// Deep copy: each non-null item is duplicated with its own copy() and nulls are kept.
        /// Items are added one by one, so the new attribute's listeners are notified.
        /// </summary>
        public override DataEntity copy()
        {
            SequenceAttribute result = new SequenceAttribute((AttributeDefinition)(object)((DataEntity)this).definition);
            result.ensureCapacity(size());
            for (int i = 0; i < size(); i++)
            {
                DataSet item = get(i);
                DataEntity itemCopy;
                if (item != null)
                {
                    itemCopy = item.copy();
                }
                else
                {
                    itemCopy = null;
                }
                result.add(itemCopy);
            }
            return result;
        }

        public override int compareTo(object value)
        {
            // Here int.MaxValue from the base means undecided and lets this class compare. When
            // returned from this method, it means the sequences are not comparable.
            int result = base.compareTo(value);
            if (result != int.MaxValue)
            {
                return result;
            }
            SequenceAttribute other = (SequenceAttribute)value;
            int common = _count;
            if (common > other._count)
            {
                common = other._count;
            }
            // Items are compared by reference over the shorter length, and any different reference
            // returns int.MaxValue.
            for (int i = 0; i < common; i++)
            {
                if ((object)items[i] != (object)other.items[i])
                {
                    return int.MaxValue;
                }
            }
            // When all shared items match, the shorter sequence sorts first: lengths 2 and 3 give
            // -1, 3 and 3 give 0, and 3 and 2 give 1.
            if (_count < other._count)
            {
                return -1;
            }
            return _count == other._count ? 0 : 1;
        }

        public override string toXmlString()
        {
            return "";
        }

        public override string toDcmString()
        {
            return "";
        }

        /// <summary>
        /// Announces newly placed items. For each non-null element, every live listener sink
        /// receives added. During an active update, the item joins it at the same depth through
        /// beginUpdate.
        /// </summary>
        [com.ms.vjsharp.cor.JavaFlags(4)]
        public override void invoke(object @object)
        {
            DataSet[] added = (DataSet[])@object;
            if (added == null || added.Length == 0)
            {
                return;
            }
            int depth = updateDepth();
            for (int i = 0; i < added.Length; i++)
            {
                if (added[i] == null)
                {
                    continue;
                }
                java.lang.@ref.WeakReference[] sinks = sinkCache();
                // The sink cache is scanned up to its first null slot. Collected weak references
                // and sinks that are not AttributeChangeListener are skipped.
                for (int j = 0; j < sinks.Length && (object)sinks[j] != null; j++)
                {
                    object sink = sinks[j].get();
                    if (sink is DataSet.AttributeChangeListener)
                    {
                        ((DataSet.AttributeChangeListener)sink).added(this, added[i]);
                    }
                }
                if (depth != 0)
                {
                    added[i].beginUpdate(depth);
                }
            }
        }

        [com.ms.vjsharp.cor.JavaFlags(4)]
        public override void revoke(int fromIndex, int toIndex)
        {
            int depth = updateDepth();
            for (int i = fromIndex; i <= toIndex; i++)
            {
                if (items[i] == null)
                {
                    continue;
                }
                java.lang.@ref.WeakReference[] sinks = sinkCache();
                for (int j = 0; j < sinks.Length && (object)sinks[j] != null; j++)
                {
                    object sink = sinks[j].get();
                    if (sink is DataSet.AttributeChangeListener)
                    {
                        ((DataSet.AttributeChangeListener)sink).removed(this, items[i]);
                    }
                }
                if (depth != 0)
                {
                    items[i].endUpdate(depth);
                }
            }
        }

        private void commute(DataSet previous, DataSet current)
        {
            // Replacing an item with itself does nothing. Otherwise each listener receives removed
            // for the old item, then added for the new one, and either may be null.
            if ((object)previous == (object)current)
            {
                return;
            }
            java.lang.@ref.WeakReference[] sinks = sinkCache();
            for (int i = 0; i < sinks.Length && (object)sinks[i] != null; i++)
            {
                object sink = sinks[i].get();
                if (sink is DataSet.AttributeChangeListener)
                {
                    ((DataSet.AttributeChangeListener)sink).removed(this, previous);
                    ((DataSet.AttributeChangeListener)sink).added(this, current);
                }
            }
            // Update depth moves from the old item to the new one only while an update is active,
            // and a null side is skipped.
            int depth = updateDepth();
            if (depth == 0)
            {
                return;
            }
            if (previous != null)
            {
                previous.endUpdate(depth);
            }
            if (current != null)
            {
                current.beginUpdate(depth);
            }
        }

        [com.ms.vjsharp.cor.JavaFlags(0)]
        public void beginUpdate(int cnt)
        {
            if (cnt == 0)
            {
                return;
            }
            for (int i = 0; i < items.Length; i++)
            {
                DataSet item = items[i];
                if (item != null)
                {
                    item.beginUpdate(cnt);
                }
            }
        }

        [com.ms.vjsharp.cor.JavaFlags(0)]
        public void endUpdateStart(int cnt)
        {
            if (cnt == 0)
            {
                return;
            }
            for (int i = 0; i < items.Length; i++)
            {
                DataSet item = items[i];
                if (item != null)
                {
                    item.endUpdateStart(cnt);
                }
            }
        }

        [com.ms.vjsharp.cor.JavaFlags(0)]
        public void endUpdateFinish(int cnt)
        {
            if (cnt == 0)
            {
                return;
            }
            for (int i = 0; i < items.Length; i++)
            {
                DataSet item = items[i];
                if (item != null)
                {
                    item.endUpdateFinish(cnt);
                }
            }
        }

        public override object traverse(DataEntity.TraverseHandler handler, object relay, java.util.List path)
        {
            // The base gets the first chance, and a non-null result from it ends the walk before
            // this attribute is pushed on path.
            object result = base.traverse(handler, relay, path);
            if (result != null)
            {
                return result;
            }
            if ((object)path != null)
            {
                path.add(this);
            }
            java.util.Iterator iter = this.iterator();
            while (iter.hasNext())
            {
                DataSet item = (DataSet)iter.next();
                if (item == null)
                {
                    // A null item is still reported to the handler, with a null entity.
                    result = handler.handle(null, relay, path);
                }
                else
                {
                    result = item.traverse(handler, relay, path);
                }
                // Backtrack stops visiting the remaining items but still pops path and returns
                // Backtrack. Any other non-null result returns at once and leaves this attribute
                // on path.
                if (result == DataEntity.Backtrack)
                {
                    break;
                }
                if (result != null)
                {
                    return result;
                }
            }
            if ((object)path != null)
            {
                path.remove(path.size() - 1);
            }
            return result;
        }

        public override DataAttribute wrap(object o)
        {
            return wrap((DataSet[])o);
        }

        public override DataAttribute wrap(object o, int count)
        {
            return wrap((DataSet[])o, count);
        }

        public SequenceAttribute wrap(DataSet[] value)
        {
            // A null array counts as zero items but is still passed on, so wrap(null) marks the
            // attribute DB null.
            return wrap(value, (value == null) ? 0 : value.Length);
        }

        /// <summary>
        /// Adopts the caller's array as backing storage without copying it, so the caller and this
        /// attribute share one array afterwards.
        /// </summary>
        public SequenceAttribute wrap(DataSet[] value, int count)
        {
            if (value == null)
            {
                setDBNull(true);
            }
            else
            {
                // count may be smaller than value.Length. The tail past count is nulled, so length
                // 5 with count 3 clears slots 3 and 4.
                if (count < 0 || count > value.Length || count > maxOccurs())
                {
                    throw new java.lang.IndexOutOfBoundsException();
                }
                remove(0, _count);
                items = value;
                _count = count;
                java.util.Arrays.fill(items, count, value.Length, null);
                // invoke receives the whole array, but the slots past count were just nulled, so
                // only live items are announced.
                invoke(items);
                dbNull = false;
            }
            // Raised on both branches, including the DB-null case.
            raiseChangedEvent();
            return this;
        }

        public override void setDBNull(bool value)
        {
            // Becoming DB null revokes the live items so listeners and update depth are released.
            // This override leaves items and _count as they are, and clearing the flag revokes
            // nothing.
            if (value && _count > 0)
            {
                revoke(0, _count - 1);
            }
            base.setDBNull(value);
        }
        #endregion
    } // class SequenceAttribute
} // namespace lornevia.data.model
