/*
 * Concrete Spy event with the Spy as its source, adding nothing to SpyEvent.
 */
using java.util;

namespace lornevia.application.ui.spy.events
{
   
    public class SpyEntityChangedEvent : SpyEvent
    {
        public SpyEntityChangedEvent(Spy spy) : base(spy)
        {
        }
    }
}
