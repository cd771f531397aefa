/*
 * Collects state changes of an abstract source of data nodes and delivers them to listeners in
 * batches as one ChangeEvent. recordChange and recordChanges append Change items to a pending
 * list, but only while some listener is registered. raise hands the whole list to every listener
 * once no update is deferred. beginUpdate and endUpdate nest deferrals and raise on the outermost
 * end. Members are built by climbing each content node to its DICOM root ancestor and flattening
 * each distinct root's subtree.
 */
using System.Collections;

namespace lornevia.data
{
	using Dicom = lornevia.data.dicom.Dicom;
	using DataNode = lornevia.data.model.DataNode;
	using DataSet = lornevia.data.model.DataSet;
	using DataSetDefinition = lornevia.data.model.DataSetDefinition;
	using Infospace = lornevia.data.model.Infospace;
	using StateChange = lornevia.data.model.StateChange;
	using StateTransition = lornevia.data.model.StateTransition;
	using AtomicUpdateable = lornevia.util.AtomicUpdateable;
	using ContextBroker = lornevia.core.ContextBroker;
	using Enumerator = lornevia.util.Enumerator;
	using EventMulticaster = lornevia.util.EventMulticaster;
	using IntEnum = lornevia.util.IntEnum;

	public abstract class DataSource : DataSourceBase, AtomicUpdateable, IEnumerable
	{
		/// <summary>
		/// Carries the batch of Change items delivered by one raise; the list passed in becomes the
		/// event's own and is not copied here.
		/// </summary>
		public class ChangeEvent : java.util.EventObject, IEnumerable, java.lang.Iterable
		{
			public java.util.List items;

			public ChangeEvent(object source, java.util.List items) : base(source)
			{
				this.items = items;
			}

			public int Count
			{
				get
				{
					return size();
				}
			}

			public virtual int size()
			{
				return items.size();
			}

			[System.Runtime.CompilerServices.IndexerName("at")]
			public Change this[int index]
			{
				get
				{
					return (Change) items.get(index);
				}
			}

			public virtual Change get(int index)
			{
				return this[index];
			}

			public override string ToString()
			{
				// Each change is written as transition:node followed by a comma, then the last
				// character is overwritten with '}', so two items give "src {Added:a,Removed:b}"
				// and no items turn the '{' itself into '}'.
				java.lang.StringBuffer buf = (new java.lang.StringBuffer(base.ToString())).append(" {");
				for (int index = 0; index < items.size(); index++)
				{
					Change item = get(index);
					buf.append(item.transition().ToString()).append(':').append(item.node()).append(',');
				}
				buf.setCharAt(buf.length() - 1, '}');
				return buf.ToString();
			}

			public virtual IEnumerator GetEnumerator()
			{
				return new Enumerator(iterator());
			}

			public virtual java.util.Iterator iterator()
			{
				return items.iterator();
			}
		}

		/// <summary>
		/// Pairs a transition with the node it concerns; recordChanges gives a Reset change a null
		/// node.
		/// </summary>
		public class Change : StateChange
		{
			private readonly DataNode _node;

			public Change(StateTransition transition, DataNode node) : base(transition)
			{
				_node = node;
			}

			public DataNode Node
			{
				get
				{
					return node();
				}
			}

			public DataNode node()
			{
				return _node;
			}
		}

		public interface ChangeListener : java.util.EventListener
		{
			void occurred(DataSource sender, ChangeEvent e);
		}

		public class EnumiterFactory
		{
			public EnumiterFactory(DataSource source)
			{
			}

			/// <summary>
			/// The source passed to the constructor is not kept; each call wraps the collection in
			/// a new CollectionEnumerable, whose GetEnumerator builds a fresh Enumerator each time.
			/// </summary>
			public virtual IEnumerable getEnumerable(java.util.Collection collection)
			{
				return new CollectionEnumerable(this, collection);
			}

			public class CollectionEnumerable : IEnumerable
			{
				public readonly java.util.Collection collection;

				public CollectionEnumerable(EnumiterFactory factory, java.util.Collection collection)
				{
					this.collection = collection;
				}

				public virtual IEnumerator GetEnumerator()
				{
					return new Enumerator(collection);
				}
			}
		}

		private EnumiterFactory enumiterFactory;

