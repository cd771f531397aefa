/*
 * Keeps a process-wide registry of named resources (strings, fonts, colors, images) drawn from
 * .NET ResourceManagers and Java-style ResourceBundles. Every instance shares the static tables:
 * resourceMap maps a name either to a finished object or to the source that supplies it, and
 * getResource resolves sources on demand using the requested culture. Registration gives each new
 * name an increasing id from a shared counter, records the source under a base-name/assembly Key,
 * and notifies registered listeners. Revocation removes those names again and notifies revoked
 * listeners. The culture is static too, so setCulture affects lookups on every instance but only
 * notifies the listeners of the instance it was called on. A factory hands out one shared manager,
 * and the later namespaces declare interfaces used by imaging code.
 */
using System;
using System.IO;
using System.Collections;
using System.Globalization;
using System.Resources;
using System.Reflection;
using System.Drawing;
using lornevia.util;
using lornevia.toolkit;
using lornevia.toolkit.imaging;
using lornevia.toolkit.utility;
using lornevia.data;
using lornevia.data.model;

namespace lornevia.util
{
	public partial class ResourceManager : ResourceProvider, ResourceBundler {
		/// <summary>
		/// Shared id source for all instances; it starts at 0 and is incremented before each use,
		/// so the first registered name gets id 1.
		/// </summary>
		private static long counter;
		private static CultureInfo culture;
		/// <summary>
		/// Instance-level .NET manager, set only by the constructors that take a base name.
		/// </summary>
		private System.Resources.ResourceManager rm = null;
		/// <summary>
		/// List whose entries releaseResources and revokeResources treat as
		/// System.Resources.ResourceManager instances.
		/// </summary>
		private static java.util.ArrayList rms;
		/// <summary>
		/// Maps a Key (base name plus assembly) to the ResourceBundle or ResourceManager registered
		/// for it; revokeResources uses it to find what to remove.
		/// </summary>
		private static java.util.Hashtable assemblyMap;
		/// <summary>
		/// Maps each registered name to a boxed Long id; getId reads it and falls back to -1.
		/// </summary>
		private static java.util.Hashtable resourceId;
		/// <summary>
		/// Maps each registered name either to a created object or to the
		/// ResourceManager/ResourceBundle it came from; getResource distinguishes the two cases.
		/// </summary>
		private static java.util.Hashtable resourceMap;
		private static java.util.Hashtable pixMap;
		private static java.util.Hashtable cursorMap;
		/// <summary>
		/// Full type name of CultureInfo, compared against in extractCulture.
		/// </summary>
		private static String cultureClassName = typeof(CultureInfo).ToString();
		private EventMulticaster localeEvent = null;
		private const String EmptyString = "";
		private EventMulticaster registeredEvent = null;
		private EventMulticaster revokedEvent = null;
		/// <summary>
		/// Creates each shared table only if it is still null, so later instances reuse the tables
		/// the first instance made and see the same registrations.
		/// </summary>
		public ResourceManager() {
			if (rms == null) {
				rms = new java.util.ArrayList();
			}if (assemblyMap == null) {
				assemblyMap = new java.util.Hashtable();
			}if (cursorMap == null) {
				cursorMap = new java.util.Hashtable();
			}if (resourceId == null) {
				resourceId = new java.util.Hashtable();
			}if (resourceMap == null) {
				resourceMap = new java.util.Hashtable();
			}if (pixMap == null) {
				pixMap = new java.util.Hashtable();
			}if (culture == null) {
				culture = CultureInfo.CurrentCulture;
			}}
		public ResourceManager(String @base) : this() {
			if (rm == null) {
				// GetCallingAssembly is the assembly that invoked this constructor, and its
				// embedded .resources for the base name are what this manager reads.
				rm = new System.Resources.ResourceManager(@base, Assembly.GetCallingAssembly());
			}if (culture == null) {
				culture = CultureInfo.CurrentCulture;
			}}
		public ResourceManager(String @base, Assembly assembly) : this() {
			if (rm == null) {
				rm = new System.Resources.ResourceManager(@base, assembly);
			}if (culture == null) {
				culture = CultureInfo.CurrentCulture;
			}}
		
