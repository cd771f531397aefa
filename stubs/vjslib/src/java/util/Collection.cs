// Stand-in for the J# runtime (vjslib): java.util.Collection.
namespace java.util
{
    public interface Collection
    {
        int size();

        bool isEmpty();

        bool contains(object o);

        Iterator iterator();

        object[] toArray();

        object[] toArray(object[] a);

        bool add(object o);

        bool remove(object o);

        bool containsAll(Collection c);

        bool addAll(Collection c);

        bool removeAll(Collection c);

        bool retainAll(Collection c);

        void clear();
    }
}
