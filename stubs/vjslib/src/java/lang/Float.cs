// Stand-in for the J# runtime (vjslib): java.lang.Float, the box of a float, with Java's parsing and formatting.
namespace java.lang
{
    using global::System;
    using global::System.Globalization;

    /// <summary>
    /// Rounds the text to double first and then to float, so a decimal lying very close to halfway
    /// between two floats can round to the other neighbour, unlike Java's parseFloat, which rounds
    /// once.
    /// </summary>
    [global::System.Serializable]
    public sealed class Float : Number, Comparable
    {
        public const float MAX_VALUE = float.MaxValue;
        public const float MIN_VALUE = float.Epsilon;
        public const float NaN = float.NaN;
        public const float POSITIVE_INFINITY = float.PositiveInfinity;
        public const float NEGATIVE_INFINITY = float.NegativeInfinity;
        public static readonly Class TYPE = Class.FromType(typeof(float));

        private readonly float value;

        public Float(float value)
        {
            this.value = value;
        }

        public Float(double value)
        {
            this.value = (float)value;
        }

        public Float(string s)
        {
            value = parseFloat(s);
        }

        public static float parseFloat(string s)
        {
            return (float)Double.parseDouble(s);
        }

        public static Float valueOf(string s)
        {
            return new Float(parseFloat(s));
        }

        public static Float valueOf(float f)
        {
            return new Float(f);
        }

        public static string toString(float f)
        {
            if (float.IsNaN(f))
            {
                return "NaN";
            }
            if (float.IsInfinity(f))
            {
                return f > 0 ? "Infinity" : "-Infinity";
            }
            if (f == 0)
            {
                return floatToRawIntBits(f) < 0 ? "-0.0" : "0.0";
            }
            string r = null;
            for (int precision = 6; precision <= 9; precision++)
            {
                r = f.ToString("E" + (precision - 1), CultureInfo.InvariantCulture);
                if (float.Parse(r, NumberStyles.Float, CultureInfo.InvariantCulture) == f)
                {
                    break;
                }
            }
            return Double.javaFormat(r);
        }

        public static bool isNaN(float v)
        {
            return float.IsNaN(v);
        }

        public static bool isInfinite(float v)
        {
            return float.IsInfinity(v);
        }

        public bool isNaN()
        {
            return float.IsNaN(value);
        }

        public bool isInfinite()
        {
            return float.IsInfinity(value);
        }

        public static int floatToIntBits(float value)
        {
            return float.IsNaN(value) ? 0x7fc00000 : floatToRawIntBits(value);
        }

        public static int floatToRawIntBits(float value)
        {
            return BitConverter.ToInt32(BitConverter.GetBytes(value), 0);
        }

        public static float intBitsToFloat(int bits)
        {
            return BitConverter.ToSingle(BitConverter.GetBytes(bits), 0);
        }

        public static int compare(float f1, float f2)
        {
            if (f1 < f2)
            {
                return -1;
            }
            if (f1 > f2)
            {
                return 1;
            }
            int bits1 = floatToIntBits(f1);
            int bits2 = floatToIntBits(f2);
            return bits1 == bits2 ? 0 : (bits1 < bits2 ? -1 : 1);
        }

        public override int intValue()
        {
            return com.ms.vjsharp.util.Utilities.floatToInt(value);
        }

        public override long longValue()
        {
            return com.ms.vjsharp.util.Utilities.doubleToLong(value);
        }

        public override float floatValue()
        {
            return value;
        }

        public override double doubleValue()
        {
            return value;
        }

        public int compareTo(Float other)
        {
            return compare(value, other.value);
        }

        public int compareTo(object o)
        {
            return compareTo((Float)o);
        }

        public override bool Equals(object obj)
        {
            Float other = obj as Float;
            return other != null && floatToIntBits(other.value) == floatToIntBits(value);
        }

        public override int GetHashCode()
        {
            return floatToIntBits(value);
        }

        public override string ToString()
        {
            return toString(value);
        }
    }
}
