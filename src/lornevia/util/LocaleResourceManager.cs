#if !JDK_COMPATIBLE

namespace lornevia.util
{
	using System;
	using System.Collections;
	using System.Globalization;
	using System.IO;
	using System.Resources;
	using System.Reflection;
	using System.Threading;
	using java.util;
	
	using lornevia.data.model;
	
	///
	///<summary>
	/// Provides an Underlying Lookup Service for other resources who need to 
	///	load and query resource bundles for resources defined as part of their
	/// inheriting a InitProperties load method.  Chances are they don't need 
	/// to call any methods on this classes instance, but on the classes instance
	/// they use.
	///</summary>
	///
	public partial class LocaleResourceManager : LocaleResourceProvider
	{
		#region Main
		private static LocaleResourceManager getInstance()
		{
			if(globalRM == null)
				return globalRM = new LocaleResourceManager();
			
			else
				return globalRM;
        }

		public LocaleResourceManager()
		{
			if (resourceCache == null)
				resourceCache = new java.util.Hashtable();

			if (uiLocale == null)
				uiLocale = getDefaultUILocale();

			if (formatLocale == null)
				formatLocale = getDefaultFormatLocale();
			
			if(missingSatResourceFiles == null)
				missingSatResourceFiles = new HashSet();
			
			if(missingResourceBundleFiles == null)
				missingResourceBundleFiles = new HashSet();
			
			if(!checkedPrefs)
			{
				checkedPrefs = true;
				checkResourceBundles = Preference.getBoolean(java.lang.Class.FromType(typeof(LocaleResourceManager)), "LocaleResourceManager.UseResourceBundles", false);
			}
		}
		#endregion //Main
        #region Public Methods
        
		///<summary>
		/// Returns the Locales currently being used by the resource manager
		///</summary>
		public virtual string getUILocale()
		{
			if(uiLocale == null)
			{
				uiLocale = getDefaultUILocale();
			}
			return uiLocale.ToString();
		}

		public virtual string getFormatLocale()
		{
			if(formatLocale == null)
			{
				formatLocale = getDefaultFormatLocale();
			}
			return formatLocale.ToString();
		}
		///<summary>
		/// Sets the Locales which will be used by load the appropriate satellite assemblies
		///</summary>
		public virtual void setUILocale(string locale)
		{
			if (isValidLocale(locale))
			{
				java.util.Locale newLocale = extractLocale(locale);
				
				if(uiLocale.Equals(newLocale))
					return;
				
				lock(uiLocale)
				{
					uiLocale = newLocale;
					
					System.Threading.Thread.CurrentThread.CurrentUICulture = extractCulture(locale);
				}
				
				localeChangeEvent(locale, LocaleType.UI);
			}
			else
			{
				throw new java.lang.IllegalArgumentException("Argument: " + locale + ", is " + 
					"either not supported by the system or is not formatted properly");
			}
		}

		///<summary>
		/// Sets the format locale
		///</summary>
		public virtual void setFormatLocale(string locale)
		{
			if (isValidLocale(locale))
			{
				java.util.Locale newLocale = extractLocale(locale);
				
				if(formatLocale.Equals(newLocale))
					return;
				
				lock(formatLocale)
				{
					formatLocale = newLocale;
					
					String cultureName = getCultureInfoName(getLanguage(locale), getCountry(locale));
					CultureInfo cultureInfo = CultureInfo.CreateSpecificCulture(cultureName);

					System.Threading.Thread.CurrentThread.CurrentCulture = cultureInfo;

					java.util.Locale.setDefault(LocaleResourceManager.culture2Locale(cultureInfo));
				}
				
				localeChangeEvent(locale, LocaleType.FORMAT);
			}
			else
			{
				throw new java.lang.IllegalArgumentException("Argument: " + locale + ", is " + 
					"either not supported by the system or is not formatted properly");
			}
		}

		///<summary>
		/// Returns a map for use with referencing resource via a key in the form
		/// of 'assembly' + ',' + 'file base name' + ',' + 'resource name' 
		///
		/// Assumes the resource belongs to the given assembly and the current Locale
		///</summary>
		public virtual java.util.Map getResourceMap(object assembly, string fileBaseName)
		{
			return new ResourceMap(this, getUILocale(), fileBaseName, extractAssembly(assembly) );
		}

		///<summary>
		/// Uses the LocaleResourceManger implicitly so the caller
		/// does not have to have a reference to it.
		///</summary>
		public virtual java.util.Map getResourceMap()
		{
			return getResourceMap(null, "");
		}
		///<summary>
		/// Clears all items from the resourceCache
		///</summary>
		public virtual void clearResourceCache()
		{
			resourceCache.clear();
			missingSatResourceFiles.clear();
			missingResourceBundleFiles.clear();
		}

