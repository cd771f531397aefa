using com.ms.vjsharp.cor;
using com.ms.vjsharp.lang;
using java.io;
using java.util;
using lornevia.core;
using lornevia.data;
using lornevia.data.dicom;
using lornevia.util;
using lornevia.xml;
namespace lornevia.application.data
{
	/// <summary>The platform service which provides access to a {@link lornevia.data.CdmWriter}.
	/// <p>A new writer is resolved using the component offsetVector and tags member attributes
	/// as parameters. Applications must call setOffsetVector and setTags in turn, to modify
	/// the generated output.</p>
	/// <p>A singleton instance of this class may be used throughout an application, using
	/// <code>Context.bindToObject('@Application.CdmContext')</code>.</p>
	/// </summary>
	public partial class CdmContext
	{
		/// <returns>true, if writer should use cluster offsets</returns>
		public virtual bool getOffsetVector()
		{
			// Plain accessor; changing the flag goes through setOffsetVector so the cached writer
			// is rebuilt.
			return offsetVector;
		}
		
		/// <summary>Sets whether the writer should use cluster offsets.</summary>
		public virtual void setOffsetVector(bool offsetVector)
		{
			this.offsetVector = offsetVector;
			// Drops the cached writer so the next getWriter builds one with the new flag.
			writer = null;
		}
		
		/// <returns>An array with the writer metadata element tags.</returns>
		public virtual int[] getTags()
		{
			// A null array, at first use or after setTags(null), is replaced by the default tag
			// list on the next call.
			if (tags == null)
			{
				tags = new int[]{528432, 528446, 524321, 2621521, 2621488, 524296, 2625617, 2625616, 2101313, 2625618, 2625619, 2625620};
			}
			return tags;
		}
		
		/// <summary>Sets the writer metadata element tag attributes.</summary>
		/// <param name="tags">an array of DICOM element tags</param>
		public virtual void setTags(int[] tags)
		{
			this.tags = tags;
			// Drops the cached writer so the next getWriter appends the new tag list.
			writer = null;
		}
		
		/// <returns>The component within this service, of type CdmWriter</returns>
		public virtual CdmWriter getWriter()
		{
			// The writer is built once and reused until setTags or setOffsetVector clear it; a
			// writer given to setWriter is kept until then.
			if (writer == null)
			{
				writer = new CdmWriter();
				int[] t = getTags();
				// Tags are appended in array order, so the order of the tag list carries into the
				// writer.
				for (int i = 0; i < t.Length; i++)
				{
					writer.append(t[i]);
				}
				writer.offsetVector(getOffsetVector());
			}
			return writer;
		}
		
		/// <summary>Sets the component within this service, of type CdmWriter</summary>
		public virtual void setWriter(CdmWriter writer)
		{
			this.writer = writer;
		}
		
		/// <summary>Returns the cdm schema.
		/// <p>The returned schema is a <code>Base64Schema</code> instance since base64 encoding is
		/// required for all arbitrary binary data in a CDM.</p>
		/// </summary>
		/// <returns>The component within this service, of type CdmSchema.</returns>
		public virtual CdmReader.CdmSchema getSchema()
		{
			if (schema == null)
			{
				// The schema holds this context's own map object, so load can refill it later and
				// the cached schema sees the new entries.
				schema = new Base64Schema(patientCharsetMap);
			}
			return schema;
		}
		
		/// <summary>Sets the CDM schema for this context.
		/// <p>Setting the schema is not normally required for a CDM context. The default schema
		/// is an instance of <code>Base64Schema</code> which is the compleement of
		/// the <code>CdmWriter</code>. Supply a custom schema when the CDM to be loaded
		/// does not use base64 encoding.<p>
		/// </summary>
		/// <param name="schema">The component within this service, of type CdmSchema.</param>
		public virtual void setSchema(CdmReader.CdmSchema schema)
		{
			this.schema = schema;
		}
		
		/// <summary>Returns a resolver enabling this context to load a CDM intended for deferred
		/// binary data access.
		/// </summary>
		/// <returns>An instance of the DataLoader resolver.</returns>
		public virtual CdmReader.Resolver getResolver()
		{
			if (resolver == null)
			{
				// Built once on first use and shared by every later load.
				resolver = new CdmDeferredBulk.Resolver(new DataLoader());
			}
			return resolver;
		}
		
		/// <summary>Sets the bulk data resolver.
		/// <p>Setting a custom bulk data resolver is optional and overrides the default resolver
		/// set during lazy creation. Call <code>setResolver</code> explicity only if the default
		/// resolver does not meet specific construction requirements.</p>
		/// </summary>
		/// <param name="resolver">The Resolver for creating <code>DataBulk</code> objects.</param>
		public virtual CdmReader.Resolver setResolver(CdmReader.Resolver resolver)
		{
			this.resolver = resolver;
			return resolver;
		}
		
