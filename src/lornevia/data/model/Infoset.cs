namespace lornevia.data.model
{
	
	using Mandatoriness = lornevia.data.dicom.Mandatoriness;
	using ModuleRank = lornevia.data.dicom.ModuleRank;
	using ValueRepresentation = lornevia.data.dicom.ValueRepresentation;
	using EditorBrowsable = System.ComponentModel.EditorBrowsableAttribute;
	using EditorBrowsableState = System.ComponentModel.EditorBrowsableState;
	using IndexerName = System.Runtime.CompilerServices.IndexerNameAttribute;
	using EventListener = java.util.EventListener;
	using Map = java.util.Map;
	using NoSuchElementException = java.util.NoSuchElementException;
	using ConcurrentHashMap = java.util.concurrent.ConcurrentHashMap;
	using EventMulticaster = lornevia.util.EventMulticaster;
	using Logger = lornevia.util.Logger;

	/// <summary>A pre-configured dictionary of standard attributes. In contrast with
	/// what the name implies, it does not represent ergonomic things we usually deal
	/// with (like 'Patient ID'). Rather, there is a set of dataset and attribute
	/// definitiondefined in the database schema, and it is this set which we call the
	/// default infoset. 
	/// NB: instead of this[String (1)] and this[int (2)], use <c>AttributeDefinitions[]</c>.
	/// In the Java, the call (1) is written as <c>DDM.getAttributeDefinition(String)</c>;
	/// call (2) is <c>DDM.getAttributeDefinition(int)</c>.
	/// </summary>
	public class Infoset
	{
		/// <summary>This is the URI of the standard XML schema specification, and represents
		/// the semantics of a namespace URI as per the XML schema standard. In other
		/// words, it is an indicator that it is the default XML namespace that governs
		/// the document, with no prefixed URIs. 
		/// </summary>
		public const string StandardXmlURI = "http://www.w3.org/XML/1998/namespace";
		
		/// <summary>This is a XML namespace Uri for data model documents that use this style
		/// of dictionary. 
		/// </summary>
		public const string DataModelURI = "http://www.talvetro.com/lornevia/2003/datamodel";
		public const string Dicom = "dicom";
		public const string Config = "config";
		public const string AnonymousURI = "@@@anonymous@@@";
		
		private Infospace infospace;
		// Namespace
		private string nameSpace;
		/// <summary>XML name table attached to this dictionary. It is used to precisely identify
		/// elements, attributes and other XML constructs. This must not be null:
		/// if no name table is supplied for construction, a semi-private internal
		/// name table is created. </summary>
		/// <version>0.1 30/09/2001</version>
		private lornevia.xml.XmlNameTable nameTable;
		// Sets of elements
		private string baseUri;
		private Map attributes, attributesByName, datasets, modules, modalities;
		private java.util.Set _references;
		private Map _schemas;
		// Flags
		private bool transientsAllowed = true;
		public /*friend*/ bool configured;
		private readonly object @lock = new object();
		private EventMulticaster multicaster;
		// Shortcuts to lazy accessors
		private AttributeDefinitionAccessor _attrs; // here we store all single-instance accessor
		private DataSetDefinitionAccessor _dsdefn;
		private ModuleDefinitionAccessor _mdefn;
		private ModalityDefinitionAccessor _modefn;
		private SchemaDefinitionAccessor _scmdefn;
		private static int rtcount = 0;

		/// <summary>Create a new instance of the dictionary. First, infospace instance is used to
		/// get a name-table that we will use. The other application makes sure that
		/// default dictionary and its namespace are there, and releases it after parsing
		/// with resetUsage();  </summary>
		/// <param name="infospace">infospace instance to use.
		/// </param>
		/// <param name="namespace">namspace for the set - usually a dmusr
		///  </param>
		public Infoset(Infospace infospace, string @namespace)
		{
			if (infospace == null)
				throw new java.lang.IllegalArgumentException();
			this.infospace = infospace;
			if (@namespace == null)
				@namespace = "";
			attributes = new ConcurrentHashMap();
			attributesByName = new ConcurrentHashMap();
			datasets = new ConcurrentHashMap();
			modules = new ConcurrentHashMap();
			// Initialize name table and namespace
			nameTable = this.infospace.getNameTable();
			// The empty string is interned first, so a null namespace, mapped to "" above, gets
			// the same interned instance.
			nameTable.add("");
			this.nameSpace = nameTable.add(@namespace);
			this.baseUri = nameTable.add(DataModelURI);
			// Add well-known datasets internally
			BasicDataSetDefinition nullDS = new BasicDataSetDefinition(this, "Root");
			nullDS.setParent(new BasicDataSetDefinition(this, "Null"));
			add((ExtendedDataSetDefinition) nullDS.getParent());
			add(nullDS);
			add(new BasicDataSetDefinition(this, "Any"));
			// Setting the flag here leaves a new dictionary unconfigured until reconfigure runs.
			configured = false;
		}

		/// <summary>An infoset of the context's infospace (ContextBroker) whose namespace is the given
		/// prefix; its names are given by bindData.</summary>
		public Infoset(string prefix) : this(lornevia.core.ContextBroker.infospace(), prefix)
		{
		}

		/// <summary>Binds a key to a local name in this infoset: the attribute that the infospace
		/// defines under that tag is found here by the name too. A tag that the infospace does not
		/// define stays unbound.</summary>
		public virtual void bindData(int tag, string name)
		{
			AttributeDefinition dad = infospace.getAttributeDefinition(tag);
			if (dad != null)
				attributesByName.put(nameTable.add(name), dad);
		}

		/* ------ Tag creator & group predefinition mapping "dictionary" ------ */
		/* Return private tag dictionary for the infospace that owns this infoset.
		* Technical users may need it, beware of their irresponsibility. */
		public PrivateGroupManager getPrivateGroupDictionary()
		{
			return infospace.getPrivateGroupDictionary();
		}

		/* Obtain a PrivateGroupDefinition that is essentially a mapping
		* of private tag group 'origTag' to the actual one we have found for our private
		* tag specification. Often used by InputXML when retrieving external streams,
		* because we must take care of conflicts. 
		* If 'noMapping' is true, we will not map conflicting PGDs, so, creatorName and
		* origTag must match exactly or we return null. 
		* 'dicom' parameter tells PGManager whether it should use Dicom mask for tag group
		* 2 digit extraction. */
		public virtual PrivateGroupDefinition getPrivateGroupDefinition(int origTag, string creatorName, bool noMapping, bool dicom)
		{
			PrivateGroupManager manager = infospace.getPrivateGroupDictionary();
			return manager.getDefinition(this, origTag, creatorName, noMapping, dicom);
		}
		public virtual PrivateGroupDefinition getPrivateGroupDefinition(int origTag, string creatorName)
		{
			return this.getPrivateGroupDefinition(origTag, creatorName, false, true);
		}

		//////////////////////////////////////////////////////////
		//// Dictionary object management ////////////////////////
		//////////////////////////////////////////////////////////
		
		/// <summary>Validate attribute definition </summary>
		public virtual bool validate(AttributeDefinition dad)
		{
			bool r;
			// With transients forbidden, any attribute carrying a transient tag is rejected before
			// its own validation runs.
			if ((!transientsAllowed) && dad.hasTransientTag())
				r = false;
			else
				r = dad.validate();
			return r;
		}

		/// <summary>Add an attribute definition into the dictionary. Attributes are qualified at
		/// most by unique pairs of (tag, creator) in private tags, therefore public tags
		/// become most significant selector, and private tags become less. Normally this
		/// method is used internally by InputXML or other supplier when parsing external
		/// attributes. </summary>
		public virtual bool add(AttributeDefinition dad)
		{
			lock (@lock)
			{
				if (dad == null)
					throw new java.lang.IllegalArgumentException();
				// A refused attribute returns false and is logged rather than throwing; only a
				// null argument throws.
				if (!this.validate(dad))
				{
					java.lang.StringBuffer b = new java.lang.StringBuffer();
					b.append('[');
					b.append(nameSpace);
					b.append("].");
					b.append(dad.getName());
					b.append(" - attribute is invalid.");
					Logger logger = Logger.getLogger("lornevia.data.model");
					logger.error(b);
					return false;
				}
				// The dictionary is marked unconfigured even if the name check below rejects the
				// attribute, so a failed add still forces the next reconfigure to rebuild.
				configured = false;
				// Check if such name already exists
				if (attributesByName.containsKey(dad.getName()))
				{
					java.lang.StringBuffer b = new java.lang.StringBuffer();
					b.append('[');
					b.append(nameSpace);
					b.append("].");
					b.append(dad.getName());
					b.append(" - attribute name is already defined.");
					Logger logger = Logger.getLogger("lornevia.data.model");
					logger.error(b);
					return false;
				}
				// The name goes into the name map before the private-group check; an attribute
				// refused for a conflicting creator and group is removed from it again.
				attributesByName.put(nameTable.add(dad.getName()), dad);
				// For some groups definition may not be known
				if (dad.isPrivate() && !dad.hasTransientTag())
				{
					if (dad.getPrivateGroupDefinition() == null)
						infospace.getPrivateGroupDictionary().updateGroupDefinition(dad, false, true);
					// An unknown value representation on a private attribute is stored as OB, so
					// later code sees a byte-typed representation instead of UN.
					if (dad.getValueRepresentation() == ValueRepresentation.UN)
						dad.setValueRepresentation(ValueRepresentation.OB);
					PrivateGroupDefinition pgd = dad.getPrivateGroupDefinition();
					// Only mappable groups are checked and translated; a null or non-mappable
					// group leaves the tag as given.
					if (pgd != null && pgd.isTagMappable())
					{
						// Check if it is not wrong creator-group pair used
						if (!pgd.isOurTag(dad.getTag()))
						{
							java.lang.StringBuffer b = new java.lang.StringBuffer();
							b.append('[');
							b.append(nameSpace);
							b.append("].");
							b.append(dad.getName());
							b.append(" [");
							b.append(java.lang.Integer.toHexString(pgd.getOriginalGroup()));
							b.append(pgd.getCreatorName());
							b.append("].");
							b.append(" - conflicting private creator&group.");
							Logger logger = Logger.getLogger("lornevia.data.model");
							logger.error(b);
							attributesByName.remove(dad.getName());
							return false;
						}
						// The tag may be rewritten here, so it must happen before the put below,
						// which keys the attribute by its final tag.
						dad.getPrivateGroupDefinition().translateTag(dad);
					}
				}
				// Add to the attribute by tag hash where we need it
				attributes.put(new java.lang.Integer(dad.getTag()), dad);
			}
			return true;
		}

		/// <summary>Add a module definition to dictionary, if we know only the name; used
		/// internally. </summary>
		public virtual void  add(ModuleDefinition module)
		{
			lock (@lock)
			{
				if (module == null)
					throw new java.lang.NullPointerException();
				configured = false;
				modules.put(nameTable.add(module.getName()), module);
			}
		}

		/// <summary>Add a dataset definition to dictionary, when we know object explicitly,
		/// and we need to provide a unique name. </summary>
		public virtual void  add(ExtendedDataSetDefinition @object)
		{
			lock (@lock)
			{
				if (@object == null)
					throw new java.lang.NullPointerException();
				configured = false;
				datasets.put(nameTable.add(@object.getName()), @object);
			}
		}

		/// <summary>Add modality definition into the dictionary. </summary>
		public virtual void  add(ModalityDefinition modality)
		{
			lock (@lock)
			{
				if (modality == null)
					throw new java.lang.NullPointerException();
				// The first modality creates the map; later ones with an already-used SOP class
				// throw instead of replacing.
				if (modalities == null)
					modalities = new java.util.HashMap();
				else if (modalities.containsKey(modality.getSOPClass()))
					throw new java.lang.IllegalArgumentException("The SOP class is already defined");
				modalities.put(modality.getSOPClass(), modality);
				configured = false;
			}
		}

		/// <summary>Add a reference to another dictionary. Note that this method adds new
		/// reference only. If you want to re-parse some namespace that is already
		/// there, you must either use nontransient={all|attrs}, or invalidate() the
		/// dictionary explicitly, or say nontransient="update" to let the InputXML
		/// to do it automatically. </summary>
		/// <param name="infoset"> Infoset instance to add.
		///  </param>
		public virtual void  add(Infoset infoset)
		{
			lock (@lock)
			{
				// Self-reference is rejected; the reference set holds each infoset once, so adding
				// a duplicate has no effect.
				if (infoset == null || (System.Object) infoset == (System.Object) this)
					throw new java.lang.IllegalArgumentException();
				if (_references == null)
					_references = new java.util.HashSet();
				_references.add(infoset);
			}
		}

		/// <summary>Add an external schema definition into the dictionary. If several schemas
		/// are defined with the same name, the last defined overrides the previous
		/// ones. </summary>
		/// <param name="schema"> a SchemaDefinition instance to add.
		///  </param>
		public virtual void  add(SchemaDefinition schema)
		{
			lock (@lock)
			{
				if (schema == null)
					throw new java.lang.IllegalArgumentException();
				if (_schemas == null)
					_schemas = new java.util.HashMap();
				// Schemas with the same name replace each other silently.
				_schemas.put(schema.getName(), schema);
			}
		}
		public virtual lornevia.xml.XmlNameTable getNameTable()
		{
			return nameTable;
		}
		public virtual string getBaseURI()
		{
			return baseUri;
		}
		public virtual string getNamespace()
		{
			return nameSpace;
		}
		public virtual string @namespace()
		{
			return nameSpace;
		}

		public virtual Infospace getInfospace()
		{
			return infospace;
		}
		public virtual void  setNamespace(string uri)
		{
			// This must only be executed for AnonymousNS set
			if (!nameSpace.StartsWith(AnonymousURI, System.StringComparison.Ordinal))
				return ;
			if (uri == null || uri.Equals("") || uri.StartsWith(AnonymousURI, System.StringComparison.Ordinal))
				return ;
			infospace.updateNamespace(this, uri);
			nameSpace = uri;
		}

		/* ----------------------------- Reconfiguration ------------------------------- */
		
		/// <summary>If the dictionary is already configured, do nothing; if not, set all the
		/// internal structures to the same state as the default compile-time dictionary.
		/// NB should optimize with private member shortcuts towards the end. </summary>
		public virtual void  reconfigure()
		{
			// Unlocked fast path: a concurrent add may clear the flag just after this read, in
			// which case the next call rebuilds.
			if (configured)
				return ;
			java.util.EventListener[] listeners;
			lock (@lock)
			{
				// One stack is shared by all dataset reconfigure calls, so definitions resolved
				// through one dataset's chain are visible to the later ones in the same pass.
				java.util.Stack resolved = new java.util.Stack();
				// Every dataset is invalidated before any is reconfigured, so no dataset resolves
				// against a neighbour still holding links from the previous pass.
				java.util.Iterator it = datasets.values().iterator();
				while (it.hasNext())
				{
					Reconfigurable item = (Reconfigurable) it.next();
					item.invalidate();
				}
				it = datasets.values().iterator();
				while (it.hasNext())
				{
					Reconfigurable item = (Reconfigurable) it.next();
					item.reconfigure(resolved);
				}
				// Modalities are associated only after all datasets are rebuilt, since their links
				// depend on the datasets.
				if (modalities != null)
				{
					it = modalities.values().iterator();
					while (it.hasNext())
					{
						ModalityDefinition modality = (ModalityDefinition) it.next();
						modality.associate();
					}
				}
				// Attributes are handed to the owning infospace last, once datasets and modalities
				// are consistent.
				infospace.reconfigure(attributes);
				configured = true;
				// With no listeners there is nothing to notify; returning here still leaves the
				// lock through the lock statement.
				if (multicaster == null)
					return ;
				// The listener array is taken under the lock, but listeners are called outside it,
				// so a listener may call back into this infoset without blocking other threads on
				// the lock while it runs.
				listeners = multicaster.invocations();
			}
			// Notify listeners that we've been re-configured
			for (int i = 0; i < listeners.Length; i++)
			{
				// Every registered listener must implement Infoset.Listener or this cast throws.
				Infoset.Listener listener = (Infoset.Listener) listeners[i];
				listener.reconfigured(this);
			}
		}

		/// <summary>Tell if the dictionary has been configured; ie it's internal structures
		/// are updated to the actual state. </summary>
		public virtual bool isConfigured()
		{
			return configured;
		}

		/// <summary>Invalidate internal datachains, next reconfigure will force full update. </summary>
		public virtual void  invalidate()
		{
			lock (@lock)
			{
				configured = false;
			}
		}

		/// <summary>Add an event listener. </summary>
		public virtual void  addListener(Infoset.Listener listener)
		{
			lock (@lock)
			{
				if (listener == null)
					return ;
				if (multicaster == null)
					multicaster = new EventMulticaster();
				multicaster.add(listener);
			}
		}

		/// <summary>Remove event listener.</summary>
		public virtual void  removeListener(Infoset.Listener listener)
		{
			lock (@lock)
			{
				if (multicaster == null || listener == null)
					return ;
				multicaster.remove(listener);
				if (multicaster.isEmpty())
					multicaster = null;
			}
		}

		/* ---------------------- Interface public for technical users ------------------ */
		
		/// <summary> Reconcile the dictionary with the definitions in this model.</summary>
		public virtual void  reconcile(lornevia.data.dicom.Dictionary dictionary)
		{
			lock (@lock)
			{
				if (dictionary == null)
					return ;
				// endUpdate in finally runs even if adding an entry throws, so the dictionary is
				// never left mid-update.
				dictionary.beginUpdate();
				try
				{
					java.util.Iterator iterator = this.getAttributeDefinitions().iterator();
					while (iterator.hasNext())
					{
						AttributeDefinition dad = (AttributeDefinition) iterator.next();
						// If it is already defined, just skip it.
						if (dictionary.contains(dad.getTag()))
							continue;
						// A mapped private tag can not be added to the dictionary.
						if (dad.isPrivate())
						{
							PrivateGroupDefinition pgd = dad.getPrivateGroupDefinition();
							if (pgd != null && pgd.isTagMappable())
								continue;
						}
						ValueRepresentation vr = dad.getValueRepresentation();
						// Attributes with no value representation cannot form a dictionary entry
						// and are skipped.
						if (vr == ValueRepresentation.None)
							continue;
						dictionary.addEntry(dad.getTag(), dad.getName(), vr, dad.getMinOccurs(), dad.getMaxOccurs());
					}
				}
				finally
				{
					dictionary.endUpdate();
				}
			}
		}

		/* Access point to attrtibute definitions */
		public virtual AttributeDefinition getAttributeDefinition(string name)
		{
			AttributeDefinition r;
			if (name == null)
			{
				r = null;
			}
			else
			{
				r = (AttributeDefinition) attributesByName.get(name);
			}
			return r;
		}
		public virtual AttributeDefinition getAttributeDefinition(int tag)
		{
			return (AttributeDefinition) attributes.get(new java.lang.Integer(tag));
		}
		public virtual ModuleDefinition getModuleDefinition(string name)
		{
			ModuleDefinition r;
			if (name == null)
			{
				r = null;
			}
			else
			{
				r = (ModuleDefinition) modules.get(name);
			}
			return r;
		}
		public virtual DataSetDefinition getDataSetDefinition(string name)
		{
			DataSetDefinition r;
			if (name == null)
			{
				r = null;
			}
			else
			{
				r = (DataSetDefinition) datasets.get(name);
			}
			return r;
		}
		public virtual ModalityDefinition getModalityDefinition(string sopClass)
		{
			lock (@lock)
			{
				return modalities == null?null:(ModalityDefinition) modalities.get(sopClass);
			}
		}
		public virtual SchemaDefinition getSchemaDefinition(string name)
		{
			lock (@lock)
			{
				return _schemas == null?null:(SchemaDefinition) _schemas.get(name);
			}
		}
		public virtual java.util.Collection getAttributeDefinitions()
		{
			// Read-only view over the live map; later adds show through it.
			return java.util.Collections.unmodifiableCollection(attributes.values());
		}
		public virtual AttributeDefinitionAccessor AttributeDefinitions
		{

			get
			{
				// Lazy creation without the lock; two racing threads may each build an accessor,
				// which is harmless since it only wraps this infoset.
				if (_attrs == null)
					_attrs = new AttributeDefinitionAccessor(this);
				return _attrs;
			}
			
		}

		/* Access point to dataset definitions */
		public virtual java.util.Collection getDataSetDefinitions()
		{
			return java.util.Collections.unmodifiableCollection(datasets.values());
		}
		public virtual DataSetDefinitionAccessor DataSetDefinitions
		{

			get
			{
				if (_dsdefn == null)
					_dsdefn = new DataSetDefinitionAccessor(this);
				return _dsdefn;
			}
			
		}

		/* Access point to module definitions */
		public virtual java.util.Collection getModuleDefinitions()
		{
			return java.util.Collections.unmodifiableCollection(modules.values());
		}
		public virtual ModuleDefinitionAccessor ModuleDefinitions
		{

			get
			{
				if (_mdefn == null)
					_mdefn = new ModuleDefinitionAccessor(this);
				return _mdefn;
			}
			
		}

		/* Access point to all modality definitions */
		public virtual java.util.Collection getModalityDefinitions()
		{
			lock (@lock)
			{
				java.util.Collection r;
				if (modalities == null)
					r = java.util.Collections.EMPTY_LIST;
				else
					r = java.util.Collections.unmodifiableCollection(modalities.values());
				return r;
			}
		}
		public virtual ModalityDefinitionAccessor ModalityDefinitions
		{

			get
			{
				if (_modefn == null)
					_modefn = new ModalityDefinitionAccessor(this);
				return _modefn;
			}
			
		}

		/* Access references - synchronized */
		public virtual java.util.Collection getReferences()
		{
			lock (@lock)
			{
				java.util.Collection r;
				if (_references == null)
					r = java.util.Collections.EMPTY_SET;
				else
					r = java.util.Collections.unmodifiableCollection(_references);
				return r;
			}
		}
		public virtual System.Collections.IEnumerator References
		{

			get
			{
				java.util.Collection c = getReferences();
				System.Collections.IEnumerator r = new lornevia.util.Enumerator(c);
				return r;
			}
			
		}

		/* Access external schema definitions */
		public virtual java.util.Collection getSchemas()
		{
			lock (@lock)
			{
				java.util.Collection r;
				if (_schemas == null)
					r = java.util.Collections.EMPTY_LIST;
				else
					r = java.util.Collections.unmodifiableCollection(_schemas.values());
				return r;
			}
		}
		public virtual SchemaDefinitionAccessor Schemas
		{

			get
			{
				if (_scmdefn == null)
					_scmdefn = new SchemaDefinitionAccessor(this);
				return _scmdefn;
			}
			
		}
		/* Create a DataAttribute instance for the given attribute name. The created instance
		* will be unassociated with any parent dataset, and entity XML name will be null. */
		public virtual DataAttribute createDataAttribute(string name)
		{
			return this.createDataAttribute(name, 0);
		}

		/* Create a DataAttribute instance for the given attribute name. The created instance
		* will be unassociated with any parent dataset, and entity XML name will be null.
		* typeCode parameter allows to override the default resolved typeCode. */
		public virtual DataAttribute createDataAttribute(string name, int typeCode)
		{
			AttributeDefinition definition = this.getAttributeDefinition(name);
			if (definition == null)
				throw new NoSuchElementException("Unresolved attribute definition.");
			return createDataAttribute(definition, typeCode);
		}

		/* Create a DataAttribute instance for the given tag number. The created instance
		* will be unassociated with any parent dataset, and entity XML name will be null. */
		public virtual DataAttribute createDataAttribute(int tag)
		{
			return this.createDataAttribute(tag, 0);
		}

		/* Create a DataAttribute instance for the given tag number. The created instance
		* will be unassociated with any parent dataset, and entity XML name will be null.
		* typeCode parameter allows to override the default resolved typeCode. */
		public virtual DataAttribute createDataAttribute(int tag, int typeCode)
		{
			AttributeDefinition definition = this.getAttributeDefinition(tag);
			if (definition == null)
				throw new NoSuchElementException("Unknown attribute definition.");
			return createDataAttribute(definition, typeCode);
		}

		/* Create a DataAttribute instance for the given AttributeDefinition. The created instance
		* will be unassociated with any parent dataset, and entity XML name will be null.
		* typeCode parameter allows to override the default resolved typeCode.
		* ! This method is used by the above methods. */
		public virtual DataAttribute createDataAttribute(AttributeDefinition definition, int typeCode)
		{
			if (definition == null)
				throw new java.lang.NullPointerException("Definition can not be null.");
			// Zero means "use the definition's own type code"; so createDataAttribute(name) and
			// createDataAttribute(tag) always take the definition's type.
			if (0 == typeCode)
				typeCode = definition.getTypeCode();
			DataAttribute r;
			switch (typeCode)
			{
				case 1: 
					r = new ByteAttribute(definition);
					break;
				
				// Codes 5 and 6 both produce a ShortAttribute built with 4, while 2 and 4 pass
				// their own code through.
				case 5: 
				case 6: 
					r = new ShortAttribute(definition, 4);
					break;
				
				case 2: 
				case 4: 
					r = new ShortAttribute(definition, typeCode);
					break;
				
				case 8: 
				case 16: 
					r = new IntAttribute(definition);
					break;
				
				case 64: 
					r = new FloatAttribute(definition);
					break;
				
				case 128: 
					r = new DoubleAttribute(definition);
					break;
				
				case 256: 
					r = new StringAttribute(definition);
					break;
				
				case 512: 
					r = new SequenceAttribute(definition);
					break;
				
				case 1024: 
					r = new BulkAttribute(definition);
					break;
				
				// Any code outside the listed values, including a definition whose own code is
				// unlisted, throws.
				default: 
					throw new java.lang.IllegalArgumentException("Unrecognizied type code");
				
			}
			return r;
		}

		/* Create a DataSet instance for the dataset definition of the given name. */
		public virtual DataSet createDataSet(string name)
		{
			DataSetDefinition definition = this.getDataSetDefinition(name);
			if (definition == null)
				throw new NoSuchElementException("Unresolved dataset definition name.");
			return createDataSet(definition);
		}

		/* Create a DataSet instance for the given DataSetDefinition. */
		public virtual DataSet createDataSet(DataSetDefinition definition)
		{
			if (definition == null)
				throw new java.lang.NullPointerException("Definition can not be null.");
			DataSet r;
			// A definition with no parent yields a top-level DataSet; one with a parent yields a
			// DataNode.
			if (definition.getParent() == null)
				r = new DataSet(definition);
			else
				r = new DataNode(definition);
			return r;
		}

		/* Convenience method to make a new attribute definition with most common attributes.
		* Must be invoked with a lock held. */
		public virtual AttributeDefinition addAttributeDefinition(string name, int tag, int typeCode, int minOccurs, int maxOccurs)
		{
			if (name == null)
				name = generateAttributeName();
			// A zero tag is replaced by the fixed default 0x80010000, so two such calls in one
			// infoset share a tag and the later one replaces the earlier in the tag map.
			if (tag == 0)
				tag = unchecked((int) 0x80010000);
			AttributeDefinition dad = new AttributeDefinition(this, name, tag, typeCode);
			dad.setMinOccurs(minOccurs);
			dad.setMaxOccurs(maxOccurs);
			// Only the definition's own validation is run here and throws; the transient check and
			// name clash in add return false, which this method ignores while still returning the
			// definition.
			if (!dad.validate())
				throw new java.lang.IllegalArgumentException("Invalid attribute definition.");
			this.add(dad);
			return dad;
		}

		public virtual AttributeDefinition addAttributeDefinition(int tag, int typeCode, int minOccurs, int maxOccurs)
		{
			return this.addAttributeDefinition(null, tag, typeCode, minOccurs, maxOccurs);
		}

		/* Convenience method to make a new dataset definition from its typical attributes.
		* Must be invoked with a lock held. */
		public virtual DataSetDefinition addDataSetDefinition(string name, DataSetDefinition @base)
		{
			if (name == null)
				name = generateDataSetName();
			BasicDataSetDefinition dsd = new BasicDataSetDefinition(this, name);
			// A null base defaults to the built-in Null definition; the parent is cleared so the
			// result creates a DataSet.
			if (@base == null)
				@base = getDataSetDefinition("Null");
			dsd.setBase(@base);
			dsd.setParent(null);
			this.add(dsd);
			return dsd;
		}

		public virtual DataSetDefinition addDataNodeDefinition(string name, DataSetDefinition @base, DataSetDefinition parent)
		{
			if (name == null)
				name = generateDataSetName();
			// A null parent defaults to Any, and a non-null parent must itself have a parent, so
			// node chains never hang off a top-level dataset definition.
			if (parent == null)
				parent = getDataSetDefinition("Any");
			else if (parent.getParent() == null)
				throw new java.lang.IllegalArgumentException("Parent must be a DataNode too.");
			BasicDataSetDefinition dsd = new BasicDataSetDefinition(this, name);
			dsd.setBase(@base);
			dsd.setParent(parent);
			this.add(dsd);
			return dsd;
		}

		/* Convenience method to return (creating if necessary) a module definition object. */
		public virtual ModuleDefinition addModuleDefinition(string name)
		{
			lock (@lock)
			{
				// Get-or-create under the lock, so concurrent callers with the same name share one
				// module definition.
				ModuleDefinition moduleDef = (ModuleDefinition) modules.get(name);
				if (moduleDef == null)
				{
					moduleDef = new ModuleDefinitionImpl(this, name);
					this.add(moduleDef);
				}
				return moduleDef;
			}
		}

		/* Generate default attribute name. */
		private static string generateAttributeName()
		{
			return generateName("*");
		}

		/* Generate default dataset name. */
		private static string generateDataSetName()
		{
			return generateName("#");
		}

		/* ----- DCM-AOM-DAM-DSM auxiliaries ------ */

		/* Generate a pseudo unique name. */
		private static string generateName(string pfx)
		{
			string hex;
			// The counter is static and shared by every Infoset, so it is guarded by a type-wide
			// lock rather than the per-instance lock; two dictionaries generating names at once
			// still get distinct numbers.
			lock (java.lang.Class.FromType(typeof(Infoset)))
			{
				int count = rtcount;
				rtcount = count + 1;
				hex = java.lang.Integer.toHexString(count);
			}
			// Left-pads the hex counter to eight digits after the prefix; for example the counter
			// 26 is "1a", so the name becomes "*0000001a". A counter past eight hex digits would
			// make Substring throw, because hex.Length would exceed the pad length.
			return new java.lang.StringBuffer(pfx).append("00000000".Substring(hex.Length)).append(hex).ToString();
		}

		/// <summary>Prohibit transient properties for this dictionary. This may be used by
		/// applications that want to exlude any DICOM transient tags from the data
		/// set. Only InputXML instances that observe transients flag will not be able
		/// to use attribute or module definitions marked as transient. </summary>
		public virtual void  forbidTransientTags()
		{
			transientsAllowed = false;
		}

		// ///////////////////////////////////////////////////////////////////////////////
		//// SOP AS  //////////////////////////////////////////////////////////////////////
		// ///////////////////////////////////////////////////////////////////////////////

		/// <summary>Get the set of attributes which are either mandatory or required IOD for the
		/// given modality. See Dicom Part 3 C.7.4.1.1 2003-09-27. </summary>
		/// <param name="sopClassUID"> For the given modality
		///  </param>
		/// <returns> map of all tags, assosiated with Integer(1 or 2).
		///  </returns>
		public virtual java.util.Hashtable mandatoryAttributes(string sopClassUID)
		{
			lock (@lock)
			{
				java.util.Hashtable final_tags = new java.util.Hashtable();
				ModalityDefinition modDef = getModalityDefinition(sopClassUID);
				// An unknown SOP class gives null, while a known one with no qualifying attributes
				// gives an empty table.
				if (modDef == null)
					return null;
				InfosetDataSetDefinition dsdef = (InfosetDataSetDefinition) modDef.getComposite();
				java.util.Set ranked_modules = (java.util.Set) dsdef.getRankedModuleDefinitions();
				for (java.util.Iterator i = ranked_modules.iterator(); i.hasNext(); )
				{
					RankedModuleDefinitionImpl rmd = (RankedModuleDefinitionImpl) i.next();
					ModuleRank rank = rmd.getRank();
					// Only modules ranked M contribute; modules of any other rank are skipped.
					if ((rank != ModuleRank.M))
						continue;
					ModuleDefinition md = rmd.getModuleDefinition();
					for (java.util.Iterator j = md.iterator(); j.hasNext(); )
					{
						ModuleAttributeDefinition mad = (ModuleAttributeDefinition) j.next();
						int tag = mad.getAttributeDefinition().getTag();
						Mandatoriness mdty = mad.getMandatoriness();
						// Only mandatoriness 1 and 2 are kept; a tag seen in several modules keeps
						// the last value written.
						if ((mdty == Mandatoriness._1) || (mdty == Mandatoriness._2))
							final_tags.put(new java.lang.Integer(tag), mdty);
					}
				}
				return final_tags;
			}
		}

		/* Re-define an existing AttributeDefinition qua AttributeDefinitionFactory. */
		public virtual bool update(AttributeDefinition dad)
		{
			lock (@lock)
			{
				if (dad == null)
					throw new java.lang.IllegalArgumentException();
				// The old entries are removed by the incoming definition's name and tag, so an
				// update that changes either leaves the old entry in place under its old key.
				attributesByName.remove(dad.getName());
				attributes.remove(new java.lang.Integer(dad.getTag()));
				// add resets the configured flag, so an update always forces the next reconfigure.
				bool r = this.add(dad);
				// ... and delegate
				return r;
			}
		}

		/// <summary>
		/// Called after a successful rebuild, outside the dictionary lock.
		/// </summary>
		public interface Listener : java.util.EventListener
		{
			void reconfigured(Infoset sender);
		}

		/// <summary>Access point to all defined attributes in this infoset. You may use this
		/// class to access/enumerate attribute definitions.  </summary>
		public class AttributeDefinitionAccessor : System.Collections.IEnumerable
		{
			[EditorBrowsable(EditorBrowsableState.Never)]
			private Infoset parent;
			// reference to outer object

			// makes it foreachable.
			public virtual System.Collections.IEnumerator GetEnumerator()
			{
				return new lornevia.util.Enumerator(parent.getAttributeDefinitions());
			}
			/// <summary>
			/// Both indexers share the name "at" and differ only by key type, name or tag.
			/// </summary>
			[IndexerName("at")]
			public virtual AttributeDefinition this[string name]
			{
				get
				{
					AttributeDefinition r = parent.getAttributeDefinition(name);
					return r;
				}
				
			}
			[IndexerName("at")]
			public virtual AttributeDefinition this[int tag]
			{
				get
				{
					AttributeDefinition r = parent.getAttributeDefinition(tag);
					return r;
				}
				
			}
			public AttributeDefinitionAccessor(Infoset ds)
			{
				parent = ds;
			}
		}

		/// <summary>Access point to all defined dataset in this infoset. You may use this
		/// class to access/enumerate dataset definitions.  </summary>
		public class DataSetDefinitionAccessor : System.Collections.IEnumerable
		{
			[EditorBrowsable(EditorBrowsableState.Never)]
			private Infoset parent;
			// reference to outer object

			// makes it foreachable.
			public virtual System.Collections.IEnumerator GetEnumerator()
			{
				return new lornevia.util.Enumerator(parent.getDataSetDefinitions());
			}
			[IndexerName("at")]
			public virtual DataSetDefinition this[string name]
			{
				get
				{
					DataSetDefinition r = parent.getDataSetDefinition(name);
					return r;
				}
				
			}
			public DataSetDefinitionAccessor(Infoset ds)
			{
				parent = ds;
			}
		}

		/// <summary>Access point to all defined modules in this infoset. You may use this class
		/// to access/enumerate module definitions.  </summary>
		public class ModuleDefinitionAccessor : System.Collections.IEnumerable
		{
			[EditorBrowsable(EditorBrowsableState.Never)]
			private Infoset parent;
			// reference to outer object

			// makes it foreachable.
			public virtual System.Collections.IEnumerator GetEnumerator()
			{
				return new lornevia.util.Enumerator(parent.getModuleDefinitions());
			}
			[IndexerName("at")]
			public virtual ModuleDefinition this[string name]
			{
				get
				{
					ModuleDefinition r = parent.getModuleDefinition(name);
					return r;
				}
				
			}
			public ModuleDefinitionAccessor(Infoset ds)
			{
				parent = ds;
			}
		}

		/// <summary>Access point to all defined modality definitions in this infoset. You may
		/// use this class to access/enumerate modality definitions. </summary>
		public class ModalityDefinitionAccessor : System.Collections.IEnumerable
		{
			[EditorBrowsable(EditorBrowsableState.Never)]
			private Infoset parent;
			// reference to outer object

			// makes it foreachable.
			public virtual System.Collections.IEnumerator GetEnumerator()
			{
				return new lornevia.util.Enumerator(parent.getModalityDefinitions());
			}
			[IndexerName("at")]
			public virtual ModalityDefinition this[string name]
			{
				get
				{
					ModalityDefinition r = parent.getModalityDefinition(name);
					return r;
				}
				
			}
			public ModalityDefinitionAccessor(Infoset ds)
			{
				parent = ds;
			}
		}

		/// <summary>Access point to all defined schema definitions in this infoset. You may
		/// use this class to access/enumerate schema definitions. </summary>
		public class SchemaDefinitionAccessor : System.Collections.IEnumerable
		{
			[EditorBrowsable(EditorBrowsableState.Never)]
			private Infoset parent;
			// reference to outer object

			// makes it foreachable.
			public virtual System.Collections.IEnumerator GetEnumerator()
			{
				return new lornevia.util.Enumerator(parent.getSchemas());
			}
			[IndexerName("at")]
			public virtual SchemaDefinition this[string name]
			{
				get
				{
					SchemaDefinition r = parent.getSchemaDefinition(name);
					return r;
				}
				
			}
			public SchemaDefinitionAccessor(Infoset ds)
			{
				parent = ds;
			}
		}
	}
}
