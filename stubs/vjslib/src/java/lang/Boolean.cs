// Stand-in for the J# runtime (vjslib): java.lang.Boolean, the box of a boolean (the members java.net needs; the
// fuller version of java.lang replaces this one).
namespace java.lang
{
    public sealed class Boolean
    {
        private readonly bool value;

        public Boolean(bool value)
        {
            this.value = value;
        }

        public bool booleanValue()
        {
            return value;
        }

        public override string ToString()
        {
            return value ? "true" : "false";
        }
    }
}
