// Stand-in for the J# runtime (vjslib): java.util.MissingResourceException, naming the bundle and key not found.
namespace java.util
{
    public class MissingResourceException : java.lang.RuntimeException
    {
        private readonly string className;
        private readonly string key;

        public MissingResourceException(string message, string className, string key) : base(message)
        {
            this.className = className;
            this.key = key;
        }

        public virtual string getClassName()
        {
            return className;
        }

        public virtual string getKey()
        {
            return key;
        }
    }
}
