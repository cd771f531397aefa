// Stand-in for the J# runtime (vjslib): java.io.FileInputStream, reading a file's bytes over a System.IO.FileStream.
namespace java.io
{
    using System;

    public class FileInputStream : InputStream
    {
        private readonly System.IO.FileStream stream;
        private readonly FileDescriptor fd;

        public FileInputStream(string name)
        {
            stream = IOHelper.open(name, System.IO.FileMode.Open, System.IO.FileAccess.Read, 4096);
            fd = new FileDescriptor(stream);
        }

        public FileInputStream(File file) : this(file == null ? null : file.getPath())
        {
        }

        public FileInputStream(FileDescriptor fdObj)
        {
            if (fdObj == null)
            {
                throw new java.lang.NullPointerException();
            }
            fd = fdObj;
            stream = fdObj.fd;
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
                return n == 0 ? -1 : n;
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

        public override long skip(long n)
        {
            if (n <= 0)
            {
                return 0;
            }
            try
            {
                // Java's FileInputStream.skip may move past the end of the file and report all n
                // bytes; here the skip stops at the end and reports only the bytes that remained.
                long skipped = Math.Min(n, Math.Max(0, stream.Length - stream.Position));
                stream.Seek(skipped, System.IO.SeekOrigin.Current);
                return skipped;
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

        public override int available()
        {
            try
            {
                return (int)Math.Min(int.MaxValue, Math.Max(0, stream.Length - stream.Position));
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

        public FileDescriptor getFD()
        {
            return fd;
        }
    }
}
