// Stand-in for the J# runtime (vjslib): java.util.AbstractSet, with Java's set equals and hashCode.
namespace java.util
{
    public abstract class AbstractSet : AbstractCollection, Set
    {
        protected AbstractSet()
        {
        }

        public override bool Equals(object o)
        {
            return JavaCollections.setEquals(this, o);
        }

        public override int GetHashCode()
        {
            return JavaCollections.setHashCode(this);
        }

        public override bool removeAll(Collection c)
        {
            bool modified = false;
            if (size() > c.size())
            {
                Iterator i = c.iterator();
                while (i.hasNext())
                {
                    if (remove(i.next()))
                    {
                        modified = true;
                    }
                }
            }
            else
            {
                Iterator i = iterator();
                while (i.hasNext())
                {
                    if (c.contains(i.next()))
                    {
                        i.remove();
                        modified = true;
                    }
                }
            }
            return modified;
        }
    }
}
