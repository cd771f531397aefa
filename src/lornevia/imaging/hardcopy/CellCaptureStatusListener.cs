namespace lornevia.imaging.hardcopy
{
    /// <summary>
    /// Receives updates from the slow process of capturing a paged set of
    /// cell displays as images.
    /// </summary>
    public interface CellCaptureStatusListener {
        /// <summary>
        /// Called once before any progress update for a capture run; the percent passed to
        /// captureInProgress is meant to run from zero to 100.
        /// </summary>
        void captureBegun(FilmComposerDlg source);
        void captureInProgress(FilmComposerDlg source, int percent);
        void captureComplete(FilmComposerDlg source); 
    }
}
