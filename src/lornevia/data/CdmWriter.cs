/*
 * Turns a tree of patient, study, series, image and frame nodes into an XML CDM document, and
 * separately resolves and loads the instances such a document refers to. CdmWriter.write expands
 * the include keys up the parent chain and moves a frame up to its image. writeElement then opens
 * the node's ancestors and writes the node's subtree, either through TraverseVisitor or by
 * recursion, with attributes filtered by isWritable and each element given file, bulk or header
 * references. DataBundle maps the SOP instances named in a model's data reference sequence to file
 * ids and reads each file into its cluster the first time it is asked for. DataLoader queues
 * ReadItems that read a file on a pool thread and play the result into a target when parked.
 */
using System;
using System.Collections.Generic;
using System.IO;
using com.ms.vjsharp.cor;
using com.ms.vjsharp.lang;
using lornevia.data.model;
using lornevia.util;

namespace lornevia.data
{
	/// <summary>
	/// Holds per-call state in anchor, offset and numberOfFramesWritten; write resets these after
	/// each call.
	/// </summary>
	public class CdmWriter
	{
		private static readonly Logger logger = Logger.getLogger(java.lang.Class.FromType(typeof(CdmWriter)));
		/// <summary>
		/// The keys of the patient, study, series, instance and frame levels, and what a reader
		/// needs to place an instance: SOP class, modality, number of frames.
		/// </summary>
		private static readonly int[] mandatoryTags = new int[] { 0x00100020, 0x0020000D, 0x0020000E, 0x00080018, 0x2001107C, 0x00080016, 0x00080060, 0x00280008 };
		/// <summary>The CDM node each CDM node is written within.</summary>
		private static readonly java.util.Map parent = newParentMap();

		/// <summary>
		/// Every chain through this map ends at PATIENTS, which has no entry, so the loop in write
		/// stops there. For example FRAME leads to IMAGE, SERIES, STUDY, PATIENT and PATIENTS.
		/// </summary>
		private static java.util.Map newParentMap()
		{
			java.util.Map map = new java.util.HashMap();
			map.put("FRAME", "IMAGE");
			map.put("IMAGE", "SERIES");
			map.put("PRESENTATION", "SERIES");
			map.put("DOCUMENT", "SERIES");
			map.put("SERIES", "STUDY");
			map.put("STUDY", "PATIENT");
			map.put("PATIENT", "PATIENTS");
			return map;
		}
		
		/// <summary>
		/// When true, an image that has neither a file path nor a file id but whose pixel bulk is a
		/// BulkMapping gets its transfer syntax, per-frame offset vector and file id written.
		/// </summary>
		private bool offsetVectorEnabled = true;
		/// <summary>
		/// When true, writeStartElementChecked also writes the encoded header for children of a
		/// series that did get a file reference.
		/// </summary>
		private bool saveffh = false;
		
		private lornevia.util.Postable postable = null;
		
		/// <summary>
		/// Limits the number-of-frames attribute to one write per document, not one per element, so
		/// only the first such attribute reaches the output.
		/// </summary>
		private bool numberOfFramesWritten = false;
		
		/// <summary>
		/// Counts elements opened above the anchor that stay open until the anchor's branch in
		/// writeElement closes them.
		/// </summary>
		private int offset;
		
		private DataNode anchor = null;
		
		private DataEntity.TraverseHandler visitor;
		
