/*
 * Picks, from a set of PR series, the newest one whose presentation states reference a given
 * series. Each candidate is first filtered by hasReference. getAttribute then reads its series
 * date and time, from the series itself or from its first child, and these are compared as strings
 * to keep the most recent.
 */
using lornevia.application.data.utilities;
using lornevia.data.dicom;
using lornevia.data.model;

namespace lornevia.application.mirror.data.utilities
{
    public class PresentationUtils
    {
        /// <summary>
        /// The first referencing series is taken whatever its date. A later one replaces it only
        /// with a non-empty date that sorts higher, or with the same date and a non-empty, higher
        /// time. Equal dates and times keep the earlier series, and null is returned when no series
        /// references the UID.
        /// </summary>
        public static DataNode getMostRecentPRSeries(DataEntity[] prSeriesArray, string seriesInstanceUid)
        {
            DataNode mostRecentSeries = null;
            string newest = "";
            string latest = "";
            for (int i = 0; i < prSeriesArray.Length; ++i)
            {
                var prSeries = (DataNode) prSeriesArray[i];
                if (hasReference(prSeries, seriesInstanceUid))
                {
                    string seriesDate = getAttribute(prSeries, Dicom.SeriesDate);
                    string seriesTime = getAttribute(prSeries, Dicom.SeriesTime);
                    if (mostRecentSeries == null)
                    {
                        mostRecentSeries = prSeries;
                        newest = seriesDate;
                        latest = seriesTime;
                    }
                    else if (!seriesDate.Equals(""))
                    {
                        // Dates and times are compared as plain strings, which follows
                        // chronological order only while the values share one fixed-width format.
                        if (seriesDate.CompareTo(newest) == 0)
                        {
                            if (!seriesTime.Equals("") && seriesTime.CompareTo(latest) > 0)
                            {
                                mostRecentSeries = prSeries;
                                newest = seriesDate;
                                latest = seriesTime;
                            }
                        }
                        else if (seriesDate.CompareTo(newest) > 0)
                        {
                            mostRecentSeries = prSeries;
                            newest = seriesDate;
                            latest = seriesTime;
                        }
                    }
                }
            }
            return mostRecentSeries;
        }

        private static bool hasReference(DataNode prSeries, string seriesInstanceUid)
        {
            // Looks through the referenced series sequence of every child; a single matching item
            // anywhere is enough.
            for (int i = 0; i < prSeries.children().size(); ++i)
            {
                var pState = (DataSet) prSeries.children().get(i);
                for (int j = 0; j < pState.sizeOf(Dicom.ReferencedSeriesSequence, 0); ++j)
                {
                    DataSet reference = pState.getDataSetAt(Dicom.ReferencedSeriesSequence, j);
                    string testUid = reference.getStringAt(Dicom.SeriesInstanceUid, 0, "");
                    if (seriesInstanceUid.Equals(testUid))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        private static string getAttribute(DataNode series, int tag)
        {
            string result;
            // The series-level value wins; otherwise the first child image or its P10 data is
            // asked, and the result is "" when neither has a value.
            if (series.sizeOf(tag, 0) > 0)
            {
                result = series.getStringAt(tag, 0, "");
            }
            else
            {
                if (series.children().size() > 0)
                {
                    var image = (DataNode) series.children().get(0);
                    DataAttribute attr = DataModelUtil.getAttributeFromImageOrP10(image, tag);
                    if ((attr != null) && (attr.size() > 0))
                    {
                        result = ((string) attr.getAt(0));
                        return result;
                    }
                }
                result = "";
            }
            return result;
        }
    }
}
