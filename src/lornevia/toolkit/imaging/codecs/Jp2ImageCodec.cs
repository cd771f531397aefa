/*
 * JPEG 2000 codec backed by native entry points in j2kodec.dll. The overrides forward the
 * address-level encode, decode, thumbnail and layout calls to these entry points, and Disposer
 * frees the memory they return through nifree. Wavelet, progression count and ratio are stored in
 * RasterOptions under private integer keys, and transferSyntax picks its string from the wavelet
 * and ratio. nifeatures reports which operations the native library supports, as a bit mask tested
 * with CanDecode and CanEncode.
 */
namespace lornevia.toolkit.imaging.codecs {
    using System;
    using System.Runtime.InteropServices;
    using lornevia.util;

    public class Jp2ImageCodec : ImageCodec {
        /// <summary>
        /// RasterOptions keys for the settings this codec reads and writes; they share the key
        /// space with DOWNSAMPLING.
        /// </summary>
        private const int WAVELET = 5200;
        private const int PROGRESSIONS = 5201;
        private const int RATIO = 5206;

        [com.ms.vjsharp.cor.JavaFlags(57)]
        public sealed class Wavelet : lornevia.util.IntEnum {
            public static readonly Wavelet I97 = new Wavelet("9x7", 0);
            public static readonly Wavelet R53 = new Wavelet("5x3", 1);
            private static readonly lornevia.util.IntEnum[] enums = new lornevia.util.IntEnum[] { I97, R53 };

            private Wavelet(string name, int value) : base(name, value) {
            }

            public static Wavelet fromName(string format) {
                // Returns whatever parse yields; unlike Mime there is no fallback for an unknown
                // name.
                return (Wavelet)lornevia.util.IntEnum.parse(enums, format);
            }

            public static Wavelet fromValue(int value) {
                return (Wavelet)lornevia.util.IntEnum.fromValue(enums, value);
            }
        }

        [DllImport("j2kodec.dll", EntryPoint = "Jp2ImageCodec_niencode")]
        [com.ms.vjsharp.cor.JavaFlags(266)]
        private static extern long niencode(long srcadr, sbyte[] options, int optsize, int[] dstlen);

        [DllImport("j2kodec.dll", EntryPoint = "Jp2ImageCodec_nidecode")]
        [com.ms.vjsharp.cor.JavaFlags(264)]
        public static extern int nidecode(long srcadr, int srclen, long dstadr, int dstlen);

        [DllImport("j2kodec.dll", EntryPoint = "Jp2ImageCodec_nidecode2")]
        [com.ms.vjsharp.cor.JavaFlags(264)]
        public static extern long nidecode2(long srcadr, int srclen, int[] dstlen);

        [DllImport("j2kodec.dll", EntryPoint = "Jp2ImageCodec_nithumb")]
        [com.ms.vjsharp.cor.JavaFlags(266)]
        private static extern long nithumb(long srcadr, int srclen, int order, int[] dstlen, int[] width, int[] height);

        [DllImport("j2kodec.dll", EntryPoint = "Jp2ImageCodec_niavail")]
        [com.ms.vjsharp.cor.JavaFlags(266)]
        private static extern int niavail(long srcadr, int srclen);

        [DllImport("j2kodec.dll", EntryPoint = "Jp2ImageCodec_nilevels")]
        [com.ms.vjsharp.cor.JavaFlags(266)]
        private static extern int nilevels(long srcadr, int srclen);

        [DllImport("j2kodec.dll", EntryPoint = "Jp2ImageCodec_nilayout")]
        [com.ms.vjsharp.cor.JavaFlags(266)]
        private static extern int nilayout(long srcadr, int srclen, [Out] int[] layout, int capacity);

        // Mono has no SAFEARRAY return: the lengths come back through the array handed in.
        private static int[] nilayout(long srcadr, int srclen) {
            // The native count must not exceed 64, the capacity passed in, or Array.Copy throws;
            // the result is trimmed to exactly that count.
            int[] layout = new int[64];
            int[] result = new int[nilayout(srcadr, srclen, layout, layout.Length)];
            Array.Copy(layout, result, result.Length);
            return result;
        }

        /// <summary>
        /// Frees an address returned by niencode, nidecode2 or nithumb; JpegImageCodec's disposer
        /// also routes through it.
        /// </summary>
        [DllImport("j2kodec.dll", EntryPoint = "Jp2ImageCodec_nifree")]
        [com.ms.vjsharp.cor.JavaFlags(264)]
        public static extern long nifree(long adr);

        [DllImport("j2kodec.dll", EntryPoint = "Jp2ImageCodec_nifeatures")]
        [com.ms.vjsharp.cor.JavaFlags(264)]
        public static extern int nifeatures();

        /// <summary>
        /// Bits of the nifeatures mask; each capability check tests one bit, so a mask of 2 means
        /// encode without decode.
        /// </summary>
        [com.ms.vjsharp.cor.JavaFlags(24)]
        public const int CanDecode = 1;

