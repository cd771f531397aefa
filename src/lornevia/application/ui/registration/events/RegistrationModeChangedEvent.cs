/*
 * Event carrying only its Registration source; its type alone signals a change of mode.
 */
using com.ms.vjsharp;
using lornevia.application.ui.registration;
namespace lornevia.application.ui.registration.events
{
    public class RegistrationModeChangedEvent : RegistrationEvent
    {
        public RegistrationModeChangedEvent(Registration registration) : base(registration)
        {
        }
    }
}
