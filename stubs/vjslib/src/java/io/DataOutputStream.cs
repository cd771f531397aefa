// Stand-in for the J# runtime (vjslib): java.io.DataOutputStream, writing Java's primitive types big-endian and
// strings in Java's modified UTF-8, counting the bytes written.
namespace java.io
{
    public class DataOutputStream : FilterOutputStream, DataOutput
    {
        protected int written;

        public DataOutputStream(OutputStream @out) : base(@out)
        {
        }

        public override void write(int b)
        {
            @out.write(b);
            incCount(1);
        }

        public override void write(sbyte[] b, int off, int len)
        {
            @out.write(b, off, len);
            incCount(len);
        }

        public override void flush()
        {
            @out.flush();
        }

        public void writeBoolean(bool v)
        {
            write(v ? 1 : 0);
        }

        public void writeByte(int v)
        {
            write(v);
        }

        public void writeShort(int v)
        {
            write(DataCodec.putLong(v, 2), 0, 2);
        }

        public void writeChar(int v)
        {
            write(DataCodec.putLong(v, 2), 0, 2);
        }

        public void writeInt(int v)
        {
            write(DataCodec.putLong(v, 4), 0, 4);
        }

        public void writeLong(long v)
        {
            write(DataCodec.putLong(v, 8), 0, 8);
        }

        public void writeFloat(float v)
        {
            writeInt(DataCodec.floatToIntBits(v));
        }

        public void writeDouble(double v)
        {
            writeLong(DataCodec.doubleToLongBits(v));
        }

        /// <summary>Each char's low eight bits.</summary>
        public void writeBytes(string s)
        {
            sbyte[] b = new sbyte[s.Length];
            for (int i = 0; i < b.Length; i++)
            {
                b[i] = (sbyte)s[i];
            }
            write(b, 0, b.Length);
        }

        public void writeChars(string s)
        {
            sbyte[] b = new sbyte[s.Length * 2];
            for (int i = 0; i < s.Length; i++)
            {
                b[2 * i] = (sbyte)(s[i] >> 8);
                b[2 * i + 1] = (sbyte)s[i];
            }
            write(b, 0, b.Length);
        }

        public void writeUTF(string str)
        {
            sbyte[] b = DataCodec.encodeUTF(str);
            write(b, 0, b.Length);
        }

        public int size()
        {
            return written;
        }

        private void incCount(int value)
        {
            int temp = written + value;
            written = temp < 0 ? int.MaxValue : temp;
        }
    }
}
