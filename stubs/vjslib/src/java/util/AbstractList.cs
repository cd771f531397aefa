// Stand-in for the J# runtime (vjslib): java.util.AbstractList, a List built on get(int) and size(), with fail-fast
// iterators (modCount counts the structural changes; an iterator that sees it change throws
// ConcurrentModificationException).
namespace java.util
{
    public abstract class AbstractList : AbstractCollection, List
    {
        protected int modCount;

        protected AbstractList()
        {
        }

        public abstract object get(int index);

        public override bool add(object o)
        {
            add(size(), o);
            return true;
        }

        public virtual object set(int index, object element)
        {
            throw new java.lang.UnsupportedOperationException();
        }

        public virtual void add(int index, object element)
        {
            throw new java.lang.UnsupportedOperationException();
        }

        public virtual object remove(int index)
        {
            throw new java.lang.UnsupportedOperationException();
        }

        public virtual int indexOf(object o)
        {
            ListIterator it = listIterator();
            while (it.hasNext())
            {
                if (JavaObjects.eq(o, it.next()))
                {
                    return it.previousIndex();
                }
            }
            return -1;
        }

        public virtual int lastIndexOf(object o)
        {
            ListIterator it = listIterator(size());
            while (it.hasPrevious())
            {
                if (JavaObjects.eq(o, it.previous()))
                {
                    return it.nextIndex();
                }
            }
            return -1;
        }

        public override void clear()
        {
            removeRange(0, size());
        }

        public virtual bool addAll(int index, Collection c)
        {
            JavaObjects.checkPosition(index, size());
            bool modified = false;
            Iterator it = c.iterator();
            while (it.hasNext())
            {
                add(index++, it.next());
                modified = true;
            }
            return modified;
        }

        public override Iterator iterator()
        {
            return new Itr(this, 0);
        }

        public virtual ListIterator listIterator()
        {
            return listIterator(0);
        }

        public virtual ListIterator listIterator(int index)
        {
            JavaObjects.checkPosition(index, size());
            return new Itr(this, index);
        }

        public virtual List subList(int fromIndex, int toIndex)
        {
            return new SubList(this, fromIndex, toIndex);
        }

        protected virtual void removeRange(int fromIndex, int toIndex)
        {
            ListIterator it = listIterator(fromIndex);
            for (int i = 0, n = toIndex - fromIndex; i < n; i++)
            {
                it.next();
                it.remove();
            }
        }

        public override bool Equals(object o)
        {
            return JavaCollections.listEquals(this, o);
        }

        public override int GetHashCode()
        {
            return JavaCollections.listHashCode(this);
        }

        /// <summary>The list iterator over get/set/add/remove(int), fail-fast on modCount.</summary>
        private sealed class Itr : ListIterator
        {
            private readonly AbstractList list;
            private int cursor;
            private int lastRet = -1;
            private int expectedModCount;

            internal Itr(AbstractList list, int index)
            {
                this.list = list;
                cursor = index;
                expectedModCount = list.modCount;
            }

            public bool hasNext()
            {
                return cursor != list.size();
            }

            public object next()
            {
                checkForComodification();
                try
                {
                    object next = list.get(cursor);
                    lastRet = cursor++;
                    return next;
                }
                catch (java.lang.IndexOutOfBoundsException)
                {
                    checkForComodification();
                    throw new NoSuchElementException();
                }
            }

            public bool hasPrevious()
            {
                return cursor != 0;
            }

            public object previous()
            {
                checkForComodification();
                try
                {
                    int i = cursor - 1;
                    object previous = list.get(i);
                    lastRet = cursor = i;
                    return previous;
                }
                catch (java.lang.IndexOutOfBoundsException)
                {
                    checkForComodification();
                    throw new NoSuchElementException();
                }
            }

            public int nextIndex()
            {
                return cursor;
            }

            public int previousIndex()
            {
                return cursor - 1;
            }

            public void remove()
            {
                if (lastRet == -1)
                {
                    throw new java.lang.IllegalStateException();
                }
                checkForComodification();
                try
                {
                    list.remove(lastRet);
                    if (lastRet < cursor)
                    {
                        cursor--;
                    }
                    lastRet = -1;
                    expectedModCount = list.modCount;
                }
                catch (java.lang.IndexOutOfBoundsException)
                {
                    throw new ConcurrentModificationException();
                }
            }

            public void set(object o)
            {
                if (lastRet == -1)
                {
                    throw new java.lang.IllegalStateException();
                }
                checkForComodification();
                try
                {
                    list.set(lastRet, o);
                    expectedModCount = list.modCount;
                }
                catch (java.lang.IndexOutOfBoundsException)
                {
                    throw new ConcurrentModificationException();
                }
            }

            public void add(object o)
            {
                checkForComodification();
                try
                {
                    list.add(cursor++, o);
                    lastRet = -1;
                    expectedModCount = list.modCount;
                }
                catch (java.lang.IndexOutOfBoundsException)
                {
                    throw new ConcurrentModificationException();
                }
            }

            private void checkForComodification()
            {
                if (list.modCount != expectedModCount)
                {
                    throw new ConcurrentModificationException();
                }
            }
        }

        /// <summary>A view of a range of a list; changes go through to it.</summary>
        private sealed class SubList : AbstractList
        {
            private readonly AbstractList l;
            private readonly int offset;
            private int count;
            private int expectedModCount;

            internal SubList(AbstractList list, int fromIndex, int toIndex)
            {
                if (fromIndex < 0)
                {
                    throw new java.lang.IndexOutOfBoundsException("fromIndex = " + fromIndex);
                }
                if (toIndex > list.size())
                {
                    throw new java.lang.IndexOutOfBoundsException("toIndex = " + toIndex);
                }
                if (fromIndex > toIndex)
                {
                    throw new java.lang.IllegalArgumentException("fromIndex(" + fromIndex + ") > toIndex(" + toIndex + ")");
                }
                l = list;
                offset = fromIndex;
                count = toIndex - fromIndex;
                expectedModCount = l.modCount;
            }

            public override object set(int index, object element)
            {
                JavaObjects.checkIndex(index, count);
                checkForComodification();
                return l.set(index + offset, element);
            }

            public override object get(int index)
            {
                JavaObjects.checkIndex(index, count);
                checkForComodification();
                return l.get(index + offset);
            }

            public override int size()
            {
                checkForComodification();
                return count;
            }

            public override void add(int index, object element)
            {
                JavaObjects.checkPosition(index, count);
                checkForComodification();
                l.add(index + offset, element);
                expectedModCount = l.modCount;
                count++;
                modCount++;
            }

            public override object remove(int index)
            {
                JavaObjects.checkIndex(index, count);
                checkForComodification();
                object result = l.remove(index + offset);
                expectedModCount = l.modCount;
                count--;
                modCount++;
                return result;
            }

            protected override void removeRange(int fromIndex, int toIndex)
            {
                checkForComodification();
                l.removeRange(fromIndex + offset, toIndex + offset);
                expectedModCount = l.modCount;
                count -= toIndex - fromIndex;
                modCount++;
            }

            private void checkForComodification()
            {
                if (l.modCount != expectedModCount)
                {
                    throw new ConcurrentModificationException();
                }
            }
        }
    }
}
