using System;

using lornevia.data;
using lornevia.data.dicom;
using lornevia.data.dicom.channels;
using lornevia.data.dicom.codec;
using lornevia.data.model;
using lornevia.xml;
using lornevia.xml.xpath;
using lornevia.util;

namespace lornevia.embryos.client.data {

	/// <summary>
	/// This class represents a DICOM Store. It owns a data cluster for the
	/// image tree, and defines convenient query access to the data model
	/// using XPath language.
	/// When reading, only the indexed attributes are kept. File references
	/// found in bulk data are attached to the tree as private tags.
	/// </summary>
	public partial class ImageManager : AtomicUpdateable {

		// Function's execution context
		readonly XmlNamespaceManager nsman;
		readonly XPathContext context;

		// DICOM data cluster
		readonly DataCluster cluster;

		/// <summary>
		/// DICOM hierarchy keys
		/// </summary>
		static readonly int[] keys = {
			0x0020000E,	// Series Instance UID, from the parent series
			0x0020000D,	// Study Instance UID, from the study
			0x00100020	// Patient ID, from the patient
		};


		// DICOM information space
		readonly Infospace infospace;

		// DICOM root info set
		readonly Infoset dcmset;

		// Table constructor class and tables
		class Table : IntHashtable {
			public readonly DataSetDefinition def;
			readonly ImageManager outer;

			public Table(ImageManager _outer, String name) {
				outer = _outer;
				def = _outer.infospace.getDataSetDefinition(name);
			}

			public void column(int tag) {
				AttributeDefinition attr = outer.dcmset.getAttributeDefinition(tag);
				put(attr.getTag(), attr);
				// Every indexed column also goes into filter, which ImageCluster uses to decide
				// what to keep. A tag bound in two tables, such as Patient ID, is stored once
				// there.
				outer.filter.put(attr.getTag(), attr);
			}
		}

		// DICOM tables
		readonly Table patientTable;
		readonly Table studyTable;
		readonly Table seriesTable;
		readonly Table sopTable;

		// DICOM unique identifier implicit index
		readonly java.util.HashMap uid2study;
		readonly java.util.HashMap uid2series;

		// Image filter properties, attr tag to attr def object
		public readonly IntHashtable filter;

		// Group 650910 creator attribute
		readonly DataAttribute group650910Creator;

		// Sorting of the Dicom hierarchy
		readonly java.util.Comparator studyComparator;
		readonly java.util.Comparator seriesComparator;
		readonly java.util.Comparator sopComparator;

		// Zero length input channel
		readonly DcmInputByteBufferChannel empty;

		static java.util.Comparator comparator = new FileNameComparator();

		/// <summary>
		/// Group 650910 constants. Private tags
		/// </summary>
		public class Group650910 {
			/// <summary>
			/// Private creator element of group 6509.
			/// </summary>
			public const int creator = 0x6509<<16 | 0x0010;
			/// <summary>
			/// Private element in group 6509 that holds a file URI for the SOP instance.
			/// </summary>
			public const int sopInstanceReferenceUri = 0x6509<<16 | 0x1001;
		}

		/// <summary>
		/// This function is used to promote node's parent
		/// chain to key hierarchy. For example, it may be used to
		/// promote attributes (f.i. Study attributes, like StudyUID)
		/// to series node because this node may come in isolation.
		/// </summary>
		DataNode exceed(DataNode node, int level) {
			DataNode parent = node.getParent();
			// Each remaining key is read from the next ancestor up, so the node needs at least
			// keys.Length - level ancestors; the loop does not check for a null parent. A key the
			// ancestor lacks is skipped, not cleared.
			while (level<keys.Length) {
				DataAttribute a = parent.get(keys[level++]);
				if (a != null) {
					node.set(a);
				}
				parent = parent.getParent();
			}
			return node.getParent();
		}

