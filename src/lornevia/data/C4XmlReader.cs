/*
 * Reads an XML document of nested PATIENTS, PATIENT, STUDY, SERIES, IMAGE and FRAME elements into
 * a DataCluster. Element names are mapped to Dicom data-set names, and attributes are mapped to
 * tags and values. read runs a Parser that walks the XML recursively inside the cluster's
 * beginUpdate/endUpdate, building an Element per recognised node and passing it to add.
 * DataReference values are routed to a pluggable Resolver instead of the cluster; the Resolver
 * later links pixel data for images and frames through readReferencedContent. DeferredStreamer
 * postpones that read until provide, catching top-level pixel data with a BulkCatcher and
 * forwarding every other attribute to the cluster.
 */
using System;
using System.Collections;
using lornevia.xml;
using lornevia.util;
using lornevia.data.model;
using lornevia.data.dicom;
using lornevia.data.dicom.codec;

namespace lornevia.data
{
	public partial class C4XmlReader
	{
		// Equal elements
		//
		public const System.String Root = "PATIENTS";
		/// <summary>
		/// Element names accepted by translateNode; each maps to the Dicom data-set name of the
		/// same kind, compared case-sensitively.
		/// </summary>
		public const System.String Patient = "PATIENT";
		public const System.String Study = "STUDY";
		public const System.String Series = "SERIES";
		public const System.String Image = "IMAGE";
		public const System.String Frame = "FRAME";
		public const System.String Presentation = "PRESENTATION";
		public const System.String Document = "DOCUMENT";
		public const System.String Waveform = "WAVEFORM";
		public const System.String RTStructureSet = "RTSTRUCTURESET";

		// Complex elements
		//
		public const System.String References = "REFERENCES";
		/// <summary>
		/// translateNode has no mapping for these names, so readElement skips such elements
		/// together with their subtrees.
		/// </summary>
		public const System.String Reference = "REFERENCE";


		/// <exclude/>
		public virtual System.String translateNode(System.String node, java.util.Iterator attributes)
		{
			// The name is compared exactly against each constant in turn. Any other name,
			// including REFERENCES or a lowercase spelling, yields null, which readElement treats
			// as an element to skip. The iterator is not read here; it is the Translator,
			// positioned on the element's attributes, so that overrides can inspect them.
			System.String result;
			if (String.Equals(node, (System.Object) Frame))
			{
				result = Dicom.Frame;
			}
			else if (String.Equals(node, (System.Object) Image))
			{
				result = Dicom.Image;
			}
			else if (String.Equals(node, (System.Object) Presentation))
			{
				result = Dicom.PresentationState;
			}
			else if (String.Equals(node, (System.Object) Document))
			{
				result = Dicom.Document;
			}
			else if (String.Equals(node, (System.Object) Series))
			{
				result = Dicom.Series;
			}
			else if (String.Equals(node, (System.Object) Study))
			{
				result = Dicom.Study;
			}
			else if (String.Equals(node, (System.Object) Patient))
			{
				result = Dicom.Patient;
			}
			else if (String.Equals(node, (System.Object) Root))
			{
				result = Dicom.Root;
			}
			else if (String.Equals(node, (System.Object) RTStructureSet))
			{
				result = Dicom.RTStructureSet;
			}
			else if (String.Equals(node, (System.Object) Waveform))
			{
				result = Dicom.Waveform;
			}
			else
			{
				result = null;
			}
			return result;
		}


		/// <exclude/>
		public virtual System.Object translateValue(System.String name, int tag, System.String value)
		{
			System.Object result;
			// Attribute names starting with 'T' are kept as trimmed text, even when empty; all
			// others are parsed as DataReference. For example, "Tx" with " abc " gives "abc",
			// while a non-T name with "" gives null.
			if (name[0] == 'T')
			{
				result = value.Trim();
			}
			else if (value.Length == 0)
			{
				result = null;
			}
			else
			{
				result = DataReference.parse(value);
			}
			return result;
		}


