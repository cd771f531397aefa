// Stand-in for the J# runtime (vjslib): the exceptions of java.net, in Java's hierarchy.
namespace java.net
{
    public class SocketException : java.io.IOException
    {
        public SocketException() : base()
        {
        }

        public SocketException(string message) : base(message)
        {
        }

        public SocketException(string message, System.Exception cause) : base(message, cause)
        {
        }

        public SocketException(System.Exception cause) : base(cause)
        {
        }
    }

    public class UnknownHostException : java.io.IOException
    {
        public UnknownHostException() : base()
        {
        }

        public UnknownHostException(string message) : base(message)
        {
        }

        /// <summary>
        /// Java's UnknownHostException has only the no-argument and message constructors; this one
        /// and the next also take a cause, as do those of MalformedURLException, ConnectException,
        /// BindException and SocketTimeoutException here.
        /// </summary>
        public UnknownHostException(string message, System.Exception cause) : base(message, cause)
        {
        }

        public UnknownHostException(System.Exception cause) : base(cause)
        {
        }
    }

    public class MalformedURLException : java.io.IOException
    {
        public MalformedURLException() : base()
        {
        }

        public MalformedURLException(string message) : base(message)
        {
        }

        public MalformedURLException(string message, System.Exception cause) : base(message, cause)
        {
        }

        public MalformedURLException(System.Exception cause) : base(cause)
        {
        }
    }

    public class ConnectException : SocketException
    {
        public ConnectException() : base()
        {
        }

        public ConnectException(string message) : base(message)
        {
        }

        public ConnectException(string message, System.Exception cause) : base(message, cause)
        {
        }

        public ConnectException(System.Exception cause) : base(cause)
        {
        }
    }

    public class BindException : SocketException
    {
        public BindException() : base()
        {
        }

        public BindException(string message) : base(message)
        {
        }

        public BindException(string message, System.Exception cause) : base(message, cause)
        {
        }

        public BindException(System.Exception cause) : base(cause)
        {
        }
    }

    public class SocketTimeoutException : java.io.InterruptedIOException
    {
        public SocketTimeoutException() : base()
        {
        }

        public SocketTimeoutException(string message) : base(message)
        {
        }

        public SocketTimeoutException(string message, System.Exception cause) : base(message, cause)
        {
        }

        public SocketTimeoutException(System.Exception cause) : base(cause)
        {
        }
    }
}
