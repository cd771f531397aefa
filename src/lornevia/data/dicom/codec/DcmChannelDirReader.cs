/*
 * Reads a DICOM directory file through a file channel by decoding its header as a root record and
 * then following offset links between directory records. open reads the root record, collecting
 * header elements until it reaches tag 0x00041220. transform then walks the sibling chain that
 * starts at the offset stored in the root, recursing into child chains and sending nested
 * start/end calls to a DcmDirTransformer. DicomDirNavigator walks the same links one step at a
 * time and keeps a stack of parent records. All record reads share one decoder, and the cache flag
 * decides how each read is positioned.
 */
namespace lornevia.data.dicom.codec {
    using System.ComponentModel;
    using java.lang;
    using java.io;
    using java.util;
    using java.nio.channels;
    using lornevia.data.dicom.codec;

using lornevia.util;
    public class DcmChannelDirReader : DcmChannelCodec {
        
        /// <summary>
        /// Decoder state codes that end a read with an IOException; codes 0 to 4 mean an element is
        /// available.
        /// </summary>
        private const int READ_STATE_END_OF_FILE = 5;
        
        private const int READ_STATE_CLOSED = 6;
        
        private const int READ_STATE_ERROR = 7;
        
        /// <summary>
        /// Replaced on each open and shared by every readRecord call, including those made by
        /// navigators.
        /// </summary>
        private DcmChannelDecoder decoder;
        
        private FileChannel channel;
        
        private DcmChannelDirReader.DicomDirRecord rootRecord;
        
        /// <summary>
        /// When true, records are reached by seeking inside the decoder's buffered input; when
        /// false, the channel itself is repositioned. The constructor sets it to true. It must be
        /// set before open, because the root read already depends on it.
        /// </summary>
        private bool cacheDicomDir;
        
        public virtual void  open(string fileName) {
            FileInputStream stream = new FileInputStream(fileName);
            open(Platform.Nio.Channels.getChannel(stream));
        }
        
        /// <summary>
        /// The root record is read from offset 0, so whatever the channel holds at that point is
        /// decoded as the file header.
        /// </summary>
        public virtual void  open(FileChannel channel) {
            this.channel = channel;
            decoder = new DcmChannelDecoder(null, channel);
            rootRecord = readRecord(0, true);
        }
        
        public virtual void  close() {
            if (channel.isOpen()) {
                channel.close();
            }
        }
        
        public virtual void  setCacheDicomDir(bool cacheDicomDir) {
            this.cacheDicomDir = cacheDicomDir;
        }
        
        /// <summary>
        /// Emits writeStart, the root record's start, every in-use record in nested start/end
        /// pairs, the root's end and writeEnd, then closes the writer. The walk begins at the
        /// offset held in the root's element 0x00041200.
        /// </summary>
        public virtual void  transform(DcmChannelDirReader.DcmDirTransformer writer) {
            writer.writeStart();
            writer.writeRecordStart(rootRecord);
            long recordOffset = rootRecord.getElement(0x00041200).getUlValue(0);
            writeRecordChainAndChildren(recordOffset, writer);
            writer.writeRecordEnd();
            writer.writeEnd();
            writer.close();
        }
        
        private void  writeRecordChainAndChildren(long recordOffset, DcmChannelDirReader.DcmDirTransformer writer) {
            writeRecordChainAndChildren(recordOffset, writer, new HashSet());
        }
        
        /// <summary>
        /// Follows next-record offsets until one is 0 or negative. visitedOffsets is shared by all
        /// levels of the recursion, so an offset seen twice anywhere in the tree raises an
        /// IOException instead of looping. Example: A at 100 has next 300 and child 200, B at 200
        /// has next 0, and C at 300 has next 0. The calls are Start(A), Start(B), End, End,
        /// Start(C), End.
        /// </summary>
        private void  writeRecordChainAndChildren(long recordOffset, DcmChannelDirReader.DcmDirTransformer writer, HashSet visitedOffsets) {
            while (recordOffset > 0) {
                if (!visitedOffsets.add(new Long(recordOffset))) {
                    throw new IOException("Record offset referenced more than once: " + recordOffset);
                }
                DcmChannelDirReader.DicomDirRecord ds = readRecord(recordOffset, false);
                // A record that is not in use is left out together with its whole child chain, but
                // its next offset is still followed.
                if (ds.isRecordInUse()) {
                    bool isStackModeItem = (ds.getChildRefOffset() != 0);
                    writer.writeRecordStart(ds);
                    if (isStackModeItem) {
                        writeRecordChainAndChildren(ds.getChildRefOffset(), writer, visitedOffsets);
                    }
                    writer.writeRecordEnd();
                }
                recordOffset = ds.getNextRecordOffset();
            }
        }
        
