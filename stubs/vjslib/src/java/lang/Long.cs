// Stand-in for the J# runtime (vjslib): java.lang.Long, the box of a long, with Java's parsing (NumberFormatException)
// and formatting. Also holds the integer parsing that Integer, Short and Byte share.
namespace java.lang
{
    using global::System;

    [global::System.Serializable]
    public sealed class Long : Number, Comparable
    {
        public const long MIN_VALUE = long.MinValue;
        public const long MAX_VALUE = long.MaxValue;
        public static readonly Class TYPE = Class.FromType(typeof(long));

        private readonly long value;

        public Long(long value)
        {
            this.value = value;
        }

        public Long(string s)
        {
            value = parseLong(s, 10);
        }

        public static long parseLong(string s)
        {
            return parseLong(s, 10);
        }

        public static long parseLong(string s, int radix)
        {
            return parse(s, radix, long.MinValue, long.MaxValue);
        }

        public static Long valueOf(string s)
        {
            return new Long(parseLong(s, 10));
        }

        public static Long valueOf(string s, int radix)
        {
            return new Long(parseLong(s, radix));
        }

        public static Long valueOf(long l)
        {
            return new Long(l);
        }

        public static Long decode(string nm)
        {
            return new Long(decodeValue(nm));
        }

        public static string toString(long i)
        {
            return i.ToString(global::System.Globalization.CultureInfo.InvariantCulture);
        }

        public static string toString(long i, int radix)
        {
            if (radix < Character.MIN_RADIX || radix > Character.MAX_RADIX)
            {
                radix = 10;
            }
            if (radix == 10)
            {
                return toString(i);
            }
            char[] buf = new char[65];
            int pos = 64;
            bool negative = i < 0;
            if (!negative)
            {
                i = -i;
            }
            while (i <= -radix)
            {
                buf[pos--] = Character.forDigit((int)(-(i % radix)), radix);
                i = i / radix;
            }
            buf[pos] = Character.forDigit((int)(-i), radix);
            if (negative)
            {
                buf[--pos] = '-';
            }
            return new string(buf, pos, 65 - pos);
        }

        public static string toHexString(long i)
        {
            return unsignedString((ulong)i, 4);
        }

        public static string toOctalString(long i)
        {
            return unsignedString((ulong)i, 3);
        }

        public static string toBinaryString(long i)
        {
            return unsignedString((ulong)i, 1);
        }

        internal static string unsignedString(ulong i, int shift)
        {
            char[] buf = new char[64];
            int pos = 64;
            ulong mask = (1UL << shift) - 1;
            do
            {
                buf[--pos] = Character.forDigit((int)(i & mask), 1 << shift);
                i >>= shift;
            }
            while (i != 0);
            return new string(buf, pos, 64 - pos);
        }

        /// <summary>Java's integer parsing: an optional '-', then digits of the radix only; anything else, or a
        /// value outside [min, max], is a NumberFormatException.</summary>
        internal static long parse(string s, int radix, long min, long max)
        {
            if (s == null)
            {
                throw new NumberFormatException("null");
            }
            if (radix < Character.MIN_RADIX || radix > Character.MAX_RADIX)
            {
                throw new NumberFormatException("radix " + radix + " out of range");
            }
            int len = s.Length;
            if (len == 0)
            {
                throw forInput(s);
            }
            int i = 0;
            bool negative = false;
            if (s[0] == '-')
            {
                negative = true;
                i++;
                if (len == 1)
                {
                    throw forInput(s);
                }
            }
            // Accumulate negatively so that MIN_VALUE parses.
            decimal result = 0;
            for (; i < len; i++)
            {
                int digit = Character.digit(s[i], radix);
                if (digit < 0)
                {
                    throw forInput(s);
                }
                result = result * radix - digit;
                if (result < (decimal)min - 1)
                {
                    throw forInput(s);
                }
            }
            if (!negative)
            {
                result = -result;
            }
            if (result < min || result > max)
            {
                throw forInput(s);
            }
            return (long)result;
        }

        internal static long decodeValue(string nm)
        {
            if (nm == null)
            {
                throw new NullPointerException();
            }
            int index = 0;
            int radix = 10;
            bool negative = false;
            if (nm.Length == 0)
            {
                throw new NumberFormatException("Zero length string");
            }
            if (nm[0] == '-')
            {
                negative = true;
                index++;
            }
            if (string.CompareOrdinal(nm, index, "0x", 0, 2) == 0 || string.CompareOrdinal(nm, index, "0X", 0, 2) == 0)
            {
                index += 2;
                radix = 16;
            }
            else if (string.CompareOrdinal(nm, index, "#", 0, 1) == 0)
            {
                index++;
                radix = 16;
            }
            else if (string.CompareOrdinal(nm, index, "0", 0, 1) == 0 && nm.Length > 1 + index)
            {
                index++;
                radix = 8;
            }
            if (string.CompareOrdinal(nm, index, "-", 0, 1) == 0)
            {
                throw new NumberFormatException("Negative sign in wrong position");
            }
            string digits = nm.Substring(index);
            return parse(negative ? "-" + digits : digits, radix, long.MinValue, long.MaxValue);
        }

        internal static NumberFormatException forInput(string s)
        {
            return new NumberFormatException("For input string: \"" + s + "\"");
        }

        public override int intValue()
        {
            return (int)value;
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

        public int compareTo(Long other)
        {
            return value < other.value ? -1 : (value == other.value ? 0 : 1);
        }

        public int compareTo(object o)
        {
            return compareTo((Long)o);
        }

        public override bool Equals(object obj)
        {
            Long other = obj as Long;
            return other != null && other.value == value;
        }

        public override int GetHashCode()
        {
            return (int)(value ^ (long)((ulong)value >> 32));
        }

        public override string ToString()
        {
            return toString(value);
        }
    }
}
