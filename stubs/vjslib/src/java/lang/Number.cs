// Stand-in for the J# runtime (vjslib): java.lang.Number, the base of the number boxes (the members java.text needs;
// the fuller version of java.lang replaces this one).
namespace java.lang
{
    public abstract class Number
    {
        public abstract int intValue();

        public abstract long longValue();

        public abstract float floatValue();

        public abstract double doubleValue();
    }
}
