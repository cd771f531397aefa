/*
 * Provides the shared bookkeeping for an attribute whose values sit in an array that subclasses
 * own and expose through inner(), sizing it with alloc, realloc and wipe. The base keeps the used
 * length in _count, the no-value state in dbNull and the tag read from the AttributeDefinition,
 * and bounds all growth by maxOccurs(). insert and both remove overloads follow one path: check
 * bounds, make room through ensureCapacity, move elements with System.arraycopy on inner(), call
 * the invoke or revoke hook, then raiseChangedEvent. Listeners are held weakly by a
 * WeakEventMulticaster and read through a snapshot array that addListener and removeListener
 * discard.
 */
namespace lornevia.data.model
{
    [com.ms.vjsharp.cor.JavaInterfaces("1;java/lang/Comparable;")]
    public abstract class DataAttribute : DataEntity, java.lang.Comparable
    {
        /// <summary>
        /// True while the attribute holds no value; both constructors start with it set, and
        /// assertSetIndex and insert clear it once a slot is filled.
        /// </summary>
        [com.ms.vjsharp.cor.JavaFlags(4)]
        public bool dbNull;
        /// <summary>
        /// Number of used slots at the front of inner(); capacity() may be larger, and slots past
        /// _count are cleared with wipe after removals.
        /// </summary>
        [com.ms.vjsharp.cor.JavaFlags(4)]
        public int _count;
        private readonly int _tag;
        /// <summary>
        /// Holds ChangeListener instances through weak references, so registering here does not
        /// keep a listener alive.
        /// </summary>
        private lornevia.util.WeakEventMulticaster multicaster;
        /// <summary>
        /// Built lazily by sinkCache() and set back to null by addListener and removeListener, so
        /// the next event rebuilds it.
        /// </summary>
        private java.lang.@ref.WeakReference[] _sinkCache;
        [com.ms.vjsharp.cor.JavaFlags(1028)]
        public abstract bool compatible(AttributeDefinition definition);
        public abstract override object MemberwiseClone();
        [com.ms.vjsharp.cor.JavaFlags(1028)]
        public abstract int capacity();
        [com.ms.vjsharp.cor.JavaFlags(1028)]
        public abstract void realloc(int size);
        [com.ms.vjsharp.cor.JavaFlags(1028)]
        public abstract void alloc(int size);
        [com.ms.vjsharp.cor.JavaFlags(1028)]
        public abstract void wipe(int fromIndex, int toIndex);
        [com.ms.vjsharp.cor.JavaFlags(1028)]
        public abstract void wipe(object array, int fromIndex, int toIndex);
        public abstract int typeCode();
        [com.ms.vjsharp.cor.JavaFlags(1028)]
        public abstract object inner();
        public abstract void set(object value);
        public abstract void setAt(int index, object value);
        public abstract object getAt(int index);
        public abstract void add(object value);
        public abstract void insert(int index, object value);
        public abstract override string toXmlString();
        public abstract string toDcmString();
        public abstract DataAttribute wrap(object o);
        public abstract DataAttribute wrap(object o, int count);
        /// <summary>
        /// Reads the tag from the definition, then asks the subclass whether it accepts that
        /// definition; a definition that is not an AttributeDefinition fails the cast, and an
        /// incompatible one throws IllegalArgumentException.
        /// </summary>
        [com.ms.vjsharp.cor.JavaFlags(4)]
        public DataAttribute(EntityDefinition definition)
            : base(definition)
        {
            dbNull = true;
            _count = 0;
            multicaster = new lornevia.util.WeakEventMulticaster();
            _tag = ((AttributeDefinition)definition).getTag();
            if (!compatible((AttributeDefinition)definition))
            {
                throw new java.lang.IllegalArgumentException("Incompatible attribute definition");
            }
        }

        /// <summary>
        /// Copies only the count and the null state from source, and does not call compatible();
        /// the multicaster is new, so listeners on source are not carried over, and no elements are
        /// copied here.
        /// </summary>
        [com.ms.vjsharp.cor.JavaFlags(4)]
        public DataAttribute(DataAttribute source)
            : base(((DataEntity)source).definition)
        {
            dbNull = true;
            _count = 0;
            multicaster = new lornevia.util.WeakEventMulticaster();
            _tag = ((AttributeDefinition)base.definition).getTag();
            dbNull = source.dbNull;
            _count = source._count;
        }

