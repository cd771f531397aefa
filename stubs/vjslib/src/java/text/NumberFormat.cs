// Stand-in for the J# runtime (vjslib): java.text.NumberFormat, the base of the number formats; getInstance gives
// Java's default number format ("#,##0.###") with the current culture's separators.
namespace java.text
{
    public abstract class NumberFormat : Format
    {
        internal int maximumFractionDigits = 3;
        internal int minimumFractionDigits;
        internal int minimumIntegerDigits = 1;

        public static NumberFormat getInstance()
        {
            return getNumberInstance();
        }

        public static NumberFormat getNumberInstance()
        {
            return new DecimalFormat("#,##0.###");
        }

        public abstract string format(double number);

        public abstract string format(long number);

        /// <summary>A java.lang.Number or a .NET number, formatted as a long or a double.</summary>
        internal override string formatObject(object number)
        {
            java.lang.Number n = number as java.lang.Number;
            if (n != null)
            {
                // Only Integer takes the long path. A java.lang.Long, Short or Byte goes through
                // double, unlike Java, which formats all of them as longs, so a Long above 2^53
                // can lose its low digits.
                return n is java.lang.Integer ? format(n.longValue()) : format(n.doubleValue());
            }
            if (number is int || number is long || number is short || number is sbyte || number is byte
                || number is ushort || number is uint)
            {
                return format(System.Convert.ToInt64(number));
            }
            if (number is double || number is float || number is decimal || number is ulong)
            {
                return format(System.Convert.ToDouble(number));
            }
            throw new java.lang.IllegalArgumentException("Cannot format given Object as a Number");
        }

        public virtual void setMaximumFractionDigits(int newValue)
        {
            maximumFractionDigits = System.Math.Max(0, newValue);
            if (minimumFractionDigits > maximumFractionDigits)
            {
                minimumFractionDigits = maximumFractionDigits;
            }
        }

        public virtual void setMinimumFractionDigits(int newValue)
        {
            minimumFractionDigits = System.Math.Max(0, newValue);
            if (maximumFractionDigits < minimumFractionDigits)
            {
                maximumFractionDigits = minimumFractionDigits;
            }
        }
    }
}
