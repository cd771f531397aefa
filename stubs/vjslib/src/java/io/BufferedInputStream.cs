// Stand-in for the J# runtime (vjslib): java.io.BufferedInputStream, reading its stream a block at a time, with
// mark/reset within the read limit.
namespace java.io
{
    public class BufferedInputStream : FilterInputStream
    {
        protected sbyte[] buf;
        protected int count;
        protected int pos;
        protected int markpos = -1;
        protected int marklimit;

        public BufferedInputStream(InputStream @in) : this(@in, 8192)
        {
        }

        public BufferedInputStream(InputStream @in, int size) : base(@in)
        {
            if (size <= 0)
            {
                throw new java.lang.IllegalArgumentException("Buffer size <= 0");
            }
            buf = new sbyte[size];
        }

        private InputStream getInIfOpen()
        {
            if (@in == null)
            {
                throw new IOException("Stream closed");
            }
            return @in;
        }

        /// <summary>Reads more into the buffer, keeping the marked part while within the mark limit.</summary>
        private void fill()
        {
            if (buf == null)
            {
                throw new IOException("Stream closed");
            }
            if (markpos < 0)
            {
                pos = 0;
            }
            else if (pos >= buf.Length)
            {
                if (markpos > 0)
                {
                    int sz = pos - markpos;
                    System.Buffer.BlockCopy(buf, markpos, buf, 0, sz);
                    pos = sz;
                    markpos = 0;
                }
                else if (buf.Length >= marklimit)
                {
                    markpos = -1;
                    pos = 0;
                }
                else
                {
                    int nsz = System.Math.Min(pos * 2, marklimit);
                    sbyte[] nbuf = new sbyte[nsz];
                    System.Buffer.BlockCopy(buf, 0, nbuf, 0, pos);
                    buf = nbuf;
                }
            }
            count = pos;
            int n = getInIfOpen().read(buf, pos, buf.Length - pos);
            if (n > 0)
            {
                count = n + pos;
            }
        }

        public override int read()
        {
            lock (this)
            {
                if (pos >= count)
                {
                    fill();
                    if (pos >= count)
                    {
                        return -1;
                    }
                }
                // Once close() has set buf to null, a byte still counted as buffered makes this
                // line throw NullReferenceException, unlike the Java class, which checks for a
                // closed stream first and throws IOException.
                return buf[pos++] & 0xff;
            }
        }

        private int read1(sbyte[] b, int off, int len)
        {
            int avail = count - pos;
            if (avail <= 0)
            {
                if (len >= buf.Length && markpos < 0)
                {
                    return getInIfOpen().read(b, off, len);
                }
                fill();
                avail = count - pos;
                if (avail <= 0)
                {
                    return -1;
                }
            }
            int cnt = (avail < len) ? avail : len;
            System.Buffer.BlockCopy(buf, pos, b, off, cnt);
            pos += cnt;
            return cnt;
        }

        public override int read(sbyte[] b, int off, int len)
        {
            // Unlike the Java class, which throws IOException once the stream is closed, this stub
            // checks nothing here: a closed stream returns 0 when len is 0, and otherwise fails
            // inside read1 with a .NET null exception.
            IOHelper.checkBounds(b, off, len);
            lock (this)
            {
                if (len == 0)
                {
                    return 0;
                }
                int n = 0;
                for (;;)
                {
                    int nread = read1(b, off + n, len - n);
                    if (nread <= 0)
                    {
                        return (n == 0) ? nread : n;
                    }
                    n += nread;
                    if (n >= len)
                    {
                        return n;
                    }
                    InputStream input = @in;
                    if (input != null && input.available() <= 0)
                    {
                        return n;
                    }
                }
            }
        }

        public override long skip(long n)
        {
            lock (this)
            {
                if (n <= 0)
                {
                    return 0;
                }
                // After close(), bytes still counted as buffered are skipped without error, and
                // reset() below only fails on a missing mark; the Java class throws IOException
                // from both once the stream is closed.
                long avail = count - pos;
                if (avail <= 0)
                {
                    if (markpos < 0)
                    {
                        return getInIfOpen().skip(n);
                    }
                    fill();
                    avail = count - pos;
                    if (avail <= 0)
                    {
                        return 0;
                    }
                }
                long skipped = (avail < n) ? avail : n;
                pos += (int)skipped;
                return skipped;
            }
        }

        public override int available()
        {
            lock (this)
            {
                return (count - pos) + getInIfOpen().available();
            }
        }

        public override void mark(int readlimit)
        {
            lock (this)
            {
                marklimit = readlimit;
                markpos = pos;
            }
        }

        public override void reset()
        {
            lock (this)
            {
                if (markpos < 0)
                {
                    throw new IOException("Resetting to invalid mark");
                }
                pos = markpos;
            }
        }

        public override bool markSupported()
        {
            return true;
        }

        public override void close()
        {
            InputStream input = @in;
            @in = null;
            buf = null;
            if (input != null)
            {
                input.close();
            }
        }
    }
}
