using System;
using lornevia.core;
using lornevia.data.model;
using java.util;
using System.IO;


namespace lornevia.util
{
    using com.ms.vjsharp.lang;

    public partial class Preference
    {	
	    /// <summary>
	    /// Set of distinct completion tags kept in insertion order. Each add copies the array into
	    /// a new one, so an array returned by tags() is never changed afterwards.
	    /// </summary>
	    private sealed class Identity 
	{
		
		
		private int[] items;

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        public void add(int tag) 
		{
			// A tag that is already present is ignored, so repeated adds leave the set unchanged.
			bool flag = false;
			for(int i = 0; i<this.items.Length; i++)
			{
				if(items[i]==tag)
				{
					flag=true;
					break;
				}
			}
			if(!flag)
			{
				// Grow by exactly one slot. With {3, 7}, adding 9 gives a new array {3, 7, 9}.
				int[] grown = new int[this.items.Length+1];
				Array.Copy(this.items,0,grown,0,this.items.Length);
				grown[this.items.Length]=tag;
				this.items=grown;
			}
		}

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        public int[] tags() 
		{
			// Returns a copy, so callers can change the result without touching the shared set.
			return (int[]) this.items.Clone();
		}
		
		public Identity() 
		{
			// Starts empty, so tags() returns a zero-length array and never null.
			this.items = new int[0];
		}
	}

    public static readonly Preference.Extractor ExtractorImpl = new Preference.ReferenceExtractor();
	
    /// <summary>
    /// Parses ${key} and ${key=default} references, including braces nested inside the reference.
    /// </summary>
    public class ReferenceExtractor : Preference.Extractor 
        {
	
		private const string PREFIX = "${";
		
		private const string SUFFIX = "}";
		
		private const int PRELEN = 2;
		
		private const int SUFLEN = 1;
		
		private const string SBRACE = "{";
		
		private const int BRACELENGTH = 1;
		
		/// <summary>
		/// Given a starting point in the string, extract the next value reference. 
		/// This will be a substring delimited by the ${/} strings. It is tricky
		/// bacause we need to nest ${/} tags and need to parse for the correct matching 
		/// close tag. 
		/// </summary>
		/// <param name="value">text to be extracted from. This can contain references 
		/// embedded in the text, delimeted by ${/}.</param>
		/// <param name="from">offset at which searching should start. </param>
		/// <param name="index">returns the index of the start and end of the match.</param>
		/// <returns>pair of strings [key, default= value] of extracted reference, null if
		/// no valid reference found in the remainder of the string after from. The distingushing 
		/// featur of thos method is that the extracted string may contain embedded value refernces,
		/// that is, nested ${/} markup. </returns>
		public string[] extract(string value, int from, int[] index) 
		{
			int[] startEnd = getStartEnd(value, from);

			int i = startEnd[0];
			
			int j = startEnd[1];
			
			if (i < 0 || j < 0) 
			{
				return null;
			}
			
			index[0] = i;
			
			// The end index is exclusive, so index[1] points one past the closing brace.
			index[1] = j + 1;
			
			// Key text is taken between "${" and the matching "}". For "a${x=1}b" with i=1 and
			// j=6, this gives "x=1".
			string s = StringImpl.trim(StringImpl.substring(value, i + 2, j));
			
			// With no "=" the default is the whole reference text, so an unresolved key is written
			// back into the output unchanged.
			string s1 = StringImpl.substring(value, index[0], index[1]);
			
			int k = StringImpl.indexOf(s, "=");
			
			// k > 0 means a leading "=" is not treated as a separator. "${=v}" gives the key "=v"
			// and the default is the full reference.
			if (k > 0) 
			{
				// The default is trimmed and then loses one pair of surrounding quotes. "${k= 'a
				// b' }" gives the default a b.
				s1 = unquote(StringImpl.trim(StringImpl.substring(s, k + 1)));
				
				s = StringImpl.trim(StringImpl.substring(s, 0, k));
			}
			
			return new string[] 
			{
				s, 
				s1
			};
		}
		
