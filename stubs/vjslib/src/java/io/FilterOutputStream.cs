// Stand-in for the J# runtime (vjslib): java.io.FilterOutputStream, which passes every call on to the stream it wraps.
namespace java.io
{
    public class FilterOutputStream : OutputStream
    {
        protected OutputStream @out;

        public FilterOutputStream(OutputStream @out)
        {
            this.@out = @out;
        }

        public override void write(int b)
        {
            @out.write(b);
        }

        public override void write(sbyte[] b)
        {
            write(b, 0, b.Length);
        }

        public override void write(sbyte[] b, int off, int len)
        {
            if (off < 0 || len < 0 || len > b.Length - off)
            {
                throw new java.lang.IndexOutOfBoundsException();
            }
            for (int i = 0; i < len; i++)
            {
                write(b[off + i]);
            }
        }

        public override void flush()
        {
            @out.flush();
        }

        public override void close()
        {
            try
            {
                flush();
            }
            catch (IOException)
            {
            }
            @out.close();
        }
    }
}
