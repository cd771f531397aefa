using com.ms.vjsharp.cor;
using java.util;

namespace lornevia.application.ui.thumbnailbar
{
    /**
    *  Interface is implemented by external classes to customize the way in which 
    *  the ThumbnailBar runs.
    *
    * @see ThumbnailBar
    */
    [JavaInterface]
    public interface CustomGroup
    {
        /** This method is called to ask the object which implements this class for
        *  the criteria that thumbnails should be grouped by.
        *
        *  @return HashMap which has values for name and child node key
        *  @see ThumbnailBar
        */
        HashMap getGroupingCriteria(ThumbnailBar thumbnailbar, ArrayList images);
    }
}
