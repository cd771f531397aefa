/*
 * Reads DICOM encapsulated pixel data as a resumable state machine and pushes each frame's
 * fragments into bulks handed out by a BulkProvider. The decoder reads from a new DcmIO built on
 * the source's peer. decode() returns false whenever the source has supplied less than it needs,
 * and the caller must call it again. All progress is kept in fields between calls: the step, the
 * partial header bytes, the remaining fragment length and the running byte offset. The pass runs
 * through the offset table header, the table itself, then fragment headers and fragment data in
 * turn. It ends when a header other than an item tag appears.
 */
using System;
//------------------------------------------------------------------------------
using com.ms.vjsharp.cor;
//------------------------------------------------------------------------------
namespace lornevia.data.dicom {
[JavaFlags(0x20)]
public class EncapAsyncFrameDecoder : lornevia.data.dicom.FrameDecoder
{
    /// <summary>
    /// Destination of readDataAsync. It is an 8-byte header buffer, except while the offset table
    /// is read: then it is swapped for basicOffsetTable and replaced afterwards by a fresh 8-byte
    /// buffer.
    /// </summary>
    private sbyte[] valueBuff;
    private sbyte[] readBuff = null;
    /// <summary>
    /// Bytes gathered so far toward the current readDataAsync target. It survives across decode
    /// calls so that a header split over several reads is finished later, and it is reset to 0 once
    /// the target is complete.
    /// </summary>
    private int bytesRead = 0;
    [JavaFlags(0x0)]
    public int offsetTableLen = 0;
    [JavaFlags(0x0)]
    public sbyte[] basicOffsetTable = null;
    [JavaFlags(0x0)]
    public int itemLen = 0;
    [JavaFlags(0x0)]
    public int delimiter = 0;
    [JavaFlags(0x18)]
    public const int itemDelimiter = -536805378;
    [JavaFlags(0x0)]
    public int frameIndex = 0;
    [JavaFlags(0x0)]
    public int sequenceOffset = 0;
    
    private lornevia.data.dicom.DicomContext.BulkProvider bulkProvider;
    private int currentFrame = 0;
    private lornevia.data.dicom.DicomContext.BulkProvider.ActiveBulk currentActiveBulk = null;
    
    /// <summary>
    /// Resume point of decode: 0 is the offset table header, 1 the table's first entry, 2 the rest
    /// of the table, 3 a fragment header and 4 fragment data.
    /// </summary>
    private int decoderStep = 0;
    
    public EncapAsyncFrameDecoder(lornevia.data.dicom.DcmIO source, int frameCount, System.String
         transferSyntax, lornevia.data.dicom.DicomContext.BulkProvider bulkProvider) : base()
    {
        this.valueBuff = new sbyte[8];
        this.source = new lornevia.data.dicom.DcmIO(source.getPeer());
        this.frameCount = frameCount;
        this.ts = transferSyntax;
        this.bulkProvider = bulkProvider;
    }
    
    //-----------------------------------------------
    private bool readDataAsync(int totalLen)
    {
        if (totalLen < 0 || bytesRead > totalLen || valueBuff.Length < totalLen) {
            throw new java.lang.IllegalStateException("Invalid item length " + totalLen);
        }
        if (readBuff == null || readBuff.Length < totalLen) {
            readBuff = new sbyte[totalLen];
        }
        int readLen = (int)(source.read(-1, totalLen - bytesRead, readBuff));
        if (readLen < 0 || readLen > totalLen - bytesRead) {
            throw new java.lang.IllegalStateException("Failed to read data");
        }
        for (int i = 0; i < readLen; i++) {
            valueBuff[bytesRead + i] = readBuff[i];
        }
        bytesRead += readLen;
        if (bytesRead < totalLen) {
            return false;
        }
        bytesRead = 0;
        return true;
    }
    
    //-----------------------------------------------
    private void endActiveBulk()
    {
        if (currentActiveBulk != null) {
            // A zero-length write whose final flag is true closes the current bulk, so the frame
            // is marked complete before the next one is requested.
            currentActiveBulk.beginWrite(0);
            currentActiveBulk.endWrite(0, true);
            currentActiveBulk = null;
        }
    }
    
