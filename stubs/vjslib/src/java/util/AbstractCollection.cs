// Stand-in for the J# runtime (vjslib): java.util.AbstractCollection, a Collection built on iterator() and size().
namespace java.util
{
    using System.Text;

    public abstract class AbstractCollection : Collection
    {
        protected AbstractCollection()
        {
        }

        public abstract Iterator iterator();

        public abstract int size();

        public virtual bool isEmpty()
        {
            return size() == 0;
        }

        public virtual bool contains(object o)
        {
            Iterator it = iterator();
            while (it.hasNext())
            {
                if (JavaObjects.eq(o, it.next()))
                {
                    return true;
                }
            }
            return false;
        }

        public virtual object[] toArray()
        {
            object[] result = new object[size()];
            Iterator it = iterator();
            for (int i = 0; i < result.Length && it.hasNext(); i++)
            {
                result[i] = it.next();
            }
            return result;
        }

        public virtual object[] toArray(object[] a)
        {
            int n = size();
            object[] result = JavaObjects.arrayFor(a, n);
            Iterator it = iterator();
            for (int i = 0; i < n && it.hasNext(); i++)
            {
                result[i] = it.next();
            }
            return result;
        }

        public virtual bool add(object o)
        {
            throw new java.lang.UnsupportedOperationException();
        }

        public virtual bool remove(object o)
        {
            Iterator it = iterator();
            while (it.hasNext())
            {
                if (JavaObjects.eq(o, it.next()))
                {
                    it.remove();
                    return true;
                }
            }
            return false;
        }

        public virtual bool containsAll(Collection c)
        {
            Iterator it = c.iterator();
            while (it.hasNext())
            {
                if (!contains(it.next()))
                {
                    return false;
                }
            }
            return true;
        }

        public virtual bool addAll(Collection c)
        {
            bool modified = false;
            Iterator it = c.iterator();
            while (it.hasNext())
            {
                if (add(it.next()))
                {
                    modified = true;
                }
            }
            return modified;
        }

        public virtual bool removeAll(Collection c)
        {
            bool modified = false;
            Iterator it = iterator();
            while (it.hasNext())
            {
                if (c.contains(it.next()))
                {
                    it.remove();
                    modified = true;
                }
            }
            return modified;
        }

        public virtual bool retainAll(Collection c)
        {
            bool modified = false;
            Iterator it = iterator();
            while (it.hasNext())
            {
                if (!c.contains(it.next()))
                {
                    it.remove();
                    modified = true;
                }
            }
            return modified;
        }

        public virtual void clear()
        {
            Iterator it = iterator();
            while (it.hasNext())
            {
                it.next();
                it.remove();
            }
        }

        /// <summary>Java's form: "[a, b, c]".</summary>
        public override string ToString()
        {
            return JavaCollections.toString(this, this);
        }
    }
}
