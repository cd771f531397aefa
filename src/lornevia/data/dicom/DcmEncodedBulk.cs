/*
 * Indexes the frames of a DICOM pixel data element and opens a readable channel over any one
 * frame's bytes. The constructor builds a table of frame start offsets relative to the element's
 * value start: evenly spaced for native data, or taken from the leading item's offset table for
 * encapsulated data. The table always has one extra trailing entry marking the end, so frame sizes
 * are differences of neighbours. channel() chooses a reader subclass; both position the shared
 * input at the frame start and stop at that frame's end offset.
 */
namespace lornevia.data.dicom {
    [com.ms.vjsharp.cor.JavaInterfaces("1;lornevia/data/EncodedBulk;")]
    public class DcmEncodedBulk : lornevia.data.EncodedBulk {
        /// <summary>
        /// Length value that marks encapsulated data; the constructor compares against the same
        /// literal.
        /// </summary>
        private const int undefinedLength = -1;

        private const int sqItemTag = -536805378;

        private const int sqDelimiterTag = -522321922;

        /// <summary>
        /// Byte position of the length field within an item header, matching the getInt(4) reads
        /// below.
        /// </summary>
        private const int sqItemLengthOffset = 4;

        private const int sqItemHeaderSize = 8;

        private const int intBytes = 4;

        private const string errCorruptBot = "corrupt basic offset table";

        private const string errInputCantSeek = "channel must support seeking";

        private const string errInvalidLayout = "invalid pixel data layout";

        /// <summary>
        /// Transfer syntax UID; order() derives the byte order from it.
        /// </summary>
        private string syntax;

        /// <summary>
        /// URI of the input the offsets were read from; channel() rejects a different input.
        /// </summary>
        private string source;

        /// <summary>
        /// Absolute input position of the element's value; every entry in offsets is relative to
        /// it.
        /// </summary>
        private long @base;

        /// <summary>
        /// Frame start offsets relative to base, with one extra trailing entry holding the end, so
        /// the array length is frameCount + 1.
        /// </summary>
        private int[] offsets;

        /// <summary>
        /// True when the data is split into items, selecting the encapsulated reader in channel().
        /// </summary>
        private bool fragmented;

