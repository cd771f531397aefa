/*
 * An IllegalStateException subtype with no message. Its MemberwiseClone calls ObjectImpl.clone
 * first and then returns the CLR's shallow copy.
 */
namespace java.nio.channels {
    public class CancelledKeyException : java.lang.IllegalStateException {
        public CancelledKeyException() {
        }
        [com.ms.vjsharp.cor.JavaFlags(4227077)]
        [com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
        public override object MemberwiseClone() {
            com.ms.vjsharp.lang.ObjectImpl.clone(this);
            return base.MemberwiseClone();
        }
    }
}