        public override DataEntity copy()
        {
            return (DataEntity)MemberwiseClone();
        }

        [com.ms.vjsharp.cor.JavaFlags(17)]
        public AttributeDefinition definition()
        {
            return (AttributeDefinition)entityDefinition();
        }

        [com.ms.vjsharp.cor.JavaFlags(17)]
        public int tag()
        {
            return _tag;
        }

        [com.ms.vjsharp.cor.JavaFlags(17)]
        public int minOccurs()
        {
            return ((AttributeDefinition)base.definition).getMinOccurs();
        }

        [com.ms.vjsharp.cor.JavaFlags(17)]
        public int maxOccurs()
        {
            return ((AttributeDefinition)base.definition).getMaxOccurs();
        }

        [com.ms.vjsharp.cor.JavaFlags(17)]
        public lornevia.data.dicom.ValueRepresentation valueRepresentation()
        {
            return ((AttributeDefinition)base.definition).getValueRepresentation();
        }

        [com.ms.vjsharp.cor.JavaFlags(17)]
        public bool isDBNull()
        {
            return dbNull;
        }

        /// <summary>
        /// Any real change, in either direction, empties the attribute: _count drops to zero and
        /// alloc(0) resets storage before listeners are told. Passing the current value does
        /// nothing and raises no event.
        /// </summary>
        public virtual void setDBNull(bool value)
        {
            if (dbNull == value)
            {
                return;
            }
            dbNull = value;
            _count = 0;
            alloc(0);
            raiseChangedEvent();
        }

        [com.ms.vjsharp.cor.JavaFlags(17)]
        public int size()
        {
            return _count;
        }

        public int Count
        {
            [com.ms.vjsharp.cor.JavaFlags(20)]
            get
            {
                return size();
            }
        }

        public virtual object getInnerArray()
        {
            return inner();
        }

        /// <summary>
        /// Builds a fresh array of inner()'s element type with exactly _count slots, so capacity 8
        /// holding 3 values gives a length-3 array; the copy is skipped when empty.
        /// </summary>
        [com.ms.vjsharp.cor.JavaFlags(17)]
        public object toArray()
        {
            object result = java.lang.reflect.Array.newInstance(com.ms.vjsharp.lang.ObjectImpl.getClass(inner()).getComponentType(), _count);
            if (_count > 0)
            {
                java.lang.System.arraycopy(inner(), 0, result, 0, _count);
            }
            return result;
        }

        /// <summary>
        /// Reuses the caller's array when it has room, otherwise allocates one of its element type
        /// sized to _count. Slots after the copied values are cleared by wipe: a length-5 array
        /// with 3 values gets slots 3 and 4 wiped.
        /// </summary>
        public virtual object toArray(object array)
        {
            if (java.lang.reflect.Array.getLength(array) < _count)
            {
                array = java.lang.reflect.Array.newInstance(com.ms.vjsharp.lang.ObjectImpl.getClass(array).getComponentType(), _count);
            }
            java.lang.System.arraycopy(inner(), 0, array, 0, _count);
            wipe(array, _count, java.lang.reflect.Array.getLength(array));
            return array;
        }

        [System.Runtime.CompilerServices.IndexerName("at")]
        public virtual object this[int index]
        {
            [com.ms.vjsharp.cor.JavaFlags(4)]
            get
            {
                return getAt(index);
            }
            [com.ms.vjsharp.cor.JavaFlags(4)]
            set
            {
                setAt(index, value);
            }
        }

