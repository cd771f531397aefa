/*
 * Joins the readable and writable channel contracts into one type with no members of its own.
 */
namespace java.nio.channels
{
    [com.ms.vjsharp.cor.JavaInterfaces("2;java/nio/channels/ReadableByteChannel;java/nio/channels/WritableByteChannel;")]
    public interface ByteChannel : ReadableByteChannel, WritableByteChannel
    {
    }
}
