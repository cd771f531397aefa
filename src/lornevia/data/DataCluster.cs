namespace lornevia.data
{


using AttributeDefinition = lornevia.data.model.AttributeDefinition;
using Bulk = lornevia.data.model.Bulk;
using BulkAttribute = lornevia.data.model.BulkAttribute;
using Context = lornevia.data.model.Context;
using DataAttribute = lornevia.data.model.DataAttribute;
using DataEntity = lornevia.data.model.DataEntity;
using DataNode = lornevia.data.model.DataNode;
using DataNodeList = lornevia.data.model.DataNodeList;
using DataSet = lornevia.data.model.DataSet;
using DataSetDefinition = lornevia.data.model.DataSetDefinition;
using EntityDefinition = lornevia.data.model.EntityDefinition;
using EntityDefinitionImpl = lornevia.data.model.EntityDefinitionImpl;
using Infospace = lornevia.data.model.Infospace;
using ModalityDefinition = lornevia.data.model.ModalityDefinition;
using SequenceAttribute = lornevia.data.model.SequenceAttribute;
using StateTransition = lornevia.data.model.StateTransition;
using ContextBroker = lornevia.core.ContextBroker;
using XPathNavigator = lornevia.xml.xpath.XPathNavigator;
using Logger = lornevia.util.Logger;

/// <summary>
/// <para>Inheritors of the abstract class {@code DataCluster} represent objects that contain the
/// medical data related to a medical image. This class presents the API, which is used by all
/// clients for adding or updating data. For example, a parsing object may use methods of this
/// class to construct a hierarchy of medical data and all content of the related medical image
/// while traversing a DICOM binary stream or a medical image file header. The class also
/// presents the API for getting an information from the cluster.</para>
/// </summary>
[com.ms.vjsharp.cor.JavaInterfaces("2;lornevia/data/DataTransformer;lornevia/data/Clearable;")]
public class DataCluster : DataSource, lornevia.data.DataTransformer, lornevia.data.Clearable
{
	private readonly Infospace bb;
	private DataNode root;
	private DataNode element;
	private DataSet current;
	private ModalityDefinition modality;
	private java.util.Stack sequences;
	private bool notifyUpdates = true;
	private DataCluster.Validator validator;
	private lornevia.data.dicom.DcmSchema schema;
	private readonly DataSetDefinition seriesDef;
	private readonly DataSetDefinition imageDef;
	private readonly DataSetDefinition frameDef;
	private java.util.Map contentSopMap;
	private java.util.Map dicomSopMap;

	// counter of the merge operations in progress
	private int bc = 0;

	// hints used by mergeElements(DataNode tree, DataNode branch)
	private static java.lang.Boolean hintSearch = new java.lang.Boolean(true);
	private static java.lang.Boolean hintInsert = new java.lang.Boolean(true);

	/// <summary>
	/// <para>The default constructor: Create the instance of {@code DataCluster} by LorneVia
	/// Infospace object for root node with DataSetDefinition "dicom:Root" additional to
	/// parameter infospace and with attribute {@code "java:Transformer"} for root node, which
	/// give an access parameter and the object itself.
	/// </para>
	/// </summary>
	public DataCluster():this(lornevia.core.ContextBroker.infospace())
	{
	}

	/// <summary>
	/// <para>Constructs an instance of {@code DataCluster}.</para>
	/// </summary>
	/// <param name="schema"> The schema of new DataCluster's DICOM actual values
	/// </param>
	public DataCluster(lornevia.data.dicom.DcmSchema schema):this(lornevia.core.ContextBroker.infospace(), schema)
	{
	}

	/// <summary>
	/// <para>Constructs an instance of {@code DataCluster}.
	/// For infospace construction will be used the DefinitionService according to the
	/// description.</para>
	/// </summary>
	/// <param name="infospace"> LorneVia Infospace object to work with the definitions
	/// </param>
	public DataCluster(Infospace infospace):this(infospace, new lornevia.data.dicom.DcmSchema(infospace.getInfosetByPrefix("dicom")))
	{
	}

	/// <summary>
	/// <para>Constructs an instance of {@code DataCluster}.</para>
	/// <para>Create the instance of {@code DataCluster} by LorneVia Infospace object for root node
	/// with DataSetDefinition "dicom:Root" additional to parameter infospace and with attribute
	/// </para>
	/// <para>{@code "java:Transformer"} for root node, which give an access to
	/// {@code DataAttribute} class object and the object of {@code DataCluster} itself.</para>
	/// </summary>
	/// <param name="infospace">
	/// LorneVia Infospace object to work with the definitions
	/// </param>
	/// <param name="schema">
	/// The schema of new DataCluster's DICOM actual values
	/// </param>
	public DataCluster(Infospace infospace, lornevia.data.dicom.DcmSchema schema)
	{
		if (infospace == null)
		{
			infospace = lornevia.core.ContextBroker.infospace();
		}
		this.bb = infospace;
		root = (DataNode) infospace.createDataSet(lornevia.data.dicom.Dicom.Root);
		root.setAspect(root, 0x40075003, this);
		if (schema == null)
		{
			schema = new lornevia.data.dicom.DcmSchema(infospace.getInfosetByPrefix("dicom"));
		}
		this.schema = schema;
		frameDef = infospace.getDataSetDefinition(lornevia.data.dicom.Dicom.Frame);
		imageDef = infospace.getDataSetDefinition(lornevia.data.dicom.Dicom.Image);
		seriesDef = infospace.getDataSetDefinition(lornevia.data.dicom.Dicom.Series);
		contentSopMap = new java.util.HashMap();
		dicomSopMap = new java.util.HashMap();
	}


	/// <summary>
	/// <para>after adding data node the method {@code endUpdate} should be called</para>
	/// <para>after that cluster is in deferred mode</para>
	/// </summary>
	public override void beginUpdate()
	{
		if (!isDeferred())
		{
			sequences = new java.util.Stack();
		}
		base.beginUpdate();
	}

	public override void endUpdate()
	{
		reset();
		base.endUpdate();
	}

	private static bool allowsBackslash(AttributeDefinition dad)
	{
		lornevia.data.dicom.ValueRepresentation vr = dad.getValueRepresentation();
		return (vr == lornevia.data.dicom.ValueRepresentation.None) ? (dad.getMinOccurs() == 1) : vr.allowsBackslash();
	}

	private static bool couldBeBulk(AttributeDefinition dad)
	{
		lornevia.data.dicom.ValueRepresentation vr = dad.getValueRepresentation();
		return (vr == lornevia.data.dicom.ValueRepresentation.None) ? (dad.getTypeCode() == 1024) : vr.canBeBulk();
	}

	private static bool preserveSpaces(AttributeDefinition dad)
	{
		lornevia.data.dicom.ValueRepresentation vr = dad.getValueRepresentation();
		return (vr == lornevia.data.dicom.ValueRepresentation.None) ? (dad.getTypeCode() == 256) : vr.preservesSpaces();
	}

	private static bool preserveLeadingSpaces(AttributeDefinition dad)
	{
		lornevia.data.dicom.ValueRepresentation vr = dad.getValueRepresentation();
		return (vr == lornevia.data.dicom.ValueRepresentation.None) ? (dad.getTypeCode() == 256) : vr.preservesLeadingSpaces();
	}

	private static bool canHaveByteValue(AttributeDefinition dad)
	{
		lornevia.data.dicom.ValueRepresentation vr = dad.getValueRepresentation();
		return (vr == lornevia.data.dicom.ValueRepresentation.None) ? (dad.getTypeCode() == 1) : vr.canHaveByteValue();
	}

	public static void addValueToAttribute(DataAttribute attribute, object value)
	{
		AttributeDefinition dad = attribute.definition();
		if (value == null)
		{
			attribute.setDBNull(true);
		}
		else if (value.GetType().IsArray)
		{
			// Array values are cut to the definition's maximum occurrence count; extra elements
			// are silently ignored.
			int length = java.lang.Math.min(dad.getMaxOccurs(), (int)(((System.Array) value).LongLength));
			for (int i = 0; i < length; i++)
			{
				attribute.add(java.lang.reflect.Array.get(value, i));
			}
		}
		else if (value is string)
		{
			bool isTrimValue = !preserveSpaces(dad);
			// Attributes that allow backslashes keep the whole string as one value, so no
			// splitting happens for them; a number (IS, DS) is split into its values.
			if (allowsBackslash(dad) && !isNumberType(dad.getTypeCode()))
			{
				if (isTrimValue)
				{
					value = com.ms.vjsharp.lang.StringImpl.trim((string) value);
				}
				attribute.add(value);
			}
			else
			{
				string @string = (string) value;
				int count = dad.getMaxOccurs();
				int elementCount = 0;

				int index = 0;
				// Walks the backslash-separated values, taking at most getMaxOccurs() of them; the
				// loop ends when no further backslash is found (backslash becomes -1) or the limit
				// is reached. Example: "1\2\3" with a maximum of 2 adds 1 and 2 only.
				for (int backslash = 0; backslash >= 0 && elementCount < count; index = backslash + 1)
				{
					// find '\'
					object obj;
					backslash = com.ms.vjsharp.lang.StringImpl.indexOf(@string, '\\', index);
					if (backslash == -1)
					{
						obj = @string.Substring(index);
					}
					else
					{
						// A leading backslash on a numeric attribute is skipped without counting,
						// so "\5" yields the single value 5 rather than an empty first value.
						if (backslash == 0 && elementCount == 0 && isNumberType(dad.getTypeCode()))
						{
							// skip first '\' for unsigned ints and similar types
							index = backslash + 1;
							continue;
						}
						else
						{
							obj = @string.Substring(index, backslash - index);
						}

					}
					elementCount++;
					if (isTrimValue)
					{
						obj = com.ms.vjsharp.lang.StringImpl.trim((string) obj);
					}

					// An empty string in a numeric slot stops the whole parse: that value and all
					// later ones are dropped, so "1\\3" for an integer attribute adds only 1.
					bool emptyNumber = false;
					switch (dad.getTypeCode())
					{
						case 128:
							if (com.ms.vjsharp.lang.StringImpl.equals("", obj))
							{
								emptyNumber = true;
								break;
							}
							obj = new java.lang.Double((string) obj);
							break;

						case 64:
							if (com.ms.vjsharp.lang.StringImpl.equals("", obj))
							{
								emptyNumber = true;
								break;
							}
							obj = new java.lang.Float((string) obj);
							break;

						case 1:
						case 2:
						case 8:
						case 4:
						case 6:
							if (com.ms.vjsharp.lang.StringImpl.equals("", obj))
							{
								emptyNumber = true;
								break;
							}
							obj = new java.lang.Integer((string) obj);
							break;
						case 16:
							if (com.ms.vjsharp.lang.StringImpl.equals("", obj))
							{
								emptyNumber = true;
								break;
							}
							obj = new java.lang.Long((string) obj);
							break;
					}
					if (emptyNumber)
					{
						break;
					}

					attribute.add(obj);
				}
			}
		}
		else
		{
			attribute.add(value);
		}
	}

	public static DataAttribute createAttribute(AttributeDefinition definition, object value)
	{
		if (definition == null)
		{
			return null;
		}
		int tag = definition.getTag();
		int valtype = definition.getTypeCode();
		// Bulk-capable attributes take a Bulk object as a BulkAttribute; other values fall back to
		// a byte-typed (1) or type-2 attribute, depending on whether the definition can have byte
		// values.
		if (couldBeBulk(definition))
		{
			if (value == null)
			{
				return null;
			}
			else if (value.GetType().IsArray)
			{
				// An array value for tag 0x7FE00010 yields no attribute at all.
				if (tag == 0x7FE00010)
				{
					return null;
				}
			}
			else if (value is Bulk)
			{
				BulkAttribute bulkAttribute = new BulkAttribute(definition);
				bulkAttribute.add(value);
				return bulkAttribute;
			}
			else if (canHaveByteValue(definition))
			{
				valtype = 1;
			}
			else
			{
				valtype = 2;
			}
		}
		DataAttribute attribute = definition.getInfoset().createDataAttribute(definition, valtype);
		addValueToAttribute(attribute, value);
		return attribute;
	}

	public virtual void addAttribute(int tag, object value)
	{
		if (element == null)
		{
			throw new java.lang.IllegalStateException();
		}
		if (value == null)
		{
			return;
		}

		// Looking up the definition may also move current to the dataset the tag belongs to, so
		// current must not be used before this call.
		AttributeDefinition definition = getAttributeDefinition(tag);
		if (definition == null)
		{
			// Tag 0x7FE00010 with no definition of its own is redirected to 0x2001107D; any other
			// unknown tag is dropped without error.
			if (tag != 0x7FE00010)
			{
				return;
			}
			tag = 0x2001107D;
			definition = getAttributeDefinition(tag);
			if (definition == null)
			{
				return;
			}
		}

		if (tag == 0x2001107D)
		{
			Bulk[] bulks = null;
			if (value is Bulk)
			{
				bulks = new Bulk[]{(Bulk) value};
			}
			else if (value is Bulk[])
			{
				bulks = (Bulk[]) value;
			}
			else if (value is BulkAttribute)
			{
				BulkAttribute att = (BulkAttribute) value;
				bulks = new Bulk[att.size()];
				for (int i = 0; i < bulks.Length; i++)
				{
					bulks[i] = att.get(i);
				}
			}

			// process an array of bulk data
			if (bulks != null)
			{
				AttributeDefinition frameNumber = schema.getInfoset().getAttributeDefinition(0x2001107C);
				// The starting frame number is the count of siblings already under current's
				// parent, so frames added in later calls keep counting upward.
				short frame = (short) ((DataNode) current).getParent().children().size();

				for (int i = 0; i < bulks.Length; i++)
				{
					// Each dataset holds at most one 0x2001107D attribute, so every further bulk
					// gets a fresh dataset with the same definition under the same parent, and
					// current moves to it.
					if (current.contains(tag))
					{
						// allow only one such attribute per dataset
						DataNode ds = new DataNode(current.definition());
						ds.setParent(((DataNode) current).getParent());
						current = ds;
					}
					DataAttribute attr1 = createAttribute(definition, bulks[i]);
					if (attr1 == null)
					{
						// stop if the bulk data cannot be added
						break;
					}
					current.set(attr1);
					// The frame number is set only when absent and then incremented, so a dataset
					// that already carries 0x2001107C keeps it and does not use up a number.
					if (!current.contains(0x2001107C))
					{
						// force to set framenum only once if it is not set
						attr1 = createAttribute(frameNumber, new java.lang.Short(frame));
						current.set(attr1);
						frame++;
					}
				}
				return;
			}
		}

		DataAttribute attr = value is DataAttribute ? (DataAttribute) value : createAttribute(definition, value);
		if (attr != null)
		{
			current.set(attr);
		}
	}

	private AttributeDefinition getAttributeDefinition(int tag)
	{
		if (element == null)
		{
			throw new java.lang.IllegalStateException();
		}
		AttributeDefinition definition = schema.getInfoset().getAttributeDefinition(tag);
		AttributeDefinition result;
		// Inside a sequence, and for unknown tags, current is left alone; attributes then land in
		// the sequence item.
		if (definition == null || sequences.size() > 0)
		{
			result = definition;
		}
		else if (current != null && definition.hasAffinityMapping() && definition.getAffinity(modality, current.definition()) == 1)
		{
			result = definition;
		}
		else
		{
			DataNode node = schema.relate(modality, element, definition);
			if (node == null)
			{
				// When the schema finds no related node, a frame element sends the attribute to
				// its parent, so frame-level datasets only get what the schema places there.
				current = (element.definition() == frameDef) ? element.getParent() : element;
			}
			else
			{
				current = node;
			}
			result = definition;
		}
		return result;
	}

	private static bool isNumberType(int type)
	{
		bool result;
		switch (type)
		{
			case 64:
			case 128:
			case 2:
			case 4:
			case 8:
			case 16:
			case 1:
				result = true;
				break;
			default:
				result = false;
				break;
		}
		return result;
	}

	public virtual void reset()
	{
		element = null;
		current = null;
		sequences = null;
		modality = null;
	}

	/// <summary>
	/// <para>This method checks the counter {@code bc} that indicates whether this cluster is in the
	/// process of merging data.</para>
	/// </summary>
	/// <returns>
	/// {@code true} if this cluster is in the process of merging data
	/// </returns>
	[com.ms.vjsharp.cor.JavaFlags(0x00000004)]
	public virtual bool merging()
	{
		return bc != 0;
	}

	/// <summary>
	/// Folds the finished element into the tree. If its SOP instance is already indexed, missing
	/// attributes are copied up the ancestor chain and children are merged or attached one by one;
	/// otherwise the whole chain goes through mergeElements from the root.
	/// </summary>
	private void merge()
	{
		// bc counts nested merges so merging() reports true while this or mergeElements runs; the
		// finally block keeps the count balanced when an exception is thrown.
		bc++;
		try
		{
			bool frIsActive = element.definition() == frameDef;
			DataNode instance = frIsActive ? element.getParent() : element;

			DataNode ptr = sopInstance(new SopReference(instance));
			if (instance != null && ptr != null)
			{
				DataNode test = instance;
				DataNode data = ptr;
				while (data != null && test != null)
				{
					bool modifiedFlag = false;
					
					data.beginUpdate();
					java.util.Iterator it = test.iterator();
					while (it.hasNext())
					{
						DataAttribute attr = (DataAttribute) it.next();
						// Attributes already present in the tree win; incoming values only fill in
						// tags that are missing.
						if (data.contains(attr.tag()))
						{
							continue;
						}
						data.set(attr);
						modifiedFlag = true;
					}
					// Only the indexed instance itself (ptr) is reported as modified, and not when
					// a frame was merged.
					if (notifyUpdates && modifiedFlag && !frIsActive)
					{
						if (data == ptr)
						{
							recordChange(StateTransition.Modified, data);
						}
					}
					// The source node is emptied after copying so the same attributes are not
					// merged again.
					test.clear();
					test = test.getParent();
					data.endUpdate();
					data = data.getParent();
				}

				// Iterates over a copy of the children because setParent on a new child changes
				// instance.children() during the loop.
				foreach (DataNode node in instance.children().toArray(new DataNode[instance.children().size()]))
				{
					test = node;
					if (test.size() == 0)
					{
						continue;
					}
					data = sopInstance(new SopReference(test));
					if (data == null)
					{
						// A child that is not yet indexed is moved under the existing instance,
						// indexed, and reported as added.
						test.setParent(ptr);
						addSopReference(test);
						recordChange(StateTransition.Added, test);
						onInstanceAdded(test);
					}
					else
					{
						bool modifiedFlag = false;
						data.beginUpdate();
						java.util.Iterator it = test.iterator();
						while (it.hasNext())
						{
							DataAttribute attr = (DataAttribute) it.next();
							if (data.contains(attr.tag()))
							{
								continue;
							}
							data.set(attr);
							modifiedFlag = true;
						}
						data.endUpdate();
						if (notifyUpdates)
						{
							if (modifiedFlag)
							{
								recordChange(StateTransition.Modified, data);
							}
						}
					}
				}
			}
			else
			{
				while (element.getParent() != null)
				{
					element = element.getParent();
				}
				mergeElements(root, element);
			}
		}
		finally
		{
			bc--;
		}
	}

	/// <summary>
	/// <para>Do additional work for new instance.
	/// This function should be overridden in inheritors to update any additional resources.</para>
	/// <para>The {@code DataCluster} class does not do anything.</para>
	/// </summary>
	/// <param name="node"> node that was added to cluster
	/// </param>
	[com.ms.vjsharp.cor.JavaFlags(0x00000004)]
	public virtual void onInstanceAdded(DataNode node)
	{
	}

	/// <summary>
	/// <para>Do additional work for a removed instance.
	/// This function should be overridden in inheritors to release any additional resources.</para>
	/// <para>The {@code DataCluster} class does not do anything.</para>
	/// </summary>
	/// <param name="node">
	/// node that had been removed from cluster
	/// </param>
	[com.ms.vjsharp.cor.JavaFlags(0x00000004)]
	public virtual void onInstanceRemoved(DataNode node)
	{
	}

	/// <summary>
	/// <para>This method is used in {@code adoptDataNode(DataNode node)} and {@code merge()}.</para>
	/// <para>It merges the nodes of the branch into the matching nodes of the tree and inserts
	/// the rest of the branch.</para>
	/// </summary>
	private DataNode mergeElements(DataNode tree, DataNode branch)
	{
		bc++;
		try
		{
			DataNode node = null;
			DataNode prew = null;
			DataNode data = null;
			if (branch == null || branch.size() == 0)
			{
				return null;
			}

			DataNode merged=null;
			DataNode sopInstanceRoot = branch;
			// Follows the first-child chain down to the lowest populated node to find the SOP
			// instance the branch describes. An empty child ends the walk and the empty children
			// are discarded.
			while (! sopInstanceRoot.children().isEmpty())
			{
				DataNode tmp = (DataNode)sopInstanceRoot.children().get(0);
				if(tmp==null || tmp.size()==0)
				{
					sopInstanceRoot.children().clear();
					break;
				}
				sopInstanceRoot = tmp;
			}
			SopReference dsref = new SopReference(sopInstanceRoot);
			DataNode parent=sopInstance(dsref);
			if(parent==null)
			{
				// Falls back to the frame-0 entry, so a frame of an instance that is already
				// indexed still finds its image.
				parent=sopInstance(new SopReference(dsref.sopInstance,0));
			}
			// One hint for each tree level, from the top down. hintSearch means match by primary
			// keys, hintInsert means attach there, and a node means merge into it directly. The
			// last two levels default to insert.
			object[] hints = new object[] {hintSearch, hintSearch, hintSearch, hintInsert, hintInsert};
			int hintPointer = hints.Length;
			if(parent != null)
			{
				// A parent under a series is an image, four levels deep, so filling starts one
				// slot earlier; otherwise the parent must be a frame, using all five slots. The
				// filling loop replaces the hints with the known ancestors, top level first.
				if(parent.getParent().definition()==seriesDef)
				{
					hintPointer--;
				}
				else if(parent.definition()!= frameDef)
				{
					throw new java.lang.IllegalStateException("Cluster schema rules are violated.");
				}
				while(hintPointer > 0)
				{
					hints[--hintPointer] = parent;
					parent = parent.getParent();
				}
			}
			else
			{
				// No known instance: start with the first hint and search every level by keys.
				hintPointer=0;
			}

			if (tree.children().size() == 0)
			{
				branch.setParent(tree);
				prew = branch;
			}
			else
			{
				while (tree != null && branch != null)
				{
					int[] keys = schema.getKeys(branch.definition());
					if (keys == null || keys.Length == 0)
					{
						logger().error("Invalid dictionary; no primary key found for " + branch.name());
						return null;
					}
					object contextData = hints[hintPointer++];
					if (contextData == hintSearch)
					{
						contextData = hintInsert;
						for (int i = 0; i < tree.children().size(); ++i)
						{
							node = (DataNode) tree.children().get(i);
							if (branch.definition() != node.definition())
							{
								continue;
							}
							bool coincide = true;
							for (int j = 0; j < keys.Length; ++j)
							{
								DataAttribute attr1 = branch.get(keys[j]);
								DataAttribute attr2 = node.get(keys[j]);
								// A key missing on both sides counts as a match; missing on one
								// side only means no match.
								if (attr1 == null && attr2 == null)
								{
									continue;
								}
								if (attr1 == null || attr1.compareTo(attr2) != 0)
								{
									coincide = false;
									break;
								}
							}
							if (coincide)
							{
								contextData = node;
								break;
							}
						}
					}
					if (contextData == hintInsert)
					{
						// No matching node at this level: the remaining branch is attached here
						// whole, and indexing happens below.
						branch.setParent(tree);
						prew = branch;
						break;
					}
					data = (DataNode) contextData;
					data.beginUpdate();
					java.util.Iterator it = branch.iterator();
					while (it.hasNext())
					{
						DataAttribute attr = (DataAttribute) it.next();
						if (data.contains(attr.tag()))
						{
							continue;
						}
						data.set(attr);
						merged = data;
					}
					branch.clear();
					data.endUpdate();
					tree = data;
					// Moves one level down the branch and detaches the next node so it can later
					// be attached to the matching tree node.
					branch = branch.children().size() <= 0 ? null : (DataNode) branch.children().get(0);
					if (branch != null)
					{
						branch.setParent(null);
					}
				}
			}
			if (prew != null)
			{
				// reduce data branch to the highest non single element
				// to allow batches with multiple images
				while (prew.children().size() == 1)
				{
					prew = (DataNode) prew.children().get(0);
				}
				if(prew.children().size()>0)
				{
					bool mflag=false;
					for(int i=0;i<prew.children().size();i++)
					{
						DataNode n=(DataNode)prew.children().get(i);
						if(addSopReference(n))
						{
							recordChange(StateTransition.Added,n);
							onInstanceAdded(n);
						}
						else if(notifyUpdates && !mflag)
						{
							// An already indexed sibling yields at most one generic Modified event
							// per call.
							recordChange(StateTransition.Modified,null);
							mflag=true;
						}
					}
				}
				else
				{
					if(addSopReference(prew))
					{
						recordChange(StateTransition.Added,prew);
						onInstanceAdded(prew);
					}
					else if(notifyUpdates)
					{
						recordChange(StateTransition.Modified,null);
					}
				}
				return prew;
			}
			if (merged != null && notifyUpdates)
			{
				// Attributes merged into existing nodes only: report the node if it is a SOP
				// instance, otherwise a generic change.
				recordChange(StateTransition.Modified, (isSopInstance(merged)) ? merged : null);
			}
			return data;
		}
		finally
		{
			bc--;
		}
	}

	[com.ms.vjsharp.cor.JavaFlags(0x00000004)]
	public virtual bool performValidation(DataNode node)
	{
		return validator == null ? true : validator.validate(node);
	}

	/// <summary>
	/// <para>Starts a data set of the given type ("SOP class UID\modality"): a new chain of nodes
	/// from the IOD's terminal data set up to the level below the root, which endDataset merges
	/// into the cluster.</para>
	/// </summary>
	public virtual void beginDataset(string type)
	{
		if (element != null)
		{
			throw new java.lang.IllegalStateException();
		}
		sequences = new java.util.Stack();
		modality = schema.getModalityDefintion(type == null ? "" : type);
		DataNode child = null;
		for (DataSetDefinition def = modality.getTerminal(); def != null && string.CompareOrdinal(def.getName(), "Root") != 0; def = def.getParent())
		{
			DataNode node = new DataNode(def);
			if (child == null)
			{
				element = node;
			}
			else
			{
				child.setParent(node);
			}
			child = node;
		}
		current = element;
	}

	public virtual void endDataset()
	{
		// A dataset may only end at top level with an element open; an open sequence is an error.
		if (element == null || sequences.size() != 0)
		{
			throw new java.lang.IllegalStateException();
		}
		// Starts at the topmost ancestor and walks the first-child chain, keeping the deepest node
		// that carries all its primary keys. Nodes below it are cleared next.
		while (element.getParent() != null)
		{
			element = element.getParent();
		}
		{
			DataNode node = element;
			while (true)
			{
				int[] keys = schema.getKeys(node.definition());
				bool match = true;
				for (int i = 0; i < keys.Length && match != false; ++i)
				{
					match = node.contains(keys[i]);
				}
				if (match)
				{
					element = node;
				}

				if (node.children().size() == 0)
				{
					break;
				}
				node = (DataNode) node.children().get(0);
			}
		}

		element.children().clear();
		// Only frame 1, or a dataset without a frame number, is validated; later frames of the
		// same instance skip the validator. A rejected dataset is discarded by reset without
		// merging.
		if (validator != null && (!element.contains(0x2001107C) || string.CompareOrdinal(element.get(0x2001107C).getAt(0).ToString(), "1") == 0) && !performValidation(element))
		{
			reset();
		}
		else
		{
			merge();
			reset();
			raise();
		}
	}

	[com.ms.vjsharp.cor.JavaFlags(0x00000004)]
	public virtual DataNode shallowCopy(DataNode source)
	{
		// Copies attributes only; the new node has no parent and no children.
		DataNode target = new DataNode(source.definition());
		for (int i = 0; i < source.size(); ++i)
		{
			target.set(source.getAt(i));
		}
		return target;
	}

	public virtual DataNode adoptDataNode(DataNode node)
	{
		// Adopting is not allowed while a parser dataset is open, since beginUpdate and endUpdate
		// would reset its state.
		if (element != null)
		{
			throw new java.lang.IllegalStateException();
		}
		if (node == null)
		{
			throw new java.lang.NullPointerException();
		}
		beginUpdate();
		try
		{
			DataNode result = null;
			// A leaf is copied together with its ancestors up to, but not including, its Root, so
			// the source tree is left untouched and merged as one chain.
			if (node.children().size() == 0)
			{
				if (string.CompareOrdinal(node.localName(), "Root") == 0)
				{
					return null;
				}
				if (validator != null && node.contains(0x00080018) && !performValidation(node))
				{
					return null;
				}
				// make shallow copy of chain and adopt immediate hierarchy
				DataNode target = shallowCopy(node);
				while (true)
				{
					node = node.getParent();
					if (node == null)
					{
						throw new java.lang.IllegalStateException("No 'Root' node found.");
					}
					if (string.CompareOrdinal(node.localName(), "Root") == 0)
					{
						break;
						// do not copy or change attributes of the top level node
					}
					target.setParent(shallowCopy(node));
					target = target.getParent();
				}
				result = mergeElements(root, target);
			}
			else
			{
				if (validator != null && node.contains(0x00080018) && !performValidation(node))
				{
					return null;
				}
				// Adopts every child and returns the last result, raised to its parent when that
				// parent has the same definition as this node.
				for (int i = 0; i < node.children().size(); ++i)
				{
					result = adoptDataNode((DataNode) node.children().get(i));
				}
				if (result != null && result.getParent().definition() == node.definition())
				{
					result = result.getParent();
				}
			}
			return result;
		}
		finally
		{
			endUpdate();
		}
	}

	// Adds a node under a parent node that is a member of this cluster
	public virtual bool add(DataNode newNode, DataNode parentNode)
	{
		// identify the parent cluster member
		DataNode n = parentNode;
		// The parent must reach this cluster's root through getParent; a node of another tree is
		// rejected.
		while (n != null && n != root)
		{
			n = n.getParent();
		}

		if (n == null)
		{
			throw new java.lang.IllegalArgumentException("parent node is not cluster member");
		}
		
		DataSetDefinition newDef = newNode.definition();

		// Only base definitions are accepted, and the new node's defined parent must have the same
		// origin as parentNode's definition.
		if (newDef != newDef.getOrigin())
		{
			throw new java.lang.IllegalArgumentException(newDef.getName() + " is not a base definition");
		}

		if (newDef.getParent().getOrigin() != parentNode.definition().getOrigin())
		{
			throw new java.lang.IllegalArgumentException(newDef.getName() + " can't be adopted by " + parentNode.definition().getName());
		}

		int keyTag = schema.getPrimaryKey(newDef);
		if (!newNode.contains(keyTag))
		{
			throw new java.lang.IllegalArgumentException("the node to be added does not have 'dicom:" + bb.getAttributeDefinition(keyTag).getName() + " attribute");
		}

		SopReference siref;
		if (newNode.definition() == frameDef)
		{
			// Frames are identified by the parent's instance UID and their frame number. Children
			// of a series use their own UID with frame 0. Anything else gets the invalid reference
			// and is matched by primary keys among its siblings.
			siref = new SopReference(parentNode.getStringAt(0x00080018, 0, ""), newNode.getIntAt(0x2001107C, 0, -1));
		}
		else if (parentNode.definition() == seriesDef)
		{
			siref = new SopReference(newNode.getStringAt(0x00080018, 0, ""), 0);
		}
		else
		{
		    siref = SopReference.InvalidSopReference;
		}

		if (!siref.isValid())
		{
			int[] listOfKeys = schema.getKeys(newDef);

			// search data node with similar key set
			for (int i = 0; i < parentNode.children().size(); ++i)
			{
				n = (DataNode) parentNode.children().get(i);

				int j = 0;
				for (; j < listOfKeys.Length; ++j)
				{
					DataAttribute attr = newNode.get(listOfKeys[j]);
					if (attr == null)
					{
						if (n.contains(listOfKeys[j]))
						{
							break;
						}
					}
					else
					{
						if (!attr.Equals(n.get(listOfKeys[j])))
						{
							break;
						}
					}
				}

				// Every key matched an existing sibling, so the node counts as a duplicate and is
				// not added.
				if (j == listOfKeys.Length)
				{
					return false;
				}
			}
		}
		else
		{
			if ((n = sopInstance(siref)) != null)
			{
				return false;
			}
		}

		parentNode.children().add(newNode);
		invokeNode(newNode);
		raise();
		return true;
	}

	/// <summary>
	/// Indexes and announces only the leaves of the added subtree; inner nodes are never entered
	/// into the SOP tables.
	/// </summary>
	private void invokeNode(DataNode node)
	{
		java.util.List children = node.children();
		if (children.size() > 0)
		{
			java.util.Iterator it = children.iterator();
			while (it.hasNext())
			{
				invokeNode((DataNode) it.next());
			}
		}
		else if (addSopReference(node))
		{
			recordChange(StateTransition.Added, node);
			onInstanceAdded(node);
		}
	}

	public virtual bool remove(DataNode node)
	{
		DataNode root = null;
		root = node;
		while (root != null && root != this.root)
		{
			root = root.getParent();
		}
		if (root == null)
		{
			return false;
		}
		beginUpdate();
		// Removing the root clears the cluster instead of detaching it.
		if (node != this.root)
		{
			devokeNode(node);
		}
		else
		{
			clear();
		}
		endUpdate();
		return true;
	}

	public virtual bool removeChildren(DataNode parent)
	{
		DataNode n = parent;
		while (n != null && n != root)
		{
			n = n.getParent();
		}
		if (n == null)
		{
			return false;
		}
		java.util.List children = parent.children();
		beginUpdate();
		bool flag = false;
		// devokeNode detaches the head child and so shortens the list; null entries are removed by
		// hand to keep the loop finite.
		while (children.size() > 0)
		{
			DataNode node = (DataNode) children.get(0);
			if (node == null)
			{
				children.remove(0);
				continue;
			}
			devokeNode(node);
			flag = true; // the children list has been changed
		}
		endUpdate();
		return flag;
	}

	private void devokeNode(DataNode node)
	{
		if (node == null)
		{
			return;
		}
		// Works on a copy of the children because detaching them changes node.children().
		java.util.List children = new java.util.ArrayList(node.children());
		for (int i = 0; i < children.size(); ++i)
		{
			devokeNode((DataNode) children.get(i));
		}
		SopReference siref = new SopReference(node);
		if (siref.isValid())
		{
			dicomSopMap.remove(siref);
			// Removed is reported only for nodes that were in the content table; entries only in
			// the DICOM table disappear silently.
			if (contentSopMap.remove(new SopReference(node)) != null)
			{
				recordChange(StateTransition.Removed, node);
				onInstanceRemoved(node);
			}
		}
		node.setParent(null);
		raise();
	}

	public virtual bool beginSequence(int tag)
	{
		AttributeDefinition definition = getAttributeDefinition(tag);
		if (definition == null)
		{
			return false;
		}
		SequenceAttribute attribute = (SequenceAttribute) current.get(tag);
		if (attribute == null)
		{
			attribute = (SequenceAttribute)definition.getInfoset().createDataAttribute(definition, 0);
			current.set(attribute);
			attribute = (SequenceAttribute) current.get(tag);
		}
		// The enclosing dataset is pushed and each call adds a new item to the sequence. The first
		// nested definition is used, or "Code" when none is declared.
		sequences.push(current);
		DataSetDefinition applicable;
		if (definition.getNestedDataSetDefinitions().Length > 0)
		{
			applicable = definition.getNestedDataSetDefinitions()[0];
		}
		else
		{
			applicable = definition.getInfoset().getDataSetDefinition("Code");
		}
		current = new DataSet(applicable);
		attribute.add(current);
		return true;
	}

	public virtual void endSequence()
	{
		if (sequences.size() == 0)
		{
			throw new java.lang.IllegalStateException();
		}
		current = (DataSet) sequences.pop();
	}

	public virtual DataNode getRoot()
	{
		return root;
	}

	public DataNode Root
	{
		get
		{
			return root;
		}
	}

	public virtual lornevia.data.dicom.DcmSchema getSchema()
	{
		return schema;
	}

	public lornevia.data.dicom.DcmSchema Schema
	{
		get
		{
			return schema;
		}
	}

	public virtual void clear()
	{
		if (root.children().size() == 0)
		{
			return;
		}
		getRoot().children().clear();
		contentSopMap.clear();
		dicomSopMap.clear();
		raiseChangeEvent();
	}

	public virtual void raiseChangeEvent()
	{
		clearChanges();
		recordChange(StateTransition.Reset, null);
		raise();
	}

	public virtual void setValidator(Validator value)
	{
		validator = value;
	}

	public virtual Validator getValidator()
	{
		return validator;
	}

	public virtual void setNotifyUpdates(bool set)
	{
		notifyUpdates = set;
	}

	public virtual bool getNotifyUpdates()
	{
		return notifyUpdates;
	}

	public override Infospace infospace()
	{
		return bb;
	}

	[com.ms.vjsharp.cor.JavaThrownExceptions("1;lornevia/xml/xpath/XPathException;")]
	public virtual java.util.List select(string xpath)
	{
		return getRoot().navigator().select(xpath);
	}

	public virtual java.util.List select(DataSetDefinition[] identities)
	{
		java.util.ArrayList bag = new java.util.ArrayList();
		collectDataNodes(getRoot(), identities, bag);
		return bag;
	}

	[com.ms.vjsharp.cor.JavaFlags(0x00000004)]
	public virtual void collectDataNodes(DataNode parent, DataSetDefinition[] identities, java.util.ArrayList bag)
	{
		for (int i = 0; i < parent.children().size(); ++i)
		{
			DataNode node = (DataNode) parent.children().get(i);
			if (node == null)
			{
				continue;
			}
			if (identities != null)
			{
				for (int j = 0; j < identities.Length; ++j)
				{
					if (node.definition().isDerivedFrom(identities[j]))
					{
						bag.add(node);
						break;
					}
				}
			}
			else
			{
				bag.add(node);
			}
			if (node.children().size() != 0)
			{
				collectDataNodes(node, identities, bag);
			}
		}
	}

	public override java.util.Collection content()
	{
		return java.util.Collections.unmodifiableCollection(contentSopMap.values());
	}

	public java.util.Collection Content
	{
		get
		{
			return content();
		}
	}

	public override java.util.Collection dicomContent()
	{
		return java.util.Collections.unmodifiableCollection(dicomSopMap.values());
	}

	public java.util.Collection DicomContent
	{
		get
		{
			return dicomContent();
		}
	}

	public override DataNode sopInstance(string instanceUid, int frame)
	{
		return sopInstance(new SopReference(instanceUid, frame));
	}

	public override DataNode sopInstance(SopReference sopref)
	{
		// A frame of 0 or less looks in the DICOM table, keyed by instance UID. Positive frames
		// look in the content table.
		return (DataNode) (sopref.frame <= 0 ? dicomSopMap.get(sopref) : contentSopMap.get(sopref));
	}

	/// <summary>
	/// <para>Rebuilds the SOP instance tables from the nodes of the cluster.</para>
	/// </summary>
	public virtual void reconfigure()
	{
		contentSopMap.clear();
		dicomSopMap.clear();
		catalogue(getRoot());
		raiseChangeEvent();
	}

	[com.ms.vjsharp.cor.JavaFlags(0x00000004)]
	public virtual void catalogue(DataNode node)
	{
		if (node.children().isEmpty())
		{
			addSopReference(node);
		}
		else
		{
			for (int i = 0; i < node.children().size();++i)
			{
				DataNode child = (DataNode) node.children().get(i);
				catalogue(child);
			}
		}
	}

	private bool isSopInstance(DataNode node)
	{
		if (node == null)
		{
			return false;
		}
		if (node.definition() == frameDef)
		{
			// A frame counts only with a positive frame number and a parent that has an SOP
			// instance UID (0x00080018).
			if (node.getIntAt(0x2001107C, 0, -1) <= 0)
			{
				return false;
			}
			node = node.getParent();
			return node != null && (node.getStringAt(0x00080018, 0, null) != null);
		}
		return node.getStringAt(0x00080018, 0, null) != null;
	}

	/// <summary>
	/// Turn a given node into an entry in our SOP tables provided that it
	/// qualifies as an active sop instance.
	/// 
	/// @param node
	/// @return false - if node is not a sop instance or
	/// if content index already contains corresponding instance
	/// </summary>
	[com.ms.vjsharp.cor.JavaFlags(0x00000014)]
	public bool addSopReference(DataNode node)
	{
		int frame = 0;
		DataNode placeholder = node;
		if (node.definition() == frameDef)
		{
			// For frames the key is the parent's UID plus the frame number, and the parent is what
			// the DICOM table stores.
			frame = node.getIntAt(0x2001107C, 0);
			placeholder = node.getParent();
		}
		string sopinst = placeholder.getStringAt(0x00080018, 0, null);
		if (sopinst == null)
		{
			return false;
		}
		SopReference siref = new SopReference(sopinst, frame);
		if (!siref.isValid())
		{
			return false;
		}
		// An existing content entry makes this a duplicate; nothing in either table changes.
		if (contentSopMap.containsKey(siref))
		{
			return false;
		}
		else if (placeholder.definition() == imageDef)
		{
			contentSopMap.put(siref, node);
			if (frame > 0)
			{
				siref = new SopReference(siref.sopInstance, 0);
				DataNode node1 = (DataNode) contentSopMap.remove(siref);
				if (node1 != null)
				{
					recordChange(StateTransition.Removed, node1);
				}
			}
		}
		// siref has frame 0 here even for frames, so the DICOM table always keys by instance UID
		// and maps to the image.
		dicomSopMap.put(siref, placeholder);
		return true;
	}

	public virtual DataView createDataView()
	{
		DataScope scope = new DataScope();
		scope.port("#DataSourcePort").connect(this);
		return new DataViewActor(scope);
	}

	private Logger logger()
	{
		return Logger.getLogger("lornevia.data");
	}

	[com.ms.vjsharp.cor.JavaInterface]
	[com.ms.vjsharp.cor.JavaFlags(1545)]
	public interface Validator
	{
		bool validate(DataNode data);
	}
}
}