        /// <summary>
        /// When length is -1, reads and checks the offset table at base; otherwise assumes
        /// frameCount frames of frameSize bytes each.
        /// </summary>
        [com.ms.vjsharp.cor.JavaThrownExceptions("1;java/io/IOException;")]
        public DcmEncodedBulk(lornevia.data.dicom.channels.DcmInputChannel input, string syntax, int frameCount, int frameSize, long @base, int length) {
    source = input.uri();
    // Must be set before the order() call below, which reads syntax.
    this.syntax = syntax;
    this.@base = @base;
    DcmEncodedBulk bulk = this;
    java.nio.ByteBuffer table;
    int tableLength, firstItem, frameIndex;
    long total;
    long offset;
    int offsetIndex;
    // One slot per frame plus the end marker; a negative frameCount is rejected before allocation.
    int slots = frameCount + 1;
    if (slots >= 0) {
    }
    else {
    throw new java.lang.NegativeArraySizeException();
    }
    bulk.offsets = new int[slots];
    if (length == -1) {
        fragmented = true;
        // The offset table is read as little-endian, so the big-endian syntax is refused here.
        if ((object)order() == (object)java.nio.ByteOrder.BIG_ENDIAN) {
            throw new java.io.IOException(errCorruptBot);
        }
        // Sized for frameCount + 1 ints, which also bounds how large a table can be read.
        table = java.nio.ByteBuffer.allocate((frameCount + 1) * 4).order(java.nio.ByteOrder.LITTLE_ENDIAN);
                // Limits the first read to the 8-byte header of the first item.
                table.limit(8);
        input.position(@base);
        if (input.read(table) != 8 || table.getInt(0) != sqItemTag) {
            throw new java.io.IOException(errCorruptBot);
        }
        tableLength = table.getInt(4);
        // With more than one frame, the table must hold exactly one int per frame, so an empty
        // table is allowed only for zero or one frame.
        if (frameCount > 1 && tableLength != frameCount * 4) {
            throw new java.io.IOException(errCorruptBot);
        }
        // The capacity check keeps the table read within the buffer.
        if (tableLength < 0 || tableLength > table.capacity() || (tableLength > 0 && tableLength < frameCount * 4)) {
            throw new java.io.IOException(errCorruptBot);
        }
        // Stored table values count from the first item after the table; adding header plus table
        // length makes them relative to base. Example: a table of 8 bytes gives firstItem 16, so
        // stored values 0 and 100 become offsets 16 and 116.
        firstItem = 8 + tableLength;
        if (tableLength > 0) {
                    table.clear();
                    table.limit(tableLength);
            if (input.read(table) != tableLength) {
                throw new java.io.IOException(errCorruptBot);
            }
                    // Sets the read position back to 0 so getInt() walks the entries in order.
                    table.flip();
            for (frameIndex = 0; frameIndex < frameCount; frameIndex++) {
                offset = (long) table.getInt() + firstItem;
                // Each offset must fit in an int and must not be lower than the previous frame's
                // offset.
                if (offset < firstItem || offset > int.MaxValue || (frameIndex > 0 && offset < offsets[frameIndex - 1])) {
                    throw new java.io.IOException(errCorruptBot);
                }
                offsets[frameIndex] = (int) offset;
            }
        }
        else {
            // Single frame with an empty table: the frame starts at the first item after the empty
            // table.
            offsets[0] = firstItem;
        }
        total = input.size();
        // A negative size means the input length is unknown, so frameSize is used as the end
        // offset; otherwise the end is the rest of the input after base.
        offsets[frameCount] = total >= 0L ? (int) (total - @base) : frameSize;
        // The last frame may not start past the computed end.
        if (total >= 0L && frameCount > 0 && offsets[frameCount - 1] > offsets[frameCount]) {
            throw new java.io.IOException(errCorruptBot);
        }
    }
    else {
        fragmented = false;
        // Inclusive bound fills the end marker too. Example: frameSize 1000 and 3 frames give 0,
        // 1000, 2000, 3000.
        for (offsetIndex = 0; offsetIndex <= frameCount; offsetIndex++) {
            offsets[offsetIndex] = frameSize * offsetIndex;
        }
    }
        }

        public virtual string getTransferSyntax() {
            return syntax;
        }

        public virtual string uri() {
            return source;
        }

        /// <summary>
        /// Big-endian only when syntax equals this one UID literal; any other value, including
        /// null, yields little-endian.
        /// </summary>
        public virtual java.nio.ByteOrder order() {
            return !com.ms.vjsharp.lang.StringImpl.equals("1.2.840.10008.1.2.2", syntax) ? java.nio.ByteOrder.LITTLE_ENDIAN : java.nio.ByteOrder.BIG_ENDIAN;
        }

        /// <summary>
        /// Discounts the trailing end marker.
        /// </summary>
        public virtual int count() {
            return offsets.Length - 1;
        }

        /// <summary>
        /// Valid for frames 0 to count() - 1. For encapsulated data the size includes item headers,
        /// so 16 and 116 give 100 bytes.
        /// </summary>
        public virtual int size(int frame) {
            return offsets[frame + 1] - offsets[frame];
        }

        /// <summary>
        /// The returned channel repositions the given input and closes it when the channel is
        /// closed, so the caller should not use that input for anything else while it is open.
        /// </summary>
        [com.ms.vjsharp.cor.JavaThrownExceptions("1;java/io/IOException;")]
        public virtual java.nio.channels.ReadableByteChannel channel(lornevia.data.dicom.channels.DcmInputChannel input, int frame) {
            // A null source skips the check.
            if (source != null && !com.ms.vjsharp.lang.StringImpl.equals(source, (object) input.uri())) {
                throw new java.lang.IllegalArgumentException();
            }
            java.nio.channels.ReadableByteChannel opened;
            if (fragmented) {
                opened = new DcmEncodedBulk.EncapsulatedPixelDataChannel(this, input, frame);
            }
            else {
                opened = new DcmEncodedBulk.NativePixelDataChannel(this, input, frame);
            }
            return opened;
        }