		/// <summary>
		/// Tags added through append beyond mandatoryTags; stays null until the first append.
		/// </summary>
		private java.util.Set appendix;
		virtual public bool offsetVector()
		{
			return offsetVectorEnabled;
		}
		/// <summary>
		/// Returns this so that settings can be chained.
		/// </summary>
		virtual public lornevia.data.CdmWriter offsetVector(bool val)
		{
			offsetVectorEnabled = val;
			return this;
		}
		virtual public bool isSaveffh()
		{
			return saveffh;
		}
		virtual public lornevia.data.CdmWriter setSaveffh(bool saveffh)
		{
			this.saveffh = saveffh;
			return this;
		}
		/// <summary>
		/// Each include key is added together with every ancestor named in the parent map, skipping
		/// duplicates. For example {"FRAME"} becomes FRAME, IMAGE, SERIES, STUDY, PATIENT,
		/// PATIENTS. An unknown key such as "X" is added alone, and null keys add nothing.
		/// </summary>
		public virtual void  write(java.io.Writer wrt, DataNode node, System.String[] include)
		{
			java.util.List list = new java.util.ArrayList();
			if (include != null)
			{
				for (int i = 0; i < include.Length; i++)
				{
					System.String key = include[i];
					while (key != null)
					{
						if (!list.contains(key))
						{
							list.add(key);
						}
						key = !parent.containsKey(key) ?null:((System.String) parent.get(key));
					}
				}
			}
			if (wrt == null || node == null)
			{
				throw new java.lang.IllegalArgumentException();
			}
			// Only nodes that translateNode recognises can be written; anything else throws before
			// any output.
			if (translateNode(node) == null)
			{
				throw new java.io.IOException("unknown node");
			}
			// A frame is written as part of its image, so the image becomes the anchor.
			if (StringImpl.equals(node.name(), dicom.Dicom.Frame))
			{
				node = node.getParent();
			}
			try
			{
				lornevia.xml.XmlWriter writer = new lornevia.xml.XmlWriter(wrt);
				writer.writeStartDocument();
				writeElement(writer, anchor = node, true, list);
				writer.writeEndDocument();
			}
			finally
			{
				// Resetting here, even when writing throws, lets the next call start with an
				// offset of 0 and no number of frames written.
				anchor = null;
				offset = 0;
				numberOfFramesWritten = false;
			}
		}
		public virtual void  write(java.io.Writer wrt, DataNode node)
		{
			write(wrt, node, null);
		}
		/// <summary>
		/// Writes the ancestors of node first, then node itself. With an empty include list the
		/// anchor goes through the visitor and every ancestor is opened and counted in offset but
		/// never closed here. With a non-empty list only the anchor and nodes below it recurse into
		/// children. Returns false when the node's translated name is not in the list, which makes
		/// the caller skip that sibling.
		/// </summary>
		private bool writeElement(lornevia.xml.XmlWriter writer, DataNode node, bool anchorAndAbove, java.util.List include)
		{
			bool anchors = false;
			// Recursing to the parent before writing this node opens the outermost element first.
			if (include.isEmpty())
			{
				if (node.getParent() != null)
				{
					writeElement(writer, node.getParent(), true, include);
				}
				if (node == anchor)
				{
                    node.traverse(visitor, writer);
				}
				else
				{
					offset++;
					writeStartElementChecked(writer, node);
					java.util.Iterator i = node.iterator();
					while (i.hasNext())
					{
						writeAttributeChecked(writer, (DataAttribute) i.next());
					}
				}
				anchors = true;
			}
			else
			{
				// Only the anchor and its ancestors recurse upward; descendants are called with
				// anchorAndAbove false and skip this step.
				if (anchorAndAbove && node.getParent() != null)
				{
					writeElement(writer, node.getParent(), true, include);
				}
				// Nodes that translateNode does not recognise map to null, which no include list
				// holds, so they return false.
				if (include.contains(translateNode(node)))
				{
					writeStartElementChecked(writer, node);
					java.util.Iterator i = node.iterator();
					while (i.hasNext())
					{
						writeAttributeChecked(writer, (DataAttribute) i.next());
					}
					// Children are passed anchorAndAbove false, so each one closes its own element
					// at the else branch below.
					if (node == anchor || !anchorAndAbove)
					{
						java.util.Iterator children = node.children().iterator();
						while (children.hasNext())
						{
							if (!writeElement(writer, (DataNode) children.next(), false, include))
							{
								continue;
							}
						}
					}
					// The anchor is reached last, after all its ancestors have been opened and
					// counted. For example, with a series anchor and PATIENTS, PATIENT, STUDY and
					// SERIES included, offset reaches 4 and four end elements are written after
					// the series' children.
					if (anchorAndAbove)
					{
						offset++;
						if (node == anchor)
						{
							while (offset > 0)
							{
								writer.writeEndElement();
								offset--;
							}
						}
					}
					else
					{
						writer.writeEndElement();
					}
					anchors = true;
				}
			}
			return anchors;
		}
		/// <summary>
		/// Writes nothing for unrecognised nodes. A child of a series gets its file reference and,
		/// if none was written or saveffh is set, the encoded header. A child of an image gets only
		/// a file reference.
		/// </summary>
		public virtual void  writeStartElementChecked(lornevia.xml.XmlWriter writer, DataNode node)
		{
			System.String tag = translateNode(node);
			if (tag != null)
			{
				writer.writeStartElement(tag);
				DataNode parent = node.getParent();
				if (parent != null && StringImpl.equals(parent.name(), (System.Object) lornevia.data.dicom.Dicom.Series))
				{
					if (!writeFileReference(writer, node) || saveffh)
					{
						writeFfh(writer, node);
					}
				}
				else if (parent != null && StringImpl.equals(parent.name(), (System.Object) lornevia.data.dicom.Dicom.Image))
				{
					writeFileReference(writer, node);
				}
			}
		}
		/// <summary>
		/// Encodes the node into an in-memory stream with FfhEncoder, which drops bulk values. It
		/// reads back the bytes up to the final position before closing the stream, then writes
		/// them in Base64 as a memory reference attribute.
		/// </summary>
		public virtual void  writeFfh(lornevia.xml.XmlWriter writer, DataNode node)
		{
			lornevia.data.dicom.DcmIO io = new lornevia.data.dicom.DcmIO(null, 0);
			lornevia.data.dicom.DcmWriter enc;
			enc = new FfhEncoder(this, io);
			enc.encodeObject(node, "1.2.840.10008.1.2.1");
			int len = io.getPosition();
			sbyte[] bytes = new sbyte[len];
			io.read(0L, len, bytes);
			System.String data = lornevia.util.Base64Codec.encode(bytes);
			io.close();
			System.String tag = translateTag(lornevia.data.dicom.Dicom.fullFidelityHeader);
			System.String str = DataReference.buldMemoryReference(DataReference.Type.APPLICATION_DICOM, data);
			writer.writeAttributeString(tag, str);
		}

