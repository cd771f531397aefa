/* -----------------------------------------------------------
 * description : Default PortalImpl Class
 * -----------------------------------------------------------
 */
using System;
using com.ms.vjsharp.lang;

namespace lornevia.core
{
    /// <summary>
    /// Base for Portal implementations that exposes the Portal listener list as a .NET PortChanged
    /// event; a subclass that does not implement Portal makes the event accessors fail on the cast.
    /// </summary>
    public abstract class PortalImplBase
    {
        /// <summary>
        /// add and remove each wrap the handler in a fresh PortChangedEventDeputy, so unsubscribing
        /// works only if removeListener treats the new deputy as equal to the one added.
        /// </summary>
        public virtual event PortChangedEventHandler PortChanged 
        {
            [com.ms.vjsharp.cor.JavaFlags(0)]
            add
            {
                ((Portal) this).addListener(new PortChangedEventDeputy(value));
            }

            [com.ms.vjsharp.cor.JavaFlags(0)]
            remove
            {
                ((Portal) this).removeListener(new PortChangedEventDeputy(value));
            }
        }
        public PortalImplBase()
        {
        }
         public virtual System.Object MemberwiseClone()
        {
            ObjectImpl.clone(this);
            return base.MemberwiseClone();
        }
        public override System.String ToString()
        {
        	return ObjectImpl.jloToString(this);
        }
    }
}