		///<summary>
		/// Clears all items from the resourceCache for the given Locale
		///</summary>
		public virtual void clearResourceCache(string locale)
		{
			java.util.Locale resourceLocale = extractLocale(locale);

			lock(java.lang.Class.FromType(typeof(LocaleResourceManager)))
			{
				Iterator iterator = resourceCache.keySet().iterator();
				while(iterator.hasNext())
				{
					Key key = (Key)iterator.next();
					if(key.getLocale().Equals(resourceLocale))
						iterator.remove();
				}
			}
		}
	#endregion //Public Methods

	#region Public Methods for Data Extraction

		public virtual object getResource(object baseAssembly, string fileBaseName, string resourceName) 
		{
			return getResource(baseAssembly, fileBaseName, resourceName, getUILocale());
		}

		///<summary>
		///
		///<param name="locale">
		/// Format of this string is how Java realizes the culture specific name,
		/// for example, 'en' or 'en_US'
		///</param>
		///</summary>
		public virtual object getResource(object baseAssembly, string fileBaseName, string resourceName, string locale)
		{
			System.Reflection.Assembly assembly = extractAssembly(baseAssembly);
			Key key = generateKey(assembly, fileBaseName, resourceName, locale);
			
			if(key == null)
				return null;
				
			bool noResourceFileFound = missingSatResourceFiles.contains(key.getQualifiedBaseName());
			if( noResourceFileFound && !checkResourceBundles )
				return null;
			
			if(resourceCache.containsKey(key))
			{
				// Value is null if not found.
				// Value is non-null if found.
				Object cached = resourceCache.get(key);
				return (cached != nullValue) ? cached : null;	
			}

			Object valueX = null;
			int missingSatResourceFilesSize = missingSatResourceFiles.size();
			if(!noResourceFileFound)
			{
				System.Resources.ResourceManager rm = new System.Resources.ResourceManager(fileBaseName, assembly);
				valueX = getResourceValue(rm, key);
			}
			
			bool noResourceBundlenFound = missingResourceBundleFiles.contains(key.getQualifiedBaseName());
			if(valueX == null && checkResourceBundles && missingSatResourceFiles.contains(key.getQualifiedBaseName()) && !noResourceBundlenFound )
			{
				///Hack to get a method that will grab the resource when no satellite
				///assemblies have been compiled, this will only run the first time each
				///locale is utilized, because if a resource is missing a catch block is
				///executed and the filebasename is added to the missingResourceBundleFiles
				///hashset.  If get resource is called again, this block is not entered.
				valueX = null;
				
				bool bundleFound = false;
				try
				{
					ResourceBundle rb = ResourceBundle.getBundle(fileBaseName, extractLocale(locale));
					bundleFound = true;
					valueX = rb.getObject(resourceName);
				}
				catch(MissingResourceException mre)
				{
					valueX = null;
					if(!bundleFound)
					{
						lock(missingResourceBundleFiles)
						{
							missingResourceBundleFiles.add(key.getQualifiedBaseName());
						}
					}
				}
			}
			
			lock(resourceCache){
				if(valueX != null) {
					resourceCache.put(key, valueX);
				} else {
					resourceCache.put(key, nullValue);
				}
			}
			return valueX;
		}

		private object getResourceValue(System.Resources.ResourceManager rm, Key key)
		{
			Object valueX = null;
			bool resourceSetFound = false;

			String resourceName = key.getResourceName();
			CultureInfo ci = locale2Culture(key.getLocale());
			
			///the 3rd param could possibly be a problem if the CultureInfo specified doesn't exist,
			///microsoft says it should work well with the Create() method.
			///Creating the Culture from the Locale would be nasty since the language code is not
			///hardly ever specified for Locale objects, it was meant to be generated.
			ResourceSet resourceSet = rm.GetResourceSet(ci, true, false);
			if(resourceSet != null)
			{
				resourceSetFound = true;
				
				valueX = getValue(resourceSet, resourceName);
			}
			if(valueX == null)
			{
				CultureInfo parent = ci.Parent;
				///walk up the parent cultures until the invariant culture is reached
				while(!parent.Equals(ci))
				{
					resourceSet = rm.GetResourceSet(parent, true, false);
					if(resourceSet != null)
					{
						resourceSetFound = true;
						
						valueX = getValue(resourceSet, resourceName);
						if(valueX != null)
							break;
					}
					ci = parent;
					parent = ci.Parent;
				}
			}
			
			if(!resourceSetFound)
			{
				valueX = null;
				lock(missingSatResourceFiles)
				{
					missingSatResourceFiles.add(key.getQualifiedBaseName());
				}
			}
			
			return valueX;
		}

		private object getValue(ResourceSet resources, string key)
		{
			Object value = null;
			
			if(resources == null)
				return value;
			
			///compare the keys directly, a lookup by name does not always
			///work when looking in a sat assembly file with a very specific
			///locale, such as de-CH

