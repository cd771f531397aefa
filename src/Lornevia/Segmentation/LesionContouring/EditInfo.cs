using System.Drawing;
using Lornevia.Segmentation.Framework;

namespace Lornevia.Segmentation.LesionContouring
{
    /// <summary>
    /// One edit of an outline: the outline, its image and window, the point being dragged and
    /// where it is dragged to.
    /// </summary>
    public class EditInfo
    {
        public readonly SegmentedItem Item;
        public readonly Image2D Image;
        public readonly int ActiveIndex;
        public readonly PointF EditPoint;
        public readonly int WindowCenter;
        public readonly int WindowWidth;

        public EditInfo(SegmentedItem item, Image2D image, int activeIndex, PointF editPoint, int windowCenter, int windowWidth)
        {
            Item = item;
            Image = image;
            ActiveIndex = activeIndex;
            EditPoint = editPoint;
            WindowCenter = windowCenter;
            WindowWidth = windowWidth;
        }
    }
}