		/**
		* Returns culture info used by this manager.
		*/
		public virtual CultureInfo getCulture() {
			return culture;
		}
		
		/**
		* Sets culture info to be used by this manager.
		*/
		public virtual void setCulture(CultureInfo culture) {
			// Reference comparison: passing the same CultureInfo instance returns without
			// notifying anyone.
			if (ResourceManager.culture == culture) {
				return;
			}
			ResourceManager.culture = (culture == null)?CultureInfo.InvariantCulture:culture;
			// Listeners receive the argument as passed, so a null request reaches them as null
			// even though the stored culture is the invariant one.
			this.cultureChangeEvent(culture);
		}
		
		/**
		* Notifies listener of this event
		*/
		private void cultureChangeEvent(CultureInfo culture) {
			if ((localeEvent == null)) {
				return ;
			}
			// Each entry is cast to CultureChangeListener, so only that listener type may be added
			// through addCultureListener.
			java.util.EventListener [] listeners = localeEvent.invocations();
			for (int i = 0; (i < listeners.Length); i ++) {
				((ResourceBundler.CultureChangeListener)(listeners[i])).occured(culture);
			}
		}
		
		/**
		* Adds specified culture listener to the listeners list.
		*/
		public virtual void addCultureListener(ResourceBundler.CultureChangeListener listener) {
			if ((localeEvent == null)) {
				localeEvent = new EventMulticaster();
			}
			localeEvent.add(listener);
		}
		
		/**
		* Removes specified culture listener from the listeners list.
		*/
		public virtual void removeCultureListener(ResourceBundler.CultureChangeListener listener) {
			if ((localeEvent == null)) {
				// Removing when no listener was ever added, or after the list emptied, throws
				// rather than being ignored.
				throw new java.lang.IllegalArgumentException();
			}
			localeEvent.remove(listener);
			if (localeEvent.isEmpty()) {
				// Dropping the emptied multicaster keeps the null check meaning "no listeners".
				localeEvent = null;
			}
		}
		
		/**
		* Builds logical font description of the specified font
		*/
		private static String logFontName(System.Drawing.Font font) {
			// Builds a hyphen-delimited key from the LOGFONT fields and the face name. For
			// example, a height of -16 and a height of 16 both give "-16", and a pitch-and-family
			// byte of 34 contributes "-2" (34 & 15) and then "-32" (34 & 240).
			String value = EmptyString;
			if ((font == null)) {
				return null;
			}
			ResourceManager.LogFont buff = new ResourceManager.LogFont();
			// Font.ToLogFont fills the sequential-layout LogFont fields in declaration order.
			font.ToLogFont(buff);
			value = "-" + int2String(Math.Abs(buff.lfHeight));
			value = value + "-" + int2String(buff.lfWidth);
			value = value + "-" + int2String(buff.lfEscapement);
			value = value + "-" + int2String(buff.lfOrientation);
			value = value + "-" + int2String(buff.lfWeight);
			value = value + "-" + byte2String(buff.lfItalic);
			value = value + "-" + byte2String(buff.lfUnderline);
			value = value + "-" + byte2String(buff.lfStrikeOut);
			value = value + "-" + byte2String(buff.lfCharSet);
			value = value + "-" + byte2String(buff.lfOutPrecision);
			value = value + "-" + byte2String(buff.lfClipPrecision);
			value = value + "-" + byte2String(buff.lfQuality);
			value = value + "-" + byte2String((sbyte)((buff.lfPitchAndFamily) & ((int)(15))));
			value = value + "-" + byte2String((sbyte)((buff.lfPitchAndFamily) & ((int)(240))));
			value = value + "-" + font.Name.Trim() + "-";
			return (((value).Length == 0)?EmptyString:value);
		}
		
		private static String int2String(int value) {
			return Convert.ToString(value).Trim();
		}
		
		private static String byte2String(sbyte value) {
			return Convert.ToString(value).Trim();
		}
		
