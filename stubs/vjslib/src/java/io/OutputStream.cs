// Stand-in for the J# runtime (vjslib): java.io.OutputStream, the base of the byte output streams; write(int) writes
// the low eight bits.
namespace java.io
{
    public abstract class OutputStream
    {
        public abstract void write(int b);

        public virtual void write(sbyte[] b)
        {
            write(b, 0, b.Length);
        }

        public virtual void write(sbyte[] b, int off, int len)
        {
            if (b == null)
            {
                throw new java.lang.NullPointerException();
            }
            if (off < 0 || len < 0 || len > b.Length - off)
            {
                throw new java.lang.IndexOutOfBoundsException();
            }
            for (int i = 0; i < len; i++)
            {
                write(b[off + i]);
            }
        }

        public virtual void flush()
        {
        }

        public virtual void close()
        {
        }

        public new virtual object MemberwiseClone()
        {
            return base.MemberwiseClone();
        }
    }
}
