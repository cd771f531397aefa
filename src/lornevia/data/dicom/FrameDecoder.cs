/*
 * Abstract base for the frame decoders, holding the shared source, frame count, transfer syntax
 * and resulting frames. Subclasses fill frames in decode() and report completion by its return
 * value. getSource is overridable so a subclass can reopen the source lazily; readInt goes through
 * it.
 */
using System;
//------------------------------------------------------------------------------
using com.ms.vjsharp.cor;
//------------------------------------------------------------------------------
namespace lornevia.data.dicom {
[JavaFlags(0x420)]
public abstract partial class FrameDecoder
{
    [JavaFlags(0x4)]
    public lornevia.data.dicom.DcmIO source;
    [JavaFlags(0x4)]
    public int frameCount;
    [JavaFlags(0x4)]
    public System.String ts;
    [JavaFlags(0x4)]
    public lornevia.data.model.Bulk[] frames;
    
    //-----------------------------------------------
    public abstract bool decode();
    
    //-----------------------------------------------
    public virtual lornevia.data.model.Bulk[] getFrames()
    {
        return frames;
    }
    
    //-----------------------------------------------
    [JavaFlags(0x4)]
    public virtual lornevia.data.dicom.DcmIO getSource()
    {
        return source;
    }
    
    //-----------------------------------------------
    [JavaFlags(0x4)]
    public virtual int readInt() {
        // Reads 4 bytes from getSource into a new buffer and converts them with getInt. The count
        // the read returns is not checked.
        sbyte[] data = new sbyte[4];
        getSource().read(-1, 4L, data);
        return getInt(data, 0);
    }
}

}
