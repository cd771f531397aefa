// Stand-in for the J# runtime (vjslib): java.util.Vector, the synchronized growable array of Java 1.0 with its
// element methods and Enumeration (a .NET List underneath; each method locks the Vector, as Java's synchronized does).
namespace java.util
{
    using System.Collections.Generic;

    /// <summary>
    /// Delegates storage to one List&lt;object&gt;, which sets the capacity and its growth. The
    /// element methods and the List methods share that list, and the bulk and Object methods run
    /// the AbstractList versions while holding the Vector's lock. Calls that add, remove, resize or
    /// trim bump the inherited modCount; set and setElementAt do not.
    /// </summary>
    public class Vector : AbstractList
    {
        private List<object> elementData;

        public Vector() : this(10)
        {
        }

        public Vector(int initialCapacity)
        {
            if (initialCapacity < 0)
            {
                throw new java.lang.IllegalArgumentException("Illegal Capacity: " + initialCapacity);
            }
            elementData = new List<object>(initialCapacity);
        }

        /// <summary>
        /// capacityIncrement is ignored here. Java grows the array by that amount when it is
        /// positive, while this list grows by its own rule, so capacity() can read other values
        /// than in Java.
        /// </summary>
        public Vector(int initialCapacity, int capacityIncrement) : this(initialCapacity)
        {
        }

        public Vector(Collection c)
        {
            elementData = new List<object>(c.toArray());
        }

        public virtual void copyInto(object[] anArray)
        {
            lock (this)
            {
                elementData.CopyTo(anArray, 0);
            }
        }

        public virtual void trimToSize()
        {
            lock (this)
            {
                modCount++;
                // List.TrimExcess leaves the capacity alone when the count is at least 90% of it.
                // So 10 elements in a capacity of 11 stay at 11, where Java's trimToSize makes the
                // capacity exactly the size.
                elementData.TrimExcess();
            }
        }

        public virtual void ensureCapacity(int minCapacity)
        {
            lock (this)
            {
                modCount++;
                // The capacity becomes exactly minCapacity. Java takes the larger of minCapacity
                // and the grown size (double, or plus the increment), so ensureCapacity(11) at
                // capacity 10 gives 11 here and 20 in Java.
                if (minCapacity > elementData.Capacity)
                {
                    elementData.Capacity = minCapacity;
                }
            }
        }

        public virtual void setSize(int newSize)
        {
            lock (this)
            {
                if (newSize < 0)
                {
                    throw new java.lang.ArrayIndexOutOfBoundsException("Array index out of range: " + newSize);
                }
                modCount++;
                if (newSize < elementData.Count)
                {
                    elementData.RemoveRange(newSize, elementData.Count - newSize);
                }
                while (elementData.Count < newSize)
                {
                    elementData.Add(null);
                }
            }
        }

        public virtual int capacity()
        {
            lock (this)
            {
                return elementData.Capacity;
            }
        }

        public override int size()
        {
            lock (this)
            {
                return elementData.Count;
            }
        }

        public override bool isEmpty()
        {
            lock (this)
            {
                return elementData.Count == 0;
            }
        }

        /// <summary>The elements in order; an enumeration doesn't check for concurrent changes.</summary>
        public virtual Enumeration elements()
        {
            return new Elements(this);
        }

        public override bool contains(object o)
        {
            return indexOf(o, 0) >= 0;
        }

        public override int indexOf(object o)
        {
            return indexOf(o, 0);
        }

        public virtual int indexOf(object o, int index)
        {
            lock (this)
            {
                for (int i = index; i < elementData.Count; i++)
                {
                    if (JavaObjects.eq(o, elementData[i]))
                    {
                        return i;
                    }
                }
                return -1;
            }
        }

        public override int lastIndexOf(object o)
        {
            lock (this)
            {
                return lastIndexOf(o, elementData.Count - 1);
            }
        }

        public virtual int lastIndexOf(object o, int index)
        {
            lock (this)
            {
                if (index >= elementData.Count)
                {
                    throw new java.lang.IndexOutOfBoundsException(index + " >= " + elementData.Count);
                }
                for (int i = index; i >= 0; i--)
                {
                    if (JavaObjects.eq(o, elementData[i]))
                    {
                        return i;
                    }
                }
                return -1;
            }
        }

        public virtual object elementAt(int index)
        {
            lock (this)
            {
                if (index >= elementData.Count || index < 0)
                {
                    throw new java.lang.ArrayIndexOutOfBoundsException(index + " >= " + elementData.Count);
                }
                return elementData[index];
            }
        }

        public virtual object firstElement()
        {
            lock (this)
            {
                if (elementData.Count == 0)
                {
                    throw new NoSuchElementException();
                }
                return elementData[0];
            }
        }

        public virtual object lastElement()
        {
            lock (this)
            {
                if (elementData.Count == 0)
                {
                    throw new NoSuchElementException();
                }
                return elementData[elementData.Count - 1];
            }
        }

        public virtual void setElementAt(object obj, int index)
        {
            lock (this)
            {
                if (index >= elementData.Count || index < 0)
                {
                    throw new java.lang.ArrayIndexOutOfBoundsException(index + " >= " + elementData.Count);
                }
                elementData[index] = obj;
            }
        }

