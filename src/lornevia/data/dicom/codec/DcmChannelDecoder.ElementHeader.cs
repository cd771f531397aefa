using java.nio;

namespace lornevia.data.dicom.codec
{
    public partial class DcmChannelDecoder
    {
        /// <summary>
        /// Reads the header of the next element into the current element and moves the read state
        /// on: the first element after group 2 switches to the dataset's transfer syntax, pixel
        /// data at the top level gives PIXELDATA, the dataset end mark gives ENDOFSET and the end
        /// of the input ENDOFFILE. Sequences raise the nesting level until their end mark; items
        /// and sequences of defined length get a generated end mark where their length ends. The
        /// items of encapsulated pixel data inside a sequence are pixel frames, closed by an
        /// end-of-frames mark.
        /// </summary>
        public virtual void readElementHeader()
        {
            long offset = getFileOffset();
            if (autoGenerateElementEnd && elemStack.isLastElement(offset))
            {
                DataElement ended = elemStack.pop();
                if (ended.isSequence())
                {
                    level--;
                    current.set(DataElement.SEQ_DELIMITATION_ITEM_TAG, 0, 0L, offset);
                }
                else
                {
                    current.set(DataElement.ITEM_DELIMITATION_ITEM_TAG, 0, 0L, offset);
                }
                return;
            }
            if (!input.precache(8))
            {
                current.set(0);
                if (!elemStack.isEmpty())
                    prematureEnd();
                readState = ReadState.ENDOFFILE;
                return;
            }
            int group = input.buffer().getShort(input.position()) & 0xffff;
            if (group != DataElement.METAINFO_GROUP && readState == ReadState.METAINFO)
            {
                // The file meta information has ended: the rest is in the dataset's encoding.
                setEncoding(transferSyntaxUid);
                readState = ReadState.DATASET;
                group = input.buffer().getShort(input.position()) & 0xffff;
            }
            input.readShort();
            int tag = (group << 16) | (input.readShort() & 0xffff);
            int vr;
            long length;
            bool isDelimiter = tag == DataElement.ITEM_TAG || tag == DataElement.ITEM_DELIMITATION_ITEM_TAG || tag == DataElement.SEQ_DELIMITATION_ITEM_TAG;
            if (!isDelimiter && (group == DataElement.METAINFO_GROUP || encoding != Encoding.ImplicitLittleEndian))
            {
                // Explicit VR: the two letters, then a 16-bit length, or two reserved bytes and a
                // 32-bit length for the VRs of unlimited size.
                vr = (input.read() & 0xff) | ((input.read() & 0xff) << 8);
                if (vr == DicomVr.VR_OB || vr == DicomVr.VR_OW || vr == DicomVr.VR_OF || vr == DicomVr.VR_SQ || vr == DicomVr.VR_UT || vr == DicomVr.VR_UN || vr == UC_CLASS || vr == UR_CLASS)
                {
                    input.skip(2);
                    if (!input.precache(4))
                        prematureEnd();
                    length = input.readInt() & 4294967295L;
                }
                else
                {
                    length = input.readShort() & 0xffff;
                }
            }
            else
            {
                length = input.readInt() & 4294967295L;
                vr = 0;
                if (!isDelimiter)
                {
                    vr = dictionary != null ? dictionary.lookupVR(tag) : DicomVr.VR_UNKNOWN;
                    if (vr == DicomVr.VR_UNKNOWN)
                        vr = basicDictionary.lookupVR(tag);
                }
            }
            if (length == 4294967295L)
                length = DataElement.UNDEFINED_LENGTH;
            // An element of unknown VR and undefined length can only be a sequence.
            if (vr == DicomVr.VR_UNKNOWN && !isDelimiter && tag != DataElement.PIXEL_DATA_TAG && length == DataElement.UNDEFINED_LENGTH)
                vr = DicomVr.VR_UN;
            current.set(tag, vr, length, getFileOffset());

            DataElement last = elemStack.getLastElement();
            if (last != null && last.isPixelData())
            {
                // Inside encapsulated pixel data: items are frames, the delimiter ends the frames.
                if (tag == DataElement.SEQ_DELIMITATION_ITEM_TAG)
                {
                    elemStack.pop();
                    level--;
                    current.type = DataElement.Type.END_OF_PIXEL_FRAMES;
                }
                else
                {
                    current.type = DataElement.Type.PIXEL_FRAME;
                    current.valueValid = false;
                }
                return;
            }
            if (current.getType() == DataElement.Type.SEQUENCE)
            {
                elemStack.push(current);
                level++;
            }
            else if (current.getType() == DataElement.Type.ITEM)
            {
                elemStack.push(current);
            }
            else if (current.getType() == DataElement.Type.ITEM_END_MARK)
            {
                elemStack.pop();
            }
            else if (current.getType() == DataElement.Type.SEQUENCE_END_MARK)
            {
                elemStack.pop();
                level--;
            }
            else if (current.getType() == DataElement.Type.PIXEL_DATA)
            {
                if (level == 0)
                {
                    pixelData = new PixelDataInfo(current.getFileOffset(), current.isUndefinedLength(), current.getLength());
                    readState = ReadState.PIXELDATA;
                }
                else if (current.isUndefinedLength())
                {
                    elemStack.push(current);
                    level++;
                }
            }
            else if (tag == DataElement.DATASET_END_TAG && level == 0)
            {
                current.type = DataElement.Type.DATASET_END_MARK;
                readState = ReadState.ENDOFSET;
            }
            else if (readState == ReadState.PIXELDATA)
            {
                readState = ReadState.DATASET;
            }
        }

        /// <summary>
        /// Picks the encoding of input that has no preamble and no file meta information from its
        /// first element: explicit VR when the bytes after the tag are a VR name, big endian when
        /// the group number reads as big endian. A transfer syntax already set is kept.
        /// </summary>
        private void tryToReadHeader()
        {
            if (transferSyntaxUid != null)
            {
                setEncoding(transferSyntaxUid);
                return;
            }
            if (!input.precache(6))
                return;
            input.mark();
            sbyte[] head = new sbyte[6];
            input.read(head);
            input.reset();
            bool bigEndian = head[0] == 0 && head[1] != 0;
            int vr = (head[4] & 0xff) | ((head[5] & 0xff) << 8);
            if (!DicomVr.isValidVr(vr))
                setEncoding(Encoding.ImplicitLittleEndian);
            else
                setEncoding(bigEndian ? Encoding.BigEndian : Encoding.LittleEndian);
            transferSyntaxUid = encoding.uid;
        }
    }
}