			IDictionaryEnumerator enumer = resources.GetEnumerator();
			while(enumer.MoveNext())
			{
				if (enumer.Key.Equals(key))
				{
					///assuming the Value is a non-localizable type at this point
					///typecast error should be caught in the method calling this 
					///method and logged
					value = enumer.Value;
					break;
				}
			}
			return value;
		}

		
		///<summary>
		/// Assumes the Locale to be the current UI Locale
		///
		///<param name="resourceName">
		/// The name of the Resource to be retrieved from the Resource File
		///</param>
		///
		///<param name="baseAssembly">
		/// The Assembly which contains the Resource File
		///</param>
		///
		///<param name="fileBaseName">
		/// The base name of the file without the extension or
		/// culture extension.
		/// e.g. for English-US CommsMessages the base string is 
		/// "com.example.comms.CommsMessages" 
		/// but for French-Canada CommsMessages, the file is 
		/// "com.example.comms.CommsMessages.fr-CA"
		/// therefore the base string for the English-US message properties
		/// is "com.example.comms.CommsMessages"
		///</param>
		///
		///</summary>
		public virtual string getStringResource(object baseAssembly, string fileBaseName, string resourceName) 
		{
			return getStringResource(baseAssembly, fileBaseName, resourceName, getUILocale());
		}

		///<summary>
		/// Returns a String Resource out of the file located at the fileBaseName with the Locale
		/// specified as the locale parameter.
		///
		///<param name="resourceName">
		/// The name of the Resource to be retrieved from the Resource File
		///</param>
		///
		///<param name="baseAssembly">
		/// The Assembly which contains the Resource File
		///</param>
		///
		///<param name="fileBaseName">
		/// The base name of the file without the extension or
		/// culture extension.
		/// e.g. for English-US CommsMessages the base string is 
		/// "com.example.comms.CommsMessages" 
		/// but for French-Canada CommsMessages, the file is 
		/// "com.example.comms.CommsMessages.fr-CA"
		/// therefore the base string for the English-US message properties
		/// is "com.example.comms.CommsMessages"
		///</param>
		///
		///<param name="locale">
		/// Format of this string is how Java Realizes the culture specific name,
		/// for example, 'en' or 'en_US'
		///</param>
		///
		///</summary>
		public virtual string getStringResource(object baseAssembly, string fileBaseName, string resourceName, String locale)
		{
			String valueX = null;
			Object value = getResource(baseAssembly, fileBaseName, resourceName, locale);
			if(value != null && value is System.String)
			{
				valueX = (System.String)value;
			}
			return valueX;	
		}
	#endregion // public methods for data extraction
	#region Private Methods and Subclasses
	
	#region resource templates
	
	///<summary>
	/// Returns a DataSet object containing a sub-graft referenced by the root and graft,
	///IF the resource associated with the graft is a Node such that
	///the position can be reproduced using any xpath parser.
	///
	/// Example,
	/// DataSet ds; 
	/// 	ds = LocaleResourceManager.getTemplate(
	///   		com.example.event.hpi.HPI.class,
	///			"/eventTypeGroup/eventType/ecl:HPIGroup",
	///			"/graftGroup/graftType",
	///			"/testGraftGroup/testHPITemplates.xml");
	///
	///	System.out.println(ds.toString);
	///
	///	would output
	///	(Event
	///		(DateTime)
	///		(EventType
	///			(EventType
	///				...  )
	///			(ECL
	///				...  )) )
	/// 	return ds;
	///</summary>
	public static lornevia.data.model.DataSet getTemplate(java.lang.Class klass, string root, string graft, string resource) 
	{
		String fileBaseName = getResourceFileName(klass, resource);
		
		return getTemplate(klass, root, graft, resource, extractAssembly(klass), fileBaseName);
	}

	///<summary>
	/// Returns a DataSet object containing a sub-graft referenced by the root and graft,
	///IF the resource associated with the graft is a Node such that
	///the position can be reproduced using any xpath parser.
	///
	/// Example,
	/// DataSet ds; 
	/// int[] identity = {3, 2, 1};
	/// 	ds = LocaleResourceManager.getTemplate(
	///   		com.example.event.hpi.HPI.class,
	///			"/eventTypeGroup/eventType/ecl:HPIGroup",
	///			"/graftGroup/graftType,/graftGroup/resourceName", #note here
	///			"/testGraftGroup/testHPITemplates.xml", identity);
	///
	///	System.out.println(ds.toString);
	///
	///	would output
	///	(Event
	///		(DateTime)
	///		(EventType
	///			(EventType # First entry matching graftXPath
	///				...  )
	///			(EventType # Second entry matching graftXPath
	///				...  )
	///			(EventType # Third entry matching graftXPath
	///				...  ) 
	///			(ECL
	///				...  )) )
	///
	///	In the above example, each Graft has an additional resource 
	///	like EventType above named graftResource which is used to filter further
	/// which grafts are considered appropriate if more than one graftType can be found.
	///
	/// </summary>
	public static lornevia.data.model.DataSet getTemplate(java.lang.Class klass, string root, string graft, int[] identity, string resource) 
	{
		String fileBaseName = getResourceFileName(klass, resource);
			
		return getTemplate(klass, root, graft, identity, resource, extractAssembly(klass), fileBaseName);
	}

