/*
 * Event carrying only its Registration source; its type alone tells listeners that a calculation
 * completed.
 */
using com.ms.vjsharp;
using lornevia.application.ui.registration;
namespace lornevia.application.ui.registration.events
{
    public class RegistrationCalcCompletedEvent : RegistrationEvent
    {
        public RegistrationCalcCompletedEvent(Registration registration) : base(registration)
        {
        }
    }
}
