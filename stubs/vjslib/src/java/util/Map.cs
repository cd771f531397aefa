// Stand-in for the J# runtime (vjslib): java.util.Map and its Map.Entry.
namespace java.util
{
    public interface Map
    {
        int size();

        bool isEmpty();

        bool containsKey(object key);

        bool containsValue(object value);

        object get(object key);

        object put(object key, object value);

        object remove(object key);

        void putAll(Map t);

        void clear();

        Set keySet();

        Collection values();

        Set entrySet();

        public interface Entry
        {
            object getKey();

            object getValue();

            object setValue(object value);
        }
    }
}
