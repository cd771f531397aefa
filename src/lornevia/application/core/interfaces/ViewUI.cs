using System.Windows.Forms;


namespace lornevia.application.core.interfaces
{
	/// <summary> Title: ViewUI
	/// Description: 
	/// </summary>
	public interface ViewUI
	{
		/// <summary>
		/// Called when this view gains or loses selection.
		/// </summary>
		void selected(bool selected);
	}
}
