using System.Collections.Generic;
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

        /// <summary>
        /// The outline of the lesion in each slice of zStack, from its outlines in the MPR planes
        /// across the stack: xStack holds planes at a column of the slices (their image across
        /// the slices' rows), yStack planes at a row (across the columns); a plane image's rows
        /// are the slices' ZIndex. A slice that no plane outline reaches keeps no outline.
        /// </summary>
        void SegmentMpr(List<SegmentedMprImage> zStack, List<SegmentedMprImage> xStack, List<SegmentedMprImage> yStack);
    }
}
