namespace lornevia.application.mirror.ui.tagbrowser
{
    /**
     * Utility class for building trees from the hierarchical grouping fields in DICOM files.
     */
    public class TreeBuilder
    {
        /// <summary>
        /// The private constructor stops instances from being created.
        /// </summary>
        private TreeBuilder() {}
    }
}
