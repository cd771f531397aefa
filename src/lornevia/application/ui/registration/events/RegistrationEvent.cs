/*
 * Abstract base for the registration events: a java.util.EventObject whose source is the
 * Registration passed to its constructor.
 */
using System;
using com.ms.vjsharp.cor;
using com.ms.vjsharp.lang;
using lornevia.application.ui.registration;
namespace lornevia.application.ui.registration.events
{
    public abstract class RegistrationEvent : java.util.EventObject
    {
        public RegistrationEvent(Registration registration) : base(registration)
        {
        }

        /// <summary>
        /// Calls ObjectImpl.clone first and then returns the shallow copy made by
        /// Object.MemberwiseClone.
        /// </summary>
        [JavaThrownExceptions("1;java/lang/CloneNotSupportedException;"), JavaFlags(4227077)]
        public override Object MemberwiseClone()
        {
            ObjectImpl.clone(this);
            return base.MemberwiseClone();
        }
    }
}