		private bool isQuote(char c) 
		{
			return c == '\'' || c == '"';
		}
		
		private string unquote(string v) 
		{
			// Strings shorter than 2 characters are returned as they are. Quotes are removed only
			// when the first and last characters are both quotes, and they need not be the same
			// kind.
			if (StringImpl.length(v) < 2 || !isQuote(StringImpl.charAt(v, 0))) 
			{
				return v;
			}
			
			int i = StringImpl.length(v) - 1;
			
			if (!isQuote(StringImpl.charAt(v, i))) 
			{
				return v;
			}
			else 
			{
				return StringImpl.substring(v, 1, i);
			}
		}
		
		private int[] getStartEnd(string value, int from) 
		{
			// num is the position of "${", and num1 is the first character after it.
			int num = StringImpl.indexOf(value, "${", from);
			
			int num1 = num + 2;
			
			int num2 = StringImpl.indexOf(value, "}", num1);
			
			// Returns {-1, -1} when there is no "${", or when no "}" follows it.
			if (num < 0 || num2 < 0) 
			{
				return new int[]  {- 1, - 1};
			}
			
			// Depth starts at 1 for the opening "${". Every "{" adds one and every "}" takes one
			// away. The reference ends where the depth reaches 0, so "${a${b}}" ends at the last
			// brace.
			int num3 = 1;
			
			int i;
			
			for (i = num1; i < StringImpl.length(value); i++) 
			{
				if (StringImpl.equals("{", StringImpl.substring(value, i, i + 1))) 
				{
					num3++;
					
					i += 0;
				}
				else if (StringImpl.equals("}", StringImpl.substring(value, i, i + 1))) 
				{
					num3 += - 1;
					
					i += 0;
				}
				
				// If the braces never balance, num2 keeps the first "}" found after num1.
				if (num3 == 0) 
				{
					num2 = i;
					
					break;
				}
			}
			
			return new int[] 
			{
				num, 
				num2
			};
		}
	}

    /// <summary>
    /// Expander that returns each value as it is.
    /// </summary>
    private static readonly Preference.Expander DefaultExpander = new Preference.LiteralExpander();
	
    			    	public class LiteralExpander : Preference.Expander 
	{
			public string expand(string key, string value, java.util.Properties props) 
			{
				return value;
			}
		}

    /// <summary>
    /// Empty map. The size, contains and clear members answer as empty, but get, put, remove and
    /// the views throw, so callers must test containsKey before calling get.
    /// </summary>
    public class EmptyMapImpl : Map 
		{
			public int size() 
			{
				return 0;
			}
			
			public bool isEmpty() 
			{
				return true;
			}
			
			public bool containsKey(object key) 
			{
				return false;
			}
			
			public bool containsValue(object value) 
			{
				return false;
			}
			
			public object get(object key) 
			{
				throw new java.lang.UnsupportedOperationException("empty map");
			}
			
			public object put(object key, object value) 
			{
				throw new java.lang.UnsupportedOperationException("empty map");
			}
			
			public object remove(object key) 
			{
				throw new java.lang.UnsupportedOperationException("empty map");
			}
			
			public void putAll(Map t) 
			{
				throw new java.lang.UnsupportedOperationException("empty map");
			}
			
			public void clear() 
			{
			}
			
			public Set keySet() 
			{
				throw new java.lang.UnsupportedOperationException("empty map");
			}
			
			public Collection values() 
			{
				throw new java.lang.UnsupportedOperationException("empty map");
			}
			
			public Set entrySet() 
			{
				throw new java.lang.UnsupportedOperationException("empty map");
			}
		}

    private static readonly Map EmptyMap = new Preference.EmptyMapImpl();
	
    private static readonly Preference.Identity IMPLICIT = new Preference.Identity();
	
    private Preference() 
	{
	}
    
