/*
 * Adds writes that take bytes from an array of buffers in one call, either all of them or the
 * slice given by offset and length.
 */
namespace java.nio.channels
{
    [com.ms.vjsharp.cor.JavaInterfaces("1;java/nio/channels/WritableByteChannel;")]
    public interface GatheringByteChannel : WritableByteChannel
    {
        [com.ms.vjsharp.cor.JavaThrownExceptions("1;java/io/IOException;")]
        long write(java.nio.ByteBuffer[] srcs);

        [com.ms.vjsharp.cor.JavaThrownExceptions("1;java/io/IOException;")]
        long write(java.nio.ByteBuffer[] srcs, int offset, int length);
    }
}
