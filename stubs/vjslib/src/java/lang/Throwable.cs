// Stand-in for the J# runtime (vjslib): java.lang.Throwable, the root of Java's exception hierarchy. It is a .NET
// exception, so a C# catch can tell Java's exceptions apart by class.
namespace java.lang
{
    using global::System;

    public class Throwable : global::System.Exception
    {
        private readonly string detailMessage;
        private Throwable cause;
        private bool causeSet;

        public Throwable() : base()
        {
        }

        public Throwable(string message) : base(message)
        {
            detailMessage = message;
        }

        public Throwable(string message, global::System.Exception cause) : base(message, cause)
        {
            detailMessage = message;
            this.cause = javaCause(cause);
            causeSet = true;
        }

        public Throwable(global::System.Exception cause) : base(cause == null ? null : cause.ToString(), cause)
        {
            this.cause = javaCause(cause);
            detailMessage = cause == null ? null : this.cause != null ? this.cause.ToString() : cause.ToString();
            causeSet = true;
        }

        /// <summary>The .NET exception being turned into its Java counterpart on this thread.</summary>
        [global::System.ThreadStatic]
        private static global::System.Exception wrapping;

        /// <summary>
        /// The cause as a Java throwable. The Java counterpart made of a .NET exception (which holds that exception as
        /// its cause) gets no Java cause of its own, so the wrapping ends.
        /// </summary>
        private static Throwable javaCause(global::System.Exception cause)
        {
            if (cause == null || cause == wrapping)
            {
                return null;
            }
            global::System.Exception outer = wrapping;
            wrapping = cause;
            try
            {
                return com.ms.vjsharp.lang.ThrowableWrapper.wrapThrowable(cause);
            }
            finally
            {
                wrapping = outer;
            }
        }

        /// <summary>The detail message, or null when none was given (unlike Exception.Message).</summary>
        public virtual string getMessage()
        {
            return detailMessage;
        }

        public virtual string getLocalizedMessage()
        {
            return getMessage();
        }

        public virtual Throwable getCause()
        {
            return cause;
        }

        public virtual Throwable initCause(Throwable cause)
        {
            if (causeSet)
            {
                throw new IllegalStateException("Can't overwrite cause");
            }
            if (cause == this)
            {
                throw new IllegalArgumentException("Self-causation not permitted");
            }
            this.cause = cause;
            causeSet = true;
            return this;
        }

        public virtual Throwable fillInStackTrace()
        {
            return this;
        }

        public override string Message
        {
            get { return detailMessage ?? ToString(); }
        }

        /// <summary>Java's form: the class name, then ": " and the message when there is one.</summary>
        public override string ToString()
        {
            string name = com.ms.vjsharp.lang.ObjectImpl.javaClassName(GetType());
            string message = getLocalizedMessage();
            return message != null ? name + ": " + message : name;
        }

        /// <summary>Object.clone as J# classes declare it: the parts' exceptions override it.</summary>
        public new virtual object MemberwiseClone()
        {
            return base.MemberwiseClone();
        }

        public virtual void printStackTrace()
        {
            global::System.Console.Error.WriteLine(ToString());
            if (StackTrace != null)
            {
                global::System.Console.Error.WriteLine(StackTrace);
            }
        }

        public virtual void printStackTrace(java.io.PrintStream s)
        {
            s.println(StackTrace != null ? ToString() + global::System.Environment.NewLine + StackTrace : ToString());
        }

        public virtual void printStackTrace(java.io.PrintWriter s)
        {
            s.println(StackTrace != null ? ToString() + global::System.Environment.NewLine + StackTrace : ToString());
        }
    }
}
