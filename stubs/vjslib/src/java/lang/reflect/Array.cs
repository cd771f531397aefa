// Stand-in for the J# runtime (vjslib): java.lang.reflect.Array, Java's reflective access to arrays of any type.
namespace java.lang.reflect
{
    public sealed class Array
    {
        private Array()
        {
        }

        private static global::System.Array check(object array)
        {
            if (array == null)
            {
                throw new NullPointerException();
            }
            global::System.Array a = array as global::System.Array;
            if (a == null)
            {
                throw new IllegalArgumentException("Argument is not an array");
            }
            return a;
        }

        private static object at(object array, int index)
        {
            global::System.Array a = check(array);
            if (index < 0 || index >= a.Length)
            {
                throw new ArrayIndexOutOfBoundsException(index.ToString());
            }
            return a.GetValue(index);
        }

        public static int getLength(object array)
        {
            return check(array).Length;
        }

        /// <summary>The element, a primitive one in its Java box.</summary>
        public static object get(object array, int index)
        {
            return Constructor.wrap(at(array, index));
        }

        /// <summary>The element widened to double, as Java allows for every numeric element type.</summary>
        public static double getDouble(object array, int index)
        {
            object value = at(array, index);
            if (value is bool)
            {
                throw new IllegalArgumentException("Argument is not an array of a numeric type");
            }
            // In this stub, an element of an object array is converted from whatever it holds: a
            // null gives 0 and a string is parsed. A char element throws InvalidCastException.
            // Java instead rejects non-primitive arrays and widens char.
            return global::System.Convert.ToDouble(value);
        }

        public static float getFloat(object array, int index)
        {
            object value = at(array, index);
            if (value is bool || value is double)
            {
                throw new IllegalArgumentException("Argument is not an array of a type that widens to float");
            }
            return global::System.Convert.ToSingle(value);
        }

        public static object newInstance(Class componentType, int length)
        {
            if (componentType == null)
            {
                throw new NullPointerException();
            }
            if (length < 0)
            {
                throw new NegativeArraySizeException();
            }
            return global::System.Array.CreateInstance(Class.ToType(componentType), length);
        }
    }
}