	/// <summary>
	/// Key identifier for the resource database of a class and key; eg. lornevia/ui/key
	/// </summary>
	/// <param name="klass">klass the Class for which the preference resource is required</param>
	/// <param name="key">the key appended to the package path of the class</param>
	/// <returns>String key</returns>
	public static string path(java.lang.Class klass, string key) 
	{
		// Array classes are rejected because they have no package path.
		if (klass != null && klass.isArray()) 
		{
			throw new java.lang.IllegalArgumentException();
		}
		String s = classpath(klass) + "/" + key;
		
		return s;
	}
	
	/// <summary>
	/// Transaltes the lass of a klass into a key for the resource database. 
	/// </summary>
	/// <param name="klass">the Class of an object.</param>
	/// <returns>path key for the resource database.</returns>
	private static string classpath(java.lang.Class klass) 
	{
		// A null class gives an empty package path. The name is cut at its last '.' and the dots
		// become slashes, so a.b.C gives "a/b". A name without a dot is kept whole.
		string s = klass == null ? "" : klass.getName();
		
		int i = StringImpl.lastIndexOf(s, 46);
		
		if (i>=0) 
		{
			s = StringImpl.substring(s, 0, i);
		}
		
		s = StringImpl.replace(s, '.', '/');
		
		return s;
	}
	
	/// <summary>
	/// Returns the preference data for the given object class and key. The class name
	/// is stripped and its package forms the path; the search then follows
	/// getString(string, string, string).
	/// </summary>
	/// <param name="klass">an object class representation (from CLASS object).</param>
	/// <param name="key">a key that locates the appropriate property</param>
	/// <param name="def">a default value to be returned if the preference value have not been set</param>	
	/// <returns>the property value </returns>
	public static string getString(java.lang.Class klass, string key, string def) 
	{
		return getString(classpath(klass), key, def);
	}
	
	/// <summary>
	/// Returns the preference data for the given classpath and key. The search
	/// order is: (1) a system property of the given key in the class path 
	/// namespace, (2) the user preference database, (3) the system 
	/// preference database, (4) a system property of the given key in the class path
	/// namespace prefixed with a slash, (5) the default value.<br>
	/// A null key or a key longer than 80 characters yields the default value.
	/// </summary>
	/// <param name="classpath">and package identifier string</param>
	/// <param name="key">a key that locates the appropriate property</param>
	/// <param name="def">a default value to be returned if the preference value have not been set</param>	
	/// <returns>>the property value </returns>
	public static string getString(string classpath, string key, string def) 
	{
		// Keys that are null or longer than 80 characters skip every lookup and return def.
		if (key == null || StringImpl.length(key) > 80) 
		{
			return def;
		}

        // A runtime property named "classpath/key" takes precedence over the stored preferences.
        string systemProperty = Platform.getSystemProperty(classpath + "/" + key);

		if (systemProperty != null) 
		{
			return systemProperty;
		}
		
		string s = java.util.prefs.Preferences.userRoot().node(classpath).get(key, null);
		
		if (s != null) 
		{
			return s;
		}
		
		s = java.util.prefs.Preferences.systemRoot().node(classpath).get(key, null);
		
		if (s != null) 
		{
			return s;
		}
		
		// The slash-prefixed runtime property is checked last, after both preference stores.
		systemProperty = Platform.getSystemProperty("/" + classpath + "/" + key);

		if (systemProperty != null) 
		{
			return systemProperty;
		}
		else 
		{
			return def;
		}
	}
	
	/// <summary>
	/// Returns a Map with all runtime preferences selected by the classpath. Use
	/// this method to gather the text of a module.
	/// </summary>
	/// <param name="klass">class of object</param>
	/// <returns>a mapping of keys to values.</returns>
	public static Map getStrings(java.lang.Class klass) 
	{
		HashMap hashmap = new HashMap();
		
		// path(klass, "") ends with "/". Dropping that last character leaves the package path.
		String s = path(klass, "");
		
		s = StringImpl.substring(s, 0, StringImpl.length(s) - 1);
		
		// Later puts overwrite earlier ones, so the precedence runs from lowest to highest:
		// slash-prefixed properties, then the system store, then the user store, then plain
		// properties.
		extract(hashmap, s, true);
		
		extract(hashmap, java.util.prefs.Preferences.systemRoot().node(s));
		
		extract(hashmap, java.util.prefs.Preferences.userRoot().node(s));
		
		extract(hashmap, s, false);
		
		return hashmap;
	}
	
