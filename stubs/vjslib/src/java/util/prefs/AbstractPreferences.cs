// Stand-in for the J# runtime (vjslib): java.util.prefs.AbstractPreferences, a Preferences node built on the *Spi
// methods of its subclass: it checks the arguments, keeps the child nodes it has made, walks paths, and locks the
// node (lock) around each call.
namespace java.util.prefs
{
    using System.Collections.Generic;

    public abstract class AbstractPreferences : Preferences
    {
        private readonly string nodeName;
        private readonly string path;
        private readonly AbstractPreferences parentNode;
        private readonly AbstractPreferences root;
        private readonly Dictionary<string, AbstractPreferences> kidCache = new Dictionary<string, AbstractPreferences>();
        private bool removed;

        /// <summary>True when the node didn't exist in the store before it was made.</summary>
        protected bool newNode;

        protected readonly object @lock = new object();

        protected AbstractPreferences(AbstractPreferences parent, string name)
        {
            if (parent == null)
            {
                if (name != "")
                {
                    throw new java.lang.IllegalArgumentException("Root name '" + name + "' must be \"\"");
                }
                path = "/";
                root = this;
            }
            else
            {
                if (name.IndexOf('/') != -1)
                {
                    throw new java.lang.IllegalArgumentException("Name '" + name + "' contains '/'");
                }
                if (name == "")
                {
                    throw new java.lang.IllegalArgumentException("Illegal name: empty string");
                }
                root = parent.root;
                path = parent == root ? "/" + name : parent.absolutePath() + "/" + name;
            }
            nodeName = name;
            parentNode = parent;
        }

        public override void put(string key, string value)
        {
            if (key == null || value == null)
            {
                throw new java.lang.NullPointerException();
            }
            if (key.Length > MAX_KEY_LENGTH)
            {
                throw new java.lang.IllegalArgumentException("Key too long: " + key);
            }
            if (value.Length > MAX_VALUE_LENGTH)
            {
                throw new java.lang.IllegalArgumentException("Value too long: " + value);
            }
            lock (@lock)
            {
                checkRemoved();
                // The JDK's AbstractPreferences also queues a preference-change event for
                // registered listeners after putSpi. This stub queues none, here or in remove.
                putSpi(key, value);
            }
        }

        /// <summary>The key's value, or def when there is none or the store can't give it.</summary>
        public override string get(string key, string def)
        {
            if (key == null)
            {
                throw new java.lang.NullPointerException("Null key");
            }
            lock (@lock)
            {
                checkRemoved();
                string result = null;
                try
                {
                    result = getSpi(key);
                }
                catch (System.Exception)
                {
                }
                return result ?? def;
            }
        }

        public override void remove(string key)
        {
            lock (@lock)
            {
                checkRemoved();
                removeSpi(key);
            }
        }

        public override void clear()
        {
            lock (@lock)
            {
                foreach (string key in keys())
                {
                    remove(key);
                }
            }
        }

        public override string[] keys()
        {
            lock (@lock)
            {
                checkRemoved();
                return keysSpi();
            }
        }

        public override string[] childrenNames()
        {
            lock (@lock)
            {
                checkRemoved();
                SortedSet<string> s = new SortedSet<string>(kidCache.Keys, System.StringComparer.Ordinal);
                foreach (string kid in childrenNamesSpi())
                {
                    s.Add(kid);
                }
                string[] result = new string[s.Count];
                s.CopyTo(result);
                return result;
            }
        }

        protected AbstractPreferences[] cachedChildren()
        {
            AbstractPreferences[] result = new AbstractPreferences[kidCache.Count];
            kidCache.Values.CopyTo(result, 0);
            return result;
        }

        public override Preferences parent()
        {
            lock (@lock)
            {
                checkRemoved();
                return parentNode;
            }
        }

        /// <summary>The node at the path, relative to this node or (with a leading '/') to the root; the nodes on the
        /// way are made when missing.</summary>
        public override Preferences node(string path)
        {
            lock (@lock)
            {
                checkRemoved();
                if (path == "")
                {
                    return this;
                }
                if (path == "/")
                {
                    return root;
                }
                if (path[0] != '/')
                {
                    return nodeAt(path);
                }
            }
            return root.nodeAt(path.Substring(1));
        }

