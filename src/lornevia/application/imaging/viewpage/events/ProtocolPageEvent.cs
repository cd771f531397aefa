/*
 * Abstract base for protocol page events. The page passed in becomes the event source through
 * EventObject, and subclasses add their own data. MemberwiseClone runs ObjectImpl.clone before
 * returning the runtime's shallow copy.
 */
#region Copied Java imports

using com.ms.vjsharp.lang;

using java.util;

#endregion

using com.ms.vjsharp.cor;

namespace lornevia.application.imaging.viewpage.events
{
    public abstract class ProtocolPageEvent : EventObject
    {
    #region Copied Java synthetic methods
        [JavaThrownExceptions("1;java/lang/CloneNotSupportedException;"), JavaFlags(0x409005)]
        public override System.Object MemberwiseClone()
        {
            ObjectImpl.clone(this);
            return base.MemberwiseClone();
        }
    #endregion
        /// <summary> Constructs a protocol page event.
        /// 
        /// </summary>
        /// <param name="protocolPage">   The protocol page.
        /// 
        /// </param>
        public ProtocolPageEvent(ProtocolPage protocolPage) : base(protocolPage)
        {
        }
    }
}
