// Stand-in for the J# runtime (vjslib): internal helpers of java.util for Java's equals/hashCode/toString/compareTo
// contracts on .NET objects (Java's equals is .NET's Equals, hashCode is GetHashCode, toString is ToString).
namespace java.util
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.CompilerServices;

    internal static class JavaObjects
    {
        internal static bool eq(object a, object b)
        {
            return a == null ? b == null : a.Equals(b);
        }

        internal static int hash(object o)
        {
            // This uses .NET's GetHashCode, so results differ from Java's hashCode. For example, a
            // string's hash is not Java's s[0]*31^(n-1)+…+s[n-1], and on .NET Core it varies from
            // run to run. That also carries into the list, set and map hash codes built on it
            // below.
            return o == null ? 0 : o.GetHashCode();
        }

        /// <summary>String.valueOf(Object): "null" for null, Java's spelling of booleans.</summary>
        internal static string str(object o)
        {
            if (o == null)
            {
                return "null";
            }
            if (o is bool)
            {
                return (bool)o ? "true" : "false";
            }
            // Other values fall through to .NET's ToString, so a double 1.0 gives "1" where Java's
            // String.valueOf gives "1.0".
            return o.ToString();
        }

        /// <summary>Natural ordering: Comparable.compareTo, String's code-unit order, or IComparable.</summary>
        internal static int compare(object a, object b)
        {
            if (a == null || b == null)
            {
                throw new java.lang.NullPointerException();
            }
            java.lang.Comparable c = a as java.lang.Comparable;
            if (c != null)
            {
                return c.compareTo(b);
            }
            string s = a as string;
            if (s != null)
            {
                string t = b as string;
                if (t == null)
                {
                    throw new java.lang.ClassCastException(b.GetType().FullName);
                }
                return string.CompareOrdinal(s, t);
            }
            IComparable ic = a as IComparable;
            if (ic != null)
            {
                try
                {
                    return ic.CompareTo(b);
                }
                catch (ArgumentException e)
                {
                    throw new java.lang.ClassCastException(e.Message);
                }
            }
            throw new java.lang.ClassCastException(a.GetType().FullName);
        }

        internal static int compare(Comparator comparator, object a, object b)
        {
            return comparator == null ? compare(a, b) : comparator.compare(a, b);
        }

        /// <summary>The array toArray(Object[]) returns: the given one when it is big enough, else a new one of its type.</summary>
        internal static object[] arrayFor(object[] a, int size)
        {
            if (a == null)
            {
                throw new java.lang.NullPointerException();
            }
            if (a.Length >= size)
            {
                if (a.Length > size)
                {
                    a[size] = null;
                }
                return a;
            }
            return (object[])Array.CreateInstance(a.GetType().GetElementType(), size);
        }

        internal static void checkIndex(int index, int size)
        {
            if (index < 0 || index >= size)
            {
                throw new java.lang.IndexOutOfBoundsException("Index: " + index + ", Size: " + size);
            }
        }

        internal static void checkPosition(int index, int size)
        {
            if (index < 0 || index > size)
            {
                throw new java.lang.IndexOutOfBoundsException("Index: " + index + ", Size: " + size);
            }
        }
    }

    /// <summary>Java's equals/hashCode as a .NET key comparer (for Dictionary-backed maps).</summary>
    internal sealed class JavaEquality : IEqualityComparer<object>
    {
        internal static readonly JavaEquality Instance = new JavaEquality();

        /// <summary>a is the stored key, b the one looked for: Java calls the latter's equals.</summary>
        public new bool Equals(object a, object b)
        {
            if (ReferenceEquals(a, b))
            {
                return true;
            }
            if (a == null || b == null || a.GetType() == typeof(object) || b.GetType() == typeof(object))
            {
                return false;
            }
            return b.Equals(a);
        }

        public int GetHashCode(object o)
        {
            return JavaObjects.hash(o);
        }
    }

    /// <summary>Reference identity as a .NET key comparer (IdentityHashMap).</summary>
    internal sealed class IdentityEquality : IEqualityComparer<object>
    {
        internal static readonly IdentityEquality Instance = new IdentityEquality();

        public new bool Equals(object a, object b)
        {
            return ReferenceEquals(a, b);
        }

        public int GetHashCode(object o)
        {
            return RuntimeHelpers.GetHashCode(o);
        }
    }

    /// <summary>A Comparator (or the natural ordering) as a .NET comparer.</summary>
    internal sealed class JavaComparer : IComparer<object>, System.Collections.IComparer
    {
        private readonly Comparator comparator;

        internal JavaComparer(Comparator comparator)
        {
            this.comparator = comparator;
        }

        public int Compare(object a, object b)
        {
            return JavaObjects.compare(comparator, a, b);
        }
    }
}

