// Stand-in for the J# runtime (vjslib): the preference trees used when no PreferencesFactory is named, kept in memory
// for the life of the process.
namespace java.util.prefs
{
    using System.Collections.Generic;

    internal sealed class MemoryPreferences : AbstractPreferences
    {
        private readonly Dictionary<string, string> values = new Dictionary<string, string>();
        private readonly Dictionary<string, MemoryPreferences> children = new Dictionary<string, MemoryPreferences>();

        private MemoryPreferences(MemoryPreferences parent, string name) : base(parent, name)
        {
            newNode = true;
        }

        public override void putSpi(string key, string value)
        {
            values[key] = value;
        }

        public override string getSpi(string key)
        {
            string value;
            return values.TryGetValue(key, out value) ? value : null;
        }

        public override void removeSpi(string key)
        {
            values.Remove(key);
        }

        public override void removeNodeSpi()
        {
            MemoryPreferences parent = (MemoryPreferences)base.parent();
            parent.children.Remove(name());
        }

        public override string[] keysSpi()
        {
            string[] result = new string[values.Count];
            values.Keys.CopyTo(result, 0);
            return result;
        }

        public override string[] childrenNamesSpi()
        {
            string[] result = new string[children.Count];
            children.Keys.CopyTo(result, 0);
            return result;
        }

        public override AbstractPreferences childSpi(string name)
        {
            MemoryPreferences child;
            if (!children.TryGetValue(name, out child))
            {
                child = new MemoryPreferences(this, name);
                children[name] = child;
            }
            return child;
        }

        public override void syncSpi()
        {
        }

        /// <summary>
        /// Both hooks are empty, so flush() and sync() never write or read anything. With the JDK's
        /// default factories, flush would persist nodes to a backing store.
        /// </summary>
        public override void flushSpi()
        {
        }

        internal sealed class Factory : PreferencesFactory
        {
            private readonly MemoryPreferences user = new MemoryPreferences(null, "");
            private readonly MemoryPreferences system = new MemoryPreferences(null, "");

            public Preferences systemRoot()
            {
                return system;
            }

            public Preferences userRoot()
            {
                return user;
            }
        }
    }
}
