using System;

namespace lornevia.application.mirror.data.comparators
{
    /// <summary>
    /// This class is used to sort a set of data nodes
    /// by their relative locations. Could be extended to also use integrated reconstruction.
    /// </summary>
    [com.ms.vjsharp.cor.JavaInterfaces("1;java/util/Comparator;")]
    public class ComparatorLocation : java.util.Comparator 
    {
        /// <summary>The reverse sort flag.</summary>
        [com.ms.vjsharp.cor.JavaFlags(0)]
        public bool reverse;

        /// <summary>default constructor.</summary>
        public ComparatorLocation()
          : this(false)
        {
        }

        /// <summary>Build a reversable comparator.</summary>
        /// <param name="reverse">reverse flag</param>
        public ComparatorLocation(bool reverse)
        {
            // The flag is public and read on every comparison, so changing it after construction
            // takes effect for later sorts.
            this.reverse = reverse;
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
            // Both arguments must be DataSets; the cast throws for anything else, and null is not
            // handled.
            double d_1 = this.distance((lornevia.data.model.DataSet)o1);
            double d_2 = this.distance((lornevia.data.model.DataSet)o2);

            int result;
            // Positions closer than 0.0001 count as equal. For example, 12.00003 and 12.00007
            // compare as 0. This tolerance is not transitive, so long chains of nearly equal
            // positions can still compare unequal at the ends.
            if (java.lang.Math.abs(d_1 - d_2) < 0.0001)
            {
                result = 0;
            }
            else if (reverse)
            {
                // Reversal swaps the signs rather than negating, so equal positions stay 0 in both
                // directions.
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
        /// Find the location of the data node as viewed by the viewport.
        /// </summary>
        /// <param name="image">the image dataset to be examined.</param>
        /// <returns>the location of the image along its normal</returns>
        private double distance(lornevia.data.model.DataSet image)
        {
            // A new calculator is built for every call, so each comparison recomputes both
            // positions.
            lornevia.imaging.ImageCalculator imageCalc = new lornevia.imaging.ImageCalculator(image);
            lornevia.toolkit.utility.Vector[] vArray = imageCalc.patientposition();
            // The first vector is projected onto the cross product of the second and third, giving
            // a signed position along the image normal. For example, with the second and third
            // vectors (1,0,0) and (0,1,0), the normal is (0,0,1), so a first vector of (5,7,-30)
            // yields -30.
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
