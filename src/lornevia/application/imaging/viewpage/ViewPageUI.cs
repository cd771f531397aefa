using System.Windows.Forms;

namespace lornevia.application.imaging.viewpage
{
	/// <summary>
	/// UI side of the view page. The object returned by addPage is the handle later passed to
	/// removePage and selectPage, and the core never inspects it.
	/// </summary>
	[com.ms.vjsharp.cor.JavaInterface()]
	public interface ViewPageUI
	{
        #region Public methods

        /// <summary>Adds a page to the UI.</summary>
        /// <param name="name">the name of the page.</param>
        /// <returns>an object that represents the page in the UI.</returns>
        object addPage(string name);

        /// <summary>Removes a page from the UI.</summary>
        /// <param name="page">the page to remove.</param>
        void removePage(object page);

        /// <summary>Selects a page in the UI.</summary>
        /// <param name="page">the page to select.  If <b>page</b> is <b>null</b>, no page is displayed.</param>
        void selectPage(object page);

        /// <summary>
        /// Refresh the current selected page UI
        /// </summary>
        void refreshCurrentPage();

        /// <summary>
        /// Get the current selected page
        /// </summary>
        /// <returns>The Control of current selected ProtocolPage</returns>
        ProtocolPage getCurrentPage();

        /// <summary>
        /// Highlight the top left viewport
        /// </summary>
        void highlightTopLeftViewport();

        #endregion Public methods
	}
}
