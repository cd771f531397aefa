// Stand-in for the J# runtime (vjslib): java.util.TreeMap, a map sorted by its keys' natural ordering
// (java.lang.Comparable, or a String's) or by a Comparator. The entries are kept in a sorted array found by binary
// search; the head/tail/sub maps are live views of key ranges; the iterators are fail-fast.
namespace java.util
{
    using System.Collections.Generic;

    /// <summary>
    /// Keeps the entries in one list sorted by key, and find does a binary search over it that
    /// returns the key's index or, for a missing key, minus the insertion point minus one. For keys
    /// 10, 20 and 30, finding 25 gives -3, so put inserts at index 2. lowerBound turns that result
    /// into the first index not below a key. Each SubMap view works out its span as
    /// lowerBound(fromKey) up to lowerBound(toKey) on every call, so it follows later changes to
    /// the map. Inserts, removals and clear bump modCount, which the Itr iterators check to fail
    /// fast; replacing a value does not bump it.
    /// </summary>
    public class TreeMap : AbstractMap, SortedMap
    {
        private readonly Comparator cmp;
        private readonly List<Node> nodes = new List<Node>();
        private int modCount;
        private Set entries;
        private Set keys;
        private Collection vals;

        public TreeMap()
        {
        }

        public TreeMap(Comparator c)
        {
            cmp = c;
        }

        public TreeMap(Map m)
        {
            putAll(m);
        }

        public TreeMap(SortedMap m)
        {
            cmp = m.comparator();
            putAll(m);
        }

        public override int size()
        {
            return nodes.Count;
        }

        public override bool containsKey(object key)
        {
            return find(key) >= 0;
        }

        public override bool containsValue(object value)
        {
            foreach (Node n in nodes)
            {
                if (JavaObjects.eq(value, n.value))
                {
                    return true;
                }
            }
            return false;
        }

        public override object get(object key)
        {
            int i = find(key);
            return i >= 0 ? nodes[i].value : null;
        }

        public virtual Comparator comparator()
        {
            return cmp;
        }

        public virtual object firstKey()
        {
            if (nodes.Count == 0)
            {
                throw new NoSuchElementException();
            }
            return nodes[0].key;
        }

        public virtual object lastKey()
        {
            if (nodes.Count == 0)
            {
                throw new NoSuchElementException();
            }
            return nodes[nodes.Count - 1].key;
        }

        public override object put(object key, object value)
        {
            int i = find(key);
            if (i >= 0)
            {
                object old = nodes[i].value;
                nodes[i].value = value;
                return old;
            }
            if (nodes.Count == 0)
            {
                // Java compares even the first key (to itself), so a key of no ordering is refused at once.
                compare(key, key);
            }
            nodes.Insert(-(i + 1), new Node(key, value));
            modCount++;
            return null;
        }

        public override object remove(object key)
        {
            int i = find(key);
            if (i < 0)
            {
                return null;
            }
            object old = nodes[i].value;
            removeAt(i);
            return old;
        }

        public override void clear()
        {
            modCount++;
            nodes.Clear();
        }

        public override Set keySet()
        {
            return keys ?? (keys = new MapKeySet(this, () => new Itr(this, 0, null, EntryIterator.Keys)));
        }

        public override Collection values()
        {
            return vals ?? (vals = new MapValues(this, () => new Itr(this, 0, null, EntryIterator.Values)));
        }

        public override Set entrySet()
        {
            return entries ?? (entries = new MapEntrySet(this, () => new Itr(this, 0, null, EntryIterator.Entries)));
        }

        public virtual SortedMap subMap(object fromKey, object toKey)
        {
            return new SubMap(this, true, fromKey, true, toKey);
        }

        public virtual SortedMap headMap(object toKey)
        {
            return new SubMap(this, false, null, true, toKey);
        }

        public virtual SortedMap tailMap(object fromKey)
        {
            return new SubMap(this, true, fromKey, false, null);
        }

        private int compare(object a, object b)
        {
            return JavaObjects.compare(cmp, a, b);
        }

