/*
 * Serializes an Infoset as indented XML under an infoset element that carries its namespace and an
 * xmlns declaration for each referenced infoset. Modalities, attributes, modules and data sets
 * follow in that order, each written by its own method. Names of entities owned by another infoset
 * are written with that infoset's prefix. formatOccurs writes the form that parseOccurs reads.
 */
namespace lornevia.data.model
{
	using System;
	using System.Text;
	using System.Xml;
	using lornevia.xml;
	using lornevia.util;
	using lornevia.data.model;

	public partial class InfosetWriter : lornevia.xml.XmlWriter
	{
		/// <summary>
		/// Each call uses a fresh writer; close runs only if writeInfoset returns without throwing.
		/// </summary>
		public static void write(Infoset infoset, java.io.Writer output)
		{
			InfosetWriter writer = new InfosetWriter(output);
			writer.writeInfoset(infoset);
			writer.close();
		}

		public InfosetWriter(java.io.Writer output) : base(output)
		{
		}

		void writeInfoset(Infoset infoset)
		{
			setIndentation(2);
			writeStartDocument();
			writeStartElement("infoset");
			writeAttributeString("name", infoset.getNamespace());

			Infospace space = infoset.getInfospace();
			// Each referenced infoset is declared with its infospace prefix, so the prefixed names
			// that qname emits later resolve when read back.
			java.util.Iterator refs = infoset.getReferences().iterator();
			while (refs.hasNext())
			{
				Infoset child = (Infoset)refs.next();
				writeAttributeString("xmlns:" + space.getPrefix(child), child.getNamespace());
			}

			writeModalities(infoset);

			writeAttributes(infoset);

			writeModules(infoset);

			writeDatasets(infoset);

			writeEndElement();
			writeEndDocument();
		}

		void writeModalities(Infoset infoset)
		{
			java.util.Iterator i = infoset.getModalityDefinitions().iterator();
			while (i.hasNext())
			{
				ModalityDefinition md = (ModalityDefinition)i.next();

				writeStartElement("modality");
				writeAttributeString("name", md.getName());
				writeAttributeString("sopclass", md.getSOPClass());
				writeAttributeString("composite", md.getComposite().getName());
				writeAttributeString("terminal", md.getTerminal().getName());

				writeEndElement();
			}
		}

		void writeAttributes(Infoset infoset)
		{
			java.util.Iterator attributes = infoset.getAttributeDefinitions().iterator();
			while (attributes.hasNext())
			{
				AttributeDefinition att = (AttributeDefinition)attributes.next();
				writeStartElement("attribute");
				writeAttributeString("name", att.getName());
				// Family is omitted when it is null or empty.
				if (att.getFamily() != null && !"".Equals(att.getFamily()))
				{
					writeAttributeString("family", att.getFamily());
				}

				PrivateGroupDefinition pg = att.getPrivateGroupDefinition();
				// An attribute in a private group whose creator differs from this literal gets its
				// original private tag and its creator. Otherwise a tag is written only when it is
				// positive, so tag 0 writes none.
				if (pg != null && "OE Unknown Creator" != pg.getCreatorName())
				{
					writeAttributeString("ptag", formatTag(pg.translateToOriginalTag(att.getTag())));
					writeAttributeString("creator", pg.getCreatorName());
				}
				else if (att.getTag() > 0)
				{
					writeAttributeString("tag", formatTag(att));
				}
				writeAttributeString("occurs", formatOccurs(att));
				string typeCode = formatTypeCode(att);
				string vr = formatVr(att);
				// With a VR, 'type' is kept only for code 1024 ('bulk'). Without a VR, 'type' is
				// always written, and it is empty for a code that formatTypeCode does not know.
				if (!"".Equals(vr))
				{
					if (att.getTypeCode() == 1024)
					{
						writeAttributeString("type", typeCode);
					}
					writeAttributeString("vr", vr);
				}
				else
				{
					writeAttributeString("type", typeCode);
				}
				// Set-typed attributes (code 512) list their nested data sets as child elements.
				// Any other attribute writes its allowed values as text joined by backslashes, so
				// A and B become 'A\B'.
				if (att.getTypeCode() == 512)
				{
					DataSetDefinition[] nested = att.getNestedDataSetDefinitions();
					for (int i = 0; i < nested.Length; i++)
					{
						writeStartElement("set");
						writeAttributeString("name", nested[i].getName());
						writeEndElement();
					}
				}
				else if (att.getAllowedValues().size() > 0)
				{
					StringBuilder buff = new StringBuilder();
					java.util.Iterator it = att.getAllowedValues().iterator();
					while (it.hasNext())
					{
						buff.Append(it.next());
						buff.Append('\\');
					}
					// Drops the trailing backslash; the size check above guarantees at least one
					// character.
					buff.Length -= 1;
					writeString(buff.ToString());
				}
				writeEndElement();
			}
		}