		/// <summary>
		/// Sequences and bulk values are never written; other attributes must be in mandatoryTags
		/// or appendix.
		/// </summary>
		public virtual void  writeAttributeChecked(lornevia.xml.XmlWriter writer, DataAttribute att)
		{
			if (att == null)
				return ;
			if (att is SequenceAttribute)
				return ;
			if (att is BulkAttribute)
				return ;
			if (!isWritable(att.tag()))
				return ;
			writeAttribute(writer, att);
		}

		private void  writeAttribute(lornevia.xml.XmlWriter writer, DataAttribute att)
		{
			if (att == null)
				return ;
			System.String tag = translateTag(att.tag());
			if (att.tag() == lornevia.data.dicom.Dicom.numberOfFrames)
			{
				if (numberOfFramesWritten)
					return ;
				numberOfFramesWritten = true;
			}
			System.String sValue = att.toXmlString();
			if (!(att is StringAttribute))
			{
				// Multi-part values get backslash separators, so a value rendered as "0.5 0.5" is
				// written as "0.5\0.5".
				sValue = StringImpl.replace(sValue, ' ', '\\');
			}
			writer.writeAttributeString(tag, sValue);
		}
		/// <summary>
		/// Looks for a referenced file path first, then a file id, and writes whichever is found.
		/// Without either, an image or frame gets bulk references built from its pixel data and the
		/// method returns true. Any other node returns false and nothing is written.
		/// </summary>
		public virtual bool writeFileReference(lornevia.xml.XmlWriter writer, DataNode node)
		{
			StringAttribute refAtt = (StringAttribute)node.get(lornevia.data.dicom.Dicom.referencedFilePath);
			if (refAtt == null)
			{
				refAtt = (StringAttribute)node.get(lornevia.data.dicom.Dicom.referencedFileId);
			}
			System.String value = (refAtt == null)?null: refAtt.toXmlString();
			if (value == null)
			{
				if (StringImpl.equals(node.name(), dicom.Dicom.Image))
				{
					java.util.Iterator i = node.children().iterator();
					// An image with frames takes the first frame's frame pixel data and leaves the
					// iterator past that frame; without frames it uses its own pixel data.
					Bulk bulk = !i.hasNext()? node.getBulkAt(lornevia.data.dicom.Dicom.pixelData, 0, null):((DataSet) i.next()).getBulkAt(lornevia.data.dicom.Dicom.framePixelData, 0, null);
					if (offsetVectorEnabled && bulk is BulkMapping)
					{
						BulkMapping mapping = (BulkMapping) bulk;
						java.lang.StringBuffer oflBuf = new java.lang.StringBuffer();
						writer.writeAttributeString(translateTag(lornevia.data.dicom.Dicom.referencedBulkEncoding), mapping.getTransferSyntax());
						while (true)
						{
							// Each frame adds offset\length\. Two frames at offset 0 and offset
							// 100, each 100 long, give "0\100\100\100\" before the trailing
							// separator is cut off.
							oflBuf.append(mapping.getOffset()).append('\\').append(mapping.getLength()).append('\\');
							if (i.hasNext())
							{
								mapping = (BulkMapping) ((DataSet) i.next()).getBulkAt(lornevia.data.dicom.Dicom.framePixelData, 0, null);
							}
							else
							{
								break;
							}
						}
						writer.writeAttributeString(translateTag(lornevia.data.dicom.Dicom.referencedBulkOffsetVector), oflBuf.substring(0, oflBuf.length() - 1));
						// The file id comes from the last frame's mapping.
						writeReferencedFileId(writer, mapping.getFileName(), node);
					}
					if (node.children().isEmpty())
					{
						writeBulkReference(writer, bulk);
					}
					else
					{
						// A multi-frame image gets its frame count here instead of a single bulk
						// reference.
						writeAttribute(writer, node.get(lornevia.data.dicom.Dicom.numberOfFrames));
					}
					return true;
				}
				else if (StringImpl.equals(node.name(), dicom.Dicom.Frame))
				{
					DataSet dataSet = node;
					Bulk bulk = dataSet.getBulkAt(lornevia.data.dicom.Dicom.framePixelData, 0, null);
					writeBulkReference(writer, bulk);
					return true;
				}
				return false;
			}
			writeReferencedFileId(writer, value, node);
			return true;
		}
		public virtual void  writeReferencedFileId(lornevia.xml.XmlWriter writer, System.String value, DataNode node)
		{
			// Backslashes become slashes, so "DIR\A\B" is written as "DIR/A/B".
			value = StringImpl.replace(value, '\\', '/');
			writer.writeAttributeString(translateTag(lornevia.data.dicom.Dicom.referencedFileId), value);
			if (StringImpl.equals(node.name(), dicom.Dicom.Image) && node.children().size() > 0)
			{
				writeAttribute(writer, node.get(lornevia.data.dicom.Dicom.numberOfFrames));
			}
		}
		/// <summary>
		/// Fetched lazily from the "DicomDefault" context; setting it back to null brings the lazy
		/// lookup back.
		/// </summary>
		virtual public lornevia.util.Postable getPostmaster()
		{
			if (postable == null)
			{
				postable = lornevia.data.dicom.DicomContext.getContext("DicomDefault").getPostmaster();
			}
			return postable;
		}
		virtual public void  setPostmaster(lornevia.util.Postable postable)
		{
			this.postable = postable;
		}
		/// <summary>
		/// A deferred bulk is first resolved by waiting on its provider with a limit of 60000, and
		/// it throws if the result is still incomplete. Mappings become shared-memory raw
		/// references carrying offset, length and transfer syntax, and streamed bulks become DICOM
		/// file references. A URI referent writes its URI and then goes on to the ReferableBulk
		/// check, so a bulk that is both gets two attributes. Other types, or an empty reference,
		/// write nothing.
		/// </summary>
		public virtual void  writeBulkReference(lornevia.xml.XmlWriter writer, Bulk bulk)
		{
			System.String valueRef = null;
			if (bulk is DeferredBulk)
			{
				lornevia.util.AsyncResult fix = ((DeferredBulk) bulk).provide();
				getPostmaster().wait(fix, 60000, false);
				if (!fix.isCompleted())
				{
					throw new java.lang.IllegalStateException("bulk.provide timeout");
				}
				bulk = (Bulk) fix.state();
			}
			if (bulk is UriReferent)
			{
				System.String link = ((UriReferent) bulk).getUri();
				writer.writeAttributeString(translateTag(lornevia.data.dicom.Dicom.referencedDataUri), link);
			}
			else if (bulk is BulkMapping)
			{
				valueRef = ((BulkMapping) bulk).getFileName();
				valueRef = StringImpl.replace(valueRef, '\\', '/');
				
				BulkMapping mapping = (BulkMapping) bulk;
				java.util.Map param = new java.util.HashMap();
				param.put(DataReference.Parameter.OFFSET, java.lang.Integer.toString(mapping.getOffset()));
				param.put(DataReference.Parameter.LENGTH, java.lang.Integer.toString(mapping.getLength()));
				param.put(DataReference.Parameter.TSC, mapping.getTransferSyntax());
				System.String link = DataReference.build(DataReference.Type.APPLICATION_RAW, DataReference.Scheme.SHM, valueRef, param);
				writer.writeAttributeString(translateTag(lornevia.data.dicom.Dicom.referencedDataUri), link);
				return ;
			}
			else if (bulk is BulkStreaming)
			{
				valueRef = ((BulkStreaming) bulk).getFileName();
				valueRef = StringImpl.replace(valueRef, '\\', '/');
				
				System.String link = DataReference.build(DataReference.Type.APPLICATION_DICOM, DataReference.Scheme.FILE, valueRef);
				writer.writeAttributeString(translateTag(lornevia.data.dicom.Dicom.referencedDataUri), link);
				return ;
			}
			if (bulk is ReferableBulk)
			{
				ReferableBulk referable = (ReferableBulk) bulk;
				// The reference reads as the BREF scheme, then the class name, "@" and the bulk's
				// own reference.
				valueRef = new java.lang.StringBuffer().append(DataReference.Scheme.BREF.ToString()).append(ObjectImpl.getClass(referable).getName()).append("@").append(referable.getReference()).ToString();
			}
			
			if (valueRef == null || StringImpl.length(valueRef) == 0)
				return ;
			
			writer.writeAttributeString(translateTag(lornevia.data.dicom.Dicom.referencedFileId), valueRef);
		}
		
