// Stand-in for the J# runtime (vjslib): java.io.StringWriter, collecting what is written; ToString gives it.
namespace java.io
{
    public class StringWriter : Writer
    {
        private readonly System.Text.StringBuilder buf;

        public StringWriter()
        {
            buf = new System.Text.StringBuilder();
            @lock = buf;
        }

        public StringWriter(int initialSize)
        {
            if (initialSize < 0)
            {
                throw new java.lang.IllegalArgumentException("Negative buffer size");
            }
            buf = new System.Text.StringBuilder(initialSize);
            @lock = buf;
        }

        public override void write(int c)
        {
            buf.Append((char)c);
        }

        public override void write(char[] cbuf, int off, int len)
        {
            if (off < 0 || len < 0 || len > cbuf.Length - off)
            {
                throw new java.lang.IndexOutOfBoundsException();
            }
            buf.Append(cbuf, off, len);
        }

        public override void write(string str)
        {
            // A null string appends nothing here, because StringBuilder.Append ignores null.
            // Java's StringWriter.write(String) appends "null" through StringBuffer.append.
            buf.Append(str);
        }

        public override void write(string str, int off, int len)
        {
            buf.Append(str, off, len);
        }

        public override string ToString()
        {
            return buf.ToString();
        }

        public override void flush()
        {
        }

        public override void close()
        {
        }
    }
}