        private AbstractPreferences nodeAt(string path)
        {
            if (path.EndsWith("/"))
            {
                throw new java.lang.IllegalArgumentException("Path ends with slash");
            }
            AbstractPreferences node = this;
            foreach (string token in path.Split('/'))
            {
                if (token.Length == 0)
                {
                    throw new java.lang.IllegalArgumentException("Consecutive slashes in path");
                }
                if (token.Length > MAX_NAME_LENGTH)
                {
                    throw new java.lang.IllegalArgumentException("Node name " + token + " too long");
                }
                lock (node.@lock)
                {
                    AbstractPreferences child;
                    if (!node.kidCache.TryGetValue(token, out child))
                    {
                        child = node.childSpi(token);
                        // The JDK queues a node-added event here when the new child's newNode is
                        // true. This stub fires none, so newNode is set but never read.
                        node.kidCache[token] = child;
                    }
                    node = child;
                }
            }
            return node;
        }

        public override bool nodeExists(string path)
        {
            lock (@lock)
            {
                if (path == "")
                {
                    return !removed;
                }
                checkRemoved();
                if (path == "/")
                {
                    return true;
                }
                if (path[0] != '/')
                {
                    return existsAt(path);
                }
            }
            return root.existsAt(path.Substring(1));
        }

        /// <summary>
        /// Unlike nodeAt and the JDK, this walk has no path checks. A trailing slash ("a/") or
        /// consecutive slashes ("a//b") split into an empty token, which no child name matches, so
        /// the result is false where the JDK throws IllegalArgumentException.
        /// </summary>
        private bool existsAt(string path)
        {
            AbstractPreferences node = this;
            foreach (string token in path.Split('/'))
            {
                lock (node.@lock)
                {
                    AbstractPreferences child;
                    if (!node.kidCache.TryGetValue(token, out child))
                    {
                        if (System.Array.IndexOf(node.childrenNamesSpi(), token) < 0)
                        {
                            return false;
                        }
                        child = node.childSpi(token);
                        node.kidCache[token] = child;
                    }
                    node = child;
                }
            }
            return true;
        }

        /// <summary>Removes this node and all below it (not the root).</summary>
        public override void removeNode()
        {
            if (this == root)
            {
                throw new java.lang.UnsupportedOperationException("Can't remove the root!");
            }
            lock (parentNode.@lock)
            {
                removeSubtree();
                parentNode.kidCache.Remove(nodeName);
            }
        }

        private void removeSubtree()
        {
            lock (@lock)
            {
                if (removed)
                {
                    throw new java.lang.IllegalStateException("Node already removed.");
                }
                foreach (string kidName in childrenNamesSpi())
                {
                    if (!kidCache.ContainsKey(kidName))
                    {
                        kidCache[kidName] = childSpi(kidName);
                    }
                }
                foreach (AbstractPreferences kid in cachedChildren())
                {
                    kid.removeSubtree();
                }
                kidCache.Clear();
                // The JDK also queues a node-removed event on the parent once the node is gone.
                // This stub queues none.
                removeNodeSpi();
                removed = true;
            }
        }

        public override string name()
        {
            return nodeName;
        }

        public override string absolutePath()
        {
            return path;
        }

        public override bool isUserNode()
        {
            return root == userRoot();
        }

        public override string ToString()
        {
            return (isUserNode() ? "User" : "System") + " Preference Node: " + absolutePath();
        }

        /// <summary>Writes this node's changes, and those of the nodes made below it, to the store.</summary>
        public override void flush()
        {
            AbstractPreferences[] kids;
            lock (@lock)
            {
                flushSpi();
                if (removed)
                {
                    return;
                }
                kids = cachedChildren();
            }
            foreach (AbstractPreferences kid in kids)
            {
                kid.flush();
            }
        }

        /// <summary>Brings this node, and the nodes made below it, up to date with the store.</summary>
        public override void sync()
        {
            AbstractPreferences[] kids;
            lock (@lock)
            {
                checkRemoved();
                syncSpi();
                kids = cachedChildren();
            }
            foreach (AbstractPreferences kid in kids)
            {
                kid.sync();
            }
        }

        protected bool isRemoved()
        {
            lock (@lock)
            {
                return removed;
            }
        }

        private void checkRemoved()
        {
            if (removed)
            {
                throw new java.lang.IllegalStateException("Node has been removed.");
            }
        }

        /// <summary>
        /// The JDK declares these service-provider methods protected abstract. Here they are
        /// public, so any caller can reach the store directly and bypass the argument checks and
        /// locking above.
        /// </summary>
        public abstract void putSpi(string key, string value);

        public abstract string getSpi(string key);

        public abstract void removeSpi(string key);

        public abstract void removeNodeSpi();

        public abstract string[] keysSpi();

        public abstract string[] childrenNamesSpi();

        public abstract AbstractPreferences childSpi(string name);

        public abstract void syncSpi();

        public abstract void flushSpi();

        /// <summary>J#'s clone(): a shallow copy.</summary>
        public new virtual object MemberwiseClone()
        {
            return base.MemberwiseClone();
        }
    }
}