		/// <summary>
		/// Pads the uppercase hex form to eight digits after "T". 0x00280008 gives "280008", six
		/// digits, so "T00" is prefixed to give T00280008; 0x2001107C already has eight digits and
		/// becomes T2001107C.
		/// </summary>
		public virtual System.String translateTag(int tag)
		{
			System.String hexStr = System.Convert.ToString(tag, 16).ToUpper();
			return ("T00000000".Substring(0, 9 - StringImpl.length(hexStr))) + hexStr;
		}
		
		/// <summary>
		/// These names are the keys of the parent map and the values an include list can hold.
		/// </summary>
		public virtual System.String translateNode(DataNode entity)
		{
			DataNode dataNode = entity;
			if (StringImpl.equals(dataNode.name(), dicom.Dicom.Frame))
				return "FRAME";
			if (StringImpl.equals(dataNode.name(), dicom.Dicom.Image))
				return "IMAGE";
			if (StringImpl.equals(dataNode.name(), dicom.Dicom.Document))
				return "DOCUMENT";
			if (StringImpl.equals(dataNode.name(), dicom.Dicom.PresentationState))
				return "PRESENTATION";
			if (StringImpl.equals(dataNode.name(), dicom.Dicom.Series))
				return "SERIES";
			if (StringImpl.equals(dataNode.name(), dicom.Dicom.Study))
				return "STUDY";
			if (StringImpl.equals(dataNode.name(), dicom.Dicom.Patient))
				return "PATIENT";
			if (StringImpl.equals(dataNode.name(), dicom.Dicom.Root))
				return "PATIENTS";
			return null;
		}
		
