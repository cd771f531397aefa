// Stand-in for the J# runtime (vjslib): java.util.HashSet, a set kept as the keys of a HashMap (null allowed).
namespace java.util
{
    public class HashSet : AbstractSet
    {
        private readonly HashMap map;

        public HashSet()
        {
            map = new HashMap();
        }

        public HashSet(Collection c)
        {
            map = new HashMap(System.Math.Max(c.size(), 16));
            addAll(c);
        }

        public HashSet(int initialCapacity)
        {
            map = new HashMap(initialCapacity);
        }

        public HashSet(int initialCapacity, float loadFactor)
        {
            map = new HashMap(initialCapacity, loadFactor);
        }

        public override Iterator iterator()
        {
            // Elements come back in the order they were first added, unlike Java's HashSet, whose
            // iteration order is unspecified.
            return map.keySet().iterator();
        }

        public override int size()
        {
            return map.size();
        }

        public override bool isEmpty()
        {
            return map.isEmpty();
        }

        public override bool contains(object o)
        {
            return map.containsKey(o);
        }

        public override bool add(object o)
        {
            if (map.containsKey(o))
            {
                return false;
            }
            map.put(o, null);
            return true;
        }

        public override bool remove(object o)
        {
            if (!map.containsKey(o))
            {
                return false;
            }
            map.remove(o);
            return true;
        }

        public override void clear()
        {
            map.clear();
        }
    }
}