		public ImageManager() {
			nsman = new XmlNamespaceManager();
			context = new XPathContext(nsman);

			cluster = new ImageCluster(this);

			infospace = cluster.infospace();
			dcmset = (Infoset)infospace.getInfosetByPrefix("dicom");

			// Create tables
			patientTable = new Table(this, Dicom.Patient);
			studyTable = new Table(this, Dicom.Study);
			seriesTable = new Table(this, Dicom.Series);
			sopTable = new Table(this, Dicom.SOPInstance);

			// Create UID index
			uid2study = new java.util.HashMap();
			uid2series = new java.util.HashMap();

			// New set to host new attributes
			filter = new IntHashtable();

			// Hierarchy comparators
			studyComparator = new StudyComparator(this);
			seriesComparator = new SeriesComparator(this);
			sopComparator = new SopComparator(this);

			// A shared zero-length input channel.
			empty = new DcmInputByteBufferChannel(java.nio.ByteBuffer.allocate(0));

			// New creator implicit attribute (private tag)
			group650910Creator = dcmset.createDataAttribute(Group650910.creator);
			// The creator's value is its own local name.
			group650910Creator.set(group650910Creator.localName());

			// Default query namespace
			nsman.addNamespace("", "");

			// Implicit query function
			addFunction("sop", new SopFunction(this));
			addFunction("series", new SeriesFunction(this));
			addFunction("study", new StudyFunction(this));

			// Bind attributes to be indexed
			patientTable.column(0x00100010);	// Patient's Name
			patientTable.column(0x00100020);	// Patient ID
			patientTable.column(0x00100040);	// Patient's Sex

			studyTable.column(0x00100020);		// Patient ID
			studyTable.column(0x0020000D);		// Study Instance UID
			studyTable.column(0x00200010);		// Study ID
			studyTable.column(0x00081030);		// Study Description
			studyTable.column(0x00080020);		// Study Date
			studyTable.column(0x00080030);		// Study Time
			studyTable.column(0x00101010);		// Patient's Age

			seriesTable.column(0x0020000D);		// Study Instance UID
			seriesTable.column(0x0020000E);		// Series Instance UID
			seriesTable.column(0x00200011);		// Series Number
			seriesTable.column(0x0008103E);		// Series Description
			seriesTable.column(0x00080021);		// Series Date
			seriesTable.column(0x00080031);		// Series Time
			seriesTable.column(0x00080060);		// Modality

			sopTable.column(0x0020000E);		// Series Instance UID
			sopTable.column(0x00080016);		// SOP Class UID
			sopTable.column(0x00080018);		// SOP Instance UID
			sopTable.column(0x00200013);		// Instance Number
		}

		/// <summary>
		/// Registers a query function under given name
		/// </summary>
		public void addFunction(String name, XPathExpression.Function function) {
			context.setFunction(null, name, function);
		}

		/// <summary>
		/// Compile string to query expression
		/// </summary>
		public XPathExpression compile(String expr) {
			return DataNodeNavigator.compile(expr, context);
		}

		/// <summary>
		/// Select nodes with given xpath expression
		/// </summary>
		public java.util.List select(String expr) {
			return select(DataNodeNavigator.compile(expr, context));
		}

		/// <summary>
		/// Select nodes with given xpath expression
		/// </summary>
		public java.util.List select(XPathExpression expr) {
			return DataNodeNavigator.select(cluster.getRoot(), expr);
		}

		/// <summary>
		/// Evaluate query returning java atomic value. 
		/// String, Boolean, Double, DataNode or List
		/// </summary>
		public object evaluate(String expr) {
			return evaluate(DataNodeNavigator.compile(expr, context));
		}

		/// <summary>
		/// Evaluate query returning java atomic value. 
		/// String, Boolean, Double, DataNode or List
		/// </summary>
		public object evaluate(XPathExpression expr) {
			return DataNodeNavigator.evaluate(cluster.getRoot(), expr);
		}

		/// <summary>
		/// Read DCM file into memory
		/// </summary>
		public void read(java.io.File file) {
			beginUpdate();
			try {
				new DcmChannelReader().read(cluster, file);
			}
			catch (java.io.IOException) {
				// Roll back read
				cluster.reset();
				throw;
			}
			finally {
				endUpdate();
			}
		}

