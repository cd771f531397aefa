// Stand-in for the J# runtime (vjslib): java.util.Comparator.
namespace java.util
{
    public interface Comparator
    {
        int compare(object o1, object o2);
    }
}
