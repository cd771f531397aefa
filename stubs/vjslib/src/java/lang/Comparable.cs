// Stand-in for the J# runtime (vjslib): java.lang.Comparable, the natural ordering of a class.
namespace java.lang
{
    public interface Comparable
    {
        int compareTo(object o);
    }
}
