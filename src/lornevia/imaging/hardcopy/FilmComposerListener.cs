namespace lornevia.imaging.hardcopy
{
	/// <summary>
	/// Notified by the film composer dialog when it closes, either through cancellation or after
	/// printing.
	/// </summary>
	public interface FilmComposerListener
	{
		/// <summary>
		/// Method used by FilmComposer to notify a listener that it has
		/// been cancelled.
		/// </summary>
		/// <param name="source">The object responsible for this action.</param>
		void cancelled(FilmComposerDlg source);

		/// <summary>
		/// Method used by FilmComposer to notify a listener that it has
		/// been printed.
		/// </summary>
		/// <param name="source">The object responsible for this action.</param>
		void printed(FilmComposerDlg source);
	}
}
