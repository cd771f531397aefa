/*
 * Converts between reference strings and their parts: a scheme chosen by prefix, a file path or
 * URL, a MIME type and named query parameters. parse picks the Scheme, hands the text from the
 * first '?' to QueryParameters, cuts the path between prefix and query, normalizes file paths with
 * updateFilePath and takes the type from the mime parameter, defaulting to DICOM. build goes the
 * other way, always writing mime and quoting values that contain separators. Type, Scheme and
 * Parameter values are static instances compared by reference, so lookups depend on parse
 * returning those same instances.
 */
namespace lornevia.data
{
	using System;

	public class DataReference
	{
		private Type type;

		private Scheme scheme;

		private string filePath;

		private string referencedDataUri;

		/// <summary>
		/// Keys are Parameter objects; null when the reference had no query.
		/// </summary>
		private java.util.Map parameters;

		public DataReference(Type type, Scheme scheme, string filePath, string referencedDataUri, java.util.Map parameters)
		{
			this.type = type;
			this.scheme = scheme;
			this.filePath = filePath;
			this.referencedDataUri = referencedDataUri;
			this.parameters = parameters;
		}

		/// <summary>
		/// Looks up by Parameter instance, so only the static known parameters are found this way;
		/// returns null with no query or no such key.
		/// </summary>
		public virtual string getParameterValue(Parameter parameter)
		{
			string value;
			if (this.parameters != null)
			{
				value = (string)this.parameters.@get(parameter);
			}
			else
			{
				value = null;
			}
			return value;
		}

		/// <summary>
		/// UNC keeps the whole string as path; LOCAL and UNKNOWN normalize the whole string and
		/// parse no query; the other schemes split off a query. MEM matches none of the inner path
		/// cases, so its path stays null.
		/// </summary>
		public static DataReference parse(string referencedDataUri)
		{
			string filePath = null;
			Type type = Type.APPLICATION_DICOM;
			Scheme scheme = Scheme.parse(referencedDataUri);
			QueryParameters query = null;
			int queryStart;
			string queryString;
			string mime;
			if (scheme == Scheme.UNC)
			{
				filePath = referencedDataUri;
			}
			else if (scheme != Scheme.LOCAL && scheme != Scheme.UNKNOWN)
			{
				queryStart = referencedDataUri.IndexOf('?');
				// No query means the path runs to the end of the string.
				if (queryStart > 0)
				{
					// The query string keeps its leading '?', which QueryParameters treats as the
					// separator before the first name.
					queryString = referencedDataUri.Substring(queryStart);
					query = new QueryParameters(queryString);
				}
				else
				{
					queryStart = referencedDataUri.Length;
				}
				if (scheme == Scheme.FILE || scheme == Scheme.SHM)
				{
					filePath = referencedDataUri.Substring(scheme.ToString().Length, queryStart - scheme.ToString().Length);
					filePath = DataReference.updateFilePath(filePath);
				}
				else if (scheme == Scheme.HTTP || scheme == Scheme.HTTPS)
				{
					if (query != null && query.getOriginalQueryEndIndex() != -1)
					{
						filePath = referencedDataUri.Substring(scheme.ToString().Length, (queryStart + query.getOriginalQueryEndIndex()) - scheme.ToString().Length);
					}
					else
					{
						filePath = referencedDataUri.Substring(scheme.ToString().Length, queryStart - scheme.ToString().Length);
					}
				}
				if (query != null)
				{
					mime = (string)query.getParameters().@get(Parameter.MIME);
					if (mime != null)
					{
						type = Type.parse(mime);
					}
				}
			}
			else
			{
				filePath = DataReference.updateFilePath(referencedDataUri);
			}
			// Shared-memory references need offset, length and tsc; missing any of them, or having
			// no query, throws.
			if (scheme == Scheme.SHM)
			{
				if (query == null || query.getParameters().@get(Parameter.OFFSET) == null || query.getParameters().@get(Parameter.LENGTH) == null || query.getParameters().@get(Parameter.TSC) == null)
				{
					throw new java.lang.IllegalArgumentException(referencedDataUri + ": invalid syntax");
				}
			}
			// The stored map is the parser's own HashMap, not a copy.
			return new DataReference(type, scheme, filePath, referencedDataUri, query != null ? query.getParameters() : null);
		}

