// Stand-in for the J# runtime (vjslib): java.io.FileOutputStream, writing a file's bytes over a System.IO.FileStream.
// As in Java, nothing is held back: each write reaches the file.
namespace java.io
{
    using System;

    public class FileOutputStream : OutputStream
    {
        private readonly System.IO.FileStream stream;
        private readonly FileDescriptor fd;

        public FileOutputStream(string name) : this(name, false)
        {
        }

        public FileOutputStream(string name, bool append)
        {
            stream = IOHelper.open(name, append ? System.IO.FileMode.Append : System.IO.FileMode.Create,
                                   System.IO.FileAccess.Write, 1);
            fd = new FileDescriptor(stream);
        }

        public FileOutputStream(File file) : this(file == null ? null : file.getPath(), false)
        {
        }

        public FileOutputStream(File file, bool append) : this(file == null ? null : file.getPath(), append)
        {
        }

        public FileOutputStream(FileDescriptor fdObj)
        {
            if (fdObj == null)
            {
                throw new java.lang.NullPointerException();
            }
            fd = fdObj;
            stream = fdObj.fd;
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

        public FileDescriptor getFD()
        {
            return fd;
        }
    }
}
