// Stand-in for the J# runtime (vjslib): java.util.Collections: stable sort, binary search, the empty collections and
// the unmodifiable and synchronized views.
namespace java.util
{
    public sealed class Collections
    {
        public static readonly List EMPTY_LIST = new EmptyList();
        public static readonly Set EMPTY_SET = new UnmodifiableSet(new HashSet(0));

        private Collections()
        {
        }

        public static void sort(List list)
        {
            sort(list, null);
        }

        /// <summary>A stable sort (a merge sort of the list's array, written back through its list iterator).</summary>
        public static void sort(List list, Comparator c)
        {
            object[] a = list.toArray();
            Arrays.mergeSort(a, 0, a.Length, c);
            ListIterator i = list.listIterator();
            for (int j = 0; j < a.Length; j++)
            {
                i.next();
                i.set(a[j]);
            }
        }

        public static int binarySearch(List list, object key)
        {
            return binarySearch(list, key, null);
        }

        /// <summary>The key's index, or -(insertion point) - 1 when the sorted list doesn't hold it.</summary>
        public static int binarySearch(List list, object key, Comparator c)
        {
            int low = 0;
            int high = list.size() - 1;
            while (low <= high)
            {
                int mid = (low + high) >> 1;
                int cmp = JavaObjects.compare(c, list.get(mid), key);
                if (cmp < 0)
                {
                    low = mid + 1;
                }
                else if (cmp > 0)
                {
                    high = mid - 1;
                }
                else
                {
                    return mid;
                }
            }
            return -(low + 1);
        }

        public static Collection unmodifiableCollection(Collection c)
        {
            return new UnmodifiableCollection(c);
        }

        public static Set unmodifiableSet(Set s)
        {
            return new UnmodifiableSet(s);
        }

        public static List unmodifiableList(List list)
        {
            return new UnmodifiableList(list);
        }

        public static Map unmodifiableMap(Map m)
        {
            return new UnmodifiableMap(m);
        }

        public static List synchronizedList(List list)
        {
            return new SynchronizedList(list, null);
        }

        internal static List synchronizedList(List list, object mutex)
        {
            return new SynchronizedList(list, mutex);
        }

        internal static Set synchronizedSet(Set s, object mutex)
        {
            return new SynchronizedSet(s, mutex);
        }

        internal static Collection synchronizedCollection(Collection c, object mutex)
        {
            return new SynchronizedCollection(c, mutex);
        }

        public static Map synchronizedMap(Map m)
        {
            return new SynchronizedMap(m);
        }

        public static SortedMap synchronizedSortedMap(SortedMap m)
        {
            return new SynchronizedSortedMap(m, null);
        }

        private sealed class EmptyList : AbstractList
        {
            public override int size()
            {
                return 0;
            }

            public override bool contains(object o)
            {
                return false;
            }

            public override object get(int index)
            {
                throw new java.lang.IndexOutOfBoundsException("Index: " + index);
            }
        }

        /// <summary>A read-only view: reads go through, changes throw UnsupportedOperationException.</summary>
        private class UnmodifiableCollection : Collection
        {
            internal readonly Collection c;

            internal UnmodifiableCollection(Collection c)
            {
                if (c == null)
                {
                    throw new java.lang.NullPointerException();
                }
                this.c = c;
            }

            public int size()
            {
                return c.size();
            }

            public bool isEmpty()
            {
                return c.isEmpty();
            }

            public bool contains(object o)
            {
                return c.contains(o);
            }

            public object[] toArray()
            {
                return c.toArray();
            }

            public object[] toArray(object[] a)
            {
                return c.toArray(a);
            }

            public override string ToString()
            {
                return c.ToString();
            }

            public Iterator iterator()
            {
                return new UnmodifiableIterator(c.iterator());
            }

            public bool add(object o)
            {
                throw new java.lang.UnsupportedOperationException();
            }

            public bool remove(object o)
            {
                throw new java.lang.UnsupportedOperationException();
            }

            public bool containsAll(Collection coll)
            {
                return c.containsAll(coll);
            }

            public bool addAll(Collection coll)
            {
                throw new java.lang.UnsupportedOperationException();
            }

            public bool removeAll(Collection coll)
            {
                throw new java.lang.UnsupportedOperationException();
            }

            public bool retainAll(Collection coll)
            {
                throw new java.lang.UnsupportedOperationException();
            }