	/// <summary>
	/// Copies runtime properties whose names begin with classpath into all, keyed by the text after
	/// classpath plus one separator character. When lastchance is true, only names starting with
	/// "/" are used, and they are matched from offset 1.
	/// </summary>
	private static void extract(Map all, string classpath, bool lastchance) 
	{
		// Skips classpath plus its trailing separator. When lastchance is true the leading "/"
		// also counts, so the result keeps a leading "/" in front of the key.
		int i = StringImpl.length(classpath) + 1;
		
		int num = (! lastchance) ? 0 : 1;
		
		java.util.Properties properties = java.lang.System.getProperties();
		
		Enumeration enumeration = properties.propertyNames();
		
		while (enumeration.hasMoreElements()) 
		{
			string s = ((string) (enumeration.nextElement()));
			
			if (lastchance && (! StringImpl.startsWith(s, "/"))) 
			{
				continue;
			}
			
			if (StringImpl.startsWith(s, classpath, num)) 
			{
				string s1 = properties.getProperty(s);
				
				string s2 = StringImpl.substring(s, i);
				
				all.put(s2, s1);
			}
		}
	}
	
	/// <summary>
	/// Stores a preference value. This method stores to the local context database.
	/// To store to the system database use the java.util.prefs.Preferences APIs.
	/// </summary>
	/// <requires>klass != null</requires>
	/// <param name="klass">klass class of object</param>
	/// <param name="key">preference key</param>
	/// <param name="value">preference value</param>
	public static void setString(java.lang.Class klass, string key, string value) 
	{
		// The value is stored in the user node for the package of klass.
		java.util.prefs.Preferences.userNodeForPackage(klass).put(key, value);
	}
	
	public static void setInt(java.lang.Class klass, string key, int value) 
	{
		setString(klass, key, System.Convert.ToString(value));
	}
	
	public static void setLong(java.lang.Class klass, string key, long value) 
	{
		setString(klass, key, System.Convert.ToString(value));
	}
	
	public static void setBoolean(java.lang.Class klass, string key, bool value) 
	{
		setString(klass, key, new java.lang.Boolean(value).ToString());
	}
	
	public static void setDouble(java.lang.Class klass, string key, double value) 
	{
		setString(klass, key, java.lang.Double.toString(value));
	}
	
	public static java.io.InputStream getInputStream(java.lang.Class klass, string path) 
	{
		// The text before the first ':' selects the scheme. Without a ':', s is null, and the
		// whole path is used as a resource name because i + 1 is 0.
		int i = StringImpl.indexOf(path, ":");
		
		string s = ((i < 0) ? (string) (null) : (StringImpl.substring(path, 0, i)));
		
		if (StringImpl.equals("file", s)) 
		{
			java.io.File file = new java.io.File(StringImpl.substring(path, i + 3));
			
			string absolutePath = file.getAbsolutePath();
			
			return new java.io.FileInputStream(absolutePath);
		}
		
		if (StringImpl.equals("http", s)) 
		{
			// Backslashes become forward slashes before the address is parsed.
			java.net.URL weburl = new java.net.URL(StringImpl.replace(path, '\\', '/'));
			
			return weburl.openStream();
		}
		
		string s1 = StringImpl.substring(path, i + 1);
		
		// For "cls:pkg.Name/res", the text before the first '/' names the class used as the
		// resource context. If that class cannot be loaded, the whole remainder, slash included,
		// is used with no class.
		int j = (s == null ? (int) (- 1) : (StringImpl.indexOf(s1, 47)));
		
		if (j >= 0) 
		{
			try 
			{
				klass = Platform.getClass(StringImpl.substring(s1, 0, j));
			}
			catch (java.lang.ClassNotFoundException) 
			{
				klass = null;
			}
			
			if (klass != null) 
			{
				s1 = StringImpl.substring(s1, j + 1);
			}
		}
		
		java.io.InputStream inputstream1 = Platform.getResourceStream(klass, s1);
		
		// A resource that cannot be found raises IllegalArgumentException, so null is never
		// returned.
		if (inputstream1 == null) 
		{
			throw new java.lang.IllegalArgumentException("invalid resource name: " + path);
		}
		else 
		{
			return inputstream1;
		}
	}
	