        /// <summary>
        /// Lets a write land on a used slot or append exactly one slot at the end. With _count 2
        /// and maxOccurs 5, index 1 returns unchanged, index 2 grows capacity to at least 3 and
        /// sets _count to 3, and index 3 throws IndexOutOfBoundsException.
        /// </summary>
        [com.ms.vjsharp.cor.JavaFlags(4)]
        public virtual void assertSetIndex(int index)
        {
            if (index < _count)
            {
                return;
            }
            if (index == _count && _count < maxOccurs())
            {
                ensureCapacity(index + 1);
                if (index >= _count)
                {
                    _count = index + 1;
                }
                dbNull = false;
                return;
            }
            throw new java.lang.IndexOutOfBoundsException();
        }

        public virtual java.lang.Class elementType()
        {
            return com.ms.vjsharp.lang.ObjectImpl.getClass(inner()).getComponentType();
        }

        /// <summary>
        /// Compares with value.Equals on each getAt result in order, so equality follows the
        /// element type, while a null value matches the first null slot; -1 means no match,
        /// including when empty.
        /// </summary>
        public virtual int indexOf(object value)
        {
            int length = size();
            if (value == null)
            {
                for (int i = 0; i < length; i++)
                {
                    if (getAt(i) == null)
                    {
                        return i;
                    }
                }
            }
            else
            {
                for (int i = 0; i < length; i++)
                {
                    if (value.Equals(getAt(i)))
                    {
                        return i;
                    }
                }
            }
            return -1;
        }

        public virtual int lastIndexOf(object value)
        {
            if (value == null)
            {
                for (int i = size() - 1; i >= 0; i--)
                {
                    if (getAt(i) == null)
                    {
                        return i;
                    }
                }
            }
            else
            {
                for (int i = size() - 1; i >= 0; i--)
                {
                    if (value.Equals(getAt(i)))
                    {
                        return i;
                    }
                }
            }
            return -1;
        }

        public override bool contains(object value)
        {
            return indexOf(value) >= 0;
        }

        /// <summary>
        /// Inserts the first length elements of the array value at index, shifting later elements
        /// right. A null array throws before anything changes, length 0 returns without an event,
        /// and a total above maxOccurs() throws IndexOutOfBoundsException with no change.
        /// </summary>
        [com.ms.vjsharp.cor.JavaFlags(4)]
        public virtual void insert(int index, object value, int length)
        {
            if (value == null)
            {
                throw new java.lang.IllegalArgumentException();
            }
            if (length == 0)
            {
                return;
            }
            int newCount = _count + length;
            if (newCount > maxOccurs())
            {
                throw new java.lang.IndexOutOfBoundsException();
            }
            ensureCapacity(newCount);
            // System.arraycopy handles overlapping ranges of one array as if through a temporary
            // copy, so the tail moves right intact; an index above _count gives a negative length
            // and arraycopy throws.
            java.lang.System.arraycopy(inner(), index, inner(), index + length, _count - index);
            _count = newCount;
            dbNull = false;
            java.lang.System.arraycopy(value, 0, inner(), index, length);
            invoke(value);
            raiseChangedEvent();
        }

        /// <summary>
        /// revoke runs while the element is still in place; then the tail shifts left and the freed
        /// last slot is wiped.
        /// </summary>
        public virtual void remove(int index)
        {
            if (index < 0 || index >= _count)
            {
                throw new java.lang.IndexOutOfBoundsException();
            }
            revoke(index, index);
            _count = _count - 1;
            java.lang.System.arraycopy(inner(), index + 1, inner(), index, _count - index);
            wipe(_count, _count + 1);
            raiseChangedEvent();
        }

        /// <summary>
        /// Removes the half-open range fromIndex to toIndex. An empty range returns before any
        /// bounds check; otherwise fromIndex must be a used slot and toIndex at most _count.
        /// </summary>
        public virtual void remove(int fromIndex, int toIndex)
        {
            if (fromIndex == toIndex)
            {
                return;
            }
            if (fromIndex > toIndex)
            {
                throw new java.lang.IllegalArgumentException();
            }
            if (fromIndex < 0 || fromIndex >= _count)
            {
                throw new java.lang.IndexOutOfBoundsException();
            }
            if (toIndex < 0 || toIndex > _count)
            {
                throw new java.lang.IndexOutOfBoundsException();
            }
            int removed = toIndex - fromIndex;
            revoke(fromIndex, toIndex - 1);
            _count = _count - removed;
            // Example: with _count 5, removing 1 to 3 calls revoke(1, 2), leaves _count 3 and
            // copies 2 elements from slot 3 to slot 1.
            java.lang.System.arraycopy(inner(), toIndex, inner(), fromIndex, _count - fromIndex);
            // Clears everything from the new end up to capacity, not only the vacated slots.
            wipe(_count, capacity());
            raiseChangedEvent();
        }

