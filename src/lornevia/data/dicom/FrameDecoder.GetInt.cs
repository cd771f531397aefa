namespace lornevia.data.dicom {
public abstract partial class FrameDecoder
{
    /// <summary>
    /// The 32-bit little-endian value at offset in data, the byte order of item headers and
    /// offset tables of encapsulated pixel data.
    /// </summary>
    public static int getInt(sbyte[] data, int offset)
    {
        return (data[offset] & 0xff) | ((data[offset + 1] & 0xff) << 8) | ((data[offset + 2] & 0xff) << 16) | (data[offset + 3] << 24);
    }
}

}
