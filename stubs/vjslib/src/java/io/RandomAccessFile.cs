// Stand-in for the J# runtime (vjslib): java.io.RandomAccessFile, reading and writing anywhere in a file over a
// System.IO.FileStream, with DataInput/DataOutput's big-endian values. Mode "r" reads; "rw", "rws", "rwd" also write,
// creating the file when it is missing.
namespace java.io
{
    using System;

    public class RandomAccessFile : DataInput, DataOutput
    {
        private readonly System.IO.FileStream stream;
        private readonly FileDescriptor fd;

        public RandomAccessFile(string name, string mode)
        {
            bool write;
            if (mode == "r")
            {
                write = false;
            }
            else if (mode == "rw" || mode == "rws" || mode == "rwd")
            {
                write = true;
            }
            else
            {
                throw new java.lang.IllegalArgumentException("Illegal mode \"" + mode
                                                             + "\" must be one of \"r\", \"rw\", \"rws\", or \"rwd\"");
            }
            // "rws" and "rwd" open the file exactly as "rw" does, so writes are not forced through
            // to the storage device. Java's RandomAccessFile writes every update synchronously in
            // those modes.
            stream = IOHelper.open(name, write ? System.IO.FileMode.OpenOrCreate : System.IO.FileMode.Open,
                                   write ? System.IO.FileAccess.ReadWrite : System.IO.FileAccess.Read, 1);
            fd = new FileDescriptor(stream);
        }

        public RandomAccessFile(File file, string mode) : this(file == null ? null : file.getPath(), mode)
        {
        }

        public FileDescriptor getFD()
        {
            return fd;
        }

        public virtual int read()
        {
            try
            {
                return stream.ReadByte();
            }
            catch (Exception e)
            {
                throw fail(e);
            }
        }

        public virtual int read(sbyte[] b, int off, int len)
        {
            IOHelper.checkBounds(b, off, len);
            if (len == 0)
            {
                return 0;
            }
            try
            {
                int n = stream.Read(IOHelper.bytes(b), off, len);
                return n == 0 ? -1 : n;
            }
            catch (Exception e)
            {
                throw fail(e);
            }
        }

        public virtual int read(sbyte[] b)
        {
            return read(b, 0, b.Length);
        }

        public void readFully(sbyte[] b)
        {
            readFully(b, 0, b.Length);
        }

        public void readFully(sbyte[] b, int off, int len)
        {
            int n = 0;
            while (n < len)
            {
                int count = read(b, off + n, len - n);
                if (count < 0)
                {
                    throw new EOFException();
                }
                n += count;
            }
        }

        public virtual int skipBytes(int n)
        {
            if (n <= 0)
            {
                return 0;
            }
            long pos = getFilePointer();
            long newpos = Math.Min(pos + n, length());
            seek(newpos);
            return (int)(newpos - pos);
        }

        public virtual long getFilePointer()
        {
            try
            {
                return stream.Position;
            }
            catch (Exception e)
            {
                throw fail(e);
            }
        }

        public virtual void seek(long pos)
        {
            if (pos < 0)
            {
                throw new IOException("Negative seek offset");
            }
            try
            {
                stream.Seek(pos, System.IO.SeekOrigin.Begin);
            }
            catch (Exception e)
            {
                throw fail(e);
            }
        }

        public virtual long length()
        {
            try
            {
                return stream.Length;
            }
            catch (Exception e)
            {
                throw fail(e);
            }
        }

        public virtual void setLength(long newLength)
        {
            try
            {
                long pos = stream.Position;
                stream.SetLength(newLength);
                if (pos > newLength)
                {
                    stream.Seek(newLength, System.IO.SeekOrigin.Begin);
                }
            }
            catch (Exception e)
            {
                throw fail(e);
            }
        }

        public virtual void close()
        {
            stream.Close();
        }

        public virtual void write(int b)
        {
            try
            {
                stream.WriteByte((byte)b);
            }
            catch (Exception e)
            {
                throw fail(e);
            }
        }

        public virtual void write(sbyte[] b)
        {
            write(b, 0, b.Length);
        }

        public virtual void write(sbyte[] b, int off, int len)
        {
            IOHelper.checkBounds(b, off, len);
            try
            {
                stream.Write(IOHelper.bytes(b), off, len);
            }
            catch (Exception e)
            {
                throw fail(e);
            }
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
            int ch = read();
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
            return BitConverter.Int64BitsToDouble(readLong());
        }

        public string readUTF()
        {
            return DataInputStream.readUTF(this);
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

        private sbyte[] readBytes(int n)
        {
            sbyte[] b = new sbyte[n];
            readFully(b, 0, n);
            return b;
        }

        private static Exception fail(Exception e)
        {
            if (!IOHelper.isIOFailure(e))
            {
                return e;
            }
            return IOHelper.toJava(e);
        }
    }
}
