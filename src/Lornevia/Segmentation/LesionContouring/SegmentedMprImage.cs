using System.Drawing;
using Lornevia.Segmentation.Framework;

namespace Lornevia.Segmentation.LesionContouring
{
    /// <summary>
    /// One slice of an MPR stack to be segmented: its image, its position in the stack and its
    /// outline (none yet when null).
    /// </summary>
    public class SegmentedMprImage
    {
        public readonly Image2D Image;
        public readonly double ZIndex;
        public SegmentedItem Item;

        public SegmentedMprImage(Image2D image, double zIndex, SegmentedItem item)
        {
            Image = image;
            ZIndex = zIndex;
            Item = item;
        }

        public PointF[] Contour
        {
            get { return Item != null ? Item.GetContour() : null; }
        }
    }
}
