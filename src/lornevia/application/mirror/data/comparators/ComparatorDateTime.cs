namespace lornevia.application.mirror.data.comparators
{
    /// <summary>
    /// This class implements the Comparator interface that allows a
    /// list of image DataNodes to be comparered to each other by
    /// Study date and Acquisition date/time in order to determine
    /// the sort order.
    /// </summary>
    [com.ms.vjsharp.cor.JavaInterfaces("1;java/util/Comparator;")]
    public class ComparatorDateTime : java.util.Comparator 
    {
        /// <summary>
        ///  This method sorts two DataNode images to each other based
        ///  on Study and Acquisition date/time.
        /// </summary>
        /// <param name="o1">first DataNode item to be sorted</param>
        /// <param name="o2">second DataNode item to be sorted</param>
        /// <returns>the results of the sort</returns>
        public virtual int compare(object o1, object o2)
        {
            int result = 0;
            // The same reference, including two nulls, is equal without reading any attributes.
            if (o1 == o2)
            {
                result = 0;
            }
            else if (o1 == null)
            {
                // Nulls sort after every non-null node, so a list with gaps keeps its images at
                // the front.
                result = 1;
            }
            else if (o2 == null)
            {
                result = -1;
            }
            else
            {
                // Both nodes must be DataSets with a DataSet parent; any other type throws a cast
                // exception here.
                lornevia.data.model.DataNode node1 = (lornevia.data.model.DataNode)o1;
                lornevia.data.model.DataNode node2 = (lornevia.data.model.DataNode)o2;

                lornevia.data.model.DataNode parent1 = node1.getParent();
                lornevia.data.model.DataNode parent2 = node2.getParent();

                // A missing attribute reads as an empty string, which sorts before any non-empty
                // value.
                string studyDate1 = parent1.getStringAt(0x00080020, 0, "");
                string studyDate2 = parent2.getStringAt(0x00080020, 0, "");
                string studyTime1 = parent1.getStringAt(0x00080030, 0, "");
                string studyTime2 = parent2.getStringAt(0x00080030, 0, "");

                // Dates and times are compared as text, which gives chronological order only while
                // both values share the same fixed-width digit format.
                result = com.ms.vjsharp.lang.StringImpl.compareTo(studyDate1, studyDate2);
                if (result == 0)
                {
                    result = com.ms.vjsharp.lang.StringImpl.compareTo(studyTime1, studyTime2);
                }

                // Acquisition date and time only break ties between images whose studies started
                // at the same moment.
                if (result == 0)
                {
                    string acquisitionDate1 = node1.getStringAt(0x00080021, 0, "");
                    string acquisitionDate2 = node2.getStringAt(0x00080021, 0, "");
                    string acquisitionTime1 = node1.getStringAt(0x00080031, 0, "");
                    string acquisitionTime2 = node2.getStringAt(0x00080031, 0, "");

                    result = com.ms.vjsharp.lang.StringImpl.compareTo(acquisitionDate1, acquisitionDate2);
                    if (result == 0)
                    {
                        result = com.ms.vjsharp.lang.StringImpl.compareTo(acquisitionTime1, acquisitionTime2);
                    }

                    // The series UID is the last tie-breaker, keeping images of different series
                    // from mixing when all dates and times match.
                    if (result == 0)
                    {
                        string seriesInstanceUid1 = node1.getStringAt(0x0020000E, 0, "");
                        string seriesInstanceUid2 = node2.getStringAt(0x0020000E, 0, "");

                        result = com.ms.vjsharp.lang.StringImpl.compareTo(seriesInstanceUid1, seriesInstanceUid2);
                    }
                }
            }
            // Zero here means the images are in the same series with equal timestamps; their
            // relative order is left to the sort.
            return result;
        }
        [com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
        [com.ms.vjsharp.cor.JavaFlags(4227077)]
        public virtual object MemberwiseClone()
        {
            // This call is made only for its Java clone checks; its return value is discarded and
            // the memberwise copy is returned instead.
            com.ms.vjsharp.lang.ObjectImpl.clone(this);
            return base.MemberwiseClone();
        }

        [com.ms.vjsharp.cor.JavaFlags(4227073)]
        public override string ToString()
        {
            // Uses the Java-style Object.toString text rather than the .NET default.
            return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
        }
    }
}
