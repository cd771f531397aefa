/*
 * Presents a data set and the DataNode tree around it as a single attribute source. The
 * constructor keeps a copy of the argument and, when the argument is a DataNode, walks down first
 * children to a leaf. Each lookup checks the copy first, then climbs from that leaf through every
 * parent and returns the first match, so values in the copy win over node values. The iterator
 * yields the copy's attributes, then each node's attributes from the leaf upward, skipping the
 * node the composite was built from.
 */
using System;
using com.ms.vjsharp.lang;
using lornevia.data.model;
namespace lornevia.data.imagemanager
{
	[com.ms.vjsharp.cor.JavaInterfaces("1;lornevia/data/imagemanager/IndexerSchema+Composite;")]
	public class InstanceComposite : IndexerSchema.Composite
	{
		/// <summary>
		/// Copy made in the constructor; addSuplementalAttribute writes only here, so added values
		/// are found before any node value.
		/// </summary>
		public readonly DataSet set;

		/// <summary>
		/// Deepest node reached by following first children from the argument, e.g. argument A with
		/// child B with child C gives C. It is null when the argument is not a DataNode, and then
		/// lookups and iteration use only set.
		/// </summary>
		public readonly DataNode leafNode;

		/// <summary>
		/// The argument when it is a DataNode, else null. CompositeIterator skips this node while
		/// climbing; the lookup methods do not.
		/// </summary>
		private DataNode sourceNode;

		public InstanceComposite(DataSet set)
		{
			DataNode me;
			sourceNode = null;
			this.set = (DataSet) set.copy();
			me = null;
			if (set is DataNode)
			{
				me = (DataNode) set;
				sourceNode = me;
				// Only the first child is followed at each level, so siblings are never part of
				// the search path.
				while (me.children().size() > 0)
				{
					me = (DataNode) me.children().get(0);
				}
			}
			leafNode = me;
		}

		public virtual void addSuplementalAttribute(int tag, System.Object value)
		{
			set.set(tag, value);
		}

		public virtual System.String getSopInstanceUID()
		{
			return (System.String) getAt(lornevia.data.dicom.Dicom.sopInstanceUid, 0, null);
		}

		public virtual System.String getSeriesUID()
		{
			return (System.String) getAt(lornevia.data.dicom.Dicom.seriesInstanceUid, 0, null);
		}

		public virtual System.String getStudyUID()
		{
			return (System.String) getAt(lornevia.data.dicom.Dicom.studyInstanceUid, 0, null);
		}

		/// <summary>
		/// When a node holds the tag, that node's own getAt decides the index and default handling;
		/// defaultValue is returned only when neither the copy nor any node from the leaf up holds
		/// the tag.
		/// </summary>
		public virtual System.Object getAt(int tag, int index, System.Object defaultValue)
		{
			if (set.contains(tag))
			{
				return set.getAt(tag, index, defaultValue);
			}
			for (DataNode n = leafNode; n != null; n = n.getParent())
			{
				if (n.contains(tag))
				{
					return n.getAt(tag, index, defaultValue);
				}
			}
			return defaultValue;
		}

		public virtual bool contains(int tag)
		{
			if (set.contains(tag))
			{
				return true;
			}
			for (DataNode n = leafNode; n != null; n = n.getParent())
			{
				if (n.contains(tag))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Same search order as getAt(tag, index, defaultValue), but returns the attribute itself
		/// and null when nothing holds the tag.
		/// </summary>
		public virtual DataAttribute getAt(int tag)
		{
			if (set.contains(tag))
			{
				return set.get(tag);
			}
			for (DataNode n = leafNode; n != null; n = n.getParent())
			{
				if (n.contains(tag))
				{
					return n.get(tag);
				}
			}
			return null;
		}

		public virtual java.util.Iterator iterator()
		{
			return new InstanceComposite.CompositeIterator(this);
		}

		[com.ms.vjsharp.cor.JavaFlags(4227077)]
		[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
		public virtual System.Object MemberwiseClone()
		{
			ObjectImpl.clone(this);
			return base.MemberwiseClone();
		}

		[com.ms.vjsharp.cor.JavaFlags(4227073)]
		public override System.String ToString()
		{
			return ObjectImpl.jloToString(this);
		}

		[com.ms.vjsharp.cor.JavaInterfaces("1;java/util/Iterator;")]
		[com.ms.vjsharp.cor.JavaFlags(34)]
		[com.ms.vjsharp.cor.InnerAttribute]
		private class CompositeIterator : java.util.Iterator
		{
			private java.util.Iterator inner;

			private DataNode currentNode;

			[com.ms.vjsharp.cor.JavaFlags(32770)]
			[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
			private InstanceComposite owner;

			public CompositeIterator(InstanceComposite a)
			{
				owner = a;
				if (a == null)
				{
					ObjectImpl.getClass(a);
				}
				inner = null;
				currentNode = null;
				inner = a.set.iterator();
			}

			/// <summary>
			/// After inner runs dry, hasNext moves to the next node, swaps in its iterator and
			/// calls itself, so nodes with no attributes are passed over until one has some or the
			/// parent chain ends. With source A, child B and leaf C, the order is the copy, C, B,
			/// then A's parent, since A is skipped.
			/// </summary>
			public virtual bool hasNext()
			{
				if (inner.hasNext())
				{
					return true;
				}
				if (currentNode == null)
				{
					if (owner.leafNode == null)
					{
						return false;
					}
					currentNode = owner.leafNode;
				}
				else
				{
					currentNode = currentNode.getParent();
					if (currentNode == null)
					{
						return false;
					}
				}
				// When the leaf is the source node itself, as when the argument has no children,
				// the first step lands here and moves straight to its parent.
				if (currentNode == owner.sourceNode)
				{
					currentNode = currentNode.getParent();
					if (currentNode == null)
					{
						return false;
					}
				}
				inner = currentNode.iterator();
				return hasNext();
			}

			public virtual System.Object next()
			{
				return inner.next();
			}

			public virtual void remove()
			{
				throw new java.lang.UnsupportedOperationException();
			}

			[com.ms.vjsharp.cor.JavaFlags(4227077)]
			[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
			public virtual System.Object MemberwiseClone()
			{
				ObjectImpl.clone(this);
				return base.MemberwiseClone();
			}

			[com.ms.vjsharp.cor.JavaFlags(4227073)]
			public override System.String ToString()
			{
				return ObjectImpl.jloToString(this);
			}
		}
	}
}