		/// <summary>
		/// Uses a fresh default Resolver, so references are linked without further setup.
		/// </summary>
		public C4XmlReader()
			: this(new C4XmlReader.Resolver())
		{
		}

		private bool resolveNonImageDataReference = false;

		// whether read DataReference contained by non image DataNode, such as Series, should be resolved
		// which means the bulkdata is streamed into memory before the reading of current SOP ends.
		// Normally this should be off since it will consume huge system resources.
		// However, the feature is kept here in case check for such purpose is needed one day.

		public C4XmlReader(C4XmlReader.Resolver resolver)
		{
			this.resolver = resolver;
			// Replaces the field initializer with the stored preference, keyed by this class,
			// defaulting to false.
			resolveNonImageDataReference = Preference.getBoolean(java.lang.Class.FromType(typeof(C4XmlReader)), "C4Xml_resolveNonImageDataReference", false);
		}

		/// <exception cref="java.io.IOException">
		/// </exception>
		public virtual void read(DataCluster cluster, java.io.Reader reader)
		{
			try
			{
				// A new Parser is made for each call. XmlException becomes an IOException that
				// carries only the message text.
				new Parser(this, cluster, reader).parse();
			}
			catch (XmlException e)
			{
				throw new java.io.IOException(e.getMessage());
			}
		}

		private C4XmlReader.Resolver resolver;

		/// <summary>
		/// Getter and setter for the resolver despite the name. Setting null turns resolve and
		/// addReference into no-ops.
		/// </summary>
		public virtual C4XmlReader.Resolver builder()
		{
			return resolver;
		}

		public virtual void builder(C4XmlReader.Resolver builder)
		{
			this.resolver = builder;
		}

		/// <exclude/>
		public virtual void resolve(DataCluster cluster, DataNode node)
		{
			// With no resolver, nodes are left as read, without bulk linking.
			if (resolver != null)
			{
				resolver.resolve(cluster, node);
			}
		}

		/// <exclude/>
		public virtual void addReference(DataCluster cluster, int tag, DataReference @ref)
		{
			if (resolver != null)
			{
				resolver.addReference(cluster, tag, @ref);
			}
		}

		/// <summary> example of DataReference
		/// DataReferences can be embedded with XML data file using the syntax of embedded:newxHTML URL described in RFC
		/// &lt;STUDY data-8=&quot;embedded:base64:dGhlIGZib3ggZ2F2ZSBhIHl1cCE=&quot;> data-8=&quot;embedded:mime:text:<a href="http://www.rfc-editor.org/rfc/rfc2397.txt" target="_blank">http://www.rfc-editor.org/rfc/rfc2397.txt</a>
		/// &lt;STUDY data-8=&quot;embedded:application:dcm,X-Endian=LITTLE;Encode=ELEMENT:<a href="http://www.somewhere.com/somedcmfile.dcm">http://www.somewhere.com/somedcmfile.dcm</a>
		/// &lt;IMAGE data-2145386512=&quot;embedded:http:<a href="http://www.somewhere.com/myimage.jpg">http://www.somewhere.com/myimage.jpg</a>
		/// 
		/// XMLReader is a sequential reader, not capable of random access, when it tries to read DataReference, it will immediately download and parse the content at the referenced URI.
		/// 
		/// 
		/// LorneVia does not currently support embedded url in general, however, embedded url for DICOM object is implemented. Therefore the supported form is:
		/// 
		/// embedded:{encoding};{transfer-syntax};{url}
		/// 
		/// e.g.
		/// 
		/// embedded:BASE64:BigEndian,IMPLICIT:http://hostname/foo.dcm
		/// embedded:ASCII:1.2.840.10008.1.2.1:http://hostname/foo.dcm
		/// 
		/// When encoding is omitted, plain ascii text url is assumed.
		/// </summary>
		/// <seealso cref="lornevia.data.model.DataReference.parse(string)">
		/// </seealso>
		public static void readReferencedContent(DataTransformer destination, DataReference @ref)
		{
			// Only APPLICATION_DICOM references are read, with their file path handed to a new
			// DcmReader that writes into destination. Every other type is ignored.
			if (@ref.getType() == DataReference.Type.APPLICATION_DICOM)
			{
				DcmReader reader = new DcmReader();
				System.String referenceUrl = @ref.getFilePath();
				reader.read(destination, referenceUrl);
			}
		}


