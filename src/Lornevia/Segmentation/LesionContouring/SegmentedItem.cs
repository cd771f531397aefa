using System.Drawing;

namespace Lornevia.Segmentation.LesionContouring
{
    /// <summary>
    /// A closed outline (its points in order) and the indices of the points that an edit keeps in
    /// place.
    /// </summary>
    public class SegmentedItem
    {
        private PointF[] contour;
        private int[] fixedPoints;

        public SegmentedItem() : this(new PointF[0], new int[0])
        {
        }

        public SegmentedItem(PointF[] contour) : this(contour, new int[0])
        {
        }

        public SegmentedItem(PointF[] contour, int[] fixedPoints)
        {
            this.contour = contour;
            this.fixedPoints = fixedPoints;
        }

        public PointF[] GetContour()
        {
            return contour;
        }

        public int[] FixedPoints
        {
            get { return fixedPoints; }
            set { fixedPoints = value; }
        }
    }
}
