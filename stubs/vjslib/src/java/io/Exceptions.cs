// Stand-in for the J# runtime (vjslib): the exceptions of java.io, in Java's hierarchy.
namespace java.io
{
    public class IOException : java.lang.Exception
    {
        public IOException() : base()
        {
        }

        public IOException(string message) : base(message)
        {
        }

        public IOException(string message, System.Exception cause) : base(message, cause)
        {
        }

        public IOException(System.Exception cause) : base(cause)
        {
        }
    }

    public class EOFException : IOException
    {
        public EOFException() : base()
        {
        }

        public EOFException(string message) : base(message)
        {
        }

        /// <summary>
        /// Java's EOFException, FileNotFoundException, UnsupportedEncodingException,
        /// InterruptedIOException and UTFDataFormatException have only the no-argument and message
        /// constructors, so the cause overloads in these classes go beyond them.
        /// </summary>
        public EOFException(string message, System.Exception cause) : base(message, cause)
        {
        }

        public EOFException(System.Exception cause) : base(cause)
        {
        }
    }

    public class FileNotFoundException : IOException
    {
        public FileNotFoundException() : base()
        {
        }

        public FileNotFoundException(string message) : base(message)
        {
        }

        public FileNotFoundException(string message, System.Exception cause) : base(message, cause)
        {
        }

        public FileNotFoundException(System.Exception cause) : base(cause)
        {
        }
    }

    public class UnsupportedEncodingException : IOException
    {
        public UnsupportedEncodingException() : base()
        {
        }

        public UnsupportedEncodingException(string message) : base(message)
        {
        }

        public UnsupportedEncodingException(string message, System.Exception cause) : base(message, cause)
        {
        }

        public UnsupportedEncodingException(System.Exception cause) : base(cause)
        {
        }
    }

    /// <summary>
    /// Java's InterruptedIOException also has a public bytesTransferred field, which this class
    /// lacks.
    /// </summary>
    public class InterruptedIOException : IOException
    {
        public InterruptedIOException() : base()
        {
        }

        public InterruptedIOException(string message) : base(message)
        {
        }

        public InterruptedIOException(string message, System.Exception cause) : base(message, cause)
        {
        }

        public InterruptedIOException(System.Exception cause) : base(cause)
        {
        }
    }

    public class UTFDataFormatException : IOException
    {
        public UTFDataFormatException() : base()
        {
        }

        public UTFDataFormatException(string message) : base(message)
        {
        }

        public UTFDataFormatException(string message, System.Exception cause) : base(message, cause)
        {
        }

        public UTFDataFormatException(System.Exception cause) : base(cause)
        {
        }
    }
}
