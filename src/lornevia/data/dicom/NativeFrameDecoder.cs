/*
 * Splits uncompressed pixel data into frameCount frames of equal size, which start at the source
 * position at construction. With a BulkProvider, decode copies each frame into a provided bulk and
 * can return false partway, resuming on the next call. Without one, frames become mapping bulks
 * over the named file, or streaming bulks over the source peer that share syncRoot. The source is
 * disposed once all frames are done. When mapping, no source is kept at construction; getSource
 * reopens it by name.
 */
using System;
//------------------------------------------------------------------------------
using com.ms.vjsharp.cor;
//------------------------------------------------------------------------------
namespace lornevia.data.dicom {
[JavaFlags(0x20)]
public class NativeFrameDecoder : lornevia.data.dicom.FrameDecoder
{
    private long pixelDataLen;
    private lornevia.data.dicom.DicomContext.BulkProvider bulkProvider;
    private int currentFrame = 0;
    private lornevia.data.dicom.DicomContext.BulkProvider.ActiveBulk currentActiveBulk = null;
    
    private int frameSize;
    private int currentPos = 0;
    private bool useMapping = false;
    private int frameOffset;
    private System.String sourceName;
    private System.Object syncRoot = new System.Object();
    
    public NativeFrameDecoder(lornevia.data.dicom.DcmIO source, long pixDataLen, int frameCount, System.String
         transferSyntax, lornevia.data.dicom.DicomContext.BulkProvider bulkProvider) : base()
    {
        this.sourceName = source.getName();
        // Mapping needs a non-empty file name as well as a mappable source.
        this.useMapping = sourceName != null && sourceName.Length > 0 ? source.canMap() : false;
        this.frameOffset = source.getPosition();
        if (!useMapping) {
            this.source = new lornevia.data.dicom.DcmIO(source.getPeer());
        }
        this.pixelDataLen = pixDataLen;
        this.frameCount = frameCount;
        this.ts = transferSyntax;
        this.bulkProvider = bulkProvider;
        // Integer division: 3,000,000 bytes over 3 frames gives a frameSize of 1,000,000, and any
        // remainder is not assigned to a frame. A frameCount of zero makes this throw.
        this.frameSize = (int)(pixelDataLen / frameCount);
    }
    
    //-----------------------------------------------
    [JavaFlags(0x4)]
    public override lornevia.data.dicom.DcmIO getSource()
    {
        // Reopens the file by name when the source is absent, and seeks back to the first frame's
        // offset.
        if (source == null && sourceName != null) {
            this.source = new lornevia.data.dicom.DcmIO(sourceName, true, false);
            if (frameOffset != 0) {
                this.source.setPosition(frameOffset);
            }
        }
        return source;
    }

    //-----------------------------------------------
    public override bool decode()
    {
        if (frames == null) {
            frames = new lornevia.data.model.Bulk[frameCount];
        }
        while (currentFrame < frameCount) {
            if (bulkProvider != null) {
                if (currentActiveBulk == null) {
                    currentActiveBulk = bulkProvider.getBulk(currentFrame + 1, frameSize, ts);
                    currentPos = 0;
                }
                // currentPos counts bytes already written into the current frame. For example,
                // with a frameSize of 1000, a read of 600 calls endWrite(600, false) and returns
                // false, and the next call asks for the remaining 400.
                int readLen = frameSize - currentPos;
                long streamOffset = currentActiveBulk.beginWrite(readLen);
                readLen = (int)(getSource().read(streamOffset, -1, readLen));
                currentPos += readLen;
                if (!(currentActiveBulk.endWrite(readLen, (currentPos == frameSize)))) {
                    throw new java.lang.IllegalStateException("The apllication rejected the pixel data.");
                }
                if (currentPos < frameSize) {
                    return false;
                }
                frames[currentFrame] = currentActiveBulk;
                currentActiveBulk = null;
            } else if (useMapping) {
                // Mapping and streaming frames only record an offset and length, so this loop
                // finishes in a single call.
                frames[currentFrame] = new lornevia.data.dicom.DcmBulkMapping(sourceName, frameOffset, frameSize, 
                                                                              ts);
            } else {
                frames[currentFrame] = new lornevia.data.dicom.DcmBulkStreaming(source.getPeer(), frameOffset, 
                                                                                frameSize, ts, syncRoot);
            }
            // Frames are contiguous, so each frame starts frameSize bytes after the previous one.
            frameOffset += frameSize;
            currentFrame++;
        }
        // The field is cleared before dispose, so a later getSource reopens the file by name when
        // one is known.
        if (source != null) {
            lornevia.data.dicom.DcmIO io = source;
            source = null;
            io.dispose();
        }
        return true;
    }
}

}
