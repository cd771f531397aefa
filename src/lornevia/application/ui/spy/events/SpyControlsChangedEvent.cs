/*
 * Event type whose source is a SpyControls instance; it adds nothing to SpyControlsEvent.
 */
using java.util;

namespace lornevia.application.ui.spy.events
{
   
    public class SpyControlsChangedEvent : SpyControlsEvent
    {
        public SpyControlsChangedEvent(SpyControls spyControls)
            : base(spyControls)
        {
        }
    }
}