		public virtual bool isWritable(int tag)
		{
			for (int i = 0; i < mandatoryTags.Length; i++)
			{
				if (mandatoryTags[i] == tag)
					return true;
			}
			if (appendix == null || !appendix.contains(new java.lang.Integer(tag)))
				return false;
			return true;
		}
		
		/// <summary>
		/// Tags that are already writable are not added; boxed Integers make set lookup compare by
		/// value.
		/// </summary>
		virtual public lornevia.data.CdmWriter append(int tag)
		{
			if (isWritable(tag))
				return this;
			if (appendix == null)
				appendix = new java.util.HashSet();
			appendix.add(new java.lang.Integer(tag));
			return this;
		}
		public CdmWriter()
		{
			visitor = new TraverseVisitor(this);
		}

		/// <summary>
		/// One instance per writer, so its stack of open depths carries over between traversals
		/// until a depth-0 node clears it.
		/// </summary>
		public class TraverseVisitor : DataEntity.TraverseHandler
		{
			private CdmWriter owner;

			public TraverseVisitor(CdmWriter owner)
			{
				this.owner = owner;
			}

			/// <summary>Path depths of the elements this visitor has open.</summary>
			private readonly java.util.Stack open = new java.util.Stack();

			/// <summary>Whether the node whose attributes come next was written.</summary>
			private bool writing;

