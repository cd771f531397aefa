// Stand-in for the J# runtime (vjslib): java.lang.Number, the base of the numeric boxes.
namespace java.lang
{
    /// <summary>
    /// The boxes convert as the .NET numbers do (System.Convert), which the parts use on values
    /// that may be either (lornevia.util.Platform.Convert.toInt32 on a java.lang.Short).
    /// </summary>
    [global::System.Serializable]
    public abstract class Number : global::System.IConvertible
    {
        /// <summary>Object.clone as J# classes declare it: the parts' numbers override it.</summary>
        public new virtual object MemberwiseClone()
        {
            return base.MemberwiseClone();
        }

        public abstract int intValue();

        public abstract long longValue();

        public abstract float floatValue();

        public abstract double doubleValue();

        public virtual sbyte byteValue()
        {
            return (sbyte)intValue();
        }

        public virtual short shortValue()
        {
            return (short)intValue();
        }

        global::System.TypeCode global::System.IConvertible.GetTypeCode() { return global::System.TypeCode.Object; }
        bool global::System.IConvertible.ToBoolean(global::System.IFormatProvider p) { return doubleValue() != 0; }
        char global::System.IConvertible.ToChar(global::System.IFormatProvider p) { return (char)intValue(); }
        sbyte global::System.IConvertible.ToSByte(global::System.IFormatProvider p) { return byteValue(); }
        byte global::System.IConvertible.ToByte(global::System.IFormatProvider p) { return (byte)intValue(); }
        short global::System.IConvertible.ToInt16(global::System.IFormatProvider p) { return shortValue(); }
        ushort global::System.IConvertible.ToUInt16(global::System.IFormatProvider p) { return (ushort)intValue(); }
        /// <summary>
        /// Narrows by a plain cast, so a Long of 4294967301 gives 5. System.Convert.ToInt32 throws
        /// OverflowException on a long that size. The other narrowing members here wrap a Long the
        /// same way.
        /// </summary>
        int global::System.IConvertible.ToInt32(global::System.IFormatProvider p) { return intValue(); }
        uint global::System.IConvertible.ToUInt32(global::System.IFormatProvider p) { return (uint)longValue(); }
        long global::System.IConvertible.ToInt64(global::System.IFormatProvider p) { return longValue(); }
        ulong global::System.IConvertible.ToUInt64(global::System.IFormatProvider p) { return (ulong)longValue(); }
        float global::System.IConvertible.ToSingle(global::System.IFormatProvider p) { return floatValue(); }
        double global::System.IConvertible.ToDouble(global::System.IFormatProvider p) { return doubleValue(); }
        decimal global::System.IConvertible.ToDecimal(global::System.IFormatProvider p) { return (decimal)doubleValue(); }
        global::System.DateTime global::System.IConvertible.ToDateTime(global::System.IFormatProvider p) { throw new global::System.InvalidCastException(); }
        string global::System.IConvertible.ToString(global::System.IFormatProvider p) { return ToString(); }
        object global::System.IConvertible.ToType(global::System.Type t, global::System.IFormatProvider p) { return global::System.Convert.ChangeType(doubleValue(), t, p); }
    }
}
