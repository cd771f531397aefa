/*
 * Wraps one data-model entity as a node in a browsable tree, and leaves the tree-control work to
 * subclasses (text, image indexes, child nodes, expansion). setSource binds an entity, and
 * contentChanged refreshes the node's text, image and size range from it. When the entity is a
 * DataSet, a DataSentry is attached with a SourceChangeListener, so any change in the set re-runs
 * contentChanged and notifies the registered DataChangedListeners. Children are created lazily by
 * buildChildren. A collapsed node that has children gets one null placeholder child instead.
 */
using System;
using com.ms.vjsharp.cor;
using lornevia.data.dicom;
using lornevia.data.model;
using lornevia.util;

namespace lornevia.util
{
	
	/// <title>ObjectNode</title>
	/// <description>This class creates nodes based in an object</description>
	[JavaFlags(1056)]
	public abstract class ObjectNode
	{
		private const int AttributeImageIndex = 0;
		private const int EntityImageIndex = 1;
		private const int EntityWithChildrenImageIndex = 2;
		/// <summary>
		/// When null, decorate falls back to the entity's plain name.
		/// </summary>
		private readonly ObjectBrowser.Decorator decorator;
		private EventMulticaster multicaster;
		/// <summary>
		/// Set by buildChildren and cleared by contentChanged, so children are rebuilt after every
		/// content change.
		/// </summary>
		private bool childrenCreated;
		private DataEntity reference;
		/// <summary>
		/// Exists only while the source is a DataSet, and is detached whenever the source is
		/// replaced.
		/// </summary>
		private DataSentry sentry;
		private bool attributeReference;
		private bool elementReference;
		private StateChangeListener changeListener;
		/// <summary>
		/// Filled from the attribute definition's occurs limits in contentChanged, and zero for
		/// non-attributes.
		/// </summary>
		private int maxSize;
		private int minSize;
		/// <summary>
		/// While true, SourceChangeListener ignores change events.
		/// </summary>
		private bool updating;
		[JavaFlags(24)]
		public static readonly ObjectBrowser.Decorator DECORATOR;
		/// <summary>
		/// Set to false in the static constructor, so getOrdinal returns an empty string.
		/// </summary>
		private static readonly bool identifyOrdinal;

		public abstract bool isExpanded();

		[JavaFlags(1028)]
		public abstract int getImageIndex();

		[JavaFlags(1028)]
		public abstract void setImageIndex(int index);

		[JavaFlags(1028)]
		public abstract int getSelectedImageIndex();

		[JavaFlags(1028)]
		public abstract void setSelectedImageIndex(int index);

		[JavaFlags(1028)]
		public abstract void addChildNode(DataEntity obj);

		[JavaFlags(1028)]
		public abstract void removeChildNode(ObjectNode node);

		[JavaFlags(1028)]
		public abstract void clearNodes();

		[JavaFlags(1028)]
		public abstract ObjectNode getParent();

		[JavaFlags(1028)]
		public abstract ObjectNode[] getNodes();

		[JavaFlags(1028)]
		public abstract void setText(String text);

		[JavaFlags(1028)]
		public abstract String getText();

		public ObjectNode(ObjectBrowser.Decorator decorator)
		{
			this.multicaster = new EventMulticaster();
			this.childrenCreated = false;
			this.attributeReference = false;
			this.elementReference = false;
			this.changeListener = new SourceChangeListener(this);
			this.updating = false;
			this.decorator = decorator;
		}

		/// <summary>
		/// Steps run in order: children are cleared, the source is unbound (which detaches the
		/// sentry listener), then every event listener is removed from a snapshot array taken from
		/// the multicaster.
		/// </summary>
		public virtual void Dispose()
		{
			this.clearNodes();
			this.setSource(null);
			java.util.EventListener[] listeners = this.multicaster.invocations();
			for (int i = 0;i < listeners.Length;i++)
			{
				this.multicaster.remove(listeners[i]);
			}
			if (this.sentry != (DataSentry) null)
			{
				this.sentry.removeListener(this.changeListener);
				this.sentry = null;
			}
		}

		public virtual void addListener(ObjectNode.DataChangedListener listener)
		{
			if (listener != null)
			{
				this.multicaster.add(listener);
			}
		}

		public virtual void removeListener(ObjectNode.DataChangedListener listener)
		{
			if (listener != null)
			{
				this.multicaster.remove(listener);
			}
		}

        /// <summary>
        /// Each registered listener is cast to DataChangedListener, which holds because addListener
        /// only accepts that type; the source passed on is whatever the caller gives, which from
        /// SourceChangeListener is the listener itself, not the node.
        /// </summary>
        private void raiseDataChangedEvent(Object source)
        {
            var listeners = this.multicaster.invocations();
            foreach (DataChangedListener eventListener in listeners)
                eventListener.dataChanged( source );
            
		}

