using com.ms.vjsharp.cor;
using java.util;

namespace lornevia.application.ui.spy.events
{
    /** An interface implemented by classes that wish to listen for
    * SpyEvents.
    * @see SpyEvent
    */
    [JavaInterface]
    [JavaInterfaces("1;java/util/EventListener;")]
    public interface SpyListener : EventListener
    {
        /** This method is called when a Spy Event has occurred.
        * @param e The SpyEvent passed.
        * @see SpyEvent
        */
        void  occurred(SpyEvent e);
    }
}