	public static java.io.Reader getReader(java.lang.Class klass, string path) 
	{
		java.io.Reader reader = new java.io.BufferedReader(new java.io.InputStreamReader(getInputStream(klass, path)));
		
		return reader;
	}
	
	public static java.io.Reader getReader(string path) 
	{
		java.io.Reader reader = getReader(null, path);
		
		return reader;
	}

	
	/// <summary>
	/// Supplies the root class, scope, value expansion and grafting used while
	/// reading data. Cfr interface DataReader.
	/// </summary>	
	private class Relay : DataReader.Relay 
	{
		/// <summary>
		/// Root class used for path resolution when references are expanded.
		/// </summary>
		private readonly java.lang.Class klass;
		
		private Map expansionLookup;
		
		/// <summary>
		/// Each Relay has its own scope, which begins empty.
		/// </summary>
		private readonly Map _scope;
		 
		public Relay(java.lang.Class klass) : this(klass, EmptyMap) 
		{
		}
		
		public Relay(java.lang.Class klass, Map map) 
		{
			_scope = new HashMap();
			
			this.klass = klass;
			
			this.expansionLookup = map;
		}
		
		public java.lang.Class root() 
		{
			return klass;
		}
		
		public Map scope() 
		{
			return _scope;
		}
		
		public string expand(AttributeDefinition attr, string value) 
		{
			return expand(attr, value, expansionLookup);
		}
		
		/// <summary>
		/// attr is not used. Expansion depends only on the root class and resourceMap.
		/// </summary>
		public string expand(AttributeDefinition attr, string value, Map resourceMap) 
		{
			return Preference.substitute(root(), value, resourceMap);
		}
		
		public DataSet graft(string token) 
		{
			// graft uses a DataSet already in scope for the token. Otherwise it loads the token as
			// a resource key.
			if (!_scope.containsKey(token)) 
			{
				return (DataSet) Preference.getDataEntity(this, null, token);
			}
			else 
			{
				return (DataSet) _scope.get(token);
			}
		}
	}
	
	public static DataEntity getDataEntity(java.lang.Class klass, string key, string resource) 
	{
		return Preference.getDataEntity(new Preference.Relay(klass), key, resource);
	}
	
	/// <summary>
	/// Reads data from a URI and attempts to construct a valid DataEntity object.
	/// @requires resource != null
	/// @requires resourceMap != null
	/// </summary>
	/// <param name="resource">a URI representation that can be obtained from a file 
	/// or web connection with the given class scope.</param>
	/// <param name="klass">the class represents the root namespace of the standard 
	/// extraction methods, e.g package path for resource indentificaion.
	/// Typically the Class object in which the request in implemented. </param>
	/// <param name="resourceMap">a hashMap that is the scope for all evaluations.</param>
	/// <returns>a DataEntity which must meet the document valid contract.</returns>
	public static DataEntity getDataEntity(java.lang.Class klass, string key, string resource, Map resourceMap) 
	{
		return Preference.getDataEntity(new Preference.Relay(klass, resourceMap), key, resource);
	}
	
	public static string substitute(java.lang.Class klass, string value, Map table) 
	{
		return substitute(klass, value, Preference.ExtractorImpl, table);
	}
	
