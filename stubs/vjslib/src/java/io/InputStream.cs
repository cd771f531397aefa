// Stand-in for the J# runtime (vjslib): java.io.InputStream, the base of the byte input streams. read() gives an
// unsigned byte 0-255, or -1 at the end; the array reads give the count read, or -1 at the end.
namespace java.io
{
    public abstract class InputStream
    {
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

        public virtual long skip(long n)
        {
            long remaining = n;
            sbyte[] buffer = new sbyte[(int)System.Math.Min(2048, System.Math.Max(n, 0))];
            while (remaining > 0)
            {
                int nr = read(buffer, 0, (int)System.Math.Min(buffer.Length, remaining));
                if (nr < 0)
                {
                    break;
                }
                remaining -= nr;
            }
            return n - remaining;
        }

        public virtual int available()
        {
            return 0;
        }

        public virtual void close()
        {
        }

        public virtual void mark(int readlimit)
        {
        }

        public virtual void reset()
        {
            throw new IOException("mark/reset not supported");
        }

        public virtual bool markSupported()
        {
            return false;
        }

        public new virtual object MemberwiseClone()
        {
            return base.MemberwiseClone();
        }
    }
}