		/// <exclude/>
		private partial class Parser : XmlReader
		{
			/// <summary>
			/// A NodeMatcher bound to this parser; it finds an existing DataNode whose definition
			/// and key attributes equal an Element's.
			/// </summary>
			private DataEntity.TraverseHandler matcher;

			private DataCluster cluster;

			private C4XmlReader.Parser.Translator translator;

			private C4XmlReader owner;

			/// <exception cref="java.io.IOException">
			/// </exception>
			public Parser(C4XmlReader enclosing_instance, DataCluster cluster, java.io.Reader reader)
				: base(reader)
			{
				owner = enclosing_instance;
				matcher = new Parser.NodeMatcher(this);
				translator = new Translator(this);
				this.cluster = cluster;
			}

			/// <exclude/>
			public virtual void parse()
			{
				Parser self = this;
				// endUpdate sits in finally so the cluster leaves update mode even when parsing
				// throws.
				cluster.beginUpdate();
				try
				{
					// Skips the declaration, comments and whitespace before the first element. An
					// input with no element reaches EOF, and readElement then does nothing.
					while (!isEof() && nodeType() != XmlNodeType.Element)
					{
						read();
					}
					// The outermost element has no parent Element.
					self.readElement(null);
				}
				finally
				{
					cluster.endUpdate();
				}
			}

			/// <exception cref="java.io.IOException">
			/// </exception>
			private void  readElement(C4XmlReader.Parser.Element parent)
			{
				Parser self = this;
				// level is the depth of the first element seen. Siblings at this depth are handled
				// here, deeper elements recursively as children of the latest sibling, and a
				// shallower depth ends this call.
				int level = depth();
				C4XmlReader.Parser.Element element = null;
				while (!isEof())
				{
					if (nodeType() != XmlNodeType.Element)
					{
						read();
						// The check follows read so that stepping past the parent's end tag
						// returns control to the caller.
						if (depth() < level)
						{
							break;
						}
						continue;
					}
					if (depth() < level)
					{
						break;
					}
					if (depth() == level)
					{
						System.String nodeName = name();
						// translate exposes the element's attributes to translateNode while it
						// decides the alias.
						System.String alias = translator.translate(nodeName);
						if (alias == null)
						{
							// An unrecognised element is dropped with everything below it.
							skip();
							continue;
						}
						// A previous sibling that has not yet been added is flushed before the
						// next one starts, so each element is added after its children.
						if (element != null && !element.done)
						{
							self.add(element);
						}
						// Images get an ImageElement so that frames can be collected on them.
						if (String.Equals(alias, (System.Object) Dicom.Image))
						{
							element = new C4XmlReader.Parser.ImageElement(this, alias, parent);
						}
						else
						{
							element = new C4XmlReader.Parser.Element(this, alias, parent);
						}
						// The raw XML name is passed on, so translateTag sees the element name as
						// written rather than the alias.
						self.readAttributes(element, nodeName);
						// An empty element has no children and is added at once; other elements
						// wait until their children have been read.
						if (isEmptyElement())
						{
							self.add(element);
						}
						read();
						continue;
					}
					// A deeper element that comes before any recognised sibling has no parent to
					// attach to, so it is skipped.
					if (element == null)
					{
						skip();
						continue;
					}
					// Reads the children at the next depth, with element as their parent.
					self.readElement(element);
				}
				// Flushes the last sibling once the loop ends, by EOF or by leaving the parent.
				if (element != null && !element.done)
				{
					self.add(element);
				}
			}

