/*
 * JPEG codec that decodes through the same native entry points as Jp2ImageCodec and has no
 * encoding or thumbnails. Its decode overloads call Jp2ImageCodec.nidecode and nidecode2, its
 * disposer is Jp2ImageCodec.Disposer, and canDecode reads the JPEG 2000 library's feature mask, so
 * all of them depend on j2kodec.dll. Quality is kept in RasterOptions and selects the transfer
 * syntax string.
 */
namespace lornevia.toolkit.imaging.codecs {
    using System;

    using lornevia.util;

    public class JpegImageCodec : ImageCodec {
        private const int QUALITY = 5204;

        public JpegImageCodec() {
        }

        public virtual RasterOptions quality(RasterOptions opts, double quality) {
            // Stored as a boxed float, because the getter casts to java.lang.Float.
            opts.replace(QUALITY, (float)quality);
            return opts;
        }

        public virtual double quality(RasterOptions opts) {
            java.lang.Float val = (java.lang.Float)opts.get(QUALITY);
            // Absent quality counts as 1, which selects the .80 string in transferSyntax.
            return (null == val) ? 1 : val.floatValue();
        }

        public override string transferSyntax(RasterOptions opts) {
            // A quality within 0.001 of 1 gives .80; for example, 0.9 gives .81.
            return java.lang.Math.abs(1d - quality(opts)) < 0.001
                 ? "1.2.840.10008.1.2.4.80"
                 : "1.2.840.10008.1.2.4.81";
        }

        public override ImageCodec.Mime mime() {
            return ImageCodec.Mime.JPEG;
        }

        [com.ms.vjsharp.cor.JavaFlags(4)]
        public override long encode(long srcadr, sbyte[] opts, int optlen, int[] dstlen) {
            throw new java.lang.UnsupportedOperationException();
        }

        public override bool canThumbnail() {
            // False makes the base thumbnail throw IllegalStateException before the throwing
            // override below is reached.
            return false;
        }

        public override bool hasMetadata() {
            return true;
        }

        public override bool isProgressive() {
            return false;
        }

        public override bool canDecode() {
            // Decoding is reported available only when the JPEG 2000 library reports its decode
            // bit.
            return 0 != (Jp2ImageCodec.nifeatures() & Jp2ImageCodec.CanDecode);
        }

        public override bool canEncode() {
            return false;
        }

        [com.ms.vjsharp.cor.JavaFlags(4)]
        public override long thumbnail(long srcadr, int srclen, int order, int[] dstlen, int[] width, int[] height) {
            throw new java.lang.UnsupportedOperationException();
        }

        [com.ms.vjsharp.cor.JavaFlags(4)]
        public override long decode(long srcadr, int srclen, int[] dstlen) {
            // Memory from nidecode2 is freed through Jp2ImageCodec.Disposer, which matches the
            // allocator used here.
            return Jp2ImageCodec.nidecode2(srcadr, srclen, dstlen);
        }

        [com.ms.vjsharp.cor.JavaFlags(4)]
        public override int decode(long srcadr, int srclen, long dstadr, int dstlen) {
            return Jp2ImageCodec.nidecode(srcadr, srclen, dstadr, dstlen);
        }

        [com.ms.vjsharp.cor.JavaFlags(4)]
        public override java.lang.Runnable disposer(long srcadr) {
            return new Jp2ImageCodec.Disposer(srcadr);
        }
    }
}
