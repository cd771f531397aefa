using lornevia.data;
using lornevia.data.model;

namespace lornevia.application.core.interfaces
{
	/// <summary> Title: Render2DReset
	/// Description: Display DataElement container to access and notify display with display logic  
	/// 
	/// </summary>
	public interface Render2DReset
	{

        /// <summary>
        /// This method sets the resizeType for the dataview based on the parameters. The force parameter forces the dataview
        /// to match the parameter.
        /// </summary>
        /// <param name="dv">The DataView in question</param>
        /// <param name="force">This set's the dv resizeType to the param value if true.</param>
		bool resetDisplayedArea(DataView dv,bool force);

		/// <summary>
		/// Each reset returns a bool indicating whether the DataView was changed.
		/// </summary>
		bool resetWidthLevel(DataView dv);
		bool resetRotation(DataView dv);
	}
}