	public static string substitute(java.lang.Class klass, string value) 
	{
		return substitute(klass, value, Preference.ExtractorImpl, Preference.EmptyMap);
	}
	
	private static string substitute(java.lang.Class klass, string value, Extractor macro, Map table) 
	{
		// Default path for keys that contain no '/'.
		string basePath = classpath(klass);
		
		java.lang.StringBuffer sBuffer = null;
		
		int[] startEnd = new int[2];
		int index = 0;
		
		// startEnd receives [start, end) of each reference found. index moves to the end of that
		// reference, so the text between references is copied exactly once.
		string[] values = macro.extract(value, index, startEnd);

		while (values != null)
		{
			// The buffer is created only when a reference is found. If there are none, the
			// original string is returned.
			if (sBuffer == null)
			{
				sBuffer = new java.lang.StringBuffer();
			}

			sBuffer.append(StringImpl.substring(value, index, startEnd[0]));

			string def = values[1];

			// An entry in the table takes precedence over every other lookup.
			if (table.containsKey(values[0]))
			{
				def = (string)table.get(values[0]);
			}
			else
			{
				string cp = basePath;

				string key = values[0];

				int i = key.LastIndexOf("/");

				bool bl = true;

				// The key is split at its last '/'. "a/b/k" gives the path "a/b" and the key "k".
				if (i >= 0)
				{
					cp = key.Substring(0, i);
					key = key.Substring(i + 1);

					// A path beginning with "/" first checks the runtime property without its
					// leading slash. If that property is unset, the normal lookup runs with "/a/b"
					// as the path.
					if (cp.StartsWith("/"))
					{
						string sp = Platform.getSystemProperty(cp.Substring(1) + "/" + key);

						if (sp != null)
						{
							def = sp;
							bl = false;
						}
					}
				}

				if (bl)
				{
					// Unresolved keys fall back to the default written in the reference.
					def = getString(cp, key, def);
				}
			}

			// When a reference has no "=", def keeps the raw reference text, so that text is
			// copied back unchanged.
			sBuffer.append(def);

			index = startEnd[1];
			values = macro.extract(value, index, startEnd);
		}

		return (sBuffer!=null? sBuffer.append(StringImpl.substring(value,index)).ToString(): value);
    }
	
	private static Logger logger(java.lang.Class cls) 
	{
		if (cls == null) 
		{
			cls = java.lang.Class.FromType(typeof(Preference));
		}
		Logger logger = Logger.getLogger(cls);
		
		return logger;
	}
	
	public static DataSet getTemplate(java.lang.Class klass, string root, string graft, int[] identity, string resource) 
	{
		return getTemplate(klass, root, graft, identity, resource, EmptyMap);
	}
	
	/// <summary>
	/// Used by the layn processing engine to retrive a standard template. The identity 
	/// of a template consists of:<br>
	/// - a graft path source, if this is present it is grafted to the root.<br>
	/// - an controlling identity or identities determining the documents own idea of its identity. These
	/// are the tags compared and are the formal parameters of an Entity structure.<br>
	/// - a root resourceMap that is the root document.<br>
	/// </summary>
	/// <param name="klass">current class of execuating object, the klass constraints the resource
	/// path.</param>
	/// <param name="root">resource path of the template for the root, i.e. what file does
	/// this template use.</param>
	/// <param name="graft">resource path of the template for the graft, i.e. what file does
	/// this template branch start at.</param>
	/// <param name="identity">a list of tags that make up the object identifer; the
	/// completion tags are used when null.</param>
	/// <param name="resource">resource containing the default template</param>
	/// <param name="resourceMap">a Map containing any resource values that may be substituted
	/// into the template.</param>	
	/// <returns>DataSet reporesentation of template.</returns>
	/// @requires resource != null
	/// @requires resourceMap != null
	public static DataSet getTemplate(java.lang.Class klass, string root, string graft, int[] identity, string resource, Map resourceMap) 
	{
		Preference.Relay relay = new Preference.Relay(klass, resourceMap);
		
		// The graft is loaded without a default resource. The root falls back to resource.
		DataSet dataset = (DataSet) Preference.getDataEntity(relay, graft, null);

		DataSet dataset1 = (DataSet)Preference.getDataEntity(relay, root, resource);
		
		// With no graft, the root template is returned as it is.
		if (dataset == null) 
		{
			return dataset1;
		}
		else 
		{
			if (identity == null) 
			{
				// A null identity means the global completion tags are used.
				identity = getCompletionTags();
			}
			
			// The root is completed into the graft, which is then returned.
			dataset.complete(dataset1, identity);
			
			return dataset;
		}
	}
	