		/// <summary>
		/// This method collects nodes of given data set definition
		/// into a table, index of which is stored at given tag
		/// </summary>
		void collect(java.util.HashMap bag, DataNode node, DataSetDefinition nodeDef, int tag) {
			// Recursion stops at the first node of the wanted definition; its descendants are not
			// searched for more matches of that definition.
			if (nodeDef==node.definition()) {
				if (bag!=null) {
					DataAttribute a = node.get(tag);
					if (a!=null) {
						bag.put(a.toDcmString(), node);
					}
				}

				// This is special sorting for Dicom hierarchy
				if (nodeDef==seriesTable.def) {
					node.sort(sopComparator);
				}
				else if (nodeDef==studyTable.def) {
					node.sort(seriesComparator);
				}
				else if (nodeDef==patientTable.def) {
					node.sort(studyComparator);
				}
			}
			else {
				if (node.children().size()>0) {
					java.util.Iterator it = node.children().iterator();
					while (it.hasNext()) {
						collect(bag, (DataNode)it.next(), nodeDef, tag);
					}
				}
			}
		}

		/// <summary>
		/// Must be called before anything modifies image tree
		/// </summary>
		public void beginUpdate() {
			cluster.beginUpdate();
		}

		/// <summary>
		/// Must be called after image tree modification is completed
		/// </summary>
		public void endUpdate() {
			cluster.endUpdate();
		}

		/// <summary>
		/// Clear content, fill with the nodes read from given reader
		/// (if any), end update
		/// </summary>
		public void restore(java.io.Reader reader) {
			cluster.beginUpdate();
			try {
			cluster.clear();
			// collect only adds to the UID maps, so they are emptied here; otherwise removed nodes
			// would stay reachable through study() and series().
			uid2study.clear();
			uid2series.clear();

			if (reader!=null) {
				DataNode  r = (DataNode)DataEntity.fromReader(reader);
				java.util.Iterator it = r.children().iterator();
				while (it.hasNext()) {
					DataNode node = (DataNode)it.next();
					// The node is taken out of the parsed root before it is added, so it never
					// belongs to two parents.
					it.remove();
					cluster.getRoot().children().add(node);
				}
			}

			// Runs before endUpdate so the restored tree is configured when endUpdate rebuilds the
			// indexes.
			cluster.reconfigure();
			}
			finally {
				cluster.endUpdate();
			}
		}

		/// <summary>
		/// Saves contents into xml output stream represented by writer
		/// </summary>
		public void save(java.io.Writer writer) {
			cluster.getRoot().navigator().writeInnerXml(new XmlWriter(writer));
		}

		public void query(java.nio.channels.WritableByteChannel channel, String query) {
			java.util.List l = select(query);
			// An empty result writes nothing to the channel.
			if (l.size()==0) {
				// Query returned empty result.
				// Client may treat this as success or as failure
				return;
			}

			DcmChannelFilter writer = new DcmChannelFilter();
			java.util.Iterator it = l.iterator();
			while (it.hasNext()) {
				DataNode node = (DataNode)it.next();
				write(channel, writer, node);
			}
		}

		/// <summary>
		/// Write out data set.
		/// </summary>
		void write(java.nio.channels.WritableByteChannel channel, DcmChannelFilter writer, DataNode node) {
			// Each node becomes one data set, written as prologue, then its attributes in
			// iteration order, then epilogue.
			writer.writePrologue(channel);
			java.util.Iterator it = node.iterator();
			while (it.hasNext()) {
				DataAttribute attr = (DataAttribute)it.next();
				writer.write(channel, attr.tag(), attr.valueRepresentation(), attr.toDcmString());
			}
			writer.writeEpilogue(channel);
		}

		public virtual DataNode root() { return cluster.getRoot(); }

		/// <summary>
		/// Reads the files and subfolders of a folder in name order, ignoring case.
		/// </summary>
		void readDir(java.io.File dir) {
			java.io.File[] files = dir.listFiles();
			if (files==null) {
				return;
			}
			java.util.Arrays.sort(files, comparator);
			for (int i = 0; i<files.Length; i++) {
				if (files[i].isDirectory()) {
					readDir(files[i]);
				}
				else {
					read(files[i]);
				}
			}
		}

		public virtual void read(java.io.File[] args) {
			read(args, null, 0);
		}

