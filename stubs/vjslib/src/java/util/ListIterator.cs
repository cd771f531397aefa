// Stand-in for the J# runtime (vjslib): java.util.ListIterator.
namespace java.util
{
    public interface ListIterator : Iterator
    {
        bool hasPrevious();

        object previous();

        int nextIndex();

        int previousIndex();

        void set(object o);

        void add(object o);
    }
}
