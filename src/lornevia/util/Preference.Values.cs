using System.Globalization;
using lornevia.data.model;

namespace lornevia.util
{
    public partial class Preference
    {
	/// <summary>
	/// Reads the data entity of a resource: the one named by the preference key (of the relay's
	/// root class), else the given resource. Nothing to read gives null; a resource that can't
	/// be read or parsed is logged and gives null too.
	/// </summary>
	public static DataEntity getDataEntity(DataReader.Relay relay, string key, string resource) 
	{
		java.lang.Class klass = relay.root();
		
		string s = key == null ? resource : getString(klass, key, resource);
		
		if (s == null) 
		{
			return null;
		}
		
		try 
		{
			java.io.Reader reader = getReader(klass, s);
			
			try 
			{
				return DataReader.read(reader, relay, null);
			}
			finally 
			{
				reader.close();
			}
		}
		catch (java.lang.Exception e) 
		{
			logger(klass).error("unable to read " + s + ": " + Platform.toString(e));
			
			return null;
		}
	}
	
	/// <summary>
	/// Copies every value stored in the preference node into all, keyed by its name.
	/// </summary>
	private static void extract(java.util.Map all, java.util.prefs.Preferences node) 
	{
		string[] keys = node.keys();
		
		for (int i = 0; i < keys.Length; i++) 
		{
			string value = node.get(keys[i], null);
			
			if (value != null) 
			{
				all.put(keys[i], value);
			}
		}
	}
	
	/// <summary>
	/// Returns the preference of the given class and key as a boolean: "true" or "false" in any
	/// case, as setBoolean stores it. A missing or unreadable value gives def.
	/// </summary>
	public static bool getBoolean(java.lang.Class klass, string key, bool def) 
	{
		string s = getString(klass, key, null);
		
		if (s != null) 
		{
			s = s.Trim();
			
			if (string.Compare(s, "true", true, CultureInfo.InvariantCulture) == 0) 
			{
				return true;
			}
			
			if (string.Compare(s, "false", true, CultureInfo.InvariantCulture) == 0) 
			{
				return false;
			}
		}
		
		return def;
	}
	
	/// <summary>
	/// Returns the preference of the given class and key as a decimal int; a missing or
	/// unreadable value gives def.
	/// </summary>
	public static int getInt(java.lang.Class klass, string key, int def) 
	{
		string s = getString(klass, key, null);
		
		int value;
		
		if (s != null && int.TryParse(s.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out value)) 
		{
			return value;
		}
		
		return def;
	}
	
	/// <summary>
	/// Returns the preference of the given class and key as a double written with a '.'; a
	/// missing or unreadable value gives def.
	/// </summary>
	public static double getDouble(java.lang.Class klass, string key, double def) 
	{
		string s = getString(klass, key, null);
		
		double value;
		
		if (s != null && double.TryParse(s.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out value)) 
		{
			return value;
		}
		
		return def;
	}
    }
}