		/// <summary>
		/// Converts URL-style paths to Windows form: '/' becomes '\', and '|' becomes ':' as in
		/// drive "c|". A single leading '\' before a drive is dropped, so "/c|/a" becomes "c:\a";
		/// without a drive it stays, so "/tmp/a" stays rooted as "\tmp\a". A path without a drive
		/// colon or root is treated as a share, e.g. "srv/x" becomes "\\srv\x".
		/// </summary>
		public static string updateFilePath(string filePath)
		{
			string result;
			if (filePath == null)
			{
				result = null;
			}
			else
			{
				filePath = filePath.Replace('/', '\\');
				filePath = filePath.Replace('|', ':');
				if (filePath.StartsWith("\\", StringComparison.Ordinal))
				{
					if (filePath.IndexOf(':') != -1)
						filePath = filePath.Substring(1);
				}
				else if (filePath.IndexOf(':') == -1)
				{
					filePath = "\\\\" + filePath;
				}
				result = filePath;
			}
			return result;
		}

		public virtual Type getType()
		{
			return this.type;
		}

		public virtual Scheme getScheme()
		{
			return this.scheme;
		}

		/// <summary>
		/// parse stores HTTP(S) paths without their prefix, so it is put back here to give a full
		/// URL.
		/// </summary>
		public virtual string getFilePath()
		{
			string result;
			if (this.scheme == Scheme.HTTP || this.scheme == Scheme.HTTPS)
			{
				result = this.scheme + this.filePath;
			}
			else
			{
				result = this.filePath;
			}
			return result;
		}

		/// <summary>
		/// A missing offset gives 0; a non-numeric value makes parseInt throw
		/// NumberFormatException.
		/// </summary>
		public virtual int getOffset()
		{
			string value = this.getParameterValue(Parameter.OFFSET);
			int offset;
			if (value != null)
			{
				offset = java.lang.Integer.parseInt(value);
			}
			else
			{
				offset = 0;
			}
			return offset;
		}

		/// <summary>
		/// Same rule as getOffset: a missing length gives 0.
		/// </summary>
		public virtual int getLength()
		{
			string value = this.getParameterValue(Parameter.LENGTH);
			int length;
			if (value != null)
			{
				length = java.lang.Integer.parseInt(value);
			}
			else
			{
				length = 0;
			}
			return length;
		}

		public virtual string getTransferSyntax()
		{
			return this.getParameterValue(Parameter.TSC);
		}

		public virtual string getReferencedDataUri()
		{
			return this.referencedDataUri;
		}

		public static string build(Type type, Scheme scheme, string filePath)
		{
			return DataReference.build(type, scheme, filePath, null);
		}

		public static string buldMemoryReference(Type type, string dataString)
		{
			java.util.Map memoryParameters = new java.util.HashMap();
			memoryParameters.put(Parameter.DATA, dataString);
			return DataReference.build(type, Scheme.MEM, null, memoryParameters);
		}

		/// <summary>
		/// The caller's map is copied, not changed, and the mime from type replaces any mime it
		/// holds.
		/// </summary>
		public static string build(Type type, Scheme scheme, string filePath, java.util.Map parameters)
		{
			java.lang.StringBuffer reference = new java.lang.StringBuffer();
			java.util.Map allParameters = new java.util.HashMap();
			if (parameters != null)
			{
				allParameters.putAll(parameters);
			}
			allParameters.put(Parameter.MIME, type.ToString());
			if ((scheme != Scheme.HTTP && scheme != Scheme.HTTPS) || !filePath.StartsWith(Scheme.HTTP.ToString(), StringComparison.Ordinal) && !filePath.StartsWith(Scheme.HTTPS.ToString(), StringComparison.Ordinal))
			{
				reference.append(scheme.ToString());
			}
			if (scheme == Scheme.FILE)
			{
				reference.append("/");
			}
			if (filePath != null)
			{
				// A leading "\\" or "//" is removed before the path is appended.
				if (filePath.StartsWith("\\\\", StringComparison.Ordinal) || filePath.StartsWith("//", StringComparison.Ordinal))
				{
					filePath = filePath.Substring(2);
				}
				reference.append(filePath);
				if (scheme == Scheme.HTTP || scheme == Scheme.HTTPS)
				{
					if (filePath.IndexOf('?') >= 0)
					{
						reference.append("?");
					}
				}
			}
			reference.append("?");
			java.util.Iterator keys = allParameters.keySet().iterator();
			Parameter parameter;
			string value;
			while (keys.hasNext())
			{
				parameter = (Parameter)keys.next();
				value = (string)allParameters.@get(parameter);
				if (value != null)
				{
					// Values already starting with a quote are written as they are; others
					// containing '&', '=' or '?' are wrapped in single quotes so the parser reads
					// each as one value.
					if (value[0] != '\'' && value[0] != '"')
					{
						if (value.IndexOf('&') >= 0 || value.IndexOf('=') >= 0 || value.IndexOf('?') >= 0)
						{
							value = "'" + value + "'";
						}
					}
					reference.append(parameter.ToString()).append("=").append(value);
					if (keys.hasNext())
					{
						reference.append("&");
					}
				}
			}
			return reference.ToString();
		}

