// Stand-in for the J# runtime (vjslib): java.util.HashMap, with Java's behaviour: null keys and values, get of a
// missing key gives null, put and remove give the previous value, fail-fast iterators.
namespace java.util
{
    public class HashMap : AbstractMap
    {
        private HashStore store;
        private Set entries;
        private Set keys;
        private Collection vals;

        public HashMap() : this(16)
        {
        }

        public HashMap(int initialCapacity)
        {
            store = new HashStore(initialCapacity, false, false);
        }

        /// <summary>
        /// The load factor is only checked and then ignored, because the store sizes itself; in
        /// Java's HashMap it sets the point at which the table grows.
        /// </summary>
        public HashMap(int initialCapacity, float loadFactor) : this(initialCapacity)
        {
            if (loadFactor <= 0 || float.IsNaN(loadFactor))
            {
                throw new java.lang.IllegalArgumentException("Illegal load factor: " + loadFactor);
            }
        }

        public HashMap(Map m) : this(System.Math.Max(m.size(), 16))
        {
            putAll(m);
        }

        public override int size()
        {
            return store.count;
        }

        public override bool isEmpty()
        {
            return store.count == 0;
        }

        public override object get(object key)
        {
            HashStore.Node n = store.find(key);
            return n == null ? null : n.value;
        }

        public override bool containsKey(object key)
        {
            return store.find(key) != null;
        }

        public override object put(object key, object value)
        {
            object old;
            store.put(key, value, out old);
            return old;
        }

        public override object remove(object key)
        {
            HashStore.Node n = store.remove(key);
            return n == null ? null : n.value;
        }

        public override void clear()
        {
            store.clear();
        }

        public override bool containsValue(object value)
        {
            return store.containsValue(value);
        }

        public override Set keySet()
        {
            // All three views iterate in insertion order in this stub; Java's HashMap promises no
            // order, and its order follows the hash buckets.
            return keys ?? (keys = new MapKeySet(this, () => store.iterator(EntryIterator.Keys)));
        }

        public override Collection values()
        {
            return vals ?? (vals = new MapValues(this, () => store.iterator(EntryIterator.Values)));
        }

        public override Set entrySet()
        {
            return entries ?? (entries = new MapEntrySet(this, () => store.iterator(EntryIterator.Entries)));
        }

        /// <summary>J#'s clone(): a shallow copy (the keys and values themselves are shared).</summary>
        public new virtual object MemberwiseClone()
        {
            HashMap result = (HashMap)base.MemberwiseClone();
            result.store = new HashStore(System.Math.Max(size(), 16), false, false);
            result.entries = null;
            result.keys = null;
            result.vals = null;
            result.putAll(this);
            return result;
        }
    }
}