		public virtual bool isBuilt()
		{
			return this.childrenCreated;
		}

		public virtual bool isAttribute()
		{
			return this.attributeReference;
		}

		public virtual bool isElement()
		{
			return this.elementReference;
		}

		/// <summary>
		/// True when the source has a parent entity, so a root entity is not browsable.
		/// </summary>
		public virtual bool isBrowsable()
		{
			DataNavigator navigator = this.reference.navigator();
			navigator.moveToParent();
			int result;
			if (navigator.dataEntity() == (DataEntity) null)
			{
				result = 0;
			}
			else
			{
				result = 1;
			}
			return result != 0;
		}

		/// <summary>
		/// Re-assigning the same entity does nothing. Otherwise the old sentry is detached before
		/// the new source is classified, and contentChanged always runs afterwards.
		/// </summary>
		public virtual void setSource(DataEntity source)
		{
			if (this.reference != source)
			{
				if (this.sentry != (DataSentry) null)
				{
					this.sentry.removeListener(this.changeListener);
					this.sentry = null;
				}
				this.reference = source;
				if (this.reference != (DataEntity) null)
				{
					this.attributeReference = this.reference is DataAttribute;
					this.elementReference = this.reference is DataSet;
					if (this.isElement())
					{
						DataSet dataSet = (DataSet) this.reference;
						this.sentry = new DataSentry(dataSet);
						this.sentry.addListener(this.changeListener);
					}
				}
				else
				{
					this.attributeReference = (this.elementReference = false);
				}
				this.contentChanged();
			}
		}

		public virtual DataEntity getSource()
		{
			return this.reference;
		}

		[JavaFlags(4)]
		public virtual String[] getValue()
		{
			if (!this.isAttribute())
			{
				throw new java.lang.IllegalArgumentException("ObjectNode is not an attribute");
			}
			DataAttribute attribute = (DataAttribute) this.reference;
			String[] array;
			int num = attribute.size();
			if (num < 0)
			{
				throw new java.lang.NegativeArraySizeException();
			}
			array = new String[num];
			for (int i = 0;i < attribute.size();i++)
			{
				array[i] = attribute.getAt(i).ToString();
			}
			return array;
		}

        /// <summary>
        /// The list starts with this node and then holds only its attribute children, building the
        /// children first if needed. With no source the list is empty.
        /// </summary>
        public virtual java.util.ArrayList getDataNodes()
		{
			java.util.ArrayList result;
			if (this.reference == (DataEntity) null)
			{
                result = new java.util.ArrayList(0);
			}
			else
			{
				if (!this.childrenCreated)
				{
					this.buildChildren();
				}
				ObjectNode[] nodes = this.getNodes();
                java.util.ArrayList childNodes = new java.util.ArrayList(nodes.Length + 1);
				childNodes.add(this);
				for (int i = 0;i < nodes.Length;i++)
				{
					if (nodes[i].isAttribute())
					{
						childNodes.add(nodes[i]);
					}
				}
				result = childNodes;
			}
			return result;
		}

		[JavaFlags(4)]
		public virtual int getMaxSize()
		{
			return this.maxSize;
		}

		[JavaFlags(4)]
		public virtual int getMinSize()
		{
			return this.minSize;
		}

		[JavaFlags(4)]
		public virtual String decorate(DataEntity obj)
		{
			return this.decorator != (ObjectBrowser.Decorator) null?this.decorator.decorate(obj):obj.name();
		}

		[JavaFlags(4)]
		public virtual void contentChanged()
		{
			this.maxSize = (this.minSize = 0);
			if (this.isAttribute())
			{
				AttributeDefinition definition = (AttributeDefinition) this.reference.entityDefinition();
				this.maxSize = definition.getMaxOccurs();
				this.minSize = definition.getMinOccurs();
			}
			// The old children are discarded here, so the tree never keeps nodes for stale
			// entities.
			this.clearNodes();
			this.childrenCreated = false;
			if (this.reference != (DataEntity) null)
			{
				DataNavigator navigator = this.reference.navigator();
				this.setText(this.decorate(this.reference));
				if (this.reference is DataAttribute)
				{
					this.setImageIndex(0);
				}
				else if (navigator.hasChildren())
				{
					this.setImageIndex(2);
				}
				else
				{
					this.setImageIndex(1);
				}
				this.setSelectedImageIndex(this.getImageIndex());
				if (navigator.hasChildren())
				{
					// An expanded node gets real children at once; a collapsed one gets a null
					// placeholder, so the tree can still show it as expandable.
					if (this.isExpanded())
					{
						if (this.childrenCreated)
						{
							navigator.moveToFirstChild();
							int i = 0;
							do
							{
								ObjectNode objectNode = this.getNodes()[i];
								if (objectNode.getSource().Equals(navigator.dataEntity()))
								{
									objectNode.contentChanged();
								}
								else
								{
									objectNode.setSource(navigator.dataEntity());
								}
							}
							while (navigator.moveToNext());
						}
						else
						{
							this.buildChildren();
						}
					}
					else
					{
						this.addChildNode(null);
					}
				}
			}
			else
			{
				// An unbound node shows the literal text "null" with the childless-entity image.
				this.setText("null");
				this.setImageIndex(1);
			}
		}

