/*
 * Lazily decodes encapsulated DICOM frames from a clone of the source. decode() only creates a
 * DcmLazyBulk for each frame that names this decoder as its frame source; with streamFrames set,
 * each of these is wrapped in a Streamer. getFrame then decodes frames strictly in order under
 * syncRoot until the requested one exists. Each frame is built from the fragments between two
 * basic offset table positions. One fragment becomes a streaming or mapping bulk over the source.
 * Several fragments are chained through a pipe DcmIO. The source is closed after the last frame.
 */
using System;
using System.Collections;
//------------------------------------------------------------------------------
using com.ms.vjsharp.cor;
//------------------------------------------------------------------------------
namespace lornevia.data.dicom {
[JavaInterfaces("1;lornevia/data/dicom/DcmLazyBulk+FrameSource;")]
[JavaFlags(0x20)]
public class EncapsulatedFrameDecoder : lornevia.data.dicom.FrameDecoder, lornevia.data.dicom.DcmLazyBulk.FrameSource
    
{
    /// <summary>
    /// Decoded bulk for each frame index, filled in order by decodeNextFrame. A null entry means
    /// that frame has not been reached yet.
    /// </summary>
    private lornevia.data.model.Bulk[] decodedFrames;
    [JavaFlags(0x0)]
    public int offsetTableLen = 0;
    [JavaFlags(0x0)]
    public sbyte[] basicOffsetTable = null;
    [JavaFlags(0x0)]
    public int itemLen = 0;
    [JavaFlags(0x18)]
    public const int itemDelimiter = -536805378;
    [JavaFlags(0x0)]
    public int frameIndex = 0;
    /// <summary>
    /// Starts as the source position at construction, which is the offset table item. After the
    /// table is read it becomes the first fragment position, which is the base for table offsets.
    /// </summary>
    private long firstFragmentPos;
    private long nextFragmentPos = 0;
    /// <summary>
    /// Guards getFrame, and is handed to every DcmBulkStreaming built here, because those bulks use
    /// the same source peer.
    /// </summary>
    private readonly System.Object syncRoot = new System.Object();
    
    private static bool streamFrames = true;
    
    public EncapsulatedFrameDecoder(lornevia.data.dicom.DcmIO source, int frameCount, System.String
         transferSyntax) : base()
    {
        this.firstFragmentPos = source.getPosition();
        this.source = source.getClone();
        this.frameCount = frameCount;
        this.ts = transferSyntax;
    }
    
    //-----------------------------------------------
    public override bool decode()
    {
        // Allocates both arrays at frameCount and resets frameIndex, so calling decode again drops
        // frames already decoded.
        this.frames = new lornevia.data.model.Bulk[frameCount];
        this.decodedFrames = new lornevia.data.model.Bulk[frameCount];
        this.frameIndex = 0;
        for (int i = 0; i < frameCount; i++) {
            this.frames[i] = new lornevia.data.dicom.DcmLazyBulk(this.source.getName(), ts, this, new 
                          java.lang.Integer(i));
        }
        if (streamFrames) {
            for (int i = 0; i < frameCount; i++) {
                frames[i] = new Streamer((lornevia.data.dicom.DcmLazyBulk)frames[i]);
            }
        }
        return true;
    }
    
    //-----------------------------------------------
    public virtual lornevia.data.model.Bulk getFrame(System.Object id)
    {
        // Requesting frame 3 before frame 0 decodes frames 0 through 3, because fragments can only
        // be walked forward from the last position. An index past the frameCount cap set by the
        // offset table throws once frameIndex reaches that cap.
        int index = ((java.lang.Integer)id).intValue();
        lock (syncRoot) {
            if (decodedFrames == null) {
                if (!(decode())) {
                    return null;
                }
            }
            if (index < 0 || index >= decodedFrames.Length) {
                throw new java.lang.IllegalStateException("Invalid frame index " + index);
            }
            while (decodedFrames[index] == null) {
                if (frameIndex >= frameCount) {
                    throw new java.lang.IllegalStateException("Invalid frame index " + index);
                }
                decodeNextFrame();
            }
            return decodedFrames[index];
        }
    }
    