	public static DataSet getTemplate(java.lang.Class klass, string root, string graft, string resource) 
	{
		return getTemplate(klass, root, graft, resource, EmptyMap);
	}
	
	/// <summary>
	///  Used by the layn processing engine to retrive a standard template. The identity 
	/// of a template consists of:<br>
	/// - a graft path source, if this is present it is grafted to the root.<br>
	/// - an controlling identity or identities determining the documents own idea of its identity. These
	/// are the tags compared and are the formal parameters of an Entity structure.<br>
	/// - a root resourceMap that is the root document.<br><br>
	/// No identity is passed here; the completion tags are used as the identity.
	/// @requires resource != null
	/// @requires root != null
	/// @requires resourceMap != null
	/// @ensures If the graft specified is NOT NULL the result is graft at the root.
	/// </summary>
	/// <param name="klass">current class of execuating object, the klass constraints the resource
	///  path.</param>
	/// <param name="root">the resource path of the template for the root (i.e. what file does
	/// this template use</param>
	/// <param name="graft">the resource path of the template for the graft (i.e. what file does
	/// this template branch start at).</param>
	/// <param name="resource">the resource containing the default template</param>
	/// <param name="resourceMap">a Map containing any resource values that may be substituted
	/// into the template</param>
	/// <returns> DataSet reporesentation of template.</returns>
	public static DataSet getTemplate(java.lang.Class klass, string root, string graft, string resource, Map resourceMap) 
	{
		return getTemplate(klass, root, graft, null, resource, resourceMap);
	}
	
	public static void addCompletionTag(int tag) 
	{
		IMPLICIT.add(tag);
	}
	
	public static int[] getCompletionTags() 
	{
		// infospace() is called before the tags are read.
		ContextBroker.infospace();
		return IMPLICIT.tags();
	}
	
	/// <summary>
	/// Uses the resources named by the template and graft preferences to initialize
	/// preferences below the given root node. Each key is split at its last slash into
	/// a node path and a name; keys without a slash are skipped. Preference values will
	/// be loaded only for absent entries so existing user defaults (eg. registry values
	/// or preference file stores) are not replaced.
	/// </summary>
	/// <param name="root">the root of the preference tree </param>
	/// <param name="klass">the a class marking the context for resource determination</param>
	/// <param name="template">a preference value that repressents the default document, if loading
	/// a relative resource the klass parameter will be used for context.</param>
	/// <param name="graft">a preference value represeting an identity graft, again if using
	/// a relative resource the klass parameter is used for context. Only key namespaces
	/// that actually appear in the resource will be modified by the graft. </param> 
	/// <param name="resource">default resource if the template preference is not set.</param>
	/// <param name="expander">expands each value before it is stored.</param>
	public static void loadPreferences(java.util.prefs.Preferences root, java.lang.Class klass, string template, string graft, string resource, Expander expander) 
	{
		// template is a preference key. The value stored under it names the resource, and resource
		// is used when that key is not set.
		string s = getString(klass, template, resource);
		
		java.util.Properties properties = new java.util.Properties();
		
		properties.load(getInputStream(klass, s));
		
		s = getString(klass, graft, null);
		
		if (s != null) 
		{
			// Entries from the graft overwrite template entries that have the same key.
			properties.load(getInputStream(klass, s));
		}
		
		// Sentinel default. The reference comparison shows the key is absent even when its stored
		// value is the same text.
		string s2 = "..oereserved.lornevia.util.preference.absent..";
		
		Enumeration enumeration = properties.keys();
		
		while (enumeration.hasMoreElements()) 
		{
			string text1 = (string)(enumeration.nextElement());
			string value2 = (string)(properties.get(text1));
			int lastIndexOf = text1.LastIndexOf("/");
			// Keys without a '/' are skipped. "ui/main/title" stores the name "title" under the
			// node "ui/main".
			if(lastIndexOf>=0)
            {
				string text2 = text1.Substring(0, lastIndexOf);
				java.util.prefs.Preferences preferences = root.node(text2);
				string text3 = text1.Substring(lastIndexOf+1);

                string referenceObject = preferences.get(text3, s2);

                // Only absent entries are written, so existing values are kept.
                if (object.ReferenceEquals(referenceObject, s2))
				{
					preferences.put(text3, expander.expand((string) text3, value2, properties));
				}
			}
		}
	}
	
