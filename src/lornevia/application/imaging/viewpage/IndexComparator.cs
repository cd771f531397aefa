namespace lornevia.application.imaging.viewpage
{
    /// <summary>
    /// Orders data sets by their index attribute (config:index); a data set without one sorts
    /// after every indexed one, whichever the order.
    /// </summary>
    public class IndexComparator : java.util.Comparator
    {
        public sealed class Order
        {
            public const int ASCENDING = 1;
            public const int DESCENDING = -1;
        }

        private readonly int order;

        public IndexComparator(int order)
        {
            this.order = order;
        }

        public virtual int compare(object o1, object o2)
        {
            lornevia.data.model.DataSet d1 = (lornevia.data.model.DataSet) o1;
            lornevia.data.model.DataSet d2 = (lornevia.data.model.DataSet) o2;
            bool has1 = d1.contains(lornevia.data.Config.index);
            bool has2 = d2.contains(lornevia.data.Config.index);
            if (!has1 || !has2)
            {
                return has1 == has2 ? 0 : (has1 ? -1 : 1);
            }
            int i1 = d1.getIntAt(lornevia.data.Config.index, 0, 0);
            int i2 = d2.getIntAt(lornevia.data.Config.index, 0, 0);
            return order * (i1 < i2 ? -1 : (i1 == i2 ? 0 : 1));
        }
    }
}