			private void  readAttributes(C4XmlReader.Parser.Element element, System.String alias)
			{
				// Each move returns true while the reader sits on an attribute, so the loop ends
				// when none remain.
				for (bool empty = moveToFirstAttribute(); empty; empty = moveToNextAttribute())
				{
					System.String attributeName = name();
					int tag = owner.translateTag(alias, attributeName);
					// Zero from translateTag marks an attribute with no tag, and that attribute is
					// ignored.
					if (tag == 0)
					{
						continue;
					}
					System.Object attributeValue = owner.translateValue(attributeName, tag, value());
					System.Int32 _tag = tag;
					if (attributeValue is System.String)
					{
						// Repeated string values for the same tag are joined with a backslash, so
						// "A" then "B" gives "A\B". Non-string values simply replace any earlier
						// value.
						System.String previous = (System.String) element.map[_tag];
						if (previous != null)
						{
							attributeValue = new System.Text.StringBuilder(previous).Append("\\").Append(attributeValue).ToString();
						}
					}
					element.map[_tag] = attributeValue;
				}
				// Returns the reader to the element so that isEmptyElement and read act on the
				// element, not on its last attribute.
				moveToElement();
			}

			private System.String getSopClass(C4XmlReader.Parser.Element element)
			{
				// Builds "sopClass\modality", using an empty SOP class when it is missing. The
				// modality comes from the nearest Series ancestor, the element itself included.
				// For example, SOP class "X" under a series with "MR" gives "X\MR", and with no
				// series it gives "X\OT".
				System.String sopClass = (System.String) element.map[Dicom.sopClassUid];
				if (sopClass == null)
				{
					sopClass = "";
				}
				System.Int32 key = Dicom.modality;
				System.String series = null;
				for (; element != null; element = element.parent)
				{
					if (String.Equals(element.name, (System.Object) Dicom.Series))
					{
						series = (System.String) element.map[key];
						break;
					}
				}
				return new System.Text.StringBuilder().Append(sopClass).Append("\\").Append(series == null ? "OT" : series).ToString();
			}

			private void  addAttributeToCluster(int tag, System.Object value)
			{
				// An empty string is stored as null.
				if (value is System.String)
				{
					if (((System.String) value).Length == 0)
					{
						value = null;
					}
				}
				else
				{
					if (value is DataReference)
					{
						DataReference dataReference = (DataReference) value;
						// References go to the resolver, not into the cluster.
						owner.addReference(cluster, tag, dataReference);
						return ;
					}
					if (value != null)
					{
						// Any other non-null type stops parsing. The tag is shown in hex, so tag
						// 16 prints as "0x10".
						throw new java.lang.IllegalStateException("Unsupported value type for 0x" + System.Convert.ToString(tag, 16) + "  " + value);
					}
				}
				cluster.addAttribute(tag, value);
			}


			/// <exclude/>
			private class Element
			{
				public readonly System.String name;

				public readonly DataSetDefinition definition;

				public readonly IDictionary map;

				public C4XmlReader.Parser.Element parent;

				public bool done;

				public readonly int[] keys;

				private C4XmlReader.Parser parser;

				/// <exception cref="java.io.IOException">
				/// </exception>
				public Element(C4XmlReader.Parser enclosing_instance, System.String name, C4XmlReader.Parser.Element parent)
				{
					parser = enclosing_instance;
					// Attribute values are keyed by boxed tag, as filled by readAttributes.
					map = new System.Collections.Hashtable();
					done = false;
					this.name = name;
					this.parent = parent;
					// The definition is looked up by alias, and an unknown alias fails the read.
					DataSetDefinition def = enclosing_instance.cluster.infospace().getDataSetDefinition(name);
					if (def == null)
					{
						throw new java.io.IOException("no DataSet definition found for " + name);
					}
					definition = def.getOrigin();
					// Nesting check: the parent's definition must be the origin of this
					// definition's parent, so an element placed under the wrong kind of parent
					// fails with IOException.
					if (parent != null && parent.definition != definition.getParent().getOrigin())
					{
						throw new java.io.IOException(name + " isn't the child of " + parent.name);
					}
					// Primary keys come from the cluster schema. Only the root may have none.
					keys = enclosing_instance.cluster.getSchema().getKeys(definition);
					if (keys == null || keys.Length == 0)
					{
						if (!String.Equals(name, (System.Object) Dicom.Root))
						{
							throw new java.io.IOException("no primary keys defined for " + name);
						}
					}
				}