        /// <summary>
        /// Builds one record by decoding elements from the given offset until its item ends. The
        /// offset and child offset, the in-use flag and the type are taken out into fields; every
        /// other element is copied into recordData. For the root, reading stops at tag 0x00041220,
        /// and the record type is ROOT.
        /// </summary>
        private DcmChannelDirReader.DicomDirRecord readRecord(long recordOffset, bool root) {
            DcmChannelDecoder.ReadState state;
            DataElement el;
            long childRefOffset = 0;
            bool recordInUse = false;
            long nextRecordOffset = 0;
            string dirRecordType = root ? "ROOT" : "";
            ArrayList recordData = new ArrayList();
            // Each read starts from a fresh decoder stack, so the nesting level does not carry
            // over from an earlier read.
            decoder.resetStack();
            // Marks the buffered input before the root is decoded, while it is still at the start
            // of the file. Later cached reads position that buffer by absolute offset.
            if (root && cacheDicomDir) {
                decoder.getBufferedInput().mark();
            }
            if (recordOffset > 0) {
                if (cacheDicomDir) {
                    // The buffered input takes an int position, so the long offset is narrowed
                    // before ensure loads data up to it.
                    int pos = (int) recordOffset;
                    decoder.getBufferedInput().ensure(pos);
                    decoder.getBufferedInput().position(pos);
                } else {
                    channel.position(recordOffset);
                    // After the channel moves, the decoder's cached bytes no longer match the
                    // channel position, so they are discarded.
                    decoder.resetCache();
                }
            }
            // The loop runs while the decoder stays at or deeper than the starting level, which
            // keeps elements of nested sequences inside this record.
            int level = decoder.getNestingLevel();
            bool firstElement = true;
            while (level >= decoder.getNestingLevel()) {
                state = decoder.readNext();
                switch (state.getState()) {
                    case 0:
                    case 1:
                    case 2:
                    case 3:
                    case 4: {
                        el = decoder.getElement();
                        break;
                    }
                    
                    case READ_STATE_END_OF_FILE: {
                        throw new IOException("ReadState.endOfFile");
                    }
                    
                    case READ_STATE_ERROR: {
                        throw new IOException("ReadState.error");
                    }
                    
                    case READ_STATE_CLOSED: {
                        throw new IOException("ReadState.closed");
                    }
                    
                    default: {
                        throw new IllegalStateException();
                    }
                    
                }
                if (el.getType() == DataElement.Type.GROUP_LENGTH) {
                    // skip
                } else {
                    if (el.getType() == DataElement.Type.ITEM) {
                        // The item start at the starting level opens the record itself. It is
                        // consumed without reading a value.
                        if (level == decoder.getNestingLevel()) {
                            // first element of item
                            firstElement = false;
                            continue;
                        }
                    } else if (!root) {
                        // A non-root read whose first element is not an item start means the
                        // offset does not point at a record.
                        if (firstElement) {
                            throw new IllegalStateException("Invalid record offset");
                        }
                    }
                    if (el.getType() == DataElement.Type.ITEM_END_MARK && level == decoder.getNestingLevel()) {
                        // last element of item
                        break;
                    }
                    // Tag 0x00041220 ends the root header. Meeting it while reading a non-root
                    // record is treated as an error.
                    if (el.getTag() == 0x00041220) {
                        if (!root) {
                            throw new IllegalStateException();
                        }
                        break;
                    }
                    firstElement = false;
                    // The value is read only here, after the checks, so group lengths and item
                    // boundaries never have their values decoded.
                    decoder.readElementValue();
                    switch (el.getTag()) {
                        case 0x00041430: {
                            dirRecordType = el.getStringValue();
                            break;
                        }
                        
                        case 0x00041410: {
                            // Only the value 0xffff counts as in use; any other value leaves the
                            // record unused.
                            recordInUse = el.getUsValue(0) == 0xffff;
                            break;
                        }
                        
                        case 0x00041400: {
                            nextRecordOffset = el.getUlValue(0);
                            break;
                        }
                        
                        case 0x00041420: {
                            childRefOffset = el.getUlValue(0);
                            break;
                        }
                        
                        default: {
                            // A copy is stored, which suggests the decoder reuses its element
                            // object from one read to the next.
                            recordData.add(new DataElement(el));
                            break;
                        }
                        
                    }
                }
            }
            return new DcmChannelDirReader.DicomDirRecord(recordOffset, nextRecordOffset, recordInUse, childRefOffset, dirRecordType, recordData);
        }
        
