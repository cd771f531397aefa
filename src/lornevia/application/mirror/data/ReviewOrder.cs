using lornevia.data;
using lornevia.data.model;
namespace lornevia.application.mirror.data
{
    /// <summary>
    /// Sets load priority in the order the sequence lists its members.
    /// </summary>
    public class ReviewOrder : AbstractLoadMaster.Order
    {
        private bool firstIfNewItem;
        private bool lastIfNewItem;
        private bool metricAsDefinedOrder;
        private bool instanceDifference;
        private bool loadIndex;
        private readonly java.util.Comparator instances = new lornevia.application.mirror.data.comparators.ComparatorInstance();

        /// <summary>An image not yet given a load index (a new item) loads before those that have one.</summary>
        public virtual void useFirstIfNewItem(bool first)
        {
            firstIfNewItem = first;
        }

        /// <summary>An image not yet given a load index (a new item) loads after those that have one.</summary>
        public virtual void useLastIfNewItem(bool last)
        {
            lastIfNewItem = last;
        }

        /// <summary>The lower metric loads first, so images load in the order assign defined.</summary>
        public virtual void useMetricAsDefinedOrder()
        {
            metricAsDefinedOrder = true;
        }

        /// <summary>Images of equal metric load by instance (and frame) number.</summary>
        public virtual void useInstanceDifference()
        {
            instanceDifference = true;
        }

        /// <summary>The metric is the load index that assign gives; otherwise all images weigh the same.</summary>
        public virtual void useLoadIndex()
        {
            loadIndex = true;
        }

        override public int compare(object o1, object o2)
        {
            bool new1 = ((DataSet) o1).getAspect(outer, Rank) == null;
            bool new2 = ((DataSet) o2).getAspect(outer, Rank) == null;
            if (new1 != new2 && (firstIfNewItem || lastIfNewItem))
            {
                return new1 == firstIfNewItem ? -1 : 1;
            }
            int result = !loadIndex ? 0 : metricAsDefinedOrder ? rank(o1) - rank(o2) : base.compare(o1, o2);
            if (result == 0 && instanceDifference)
            {
                result = instances.compare(o1, o2);
            }
            return result;
        }

        override public void assign(ImageSequence sequence)
        {
            assign(sequence, 0);
        }

        /// <summary>
        /// Each image gets the next number, starting at ord; for example ord 10 over three images
        /// gives 10, 11 and 12.
        /// </summary>
        public virtual void assign(ImageSequence sequence, int ord)
        {
            for ( java.util.Iterator j = sequence.members().iterator() ; j.hasNext() ;)
            {
                DataNode image = (DataNode) j.next();
                assign(image, ord++);
            }
        }
    }
}
