// Stand-in for the J# runtime (vjslib): java.util.Arrays: fill, sort (stable for objects, as Java's merge sort is),
// equals and asList (a fixed-size list that writes through to the array).
namespace java.util
{
    public sealed class Arrays
    {
        private Arrays()
        {
        }

        public static List asList(object[] a)
        {
            return new ArrayView(a);
        }

        public static void sort(int[] a)
        {
            System.Array.Sort(a);
        }

        public static void sort(object[] a)
        {
            mergeSort(a, 0, a.Length, null);
        }

        public static void sort(object[] a, Comparator c)
        {
            mergeSort(a, 0, a.Length, c);
        }

        public static bool equals(int[] a, int[] a2)
        {
            if (a == a2)
            {
                return true;
            }
            if (a == null || a2 == null || a.Length != a2.Length)
            {
                return false;
            }
            for (int i = 0; i < a.Length; i++)
            {
                if (a[i] != a2[i])
                {
                    return false;
                }
            }
            return true;
        }

        public static bool equals(object[] a, object[] a2)
        {
            if (a == a2)
            {
                return true;
            }
            if (a == null || a2 == null || a.Length != a2.Length)
            {
                return false;
            }
            for (int i = 0; i < a.Length; i++)
            {
                if (!JavaObjects.eq(a[i], a2[i]))
                {
                    return false;
                }
            }
            return true;
        }

        public static void fill(int[] a, int val)
        {
            fill(a, 0, a.Length, val);
        }

        public static void fill(int[] a, int fromIndex, int toIndex, int val)
        {
            rangeCheck(a.Length, fromIndex, toIndex);
            for (int i = fromIndex; i < toIndex; i++)
            {
                a[i] = val;
            }
        }

        public static void fill(short[] a, int fromIndex, int toIndex, short val)
        {
            rangeCheck(a.Length, fromIndex, toIndex);
            for (int i = fromIndex; i < toIndex; i++)
            {
                a[i] = val;
            }
        }

        public static void fill(sbyte[] a, sbyte val)
        {
            fill(a, 0, a.Length, val);
        }

        public static void fill(sbyte[] a, int fromIndex, int toIndex, sbyte val)
        {
            rangeCheck(a.Length, fromIndex, toIndex);
            for (int i = fromIndex; i < toIndex; i++)
            {
                a[i] = val;
            }
        }

        public static void fill(double[] a, int fromIndex, int toIndex, double val)
        {
            rangeCheck(a.Length, fromIndex, toIndex);
            for (int i = fromIndex; i < toIndex; i++)
            {
                a[i] = val;
            }
        }

        public static void fill(float[] a, int fromIndex, int toIndex, float val)
        {
            rangeCheck(a.Length, fromIndex, toIndex);
            for (int i = fromIndex; i < toIndex; i++)
            {
                a[i] = val;
            }
        }

        public static void fill(object[] a, object val)
        {
            fill(a, 0, a.Length, val);
        }

        /// <summary>Throws ArrayStoreException, as Java does, when val doesn't fit the array's element type.</summary>
        public static void fill(object[] a, int fromIndex, int toIndex, object val)
        {
            rangeCheck(a.Length, fromIndex, toIndex);
            try
            {
                for (int i = fromIndex; i < toIndex; i++)
                {
                    a[i] = val;
                }
            }
            catch (System.ArrayTypeMismatchException e)
            {
                throw new java.lang.ArrayStoreException(e.Message);
            }
        }

        private static void rangeCheck(int arrayLen, int fromIndex, int toIndex)
        {
            if (fromIndex > toIndex)
            {
                throw new java.lang.IllegalArgumentException("fromIndex(" + fromIndex + ") > toIndex(" + toIndex + ")");
            }
            if (fromIndex < 0)
            {
                throw new java.lang.ArrayIndexOutOfBoundsException("Array index out of range: " + fromIndex);
            }
            if (toIndex > arrayLen)
            {
                throw new java.lang.ArrayIndexOutOfBoundsException("Array index out of range: " + toIndex);
            }
        }

        /// <summary>A stable merge sort of a[from..to) by the comparator, or the natural ordering when it is null.</summary>
        internal static void mergeSort(object[] a, int from, int to, Comparator c)
        {
            rangeCheck(a.Length, from, to);
            object[] src = new object[to - from];
            System.Array.Copy(a, from, src, 0, src.Length);
            mergeSort(src, a, from, to, -from, c);
        }

        private static void mergeSort(object[] src, object[] dest, int low, int high, int off, Comparator c)
        {
            int length = high - low;
            if (length < 7)
            {
                for (int i = low; i < high; i++)
                {
                    for (int j = i; j > low && JavaObjects.compare(c, dest[j - 1], dest[j]) > 0; j--)
                    {
                        object t = dest[j];
                        dest[j] = dest[j - 1];
                        dest[j - 1] = t;
                    }
                }
                return;
            }
            int destLow = low;
            int destHigh = high;
            low += off;
            high += off;
            int mid = (low + high) >> 1;
            mergeSort(dest, src, low, mid, -off, c);
            mergeSort(dest, src, mid, high, -off, c);
            if (JavaObjects.compare(c, src[mid - 1], src[mid]) <= 0)
            {
                System.Array.Copy(src, low, dest, destLow, length);
                return;
            }
            for (int i = destLow, p = low, q = mid; i < destHigh; i++)
            {
                if (q >= high || (p < mid && JavaObjects.compare(c, src[p], src[q]) <= 0))
                {
                    dest[i] = src[p++];
                }
                else
                {
                    dest[i] = src[q++];
                }
            }
        }

        /// <summary>The list asList gives: fixed size, backed by the array.</summary>
        private sealed class ArrayView : AbstractList
        {
            private readonly object[] a;

            internal ArrayView(object[] array)
            {
                if (array == null)
                {
                    throw new java.lang.NullPointerException();
                }
                a = array;
            }

            public override int size()
            {
                return a.Length;
            }

            public override object[] toArray()
            {
                return (object[])a.Clone();
            }

            public override object get(int index)
            {
                JavaObjects.checkIndex(index, a.Length);
                return a[index];
            }

            public override object set(int index, object element)
            {
                JavaObjects.checkIndex(index, a.Length);
                object old = a[index];
                a[index] = element;
                return old;
            }

            public override int indexOf(object o)
            {
                for (int i = 0; i < a.Length; i++)
                {
                    if (JavaObjects.eq(o, a[i]))
                    {
                        return i;
                    }
                }
                return -1;
            }

            public override bool contains(object o)
            {
                return indexOf(o) != -1;
            }
        }
    }
}
