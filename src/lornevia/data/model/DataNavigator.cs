/*
 * Exposes a tree of DataEntity objects as an XPath navigator, so that XPath queries and XML
 * writing can walk data sets, data nodes and their attributes as elements. A position is a chain
 * of Node objects from the tree's top entity down to the current one, plus the navigator's node
 * type and a cursor whose meaning depends on that type: a property index for attributes, or an
 * infospace index for namespaces. Each Node keeps its own cursor over its children, so sibling
 * moves ask the parent Node for the next or previous entry. A Relay, shared by a navigator and
 * every copy made from it, holds the top entity and the infospace that supply names, prefixes and
 * namespaces. Property attributes are not stored data; they are computed from the entity when
 * read.
 */
using System;
using System.Collections;
using com.ms.vjsharp.cor;
using com.ms.vjsharp.lang;
using java.io;
using java.lang;
using java.util;
using lornevia.util;
using lornevia.xml;
using lornevia.xml.xpath;

namespace lornevia.data.model
{
	public class DataNavigator : XPathNavigator
	{
		/// <summary>
		/// Looks up data attributes at the navigator's current position; it holds the navigator
		/// rather than an entity, so every lookup reflects wherever the navigator has moved since
		/// the accessor was created.
		/// </summary>
		[InnerAttribute]
		[JavaInterfaces("1;lornevia/data/model/DataAttribute+Accessor;")]
		[JavaFlags(50)]
		private sealed class AttributeAccessor : DataAttribute.Accessor
		{
			[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
			private DataNavigator navigator;

			[System.Runtime.CompilerServices.IndexerName("at")]
			public DataAttribute this[string qname]
			{
				get
				{
					// A position without children, including a childless attribute, looks nothing
					// up and yields null.
					if (this.navigator.hasChildren())
					{
						DataEntity entity = this.navigator.dataEntity();
						if (entity is DataSet)
						{
							return ((DataSet)entity).get(qname);
						}
						else if (entity is DataAttribute)
						{
							// An attribute entity is returned as itself, whatever name was asked
							// for.
							return (DataAttribute)entity;
						}
					}
					return null;
				}
			}

			[System.Runtime.CompilerServices.IndexerName("at")]
			public DataAttribute this[int tag]
			{
				get
				{
					if (this.navigator.hasChildren())
					{
						DataEntity entity = this.navigator.dataEntity();
						if (entity is DataSet)
						{
							// Same rules as the name lookup, but a data set is searched by tag
							// number.
							return ((DataSet)entity).get(tag);
						}
						else if (entity is DataAttribute)
						{
							return (DataAttribute)entity;
						}
					}
					return null;
				}
			}

			[JavaFlags(2)]
			public AttributeAccessor(DataNavigator navigator)
			{
				this.navigator = navigator;
				if (navigator == null)
				{
					ObjectImpl.getClass(navigator);
				}
			}

			[JavaFlags(4227077)]
			[JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
			public new object MemberwiseClone()
			{
				ObjectImpl.clone(this);
				return base.MemberwiseClone();
			}

			[JavaFlags(4227073)]
			public override string ToString()
			{
				return ObjectImpl.jloToString(this);
			}
		}

		/// <summary>
		/// Callback for DataEntity.traverse, used by moveToId: it yields an entity only when its
		/// ordinal equals the Long passed as the traversal argument, and null for every other
		/// entity.
		/// </summary>
		[InnerAttribute]
		[JavaInterfaces("1;lornevia/data/model/DataEntity+TraverseHandler;")]
		[JavaFlags(32)]
		public class OrdinalHandler : DataEntity.TraverseHandler
		{
			[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
			private DataNavigator navigator;

			public virtual object handle(DataEntity entity, object ordinal, List path)
			{
				// The ordinal argument must be a java.lang.Long; for example, traverse(handler,
				// new Long(31)) matches only the entity with ordinal 31, whose ID text is "1f".
				return entity == null || entity.ordinal() != ((Long)ordinal).longValue() ? null : entity;
			}

			public OrdinalHandler(DataNavigator navigator)
			{
				this.navigator = navigator;
				if (navigator == null)
				{
					ObjectImpl.getClass(navigator);
				}
			}

			[JavaFlags(4227077)]
			[JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
			public virtual new object MemberwiseClone()
			{
				ObjectImpl.clone(this);
				return base.MemberwiseClone();
			}

			[JavaFlags(4227073)]
			public override string ToString()
			{
				return ObjectImpl.jloToString(this);
			}
		}

		/// <summary>
		/// Shared context for all navigators over one tree; moveTo(XPathNavigator) accepts only
		/// navigators holding the same Relay instance, and the copy constructor reuses it.
		/// </summary>
		[JavaFlags(44)]
		public class Relay
		{
			public readonly DataEntity root;

			public readonly Infospace infospace;

			public Relay(DataEntity root)
			{
				if (root == null)
				{
					throw new java.lang.IllegalArgumentException("Root can't be null.");
				}
				else
				{
					if (root is DataNode)
					{
						// Climbs to the top-most DataNode, so root is the tree's top even when the
						// navigator starts deep inside it; an entity that is not a DataNode is
						// used as given.
						for (; ((DataNode)root).getParent() != null; root = ((DataNode)root).getParent())
						{
						}
					}
				}
				this.root = root;
				// The infospace comes from the resolved top entity, not from the entity passed in.
				this.infospace = root.infospace();
			}

			public virtual string propertyName(DataEntity.Property prop)
			{
				// Property names are looked up in the name table by the enum's string form, so the
				// returned strings are the table's own instances.
				return this.nameTable().get(prop.ToString());
			}

			[JavaFlags(17)]
			public string empty()
			{
				return this.nameTable().get("");
			}

			[JavaFlags(17)]
			public XmlNameTable nameTable()
			{
				return this.infospace.getNameTable();
			}

			[JavaFlags(17)]
			public string basePrefix()
			{
				// Prefix of the infospace's base URI, used to qualify property attribute names and
				// as the prefix of attribute and root positions.
				return this.infospace.getPrefix(this.infospace.getBaseURI());
			}

			[JavaFlags(17)]
			public DataSet none()
			{
				// The infospace's null data set stands for "no entity"; dataEntity() maps it to
				// null.
				return this.infospace.nullDataSet;
			}

			[JavaFlags(4227077)]
			[JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
			public virtual new object MemberwiseClone()
			{
				ObjectImpl.clone(this);
				return base.MemberwiseClone();
			}

			[JavaFlags(4227073)]
			public override string ToString()
			{
				return ObjectImpl.jloToString(this);
			}
		}

		/// <summary>
		/// One level of a navigator's position: the entity at this level, the level above it, and a
		/// cursor telling which child of this entity the level below sits on.
		/// </summary>
		[JavaFlags(44)]
		public class Node
		{
			public readonly DataEntity dataEntity;

			public readonly Node parent;

			[JavaFlags(2)]
			public int cursor;

			public Node(Node parent, DataEntity entity)
			{
				this.cursor = 0;
				this.parent = parent;
				this.dataEntity = entity;
			}

			/// <summary>
			/// Copies the entity and cursor but links to the given parent, so moveTo(navigator) can
			/// rebuild a chain of fresh Nodes whose cursors move without touching the source
			/// navigator.
			/// </summary>
			public Node(Node parent, Node other)
			{
				this.cursor = 0;
				this.parent = parent;
				this.dataEntity = other.dataEntity;
				this.cursor = other.cursor;
			}

			public virtual bool hasChildren()
			{
				return this.size() > 0;
			}

			/// <summary>
			/// Data set members count first, then a DataNode's child nodes; for example, a DataNode
			/// with 2 members and 3 child nodes has size 5. Any other entity has no children.
			/// </summary>
			public virtual int size()
			{
				if (this.dataEntity is SequenceAttribute)
				{
					return ((SequenceAttribute)this.dataEntity).size();
				}
				else if (this.dataEntity is DataSet)
				{
					int size = ((DataSet)this.dataEntity).size();
					if (this.dataEntity is DataNode)
					{
						size += ((DataNode)this.dataEntity).children().size();
					}
					return size;
				}
				else
				{
					return 0;
				}
			}

			/// <summary>
			/// Indexes in the same order as size(): with 2 members and 3 child nodes, index 3 gives
			/// children.get(1). Out-of-range indexes give null; a sequence passes the index to its
			/// own get unless it is empty.
			/// </summary>
			public virtual DataEntity getAt(int index)
			{
				if (this.dataEntity is SequenceAttribute)
				{
					SequenceAttribute sequence = (SequenceAttribute)this.dataEntity;
					return sequence.size() <= 0 ? null : sequence.get(index);
				}
				else if (this.dataEntity is DataSet)
				{
					int size = ((DataSet)this.dataEntity).size();
					if (index < size)
					{
						return ((DataSet)this.dataEntity).getAt(index);
					}
					else if (this.dataEntity is DataNode)
					{
						List children = ((DataNode)this.dataEntity).children();
						if (index - size < children.size())
						{
							return (DataNode)children.get(index - size);
						}
					}
				}
				return null;
			}

			public virtual DataEntity getFirst()
			{
				// Resets the cursor so that later getNext calls walk from the first child.
				this.cursor = 0;
				return this.getAt(0);
			}

			public virtual DataEntity getPrev()
			{
				// Decrements the cursor before reading; at cursor 0 nothing moves and null is
				// returned.
				return this.cursor <= 0 ? null : this.getAt(this.cursor += - 1);
			}

			public virtual DataEntity getNext()
			{
				// Advances only if another child exists: with size 3 and cursor 1 it moves to 2
				// and returns getAt(2); the next call sees 3 >= 3 and returns null, leaving the
				// cursor at 2.
				return this.cursor + 1 >= this.size() ? null : this.getAt(this.cursor += 1);
			}

			/// <summary>
			/// Finds the entity among the children by reference and leaves the cursor on its index,
			/// so sibling moves continue from it; reconstruct relies on this to set each level's
			/// cursor.
			/// </summary>
			public virtual DataEntity setTo(DataEntity entity)
			{
				int size = this.size();
				this.cursor = 0;
				while (this.cursor < size)
				{
					if (this.getAt(this.cursor) == entity)
					{
						return entity;
					}
					this.cursor++;
				}
				// An entity that is not a child of this one resets the cursor to 0 and raises
				// IllegalStateException.
				this.cursor = 0;
				throw new java.lang.IllegalStateException();
			}

			[JavaFlags(4227077)]
			[JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
			public virtual new object MemberwiseClone()
			{
				ObjectImpl.clone(this);
				return base.MemberwiseClone();
			}

			[JavaFlags(4227073)]
			public override string ToString()
			{
				return ObjectImpl.jloToString(this);
			}
		}

		/// <summary>
		/// Property attributes shown for every entity that is not a DataAttribute; the navigator's
		/// cursor indexes this array while on such an attribute.
		/// </summary>
		private static readonly DataEntity.Property[] ElementProperties =
		{
			DataEntity.Property.ID, DataEntity.Property.entity, DataEntity.Property.@base, DataEntity.Property.parent
		};

		/// <summary>
		/// Property attributes shown for DataAttribute entities, indexed the same way.
		/// </summary>
		private static readonly DataEntity.Property[] AttributeProperties =
		{
			DataEntity.Property.ID, DataEntity.Property.entity, DataEntity.Property.tag, DataEntity.Property.occurs,
			DataEntity.Property.type, DataEntity.Property.vr
		};

		[JavaFlags(4)]
		public DataNavigator.Relay relay;

		[JavaFlags(4)]
		public DataNavigator.Node node;

		[JavaFlags(4)]
		public XPathNodeType type;

		[JavaFlags(4)]
		public int cursor;

		[JavaFlags(0)]
		public bool verbose = false;

		/// <summary>
		/// A new Relay is built from the entity, so the tree's top becomes the entity's top-most
		/// ancestor.
		/// </summary>
		public DataNavigator(DataEntity entity) : this(entity, new DataNavigator.Relay(entity))
		{
		}

		[JavaFlags(4)]
		public DataNavigator(DataEntity entity, DataNavigator.Relay relay)
		{
			this.relay = relay;
			// Builds the Node chain from the top ancestor down to entity, raising
			// IllegalStateException if a level cannot find the next entity among its parent's
			// children.
			this.moveTo(entity);
			this.type = XPathNodeType.Element;
			this.cursor = 0;
		}

		[JavaFlags(4)]
		public DataNavigator(DataNavigator navigator)
		{
			this.relay = navigator.relay;
			// Copies type, cursor and a fresh Node chain while sharing the relay.
			this.moveTo(navigator);
		}

		public override System.Object MemberwiseClone()
		{
			// The clone sits at the same position but owns its own Node chain, so moving it leaves
			// this navigator where it is; Children and Parent depend on that.
			return new lornevia.data.model.DataNavigator(this);
		}

		[JavaFlags(4)]
		public virtual DataNavigator.Node createNode(DataNavigator.Relay relay, DataNavigator.Node parent, DataEntity entity)
		{
			return new DataNavigator.Node(parent, entity);
		}

		[JavaFlags(4)]
		public virtual DataNavigator.Node createNode(DataNavigator.Node parent, DataNavigator.Node other)
		{
			return new DataNavigator.Node(parent, other);
		}

		public virtual DataEntity dataEntity()
		{
			// Null at the root position and when the current entity is the relay's null data set.
			return this.node == null || this.node.dataEntity == this.relay.none() ? null : this.node.dataEntity;
		}

		public virtual bool getVerbose()
		{
			return this.verbose;
		}

		public virtual DataNavigator setVerbose(bool value)
		{
			this.verbose = value;
			return this;
		}

		private DataEntity.Property[] properties()
		{
			// Chosen from the current Node's entity, so this needs node to be non-null, as on
			// element, attribute and namespace positions.
			return !(this.node.dataEntity is DataAttribute) ? DataNavigator.ElementProperties : DataNavigator.AttributeProperties;
		}

		private bool isWriteable(int index)
		{
			// A property counts as writeable when its integer value is above that of the entity
			// property; writeInnerXml consults this.
			return this.properties()[index].intValue() > DataEntity.Property.entity.intValue();
		}

		public override string localName()
		{
			// Attribute gives the name of the property at cursor; element gives the entity's local
			// name; namespace gives the prefix of the infospace entry at cursor, or "xml" when
			// cursor equals the infospace size; root and other types give the empty name.
			return this.type.Equals(XPathNodeType.Attribute) ? this.relay.propertyName(this.properties()[this.cursor]) : (this.type.Equals(XPathNodeType.Element) ? this.node.dataEntity.localName() : (this.type.Equals(XPathNodeType.Root) ? this.relay.empty() : (this.type.Equals(XPathNodeType.Namespace) ? (this.cursor < this.relay.infospace.size() ? this.relay.infospace.getPrefix(this.relay.infospace.get(this.cursor).getNamespace()) : (this.cursor == this.relay.infospace.size() ? this.nameTable().get("xml") : this.relay.empty())) : this.relay.empty())));
		}

		public override string namespaceURI()
		{
			// Elements use the entity's namespace, namespace nodes have none, and attribute and
			// root positions are placed in the infospace's base URI.
			return this.type.Equals(XPathNodeType.Element) ? this.node.dataEntity.@namespace() : (this.type.Equals(XPathNodeType.Namespace) ? this.relay.empty() : this.relay.infospace.getBaseURI());
		}

		public override string prefix()
		{
			return this.type.Equals(XPathNodeType.Element) ? this.relay.infospace.getPrefix(this.node.dataEntity.@namespace()) : (this.type.Equals(XPathNodeType.Namespace) ? this.relay.empty() : this.relay.basePrefix());
		}

		public override string name()
		{
			// Attribute names are qualified with the base prefix, so with base prefix "p" the ID
			// property is named "p:ID".
			return this.type.Equals(XPathNodeType.Element) ? this.node.dataEntity.name() : (this.type.Equals(XPathNodeType.Attribute) ? new java.lang.StringBuffer().append(this.relay.basePrefix()).append(":").append(this.relay.propertyName(this.properties()[this.cursor])).ToString() : (this.type.Equals(XPathNodeType.Namespace) ? this.localName() : this.relay.empty()));
		}

		public override string baseURI()
		{
			return this.relay.infospace.getBaseURI();
		}

		public override bool isEmptyElement()
		{
			// Only a DataAttribute without children counts as empty; data sets are never reported
			// empty, even without members.
			return this.node != null && this.node.dataEntity is DataAttribute && !this.hasChildren();
		}

		public override string xmlLang()
		{
			// The same language value is returned at every position.
			return "en-us";
		}

		[JavaFlags(4)]
		public override XmlNameTable nameTable()
		{
			return this.relay.nameTable();
		}

		[JavaFlags(4)]
		public override XmlNamespaceManager namespaceManager()
		{
			return this.relay.infospace.getNamespaceManager();
		}

		public override XPathNodeType nodeType()
		{
			return this.type;
		}

		public override string value()
		{
			// The root's children are visited in turn, each value followed by a space; the top
			// Node has no parent, so moveToNext fails at once and the result is the top entity's
			// XML text plus one space, after which moveToParent returns to the root.
			if (this.type.Equals(XPathNodeType.Root))
			{
				if (this.hasChildren())
				{
					java.lang.StringBuffer value = new java.lang.StringBuffer();
					for (bool more = this.moveToFirstChild(); more; more = this.moveToNext())
					{
						value.append(this.value());
						value.append(' ');
					}
					this.moveToParent();
					return value.ToString();
				}
				else
				{
					return "";
				}
			}
			else if (this.type.Equals(XPathNodeType.Element))
			{
				DataEntity entity = this.dataEntity();
				// The element value is the entity's XML serialization; the relay's null data set
				// gives "{null}".
				return entity == null ? "{null}" : entity.toXmlString();
			}
			else if (this.type.Equals(XPathNodeType.Attribute))
			{
				return this.getDataAttributeValue();
			}
			else if (this.type.Equals(XPathNodeType.Namespace))
			{
				// The URI of the infospace entry at cursor, or the namespace the infospace maps to
				// "xml" when cursor is past the entries.
				return this.cursor < this.relay.infospace.size() ? this.relay.infospace.get(this.cursor).getNamespace() : this.relay.infospace.getNamespace("xml");
			}
			return "";
		}

		public override string getNamespace(string prefix)
		{
			// Prefixes resolve only at element positions; elsewhere the empty name is returned.
			return !this.type.Equals(XPathNodeType.Element) ? this.relay.empty() : this.relay.infospace.getNamespace(prefix);
		}

		/// <summary>
		/// "xml" jumps to the slot past the infospace entries; any other prefix is found by a
		/// linear search comparing each entry's prefix.
		/// </summary>
		public override bool moveToNamespace(string localname)
		{
			if (!this.type.Equals(XPathNodeType.Element))
			{
				return false;
			}
			else if (localname == null)
			{
				return false;
			}
			else if (StringImpl.equals(localname, "xml"))
			{
				this.cursor = this.relay.infospace.size();
				this.type = XPathNodeType.Namespace;
				return true;
			}
			else
			{
				this.cursor = 0;
				while (this.cursor < this.relay.infospace.size())
				{
					if (StringImpl.equals(this.relay.infospace.getPrefix(this.relay.infospace.get(this.cursor).getNamespace()), localname))
					{
						this.type = XPathNodeType.Namespace;
						return true;
					}
					this.cursor++;
				}
				return false;
			}
		}

		/// <summary>
		/// Local scope yields no namespaces; any other scope starts at infospace entry 0.
		/// </summary>
		public override bool moveToFirstNamespace(XPathNamespaceScope namespaceScope)
		{
			if (!this.type.Equals(XPathNodeType.Element))
			{
				return false;
			}
			else if (namespaceScope.Equals(XPathNamespaceScope.Local))
			{
				return false;
			}
			else
			{
				this.cursor = 0;
				this.type = XPathNodeType.Namespace;
				return true;
			}
		}

		/// <summary>
		/// With 2 infospace entries the cursor goes 0, 1, then 2 (the xml slot), and the next call
		/// returns false; with ExcludeXml it stops at 1 because 1 &gt;= 2 - 1.
		/// </summary>
		public override bool moveToNextNamespace(XPathNamespaceScope namespaceScope)
		{
			if (!this.type.Equals(XPathNodeType.Namespace))
			{
				return false;
			}
			else if (namespaceScope.Equals(XPathNamespaceScope.Local))
			{
				return false;
			}
			else if (namespaceScope.Equals(XPathNamespaceScope.ExcludeXml) && this.cursor >= this.relay.infospace.size() - 1)
			{
				return false;
			}
			else if (this.cursor == this.relay.infospace.size())
			{
				return false;
			}
			this.cursor++;
			return true;
		}

		public override bool hasAttributes()
		{
			// Every element carries the property attributes, so any element position has
			// attributes.
			return this.type.Equals(XPathNodeType.Element);
		}

		/// <summary>
		/// Returns "" when the element has no such property; otherwise reads the value and sets the
		/// type back to Element, so the navigator stays on the element.
		/// </summary>
		public override string getAttribute(string localName, string namespaceURI)
		{
			if (!this.moveToAttribute(localName, namespaceURI))
			{
				return "";
			}
			else
			{
				string val = this.getDataAttributeValue();
				this.type = XPathNodeType.Element;
				return val;
			}
		}

		/// <summary>
		/// Value of the property at the cursor: DataSet entities read from ElementProperties, and
		/// all others are cast to DataAttribute and read from AttributeProperties.
		/// </summary>
		private string getDataAttributeValue()
		{
			if (!this.type.Equals(XPathNodeType.Attribute))
			{
				return "";
			}
			else if (this.node.dataEntity is DataSet)
			{
				DataSet entity = (DataSet)this.node.dataEntity;
				DataEntity.Property prop = DataNavigator.ElementProperties[this.cursor];
				if (prop.Equals(DataEntity.Property.ID))
				{
					// The ID is the ordinal in lowercase hex, so ordinal 255 gives "ff"; moveToId
					// parses this form back.
					return java.lang.Long.toHexString(entity.ordinal());
				}
				else if (prop.Equals(DataEntity.Property.entity))
				{
					// The entity property is the runtime class name of the entity.
					return ObjectImpl.getClass(entity).getName();
				}
				else if (prop.Equals(DataEntity.Property.parent))
				{
					// The parent and base properties are qualified names of the definition's
					// parent and base, or "" when there is none.
					return this.getDefinitionQName(this.node.dataEntity.infospace(), entity.definition().getParent());
				}
				else if (prop.Equals(DataEntity.Property.@base))
				{
					return this.getDefinitionQName(this.node.dataEntity.infospace(), entity.definition().getBase());
				}
			}
			else
			{
				DataAttribute entity = (DataAttribute)this.node.dataEntity;
				DataEntity.Property prop = DataNavigator.AttributeProperties[this.cursor];
				if (prop.Equals(DataEntity.Property.ID))
				{
					return java.lang.Long.toHexString(entity.ordinal());
				}
				else if (prop.Equals(DataEntity.Property.entity))
				{
					return ObjectImpl.getClass(entity).getName();
				}
				else if (prop.Equals(DataEntity.Property.tag))
				{
					// The tag, occurs, type and vr properties are formatted by InfosetWriter from
					// the attribute's definition.
					return InfosetWriter.formatTag(entity.definition());
				}
				else if (prop.Equals(DataEntity.Property.occurs))
				{
					return InfosetWriter.formatOccurs(entity.definition());
				}
				else if (prop.Equals(DataEntity.Property.type))
				{
					return InfosetWriter.formatTypeCode(entity.definition());
				}
				else if (prop.Equals(DataEntity.Property.vr))
				{
					return InfosetWriter.formatVr(entity.definition());
				}
			}
			return "";
		}

		private string getDefinitionQName(Infospace infospace, EntityDefinition ded)
		{
			// Builds "prefix:name" from the prefix of the definition's infoset namespace in the
			// given infospace; a null definition gives "".
			return ded != null ? new java.lang.StringBuffer().append(infospace.getPrefix(ded.getInfoset().getNamespace())).append(":").append(ded.getName()).ToString() : "";
		}

		/// <summary>
		/// Moves to the property attribute of the given name; the properties are in the base
		/// namespace of the infospace (a null or empty namespace also finds them).
		/// </summary>
		public override bool moveToAttribute(string localName, string namespaceURI)
		{
			// Only element positions have attributes, and a non-empty namespace other than the
			// base URI cannot match.
			if (!this.type.Equals(XPathNodeType.Element) || (namespaceURI != null && namespaceURI.Length > 0 && !namespaceURI.Equals(this.relay.infospace.getBaseURI())))
			{
				return false;
			}
			DataEntity.Property[] props = this.properties();
			for (int i = 0; i < props.Length; i++)
			{
				// Matches by the enum's string form and keeps the property's index as the cursor.
				if (props[i].ToString().Equals(localName))
				{
					this.type = XPathNodeType.Attribute;
					this.cursor = i;
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// The ID of an entity is its ordinal in hexadecimal (see the ID property); the entity is
		/// searched for from the root of the tree.
		/// </summary>
		public override bool moveToId(string id)
		{
			long ordinal;
			try
			{
				// Parses as hex, so "1f" becomes 31; text that is not hex fails without moving.
				ordinal = java.lang.Long.parseLong(id, 16);
			}
			catch (java.lang.NumberFormatException)
			{
				return false;
			}
			// The search starts at the tree's top, so any entity of the tree can be found,
			// wherever the navigator stands.
			DataEntity entity = (DataEntity)this.relay.root.traverse(new OrdinalHandler(this), new Long(ordinal));
			if (entity == null)
			{
				return false;
			}
			// The whole Node chain is rebuilt from the top, so parent and sibling moves work from
			// the found entity.
			this.moveTo(entity);
			this.type = XPathNodeType.Element;
			this.cursor = 0;
			return true;
		}

		public override bool moveToFirstAttribute()
		{
			if (!this.type.Equals(XPathNodeType.Element))
			{
				return false;
			}
			else
			{
				// Both property arrays are non-empty, so the first attribute always exists at
				// cursor 0.
				this.type = XPathNodeType.Attribute;
				this.cursor = 0;
				return true;
			}
		}

		public override bool moveToNextAttribute()
		{
			if (!this.type.Equals(XPathNodeType.Attribute))
			{
				return false;
			}
			else if (this.cursor >= this.properties().Length - 1)
			{
				return false;
			}
			this.cursor++;
			return true;
		}

		public override bool moveToFirstChild()
		{
			if (this.type.Equals(XPathNodeType.Root))
			{
				// From the root the only child is the tree's top entity, created without a parent
				// Node, so it has no siblings.
				this.node = this.createNode(this.relay, null, this.relay.root);
				this.type = XPathNodeType.Element;
				this.cursor = 0;
				return true;
			}
			else if (this.type.Equals(XPathNodeType.Element))
			{
				// getFirst resets this level's cursor to 0, so moveToNext walks from the first
				// child; a data set's members come before its child nodes.
				DataEntity entity = this.node.getFirst();
				if (entity == null)
				{
					return false;
				}
				else
				{
					this.node = this.createNode(this.relay, this.node, entity);
					return true;
				}
			}
			else
			{
				return false;
			}
		}

		public override bool moveToFirst()
		{
			// Moves happen among the parent's children, so they fail on the top node, and
			// attribute or namespace positions must first return to their element.
			if (!this.type.Equals(XPathNodeType.Element) || this.node.parent == null)
			{
				return false;
			}
			else
			{
				DataEntity entity = this.node.parent.getFirst();
				if (entity == null)
				{
					return false;
				}
				else
				{
					this.node = this.createNode(this.relay, this.node.parent, entity);
					return true;
				}
			}
		}

		public override bool moveToNext()
		{
			if (!this.type.Equals(XPathNodeType.Element) || this.node.parent == null)
			{
				return false;
			}
			else
			{
				// The parent's cursor marks the current child; getNext advances it and the new
				// level is created under the same parent.
				DataEntity entity = this.node.parent.getNext();
				if (entity == null)
				{
					return false;
				}
				else
				{
					this.node = this.createNode(this.relay, this.node.parent, entity);
					return true;
				}
			}
		}

		public override bool moveToPrevious()
		{
			if (!this.type.Equals(XPathNodeType.Element) || this.node.parent == null)
			{
				return false;
			}
			else
			{
				// getPrev steps the parent's cursor back before the new level is made.
				DataEntity entity = this.node.parent.getPrev();
				if (entity == null)
				{
					return false;
				}
				else
				{
					this.node = this.createNode(this.relay, this.node.parent, entity);
					return true;
				}
			}
		}

		public override bool moveToParent()
		{
			if (this.type.Equals(XPathNodeType.Element))
			{
				// The chain drops one level; leaving the top node turns the position into the root
				// with node null.
				this.node = this.node.parent;
				if (this.node == null)
				{
					this.type = XPathNodeType.Root;
				}
				this.cursor = 0;
				return true;
			}
			else if (this.type.Equals(XPathNodeType.Attribute) || this.type.Equals(XPathNodeType.Namespace))
			{
				// Attribute and namespace positions keep node on their owner, so returning changes
				// only the type and clears the cursor.
				this.type = XPathNodeType.Element;
				this.cursor = 0;
				return true;
			}
			return false;
		}

		public override void moveToRoot()
		{
			this.node = null;
			this.type = XPathNodeType.Root;
			this.cursor = 0;
		}

		public override bool moveTo(XPathNavigator navigator)
		{
			// Only navigators sharing this relay instance can be copied; otherwise the position is
			// unchanged and false is returned.
			if (!(navigator is DataNavigator))
			{
				return false;
			}
			else
			{
				DataNavigator nav = (DataNavigator)navigator;
				if (nav.relay != this.relay)
				{
					return false;
				}
				else
				{
					this.type = nav.type;
					this.cursor = nav.cursor;
					if (this.type.Equals(XPathNodeType.Root))
					{
						this.node = null;
						return true;
					}
					else
					{
						// Collects the source chain from the current level up to the top; the list
						// ends with the top.
						LinkedList list = new LinkedList();
						this.node = nav.node;
						while (this.node != null)
						{
							list.addLast(this.node);
							this.node = node.parent;
						}
						// Rebuilds from the top down with removeLast; each copy takes the source
						// level's entity and cursor but links into the new chain, so the two
						// navigators share no Node.
						while (list.size() > 0)
						{
							this.node = this.createNode(this.node, (DataNavigator.Node)list.removeLast());
						}
						return true;
					}
				}
			}
		}

		[JavaFlags(4)]
		public virtual void moveTo(DataEntity entity)
		{
			// Builds a stack from the top-most ancestor down to entity; for an entity that is not
			// a DataNode the stack holds only that entity, which becomes the top node.
			this.node = null;
			LinkedList stack = new LinkedList();
			stack.addLast(entity);
			if (entity is DataNode)
			{
				while (((DataNode)entity).getParent() != null)
				{
					entity = ((DataNode)entity).getParent();
					stack.addFirst(entity);
				}
			}
			this.reconstruct(stack);
		}

		/// <summary>
		/// The first stack entry becomes a top node without parent; each later entity is located
		/// among its parent's children by setTo, which sets the parent's cursor, and an entity that
		/// is not a child raises IllegalStateException.
		/// </summary>
		private void reconstruct(LinkedList stack)
		{
			DataEntity entity = (DataEntity)stack.removeFirst();
			this.node = this.createNode(this.relay, null, entity);
			while (stack.size() > 0)
			{
				entity = (DataEntity)stack.removeFirst();
				this.node = this.createNode(this.relay, this.node, this.node.setTo(entity));
			}
		}

		public override bool isSamePosition(XPathNavigator navigator)
		{
			// Relays are compared by their top entity rather than by identity, so separately built
			// navigators over one tree can match.
			if (!(navigator is DataNavigator))
			{
				return false;
			}
			else
			{
				DataNavigator nav = (DataNavigator)navigator;
				if (nav.relay.root != this.relay.root)
				{
					return false;
				}
				else if (!nav.type.Equals(this.type))
				{
					return false;
				}
				else if (nav.cursor != this.cursor)
				{
					return false;
				}
				else
				{
					DataNavigator.Node anode = nav.node;
					DataNavigator.Node tnode = this.node;
					// Walks both chains upward together; positions match only when every level
					// holds the same entity by reference with the same cursor and both chains end
					// together.
					while (true)
					{
						if (tnode == null && anode == null)
						{
							return true;
						}
						else if (tnode == null || anode == null)
						{
							return false;
						}
						else if (tnode.dataEntity != anode.dataEntity)
						{
							return false;
						}
						else if (tnode.cursor != anode.cursor)
						{
							return false;
						}
						anode = anode.parent;
						tnode = tnode.parent;
					}
				}
			}
		}

		public override bool hasChildren()
		{
			// The root position always reports children; attribute and namespace positions never
			// do.
			return this.type.Equals(XPathNodeType.Element) ? this.node.hasChildren() : this.type.Equals(XPathNodeType.Root);
		}

		public override string ToString()
		{
			// Root and element positions are written as XML with two-space indentation; an
			// IOException yields its message instead.
			if (this.type.Equals(XPathNodeType.Root) || this.type.Equals(XPathNodeType.Element))
			{
				try
				{
					StringWriter str = new StringWriter();
					XmlWriter writer = new XmlWriter(str);
					writer.setIndentation(2);
					this.writeInnerXml(writer);
					return str.ToString();
				}
				catch (java.io.IOException ex)
				{
					java.io.IOException e = ex;
					return e.getMessage();
				}
			}
			else
			{
				// Attribute and namespace positions show their value.
				return this.value();
			}
		}

		/// <summary>
		/// Writes the subtree at the current position by moving this navigator itself and returning
		/// it afterwards; at the root the output is wrapped in document start and end.
		/// </summary>
		[JavaThrownExceptions("1;java/io/IOException;")]
		public virtual void writeInnerXml(XmlWriter writer)
		{
			if (this.type.Equals(XPathNodeType.Root))
			{
				writer.writeStartDocument();
				// The root's only child is the top entity; after writing it, the navigator moves
				// back to the root.
				this.moveToFirstChild();
				this.writeInnerXml(writer);
				this.moveToParent();
				writer.writeEndDocument();
			}
			else
			{
				if (this.type.Equals(XPathNodeType.Element))
				{
					writer.writeStartElement(this.prefix(), this.localName(), this.namespaceURI());
					// In verbose mode every property is written as an attribute; the loop ends on
					// an attribute position, which moveToParent undoes.
					if (this.hasAttributes() && this.verbose)
					{
						for (bool more = this.moveToFirstAttribute(); more; more = this.moveToNextAttribute())
						{
							if (this.isWriteable(this.cursor) || this.verbose)
							{
								writer.writeAttributeString(this.localName(), this.getDataAttributeValue());
							}
						}
						if (this.nodeType().Equals(XPathNodeType.Attribute))
						{
							this.moveToParent();
						}
					}
					else if (this.dataEntity() is DataAttribute && this.dataEntity().entityDefinition().getInfoset().getDataSetDefinition(this.localName()) != null && this.moveToAttribute("tag", null))
					{
						// Reached when not verbose: a DataAttribute whose local name also names a
						// data set definition in its infoset gets just its tag property, then
						// moveToParent returns to the element.
						writer.writeAttributeString("tag", this.getDataAttributeValue());
						this.moveToParent();
					}
					// An attribute holding a database null is marked null="1" and later gets no
					// text.
					if (this.dataEntity() is DataAttribute && ((DataAttribute)this.dataEntity()).isDBNull())
					{
						writer.writeAttributeString("null", "1");
					}
					if (this.hasChildren())
					{
						// Each recursive call returns to the same child, so moveToNext continues
						// the sibling walk, and moveToParent then returns to this element.
						for (bool more = this.moveToFirstChild(); more; more = this.moveToNext())
						{
							this.writeInnerXml(writer);
						}
						this.moveToParent();
					}
					else if (this.dataEntity() is DataAttribute && !((DataAttribute)this.dataEntity()).isDBNull())
					{
						// A leaf attribute's text is its entity's XML string.
						writer.writeString(this.node.dataEntity.toXmlString());
					}
					writer.writeEndElement();
				}
			}
		}

		/// <summary>
		/// A data set is indexed by qualified name; any other entity is taken as a DataAttribute
		/// indexed by the integer parsed from qname, so "3" reads getAt(3), and text that is not a
		/// number raises NumberFormatException. Positions without children read null.
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName("at")]
		public virtual object this[string qname]
		{
			[JavaFlags(4)]
			get
			{
				if (!this.hasChildren())
				{
					return null;
				}
				DataEntity entity = this.dataEntity();
				return entity is DataSet ? ((DataSet)entity)[qname] : ((DataAttribute)entity).getAt(java.lang.Integer.parseInt(qname));
			}

			[JavaFlags(4)]
			set
			{
				// Writes at positions without children are silently dropped.
				if (!this.hasChildren())
				{
					return;
				}
				DataEntity entity = this.dataEntity();
				if (entity is DataSet)
				{
					((DataSet)entity)[qname] = value;
				}
				else
				{
					((DataAttribute)entity).setAt(java.lang.Integer.parseInt(qname), value);
				}
			}
		}

		/// <summary>
		/// Each read returns a new accessor bound to this navigator, not to its current entity.
		/// </summary>
		public virtual DataAttribute.Accessor Attributes
		{
			get
			{
				return new DataNavigator.AttributeAccessor(this);
			}
		}

		/// <summary>
		/// Iterates a clone so this navigator stays put; only DataNode children are collected, each
		/// as its own cloned navigator, so a data set's member attributes are skipped.
		/// </summary>
		public virtual IEnumerable Children
		{
			[JavaFlags(4)]
			get
			{
				if (this.hasChildren())
				{
					java.util.ArrayList list = new java.util.ArrayList();
					DataNavigator nav = (DataNavigator)this.MemberwiseClone();
					bool more = nav.moveToFirstChild();
					while (more)
					{
						if (nav.dataEntity() is DataNode)
						{
							list.add(nav.MemberwiseClone());
						}
						more = nav.moveToNext();
					}
					return new EnumerableImpl(list);
				}
				else
				{
					return EnumerableImpl.EMPTY;
				}
			}
		}

		/// <summary>
		/// The clone is moved to the parent; null comes back only when it cannot move up, as at the
		/// root position.
		/// </summary>
		public virtual DataNavigator Parent
		{
			[JavaFlags(4)]
			get
			{
				DataNavigator par = (DataNavigator)this.MemberwiseClone();
				return (bool)(!par.moveToParent() ? true : false) ? null : par;
			}
		}

		public virtual DataEntity Entity
		{
			[JavaFlags(4)]
			get
			{
				return this.dataEntity();
			}
		}

		public virtual string LocalName
		{
			[JavaFlags(4)]
			get
			{
				return this.localName();
			}
		}

		public virtual string Name
		{
			[JavaFlags(4)]
			get
			{
				return this.name();
			}
		}

		public virtual string Prefix
		{
			[JavaFlags(4)]
			get
			{
				return this.prefix();
			}
		}

		public virtual string NamespaceUri
		{
			[JavaFlags(4)]
			get
			{
				return this.namespaceURI();
			}
		}
	}
}