			/// <summary>
			/// Writes the anchor and its subtree as the traversal reaches them: a node opens its
			/// element after closing those of the nodes it does not lie within, its attributes
			/// follow. Items of sequences are not visited.
			/// </summary>
			public virtual System.Object handle(DataEntity entity, System.Object relay, java.util.List path)
			{
				lornevia.xml.XmlWriter writer = (lornevia.xml.XmlWriter) relay;
				if (entity is DataNode)
				{
					int depth = path.size();
					if (depth == 0)
						open.clear();
					// A node at the same depth as an open element, or shallower, closes that
					// element first. For example, after the anchor at depth 0 and a child at depth
					// 1, a second child at depth 1 closes the first child only. Elements still
					// open when traversal ends are not closed by this handler.
					while (!open.empty() && ((java.lang.Integer) open.peek()).intValue() >= depth)
					{
						writer.writeEndElement();
						open.pop();
					}
					DataNode node = (DataNode) entity;
					// Unrecognised nodes are neither opened nor pushed, and the attributes that
					// follow them are dropped.
					writing = owner.translateNode(node) != null;
					if (writing)
					{
						owner.writeStartElementChecked(writer, node);
						open.push(new java.lang.Integer(depth));
					}
					return null;
				}
				if (entity is DataAttribute)
				{
					if (writing)
						owner.writeAttributeChecked(writer, (DataAttribute) entity);
					return null;
				}
				return DataEntity.Backtrack;
			}
		}

		/// <summary>
		/// Drops bulk values, so the header carries only the non-bulk attributes.
		/// </summary>
		public class FfhEncoder : lornevia.data.dicom.DcmWriter
		{
			private CdmWriter owner;

			public override void  addAttribute(int tag, System.Object value)
			{
				if (value is BulkAttribute || value is Bulk[])
					return ;
				base.addAttribute(tag, value);
			}

			public FfhEncoder(CdmWriter owner, lornevia.data.dicom.DcmIO io) : base(io)
			{
				this.owner = owner;
			}
		}

