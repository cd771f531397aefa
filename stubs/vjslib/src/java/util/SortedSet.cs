// Stand-in for the J# runtime (vjslib): java.util.SortedSet.
namespace java.util
{
    public interface SortedSet : Set
    {
        Comparator comparator();

        SortedSet subSet(object fromElement, object toElement);

        SortedSet headSet(object toElement);

        SortedSet tailSet(object fromElement);

        object first();

        object last();
    }
}
