/*
 * Base for requests sent to the server: the type constructor starts the buffer with the type and a
 * zero int, the 8-byte header that subclasses append after.
 */
#pragma warning disable 1591, 0109

namespace lornevia.toolkit {
    public abstract class CoreToServer : WriteBuffer {

        [com.ms.vjsharp.cor.JavaFlags(12)]
        public new static int length = 8;

        public CoreToServer(int type) {
            putInt(type);
            putInt(0);
        }

        [com.ms.vjsharp.cor.JavaFlags(4)]
        public CoreToServer(java.nio.ByteBuffer buffer) : base(buffer) {
        }

        [com.ms.vjsharp.cor.JavaFlags(4227077)]
        [com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
        public new virtual object MemberwiseClone() {
            com.ms.vjsharp.lang.ObjectImpl.clone(this);
            object clone = base.MemberwiseClone();
            return (clone);
        }
    }
}
