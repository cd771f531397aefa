// Stand-in for the J# runtime (vjslib): java.io.DataInputStream, reading Java's primitive types big-endian and strings
// in Java's modified UTF-8; a stream that ends inside a value throws EOFException.
namespace java.io
{
    public class DataInputStream : FilterInputStream, DataInput
    {
        public DataInputStream(InputStream @in) : base(@in)
        {
        }

        public override int read(sbyte[] b)
        {
            return @in.read(b, 0, b.Length);
        }

        public override int read(sbyte[] b, int off, int len)
        {
            return @in.read(b, off, len);
        }

        public void readFully(sbyte[] b)
        {
            readFully(b, 0, b.Length);
        }

        public void readFully(sbyte[] b, int off, int len)
        {
            if (len < 0)
            {
                throw new java.lang.IndexOutOfBoundsException();
            }
            int n = 0;
            while (n < len)
            {
                int count = @in.read(b, off + n, len - n);
                if (count < 0)
                {
                    throw new EOFException();
                }
                n += count;
            }
        }

        public int skipBytes(int n)
        {
            int total = 0;
            int cur;
            while (total < n && (cur = (int)@in.skip(n - total)) > 0)
            {
                total += cur;
            }
            return total;
        }

        public bool readBoolean()
        {
            return readUnsignedByte() != 0;
        }

        public sbyte readByte()
        {
            return (sbyte)readUnsignedByte();
        }

        public int readUnsignedByte()
        {
            int ch = @in.read();
            if (ch < 0)
            {
                throw new EOFException();
            }
            return ch;
        }

        public short readShort()
        {
            return DataCodec.getShort(readBytes(2));
        }

        public int readUnsignedShort()
        {
            return readShort() & 0xffff;
        }

        public char readChar()
        {
            return (char)readShort();
        }

        public int readInt()
        {
            return DataCodec.getInt(readBytes(4));
        }

        public long readLong()
        {
            return DataCodec.getLong(readBytes(8));
        }

        public float readFloat()
        {
            return DataCodec.intBitsToFloat(readInt());
        }

        public double readDouble()
        {
            return System.BitConverter.Int64BitsToDouble(readLong());
        }

        public string readUTF()
        {
            return readUTF(this);
        }

        public static string readUTF(DataInput @in)
        {
            int utflen = @in.readUnsignedShort();
            sbyte[] b = new sbyte[utflen];
            @in.readFully(b, 0, utflen);
            return DataCodec.decodeUTF(b, utflen);
        }

        private sbyte[] readBytes(int n)
        {
            sbyte[] b = new sbyte[n];
            readFully(b, 0, n);
            return b;
        }
    }
}
