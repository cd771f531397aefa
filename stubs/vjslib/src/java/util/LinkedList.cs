// Stand-in for the J# runtime (vjslib): java.util.LinkedList, a doubly-linked list (also used as a queue or stack),
// with fail-fast list iterators.
namespace java.util
{
    public class LinkedList : AbstractList
    {
        private readonly Node header = new Node(null, null, null);
        private int count;

        public LinkedList()
        {
            header.next = header.previous = header;
        }

        public LinkedList(Collection c) : this()
        {
            addAll(c);
        }

        public virtual object getFirst()
        {
            if (count == 0)
            {
                throw new NoSuchElementException();
            }
            return header.next.element;
        }

        public virtual object getLast()
        {
            if (count == 0)
            {
                throw new NoSuchElementException();
            }
            return header.previous.element;
        }

        public virtual object removeFirst()
        {
            if (count == 0)
            {
                throw new NoSuchElementException();
            }
            return unlink(header.next);
        }

        public virtual object removeLast()
        {
            if (count == 0)
            {
                throw new NoSuchElementException();
            }
            return unlink(header.previous);
        }

        public virtual void addFirst(object o)
        {
            addBefore(o, header.next);
        }

        public virtual void addLast(object o)
        {
            addBefore(o, header);
        }

        /// <summary>The head of the queue, or null when it is empty.</summary>
        public virtual object peek()
        {
            return count == 0 ? null : header.next.element;
        }

        public virtual object element()
        {
            return getFirst();
        }

        /// <summary>Takes the head of the queue, or gives null when it is empty.</summary>
        public virtual object poll()
        {
            return count == 0 ? null : unlink(header.next);
        }

        public virtual object remove()
        {
            return removeFirst();
        }

        public virtual bool offer(object o)
        {
            return add(o);
        }

        public override bool contains(object o)
        {
            return indexOf(o) != -1;
        }

        public override int size()
        {
            return count;
        }

        public override bool add(object o)
        {
            addBefore(o, header);
            return true;
        }

        public override bool remove(object o)
        {
            for (Node e = header.next; e != header; e = e.next)
            {
                if (JavaObjects.eq(o, e.element))
                {
                    unlink(e);
                    return true;
                }
            }
            return false;
        }

        public override bool addAll(Collection c)
        {
            return addAll(count, c);
        }

        public override bool addAll(int index, Collection c)
        {
            JavaObjects.checkPosition(index, count);
            object[] a = c.toArray();
            if (a.Length == 0)
            {
                return false;
            }
            modCount++;
            Node successor = index == count ? header : entry(index);
            Node predecessor = successor.previous;
            foreach (object o in a)
            {
                Node e = new Node(o, successor, predecessor);
                predecessor.next = e;
                predecessor = e;
            }
            successor.previous = predecessor;
            count += a.Length;
            return true;
        }

        public override void clear()
        {
            header.next = header.previous = header;
            count = 0;
            modCount++;
        }

        public override object get(int index)
        {
            return entry(index).element;
        }

        public override object set(int index, object element)
        {
            Node e = entry(index);
            object old = e.element;
            e.element = element;
            return old;
        }

        public override void add(int index, object element)
        {
            addBefore(element, index == count ? header : entry(index));
        }

        public override object remove(int index)
        {
            return unlink(entry(index));
        }

        public override int indexOf(object o)
        {
            int index = 0;
            for (Node e = header.next; e != header; e = e.next, index++)
            {
                if (JavaObjects.eq(o, e.element))
                {
                    return index;
                }
            }
            return -1;
        }

        public override int lastIndexOf(object o)
        {
            int index = count - 1;
            for (Node e = header.previous; e != header; e = e.previous, index--)
            {
                if (JavaObjects.eq(o, e.element))
                {
                    return index;
                }
            }
            return -1;
        }

        public override Iterator iterator()
        {
            return new ListItr(this, 0);
        }

        public override ListIterator listIterator(int index)
        {
            return new ListItr(this, index);
        }

