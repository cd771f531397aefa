/*
 * Base for image codecs whose real work happens in native code on raw memory addresses. The
 * ByteBuffer methods turn a source into an address: a heap buffer's array is pinned, and its
 * address plus arrayOffset plus position is used, then it is unpinned in a finally block; a direct
 * buffer's address comes from Platform.Nio. They then call the abstract address-level overloads
 * that subclasses implement. Output allocated by native code is wrapped in a ByteBuffer whose
 * disposer Runnable frees it. Codec settings travel in RasterOptions under integer keys such as
 * DOWNSAMPLING, and the capability flags decide which operations the base methods allow.
 */
namespace lornevia.toolkit.imaging.codecs {
    using lornevia.util;

    public abstract class ImageCodec {
        /// <summary>
        /// RasterOptions key holding the downsampling order; downsampling reads it with a default
        /// of 3, and thumbnail clamps it to 0..4.
        /// </summary>
        [com.ms.vjsharp.cor.JavaFlags(28)]
        public const int DOWNSAMPLING = 5211;

        [com.ms.vjsharp.cor.JavaFlags(57)]
        public sealed class Mime : lornevia.util.IntEnum {
            public static readonly Mime JP2 = new Mime("jp2", 1195852080);
            public static readonly Mime HDP = new Mime("hdp", 1447773527);
            public static readonly Mime JPEG = new Mime("jpeg", 1245791833);
            public static readonly Mime RLE = new Mime("rle", 2);
            public static readonly Mime PNG = new Mime("png", 1195462960);
            public static readonly Mime OCTETS = new Mime("octet-stream", 1785999734);
            /// <summary>
            /// Name lookups in fromName search this array; its order differs from the declaration
            /// order above.
            /// </summary>
            private static readonly lornevia.util.IntEnum[] enums = new lornevia.util.IntEnum[] {
                 JP2 ,
                 JPEG ,
                 HDP ,
                 RLE ,
                 PNG ,
                 OCTETS 
            };

            private Mime(string name, int value) : base(name, value) {
            }

            public static Mime fromName(string format) {
                Mime val = (Mime)lornevia.util.IntEnum.parse(enums, format);
                Mime obj = val;
                Mime mime = obj;
                // An unknown name makes parse yield null, which becomes OCTETS, so callers always
                // get a non-null Mime.
                if ((object)val == null) {
                    mime = OCTETS;
                }
                return mime;
            }

            public static Mime fromValue(int value) {
                Mime mime;
                if (JP2.intValue() == value) {
                    mime = JP2;
                }
                else if (JPEG.intValue() == value) {
                    mime = JPEG;
                }
                else if ((16777215 & value) == (16777215 & HDP.intValue())) {
                    mime = HDP;
                }
                else if (RLE.intValue() == value) {
                    mime = RLE;
                }
                else if (PNG.intValue() == value) {
                    mime = PNG;
                }
                else {
                    mime = OCTETS;
                }
                return mime;
            }
        }


        public ImageCodec() {
        }

        public abstract string transferSyntax(RasterOptions opts);
        public abstract Mime mime();

        /// <summary>
        /// Returns the Runnable that frees native memory at the given address; every buffer wrapped
        /// around native output is tied to it.
        /// </summary>
        [com.ms.vjsharp.cor.JavaFlags(1028)]
        public abstract java.lang.Runnable disposer(long srcadr);

        /// <summary>
        /// Returns the address of natively allocated output and writes its length to dstlen[0]; the
        /// ByteBuffer wrapper treats 0 as failure. The source length is not passed, only the
        /// address and the serialized options.
        /// </summary>
        [com.ms.vjsharp.cor.JavaFlags(1028)]
        public abstract long encode(long srcadr, sbyte[] opts, int optlen, int[] dstlen);
        public abstract bool canThumbnail();
        public abstract bool hasMetadata();
        public abstract bool isProgressive();

        /// <summary>
        /// Same contract as the native encode, plus the output width and height in width[0] and
        /// height[0]; order is the clamped downsampling value.
        /// </summary>
        [com.ms.vjsharp.cor.JavaFlags(1028)]
        public abstract long thumbnail(long srcadr, int srclen, int order, int[] dstlen, int[] width, int[] height);

        [com.ms.vjsharp.cor.JavaFlags(1028)]
        public abstract long decode(long srcadr, int srclen, int[] dstlen);