	///<summary>
	/// Assumes the Locale to be the current UI Locale
	///
	/// See getTemplate(Class klass, String root, String graft, String resource) for
	/// more usage information
	///</summary>
	public static DataSet getTemplate(java.lang.Class klass, string root, string graft, string resource, object baseAssembly, string fileBaseName)
	{
		LocaleResourceManager rm = LocaleResourceManager.getInstance();
		
		DataSet templateData = Preference.getTemplate(klass, root, graft, resource, rm.getResourceMap(baseAssembly, fileBaseName));
		
		return templateData;
	}
	
	
	///<summary>
	/// Assumes the Locale to be the current UI Locale
	///
	/// See getTemplate(Class klass, String root, String graft, int[] identity, String resource) for
	/// more usage information
	///</summary>
	public static DataSet getTemplate(java.lang.Class klass, string root, string graft, int[] identity, string resource, object baseAssembly, string fileBaseName)
	{
		LocaleResourceManager rm = LocaleResourceManager.getInstance();
		
		DataSet templateData = Preference.getTemplate(klass, root, graft, identity, resource, rm.getResourceMap(baseAssembly, fileBaseName));
		
		return templateData;
	}
		
	#endregion //resource templates


	private void localeChangeEvent(String locale, LocaleType type)
	{
		if(localeSinks == null)
			return;

		lock(localeSinks)
		{
			for(int i = 0; i < localeSinks.size(); i++)
			{
				WeakReference wr = (WeakReference)localeSinks.get(i);
				if(wr.Target == null)
				{
					localeSinks.remove(i);
					i--;
				}
				else
				{
					LocaleResourceProvider.LocaleChangeListener sink = (LocaleResourceProvider.LocaleChangeListener)wr.Target;

	        switch(type)
	        {
	          case LocaleType.UI:  sink.uiOccured(locale); break;
	          case LocaleType.FORMAT: sink.formatOccured(locale); break;
	        
	          default:
	            logger.error("Unsupported local type: " + type + 
	                         " occured. Locale Change event aborted, might " +
	                         "not have been sent to all listeners.");
	            return;
	        }
				} // If stale reference is not there.
			} // for all the listeners.
		} // end of lock
	}

	public virtual void addLocaleListener(LocaleResourceProvider.LocaleChangeListener listener)
	{
		if(localeSinks == null) 
		{
			localeSinks = new java.util.ArrayList();
		}

		lock(localeSinks)
		{
			localeSinks.add(new WeakReference(listener));
		}
	}


	public virtual void removeLocaleListener(LocaleResourceProvider.LocaleChangeListener listener)
	{
		if(listener == null)
			logger.error("Removal of a null LocaleChangeListener was attempted during a call to " +
						 "removelocaleListner(LocaleChangeListener)");
		else if(localeSinks == null || localeSinks.isEmpty())
			logger.error("List of locale event listners is null or empty during a call to " +
						 "removelocaleListner(LocaleChangeListener)");
		else
		{
			lock(localeSinks)
			{
				for(int i = 0; i < localeSinks.size(); i++)
				{
					WeakReference wr = (WeakReference)localeSinks.get(i);
					if(listener.Equals(wr.Target))
					{
						localeSinks.remove(i);
						break;
					}
				} // For all the locale sinks
			} // end of lock.
		}
	}

	///<summary>
	/// Returns a valid key based on the information provided,
	/// or null if insufficient information has been provided
	///</summary>
	private Key generateKey(System.Reflection.Assembly baseAssembly, string baseName, string resourceName, string locale)
	{
		if(baseName == null || baseName.Equals("") || resourceName == null || 
			resourceName.Equals("") || locale == null )
		{
			return null;
		}
		
		return new Key(baseAssembly, baseName, resourceName, extractLocale(locale));
	}

	private java.util.Locale extractLocale(string locale)
	{
		if (isValidLocale(locale))
		{
			return new java.util.Locale(getLanguage(locale), getCountry(locale));
		}
		else
		{
			throw new java.lang.IllegalArgumentException("Argument: " + locale + ", is " + 
				"either not supported by the system or is not formatted properly");
		}
	}

	///<summary>
	///Whether a locale is given as ll or ll_cc and names a culture known to the system.
	///</summary>
	private bool isValidLocale(string locale)
	{
		if(locale == null || getLanguage(locale).Length == 0)
			return false;
		try
		{
			new System.Globalization.CultureInfo(getCultureInfoName(getLanguage(locale), getCountry(locale)));
			return true;
		}
		catch(ArgumentException)
		{
			return false;
		}
	}

	private System.Globalization.CultureInfo extractCulture(string locale)
	{
		if (isValidLocale(locale))
		{
			return new System.Globalization.CultureInfo(getCultureInfoName(getLanguage(locale), getCountry(locale)));
		}
		else
		{
			throw new java.lang.IllegalArgumentException("Argument: " + locale + ", is " + 
				"either not supported by the system or is not formatted properly");
		}
	}