		/// <summary>Sets the DataCluster properties to reflect the CDM metadata and relational properties.
		/// <p>Each data element is deposited into the cluster, and data relationships are declared
		/// in the cluster metadata object.</p><p>The parse function does not resolve any references.
		/// Normally, reference cluster indexes set during the xml load prsocess are
		/// only used for relational functions. Call <code>load()</code> to resolve the
		/// associated bulk data.</p>
		/// </summary>
		/// <param name="cluster">The DataCluster to set as a result of the operation.</param>
		/// <param name="cdm">The CDM in only a string representation.</param>
		/// <exception cref="IOException">If an I/O exception occurs.</exception>
		/// <exception cref="IllegalArgumentException">If input is not well-formed.</exception>
		public virtual void  parse(DataCluster cluster, System.String cdm)
		{
			if (cdm == null)
			{
				return ;
			}
			parse(cluster, new StringReader(cdm));
		}
		
		/// <summary>Sets the DataCluster properties to reflect the CDM metadata and relational properties.
		/// <p>Each data element is deposited into the cluster, and data relationships are declared
		/// in the cluster metadata object.</p><p>The parse function does not resolve any references.
		/// Normally, reference cluster indexes set during the xml load prsocess are
		/// only used for relational functions. Call <code>load()</code> to resolve the
		/// associated bulk data.</p>
		/// </summary>
		/// <param name="cluster">The DataCluster to set as a result of the operation.</param>
		/// <param name="cdm">The CDM in only a string representation.</param>
		/// <exception cref="IOException">If an I/O exception occurs.</exception>
		/// <exception cref="IllegalArgumentException">If input is not well-formed.</exception>
		public virtual void  parse(DataCluster cluster, StringReader cdm)
		{
			if (cdm == null)
			{
				return ;
			}
			// A null resolver means bulk data references are read but not resolved.
			CdmReader reader = new CdmReader(getSchema(), (CdmReader.Resolver) null);
			reader.read(cluster, cdm);
		}
		
		/// <summary>Processes input in CDM representation and adds the data to the specified cluster.
		/// Deferred load data elements are resolved using the <code>DataLoad</code> realizer.
		/// </summary>
		/// <param name="cluster">The DataCluster to set as a result of the operation.</param>
		/// <param name="cdm">The CDM in only a string representation.</param>
		/// <exception cref="IOException">If an I/O exception occurs.</exception>
		/// <exception cref="IllegalArgumentException">If input is not well-formed.</exception>
		public virtual void  load(DataCluster cluster, System.String cdm)
		{
			if (cdm == null)
			{
				return ;
			}
			// The map is cleared in place rather than replaced, because the cached Base64Schema
			// holds this same map object.
			patientCharsetMap.clear();
			XmlReader xmlreader = new XmlReader(new StringReader(cdm));
			// First pass over the document only gathers one charset per T00100010 value. The full
			// read comes after, so the map is ready before any value is decoded.
			while (xmlreader.read())
			{
				if (xmlreader.nodeType() == XmlNodeType.Element)
				{
					System.String name = xmlreader.name();
					if (StringImpl.compareTo(name, "STUDY") == 0)
					{
						// A STUDY element without T00100010 is skipped, since it cannot be keyed.
						if (!xmlreader.moveToAttribute("T00100010"))
						{
							continue;
						}
						System.String pid = xmlreader.value();
						if (xmlreader.moveToAttribute("T00080005"))
						{
							System.String charset = xmlreader.value();
							// Only the first non-empty backslash-separated value is kept. For
							// example "A\\B" gives "A", and "\\B\\C" gives "B".
							int idx = StringImpl.indexOf(charset, "\\");
							if (idx == 0)
							{
								// if the first value in the specific character set attribute is an empty string 
								charset = StringImpl.substring(charset, idx + 1, StringImpl.length(charset));
								idx = StringImpl.indexOf(charset, "\\");
								if (idx > 0)
								{
									charset = StringImpl.substring(charset, 0, idx);
								}
							}
							else if (idx > 0)
							{
								charset = StringImpl.substring(charset, 0, idx);
							}
							// A repeated T00100010 value overwrites the earlier entry, so the last
							// STUDY element wins.
							patientCharsetMap.put(pid, charset);
						}
					}
				}
			}
			// Second pass over the same text, now with the charset map filled.
			load(cluster, new StringReader(cdm));
		}
		
		/// <summary>Processes input in CDM representation and adds the data to the specified cluster.
		/// Deferred  load data elements are resolved using the <code>DataLoad</code> realizer.
		/// </summary>
		/// <param name="cluster">The DataCluster to set as a result of the operation.</param>
		/// <param name="cdm">The CDM in only a string representation.</param>
		/// <exception cref="IOException">If an I/O exception occurs.</exception>
		/// <exception cref="IllegalArgumentException">If input is not well-formed.</exception>
		public virtual void  load(DataCluster cluster, StringReader cdm)
		{
			if (cdm == null)
			{
				return ;
			}
			CdmReader reader = new CdmReader(getSchema(), getResolver());
			reader.read(cluster, cdm);
		}
		