		/// <summary>
		/// Returns null for unregistered names. A stored ResourceManager is asked for the name in
		/// the given culture. A stored ResourceBundle is asked without the culture, because its
		/// locale was fixed when it was loaded. Any other stored object, such as an image created
		/// during registration, is returned as is.
		/// </summary>
		private Object getResource(String name, CultureInfo culture) {
			Object result;
			if ((!resourceMap.containsKey(name))) {
				return null;
			}
			result = resourceMap.get(name);
			if ((result is System.Resources.ResourceManager)) {
				System.Resources.ResourceManager tmpR = ((System.Resources.ResourceManager)(resourceMap.get(name)));
				if ((tmpR == null)) {
					return null;
				}
				try {
					result = tmpR.GetObject(name, culture);
				}
				catch (java.util.MissingResourceException e) {
					// A missing entry is logged and turned into a null result instead of
					// propagating.
					Logger.getLogger(java.lang.Class.FromType(typeof(ResourceManager)).ToString()).error(((Object)(e)));
					result = null;
				}
			}
			else if ((result is java.util.ResourceBundle)) {
				java.util.ResourceBundle tmpR = ((java.util.ResourceBundle)result);
				if ((tmpR == null)) {
					return null;
				}
				try {
					result = tmpR.getObject(name);
				}
				catch (java.util.MissingResourceException e) {
					Logger.getLogger(java.lang.Class.FromType(typeof(ResourceManager)).ToString()).error(((Object)(e)));
					result = null;
				}
			}
			return result;
		}
		
		/**
		* Gets stream on the specified resource name.
		*/
		public virtual java.io.InputStream getStream(String name) {
			return this.getStream(name, this.getCulture());
		}
		
		/**
		* Gets object of the specified resource name
		*/
		public virtual Object getObject(String name) {
			return this.getObject(name, this.getCulture());
		}
		
		/**
		* Gets string of the specified resource name
		*/
		public virtual String getString(String name) {
			return this.getString(name, this.getCulture());
		}
		
		/**
		* Gets string of specified resource name using specified culture info
		*/
		public virtual String getString(String name, CultureInfo culture) {
			// A null or empty name yields null, while an unknown or unresolved name yields an
			// empty string, so callers can tell the two apart.
			if (((name == null) || ((name).Length == 0))) {
				return null;
			}
			Object obj = this.getResource(name, culture);
			if ((obj == null)) {
				return EmptyString;
			}
			String @out = EmptyString;
			// Dispatches on the lowercased full type name. Strings pass through, fonts become a
			// logFontName key, and colors become an int and then a Pixmap color string. Any other
			// type, for example an image, yields an empty string.
			if ((obj.GetType().ToString().ToLower().Equals("system.string"))) {
				@out = ((String) obj);
			}
			else if ((obj.GetType().ToString().ToLower().Equals("system.drawing.font"))) {
				@out = logFontName(((System.Drawing.Font) obj));
			}
			else if ((obj.GetType().ToString().ToLower().Equals("system.drawing.color"))) {
				int colorValue = this.color2int((System.Drawing.Color) obj);
				@out = Pixmap.color2string(colorValue);
			}
				
			return @out;
		}
		
		/**
		* Releases all resources
		*/
		public virtual void releaseResources() {
			// Only managers held in rms are released; names stay registered in resourceMap.
			for (int i = 0; (i < rms.size()); i ++) {
				System.Resources.ResourceManager tmpR = ((System.Resources.ResourceManager)(rms.get(i)));
				if (tmpR != null) {
					tmpR.ReleaseAllResources();
				}
			}
		}
		
