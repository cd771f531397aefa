// Stand-in for the J# runtime (vjslib): java.util.AbstractMap, a Map built on entrySet(), with Java's equals,
// hashCode and "{k=v, ...}" toString.
namespace java.util
{
    public abstract class AbstractMap : Map
    {
        private Set keys;
        private Collection vals;

        protected AbstractMap()
        {
        }

        public abstract Set entrySet();

        public virtual int size()
        {
            return entrySet().size();
        }

        public virtual bool isEmpty()
        {
            return size() == 0;
        }

        public virtual bool containsValue(object value)
        {
            Iterator it = entrySet().iterator();
            while (it.hasNext())
            {
                if (JavaObjects.eq(value, ((Map.Entry)it.next()).getValue()))
                {
                    return true;
                }
            }
            return false;
        }

        public virtual bool containsKey(object key)
        {
            Iterator it = entrySet().iterator();
            while (it.hasNext())
            {
                if (JavaObjects.eq(key, ((Map.Entry)it.next()).getKey()))
                {
                    return true;
                }
            }
            return false;
        }

        public virtual object get(object key)
        {
            Iterator it = entrySet().iterator();
            while (it.hasNext())
            {
                Map.Entry e = (Map.Entry)it.next();
                if (JavaObjects.eq(key, e.getKey()))
                {
                    return e.getValue();
                }
            }
            return null;
        }

        public virtual object put(object key, object value)
        {
            throw new java.lang.UnsupportedOperationException();
        }

        public virtual object remove(object key)
        {
            Iterator it = entrySet().iterator();
            while (it.hasNext())
            {
                Map.Entry e = (Map.Entry)it.next();
                if (JavaObjects.eq(key, e.getKey()))
                {
                    object value = e.getValue();
                    it.remove();
                    return value;
                }
            }
            return null;
        }

        public virtual void putAll(Map t)
        {
            Iterator it = t.entrySet().iterator();
            while (it.hasNext())
            {
                Map.Entry e = (Map.Entry)it.next();
                put(e.getKey(), e.getValue());
            }
        }

        public virtual void clear()
        {
            entrySet().clear();
        }

        public virtual Set keySet()
        {
            if (keys == null)
            {
                keys = new MapKeySet(this, () => new EntryIterator(entrySet().iterator(), EntryIterator.Keys));
            }
            return keys;
        }

        public virtual Collection values()
        {
            if (vals == null)
            {
                vals = new MapValues(this, () => new EntryIterator(entrySet().iterator(), EntryIterator.Values));
            }
            return vals;
        }

        public override bool Equals(object o)
        {
            return JavaCollections.mapEquals(this, o);
        }

        public override int GetHashCode()
        {
            return JavaCollections.mapHashCode(this);
        }

        public override string ToString()
        {
            return JavaCollections.toString(this);
        }
    }

    /// <summary>An iterator over a map's entries that hands out the keys, the values or the entries.</summary>
    internal sealed class EntryIterator : Iterator
    {
        internal const int Keys = 0;
        internal const int Values = 1;
        internal const int Entries = 2;

        private readonly Iterator entries;
        private readonly int kind;

        internal EntryIterator(Iterator entries, int kind)
        {
            this.entries = entries;
            this.kind = kind;
        }

        public bool hasNext()
        {
            return entries.hasNext();
        }

        public object next()
        {
            Map.Entry e = (Map.Entry)entries.next();
            return kind == Keys ? e.getKey() : kind == Values ? e.getValue() : e;
        }

        public void remove()
        {
            entries.remove();
        }
    }

    /// <summary>The keySet() view of a map: changes go through to the map.</summary>
    internal sealed class MapKeySet : AbstractSet
    {
        private readonly Map map;
        private readonly System.Func<Iterator> iter;

        internal MapKeySet(Map map, System.Func<Iterator> iter)
        {
            this.map = map;
            this.iter = iter;
        }

        public override Iterator iterator()
        {
            return iter();
        }

        public override int size()
        {
            return map.size();
        }

        public override bool contains(object o)
        {
            return map.containsKey(o);
        }

        public override bool remove(object o)
        {
            if (map.containsKey(o))
            {
                map.remove(o);
                return true;
            }
            return false;
        }

        public override void clear()
        {
            map.clear();
        }
    }

    /// <summary>The values() view of a map: changes go through to the map.</summary>
    internal sealed class MapValues : AbstractCollection
    {
        private readonly Map map;
        private readonly System.Func<Iterator> iter;

        internal MapValues(Map map, System.Func<Iterator> iter)
        {
            this.map = map;
            this.iter = iter;
        }

        public override Iterator iterator()
        {
            return iter();
        }

        public override int size()
        {
            return map.size();
        }

        public override bool contains(object o)
        {
            return map.containsValue(o);
        }

        public override void clear()
        {
            map.clear();
        }
    }

    /// <summary>The entrySet() view of a map: changes go through to the map.</summary>
    internal sealed class MapEntrySet : AbstractSet
    {
        private readonly Map map;
        private readonly System.Func<Iterator> iter;

        internal MapEntrySet(Map map, System.Func<Iterator> iter)
        {
            this.map = map;
            this.iter = iter;
        }

        public override Iterator iterator()
        {
            return iter();
        }

        public override int size()
        {
            return map.size();
        }

        public override bool contains(object o)
        {
            Map.Entry e = o as Map.Entry;
            if (e == null)
            {
                return false;
            }
            object key = e.getKey();
            return map.containsKey(key) && JavaObjects.eq(map.get(key), e.getValue());
        }

        public override bool remove(object o)
        {
            if (contains(o))
            {
                map.remove(((Map.Entry)o).getKey());
                return true;
            }
            return false;
        }

        public override void clear()
        {
            map.clear();
        }
    }
}
