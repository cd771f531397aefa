using System.Drawing;
using Lornevia.Segmentation.LesionContouring;
using lornevia.core;
using lornevia.data.model;
using lornevia.application.data;
using lornevia.application.imaging.utilities;

namespace lornevia.application.mirror.imaging.utilities
{
    public partial class ContourUtils
    {
        /// <summary>
        /// Aspect keys (imaging context) under which a contour keeps its annotation, image and
        /// presentation; the annotation keeps its viewer under MAIN_VIEWER in its own context.
        /// </summary>
        public const int CONTOURED_OVERLAY = 800, CURRENT_IMAGE = 806, CURRENT_PRESENTATION = 807, MAIN_VIEWER = 809;

        /// <summary>
        /// Makes the graphic a contour (a polygon without constraint) through the given points.
        /// </summary>
        private static void setContour(DataSet graphic, PointF[] points)
        {
            float[] data = new float[2 * points.Length];
            for (int i = 0; i < points.Length; i++)
            {
                data[2 * i] = points[i].X;
                data[2 * i + 1] = points[i].Y;
            }
            graphic.beginUpdate();
            try
            {
                graphic.setAt(PrivateAttributes.graphicType, 0, "POLYGON");
                if (graphic.contains(PrivateAttributes.graphicSubType))
                    graphic.remove(PrivateAttributes.graphicSubType);
                graphic.set(PrivateAttributes.graphicData, data);
                graphic.setAt(PrivateAttributes.numberOfGraphicPoints, 0, points.Length);
            }
            finally
            {
                graphic.endUpdate();
            }
        }

        private partial class Generator
        {
            /// <summary>
            /// Outlines the lesion whose rough diameter runs from the start to the end point and
            /// makes the parameters' graphic that outline; the first time it also gets the next
            /// contour number of its layer and a label with the layer name. The listener gets the
            /// graphic, or null when the outline could not be made.
            /// </summary>
            public virtual void run()
            {
                DataSet graphic = @params.graphic;
                try
                {
                    SegmentedItem item = new SegmentedItem();
                    @params.lesionSegmenter.Segment(@params.getImage2D(), new PointF((float)startPoint.getX(), (float)startPoint.getY()), new PointF((float)endPoint.getX(), (float)endPoint.getY()), @params.getWindowCenter(), @params.getWindowWidth(), ref item);
                    setContour(graphic, item.GetContour());
                    if (!graphic.contains(PrivateAttributes.contourNumber))
                    {
                        string layerId = @params.graphicAnnotation.getStringAt(7340034, 0, "");
                        int number = @params.lesionManager != null && ImageUtils.isMPRImage(@params.image) && @params.lesionManager.isAssociateMPRLesionToPlane() ? getNextMPRContourNumber(@params.lesionManager, @params.image, @params.presentation, layerId) : getNextContourNumber(@params.presentation, layerId);
                        setContourNumber(@params.graphicAnnotation, graphic, null, number);
                        generateLabel(@params.graphicAnnotation, graphic, layerName);
                    }
                    else
                    {
                        DataSet label = GraphicUtils.findLabel(graphic);
                        if (label != null)
                            setAttachmentIndex(graphic, label);
                    }
                }
                catch (System.Exception e)
                {
                    cw.logger.error("Contour generation failed: " + e.Message);
                    graphic = null;
                }
                listener.contourGenerated(graphic);
            }
        }

        private partial class Propagator
        {
            /// <summary>
            /// Outlines the lesion in the next image, searched near the next graphic (the current
            /// contour as it lies in the next image's matrix): a copy of it becomes a contour of a
            /// new annotation on the current contour's layer in the next presentation, with the
            /// current contour's number, a label with the layer name and this utility's mark
            /// (Aspects.propagatedContour) of the contour it came from. The listener gets it, or
            /// null when the outline could not be made.
            /// </summary>
            public virtual void run()
            {
                DataSet graphic = null;
                try
                {
                    GenerationParameters parameters = new GenerationParameters(nextImage, nextPresentation, currentGraphicAnnotation, currentGraphic, Mode.mrct1, null);
                    SegmentedItem item = new SegmentedItem();
                    parameters.lesionSegmenter.Propagate(new SegmentedItem(graphicPoints(nextGraphic)), parameters.getImage2D(), parameters.getWindowCenter(), parameters.getWindowWidth(), smoothFactor, ref item);

                    string layerId = currentGraphicAnnotation.getStringAt(7340034, 0, "");
                    DataEntity[] layers = nextPresentation.select(".//dicom:GraphicLayer[dicom:graphicLayer='" + layerId + "']");
                    if (layers == null || layers.Length == 0)
                    {
                        DataSet layer = ContextBroker.infospace().createDataSet(lornevia.data.dicom.Dicom.GraphicLayer);
                        layer.setAt(7340034, 0, layerId);
                        layer.setAt(7340130, 0, 1);
                        nextPresentation.add(7340128, layer);
                    }
                    DataSet annotation = GraphicUtils.getGraphicAnnotation(nextPresentation);
                    annotation.setAt(7340034, 0, layerId);
                    annotation.setAt(PrivateAttributes.graphicAnnotationType, 0, currentGraphicAnnotation.getIntAt(PrivateAttributes.graphicAnnotationType, 0, 0));
                    annotation.setAt(PrivateAttributes.graphicElementType, 0, "contour");
                    annotation.setAspect(annotation, MAIN_VIEWER, viewer);

                    graphic = (DataSet)nextGraphic.copy();
                    setContour(graphic, item.GetContour());
                    graphic.setAspect(contextAspect, CONTOURED_OVERLAY, annotation);
                    graphic.setAspect(contextAspect, CURRENT_IMAGE, nextImage);
                    graphic.setAspect(contextAspect, CURRENT_PRESENTATION, nextPresentation);
                    graphic.setAspect(cx, Aspects.propagatedContour, currentGraphic);
                    setContourNumber(annotation, graphic, null, getContourNumber(currentGraphic));
                    generateLabel(annotation, graphic, layerName);
                    annotation.add(7340041, graphic);
                }
                catch (System.Exception e)
                {
                    cx.logger.error("Contour propagation failed: " + e.Message);
                    graphic = null;
                }
                listener.contourGenerated(graphic);
            }

            private static PointF[] graphicPoints(DataSet graphic)
            {
                float[] data = (float[])graphic.get(PrivateAttributes.graphicData).toArray();
                PointF[] points = new PointF[data.Length / 2];
                for (int i = 0; i < points.Length; i++)
                    points[i] = new PointF(data[2 * i], data[2 * i + 1]);
                return points;
            }
        }
    }
}
