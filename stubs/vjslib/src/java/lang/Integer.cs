// Stand-in for the J# runtime (vjslib): java.lang.Integer, the box of an int, with Java's parsing (NumberFormatException)
// and formatting.
namespace java.lang
{
    using global::System;

    [global::System.Serializable]
    public sealed class Integer : Number, Comparable
    {
        public const int MIN_VALUE = int.MinValue;
        public const int MAX_VALUE = int.MaxValue;
        public static readonly Class TYPE = Class.FromType(typeof(int));

        private readonly int value;

        public Integer(int value)
        {
            this.value = value;
        }

        public Integer(string s)
        {
            value = parseInt(s, 10);
        }

        public static int parseInt(string s)
        {
            return parseInt(s, 10);
        }

        public static int parseInt(string s, int radix)
        {
            long v = Long.parse(s, radix, int.MinValue, int.MaxValue);
            return (int)v;
        }

        public static Integer valueOf(string s)
        {
            return new Integer(parseInt(s, 10));
        }

        public static Integer valueOf(string s, int radix)
        {
            return new Integer(parseInt(s, radix));
        }

        public static Integer valueOf(int i)
        {
            return new Integer(i);
        }

        /// <summary>Java's decode: an optional '-', then "0x", "0X" or "#" for hex, a leading "0" for octal.</summary>
        public static Integer decode(string nm)
        {
            long v = Long.decodeValue(nm);
            if (v < int.MinValue || v > int.MaxValue)
            {
                throw new NumberFormatException("For input string: \"" + nm + "\"");
            }
            return new Integer((int)v);
        }

        public static string toString(int i)
        {
            return i.ToString(global::System.Globalization.CultureInfo.InvariantCulture);
        }

        public static string toString(int i, int radix)
        {
            return Long.toString(i, radix);
        }

        public static string toHexString(int i)
        {
            return Long.unsignedString((uint)i, 4);
        }

        public static string toOctalString(int i)
        {
            return Long.unsignedString((uint)i, 3);
        }

        public static string toBinaryString(int i)
        {
            return Long.unsignedString((uint)i, 1);
        }

        public override int intValue()
        {
            return value;
        }

        public override long longValue()
        {
            return value;
        }

        public override float floatValue()
        {
            return value;
        }

        public override double doubleValue()
        {
            return value;
        }

        public int compareTo(Integer other)
        {
            return value < other.value ? -1 : (value == other.value ? 0 : 1);
        }

        public int compareTo(object o)
        {
            return compareTo((Integer)o);
        }

        public override bool Equals(object obj)
        {
            Integer other = obj as Integer;
            return other != null && other.value == value;
        }

        public override int GetHashCode()
        {
            return value;
        }

        public override string ToString()
        {
            return toString(value);
        }
    }
}