		/// <summary>
		/// Nesting depth of beginUpdate calls; raise sends nothing while it is above zero.
		/// </summary>
		private int deferralCount;

		/// <summary>
		/// Pending Change items; null until the first change is recorded and set back to null when
		/// raise passes them to an event.
		/// </summary>
		private java.util.List changeEventItems;

		private EventMulticaster multicaster = new EventMulticaster();

		private static java.lang.reflect.Constructor enumiterFactoryCtor;

		public abstract Infospace infospace();

		public virtual Infospace Infospace
		{
			get
			{
				return infospace();
			}
		}

		public abstract DataNode sopInstance(SopReference sopref);

		public virtual DataNode sopInstance(string sopInstanceUid, int frame)
		{
			return sopInstance(new SopReference(sopInstanceUid, frame));
		}

		public abstract java.util.Collection content();

		/// <summary>
		/// Member generation and Instances read this rather than content(), so an override changes
		/// both.
		/// </summary>
		public virtual java.util.Collection dicomContent()
		{
			return content();
		}

		public IEnumerable Images
		{
			get
			{
				return (enumiterFactory.getEnumerable(content()));
			}
		}

		public IEnumerable Instances
		{
			get
			{
				return (enumiterFactory.getEnumerable(dicomContent()));
			}
		}

		/// <summary>
		/// generateMembersFromNode walks the tree through this method, so an override here reshapes
		/// every member list.
		/// </summary>
		public virtual java.util.Collection children(DataNode node)
		{
			return (node.children());
		}

		public virtual java.util.Collection members()
		{
			return (generateMembersFromDicomContent());
		}

		public virtual java.util.Collection members(DataSetDefinition def)
		{
			return (generateMembersFromDicomContent(def));
		}

		public virtual IEnumerator GetEnumerator()
		{
			return new Enumerator((content()).iterator());
		}

		public virtual void recordChange(StateTransition transition, DataNode node)
		{
			// With no listener, nothing is recorded, so changes made before a listener is added
			// are never reported.
			if (multicaster.isEmpty())
			{
				return;
			}
			Change item = new Change(transition, node);
			if (changeEventItems == null)
			{
				changeEventItems = new java.util.ArrayList();
			}
			changeEventItems.add(item);
		}

		public virtual void recordChange(ChangeEvent e)
		{
			if (multicaster.isEmpty())
			{
				return;
			}
			if (changeEventItems == null)
			{
				changeEventItems = new java.util.ArrayList();
			}
			// The event's items are appended in order after any pending ones and go out with the
			// next raise.
			changeEventItems.addAll(e.items);
		}

		public virtual void clearChanges()
		{
			if (changeEventItems != null)
			{
				changeEventItems.clear();
			}
		}

		/// <summary>
		/// Diffs the key sets of the two maps. For example, old {a, b} and new {b, c} record
		/// Removed a, then Added c.
		/// </summary>
		public virtual void recordChanges(java.util.Map newMap, java.util.Map oldMap)
		{
			if (multicaster.isEmpty())
			{
				return;
			}
			// A missing or empty map on either side drops earlier pending items and records a
			// single Reset with a null node.
			if (newMap == null || oldMap == null || newMap.size() == 0 || oldMap.size() == 0)
			{
				clearChanges();
				recordChange(StateTransition.Reset, null);
				return;
			}
			int removals = 0;
			java.util.Iterator n = (oldMap.keySet()).iterator();
			while (n.hasNext())
			{
				DataNode image = (DataNode)n.next();
				if (!(newMap.containsKey(image)))
				{
					recordChange(StateTransition.Removed, image);
					removals++;
				}
			}
			// Removals equal to the old size mean no old key survived, so the Removed items just
			// recorded are replaced by one Reset.
			if (removals == oldMap.size())
			{
				clearChanges();
				recordChange(StateTransition.Reset, null);
				return;
			}
			java.util.Iterator i = (newMap.keySet()).iterator();
			while (i.hasNext())
			{
				DataNode image = (DataNode)i.next();
				if (!(oldMap.containsKey(image)))
				{
					recordChange(StateTransition.Added, image);
				}
			}
		}

		/// <summary>
		/// The sender and event source used by raise.
		/// </summary>
		public virtual DataSource eventOwner()
		{
			return this;
		}