        [com.ms.vjsharp.cor.JavaFlags(24)]
        public const int CanEncode = 2;

        public virtual RasterOptions progressions(RasterOptions opts, int plevels) {
            // Replaces the stored level count and returns opts for chaining; reading an absent key
            // gives -1.
            opts.replace(PROGRESSIONS, plevels);
            return opts;
        }

        public virtual int progressions(RasterOptions opts) {
            java.lang.Integer val = (java.lang.Integer)opts.get(PROGRESSIONS);
            return (null == val) ? -1 : val.intValue();
        }

        public virtual RasterOptions wavelet(RasterOptions opts, Wavelet wavelet) {
            // Stores the int value, so a null wavelet throws here.
            opts.replace(WAVELET, wavelet.intValue());
            return opts;
        }

        public virtual Wavelet wavelet(RasterOptions opts) {
            java.lang.Integer value = (java.lang.Integer)opts.get(WAVELET);
            // An absent key gives null, which makes transferSyntax return null.
            return (null == value) ? null : Wavelet.fromValue(value.intValue());
        }

        public virtual RasterOptions ratio(RasterOptions opts, float ratio) {
            // Stored as a float; the getter accepts any Number and returns -1 when absent.
            opts.replace(RATIO, ratio);
            return opts;
        }

        public virtual float ratio(RasterOptions opts) {
            java.lang.Number val = (java.lang.Number)opts.get(RATIO);
            return (null == val) ? -1 : val.floatValue();
        }

        public override string transferSyntax(RasterOptions opts) {
            string ts;
            Wavelet val = wavelet(opts);
            // I97 always gives the .91 string. R53 gives .90 only when the ratio is within 0.001
            // of 1: a ratio of 1.0005 gives .90, while an absent ratio, read as -1, differs by 2
            // and gives .91.
            if (val == Wavelet.I97) {
                ts = "1.2.840.10008.1.2.4.91";
            }
            else if (val == Wavelet.R53) {
                ts = java.lang.Math.abs(1d - ratio(opts)) < 0.001
                    ? "1.2.840.10008.1.2.4.90"
                    : "1.2.840.10008.1.2.4.91";
            }
            else
                ts = null;
            return ts;
        }

        public override ImageCodec.Mime mime() {
            return ImageCodec.Mime.JP2;
        }

        [com.ms.vjsharp.cor.JavaFlags(4)]
        public override long encode(long srcadr, sbyte[] options, int optsize, int[] dstlen) {
            return niencode(srcadr, options, optsize, dstlen);
        }

        public override bool canThumbnail() {
            return true;
        }

        public override bool hasMetadata() {
            return true;
        }

        public override bool isProgressive() {
            return true;
        }

        [com.ms.vjsharp.cor.JavaFlags(4)]
        public override int decode(long srcadr, int srclen, long dstadr, int dstlen) {
            return nidecode(srcadr, srclen, dstadr, dstlen);
        }

        [com.ms.vjsharp.cor.JavaFlags(4)]
        public override long decode(long srcadr, int srclen, int[] dstlen) {
            return nidecode2(srcadr, srclen, dstlen);
        }

        [com.ms.vjsharp.cor.JavaFlags(4)]
        public override long thumbnail(long srcadr, int srclen, int order, int[] dstlen, int[] width, int[] height) {
            return nithumb(srcadr, srclen, order, dstlen, width, height);
        }

        public virtual int available(long srcadr, int srclen) {
            return niavail(srcadr, srclen);
        }

        public virtual int progressions(long srcadr, int srclen) {
            // Asks the native code for the number of progression levels in an encoded stream;
            // unlike the options overload, it reads the data itself.
            return nilevels(srcadr, srclen);
        }

        public override int[] layout(long srcadr, int srclen) {
            return nilayout(srcadr, srclen);
        }

        [com.ms.vjsharp.cor.JavaFlags(4)]
        public override java.lang.Runnable disposer(long heap) {
            return new Disposer(heap);
        }

        public override bool canDecode() {
            // Queries the native library on every call; nothing is cached.
            return 0 != (nifeatures() & CanDecode);
        }

        public override bool canEncode() {
            return (nifeatures() & CanEncode) != 0;
        }

        [com.ms.vjsharp.cor.JavaFlags(8)]
        public static void init() {
        }

        [com.ms.vjsharp.cor.JavaInterfaces("1;java/lang/Runnable;")]
        [com.ms.vjsharp.cor.JavaFlags(40)]
        public class Disposer : java.lang.Runnable {
            private long heap;

            public Disposer(long heap) {
                this.heap = heap;
            }

            /// <summary>
            ///  free the heap 
            /// </summary>
            public virtual void run() {
                // Locking serializes concurrent runs. The value nifree returns replaces the stored
                // address, so a later run passes that value rather than the original.
                lock (this) {
                    heap = nifree(heap);
                }
            }
        }
    }
}
