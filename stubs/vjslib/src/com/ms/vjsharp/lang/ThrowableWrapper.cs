// Stand-in for the J# runtime (vjslib): turns any .NET exception into a java.lang.Throwable, mapping the CLR's own
// exceptions onto their Java counterparts as J# does.
namespace com.ms.vjsharp.lang
{
    using System;

    public class ThrowableWrapper : java.lang.Throwable
    {
        private readonly System.Exception wrapped;

        private ThrowableWrapper(System.Exception wrapped) : base(wrapped.Message)
        {
            this.wrapped = wrapped;
        }

        public virtual System.Exception getWrappedException()
        {
            return wrapped;
        }

        public override string ToString()
        {
            return wrapped.ToString();
        }

        public static java.lang.Throwable wrapThrowable(System.Exception e)
        {
            if (e == null)
            {
                return null;
            }
            java.lang.Throwable t = e as java.lang.Throwable;
            if (t != null)
            {
                return t;
            }
            if (e is System.Reflection.TargetInvocationException && e.InnerException != null)
            {
                return new java.lang.reflect.InvocationTargetException(e.InnerException);
            }
            if (e is NullReferenceException)
            {
                return new java.lang.NullPointerException(e.Message, e);
            }
            if (e is IndexOutOfRangeException)
            {
                return new java.lang.ArrayIndexOutOfBoundsException(e.Message, e);
            }
            if (e is ArgumentOutOfRangeException)
            {
                return new java.lang.IndexOutOfBoundsException(e.Message, e);
            }
            if (e is InvalidCastException)
            {
                return new java.lang.ClassCastException(e.Message, e);
            }
            if (e is System.ArithmeticException)
            {
                return new java.lang.ArithmeticException(e.Message, e);
            }
            if (e is OutOfMemoryException)
            {
                return new java.lang.OutOfMemoryError(e.Message, e);
            }
            if (e is System.Threading.ThreadInterruptedException)
            {
                return new java.lang.InterruptedException(e.Message, e);
            }
            if (e is System.IO.FileNotFoundException || e is System.IO.DirectoryNotFoundException)
            {
                return new java.io.FileNotFoundException(e.Message, e);
            }
            if (e is System.IO.EndOfStreamException)
            {
                return new java.io.EOFException(e.Message, e);
            }
            if (e is System.IO.IOException)
            {
                return new java.io.IOException(e.Message, e);
            }
            return new ThrowableWrapper(e);
        }
    }
}
