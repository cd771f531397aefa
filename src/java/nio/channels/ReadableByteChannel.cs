namespace java.nio.channels
{
    [com.ms.vjsharp.cor.JavaInterfaces("1;java/nio/channels/Channel;")]
    public interface ReadableByteChannel : Channel
    {
        /// <summary>
        /// Reads into dst from its position; returns the count read, or -1 at end of stream.
        /// </summary>
        [com.ms.vjsharp.cor.JavaThrownExceptions("1;java/io/IOException;")]
        int read(java.nio.ByteBuffer dst);
    }
}