    //-----------------------------------------------
    public override bool decode()
    {
        // Steps fall through one after another in a single call while data keeps arriving. Each
        // return of false leaves decoderStep pointing at the step to resume.
        for (;;) {
            if (decoderStep == 0) {
                if (!(readDataAsync(8))) {
                    return false;
                }
                itemLen = getInt(valueBuff, 4);
                if (itemLen < 0) {
                    throw new java.lang.IllegalStateException("Invalid offset table length " + itemLen);
                }
                // Each table entry is 4 bytes, so an item length of 12 gives 3 entries and caps
                // frameCount at 3. An empty table moves decoderStep from 0 to 3, which skips both
                // table-reading steps.
                offsetTableLen = itemLen / 4;
                if (frameCount > offsetTableLen && offsetTableLen > 0) {
                    frameCount = offsetTableLen;
                }
                if (offsetTableLen == 0) {
                    decoderStep = decoderStep + 2;
                } else {
                    basicOffsetTable = new sbyte[itemLen - 4];
                }
                decoderStep++;
            }
            
            // read offset table
            if (decoderStep == 1) {
                // The table's first 4 bytes land in valueBuff and are then dropped, so
                // basicOffsetTable holds only the entries after the first one.
                if (!(readDataAsync(4))) {
                    return false;
                }
                itemLen -= 4;
                valueBuff = basicOffsetTable;
                decoderStep++;
            }
            // read rest of offset table
            if (decoderStep == 2) {
                if (!(readDataAsync(itemLen))) {
                    return false;
                }
                // The table body has been read into basicOffsetTable through valueBuff, so the
                // next fragment header needs a separate 8-byte buffer.
                valueBuff = new sbyte[8];
                itemLen = 0;
                decoderStep++;
            }
            
            // read fragments
            while (decoderStep == 3) {
                if (!(readDataAsync(8))) {
                    return false;
                }
                delimiter = getInt(valueBuff, 0);
                itemLen = getInt(valueBuff, 4);
                sequenceOffset += 8;
                // A tag other than the item tag marks the end of the fragments. The open bulk is
                // finished and decoding reports completion.
                if (delimiter != itemDelimiter) {
                    endActiveBulk();
                    return true;
                }
                if (itemLen < 0) {
                    throw new java.lang.IllegalStateException("Invalid fragment length " + itemLen);
                }
                if (frameIndex >= frameCount) {
                    throw new java.lang.IllegalStateException("The actual number of frames does not match the number of frames " 
                                               + "attribute value");
                }
                // With more than one frame, the current bulk is closed and frameIndex advances
                // when there is no table, or when the table entry at frameIndex is at or below the
                // bytes consumed so far. A single frame keeps all fragments in one bulk.
                if (frameCount > 1) {
                    if (basicOffsetTable == null || getInt(basicOffsetTable, frameIndex * 4) <= sequenceOffset) {
                        endActiveBulk();
                        frameIndex++;
                        if (frameIndex >= frameCount) {
                            decoderStep = 3;
                            continue;
                        }
                    }
                }
                if (currentActiveBulk == null) {
                    // Frame numbers given to the provider are 1-based. The size argument is 0
                    // here, since the frame length is only learned fragment by fragment.
                    currentActiveBulk = bulkProvider.getBulk(frameIndex + 1, 0, ts);
                    if (frames == null) {
                        frames = new lornevia.data.model.Bulk[frameCount];
                    }
                    frames[frameIndex] = currentActiveBulk;
                }
                decoderStep++;
            }
            // read fragment data 
            if (decoderStep == 4) {
                // The bulk returns the stream offset to write at, and the source reads up to
                // itemLen bytes straight there. A partial read keeps decoderStep at 4 and returns
                // false, and the remainder is read on the next call.
                long streamOffset = currentActiveBulk.beginWrite(itemLen);
                int readLen = (int)(source.read(streamOffset, -1, itemLen));
                if (!(currentActiveBulk.endWrite(readLen, false))) {
                    throw new java.lang.IllegalStateException("The apllication rejected the pixel data.");
                }
                itemLen -= readLen;
                sequenceOffset += readLen;
                
                if (itemLen > 0) {
                    return false;
                }
                decoderStep = 3;
            }
        }
    }
}
}