            public void clear()
            {
                throw new java.lang.UnsupportedOperationException();
            }
        }

        private class UnmodifiableIterator : ListIterator
        {
            private readonly Iterator i;

            internal UnmodifiableIterator(Iterator i)
            {
                this.i = i;
            }

            public bool hasNext()
            {
                return i.hasNext();
            }

            public object next()
            {
                return i.next();
            }

            public bool hasPrevious()
            {
                return ((ListIterator)i).hasPrevious();
            }

            public object previous()
            {
                return ((ListIterator)i).previous();
            }

            public int nextIndex()
            {
                return ((ListIterator)i).nextIndex();
            }

            public int previousIndex()
            {
                return ((ListIterator)i).previousIndex();
            }

            public void remove()
            {
                throw new java.lang.UnsupportedOperationException();
            }

            public void set(object o)
            {
                throw new java.lang.UnsupportedOperationException();
            }

            public void add(object o)
            {
                throw new java.lang.UnsupportedOperationException();
            }
        }

        private class UnmodifiableSet : UnmodifiableCollection, Set
        {
            internal UnmodifiableSet(Set s) : base(s)
            {
            }

            public override bool Equals(object o)
            {
                return ReferenceEquals(o, this) || c.Equals(o);
            }

            public override int GetHashCode()
            {
                return c.GetHashCode();
            }
        }

        private sealed class UnmodifiableList : UnmodifiableCollection, List
        {
            private readonly List list;

            internal UnmodifiableList(List list) : base(list)
            {
                this.list = list;
            }

            public override bool Equals(object o)
            {
                return ReferenceEquals(o, this) || list.Equals(o);
            }

            public override int GetHashCode()
            {
                return list.GetHashCode();
            }

            public object get(int index)
            {
                return list.get(index);
            }

            public object set(int index, object element)
            {
                throw new java.lang.UnsupportedOperationException();
            }

            public void add(int index, object element)
            {
                throw new java.lang.UnsupportedOperationException();
            }

            public object remove(int index)
            {
                throw new java.lang.UnsupportedOperationException();
            }

            public int indexOf(object o)
            {
                return list.indexOf(o);
            }

            public int lastIndexOf(object o)
            {
                return list.lastIndexOf(o);
            }

            public bool addAll(int index, Collection c)
            {
                throw new java.lang.UnsupportedOperationException();
            }

            public ListIterator listIterator()
            {
                return listIterator(0);
            }

            public ListIterator listIterator(int index)
            {
                return new UnmodifiableIterator(list.listIterator(index));
            }

            public List subList(int fromIndex, int toIndex)
            {
                return new UnmodifiableList(list.subList(fromIndex, toIndex));
            }
        }

        private sealed class UnmodifiableMap : Map
        {
            private readonly Map m;
            private Set keys;
            private Set entries;
            private Collection vals;

            internal UnmodifiableMap(Map m)
            {
                if (m == null)
                {
                    throw new java.lang.NullPointerException();
                }
                this.m = m;
            }

            public int size()
            {
                return m.size();
            }

            public bool isEmpty()
            {
                return m.isEmpty();
            }

            public bool containsKey(object key)
            {
                return m.containsKey(key);
            }

            public bool containsValue(object val)
            {
                return m.containsValue(val);
            }

            public object get(object key)
            {
                return m.get(key);
            }

            public object put(object key, object value)
            {
                throw new java.lang.UnsupportedOperationException();
            }

            public object remove(object key)
            {
                throw new java.lang.UnsupportedOperationException();
            }

            public void putAll(Map t)
            {
                throw new java.lang.UnsupportedOperationException();
            }

            public void clear()
            {
                throw new java.lang.UnsupportedOperationException();
            }

            public Set keySet()
            {
                return keys ?? (keys = new UnmodifiableSet(m.keySet()));
            }

            /// <summary>The entries are read-only too (setValue throws).</summary>
            public Set entrySet()
            {
                if (entries == null)
                {
                    Set inner = m.entrySet();
                    entries = new UnmodifiableSet(new MapEntrySet(this, () => new ReadOnlyEntries(inner.iterator())));
                }
                return entries;
            }

            public Collection values()
            {
                return vals ?? (vals = new UnmodifiableCollection(m.values()));
            }

            public override bool Equals(object o)
            {
                return ReferenceEquals(o, this) || m.Equals(o);
            }

