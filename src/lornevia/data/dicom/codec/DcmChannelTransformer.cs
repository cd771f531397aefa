/*
 * Walks a DICOM element stream from the base decoder and replays it into a DataTransformer as
 * datasets, sequences and attributes, with an attribute factory deciding which elements are kept
 * and building their values. transform first reads header elements, buffering the accepted ones
 * until the dataset type is known, then opens the dataset and streams the remaining elements,
 * tracking nested sequence items on a stack. Group 0x28 elements at nesting level 0 feed pixelInfo
 * and nested ones feed iconPixelInfo, and pixelInfo sizes the pixel data built when read state 3
 * is reached. reset must run before any reading, since it replaces both PixelInfo objects and
 * binds the input channel; the read overloads and the input-taking constructor call it.
 */
namespace lornevia.data.dicom.codec
{
    using System;
    using System.Runtime.CompilerServices;
    using com.ms.vjsharp.cor;
    using com.ms.vjsharp.lang;
    using java.io;
    using java.lang;
    using java.nio.channels;
    using java.util;
    using lornevia.data;
    using lornevia.data.dicom.channels;
    using lornevia.data.model;

    /// <summary>
    /// State is kept per input: reset rebinds the channel and the PixelInfo objects, while
    /// transform resets the factory, the cluster and the header cache at the start of each dataset.
    /// </summary>
    public class DcmChannelTransformer : DcmChannelDecoder
    {
        /// <summary>
        /// Both constructors reject null. For each element, nextElement decides whether it is kept,
        /// and createAttribute, createPixelData or createIconPixelData then build its value.
        /// </summary>
        private DcmChannelCodec.AttrFactory attrFactory = null;
        /// <summary>
        /// When set, transform ends a single-set stream at read state 3 without building pixel
        /// data; multiset streams do not check it.
        /// </summary>
        private bool stopAtPixelData = false;
        /// <summary>
        /// Defaults to true, so elements in read states 0 and 1 are passed over in both phases of
        /// transform; when false they are handled like state 2 elements.
        /// </summary>
        private bool skipMetaInfo = true;
        /// <summary>
        /// Filled from group 0x28 elements at nesting level 0; it supplies the frame size, frame
        /// count and data length for the main pixel data.
        /// </summary>
        private DcmChannelCodec.PixelInfo pixelInfo;
        /// <summary>
        /// Filled from group 0x28 elements inside sequences, so nested image attributes never
        /// overwrite pixelInfo.
        /// </summary>
        private DcmChannelCodec.PixelInfo iconPixelInfo;
        /// <summary>
        /// Holds the saved item counts of enclosing sequences, one Integer for each sequence that
        /// transform has begun and not yet ended.
        /// </summary>
        private Stack items = new Stack();
        /// <summary>
        /// Tag under which multi-frame pixel data is added as the array of expanded frames, in
        /// place of the element's own tag.
        /// </summary>
        private const int framePixelDataTag = 0x2001107D;

        public virtual void setSkipMetaInfo(bool skipMetaInfo)
        {
            this.skipMetaInfo = skipMetaInfo;
        }

        public virtual bool isSkipMetaInfo()
        {
            return this.skipMetaInfo;
        }

        /// <summary>
        /// Returns the live object, which reset replaces, so a reference taken earlier keeps the
        /// previous input's values.
        /// </summary>
        [JavaFlags(4)]
        public virtual DcmChannelCodec.PixelInfo getPixelInfo()
        {
            return this.pixelInfo;
        }

        [JavaFlags(4)]
        public virtual DcmChannelCodec.PixelInfo getIconPixelInfo()
        {
            return this.iconPixelInfo;
        }

        /// <summary>
        /// Binds only the dictionary and the factory; reset or a read overload must supply the
        /// input before any reading.
        /// </summary>
        public DcmChannelTransformer(DcmChannelCodec.Dictionary dictionary, DcmChannelCodec.AttrFactory attrFactory) : base(dictionary)
        {
            if (attrFactory == null)
            {
                throw new IllegalArgumentException();
            }
            this.attrFactory = attrFactory;
        }