				public virtual bool match(DataNode node)
				{
					// Keys with no value in the map are counted and skipped. Keys that have a
					// value must be present on the node and equal its XML string exactly. For
					// example, with keys {A,B} and only A given and equal, the result is true;
					// with neither given, the result is false.
					int null_count = 0;
					int i;
					for (i = 0; i < keys.Length; i++)
					{
						System.String expected = (System.String) map[keys[i]];
						if (expected == null)
						{
							null_count++;
							continue;
						}
						DataAttribute attribute = node.get(keys[i]);
						if (attribute == null)
						{
							return false;
						}
						if (!String.Equals(expected, (System.Object) attribute.toXmlString()))
						{
							return false;
						}
						continue;
					}
					return null_count != keys.Length;
				}
			}

			/// <exclude/>
			private class ImageElement : C4XmlReader.Parser.Element
			{
				private C4XmlReader.Parser parser;

				/// <exception cref="java.io.IOException">
				/// </exception>
				public ImageElement(C4XmlReader.Parser enclosing_instance, System.String name, C4XmlReader.Parser.Element parent)
					: base(enclosing_instance, name, parent)
				{
					parser = enclosing_instance;
					frames = null;
				}

				/// <summary>
				/// The frame list is created on first use.
				/// </summary>
				public virtual void addFrame(C4XmlReader.Parser.Element frame)
				{
					if (frames == null)
					{
						frames = new System.Collections.ArrayList();
					}
					frames.Add(frame);
				}

				public virtual System.Collections.ArrayList getFrames()
				{
					return frames;
				}

				public virtual bool isMultiframe()
				{
					System.String nof;
					// Any collected frame or any numberOfFrames attribute counts as multiframe,
					// whatever its value.
					return (frames != null && frames.Count > 0) || (nof = (System.String)map[Dicom.numberOfFrames]) != null;
				}

				public System.Collections.ArrayList frames;
			}

			/// <exclude/>
			private class Translator : java.util.Map.Entry, java.util.Iterator
			{
				/// <summary>
				/// Acts as both iterator and current entry: next returns this object, so a key and
				/// value stay valid only until the following next call.
				/// </summary>
				private bool has_next;

				private System.String name;

				private System.String value;

				private C4XmlReader.Parser parser;

				public virtual System.String translate(System.String alias)
				{
					// Primes the iterator on the first attribute, then clears it after
					// translateNode so that a kept reference yields nothing later.
					has_next = parser.moveToFirstAttribute();
					System.String result = parser.owner.translateNode(alias, this);
					has_next = false;
					return result;
				}

				public virtual bool hasNext()
				{
					return has_next;
				}

				public virtual System.Object next()
				{
					if (!has_next)
					{
						throw new java.util.NoSuchElementException();
					}
					name = parser.name();
					value = parser.value();
					// Each call advances the underlying reader to the next attribute.
					has_next = parser.moveToNextAttribute();
					return this;
				}

				public virtual System.Object getKey()
				{
					return name;
				}

				public virtual System.Object getValue()
				{
					return this.value;
				}

				public virtual System.Object setValue(System.Object value)
				{
					throw new java.lang.UnsupportedOperationException();
				}

				public virtual void remove()
				{
					throw new java.lang.UnsupportedOperationException();
				}

				public Translator(Parser enclosing_instance)
				{
					parser = enclosing_instance;
				}
			}

			/// <exclude/>
			private class RejectDetector : DataCluster.Validator
			{
				public bool rejected = false;

				private DataCluster.Validator peer = null;

				private C4XmlReader.Parser parser;

				/// <summary>
				/// Installs itself as the cluster's validator and remembers the previous one, which
				/// detach restores.
				/// </summary>
				public RejectDetector(Parser enclosing_instance)
				{
					parser = enclosing_instance;
					peer = enclosing_instance.cluster.getValidator();
					enclosing_instance.cluster.setValidator(this);
				}

