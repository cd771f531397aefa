namespace java.nio.channels
{
    /// <summary>
    /// A connection to an entity that can do I/O; once closed it stays closed.
    /// </summary>
    public interface Channel
    {
        bool isOpen();

        [com.ms.vjsharp.cor.JavaThrownExceptions("1;java/io/IOException;")]
        void close();
    }
}
