// Stand-in for the J# runtime (vjslib): internal helpers of java.io that open files over System.IO and turn its
// exceptions into Java's (FileNotFoundException when a file can't be opened, IOException otherwise).
namespace java.io
{
    using System;

    internal static class IOHelper
    {
        /// <summary>Opens a file as Java's streams do: a missing or unopenable file is a FileNotFoundException.</summary>
        internal static System.IO.FileStream open(string path, System.IO.FileMode mode, System.IO.FileAccess access,
                                                  int bufferSize)
        {
            if (path == null)
            {
                throw new java.lang.NullPointerException();
            }
            try
            {
                if (System.IO.Directory.Exists(path))
                {
                    throw new FileNotFoundException(path + " (Is a directory)");
                }
                return new System.IO.FileStream(path, mode, access, System.IO.FileShare.ReadWrite | System.IO.FileShare.Delete,
                                                bufferSize);
            }
            catch (System.IO.FileNotFoundException)
            {
                throw new FileNotFoundException(path + " (The system cannot find the file specified)");
            }
            catch (System.IO.DirectoryNotFoundException)
            {
                throw new FileNotFoundException(path + " (The system cannot find the path specified)");
            }
            catch (UnauthorizedAccessException)
            {
                throw new FileNotFoundException(path + " (Access is denied)");
            }
            catch (ArgumentException e)
            {
                throw new FileNotFoundException(path + " (" + e.Message + ")");
            }
            catch (NotSupportedException e)
            {
                throw new FileNotFoundException(path + " (" + e.Message + ")");
            }
            catch (System.IO.IOException e)
            {
                throw new FileNotFoundException(path + " (" + e.Message + ")");
            }
        }

        /// <summary>A System.IO failure during a read, write or seek, as Java's IOException.</summary>
        internal static IOException toJava(Exception e)
        {
            if (e is IOException)
            {
                return (IOException)e;
            }
            if (e is System.IO.EndOfStreamException)
            {
                return new EOFException(e.Message, e);
            }
            return new IOException(e.Message, e);
        }

        internal static bool isIOFailure(Exception e)
        {
            return e is System.IO.IOException || e is ObjectDisposedException || e is NotSupportedException
                || e is UnauthorizedAccessException;
        }

        /// <summary>Java's byte[] is sbyte[] here; the CLR lets the same array be seen as byte[].</summary>
        internal static byte[] bytes(sbyte[] b)
        {
            return (byte[])(object)b;
        }

        /// <summary>A true sbyte[] copy of .NET bytes, which callers may Array.Copy into their own arrays.</summary>
        internal static sbyte[] sbytes(byte[] b, int len)
        {
            sbyte[] copy = new sbyte[len];
            Buffer.BlockCopy(b, 0, copy, 0, len);
            return copy;
        }

        internal static void checkBounds(sbyte[] b, int off, int len)
        {
            if (b == null)
            {
                throw new java.lang.NullPointerException();
            }
            if (off < 0 || len < 0 || len > b.Length - off)
            {
                throw new java.lang.IndexOutOfBoundsException();
            }
        }
    }
}
