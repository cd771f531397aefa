/*
 * Event carrying only its Registration source; its type alone signals a change of status.
 */
using com.ms.vjsharp;
using lornevia.application.ui.registration;
namespace lornevia.application.ui.registration.events
{
    public class RegistrationStatusChangedEvent : RegistrationEvent
    {
        public RegistrationStatusChangedEvent(Registration registration) : base(registration)
        {
        }
    }
}