		public interface ReferableBulk
		{
			System.String getReference();
		}
	}
	/// <summary>
	/// A data source whose content is an inner DataCluster, filled on demand from the files named
	/// in the current model.
	/// </summary>
	public class DataBundle : DataSource, lornevia.core.Actor, Clearable
	{
		
		private static readonly Logger logger = Logger.getLogger(java.lang.Class.FromType(typeof(DataBundle)));
		/// <summary>
		/// Marks instances whose referenced SOP class equals the fixed UID in process; sopInstance
		/// never reads a file for these.
		/// </summary>
		private const System.String NULL_STORAGE = "@@@NULL_STORAGE@@@";
		
		private readonly DataCluster inner;
		private readonly java.util.Map refmap;
		private DataSet model = null;
		
		public DataBundle() : base()
		{
			inner = new DataCluster(infospace());
			refmap = new java.util.HashMap();
		}

		/// <summary>
		/// Setting the same model again does nothing and raises nothing. Otherwise the cluster and
		/// the map are emptied, and raise runs in finally even for a null model or a failing
		/// process.
		/// </summary>
		virtual public void  setModel(DataSet model)
		{
			if (this.model == model)
				return ;
			inner.clear();
			refmap.clear();
			this.model = model;
			try
			{
				if (model == null)
					return ;
				process(model);
			}
			finally
			{
				raise();
			}
		}
		virtual public DataSet getModel()
		{
			return model;
		}
		public override Infospace infospace()
		{
			return lornevia.core.ContextBroker.infospace();
		}
		public override java.util.Collection content()
		{
			return inner.content();
		}
		
		/// <summary>
		/// Without a data reference sequence the map stays empty. Each item maps its instance UID
		/// to a file id or the marker, and a repeated UID keeps the last item's value.
		/// </summary>
		private void  process(DataSet model)
		{
			if (!model.contains(lornevia.data.dicom.Dicom.dataReferenceSequence))
				return ;
			SequenceAttribute drs = (SequenceAttribute) model.get(lornevia.data.dicom.Dicom.dataReferenceSequence);
			java.util.Iterator i = drs.iterator();
			while (i.hasNext())
			{
				DataSet ds = (DataSet) i.next();
				System.String sopClass = ds.getStringAt(lornevia.data.dicom.Dicom.referencedSopClassUid, 0, null);
				System.String fileId = !StringImpl.equals("1.2.840.10008.0.0.0.0.0.0.0.0", sopClass) ?ds.getStringAt(lornevia.data.dicom.Dicom.referencedFileId, 0, null):NULL_STORAGE;
				refmap.put(new SopReference(ds.getStringAt(lornevia.data.dicom.Dicom.referencedSopInstanceUid, 0)), fileId);
			}
		}
		
		/// <summary>
		/// An instance named in the model is read from its file the first time it is asked for;
		/// one stored nowhere, or not named, gives null.
		/// </summary>
		public override DataNode sopInstance(SopReference sopref)
		{
			DataNode node = inner.sopInstance(sopref);
			if (node == null)
			{
				// The key is rebuilt from the instance UID alone, the same way process built it. A
				// failed read is only logged, and the second lookup may still give null.
				System.String fileId = (System.String) refmap.get(new SopReference(sopref.sopInstance));
				if (fileId != null && !StringImpl.equals(fileId, (System.Object) NULL_STORAGE))
				{
					try
					{
						new lornevia.data.dicom.DcmReader().read(inner, fileId);
					}
					catch (System.Exception e)
					{
						logger.error("cannot read " + fileId + " (" + ThrowableWrapper.wrapThrowable(e) + ")");
					}
					node = inner.sopInstance(sopref);
				}
			}
			return node;
		}

		virtual public DataNode root()
		{
			return inner.getRoot();
		}
		
		public override void  beginUpdate()
		{
			inner.beginUpdate();
		}
		
		public override void  endUpdate()
		{
			inner.endUpdate();
		}
		
