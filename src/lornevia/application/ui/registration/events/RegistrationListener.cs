using com.ms.vjsharp.cor;
using java.util;

namespace lornevia.application.ui.registration.events
{
    /// <summary>This interface is used to communicate RegistrationEvents
    /// to the implementing class.
    /// </summary>
    /// <seealso cref = "RegistrationEvent">registration.events</seealso>
    [JavaInterface]
    [JavaInterfaces("1;java/util/EventListener;")]
    public interface RegistrationListener : EventListener
    {
        /// <summary>This method is called when a Registration Event has occurred.</summary>
        /// <param id="e">The RegistrationEvent passed.</param>
        /// <see cref="RegistrationEvent"/>
        void  occurred(RegistrationEvent e);
    }
}
