// Stand-in for the J# runtime (vjslib): java.lang.Comparable, the natural ordering that sorted collections use.
namespace java.lang
{
    public interface Comparable
    {
        int compareTo(object o);
    }
}
