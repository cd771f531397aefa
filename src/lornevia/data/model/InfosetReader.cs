/*
 * Fills an existing Infoset from a character stream: read builds a reader over the input and
 * passes the infoset to readInfoset. Unprefixed data set and module names are fetched from the
 * infoset or created and registered on first mention. Prefixed names are looked up in another
 * infoset reached through the namespace bound to the prefix. Static helpers convert occurs, type
 * and yes/no strings and throw ParseException on bad input.
 */
namespace lornevia.data.model
{
	using System;
	using System.Text;
	using System.Xml;
	using lornevia.data.dicom;
	using lornevia.util;
	using lornevia.xml;

	public partial class InfosetReader : lornevia.xml.XmlReader
	{
		public static readonly java.util.Map vrNames;
		/// <summary>
		/// Maps 'type' attribute strings to boxed integer codes; parseType rejects any string not
		/// in it.
		/// </summary>
		public static readonly java.util.Map knownTypes;

		Infoset infoset;
		public Logger logger;

		InfosetReader(java.io.Reader input) : base(input)
		{
		}

		public static void read(Infoset infoset, java.io.Reader input)
		{
			if (infoset == null || input == null)
			{
				throw new java.lang.IllegalArgumentException();
			}

			InfosetReader reader = new InfosetReader(input);
			reader.readInfoset(infoset);
		}

		int typeCode(AttributeDefinition dad)
		{
			// Takes the VR's type code when a VR is set, else the attribute's own code, then
			// clears bit 0x10000000; for example 0x10000100 becomes 0x100.
			return (dad.getValueRepresentation() == ValueRepresentation.None ? dad.getTypeCode() : dad.getValueRepresentation().typeCode()) & ~0x10000000;
		}

		/// <summary>
		/// Get-or-create: an unknown name yields a new InfosetDataSetDefinition added to the
		/// infoset, so repeated references to one name share one definition.
		/// </summary>
		ExtendedDataSetDefinition getDataSetDefinition(string type)
		{
			ExtendedDataSetDefinition def = (ExtendedDataSetDefinition)infoset.getDataSetDefinition(type);
			if (def != null)
			{
				return def;
			}

			def = new InfosetDataSetDefinition(infoset, type);
			infoset.add(def);

			return def;
		}

		ExtendedDataSetDefinition getDataSetDefinition(QName qname)
		{
			if (qname.isLocal())
			{
				return getDataSetDefinition(qname.localName);
			}
			else
			{
				// Foreign definitions are never created here; a missing one fails with the
				// qualified name in the message.
				DataSetDefinition def = resolveInfoset(qname.prefix).getDataSetDefinition(qname.localName);
				if (def == null)
				{
					throw new java.text.ParseException(qname.ToString() + " is undefined", 0);
				}
				return (ExtendedDataSetDefinition)def;
			}
		}

		ModuleDefinition getModuleDefinition(string type)
		{
			ModuleDefinition def = infoset.getModuleDefinition(type);
			if (def != null)
			{
				return def;
			}

			def = new ModuleDefinitionImpl(infoset, type);
			infoset.add(def);

			return def;
		}

		public static bool isReservedName(String name)
		{
			return "Null".Equals(name) || "Any".Equals(name) || "Root".Equals(name);
		}

		Infoset resolveInfoset(string prefix)
		{
			if ("".Equals(prefix))
			{
				throw new java.text.ParseException("invalid prefix.", 0);
			}

			Infospace space = infoset.getInfospace();
			string ns = lookupNamespace(prefix);

			Infoset p = space.get(ns);
			if (p == null)
			{
				p = space.loadInfoset(prefix, ns);
				if (p == null)
				{
					throw new java.text.ParseException("Unresolved infoset.", 0);
				}
			}
			// The resolved infoset is added to this one on every call, whether it came from the
			// infospace or was just loaded.
			infoset.add(p);
			return p;
		}