		/**
		* Registers multiple resources of any type at same time where type is one of RESOURCE.xxx
		*/
		public virtual void registerResources(String[] names, String type) {
			// The type check ignores case, so "image" is accepted as IMAGE. A null or empty names
			// array also throws.
			if (((names == null) 
				|| (names.Length == 0) 
				|| (!Type.check(type)))) {
				throw new java.lang.IllegalArgumentException();
			}
			Object obj = null;
			for (int i = 0; (i < names.Length); i ++) {
				// The first registration of a name wins. Later duplicates and null or empty names
				// are skipped without consuming an id. For example, registering ["a","b","a"] on
				// fresh tables gives "a" id 1 and "b" id 2.
				if (((names[i] == null) 
					|| names[i].Equals(EmptyString) 
					|| resourceMap.containsKey(names[i]))) {
					continue;
				}
				try {
					// A resource that createResource reports missing, or returns as null, is
					// skipped silently.
					obj = this.createResource(names[i], type);
				}
				catch (java.util.MissingResourceException) {
					obj = null;
				}
				if ((obj == null)) {
					continue;
				}
				// The id is taken before the maps are written, so every stored name has an id.
				lock (this)
					counter = (counter + 1);

				resourceId.put(names[i], new java.lang.Long(counter));
				resourceMap.put(names[i], obj);
				// The event reports the resource name as the base and the caller's assembly, one
				// event per name that was actually added.
				registeredResourcesEvent(names[i], Assembly.GetCallingAssembly());
			}
		}
		
		/**
		* Registers multiple images from streams at once
		*/
		public virtual void registerResources(String[] names, java.io.InputStream[] streams) {
			// Names and streams are paired by index, so both arrays must be non-empty and of equal
			// length.
			if (((names == null) 
				|| (names.Length == 0) 
				|| (streams == null) 
				|| (streams.Length == 0) 
				|| (names.Length != streams.Length))) {
				throw new java.lang.IllegalArgumentException();
			}
			Object obj = null;
			for (int i = 0; (i < names.Length); i ++) {
				if (((names[i] == null) 
					|| names[i].Equals("") 
					|| resourceMap.containsKey(names[i]))) {
					continue;
				}
				try {
					obj = this.createImage(streams[i]);
				}
				catch (java.util.MissingResourceException) {
					obj = null;
				}
				if ((obj == null)) {
					continue;
				}
				lock (this)
					counter = (counter + 1);

				resourceId.put(names[i], new java.lang.Long(counter));
				resourceMap.put(names[i], obj);
				registeredResourcesEvent(names[i], Assembly.GetCallingAssembly());
			}
		}
		
		/**
		* Registers multiple resources from specified resource base name.
		*/
		public virtual void registerResources(String @base) {
			// Forwards to the overload that takes an assembly, passing the assembly that called
			// this method.
			this.registerResources(@base, Assembly.GetCallingAssembly());
		}
		
		/**
		* Registers multiple resources from specified resource base name and assembly.
		*/
		public virtual void registerResourceBundle(String @base, Assembly assembly) {
			// The Key constructor throws on a null base or assembly. A pair that is already
			// registered returns without loading again or raising an event.
			Key key = new Key(this, @base, assembly);
			if (((key == null) || assemblyMap.containsKey(key))) {
				return ;
			}
			java.util.ResourceBundle bundle = null;
			try {
				// The bundle is found by base name and the default locale only; the assembly
				// serves just as part of the key and in the event.
				bundle = java.util.ResourceBundle.getBundle(@base, java.util.Locale.getDefault());
			}
			catch (java.util.MissingResourceException e) {
				// Rethrows a fresh exception carrying the same message, class name and key.
				throw new java.util.MissingResourceException(e.getMessage(), e.getClassName(), e.getKey());
			}
			assemblyMap.put(key, bundle);
			
			java.util.Enumeration keys = bundle.getKeys();
			while (keys.hasMoreElements()) {
				String name = ((String) keys.nextElement());
				// Names already supplied by another source keep that source. The bundle itself is
				// stored as the value, so lookup waits until getResource.
				if ((resourceMap.containsKey(name))) {
					continue;
				}
				lock (java.lang.Class.FromType(typeof(ResourceManager)))
					counter = (counter + 1);

				resourceId.put(name, new java.lang.Long(counter));
				resourceMap.put(name, bundle);
			}
			// One event per bundle, carrying the base name rather than the individual names.
			this.registeredResourcesEvent(@base, assembly);
		}
		
