/*
 * Base for events that carry their own handling: a subclass implements dispatch and run calls it.
 * The same event can therefore be posted to an AWT queue as an ActiveEvent or run as a Runnable.
 */
using System;
using System.Windows;
using com.ms.vjsharp.cor;
using com.ms.vjsharp.lang;
using lornevia.toolkit.utility;

namespace lornevia.toolkit.utility {
[JavaInterfaces(@"2;java/awt/ActiveEvent;java/lang/Runnable;")]
public abstract class AbstractEvent
    :
        java.awt.AWTEvent
    ,
        java.awt.ActiveEvent
    ,
        java.lang.Runnable
{
    /// <summary>
    /// Adds 1999, AWTEvent.RESERVED_ID_MAX, to the id, so id 1 becomes 2000, the first id past
    /// AWT's reserved range.
    /// </summary>
    [JavaFlags(4)]
    public AbstractEvent(
        Object source,
        int id
    ) : base(source, 1999 + id) {}

    public abstract
    void dispatch();
    
    public virtual void run()
    {
        dispatch();
    }

    [JavaThrownExceptions(@"1;java/lang/CloneNotSupportedException;")] [JavaFlags(4227077)] public override object MemberwiseClone() { ObjectImpl.clone(this); return base.MemberwiseClone(); }
}

} // namespace lornevia.toolkit.utility
