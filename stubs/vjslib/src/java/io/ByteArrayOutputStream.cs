// Stand-in for the J# runtime (vjslib): java.io.ByteArrayOutputStream, collecting what is written in a growing array.
namespace java.io
{
    public class ByteArrayOutputStream : OutputStream
    {
        protected sbyte[] buf;
        protected int count;

        public ByteArrayOutputStream() : this(32)
        {
        }

        public ByteArrayOutputStream(int size)
        {
            if (size < 0)
            {
                throw new java.lang.IllegalArgumentException("Negative initial size: " + size);
            }
            buf = new sbyte[size];
        }

        private void ensureCapacity(int minCapacity)
        {
            if (minCapacity > buf.Length)
            {
                sbyte[] bigger = new sbyte[System.Math.Max(buf.Length << 1, minCapacity)];
                System.Buffer.BlockCopy(buf, 0, bigger, 0, count);
                buf = bigger;
            }
        }

        public override void write(int b)
        {
            lock (this)
            {
                ensureCapacity(count + 1);
                buf[count] = (sbyte)b;
                count += 1;
            }
        }

        public override void write(sbyte[] b, int off, int len)
        {
            IOHelper.checkBounds(b, off, len);
            lock (this)
            {
                ensureCapacity(count + len);
                System.Buffer.BlockCopy(b, off, buf, count, len);
                count += len;
            }
        }

        public virtual void writeTo(OutputStream @out)
        {
            lock (this)
            {
                @out.write(buf, 0, count);
            }
        }

        public virtual void reset()
        {
            lock (this)
            {
                count = 0;
            }
        }

        public virtual sbyte[] toByteArray()
        {
            lock (this)
            {
                sbyte[] copy = new sbyte[count];
                System.Buffer.BlockCopy(buf, 0, copy, 0, count);
                return copy;
            }
        }

        public virtual int size()
        {
            return count;
        }

        /// <summary>The bytes decoded in the default encoding.</summary>
        public override string ToString()
        {
            lock (this)
            {
                return Encodings.defaultEncoding().GetString(IOHelper.bytes(buf), 0, count);
            }
        }

        public virtual string toString(string enc)
        {
            lock (this)
            {
                return Encodings.forName(enc).GetString(IOHelper.bytes(buf), 0, count);
            }
        }
    }
}