        /// <summary>
        /// Same checks as the other constructor, then reset so the instance can read from input at
        /// once.
        /// </summary>
        [JavaThrownExceptions("1;java/io/IOException;")]
        public DcmChannelTransformer(DcmChannelCodec.Dictionary dictionary, DcmChannelCodec.AttrFactory attrFactory, ReadableByteChannel input) : base(dictionary)
        {
            if (attrFactory == null)
            {
                throw new IllegalArgumentException();
            }
            this.attrFactory = attrFactory;
            this.reset(input);
        }

        public virtual void setStopAtPixelData(bool stopAtPixelData)
        {
            this.stopAtPixelData = stopAtPixelData;
        }

        public virtual bool isStopAtPixelData()
        {
            return this.stopAtPixelData;
        }

        /// <summary>
        /// Both PixelInfo objects are replaced before setInput, so values from a previous stream
        /// never size the new stream's pixel data.
        /// </summary>
        [JavaThrownExceptions("1;java/io/IOException;")]
        public virtual void reset(ReadableByteChannel input)
        {
            this.pixelInfo = new DcmChannelCodec.PixelInfo();
            this.iconPixelInfo = new DcmChannelCodec.PixelInfo();
            this.setInput(input);
        }

        /// <summary>
        /// With no cluster this only checks that the channel is open and rebinds it; no elements
        /// are read.
        /// </summary>
        [JavaThrownExceptions("1;java/io/IOException;")]
        public virtual void read(ReadableByteChannel input)
        {
            this.read(null, input, null);
        }

        [JavaThrownExceptions("1;java/io/IOException;")]
        public virtual void read(DataTransformer cluster, ReadableByteChannel input)
        {
            this.read(cluster, input, null);
        }

        /// <summary>
        /// Passes no cluster, so this only rebinds the channel and applies the given syntax.
        /// </summary>
        [JavaThrownExceptions("1;java/io/IOException;")]
        public virtual void read(DcmInputChannel input, string syntax)
        {
            this.read(null, input, syntax);
        }

        [JavaThrownExceptions("1;java/io/IOException;")]
        public virtual void read(DataTransformer cluster, ReadableByteChannel input, string transferSyntaxUid)
        {
            this.read(cluster, input, transferSyntaxUid, null);
        }

        /// <summary>
        /// A closed channel throws ClosedChannelException before any state changes. The encoding is
        /// set only after reset binds the input, and a null syntax leaves the decoder's own choice
        /// in place.
        /// </summary>
        [JavaThrownExceptions("1;java/io/IOException;")]
        public virtual void read(DataTransformer cluster, ReadableByteChannel input, string transferSyntaxUid, DataAttribute[] extraAttr)
        {
            if (!input.isOpen())
            {
                throw new ClosedChannelException();
            }
            this.reset(input);
            if (transferSyntaxUid != null)
            {
                this.setEncoding(transferSyntaxUid);
            }
            if (cluster != null)
            {
                this.transform(cluster, extraAttr);
            }
        }

        /// <summary>
        /// Returns null when a state from 4 to 7 comes before pixel data. Otherwise the factory
        /// builds the bulk object from the buffered input, sized by the element length and by the
        /// frame size and count that skipToPixelData gathered.
        /// </summary>
        [JavaThrownExceptions("1;java/io/IOException;")]
        public virtual DcmChannelBulk skipToPixel()
        {
            if (this.skipToPixelData())
            {
                return (DcmChannelBulk) this.attrFactory.createPixelData(this.getBufferedInput(), (int) this.getElement().getLength(), this.getTransferSyntaxUid(), this.pixelInfo.frameSizeBytes(), this.pixelInfo.getNumberOfFrames());
            }
            return null;
        }

        /// <summary>
        /// Reads past every element, recording only group 0x28 values at nesting level 0 into
        /// pixelInfo. Returns true positioned at read state 3, false on states 4 to 7, and throws
        /// on any other state.
        /// </summary>
        [JavaFlags(0), JavaThrownExceptions("1;java/io/IOException;")]
        public virtual bool skipToPixelData()
        {
            while (true)
            {
                int state = this.readNext().getState();
                if ((state == 0) || (state == 1) || (state == 2))
                {
                    if ((this.getElement().getGroup() == 0x28) && (this.getNestingLevel() == 0))
                    {
                        this.readElementValue();
                        this.pixelInfo.set(this.getElement());
                    }
                    continue;
                }
                if (state == 3)
                {
                    return true;
                }
                if ((state == 4) || (state == 5) || (state == 6) || (state == 7))
                {
                    return false;
                }
                throw new IOException("Invalid read state");
            }
        }

