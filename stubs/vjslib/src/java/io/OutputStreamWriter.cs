// Stand-in for the J# runtime (vjslib): java.io.OutputStreamWriter, encoding chars onto a byte stream in the default
// or a named encoding; the bytes are held until the buffer fills, flush or close.
namespace java.io
{
    using System.Text;

    public class OutputStreamWriter : Writer
    {
        private OutputStream @out;
        private readonly Encoding encoding;
        private readonly Encoder encoder;
        private byte[] bytes = new byte[8192];
        private int nBytes;

        public OutputStreamWriter(OutputStream @out) : this(@out, Encodings.defaultEncoding())
        {
        }

        public OutputStreamWriter(OutputStream @out, string charsetName) : this(@out, Encodings.forName(charsetName))
        {
        }

        private OutputStreamWriter(OutputStream @out, Encoding encoding) : base(@out)
        {
            this.@out = @out;
            this.encoding = encoding;
            this.encoder = encoding.GetEncoder();
        }

        public virtual string getEncoding()
        {
            return @out == null ? null : encoding.WebName;
        }

        private void ensureOpen()
        {
            if (@out == null)
            {
                throw new IOException("Stream closed");
            }
        }

        private void encode(char[] cbuf, int off, int len, bool flush)
        {
            int needed = encoder.GetByteCount(cbuf, off, len, false);
            if (nBytes + needed > bytes.Length)
            {
                flushBuffer();
                if (needed > bytes.Length)
                {
                    bytes = new byte[needed];
                }
            }
            nBytes += encoder.GetBytes(cbuf, off, len, bytes, nBytes, flush);
        }

        private void flushBuffer()
        {
            if (nBytes > 0)
            {
                @out.write(IOHelper.sbytes(bytes, nBytes), 0, nBytes);
                nBytes = 0;
            }
        }

        public override void write(char[] cbuf, int off, int len)
        {
            lock (@lock)
            {
                ensureOpen();
                if (off < 0 || len < 0 || len > cbuf.Length - off)
                {
                    throw new java.lang.IndexOutOfBoundsException();
                }
                encode(cbuf, off, len, false);
            }
        }

        public override void flush()
        {
            lock (@lock)
            {
                ensureOpen();
                flushBuffer();
                @out.flush();
            }
        }

        public override void close()
        {
            lock (@lock)
            {
                if (@out == null)
                {
                    return;
                }
                encode(new char[0], 0, 0, true);
                flushBuffer();
                @out.close();
                @out = null;
            }
        }
    }
}
