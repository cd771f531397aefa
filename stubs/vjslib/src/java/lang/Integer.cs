// Stand-in for the J# runtime (vjslib): java.lang.Integer, the box of an int (the members java.net and java.text need; the fuller
// version of java.lang replaces this one).
namespace java.lang
{
    public sealed class Integer : Number
    {
        private readonly int value;

        public Integer(int value)
        {
            this.value = value;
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

        public override string ToString()
        {
            return value.ToString(global::System.Globalization.CultureInfo.InvariantCulture);
        }
    }
}
