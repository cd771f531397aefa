/*
 * Resolves settings by name: a system property wins, and the appSettings table loaded once at
 * startup is the fallback. Both loadProperties overloads read a properties stream and write each
 * key through to system properties, but only where no non-empty value exists yet. Earlier sources
 * therefore keep priority over later loads.
 */
namespace lornevia.c4.utilities
{
	using System;
	public class Configuration
	{
		private static java.util.Properties properties;
		/// <summary>
		/// The table holds the appSettings of the program's .config file, so a setting such as
		/// lornevia.c4.Hub.Connect can be given there; a system property of the same name wins.
		/// </summary>
		static Configuration()
		{
			properties = new java.util.Properties();
			System.Collections.Specialized.NameValueCollection settings = System.Configuration.ConfigurationManager.AppSettings;
			foreach (string key in settings.AllKeys)
			{
				properties.put(key, settings[key]);
			}
		}
		private Configuration()
		{
		}
		public static string get(string property)
		{
			string value = null;
			value = java.lang.System.getProperty(property);
			if (value == null && properties.containsKey(property))
			{
				value = (string)properties.get(property);
			}
			return value;
		}
		public static string get(string property, string def)
		{
			string value = get(property);
			if (value == null)
			{
				value = def;
			}
			return value;
		}
		/// <summary>
		/// Writes into the system properties, so the value shadows any appSettings entry of the
		/// same name in later get calls.
		/// </summary>
		public static void set(string name, string value)
		{
			java.util.Properties properties = java.lang.System.getProperties();
			properties.setProperty(name, value);
			java.lang.System.setProperties(properties);
		}
		/// <summary>
		/// A null spec loads nothing and the loop sees no keys. A leading "/" is stripped, so
		/// "/a.b" fills "a.b". Keys that already have a non-empty value are left untouched.
		/// </summary>
		public static void loadProperties(string spec)
		{
			java.util.Properties newProperties = new java.util.Properties();
			if (spec != null)
			{
				newProperties.load(getInputStream(spec));
			}
			java.util.Enumeration e = newProperties.keys();
			while (e.hasMoreElements())
			{
				string key = (string)e.nextElement();
				string value = (string)newProperties.get(key);
				if (key.StartsWith("/"))
				{
					key = key.Substring(1);
				}
				string existingValue = get(key);
				if (existingValue == null || existingValue.Equals(""))
				{
					set(key, value);
				}
			}
		}
		public static void loadProperties(java.lang.Class klass, string graft)
		{
			java.util.Properties newProperties = new java.util.Properties();
			// The computed path is itself looked up as a setting, and its value names the stream
			// to load; if that setting is absent, nothing is loaded.
			string resource = get(path(klass, graft));
			if (resource != null)
			{
				newProperties.load(getInputStream(resource));
			}
			java.util.Enumeration e = newProperties.keys();
			while (e.hasMoreElements())
			{
				string key = (string)e.nextElement();
				string value = (string)newProperties.get(key);
				if (key.StartsWith("/"))
				{
					key = key.Substring(1);
				}
				string existingValue = get(key);
				if (existingValue == null || existingValue.Equals(""))
				{
					set(key, value);
				}
			}
		}
		/// <summary>
		/// Keeps the package prefix up to and including the last dot and turns dots into slashes:
		/// class a.b.C with key "x.properties" gives "a/b/x.properties". Array classes are
		/// rejected.
		/// </summary>
		public static string path(java.lang.Class klass, string key)
		{
			string name = klass.getName();
			if (klass.isArray())
			{
				throw new java.lang.IllegalArgumentException();
			}
			int index = name.LastIndexOf('.');
			if (index >= 0)
			{
				name = name.Substring(0, index + 1);
			}
			name = name.Replace('.', '/');
			return name + key;
		}
		public static java.io.InputStream getInputStream(string path)
		{
			java.io.InputStream retval = null;
			int index = path.IndexOf(":");
			string scheme = index >= 0 ? path.Substring(0, index) : null;
			if ("file".Equals(scheme))
			{
				retval = new java.io.FileInputStream(path.Substring(index + 3));
			}
			if (retval == null)
			{
				throw new java.lang.IllegalArgumentException("invalid resource name: " + path);
			}
			return retval;
		}
	}
}
