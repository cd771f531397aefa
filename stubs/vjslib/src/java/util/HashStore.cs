// Stand-in for the J# runtime (vjslib): the hashed storage behind HashMap, Hashtable, WeakHashMap, IdentityHashMap and
// ConcurrentHashMap. A .NET Dictionary finds the entries by Java's equals/hashCode (or identity); the entries are also
// chained in insertion order so that iterators can remove and can detect a concurrent change (modCount).
namespace java.util
{
    using System;
    using System.Collections.Generic;

    internal sealed class HashStore
    {
        /// <summary>Stands for the null key, which a .NET Dictionary doesn't take.</summary>
        private static readonly object NullKey = new object();

        private readonly Dictionary<object, Node> table;
        private readonly Node header = new Node();
        private readonly bool weak;
        private int putsSinceExpunge;
        internal int modCount;

        internal HashStore(int capacity, bool identity, bool weak)
        {
            if (capacity < 0)
            {
                throw new java.lang.IllegalArgumentException("Illegal initial capacity: " + capacity);
            }
            this.weak = weak;
            IEqualityComparer<object> comparer = weak
                ? (IEqualityComparer<object>)WeakEquality.Instance
                : identity ? (IEqualityComparer<object>)IdentityEquality.Instance : JavaEquality.Instance;
            table = new Dictionary<object, Node>(capacity, comparer);
            header.before = header.after = header;
        }

        internal int count
        {
            get
            {
                if (weak)
                {
                    expunge();
                }
                return table.Count;
            }
        }

        internal Node find(object key)
        {
            Node n;
            table.TryGetValue(key ?? NullKey, out n);
            return n;
        }

        /// <summary>Sets the key's value; returns the entry that was there before (its old value in oldValue).</summary>
        internal bool put(object key, object value, out object oldValue)
        {
            Node n;
            if (table.TryGetValue(key ?? NullKey, out n))
            {
                oldValue = n.value;
                n.value = value;
                return true;
            }
            if (weak && ++putsSinceExpunge >= Math.Max(16, table.Count))
            {
                expunge();
            }
            n = new Node();
            if (key == null)
            {
                n.tableKey = NullKey;
            }
            else if (weak)
            {
                WeakKey wk = new WeakKey(key);
                n.weakKey = wk.reference;
                n.tableKey = wk;
            }
            else
            {
                n.tableKey = key;
                n.key = key;
            }
            n.value = value;
            table.Add(n.tableKey, n);
            // Appending to the chain gives every map on this store insertion-order iteration, as
            // in Java's LinkedHashMap; Java's HashMap, Hashtable, WeakHashMap and IdentityHashMap
            // promise no order.
            n.after = header;
            n.before = header.before;
            header.before.after = n;
            header.before = n;
            modCount++;
            oldValue = null;
            return false;
        }

        internal Node remove(object key)
        {
            Node n;
            if (!table.TryGetValue(key ?? NullKey, out n))
            {
                return null;
            }
            unlink(n);
            modCount++;
            return n;
        }

        internal void removeNode(Node n)
        {
            Node found;
            if (table.TryGetValue(n.tableKey, out found) && found == n)
            {
                unlink(n);
                modCount++;
            }
        }

        internal void clear()
        {
            table.Clear();
            header.before = header.after = header;
            modCount++;
        }

        internal bool containsValue(object value)
        {
            for (Node n = header.after; n != header; n = n.after)
            {
                if (JavaObjects.eq(value, n.value) && !n.isDead())
                {
                    return true;
                }
            }
            return false;
        }

        internal Iterator iterator(int kind)
        {
            if (weak)
            {
                expunge();
            }
            return new Itr(this, kind);
        }

        /// <summary>The live entries, in order (for the iterators of ConcurrentHashMap, which never fail).</summary>
        internal Node[] snapshot()
        {
            List<Node> nodes = new List<Node>(table.Count);
            for (Node n = header.after; n != header; n = n.after)
            {
                nodes.Add(n);
            }
            return nodes.ToArray();
        }