		/// <summary>Returns a CDM metadata document representing the specified cluster properties.
		/// </summary>
		/// <param name="cluster">The DataCluster containing the properties to be set.</param>
		/// <returns>A Simple Text Metadata CDM document.</returns>
		/// <exception cref="IOException">If an I/O exception occurs.</exception>
		/// <exception cref="IllegalArgumentException">If the cluster contains no code nodes.</exception>
		public virtual System.String build(DataCluster cluster)
		{
			return build(cluster, null);
		}

		/// <returns>The application wide instance, bound on first use with the preferred offset vector setting.</returns>
		public static CdmContext getInstance()
		{
			if (!ContextBroker.isBound("@Application.CdmContext"))
			{
				CdmContext instance = new CdmContext();
				// The offset vector preference is read only when the instance is first created and
				// bound, and defaults to false.
				instance.setOffsetVector(Preference.getBoolean(ObjectImpl.getClass(instance), "OffsetVector", false));
				ContextBroker.supersede("@Application.CdmContext", instance);
			}
			return (CdmContext) ContextBroker.bindToObject("@Application.CdmContext");
		}

		public CdmContext()
		{
			offsetVector = false;
			patientCharsetMap = new HashMap();
		}

		public virtual System.Object MemberwiseClone()
		{
			object t = ObjectImpl.clone(this);
			return base.MemberwiseClone();
		}

		public override System.String ToString()
		{
			string text = com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
			return text;
		}

		private bool offsetVector;
		private int[] tags;
		private CdmWriter writer;
		private CdmReader.CdmSchema schema;
		private CdmReader.Resolver resolver;
		private HashMap patientCharsetMap;

		/// <summary>
		/// Reader schema that base64-decodes the listed values when a node sets EncodedBase64 to y,
		/// then decodes the bytes with the charset mapped from that node's T00100010 value.
		/// </summary>
		public class Base64Schema : CdmReader.CdmSchema
		{
			public Base64Schema()
			{
				patientNameToCharset = new HashMap();
			}
			
			/// <summary>initialize patientNameToCharset</summary>
			/// <param name="patientNameToCharset"></param>
			public Base64Schema(Map patientNameToCharset)
			{
				// A null map falls back to an empty one. Otherwise the caller's map is used as is,
				// with no copy made.
				this.patientNameToCharset = new HashMap();
				if (patientNameToCharset != null)
				{
					this.patientNameToCharset = patientNameToCharset;
				}
			}
			
			public override System.String translateNode(System.String node, Iterator attributes)
			{
				// Reset on every node, so only a node that carries EncodedBase64 has its values
				// decoded.
				decode = false;
				while (attributes.hasNext())
				{
					Map.Entry entry = (Map.Entry) attributes.next();
					if (((System.Object) entry.getKey()).Equals("EncodedBase64"))
					{
						// The match is case-insensitive: "y" or "Y" turns decoding on, and any
						// other value leaves it off.
						decode = StringImpl.equalsIgnoreCase((System.String) entry.getValue(), "y");
					}
					else if (((System.Object) entry.getKey()).Equals("T00100010"))
					{
						System.String patientName = (System.String) entry.getValue();
						// When T00100010 is not in the map, charset becomes null.
						charset = (System.String) patientNameToCharset.get(patientName);
					}
				}
				
				return base.translateNode(node, attributes);
			}

			public override System.String translateValue(System.String name, int tag, System.String value)
			{
				switch (tag)
				{
					// decode value tags
					case 0x100010:
					case 0x80090:
					case 0x81060:
					case 0x80050:
					case 0x80070:
					case 0x80080:
					case 0x80081:
					case 0x80092:
					case 0x81010:
					case 0x81030:
					case 0x8103E:
					case 0x81048:
					case 0x81050:
					case 0x81070:
					case 0x81090:
					case 0x100020:
					case 0x200010:
					case 0x181030:
					case 0x81040:
					case 0x81080:
					case 0x324000:
					{
						// The steps run in order: base64 is removed first, then the resulting
						// bytes are decoded with the node's charset.
						if (decode)
						{
							value = context.getTextEncoder().decode(Base64Codec.decode(value), charset);
						}
						break;
					}
				}
				return base.translateValue(name, tag, value);
			}

			public virtual System.Object MemberwiseClone()
			{
				object t = ObjectImpl.clone(this);
				return base.MemberwiseClone();
			}

			public override System.String ToString()
			{
				string text = com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
				return text;
			}

			private bool decode = false;
			private static DicomContext context = new CharsetMapper();
			private System.String charset;
			private Map patientNameToCharset;
		} // end Base64Schema
	}
}
