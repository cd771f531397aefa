// Stand-in for the J# runtime (vjslib): java.util.List.
namespace java.util
{
    public interface List : Collection
    {
        object get(int index);

        object set(int index, object element);

        void add(int index, object element);

        object remove(int index);

        bool addAll(int index, Collection c);

        int indexOf(object o);

        int lastIndexOf(object o);

        ListIterator listIterator();

        ListIterator listIterator(int index);

        List subList(int fromIndex, int toIndex);
    }
}