        public virtual void removeElementAt(int index)
        {
            lock (this)
            {
                if (index >= elementData.Count || index < 0)
                {
                    throw new java.lang.ArrayIndexOutOfBoundsException(index + " >= " + elementData.Count);
                }
                modCount++;
                elementData.RemoveAt(index);
            }
        }

        public virtual void insertElementAt(object obj, int index)
        {
            lock (this)
            {
                if (index > elementData.Count || index < 0)
                {
                    throw new java.lang.ArrayIndexOutOfBoundsException(index + " > " + elementData.Count);
                }
                modCount++;
                elementData.Insert(index, obj);
            }
        }

        public virtual void addElement(object obj)
        {
            lock (this)
            {
                modCount++;
                elementData.Add(obj);
            }
        }

        public virtual bool removeElement(object obj)
        {
            lock (this)
            {
                int i = indexOf(obj);
                if (i >= 0)
                {
                    removeElementAt(i);
                    return true;
                }
                return false;
            }
        }

        public virtual void removeAllElements()
        {
            lock (this)
            {
                modCount++;
                elementData.Clear();
            }
        }

        public override object[] toArray()
        {
            lock (this)
            {
                return elementData.ToArray();
            }
        }

        public override object[] toArray(object[] a)
        {
            lock (this)
            {
                object[] result = JavaObjects.arrayFor(a, elementData.Count);
                elementData.CopyTo(result, 0);
                return result;
            }
        }

        public override object get(int index)
        {
            lock (this)
            {
                if (index >= elementData.Count || index < 0)
                {
                    throw new java.lang.ArrayIndexOutOfBoundsException("Array index out of range: " + index);
                }
                return elementData[index];
            }
        }

        public override object set(int index, object element)
        {
            lock (this)
            {
                if (index >= elementData.Count || index < 0)
                {
                    throw new java.lang.ArrayIndexOutOfBoundsException("Array index out of range: " + index);
                }
                object old = elementData[index];
                elementData[index] = element;
                return old;
            }
        }

        public override bool add(object o)
        {
            lock (this)
            {
                modCount++;
                elementData.Add(o);
                return true;
            }
        }

        public override bool remove(object o)
        {
            return removeElement(o);
        }

        public override void add(int index, object element)
        {
            insertElementAt(element, index);
        }

        public override object remove(int index)
        {
            lock (this)
            {
                if (index >= elementData.Count || index < 0)
                {
                    throw new java.lang.ArrayIndexOutOfBoundsException("Array index out of range: " + index);
                }
                modCount++;
                object old = elementData[index];
                elementData.RemoveAt(index);
                return old;
            }
        }

        public override void clear()
        {
            removeAllElements();
        }

        public override bool containsAll(Collection c)
        {
            lock (this)
            {
                return base.containsAll(c);
            }
        }

        public override bool addAll(Collection c)
        {
            object[] a = c.toArray();
            lock (this)
            {
                modCount++;
                elementData.AddRange(a);
                return a.Length != 0;
            }
        }

        public override bool removeAll(Collection c)
        {
            lock (this)
            {
                return base.removeAll(c);
            }
        }

        public override bool retainAll(Collection c)
        {
            lock (this)
            {
                return base.retainAll(c);
            }
        }

        public override bool addAll(int index, Collection c)
        {
            object[] a = c.toArray();
            lock (this)
            {
                if (index < 0 || index > elementData.Count)
                {
                    throw new java.lang.ArrayIndexOutOfBoundsException("Array index out of range: " + index);
                }
                modCount++;
                elementData.InsertRange(index, a);
                return a.Length != 0;
            }
        }

        public override bool Equals(object o)
        {
            lock (this)
            {
                return base.Equals(o);
            }
        }

        public override int GetHashCode()
        {
            lock (this)
            {
                return base.GetHashCode();
            }
        }

        public override string ToString()
        {
            lock (this)
            {
                return base.ToString();
            }
        }

        public override List subList(int fromIndex, int toIndex)
        {
            lock (this)
            {
                return Collections.synchronizedList(base.subList(fromIndex, toIndex), this);
            }
        }

        protected override void removeRange(int fromIndex, int toIndex)
        {
            lock (this)
            {
                modCount++;
                elementData.RemoveRange(fromIndex, toIndex - fromIndex);
            }
        }

        private sealed class Elements : Enumeration
        {
            private readonly Vector vector;
            private int count;

            internal Elements(Vector vector)
            {
                this.vector = vector;
            }

            public bool hasMoreElements()
            {
                return count < vector.size();
            }

            public object nextElement()
            {
                lock (vector)
                {
                    if (count < vector.elementData.Count)
                    {
                        return vector.elementData[count++];
                    }
                }
                throw new NoSuchElementException("Vector Enumeration");
            }
        }

        /// <summary>J#'s clone(): a shallow copy (the elements themselves are shared).</summary>
        public new virtual object MemberwiseClone()
        {
            lock (this)
            {
                Vector result = (Vector)base.MemberwiseClone();
                result.elementData = new List<object>(elementData);
                result.modCount = 0;
                return result;
            }
        }

        public virtual object clone()
        {
            return MemberwiseClone();
        }
    }
}
