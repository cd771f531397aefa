// Stand-in for the J# runtime (vjslib): the exceptions of java.util.prefs, in Java's hierarchy.
namespace java.util.prefs
{
    public class BackingStoreException : java.lang.Exception
    {
        public BackingStoreException() : base()
        {
        }

        public BackingStoreException(string message) : base(message)
        {
        }

        public BackingStoreException(string message, System.Exception cause) : base(message, cause)
        {
        }

        public BackingStoreException(System.Exception cause) : base(cause)
        {
        }
    }
}
