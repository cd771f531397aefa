// Stand-in for the J# runtime: one of the helper classes that the J# compiler put into com.ms.vjsharp.lang of the
// assemblies it built (Java's cast to String and instanceof String on any object).
namespace com.ms.vjsharp.lang
{
    public sealed class StringCasts
    {
        private StringCasts()
        {
        }

        /// <summary>Java's (String) cast: null stays null; anything that isn't a string is a ClassCastException.
        /// </summary>
        public static string genCastToString(object obj)
        {
            if (obj == null || obj is string)
            {
                return (string)obj;
            }
            throw new java.lang.ClassCastException(obj.GetType().FullName);
        }

        public static bool isInstanceOfString(object obj)
        {
            return obj is string;
        }
    }
}
