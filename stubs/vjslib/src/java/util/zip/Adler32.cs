// Stand-in for the J# runtime (vjslib): java.util.zip.Adler32, the Adler-32 checksum of a stream of bytes.
namespace java.util.zip
{
    public class Adler32
    {
        private const int Base = 65521;
        private int adler = 1;

        public Adler32()
        {
        }

        /// <summary>Adds one byte (the low 8 bits of b).</summary>
        public virtual void update(int b)
        {
            int s1 = adler & 0xffff;
            int s2 = (int)((uint)adler >> 16);
            s1 = (s1 + (b & 0xff)) % Base;
            s2 = (s2 + s1) % Base;
            adler = (s2 << 16) | s1;
        }

        public virtual void update(sbyte[] b, int off, int len)
        {
            if (b == null)
            {
                throw new java.lang.NullPointerException();
            }
            if (off < 0 || len < 0 || off > b.Length - len)
            {
                throw new java.lang.ArrayIndexOutOfBoundsException();
            }
            for (int i = 0; i < len; i++)
            {
                update(b[off + i]);
            }
        }

        public virtual void update(sbyte[] b)
        {
            update(b, 0, b.Length);
        }

        public virtual void reset()
        {
            adler = 1;
        }

        public virtual long getValue()
        {
            return adler & 0xffffffffL;
        }
    }
}
