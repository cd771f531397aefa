/*
 * An IOException subtype with an optional message, extended by AsynchronousCloseException.
 * MemberwiseClone calls ObjectImpl.clone on this first, so the CLR shallow copy happens only if
 * that call returns.
 */
namespace java.nio.channels {

    using System;

    public class ClosedChannelException : java.io.IOException {
        public ClosedChannelException() {
        }
        public ClosedChannelException(String message) : base(message) {
        }
        [com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
        [com.ms.vjsharp.cor.JavaFlags(4227077)]
        public override object MemberwiseClone() {
            com.ms.vjsharp.lang.ObjectImpl.clone(this);
            return base.MemberwiseClone();
        }
    }
}
