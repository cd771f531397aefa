/*
 * Base for messages received from the server. The constructor consumes an 8-byte header of two
 * shorts and one int, leaving the buffer at the subclass fields. decode renders the same header as
 * text before subclass decoders append their own fields.
 */
#pragma warning disable 1591, 0109

namespace lornevia.toolkit {

    public abstract class CoreToClient : lornevia.toolkit.utility.AbstractEvent {
        private int _major;
        private int _minor;
        private int _length4;
        private const int ofsMajor = 0;
        [com.ms.vjsharp.cor.JavaFlags(28)]
        public new const int length = 8;

        [com.ms.vjsharp.cor.JavaFlags(4)]
        public CoreToClient(object source, ReadBuffer msg) : base(source, 1 /* C2C */) {
            _major = msg.getShort();
            _minor = msg.getShort();
            _length4 = msg.getInt();
        }

        [com.ms.vjsharp.cor.JavaFlags(8)]
        public static int getType(ReadBuffer message) {
            // The type is the first short at offset 0, the same value the constructor stores as
            // _major.
            int val = message.peekShort(0);
            return (val);
        }

        [com.ms.vjsharp.cor.JavaFlags(12)]
        public static java.lang.StringBuffer decode(ReadBuffer message, java.lang.StringBuffer sb) {
            if (sb == null) {
                sb = new java.lang.StringBuffer();
            }
            sb.append("major: ").append((int)message.getShort());
            sb.append(", minor: ").append((int)message.getShort());
            sb.append(", len4: ").append(message.getInt());
            java.lang.StringBuffer val = sb;

            return (val);
        }
    }
}
