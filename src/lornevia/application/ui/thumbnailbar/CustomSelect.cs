using com.ms.vjsharp.cor;

namespace lornevia.application.ui.thumbnailbar
{
    /// <summary>
    /// Selects which thumbnails are custom selected. Runs on the same thread as the rest of the
    /// program, so queries should stay short; return true only if the tabs changed.
    /// </summary>
    [JavaInterface]
    public interface CustomSelect
    {
        /** This method is designed to allow external classes which implement this method
        *  to query the database (or do other stuff to) to select which thumbnails should
        *  be custom selected.
        *
        *  It is important that only independent querys are run (from a preformance standpoint) 
        *  as this method is run in the same thread as the rest of the program. 
        *
        *  @return boolean specifying whether to update the tabs.  If this method was
        *  just an effeciency thing then it returns false, if it changed the tabs returns true
        *
        *  @see ThumbnailBar
        */
        bool updateCustomSelectedThumbnails(ThumbnailBar thumbnailbar);
    }
}