        /// <summary>
        /// Empty hook called by insert with the whole source array after the values are stored.
        /// </summary>
        [com.ms.vjsharp.cor.JavaFlags(4)]
        public virtual void invoke(object @object)
        {
        }

        /// <summary>
        /// Empty hook called by both remove overloads with an inclusive index range, before any
        /// element moves.
        /// </summary>
        [com.ms.vjsharp.cor.JavaFlags(4)]
        public virtual void revoke(int fromIndex, int toIndex)
        {
        }

        public override object traverse(DataEntity.TraverseHandler handler, object relay, java.util.List path)
        {
            return handler.handle(this, relay, path);
        }

        /// <summary>
        /// Grows storage to hold at least limit values, never beyond maxOccurs(). The new size is
        /// capacity * 3 / 2 + 1, raised to limit if smaller and cut to maxOccurs() if larger:
        /// capacity 4, limit 5, max 10 gives 7; capacity 0, limit 1 gives 1.
        /// </summary>
        public virtual void ensureCapacity(int limit)
        {
            if (limit <= capacity())
            {
                return;
            }
            int max = maxOccurs();
            // insert and assertSetIndex check maxOccurs() before calling, so this early return
            // never leaves them short of room.
            if (capacity() == max)
            {
                return;
            }
            int newCapacity = capacity() * 3 / 2 + 1;
            if (newCapacity < limit)
            {
                newCapacity = limit;
            }
            if (newCapacity > max)
            {
                newCapacity = max;
            }
            realloc(newCapacity);
        }

        public virtual void trimToSize()
        {
            if (_count == capacity())
            {
                return;
            }
            realloc(_count);
        }

        /// <summary>
        /// Requires a DataAttribute with the same tag, then defers to compareTo. The base compareTo
        /// returns 0 only for the same object or two attributes both in the null state, so two
        /// attributes holding values are equal only if a subclass compareTo returns 0.
        /// </summary>
        public override bool Equals(object value)
        {
            if ((object)this == value)
            {
                return true;
            }
            if (!(value is DataAttribute))
            {
                return false;
            }
            DataAttribute other = (DataAttribute)value;
            if (tag() != other.tag())
            {
                return false;
            }
            return compareTo(value) == 0;
        }

        /// <summary>
        /// Orders attributes of one tag: a null argument sorts below this, and an attribute in the
        /// null state sorts below one holding values. An argument that is not a DataAttribute fails
        /// the cast, and a different tag throws ClassCastException.
        /// </summary>
        public virtual int compareTo(object value)
        {
            if (value == (object)this)
            {
                return 0;
            }
            if (value == null)
            {
                return 1;
            }
            DataAttribute other = (DataAttribute)value;
            if (tag() != other.tag())
            {
                throw new java.lang.ClassCastException("Attributes must have the same tags.");
            }
            if (dbNull || other.dbNull)
            {
                if (!dbNull)
                {
                    return 1;
                }
                if (!other.dbNull)
                {
                    return -1;
                }
                return 0;
            }
            // Both hold values: the base has no value ordering and returns int.MaxValue, which is
            // never 0.
            return int.MaxValue;
        }

        public override System.Collections.IEnumerator GetEnumerator()
        {
            return new lornevia.util.Enumerator(iterator());
        }

        public override java.util.Iterator iterator()
        {
            return new DataAttribute.MemberIterator(this);
        }

        /// <summary>
        /// The snapshot is reused until the listener set changes, so raiseChangedEvent does not
        /// query the multicaster on every event.
        /// </summary>
        [com.ms.vjsharp.cor.JavaFlags(4)]
        public virtual java.lang.@ref.WeakReference[] sinkCache()
        {
            if (_sinkCache == null)
            {
                _sinkCache = multicaster.references();
            }
            return _sinkCache;
        }

