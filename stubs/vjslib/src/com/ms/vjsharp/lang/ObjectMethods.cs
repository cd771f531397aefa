// Stand-in for the J# runtime: one of the helper classes that the J# compiler put into com.ms.vjsharp.lang of the
// assemblies it built (Object's clone and equals on arrays and other objects).
namespace com.ms.vjsharp.lang
{
    public sealed class ObjectMethods
    {
        private ObjectMethods()
        {
        }

        public static object clone(object obj)
        {
            return ObjectImpl.clone(obj);
        }

        public static bool equals(object obj, object other)
        {
            return ObjectImpl.equals(obj, other);
        }
    }
}