		public virtual void read(java.io.File[] args, String modality, int limit) {
			beginUpdate();
			try {

			// Read all given files and folders
			for (int i = 0; i<args.Length; i++) {
				java.io.File arg = args[i];
				if (!arg.exists()) {
					// Missing paths are reported and skipped; reading goes on with the next
					// argument.
					java.lang.System.@out.println(arg+" is not directory");
				}
				else if (arg.isDirectory()) {
					readDir(arg);
				}
				else {
					read(arg);
				}
			}

			// Sort series
			java.util.Iterator it1 = select("//Series").iterator();
			while (it1.hasNext()) {
				DataNode node = (DataNode)it1.next();
				if (modality!=null) {
					String v = node.getStringAt(0x00080060, 0);
					if(!String.Equals(modality, v, StringComparison.OrdinalIgnoreCase)){
						// A series whose modality differs, ignoring case, is detached from the
						// tree and is not sorted.
						node.setParent(null);
						continue;
					}
				}
				node.sort(new InstanceComparator(this));
				// Optional limit
				if (limit>0) {
					java.util.List l = node.children();
					// The series is already sorted, so trimming keeps the lowest instance numbers.
					// For example, with a limit of 3, a series of 5 images keeps 3, and a series
					// of 2 is detached.
					if (l.size()>=limit) {
						node.beginUpdate();
						// Removal runs from the end, so the indexes still to be removed stay
						// valid.
						for (int i = l.size()-1; i>=limit; i--) {
							l.remove(i);
						}
						node.endUpdate();
					}
					else {
						node.setParent(null);
					}
				}
			}

			}
			finally {
				endUpdate();
			}
		}

		/// <summary>
		/// Data cluster that keeps indexed attributes and file references only
		/// </summary>
		public class ImageCluster : DataCluster {
			readonly ImageManager outer;

			public ImageCluster(ImageManager outer) {
				this.outer = outer;
			}

			/// <summary>
			/// Returning false makes the reader skip sequence contents, so only flat attributes
			/// reach the tree.
			/// </summary>
			public override bool beginSequence(int tag) { return false; }

			public override void endSequence() {}

			public override void addAttribute(int tag, object value) {
				if (outer.filter.get(tag) != null) {
					// That attribute is in Dicom set
					base.addAttribute(tag, value);
				}
				else if (tag==0x7FE00010 ||
						 tag==0x2001107D)
				{
					// This is an implicit private tag that holds SOP file references
					Bulk bulk;
					if (value is Bulk) {
						bulk = (Bulk)value;
					}
					else if (value is Bulk[]) {
						// Only the first element of a bulk array is used as the file reference.
						bulk = ((Bulk[])value)[0];
					}
					else if (value is BulkAttribute) {
						bulk = ((BulkAttribute)value).get(0);
					}
					else {
						return;
					}

					// Peek bulk object
					if (bulk is DeferredBulk) {
						// A deferred bulk is resolved here, and the bulk object is taken from the
						// result state.
						AsyncResult result = ((DeferredBulk)bulk).provide();
						bulk = (Bulk)result.state();
					}

					// File name
					String fullName;
					if (bulk is BulkMapping) {
						fullName = ((BulkMapping)bulk).getFileName();
					}
					else if (bulk is BulkStreaming) {
						fullName = ((BulkStreaming)bulk).getFileName();
					}
					else {
						return;
					}

					// This is a valid file reference
					if (fullName!=null) {
						// The creator attribute is added before the reference tag, so the private
						// group always has its creator alongside the URI.
						base.addAttribute(Group650910.creator, outer.group650910Creator);
						base.addAttribute(Group650910.sopInstanceReferenceUri, "file:///"+fullName);
					}
				}
			}

			public override void endUpdate() {
				base.endUpdate();
				// A positive deferral means an outer update is still open. Indexes and sorting are
				// rebuilt only when the outermost update ends, so nested updates cost one full
				// scan.
				if (deferral()>0) return;

				// Scan whole tree and build table indexes
				outer.collect(null, outer.cluster.getRoot(), outer.patientTable.def, 0x00100020);
				// Study and series passes fill the UID maps. A later node with the same UID
				// replaces the earlier entry.
				outer.collect(outer.uid2study, outer.cluster.getRoot(), outer.studyTable.def, 0x0020000D);
				outer.collect(outer.uid2series, outer.cluster.getRoot(), outer.seriesTable.def, 0x0020000E);
			}

