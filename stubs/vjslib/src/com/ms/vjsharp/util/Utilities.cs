// Stand-in for the J# runtime (vjslib): com.ms.vjsharp.util.Utilities, the helpers that J# compiled code calls for
// Java's narrowing conversions, compareTo on any object, and the end of main.
namespace com.ms.vjsharp.util
{
    using System;

    public sealed class Utilities
    {
        private Utilities()
        {
        }

        /// <summary>Java's (int) of a double: NaN gives 0, values beyond the int range give MIN/MAX_VALUE.</summary>
        public static int doubleToInt(double d)
        {
            if (double.IsNaN(d))
            {
                return 0;
            }
            if (d >= int.MaxValue)
            {
                return int.MaxValue;
            }
            if (d <= int.MinValue)
            {
                return int.MinValue;
            }
            return (int)d;
        }

        public static int floatToInt(float f)
        {
            return doubleToInt(f);
        }

        /// <summary>Java's (long) of a double: NaN gives 0, values beyond the long range give MIN/MAX_VALUE.</summary>
        public static long doubleToLong(double d)
        {
            if (double.IsNaN(d))
            {
                return 0;
            }
            if (d >= long.MaxValue)
            {
                return long.MaxValue;
            }
            if (d <= long.MinValue)
            {
                return long.MinValue;
            }
            return (long)d;
        }

        public static long floatToLong(float f)
        {
            return doubleToLong(f);
        }

        /// <summary>Comparable.compareTo on any object: a Java Comparable, a string (Java's order of char values) or a
        /// .NET IComparable.</summary>
        public static int callCompareTo(object obj, object other)
        {
            if (obj == null)
            {
                throw new java.lang.NullPointerException();
            }
            java.lang.Comparable comparable = obj as java.lang.Comparable;
            if (comparable != null)
            {
                return comparable.compareTo(other);
            }
            string s = obj as string;
            if (s != null)
            {
                return com.ms.vjsharp.lang.StringImpl.compareTo(s, (string)other);
            }
            IComparable c = obj as IComparable;
            if (c != null)
            {
                return c.CompareTo(other);
            }
            throw new java.lang.ClassCastException(obj.GetType().FullName);
        }

        /// <summary>As a Java program ends when main returns: waits until the threads that aren't daemons are done.
        /// </summary>
        public static void cleanupAfterMainReturns()
        {
            java.lang.Thread.joinUserThreads();
        }
    }
}
