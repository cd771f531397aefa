// Stand-in for the J# runtime (vjslib): java.util.Stack, a last-in-first-out Vector.
namespace java.util
{
    public class Stack : Vector
    {
        public Stack()
        {
        }

        public virtual object push(object item)
        {
            addElement(item);
            return item;
        }

        public virtual object pop()
        {
            lock (this)
            {
                object obj = peek();
                removeElementAt(size() - 1);
                return obj;
            }
        }

        public virtual object peek()
        {
            lock (this)
            {
                int len = size();
                if (len == 0)
                {
                    throw new EmptyStackException();
                }
                return elementAt(len - 1);
            }
        }

        public virtual bool empty()
        {
            return size() == 0;
        }

        public virtual int search(object o)
        {
            lock (this)
            {
                int i = lastIndexOf(o);
                return i >= 0 ? size() - i : -1;
            }
        }
    }
}