	private static System.Reflection.Assembly extractAssembly(object assembly)
	{
		if(assembly == null)
		{
			assembly = Assembly.GetAssembly(typeof(object)); //should be mscorlib
		}
		if(assembly is String)
		{
			String assemblyName = (String)assembly;
			
			if(assemblyName.EndsWith(".dll", System.StringComparison.InvariantCultureIgnoreCase) || assemblyName.EndsWith(".exe", System.StringComparison.InvariantCultureIgnoreCase) )
			{
				try
				{
					assembly = Assembly.LoadFrom(assemblyName);
				}
				catch(FileNotFoundException fnfe)
				{
					assemblyName = (String)assembly;
					try
					{
						assembly = Platform.getClass(assemblyName);
					}
					catch ( java.lang.ClassNotFoundException cnfe )
					{
						throw new java.lang.IllegalArgumentException("Assembly can not be found, Invalid Assembly Name or Class Path: " + assemblyName);
					}
				}
			}
			else
			{
				try
				{
					assembly = Platform.getClass(assemblyName);
				}
				catch ( java.lang.ClassNotFoundException cnfe )
				{
					assemblyName = (String)assembly;
					try
					{
						assembly = Assembly.LoadFrom(assemblyName);
					}
					catch(FileNotFoundException fnfe)
					{
						throw new java.lang.IllegalArgumentException("Assembly can not be found, Invalid Assembly Name or Class Path: " + assemblyName);
					}
				}
			}
		}
		if(assembly is java.lang.Class)
		{
			assembly = Assembly.GetAssembly( java.lang.Class.ToType((java.lang.Class)assembly) );
		}
		else if( !(assembly is System.Reflection.Assembly) )
		{
			throw new java.lang.IllegalArgumentException("Argument must be an Assembly, java.lang.Class object, or the fully qualified name of an accesible java.lang.Class object: " + assembly);
		}
		
		return (System.Reflection.Assembly)assembly;
	}
	
	///<summary>
	///Returns the Default Locale being utilized by the Current UI Culture
    ///specified on thread that the resource manager was instantiated in
	///</summary>
	private static java.util.Locale getDefaultUILocale()
	{
		return LocaleResourceManager.culture2Locale(CultureInfo.CurrentUICulture);
	}

	private static java.util.Locale getDefaultFormatLocale()
	{
		return LocaleResourceManager.culture2Locale(CultureInfo.CurrentCulture);
	}

	///<summary>
	///Returns a Locale based on the CultureInfo.  The Locale country etc is 
	///set based on the ISO 639 structure that java naming convention
	///uses.  .Net Country and other similiar token counting setups don't
	///utilize all tokens.  As the token structure is ll_cc for java and
	///ll-CC for DOTNET (where ll = a ISO 639 Language Code and cc = ISO 639
	///Country Code.  (e.g. English, United States is en_US or en-US for .Net)
    ///</summary>
	private static java.util.Locale culture2Locale(CultureInfo culture)
	{
		if(culture == null)
			throw new java.lang.IllegalArgumentException("Input to culture2Locale(CultureInfo) " +
														 "can not be null");
		
		char[] charDelimeter = {'-'};
		String tag = culture.Name; // e.g. en-US
		if(tag.Equals(""))
		{
			return new java.util.Locale("", "");
		}
        
		String language = culture.TwoLetterISOLanguageName; // should be fine, e.g. en, fr
		String country = "";
				
		String[] tokens = Platform.split(tag, charDelimeter, true);
		// hopefully there are at least two tokens
		for(int i = 1; i < tokens.Length; i++)
		{//start at the second
			if(tokens[i].Length == 2)
			{
				country = tokens[i];
				break;
			}
		}
		return new java.util.Locale(language, country);
	}

	///<summary>
	///Returns a CultureInfo based on the Locale.  The Locale country etc
    ///should be set based on the ISO 639 structure that java naming convention
	///uses. 
	///(e.g. English, United States is en_US for Java)
    ///</summary>
	private static CultureInfo locale2Culture(java.util.Locale locale)
	{
		if(locale == null)
			throw new java.lang.IllegalArgumentException("Input to locale2Culture(Locale) " +
														 "can not be null");
		
		String culture = locale.ToString().Replace('_', '-');
		return new CultureInfo(culture);
	}


	///<summary>
	///Returns the given Locales Country from the form of ll_cc (converts
	///utilizing '_' index syntax of ll_cc), e.g., en_us, en_gb, en, fr
	///without calling .toString()
	///</summary>
	private string getCountry(string locale)
	{
		char[] charDelimeter = {'_'};
		String[] tokens = Platform.split(locale, charDelimeter, true); 
		String country = "";
		if(tokens.Length == 2 && tokens[0].Length == 2 && tokens[1].Length == 2 )
		{
			country = tokens[1];
		}
		return country;
	}
	///<summary>
	///Returns the given Locales Language from the form of ll_cc (converts
	///utilizing '_' index syntax of ll_cc), e.g., en_us, en_gb, en, fr
	///without calling .toString()
	///</summary>
	private string getLanguage(string locale)
	{
		char[] charDelimeter = {'_'};
		String[] tokens = Platform.split(locale, charDelimeter, true); 
		String country = "";
		if((tokens.Length == 2 && tokens[0].Length == 2 && tokens[1].Length == 2 ) ||
			(tokens.Length == 1 && tokens[0].Length == 2))
		{
			country = tokens[0];
		}
		return country;
	}
	
