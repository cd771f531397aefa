using lornevia.data;
using lornevia.data.model;

namespace lornevia.application.core.interfaces
{
	/// <summary> Title: Render3DReset
	/// Description: Display DataElement container to access and notify display with display logic  
	/// </summary>
	public interface Render3DReset
	{
        /// This method resets the 2d pixel size with the following rules:
        /// 1.) if resize is smaller than the scaled visible displayed size then
        ///     resize the displayed size to be the smallest dimension
        ///     and return true
        /// 2.) if no range exceeds a seen dimension return false 
		bool resetSize(DataView dv, DataPoint pt);

		/// <summary>
		/// Each reset takes the DataView and a point that drives the adjustment, and returns
		/// whether anything changed.
		/// </summary>
		bool resetCenter(DataView dv, DataPoint pt);
        /// <summary>
        /// This method resets the resizeMode for the DataView object. If resizeMode is "all" or not set then proceed.
        /// Otherwise set resizeMode to "center"
        /// </summary>
        /// <param name="dv">The DataView to check resize parameters of.</param>
        /// <param name="pt">Some vector to adjust the location of the DataView</param>
        /// <returns>therefore returns true if resizeMode is changed.</returns>
		bool resetDisplayedArea(DataView dv, DataPoint pt);

		bool resetOrientation(DataView dv, DataPoint pt);
		bool resetThickness(DataView dv, DataPoint pt);
		bool resetPixelRange(DataView dv, DataPoint pt);
		bool resetGLTrafos(DataView dv, DataPoint pt);
		bool resetBackground(DataView dv, DataPoint pt);
	}
}