        /// <returns>
        /// The number of bytes written to the destination buffer, or 0 if decoding failed.</returns>
        [com.ms.vjsharp.cor.JavaFlags(1028)]
        public abstract int decode(long srcadr, int srclen, long dstadr, int dstlen);

        /// <summary>
        /// Replaces any stored order and returns the same opts object, so calls can be chained.
        /// </summary>
        public virtual RasterOptions downsampling(RasterOptions opts, int order) {
            opts.replace(DOWNSAMPLING, order);
            return opts;
        }

        public virtual int downsampling(RasterOptions opts) {
            // A stored value that is not an Integer makes this cast throw; an absent key gives 3.
            java.lang.Integer val = (java.lang.Integer)opts.get(DOWNSAMPLING);
            return (null == val) ? 3 : val.intValue();
        }

        public virtual java.nio.ByteBuffer encode(java.nio.ByteBuffer src, RasterOptions options) {
            // The options are serialized, and the whole buffer capacity is handed over as their
            // length.
            java.nio.ByteBuffer buf = options.toByteBuffer();
            int[] dstlen = new int[1];
            long heap;
            if (src.hasArray()) {
                // Pinning keeps the garbage collector from moving the array while native code
                // reads it. Example: arrayOffset 4 and position 10 give pin.address() + 14.
                lornevia.util.Platform.PinnedArray pin = lornevia.util.Platform.Unsafe.pin(src.array());
                try {
                    heap = encode(pin.address() + src.arrayOffset() + src.position(), buf.array(), buf.capacity(), dstlen);
                }
                finally {
                    pin.unpin();
                }
            }
            else
                heap = encode(lornevia.util.Platform.Nio.address(src) + src.position(), buf.array(), buf.capacity(), dstlen);
            keepAlive(src);
            // Zero means the native call allocated nothing, so there is no memory to wrap or free.
            if (0 == heap) {
                throw new java.lang.IllegalStateException();
            }
            // encoder doesn't use java.nio.ByteBuffer allocate() method, so we must do the deallocation ourselves
            java.nio.ByteBuffer dst = lornevia.util.Platform.Nio.wrap(heap, dstlen[0], disposer(heap)).order(java.nio.ByteOrder.nativeOrder());
            // The result is left with position at limit, as if just written, so readers must flip
            // it first.
            dst.position(dst.limit());
            return dst;
        }

        private bool keepAlive(java.nio.ByteBuffer buf) {
            return buf.isDirect();
        }

        public virtual java.nio.ByteBuffer thumbnail(java.nio.ByteBuffer src, RasterOptions options) {
            // Codecs that report no thumbnail support fail here, before any native call.
            if (!canThumbnail()) {
                throw new java.lang.IllegalStateException("downsampling is not supported");
            }
            int[] dstlen = new int[1];
            int[] width = new int[1];
            int[] height = new int[1];
            // Any Number is accepted, not just Integer. Example: 7 becomes 4, -2 becomes 0, and an
            // absent or non-numeric value leaves 3.
            int offset = 3;
            if (null != options) {
                object o2 = options.get(DOWNSAMPLING);
                if (o2 is java.lang.Number) {
                    offset = ((java.lang.Number)o2).intValue();
                    if (offset < 0) {
                        offset = 0;
                    }
                    else if (offset > 4) {
                        offset = 4;
                    }
                }
            }
            long heap;
            if (src.hasArray()) {
                lornevia.util.Platform.PinnedArray pin = lornevia.util.Platform.Unsafe.pin(src.array());
                try {
                    heap = thumbnail(pin.address() + src.arrayOffset() + src.position(), src.remaining(), offset, dstlen, width, height);
                }
                finally {
                    pin.unpin();
                }
            }
            else
                heap = thumbnail(lornevia.util.Platform.Nio.address(src) + src.position(), src.remaining(), offset, dstlen, width, height);
            if (0 == heap) {
                throw new java.lang.IllegalStateException();
            }
            // The native call reports the thumbnail's size, and it is written back into the
            // caller's options as columns and rows.
            if (null != options) {
                options.replaceColumns(width[0]);
                options.replaceRows(height[0]);
            }
            keepAlive(src);
            java.nio.ByteBuffer dst = lornevia.util.Platform.Nio.wrap(heap, dstlen[0], disposer(heap)).order(java.nio.ByteOrder.nativeOrder());
            dst.position(dst.limit());
            return dst;
        }

