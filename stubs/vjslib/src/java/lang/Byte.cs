// Stand-in for the J# runtime (vjslib): java.lang.Byte, the box of a (signed) byte. Its TYPE is the class of the .NET
// byte, the form in which the callers box a primitive byte.
namespace java.lang
{
    [global::System.Serializable]
    public sealed class Byte : Number, Comparable
    {
        public const sbyte MIN_VALUE = sbyte.MinValue;
        public const sbyte MAX_VALUE = sbyte.MaxValue;
        public static readonly Class TYPE = Class.FromType(typeof(byte));

        private readonly sbyte value;

        public Byte(sbyte value)
        {
            this.value = value;
        }

        public Byte(string s)
        {
            value = parseByte(s, 10);
        }

        public static sbyte parseByte(string s)
        {
            return parseByte(s, 10);
        }

        public static sbyte parseByte(string s, int radix)
        {
            return (sbyte)Long.parse(s, radix, sbyte.MinValue, sbyte.MaxValue);
        }

        public static Byte valueOf(string s)
        {
            return new Byte(parseByte(s, 10));
        }

        public static Byte valueOf(sbyte b)
        {
            return new Byte(b);
        }

        public static string toString(sbyte b)
        {
            return Integer.toString(b);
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

        public override sbyte byteValue()
        {
            return value;
        }

        public int compareTo(Byte other)
        {
            return value - other.value;
        }

        public int compareTo(object o)
        {
            return compareTo((Byte)o);
        }

        public override bool Equals(object obj)
        {
            Byte other = obj as Byte;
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