		public virtual void raise()
		{
			if (deferralCount == 0 && changeEventItems != null && changeEventItems.size() > 0)
			{
				// The list is taken and the field nulled before any listener runs, so changes a
				// listener records go into a new list for a later raise.
				java.util.List items = changeEventItems;
				changeEventItems = null;
				ChangeEvent e = new ChangeEvent(eventOwner(), items);
				foreach (java.util.EventListener listener in multicaster.invocations())
				{
					((ChangeListener) listener).occurred(eventOwner(), e);
				}
			}
		}

		public virtual void addListener(ChangeListener listener)
		{
			multicaster.add(listener);
		}

		public virtual void removeListener(ChangeListener listener)
		{
			multicaster.remove(listener);
		}

		public virtual bool hasListener(ChangeListener listener)
		{
			return (multicaster.contains(listener));
		}

		public bool isDeferred()
		{
			return (deferralCount > 0);
		}

		public int deferral()
		{
			return deferralCount;
		}

		/// <summary>
		/// Falls back to ContextBroker.infospace() when this source has none. Each content node
		/// climbs parents until its definition derives from the Dicom.Root definition or it has no
		/// parent, so a node with no such ancestor contributes its topmost ancestor. Roots are kept
		/// once each, in first-seen order.
		/// </summary>
		public virtual java.util.List generateMembersFromDicomContent()
		{
			Infospace space = infospace();
			if (space == null)
			{
				space = ContextBroker.infospace();
			}
			DataSetDefinition rootDef = space.getDataSetDefinition(Dicom.Root);
			java.util.Collection content = dicomContent();
			java.util.List roots = new java.util.ArrayList();
			java.util.List members = new java.util.ArrayList();
			java.util.Iterator i = content.iterator();
			while (i.hasNext())
			{
				DataNode entity = (DataNode)i.next();
				DataNode node = entity;
				while ((node.getParent() != null) && !(node.definition().isDerivedFrom(rootDef)))
				{
					node = node.getParent();
				}
				if (!(roots.contains(node)))
				{
					roots.add(node);
				}
			}
			java.util.Iterator j = roots.iterator();
			while (j.hasNext())
			{
				DataNode root = (DataNode)j.next();
				members.addAll(generateMembersFromNode(root));
			}
			return members;
		}

		/// <summary>
		/// Keeps, in order, the members whose definition derives from def.
		/// </summary>
		public virtual java.util.List generateMembersFromDicomContent(DataSetDefinition def)
		{
			java.util.List members = generateMembersFromDicomContent();
			java.util.List subset = new java.util.ArrayList();
			java.util.Iterator i = members.iterator();
			while (i.hasNext())
			{
				DataSet member = (DataSet)i.next();
				if (member.definition().isDerivedFrom(def))
				{
					subset.add(member);
				}
			}
			return subset;
		}

		/// <summary>
		/// Preorder flattening: a root r with children s1 (holding i1 and i2) and s2 gives [r, s1,
		/// i1, i2, s2].
		/// </summary>
		public virtual java.util.List generateMembersFromNode(DataNode node)
		{
			java.util.List members = new java.util.ArrayList();
			members.add(node);
			java.util.Iterator i = (children(node)).iterator();
			while (i.hasNext())
			{
				DataNode child = (DataNode)i.next();
				members.addAll(generateMembersFromNode(child));
			}
			return members;
		}

		public virtual void beginUpdate()
		{
			deferralCount++;
		}

		public virtual void endUpdate()
		{
			// An endUpdate without a matching beginUpdate throws IllegalStateException and leaves
			// the count at zero.
			if (deferralCount == 0)
			{
				throw new java.lang.IllegalStateException();
			}
			deferralCount += -1;
			// Only the outermost end raises: begin, begin, end leaves the count at 1 with no
			// raise, and the next end raises.
			if (deferralCount == 0)
			{
				raise();
			}
		}

		public static java.lang.Class EnumeratorFactoryClass
		{
			get
			{
				return enumiterFactoryCtor.getDeclaringClass();
			}
		}

		public override string ToString()
		{
			// Appends the content size, as in "name(12)".
			return (new java.lang.StringBuffer(base.ToString()).append('(').append(content().size()).append(')')).ToString();
		}
	}
}
