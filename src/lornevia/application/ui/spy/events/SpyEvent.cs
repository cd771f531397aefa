/*
 * Abstract base for events whose source is a Spy; the constructor's parameter type limits sources
 * to Spy instances, and MemberwiseClone calls ObjectImpl.clone before copying.
 */
using com.ms.vjsharp.cor;
using com.ms.vjsharp.lang;
using java.util;

namespace lornevia.application.ui.spy.events
{
    public abstract class SpyEvent : EventObject
    {
        public SpyEvent(Spy spy)
            : base(spy)
        {
        }

        [JavaFlags(4227077)]
        [JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
        public override object MemberwiseClone()
        {
            ObjectImpl.clone(this);
            return base.MemberwiseClone();
        }
    }
}
