// Stand-in for the J# runtime (vjslib): java.util.PropertyResourceBundle, a ResourceBundle read from a .properties
// stream.
namespace java.util
{
    public class PropertyResourceBundle : ResourceBundle
    {
        private readonly Properties lookup = new Properties();

        public PropertyResourceBundle(java.io.InputStream stream)
        {
            lookup.load(stream);
        }

        public override object handleGetObject(string key)
        {
            if (key == null)
            {
                throw new java.lang.NullPointerException();
            }
            return lookup.get(key);
        }

        /// <summary>This bundle's keys and its parents'.</summary>
        public override Enumeration getKeys()
        {
            Properties all = new Properties();
            if (parent != null)
            {
                Enumeration e = parent.getKeys();
                while (e.hasMoreElements())
                {
                    string k = (string)e.nextElement();
                    all.put(k, k);
                }
            }
            all.putAll(lookup);
            return all.keys();
        }
    }
}
