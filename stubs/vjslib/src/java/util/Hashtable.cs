// Stand-in for the J# runtime (vjslib): java.util.Hashtable, the synchronized map of Java 1.0: it refuses null keys
// and values (NullPointerException), get of a missing key gives null, and it hands out Enumerations of its keys and
// elements besides the Map views. Every method locks the Hashtable, as Java's synchronized does.
namespace java.util
{
    public class Hashtable : Map
    {
        private readonly HashStore store;
        private Set keyView;
        private Set entries;
        private Collection vals;

        public Hashtable() : this(11)
        {
        }

        public Hashtable(int initialCapacity)
        {
            store = new HashStore(initialCapacity, false, false);
        }

        public Hashtable(int initialCapacity, float loadFactor) : this(initialCapacity)
        {
            // The load factor is only checked here and then dropped; Java's Hashtable keeps it and
            // uses it to decide when to rehash.
            if (loadFactor <= 0 || float.IsNaN(loadFactor))
            {
                throw new java.lang.IllegalArgumentException("Illegal Load: " + loadFactor);
            }
        }

        public Hashtable(Map t) : this(System.Math.Max(2 * t.size(), 11))
        {
            putAll(t);
        }

        public virtual int size()
        {
            lock (this)
            {
                return store.count;
            }
        }

        public virtual bool isEmpty()
        {
            lock (this)
            {
                return store.count == 0;
            }
        }

        public virtual Enumeration keys()
        {
            lock (this)
            {
                // The enumeration walks a copy of the entries taken at this call, so entries added
                // or removed later never show in it. The same holds for elements(). Java's
                // Hashtable enumerations read the live table and can reflect such changes.
                return new NodeEnumeration(store.snapshot(), true);
            }
        }

        public virtual Enumeration elements()
        {
            lock (this)
            {
                return new NodeEnumeration(store.snapshot(), false);
            }
        }

        public virtual bool contains(object value)
        {
            if (value == null)
            {
                throw new java.lang.NullPointerException();
            }
            lock (this)
            {
                return store.containsValue(value);
            }
        }

        public virtual bool containsValue(object value)
        {
            return contains(value);
        }

        public virtual bool containsKey(object key)
        {
            if (key == null)
            {
                throw new java.lang.NullPointerException();
            }
            lock (this)
            {
                return store.find(key) != null;
            }
        }

        public virtual object get(object key)
        {
            if (key == null)
            {
                throw new java.lang.NullPointerException();
            }
            lock (this)
            {
                HashStore.Node n = store.find(key);
                return n == null ? null : n.value;
            }
        }

        public virtual object put(object key, object value)
        {
            if (key == null || value == null)
            {
                throw new java.lang.NullPointerException();
            }
            lock (this)
            {
                object old;
                store.put(key, value, out old);
                return old;
            }
        }

        public virtual object remove(object key)
        {
            if (key == null)
            {
                throw new java.lang.NullPointerException();
            }
            lock (this)
            {
                HashStore.Node n = store.remove(key);
                return n == null ? null : n.value;
            }
        }

        public virtual void putAll(Map t)
        {
            lock (this)
            {
                Iterator it = t.entrySet().iterator();
                while (it.hasNext())
                {
                    Map.Entry e = (Map.Entry)it.next();
                    put(e.getKey(), e.getValue());
                }
            }
        }

        public virtual void clear()
        {
            lock (this)
            {
                store.clear();
            }
        }

        public virtual Set keySet()
        {
            lock (this)
            {
                return keyView ?? (keyView = Collections.synchronizedSet(
                    new MapKeySet(this, () => store.iterator(EntryIterator.Keys)), this));
            }
        }

        public virtual Set entrySet()
        {
            lock (this)
            {
                return entries ?? (entries = Collections.synchronizedSet(
                    new MapEntrySet(this, () => store.iterator(EntryIterator.Entries)), this));
            }
        }

        public virtual Collection values()
        {
            lock (this)
            {
                return vals ?? (vals = Collections.synchronizedCollection(
                    new MapValues(this, () => store.iterator(EntryIterator.Values)), this));
            }
        }

        public override bool Equals(object o)
        {
            lock (this)
            {
                return JavaCollections.mapEquals(this, o);
            }
        }

        public override int GetHashCode()
        {
            lock (this)
            {
                return JavaCollections.mapHashCode(this);
            }
        }

        public override string ToString()
        {
            lock (this)
            {
                return JavaCollections.toString(this);
            }
        }
    }

    /// <summary>The keys or values of a map's entries as they were when it was made: unlike the iterators, an
    /// enumeration doesn't fail when the map changes meanwhile.</summary>
    internal sealed class NodeEnumeration : Enumeration
    {
        private readonly HashStore.Node[] nodes;
        private readonly bool keys;
        private int next;

        internal NodeEnumeration(HashStore.Node[] nodes, bool keys)
        {
            this.nodes = nodes;
            this.keys = keys;
        }

        public bool hasMoreElements()
        {
            return next < nodes.Length;
        }

        public object nextElement()
        {
            if (next >= nodes.Length)
            {
                throw new NoSuchElementException("Hashtable Enumerator");
            }
            HashStore.Node n = nodes[next++];
            return keys ? n.getKey() : n.value;
        }
    }
}
