// Stand-in for the J# runtime (vjslib): the exceptions of java.lang, in Java's hierarchy.
namespace java.lang
{
    public class Exception : Throwable
    {
        public Exception() : base()
        {
        }

        public Exception(string message) : base(message)
        {
        }

        public Exception(string message, global::System.Exception cause) : base(message, cause)
        {
        }

        public Exception(global::System.Exception cause) : base(cause)
        {
        }
    }

    public class RuntimeException : Exception
    {
        public RuntimeException() : base()
        {
        }

        public RuntimeException(string message) : base(message)
        {
        }

        public RuntimeException(string message, global::System.Exception cause) : base(message, cause)
        {
        }

        public RuntimeException(global::System.Exception cause) : base(cause)
        {
        }
    }

    public class Error : Throwable
    {
        public Error() : base()
        {
        }

        public Error(string message) : base(message)
        {
        }

        public Error(string message, global::System.Exception cause) : base(message, cause)
        {
        }

        public Error(global::System.Exception cause) : base(cause)
        {
        }
    }

    public class ArithmeticException : RuntimeException
    {
        public ArithmeticException() : base()
        {
        }

        public ArithmeticException(string message) : base(message)
        {
        }

        public ArithmeticException(string message, global::System.Exception cause) : base(message, cause)
        {
        }

        public ArithmeticException(global::System.Exception cause) : base(cause)
        {
        }
    }

    public class IndexOutOfBoundsException : RuntimeException
    {
        public IndexOutOfBoundsException() : base()
        {
        }

        public IndexOutOfBoundsException(string message) : base(message)
        {
        }

        public IndexOutOfBoundsException(string message, global::System.Exception cause) : base(message, cause)
        {
        }

        public IndexOutOfBoundsException(global::System.Exception cause) : base(cause)
        {
        }
    }

    public class ArrayIndexOutOfBoundsException : IndexOutOfBoundsException
    {
        public ArrayIndexOutOfBoundsException() : base()
        {
        }

        public ArrayIndexOutOfBoundsException(string message) : base(message)
        {
        }

        public ArrayIndexOutOfBoundsException(string message, global::System.Exception cause) : base(message, cause)
        {
        }

        public ArrayIndexOutOfBoundsException(global::System.Exception cause) : base(cause)
        {
        }
    }

    public class StringIndexOutOfBoundsException : IndexOutOfBoundsException
    {
        public StringIndexOutOfBoundsException() : base()
        {
        }

        public StringIndexOutOfBoundsException(string message) : base(message)
        {
        }

        public StringIndexOutOfBoundsException(string message, global::System.Exception cause) : base(message, cause)
        {
        }

        public StringIndexOutOfBoundsException(global::System.Exception cause) : base(cause)
        {
        }
    }

    public class ArrayStoreException : RuntimeException
    {
        public ArrayStoreException() : base()
        {
        }

        public ArrayStoreException(string message) : base(message)
        {
        }

        public ArrayStoreException(string message, global::System.Exception cause) : base(message, cause)
        {
        }

        public ArrayStoreException(global::System.Exception cause) : base(cause)
        {
        }
    }

    public class ClassCastException : RuntimeException
    {
        public ClassCastException() : base()
        {
        }

        public ClassCastException(string message) : base(message)
        {
        }

        public ClassCastException(string message, global::System.Exception cause) : base(message, cause)
        {
        }

        public ClassCastException(global::System.Exception cause) : base(cause)
        {
        }
    }

    public class ClassNotFoundException : Exception
    {
        public ClassNotFoundException() : base()
        {
        }

        public ClassNotFoundException(string message) : base(message)
        {
        }

        public ClassNotFoundException(string message, global::System.Exception cause) : base(message, cause)
        {
        }

        public ClassNotFoundException(global::System.Exception cause) : base(cause)
        {
        }
    }

    public class CloneNotSupportedException : Exception
    {
        public CloneNotSupportedException() : base()
        {
        }

        public CloneNotSupportedException(string message) : base(message)
        {
        }

        public CloneNotSupportedException(string message, global::System.Exception cause) : base(message, cause)
        {
        }

