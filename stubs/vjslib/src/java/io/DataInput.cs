// Stand-in for the J# runtime (vjslib): java.io.DataInput, reading Java's primitive types big-endian.
namespace java.io
{
    public interface DataInput
    {
        void readFully(sbyte[] b);

        void readFully(sbyte[] b, int off, int len);

        int skipBytes(int n);

        bool readBoolean();

        sbyte readByte();

        int readUnsignedByte();

        short readShort();

        int readUnsignedShort();

        char readChar();

        int readInt();

        long readLong();

        float readFloat();

        double readDouble();

        string readUTF();
    }
}
