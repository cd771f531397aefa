// Stand-in for the J# runtime (vjslib): java.io.ByteArrayInputStream, reading an array in place.
namespace java.io
{
    public class ByteArrayInputStream : InputStream
    {
        protected sbyte[] buf;
        protected int pos;
        private int markPos;
        protected int count;

        public ByteArrayInputStream(sbyte[] buf)
        {
            this.buf = buf;
            this.pos = 0;
            this.count = buf.Length;
        }

        public ByteArrayInputStream(sbyte[] buf, int offset, int length)
        {
            this.buf = buf;
            this.pos = offset;
            this.count = System.Math.Min(offset + length, buf.Length);
            this.markPos = offset;
        }

        public override int read()
        {
            lock (this)
            {
                return (pos < count) ? (buf[pos++] & 0xff) : -1;
            }
        }

        public override int read(sbyte[] b, int off, int len)
        {
            IOHelper.checkBounds(b, off, len);
            lock (this)
            {
                if (pos >= count)
                {
                    return -1;
                }
                int avail = count - pos;
                if (len > avail)
                {
                    len = avail;
                }
                if (len <= 0)
                {
                    return 0;
                }
                System.Buffer.BlockCopy(buf, pos, b, off, len);
                pos += len;
                return len;
            }
        }

        public override long skip(long n)
        {
            lock (this)
            {
                long k = count - pos;
                if (n < k)
                {
                    k = n < 0 ? 0 : n;
                }
                pos += (int)k;
                return k;
            }
        }

        public override int available()
        {
            lock (this)
            {
                return count - pos;
            }
        }

        public override bool markSupported()
        {
            return true;
        }

        public override void mark(int readAheadLimit)
        {
            markPos = pos;
        }

        public override void reset()
        {
            lock (this)
            {
                pos = markPos;
            }
        }
    }
}