				public virtual void detach()
				{
					parser.cluster.setValidator(peer);
				}

				/// <summary>
				/// rejected holds the peer's last answer. With no peer it stays false, so every
				/// node is accepted.
				/// </summary>
				public virtual bool validate(DataNode data)
				{
					if (peer != null)
					{
						rejected = !peer.validate(data);
					}
					return !rejected;
				}
			}

			/// <exclude/>
			public class NodeMatcher : DataEntity.TraverseHandler
			{
				private C4XmlReader.Parser parser;

				/// <summary>
				/// Non-node entities and nodes one level below the element's kind get Backtrack.
				/// Nodes of another kind get null. Nodes of the same kind return themselves only
				/// when Element.match succeeds.
				/// </summary>
				public virtual System.Object handle(DataEntity entity, System.Object relay, java.util.List path)
				{
					System.Object result;
					if (entity is DataNode)
					{
						DataNode matchedNode = (DataNode) entity;
						C4XmlReader.Parser.Element element = (C4XmlReader.Parser.Element) relay;
						if (element.definition == matchedNode.definition().getParent())
						{
							result = DataEntity.Backtrack;
						}
						else if (element.definition != matchedNode.definition())
						{
							result = null;
						}
						else
						{
							result = !element.match(matchedNode) ? null : entity;
						}
					}
					else
					{
						result = DataEntity.Backtrack;
					}
					return result;
				}

				public NodeMatcher(Parser enclosing_instance)
				{
					parser = enclosing_instance;
				}
			}
		}

		/// <exclude/>
		public partial class Resolver : Context
		{
			/// <summary>
			/// Created on first getReader call and then reused by this Resolver.
			/// </summary>
			private DcmChannelReader dcmReader;

			/// <exclude/>
			public virtual DeferredBulk newDeferredBulk(DataReference @ref, DataCluster cluster)
			{
				// Nothing is read here; the reference is fetched only when the returned bulk's
				// provide runs.
				return new C4XmlReader.DeferredStreamer(@ref, cluster);
			}

			private DcmChannelReader getReader()
			{
				if (dcmReader == null)
				{
					dcmReader = new DcmChannelReader();
				}
				return dcmReader;
			}

			/// <summary> Link the bulk data if any</summary>
			/// <param name="cluster">
			/// </param>
			/// <param name="node">     </param>
			public virtual void resolve(DataCluster cluster, DataNode node)
			{
				// A frame lacking frame pixel data gets its bulk resolved.
				if (String.Equals(Dicom.Frame, node.name()))
				{
					DataNode frameNode = node;
					if (!frameNode.contains(Dicom.framePixelData))
					{
						resolveBulk(cluster, frameNode);
					}
				}
				// Nodes carrying a SOP instance UID are resolved as objects. Any other node, such
				// as a study, is resolved by recursing into its children.
				if (node.contains(Dicom.sopInstanceUid))
				{
					System.String referencedSOP = node.getStringAt(Dicom.referencedFilePath, 0, null);
					System.String optBulkUri = node.getStringAt(Dicom.referencedDataUri, 0, null);
					if (String.Equals(Dicom.Image, node.name()))
					{
						// An image that has frame children resolves each frame still missing pixel
						// data.
						if (!node.children().isEmpty())
						{
							for (int i = 0; i < node.children().size(); i++)
							{
								DataNode frameNode = (DataNode) node.children().get(i);
								if (!frameNode.contains(Dicom.framePixelData))
								{
									resolveBulk(cluster, frameNode);
								}
							}
						}
						else
						{
							// numberOfFrames defaults to 0. When it is above 1, numbered frame
							// nodes are created and appended, so 3 gives frames 1, 2 and 3.
							int noOfFrames = node.getIntAt(Dicom.numberOfFrames, 0, 0);
							if (noOfFrames > 1)
							{
								DataSetDefinition definition = node.infospace().getDataSetDefinition(Dicom.Frame);
								for (int i = 0; i < noOfFrames; i++)
								{
									DataNode frameNode;
									if (i == node.children().size())
									{
										frameNode = new DataNode(definition);
										frameNode.setAt(Dicom.frameNumber, 0, i + 1);
										node.children().add(frameNode);
										// The change is recorded only when the cluster accepts the
										// new SOP reference.
										if (cluster.addSopReference(frameNode))
										{
											cluster.recordChange(StateTransition.Added, frameNode);
										}
									}
									else
									{
										frameNode = (DataNode) node.children().get(i);
										frameNode.setAt(Dicom.frameNumber, 0, i + 1);
									}
									if (!frameNode.contains(Dicom.framePixelData))
									{
										resolveBulk(cluster, frameNode);
									}
								}
							}
							// The image's own pixel data is resolved too, after any frames.
							if (!node.contains(Dicom.pixelData))
							{
								resolveBulk(cluster, node);
							}
						}
					}
					else if (referencedSOP != null)
					{
						// Non-image SOP nodes prefer the referenced file path over the referenced
						// data URI.
						readReferencedContent(cluster, DataReference.parse(referencedSOP));
					}
					else if (optBulkUri != null)
					{
						readReferencedContent(cluster, DataReference.parse(optBulkUri));
					}
				}
				else
				{
					java.util.Iterator it = node.children().iterator();
					while (it.hasNext())
					{
						resolve(cluster, (DataNode) it.next());
					}
				}
			}