		public class Type
		{
			public string name;

			public static readonly Type APPLICATION_DICOM = new Type("application/dicom");

			public static readonly Type APPLICATION_RAW = new Type("application/octet-stream");

			public static readonly Type IMAGE_JPEG = new Type("image/jpeg");

			public static readonly Type IMAGE_BMP = new Type("image/bmp");

			public static readonly Type UNKNOWN = new Type("");

			public Type(string type)
			{
				this.name = type;
			}

			public sealed override string ToString()
			{
				return this.name;
			}

			/// <summary>
			/// Case-insensitive match against the four known types; anything else, including null,
			/// yields UNKNOWN.
			/// </summary>
			public static Type parse(string name)
			{
				Type result;
				if (string.Equals(name, APPLICATION_DICOM.ToString(), StringComparison.OrdinalIgnoreCase))
				{
					result = APPLICATION_DICOM;
				}
				else if (string.Equals(name, APPLICATION_RAW.ToString(), StringComparison.OrdinalIgnoreCase))
				{
					result = APPLICATION_RAW;
				}
				else if (string.Equals(name, IMAGE_JPEG.ToString(), StringComparison.OrdinalIgnoreCase))
				{
					result = IMAGE_JPEG;
				}
				else if (string.Equals(name, IMAGE_BMP.ToString(), StringComparison.OrdinalIgnoreCase))
				{
					result = IMAGE_BMP;
				}
				else
				{
					result = UNKNOWN;
				}
				return result;
			}
		}

		/// <summary>
		/// LOCAL and UNKNOWN share an empty prefix but are separate instances, told apart by
		/// reference comparison.
		/// </summary>
		public class Scheme
		{
			public string name;

			public static readonly Scheme UNC = new Scheme("\\\\");

			public static readonly Scheme LOCAL = new Scheme("");

			public static readonly Scheme SHM = new Scheme("shm://");

			public static readonly Scheme MEM = new Scheme("mem://");

			public static readonly Scheme FILE = new Scheme("file://");

			public static readonly Scheme HTTP = new Scheme("http://");

			public static readonly Scheme HTTPS = new Scheme("https://");

			public static readonly Scheme BREF = new Scheme("bref://");

			public static readonly Scheme UNKNOWN = new Scheme("");

			public Scheme(string prefix)
			{
				this.name = prefix;
			}

			public sealed override string ToString()
			{
				return this.name;
			}

			public static Scheme parse(string uri)
			{
				Scheme result;
				if (uri.StartsWith(UNC.ToString(), StringComparison.Ordinal))
				{
					result = UNC;
				}
				else if (uri.StartsWith(SHM.ToString(), StringComparison.Ordinal))
				{
					result = SHM;
				}
				else if (uri.StartsWith(MEM.ToString(), StringComparison.Ordinal))
				{
					result = MEM;
				}
				else if (uri.StartsWith(FILE.ToString(), StringComparison.Ordinal))
				{
					result = FILE;
				}
				else if (uri.StartsWith(HTTP.ToString(), StringComparison.Ordinal))
				{
					result = HTTP;
				}
				else if (uri.StartsWith(HTTPS.ToString(), StringComparison.Ordinal))
				{
					result = HTTPS;
				}
				else if (uri.IndexOf(':') == 1 || uri.IndexOf('|') == 1)
				{
					result = LOCAL;
				}
				else
				{
					result = UNKNOWN;
				}
				return result;
			}
		}

