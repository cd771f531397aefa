// Stand-in for the J# runtime (vjslib): java.util.concurrent.ConcurrentHashMap, a thread-safe map refusing null keys
// and values; its views' iterators go over the entries as they were when made and never throw
// ConcurrentModificationException (their remove goes through to the map).
namespace java.util.concurrent
{
    public class ConcurrentHashMap : AbstractMap
    {
        private readonly HashStore store;
        private Set keys;
        private Set entries;
        private Collection vals;

        public ConcurrentHashMap() : this(16)
        {
        }

        public ConcurrentHashMap(int initialCapacity)
        {
            store = new HashStore(initialCapacity, false, false);
        }

        public ConcurrentHashMap(Map t) : this(System.Math.Max(t.size(), 16))
        {
            putAll(t);
        }

        public override int size()
        {
            lock (store)
            {
                return store.count;
            }
        }

        public override bool isEmpty()
        {
            return size() == 0;
        }

        public override object get(object key)
        {
            if (key == null)
            {
                throw new java.lang.NullPointerException();
            }
            lock (store)
            {
                HashStore.Node n = store.find(key);
                return n == null ? null : n.value;
            }
        }

        public override bool containsKey(object key)
        {
            if (key == null)
            {
                throw new java.lang.NullPointerException();
            }
            lock (store)
            {
                return store.find(key) != null;
            }
        }

        public override bool containsValue(object value)
        {
            if (value == null)
            {
                throw new java.lang.NullPointerException();
            }
            lock (store)
            {
                return store.containsValue(value);
            }
        }

        public override object put(object key, object value)
        {
            if (key == null || value == null)
            {
                throw new java.lang.NullPointerException();
            }
            lock (store)
            {
                object old;
                store.put(key, value, out old);
                return old;
            }
        }

        public virtual object putIfAbsent(object key, object value)
        {
            if (key == null || value == null)
            {
                throw new java.lang.NullPointerException();
            }
            lock (store)
            {
                HashStore.Node n = store.find(key);
                if (n != null)
                {
                    return n.value;
                }
                object old;
                store.put(key, value, out old);
                return null;
            }
        }

        public override object remove(object key)
        {
            if (key == null)
            {
                throw new java.lang.NullPointerException();
            }
            lock (store)
            {
                HashStore.Node n = store.remove(key);
                return n == null ? null : n.value;
            }
        }

        public override void clear()
        {
            lock (store)
            {
                store.clear();
            }
        }

        public override Set keySet()
        {
            return keys ?? (keys = new MapKeySet(this, () => new Itr(this, EntryIterator.Keys)));
        }

        public override Collection values()
        {
            return vals ?? (vals = new MapValues(this, () => new Itr(this, EntryIterator.Values)));
        }

        public override Set entrySet()
        {
            return entries ?? (entries = new MapEntrySet(this, () => new Itr(this, EntryIterator.Entries)));
        }

        private sealed class Itr : Iterator
        {
            private readonly ConcurrentHashMap map;
            private readonly HashStore.Node[] nodes;
            private readonly int kind;
            private int next;
            private HashStore.Node last;

            internal Itr(ConcurrentHashMap map, int kind)
            {
                this.map = map;
                this.kind = kind;
                lock (map.store)
                {
                    // The JDK's weakly consistent iterators may or may not show puts and removes
                    // made after they are created. This copy fixes the set of entries at creation,
                    // so entries added later are never returned and entries removed later still
                    // are.
                    nodes = map.store.snapshot();
                }
            }

            public bool hasNext()
            {
                return next < nodes.Length;
            }

            object Iterator.next()
            {
                if (next >= nodes.Length)
                {
                    throw new NoSuchElementException();
                }
                last = nodes[next++];
                return kind == EntryIterator.Keys ? last.key : kind == EntryIterator.Values ? last.value : (object)last;
            }

            public void remove()
            {
                if (last == null)
                {
                    throw new java.lang.IllegalStateException();
                }
                map.remove(last.key);
                last = null;
            }
        }
    }
}
