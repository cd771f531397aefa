// Stand-in for the J# runtime (vjslib): java.io.StringReader, reading the chars of a string.
namespace java.io
{
    public class StringReader : Reader
    {
        private string str;
        private readonly int length;
        private int next;
        private int markPos;

        public StringReader(string s)
        {
            this.str = s;
            this.length = s.Length;
        }

        private void ensureOpen()
        {
            if (str == null)
            {
                throw new IOException("Stream closed");
            }
        }

        public override int read()
        {
            lock (@lock)
            {
                ensureOpen();
                if (next >= length)
                {
                    return -1;
                }
                return str[next++];
            }
        }

        public override int read(char[] cbuf, int off, int len)
        {
            lock (@lock)
            {
                ensureOpen();
                if (off < 0 || len < 0 || len > cbuf.Length - off)
                {
                    throw new java.lang.IndexOutOfBoundsException();
                }
                if (len == 0)
                {
                    return 0;
                }
                if (next >= length)
                {
                    return -1;
                }
                int n = System.Math.Min(length - next, len);
                str.CopyTo(next, cbuf, off, n);
                next += n;
                return n;
            }
        }

        public override long skip(long ns)
        {
            lock (@lock)
            {
                ensureOpen();
                if (next >= length)
                {
                    return 0;
                }
                long n = System.Math.Min(length - next, ns);
                n = System.Math.Max(-next, n);
                next += (int)n;
                return n;
            }
        }

        public override bool ready()
        {
            lock (@lock)
            {
                ensureOpen();
                return true;
            }
        }

        public override bool markSupported()
        {
            return true;
        }

        public override void mark(int readAheadLimit)
        {
            if (readAheadLimit < 0)
            {
                throw new java.lang.IllegalArgumentException("Read-ahead limit < 0");
            }
            lock (@lock)
            {
                ensureOpen();
                markPos = next;
            }
        }

        public override void reset()
        {
            lock (@lock)
            {
                ensureOpen();
                next = markPos;
            }
        }

        public override void close()
        {
            str = null;
        }
    }
}
