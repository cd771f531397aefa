// Stand-in for the J# runtime (vjslib): java.util.ArrayList, a resizable array list (a .NET List underneath) with
// Java's behaviour: IndexOutOfBoundsException, equals/hashCode/toString of a List, fail-fast iterators.
namespace java.util
{
    using System.Collections.Generic;

    public class ArrayList : AbstractList
    {
        private List<object> elementData;

        public ArrayList() : this(10)
        {
        }

        public ArrayList(int initialCapacity)
        {
            if (initialCapacity < 0)
            {
                throw new java.lang.IllegalArgumentException("Illegal Capacity: " + initialCapacity);
            }
            elementData = new List<object>(initialCapacity);
        }

        public ArrayList(Collection c)
        {
            elementData = new List<object>(c.toArray());
        }

        public virtual void trimToSize()
        {
            modCount++;
            elementData.TrimExcess();
        }

        public virtual void ensureCapacity(int minCapacity)
        {
            modCount++;
            if (minCapacity > elementData.Capacity)
            {
                elementData.Capacity = minCapacity;
            }
        }

        public override int size()
        {
            return elementData.Count;
        }

        public override bool isEmpty()
        {
            return elementData.Count == 0;
        }

        public override bool contains(object o)
        {
            return indexOf(o) >= 0;
        }

        public override int indexOf(object o)
        {
            for (int i = 0; i < elementData.Count; i++)
            {
                if (JavaObjects.eq(o, elementData[i]))
                {
                    return i;
                }
            }
            return -1;
        }

        public override int lastIndexOf(object o)
        {
            for (int i = elementData.Count - 1; i >= 0; i--)
            {
                if (JavaObjects.eq(o, elementData[i]))
                {
                    return i;
                }
            }
            return -1;
        }

        public override object[] toArray()
        {
            return elementData.ToArray();
        }

        public override object[] toArray(object[] a)
        {
            object[] result = JavaObjects.arrayFor(a, elementData.Count);
            elementData.CopyTo(result, 0);
            return result;
        }

        public override object get(int index)
        {
            JavaObjects.checkIndex(index, elementData.Count);
            return elementData[index];
        }

        public override object set(int index, object element)
        {
            JavaObjects.checkIndex(index, elementData.Count);
            object old = elementData[index];
            elementData[index] = element;
            return old;
        }

        public override bool add(object o)
        {
            modCount++;
            elementData.Add(o);
            return true;
        }

        public override void add(int index, object element)
        {
            JavaObjects.checkPosition(index, elementData.Count);
            modCount++;
            elementData.Insert(index, element);
        }

        public override object remove(int index)
        {
            JavaObjects.checkIndex(index, elementData.Count);
            modCount++;
            object old = elementData[index];
            elementData.RemoveAt(index);
            return old;
        }

        public override bool remove(object o)
        {
            int index = indexOf(o);
            if (index < 0)
            {
                return false;
            }
            modCount++;
            elementData.RemoveAt(index);
            return true;
        }

        public override void clear()
        {
            modCount++;
            elementData.Clear();
        }

        public override bool addAll(Collection c)
        {
            object[] a = c.toArray();
            modCount++;
            elementData.AddRange(a);
            return a.Length != 0;
        }

        public override bool addAll(int index, Collection c)
        {
            JavaObjects.checkPosition(index, elementData.Count);
            object[] a = c.toArray();
            modCount++;
            elementData.InsertRange(index, a);
            return a.Length != 0;
        }

        protected override void removeRange(int fromIndex, int toIndex)
        {
            modCount++;
            elementData.RemoveRange(fromIndex, toIndex - fromIndex);
        }

        /// <summary>J#'s clone(): a shallow copy (the elements themselves are shared).</summary>
        public new virtual object MemberwiseClone()
        {
            ArrayList result = (ArrayList)base.MemberwiseClone();
            result.elementData = new List<object>(elementData);
            result.modCount = 0;
            return result;
        }
    }
}