			public override void onInstanceAdded(DataNode node) {
				base.onInstanceAdded(node);

				// Promote non-series and non-study attributes to series
				outer.exceed(outer.exceed(outer.exceed(node, 0), 1), 2);
			}
		}

		/// <summary>
		/// Compares files by name, ignoring case
		/// </summary>
		public class FileNameComparator : java.util.Comparator {
			public FileNameComparator() {
			}

			public virtual int compare(object o1, object o2) {
				return String.Compare(((java.io.File)o1).getName(), ((java.io.File)o2).getName(), StringComparison.OrdinalIgnoreCase);
			}
		}

		/// <summary>
		/// Compares studies by date, then by time
		/// </summary>
		public class StudyComparator : java.util.Comparator {
			readonly ImageManager outer;

			public StudyComparator(ImageManager outer) {
				this.outer = outer;
			}

			public virtual int compare(object o1, object o2) {
				// Missing dates or times compare as empty strings, so those studies sort first.
				// Ordinal comparison follows time order for fixed-width DICOM date and time
				// strings.
				int result = String.CompareOrdinal(((DataNode)o1).getStringAt(0x00080020, 0, ""), ((DataNode)o2).getStringAt(0x00080020, 0, ""));
				if (result == 0) {
					result = String.CompareOrdinal(((DataNode)o1).getStringAt(0x00080030, 0, ""), ((DataNode)o2).getStringAt(0x00080030, 0, ""));
				}
				return result;
			}
		}

		/// <summary>
		/// Compares series by series number
		/// </summary>
		public class SeriesComparator : java.util.Comparator {
			readonly ImageManager outer;

			public SeriesComparator(ImageManager outer) {
				this.outer = outer;
			}

			public virtual int compare(object o1, object o2) {
				// A missing series number counts as 0.
				return ((DataNode)o1).getIntAt(0x00200011, 0, 0) - ((DataNode)o2).getIntAt(0x00200011, 0, 0);
			}
		}

		/// <summary>
		/// Compares SOP instances by instance number
		/// </summary>
		public class SopComparator : java.util.Comparator {
			readonly ImageManager outer;

			public SopComparator(ImageManager outer) {
				this.outer = outer;
			}

			public virtual int compare(object o1, object o2) {
				// A missing instance number counts as 0.
				return ((DataNode)o1).getIntAt(0x00200013, 0, 0) - ((DataNode)o2).getIntAt(0x00200013, 0, 0);
			}
		}

		/// <summary>
		/// Compares images of a series by instance number
		/// </summary>
		public class InstanceComparator : java.util.Comparator {
			readonly ImageManager outer;

			public InstanceComparator(ImageManager outer) {
				this.outer = outer;
			}

			public virtual int compare(object o1, object o2) {
				return ((DataNode)o1).getIntAt(0x00200013, 0, 0) - ((DataNode)o2).getIntAt(0x00200013, 0, 0);
			}
		}

		/// <summary>
		/// Query function: SOP instance by reference
		/// </summary>
		public class SopFunction : XPathExpression.Function {
			readonly ImageManager outer;

			public SopFunction(ImageManager outer) {
				this.outer = outer;
			}

			public virtual object invoke(XPathContext context, java.util.List args, object node) {
				// The first query argument is taken as a string SOP reference.
				return outer.cluster.sopInstance(new SopReference((String)args.get(0)));
			}
		}

		/// <summary>
		/// Query function: series by series instance UID
		/// </summary>
		public class SeriesFunction : XPathExpression.Function {
			readonly ImageManager outer;

			public SeriesFunction(ImageManager outer) {
				this.outer = outer;
			}

			public virtual object invoke(XPathContext context, java.util.List args, object node) {
				// Returns null for an unknown UID. The map reflects the tree only as of the last
				// outermost endUpdate.
				return outer.uid2series.get(args.get(0));
			}
		}

		/// <summary>
		/// Query function: study by study instance UID
		/// </summary>
		public class StudyFunction : XPathExpression.Function {
			readonly ImageManager outer;

			public StudyFunction(ImageManager outer) {
				this.outer = outer;
			}

			public virtual object invoke(XPathContext context, java.util.List args, object node) {
				// Returns null for an unknown UID. The map reflects the tree only as of the last
				// outermost endUpdate.
				return outer.uid2study.get(args.get(0));
			}
		}
	}
}