		void writeDatasets(Infoset infoset)
		{
			java.util.Iterator types = infoset.getDataSetDefinitions().iterator();
			while (types.hasNext())
			{
				ExtendedDataSetDefinition def = (ExtendedDataSetDefinition)types.next();
				if (InfosetReader.isReservedName(def.getName()))
				{
					// skip defined 'Any', 'Null', and 'Root'
					continue;
				}

				// Sets with a parent are written as node elements with a parent reference, and
				// top-level ones as set elements.
				writeStartElement(def.getParent() == null ? "set" : "node");
				writeAttributeString("name", def.getName());
				if (def.getParent() != null)
				{
					writeAttributeString("parent", qname(infoset, def.getParent()));
				}

				if (def.getBase() != null)
				{
					writeAttributeString("base", qname(infoset, def.getBase()));
				}

				java.util.Iterator modules = def.getRankedModuleDefinitions().iterator();
				while (modules.hasNext())
				{
					writeStartElement("module");
					writeRankedModule(infoset, (RankedModuleDefinition)modules.next());
					writeEndElement();
				}

				// Ranked data sets are cast to RankedModuleDefinition and get the same name and
				// rank attributes as modules, under a set element.
				java.util.Iterator sets = def.getRankedDataSetDefinitions().iterator();
				while (sets.hasNext())
				{
					writeStartElement("set");
					writeRankedModule(infoset, (RankedModuleDefinition)sets.next());
					writeEndElement();
				}

				writeEndElement();
			}
		}

		void writeRankedModule(Infoset infoset, RankedModuleDefinition rmd)
		{
			ModuleDefinition def = rmd.getModuleDefinition();
			writeAttributeString("name", qname(infoset, def));
			writeAttributeString("rank", rmd.getRank().ToString());
		}

		void writeModules(Infoset infoset)
		{
			java.util.Iterator types = infoset.getModuleDefinitions().iterator();
			while (types.hasNext())
			{
				// Each module lists its attributes by qualified name together with their
				// mandatoriness.
				ModuleDefinitionImpl def = (ModuleDefinitionImpl)types.next();
				writeStartElement("module");
				writeAttributeString("name", def.getName());

				java.util.Iterator attributes = def.iterator();
				while (attributes.hasNext())
				{
					ModuleAttributeDefinition att = (ModuleAttributeDefinition)attributes.next();
					writeStartElement("attribute");
					AttributeDefinition attribDef = att.getAttributeDefinition();
					writeAttributeString("name", qname(infoset, attribDef));
					writeAttributeString("mandatoriness", att.getMandatoriness().ToString());

					writeEndElement();
				}

				writeEndElement();
			}
		}

		/// <summary>
		/// Entities from this infoset keep their bare name; others get their own infoset's
		/// infospace prefix, as in 'p:Name'.
		/// </summary>
		static string qname(Infoset infoset, EntityDefinition ent)
		{
			Infoset dInputSet = ent.getInfoset();
			return infoset != dInputSet ? dInputSet.getInfospace().getPrefix(dInputSet) + ":" + ent.getName() : ent.getName();
		}

		/// <summary>
		/// Maps single-bit type codes to names and appends '[]' for arrays, so 8 with isArray gives
		/// 'int[]'. Any unlisted code, 32 included, returns an empty string without the suffix.
		/// </summary>
		public static string formatTypeCode(AttributeDefinition iad)
		{
			string type;
			switch (iad.getTypeCode())
			{
				case 1:
					type = "byte";
					break;
				case 2:
					type = "short";
					break;
				case 4:
					type = "ushort";
					break;
				case 8:
					type = "int";
					break;
				case 16:
					type = "uint";
					break;
				case 64:
					type = "float";
					break;
				case 128:
					type = "double";
					break;
				case 256:
					type = "string";
					break;
				case 512:
					type = "set";
					break;
				case 1024:
					type = "bulk";
					break;
				default:
					return "";
			}
			if (iad.isArray())
			{
				type += "[]";
			}
			return type;
		}

		public static string formatVr(AttributeDefinition dad)
		{
			// None maps to an empty string, which writeAttributes uses to choose between writing
			// vr and type.
			return dad.getValueRepresentation() == lornevia.data.dicom.ValueRepresentation.None ? "" : dad.getValueRepresentation().ToString();
		}

		/// <summary>
		/// Inverse of parseOccurs: equal min and max give '3', and a finite max gives '1-5'.
		/// int.MaxValue gives '0-n', with the factor before n when it is above 1, as in '1-2n'.
		/// </summary>
		public static string formatOccurs(AttributeDefinition dad)
		{
			int min = dad.getMinOccurs();
			int max = dad.getMaxOccurs();
			StringBuilder occurs = new StringBuilder();
			occurs.Append(min);
			if (min != max)
			{
				occurs.Append('-');
				if (max < int.MaxValue)
				{
					occurs.Append(max);
				}
				else
				{
					if (dad.getMaxOccursFactor() > 1)
					{
						occurs.Append(dad.getMaxOccursFactor());
					}
					occurs.Append('n');
				}
			}
			return occurs.ToString();
		}

		public static string formatTag(AttributeDefinition dad)
		{
			return formatTag(dad.getTag());
		}
	}
}