		private String[] getSubitems()
		{
			String[] array;
			if (this.isAttribute())
			{
				DataAttribute dataAttribute = (DataAttribute) this.reference;
				array = new String[5];
				array[0] = this.getName();
				array[1] = this.getDICOMTag();
				array[2] = this.getRepresentation();
				array[3] = System.Convert.ToString(dataAttribute.size());
				array[4] = ((dataAttribute.size() == 0) ? "" : dataAttribute.ToString());
			}
			else
			{
				array = new String[1];
				array[0] = this.getName();
			}
			return array;
		}

		private void  beginUpdate()
		{
			this.updating = true;
		}

		private void  endUpdate()
		{
			this.updating = false;
		}

		/// <summary>
		/// Adds one child per navigator child, in navigator order. The node is marked built even
		/// when it has no children, so later calls do nothing until contentChanged resets the flag.
		/// </summary>
		public virtual void  buildChildren()
		{
			if (!this.childrenCreated)
			{
				this.clearNodes();
				DataNavigator nav = this.reference.navigator();
				if (nav.hasChildren())
				{
					nav.moveToFirstChild();
					do
					{
						this.addChildNode(nav.dataEntity());
					}
					while (nav.moveToNext());
				}
				this.childrenCreated = true;
			}
		}

		[JavaFlags(0)]
		virtual public String getOrdinal()
		{
			var result = !ObjectNode.identifyOrdinal
				? ""
				: " [" + java.lang.Long.toHexString(this.reference.ordinal()) + "]";
			return result;
		}

		[JavaFlags(0)]
		virtual public String getName()
		{
			var result = this.reference != null
				? this.reference.name() + this.getOrdinal()
				: "";
			return result;
		}

		/// <summary>
		/// Non-attributes and unbound nodes give an empty string; attributes are formatted through
		/// InfosetWriter from their definition.
		/// </summary>
		virtual public String getDICOMTag()
		{
			String result;
			if (this.reference == null || !(this.reference is DataAttribute))
			{
				result = "";
			}
			else
			{
				DataAttribute dataAttribute = (DataAttribute) this.reference;
				result = InfosetWriter.formatTag((AttributeDefinition) dataAttribute.entityDefinition());
			}
			return result;
		}

		[JavaFlags(4)]
		virtual public String getRepresentation()
		{
			String result;
			if (this.reference == null || !(this.reference is DataAttribute))
			{
				result = "";
			}
			else
			{
				DataAttribute dataAttribute = (DataAttribute) this.reference;
				result = InfosetWriter.formatVr(dataAttribute.definition());
			}
			return result;
		}

		[JavaFlags(4)]
		virtual public String getType()
		{
			String result;
			if (this.reference == null || !(this.reference is DataAttribute))
			{
				result = "";
			}
			else
			{
				DataAttribute dataAttribute = (DataAttribute) this.reference;
				result = dataAttribute.elementType().getName();
			}
			return result;
		}

		virtual public String getValueString()
		{
			String result;
			if (this.reference == null || !(this.reference is DataAttribute))
			{
				result = "";
			}
			else
			{
				DataAttribute dataAttribute = (DataAttribute) this.reference;
				result = dataAttribute.toXmlString();
			}
			return result;
		}

		[JavaFlags(4)]
		virtual public int getValueCount()
		{
			int result;
			if (!this.isAttribute())
			{
				result = 0;
			}
			else
			{
				DataAttribute dataAttribute = (DataAttribute) this.reference;
				result = dataAttribute.size();
			}
			return result;
		}

		virtual public DataEntity getParentOfNode()
		{
			DataNavigator dataNavigator = this.reference.navigator();
			dataNavigator.moveToParent();
			return dataNavigator.dataEntity();
		}

		/// <summary>
		/// Climbs parent links while a parent entity exists and returns the last one reached. An
		/// entity with no parent returns itself.
		/// </summary>
		virtual public DataEntity getRootFromNode()
		{
			DataNavigator dataNavigator = this.reference.navigator();
			DataEntity dataEntity = this.reference;
			while (dataNavigator.moveToParent() && dataNavigator.dataEntity() != null)
			{
				dataEntity = dataNavigator.dataEntity();
			}
			return dataEntity;
		}

