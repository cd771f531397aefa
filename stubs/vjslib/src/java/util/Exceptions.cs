// Stand-in for the J# runtime (vjslib): the exceptions of java.util, in Java's hierarchy.
namespace java.util
{
    public class ConcurrentModificationException : java.lang.RuntimeException
    {
        public ConcurrentModificationException() : base()
        {
        }

        public ConcurrentModificationException(string message) : base(message)
        {
        }

        public ConcurrentModificationException(string message, System.Exception cause) : base(message, cause)
        {
        }

        public ConcurrentModificationException(System.Exception cause) : base(cause)
        {
        }
    }

    public class NoSuchElementException : java.lang.RuntimeException
    {
        public NoSuchElementException() : base()
        {
        }

        public NoSuchElementException(string message) : base(message)
        {
        }

        public NoSuchElementException(string message, System.Exception cause) : base(message, cause)
        {
        }

        public NoSuchElementException(System.Exception cause) : base(cause)
        {
        }
    }

    /// <summary>
    /// Java's EmptyStackException has only the no-argument constructor; the message and cause
    /// constructors here exist in this stub alone.
    /// </summary>
    public class EmptyStackException : java.lang.RuntimeException
    {
        public EmptyStackException() : base()
        {
        }

        public EmptyStackException(string message) : base(message)
        {
        }

        public EmptyStackException(string message, System.Exception cause) : base(message, cause)
        {
        }

        public EmptyStackException(System.Exception cause) : base(cause)
        {
        }
    }
}
