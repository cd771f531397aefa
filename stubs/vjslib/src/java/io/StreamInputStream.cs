// Stand-in for the J# runtime (vjslib): internal helper of java.io, a Java InputStream over a .NET Stream (the body
// of a URL's response, the console).
namespace java.io
{
    using System;

    internal sealed class StreamInputStream : InputStream
    {
        private readonly System.IO.Stream stream;

        internal StreamInputStream(System.IO.Stream stream)
        {
            this.stream = stream;
        }

        public override int read()
        {
            try
            {
                return stream.ReadByte();
            }
            catch (Exception e)
            {
                if (!IOHelper.isIOFailure(e))
                {
                    throw;
                }
                throw IOHelper.toJava(e);
            }
        }

        public override int read(sbyte[] b, int off, int len)
        {
            IOHelper.checkBounds(b, off, len);
            if (len == 0)
            {
                return 0;
            }
            try
            {
                int n = stream.Read(IOHelper.bytes(b), off, len);
                return n <= 0 ? -1 : n;
            }
            catch (Exception e)
            {
                if (!IOHelper.isIOFailure(e))
                {
                    throw;
                }
                throw IOHelper.toJava(e);
            }
        }

        public override void close()
        {
            stream.Close();
        }
    }
}
