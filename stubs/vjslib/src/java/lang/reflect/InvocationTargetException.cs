// Stand-in for the J# runtime (vjslib): java.lang.reflect.InvocationTargetException, which carries what an invoked
// method threw.
namespace java.lang.reflect
{
    public class InvocationTargetException : java.lang.Exception
    {
        private readonly java.lang.Throwable target;

        /// <summary>
        /// Public here, while Java declares this constructor protected.
        /// </summary>
        public InvocationTargetException() : base((string)null, (global::System.Exception)null)
        {
        }

        public InvocationTargetException(global::System.Exception target) : base((string)null, target)
        {
            this.target = getCause();
        }

        public InvocationTargetException(global::System.Exception target, string message) : base(message, target)
        {
            this.target = getCause();
        }

        public virtual java.lang.Throwable getTargetException()
        {
            return target;
        }
    }
}
