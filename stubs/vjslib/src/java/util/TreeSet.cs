// Stand-in for the J# runtime (vjslib): java.util.TreeSet, a sorted set kept as the keys of a TreeMap.
namespace java.util
{
    /// <summary>
    /// Stores each element as a key, with a null value, of a SortedMap, so ordering, duplicates and
    /// ranges come from that map. subSet, headSet and tailSet wrap the map's live range views in
    /// new TreeSets.
    /// </summary>
    public class TreeSet : AbstractSet, SortedSet
    {
        private readonly SortedMap m;

        private TreeSet(SortedMap m)
        {
            this.m = m;
        }

        public TreeSet() : this(new TreeMap())
        {
        }

        public TreeSet(Comparator c) : this(new TreeMap(c))
        {
        }

        public TreeSet(Collection c) : this()
        {
            addAll(c);
        }

        public TreeSet(SortedSet s) : this(s.comparator())
        {
            addAll(s);
        }

        public override Iterator iterator()
        {
            return m.keySet().iterator();
        }

        public override int size()
        {
            return m.size();
        }

        public override bool isEmpty()
        {
            return m.isEmpty();
        }

        public override bool contains(object o)
        {
            return m.containsKey(o);
        }

        public override bool add(object o)
        {
            if (m.containsKey(o))
            {
                return false;
            }
            m.put(o, null);
            return true;
        }

        public override bool remove(object o)
        {
            if (!m.containsKey(o))
            {
                return false;
            }
            m.remove(o);
            return true;
        }

        public override void clear()
        {
            m.clear();
        }

        public virtual SortedSet subSet(object fromElement, object toElement)
        {
            return new TreeSet(m.subMap(fromElement, toElement));
        }

        public virtual SortedSet headSet(object toElement)
        {
            return new TreeSet(m.headMap(toElement));
        }

        public virtual SortedSet tailSet(object fromElement)
        {
            return new TreeSet(m.tailMap(fromElement));
        }

        public virtual Comparator comparator()
        {
            return m.comparator();
        }

        public virtual object first()
        {
            return m.firstKey();
        }

        public virtual object last()
        {
            return m.lastKey();
        }
    }
}
