namespace lornevia.data.model
{
	public partial class DataSet
	{
		/// <summary>
		/// Puts an empty attribute of the tag (as the infospace defines it) with the given type code
		/// into this data set, in place of one it holds.
		/// </summary>
		public virtual void define(int tag, int typeCode)
		{
			define(tag, typeCode, 0);
		}

		/// <summary>The same, with room made for size values (each null until set).</summary>
		public virtual void define(int tag, int typeCode, int size)
		{
			DataAttribute attribute = infospace().createDataAttribute(tag, typeCode);
			attribute.alloc(size);
			set(attribute);
		}

		/// <summary>
		/// Binary search of the attributes by tag, in DICOM order (tags compare as unsigned
		/// values). Returns the position of the tag, or -(insertion point + 1) when it is absent.
		/// </summary>
		private int index(int tag)
		{
			uint key = (uint)tag;
			int low = 0;
			int high = count - 1;
			
			while(low <= high)
			{
				int mid = (low + high) >> 1;
				
				uint midTag = (uint)attributes[mid].tag();
				
				if(midTag < key)
				{
					low = mid + 1;
				}
				else if(midTag > key)
				{
					high = mid - 1;
				}
				else
				{
					return mid;
				}
			}
			
			return -(low + 1);
		}
	}
}
