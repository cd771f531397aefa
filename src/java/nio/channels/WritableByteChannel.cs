namespace java.nio.channels
{
    [com.ms.vjsharp.cor.JavaInterfaces("1;java/nio/channels/Channel;")]
    public interface WritableByteChannel : Channel
    {
        /// <summary>
        /// Writes the remaining bytes of src; returns the count written.
        /// </summary>
        [com.ms.vjsharp.cor.JavaThrownExceptions("1;java/io/IOException;")]
        int write(java.nio.ByteBuffer src);
    }
}
