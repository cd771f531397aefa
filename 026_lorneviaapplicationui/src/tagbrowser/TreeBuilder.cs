namespace lornevia.application.ui.tagbrowser
{
	/// <summary>
	/// Utility methods for constructing trees for TagBrowserDialog.
	/// </summary>
	/// <see cref="TagBrowser"/>
	public class TreeBuilder {
		/// <summary>
		/// Private constructor: the class only holds static helpers and is not meant to be
		/// instantiated.
		/// </summary>
		private TreeBuilder() {}
	}
}