		public class Parameter
		{
			public string name;

			public static readonly Parameter TSC = new Parameter("tsc");

			public static readonly Parameter MIME = new Parameter("mime");

			public static readonly Parameter OFFSET = new Parameter("offset");

			public static readonly Parameter LENGTH = new Parameter("length");

			public static readonly Parameter NAME = new Parameter("name");

			public static readonly Parameter DATA = new Parameter("data");

			/// <summary>
			/// Separates a URL's own query from appended parameters; isKnown and parse do not treat
			/// it as a parameter name.
			/// </summary>
			public static readonly Parameter MARKER = new Parameter("??");

			public Parameter(string name)
			{
				this.name = name;
			}

			public sealed override string ToString()
			{
				return this.name;
			}

			/// <summary>
			/// True for exactly the names that parse maps to a static instance; MARKER is excluded.
			/// </summary>
			public static bool isKnown(string name)
			{
				bool known;
				if (string.Equals(name, TSC.ToString(), StringComparison.OrdinalIgnoreCase))
				{
					known = true;
				}
				else if (string.Equals(name, MIME.ToString(), StringComparison.OrdinalIgnoreCase))
				{
					known = true;
				}
				else if (string.Equals(name, OFFSET.ToString(), StringComparison.OrdinalIgnoreCase))
				{
					known = true;
				}
				else if (string.Equals(name, LENGTH.ToString(), StringComparison.OrdinalIgnoreCase))
				{
					known = true;
				}
				else if (string.Equals(name, NAME.ToString(), StringComparison.OrdinalIgnoreCase))
				{
					known = true;
				}
				else if (string.Equals(name, DATA.ToString(), StringComparison.OrdinalIgnoreCase))
				{
					known = true;
				}
				else
				{
					known = false;
				}
				return known;
			}

			/// <summary>
			/// Known names return the shared instance so lookups with those constants find them; an
			/// unknown name gets a new instance on each call, so findParameterValue has to search
			/// by name.
			/// </summary>
			public static Parameter parse(string name)
			{
				Parameter result;
				if (string.Equals(name, TSC.ToString(), StringComparison.OrdinalIgnoreCase))
				{
					result = TSC;
				}
				else if (string.Equals(name, MIME.ToString(), StringComparison.OrdinalIgnoreCase))
				{
					result = MIME;
				}
				else if (string.Equals(name, OFFSET.ToString(), StringComparison.OrdinalIgnoreCase))
				{
					result = OFFSET;
				}
				else if (string.Equals(name, LENGTH.ToString(), StringComparison.OrdinalIgnoreCase))
				{
					result = LENGTH;
				}
				else if (string.Equals(name, NAME.ToString(), StringComparison.OrdinalIgnoreCase))
				{
					result = NAME;
				}
				else if (string.Equals(name, DATA.ToString(), StringComparison.OrdinalIgnoreCase))
				{
					result = DATA;
				}
				else
				{
					result = new Parameter(name);
				}
				return result;
			}
		}

		/// <summary>
		/// Tokenizes a query string into Parameter-to-value pairs and records where the URL's
		/// original query ends.
		/// </summary>
		public class QueryParameters
		{
			private java.util.HashMap parameters;

			/// <summary>
			/// Index in queryString of the "??" marker if present, else of the separator before the
			/// first known parameter, else -1.
			/// </summary>
			private int originalQueryEndIndex;

			private string queryString;

			public virtual java.util.HashMap getParameters()
			{
				return this.parameters;
			}

			public virtual int getOriginalQueryEndIndex()
			{
				return this.originalQueryEndIndex;
			}

			public QueryParameters(string queryString)
			{
				this.parameters = new java.util.HashMap();
				this.originalQueryEndIndex = 0;
				this.queryString = queryString;
				this.parseQueryParameters();
			}

