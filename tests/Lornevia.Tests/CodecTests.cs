using System.IO;
using lornevia.core;
using lornevia.data;
using lornevia.data.dicom;
using lornevia.data.dicom.codec;
using lornevia.data.model;
using lornevia.toolkit.imaging;
using lornevia.toolkit.imaging.codecs;
using lornevia.util;
using Xunit;

namespace Lornevia.Tests
{
    /// <summary>
    /// Compressed pixel data: images that dcmtk compresses (JPEG baseline, RLE) or that the program
    /// compresses itself (JPEG 2000), read by the program's DICOM reader and decoded by the codec of their transfer
    /// syntax as 035's DcmBulkTranscoder picks it (j2kodec.dll's stand-in over libjpeg and OpenJPEG, ixtevio.dll's
    /// RLE decoder), then compressed again as lossless JPEG 2000 and decoded back.
    /// </summary>
    public class CodecTests
    {
        static CodecTests()
        {
            Dcmtk.Prime();
        }

        private static DataNode ReadImage(string file)
        {
            DataCluster cluster = new DataCluster(ContextBroker.infospace());
            AsyncResult read = new DcmReader().read(cluster, file);
            Assert.Null(read.state());
            return (DataNode)cluster.getRoot().select("//dicom:Image")[0];
        }

        /// <summary>The image (or frame) compressed by the transcoder into lossless JPEG 2000; the state of the work.</summary>
        private static object Transcode(DataNode image)
        {
            Jp2ImageCodec jp2 = new Jp2ImageCodec();
            RasterOptions options = new RasterOptions();
            jp2.wavelet(options, Jp2ImageCodec.Wavelet.R53);
            jp2.ratio(options, 1f);
            AsyncResult work = new DcmBulkTranscoder(jp2).transcode(image, options);
            DicomContext.getContext(DicomContext.DEFAULT).getPostmaster().wait(work, 20000, false);
            Assert.True(work.isCompleted());
            return work.state();
        }

        /// <summary>The pixels of a JPEG 2000 bulk, decoded by the program's codec.</summary>
        private static byte[] DecodeJp2(Bulk bulk)
        {
            Assert.Equal("1.2.840.10008.1.2.4.90", ((EncodedBulk)bulk).getTransferSyntax());
            java.nio.ByteBuffer pixels = new Jp2ImageCodec().decode(((DcmByteBufferBulk)bulk).getByteBuffer());
            pixels.rewind();
            byte[] bytes = new byte[pixels.remaining()];
            for (int i = 0; i < bytes.Length; i++)
                bytes[i] = (byte)pixels.get(i);
            return bytes;
        }

        private static string Compressed(string tool, string options, string file)
        {
            string output = file + "." + tool;
            Assert.Equal(0, Dcmtk.Run(tool, options + " " + file + " " + output));
            return output;
        }

        [Fact]
        public void JpegJpeg2000AndRleImagesAreDecoded()
        {
            string dir = Dcmtk.TempDir();
            byte[] pixels = Dcmtk.Pattern(32, 16);
            string raw = Dcmtk.Image(dir, "1.2.3.4.6.1", 32, 16, pixels);

            // RLE (dcmcrle) is lossless.
            DataNode rle = ReadImage(Compressed("dcmcrle", "", raw));
            Assert.Equal("1.2.840.10008.1.2.5", ((EncodedBulk)rle.getBulkAt(0x7FE00010, 0, null)).getTransferSyntax());
            Assert.Null(Transcode(rle));
            Assert.Equal(pixels, DecodeJp2(rle.getBulkAt(0x7FE00010, 0, null)));

            // JPEG baseline (dcmcjpeg) is lossy: the decoded pixels stay close to the original.
            DataNode jpeg = ReadImage(Compressed("dcmcjpeg", "+eb +q 100", raw));
            Assert.Equal("1.2.840.10008.1.2.4.50", ((EncodedBulk)jpeg.getBulkAt(0x7FE00010, 0, null)).getTransferSyntax());
            Assert.Null(Transcode(jpeg));
            byte[] decoded = DecodeJp2(jpeg.getBulkAt(0x7FE00010, 0, null));
            Assert.Equal(pixels.Length, decoded.Length);
            for (int i = 0; i < pixels.Length; i++)
                Assert.InRange(decoded[i] - pixels[i], -4, 4);

            // JPEG 2000 made by the program from the uncompressed image, decoded in turn.
            DataNode image = ReadImage(raw);
            Assert.Null(Transcode(image));
            Assert.Null(Transcode(image));
            Assert.Equal(pixels, DecodeJp2(image.getBulkAt(0x7FE00010, 0, null)));
        }

        /// <summary>
        /// Each frame of a multi-frame image is its own fragment, found through the basic offset table (whose entries
        /// are the starts of the frames after the first; the last frame runs to the sequence's end).
        /// </summary>
        [Fact]
        public void FramesOfAMultiFrameImageAreDecodedEachFromItsOwnFragment()
        {
            string dir = Dcmtk.TempDir();
            byte[] pixels = Dcmtk.Pattern(16, 24);
            DataNode image = ReadImage(Compressed("dcmcrle", "", Dcmtk.Image(dir, "1.2.3.4.6.2", 16, 8, pixels, 8, 3)));
            Assert.Equal(3, image.children().size());
            java.util.List states = (java.util.List)Transcode(image);
            Assert.Equal(3, states.size());
            for (int frame = 0; frame < 3; frame++)
            {
                Assert.Null(states.get(frame));
                DataNode node = (DataNode)image.children().get(frame);
                Assert.Equal(System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Take(System.Linq.Enumerable.Skip(pixels, frame * 128), 128)),
                    DecodeJp2(node.getBulkAt(0x2001107D, 0, null)));
            }
        }

        /// <summary>A stream the codec can't decode fails the work with the codec's error and leaves the pixel data as it was.</summary>
        [Fact]
        public void AnUndecodableFrameFailsTheWorkAndKeepsItsPixelData()
        {
            string dir = Dcmtk.TempDir();
            string jpeg = Compressed("dcmcjpeg", "+eb", Dcmtk.Image(dir, "1.2.3.4.6.3", 16, 16, Dcmtk.Pattern(16, 16)));
            byte[] bytes = File.ReadAllBytes(jpeg);
            int soi = 0;
            while (!(bytes[soi] == 0xFF && bytes[soi + 1] == 0xD8 && bytes[soi + 2] == 0xFF))
                soi++;
            bytes[soi + 1] = 0;
            File.WriteAllBytes(jpeg, bytes);

            DataNode image = ReadImage(jpeg);
            Bulk before = image.getBulkAt(0x7FE00010, 0, null);
            Assert.IsType<java.lang.IllegalStateException>(Transcode(image));
            Assert.Same(before, image.getBulkAt(0x7FE00010, 0, null));
        }
    }
}
