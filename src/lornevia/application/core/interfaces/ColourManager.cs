using lornevia.data.model;

namespace lornevia.application.core.interfaces
{
	/// <summary> Title: Displaying Colour Manager Interface
	/// Description: </summary>
	public interface ColourManager
	{
		/// <summary>
		/// Colour schemes available for display.
		/// </summary>
		java.util.Map getSchemes();
	}
}