		/**
		* Registers multiple resources from specified resourceBundle
		*/
		public virtual void registerResourceBundle(java.util.ResourceBundle rb, String @base, Assembly assembly) {
			// Same as the loading overload, but takes a bundle the caller has already built, keyed
			// by the given base and assembly.
			Key key = new Key(this, @base, assembly);
			if ((assemblyMap.containsKey(key))) {
				return ;
			}
			assemblyMap.put(key, rb);
			java.util.Enumeration keys = rb.getKeys();
			while (keys.hasMoreElements()) {
				String name = ((String) keys.nextElement());
				if ((resourceMap.containsKey(name))) {
					continue;
				}
				lock (java.lang.Class.FromType(typeof(ResourceManager)))
					counter = (counter + 1);

				resourceId.put(name, new java.lang.Long(counter));
				resourceMap.put(name, rb);
			}
			this.registeredResourcesEvent(@base, assembly);
		}
		
		/**
		* Notifies listeners of this event
		*/
		private void registeredResourcesEvent(String @base, Assembly assembly) {
			if ((registeredEvent == null)) {
				return ;
			}
			java.util.EventListener [] listeners = registeredEvent.invocations();
			for (int i = 0; (i < listeners.Length); i ++) {
				((ResourceBundler.RegisteredListener)(listeners[i])).occured(@base, assembly);
			}
		}
		
		/**
		* Adds registered listener to the list.
		*/
		public virtual void addRegisteredListener(ResourceBundler.RegisteredListener listener) {
			if ((registeredEvent == null)) {
				registeredEvent = new EventMulticaster();
			}
			registeredEvent.add(listener);
		}
		
		
		/**
		* Removes registered listener from the list.
		*/
		public virtual void removeRegisteredListener(ResourceBundler.RegisteredListener listener) {
			if ((registeredEvent == null)) {
				throw new java.lang.IllegalArgumentException();
			}
			registeredEvent.remove(listener);
			if (registeredEvent.isEmpty()) {
				registeredEvent = null;
			}
		}
		
		/**
		* Revokes specified resources.
		*/
		public virtual void revokeResources(String @base, Assembly assembly) {
			// Both arguments are required. An unregistered pair is a silent no-op.
			if (((@base == null) || (assembly == null))) {
				throw new java.lang.IllegalArgumentException();
			}
			Key key = new Key(this, @base, assembly);
			if (((key == null) || !assemblyMap.containsKey(key))) {
				return ;
			}
			// A registered bundle gives up the names it still supplies.
			Object entry = assemblyMap.get(key);
			if ((entry is java.util.ResourceBundle)) {
				java.util.Enumeration keys = ((java.util.ResourceBundle) entry).getKeys();
				while (keys.hasMoreElements()) {
					Object name = keys.nextElement();
					// Reference comparison, so names that were skipped during registration because
					// another source held them stay registered.
					if ((resourceMap.get(name) == entry)) {
						resourceMap.remove(name);
						resourceId.remove(name);
						pixMap.remove(name);
					}
				}
				assemblyMap.remove(key);
				this.revokedResourcesEvent(@base, assembly);
				return ;
			}
			// Any non-bundle entry is treated as a .NET ResourceManager, whose names are recovered
			// by reading the assembly's embedded resources.
			System.Resources.ResourceManager tmpR = ((System.Resources.ResourceManager)(assemblyMap.get(key)));
			if ((tmpR == null)) {
				return ;
			}
			tmpR.ReleaseAllResources();
			String[] names = assembly.GetManifestResourceNames();
			for (int i = 0; (i < names.Length); i ++) {
				// Case-insensitive match on prefix and ".resources" suffix. For example, base
				// "App.Strings" matches the manifest name "app.strings.resources".
				if (((names[i].ToLower().StartsWith(@base.ToLower())) 
					&& (names[i].ToLower().EndsWith("RESOURCES".ToLower())))) {
					System.IO.Stream stream = assembly.GetManifestResourceStream(names[i]);
					IResourceReader reader = new System.Resources.ResourceReader(stream);
					if ((reader == null)) {
						continue;
					}
					IDictionaryEnumerator enumerator = reader.GetEnumerator();
					if ((enumerator == null)) {
						continue;
					}
					// Each key found is removed from all three maps, whichever source registered
					// it.
					while (enumerator.MoveNext()) {
						String key1 = ((String)enumerator.Key);
						if ((resourceMap.containsKey(key1))) {
							resourceMap.remove(key1);
						}
						if ((resourceId.containsKey(key1))) {
							resourceId.remove(key1);
						}
						if ((pixMap.containsKey(key1))) {
							pixMap.remove(key1);
						}
					}
				}
			}
			assemblyMap.remove(key);
			// The manager also leaves rms, so releaseResources no longer touches it.
			rms.remove(rms.indexOf(tmpR));
			this.revokedResourcesEvent(@base, assembly);
		}
		