	///<summary>
	/// This method is different from the culturestring utilized by the localemanager
	/// the format of the culture is in the form of 'en-US' or 'en'.
	///</summary>
	private string getCultureInfoName(string language, string country) 
	{
		if(language == null || country == null)
			throw new java.lang.IllegalArgumentException("An argument passed to " + System.Reflection.MethodBase.GetCurrentMethod().Name + " was null");
		
		String baseString = language;
		if (!country.Equals("")) {
			baseString += "_" + country;
		}


		// the call to replace could also just be a call to retrieve a valid culture name
		// for example if user passes "en_US", we change it to "en-US", which is what dotnet 
		// would need
		return baseString.Replace('_', '-');
	}
	
	///<summary>
	///Returns the base name needed by .Net to reference a resource that
	///belongs to the package of the specified Java Class.
	///e.g.
	///getResourceFileName(java.lang.String.class, "Quote_Is_A_Mess.txt")
	///returns "java.lang.Quote_Is_A_Mess"
	///
	///The file extension is dropped and '/' tokens are turned into '.'.
	///If the file name contains a ':', only the part after it is used
	///(prefixed by the package when it also contains a '/').
	///It DOES NOT add a _<Locale> tag after the base name.
	///</summary>
	private static string getResourceFileName(java.lang.Class klass, String xmlFile)
	{
		String className = klass.getName();
		String newFileName = "";
		int index = className.LastIndexOf('.');
		if(index > 0)
		{
			className = className.Substring(0, (index)-(0));
		}
				
		String modifiedString = xmlFile;
		index = modifiedString.LastIndexOf('.');
		if(index > 0)
		{
			 modifiedString = modifiedString.Substring(0, (index)-(0));
		}

		index = modifiedString.IndexOf(':') + 1;
		if( index > 0) 
		{
			if(modifiedString.IndexOf("/") > 0)
			{
				index = modifiedString.IndexOf("/") + 1;
				newFileName =  className + "." +  modifiedString.Substring(index);
			}
			else
			{
				newFileName = modifiedString.Substring(index);
			}
		}
		else
		{
			newFileName = className + "." +  modifiedString.TrimStart('/');
		}
		newFileName = newFileName.Replace('/', '.'); //tokenSeparator

		return newFileName;
	}
    #endregion //Private Methods and Subclasses
	#region Private Variables
	///<summary>
	///Unifying Global Locale Variable
	///</summary>
	private static java.util.Locale uiLocale;
    private static java.util.Locale formatLocale;
	///<summary>
	///Unifying HashMap Variable which holds all
	///cached resources, it is assumed that 
	///Underlying ResourceBundles will also
	///cache a responses to 'Missing Resource'
	///</summary>
	private static Map resourceCache;
	///<summary>
	///HashSet to store all 'Missesd Resource Lookups'
	///for .Net
	///</summary>
	private static Set missingSatResourceFiles;
	///<summary>
	///HashSet to store all 'Missesd Resource Lookups'
	///for java
	///</summary>
	private static Set missingResourceBundleFiles;
	
	private static bool checkedPrefs = false;
	private static bool checkResourceBundles = false;
	    
	/// <summary>
	/// Logger for this class
	/// </summary>
	private static Logger logger = Logger.getLogger(java.lang.Class.FromType(typeof(LocaleResourceManager)));
	
	///<summary>
	///Used for compare purposes to exclude ""
	///as an empty String as it could be expressed
	///due to .toString() as EmptyString
	///</summary>
	public const string EmptyString = "";
	
	///<summary>
	///The alias under which the shared resource manager is bound (see ContextBroker).
	///</summary>
	public const string IDIOM = lornevia.core.ContextBroker.LOCALE_RESOURCE_MANAGER;
	
	///<summary>
	/// Used to tally the number of calls this class has received.
	///</summary>
	private static int numCalls = 0;
	
	///<summary>
	/// The shared instance used by the static template methods.
	///</summary>
	private static LocaleResourceManager globalRM;
	
	///<summary>
	/// A value to be used with the locale checker.
	/// The value cannot be anything but a String of
	/// Length 2 or Length 4 with an underscore as the
	/// 2 char to separate language en_US or just en as
	/// the separated entity.
	///</summary>
	private const int languageLength = 2;
	
	///<summary>
	/// A value to be used with the locale checker.
	/// The value cannot be anything but a String of
	/// Length 2 or Length 4 with an underscore as the
	/// 2 char to separate language en_US or just en as
	/// the separated entity.
	///</summary>
	private const int countryLength = 2;
	