        public CloneNotSupportedException(global::System.Exception cause) : base(cause)
        {
        }
    }

    public class IllegalAccessException : Exception
    {
        public IllegalAccessException() : base()
        {
        }

        public IllegalAccessException(string message) : base(message)
        {
        }

        public IllegalAccessException(string message, global::System.Exception cause) : base(message, cause)
        {
        }

        public IllegalAccessException(global::System.Exception cause) : base(cause)
        {
        }
    }

    public class InstantiationException : Exception
    {
        public InstantiationException() : base()
        {
        }

        public InstantiationException(string message) : base(message)
        {
        }

        public InstantiationException(string message, global::System.Exception cause) : base(message, cause)
        {
        }

        public InstantiationException(global::System.Exception cause) : base(cause)
        {
        }
    }

    public class InterruptedException : Exception
    {
        public InterruptedException() : base()
        {
        }

        public InterruptedException(string message) : base(message)
        {
        }

        public InterruptedException(string message, global::System.Exception cause) : base(message, cause)
        {
        }

        public InterruptedException(global::System.Exception cause) : base(cause)
        {
        }
    }

    public class NoSuchFieldException : Exception
    {
        public NoSuchFieldException() : base()
        {
        }

        public NoSuchFieldException(string message) : base(message)
        {
        }

        public NoSuchFieldException(string message, global::System.Exception cause) : base(message, cause)
        {
        }

        public NoSuchFieldException(global::System.Exception cause) : base(cause)
        {
        }
    }

    public class NoSuchMethodException : Exception
    {
        public NoSuchMethodException() : base()
        {
        }

        public NoSuchMethodException(string message) : base(message)
        {
        }

        public NoSuchMethodException(string message, global::System.Exception cause) : base(message, cause)
        {
        }

        public NoSuchMethodException(global::System.Exception cause) : base(cause)
        {
        }
    }

    public class IllegalArgumentException : RuntimeException
    {
        public IllegalArgumentException() : base()
        {
        }

        public IllegalArgumentException(string message) : base(message)
        {
        }

        public IllegalArgumentException(string message, global::System.Exception cause) : base(message, cause)
        {
        }

        public IllegalArgumentException(global::System.Exception cause) : base(cause)
        {
        }
    }

    public class NumberFormatException : IllegalArgumentException
    {
        public NumberFormatException() : base()
        {
        }

        public NumberFormatException(string message) : base(message)
        {
        }

        public NumberFormatException(string message, global::System.Exception cause) : base(message, cause)
        {
        }

        public NumberFormatException(global::System.Exception cause) : base(cause)
        {
        }
    }

    public class IllegalThreadStateException : IllegalArgumentException
    {
        public IllegalThreadStateException() : base()
        {
        }

        public IllegalThreadStateException(string message) : base(message)
        {
        }
    }

    public class IllegalStateException : RuntimeException
    {
        public IllegalStateException() : base()
        {
        }

        public IllegalStateException(string message) : base(message)
        {
        }

        public IllegalStateException(string message, global::System.Exception cause) : base(message, cause)
        {
        }

        public IllegalStateException(global::System.Exception cause) : base(cause)
        {
        }
    }

    public class IllegalMonitorStateException : RuntimeException
    {
        public IllegalMonitorStateException() : base()
        {
        }

        public IllegalMonitorStateException(string message) : base(message)
        {
        }

        public IllegalMonitorStateException(string message, global::System.Exception cause) : base(message, cause)
        {
        }

        public IllegalMonitorStateException(global::System.Exception cause) : base(cause)
        {
        }
    }

    public class NegativeArraySizeException : RuntimeException
    {
        public NegativeArraySizeException() : base()
        {
        }

        public NegativeArraySizeException(string message) : base(message)
        {
        }

        public NegativeArraySizeException(string message, global::System.Exception cause) : base(message, cause)
        {
        }

        public NegativeArraySizeException(global::System.Exception cause) : base(cause)
        {
        }
    }

    public class NullPointerException : RuntimeException
    {
        public NullPointerException() : base()
        {
        }

