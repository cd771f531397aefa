/*
 * Async result filled in by a proxy message. As a Proxy.Listener, each message it receives becomes
 * its state and marks it complete, while identity reports the object it was created for.
 */
using System;
using System.Windows;
using com.ms.vjsharp.cor;
using com.ms.vjsharp.lang;
using lornevia.toolkit;
using lornevia.toolkit.utility;

namespace lornevia.toolkit.utility {
[JavaInterfaces(@"1;lornevia/toolkit/Proxy+Listener;")]
public class AsyncReply
    :
        lornevia.util.AbstractAsyncResult
    ,
        Proxy.Listener
{
    public AsyncReply(
        Object source
    ) {
        this.source = source;
    }

    readonly Object source;

    [JavaFlags(66)] volatile Object reply;

    public override object state() { return reply; }

    [JavaFlags(4)]
    public virtual void state(
        Object state
    ) {
        reply = state;
      }

    public override object identity() { return source; }

    /// <summary>
    /// The reply is written to the volatile field before complete() runs, so a thread that sees
    /// completion finds the message. state(Object) sets the reply without completing.
    /// </summary>
    public virtual void occurred(lornevia.toolkit.Proxy.Message message) { reply = message;
        base.complete(); }

    [JavaThrownExceptions(@"1;java/lang/CloneNotSupportedException;")] [JavaFlags(4227077)] public override object MemberwiseClone() { ObjectImpl.clone(this); return base.MemberwiseClone(); }
    [JavaFlags(4227073)] public override string ToString() { return ObjectImpl.jloToString(this); }
}

} // namespace lornevia.toolkit.utility