        private void unlink(Node n)
        {
            table.Remove(n.tableKey);
            n.before.after = n.after;
            n.after.before = n.before;
            n.removed = true;
        }

        /// <summary>Drops the entries whose weak key has been collected.</summary>
        private void expunge()
        {
            putsSinceExpunge = 0;
            for (Node n = header.after; n != header; n = n.after)
            {
                if (n.isDead())
                {
                    unlink(n);
                }
            }
        }

        internal sealed class Node : Map.Entry
        {
            internal object key;
            internal WeakReference weakKey;
            internal object tableKey;
            internal object value;
            internal Node before;
            internal Node after;
            internal bool removed;

            internal bool isDead()
            {
                return weakKey != null && !weakKey.IsAlive;
            }

            public object getKey()
            {
                return weakKey != null ? weakKey.Target : key;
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

        /// <summary>Walks the entries in order; remove() goes through to the store; a change made other than through
        /// this iterator makes it throw ConcurrentModificationException.</summary>
        private sealed class Itr : Iterator
        {
            private readonly HashStore store;
            private readonly int kind;
            private Node nextNode;
            private object nextKey;
            private Node last;
            private int expectedModCount;

            internal Itr(HashStore store, int kind)
            {
                this.store = store;
                this.kind = kind;
                expectedModCount = store.modCount;
                nextNode = store.header.after;
                advance();
            }

            private void advance()
            {
                while (nextNode != store.header && nextNode.removed)
                {
                    nextNode = nextNode.after;
                }
                while (nextNode != store.header)
                {
                    // A weak key is held here until next() hands it out, so it can't vanish in between.
                    nextKey = nextNode.getKey();
                    if (!(nextKey == null && nextNode.weakKey != null))
                    {
                        return;
                    }
                    nextNode = nextNode.after;
                }
                nextKey = null;
            }

            public bool hasNext()
            {
                return nextNode != store.header;
            }

            public object next()
            {
                if (store.modCount != expectedModCount)
                {
                    throw new ConcurrentModificationException();
                }
                if (nextNode == store.header)
                {
                    throw new NoSuchElementException();
                }
                last = nextNode;
                object key = nextKey;
                nextNode = nextNode.after;
                advance();
                return kind == EntryIterator.Keys ? key : kind == EntryIterator.Values ? last.value : (object)last;
            }

            public void remove()
            {
                if (last == null)
                {
                    throw new java.lang.IllegalStateException();
                }
                if (store.modCount != expectedModCount)
                {
                    throw new ConcurrentModificationException();
                }
                store.removeNode(last);
                last = null;
                expectedModCount = store.modCount;
            }
        }

        /// <summary>A key held weakly, keeping the hash it had.</summary>
        private sealed class WeakKey
        {
            internal readonly WeakReference reference;
            internal readonly int hash;

            internal WeakKey(object key)
            {
                reference = new WeakReference(key);
                hash = JavaObjects.hash(key);
            }
        }

        /// <summary>Java's equals/hashCode, looking through weak keys (a collected key equals only itself).</summary>
        private sealed class WeakEquality : IEqualityComparer<object>
        {
            internal static readonly WeakEquality Instance = new WeakEquality();

            public new bool Equals(object a, object b)
            {
                if (ReferenceEquals(a, b))
                {
                    return true;
                }
                WeakKey wa = a as WeakKey;
                WeakKey wb = b as WeakKey;
                object ta = wa != null ? wa.reference.Target : a;
                object tb = wb != null ? wb.reference.Target : b;
                if ((wa != null && ta == null) || (wb != null && tb == null) || ta == NullKey || tb == NullKey)
                {
                    return false;
                }
                return tb.Equals(ta);
            }

            public int GetHashCode(object o)
            {
                WeakKey w = o as WeakKey;
                return w != null ? w.hash : JavaObjects.hash(o);
            }
        }
    }
}
