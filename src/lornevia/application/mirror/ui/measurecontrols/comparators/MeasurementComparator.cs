/*
 * Orders measurements by one table column, chosen when the comparator is built. The object-level
 * compare handles identical and null references, then dispatches on the column id. Text columns
 * use ordinal string comparison and numeric columns use the null-aware helpers below.
 */
using java.util;

using lornevia.application.mirror.imaging.utilities;

namespace lornevia.application.mirror.ui.measurecontrols.comparators
{
    public class MeasurementComparator : Comparator
    {
        /// <summary>
        /// Column id from TableLayout.ColumnID; an id that matches no branch makes every pair
        /// compare equal.
        /// </summary>
        private int columnId;
        public MeasurementComparator(int columnId)
        {
            this.columnId = columnId;
        }

        public virtual int compare(object o1, object o2)
        {
            // The same reference, including two nulls, yields 0, and a null element sorts after
            // any non-null one. Any other argument must be a Measurement, or the cast throws.
            return o1 == o2 ? 0 : (o1 == null ? 1 : (o2 == null ? -1 : this.compare((Measurement)o1, (Measurement)o2)));
        }

        [com.ms.vjsharp.cor.JavaFlags(4)]
        public virtual int compare(Measurement measurement1, Measurement measurement2)
        {
            if (this.columnId == TableLayout.ColumnID.studyDate)
                return string.CompareOrdinal(measurement1.getStudyDate(), measurement2.getStudyDate());
            if (this.columnId == TableLayout.ColumnID.measurementType)
                return string.CompareOrdinal(measurement1.getDisplayMeasurementType(), measurement2.getDisplayMeasurementType());
            if (this.columnId == TableLayout.ColumnID.label)
            {
                // Ties are broken in this order: layer name, then lesion number, then set id, then
                // the layer's user info.
                int result = string.CompareOrdinal(LayerUtils.getLayerName(measurement1.getLayerId()), LayerUtils.getLayerName(measurement2.getLayerId()));
                if (result == 0)
                    result = this.compare(measurement1.getLesionNumber(), measurement2.getLesionNumber());
                if (result == 0)
                    result = string.CompareOrdinal(measurement1.getSetId(), measurement2.getSetId());
                if (result == 0)
                    result = string.CompareOrdinal(LayerUtils.getUserInfo(measurement1.getLayerId()), LayerUtils.getUserInfo(measurement2.getLayerId()));
                return result;
            }
            if (this.columnId == TableLayout.ColumnID.seriesDescription)
                return string.CompareOrdinal(measurement1.getSeriesDescription(), measurement2.getSeriesDescription());
            if (this.columnId == TableLayout.ColumnID.measurementValue)
                return this.compare(measurement1.getValue(), measurement2.getValue());
            if (this.columnId == TableLayout.ColumnID.diameter)
                return this.compare(measurement1.getDiameter(), measurement2.getDiameter());
            if (this.columnId == TableLayout.ColumnID.perpendicular)
                return this.compare(measurement1.getPerpendicular(), measurement2.getPerpendicular());
            if (this.columnId == TableLayout.ColumnID.height)
                return this.compare(measurement1.getHeight(), measurement2.getHeight());
            // Position gives no ordering, so all rows tie on this column.
            if (this.columnId == TableLayout.ColumnID.position)
                return 0;
            if (this.columnId == TableLayout.ColumnID.user)
                return string.CompareOrdinal(measurement1.getUserName(), measurement2.getUserName());
            if (this.columnId == TableLayout.ColumnID.min)
                return this.compare(measurement1.getMin(), measurement2.getMin());
            if (this.columnId == TableLayout.ColumnID.max)
                return this.compare(measurement1.getMax(), measurement2.getMax());
            if (this.columnId == TableLayout.ColumnID.mean)
                return this.compare(measurement1.getMean(), measurement2.getMean());
            return 0;
        }

        /// <summary>
        /// Returns -1, 0 or 1 by comparing rather than subtracting, so extreme values cannot
        /// overflow.
        /// </summary>
        private int compare(int val1, int val2)
        {
            return val1 < val2 ? -1 : (val1 > val2 ? 1 : 0);
        }

        /// <summary>
        /// A null value sorts after any number, so (2.0, null) gives -1. NaN compares neither less
        /// nor greater, so it ties with every value.
        /// </summary>
        private int compare(java.lang.Double d1, java.lang.Double d2)
        {
            return d1 == null ? (d2 == null ? 0 : 1) : (d2 == null ? -1 : (d1.doubleValue() < d2.doubleValue() ? -1 : (d1.doubleValue() > d2.doubleValue() ? 1 : 0)));
        }
    }
}
