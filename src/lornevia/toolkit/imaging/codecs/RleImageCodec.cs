/*
 * RLE codec that only decodes into a caller-supplied buffer, through one native entry point in
 * ixtevio.dll. Every method that would return natively allocated memory (encode, thumbnail, the
 * allocating decode and disposer) throws UnsupportedOperationException. So only the base decode
 * overloads that take a destination buffer work.
 */
namespace lornevia.toolkit.imaging.codecs {
    using System.Runtime.InteropServices;

    public class RleImageCodec : ImageCodec {
        [DllImport("ixtevio.dll", EntryPoint = "RleImageCodec_nidecode")]
        [com.ms.vjsharp.cor.JavaFlags(264)]
        public static extern int nidecode(long srcadr, int srclen, long dstadr, int dstlen);

        public RleImageCodec() {
        }

        public override string transferSyntax(RasterOptions opts) {
            // Fixed string; the options are ignored.
            return "1.2.840.10008.1.2.5";
        }

        public override ImageCodec.Mime mime() {
            return ImageCodec.Mime.RLE;
        }

        [com.ms.vjsharp.cor.JavaFlags(4)]
        public override long encode(long srcadr, sbyte[] opts, int optlen, int[] dstlen) {
            throw new java.lang.UnsupportedOperationException();
        }

        public override bool canThumbnail() {
            return false;
        }

        public override bool hasMetadata() {
            // False makes the base decode(ByteBuffer) throw before it reaches the throwing
            // allocating decode below.
            return false;
        }

        public override bool isProgressive() {
            return false;
        }

        [com.ms.vjsharp.cor.JavaFlags(4)]
        public override long thumbnail(long srcadr, int srclen, int order, int[] dstlen, int[] width, int[] height) {
            throw new java.lang.UnsupportedOperationException();
        }

        [com.ms.vjsharp.cor.JavaFlags(4)]
        public override long decode(long srcadr, int srclen, int[] dstlen) {
            throw new java.lang.UnsupportedOperationException();
        }

        [com.ms.vjsharp.cor.JavaFlags(4)]
        public override int decode(long srcadr, int srclen, long dstadr, int dstlen) {
            return nidecode(srcadr, srclen, dstadr, dstlen);
        }

        [com.ms.vjsharp.cor.JavaFlags(4)]
        public override java.lang.Runnable disposer(long srcadr) {
            // No output buffer can be wrapped for this codec, because every path that would need a
            // disposer already throws.
            throw new java.lang.UnsupportedOperationException();
        }

        /// <summary>
        /// canDecode is inherited and stays true, since decoding into a caller's buffer works.
        /// </summary>
        public override bool canEncode() {
            return false;
        }
    }
}
