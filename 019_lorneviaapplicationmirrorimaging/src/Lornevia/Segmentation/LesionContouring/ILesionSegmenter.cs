using System.Drawing;
using Lornevia.Segmentation.Framework;

namespace Lornevia.Segmentation.LesionContouring
{
    /// <summary>
    /// Outlines a lesion in a 2D image from a rough diameter, edits an outline by dragging one of
    /// its points, and carries an outline over to a neighbouring image. Images hold pixel values;
    /// the window (center, width) says which values are of interest.
    /// </summary>
    public interface ILesionSegmenter
    {
        /// <summary>SearchFixPointStep, EdgeCost or NonEdgeCost.</summary>
        void SetParam(string name, int value);

        /// <summary>LesionAppearance: "bright", "dark" or "mixed".</summary>
        void SetParam(string name, string value);

        /// <summary>The outline of the lesion whose rough diameter runs from start to end.</summary>
        void Segment(Image2D image, PointF start, PointF end, int windowCenter, int windowWidth, ref SegmentedItem result);

        /// <summary>
        /// The outline with its active point dragged to the edit point: the part between the fixed
        /// points that holds the active point is traced anew through the edit point.
        /// </summary>
        void EditContour(EditInfo editInfo, ref SegmentedItem result);

        /// <summary>
        /// The outline of the same lesion in another image, searched near the given outline and
        /// smoothed over smoothFactor neighbours on each side.
        /// </summary>
        void Propagate(SegmentedItem contour, Image2D image, int windowCenter, int windowWidth, int smoothFactor, ref SegmentedItem result);
    }
}
