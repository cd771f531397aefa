/*
 * Preference store addressed by a path and a key, with a get and set pair for each of string, int,
 * boolean, long and double. Every getter takes a def argument of the same type as the value.
 */
namespace lornevia.c4.services
{
	using System;
	
	public interface PreferenceService : Service
	{
		public const System.String SERVICE_NAME = "PreferenceService";

		AsyncResult getString(System.String path, System.String key, System.String def);
		
		AsyncResult setString(System.String path, System.String key, System.String value);
		
		AsyncResult getInt(System.String path, System.String key, System.Int32 def);
		
		AsyncResult setInt(System.String path, System.String key, System.Int32 value);
		
		AsyncResult getBoolean(System.String path, System.String key, bool def);
		
		AsyncResult setBoolean(System.String path, System.String key, bool value);
		
		AsyncResult getLong(System.String path, System.String key, long def);
		
		AsyncResult setLong(System.String path, System.String key, long value);
		
		AsyncResult getDouble(System.String path, System.String key, double def);
		
		AsyncResult setDouble(System.String path, System.String key, double value);
		
		/// <summary>
		/// Removes a single key under the path.
		/// </summary>
		AsyncResult remove(System.String path, System.String key);
		
		/// <summary>
		/// This overload takes only the path, with no key.
		/// </summary>
		AsyncResult remove(System.String path);
		
		/// <summary>
		/// getKeys lists the keys under a path, while getChildNames lists its child paths.
		/// </summary>
		AsyncResult getKeys(System.String path);
		
		AsyncResult getChildNames(System.String path);

		/// <summary>
		/// flush takes no path, so it applies to the whole store.
		/// </summary>
		AsyncResult flush();
	}
} 