    //-----------------------------------------------
    private void  decodeNextFrame()
    {
        if (frameIndex >= frameCount) {
            return;
        }
        // Only the first frame reads the offset table header. It discards the tag, reads the
        // length, drops the first 4-byte entry and reads the rest into basicOffsetTable.
        if (frameIndex == 0) {
            source.setPosition(firstFragmentPos);
            source.readInt();
            itemLen = readInt();
            if (itemLen > 0) {
                offsetTableLen = itemLen / 4;
                if (frameCount > offsetTableLen) {
                    frameCount = offsetTableLen;
                }
                itemLen -= 4;
                basicOffsetTable = new sbyte[itemLen];
                readInt();
                if (source.read(-1, itemLen, basicOffsetTable) != itemLen) {
                    throw new java.lang.IllegalStateException("Failed to read data");
                }
            }
            // Table offsets count from the first fragment, so firstFragmentPos moves here to the
            // position right after the table.
            nextFragmentPos = source.getPosition();
            firstFragmentPos = nextFragmentPos;
        } else {
            source.setPosition(nextFragmentPos);
        }
        ArrayList fragments = new ArrayList();
        Fragment fragment = new Fragment(this);
        // The table holds the starts of the frames after the first: the last frame runs to the end.
        int frameStart = basicOffsetTable != null && frameIndex * 4 < basicOffsetTable.Length ? getInt(basicOffsetTable, frameIndex * 4) : -1;
        for (; !fragment.endMarker; fragment = fragment.next()) {
            fragments.Add(fragment);
            // For example, with firstFragmentPos P and a table entry at frameIndex of 1000, a
            // fragment whose data starts at P+8 with length 992 ends at P+1000 and closes the
            // frame. Without a table, each fragment is a frame. With one frame, or past the
            // table's end (frameStart -1), fragments are collected up to the end marker.
            if (frameCount > 1 && (basicOffsetTable == null || frameStart >= 0 && fragment.endPos() >= firstFragmentPos + frameStart)) {
                break;
            }
        }
        if (fragments.Count == 0) {
            throw new java.lang.IllegalStateException("Failed to decode frame pixel data, less data than expected. "
                                       + "Source " + source.getName());
        }
        // A single fragment is read in place at its data offset. Mapping is chosen only when
        // streamFrames is off and the source is a named, mappable file.
        if (fragments.Count == 1) {
            fragment = (Fragment)fragments[0];
            if (streamFrames || !source.canMap() || source.getName() == null || source.getName().Length == 0) {
                decodedFrames[frameIndex] = new lornevia.data.dicom.DcmBulkStreaming(source.getPeer(), (int)(
                    fragment.dataOffset), (int)(fragment.length), ts, syncRoot);
            } else {
                decodedFrames[frameIndex] = new lornevia.data.dicom.DcmBulkMapping(source.getPeer(), (int)(
                    fragment.dataOffset), (int)(fragment.length), ts);
            }
            // nextFragmentPos is taken from the last collected fragment, not from the end marker,
            // so the next frame starts reading from that point again.
            nextFragmentPos = fragment.endPos();
        } else {
            IEnumerator fragmstack = fragments.GetEnumerator();
            // Several fragments are joined into one pipe stream. connect gets no offset, so the
            // source is positioned at each fragment's data before the call. The resulting bulk
            // covers the summed lengths from offset 0.
            DcmIO dis = DcmIO.createIO(DcmIO.IOType.PIPE, null, 0);
            int len = 0;
            while (fragmstack.MoveNext()) {
                fragment = (Fragment)fragmstack.Current;
                source.setPosition(fragment.dataOffset);
                dis.connect(DcmIO.Port.OUT, source, (int)(fragment.length));
                len += (int)(fragment.length);
            }
            nextFragmentPos = fragment.endPos();
            decodedFrames[frameIndex] = new lornevia.data.dicom.DcmBulkStreaming(dis.getPeer(),
                0, len, ts, syncRoot);
        }
        frameIndex++;
        // The source is closed only after the last frame has been decoded.
        if (frameIndex >= frameCount) {
            source.close();
        }
    }
    
    [JavaInterfaces("1;lornevia/data/BulkStreaming;")]
    [JavaFlags(0x2A)]
    private class Streamer : lornevia.data.BulkStreaming
    {
        /// <summary>
        /// Exposes a DcmLazyBulk as a BulkStreaming. The first getStream calls provide once and
        /// caches the AsyncResult. Every call then turns its state into a new stream, wrapping a
        /// BulkMapping state in MappingBulkStreamer.
        /// </summary>
        private readonly lornevia.data.dicom.DcmLazyBulk inner;
        private lornevia.util.AsyncResult ar = null;
        
        public Streamer(lornevia.data.dicom.DcmLazyBulk inner) : base()
        {
            this.inner = inner;
        }
        
        //-----------------------------------------------

        #region BulkStreaming Members

        public virtual string getTransferSyntax() {
            return inner.getTransferSyntax();
        }

        public virtual string getFileName() {
            return inner.getFileName();
        }


        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        public virtual lornevia.data.BulkStream getStream() {
            if (ar == null) {
                ar = inner.provide();
            }
            lornevia.data.BulkStreaming streaming = ar.state() is lornevia.data.BulkMapping
                ? new lornevia.data.dicom.MappingBulkStreamer((lornevia.data.BulkMapping)ar.state())
                : (lornevia.data.BulkStreaming)ar.state();
            return streaming.getStream();
        }

        #endregion
    }
    
    //-----------------------------------------------
    [JavaFlags(0x22)]
    [Inner]
    private class Fragment
    {
        internal bool endMarker = false;
        internal long dataOffset = 0;
        internal long length = 0;
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        [JavaFlags(0x8002)]
        private lornevia.data.dicom.EncapsulatedFrameDecoder dl;
        
        internal Fragment(lornevia.data.dicom.EncapsulatedFrameDecoder enclosing) : base()
        {
            dl = enclosing;
            {
                // Reads one item header at the current source position. A tag other than the item
                // tag gives an end marker with zero offset and length. Otherwise the 4-byte length
                // follows, and dataOffset is the position right after it.
                endMarker = false;
                if (enclosing.readInt() != itemDelimiter) {
                    endMarker = true;
                } else {
                    this.length = enclosing.source.readInt();
                    this.dataOffset = enclosing.source.getPosition();
                }
            }
        }
        
        //-----------------------------------------------
        internal virtual long endPos()
        {
            return dataOffset + length;
        }
        
        //-----------------------------------------------
        internal virtual lornevia.data.dicom.EncapsulatedFrameDecoder.Fragment next()
        {
            // Skips this fragment's data so that the next header is read. It must be called while
            // the source is still positioned at dataOffset.
            dl.source.skip(length);
            return new lornevia.data.dicom.EncapsulatedFrameDecoder.Fragment(dl);
        }
    }
}
}
