/*
 * Event carrying only its Registration source; its type alone signals a change in the selected
 * pairs.
 */
using com.ms.vjsharp;
using lornevia.application.ui.registration;
namespace lornevia.application.ui.registration.events
{
    public class RegistrationPairsSelectedChangedEvent : RegistrationEvent
    {
        public RegistrationPairsSelectedChangedEvent(Registration registration) : base(registration)
        {
        }
    }
}
