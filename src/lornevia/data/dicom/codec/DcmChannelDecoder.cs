/*
 * Decodes a DICOM stream from a readable channel, one element per call to readNext, which works as
 * a state machine over ReadState. The first call, or the first after ENDOFSET, probes the preamble
 * and chooses between meta information (explicit little endian) and a bare dataset (implicit
 * little endian). Later calls skip any value the caller left unread and then read the next header
 * through readElementHeader. Element values are loaded on demand into current, the single element
 * the decoder reuses. ElemStack tracks enclosing elements so their end offsets are known, and
 * FastBufferedChannel wraps the channel with a byte-order-aware cache.
 */
using System;
using lornevia.util;
using lornevia.data.dicom;
using System.IO;
using lornevia.data.dicom.channels;
using java.nio;
using java.nio.channels;
using java.lang;
using java.util;

namespace lornevia.data.dicom.codec
{
    public partial class DcmChannelDecoder : DcmChannelCodec
    {
        /// <summary>
        /// Typed state values built on IntEnum; each instance carries the matching Code constant as
        /// its int value, which readNext switches on.
        /// </summary>
        public sealed class ReadState : IntEnum
        {
            public static readonly ReadState INITIAL = new ReadState("INITIAL", Code.INITIAL);
            public static readonly ReadState METAINFO = new ReadState("METAINFO", Code.METAINFO);
            public static readonly ReadState DATASET = new ReadState("DATASET", Code.DATASET);
            public static readonly ReadState PIXELDATA = new ReadState("PIXELDATA", Code.PIXELDATA);
            public static readonly ReadState ENDOFSET = new ReadState("ENDOFSET", Code.ENDOFSET);
            public static readonly ReadState ENDOFFILE = new ReadState("ENDOFFILE", Code.ENDOFFILE);
            public static readonly ReadState CLOSED = new ReadState("CLOSED", Code.CLOSED);
            public static readonly ReadState ERROR = new ReadState("ERROR", Code.ERROR);
            private ReadState(string name, int value): base(name, value) { }
            /// <summary>
            /// Returns the numeric code, so the switch literals in readNext must stay equal to the
            /// Code constants.
            /// </summary>
            public int getState()
            {
                return this.intValue();
            }
            public sealed class Code
            {
                public const int INITIAL = 0;
                public const int METAINFO = 1;
                public const int DATASET = 2;
                public const int PIXELDATA = 3;
                public const int ENDOFSET = 4;
                public const int ENDOFFILE = 5;
                public const int CLOSED = 6;
                public const int ERROR = 7;
                public Code()
                {

                }
            }
        }
        /// <summary>
        /// Position and framing of the pixel data value: its offset in the stream, whether it is
        /// encapsulated, and its value length.
        /// </summary>
        public sealed class PixelDataInfo
        {
            private long dataLength;
            private long fileOffset;
            private bool encapsulated;
            public bool isEncapsulated()
            {
                return encapsulated;
            }
            public PixelDataInfo(long fileOffset, bool encapsulated, long dataLength)
            {
                this.fileOffset = fileOffset;
                this.encapsulated = encapsulated;
                this.dataLength = dataLength;
            }
            public bool isUndefinedLength()
            {
                // A length of -1 marks an undefined length; any other value is taken as a byte
                // count.
                return (dataLength == -1L);
            }
            public long getDataLength()
            {
                return dataLength;
            }
            public long getFileOffset()
            {
                return fileOffset;
            }
        }
        /// <summary>
        /// Stack of copies of the open container elements, plus the end offset of the innermost one
        /// whose length is defined.
        /// </summary>
        private sealed class ElemStack
        {
            private readonly ArrayList elemStack;
            /// <summary>
            /// Stays 0 when no enclosing element with a defined length is known; isLastElement
            /// treats 0 as "no end known".
            /// </summary>
            private long currentEndOffset;
            /// <summary>
            /// Stores a copy, so later reuse of the caller's element cannot change the stack. A
            /// defined length needs a file offset, because the end is computed from it. For
            /// example, offset 100 and length 20 give an end of 120. Pushing an undefined-length
            /// element leaves the previous end offset in place.
            /// </summary>
            public void push(DataElement el)
            {
                if (!el.isUndefinedLength())
                    if (el.getFileOffset() == -1L)
                        throw new IllegalArgumentException("file offset shall be assigned to calculate length");
                    else
                    {
                        this.elemStack.add(new DataElement(el));
                        this.currentEndOffset = el.getFileOffset() + el.getLength();
                    }
                else
                    this.elemStack.add(new DataElement(el));
            }
            public DataElement pop()
            {
                DataElement removed = null;
                int count = this.elemStack.size();
                if (count > 0)
                {
                    // Removing the top clears the end offset first, then takes it from the new top
                    // only if that top has a defined length. An undefined-length parent therefore
                    // leaves 0.
                    removed = ((DataElement)this.elemStack.remove(--count));
                    this.currentEndOffset = 0L;
                    if (count > 0)
                    {
                        DataElement parent = (DataElement)this.elemStack.get(--count);
                        if (!parent.isUndefinedLength())
                            this.currentEndOffset = parent.getFileOffset() + parent.getLength();
                    }
                }
                return removed;
            }
            /// <summary>
            /// Scans from the top down and returns the innermost element whose isSequence is true,
            /// or null.
            /// </summary>
            public DataElement getLastSequence()
            {
                DataElement element;
                int index = this.elemStack.size();
                while (index > 0)
                {
                    element = (DataElement)this.elemStack.get( --index);
                    if (element.isSequence())
                        return element;
                }
                return null;
            }
            public DataElement getLastElement()
            {
                int count = this.elemStack.size();
                DataElement result;
                if (count > 0)
                    result = (DataElement)this.elemStack.get(--count);
                else
                    result = null;
                return result;
            }
            public void clear()
            {
                this.elemStack.clear();
                this.currentEndOffset = 0L;
            }
            /// <summary>
            /// True only when something is on the stack, an end offset is known (above 0) and
            /// offset has reached it. With an end of 120, offset 119 gives false and 120 gives
            /// true.
            /// </summary>
            public bool isLastElement(long offset)
            {
                bool result;
                if (this.elemStack.isEmpty())
                    result = false;
                else
                {
                    int last;
                    if (offset < this.currentEndOffset || this.currentEndOffset <= 0L)
                        last = 0;
                    else
                        last = 1;
                    result = (last != 0);
                }
                return result;
            }
            public bool isEmpty()
            {
                return this.elemStack.isEmpty();
            }
            public ElemStack()
            {
                this.elemStack = new ArrayList();
                this.currentEndOffset = 0L;
            }
        }
        /// <summary>
        /// Buffered channel that also caches the backing array and byte order of the current
        /// buffer, so single bytes can be read by direct array indexing.
        /// </summary>
        private sealed class FastBufferedChannel : DcmBufferedInputChannel
        {
            private ByteBuffer buffer;
            private sbyte[] array;
            private bool bigend;
            private DcmChannelDecoder decoder;
            public FastBufferedChannel(DcmChannelDecoder decoder, ReadableByteChannel channel)
                : base(channel)
            {
                this.decoder = decoder;
            }
            public FastBufferedChannel(DcmChannelDecoder decoder, ReadableByteChannel channel, int cacheSize)
                : base(channel, cacheSize)
            {
                this.decoder = decoder;
            }
            public override DcmBufferedInputChannel order(ByteOrder order)
            {
                base.order(order);
                // Keeps the cached flag in step with the base channel's order whenever the order
                // is changed.
                bigend = ((order == ByteOrder.BIG_ENDIAN) ? true : false);
                return (this);
            }
            /// <summary>
            /// Makes sure size bytes are buffered through the decoder's input, then refreshes the
            /// cached buffer, array and order flag. It returns false if that many bytes cannot be
            /// made available, and in that case the cached fields are left as they were.
            /// </summary>
            public bool precache(int size)
            {
                if (this.decoder.input.ensure(size))
                {
                    this.buffer = buffer();
                    this.array = this.buffer.array();
                    this.bigend = ((buffer.order() == ByteOrder.BIG_ENDIAN) ? true : false);
                    return true;
                }
                else
                {
                    return false;
                }
            }
            /// <summary>
            /// Reads the byte at the buffer position and advances by one, masking to 0..255. It has
            /// no bounds check, so it depends on a prior successful precache that covers every byte
            /// read.
            /// </summary>
            public int readUByte()
            {
                int pos = buffer.position();
                buffer.position(pos + 1);
                return array[pos] & 0xff;
            }
        }
        private FastBufferedChannel input;
        private lornevia.data.dicom.codec.DcmChannelCodec.Dictionary dictionary;
        private lornevia.data.dicom.codec.DcmChannelCodec.BasicDictionary basicDictionary;
        private lornevia.data.dicom.codec.DcmChannelCodec.Encoding encoding;
        private string transferSyntaxUid;
        private DcmChannelDecoder.ReadState readState;
        /// <summary>
        /// The one element object the decoder reuses; its header and value are overwritten on each
        /// read.
        /// </summary>
        private DcmChannelCodec.DataElement current;
        /// <summary>
        /// Null until set; readElementValue refuses top-level pixel data while this is null.
        /// </summary>
        private DcmChannelDecoder.PixelDataInfo pixelData;
        private bool autoGenerateElementEnd;
        /// <summary>
        /// Nesting depth; 0 means top level. getLastSequence and the pixel-data check in
        /// readElementValue both test it.
        /// </summary>
        private int level;
        /// <summary>
        /// Set when a stream starts with the magic value itself instead of a 128-byte prefix.
        /// </summary>
        private bool readingMultiset;
        private readonly ElemStack elemStack;
        public DcmChannelDecoder(lornevia.data.dicom.codec.DcmChannelCodec.Dictionary dictionary)
            : this(dictionary, null)
        {

        }
        /// <summary>
        /// Initial state is INITIAL with implicit little endian. The input wrapper is created
        /// before setEncoding so that its byte order is set as well.
        /// </summary>
        public DcmChannelDecoder(lornevia.data.dicom.codec.DcmChannelCodec.Dictionary dictionary, java.nio.channels.ReadableByteChannel input)
        {
            this.basicDictionary = new lornevia.data.dicom.codec.DcmChannelCodec.BasicDictionary();
            this.encoding = lornevia.data.dicom.codec.DcmChannelCodec.Encoding.ImplicitLittleEndian;
            this.readState = DcmChannelDecoder.ReadState.INITIAL;
            this.current = new lornevia.data.dicom.codec.DcmChannelCodec.DataElement();
            this.pixelData = null;
            this.autoGenerateElementEnd = true;
            this.level = 0;
            this.readingMultiset = false;
            this.elemStack = new DcmChannelDecoder.ElemStack();
            this.input = new DcmChannelDecoder.FastBufferedChannel(this, input);
            this.dictionary = dictionary;
            this.setEncoding(DcmChannelCodec.Encoding.ImplicitLittleEndian);
        }
        /// <summary>
        /// Same as the two-argument constructor, but the input cache has the given size.
        /// </summary>
        public DcmChannelDecoder(lornevia.data.dicom.codec.DcmChannelCodec.Dictionary dictionary, java.nio.channels.ReadableByteChannel input, int cacheSize)
        {
            this.basicDictionary = new lornevia.data.dicom.codec.DcmChannelCodec.BasicDictionary();
            this.encoding = lornevia.data.dicom.codec.DcmChannelCodec.Encoding.ImplicitLittleEndian;
            this.readState = DcmChannelDecoder.ReadState.INITIAL;
            this.current = new lornevia.data.dicom.codec.DcmChannelCodec.DataElement();
            this.pixelData = null;
            this.autoGenerateElementEnd = true;
            this.level = 0;
            this.readingMultiset = false;
            this.elemStack = new DcmChannelDecoder.ElemStack();
            this.input = new DcmChannelDecoder.FastBufferedChannel(this, input, cacheSize);
            this.dictionary = dictionary;
            this.setEncoding(DcmChannelCodec.Encoding.ImplicitLittleEndian);
        }
        /// <summary>
        /// Wraps the new channel with the default cache size, even if a cache size was given at
        /// construction, and clears all decoding state.
        /// </summary>
        public virtual void setInput(java.nio.channels.ReadableByteChannel input)
        {
            this.input = new DcmChannelDecoder.FastBufferedChannel(this, input);
            this.resetState();
        }
        public virtual void resetCache()
        {
            this.input.resetCache();
        }
        public virtual java.nio.channels.ReadableByteChannel getInput()
        {
            ReadableByteChannel chan = input.channel();
            return chan;
        }
        public DcmBufferedInputChannel getBufferedInput()
        {
            return input;
        }
        public virtual DcmChannelDecoder.ReadState getReadState()
        {
            return readState;
        }
        /// <summary>
        /// Full reset, used before a new stream or a new set. It also clears the transfer syntax
        /// and the multiset flag, which resetStack keeps.
        /// </summary>
        public virtual void resetState()
        {
            this.setEncoding(DcmChannelCodec.Encoding.ImplicitLittleEndian);
            this.transferSyntaxUid = null;
            this.readState = DcmChannelDecoder.ReadState.INITIAL;
            this.current.set(0);
            this.pixelData = null;
            this.level = 0;
            this.elemStack.clear();
            this.readingMultiset = false;
        }
        /// <summary>
        /// Clears only the current element, pixel data info, nesting and stack; encoding, read
        /// state and transfer syntax stay as they are.
        /// </summary>
        public virtual void resetStack()
        {

            this.current.set(0);
            this.pixelData = null;
            this.level = 0;
            this.elemStack.clear();
        }
        public string getTransferSyntaxUid()
        {
            return this.transferSyntaxUid;
        }
        /// <summary>
        /// Advances by one step and returns the new state. INITIAL and ENDOFSET fall through to the
        /// preamble probe below the switch. CLOSED and ERROR return unchanged. Unknown codes throw.
        /// </summary>
        public virtual DcmChannelDecoder.ReadState readNext()
        {
            int state = this.readState.getState();
            DcmChannelDecoder.ReadState result;
            switch (state)
            {
                case 0:
                    break;
                case 1:
                    // In METAINFO every value is read eagerly so that the transfer syntax UID can
                    // be captured when its tag appears.
                    this.readElementHeader();
                    this.readElementValue();
                    if (this.current.getTag() == Dicom.transferSyntaxUid)
                    {
                        transferSyntaxUid = this.current.getStringValue();
                    }
                    result = this.readState;
                    return result;
                case 2:
                    // A value the caller did not read must be skipped first, or the next header
                    // would be parsed from inside that value.
                    if (!this.current.isValueValid())
                    {
                        this.skipElementValue(false);
                    }
                    this.readElementHeader();
                    result = this.readState;
                    return result;
                // In the PIXELDATA state, sequence and item values are skipped too, and the stack
                // must be empty after the next header; otherwise an IOException is thrown.
                case 3:
                    if (!this.current.isValueValid())
                    {
                        this.skipElementValue(true);
                    }
                    this.readElementHeader();
                    if (!this.elemStack.isEmpty())
                    {
                        throw new java.io.IOException("Invalid reader state: stack is not empty");
                    }
                    result = this.readState;
                    return result;
                case 4:
                    // Resets to INITIAL encoding and state, then probes the preamble of the
                    // following set in the same stream.
                    this.resetState();
                    break;
                case 5:
                    if (!this.elemStack.isEmpty())
                    {
                        throw new java.io.IOException("Invalid reader state: stack is not empty");
                    }
                    result = this.readState;
                    return result;
                case 7:
                case 6:
                    result = this.readState;
                    return result;
                default:
                    throw new java.io.IOException("Invalid reader state");
            }
            // Without a recognised preamble the stream is read as a bare dataset with the implicit
            // little endian encoding from resetState. With one, the meta information is read as
            // explicit little endian and its first element is loaded at once.
            if (!this.readPreamble())
            {
                this.readElementHeader();
                readState = ReadState.DATASET;
            }
            else
            {
                this.setEncoding(DcmChannelCodec.Encoding.LittleEndian);
                readState = ReadState.METAINFO;
                this.readElementHeader();
                this.readElementValue();
                if (this.current.getTag() == Dicom.transferSyntaxUid)
                {
                    transferSyntaxUid = this.current.getStringValue();
                }
            }
            return this.readState;
        }
        /// <summary>
        /// Also switches the buffered input's byte order; the null check covers the case where no
        /// input wrapper exists yet.
        /// </summary>
        public virtual void setEncoding(DcmChannelCodec.Encoding enc)
        {
            encoding = enc;
            if (null != input)
                input.order(enc.order);
        }
        /// <summary>
        /// Records the UID and maps it to an encoding through Encoding.fromString.
        /// </summary>
        public virtual void setEncoding(string transferSyntaxUid)
        {
            this.transferSyntaxUid = transferSyntaxUid;
            setEncoding(DcmChannelCodec.Encoding.fromString(this.transferSyntaxUid));
        }
        public DcmChannelDecoder.PixelDataInfo getPixelDataInfo()
        {
            return pixelData;
        }
        public int getNestingLevel()
        {
            return level;
        }
        /// <summary>
        /// Returns the innermost open sequence, but only while nested; at level 0 it returns null
        /// without looking at the stack.
        /// </summary>
        public DataElement getLastSequence()
        {
            DataElement result;
            if (this.level > 0)
                result = this.elemStack.getLastSequence();
            else
                result = null;
            return result;
        }
        private void prematureEnd()
        {
            readState = DcmChannelDecoder.ReadState.ERROR;
            throw new java.lang.IllegalStateException("premature dataset end");
        }
        /// <summary>
        /// Appends the current tag in hex. Integer.toHexString drops leading zeros, so tag
        /// 0x00280010 appears as "280010".
        /// </summary>
        public virtual string formatException(string description)
        {
            StringBuffer sb = new java.lang.StringBuffer();
            sb.append(description);
            sb.append(" ,Current Element: ");
            sb.append(Integer.toHexString(current.getTag()));
            return sb.ToString();
        }
        public DataElement getElement()
        {
            return current;
        }
        public long getFileOffset()
        {
            return input.channelPosition();
        }
        /// <summary>
        /// Loads the value of current only if it is not already valid. An undefined length is
        /// allowed only for pixel data, which gets a null value. Lengths of 0 give null, and
        /// lengths above Integer.MAX_VALUE are skipped and also give null, because a ByteBuffer
        /// cannot hold them. Otherwise the bytes are read into a new buffer. For example, a length
        /// of 6 gives a 6-byte buffer that is flipped for reading and set to the input's byte
        /// order.
        /// </summary>
        public virtual void readElementValue()
        {
            if (current.isEmpty())
            {
                readState = DcmChannelDecoder.ReadState.ERROR;
                throw new java.io.IOException("Invalid state: empty element tag");
            }
            if (!current.isValueValid())
            {
                // Top-level pixel data cannot be read before its PixelDataInfo has been recorded.
                if ((current.isPixelData()) && (level==0) && (pixelData==null))
                {
                    readState = DcmChannelDecoder.ReadState.ERROR;
                    throw new java.io.IOException("Invalid state: no pixel data info");
                }
                if (current.isUndefinedLength())
                {
                    if (current.isPixelData())
                    { current.value = null; }
                    else
                    {
                        readState = DcmChannelDecoder.ReadState.ERROR;
                        throw new java.io.IOException(formatException("Undefined length encountred"));
                    }
                }
                else
                {
                    long valueLength = current.getLength();
                    if (valueLength == 0)
                    {
                        current.setValue(null);
                    }
                    else if (valueLength > 0x7fffffff)
                    {
                        input.skip(valueLength);
                        current.setValue(null);
                    }
                    else
                    {
                        java.nio.ByteBuffer value = java.nio.ByteBuffer.allocate((int)valueLength);
                        input.read(value);
                        // Flip turns the filled buffer into a readable one, so the value starts at
                        // position 0 and ends at the byte count read.
                        value.flip();
                        current.setValue(value .order(input.order()));
                    }
                }
            }
        }
        /// <summary>
        /// Like readElementValue, but it accepts only an element whose tag equals -73728 and whose
        /// length is defined. It always reads, even if a value is already present.
        /// </summary>
        public virtual void readItemValue()
        {
            if (current.getTag() != -73728 || current.isUndefinedLength())
            {
                readState = DcmChannelDecoder.ReadState.ERROR;
                throw new java.io.IOException(formatException("readItemValue can be used only for pixel data items"));
            }
            long valueLength = current.getLength();
            if (valueLength == 0L)
            {
                current.setValue(null);
            }
            else if (valueLength > 2147483647L)
            {
                input.skip(valueLength);
                current.setValue(null);
            }
            else
            {
                java.nio.ByteBuffer byteBuffer = java.nio.ByteBuffer.allocate((int)valueLength);
                input.read(byteBuffer);
                byteBuffer.flip();
                current.setValue(byteBuffer .order(input.order()));
            }
        }
        /// <summary>
        /// Moves the input past the value of current without loading it. Undefined lengths throw
        /// unless the element is pixel data, and zero lengths need no skip.
        /// </summary>
        public virtual void skipElementValue(bool skipSeqAndItems)
        {
            if (current.isUndefinedLength())
            {
                if (!current.isPixelData())
                {
                    throw new java.io.IOException(formatException("Undefined length encountred"));
                }
            }
            else if (current.getLength() > 0L)
            {
                // An unread value is skipped by its length. A loaded value has already been
                // consumed, so it is skipped only for items and sequences when skipSeqAndItems is
                // set.
                if (!current.isValueValid())
                {
                    input.skip(current.getLength());
                }
                else if ((skipSeqAndItems && ((current.getType() == DataElement.Type.ITEM) || (current.getType() == DataElement.Type.SEQUENCE))))
                {
                    input.skip(current.getLength());
                }
            }
        }
        /// <summary>
        /// Probes for the magic int in little endian, first after a 128-byte prefix and then at the
        /// very start. On a match it leaves the input just past the magic and sets METAINFO;
        /// otherwise it rewinds to the start.
        /// </summary>
        public virtual bool readPreamble()
        {
            int dcmPrefixPosition = 128;
            int dcmMagic = 1296255300;
            // The mark records the starting point so that every branch below can return to it.
            input.order(java.nio.ByteOrder.LITTLE_ENDIAN).mark();
            bool result;
            if (input.skip(dcmPrefixPosition) == dcmPrefixPosition && input.ensure(4) && input.readInt() == dcmMagic)
            {
                // Reset followed by restoring the position drops the mark but keeps the read
                // position after the magic.
                int p = input.position();
                input.reset().position(p);
                readState = DcmChannelDecoder.ReadState.METAINFO;
                result = true;
            }

            else
            {
                input.reset().mark();
                // Magic found at offset 0: the stream is treated as a multiset, and its transfer
                // syntax is recorded as explicit little endian.
                if (input.ensure(4) && input.readInt() == dcmMagic)
                {
                    int p1 = input.position();
                    input .reset().position(p1);
                    readingMultiset = true;
                    readState = DcmChannelDecoder.ReadState.METAINFO;
                    transferSyntaxUid = DcmChannelCodec.Encoding.LittleEndian.uid;
                    result = true;
                }
                else
                {
                    // Nothing matched, so the input is rewound to the start and readState is left
                    // unchanged here; readNext then sets DATASET.
                    input.reset();
                    tryToReadHeader();
                    result = false;
                }
            }
            return result;
        }
        public bool isMultiset()
        {
            return readingMultiset;
        }
    }
}