		/// <summary>
		/// Formats the occurs range: min 1 and max 1 gives "1", min 1 and max 3 gives "1-3", and
		/// min 0 with max Int32.MaxValue gives "0-n".
		/// </summary>
		virtual public String getRange()
		{
			String result;
			if (!this.isAttribute())
			{
				result = "";
			}
			else
			{
				java.lang.StringBuffer stringBuffer = new java.lang.StringBuffer(Convert.ToString(this.getMinSize()));
				if (this.getMinSize() != this.getMaxSize())
				{
					stringBuffer.append("-");
					if (this.getMaxSize() != 2147483647)
					{
						stringBuffer.append(Convert.ToString(this.getMaxSize()));
					}
					else
					{
						stringBuffer.append("n");
					}
				}
				result = stringBuffer.ToString();
			}
			return result;
		}

		[JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
		[JavaFlags(4227077)]
		virtual public Object MemberwiseClone()
		{
			com.ms.vjsharp.lang.ObjectImpl.clone( this );
			return base.MemberwiseClone();
		}

		[JavaFlags(4227073)]
		public override String ToString()
		{
			return com.ms.vjsharp.lang.ObjectImpl.jloToString( this );
		}

		static ObjectNode()
		{
			ObjectNode.DECORATOR = new DefaultDecorator();
			ObjectNode.identifyOrdinal = false;
		}


		[InnerAttribute()]
		[JavaInterfaces("1;lornevia/util/ObjectBrowser+Decorator;")]
		[JavaFlags(32)]
		public class DefaultDecorator:ObjectBrowser.Decorator
		{
			/// <summary>
			/// Appends the value of the first listed tag that the DataSet contains, in array order,
			/// for example "name[ value ]". Entities that are not DataSets, or sets holding none of
			/// the tags, show the bare name.
			/// </summary>
			virtual public String decorate(DataEntity obj)
			{
				java.lang.StringBuffer stringBuffer = new java.lang.StringBuffer(obj.name());
				int[] array;
				array = new int[]{1074352143, 1074221056, 1074221071, 528446, 528432, 1048608};
				if (obj is DataSet)
				{
					DataSet dataSet = (DataSet) obj;
					for (int i = 0;i < array.Length;i++)
					{
						if (dataSet.contains(array[i]))
						{
							stringBuffer.append("[ ").append(dataSet.get(array[i]).toDcmString()).append(" ]");
							break;
						}
					}
				}
				return stringBuffer.ToString();
			}

			public DefaultDecorator() : base()
			{
			}

			[JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
			[JavaFlags(4227077)]
			virtual public Object MemberwiseClone()
			{
				com.ms.vjsharp.lang.ObjectImpl.clone( this );
				return base.MemberwiseClone();
			}

			[JavaFlags(4227073)]
			public override String ToString()
			{
				return com.ms.vjsharp.lang.ObjectImpl.jloToString( this );
			}
		} 



		[JavaInterfaces("1;lornevia/data/model/StateChangeListener;")]
		[JavaFlags(32)]
		[InnerAttribute()]
		public class SourceChangeListener:StateChangeListener
		{
			[JavaFlags(32770)]
			[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
			private ObjectNode owner;

			/// <summary>
			/// Refreshes the owning node first and only then notifies its listeners, so they see
			/// the rebuilt node.
			/// </summary>
			virtual public void  occurred(Object source, StateChangeEvent e)
			{
				if (!this.owner.updating)
				{
					this.owner.contentChanged();
					this.owner.raiseDataChangedEvent(this);
				}
			}

			public SourceChangeListener(ObjectNode owner)
			{
				this.owner = owner;
				if (owner == null)
				{
					com.ms.vjsharp.lang.ObjectImpl.getClass(owner);
				}
			}

			[JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
			[JavaFlags(4227077)]
			virtual public Object MemberwiseClone()
			{
				com.ms.vjsharp.lang.ObjectImpl.clone( this );
				return base.MemberwiseClone();
			}

			[JavaFlags(4227073)]
			public override String ToString()
			{
				return com.ms.vjsharp.lang.ObjectImpl.jloToString( this );
			}
		}

		[JavaInterfaces("1;java/util/EventListener;")]
		[JavaFlags(1545)]
		[JavaInterface]
		public interface DataChangedListener:java.util.EventListener
		{
			/// <summary>
			/// Raised after the owning node has reacted to a change in its DataSet.
			/// </summary>
			void  dataChanged(Object source);
		}
	}
}
