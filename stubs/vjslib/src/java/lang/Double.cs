// Stand-in for the J# runtime (vjslib): java.lang.Double, the box of a double, with Java's parsing and Java's
// formatting ("1.0", "0.001", "1.0E10", "1.0E-4": the fewest digits that read back as the same double).
namespace java.lang
{
    using global::System;
    using global::System.Globalization;
    using global::System.Text.RegularExpressions;

    [global::System.Serializable]
    public sealed class Double : Number, Comparable
    {
        public const double MAX_VALUE = double.MaxValue;
        public const double MIN_VALUE = double.Epsilon;
        public const double NaN = double.NaN;
        public const double POSITIVE_INFINITY = double.PositiveInfinity;
        public const double NEGATIVE_INFINITY = double.NegativeInfinity;
        public static readonly Class TYPE = Class.FromType(typeof(double));

        private readonly double value;

        public Double(double value)
        {
            this.value = value;
        }

        public Double(string s)
        {
            value = parseDouble(s);
        }

        public static double parseDouble(string s)
        {
            if (s == null)
            {
                throw new NullPointerException();
            }
            string t = s.Trim(trimmed);
            if (t.Length == 0)
            {
                throw new NumberFormatException("empty String");
            }
            Match m = javaSyntax.Match(t);
            if (!m.Success)
            {
                throw new NumberFormatException("For input string: \"" + s + "\"");
            }
            bool negative = t[0] == '-';
            if (m.Groups[1].Value == "NaN")
            {
                return double.NaN;
            }
            if (m.Groups[1].Value == "Infinity")
            {
                return negative ? double.NegativeInfinity : double.PositiveInfinity;
            }
            double d;
            if (double.TryParse(m.Groups[1].Value, NumberStyles.AllowDecimalPoint | NumberStyles.AllowExponent,
                CultureInfo.InvariantCulture, out d))
            {
                return negative ? -d : d;
            }
            // Beyond the range of a double: Java gives an infinity.
            return negative ? double.NegativeInfinity : double.PositiveInfinity;
        }

        /// <summary>
        /// Hexadecimal literals such as "0x1p3", which Java's parseDouble accepts since Java 5,
        /// fail this pattern, so here they raise NumberFormatException.
        /// </summary>
        private static readonly Regex javaSyntax =
            new Regex(@"^[+-]?(NaN|Infinity|(?:[0-9]+\.?[0-9]*|\.[0-9]+)(?:[eE][+-]?[0-9]+)?)[fFdD]?$", RegexOptions.CultureInvariant);

        private static readonly char[] trimmed = makeTrimmed();

        private static char[] makeTrimmed()
        {
            char[] chars = new char[33];
            for (int i = 0; i <= 32; i++)
            {
                chars[i] = (char)i;
            }
            return chars;
        }

        public static Double valueOf(string s)
        {
            return new Double(parseDouble(s));
        }

        public static Double valueOf(double d)
        {
            return new Double(d);
        }

        public static string toString(double d)
        {
            if (double.IsNaN(d))
            {
                return "NaN";
            }
            if (double.IsInfinity(d))
            {
                return d > 0 ? "Infinity" : "-Infinity";
            }
            if (d == 0)
            {
                return BitConverter.DoubleToInt64Bits(d) < 0 ? "-0.0" : "0.0";
            }
            string r = null;
            int precision;
            for (precision = 15; precision < 17; precision++)
            {
                r = d.ToString("E" + (precision - 1), CultureInfo.InvariantCulture);
                if (double.Parse(r, NumberStyles.Float, CultureInfo.InvariantCulture) == d)
                {
                    break;
                }
            }
            if (precision == 17)
            {
                r = d.ToString("E16", CultureInfo.InvariantCulture);
            }
            else if (precision == 15 && r[r.IndexOf('E') - 1] != '0')
            {
                // All 15 digits are significant: a value of less precision (a subnormal) may need fewer.
                for (int fewer = 14; fewer >= 2; fewer--)
                {
                    string shorter = d.ToString("E" + (fewer - 1), CultureInfo.InvariantCulture);
                    if (double.Parse(shorter, NumberStyles.Float, CultureInfo.InvariantCulture) != d)
                    {
                        break;
                    }
                    r = shorter;
                }
            }
            return javaFormat(r);
        }

