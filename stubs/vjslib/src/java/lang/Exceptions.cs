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

        public Exception(string message, System.Exception cause) : base(message, cause)
        {
        }

        public Exception(System.Exception cause) : base(cause)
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

        public RuntimeException(string message, System.Exception cause) : base(message, cause)
        {
        }

        public RuntimeException(System.Exception cause) : base(cause)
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

        public Error(string message, System.Exception cause) : base(message, cause)
        {
        }

        public Error(System.Exception cause) : base(cause)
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

        public ArithmeticException(string message, System.Exception cause) : base(message, cause)
        {
        }

        public ArithmeticException(System.Exception cause) : base(cause)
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

        public IndexOutOfBoundsException(string message, System.Exception cause) : base(message, cause)
        {
        }

        public IndexOutOfBoundsException(System.Exception cause) : base(cause)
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

        public ArrayIndexOutOfBoundsException(string message, System.Exception cause) : base(message, cause)
        {
        }

        public ArrayIndexOutOfBoundsException(System.Exception cause) : base(cause)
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

        public StringIndexOutOfBoundsException(string message, System.Exception cause) : base(message, cause)
        {
        }

        public StringIndexOutOfBoundsException(System.Exception cause) : base(cause)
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

        public ArrayStoreException(string message, System.Exception cause) : base(message, cause)
        {
        }

        public ArrayStoreException(System.Exception cause) : base(cause)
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

        public ClassCastException(string message, System.Exception cause) : base(message, cause)
        {
        }

        public ClassCastException(System.Exception cause) : base(cause)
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

        public ClassNotFoundException(string message, System.Exception cause) : base(message, cause)
        {
        }

        public ClassNotFoundException(System.Exception cause) : base(cause)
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

        public CloneNotSupportedException(string message, System.Exception cause) : base(message, cause)
        {
        }

        public CloneNotSupportedException(System.Exception cause) : base(cause)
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

        public IllegalAccessException(string message, System.Exception cause) : base(message, cause)
        {
        }

        public IllegalAccessException(System.Exception cause) : base(cause)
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

        public InstantiationException(string message, System.Exception cause) : base(message, cause)
        {
        }

        public InstantiationException(System.Exception cause) : base(cause)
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

        public InterruptedException(string message, System.Exception cause) : base(message, cause)
        {
        }

        public InterruptedException(System.Exception cause) : base(cause)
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

        public NoSuchFieldException(string message, System.Exception cause) : base(message, cause)
        {
        }

        public NoSuchFieldException(System.Exception cause) : base(cause)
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

        public NoSuchMethodException(string message, System.Exception cause) : base(message, cause)
        {
        }

        public NoSuchMethodException(System.Exception cause) : base(cause)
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

        public IllegalArgumentException(string message, System.Exception cause) : base(message, cause)
        {
        }

        public IllegalArgumentException(System.Exception cause) : base(cause)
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

        public NumberFormatException(string message, System.Exception cause) : base(message, cause)
        {
        }

        public NumberFormatException(System.Exception cause) : base(cause)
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

        public IllegalStateException(string message, System.Exception cause) : base(message, cause)
        {
        }

        public IllegalStateException(System.Exception cause) : base(cause)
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

        public IllegalMonitorStateException(string message, System.Exception cause) : base(message, cause)
        {
        }

        public IllegalMonitorStateException(System.Exception cause) : base(cause)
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

        public NegativeArraySizeException(string message, System.Exception cause) : base(message, cause)
        {
        }

        public NegativeArraySizeException(System.Exception cause) : base(cause)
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

        public NullPointerException(string message, System.Exception cause) : base(message, cause)
        {
        }

        public NullPointerException(System.Exception cause) : base(cause)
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

        public SecurityException(string message, System.Exception cause) : base(message, cause)
        {
        }

        public SecurityException(System.Exception cause) : base(cause)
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

        public UnsupportedOperationException(string message, System.Exception cause) : base(message, cause)
        {
        }

        public UnsupportedOperationException(System.Exception cause) : base(cause)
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

        public LinkageError(string message, System.Exception cause) : base(message, cause)
        {
        }

        public LinkageError(System.Exception cause) : base(cause)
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

        public IncompatibleClassChangeError(string message, System.Exception cause) : base(message, cause)
        {
        }

        public IncompatibleClassChangeError(System.Exception cause) : base(cause)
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

        public IllegalAccessError(string message, System.Exception cause) : base(message, cause)
        {
        }

        public IllegalAccessError(System.Exception cause) : base(cause)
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

        public NoClassDefFoundError(string message, System.Exception cause) : base(message, cause)
        {
        }

        public NoClassDefFoundError(System.Exception cause) : base(cause)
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

        public VirtualMachineError(string message, System.Exception cause) : base(message, cause)
        {
        }

        public VirtualMachineError(System.Exception cause) : base(cause)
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

        public InternalError(string message, System.Exception cause) : base(message, cause)
        {
        }

        public InternalError(System.Exception cause) : base(cause)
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

        public OutOfMemoryError(string message, System.Exception cause) : base(message, cause)
        {
        }

        public OutOfMemoryError(System.Exception cause) : base(cause)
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

        public StackOverflowError(string message, System.Exception cause) : base(message, cause)
        {
        }

        public StackOverflowError(System.Exception cause) : base(cause)
        {
        }
    }
}
