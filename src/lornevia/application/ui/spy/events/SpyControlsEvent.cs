/*
 * Abstract base for events whose source is a SpyControls instance; the constructor's parameter
 * type limits sources to that type, and MemberwiseClone calls ObjectImpl.clone before the shallow
 * copy.
 */
using com.ms.vjsharp.cor;
using com.ms.vjsharp.lang;
using java.util;

namespace lornevia.application.ui.spy.events
{
    public abstract class SpyControlsEvent : EventObject
    {
        public SpyControlsEvent(SpyControls spyControls)
            : base(spyControls)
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
