/*
 * Adds reads that fill an array of buffers in one call, either all of them or the slice given by
 * offset and length.
 */
namespace java.nio.channels
{
    [com.ms.vjsharp.cor.JavaInterfaces("1;java/nio/channels/ReadableByteChannel;")]
    public interface ScatteringByteChannel : ReadableByteChannel
    {
        [com.ms.vjsharp.cor.JavaThrownExceptions("1;java/io/IOException;")]
        long read(java.nio.ByteBuffer[] dsts);

        [com.ms.vjsharp.cor.JavaThrownExceptions("1;java/io/IOException;")]
        long read(java.nio.ByteBuffer[] dsts, int offset, int length);
    }
}
