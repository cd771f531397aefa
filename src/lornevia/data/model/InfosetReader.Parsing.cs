namespace lornevia.data.model
{
	using System;
	using System.Globalization;
	using lornevia.data.dicom;
	using lornevia.xml;

	/// <summary>
	/// Reads the infoset document that InfosetWriter writes: an "infoset" element holding the
	/// modality, attribute, module and set/node definitions.
	/// </summary>
	public partial class InfosetReader
	{
		/// <summary>
		/// The names of the type codes, as formatTypeCode writes them; "[]" marks an array.
		/// </summary>
		static InfosetReader()
		{
			string[] names = { "byte", "short", "ushort", "int", "uint", "float", "double", "string", "set", "bulk" };
			int[] codes = { 1, 2, 4, 8, 16, 64, 128, 256, 512, 1024 };
			java.util.Map types = new java.util.HashMap();
			for (int i = 0; i < names.Length; i++)
			{
				types.put(names[i], new java.lang.Integer(codes[i]));
				types.put(names[i] + "[]", new java.lang.Integer(codes[i] | 0x10000000));
			}
			knownTypes = types;
		}

		/// <summary>
		/// Reads "gggg,eeee" as formatTag writes it; "(gggg,eeee)" and "ggggeeee" are read too.
		/// </summary>
		public static int parseTag(string value)
		{
			string s = value.Trim();
			if (s.StartsWith("(") && s.EndsWith(")"))
			{
				s = s.Substring(1, s.Length - 2);
			}
			int comma = s.IndexOf(',');
			if (comma >= 0)
			{
				s = s.Substring(0, comma).Trim().PadLeft(4, '0') + s.Substring(comma + 1).Trim().PadLeft(4, '0');
			}
			uint tag;
			if (s.Length != 8 || !uint.TryParse(s, NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out tag))
			{
				throw new java.text.ParseException("Invalid 'tag' value.", 0);
			}
			return (int)tag;
		}

		/// <summary>
		/// A definition that fails is logged with its line and skipped; the others are read.
		/// </summary>
		void readInfoset(Infoset infoset)
		{
			this.infoset = infoset;
			if (moveToContent() != XmlNodeType.Element || !"infoset".Equals(localName()))
			{
				throw new java.text.ParseException("'infoset' element expected.", 0);
			}
			string name = attribute("name");
			if (name != null)
			{
				infoset.setNamespace(name);
			}
			if (!isEmptyElement())
			{
				while (read())
				{
					if (nodeType() == XmlNodeType.EndElement)
					{
						break;
					}
					if (nodeType() != XmlNodeType.Element)
					{
						continue;
					}
					int level = depth();
					try
					{
						string element = localName();
						if ("modality".Equals(element))
						{
							readModality();
						}
						else if ("attribute".Equals(element))
						{
							readAttribute();
						}
						else if ("module".Equals(element))
						{
							readModule();
						}
						else if ("set".Equals(element) || "node".Equals(element))
						{
							readDataSet();
						}
						else
						{
							throw new java.text.ParseException("Unknown element '" + element + "'.", 0);
						}
					}
					catch (java.lang.Exception e)
					{
						log(e);
						recover(level);
					}
				}
			}
			infoset.reconfigure();
		}

		/// <summary>
		/// The value of an attribute of the current element, or null; the reader stays on the
		/// element.
		/// </summary>
		string attribute(string name)
		{
			if (!moveToAttribute(name))
			{
				return null;
			}
			string value = this.value();
			moveToElement();
			return value;
		}

		string required(string name)
		{
			string value = attribute(name);
			if (value == null)
			{
				throw new java.text.ParseException("'" + name + "' is missing.", 0);
			}
			return value;
		}

		/// <summary>
		/// Leaves the element at the given depth that failed: after this, its end has been read.
		/// </summary>
		void recover(int level)
		{
			moveToElement();
			if (depth() == level && nodeType() == XmlNodeType.Element && isEmptyElement())
			{
				return;
			}
			while (!(depth() == level && nodeType() == XmlNodeType.EndElement) && read())
			{
			}
		}

		/// <summary>
		/// Calls the handler for each child element of the current element, at its start.
		/// </summary>
		void children(Action child)
		{
			if (isEmptyElement())
			{
				return;
			}
			while (read())
			{
				if (nodeType() == XmlNodeType.EndElement)
				{
					break;
				}
				if (nodeType() == XmlNodeType.Element)
				{
					child();
				}
			}
		}

		void readModality()
		{
			ModalityDefinition md = new ModalityDefinition(infoset, required("sopclass"));
			string name = attribute("name");
			if (name != null && name.Length > 0)
			{
				md.setName(name);
			}
			string composite = attribute("composite");
			if (composite != null)
			{
				md.setComposite(getDataSetDefinition(new QName(composite)));
			}
			string terminal = attribute("terminal");
			if (terminal != null)
			{
				md.setTerminal(getDataSetDefinition(new QName(terminal)));
			}
			infoset.add(md);
			recover(depth());
		}

		/// <summary>
		/// A private attribute is written with its original tag ("ptag") and its creator, and its
		/// group is mapped as a DICOM private group; one written with a plain odd-group "tag" keeps
		/// that tag (the unknown creator's group, unmapped, as the writer writes it). A sequence
		/// lists its item data sets, any other attribute its allowed values as text.
		/// </summary>
		void readAttribute()
		{
			string tag = attribute("tag");
			string ptag = attribute("ptag");
			string creator = attribute("creator");
			AttributeDefintionBuilder builder = new AttributeDefintionBuilder(infoset, required("name"),
				ptag != null ? parseTag(ptag) : tag != null ? parseTag(tag) : AttributeDefinition.TRANSIENT_TAG, creator != null);
			if (creator != null)
			{
				builder.setPrivateCreatorName(creator);
			}
			string family = attribute("family");
			if (family != null)
			{
				builder.family(family);
			}
			string vr = attribute("vr");
			if (vr != null)
			{
				builder.valueRepresentation(parseVr(vr));
			}
			string type = attribute("type");
			if (type != null)
			{
				builder.typeCode(parseType(type));
			}
			string occurs = attribute("occurs");
			if (occurs != null)
			{
				int[] o = parseOccurs(occurs);
				builder.minOccurs(o[0]).maxOccurs(o[1]).maxOccursFactor(o[2]);
			}
			AttributeDefinition dad = builder.definition();
			java.util.List values = new java.util.ArrayList();
			System.Text.StringBuilder text = new System.Text.StringBuilder();
			if (!isEmptyElement())
			{
				while (read() && nodeType() != XmlNodeType.EndElement)
				{
					if (nodeType() == XmlNodeType.Element)
					{
						if ("set".Equals(localName()))
						{
							values.add(getDataSetDefinition(new QName(required("name"))));
						}
						recover(depth());
					}
					else if (nodeType() == XmlNodeType.Text || nodeType() == XmlNodeType.CDATA)
					{
						text.Append(value());
					}
				}
			}
			if (values.size() == 0 && text.Length > 0)
			{
				string[] items = text.ToString().Split('\\');
				for (int i = 0; i < items.Length; i++)
				{
					values.add(items[i]);
				}
			}
			if (values.size() > 0)
			{
				dad.setAllowedValues(values);
			}
			builder.complete();
		}

		void readModule()
		{
			ModuleDefinition md = getModuleDefinition(required("name"));
			children(delegate
			{
				int level = depth();
				try
				{
					if ("attribute".Equals(localName()))
					{
						QName name = new QName(required("name"));
						AttributeDefinition dad = name.isLocal()
							? infoset.getAttributeDefinition(name.localName)
							: resolveInfoset(name.prefix).getAttributeDefinition(name.localName);
						if (dad == null)
						{
							throw new java.text.ParseException(name.ToString() + " is undefined", 0);
						}
						string mandatoriness = attribute("mandatoriness");
						((ModuleDefinitionImpl)md).add(dad, mandatoriness == null ? Mandatoriness._3 : Mandatoriness.parse(mandatoriness));
					}
				}
				catch (java.lang.Exception e)
				{
					log(e);
				}
				recover(level);
			});
		}

		/// <summary>
		/// A "set" is a top-level data set definition, a "node" has a parent; both list their
		/// ranked modules and item data sets.
		/// </summary>
		void readDataSet()
		{
			InfosetDataSetDefinition def = (InfosetDataSetDefinition)getDataSetDefinition(required("name"));
			string parent = attribute("parent");
			if (parent != null)
			{
				def.setParent(getDataSetDefinition(new QName(parent)));
			}
			string @base = attribute("base");
			if (@base != null)
			{
				def.setBase(getDataSetDefinition(new QName(@base)));
			}
			children(delegate
			{
				int level = depth();
				try
				{
					string element = localName();
					QName name = new QName(required("name"));
					string rank = attribute("rank");
					ModuleRank moduleRank = rank == null ? ModuleRank.M : ModuleRank.parse(rank);
					if ("module".Equals(element))
					{
						ModuleDefinition module = name.isLocal()
							? getModuleDefinition(name.localName)
							: resolveInfoset(name.prefix).getModuleDefinition(name.localName);
						if (module == null)
						{
							throw new java.text.ParseException(name.ToString() + " is undefined", 0);
						}
						def.add(module, moduleRank);
					}
					else if ("set".Equals(element))
					{
						def.add(getDataSetDefinition(name), moduleRank);
					}
				}
				catch (java.lang.Exception e)
				{
					log(e);
				}
				recover(level);
			});
		}
	}
}
