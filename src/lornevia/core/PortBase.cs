/* -----------------------------------------------------------
 * description : Default Port Class
 * -----------------------------------------------------------
 */
using System;
using com.ms.vjsharp.lang;

namespace lornevia.core
{
    /// <summary>
    /// Base for Port implementations that exposes the Port listener list as a .NET PortChanged
    /// event; a subclass that does not implement Port makes the event accessors fail on the cast.
    /// </summary>
    public abstract class PortBase 
    {
        /// <summary>
        /// Each add wraps the handler in a new PortChangedEventDeputy, and remove wraps it in
        /// another fresh one, so unsubscribing relies on removeListener treating the two deputies
        /// as equal.
        /// </summary>
        public virtual event PortChangedEventHandler PortChanged 
        {
            [com.ms.vjsharp.cor.JavaFlags(0)]
            add
            {
                ((Port) this).addListener(new PortChangedEventDeputy(value));
            }

            [com.ms.vjsharp.cor.JavaFlags(0)]
            remove
            {
                ((Port) this).removeListener(new PortChangedEventDeputy(value));
            }
        }
        public PortBase()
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
