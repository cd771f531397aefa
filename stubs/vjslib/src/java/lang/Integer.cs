// Stand-in for the J# runtime (vjslib): java.lang.Integer, the box of an int (the members java.net needs; the fuller
// version of java.lang replaces this one).
namespace java.lang
{
    public sealed class Integer
    {
        private readonly int value;

        public Integer(int value)
        {
            this.value = value;
        }

        public int intValue()
        {
            return value;
        }

        public override string ToString()
        {
            return value.ToString(global::System.Globalization.CultureInfo.InvariantCulture);
        }
    }
}