            public override int GetHashCode()
            {
                return m.GetHashCode();
            }

            public override string ToString()
            {
                return m.ToString();
            }

            private sealed class ReadOnlyEntries : Iterator
            {
                private readonly Iterator i;

                internal ReadOnlyEntries(Iterator i)
                {
                    this.i = i;
                }

                public bool hasNext()
                {
                    return i.hasNext();
                }

                public object next()
                {
                    return new ReadOnlyEntry((Map.Entry)i.next());
                }

                public void remove()
                {
                    throw new java.lang.UnsupportedOperationException();
                }
            }

            private sealed class ReadOnlyEntry : Map.Entry
            {
                private readonly Map.Entry e;

                internal ReadOnlyEntry(Map.Entry e)
                {
                    this.e = e;
                }

                public object getKey()
                {
                    return e.getKey();
                }

                public object getValue()
                {
                    return e.getValue();
                }

                public object setValue(object value)
                {
                    throw new java.lang.UnsupportedOperationException();
                }

                public override bool Equals(object o)
                {
                    return JavaCollections.entryEquals(this, o);
                }

                public override int GetHashCode()
                {
                    return JavaCollections.entryHashCode(this);
                }

                public override string ToString()
                {
                    return JavaCollections.entryToString(this);
                }
            }
        }

        /// <summary>A view whose every method holds the mutex (the view itself unless given); iterating needs the
        /// caller to hold it, as in Java.</summary>
        private class SynchronizedCollection : Collection
        {
            internal readonly Collection c;
            internal readonly object mutex;

            internal SynchronizedCollection(Collection c, object mutex)
            {
                if (c == null)
                {
                    throw new java.lang.NullPointerException();
                }
                this.c = c;
                this.mutex = mutex ?? this;
            }

            public int size()
            {
                lock (mutex)
                {
                    return c.size();
                }
            }

            public bool isEmpty()
            {
                lock (mutex)
                {
                    return c.isEmpty();
                }
            }

            public bool contains(object o)
            {
                lock (mutex)
                {
                    return c.contains(o);
                }
            }

            public object[] toArray()
            {
                lock (mutex)
                {
                    return c.toArray();
                }
            }

            public object[] toArray(object[] a)
            {
                lock (mutex)
                {
                    return c.toArray(a);
                }
            }

            public Iterator iterator()
            {
                return c.iterator();
            }

            public bool add(object o)
            {
                lock (mutex)
                {
                    return c.add(o);
                }
            }

            public bool remove(object o)
            {
                lock (mutex)
                {
                    return c.remove(o);
                }
            }

            public bool containsAll(Collection coll)
            {
                lock (mutex)
                {
                    return c.containsAll(coll);
                }
            }

            public bool addAll(Collection coll)
            {
                lock (mutex)
                {
                    return c.addAll(coll);
                }
            }

            public bool removeAll(Collection coll)
            {
                lock (mutex)
                {
                    return c.removeAll(coll);
                }
            }

            public bool retainAll(Collection coll)
            {
                lock (mutex)
                {
                    return c.retainAll(coll);
                }
            }

            public void clear()
            {
                lock (mutex)
                {
                    c.clear();
                }
            }

            public override string ToString()
            {
                lock (mutex)
                {
                    return c.ToString();
                }
            }
        }

        private sealed class SynchronizedSet : SynchronizedCollection, Set
        {
            internal SynchronizedSet(Set s, object mutex) : base(s, mutex)
            {
            }

            public override bool Equals(object o)
            {
                lock (mutex)
                {
                    return ReferenceEquals(o, this) || c.Equals(o);
                }
            }

            public override int GetHashCode()
            {
                lock (mutex)
                {
                    return c.GetHashCode();
                }
            }
        }

        private sealed class SynchronizedList : SynchronizedCollection, List
        {
            private readonly List list;

            internal SynchronizedList(List list, object mutex) : base(list, mutex)
            {
                this.list = list;
            }

            public override bool Equals(object o)
            {
                lock (mutex)
                {
                    return ReferenceEquals(o, this) || list.Equals(o);
                }
            }

            public override int GetHashCode()
            {
                lock (mutex)
                {
                    return list.GetHashCode();
                }
            }

            public object get(int index)
            {
                lock (mutex)
                {
                    return list.get(index);
                }
            }

            public object set(int index, object element)
            {
                lock (mutex)
                {
                    return list.set(index, element);
                }
            }