namespace java.util
{
    using System.Text;

    /// <summary>Java's toString, equals and hashCode of collections and maps, shared by all of them.</summary>
    internal static class JavaCollections
    {
        internal static string toString(Collection c, object self)
        {
            Iterator it = c.iterator();
            StringBuilder sb = new StringBuilder("[");
            bool first = true;
            while (it.hasNext())
            {
                object e = it.next();
                if (!first)
                {
                    sb.Append(", ");
                }
                first = false;
                sb.Append(ReferenceEquals(e, self) ? "(this Collection)" : JavaObjects.str(e));
            }
            return sb.Append(']').ToString();
        }

        internal static string toString(Map m)
        {
            Iterator it = m.entrySet().iterator();
            StringBuilder sb = new StringBuilder("{");
            bool first = true;
            while (it.hasNext())
            {
                Map.Entry e = (Map.Entry)it.next();
                if (!first)
                {
                    sb.Append(", ");
                }
                first = false;
                object key = e.getKey();
                object value = e.getValue();
                sb.Append(ReferenceEquals(key, m) ? "(this Map)" : JavaObjects.str(key));
                sb.Append('=');
                sb.Append(ReferenceEquals(value, m) ? "(this Map)" : JavaObjects.str(value));
            }
            return sb.Append('}').ToString();
        }

        internal static bool listEquals(List list, object o)
        {
            if (ReferenceEquals(o, list))
            {
                return true;
            }
            List other = o as List;
            if (other == null)
            {
                return false;
            }
            Iterator a = list.iterator();
            Iterator b = other.iterator();
            while (a.hasNext() && b.hasNext())
            {
                if (!JavaObjects.eq(a.next(), b.next()))
                {
                    return false;
                }
            }
            return !(a.hasNext() || b.hasNext());
        }

        internal static int listHashCode(List list)
        {
            int hash = 1;
            Iterator it = list.iterator();
            while (it.hasNext())
            {
                hash = unchecked(31 * hash + JavaObjects.hash(it.next()));
            }
            return hash;
        }

        internal static bool setEquals(Set set, object o)
        {
            if (ReferenceEquals(o, set))
            {
                return true;
            }
            Set other = o as Set;
            if (other == null || other.size() != set.size())
            {
                return false;
            }
            try
            {
                return set.containsAll(other);
            }
            catch (java.lang.ClassCastException)
            {
                return false;
            }
            catch (java.lang.NullPointerException)
            {
                return false;
            }
        }

        internal static int setHashCode(Set set)
        {
            int hash = 0;
            Iterator it = set.iterator();
            while (it.hasNext())
            {
                hash = unchecked(hash + JavaObjects.hash(it.next()));
            }
            return hash;
        }

        internal static bool mapEquals(Map map, object o)
        {
            if (ReferenceEquals(o, map))
            {
                return true;
            }
            Map other = o as Map;
            if (other == null || other.size() != map.size())
            {
                return false;
            }
            try
            {
                Iterator it = map.entrySet().iterator();
                while (it.hasNext())
                {
                    Map.Entry e = (Map.Entry)it.next();
                    object key = e.getKey();
                    object value = e.getValue();
                    if (value == null)
                    {
                        if (!(other.get(key) == null && other.containsKey(key)))
                        {
                            return false;
                        }
                    }
                    else if (!value.Equals(other.get(key)))
                    {
                        return false;
                    }
                }
            }
            catch (java.lang.ClassCastException)
            {
                return false;
            }
            catch (java.lang.NullPointerException)
            {
                return false;
            }
            return true;
        }

        internal static int mapHashCode(Map map)
        {
            int hash = 0;
            Iterator it = map.entrySet().iterator();
            while (it.hasNext())
            {
                hash = unchecked(hash + JavaObjects.hash(it.next()));
            }
            return hash;
        }

        internal static bool entryEquals(Map.Entry e, object o)
        {
            Map.Entry other = o as Map.Entry;
            return other != null && JavaObjects.eq(e.getKey(), other.getKey()) && JavaObjects.eq(e.getValue(), other.getValue());
        }

        internal static int entryHashCode(Map.Entry e)
        {
            return JavaObjects.hash(e.getKey()) ^ JavaObjects.hash(e.getValue());
        }

        internal static string entryToString(Map.Entry e)
        {
            return JavaObjects.str(e.getKey()) + "=" + JavaObjects.str(e.getValue());
        }
    }
}
