using com.ms.vjsharp.cor;
using java.util;

namespace lornevia.application.ui.spy.events
{
    /** An interface implemented by classes that wish to listen for
    * SpyControlEvents.
    */
    [JavaInterface]
    [JavaInterfaces("1;java/util/EventListener;")]
    public interface SpyControlsListener : EventListener
    {
        /** This method is called when a Spy Control Event has occurred.
        * @param e The SpyControlEvent passed.
        * @see SpyControlsEvent
        */
        void  occurred(SpyControlsEvent e);
    }
}
