// Stand-in for the J# runtime (vjslib): java.util.prefs.Preferences, a node of the user or system tree of preferences.
// The trees come from the PreferencesFactory whose class the system property "java.util.prefs.PreferencesFactory"
// names when they are first asked for; without one, the trees are kept in memory for the process's life.
namespace java.util.prefs
{
    public abstract class Preferences
    {
        public const int MAX_KEY_LENGTH = 80;
        public const int MAX_VALUE_LENGTH = 8 * 1024;
        public const int MAX_NAME_LENGTH = 80;

        private static PreferencesFactory factory;

        protected Preferences()
        {
        }

        private static PreferencesFactory getFactory()
        {
            lock (typeof(Preferences))
            {
                if (factory == null)
                {
                    string name = java.lang.System.getProperty("java.util.prefs.PreferencesFactory");
                    if (name != null)
                    {
                        try
                        {
                            factory = (PreferencesFactory)java.lang.Class.forName(name).newInstance();
                        }
                        catch (System.Exception e)
                        {
                            throw new java.lang.InternalError("Can't instantiate Preferences factory " + name, e);
                        }
                    }
                    else
                    {
                        // When the property is unset, the JDK first looks for a PreferencesFactory
                        // service provider and then falls back to its platform's persistent
                        // factory. This stub skips both and always uses the in-memory trees.
                        factory = new MemoryPreferences.Factory();
                    }
                }
                return factory;
            }
        }

        public static Preferences userRoot()
        {
            return getFactory().userRoot();
        }

        public static Preferences systemRoot()
        {
            return getFactory().systemRoot();
        }

        public static Preferences userNodeForPackage(java.lang.Class c)
        {
            return userRoot().node(nodeName(c));
        }

        public static Preferences systemNodeForPackage(java.lang.Class c)
        {
            return systemRoot().node(nodeName(c));
        }

        /// <summary>"/a/b/c" for a class of package a.b.c, "/&lt;unnamed&gt;" for one of no package.</summary>
        private static string nodeName(java.lang.Class c)
        {
            if (c.isArray())
            {
                throw new java.lang.IllegalArgumentException("Arrays have no associated preferences node.");
            }
            string className = c.getName();
            int pkgEndIndex = className.LastIndexOf('.');
            if (pkgEndIndex < 0)
            {
                return "/<unnamed>";
            }
            return "/" + className.Substring(0, pkgEndIndex).Replace('.', '/');
        }

        public abstract void put(string key, string value);

        public abstract string get(string key, string def);

        public abstract void remove(string key);

        public abstract void clear();

        public abstract string[] keys();

        public abstract string[] childrenNames();

        public abstract Preferences parent();

        public abstract Preferences node(string pathName);

        public abstract bool nodeExists(string pathName);

        public abstract void removeNode();

        public abstract string name();

        public abstract string absolutePath();

        public abstract bool isUserNode();

        public abstract void flush();

        public abstract void sync();
    }
}