        [JavaFlags(0x11), JavaThrownExceptions("1;java/io/IOException;")]
        public void transform(DataTransformer cluster)
        {
            this.transform(cluster, null);
        }

        [JavaFlags(0x11), JavaThrownExceptions("1;java/io/IOException;")]
        public void transform(DataTransformer cluster, DataAttribute[] extraAttr)
        {
            this.transform(cluster, extraAttr, false);
        }

        /// <summary>
        /// Each pass of the outer loop produces one dataset: reset the cluster, cache and factory,
        /// read the header, open the dataset, then stream elements until a state ends it. A
        /// multiset stream loops again for the next dataset. With partialData the header phase is
        /// skipped, so the type falls back to \OT and nothing is cached.
        /// </summary>
        [JavaFlags(0x11), JavaThrownExceptions("1;java/io/IOException;")]
        public void transform(DataTransformer cluster, DataAttribute[] extraAttr, bool partialData)
        {
            if (cluster == null)
            {
                throw new IllegalArgumentException();
            }
            // Header attributes are buffered because beginDataset needs the dataset type, which is
            // only known once the header phase ends.
            ArrayList list = new ArrayList(0x20);
            while (true)
            {
                string datasetType = null;
                cluster.reset();
                list.clear();
                this.attrFactory.reset();
                bool readHeader = !partialData;
                // Set when the element that ended the header phase has not been handled yet, so
                // the body loop processes it before reading further.
                bool elementPending = false;
                while (readHeader)
                {
                    int state = this.readNext().getState();
                    if ((state == 0) || (state == 1))
                    {
                        if (this.skipMetaInfo)
                        {
                            continue;
                        }
                    }
                    else if (state == 4)
                    {
                        // In the header phase state 4 is passed over rather than ending a dataset,
                        // since none has been begun yet.
                        continue;
                    }
                    else if ((state == 3) || (state == 5) || (state == 6) || (state == 7))
                    {
                        // Reaching read state 3 or an end state before the header finishes returns
                        // without calling beginDataset, so the cluster receives no dataset.
                        return;
                    }
                    else if (state != 2)
                    {
                        throw new IOException("Invalid read state");
                    }
                    // The string value of tag 0x80016 starts the dataset type.
                    if (base.getElement().getTag() == 0x80016)
                    {
                        this.readElementValue();
                        datasetType = base.getElement().getStringValue();
                    }
                    else if (base.getElement().getTag() >= 0x80060)
                    {
                        // Tag 0x80060 appends its value after a backslash, so values A and B give
                        // A\B. Any tag at or past 0x80060 ends the header and is left pending for
                        // the body loop.
                        if (base.getElement().getTag() == 0x80060)
                        {
                            this.readElementValue();
                            datasetType = new StringBuffer().append(datasetType).append(@"\").append(base.getElement().getStringValue()).ToString();
                        }
                        readHeader = false;
                        elementPending = true;
                        continue;
                    }
                    // A sequence also ends the header, so sequence contents are never cached as
                    // flat header attributes.
                    if (base.getElement().isSequence())
                    {
                        readHeader = false;
                        elementPending = true;
                        continue;
                    }
                    // Only elements the factory accepts are read and cached; rejected ones are
                    // left unread, and a null attribute is dropped.
                    if (this.attrFactory.nextElement(base.getElement()))
                    {
                        this.readElementValue();
                        object headerValue = this.attrFactory.createAttribute();
                        if (headerValue != null)
                        {
                            list.add(new CachedAttr(base.getElement().getTag(), headerValue));
                        }
                    }
                }
                if (datasetType == null)
                {
                    // Default type when no type tag was seen, which includes every partialData
                    // pass.
                    datasetType = @"\OT";
                }
                cluster.beginDataset(datasetType);
                int count = list.size();
                // Cached header attributes are added first in read order, then extraAttr in array
                // order.
                for (int i = 0; i < count; i++)
                {
                    CachedAttr attr = (CachedAttr) list.get(i);
                    cluster.addAttribute(attr.tag, attr.value);
                }
                if (extraAttr != null)
                {
                    for (int j = 0; j < extraAttr.Length; j++)
                    {
                        cluster.addAttribute(extraAttr[j].tag(), extraAttr[j]);
                    }
                }
                // Counts items in the innermost open sequence; the count is saved on items
                // whenever a nested sequence opens.
                int itemCount = 0;
                while (true)
                {
                    // The pending element is consumed once; its state comes from getReadState
                    // because readNext is not called for it.
                    if (elementPending)
                    {
                        elementPending = false;
                    }
                    else
                    {
                        this.readNext();
                    }
                    int state = this.getReadState().getState();
                    if ((state == 0) || (state == 1))
                    {
                        if (this.skipMetaInfo)
                        {
                            continue;
                        }
                    }
                    else if (state == 3)
                    {
                        // The data length is recorded even when the pixel data is then skipped.
                        this.pixelInfo.setDataLength((int) base.getElement().getLength());
                        if (this.stopAtPixelData && !this.isMultiset())
                        {
                            this.wrapup(cluster);
                            return;
                        }
                        if (this.attrFactory.nextElement(base.getElement()))
                        {
                            // With a frame count above 1 all expanded frames go in as one array
                            // under framePixelDataTag; a single frame adds only the first expanded
                            // element under the element's own tag.
                            object pixelData = this.attrFactory.createPixelData(this.getBufferedInput(), (int) base.getElement().getLength(), this.getTransferSyntaxUid(), this.pixelInfo.frameSizeBytes(), this.pixelInfo.getNumberOfFrames());
                            if (this.pixelInfo.getNumberOfFrames() > 1)
                            {
                                cluster.addAttribute(framePixelDataTag, ((DcmChannelBulk) pixelData).expand());
                            }
                            else
                            {
                                cluster.addAttribute(base.getElement().getTag(), ((DcmChannelBulk) pixelData).expand()[0]);
                            }
                        }
                        this.wrapup(cluster);
                        // A multiset stream goes on to the next dataset after pixel data; a single
                        // set ends here.
                        if (this.isMultiset())
                        {
                            break;
                        }
                        return;
                    }
                    else if (state == 4)
                    {
                        // State 4 closes the current dataset and starts another pass of the outer
                        // loop.
                        this.wrapup(cluster);
                        break;
                    }
                    else if ((state == 5) || (state == 6) || (state == 7))
                    {
                        this.wrapup(cluster);
                        return;
                    }
                    else if (state != 2)
                    {
                        throw new IOException("Invalid read state");
                    }
                    // Group 40 is 0x28, the same group skipToPixelData gathers; values at nesting
                    // level 0 go to pixelInfo and nested ones to iconPixelInfo.
                    if (base.getElement().getGroup() == 40)
                    {
                        DcmChannelCodec.PixelInfo pixelInfo = (base.getNestingLevel() == 0) ? this.pixelInfo : this.iconPixelInfo;
                        this.readElementValue();
                        pixelInfo.set(base.getElement());
                        // When the element's VR is 1, a VR is chosen from the pixel info just
                        // updated: with 16 bits allocated, 0x5355 for pixel representation 0 and
                        // 0x5353 otherwise; any other bit depth gets 0x424F.
                        if (base.getElement().getVr() == 1)
                        {
                            if (pixelInfo.getBitsAllocated() == 0x10)
                            {
                                if (pixelInfo.getPixelRepresentation() == 0)
                                {
                                    base.getElement().setVr(0x5355);
                                }
                                else
                                {
                                    base.getElement().setVr(0x5353);
                                }
                            }
                            else
                            {
                                base.getElement().setVr(0x424F);
                            }
                        }
                        // For tags 0x281201 to 0x281203 the VR follows the byte length against the
                        // LUT entry count: equal gives 0x424F, double gives 0x5355, as with 256
                        // entries and 512 bytes. With neither match, 8 bits allocated gives 0x424F
                        // and anything else 0x5355. This overrides any VR chosen just above.
                        if (((base.getElement().getTag() == 0x281201) || (base.getElement().getTag() == 0x281202)) || (base.getElement().getTag() == 0x281203))
                        {
                            if (base.getElement().getLength() == pixelInfo.getLutEntries())
                            {
                                base.getElement().setVr(0x424F);
                            }
                            else if (base.getElement().getLength() == (pixelInfo.getLutEntries() * 2L))
                            {
                                base.getElement().setVr(0x5355);
                            }
                            else if (pixelInfo.getBitsAllocated() == 8)
                            {
                                base.getElement().setVr(0x424F);
                            }
                            else
                            {
                                base.getElement().setVr(0x5355);
                            }
                        }
                    }
                    if (this.attrFactory.nextElement(base.getElement()))
                    {
                        // Pixel data found inside a sequence is handled as icon data and added
                        // under 0x7FE00010.
                        if ((base.getElement().getTag() == 0x7FE00010) && (this.getNestingLevel() > 0))
                        {
                            if (base.getElement().isUndefinedLength())
                            {
                                // Undefined length means the value arrives as fragments, which
                                // readEncapsulatedIcon consumes.
                                this.readEncapsulatedIcon(cluster);
                            }
                            else
                            {
                                this.readElementValue();
                                // A defined-length icon value is passed with the implicit little
                                // endian syntax string, not the stream's own transfer syntax.
                                string transferSyntaxUid = DcmChannelCodec.Encoding.ImplicitLittleEndian.ToString();
                                object iconData = this.attrFactory.createIconPixelData(base.getElement().getValue(), transferSyntaxUid);
                                cluster.addAttribute(0x7FE00010, iconData);
                            }
                        }
                        else
                        {
                            this.readElementValue();
                            if (base.getElement().getType() == DcmChannelCodec.DataElement.Type.SEQUENCE)
                            {
                                // Save the enclosing sequence's item count so nested sequences
                                // count their own items. The SEQUENCE_END_MARK branch, or the skip
                                // below, pops it back, so pushes and pops must stay paired.
                                this.items.push(new Integer(itemCount));
                                itemCount = 0;
                                DataAttribute attribute = (DataAttribute) this.attrFactory.createAttribute();
                                if (attribute == null)
                                {
                                    // A sequence for which the factory yields no attribute is
                                    // skipped whole and the saved count restored at once, so no
                                    // beginSequence or endSequence is issued for it.
                                    this.skipSequence();
                                    itemCount = ((Integer) this.items.pop()).intValue();
                                }
                                else
                                {
                                    cluster.beginSequence(attribute.tag());
                                }
                            }
                            else if (base.getElement().getType() == DcmChannelCodec.DataElement.Type.SEQUENCE_END_MARK)
                            {
                                // Closes the cluster sequence and restores the enclosing
                                // sequence's item count.
                                cluster.endSequence();
                                itemCount = ((Integer) this.items.pop()).intValue();
                            }
                            else if (base.getElement().getType() == DcmChannelCodec.DataElement.Type.ITEM)
                            {
                                if (base.getNestingLevel() <= 0)
                                {
                                    throw new IOException("Invalid Encoding: Item without sequence");
                                }
                                // The first item uses the sequence begun at the sequence element;
                                // each later item ends it and begins a new one with the tag the
                                // factory rebuilds from getLastSequence. Three items thus reach
                                // the cluster as three consecutive one-item sequences.
                                if (itemCount++ > 0)
                                {
                                    cluster.endSequence();
                                    this.attrFactory.nextElement(this.getLastSequence());
                                    DataAttribute itemSequence = (DataAttribute) this.attrFactory.createAttribute();
                                    cluster.beginSequence(itemSequence.tag());
                                }
                            }
                            else if (base.getElement().getType() != DcmChannelCodec.DataElement.Type.ITEM_END_MARK)
                            {
                                // Item end marks add nothing; any other accepted element becomes
                                // an attribute under the tag of its built value, and a null value
                                // is dropped.
                                object value = this.attrFactory.createAttribute();
                                if (value != null)
                                {
                                    cluster.addAttribute(((DataAttribute) value).tag(), value);
                                }
                            }
                        }
                    }
                    else if (base.getElement().isSequence())
                    {
                        // A rejected sequence is skipped by reading on while the state stays 2 and
                        // the nesting level is at least the sequence's own; state 4 or states 5 to
                        // 7 met while skipping still close the dataset.
                        int sequenceLevel = this.getNestingLevel();
                        int nextState = this.readNext().getState();
                        while ((nextState == 2) && (this.getNestingLevel() >= sequenceLevel))
                        {
                            nextState = this.readNext().getState();
                        }
                        if (nextState == 4)
                        {
                            this.wrapup(cluster);
                            break;
                        }
                        if ((nextState == 5) || (nextState == 6) || (nextState == 7))
                        {
                            this.wrapup(cluster);
                            return;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Each dataset that transform opens is closed here, with the factory's complete called on
        /// the cluster before endDataset.
        /// </summary>
        private void wrapup(DataTransformer cluster)
        {
            this.attrFactory.complete(cluster);
            cluster.endDataset();
        }

        /// <summary>
        /// Each item or pixel frame with nonzero length becomes its own icon attribute under
        /// 0x7FE00010, built with the stream's transfer syntax; zero-length ones are passed over.
        /// Stops at a sequence end mark or end of pixel frames, and returns without adding anything
        /// on states 3 to 7.
        /// </summary>
        [JavaThrownExceptions("1;java/io/IOException;")]
        private void readEncapsulatedIcon(DataTransformer cluster)
        {
            while (true)
            {
                int state = this.readNext().getState();
                if ((state == 0) || (state == 1) || (state == 2))
                {
                    if ((this.getElement().getType() == DcmChannelCodec.DataElement.Type.ITEM) || (this.getElement().getType() == DcmChannelCodec.DataElement.Type.PIXEL_FRAME))
                    {
                        if (this.getElement().getLength() > 0L)
                        {
                            this.readItemValue();
                            string transferSyntaxUid = this.getTransferSyntaxUid();
                            object iconData = this.attrFactory.createIconPixelData(this.getElement().getValue(), transferSyntaxUid);
                            cluster.addAttribute(0x7FE00010, iconData);
                        }
                    }
                    else if ((this.getElement().getType() == DcmChannelCodec.DataElement.Type.SEQUENCE_END_MARK) || (this.getElement().getType() == DcmChannelCodec.DataElement.Type.END_OF_PIXEL_FRAMES))
                    {
                        return;
                    }
                    continue;
                }
                if ((state == 3) || (state == 4) || (state == 5) || (state == 6) || (state == 7))
                {
                    return;
                }
                throw new IOException("Invalid read state");
            }
        }

        /// <summary>
        /// Reads and discards elements until the nesting level drops below its value at entry.
        /// States 3 to 7 end it early, and any other state throws.
        /// </summary>
        [JavaThrownExceptions("1;java/io/IOException;")]
        private void skipSequence()
        {
            int nestingLevel = this.getNestingLevel();
            while (this.getNestingLevel() >= nestingLevel)
            {
                int state = this.readNext().getState();
                if ((state == 0) || (state == 1) || (state == 2))
                {
                    continue;
                }
                if ((state == 3) || (state == 4) || (state == 5) || (state == 6) || (state == 7))
                {
                    return;
                }
                throw new IOException("Invalid read state");
            }
        }

        /// <summary>
        /// Immutable tag and value pair for a header attribute, held until beginDataset has run.
        /// </summary>
        [JavaFlags(0x2a)]
        private class CachedAttr
        {
            public readonly int tag;
            public readonly object value;

            public CachedAttr(int tag, object value)
            {
                this.tag = tag;
                this.value = value;
            }

            [JavaThrownExceptions("1;java/lang/CloneNotSupportedException;"), JavaFlags(0x408005)]
            public virtual object MemberwiseClone()
            {
                ObjectImpl.clone(this);
                return base.MemberwiseClone();
            }

            [JavaFlags(0x408001)]
            public override string ToString()
            {
                return ObjectImpl.jloToString(this);
            }
        }
    }
}
