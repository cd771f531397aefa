// Stand-in for the J# runtime (vjslib): java.io.BufferedReader, reading chars a block at a time; readLine ends a line
// at "\n", "\r" or "\r\n" and gives null at the end.
namespace java.io
{
    using System.Text;

    public class BufferedReader : Reader
    {
        private Reader @in;
        private char[] cb;
        private int nChars;
        private int nextChar;
        private bool skipLF;
        private int markedChar = -1;
        private int readAheadLimit;
        private bool markedSkipLF;

        public BufferedReader(Reader @in) : this(@in, 8192)
        {
        }

        public BufferedReader(Reader @in, int sz) : base(@in)
        {
            if (sz <= 0)
            {
                throw new java.lang.IllegalArgumentException("Buffer size <= 0");
            }
            this.@in = @in;
            cb = new char[sz];
        }

        private void ensureOpen()
        {
            if (@in == null)
            {
                throw new IOException("Stream closed");
            }
        }

        /// <summary>Reads more into the buffer, keeping what lies after a valid mark.</summary>
        private void fill()
        {
            int dst;
            if (markedChar <= -1)
            {
                dst = 0;
            }
            else
            {
                int delta = nextChar - markedChar;
                if (delta >= readAheadLimit)
                {
                    markedChar = -2;
                    readAheadLimit = 0;
                    dst = 0;
                }
                else
                {
                    if (readAheadLimit <= cb.Length)
                    {
                        System.Array.Copy(cb, markedChar, cb, 0, delta);
                    }
                    else
                    {
                        char[] ncb = new char[readAheadLimit];
                        System.Array.Copy(cb, markedChar, ncb, 0, delta);
                        cb = ncb;
                    }
                    markedChar = 0;
                    dst = delta;
                }
                nextChar = nChars = delta;
            }
            int n;
            do
            {
                n = @in.read(cb, dst, cb.Length - dst);
            }
            while (n == 0);
            if (n > 0)
            {
                nChars = dst + n;
                nextChar = dst;
            }
        }

        public override int read()
        {
            lock (@lock)
            {
                ensureOpen();
                for (;;)
                {
                    if (nextChar >= nChars)
                    {
                        fill();
                        if (nextChar >= nChars)
                        {
                            return -1;
                        }
                    }
                    if (skipLF)
                    {
                        skipLF = false;
                        if (cb[nextChar] == '\n')
                        {
                            nextChar++;
                            continue;
                        }
                    }
                    return cb[nextChar++];
                }
            }
        }

        private int read1(char[] cbuf, int off, int len)
        {
            if (nextChar >= nChars)
            {
                if (len >= cb.Length && markedChar <= -1 && !skipLF)
                {
                    return @in.read(cbuf, off, len);
                }
                fill();
            }
            if (nextChar >= nChars)
            {
                return -1;
            }
            if (skipLF)
            {
                skipLF = false;
                if (cb[nextChar] == '\n')
                {
                    nextChar++;
                    if (nextChar >= nChars)
                    {
                        fill();
                    }
                    if (nextChar >= nChars)
                    {
                        return -1;
                    }
                }
            }
            int n = System.Math.Min(len, nChars - nextChar);
            System.Array.Copy(cb, nextChar, cbuf, off, n);
            nextChar += n;
            return n;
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
                int n = read1(cbuf, off, len);
                if (n <= 0)
                {
                    return n;
                }
                while (n < len && @in.ready())
                {
                    int n1 = read1(cbuf, off + n, len - n);
                    if (n1 <= 0)
                    {
                        break;
                    }
                    n += n1;
                }
                return n;
            }
        }

        public virtual string readLine()
        {
            lock (@lock)
            {
                ensureOpen();
                StringBuilder s = null;
                bool omitLF = skipLF;
                for (;;)
                {
                    if (nextChar >= nChars)
                    {
                        fill();
                    }
                    if (nextChar >= nChars)
                    {
                        return s != null && s.Length > 0 ? s.ToString() : null;
                    }
                    bool eol = false;
                    char c = '\0';
                    if (omitLF && cb[nextChar] == '\n')
                    {
                        nextChar++;
                    }
                    skipLF = false;
                    omitLF = false;
                    int i;
                    for (i = nextChar; i < nChars; i++)
                    {
                        c = cb[i];
                        if (c == '\n' || c == '\r')
                        {
                            eol = true;
                            break;
                        }
                    }
                    int startChar = nextChar;
                    nextChar = i;
                    if (eol)
                    {
                        string str;
                        if (s == null)
                        {
                            str = new string(cb, startChar, i - startChar);
                        }
                        else
                        {
                            s.Append(cb, startChar, i - startChar);
                            str = s.ToString();
                        }
                        nextChar++;
                        if (c == '\r')
                        {
                            skipLF = true;
                        }
                        return str;
                    }
                    if (s == null)
                    {
                        s = new StringBuilder(80);
                    }
                    s.Append(cb, startChar, i - startChar);
                }
            }
        }

        public override long skip(long n)
        {
            if (n < 0L)
            {
                throw new java.lang.IllegalArgumentException("skip value is negative");
            }
            lock (@lock)
            {
                ensureOpen();
                long r = n;
                while (r > 0)
                {
                    if (nextChar >= nChars)
                    {
                        fill();
                    }
                    if (nextChar >= nChars)
                    {
                        break;
                    }
                    if (skipLF)
                    {
                        skipLF = false;
                        if (cb[nextChar] == '\n')
                        {
                            nextChar++;
                        }
                    }
                    long d = nChars - nextChar;
                    if (r <= d)
                    {
                        nextChar += (int)r;
                        r = 0;
                        break;
                    }
                    r -= d;
                    nextChar = nChars;
                }
                return n - r;
            }
        }

        public override bool ready()
        {
            lock (@lock)
            {
                ensureOpen();
                if (skipLF)
                {
                    if (nextChar >= nChars && @in.ready())
                    {
                        fill();
                    }
                    if (nextChar < nChars)
                    {
                        if (cb[nextChar] == '\n')
                        {
                            nextChar++;
                        }
                        skipLF = false;
                    }
                }
                return nextChar < nChars || @in.ready();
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
                this.readAheadLimit = readAheadLimit;
                markedChar = nextChar;
                markedSkipLF = skipLF;
            }
        }

        public override void reset()
        {
            lock (@lock)
            {
                ensureOpen();
                if (markedChar < 0)
                {
                    throw new IOException(markedChar == -2 ? "Mark invalid" : "Stream not marked");
                }
                nextChar = markedChar;
                skipLF = markedSkipLF;
            }
        }

        public override void close()
        {
            lock (@lock)
            {
                if (@in == null)
                {
                    return;
                }
                @in.close();
                @in = null;
                cb = null;
            }
        }
    }
}