			/// <summary>
			/// States: 0 skips spaces and '&amp;' between pairs, 1 reads a name up to '=', 2 reads
			/// a value. start marks the character just before the current token.
			/// </summary>
			private void parseQueryParameters()
			{
				int state = 0;
				string name = "ERROR";
				string value;
				int start = 0;
				int nameStart = 0;
				bool quoted = false;
				this.originalQueryEndIndex = this.queryString.IndexOf(Parameter.MARKER.ToString(), StringComparison.Ordinal);
				for (int index = 0; index < this.queryString.Length; index++)
				{
					Parameter parameter;
					char current = this.queryString[index];
					if (state == 0)
					{
						quoted = false;
						// Checked only at index 0, so text between the leading '?' and the marker,
						// like "x=1" in "?x=1??mime=a", is never parsed into parameters.
						if (this.originalQueryEndIndex >= 0 && index == 0)
						{
							// Jumps to the marker's last character, which then stands as the
							// separator before the first parameter.
							index = this.originalQueryEndIndex + Parameter.MARKER.ToString().Length - 1;
							start = index;
							continue;
						}
						if (current == ' ' || current == '&')
						{
							start = index;
						}
						else
						{
							// Falls through to the state 1 check below with the same character.
							state = 1;
						}
					}
					if (state == 1)
					{
						if (current == '=')
						{
							// The name is the text after the separator; nameStart keeps that
							// separator's index for originalQueryEndIndex.
							name = this.queryString.Substring(start + 1, index - (start + 1));
							nameStart = start;
							start = index;
							state = 2;
						}
					}
					else if (state == 2)
					{
						// An unquoted space moves start, so text before it is dropped: "a= 1"
						// gives the value "1".
						if (current == ' ' && !quoted)
						{
							start = index;
						}
						else if (current == '\'' || current == '"')
						{
							if (quoted)
							{
								// Only the same quote character closes; the other kind stays
								// inside the value.
								if (this.queryString[start] == current)
								{
									quoted = false;
									value = this.queryString.Substring(start + 1, index - (start + 1));
									parameter = Parameter.parse(name);
									if (this.originalQueryEndIndex == -1 && Parameter.isKnown(name))
									{
										this.originalQueryEndIndex = nameStart;
									}
									this.parameters.put(parameter, value);
									state = 0;
								}
							}
							else
							{
								// A quote is accepted only right after '=' or a space; anywhere
								// later in a value it throws.
								if (index - start > 1)
								{
									throw new java.lang.IllegalArgumentException(this.queryString + ": invalid syntax");
								}
								quoted = true;
								start = index;
							}
						}
						else if (current == '&' && !quoted)
						{
							value = this.queryString.Substring(start + 1, index - (start + 1));
							parameter = Parameter.parse(name);
							if (this.originalQueryEndIndex == -1 && Parameter.isKnown(name))
							{
								this.originalQueryEndIndex = nameStart;
							}
							// Known names overwrite earlier values; unknown names are new keys
							// each time, so repeats of them are all kept.
							this.parameters.put(parameter, value);
							// Goes straight to state 1 with start on the '&', so the next name
							// begins after it.
							state = 1;
							start = index;
						}
					}
					else if (state != 0)
					{
						throw new java.lang.IllegalStateException();
					}
					// At the last character, state 1 means a name without '=', which is rejected;
					// state 2 takes the rest as the value.
					if (index + 1 == this.queryString.Length && state != 0)
					{
						if (state != 2)
						{
							throw new java.lang.IllegalArgumentException(this.queryString + ": invalid syntax");
						}
						value = this.queryString.Substring(start + 1, index + 1 - (start + 1));
						parameter = Parameter.parse(name);
						if (this.originalQueryEndIndex == -1 && Parameter.isKnown(name))
						{
							this.originalQueryEndIndex = nameStart;
						}
						this.parameters.put(parameter, value);
					}
				}
			}

			/// <summary>
			/// Case-insensitive search over all keys, including unknown names that
			/// getParameterValue cannot reach; returns the first match in HashMap iteration order,
			/// or null.
			/// </summary>
			public virtual string findParameterValue(string parameterName)
			{
				java.util.Iterator keys = this.parameters.keySet().iterator();
				Parameter parameter;
				while (keys.hasNext())
				{
					parameter = (Parameter)keys.next();
					if (string.Equals(parameter.ToString(), parameterName, StringComparison.OrdinalIgnoreCase))
					{
						return (string)this.parameters.@get(parameter);
					}
				}
				return null;
			}
		}
	}
}
