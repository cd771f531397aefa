// Stand-in for the J# runtime (vjslib): java.util.SortedMap.
namespace java.util
{
    public interface SortedMap : Map
    {
        Comparator comparator();

        SortedMap subMap(object fromKey, object toKey);

        SortedMap headMap(object toKey);

        SortedMap tailMap(object fromKey);

        object firstKey();

        object lastKey();
    }
}