        /// <summary>The key's index, or -(insertion point) - 1.</summary>
        private int find(object key)
        {
            int low = 0;
            int high = nodes.Count - 1;
            while (low <= high)
            {
                int mid = (low + high) >> 1;
                int c = compare(nodes[mid].key, key);
                if (c < 0)
                {
                    low = mid + 1;
                }
                else if (c > 0)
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

        /// <summary>The index of the first key not below the given one.</summary>
        private int lowerBound(object key)
        {
            int i = find(key);
            return i >= 0 ? i : -(i + 1);
        }

        private void removeAt(int i)
        {
            modCount++;
            nodes.RemoveAt(i);
        }

        private sealed class Node : Map.Entry
        {
            internal readonly object key;
            internal object value;

            internal Node(object key, object value)
            {
                this.key = key;
                this.value = value;
            }

            public object getKey()
            {
                return key;
            }

            public object getValue()
            {
                return value;
            }

            public object setValue(object value)
            {
                object old = this.value;
                this.value = value;
                return old;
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

        /// <summary>Walks the entries from an index up to the end or to a bound key.</summary>
        private sealed class Itr : Iterator
        {
            private readonly TreeMap map;
            private readonly int kind;
            private int cursor;
            private int end;
            private int lastRet = -1;
            private int expectedModCount;

            internal Itr(TreeMap map, int start, SubMap range, int kind)
            {
                this.map = map;
                this.kind = kind;
                cursor = range == null ? start : range.lo();
                end = range == null ? map.nodes.Count : range.hi();
                expectedModCount = map.modCount;
            }

            public bool hasNext()
            {
                return cursor < end;
            }

            public object next()
            {
                if (map.modCount != expectedModCount)
                {
                    throw new ConcurrentModificationException();
                }
                if (cursor >= end)
                {
                    throw new NoSuchElementException();
                }
                Node n = map.nodes[cursor];
                lastRet = cursor++;
                return kind == EntryIterator.Keys ? n.key : kind == EntryIterator.Values ? n.value : (object)n;
            }

            public void remove()
            {
                if (lastRet < 0)
                {
                    throw new java.lang.IllegalStateException();
                }
                if (map.modCount != expectedModCount)
                {
                    throw new ConcurrentModificationException();
                }
                map.removeAt(lastRet);
                cursor = lastRet;
                end--;
                lastRet = -1;
                expectedModCount = map.modCount;
            }
        }

        /// <summary>The live view of the keys in [fromKey, toKey) (a bound may be absent).</summary>
        private sealed class SubMap : AbstractMap, SortedMap
        {
            private readonly TreeMap map;
            private readonly bool hasFrom;
            private readonly object fromKey;
            private readonly bool hasTo;
            private readonly object toKey;
            private Set entries;

            internal SubMap(TreeMap map, bool hasFrom, object fromKey, bool hasTo, object toKey)
            {
                if (hasFrom && hasTo && map.compare(fromKey, toKey) > 0)
                {
                    throw new java.lang.IllegalArgumentException("fromKey > toKey");
                }
                if (hasFrom)
                {
                    map.compare(fromKey, fromKey);
                }
                if (hasTo)
                {
                    map.compare(toKey, toKey);
                }
                this.map = map;
                this.hasFrom = hasFrom;
                this.fromKey = fromKey;
                this.hasTo = hasTo;
                this.toKey = toKey;
            }

            internal int lo()
            {
                return hasFrom ? map.lowerBound(fromKey) : 0;
            }

            internal int hi()
            {
                return hasTo ? map.lowerBound(toKey) : map.nodes.Count;
            }

            private bool inRange(object key)
            {
                return (!hasFrom || map.compare(key, fromKey) >= 0) && (!hasTo || map.compare(key, toKey) < 0);
            }

            public override int size()
            {
                return System.Math.Max(0, hi() - lo());
            }

            public override bool containsKey(object key)
            {
                return inRange(key) && map.containsKey(key);
            }

            public override object get(object key)
            {
                return inRange(key) ? map.get(key) : null;
            }

            public override object put(object key, object value)
            {
                if (!inRange(key))
                {
                    throw new java.lang.IllegalArgumentException("key out of range");
                }
                return map.put(key, value);
            }

            public override object remove(object key)
            {
                return inRange(key) ? map.remove(key) : null;
            }

            public override Set entrySet()
            {
                return entries ?? (entries = new MapEntrySet(this, () => new Itr(map, 0, this, EntryIterator.Entries)));
            }

            public Comparator comparator()
            {
                return map.cmp;
            }

            public object firstKey()
            {
                int i = lo();
                if (i >= hi())
                {
                    throw new NoSuchElementException();
                }
                return map.nodes[i].key;
            }

            public object lastKey()
            {
                int i = hi() - 1;
                if (i < lo())
                {
                    throw new NoSuchElementException();
                }
                return map.nodes[i].key;
            }

            public SortedMap subMap(object from, object to)
            {
                if (!inRange(from) || !(inRange(to) || (hasTo && map.compare(to, toKey) == 0)))
                {
                    throw new java.lang.IllegalArgumentException("key out of range");
                }
                return new SubMap(map, true, from, true, to);
            }

            public SortedMap headMap(object to)
            {
                if (!(inRange(to) || (hasTo && map.compare(to, toKey) == 0)))
                {
                    throw new java.lang.IllegalArgumentException("key out of range");
                }
                return new SubMap(map, hasFrom, fromKey, true, to);
            }

            public SortedMap tailMap(object from)
            {
                if (!inRange(from))
                {
                    throw new java.lang.IllegalArgumentException("key out of range");
                }
                return new SubMap(map, true, from, hasTo, toKey);
            }
        }
    }
}
