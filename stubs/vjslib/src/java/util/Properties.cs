// Stand-in for the J# runtime (vjslib): java.util.Properties, string keys and values with defaults (minimal: what
// java.lang.System needs; java.util's fuller version replaces it).
namespace java.util
{
    using System.Collections.Generic;

    public class Properties
    {
        protected Properties defaults;
        private readonly Dictionary<string, string> values = new Dictionary<string, string>();

        public Properties()
        {
        }

        public Properties(Properties defaults)
        {
            this.defaults = defaults;
        }

        public virtual string getProperty(string key)
        {
            string value;
            lock (values)
            {
                if (values.TryGetValue(key, out value))
                {
                    return value;
                }
            }
            return defaults != null ? defaults.getProperty(key) : null;
        }

        public virtual string getProperty(string key, string defaultValue)
        {
            return getProperty(key) ?? defaultValue;
        }

        public virtual object setProperty(string key, string value)
        {
            lock (values)
            {
                string old;
                values.TryGetValue(key, out old);
                values[key] = value;
                return old;
            }
        }
    }
}