        public override object[] toArray()
        {
            object[] result = new object[count];
            int i = 0;
            for (Node e = header.next; e != header; e = e.next)
            {
                result[i++] = e.element;
            }
            return result;
        }

        public override object[] toArray(object[] a)
        {
            object[] result = JavaObjects.arrayFor(a, count);
            int i = 0;
            for (Node e = header.next; e != header; e = e.next)
            {
                result[i++] = e.element;
            }
            return result;
        }

        private Node entry(int index)
        {
            JavaObjects.checkIndex(index, count);
            Node e = header;
            if (index < (count >> 1))
            {
                for (int i = 0; i <= index; i++)
                {
                    e = e.next;
                }
            }
            else
            {
                for (int i = count; i > index; i--)
                {
                    e = e.previous;
                }
            }
            return e;
        }

        private Node addBefore(object o, Node e)
        {
            Node added = new Node(o, e, e.previous);
            added.previous.next = added;
            added.next.previous = added;
            count++;
            modCount++;
            return added;
        }

        private object unlink(Node e)
        {
            object result = e.element;
            e.previous.next = e.next;
            e.next.previous = e.previous;
            e.next = e.previous = null;
            count--;
            modCount++;
            return result;
        }

        private sealed class Node
        {
            internal object element;
            internal Node next;
            internal Node previous;

            internal Node(object element, Node next, Node previous)
            {
                this.element = element;
                this.next = next;
                this.previous = previous;
            }
        }

        private sealed class ListItr : ListIterator
        {
            private readonly LinkedList list;
            private Node lastReturned;
            private Node nextNode;
            private int nextIdx;
            private int expectedModCount;

            internal ListItr(LinkedList list, int index)
            {
                this.list = list;
                JavaObjects.checkPosition(index, list.count);
                expectedModCount = list.modCount;
                lastReturned = list.header;
                if (index < (list.count >> 1))
                {
                    nextNode = list.header.next;
                    for (nextIdx = 0; nextIdx < index; nextIdx++)
                    {
                        nextNode = nextNode.next;
                    }
                }
                else
                {
                    nextNode = list.header;
                    for (nextIdx = list.count; nextIdx > index; nextIdx--)
                    {
                        nextNode = nextNode.previous;
                    }
                }
            }

            public bool hasNext()
            {
                return nextIdx != list.count;
            }

            public object next()
            {
                checkForComodification();
                if (nextIdx == list.count)
                {
                    throw new NoSuchElementException();
                }
                lastReturned = nextNode;
                nextNode = nextNode.next;
                nextIdx++;
                return lastReturned.element;
            }

            public bool hasPrevious()
            {
                return nextIdx != 0;
            }

            public object previous()
            {
                if (nextIdx == 0)
                {
                    throw new NoSuchElementException();
                }
                lastReturned = nextNode = nextNode.previous;
                nextIdx--;
                checkForComodification();
                return lastReturned.element;
            }

            public int nextIndex()
            {
                return nextIdx;
            }

            public int previousIndex()
            {
                return nextIdx - 1;
            }

            public void remove()
            {
                checkForComodification();
                if (lastReturned == list.header)
                {
                    throw new java.lang.IllegalStateException();
                }
                Node lastNext = lastReturned.next;
                list.unlink(lastReturned);
                if (nextNode == lastReturned)
                {
                    nextNode = lastNext;
                }
                else
                {
                    nextIdx--;
                }
                lastReturned = list.header;
                expectedModCount++;
            }

            public void set(object o)
            {
                if (lastReturned == list.header)
                {
                    throw new java.lang.IllegalStateException();
                }
                checkForComodification();
                lastReturned.element = o;
            }

            public void add(object o)
            {
                checkForComodification();
                lastReturned = list.header;
                list.addBefore(o, nextNode);
                nextIdx++;
                expectedModCount++;
            }

            private void checkForComodification()
            {
                if (list.modCount != expectedModCount)
                {
                    throw new ConcurrentModificationException();
                }
            }
        }
    }
}