        public virtual java.nio.ByteBuffer decode(java.nio.ByteBuffer src) {
            // Decoding into a natively allocated buffer is only allowed for codecs reporting
            // metadata; the others must decode into a buffer they supply.
            if (!hasMetadata()) {
                throw new java.lang.IllegalStateException("no metadata is available");
            }
            // Receives the decoded length from the native call; it becomes the wrapped buffer's
            // capacity.
            int[] size = new int[1];
            long heap;
            if (src.hasArray()) {
                lornevia.util.Platform.PinnedArray pin = lornevia.util.Platform.Unsafe.pin(src.array());
                try {
                    heap = decode(pin.address() + src.arrayOffset() + src.position(), src.remaining(), size);
                }
                finally {
                    pin.unpin();
                }
            }
            else
                heap = decode(lornevia.util.Platform.Nio.address(src) + src.position(), src.remaining(), size);
            keepAlive(src);
            if (0 == heap) {
                throw new java.lang.IllegalStateException();
            }
            java.nio.ByteBuffer dst = lornevia.util.Platform.Nio.wrap(heap, size[0], disposer(heap)).order(java.nio.ByteOrder.nativeOrder());
            dst.position(dst.limit());
            return dst;
        }

        public virtual java.nio.ByteBuffer decode(java.nio.ByteBuffer src, java.nio.ByteBuffer dst) {
            // Only the source is pinned here; the destination is pinned, if needed, by the
            // address-based overload it delegates to.
            if (src.hasArray()) {
                lornevia.util.Platform.PinnedArray pin = lornevia.util.Platform.Unsafe.pin(src.array());
                try {
                    dst = decode(pin.address() + src.arrayOffset() + src.position(), src.remaining(), dst);
                }
                finally {
                    pin.unpin();
                    keepAlive(src);
                }
            }
            else {
                dst = decode(lornevia.util.Platform.Nio.address(src) + src.position(), src.remaining(), dst);
                keepAlive(src);
            }
            return dst;
        }

        public virtual java.nio.ByteBuffer decode(long srcadr, int srclen, java.nio.ByteBuffer dst) {
            // Output goes into the caller's buffer at its position, limited to its remaining
            // bytes, so dst must have room for the full result.
            if (dst.hasArray()) {
                lornevia.util.Platform.PinnedArray pin = lornevia.util.Platform.Unsafe.pin(dst.array());
                try {
                    int dstlen = decode(srcadr, srclen, pin.address() + dst.arrayOffset() + dst.position(), dst.remaining());
                    // A zero byte count is taken as failure and reported with the codec's Mime
                    // name.
                    if (0 == dstlen) {
                        throw new java.lang.IllegalStateException("decode failed [" + mime() + "]");
                    }
                    // Advances by exactly the bytes written, leaving dst ready for more writes or
                    // a flip.
                    dst.position(dst.position() + dstlen);
                }
                finally {
                    pin.unpin();
                }
            }
            else {
                int dstlen = decode(srcadr, srclen, lornevia.util.Platform.Nio.address(dst) + dst.position(), dst.remaining());
                if (0 == dstlen) {
                    throw new java.lang.IllegalStateException("decode failed [" + mime() + "]");
                }
                dst.position(dst.position() + dstlen);
            }
            return dst;
        }

        public virtual int[] layout(java.nio.ByteBuffer src) {
            // Resolves the source address the same way as decode and passes its remaining length.
            if (src.hasArray()) {
                lornevia.util.Platform.PinnedArray pin = lornevia.util.Platform.Unsafe.pin(src.array());
                try {
                    return layout(pin.address() + src.arrayOffset() + src.position(), src.remaining());
                }
                finally {
                    pin.unpin();
                }
            }
            else
                return layout(lornevia.util.Platform.Nio.address(src) + src.position(), src.remaining());
        }

        /// <summary>
        /// By default the whole input is one segment: an input of 500 bytes gives {500}.
        /// </summary>
        public virtual int[] layout(long srcadr, int srclen) {
            return new int[] { srclen };
        }

        /// <summary>
        /// Both capability checks default to true; subclasses narrow them.
        /// </summary>
        public virtual bool canEncode() {
            return true;
        }

        public virtual bool canDecode() {
            return true;
        }
    }
}