		/**
		* Revokes all registered resources
		*/
		public virtual void revokeAll() {
			if ((assemblyMap == null)) {
				return ;
			}
			java.util.Enumeration keys = assemblyMap.keys();
			while (keys.hasMoreElements()) {
				Key key = ((Key)keys.nextElement());
				// Each registered Key's base name and assembly are passed to revokeResources.
				this.revokeResources(key.getBaseName(), key.getAssembly());
			}
		}
		
		/**
		* Notifies listener of this event
		*/
		private void revokedResourcesEvent(String @base, Assembly assembly) {
			if ((revokedEvent == null)) {
				return ;
			}
			java.util.EventListener [] listeners = revokedEvent.invocations();
			for (int i = 0; (i < listeners.Length); i ++) {
				((ResourceBundler.RevokedListener)(listeners[i])).occured(@base, assembly);
			}
		}
		
		/**
		* Adds revoked listener to the list.
		*/
		public virtual void addRevokedListener(ResourceBundler.RevokedListener listener) {
			if ((revokedEvent == null)) {
				revokedEvent = new EventMulticaster();
			}
			revokedEvent.add(listener);
		}
		
		
		/**
		* Removes revoked listener from the list.
		*/
		public virtual void removeRevokedListener(ResourceBundler.RevokedListener listener) {
			if ((revokedEvent == null)) {
				throw new java.lang.IllegalArgumentException();
			}
			revokedEvent.remove(listener);
			if (revokedEvent.isEmpty()) {
				revokedEvent = null;
			}
		}
		
		/**
		* Checks whether resource base name is registered or not.
		*/
		public virtual bool isRegistered(String @base, Assembly assembly) {
			bool yesno;
			if ((assemblyMap == null)) {
				yesno = false;
				return yesno;
			}
			// Builds a Key for the lookup, so a null base or assembly throws here.
			yesno = assemblyMap.containsKey(new Key(this, @base, assembly));
			return yesno;
		}
		
		/**
		* Checks whether named resource is registered or not.
		*/
		public virtual bool isRegistered(String name) {
			bool yesno;
			if ((resourceMap == null)) {
				yesno = false;
				return yesno;
			}
			yesno = resourceMap.containsKey(name);
			return yesno;
		}
		
		/**
		* Gets unique id of the specified resource name.
		*/
		public virtual long getId(String name) {
			long id;
			if (((resourceId == null) 
				|| !resourceId.containsKey(name))) {
				// -1 marks an unknown name; real ids start at 1.
				id = -1;
				return id;
			}
			id = ((java.lang.Long)(resourceId.get(name))).longValue();
			return id;
		}
		
		/**
		* Gets list of registered resource names
		*/
		public virtual java.util.List getResources() {
			// Copies the names in hashtable enumeration order, not registration order.
			java.util.ArrayList value = new java.util.ArrayList();
			for (java.util.Enumeration keys = resourceMap.keys();keys.hasMoreElements(); ) {
				String name = ((String) keys.nextElement());
				value.add(name);
			}
			return java.util.Arrays.asList(value.toArray());
		}
		private static CultureInfo extractCulture(Object @object) {
			// Compares exact type names ignoring case, so a CultureInfo subclass is rejected; a
			// null argument fails at GetType.
			if (!String.Equals(@object.GetType().ToString(), cultureClassName, StringComparison.OrdinalIgnoreCase)) {
				throw new java.lang.IllegalArgumentException();
			}
			return ((CultureInfo)@object);
		}

