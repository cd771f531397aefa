/*
 * Builds a DataSet tree from transformer events. beginDataset creates the root from the infospace
 * when none was given; beginSequence pushes the current dataset and makes a new item the target;
 * endSequence pops back to it; addAttribute sets values on whichever dataset is current. The
 * sequences stack must stay balanced, and an endSequence with nothing pushed throws.
 */
using java.lang;
using java.util;
using lornevia.data.model;
using lornevia.core;

namespace lornevia.data.dicom
{
	
	/// <summary> Transformer for transferring events from some source to a DataSet.
    /// </summary>

	public class DatasetTransformer:DataTransformer
	{
        /// <summary> Root DataSet </summary>
        public DataSet dataset;

        /// <summary> Sequences stack for tracking of (SQ) sequences.</summary>
        public Stack sequences;

		public DatasetTransformer(DataSet dataset)
		{
			this.sequences = new Stack();
			this.dataset = dataset;
		}
		
		public virtual DataSet getDataset()
		{
			return dataset;
		}
		
		public virtual void  beginUpdate()
		{
            dataset.beginUpdate();
		}
		
		public virtual void  endUpdate()
		{
            dataset.endUpdate();
		}
		
		public virtual void  beginDataset(System.String type)
		{
			// Only a missing root is created, so later beginDataset calls, including ones for
			// nested items, leave the current target unchanged.
			if (dataset == null)
			{
				dataset = ContextBroker.infospace().createDataSet(type);
				if (dataset == null)
					throw new IllegalStateException("Unknown dataset type " + type);
			}
		}
		
		public virtual void  endDataset()
		{
		}

		public virtual bool beginSequence(int tag)
		{
			AttributeDefinition def = dataset.infospace().getAttributeDefinition(tag);
			// Returning false for an unknown tag lets a caller such as
			// TransferSynchronizer.playback skip events up to the matching endSequence.
			if (def == null)
			{
                return false;
			}
			
			// Tag was found and it is (SQ).
			SequenceAttribute seq = (SequenceAttribute) dataset.get(tag);
			if (seq == null)
			{
				// The tag is set with null and read back, so the item is added to the attribute
				// the dataset now holds.
				dataset.set(tag, null);
				seq = (SequenceAttribute) dataset.get(tag);
			}

			// The parent is pushed before switching targets so endSequence can restore it.
			sequences.push(dataset);
            DataSetDefinition nested = null;
            if (def.getNestedDataSetDefinitions().Length > 0)
            {
                nested = def.getNestedDataSetDefinitions()[0];
            } 
            else
            {
                // Default for anonymous sequences is that it contains Code's
                nested = def.getInfoset().getDataSetDefinition("Code");
            }
			dataset = new DataSet(nested);

            // Tag (SQ) must always have at least 1 item.
			seq.add(dataset);
            return true;
		}

		public virtual void  endSequence()
		{
			if (this.sequences.size() == 0)
			{
				throw new java.lang.IllegalStateException();
			}
			dataset = (DataSet) sequences.pop();
		}
		
		public virtual void  addAttribute(int tag, System.Object value)
		{
			DataAttribute deast = null;
			if (value is DataAttribute)
			{
				deast = (DataAttribute) value;
			}
			else
			{
				// Raw values are built from the tag's definition; a null result is dropped.
				deast = DataCluster.createAttribute(dataset.infospace().getAttributeDefinition(tag), value);
			}
			if (deast != null)
			{
				dataset.set(deast);
			}
		}
		
		public virtual void  reset()
		{
			// Only the stack is cleared; the current dataset stays, even if it is a nested item.
			this.sequences.clear();
		}
	}
}
