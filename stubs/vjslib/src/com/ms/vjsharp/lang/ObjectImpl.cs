// Stand-in for the J# runtime (vjslib): java.lang.Object's methods, called as statics on any .NET object.
namespace com.ms.vjsharp.lang
{
    using System;
    using System.Reflection;
    using System.Threading;

    public sealed class ObjectImpl
    {
        private static readonly MethodInfo memberwiseClone =
            typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

        private ObjectImpl()
        {
        }

        /// <summary>Java's Object.clone: a shallow copy, refused for a class that isn't Cloneable.</summary>
        public static object clone(object obj)
        {
            if (obj == null)
            {
                throw new java.lang.NullPointerException();
            }
            if (obj is Array)
            {
                return ((Array)obj).Clone();
            }
            if (!(obj is java.lang.Cloneable))
            {
                throw new java.lang.CloneNotSupportedException(javaClassName(obj.GetType()));
            }
            return memberwiseClone.Invoke(obj, null);
        }

        /// <summary>Java's Object.toString: the class name, '@' and the hash code in hex.</summary>
        public static string jloToString(object obj)
        {
            if (obj == null)
            {
                throw new java.lang.NullPointerException();
            }
            return javaClassName(obj.GetType()) + "@" + Convert.ToString(obj.GetHashCode(), 16);
        }

        /// <summary>toString as a Java caller sees it: the object's own ToString, "null" for null.</summary>
        public static string toStr(object obj)
        {
            return obj == null ? "null" : obj.ToString();
        }

        public static java.lang.Class getClass(object obj)
        {
            if (obj == null)
            {
                throw new java.lang.NullPointerException();
            }
            return java.lang.Class.FromType(obj.GetType());
        }

        public static bool equals(object obj, object other)
        {
            if (obj == null)
            {
                throw new java.lang.NullPointerException();
            }
            return obj.Equals(other);
        }

        public static int hashCode(object obj)
        {
            if (obj == null)
            {
                throw new java.lang.NullPointerException();
            }
            return obj.GetHashCode();
        }

        public static void wait(object obj)
        {
            checkOwner(obj);
            try
            {
                Monitor.Wait(obj);
            }
            catch (ThreadInterruptedException)
            {
                throw java.lang.Thread.interruptedException();
            }
        }

        public static void wait(object obj, long timeout)
        {
            checkOwner(obj);
            if (timeout < 0)
            {
                throw new java.lang.IllegalArgumentException("timeout value is negative");
            }
            try
            {
                if (timeout == 0)
                {
                    Monitor.Wait(obj);
                }
                else
                {
                    Monitor.Wait(obj, TimeSpan.FromMilliseconds(timeout));
                }
            }
            catch (ThreadInterruptedException)
            {
                throw java.lang.Thread.interruptedException();
            }
        }

        public static void notify(object obj)
        {
            checkOwner(obj);
            Monitor.Pulse(obj);
        }

        public static void notifyAll(object obj)
        {
            checkOwner(obj);
            Monitor.PulseAll(obj);
        }

        private static void checkOwner(object obj)
        {
            if (obj == null)
            {
                throw new java.lang.NullPointerException();
            }
            if (!Monitor.IsEntered(obj))
            {
                throw new java.lang.IllegalMonitorStateException("current thread not owner");
            }
        }

        /// <summary>A .NET type's Java name: '$' before a nested class instead of '+'.</summary>
        internal static string javaClassName(Type type)
        {
            if (type.IsArray)
            {
                return type.FullName;
            }
            return type.FullName.Replace('+', '$');
        }
    }
}
