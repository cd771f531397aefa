using System.ComponentModel;
using System.Windows.Forms;
using lornevia.application.ui.studylistbrowser.filters;

namespace lornevia.application.ui.studylistbrowser
{
	/// <summary>
	/// A toolbar button holding a saved filter, labelled by its UI name, with its description in
	/// Tag.
	/// </summary>
	public class FilterToolbarButton : System.Windows.Forms.ToolBarButton
	{
		private Filter m_Filter = null;

		private System.ComponentModel.Container components = null;
	
		/// <summary>
		/// The filter must not be null, since its name is read before the constructor body runs.
		/// </summary>
		public FilterToolbarButton(Filter filter) : base(filter.getUIName())
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			m_Filter = filter;
			this.Tag = filter.getDescription();
		}


		public virtual Filter getFilter()
		{
			return m_Filter;
		}
	
		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
		}
		#endregion
	}
}
