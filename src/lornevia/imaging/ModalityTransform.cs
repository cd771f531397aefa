/*
 * Converts between stored values and modality values, in each direction, using a data set's
 * settings. A null data set returns the input unchanged. If the data set holds a nested item under
 * one tag, both methods use two integer arrays read from that item by getIntArray as a lookup
 * table. Otherwise they apply a linear rescale, with a default slope of 1 and intercept of 0.
 */
namespace lornevia.imaging
{
	public class ModalityTransform
	{
		public static double toPixelValue(lornevia.data.model.DataSet modalityGL, double modalityValue)
		{
			if (modalityGL == null)
			{
				return modalityValue;
			}
			if (modalityGL.contains(2633728))
			{
				lornevia.data.model.DataSet modality = modalityGL.getDataSetAt(2633728, 0);
				// Only element 1 of this array is used, as the value that table index 0 maps to.
				int[] rangeMaxMin = getIntArray(modality, 2633730);
				int[] rangeData = getIntArray(modality, 2633734);
				int pixelValue = 0;
				int i = 0;
				for (; i < rangeData.Length; i++)
				{
					// Exact-equality linear search: with rangeMaxMin[1]=100 and rangeData {5,7,9},
					// input 7 matches i=1 and gives 101.
					if (rangeData[i] == modalityValue)
					{
						pixelValue = rangeMaxMin[1] + i;
						break;
					}
				}
				// An input not found in the table yields 0.
				return pixelValue;
			}
			double rescaleSlope = modalityGL.getDoubleAt(2625619, 0, 1);
			double rescaleIntercept = modalityGL.getDoubleAt(2625618, 0, 0);
			// Inverse of toModalityValue's linear case: slope 2, intercept -1024, value 0 gives
			// 512.
			return (modalityValue - rescaleIntercept) / rescaleSlope;
		}
		
		private static int[] getIntArray(lornevia.data.model.DataSet ds, int tag)
		{
			// The element count comes from sizeOf, and each element is read by its index.
			int size = ds.sizeOf(tag, 0);
			if (size < 0)
			{
				throw new java.lang.NegativeArraySizeException();
			}
			int[] array = new int[size];
			for (int i = 0; i < size; i++)
			{
				array[i] = ds.getIntAt(tag, i);
			}
			return array;
		}
		
		public static double toModalityValue(lornevia.data.model.DataSet modalityGL, double pixelValue)
		{
			if (modalityGL == null)
			{
				return pixelValue;
			}
			if (modalityGL.contains(2633728))
			{
				lornevia.data.model.DataSet modality = modalityGL.getDataSetAt(2633728, 0);
				int[] rangeMaxMin = getIntArray(modality, 2633730);
				int[] rangeData = getIntArray(modality, 2633734);
				// The cast truncates, so 98.7 becomes 98.
				int pixel = (int) pixelValue;
				int index = pixel - rangeMaxMin[1];
				// Out-of-range indexes are clamped to the first or last table entry.
				if (index < 0)
					return rangeData[0];
				else if (index > (rangeData.Length - 1))
					return rangeData[rangeData.Length - 1];
				else
					return rangeData[index];
			}
			double rescaleSlope = modalityGL.getDoubleAt(2625619, 0, 1);
			double rescaleIntercept = modalityGL.getDoubleAt(2625618, 0, 0);
			return rescaleSlope * pixelValue + rescaleIntercept;
		}
	}
}
