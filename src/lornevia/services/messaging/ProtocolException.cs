/*
 * Defines a RemoteException subclass with constructors for no details, a message, or a message
 * with a cause, so it can be thrown wherever RemoteException is declared.
 */
namespace lornevia.services.messaging
{
    using System;
    using com.ms.vjsharp.cor;
    using java.rmi;

    public class ProtocolException : RemoteException
    {
        public ProtocolException() { }
        public ProtocolException(string s) : base(s) { }
        public ProtocolException(string s, java.lang.Throwable ex) : base(s, ex) { }
        [JavaFlags(4227077)]
        [JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
        public override Object MemberwiseClone()
        {
            com.ms.vjsharp.lang.ObjectImpl.clone(this); Object result = base.MemberwiseClone();
            return result;
        }
    }
}
