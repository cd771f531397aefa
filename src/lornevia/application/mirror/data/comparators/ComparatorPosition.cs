namespace lornevia.application.mirror.data.comparators
{
    /// <summary>
    /// This class is used to sort a set of data nodes based on image position.
    /// Unlike ComparatorLocation, it only treats exactly equal positions as the same.
    /// If the position is the same exaclty, then it uses the instance comparator.
    /// </summary>
    [com.ms.vjsharp.cor.JavaInterfaces("1;java/util/Comparator;")]
    public class ComparatorPosition : java.util.Comparator 
    {
        private readonly ComparatorInstance instanceComparator;

        /// <summary>The reverse sort flag.</summary>
        [com.ms.vjsharp.cor.JavaFlags(0)]
        public bool reverse;

        /// <summary>Construct default comparator.</summary>
        public ComparatorPosition()
          : this(false)
        {
        }

        /// <summary>Construct a reversible comparator.</summary>
        /// <param name="reverse">reverse flag</param>
        public ComparatorPosition(bool reverse)
        {
            this.reverse = reverse;
            instanceComparator = new lornevia.application.mirror.data.comparators.ComparatorInstance(reverse);
        }

        /// <summary>
        /// This method is implemented for the java Comparator interface.
        /// Argument are cast into DataSet types before being passed to the distance
        /// method.
        /// </summary>
        /// <param name="o1">the first data node</param>
        /// <param name="o2">the second data node</param>
        /// <returns>an integer indicating the results of the comparison</returns>
        public virtual int compare(object o1, object o2)
        {
            // Unlike ComparatorLocation, this class has no tolerance, so positions that differ
            // only by rounding error sort as distinct.
            int result = 0;
            double d_1 = this.distance((lornevia.data.model.DataSet)o1);
            double d_2 = this.distance((lornevia.data.model.DataSet)o2);
            // Only exactly equal doubles fall through to the instance and frame order, which
            // already honours the same reverse flag.
            if (d_1 == d_2)
            {
                result = instanceComparator.compare(o1, o2);
            }
            else if (reverse)
            {
                // Reversal swaps the signs for distinct positions; the tie-break case carries
                // reversal through the instance comparator.
                if (d_1 < d_2)
                {
                    result = 1;
                }
                else
                {
                    result = -1;
                }
            }
            else if (d_1 < d_2)
            {
                result = -1;
            }
            else
            {
                result = 1;
            }
            return result;
        }

        /// <summary>
        /// Find the position of the data node as viewed by the viewport.
        /// </summary>
        /// <param name="image">the image dataset to be examined.</param>
        /// <returns>the position of the image along its normal</returns>
        private double distance(lornevia.data.model.DataSet image)
        {
            // Both arguments must be DataSets, or the cast in compare throws.
            lornevia.imaging.ImageCalculator imageCalc = new lornevia.imaging.ImageCalculator(image);
            lornevia.toolkit.utility.Vector[] vArray = imageCalc.patientposition();
            // This is the same signed distance along the normal that ComparatorLocation uses, so
            // both classes order unequal positions identically.
            return vArray[1].vectorproduct(vArray[2]).scalarproduct(vArray[0]);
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
