/*
 * Feeds dataset events to an outer transformer in one of two modes. When a series node is given,
 * attributes and sequences pass straight through, and ending a dataset appends four tags read from
 * that node, its parent and its grandparent. Without one, attributes and sequence items are
 * gathered into a tree of data sets, using a stack of enclosing sets. The whole tree is then
 * replayed into the outer transformer when the dataset ends. Each endSequence pops the set its
 * beginSequence pushed, so the two calls must pair up.
 */
using lornevia.data.dicom;

namespace lornevia.data.dicom
{
	
	using lornevia.data;
	using lornevia.data.model;
	using lornevia.core;
	using lornevia.util;
	
	using ArrayList = java.util.ArrayList;
	using AtomicUpdateable = lornevia.util.AtomicUpdateable;
	using InnerAttribute = com.ms.vjsharp.cor.InnerAttribute;
	using JavaFlags = com.ms.vjsharp.cor.JavaFlagsAttribute;
	using JavaInterfaces = com.ms.vjsharp.cor.JavaInterfacesAttribute;
	using JavaInterface = com.ms.vjsharp.cor.JavaInterfaceAttribute;
	using JavaThrownExceptions = com.ms.vjsharp.cor.JavaThrownExceptionsAttribute;
	/// <summary> Flattens a dataset structure to an attribute set structure.
	/// Multiple sequences are allowed.
	/// </summary>
	
	[JavaInterfaces("1;lornevia/data/DataTransformer;")]
	public partial class DcmMultisetTransformer:lornevia.data.DataTransformer
	{
		
		/// <summary>
		/// Pass-through mode: the series node stays the context for every dataset, and reset keeps
		/// it.
		/// </summary>
		public DcmMultisetTransformer(lornevia.data.DataTransformer outer, lornevia.data.model.DataNode series)
		{
			this.stack = new ArrayList();
			this.outer = outer;
			this.context = series;
			this.expand = false;
		}
		
		public DcmMultisetTransformer(lornevia.data.DataTransformer outer)
		{
			this.stack = new ArrayList();
			this.outer = outer;
			this.context = ContextBroker.infospace().createDataSet(Dicom.Code);
			this.expand = true;
		}
		
		/// <summary>
		/// In collecting mode, a value that is not Bulk must already be a DataAttribute. Bulk
		/// values are wrapped in a new attribute that carries the tag.
		/// </summary>
		public virtual void  addAttribute(int tag, System.Object value)
		{
            if (expand)
            {
                if (value is Bulk)
                {
                    DataAttribute attribute = ContextBroker.infospace().createDataAttribute(tag);
                    attribute.set(value);
                    value = attribute;
                }
                context.set((DataAttribute)value);
            }
            else
            {
                outer.addAttribute(tag, value);
            }
		}
		
		public virtual void  endDataset()
		{
			if (expand)
			{
				// Replays the gathered tree, then starts an empty set so the next dataset does not
				// inherit its attributes.
				endDataset(context);
				context = ContextBroker.infospace().createDataSet(Dicom.Code);
			}
			else if (context != null)
			{
				DataNode node = (DataNode) context;
				outer.addAttribute(0x0020000E, node.get(0x0020000E));
				node = node.getParent();
				outer.addAttribute(0x0020000D, node.get(0x0020000D));
				node = node.getParent();
				outer.addAttribute(0x00100010, node.get(0x00100010));
				outer.addAttribute(0x00100020, node.get(0x00100020));
			}
			outer.endDataset();
		}
		
		/// <summary>
		/// Walks one data set in iteration order. Each sequence item gets its own beginSequence and
		/// endSequence on the outer transformer, so a sequence with two items yields two pairs with
		/// the same tag. When the outer transformer refuses beginSequence, that item and everything
		/// beneath it are skipped.
		/// </summary>
		private void  endDataset(DataSet dataset)
		{
			java.util.Iterator iterator = dataset.iterator();
			while (iterator.hasNext())
			{
				DataAttribute attribute = (DataAttribute) iterator.next();
				if (attribute is SequenceAttribute)
				{
					java.util.Iterator iter = attribute.iterator();
					while (iter.hasNext())
					{
						DataSet item = (DataSet) iter.next();
						if (outer.beginSequence(attribute.tag()))
						{
							endDataset(item);
							outer.endSequence();
						}
					}
				}
				else
					outer.addAttribute(attribute.tag(), attribute);
			}
		}
		
		public virtual void  reset()
		{
			stack.clear();
			if (expand)
				context = ContextBroker.infospace().createDataSet(Dicom.Code);
			outer.reset();
		}
		
		/// <summary>
		/// Collecting mode accepts every sequence. The new item set is attached under the tag, the
		/// current set is pushed, and the item becomes the target of addAttribute.
		/// </summary>
		public virtual bool beginSequence(int tag)
		{
            if (expand)
            {
                DataSet dataset = new DataSet(context.definition());
                context.add(tag, dataset);
                stack.add(context);
                context = dataset;
                return true;
            }
            else
            {
                return outer.beginSequence(tag);
            }
		}
		
		public virtual void  endSequence()
		{
            if (expand)
            {
                context = (DataSet)stack.remove(stack.size() - 1);
            }
            else
            {
                outer.endSequence();
            }
		}
		
		public virtual void  beginDataset(System.String type)
		{
			outer.beginDataset(type);
		}
		
		public virtual void  beginUpdate()
		{
            outer.beginUpdate();
		}
		
		public virtual void  endUpdate()
		{
            outer.endUpdate();
		}
	}
}