			/// <exclude/>
			public virtual void resolveBulk(DataCluster cluster, DataNode node)
			{
				// The naked bulk is tried first. If that fails, the node's data URI is used, but
				// only when it refers to DICOM content; otherwise the referenced file path of the
				// owning image is used, which for a frame is its parent.
				if (!resolveNakedBulk(cluster, node))
				{
					System.String bulkUrl = node.getStringAt(Dicom.referencedDataUri, 0, null);
					if (bulkUrl != null)
					{
						DataReference reference = DataReference.parse(bulkUrl);
						if (reference.getType() == DataReference.Type.APPLICATION_DICOM)
						{
							readReferencedContent(cluster, reference);
						}
					}
					else
					{
						DataNode ownerImageNode = String.Equals(Dicom.Frame, node.name()) ? node.getParent() : node;
						System.String result = ownerImageNode.getStringAt(Dicom.referencedFilePath, 0, null);
						if (result != null)
						{
							readReferencedContent(cluster, DataReference.parse(result));
						}
					}
				}
			}

			/// <exclude/>
			public void setBulk(DataNode node, Bulk bulk)
			{
				// Frames take framePixelData and other nodes take pixelData.
				node.set(String.Equals(Dicom.Frame, node.name()) ? Dicom.framePixelData : Dicom.pixelData, bulk);
				if (bulk is DeferredBulk)
				{
					// Deferred bulk enables the content refiner on the node.
					SoftcopyPresentation.enableContentRefiner(node);
				}
			}


			/// <exclude/>
			public partial class SharedMemoryBulk : BulkMapping
			{
				private java.io.File file;

				private java.nio.channels.FileChannel channel;

				private java.nio.MappedByteBuffer mapping;

				private System.String transferSyntax;

				private long position;

				private long size;

				private object mutex = new System.Object();

				private int refcnt;

				public SharedMemoryBulk(System.String fileName, System.String transferSyntax, long position, long size)
				{
					file = new java.io.File(fileName);
					this.transferSyntax = transferSyntax;
					this.position = position;
					this.size = size;
				}

				public virtual bool canRead()
				{
					// The mapping can be read but never written.
					return true;
				}

				public virtual System.String getTransferSyntax()
				{
					return transferSyntax;
				}

				public virtual int getLength()
				{
					// Length and offset are stored as long and narrowed to int by the cast.
					return (int) size;
				}

				public virtual int getOffset()
				{
					return (int) position;
				}

				public virtual System.String getFileName()
				{
					return file.getAbsolutePath();
				}

