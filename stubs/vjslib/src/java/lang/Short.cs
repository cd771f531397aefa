// Stand-in for the J# runtime (vjslib): java.lang.Short, the box of a short.
namespace java.lang
{
    [global::System.Serializable]
    public sealed class Short : Number, Comparable
    {
        public const short MIN_VALUE = short.MinValue;
        public const short MAX_VALUE = short.MaxValue;
        public static readonly Class TYPE = Class.FromType(typeof(short));

        private readonly short value;

        public Short(short value)
        {
            this.value = value;
        }

        public Short(string s)
        {
            value = parseShort(s, 10);
        }

        public static short parseShort(string s)
        {
            return parseShort(s, 10);
        }

        public static short parseShort(string s, int radix)
        {
            return (short)Long.parse(s, radix, short.MinValue, short.MaxValue);
        }

        public static Short valueOf(string s)
        {
            return new Short(parseShort(s, 10));
        }

        public static Short valueOf(short s)
        {
            return new Short(s);
        }

        public static string toString(short s)
        {
            return Integer.toString(s);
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

        public override short shortValue()
        {
            return value;
        }

        public int compareTo(Short other)
        {
            return value - other.value;
        }

        public int compareTo(object o)
        {
            return compareTo((Short)o);
        }

        public override bool Equals(object obj)
        {
            Short other = obj as Short;
            return other != null && other.value == value;
        }

        public override int GetHashCode()
        {
            return value;
        }

        public override string ToString()
        {
            return Integer.toString(value);
        }
    }
}