	///<summary>
	/// A null value stored in the resourceCache to indicate
	/// that a resource was not found at all.  Used to stop
	/// searching for non-existant keys.
	///</summary>
	private readonly static NoValue nullValue = new NoValue();
	
	private static java.util.ArrayList localeSinks = null;
    
	#endregion //Package Variables
	
	#region Private Classes
	///<summary>
	/// Key class. Used to store an HashMap of keys and resources
	/// as opposed to an HashMap of HashMaps, which should
	/// in turn maximize efficiency.  A composite key made of
	/// the assembly, base name, resource name and Locale.
	///</summary>
	private class Key
	{
		private System.Reflection.Assembly baseAssembly;
		private string resourceName;
		private string baseName;
	
		private java.util.Locale locale;
		
		public Key(System.Reflection.Assembly baseAssembly, string baseName, string resourceName, java.util.Locale locale)
		{
			if(baseAssembly == null || resourceName == null || locale == null || 
			   baseName == null)
			   {
					throw new java.lang.IllegalArgumentException();
			   }
			this.resourceName = resourceName;
			this.locale = locale;
			this.baseName = baseName;
			this.baseAssembly = baseAssembly;
		}
		
		///<summary>
		///Utilized for tracking purposes when debugging
		///locale resource file issues
		///</summary>
		public override string ToString()
		{
			return	"(Base Assembly: " + getAssemblyName() + ", " +
					"Base Name: " + getBaseName() + ", " +
					"Resource Name: " + getResourceName() + ", " +
					"Locale: " + getLocale() + ")";
		}
		///<summary>
		/// Hascode method overridden to lessen collisions
		///</summary>
		public override int GetHashCode()
		{			
			return (getAssemblyName() + getBaseName() + getResourceName()).GetHashCode() + 
				37 * getLocale().GetHashCode();
		}
		///<summary>
		/// Implementation of Equals to allow for comparisons based on a key value
		///</summary>
		public override bool Equals(object obj)
		{
			if( ! (obj is Key) )
				return false;

			Key k = (Key)obj;
			
			if(!getAssemblyName().Equals(k.getAssemblyName()) ||
			   !getBaseName().Equals(k.getBaseName()) ||
				!getResourceName().Equals(k.getResourceName()) ||
				!getLocale().Equals(k.getLocale()))
				{
					return false;
				}
			return true;
		}		
				
		public virtual string getResourceName()
		{
			return this.resourceName;
		}

		public virtual string getBaseName()
		{
			return this.baseName;
		}

		public virtual java.util.Locale getLocale()
		{
			return this.locale;
		}
		
		public virtual string getAssemblyName()
		{
			return baseAssembly.FullName;
		}
		
		public virtual string getQualifiedBaseName()
		{
			return getAssemblyName() + "_" + baseName;
		}
	}
	
	///<summary>
	/// Class for Use as a placeholder in the cache resourceCache,
	/// indicates that no value was found for the resource name
	///</summary>
	private class NoValue { }
	
	///<summary>
	/// An enumerated type used to specify which type of Locale needs occured
	/// (The UI locale, or the Format Locale).  Used when both types can be set.
	///</summary>
	private enum LocaleType { UI, FORMAT };
	///<summary>
	///Map Class which utilizes the LocaleResourceManger getResource 
	///method.  This is to provide the Unifying Map Format
	/// in which all method calls using java resource bundles are to be processed.
	///
	/// Used as a Map for all the getResource(Class, XMLPath) method
	/// calls, a performance improvement.
	/// A Better way to access the resource
	///</summary>
	#endregion  // Private Classes
	private class ResourceMap : java.util.Map
	{
		public ResourceMap(LocaleResourceManager enclosingInstance, string locale, string fileBaseName, System.Reflection.Assembly baseAssembly)
		{
			this.owner = enclosingInstance;
			this.locale = null;
			this.fileBaseName = null;
			this.baseAssembly = null;
			this.locale = locale;
			this.fileBaseName = fileBaseName;
			this.baseAssembly = baseAssembly;
		}
		
