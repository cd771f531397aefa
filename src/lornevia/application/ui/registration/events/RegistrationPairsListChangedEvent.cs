/*
 * Event carrying only its Registration source; its type alone signals a change to the pairs list.
 */
using com.ms.vjsharp;
using lornevia.application.ui.registration;
namespace lornevia.application.ui.registration.events
{
    public class RegistrationPairsListChangedEvent : RegistrationEvent
    {
        public RegistrationPairsListChangedEvent(Registration registration) : base(registration)
        {
        }
    }
}
