/*
 * Parses just enough of a JPEG header to learn the image size, component count and file length,
 * and exposes the whole file as encapsulated pixel data. The constructor opens a channel and walks
 * the header markers, and addTo writes the image attributes. obtainAddress and releaseAddress
 * share a reference count that maps the file on first use and unmaps it after the last release.
 */
using System;
using System.Runtime.CompilerServices;
using java.io;
using java.nio;
using java.nio.channels;
using lornevia.data;
using lornevia.util;

namespace lornevia.data.imageio
{
    public class JpegImageBulk : BulkMapping
    {
        private File file;
        private MappedByteBuffer mapping;
        private FileChannel channel;	//	from mapping.map
        private int refcnt;
        public readonly int columns;
        public readonly int length;
        public readonly int rows;
        public readonly bool isGrayscale;
        private static int MARKER_SOI = 0xFFD8;
        private static int MARKER_JFIF = 0xFFE0;
        private static int MARKER_FRAME = 0xFFC0;
        public JpegImageBulk(String filePath)
        {
            this.file = new File(filePath);

            FileInputStream fileInputStream = new FileInputStream(this.file);
            this.channel = Platform.Nio.Channels.getChannel(fileInputStream);

            try {
                ByteBuffer hdr = ByteBuffer.allocate(256);
                hdr.order(ByteOrder.BIG_ENDIAN);
                this.channel.read(hdr);
                hdr.flip();

                // The start marker must come first; the next marker is then read without moving
                // the position and must be the JFIF one.
                if (hdr.remaining() < 4
                    || jfifGetShort(hdr) != MARKER_SOI
                    || jfifGetShort(hdr, 0) != MARKER_JFIF) {
                    throw jfifException();
                }

                // Only the bytes buffered from the start of the file, at most 256, are searched,
                // so a frame header further in ends in the invalid-header exception.
                while (jfifNextMarker(hdr) != MARKER_FRAME) {
                }

                if (hdr.remaining() < 10) {
                    throw jfifException();
                }
                // Skips two marker bytes, two length bytes and one precision byte to reach the
                // height, width and component count.
                hdr.position(hdr.position() + 5);
                this.rows = jfifGetShort(hdr);
                this.columns = jfifGetShort(hdr);
                // One component means grayscale; addTo treats any other count as RGB.
                this.isGrayscale = (hdr.get() == 1);
                this.length = (int)(this.channel.size());
            } catch (IOException) {
                this.channel.close();
                throw;
            }
        }
        public virtual void addTo(DataTransformer cluster)
        {
            cluster.addAttribute(0x00280100, new int[] { 8 });
            cluster.addAttribute(0x00280101, new int[] { 8 });
            cluster.addAttribute(0x00280102, new int[] { 7 });
            cluster.addAttribute(0x00280011, new int[] { this.columns });
            cluster.addAttribute(0x00280010, new int[] { this.rows });
            cluster.addAttribute(0x00200037, new double[] { 1, 0, 0, 
                0, 1, 0 });
            cluster.addAttribute(0x00200032, new double[] { 0, 0, 0 });
            cluster.addAttribute(0x00280030, new double[] { 1, 1 });
            cluster.addAttribute(0x00080008, new String[] { "DERIVED",
                "SECONDARY" });
            cluster.addAttribute(0x00280004, this.isGrayscale ? "MONOCHROME2" : "RGB");
            cluster.addAttribute(0x7fe00010, this);
        }
        private int jfifGetShort(ByteBuffer inner)
        {
            // Masks to unsigned: the bytes FF D8 read as the short -40 become 0xFFD8, so they
            // compare equal to the marker constants.
            return (inner.getShort() & 65535);
        }
        private int jfifGetShort(ByteBuffer hdr, int pos)
        {
            return (hdr.getShort(hdr.position() + pos) & 65535);
        }
        private int jfifNextMarker(ByteBuffer hdr)
        {
            // Expects the position to be at a marker. It skips the marker, reads the segment
            // length (which counts its own two bytes) and jumps past the segment. For example,
            // APP0 at position 2 with length 16 leaves the position at 20, where the next marker
            // is peeked.
            if (hdr.remaining() < 4) {
                throw jfifException();
            }
            hdr.getShort();
            int size = jfifGetShort(hdr, 0);
            if (size < 2 || size > hdr.remaining() - 2) {
                throw jfifException();
            }
            hdr.position(hdr.position() + size);
            return jfifGetShort(hdr, 0);
        }
        private IOException jfifException()
        {
            return new IOException("invalid JPEG header");
        }

        public virtual bool canRead()
        {
            return true;
        }
        public virtual bool canWrite()
        {
            return false;
        }
        public virtual String getFileName()
        {
            return this.file.getAbsolutePath();
        }

        public virtual int getOffset()
        {
            return 0;
        }
        public virtual int getLength()
        {
            return this.length;
        }
        [MethodImpl(MethodImplOptions.Synchronized)]
        public virtual long obtainAddress()
        {
            // The whole file is mapped read-only only when no mapping exists; later callers reuse
            // it.
            if (this.mapping == null) {
                try {
                    this.mapping = this.channel.map(
                        FileChannel.MapMode.READ_ONLY, 0L,
                        this.length);
                } catch (IOException e) {
                    Logger.getLogger(java.lang.Class.FromType(this.GetType())).error(e.ToString());
                    throw new java.lang.IllegalStateException();
                }
            }
            // Each obtain must be matched by one release. After two obtains, the first release
            // keeps the mapping and the second disposes it, and the next obtain maps the file
            // again.
            refcnt += 1;
            return Platform.Nio.address(this.mapping);
        }
        [MethodImpl(MethodImplOptions.Synchronized)]
        public virtual void releaseAddress()
        {
            if (this.mapping == null) {
                throw new java.lang.IllegalStateException();
            }
            if ((refcnt -= 1) <= 0) {
                Platform.Nio.dispose(this.mapping);
                mapping = null;
            }
        }
        public virtual String getTransferSyntax()
        {
            // Constant, because the pixel data is always the file's bytes as stored, from offset 0
            // over the full length.
            return "1.2.840.10008.1.2.4.50";
        }
    }
}
