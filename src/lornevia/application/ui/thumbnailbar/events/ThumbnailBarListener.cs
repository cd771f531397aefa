using com.ms.vjsharp.cor;
using java.util;

namespace lornevia.application.ui.thumbnailbar.events
{
    /** This interface is used to communicate ThumbnailBarEvents
    * to the implementing class.
    *
    * @see ThumbnailBarEvent
    */
    [JavaInterface]
    [JavaInterfaces("1;java/util/EventListener;")]
    public interface ThumbnailBarListener : EventListener
    {
        /** This method is called when a ThumbnailBar Event has occurred.
        * @param e The ThumbnailBarEvent passed.
        */
        void  occurred(ThumbnailBarEvent e);
    }
}
