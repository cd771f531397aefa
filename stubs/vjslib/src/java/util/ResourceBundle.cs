// Stand-in for the J# runtime (vjslib): java.util.ResourceBundle, named resources looked up for a locale. getBundle
// tries baseName_language_COUNTRY, baseName_language and baseName (for the locale asked, then for the default one),
// each as a ResourceBundle class in the loaded assemblies or as a .properties file (an embedded resource of that name,
// or a file under the program's folder); the more general bundles found become the parents that lookups fall back on.
namespace java.util
{
    using System;
    using System.IO;
    using System.Reflection;

    public abstract class ResourceBundle
    {
        protected ResourceBundle parent;
        private Locale locale;

        protected ResourceBundle()
        {
        }

        public static ResourceBundle getBundle(string baseName)
        {
            return getBundle(baseName, Locale.getDefault());
        }

        /// <summary>
        /// Every call loads and builds its bundles afresh, whereas Java caches them, so two calls
        /// there for the same name and locale return the same instance.
        /// </summary>
        public static ResourceBundle getBundle(string baseName, Locale locale)
        {
            if (baseName == null || locale == null)
            {
                throw new java.lang.NullPointerException();
            }
            ResourceBundle bundle = findChain(baseName, locale);
            // The default locale is tried only when nothing at all was found for the locale asked,
            // even the bare baseName. Java searches the default locale's names before it falls
            // back on baseName, so with bundles Msgs and Msgs_en, locale fr and default en, Java
            // returns Msgs_en but this stub returns Msgs.
            if (bundle == null && !locale.Equals(Locale.getDefault()))
            {
                bundle = findChain(baseName, Locale.getDefault());
            }
            if (bundle == null)
            {
                throw new MissingResourceException(
                    "Can't find bundle for base name " + baseName + ", locale " + locale, baseName + "_" + locale, "");
            }
            return bundle;
        }

        /// <summary>The most specific bundle of the locale, its parents set to the more general ones.</summary>
        private static ResourceBundle findChain(string baseName, Locale locale)
        {
            // The locale's variant is ignored here; Java also tries
            // baseName_language_COUNTRY_variant first.
            string[] names =
            {
                baseName,
                locale.getLanguage().Length != 0 ? baseName + "_" + locale.getLanguage() : null,
                locale.getCountry().Length != 0 ? baseName + "_" + locale.getLanguage() + "_" + locale.getCountry() : null
            };
            ResourceBundle result = null;
            foreach (string name in names)
            {
                if (name == null)
                {
                    continue;
                }
                ResourceBundle bundle = load(name);
                if (bundle != null)
                {
                    // Every bundle except the bare baseName gets the whole locale asked for, so
                    // baseName_fr loaded for fr_FR reports fr_FR; Java takes the locale from the
                    // bundle's own name suffix and would report fr.
                    bundle.locale = name == baseName ? new Locale("") : locale;
                    if (result != null)
                    {
                        bundle.setParent(result);
                    }
                    result = bundle;
                }
            }
            return result;
        }

        private static ResourceBundle load(string name)
        {
            Type type = findType(name);
            if (type != null && typeof(ResourceBundle).IsAssignableFrom(type) && !type.IsAbstract)
            {
                try
                {
                    return (ResourceBundle)Activator.CreateInstance(type);
                }
                catch (MissingMethodException)
                {
                }
            }
            string resourceName = name.Replace('/', '.') + ".properties";
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (assembly.IsDynamic)
                {
                    continue;
                }
                foreach (string manifestName in assembly.GetManifestResourceNames())
                {
                    if (manifestName == resourceName || manifestName.EndsWith("." + resourceName))
                    {
                        using (Stream stream = assembly.GetManifestResourceStream(manifestName))
                        {
                            return new PropertyResourceBundle(new StreamInput(stream));
                        }
                    }
                }
            }
            string file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory,
                name.Replace('.', Path.DirectorySeparatorChar).Replace('/', Path.DirectorySeparatorChar) + ".properties");
            if (File.Exists(file))
            {
                using (Stream stream = File.OpenRead(file))
                {
                    return new PropertyResourceBundle(new StreamInput(stream));
                }
            }
            return null;
        }

        private static Type findType(string name)
        {
            string netName = name.Replace('$', '+');
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type t = assembly.GetType(netName, false);
                if (t != null)
                {
                    return t;
                }
            }
            return null;
        }

        public string getString(string key)
        {
            return (string)getObject(key);
        }

        public string[] getStringArray(string key)
        {
            return (string[])getObject(key);
        }

        /// <summary>The key's object from this bundle or else its parents; MissingResourceException when none has it.</summary>
        public object getObject(string key)
        {
            object obj = handleGetObject(key);
            if (obj == null)
            {
                if (parent != null)
                {
                    obj = parent.getObject(key);
                }
                if (obj == null)
                {
                    throw new MissingResourceException(
                        "Can't find resource for bundle " + com.ms.vjsharp.lang.ObjectImpl.javaClassName(GetType()) + ", key " + key,
                        com.ms.vjsharp.lang.ObjectImpl.javaClassName(GetType()), key);
                }
            }
            return obj;
        }

        public virtual Locale getLocale()
        {
            return locale;
        }

        protected virtual void setParent(ResourceBundle parent)
        {
            this.parent = parent;
        }

        public abstract object handleGetObject(string key);

        public abstract Enumeration getKeys();

        /// <summary>J#'s clone(): a shallow copy.</summary>
        public new virtual object MemberwiseClone()
        {
            return base.MemberwiseClone();
        }

        /// <summary>A .NET stream read as a java.io.InputStream.</summary>
        private sealed class StreamInput : java.io.InputStream
        {
            private readonly Stream stream;

            internal StreamInput(Stream stream)
            {
                this.stream = stream;
            }

            public override int read()
            {
                return stream.ReadByte();
            }

            public override int read(sbyte[] b, int off, int len)
            {
                if (len == 0)
                {
                    return 0;
                }
                byte[] buffer = new byte[len];
                int n = stream.Read(buffer, 0, len);
                if (n <= 0)
                {
                    return -1;
                }
                Buffer.BlockCopy(buffer, 0, b, off, n);
                return n;
            }
        }
    }
}