        public NullPointerException(string message) : base(message)
        {
        }

        public NullPointerException(string message, global::System.Exception cause) : base(message, cause)
        {
        }

        public NullPointerException(global::System.Exception cause) : base(cause)
        {
        }
    }

    public class SecurityException : RuntimeException
    {
        public SecurityException() : base()
        {
        }

        public SecurityException(string message) : base(message)
        {
        }

        public SecurityException(string message, global::System.Exception cause) : base(message, cause)
        {
        }

        public SecurityException(global::System.Exception cause) : base(cause)
        {
        }
    }

    public class UnsupportedOperationException : RuntimeException
    {
        public UnsupportedOperationException() : base()
        {
        }

        public UnsupportedOperationException(string message) : base(message)
        {
        }

        public UnsupportedOperationException(string message, global::System.Exception cause) : base(message, cause)
        {
        }

        public UnsupportedOperationException(global::System.Exception cause) : base(cause)
        {
        }
    }

    public class LinkageError : Error
    {
        public LinkageError() : base()
        {
        }

        public LinkageError(string message) : base(message)
        {
        }

        public LinkageError(string message, global::System.Exception cause) : base(message, cause)
        {
        }

        public LinkageError(global::System.Exception cause) : base(cause)
        {
        }
    }

    public class IncompatibleClassChangeError : LinkageError
    {
        public IncompatibleClassChangeError() : base()
        {
        }

        public IncompatibleClassChangeError(string message) : base(message)
        {
        }

        public IncompatibleClassChangeError(string message, global::System.Exception cause) : base(message, cause)
        {
        }

        public IncompatibleClassChangeError(global::System.Exception cause) : base(cause)
        {
        }
    }

    public class IllegalAccessError : IncompatibleClassChangeError
    {
        public IllegalAccessError() : base()
        {
        }

        public IllegalAccessError(string message) : base(message)
        {
        }

        public IllegalAccessError(string message, global::System.Exception cause) : base(message, cause)
        {
        }

        public IllegalAccessError(global::System.Exception cause) : base(cause)
        {
        }
    }

    public class UnsatisfiedLinkError : LinkageError
    {
        public UnsatisfiedLinkError() : base()
        {
        }

        public UnsatisfiedLinkError(string message) : base(message)
        {
        }
    }

    public class NoClassDefFoundError : LinkageError
    {
        public NoClassDefFoundError() : base()
        {
        }

        public NoClassDefFoundError(string message) : base(message)
        {
        }

        public NoClassDefFoundError(string message, global::System.Exception cause) : base(message, cause)
        {
        }

        public NoClassDefFoundError(global::System.Exception cause) : base(cause)
        {
        }
    }

    public class VirtualMachineError : Error
    {
        public VirtualMachineError() : base()
        {
        }

        public VirtualMachineError(string message) : base(message)
        {
        }

        public VirtualMachineError(string message, global::System.Exception cause) : base(message, cause)
        {
        }

        public VirtualMachineError(global::System.Exception cause) : base(cause)
        {
        }
    }

    public class InternalError : VirtualMachineError
    {
        public InternalError() : base()
        {
        }

        public InternalError(string message) : base(message)
        {
        }

        public InternalError(string message, global::System.Exception cause) : base(message, cause)
        {
        }

        public InternalError(global::System.Exception cause) : base(cause)
        {
        }
    }

    public class OutOfMemoryError : VirtualMachineError
    {
        public OutOfMemoryError() : base()
        {
        }

        public OutOfMemoryError(string message) : base(message)
        {
        }

        public OutOfMemoryError(string message, global::System.Exception cause) : base(message, cause)
        {
        }

        public OutOfMemoryError(global::System.Exception cause) : base(cause)
        {
        }
    }

    public class StackOverflowError : VirtualMachineError
    {
        public StackOverflowError() : base()
        {
        }

        public StackOverflowError(string message) : base(message)
        {
        }

        public StackOverflowError(string message, global::System.Exception cause) : base(message, cause)
        {
        }

        public StackOverflowError(global::System.Exception cause) : base(cause)
        {
        }
    }
}