		///<summary>
		///<p> 
		/// Returns an Object Array containing the three tokens that were
		/// checked for in the format 'assembly' + ',' + 'file base name'
		/// + ',' + 'resource name'
		///</p>
		///<p>
		/// The Object Array that is returned Contains:
		///
		///	Index	Contains		Type
		///	__________________________________
		///	[0]		Anchor			Assembly
		///	[1]		FileBaseName	String 
		///	[2]		ResourceName	String
		///</p>	
		///
		///</summary>
		public virtual Object[] getResourceLocation(String resource)
		{
			
			Object[] anchorPointAndResource = {this.baseAssembly, this.fileBaseName, resource};
			int requiredLength = 3;
			
			char[] charDelimeter = {DELIMETER};
			String[] tokens = Platform.split(resource, charDelimeter, true); 
			// the resource name String should be in the form
			// 'AssemblyName,FileBaseName,ResourceName', where AssemblyName refers to an
			// assembly or class with a different anchor such that the fileBaseName
			// can also be changed in this fashion. Otherwise the whole String is the
			// resource name.
			if(tokens.Length != requiredLength)
			{
				return anchorPointAndResource;
			}
			
			anchorPointAndResource[ANCHORINDEX] = ( tokens[ANCHORINDEX] != null ) ? 
								LocaleResourceManager.extractAssembly(tokens[ANCHORINDEX].Trim()) : anchorPointAndResource[ANCHORINDEX];
			anchorPointAndResource[BASENAMEINDEX] = ( tokens[BASENAMEINDEX] != null ) ? 
								tokens[BASENAMEINDEX].Trim() : anchorPointAndResource[BASENAMEINDEX];
			anchorPointAndResource[RESOURCEINDEX] = ( tokens[RESOURCEINDEX] != null ) ? 
								tokens[RESOURCEINDEX].Trim() : anchorPointAndResource[RESOURCEINDEX];
			
			
			return anchorPointAndResource;
		}	
		///<summary>
		/// Not Supported operation for Maps In General
		///</summary>
		public virtual int size()
		{
			throw new java.lang.UnsupportedOperationException(java.lang.Class.FromType(typeof(LocaleResourceManager)).getName() + "doesn't support this operation ");
		}
		///<summary>
		/// Not Supported operation for Maps In General
		///</summary>
		public virtual bool isEmpty()
		{
			throw new java.lang.UnsupportedOperationException(java.lang.Class.FromType(typeof(LocaleResourceManager)).getName() + "doesn't support this operation ");
		}
		///<summary>
		/// True if a resource can be found for the key
		///</summary>
		public virtual bool containsKey(object key)
		{
			return ( get(key) != null );
		}
		///<summary>
		/// Not Supported operation for Maps In General
		///</summary>
		public virtual bool containsValue(object value)
		{
			throw new java.lang.UnsupportedOperationException(java.lang.Class.FromType(typeof(LocaleResourceManager)).getName() + "doesn't support this operation ");
		}
		///<summary>
		/// Returns the resource referenced by the key, or null
		///</summary>
		public virtual object get(object key)
		{
			Object[] anchorPointAndResource = getResourceLocation((String)key);
			
			System.Reflection.Assembly anchorXI = (System.Reflection.Assembly)anchorPointAndResource[ANCHORINDEX];
			String fileBaseName = (String)anchorPointAndResource[BASENAMEINDEX];
			String resourceName = (String)anchorPointAndResource[RESOURCEINDEX];
						
			if( anchorXI != null && !fileBaseName.Equals(""))
				return owner.getResource(anchorXI, fileBaseName, resourceName, locale);
									
			return null;
		}
		///<summary>
		/// Not Supported operation for Maps In General
		///</summary>
		public virtual object put(object key, object value)
		{
			throw new java.lang.UnsupportedOperationException(java.lang.Class.FromType(typeof(LocaleResourceManager)).getName() + "doesn't support this operation ");
		}
		///<summary>
		/// Not Supported operation for Maps In General
		///</summary>
		public virtual object remove(object key)
		{
			throw new java.lang.UnsupportedOperationException(java.lang.Class.FromType(typeof(LocaleResourceManager)).getName() + "doesn't support this operation ");
		}
		///<summary>
		/// Not Supported operation for Maps In General
		///</summary>
		public virtual void  putAll(java.util.Map t)
		{
			throw new java.lang.UnsupportedOperationException(java.lang.Class.FromType(typeof(LocaleResourceManager)).getName() + "doesn't support this operation ");
		}
		///<summary>
		/// Not Supported operation for Maps In General
		///</summary>
		public virtual void  clear()
		{
			throw new java.lang.UnsupportedOperationException(java.lang.Class.FromType(typeof(LocaleResourceManager)).getName() + "doesn't support this operation ");
		}
		///<summary>
		/// Not Supported operation for Maps In General
		///</summary>
		public virtual java.util.Set keySet()
		{
			throw new java.lang.UnsupportedOperationException(java.lang.Class.FromType(typeof(LocaleResourceManager)).getName() + "doesn't support this operation ");
		}
		///<summary>
		/// Not Supported operation for Maps In General
		///</summary>
		public virtual java.util.Collection values()
		{
			throw new java.lang.UnsupportedOperationException(java.lang.Class.FromType(typeof(LocaleResourceManager)).getName() + "doesn't support this operation ");
		}
		///<summary>
		/// Not Supported operation for Maps In General
		///</summary>
		public virtual java.util.Set entrySet()
		{
			throw new java.lang.UnsupportedOperationException(java.lang.Class.FromType(typeof(LocaleResourceManager)).getName() + "doesn't support this operation ");
		}

		public System.Reflection.Assembly baseAssembly;
		public String locale;
		public String fileBaseName;
		private const char DELIMETER = ',';
		private const int ANCHORINDEX = 0;
		private const int BASENAMEINDEX = 1;
		private const int RESOURCEINDEX = 2;
		
		private LocaleResourceManager owner;
	}
	}
}
#endif