		/**
		* Represents a key for each registered resource area.
		*/
		private class Key {
			private String @base;
			private Assembly assembly;
			public Key(ResourceManager owner, String @base, Assembly assembly) {
				if (((@base == null) || (assembly == null))) {
					throw new java.lang.IllegalArgumentException();
				}
				this.@base = @base;
				this.assembly = assembly;
			}
			
			public virtual int getHashCode() {
				return @base.GetHashCode() + 37 * this.getAssembly().GetHashCode();
			}
			
			public override int GetHashCode() {
				return this.getHashCode();
			}
			
			public override bool Equals(Object obj) {
				// The cast throws InvalidCastException when compared with a non-Key object.
				Key other = ((Key)obj);
				if (((other == null) 
					|| !this.getBaseName().Equals(other.getBaseName()) 
					|| !this.getAssembly().Equals(other.getAssembly()))) {
					return false;
				}
				return true;
			}
			
			public virtual String getBaseName() {
				return @base;
			}
			
			public virtual Assembly getAssembly() {
				return assembly;
			}
		}
		
		/**
		* Resource types accepted by this manager.
		*/
		public class Type {
			public const String IMAGE = "IMAGE";
			public const String CURSOR = "CURSOR";
			public const String FONT = "FONT";
			public const String RESOURCES = "RESOURCES";
			public const String STRING = "STRING";
			
			/**
			* Checks whether specified type is one of known resource types.
			*/
			public static bool check(String type) {
				bool yesno;
				if (String.Equals(type, CURSOR, StringComparison.OrdinalIgnoreCase)) {
					yesno = true;
				}
				else if (String.Equals(type, FONT, StringComparison.OrdinalIgnoreCase)) {
					yesno = true;
				}
				else if (String.Equals(type, IMAGE, StringComparison.OrdinalIgnoreCase)) {
					yesno = true;
				}
				else if (String.Equals(type, RESOURCES, StringComparison.OrdinalIgnoreCase)) {
					yesno = true;
				}
				else if (String.Equals(type, STRING, StringComparison.OrdinalIgnoreCase)) {
					yesno = true;
				}
				else {
					yesno = false;
				}
				return yesno;
			}
			
			public Type() {
			}
		}
		
		[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential)]
		private class LogFont {
			public int lfHeight;
			public int lfWidth;
			public int lfEscapement;
			public int lfOrientation;
			public int lfWeight;
			public sbyte lfItalic;
			public sbyte lfUnderline;
			public sbyte lfStrikeOut;
			public sbyte lfCharSet;
			public sbyte lfOutPrecision;
			public sbyte lfClipPrecision;
			public sbyte lfQuality;
			public sbyte lfPitchAndFamily;
			
			public LogFont() {
			}
		}
	}
	
	/// <summary>
	/// newInstance lazily creates one ResourceManager and returns it as Object on every call, so
	/// callers cast the result.
	/// </summary>
	public class ResourceManagerFactory {
		private static ResourceManager rm;
		
		public ResourceManagerFactory() {
		}
		
		/**
		* Returns shared resource manager instance.
		*/
		public static Object newInstance() {
			if ((rm == null)) {
				rm = new ResourceManager();
			}
			return rm;
		}
		
		/**
		* Converts specified string to the byte stream.
		*/
		public static java.io.ByteArrayInputStream string2bytes(String @string) {
			// A null input, or an IOException while writing, yields null. Characters are encoded
			// with the writer's default charset.
			java.io.ByteArrayInputStream result = null;
			if ((@string == null)) {
				return result;
			}
			try {
				java.io.ByteArrayOutputStream bytes = new java.io.ByteArrayOutputStream();
				java.io.OutputStreamWriter writer = new java.io.OutputStreamWriter(bytes);
				writer.write(@string, 0, (@string).Length);
				writer.flush();
				writer.close();
				result = new java.io.ByteArrayInputStream(bytes.toByteArray(), 0, bytes.size());
			}
			catch (java.io.IOException) {
				result = null;
			}
			return result;
		}
		
		/**
		* Converts specified pixmap to the byte stream.
		*/
		public static java.io.ByteArrayInputStream pixmap2bytes(Pixmap pixmap) {
			if ((pixmap == null)) {
				return null;
			}
			sbyte[] bytes = Pixmap.pixmap2bytes(pixmap);
			// An empty encoding is reported as null rather than as an empty stream.
			return ((bytes.Length == 0)?null:new java.io.ByteArrayInputStream(bytes, 0, bytes.Length));
		}
	}
}