        /// <summary>Lays out a number given in .NET's "E" form ("-1.2340E+003") as Java's toString does: plain
        /// decimals for 10^-3 &lt;= |d| &lt; 10^7, otherwise "d.dddE[-]n"; always a digit after the point.</summary>
        internal static string javaFormat(string e)
        {
            bool negative = e[0] == '-';
            if (negative)
            {
                e = e.Substring(1);
            }
            int ePos = e.IndexOf('E');
            string digits = e.Substring(0, ePos).Replace(".", "");
            int exponent = int.Parse(e.Substring(ePos + 1), NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture);
            digits = digits.TrimEnd('0');
            if (digits.Length == 0)
            {
                digits = "0";
            }
            global::System.Text.StringBuilder sb = new global::System.Text.StringBuilder();
            if (negative)
            {
                sb.Append('-');
            }
            if (exponent >= -3 && exponent < 7)
            {
                if (exponent >= 0)
                {
                    if (digits.Length > exponent + 1)
                    {
                        sb.Append(digits, 0, exponent + 1).Append('.').Append(digits, exponent + 1, digits.Length - exponent - 1);
                    }
                    else
                    {
                        sb.Append(digits).Append('0', exponent + 1 - digits.Length).Append(".0");
                    }
                }
                else
                {
                    sb.Append("0.").Append('0', -exponent - 1).Append(digits);
                }
            }
            else
            {
                sb.Append(digits[0]).Append('.');
                sb.Append(digits.Length > 1 ? digits.Substring(1) : "0");
                sb.Append('E').Append(exponent.ToString(CultureInfo.InvariantCulture));
            }
            return sb.ToString();
        }

        public static bool isNaN(double v)
        {
            return double.IsNaN(v);
        }

        public static bool isInfinite(double v)
        {
            return double.IsInfinity(v);
        }

        public bool isNaN()
        {
            return double.IsNaN(value);
        }

        public bool isInfinite()
        {
            return double.IsInfinity(value);
        }

        public static long doubleToLongBits(double value)
        {
            return double.IsNaN(value) ? 0x7ff8000000000000L : BitConverter.DoubleToInt64Bits(value);
        }

        public static long doubleToRawLongBits(double value)
        {
            return BitConverter.DoubleToInt64Bits(value);
        }

        public static double longBitsToDouble(long bits)
        {
            return BitConverter.Int64BitsToDouble(bits);
        }

        public static int compare(double d1, double d2)
        {
            if (d1 < d2)
            {
                return -1;
            }
            if (d1 > d2)
            {
                return 1;
            }
            long bits1 = doubleToLongBits(d1);
            long bits2 = doubleToLongBits(d2);
            return bits1 == bits2 ? 0 : (bits1 < bits2 ? -1 : 1);
        }

        public override int intValue()
        {
            return com.ms.vjsharp.util.Utilities.doubleToInt(value);
        }

        public override long longValue()
        {
            return com.ms.vjsharp.util.Utilities.doubleToLong(value);
        }

        public override float floatValue()
        {
            return (float)value;
        }

        public override double doubleValue()
        {
            return value;
        }

        public int compareTo(Double other)
        {
            return compare(value, other.value);
        }

        public int compareTo(object o)
        {
            return compareTo((Double)o);
        }

        public override bool Equals(object obj)
        {
            Double other = obj as Double;
            return other != null && doubleToLongBits(other.value) == doubleToLongBits(value);
        }

        public override int GetHashCode()
        {
            long bits = doubleToLongBits(value);
            return (int)(bits ^ (long)((ulong)bits >> 32));
        }

        public override string ToString()
        {
            return toString(value);
        }
    }
}
