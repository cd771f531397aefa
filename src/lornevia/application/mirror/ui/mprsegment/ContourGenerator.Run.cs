using System.Collections.Generic;
using lornevia.application.mirror.imaging.utilities;
using lornevia.data.model;
using Lornevia.Segmentation.LesionContouring;

namespace lornevia.application.mirror.ui.mprsegment
{
    public partial class ContourGenerator
    {
        /// <summary>
        /// The worker (queued by MPRSegmentCore): the 2D viewer's slices as a stack, the two MPR
        /// contours (graphic across x, graphic2 across y) resampled into it, the lesion segmenter
        /// (the current segmentation parameters, else the "MRBrain" one) contours every slice,
        /// and the contours are written into the slices' presentation states under the MPR
        /// contour's layer. The listener hears of the layer and contour number even when the
        /// segmentation fails, so the progress ends.
        /// </summary>
        public virtual void run()
        {
            DataSet annotation = getAnnotation((DataNode) this.graphic.aspects(this.contextAspect).get(807), this.graphic);
            string layerId = (annotation == null) ? "" : annotation.getStringAt(7340034, 0, "");
            int contourNumber = ContourUtils.getContourNumber(this.graphic);
            try
            {
                InputStack input = new InputStack(this, this.viewer);
                List<SegmentedMprImage> zStack = input.getZStack();
                ILesionSegmenter segmenter = SegmentationParameters.getInstance().getLesionSegmenter();
                if (segmenter == null)
                    segmenter = LesionSegmenterBuilder.Make("MRBrain");
                segmenter.SegmentMpr(zStack, input.getStack(this.graphic, true), input.getStack(this.graphic2, false));
                if (annotation != null)
                    input.createContours(zStack, annotation, this.graphic);
            }
            catch (System.Exception e)
            {
                lornevia.application.core.utilities.Log.getLogger(this).error("MPR segmentation failed: " + e);
            }
            this.listener.contoursGenerated(this.viewer, layerId, contourNumber);
        }

        /// <summary>The graphic annotation (of a presentation state) that holds a graphic.</summary>
        private static DataSet getAnnotation(DataNode presentation, DataSet graphic)
        {
            for (int i = 0; presentation != null && i < presentation.sizeOf(7340033, 0); ++i)
            {
                DataSet annotation = presentation.getDataSetAt(7340033, i);
                for (int j = 0; j < annotation.sizeOf(7340041, 0); ++j)
                    if (annotation.getDataSetAt(7340041, j) == graphic)
                        return annotation;
            }
            return null;
        }
    }
}
