namespace lornevia.application.mirror.data.comparators
{
    /// <summary>
    /// This DataNode comparator sorts MR images by Instance and then Frame.
    /// </summary>
    [com.ms.vjsharp.cor.JavaInterfaces("1;java/util/Comparator;")]
    public class ComparatorInstance : java.util.Comparator 
    {
        /// <summary>
        /// Each sub-comparator gets the same reverse flag, so reversal is applied inside them
        /// rather than by negating the result here.
        /// </summary>
        private readonly lornevia.application.data.comparators.ComparatorAttributeInteger instanceComparator;
        private readonly lornevia.application.data.comparators.ComparatorAttributeInteger frameComparator;

        /// <summary>The reverse sort flag.</summary>
        [com.ms.vjsharp.cor.JavaFlags(0)]
        public bool reverse;

        /// <summary>Construct a comparator.</summary>
        public ComparatorInstance()
          : this(false)
        {
        }

        /// <summary>Construct a reversable comparator.</summary>
        /// <param name="reverse">optional reverse flag</param>
        public ComparatorInstance(bool reverse)
        {
            this.reverse = reverse;
            // The instance number decides the order first.
            instanceComparator = new lornevia.application.data.comparators.ComparatorAttributeInteger(0x00200013, 0, reverse);
            // The frame number is compared only when instance numbers are equal, ordering frames
            // within a multi-frame instance.
            frameComparator = new lornevia.application.data.comparators.ComparatorAttributeInteger(0x2001107C, 0, reverse);
        }

        /// <summary>
        /// Implement the Comparator interface.
        /// </summary>
        /// <param name="o1">first object to compare - data node</param>
        /// <param name="o2">second object to compare - data node</param>
        /// <returns>int result of comparison</returns>
        public virtual int compare(object o1, object o2)
        {
            // A non-zero instance result is final; the frame attribute is read only on a tie.
            int result = instanceComparator.compare(o1, o2);
            if (result == 0)
            {
                result = frameComparator.compare(o1, o2);
            }
            return result;
        }

        [com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
        [com.ms.vjsharp.cor.JavaFlags(4227077)]
        public virtual object MemberwiseClone()
        {
            com.ms.vjsharp.lang.ObjectImpl.clone(this);
            return base.MemberwiseClone();
        }

        [com.ms.vjsharp.cor.JavaFlags(4227073)]
        public override string ToString()
        {
            return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
        }
    }
}
