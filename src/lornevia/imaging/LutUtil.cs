using lornevia.toolkit;
using lornevia.data;
using lornevia.data.model;
namespace lornevia.imaging
{
	/// <summary>
	/// LutUtil is a collection of standard functions that use
	/// a lut (lornevia.data.model.DataSet ) to assign new values for
	/// pixels in image.  These functions are used in applyLut ()
	/// functions in the Image class. LutUtil was created to 
	/// unclutter ApplyLut () functions.
	/// </summary>
	public class LutUtil
	{
		/// <summary>
		/// Delegated object (which apply the lut with algorithm unique
		/// to the data type and representation of the inner array in the 
		/// lornevia.data.arrays.DataArray instance)
		/// </summary>
		/// <param name="lut"> the look up table used to transform the data </param>
		/// <param name="handler">LutUtil.Applier delegate </param>
		/// <param name="calldata"> data used to modify look up in order to increase
		/// or decrease the brightness/contrast of an image. </param>
		public static void applyLut(lornevia.data.model.DataSet lut, LutUtil.Applier handler, object calldata)
		{
			// A missing table or either required element leaves the image untouched; nothing is
			// reported to the caller.
			if (lut == null || !lut.contains(2633730) || !lut.contains(2633734))
			{
				return;
			}
			
			// Only a three-entry descriptor is used; any other size is skipped silently, so the
			// handler never runs.
			if (lut.sizeOf(2633730) == 3)
			{
				// Index 0 of the descriptor is not read here; indices 1 and 2 supply the first
				// input value and bits per value.
				int firstXValue = lut.getIntAt(2633730, 1);
				int numBitsPerDataValue = lut.getIntAt(2633730, 2);
				object lutData = lut.get(2633734).getInnerArray();
				int lutSize = lut.get(2633734).size();
				// The handler receives the raw inner array and must interpret its element type
				// itself.
				handler.apply(firstXValue, numBitsPerDataValue, lutSize, lutData, calldata);
			}
		}


		[com.ms.vjsharp.cor.JavaInterface()]
		public interface Applier
		{
			void  apply(int firstXValue, int numBitsPerDataValue, int lutSize, object lutData, object calldata);
		} 
	}
}
