using System.Globalization;

namespace lornevia.util
{
    public partial class Preference
    {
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