	public static void loadPreferences(java.util.prefs.Preferences root, java.lang.Class klass, string template, string graft, string resource) 
	{
		loadPreferences(root, klass, template, graft, resource, Preference.DefaultExpander);
	}
	
	/// <summary>
	/// Loads the resources named by the system properties for the template and graft
	/// keys of the class and sets each entry as a system property; a leading slash of
	/// a key is removed. Values are set only where the system property is not set or
	/// empty, so existing settings are not replaced.
	/// </summary>
	/// <param name="klass">the a class marking the context for resource determination</param>
	/// <param name="template">a key whose system property names the default document, if loading
	/// a relative resource the klass parameter will be used for context.</param>
	/// <param name="graft">a key whose system property names an identity graft, again if using
	/// a relative resource the klass parameter is used for context. Only keys
	/// that actually appear in the resource will be modified by the graft. </param> 
	/// <param name="resource">default resource if the template property is not set.</param>
	/// <param name="expander">expands each value before it is stored.</param>
	public static void loadProperties(java.lang.Class klass, string template, string graft, string resource, Expander expander) 
	{
		// The property names are built as "package/template" and "package/graft" for klass.
		string systemString = Platform.getSystemProperty(path(klass, template));
		if (systemString == null) 
		{
			systemString = resource;
		}
		
		java.util.Properties properties = new java.util.Properties();

		properties.load(getInputStream(klass, systemString));

        systemString = Platform.getSystemProperty(path(klass, graft));
		if (systemString != null) 
		{
            properties.load(getInputStream(klass, systemString));
		}
		
		Enumeration enumeration = properties.keys();

		while (enumeration.hasMoreElements()) 
		{
			string key = (string) (enumeration.nextElement());
			
			string value = (string) (properties.get(key));
			
			// A leading "/" is removed, so "/x" and "x" set the same property.
			if (StringImpl.startsWith(key, "/")) 
			{
				key = key.Substring(1);
			}

            systemString = Platform.getSystemProperty(key);
			
			// An empty property counts as unset and is overwritten.
			if (systemString == null || StringImpl.equals(systemString, "")) 
			{				
				Platform.setSystemProperty(key, expander.expand((string) key, value, properties));
			}
		}
	}
	
	public static void loadProperties(java.lang.Class klass, string template, string graft, string resource) 
	{
		loadProperties(klass, template, graft, resource, Preference.DefaultExpander);
	}
	
	public interface Extractor 
	{
		/// <summary>
		/// Given a starting point in the string, extract the next value refernce. This will
		/// be a substring delimited by ${} delimeters.
		/// </summary>
		/// <param name="value">string to be extracted</param>
		/// <param name="from">offset at which searching should start. </param>
		/// <param name="index">returns the index of the start and end of the match</param>
		/// <returns>pair of strings [key, default= value];</returns>
		string[] extract(string value, int from, int[] index);
	}
	
	public interface Expander 
	{
		string expand(string key, string value, java.util.Properties props);
	}
}
}
