// Stand-in for the J# runtime (vjslib): java.util.WeakHashMap, a HashMap whose keys are held weakly: an entry goes
// once its key is no longer referenced elsewhere and has been collected.
namespace java.util
{
    public class WeakHashMap : AbstractMap
    {
        private readonly HashStore store;
        private Set entries;
        private Set keys;
        private Collection vals;

        public WeakHashMap() : this(16)
        {
        }

        public WeakHashMap(int initialCapacity)
        {
            store = new HashStore(initialCapacity, false, true);
        }

        /// <summary>
        /// The load factor is ignored here and never checked, whereas the JDK's WeakHashMap uses it
        /// for resizing and throws IllegalArgumentException when it is not positive or is NaN.
        /// </summary>
        public WeakHashMap(int initialCapacity, float loadFactor) : this(initialCapacity)
        {
        }

        public WeakHashMap(Map t) : this(System.Math.Max(t.size(), 16))
        {
            putAll(t);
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
    }
}