        [com.ms.vjsharp.cor.JavaFlags(17)]
        public void addListener(DataAttribute.ChangeListener listener)
        {
            multicaster.add(listener);
            _sinkCache = null;
        }

        [com.ms.vjsharp.cor.JavaFlags(17)]
        public void removeListener(DataAttribute.ChangeListener listener)
        {
            multicaster.remove(listener);
            _sinkCache = null;
        }

        /// <summary>
        /// Notifies each live listener with this attribute, then raises the inherited
        /// property-changed event with a null argument. The loop works on the local snapshot, so a
        /// listener added during notification is not called in this pass, and it stops at the first
        /// null slot.
        /// </summary>
        [com.ms.vjsharp.cor.JavaFlags(17)]
        public void raiseChangedEvent()
        {
            java.lang.@ref.WeakReference[] sinks = sinkCache();
            // Listeners that have been collected return null from get() and are skipped.
            for (int i = 0; i < sinks.Length && sinks[i] != null; i++)
            {
                DataAttribute.ChangeListener listener = (DataAttribute.ChangeListener)sinks[i].get();
                if (listener != null)
                {
                    listener.occurred(this);
                }
            }
            raisePropertyChangedEvent(null);
        }

        /// <summary>
        /// Sums updateDepth() over the hosts of listeners that are DataSet.AttributeChangeListener;
        /// other listeners add nothing, and having no such listener gives 0. It reads the
        /// multicaster directly, not the snapshot.
        /// </summary>
        [com.ms.vjsharp.cor.JavaFlags(4)]
        public virtual int updateDepth()
        {
            int depth = 0;
            java.util.EventListener[] listeners = multicaster.invocations();
            for (int i = 0; i < listeners.Length && listeners[i] != null; i++)
            {
                if (listeners[i] is DataSet.AttributeChangeListener)
                {
                    depth += ((DataSet.AttributeChangeListener)listeners[i]).host().updateDepth();
                }
            }
            return depth;
        }

        public override string ToString()
        {
            return toDcmString();
        }

        [com.ms.vjsharp.cor.JavaInterface]
        [com.ms.vjsharp.cor.JavaFlags(1545)]
        public interface Accessor
        {
            [System.Runtime.CompilerServices.IndexerName("at")]
            DataAttribute this[int tag]
            {
                get;
            }

            [System.Runtime.CompilerServices.IndexerName("at")]
            DataAttribute this[string qname]
            {
                get;
            }
        }

        [com.ms.vjsharp.cor.JavaInterfaces("1;java/util/EventListener;")]
        [com.ms.vjsharp.cor.JavaInterface]
        [com.ms.vjsharp.cor.JavaFlags(1545)]
        public interface ChangeListener : java.util.EventListener
        {
            void occurred(DataAttribute sender);
        }

        /// <summary>
        /// Adapts the owner to IteratorBase: bounds come from the live _count, and removal through
        /// the iterator goes through remove(int), so revoke and the change event still fire.
        /// </summary>
        [com.ms.vjsharp.cor.JavaFlags(34)]
        [com.ms.vjsharp.cor.InnerAttribute]
        private class MemberIterator : lornevia.util.IteratorBase
        {
            private DataAttribute owner;
            [com.ms.vjsharp.cor.JavaFlags(4)]
            public override object outerGet(int i)
            {
                if (i >= owner._count)
                {
                    throw new java.lang.IndexOutOfBoundsException();
                }
                return owner.getAt(i);
            }

            [com.ms.vjsharp.cor.JavaFlags(4)]
            public override int outerSize()
            {
                return owner._count;
            }

            [com.ms.vjsharp.cor.JavaFlags(4)]
            public override void outerRemove(int i)
            {
                owner.remove(i);
            }

            [com.ms.vjsharp.cor.JavaFlags(2)]
            public MemberIterator(DataAttribute owner)
            {
                this.owner = owner;
            }
        }
    }
}