		/// <summary>
		/// Builds 'namespace - message Line N, position P'. The line part is skipped when the
		/// message already contains '. Line ', but the position is always added. The logger is
		/// created on first use.
		/// </summary>
		void log(java.lang.Exception e)
		{
			if (logger == null)
			{
				logger = Logger.getLogger("lornevia.data.model");
			}
			StringBuilder message = new StringBuilder();
			message.Append(this.infoset.getNamespace());
			message.Append(" - ");
			string msg = e.getMessage();
			if (msg == null)
			{
				msg = e.GetType().FullName;
			}
			message.Append(msg);
			int idx = msg.IndexOf(". Line ");
			if (idx < 0)
			{
				message.Append(" Line ");
				message.Append(line());
			}
			message.Append(", position ");
			message.Append(position());
			logger.error(message.ToString());
		}

		public static ValueRepresentation parseVr(string value)
		{
			return ValueRepresentation.parse(value);
		}

		public static int parseType(string value)
		{
			java.lang.Integer type = (java.lang.Integer)knownTypes.get(value);
			if (type == null)
			{
				throw new java.text.ParseException("Invalid 'type' value.", 0);
			}
			return type.intValue();
		}

		/// <summary>
		/// Returns {min, max, factor}: '3' gives {3,3,1}, '1-5' gives {1,5,1}, '0-n' gives
		/// {0,int.MaxValue,1} and '1-2n' gives {1,int.MaxValue,2}. A token count other than one or
		/// two, a negative min or a min above max throws ParseException.
		/// </summary>
		public static int[] parseOccurs(string value)
		{
			Tokenizer tokenizer = new Tokenizer(value, "- ");

			int numberOfTokens = tokenizer.countTokens();

			if (numberOfTokens == 1 || numberOfTokens == 2)
			{
				int[] result = new int[3];

				result[0] = java.lang.Integer.parseInt(tokenizer.nextToken());
				if (numberOfTokens == 1)
				{
					result[1] = result[0];
					result[2] = 1;
				}
				else
				{
					string s = tokenizer.nextToken().Trim().ToLower();
					if (s.EndsWith("n"))
					{
						result[1] = int.MaxValue;
						// Strips the trailing 'n'; any digits left become the factor, and none
						// means 1.
						s = s.Substring(0, (s.Length - 1) - (0));
						result[2] = s.Length <= 0 ? 1 : java.lang.Integer.parseInt(s);
					}
					else
					{
						result[1] = java.lang.Integer.parseInt(s);
						result[2] = 1;
					}
				}

				if (result[0] >= 0 && result[0] <= result[1])
				{
					return result;
				}
			}
			throw new java.text.ParseException("Invalid 'occurs' value.", 0);
		}

		/// <summary>
		/// Case-insensitive: 'y' and '1' give true, 'n' and '0' give false, and anything else
		/// throws.
		/// </summary>
		public static bool parseY_N(string value)
		{
			if ("y".Equals(value.ToLower()))
			{
				return true;
			}
			if ("n".Equals(value.ToLower()))
			{
				return false;
			}
			if ("1".Equals(value.ToLower()))
			{
				return true;
			}
			if ("0".Equals(value.ToLower()))
			{
				return false;
			}
			throw new java.text.ParseException("Invalid 'bool' value.", 0);
		}

		// ----------------------------------------------------------------------
		class QName
		{
			public readonly string prefix;
			public readonly string localName;
			/// <summary>
			/// Splits at the first colon only, so 'a:b:c' gives prefix 'a' and local name 'b:c'.
			/// ':x' gives an empty prefix and counts as local.
			/// </summary>
			public QName(string qname)
			{
				int idx = qname.IndexOf(':');
				if (idx < 0)
				{
					prefix = "";
					localName = qname;
				}
				else
				{
					prefix = qname.Substring(0, (idx) - (0));
					localName = qname.Substring(idx + 1);
				}
			}

			public virtual bool isLocal()
			{
				return (0 == prefix.Length);
			}

			public override string ToString()
			{
				return prefix.Length > 0 ? prefix + ":" + localName : localName;
			}
		}
	}
}