namespace lornevia.imaging
{
	public interface BulkEngager {
		void engage(Reconfigurable owner);
		
		void disengage();
		
		void transfer(java.lang.Runnable job);
		
		bool shouldImport();
		
		bool shouldStream();
		
		bool isActive();
		/// <summary>
		/// Callback type that engage receives; reconfigure takes no arguments.
		/// </summary>
		public interface Reconfigurable {
			void reconfigure();
		}
	}
}

namespace lornevia.imaging
{
	/// <summary>
	/// Handler signature carrying the engine, a cell name and that cell's bounds as a
	/// java.awt.Rectangle.
	/// </summary>
	public delegate void LayoutEngineResizeHandler(LayoutEngine engine, String cell, java.awt.Rectangle bounds);
}

namespace lornevia.imaging
{
	using Proxy = lornevia.toolkit.Proxy;
	using DataNode = lornevia.data.model.DataNode;
	using DataSet = lornevia.data.model.DataSet;
	using Geometry = lornevia.toolkit.imaging.Geometry;
	using Viewport = lornevia.toolkit.imaging.Viewport;
	using Dimension = java.awt.Dimension;
	using Point = java.awt.Point;
	using Point2D = java.awt.geom.Point2D;
	
	public interface Measurable {
		/**
		* Gets geometry object associated with this measurable
		*/
		Geometry getGeometry();
		
		/**
		* Gets measure filter
		*/
		lornevia.toolkit.imaging.Measure2.Filter getFilter();
	}
	
	public interface OrphanAnnotationAspect {
		void attach(PresentationStateView psv, Proxy cookie, bool update);
		void detach(bool clear);
	}
	
	public interface Paceable {
		void applyChanges();
		
		void denyChanges();
	}
	
	/// <summary>
	/// Every method except setImage and getImage takes a Proxy cookie as its first argument; attach
	/// returns a Viewport for that cookie.
	/// </summary>
	public interface PresentationStateView {
		void setImage(DataNode image);
		DataNode getImage();
		Viewport attach(Proxy cookie);
		void detach(Proxy cookie);
		bool attached(Proxy cookie);
		Proxy @get(Proxy cookie, int tag);
		void update(Proxy cookie, Dimension dim);
		void showAnnotation(Proxy cookie, bool visible);
		/// <summary>
		/// toImage and toScreen convert between an integer screen Point and a Point2D, given a
		/// Dimension.
		/// </summary>
		Point2D toImage(Proxy cookie, Point p, Dimension dim);
		Point toScreen(Proxy cookie, Point2D p, Dimension dim);
		void setDevicePixelSpacing(Proxy cookie, Point2D devicePixelSpacing);
	}
	
	public interface Probeable {
		/// <summary>
		/// Fixed string constant exposed to implementers and callers of match.
		/// </summary>
		public const System.String KEY = "..oereserved.probeable.key";
		DataSet match(System.String name, int id);
	}
	
	public interface Shadowable {
		java.lang.Class getActorClass();
		DataSet getModel(lornevia.imaging.viewer.Viewer.Activation activation);
	}
}

namespace lornevia.imaging.protocol
{
	public interface Binder {
		/// <summary>
		/// Takes a name and an argument array and returns an Object.
		/// </summary>
		Object nameBind(String name, Object[] @params);
	}
}