            public void add(int index, object element)
            {
                lock (mutex)
                {
                    list.add(index, element);
                }
            }

            public object remove(int index)
            {
                lock (mutex)
                {
                    return list.remove(index);
                }
            }

            public int indexOf(object o)
            {
                lock (mutex)
                {
                    return list.indexOf(o);
                }
            }

            public int lastIndexOf(object o)
            {
                lock (mutex)
                {
                    return list.lastIndexOf(o);
                }
            }

            public bool addAll(int index, Collection c)
            {
                lock (mutex)
                {
                    return list.addAll(index, c);
                }
            }

            public ListIterator listIterator()
            {
                return list.listIterator();
            }

            public ListIterator listIterator(int index)
            {
                return list.listIterator(index);
            }

            public List subList(int fromIndex, int toIndex)
            {
                lock (mutex)
                {
                    return new SynchronizedList(list.subList(fromIndex, toIndex), mutex);
                }
            }
        }

        private class SynchronizedMap : Map
        {
            private readonly Map m;
            internal readonly object mutex;
            private Set keys;
            private Set entries;
            private Collection vals;

            internal SynchronizedMap(Map m) : this(m, null)
            {
            }

            internal SynchronizedMap(Map m, object mutex)
            {
                if (m == null)
                {
                    throw new java.lang.NullPointerException();
                }
                this.m = m;
                this.mutex = mutex ?? this;
            }

            public int size()
            {
                lock (mutex)
                {
                    return m.size();
                }
            }

            public bool isEmpty()
            {
                lock (mutex)
                {
                    return m.isEmpty();
                }
            }

            public bool containsKey(object key)
            {
                lock (mutex)
                {
                    return m.containsKey(key);
                }
            }

            public bool containsValue(object value)
            {
                lock (mutex)
                {
                    return m.containsValue(value);
                }
            }

            public object get(object key)
            {
                lock (mutex)
                {
                    return m.get(key);
                }
            }

            public object put(object key, object value)
            {
                lock (mutex)
                {
                    return m.put(key, value);
                }
            }

            public object remove(object key)
            {
                lock (mutex)
                {
                    return m.remove(key);
                }
            }

            public void putAll(Map map)
            {
                lock (mutex)
                {
                    m.putAll(map);
                }
            }

            public void clear()
            {
                lock (mutex)
                {
                    m.clear();
                }
            }

            public Set keySet()
            {
                lock (mutex)
                {
                    return keys ?? (keys = new SynchronizedSet(m.keySet(), mutex));
                }
            }

            public Set entrySet()
            {
                lock (mutex)
                {
                    return entries ?? (entries = new SynchronizedSet(m.entrySet(), mutex));
                }
            }

            public Collection values()
            {
                lock (mutex)
                {
                    return vals ?? (vals = new SynchronizedCollection(m.values(), mutex));
                }
            }

            public override bool Equals(object o)
            {
                lock (mutex)
                {
                    return ReferenceEquals(o, this) || m.Equals(o);
                }
            }

            public override int GetHashCode()
            {
                lock (mutex)
                {
                    return m.GetHashCode();
                }
            }

            public override string ToString()
            {
                lock (mutex)
                {
                    return m.ToString();
                }
            }
        }

        private sealed class SynchronizedSortedMap : SynchronizedMap, SortedMap
        {
            private readonly SortedMap sm;

            internal SynchronizedSortedMap(SortedMap m, object mutex) : base(m, mutex)
            {
                sm = m;
            }

            public Comparator comparator()
            {
                lock (mutex)
                {
                    return sm.comparator();
                }
            }

            public SortedMap subMap(object fromKey, object toKey)
            {
                lock (mutex)
                {
                    return new SynchronizedSortedMap(sm.subMap(fromKey, toKey), mutex);
                }
            }

            public SortedMap headMap(object toKey)
            {
                lock (mutex)
                {
                    return new SynchronizedSortedMap(sm.headMap(toKey), mutex);
                }
            }

            public SortedMap tailMap(object fromKey)
            {
                lock (mutex)
                {
                    return new SynchronizedSortedMap(sm.tailMap(fromKey), mutex);
                }
            }

            public object firstKey()
            {
                lock (mutex)
                {
                    return sm.firstKey();
                }
            }

            public object lastKey()
            {
                lock (mutex)
                {
                    return sm.lastKey();
                }
            }
        }
    }
}