        [com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
        [com.ms.vjsharp.cor.JavaFlags(4227077)]
        public virtual object MemberwiseClone() {
            com.ms.vjsharp.lang.ObjectImpl.clone(this);
            return base.MemberwiseClone();
        }

        [com.ms.vjsharp.cor.JavaFlags(4227073)]
        public override string ToString() {
            return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
        }

        /// <summary>
        /// Shared base for both readers: it holds the input and the absolute end position of one
        /// frame.
        /// </summary>
        [com.ms.vjsharp.cor.JavaInterfaces("1;java/nio/channels/ReadableByteChannel;")]
        [com.ms.vjsharp.cor.JavaFlags(1058)]
        [com.ms.vjsharp.cor.InnerAttribute]
        private abstract class PixelDataChannel : java.nio.channels.spi.AbstractInterruptibleChannel, java.nio.channels.ReadableByteChannel {
            [com.ms.vjsharp.cor.JavaFlags(4)]
            public lornevia.data.dicom.channels.DcmInputChannel inner;

            /// <summary>
            /// Absolute input position where the frame ends; reads never go past it.
            /// </summary>
            [com.ms.vjsharp.cor.JavaFlags(4)]
            public long ending;

            [com.ms.vjsharp.cor.JavaFlags(32770)]
            [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
            private DcmEncodedBulk outer;

            [com.ms.vjsharp.cor.JavaThrownExceptions("1;java/io/IOException;")]
            public abstract int read(java.nio.ByteBuffer p0);

            /// <summary>
            /// Needs a seekable input because it jumps to the frame's start.
            /// </summary>
            [com.ms.vjsharp.cor.JavaThrownExceptions("1;java/io/IOException;")]
            [com.ms.vjsharp.cor.JavaFlags(0)]
            public PixelDataChannel(DcmEncodedBulk bulk, lornevia.data.dicom.channels.DcmInputChannel input, int frame) {
    outer = bulk;
    if (bulk == null) {
        com.ms.vjsharp.lang.ObjectImpl.getClass(bulk);
    }
    if (!input.canSeek()) {
        throw new java.io.IOException(DcmEncodedBulk.errInputCantSeek);
    }
    // Offsets are relative, so base is added to both bounds.
    long start = bulk.@base + bulk.offsets[frame];
    ending = bulk.@base + bulk.offsets[frame + 1];
    input.position(start);
    inner = input;
            }

            /// <summary>
            /// Closing the channel also closes the input passed to channel().
            /// </summary>
            [com.ms.vjsharp.cor.JavaThrownExceptions("1;java/io/IOException;")]
            [com.ms.vjsharp.cor.JavaFlags(4)]
            public override void implCloseChannel() {
                inner.close();
            }

            [com.ms.vjsharp.cor.JavaFlags(4227077)]
            [com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
            public override object MemberwiseClone() {
                com.ms.vjsharp.lang.ObjectImpl.clone(this);
                return base.MemberwiseClone();
            }

            [com.ms.vjsharp.cor.JavaFlags(4227073)]
            public override string ToString() {
                return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
            }
        }

        /// <summary>
        /// Reads the payload of the frame's items in sequence, dropping each 8-byte item header.
        /// </summary>
        [com.ms.vjsharp.cor.JavaFlags(34)]
        [com.ms.vjsharp.cor.InnerAttribute]
        private class EncapsulatedPixelDataChannel : DcmEncodedBulk.PixelDataChannel {
            /// <summary>
            /// Reusable buffer for one little-endian item header.
            /// </summary>
            private java.nio.ByteBuffer item;

            /// <summary>
            /// Payload bytes still unread in the current item; 0 makes read() fetch the next
            /// header.
            /// </summary>
            private int remaining;

            [com.ms.vjsharp.cor.JavaFlags(32770)]
            [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
            private DcmEncodedBulk outer;

            [com.ms.vjsharp.cor.JavaThrownExceptions("1;java/io/IOException;")]
            [com.ms.vjsharp.cor.JavaFlags(0)]
            public EncapsulatedPixelDataChannel(DcmEncodedBulk bulk, lornevia.data.dicom.channels.DcmInputChannel input, int frame) : base(bulk, input, frame) {
    outer = bulk;
    if (bulk == null) {
        com.ms.vjsharp.lang.ObjectImpl.getClass(bulk);
    }
    item = java.nio.ByteBuffer.allocate(8).order(java.nio.ByteOrder.LITTLE_ENDIAN);
    remaining = 0;
            }

            /// <summary>
            /// Keeps filling dst until it is full or the frame has no more items; returns -1 only
            /// when nothing was read.
            /// </summary>
            [com.ms.vjsharp.cor.JavaThrownExceptions("1;java/io/IOException;")]
            public override int read(java.nio.ByteBuffer dst) {
                DcmEncodedBulk.EncapsulatedPixelDataChannel self = this;
                int total = 0;
                int limit, count, result;
                for (; ; ) {
                    if (dst.remaining() == 0) {
                        result = total;
                        break;
                    }
                    if (remaining == 0 && !self.next()) {
                        result = total <= 0 ? -1 : total;
                        break;
                    }
                    limit = dst.limit();
                    try {
                        // Shrinks the limit so a read cannot run into the next item's header.
                        if (remaining < dst.remaining()) {
                            dst.limit(dst.position() + remaining);
                        }
                        count = inner.read(dst);
                        if (count > 0) {
                            remaining -= count;
                            total += count;
                        }
                        else {
                            throw new java.io.EOFException();
                        }
                    }
                    finally {
                        // Restores the caller's limit even when the read throws.
                        dst.limit(limit);
                    }
                }
                return result;
            }

            /// <summary>
            /// Returns false at the frame end or at a delimiter tag; otherwise loads the next
            /// item's length into remaining.
            /// </summary>
            [com.ms.vjsharp.cor.JavaThrownExceptions("1;java/io/IOException;")]
            private bool next() {
                item.clear();
                int tag;
                bool result;
                // Position at or past ending means the frame's items are used up.
                if (ending - inner.position() <= 0L) {
                    result = false;
                }
                else {
                    if (inner.read(item) < 8) {
                        throw new java.io.EOFException();
                    }
                    tag = item.getInt(0);
                    if (tag == DcmEncodedBulk.sqDelimiterTag) {
                        result = false;
                    }
                    else if (tag == DcmEncodedBulk.sqItemTag) {
                        remaining = item.getInt(4);
                        if (remaining < 0) {
                            throw new java.io.IOException(DcmEncodedBulk.errInvalidLayout);
                        }
                        result = true;
                    }
                    else {
                        throw new java.io.IOException(DcmEncodedBulk.errInvalidLayout);
                    }
                }
                return result;
            }
        }

        /// <summary>
        /// Reads raw bytes from frame start to ending with no item structure.
        /// </summary>
        [com.ms.vjsharp.cor.InnerAttribute]
        [com.ms.vjsharp.cor.JavaFlags(34)]
        private class NativePixelDataChannel : DcmEncodedBulk.PixelDataChannel {
            [com.ms.vjsharp.cor.JavaFlags(32770)]
            [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
            private DcmEncodedBulk outer;

            [com.ms.vjsharp.cor.JavaThrownExceptions("1;java/io/IOException;")]
            [com.ms.vjsharp.cor.JavaFlags(0)]
            public NativePixelDataChannel(DcmEncodedBulk bulk, lornevia.data.dicom.channels.DcmInputChannel input, int frame) : base(bulk, input, frame) {
    outer = bulk;
    if (bulk == null) {
        com.ms.vjsharp.lang.ObjectImpl.getClass(bulk);
    }
            }

            [com.ms.vjsharp.cor.JavaThrownExceptions("1;java/io/IOException;")]
            public override int read(java.nio.ByteBuffer dst) {
                int left, limit, result;
                // An already full buffer returns 0 instead of signalling the end.
                if (dst.remaining() == 0) {
                    result = 0;
                }
                else {
                    left = (int) (ending - inner.position());
                    if (left <= 0) {
                        result = -1;
                    }
                    else {
                        limit = dst.limit();
                        try {
                            // Caps the read at the frame's remaining bytes, then restores the
                            // limit in finally.
                            if (left < dst.remaining()) {
                                dst.limit(dst.position() + left);
                            }
                            result = inner.read(dst);
                        }
                        finally {
                            dst.limit(limit);
                        }
                    }
                }
                return result;
            }
        }
    }
}
