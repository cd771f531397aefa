// Stand-in for the J# runtime (vjslib): java.lang.Number, the base of the numeric boxes.
namespace java.lang
{
    [global::System.Serializable]
    public abstract class Number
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
    }
}
