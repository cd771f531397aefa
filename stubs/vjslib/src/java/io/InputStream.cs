// Stand-in for the J# runtime (vjslib): java.io.InputStream, a source of bytes (Java's byte is .NET's sbyte).
namespace java.io
{
    public abstract class InputStream
    {
        protected InputStream()
        {
        }

        /// <summary>The next byte (0-255), or -1 at the end of the stream.</summary>
        public abstract int read();

        public virtual int read(sbyte[] b)
        {
            return read(b, 0, b.Length);
        }

        public virtual int read(sbyte[] b, int off, int len)
        {
            if (b == null)
            {
                throw new java.lang.NullPointerException();
            }
            if (off < 0 || len < 0 || len > b.Length - off)
            {
                throw new java.lang.IndexOutOfBoundsException();
            }
            if (len == 0)
            {
                return 0;
            }
            int c = read();
            if (c == -1)
            {
                return -1;
            }
            b[off] = (sbyte)c;
            int i = 1;
            try
            {
                for (; i < len; i++)
                {
                    c = read();
                    if (c == -1)
                    {
                        break;
                    }
                    b[off + i] = (sbyte)c;
                }
            }
            catch (IOException)
            {
            }
            return i;
        }

        public virtual void close()
        {
        }
    }
}