		/// <summary>
		/// Leaves refmap as it is, so cleared instances are read again when next asked for.
		/// </summary>
		virtual public void  clear()
		{
			inner.clear();
		}
		public class Model
		{
			public const int dataReferenceSequence = 537350311;
			
			public Model()
			{
			}
			public class DataReference
			{
				public static readonly System.String Name = "dicom:DataReference";
				public const int referencedSopInstanceUid = 528725;
				public const int referencedSopClassUid = 528720;
				public const int referencedFileId = 267520;

				public DataReference()
				{
				}
			}
		}
	}
	/// <summary>
	/// A single thread pool sharing one DcmReader among its items; read queues a ReadItem and
	/// returns it as the result.
	/// </summary>
	public class DataLoader : lornevia.util.SyncThreadPool
	{
		private lornevia.data.dicom.DcmReader reader = null;
		
		public DataLoader() : base(1, 4)
		{
			reader = new lornevia.data.dicom.DcmReader();
		}
		public DataLoader(int capacity, int priority) : base(capacity, priority)
		{
			reader = new lornevia.data.dicom.DcmReader();
		}
		public DataLoader(int capacity, int priority, lornevia.util.Postable postable) : base(capacity, priority, postable)
		{
			reader = new lornevia.data.dicom.DcmReader();
		}
		virtual public void  setReader(lornevia.data.dicom.DcmReader reader)
		{
			// Items already queued keep the reader they captured when they were created.
			if (reader == null)
				throw new java.lang.IllegalArgumentException();
			this.reader = reader;
		}
		virtual public lornevia.data.dicom.DcmReader getReader()
		{
			return reader;
		}
		virtual public lornevia.util.AsyncResult read(DataTransformer cluster, System.String file)
		{
			return read(cluster, file, null);
		}
		virtual public lornevia.util.AsyncResult read(DataTransformer cluster, System.String file, System.Object userdata)
		{
			ReadItem result = new ReadItem(this, cluster, file, userdata);
			queueWorkItem(result);
			return result;
		}
		private sealed class ReadItem : TransferSynchronizer, java.lang.Runnable, lornevia.util.SyncThreadPool.Parkable
		{
			public readonly System.String file;
			public readonly System.Object cookie;
			private java.lang.Exception exception = null;
			private DataTransformer target;
			private lornevia.data.dicom.DcmReader reader;
			private DataLoader loader;
			public ReadItem(DataLoader loader, DataTransformer target, System.String file, System.Object cookie)
			{
				this.loader = loader;
				this.target = target;
				this.file = file;
				this.cookie = cookie;
				reader = loader.reader;
			}
			/// <summary>
			/// Reads the file into this synchronizer on a pool thread; park plays it back. A
			/// failed read is kept as the state.
			/// </summary>
			public void  run()
			{
				try
				{
					reader.read(this, file);
				}
				catch (java.lang.Exception e)
				{
					exception = e;
				}
			}
			public void  park()
			{
				// A cookie that implements Validator can veto playback; without one, any non-empty
				// result is played into the target.
				bool valid = !(cookie is Validator && !((Validator) cookie).validate(this));
				if (valid && !isEmpty())
				{
					playback(target);
				}
				// Only the base state is logged here; an exception caught in run is not logged,
				// but state returns it.
				if (base.state() != null)
				{
					loader.logger().error(base.state());
				}
				if (!isCompleted())
					complete();
			}
			
			/// <summary>
			/// Returns an exception caught in run first, then any base state, and otherwise the
			/// caller's cookie.
			/// </summary>
			public override System.Object state()
			{
				if (exception != null)
					return exception;
				if (base.state() != null)
					return base.state();
				return cookie;
			}
			
			public override System.Object identity()
			{
				return file;
			}
		}
		/// <summary>
		/// Implemented by a cookie to decide, when the item is parked, whether its data is played
		/// back.
		/// </summary>
		public interface Validator
		{
			bool validate(TransferSynchronizer sync);
		}
	}
}