        public DcmChannelDirReader() {
            cacheDicomDir = true;
        }
        
        /// <summary>
        /// Holds one decoded record. Its link offsets and flags are kept apart from its remaining
        /// elements, which can be looked up by tag.
        /// </summary>
        public class DicomDirRecord {
            public virtual long getRecordOffset() {
                return this.recordOffset;
            }
            
            public virtual long getNextRecordOffset() {
                return this.nextRecordOffset;
            }
            
            public virtual bool isRecordInUse() {
                return this.recordInUse;
            }
            
            public virtual long getChildRefOffset() {
                return this.childRefOffset;
            }
            
            public virtual string getDirRecordType() {
                return this.dirRecordType;
            }
            
            public virtual DataElement getElement(int tag) {
                return (DataElement) tagMap.get(new Integer(tag));
            }
            
            public virtual ArrayList getRecordData() {
                return this.recordData;
            }
            
            private long recordOffset;
            
            private long nextRecordOffset;
            
            private bool recordInUse;
            
            private long childRefOffset;
            
            private string dirRecordType;
            
            private ArrayList recordData;
            
            private HashMap tagMap = new HashMap();
            
            public DicomDirRecord(long recordOffset, long nextRecordOffset, bool recordInUse, long childRefOffset, string dirRecordType, ArrayList recordData) {
                this.recordOffset = recordOffset;
                this.nextRecordOffset = nextRecordOffset;
                this.recordInUse = recordInUse;
                this.childRefOffset = childRefOffset;
                this.dirRecordType = dirRecordType;
                this.recordData = recordData;
                // If two elements share a tag, both stay in recordData, but tagMap keeps only the
                // later one.
                for (int i = 0; i < recordData.size(); i++) {
                    DataElement e = (DataElement) recordData.get(i);
                    tagMap.put(new Integer(e.getTag()), e);
                }
            }
        }
        
        /// <summary>
        /// Moves over records one link at a time. Descending pushes the current record onto a stack
        /// and moving up pops it. Every move reads through the owning reader's shared decoder.
        /// </summary>
        public class DicomDirNavigator {
            [EditorBrowsable(EditorBrowsableState.Never)]
            private DcmChannelDirReader cf;
            
            public DcmChannelDirReader.DicomDirRecord getCurrentRecord() {
                return currentRecord;
            }
            
            /// <summary>
            /// Does not check the in-use flag, so this can return true while moveToFirstChild
            /// returns false.
            /// </summary>
            public virtual bool hasChildren() {
                return currentRecord.getChildRefOffset() != 0;
            }
            
            public virtual bool moveToFirstChild() {
                if (!currentRecord.isRecordInUse() || currentRecord.getChildRefOffset() == 0) {
                    return false;
                }
                // The parent is pushed before the child is read, and moveToParent later pops it
                // back.
                recordStack.add(currentRecord);
                currentRecord = cf.readRecord(currentRecord.getChildRefOffset(), false);
                return currentRecord != null;
            }
            
            public virtual bool moveToParent() {
                if (recordStack.isEmpty()) {
                    return false;
                }
                currentRecord = (DcmChannelDirReader.DicomDirRecord) recordStack.remove(recordStack.size() - 1);
                return true;
            }
            
            public virtual bool moveToNext() {
                if (currentRecord.getNextRecordOffset() == 0) {
                    return false;
                }
                // Sibling moves replace the current record without touching the stack. After any
                // number of moveToNext calls, moveToParent still returns the record that was
                // descended from.
                currentRecord = cf.readRecord(currentRecord.getNextRecordOffset(), false);
                return currentRecord != null;
            }
            
            public DicomDirNavigator(DcmChannelDirReader cf) {
                this.cf = cf;
                recordStack = new ArrayList();
            }
            
            private readonly ArrayList recordStack;
            
            private DcmChannelDirReader.DicomDirRecord currentRecord;
        }
        
        /// <summary>
        /// transform calls writeStart first, then properly nested writeRecordStart/writeRecordEnd
        /// pairs, then writeEnd and finally close.
        /// </summary>
        public interface DcmDirTransformer {
            void writeElement(DataElement el);
            
            void writeRecordStart(DcmChannelDirReader.DicomDirRecord record);
            
            void writeRecordEnd();
            
            void writeStart();
            
            void writeEnd();
            
            void close();
        }
    }
}
