/*
 * Defines the wire messages of a client/server protocol as nested classes inside a holder that
 * cannot be instantiated. Outgoing requests extend CoreToServer. Each request's constructor
 * appends its fields after the 8-byte header that the base writes, so the order of the put calls
 * is the wire layout. Incoming replies, events and errors extend CoreToClient, which consumes the
 * header before each subclass reads its own fields in sequence. Their static read methods peek
 * single fields at absolute offsets counted from the message start. Their decode methods render a
 * message as text by consuming it from the header onward. Format names the element width used by
 * label and property payloads.
 */
#pragma warning disable 1591, 0109

namespace lornevia.toolkit {

    public sealed class Core {
        /// <summary>
        /// Private, so Core is never constructed; it only serves as the enclosing scope for the
        /// nested message types.
        /// </summary>
        private Core() {
        }

        [com.ms.vjsharp.cor.JavaFlags(4227077)]
        [com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
        public object MemberwiseClone() {
            com.ms.vjsharp.lang.ObjectImpl.clone(this);
            object clone = base.MemberwiseClone();
            return (clone);
        }

        [com.ms.vjsharp.cor.JavaFlags(4227073)]
        public override string ToString() {
            string val = com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
            return (val);
        }

        [com.ms.vjsharp.cor.JavaFlags(56)]
        public sealed class Create : CoreToServer {
            private static int IAP_O_CREATE = 101;

            /// <summary>
            /// Writes handle and then type after the header; Specific.length of 16 confirms that
            /// two ints after the 8-byte header give a 16-byte request.
            /// </summary>
            public Create(int handle, int type) : base(IAP_O_CREATE) {
                putInt(handle);
                putInt(type);
            }
        }

        [com.ms.vjsharp.cor.JavaFlags(56)]
        public sealed class Destroy : CoreToServer {
            private static int IAP_O_DESTROY = 102;

            /// <summary>
            /// Only the handle follows the header, so this request body is a single int.
            /// </summary>
            public Destroy(int handle) : base(IAP_O_DESTROY) {
                putInt(handle);
            }
        }

        [com.ms.vjsharp.cor.JavaFlags(56)]
        public sealed class Watch : CoreToServer {
            private static int IAP_O_WATCH = 103;

            /// <summary>
            /// The boolean goes out as an int after the handle: 1 adds the watch and 0 removes it.
            /// </summary>
            public Watch(int handle, bool add) : base(IAP_O_WATCH) {
                putInt(handle);
                putInt((!add ? 0 : 1));
            }
        }

        [com.ms.vjsharp.cor.JavaFlags(57)]
        public sealed class Format : lornevia.toolkit.utility.Ordinal {
            /// <summary>
            /// Declared before the three constants because static fields initialize in textual
            /// order; if it came after them, each Format constructor would receive a null vector.
            /// </summary>
            private static readonly java.util.Vector ordinals = new java.util.Vector();
            public static readonly Core.Format Bits8 = new Format("Bits8");
            public static readonly Core.Format Bits16 = new Format("Bits16");
            public static readonly Core.Format Bits32 = new Format("Bits32");

            /// <summary>
            /// Passes the shared vector to the Ordinal base, so the later lookup(value, ordinals)
            /// search can find this instance by the value that is written on the wire.
            /// </summary>
            private Format(string name) : base(name, ordinals) {
            }

            /// <summary>
            /// Maps a wire format number, as read in PropertyReply, back to one of the shared
            /// instances, so reference comparisons against Bits8, Bits16 and Bits32 keep working on
            /// the result.
            /// </summary>
            public static Core.Format lookup(int value) {
                Core.Format val = ((Core.Format)(object)lornevia.toolkit.utility.Ordinal.lookup(value, ordinals));
                return (val);
            }

            public int sizeOf() {
                // Compares by reference: Bits32 gives 4 bytes, Bits16 gives 2, and Bits8 or any
                // other instance gives 1. PropertyReply multiplies the element count by this
                // value, so 3 Bits16 elements occupy 6 bytes.
                int val = ((object)this == (object)Core.Format.Bits32 ? 4 : ((object)this == (object)Core.Format.Bits16 ? 2 : 1));
                return (val);
            }

            [com.ms.vjsharp.cor.JavaFlags(4227077)]
            [com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
            public override object MemberwiseClone() {
                com.ms.vjsharp.lang.ObjectImpl.clone(this);
                object clone = base.MemberwiseClone();
                return (clone);
            }
        }

        [com.ms.vjsharp.cor.JavaFlags(56)]
        public sealed class Connect : CoreToServer {
            private const int IAP_O_CONNECT = 107;

            /// <summary>
            /// The body is type, source and sink, then add as 1 or 0; unlike ConnectWithLabel, no
            /// label fields follow.
            /// </summary>
            public Connect(int type, int source, int sink, bool add) : base(IAP_O_CONNECT) {
                putInt(type);
                putInt(source);
                putInt(sink);
                putInt((!add ? 0 : 1));
            }
        }

        [com.ms.vjsharp.cor.JavaFlags(41)]
        public class ConnectWithLabel : CoreToServer {
            private const int nil = 0;
            private const int IAP_O_LABEL_CONNECT = 109;

            /// <summary>
            /// Every other overload chains here. It writes the connection fields, then the label's
            /// name, type, format number and element count, and leaves the elements to the calling
            /// overload. labelLength counts elements, not bytes, so the reader multiplies it by the
            /// width of the format.
            /// </summary>
            public ConnectWithLabel(int type, int source, int sink, bool add, int labelName, int labelType, Core.Format labelFormat, int labelLength) : base(IAP_O_LABEL_CONNECT) {
                putInt(type);
                putInt(source);
                putInt(sink);
                putInt((!add ? 0 : 1));
                putInt(labelName);
                putInt(labelType);
                putInt(labelFormat.value);
                putInt(labelLength);
            }

            /// <summary>
            /// Ints are sent as Bits32 elements; a null array declares a count of 0 and writes no
            /// elements.
            /// </summary>
            public ConnectWithLabel(int type, int source, int sink, bool add, int labelName, int labelType, int[] label) : this(type, source, sink, add, labelName, labelType, Core.Format.Bits32, (label == null ? 0 : label.Length)) {
                if (label != null) {
                    for (int i = 0; i < label.Length; i++) {
                        putInt(label[i]);
                    }
                }
            }

            /// <summary>
            /// Floats are also declared as Bits32, so the format field alone does not tell them
            /// apart from ints; each value goes through putFloat.
            /// </summary>
            public ConnectWithLabel(int type, int source, int sink, bool add, int labelName, int labelType, float[] label) : this(type, source, sink, add, labelName, labelType, Core.Format.Bits32, (label == null ? 0 : label.Length)) {
                if (label != null) {
                    for (int i = 0; i < label.Length; i++) {
                        putFloat(label[i]);
                    }
                }
            }

            /// <summary>
            /// Shorts are declared as Bits16, and the count is the array length in 16-bit elements.
            /// </summary>
            public ConnectWithLabel(int type, int source, int sink, bool add, int labelName, int labelType, short[] label) : this(type, source, sink, add, labelName, labelType, Core.Format.Bits16, (label == null ? 0 : label.Length)) {
                if (label != null) {
                    for (int i = 0; i < label.Length; i++) {
                        putShort(label[i]);
                    }
                }
            }

            /// <summary>
            /// Bytes are declared as Bits8, one element per array entry.
            /// </summary>
            public ConnectWithLabel(int type, int source, int sink, bool add, int labelName, int labelType, sbyte[] label) : this(type, source, sink, add, labelName, labelType, Core.Format.Bits8, (label == null ? 0 : label.Length)) {
                if (label != null) {
                    for (int i = 0; i < label.Length; i++) {
                        putByte(label[i]);
                    }
                }
            }

            /// <summary>
            /// The declared count is the string length plus one for the zero terminator. For
            /// example, "abc" declares 4 Bits8 elements and then writes three bytes followed by a
            /// zero byte.
            /// </summary>
            public ConnectWithLabel(int type, int source, int sink, bool add, int labelName, int labelType, string label) : this(type, source, sink, add, labelName, labelType, Core.Format.Bits8, (label == null ? 0 : com.ms.vjsharp.lang.StringImpl.length(label) + 1)) {
                if (label != null) {
                    sbyte[] buffer = com.ms.vjsharp.lang.StringImpl.getBytes(label);
                    for (int i = 0; i < buffer.Length; i++) {
                        putByte(buffer[i]);
                    }
                    /* terminator, avoid putString()  */
                    putByte((sbyte)0);
                }
            }
        }

        [com.ms.vjsharp.cor.JavaFlags(1064)]
        public abstract class Error : CoreToClient {
            [com.ms.vjsharp.cor.JavaFlags(24)]
            public const int IAP_ERROR = 3;
            public readonly int target;
            public readonly int sequence;
            public readonly int major;
            public readonly int minor;
            private const int ofsMajor = 8;
            private const int ofsMinor = 12;

            public Error(object source, ReadBuffer msg) : base(source, msg) {
                target = msg.getInt();
                sequence = msg.getInt();
                major = msg.getInt();
                minor = msg.getInt();
            }

            /// <summary>
            /// The static readers follow the constructor's order: target at offset 8, sequence at
            /// 12, major at 16 and minor at 20. Being static, they work on a raw buffer without an
            /// Error instance.
            /// </summary>
            public static int readTarget(ReadBuffer buffer) {
                int val = buffer.peekInt(8);
                return (val);
            }

            public static int readMajor(ReadBuffer buffer) {
                int val = buffer.peekInt(16);
                return (val);
            }

            public static int readMinor(ReadBuffer buffer) {
                int val = buffer.peekInt(20);
                return (val);
            }

            public override string ToString() {
                // Extends the base text with the sequence and both error codes; target is left out
                // of this text.
                string val = new java.lang.StringBuffer(base.ToString()).append(", sequence: ").append(sequence).append(", major: ").append(major).append(", minor: ").append(minor).ToString();
                return (val);
            }

            [com.ms.vjsharp.cor.JavaFlags(12)]
            public static java.lang.StringBuffer decode(ReadBuffer message, java.lang.StringBuffer sb) {
                java.lang.StringBuffer val = CoreToClient.decode(message, sb).append(", IAP_ERROR").append(", target: ").append(message.getInt()).append(", sequence: ").append(message.getInt()).append(", emajor: ").append(message.getInt()).append(", eminor: ").append(message.getInt());
                return (val);
            }
        }

        [com.ms.vjsharp.cor.JavaFlags(56)]
        public sealed class Select : CoreToServer {
            private static int IAP_O_SELECT = 104;

            /// <summary>
            /// The body is handle, add as 1 or 0, the event value, and a trailing zero int, giving
            /// four ints after the header.
            /// </summary>
            public Select(int handle, bool add, int @event) : base(IAP_O_SELECT) {
                putInt(handle);
                putInt((!add ? 0 : 1));
                putInt(@event);
                putInt(0);
            }
        }

        [com.ms.vjsharp.cor.JavaFlags(1064)]
        public abstract class Event : CoreToClient {
            [com.ms.vjsharp.cor.JavaFlags(24)]
            public const int IAP_EVENT = 4;
            private const int ofsType = 4;
            [com.ms.vjsharp.cor.JavaFlags(28)]
            public const int length = 16;
            public readonly int target;
            public readonly int type;

            public Event(object source, ReadBuffer message) : base(source, message) {
                target = message.getInt();
                type = message.getInt();
            }

            /// <summary>
            /// Target sits at offset 8 and type at offset 12, which is the same order the
            /// constructor reads them in.
            /// </summary>
            public static int readTarget(ReadBuffer message) {
                int val = message.peekInt(8);
                return (val);
            }

            public static int readType(ReadBuffer message) {
                int val = message.peekInt(12);
                return (val);
            }

            [com.ms.vjsharp.cor.JavaFlags(12)]
            public static java.lang.StringBuffer decode(ReadBuffer message, java.lang.StringBuffer sb) {
                java.lang.StringBuffer val = CoreToClient.decode(message, sb).append(", IAP_EVENT").append(", target: ").append(message.getInt()).append(", type: ").append(message.getInt());
                return (val);
            }
        }

        [com.ms.vjsharp.cor.JavaFlags(1064)]
        public abstract class Specific : CoreToServer {
            [com.ms.vjsharp.cor.JavaFlags(8)]
            public static int IAP_O_MESS = 106;
            [com.ms.vjsharp.cor.JavaFlags(12)]
            public static int length = 16;

            public Specific(int handle, int type) : base(IAP_O_MESS) {
                putInt(handle);
                putInt(type);
            }

            /// <summary>
            /// Appends a string as 16-bit chars with a 16-bit zero at the end.
            /// </summary>
            public WriteBuffer putWideString(string value) {
                putShort(com.ms.vjsharp.lang.StringImpl.toCharArray(value));
                putShort((short)0);
                return this;
            }
        }

        [com.ms.vjsharp.cor.JavaFlags(1064)]
        public abstract class Reply : CoreToClient {

            [com.ms.vjsharp.cor.JavaFlags(24)]
            public const int IAP_R_MESS = 12;
            private const int ofsType = 4;
            private const int szReply = 8;
            [com.ms.vjsharp.cor.JavaFlags(28)]
            public const int length = 16;

            public Reply(object source, ReadBuffer message) : base(source, message) {
                message.skipInt();
                message.skipInt();
            }

            public static int readTarget(ReadBuffer buffer) {
                int val = buffer.peekInt(8);
                return (val);
            }

            public static int readType(ReadBuffer buffer) {
                // IAP_R_MESS equals 12, which is the offset of the type word after the 8-byte
                // header and the target.
                int val = buffer.peekInt(Core.Reply.IAP_R_MESS);
                return (val);
            }

            [com.ms.vjsharp.cor.JavaFlags(12)]
            public static java.lang.StringBuffer decode(ReadBuffer message, java.lang.StringBuffer sb) {
                java.lang.StringBuffer val = CoreToClient.decode(message, sb).append(", IAP_R_MESS").append(", target: ").append(message.getInt()).append(", type: ").append(message.getInt());
                return (val);
            }
        }

        [com.ms.vjsharp.cor.JavaFlags(41)]
        public class PropertySet : CoreToServer {
            private const int nil = 0;
            [com.ms.vjsharp.cor.JavaFlags(8)]
            public static int IAP_O_PSET = 121;
            private const string EMPTY = "";

            /// <summary>
            /// Fixed fields after the header are handle, name, type, format number, element count
            /// and a zero int. num counts elements of the given format, not bytes.
            /// </summary>
            public PropertySet(int handle, int name, int type, Core.Format format, int num) : base(IAP_O_PSET) {
                putInt(handle);
                putInt(name);
                putInt(type);
                putInt(format.value);
                putInt(num);
                putInt(0);
            }

            /// <summary>
            /// Writes count ints starting at values[ofs]; the header carries count, not the array
            /// length, so a slice can be sent.
            /// </summary>
            public PropertySet(int handle, int name, int type, int[] values, int ofs, int count) : this(handle, name, type, Core.Format.Bits32, count) {
                putInt(values, ofs, count);
            }

            /// <summary>
            /// values.Length is evaluated before any chained constructor runs, so a null array
            /// throws before anything is written.
            /// </summary>
            public PropertySet(int handle, int name, int type, int[] values) : this(handle, name, type, values, 0, values.Length) {
            }

            /// <summary>
            /// Floats go out as Bits32 elements, one putFloat per element from values[ofs] onward;
            /// ofs plus count beyond the array throws partway through writing.
            /// </summary>
            public PropertySet(int handle, int name, int type, float[] values, int ofs, int count) : this(handle, name, type, Core.Format.Bits32, count) {
                for (int i = 0; i < count; i++) {
                    putFloat(values[ofs + i]);
                }
            }

            public PropertySet(int handle, int name, int type, float[] values) : this(handle, name, type, values, 0, values.Length) {
            }

            /// <summary>
            /// Narrows doubles to floats so that the double overloads can reuse the float path;
            /// precision beyond float is lost, for example 0.1 becomes the nearest float. A
            /// negative count throws before the array is created.
            /// </summary>
            private static float[] toFloatArray(double[] dvals, int ofs, int count) {
                float[] fvals;
                int i;

                if (count < 0) {
                    throw new java.lang.NegativeArraySizeException();
                }
                fvals = new float[count];
                for (i = 0; i < count; i++) {
                    fvals[i] = (float)dvals[i + ofs];
                }
                float[] return_toFloatArray = fvals;

                return (return_toFloatArray);
            }

            /// <summary>
            /// Converts first, then chains to the whole-array float overload, so the header count
            /// equals count and the format is Bits32.
            /// </summary>
            public PropertySet(int handle, int name, int type, double[] values, int ofs, int count) : this(handle, name, type, toFloatArray(values, ofs, count)) {
            }

            public PropertySet(int handle, int name, int type, double[] values) : this(handle, name, type, values, 0, values.Length) {
            }

            /// <summary>
            /// Shorts are declared as Bits16 and written from values[ofs] for count elements.
            /// </summary>
            public PropertySet(int handle, int name, int type, short[] values, int ofs, int count) : this(handle, name, type, Core.Format.Bits16, count) {
                putShort(values, ofs, count);
            }

            public PropertySet(int handle, int name, int type, short[] values) : this(handle, name, type, values, 0, values.Length) {
            }

            /// <summary>
            /// Signed bytes are declared as Bits8 and copied as a slice of count entries.
            /// </summary>
            public PropertySet(int handle, int name, int type, sbyte[] values, int ofs, int count) : this(handle, name, type, Core.Format.Bits8, count) {
                put(values, ofs, count);
            }

            public PropertySet(int handle, int name, int type, sbyte[] values) : this(handle, name, type, values, 0, values.Length) {
            }

            /// <summary>
            /// A null string counts as 0 units.
            /// </summary>
            private static int safelen(string s) {
                int val = (s != null ? ((int)com.ms.vjsharp.lang.StringImpl.length(s)) : 0);
                return (val);
            }

            /// <summary>
            /// Counts the units that the string form needs: each string's length plus one
            /// terminator, then one more for the final terminator. For {"ab", null} this gives
            /// (2+1)+(0+1)+1 = 5.
            /// </summary>
            private static int total(string[] values, int ofs, int count) {
                int num = 0;

                for (int i = 0; i < count; i++) {
                    num += Core.PropertySet.safelen(values[ofs + i]);
                    num++;
                }
                num++;
                int total = num;

                return (total);
            }

            /// <summary>
            /// A null string becomes empty, so only its zero terminator is written, which matches
            /// safelen's count of 0 plus 1.
            /// </summary>
            private void putBytes(string s) {
                if (s == null) {
                    s = "";
                }
                putByte(com.ms.vjsharp.lang.StringImpl.getBytes(s));
                putByte((sbyte)0);
            }

            /// <summary>
            /// Same as putBytes but in 16-bit units, one per char, ending with a 16-bit zero.
            /// </summary>
            private void putChars(string s) {
                if (s == null) {
                    s = "";
                }
                putShort(com.ms.vjsharp.lang.StringImpl.toCharArray(s));
                putShort((short)0);
            }

            /// <summary>
            /// Writes each string with its terminator and then one extra zero, matching total. For
            /// {"ab", null} in Bits8 the bytes are a, b, 0, 0, 0. Any format other than Bits8
            /// writes 16-bit units, while the header still carries the format that was passed in.
            /// </summary>
            public PropertySet(int handle, int name, int type, Core.Format format, string[] values, int ofs, int count) : this(handle, name, type, format, Core.PropertySet.total(values, ofs, count)) {
                Core.PropertySet cto = this;
                if ((object)format == (object)Core.Format.Bits8) {
                    for (int i = 0; i < count; i++) {
                        cto.putBytes(values[i + ofs]);
                    }
                    putByte((sbyte)0);
                } else {
                    for (int i = 0; i < count; i++) {
                        cto.putChars(values[i + ofs]);
                    }
                    putShort((short)0);
                }
            }

            public PropertySet(int handle, int name, int type, Core.Format format, string[] values) : this(handle, name, type, format, values, 0, values.Length) {
            }
        }

        [com.ms.vjsharp.cor.JavaFlags(56)]
        public sealed class PropertyQuery : CoreToServer {
            private static int IAP_O_PGET = 122;

            public PropertyQuery(int handle, int name, int type, int key) : base(IAP_O_PGET) {
                putInt(handle);
                putInt(name);
                putInt(type);
                putInt(key);
            }
        }

        [com.ms.vjsharp.cor.JavaFlags(1065)]
        public abstract class PropertyReply : CoreToClient {
            [com.ms.vjsharp.cor.JavaFlags(24)]
            public const int IAP_R_PROP = 11;

            public readonly int handle;

            public readonly int name;

            public readonly int type;

            public readonly Core.Format format;
            private readonly int plen;
            private readonly java.nio.ByteBuffer storage;
            /// <summary>
            /// Shared empty payload used when a reply carries no elements.
            /// </summary>
            private static readonly sbyte[] NIL = new sbyte[0];
            private const int ofsTarget = 8;
            private const int ofsKey = 12;
            private const int ofsName = 16;
            private const string emptyString = "";

            [com.ms.vjsharp.cor.JavaFlags(0)]
            public PropertyReply(object source, ReadBuffer message) : base(source, message) {
                handle = message.getInt();
                message.skipInt();
                name = message.getInt();
                type = message.getInt();
                int format_tmp = message.getInt();
                plen = message.getInt();
                sbyte[] buffer;
                // A count of zero or less skips the format lookup and reads no payload, and format
                // is then set to Bits8 whatever value was sent.
                if (plen > 0) {
                    format = Core.Format.lookup(format_tmp);
                    // The payload size in bytes is the count times the element width; for example,
                    // 5 Bits32 elements read 20 bytes.
                    buffer = message.getBytes(plen * format.sizeOf());
                } else {
                    format = Core.Format.Bits8;
                    buffer = NIL;
                }
                // Wrapped in native byte order, so the typed getters below decode multi-byte
                // elements in this machine's order.
                storage = java.nio.ByteBuffer.wrap(buffer).order(java.nio.ByteOrder.nativeOrder());
            }

            public static int readTarget(ReadBuffer message) {
                int val = message.peekInt(8);
                return (val);
            }

            public static int readKey(ReadBuffer message) {
                int val = message.peekInt(12);
                return (val);
            }

            public static int readName(ReadBuffer message) {
                int val = message.peekInt(16);
                return (val);
            }

            /// <summary>
            /// Uses absolute indices, so it neither relies on nor moves the buffer position. It
            /// stops at the first zero byte or after plen bytes, and each byte becomes one char
            /// with no multi-byte decoding.
            /// </summary>
            public virtual string getString() {
                java.lang.StringBuffer sb = new java.lang.StringBuffer(8);
                for (int i = 0; i < plen; i++) {
                    sbyte ch = storage.get(i);
                    if (ch == 0) {
                        break;
                    }
                    sb.append((char)ch);
                }
                string val = sb.ToString();
                return (val);
            }

            /// <summary>
            /// Returns the live buffer rather than a copy, so reads through it move the position
            /// that getIntArray and getFloatArray start from.
            /// </summary>
            public virtual java.nio.ByteBuffer getByteBuffer() {
                java.nio.ByteBuffer val = this.storage;
                return (val);
            }

            public virtual int[] getIntArray() {
                int[] ret;
                java.nio.ByteBuffer storage;
                int i;
                int j;
                int k;

                if (this.plen < 0) {
                    throw new java.lang.NegativeArraySizeException();
                }
                ret = new int[this.plen];
                storage = this.getByteBuffer();
                // Relative reads begin at the buffer's current position and advance it. Each
                // element is widened to int with its sign kept, so a Bits16 element of 0x8000
                // yields -32768.
                if ((object)this.format == (object)Core.Format.Bits8) {
                    for (i = 0; i < this.plen; i++) {
                        ret[i] = storage.get();
                    }
                } else if ((object)this.format == (object)Core.Format.Bits16) {
                    for (j = 0; j < this.plen; j++) {
                        ret[j] = storage.getShort();
                    }
                } else if ((object)this.format == (object)Core.Format.Bits32) {
                    for (k = 0; k < this.plen; k++) {
                        ret[k] = storage.getInt();
                    }
                } else {
                    throw new java.lang.UnsupportedOperationException(new java.lang.StringBuffer().append("unsupported format: ").append((object)this.format).ToString());
                }
                int[] val = ret;

                return (val);
            }

            public virtual float[] getFloatArray() {
                float[] ret;
                java.nio.ByteBuffer storage;
                int i;

                // Only Bits32 payloads are read as floats. An empty reply also throws here,
                // because the constructor sets its format to Bits8.
                if ((object)this.format != (object)Core.Format.Bits32) {
                    throw new java.lang.UnsupportedOperationException("storage is not 32 bits");
                }
                if (this.plen < 0) {
                    throw new java.lang.NegativeArraySizeException();
                }
                ret = new float[this.plen];
                storage = this.getByteBuffer();
                for (i = 0; i < this.plen; i++) {
                    ret[i] = storage.getFloat();
                }
                float[] val = ret;

                return (val);
            }

            public static java.lang.StringBuffer decode(ReadBuffer message, java.lang.StringBuffer sb) {
                // Prints the header and the six ints that precede the payload, reading
                // sequentially from the message start; the payload bytes are not consumed.
                java.lang.StringBuffer val = CoreToClient.decode(message, sb).append(", IAP_R_PROP").append(", handle: ").append(message.getInt()).append(", key: ").append(message.getInt()).append(", name: ").append(message.getInt()).append(", type: ").append(message.getInt()).append(", format: ").append(message.getInt()).append(", plen: ").append(message.getInt());
                return (val);
            }
        }

        [com.ms.vjsharp.cor.JavaFlags(40)]
        public class PropertyDelete : CoreToServer {
            private const int IAP_O_PDEL = 123;

            public PropertyDelete(int handle, int name) : base(IAP_O_PDEL) {
                putInt(handle);
                putInt(name);
            }
        }

        [com.ms.vjsharp.cor.JavaFlags(40)]
        public class AtomQuery : CoreToServer {
            private const int IAP_A_INTERN = 201;

            /// <summary>
            /// The body is a flag int, then key, then name. create is sent as 0 and its absence as
            /// 1.
            /// </summary>
            public AtomQuery(bool create, int key, string name) : base(IAP_A_INTERN) {
                Core.AtomQuery cto = this;
                int value;
                if (create) {
                    value = 0;
                } else {
                    value = 1;
                }
                cto.putInt(value);
                putInt(key);
                putString(name);
            }
        }

        [com.ms.vjsharp.cor.JavaFlags(1064)]
        public abstract class AtomReply : CoreToClient {
            [com.ms.vjsharp.cor.JavaFlags(24)]
            public const int IAP_R_ATOM = 21;

            public readonly int atom;

            public readonly int key;
            private const int ofsKey = 12;

            [com.ms.vjsharp.cor.JavaFlags(0)]
            public AtomReply(object source, ReadBuffer message) : base(source, message) {
                atom = message.getInt();
                key = message.getInt();
            }

            public static int readKey(ReadBuffer message) {
                int val = message.peekInt(12);
                return (val);
            }
        }

        [com.ms.vjsharp.cor.JavaFlags(40)]
        public class AtomNameQuery : CoreToServer {
            private const int IAP_A_NAME = 202;

            public AtomNameQuery(int pname, int key) : base(IAP_A_NAME) {
                putInt(pname);
                putInt(key);
            }
        }

        [com.ms.vjsharp.cor.JavaFlags(1064)]
        public abstract class AtomNameReply : CoreToClient {
            [com.ms.vjsharp.cor.JavaFlags(24)]
            public const int IAP_R_ANAME = 22;

            public readonly int pname;

            public readonly int key;

            public readonly string name;
            private const int ofsKey = 12;

            [com.ms.vjsharp.cor.JavaFlags(0)]
            public AtomNameReply(object source, ReadBuffer message) : base(source, message) {
                pname = message.getInt();
                key = message.getInt();
                // The name string follows pname at offset 8 and key at offset 12.
                name = message.getString();
            }

            public static int readKey(ReadBuffer message) {
                int val = message.peekInt(12);
                return (val);
            }
        }

        [com.ms.vjsharp.cor.JavaFlags(56)]
        public sealed class Ping : CoreToServer {
            private static int IAP_S_PING = 302;

            /// <summary>
            /// The body is key, then sync as 1 or 0.
            /// </summary>
            public Ping(int key, bool sync) : base(IAP_S_PING) {
                putInt(key);
                putInt((!sync ? 0 : 1));
            }
        }

        [com.ms.vjsharp.cor.JavaFlags(56)]
        public sealed class PingReply : CoreToClient {
            [com.ms.vjsharp.cor.JavaFlags(24)]
            public const int IAP_R_PING = 31;

            public readonly int key;
            private const int ofsKey = 8;

            [com.ms.vjsharp.cor.JavaFlags(0)]
            public PingReply(object source, ReadBuffer message) : base(source, message) {
                key = message.getInt();
            }

            public static int readKey(ReadBuffer message) {
                int val = message.peekInt(8);
                return (val);
            }

            /// <summary>
            /// Empty override, so dispatching this reply has no effect.
            /// </summary>
            public override void dispatch() {
            }
        }

        [com.ms.vjsharp.cor.JavaFlags(56)]
        public sealed class Flush : CoreToServer {
            private static int IAP_S_FLUSH = 303;

            /// <summary>
            /// Header only: the request is the 8 bytes written by CoreToServer, with no body.
            /// </summary>
            public Flush() : base(IAP_S_FLUSH) {
            }
        }

        [com.ms.vjsharp.cor.JavaFlags(56)]
        public sealed class Shutdown : CoreToServer {
            private static int IAP_S_SHUTDOWN = 301;

            /// <summary>
            /// The body is grace, then conditional as 1 or 0.
            /// </summary>
            public Shutdown(int grace, bool conditional) : base(IAP_S_SHUTDOWN) {
                putInt(grace);
                putInt((!conditional ? 0 : 1));
            }
        }

    }
}
