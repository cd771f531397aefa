// Stand-in for the J# runtime (vjslib): internal helper of java.io, a Java OutputStream over a .NET Stream (the
// console behind System.out and System.err).
namespace java.io
{
    using System;

    /// <summary>
    /// Wraps a .NET Stream as a Java OutputStream. write and flush turn System.IO failures into
    /// Java's IOException or EOFException and let any other exception through unchanged, while
    /// close calls Close on the stream directly.
    /// </summary>
    internal sealed class StreamOutputStream : OutputStream
    {
        private readonly System.IO.Stream stream;

        internal StreamOutputStream(System.IO.Stream stream)
        {
            this.stream = stream;
        }

        public override void write(int b)
        {
            try
            {
                stream.WriteByte((byte)b);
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

        public override void write(sbyte[] b, int off, int len)
        {
            IOHelper.checkBounds(b, off, len);
            try
            {
                stream.Write(IOHelper.bytes(b), off, len);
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

        public override void flush()
        {
            try
            {
                stream.Flush();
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

        /// <summary>The print stream of System.out or System.err: the console's, flushed at each line.</summary>
        internal static PrintStream console(bool error)
        {
            return new PrintStream(new StreamOutputStream(error ? Console.OpenStandardError() : Console.OpenStandardOutput()), true);
        }
    }
}