				public virtual bool canWrite()
				{
					return false;
				}
			}
		}

		/// <exclude/>
		private class DeferredStreamer : DeferredBulk
		{
			private readonly DataReference @ref;

			private Bulk innerBulk;

			private DataCluster cluster;

			private System.String transferSyntax;

			public DeferredStreamer(DataReference @ref, DataCluster cluster)
			{
				innerBulk = null;
				this.@ref = @ref;
				this.cluster = cluster;
				// Missing or empty transfer syntax falls back to a fixed UID. It is replaced by
				// the caught bulk's syntax once one is found.
				transferSyntax = @ref.getTransferSyntax();
				if (transferSyntax == null || transferSyntax.Length == 0)
				{
					transferSyntax = "1.2.840.10008.1.2.1";
				}
			}

			public virtual AsyncResult provide()
			{
				// Reading happens only while no bulk has been caught. If the referenced content
				// has no top-level pixel data, a later provide reads it again.
				if (innerBulk == null)
				{
					readReferencedContent(new C4XmlReader.DeferredStreamer.BulkCatcher(this), @ref);
				}
				// The result is already complete; its state is the caught bulk, or null if none
				// was found.
				return new C4XmlReader.DeferredStreamer.ProvideResult(this);
			}

			public virtual System.String getFileName()
			{
				return @ref.getFilePath();
			}

			public virtual System.String getTransferSyntax()
			{
				return transferSyntax;
			}


			/// <exclude/>
			private class ProvideResult : AbstractAsyncResult
			{
				private C4XmlReader.DeferredStreamer streamer;

				public ProvideResult(DeferredStreamer enclosing_instance)
				{
					streamer = enclosing_instance;
					complete();
				}

				public override System.Object state()
				{
					return streamer.innerBulk;
				}

				public override System.Object identity()
				{
					return null;
				}
			}

			/// <exclude/>
			private class BulkCatcher : DataTransformer
			{
				/// <summary>
				/// Counts the sequence nesting depth, so that only pixel data at depth 0 is
				/// captured.
				/// </summary>
				private int currentLevel;

				private C4XmlReader.DeferredStreamer streamer;

				public virtual void beginDataset(System.String type)
				{
					// Each new dataset restarts the depth count.
					streamer.cluster.beginDataset(type);
					currentLevel = 0;
				}

				public virtual void endDataset()
				{
					streamer.cluster.endDataset();
				}

				public virtual bool beginSequence(int tag)
				{
					currentLevel++;
					return streamer.cluster.beginSequence(tag);
				}

				public virtual void endSequence()
				{
					streamer.cluster.endSequence();
					--currentLevel;
				}

				public virtual void addAttribute(int tag, System.Object value)
				{
					if (tag == Dicom.pixelData || tag == Dicom.framePixelData)
					{
						if (currentLevel == 0)
						{
							if (value is BulkAttribute)
							{
								// A BulkAttribute contributes its first bulk.
								streamer.innerBulk = ((BulkAttribute) value).get(0);
							}
							else if (value is Bulk)
							{
								streamer.innerBulk = (Bulk) value;
							}
							if (streamer.innerBulk != null)
							{
								// The caught bulk is cast to EncodedBulk to take its transfer
								// syntax; the cast throws if the bulk is of another type.
								streamer.transferSyntax = ((EncodedBulk) streamer.innerBulk).getTransferSyntax();
							}
							return ;
						}
					}
					// Every other attribute, including pixel data nested inside sequences, goes to
					// the cluster unchanged.
					streamer.cluster.addAttribute(tag, value);
				}

				public virtual void reset()
				{
					streamer.cluster.reset();
					currentLevel = 0;
				}

				public virtual void beginUpdate()
				{
					streamer.cluster.beginUpdate();
				}

				public virtual void endUpdate()
				{
					streamer.cluster.endUpdate();
				}


				public BulkCatcher(DeferredStreamer enclosing_instance)
				{
					streamer = enclosing_instance;
					currentLevel = 0;
				}
			}
		}
	}
}
