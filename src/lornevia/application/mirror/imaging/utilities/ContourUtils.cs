/*
 * Provides helpers for lesion contours and their labels in presentation-state data sets, plus a
 * shared instance that runs contour generation and propagation in the background. Static helpers
 * read polygon coordinates and bounding boxes, classify a graphic by its private attributes
 * (contour, annotation, lesion, crosshair, nontarget), and choose contour numbers per layer. Label
 * text follows one convention: an optional measurement number, then the label, then a contour
 * number and, on hidden layers, a localized exclude suffix. Each add helper has a remove helper
 * that undoes it, so labels can be renumbered in place. Image2Modality and GenerationParameters
 * turn an image into a 16-bit modality image, with a matching window, for the segmenter used by
 * the queued Generator.
 */
using System;
using System.Collections;
using lang = System;
using System.Drawing;
using primitive = System.Single;
using Lornevia.Segmentation.LesionContouring;
using boolean = System.Boolean;
using Lornevia.Segmentation.Framework;
using Math = java.lang.Math;
using lornevia.util;
using lornevia.data.model;
using lornevia.imaging.viewer;
using lornevia.application.imaging.utilities;
using Float = System.Single;
using Convert = System.Convert;
using IList = System.Collections.IList;
using lornevia.toolkit.imaging;
using java.awt.geom;
using System.Reflection;
using lornevia.core;
using lornevia.toolkit.utility;
using System.Drawing.Drawing2D;
using java.lang;
using NegativeArraySizeException = java.lang.NegativeArraySizeException;
using StringBuffer = java.lang.StringBuffer;
using lornevia.application.core.interfaces;
using lornevia.imaging;
using lornevia.application.mirror.data.utilities;
using lornevia.application.core.utilities;
using lornevia.application.data;

namespace lornevia.application.mirror.imaging.utilities
{
    /**
    * Utility class to handle drawing contours
    */
    public partial class ContourUtils : lornevia.data.model.Context
    {
        public class Mode
        {
            public const System.String mrct1 = "snake1";
            public const System.String mrct2 = "MRCT2";
            private ContourUtils cu;
            public Mode(ContourUtils a)
            {
                this.cu = a;
                if (a == null)
                    com.ms.vjsharp.lang.ObjectImpl.getClass(a);
            }
            public new virtual object MemberwiseClone()
            {
                com.ms.vjsharp.lang.ObjectImpl.clone(this);
                return base.MemberwiseClone();
            }
            public override System.String ToString()
            {
                return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
            }
        }

        public class Aspects
        {
            public const int fixedPoints = 0;
            public const int segmentationInProgress = 1;
            public const int propagatedContour = 2;
            private ContourUtils cv;
            public Aspects(ContourUtils a)
            {
                this.cv = a;
                if (a == null)
                    com.ms.vjsharp.lang.ObjectImpl.getClass(a);
            }
            public new virtual object MemberwiseClone()
            {
                com.ms.vjsharp.lang.ObjectImpl.clone(this);
                return base.MemberwiseClone();
            }
            public override System.String ToString()
            {
                return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
            }
        }

        ///
        ///<summary>Returns all of the coordinates stored in the contour as a list of points</summary>
        ///<param name="contour">A contour datanode</param>
        ///<return>A list of points</returns>
        ///
        public static PointF[] getContourPoints(DataSet contour)
        {
            PointF[] points = null;
            if (contour != null)
            {
                // Only ROIs typed polygon or rectangle (case-insensitive) are converted; any other
                // type, or a missing type (read as ""), leaves points null.
                System.String type = (System.String)contour.getStringAt(PrivateAttributes.roiType, 0, "");
                if (com.ms.vjsharp.lang.StringImpl.equalsIgnoreCase("polygon", type) || com.ms.vjsharp.lang.StringImpl.equalsIgnoreCase("rectangle", type))
                {
                    // The ROI data is a flat x,y list; for example [10,20,30,40] becomes the
                    // points (10,20) and (30,40), and an odd trailing value is dropped by the
                    // integer division.
                    Float[] coordinates = (Float[])contour.get(PrivateAttributes.roiData).toArray();
                    points = new PointF[coordinates.Length / 2];
                    for (System.Int32 i = 0; i < points.Length; i++)
                    {
                        points[i] = new PointF(coordinates[2 * i], coordinates[2 * i + 1]);
                    }
                }
            }
            return points;
        }

        ///
        ///<summary>Calculates the bounding box for a DataSet</summary>
        ///<param name="contour">The dataset, e.g. a contour or a graphic</param>
        ///<return>The edges coordinates of the bounding box in the form {x1,y1,x2,y2} where x1 and y1 are the lowest x and y coordinate of the dataset respectively and x2 and y2 are the highest x and y coordinate of the dataset respectively. Returns null if the dataset is null.</returns>
        ///
        public static float[] boundingBox(DataSet contour)
        {
            // Null propagates through: a null contour or a non-polygon ROI gives null points, and
            // the private overload then returns null.
            return boundingBox(getContourPoints(contour));
        }

        /// <summary>
        /// Scans every point once and widens a box that starts inverted, so the first point always
        /// replaces all four edges.
        /// </summary>
        private static float[] boundingBox(PointF[] points)
        {
            float[] bBox = null;
            if (points != null)
            {
                // For an empty, non-null array the loop never runs, and the result stays
                // {Single.MaxValue, Single.MaxValue, Single.MinValue, Single.MinValue}, with the
                // minimum edges above the maximum edges.
                bBox = new float[4];
                bBox[0] = System.Single.MaxValue;
                bBox[1] = System.Single.MaxValue;
                bBox[2] = System.Single.MinValue;
                bBox[3] = System.Single.MinValue;
                // Example: points (3,5) and (1,8) give x range 1..3 and y range 5..8, returned as
                // {1,5,3,8}.
                for (int i = 0; i < points.Length; i++)
                {
                    float x = points[i].X;
                    float y = points[i].Y;
                    if (x < bBox[0])
                        bBox[0] = x;
                    if (x > bBox[2])
                        bBox[2] = x;
                    if (y < bBox[1])
                        bBox[1] = y;
                    if (y > bBox[3])
                        bBox[3] = y;
                }
            }
            return bBox;
        }

        ///
        ///<summary>Generates a lesion contour with measurement endpoints being the top
        ///<p>and bottom boundaries of the rough measurement. Note that the startPoint</p>
        ///<p>and endPoint coordinates are in image or modality coordinate space.</p></summary>
        ///<param name="params">Generation parameters</param>
        ///<param name="startPoint">In the source image or modality image coordinate space.</param>
        ///<param name="endPoint">In the source image or modality image coordinate space.</param>
        ///<param name="listener">The object that caller of this method may supply to receive notification of the contour generated.</param>
        ///<param name="layerName">The layer the resultant contour will go onto. </param>
        ///
        public virtual void generateContour(GenerationParameters @params, Point2D startPoint, Point2D endPoint, Listener listener, System.String layerName)
        {
            // The worker pool is created on first use and shared with propagateContour, so both
            // kinds of work go through the same queue.
            if (pool == null)
                pool = new SyncThreadPool();
            // The Generator captures the parameters and endpoints at queue time, and the listener
            // is the only route by which the caller gets the result.
            pool.queueWorkItem(new Generator(this, @params, startPoint, endPoint, listener, layerName));
        }


        ///
        ///<summary>Generates a lesion contour that has one extent being the start and</summary>
        ///<summary></param>ending of the rough measurement.</param>
        ///<param name="params">Generation parameters</param>
        ///<param name="graphic">A point graphic dataset indicating where the contour should be generated.</param>
        ///<param name="listener">The object that caller of this method may supply to receive notification of the contour generated.</param>
        ///<param name="layerName">The layer the resultant contour will go onto. </param>
        ///
        public virtual void generateContour(GenerationParameters @params, DataSet graphic, Listener listener, System.String layerName)
        {
            // The graphic data must hold at least four floats; the first pair becomes the start
            // point and the second pair the end point, and any further points are ignored.
            Float[] coords = (Float[])graphic.get(PrivateAttributes.graphicData).toArray();
            Point2D startPoint = new Point2D.Float(coords[0], coords[1]);
            Point2D endPoint = new Point2D.Float(coords[2], coords[3]);
            generateContour(@params, startPoint, endPoint, listener, layerName);
        }

        ///
        ///<summary>Propagates a contour between images. If the next image has no contour but</summary>
        ///<summary></param>can contain one, a contour will be generated.</param>
        ///<summary>This is a heavy operation and as such can be called asynchronously. Note that no</summary>
        ///<summary></param>graphic will be drawn unless the propagator listens explicitly listens to contourPropagated</param>
        ///<param name="nextImage">An untransformed modality image node</param>
        ///<param name="nextGraphic">A contour graphic dataset in the graphic of the pres of the next image</param>
        ///<param name="currentImage">A modality image which currently has a valid contour</param>
        ///<param name="currentGraphic">The graphic dataset of the contour to be propagated.</param>
        ///<param name="listener">Called when the propagation is finished or something goes wrong</param>
        ///<param name="viewer">Just hang to ensure it doesn't get garbage collected before we're done. </param>
        ///<param name="layerName">The layer the resultant contour will go onto. </param>
        ///
        public virtual void propagateContour(DataNode nextImage, DataNode nextPresentation, DataSet nextGraphic, DataNode currentImage, DataNode currentPresentation, DataSet currentGraphicAnnotation, DataSet currentGraphic, Listener listener, Viewer viewer, System.String layerName)
        {
            // Shares the lazily created pool with generateContour.
            if (pool == null)
                pool = new SyncThreadPool();
            // The current smoothing factor is copied into the Propagator now, so a later change to
            // propagationSmoothingFactor does not affect work already queued.
            pool.queueWorkItem(new Propagator(this, nextImage, nextPresentation, nextGraphic, currentImage, currentPresentation, currentGraphicAnnotation, currentGraphic, listener, viewer, propagationSmoothingFactor, layerName));
        }

        /// <summary>
        /// Converts one image's stored pixel values into a 16-bit modality image, with the pixel
        /// range fixed at construction and padding pixels excluded from the minimum or maximum
        /// where possible.
        /// </summary>
        public class Image2Modality
        {
            private DataSet modalityGl;
            private DataNode image;
            public virtual double getMinPixelValue()
            {
                return minPixelValue;
            }
            public virtual double getMaxPixelValue()
            {
                return maxPixelValue;
            }
            public virtual double getModalityMin()
            {
                return modalityMin;
            }
            public virtual double getModalityMax()
            {
                return modalityMax;
            }
            private double minPixelValue;
            private double maxPixelValue;
            private double modalityMin;
            private double modalityMax;
            /// <summary>
            /// Set only when the source series carries a padding value; otherwise it stays 0 and is
            /// not used in the range logic.
            /// </summary>
            private double pixPaddValue = 0;
            /// <summary>
            /// When true, clone2modality keeps padding pixels as they are; the constructor clears
            /// it only after finding a real non-padding extreme.
            /// </summary>
            private System.Boolean ignorePixelPadding = false;
            private int rows;
            private int columns;
            public Image2Modality(DataSet modality, DataNode img)
            {
                ContourUtils.Image2Modality z = this;
                this.modalityGl = modality;
                this.image = img;
                // Binds the image to the imaging context before the Measurer reads its pixel
                // range.
                ContextAspectFactory ff = (ContextAspectFactory)ContextBroker.bindToObject("#ImagingContext");
                ff.bind((DataSet)image);
                Measurer mm = new Measurer();
                minPixelValue = (System.Double)mm.pixelMinimum((DataSet)image, (DataSet)null);
                maxPixelValue = (System.Double)mm.pixelMaximum((DataSet)image, (DataSet)null);
                // A frame has no dimensions of its own, so rows and columns come from its parent
                // multi-frame image.
                if (ImageUtils.isFrame(img))
                {
                    rows = ((DataSet)image.getParent()).getIntAt(PrivateAttributes.rows, 0);
                    columns = ((DataSet)image.getParent()).getIntAt(PrivateAttributes.columns, 0);
                }
                else
                {
                    rows = ((DataSet)image).getIntAt(PrivateAttributes.rows, 0);
                    columns = ((DataSet)image).getIntAt(PrivateAttributes.columns, 0);
                }
                // Starts as true; it becomes false only when the rescan below finds a non-padding
                // pixel that beats the starting bound.
                ignorePixelPadding = true;
                if (z.obtainPixPaddingValue())
                {
                    // Padding equal to the minimum: the scan starts from the maximum and keeps the
                    // lowest non-padding pixel. Example: pixels {-2000, 0, 100, 500} with padding
                    // -2000 start at 500, drop to 0, and clear ignorePixelPadding.
                    if (minPixelValue == pixPaddValue)
                    {
                        int[] pixel = ImageUtils.getPixelValues(image);
                        // If every non-padding pixel equals the maximum, no value is strictly
                        // below it, so the minimum stays at the maximum and ignorePixelPadding
                        // stays true.
                        minPixelValue = maxPixelValue;
                        for (int j = 0; j < rows * columns; j++)
                        {
                            double pixelValue = Convert.ToDouble(pixel[j]);
                            if (pixelValue != pixPaddValue && pixelValue < minPixelValue)
                            {
                                minPixelValue = pixelValue;
                                ignorePixelPadding = false;
                            }
                        }
                    }
                    else
                    {
                        // The maximum is checked only when the minimum is not the padding value;
                        // this branch mirrors the one above, starting from the minimum and keeping
                        // the highest non-padding pixel.
                        if (maxPixelValue == pixPaddValue)
                        {
                            int[] pixel = ImageUtils.getPixelValues(image);
                            maxPixelValue = minPixelValue;
                            for (int j = 0; j < rows * columns; j++)
                            {
                                double pixelValue = Convert.ToDouble(pixel[j]);
                                if (pixelValue != pixPaddValue && pixelValue > maxPixelValue)
                                {
                                    maxPixelValue = pixelValue;
                                    ignorePixelPadding = false;
                                }
                            }
                        }
                    }
                }
                // Both range ends go through the modality LUT data set once here, and mapToUInt16
                // later uses them as its offset and scale.
                modalityMin = ModalityTransform.toModalityValue(modalityGl, minPixelValue);
                modalityMax = ModalityTransform.toModalityValue(modalityGl, maxPixelValue);
            }
            /// <summary>
            /// Builds a columns by rows Image2D in row-major order (index i + j*columns), passing
            /// each pixel through the modality transform and then the 16-bit mapping.
            /// </summary>
            public virtual Image2D clone2modality()
            {
                Image2D image2D = new Image2D(columns, rows);
                int[] pixels = ImageUtils.getPixelValues(image);
                for (int j = 0; j < rows; j++)
                {
                    for (int i = 0; i < columns; i++)
                    {
                        double pixelValue = Convert.ToDouble(pixels[i + j * columns]);
                        // Padding pixels are replaced with the computed minimum so they do not
                        // stretch the range; this happens only when a real minimum or maximum was
                        // found apart from the padding.
                        if (!ignorePixelPadding && pixelValue == pixPaddValue)
                            pixelValue = minPixelValue;
                        double modalityValue = ModalityTransform.toModalityValue(modalityGl, pixelValue);
                        ushort uShortValue = mapToUInt16(modalityValue);
                        image2D[i, j] = (System.UInt16)uShortValue;
                    }
                }
                return image2D;
            }
            /// <summary>
            /// The padding value is read from the image's source series, at index 0 of the
            /// pixel-padding attribute; the method returns false when the series is missing or the
            /// attribute is absent or empty.
            /// </summary>
            private boolean obtainPixPaddingValue()
            {
                DataNode presentationStateSeries = lornevia.application.data.utilities.DataModelUtil.getSourceSeriesFromImage(image);
                if (presentationStateSeries != null && ((DataSet)presentationStateSeries).contains(PrivateAttributes.pixelPaddingValue) && ((DataSet)presentationStateSeries).sizeOf(PrivateAttributes.pixelPaddingValue) > 0)
                {
                    pixPaddValue = ((DataSet)presentationStateSeries).getIntAt(PrivateAttributes.pixelPaddingValue, 0, 0);
                    return true;
                }
                else
                {
                    return false;
                }
            }
            /// <summary>
            /// Offsets the value by modalityMin, and scales it into 0..65535 only when the modality
            /// range is wider than 65535. Example: range -1024..70000 (width 71024) maps 0 to about
            /// 65535*1024/71024 = 944.8, so 945; range -1024..3071 maps 40 to 1064.
            /// </summary>
            public virtual ushort mapToUInt16(double val)
            {
                double UInt16_Max_Val = Convert.ToDouble(ushort.MaxValue);
                if ((modalityMax - modalityMin) > UInt16_Max_Val)
                {
                    // Convert.ToUInt16 rounds to the nearest integer and throws OverflowException
                    // when the result falls outside 0..65535, for example when the value is below
                    // modalityMin.
                    return Convert.ToUInt16(Convert.ToDouble(ushort.MaxValue) * (val - modalityMin) / (modalityMax - modalityMin));
                }
                else
                {
                    return Convert.ToUInt16(val - modalityMin);
                }
            }
            public new virtual object MemberwiseClone()
            {
                com.ms.vjsharp.lang.ObjectImpl.clone(this);
                return base.MemberwiseClone();
            }
            public override System.String ToString()
            {
                return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
            }
        }

        /// <summary>
        /// Holds the inputs for one contour generation and lazily derives the 16-bit image and
        /// window that the segmenter works on.
        /// </summary>
        public class GenerationParameters
        {
            public readonly DataNode image;
            public readonly DataNode presentation;
            public readonly DataSet graphicAnnotation;
            public readonly DataSet graphic;
            /// <summary>
            /// Taken from the shared SegmentationParameters when one is configured there; otherwise
            /// built from the mode string passed to the constructor.
            /// </summary>
            public ILesionSegmenter lesionSegmenter;
            public LesionManager lesionManager;
            /// <summary>
            /// Int32.MinValue marks "not yet calculated"; the getters compare against it to decide
            /// when to run calculate.
            /// </summary>
            protected internal int windowWidth = System.Int32.MinValue;
            protected internal int windowCenter = System.Int32.MinValue;
            protected internal Image2D image2D = null;

            public GenerationParameters(DataNode image, DataNode presentation, DataSet graphicAnnotation, DataSet graphic, System.String mode, LesionManager lesionManager)
            {
                this.image = image;
                this.presentation = presentation;
                this.graphicAnnotation = graphicAnnotation;
                this.graphic = graphic;
                this.lesionManager = lesionManager;

                lesionSegmenter = SegmentationParameters.getInstance().getLesionSegmenter();
                if (lesionSegmenter == null)
                    lesionSegmenter = LesionSegmenterBuilder.Make(mode);
            }

            /// <summary>
            /// Each of the three lazy getters calls calculate, which fills image2D, windowWidth and
            /// windowCenter together, so whichever getter runs first pays the full conversion cost.
            /// </summary>
            public virtual Image2D getImage2D()
            {
                if (image2D == null)
                {
                    calculate();
                }
                return image2D;
            }

            public virtual int getWindowWidth()
            {
                if (windowWidth == System.Int32.MinValue)
                {
                    calculate();
                }
                return windowWidth;
            }

            public virtual int getWindowCenter()
            {
                if (windowCenter == System.Int32.MinValue)
                {
                    calculate();
                }
                return windowCenter;
            }

            /// <summary>
            /// Requires the presentation to have a VOI LUT item; if it has none, windowLut is null
            /// and reading the window from it fails.
            /// </summary>
            protected internal virtual void calculate()
            {
                DataSet modalityGl = ((DataSet)presentation).getDataSetAt(PrivateAttributes.modalityLUTSequence, 0, (DataSet)null);
                // A null modality LUT data set is passed through to Image2Modality, which hands it
                // to ModalityTransform for every conversion.
                ContourUtils.Image2Modality image2Modality = new ContourUtils.Image2Modality(modalityGl, image);
                double modalityMin = image2Modality.getModalityMin();
                DataSet windowLut = ((DataSet)presentation).getDataSetAt(PrivateAttributes.voiLUTSequence, 0, (DataSet)null);
                // java.lang.Math.round rounds halves upward, so a width of 39.5 becomes 40.
                windowWidth = System.Convert.ToInt32(Math.round(windowLut.getDoubleAt(PrivateAttributes.windowWidth, 0)));
                // The center is shifted by modalityMin, the same offset mapToUInt16 applies in its
                // unscaled branch. Example: center 40 with modalityMin -1024 becomes 1064, which
                // lines up with a pixel of modality value 40. The width is a difference of two
                // values, so it needs no shift.
                windowCenter = System.Convert.ToInt32(Math.round(windowLut.getDoubleAt(PrivateAttributes.windowCenter, 0) - modalityMin));
                image2D = image2Modality.clone2modality();
            }
            public new virtual object MemberwiseClone()
            {
                com.ms.vjsharp.lang.ObjectImpl.clone(this);
                return base.MemberwiseClone();
            }
            public override System.String ToString()
            {
                return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
            }
        }

        ///
        ///<summary>Retrieves a label dataset for a given graphic.</summary>
        ///<param name="ga">the graphic annotation which the graphic lives in.</param>
        ///<param name="graphic">The graphic which we are looking for.</param>
        ///<return>The label dataset.</returns>
        ///
        public static DataSet getLabelDataSet(DataSet ga, DataSet graphic)
        {
            // Labels are linked to graphics only through a shared contour number, so a graphic
            // without one never has a label found.
            if (graphic.contains(PrivateAttributes.contourNumber))
            {
                int contourNumber = graphic.getIntAt(PrivateAttributes.contourNumber, 0);
                // Returns the first text object whose contour number matches, and null when none
                // does.
                for (int i1 = 0; i1 < ga.sizeOf(PrivateAttributes.textObjectSequence, 0); i1++)
                {
                    DataSet labelDS = ga.getDataSetAt(PrivateAttributes.textObjectSequence, i1);
                    if (labelDS.contains(PrivateAttributes.contourNumber))
                    {
                        int labelContourNumber = labelDS.getIntAt(PrivateAttributes.contourNumber, 0);
                        if (labelContourNumber == contourNumber)
                        {
                            return labelDS;
                        }
                    }
                }
            }
            return null;
        }

        ///
        ///<summary>Determines whether a graphic is a measurement graphic</summary>
        ///<param name="graphic">the graphic</param>
        ///<return>true if it is a measurement graphic, false otherwise</returns>
        ///
        public static System.Boolean isMeasurement(DataSet graphic)
        {
            // The type is read from the private attribute sequence attached through the context
            // aspect, not from the graphic's own attributes; a missing sequence means not a
            // measurement.
            DataSet labelDS = (DataSet)graphic.aspects(contextAspect).get(PrivateAttributes.privateAttribsSeq);
            if (labelDS != null)
            {
                int contourType = labelDS.getIntAt(PrivateAttributes.graphicAnnotationType, 0, 0);
                if (contourType == 1) //Measurement Graphic
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            return false;
        }

        ///
        ///<summary>Generates a label for a given graphic. Label will start off empty</summary>
        ///<summary>but the position of the label (PrivateAttributes.attachmentIndex) will be set for it. </summary>
        ///<param name="graphicAnnotation">The graphic annotation of the presentation state this graphic and label will live in</param>
        ///<param name="graphic">the graphic dataset</param>
        ///<param name="layerName">the layer the resultant contour will go onto.</param>
        ///
        public static void generateLabel(DataSet graphicAnnotation, DataSet graphic, System.String layerName)
        {
            // Every attribute change to the new text is batched between beginUpdate and endUpdate.
            DataSet text = GraphicUtils.generateLabelForGraphic(graphic);
            text.beginUpdate();
            text.setAt(PrivateAttributes.anchorPointAnnotationUnits, 0, "PIXEL");
            // This placeholder is replaced by setGraphicLabel on the next line whenever the text
            // is non-null, so the final text is the layer name with any measurement and contour
            // numbers added.
            text.setAt(PrivateAttributes.unformattedTextValue, 0, "IGNORE");
            // The layer name is passed as the label value, so the visible label starts from the
            // layer name.
            setGraphicLabel(graphicAnnotation, graphic, text, layerName);
            // The position is set before the attachment index, and both are written into the same
            // update batch.
            GraphicUtils.setLabelPosition(graphic, text);
            setAttachmentIndex(graphic, text);
            text.endUpdate();
        }

        ///<summary>Determines the attachment index for a graphic and sets it as the</summary>
        ///<summary>attachment index of its label.</summary>
        ///<param name="graphic">Either a label or a graphic object.</param>
        ///<param name="text">The text dataset for the label, which is modified.</param>
        ///
        public static void setAttachmentIndex(DataSet graphic, DataSet text)
        {
            // Applies only to POLYGON or POLYLINE graphics without an ROI coordinate step; for
            // every other graphic the text's attachment index is left unchanged.
            System.String gt = graphic.getStringAt(PrivateAttributes.graphicType, 0, "");
            if (com.ms.vjsharp.lang.StringImpl.equalsIgnoreCase(gt, "POLYGON") || com.ms.vjsharp.lang.StringImpl.equalsIgnoreCase(gt, "POLYLINE"))
            {
                if (!graphic.contains(PrivateAttributes.roiCoordinatesStep))
                {
                    int attach = 0;
                    if (graphic.sizeOf(PrivateAttributes.graphicData) > 0)
                    {
                        // Picks the vertex farthest from the coordinate origin by squared
                        // distance, keeping the first one on ties. Example: (1,1), (3,4), (0,5)
                        // give 2, 25, 25, so index 1 is chosen.
                        double maxDiff = System.Double.MinValue;
                        Float[] coords = (Float[])graphic.get(PrivateAttributes.graphicData).toArray();
                        for (int i1 = 0; i1 < coords.Length / 2; i1++)
                        {
                            Float x = coords[2 * i1];
                            Float y = coords[2 * i1 + 1];
                            double diff = x * x + y * y;
                            if (maxDiff < diff)
                            {
                                maxDiff = diff;
                                attach = i1;
                            }
                        }
                    }
                    // An empty graphic data list still writes index 0.
                    text.setAt(PrivateAttributes.attachmentIndex, 0, attach);
                }
            }
        }

        ///<summary>Returns whether the point pointOutside lies outside the polygon represented</summary>
        ///<param name="contourPoints">the assumed polygon points, terminated with the first provided point (contourPoints[n]=contourPoints[0])</param>
        ///<param name="p1">point a line segment to test for intersection</param>
        ///<param name="p2">point a line segment to test for intersection</param>
        ///<return>returns true if the point pointOutside lies outside the polygon, false otherwise.</returns>
        ///
        private static boolean polygonContains(System.Single[] contourPoints, Point2D p1, Point2D p2)
        {
            Point2D c1 = null;
            Point2D c2 = null;
            // Walks consecutive vertex pairs in the flat x,y array, so n points give n-1 edges
            // here; the array needs at least two points to form an edge.
            for (int i1 = 0; i1 < contourPoints.Length - 2; i1 += 2)
            {
                c1 = new Point2D.Double(contourPoints[i1], contourPoints[i1 + 1]);
                c2 = new Point2D.Double(contourPoints[i1 + 2], contourPoints[i1 + 3]);
                if (segmentsIntersect(c1, c2, p1, p2))
                    return false;
            }
            // Tests the closing edge from the last vertex back to the first, which the loop above
            // does not cover.
            c1 = new Point2D.Double(contourPoints[contourPoints.Length - 2], contourPoints[contourPoints.Length - 1]);
            c2 = new Point2D.Double(contourPoints[0], contourPoints[1]);
            if (segmentsIntersect(c1, c2, p1, p2))
                return false;
            return true;
        }

        ///<summary>Determines whether two line segments intersect</summary>
        ///<param name="p1">first segment first point</param>
        ///<param name="p2">first segment second point</param>
        ///<param name="p3">second segment first point</param>
        ///<param name="p4">second segment second point</param>
        ///<return>true if the lines intersect, false otherwise</returns>
        ///
        private static boolean segmentsIntersect(Point2D p1, Point2D p2, Point2D p3, Point2D p4)
        {
            // ud is the cross product of the two direction vectors; near zero it means the
            // segments are parallel or collinear, and these are reported as not intersecting even
            // when they overlap.
            double ud = (p4.getY() - p3.getY()) * (p2.getX() - p1.getX()) - (p4.getX() - p3.getX()) * (p2.getY() - p1.getY());
            if (equalsEpsilon(ud, 0))
            {
                return false;
            }
            else
            {
                // ua and ub are the intersection positions along each segment as fractions of its
                // length; both within [0,1] means the crossing lies on both segments, endpoints
                // included.
                double ua = (p4.getX() - p3.getX()) * (p1.getY() - p3.getY()) - (p4.getY() - p3.getY()) * (p1.getX() - p3.getX());
                double ub = (p2.getX() - p1.getX()) * (p1.getY() - p3.getY()) - (p2.getY() - p1.getY()) * (p1.getX() - p3.getX());
                ua /= ud;
                ub /= ud;
                // Example: (0,0)-(2,2) against (0,2)-(2,0) gives ud = -8 and ua = ub = -4 / -8 =
                // 0.5, so the segments cross at their midpoints.
                return ((ua >= 0) && (ub >= 0) && (ua <= 1) && (ub <= 1));
            }
        }

        ///<summary>Returns whether two doubles are within an epsilon of each other.</summary>
        ///<param name="a">a double</param>
        ///<param name="b">a double</returns>
        ///<return>true if they are within an epsilon of each other, false otherwise.</returns>
        ///
        private static boolean equalsEpsilon(double a, double b)
        {
            // A fixed absolute tolerance, so it suits values near the scale of pixel coordinates
            // and not very large or very small magnitudes.
            double epsilon = 1E-6;
            return (Math.abs(a - b) < epsilon);
        }

        ///<summary>Determines if a vector is "inside" a line segment, defined by two</summary>
        ///<summary></param>vectors.</param>
        ///<param name="v1">endpoint position vector</param>
        ///<param name="v2">endpoint position vector</param>
        ///<return>true if v is to the right of (v2-v1), false otherwise.</returns
        ///
        private static boolean pointInsideSegment(Vector v1, Vector v2, Vector v)
        {
            // Projects v - v1 onto the unit direction from v1 to v2, and returns true only when
            // the projection lies strictly between the two endpoints. Example: v1 (0,0), v2 (4,0),
            // v (1,3) projects to 1, so true; a projection of 0 or 4 gives false.
            Vector line = v2.subtract(v1);
            line.normalize();
            double dotprod = v.subtract(v1).scalarproduct(line);
            if ((dotprod <= 0) || (dotprod >= (v2.subtract(v1)).magnitude()))
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Maps a graphic's pixel coordinates from one image matrix to another, keeping each
        /// point's physical offset from the image center and scaling it by the ratio of pixel
        /// spacings.
        /// </summary>
        public virtual DataSet adjustForMatrixSize(DataSet graphic, DataNode image, DataNode presentation, DataNode outImage, DataNode outPresentation)
        {
            // Frames are replaced by their parent image because rows, columns and spacing are read
            // from the multi-frame parent.
            if (ImageUtils.isFrame(image))
                image = image.getParent();
            if (ImageUtils.isFrame(outImage))
                outImage = outImage.getParent();
            //In pixels
            DataSet updatedGraphic = (DataSet)graphic.copy();
            // Fallback spacing of 1 by 1 handed to getPixelSpacing.
            double[] spacing = new double[] { 1, 1 };
            double[] inPxSp = ImagingUtility.getPixelSpacing((DataSet)image, (DataSet)presentation, spacing);
            int inRows = ((DataSet)image).getIntAt(PrivateAttributes.rows, 0);
            int inCols = ((DataSet)image).getIntAt(PrivateAttributes.columns, 0);
            // The x center comes from columns and the y center from rows; despite their names,
            // inYCenter is applied to x coordinates and inXCenter to y coordinates below.
            int inYCenter = inCols / 2;
            int inXCenter = inRows / 2;
            double[] outPxSp = ImagingUtility.getPixelSpacing((DataSet)outImage, (DataSet)outPresentation, spacing);
            int outRows = ((DataSet)outImage).getIntAt(PrivateAttributes.rows, 0);
            int outCols = ((DataSet)outImage).getIntAt(PrivateAttributes.columns, 0);
            int outYCenter = outCols / 2;
            int outXCenter = outRows / 2;
            // Example: an input of 512x512 at 0.5 spacing and an output of 256x256 at 1.0 spacing
            // give a ratio of 0.5, so x = 300 maps to (300 - 256) * 0.5 + 128 = 150.
            double wRatio = inPxSp[0] / outPxSp[0];
            double hRatio = inPxSp[1] / outPxSp[1];
            Float[] coords = (Float[])graphic.get(PrivateAttributes.graphicData).toArray();
            Float[] newCoords = new Float[coords.Length];
            // Assumes an even-length x,y list; an odd length makes i + 1 run past the end on the
            // last pair.
            for (int i = 0; i < coords.Length; i += 2)
            {
                newCoords[i] = (float)((coords[i] - inYCenter) * wRatio + outYCenter);
                newCoords[i + 1] = (float)((coords[i + 1] - inXCenter) * hRatio + outXCenter);
            }
            // The new coordinates and point count are written in one update batch, and the batch
            // is closed even if a write throws.
            updatedGraphic.beginUpdate();
            try
            {
                updatedGraphic.set(PrivateAttributes.graphicData, newCoords);
                updatedGraphic.setAt(PrivateAttributes.numberOfGraphicPoints, 0, coords.Length / 2);
            }
            finally
            {
                updatedGraphic.endUpdate();
            }
            // The three context-aspect values are copied across explicitly, so the adjusted copy
            // keeps the same private attributes, domain and related-SOP information as the source
            // graphic.
            updatedGraphic.aspects(contextAspect).set(PrivateAttributes.privateAttribsSeq, graphic.aspects(contextAspect).get(PrivateAttributes.privateAttribsSeq));
            updatedGraphic.aspects(contextAspect).set(PrivateAttributes.domainSequence, graphic.aspects(contextAspect).get(PrivateAttributes.domainSequence));
            updatedGraphic.aspects(contextAspect).set(PrivateAttributes.relatedSopSequence, graphic.aspects(contextAspect).get(PrivateAttributes.relatedSopSequence));
            return updatedGraphic;
        }

        /// <summary>
        /// Remaps a graphic from one displayed-area selection to another, so a point keeps its
        /// relative position inside the visible rectangle after pan or zoom changes.
        /// </summary>
        public virtual DataSet adjustForPanAndZoom(DataSet graphic, DataSet inputPresentation, DataSet outputPresentation, DataNode currentImage, DataNode nextImage)
        {
            if (ImageUtils.isFrame(currentImage))
                currentImage = currentImage.getParent();
            if (ImageUtils.isFrame(nextImage))
                nextImage = nextImage.getParent();
            DataSet updatedGraphic = (DataSet)graphic.copy();
            DataSet inArea = inputPresentation.getDataSetAt(PrivateAttributes.displayedAreaSelectionSequence, 0);
            int[] inTL = (int[])inArea.get(PrivateAttributes.displayedAreaTLHCoordinates).toArray();
            int[] inBR = (int[])inArea.get(PrivateAttributes.displayedAreaBRHCoordinates).toArray();
            DataSet outArea = outputPresentation.getDataSetAt(PrivateAttributes.displayedAreaSelectionSequence, 0);
            int[] outTL = (int[])outArea.get(PrivateAttributes.displayedAreaTLHCoordinates).toArray();
            int[] outBR = (int[])outArea.get(PrivateAttributes.displayedAreaBRHCoordinates).toArray();
            // The scale factor is the ratio of output to input displayed-area size on each axis;
            // an input area of zero width or height divides by zero in float arithmetic and gives
            // infinite or NaN coordinates, not an exception.
            float xRatio = (float)(outBR[0] - outTL[0]) / (float)(inBR[0] - inTL[0]);
            float yRatio = (float)(outBR[1] - outTL[1]) / (float)(inBR[1] - inTL[1]);
            Float[] coords = (Float[])graphic.get(PrivateAttributes.graphicData).toArray();
            Float[] newCoords = new Float[coords.Length];
            for (int i = 0; i < coords.Length; i += 2)
            {
                // Example: input area (1,1)-(512,512) and output area (101,101)-(356,356) give a
                // ratio of 255/511, about 0.499, so x = 257 maps to about 101 + 256 * 0.499 =
                // 228.7.
                newCoords[i] = outTL[0] + (coords[i] - inTL[0]) * xRatio;
                newCoords[i + 1] = outTL[1] + (coords[i + 1] - inTL[1]) * yRatio;
            }
            // Same batched write as adjustForMatrixSize, with the point count taken from the
            // source coordinates.
            updatedGraphic.beginUpdate();
            try
            {
                updatedGraphic.set(PrivateAttributes.graphicData, newCoords);
                updatedGraphic.setAt(PrivateAttributes.numberOfGraphicPoints, 0, coords.Length / 2);
            }
            finally
            {
                updatedGraphic.endUpdate();
            }
            // Carries the private, domain and related-SOP aspect values over to the remapped copy.
            updatedGraphic.aspects(contextAspect).set(PrivateAttributes.privateAttribsSeq, graphic.aspects(contextAspect).get(PrivateAttributes.privateAttribsSeq));
            updatedGraphic.aspects(contextAspect).set(PrivateAttributes.domainSequence, graphic.aspects(contextAspect).get(PrivateAttributes.domainSequence));
            updatedGraphic.aspects(contextAspect).set(PrivateAttributes.relatedSopSequence, graphic.aspects(contextAspect).get(PrivateAttributes.relatedSopSequence));
            return updatedGraphic;
        }

        ///
        ///<summary>Determines if a graphic dataset is a contour by looking at the</summary>
        ///<summary></param>privateAttributes corresponding to it, if it exists</param>
        ///<param name="ga">The graphic annotation the graphic lives in.</param>
        ///<param name="graphic">The dataset we want to check.</param>
        ///<return>True if it is a contour.</returns>
        ///

        public static boolean isContour(DataSet ga, DataSet graphic)
        {
            // With no graphic annotation given, the graphic's own private attribute sequence is
            // used in its place for the element-type and annotation-type checks.
            if (ga == null)
                ga = (DataSet)graphic.aspects(contextAspect).get(PrivateAttributes.privateAttribsSeq);
            if (ga == null)
                return false;
            System.String type = graphic.getStringAt(PrivateAttributes.graphicType, 0, "");
            System.String subType = graphic.getStringAt(PrivateAttributes.graphicSubType, 0, "");
            // Only a POLYGON (case-insensitive) with an empty subtype can be a contour; a missing
            // subtype reads as "" and passes.
            if (!com.ms.vjsharp.lang.StringImpl.equalsIgnoreCase(type, "POLYGON") || !com.ms.vjsharp.lang.StringImpl.equals(subType, ""))
                return false;
            if (ga.contains(PrivateAttributes.graphicElementType))
            {
                // An explicit element type decides the result on its own; it must be exactly
                // "contour", case-sensitive.
                System.String gt = (System.String)ga.getStringAt(PrivateAttributes.graphicElementType, 0, "contour");
                return com.ms.vjsharp.lang.StringImpl.equals("contour", gt);
            }
            else if (ga.contains(PrivateAttributes.graphicAnnotationType))
            {
                // Used only when there is no element type; annotation types 0 and 1 count as
                // contours, and any other value does not.
                int ct = ga.getIntAt(PrivateAttributes.graphicAnnotationType, 0);
                if (ct == 0 || ct == 1)
                {
                    //If not tagged properly just say 'Hey, it's a contour.'
                    return true;
                }
                else
                {
                    return false;
                }
            }

            return false;
        }

        ///
        ///<summary>Determines whether the XML graphic annotation/graphic pair refers to an</param>
        ///<summary>annotation in the LorneVia metadata scheme</summary>
        ///<param name="ga">The graphic annotation the graphic lives in.</param>
        ///<param name="graphic">The dataset we want to check.</param>
        ///<return>True if it is an annotation, false otherwise.</returns>
        ///

        public static boolean isAnnotation(DataSet ga, DataSet graphic)
        {
            // Like the other classifiers, falls back to the graphic's private attribute sequence
            // and returns false when neither is available.
            if (ga == null)
                ga = (DataSet)graphic.aspects(contextAspect).get(PrivateAttributes.privateAttribsSeq);
            if (ga == null)
                return false;

            // With an element type present, only that string is checked and the graphic's shape is
            // ignored.
            if (ga.contains(PrivateAttributes.graphicElementType))
            {
                System.String gt = (System.String)ga.getStringAt(PrivateAttributes.graphicElementType, 0, null);
                return com.ms.vjsharp.lang.StringImpl.equals("annotation", gt);
            }
            else
            {
                // Without an element type, a POLYLINE (case-insensitive) counts as an annotation
                // only when its subtype is exactly POLYSEGMENT, LINE or ARROW; a missing type or
                // subtype reads as null and fails.
                System.String type = graphic.getStringAt(PrivateAttributes.graphicType, 0, null);
                if (com.ms.vjsharp.lang.StringImpl.equalsIgnoreCase("POLYLINE", type))
                {
                    System.String subType = graphic.getStringAt(PrivateAttributes.graphicSubType, 0, null);
                    if (com.ms.vjsharp.lang.StringImpl.equals("POLYSEGMENT", subType) || com.ms.vjsharp.lang.StringImpl.equals("LINE", subType) || com.ms.vjsharp.lang.StringImpl.equals("ARROW", subType))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        ///
        ///<summary>Determines whether the XML graphic annotation/graphic pair refers to a</param>
        ///<summary>lesion</param>
        ///<param name="ga">The graphic annotation the graphic lives in.</param>
        ///<param name="graphic">The dataset we want to check.</param>
        ///<return>True if it is a lesion, false otherwise.</returns>
        ///
        public static boolean isLesion(DataSet ga, DataSet graphic)
        {
            if (ga == null)
                ga = (DataSet)graphic.aspects(contextAspect).get(PrivateAttributes.privateAttribsSeq);
            if (ga == null)
                return false;

            // The element type takes precedence; the numeric annotation type is consulted only
            // when no element type is present, and the graphic's shape is never checked.
            if (ga.contains(PrivateAttributes.graphicElementType))
            {
                System.String gt = (System.String)ga.getStringAt(PrivateAttributes.graphicElementType, 0, null);
                return com.ms.vjsharp.lang.StringImpl.equals("lesion", gt);
            }
            else
            {
                if (ga.contains(PrivateAttributes.graphicAnnotationType))
                {
                    int gat = ga.getIntAt(PrivateAttributes.graphicAnnotationType, 0);
                    // The same code 5 that graphicAnnotationTypeToDescription maps to "lesion".
                    return gat == 5;
                }
            }
            return false;
        }

        ///
        ///<summary>Determines whether the XML graphic annotation/graphic pair refers to a</param>
        ///<summary>crosshair</param>
        ///<param name="ga">The graphic annotation the graphic lives in.</param>
        ///<param name="graphic">The dataset we want to check.</param>
        ///<return>True if it is a crosshair, false otherwise.</returns>
        ///
        public static boolean isCrosshair(DataSet ga, DataSet graphic)
        {
            if (ga == null)
                ga = (DataSet)graphic.aspects(contextAspect).get(PrivateAttributes.privateAttribsSeq);
            if (ga == null)
                return false;

            // Same precedence as isLesion: element type first, then numeric type 7.
            if (ga.contains(PrivateAttributes.graphicElementType))
            {
                System.String gt = (System.String)ga.getStringAt(PrivateAttributes.graphicElementType, 0, null);
                return com.ms.vjsharp.lang.StringImpl.equals("crosshair", gt);
            }
            else
            {
                if (ga.contains(PrivateAttributes.graphicAnnotationType))
                {
                    int gat = ga.getIntAt(PrivateAttributes.graphicAnnotationType, 0);
                    return gat == 7;
                }
            }
            return false;
        }

        ///
        ///<summary>Determines whether the XML graphic annotation/graphic pair refers to a</param>
        ///<summary>nontarget</param>
        ///<param name="ga">The graphic annotation the graphic lives in.</param>
        ///<param name="graphic">The dataset we want to check.</param>
        ///<return>True if it is a nontarget, false otherwise.</returns>
        ///
        public static boolean isNonTarget(DataSet ga, DataSet graphic)
        {
            if (ga == null)
                ga = (DataSet)graphic.aspects(contextAspect).get(PrivateAttributes.privateAttribsSeq);
            if (ga == null)
                return false;

            // Same precedence as isLesion: element type first, then numeric type 9.
            if (ga.contains(PrivateAttributes.graphicElementType))
            {
                System.String gt = (System.String)ga.getStringAt(PrivateAttributes.graphicElementType, 0, null);
                return com.ms.vjsharp.lang.StringImpl.equals("nontarget", gt);
            }
            else
            {
                if (ga.contains(PrivateAttributes.graphicAnnotationType))
                {
                    int gat = ga.getIntAt(PrivateAttributes.graphicAnnotationType, 0);
                    return gat == 9;
                }
            }
            return false;
        }

        ///
        ///<summary>Converts from a graphic annotation type to a description</summary>
        ///<summary></param>for an XML Graphic Annotation/Graphic pair.</summary>
        ///<param name="graphicType">The graphic annotation type.</param>
        ///<return>crosshair, lesion, nontarget or null</returns>
        ///
        public static System.String graphicAnnotationTypeToDescription(int graphicType)
        {
            // The inverse of the numeric checks in isLesion, isCrosshair and isNonTarget; every
            // other code gives null.
            if (graphicType == 7)
            {
                return "crosshair";
            }
            else if (graphicType == 5)
            {
                return "lesion";
            }
            else if (graphicType == 9)
            {
                return "nontarget";
            }
            return null;
        }

        ///
        ///<summary>Returns the corresponding description of an XML Graphic Annotation/Graphic pair.</summary>
        ///<summary></param>crosshair, lesion or nontarget.</param>
        ///<param name="ga">The graphic annotation the graphic lives in.</param>
        ///<return>A description, if correctly tagged - otherwise null.</returns>
        ///
        public static System.String getDescription(DataSet ga)
        {
            if (!ga.contains(PrivateAttributes.graphicAnnotationType))
            {
                return null;
            }
            // The -1 default only applies when the attribute holds no value at index 0, and it
            // maps to null.
            int graphicType = ga.getIntAt(PrivateAttributes.graphicAnnotationType, 0, -1);
            return graphicAnnotationTypeToDescription(graphicType);
        }

        public static int getContourNumber(DataSet graphic)
        {
            // A graphic with no contour number is treated as contour 1.
            return graphic.getIntAt(PrivateAttributes.contourNumber, 0, 1);
        }

        ///
        ///<summary>Get the next contour number for a measurement.</summary>
        ///<param name="lesionManager">the lesion manager.</param>
        ///<param name="image">the modality image.</param>
        ///<param name="presentation">the presentation state.</param>
        ///<param name="layerId">the layer id.</param>
        ///<return>the next contour number.</returns>
        ///
        public static int getNextMPRContourNumber(LesionManager lesionManager, DataNode image, DataNode presentation, System.String layerId)
        {
            // Only contours whose lesion location is within 0.001 of this image's location are
            // counted, so numbering restarts for each slice position.
            double location = LesionData.location(image);
            int nextContourNumber = 1;
            // Selects the graphic annotations on the given layer; the layer id is inserted as-is
            // into the quoted query.
            foreach (DataSet ga in ((DataEntity)presentation).select(
                    "dicom:graphicAnnotationSequence/dicom:GraphicAnnotation" + "[dicom:graphicLayer='" + layerId + "']"))
            {
                // skip disabled layers
                if (ga.getIntAt(PrivateAttributes.layerDisplayFlag, 0, 1) == 0)
                {
                    continue;
                }

                for (int j = 0; j < ga.sizeOf(PrivateAttributes.graphicSequence, 0); j++)
                {
                    DataSet graphic = ga.getDataSetAt(PrivateAttributes.graphicSequence, j);
                    if (isContour(ga, graphic) && graphic.contains(PrivateAttributes.contourNumber))
                    {
                        LesionData lesion = (LesionData)graphic.getAspect(lesionManager, 0);
                        if (lesion != null)
                        {
                            double location2 = lesion.getLocation();
                            if (Math.abs(location - location2) < 0.001)
                            {
                                int contourNumber = getContourNumber(graphic);
                                // The result is one more than the highest contour number found on
                                // this slice. Example: contours 1 and 3 give 4; with a maximum of
                                // 5, finding contour 5 returns 1 at once.
                                if (contourNumber >= nextContourNumber)
                                {
                                    // Reaching the limit from getMaximumContourNumber wraps
                                    // numbering back to 1, without checking whether 1 is already
                                    // taken.
                                    if (contourNumber >= getMaximumContourNumber())
                                    {
                                        return 1;
                                    }
                                    nextContourNumber = contourNumber + 1;
                                }
                            }
                        }
                    }
                }
            }
            return nextContourNumber;
        }

        ///<summary>Return the next contour number for the looks dataset.</summary>
        ///<param name="presentation">the presentation state.</param>
        ///<param name="layerId">the layer.</param>
        ///<return>the next contour number.</returns>
        ///
        public static int getNextContourNumber(DataNode presentation, System.String layerId)
        {
            // Same rule as getNextMPRContourNumber but over every visible contour on the layer,
            // whatever its location or lesion aspect: the highest number plus one, or 1 once the
            // maximum is reached.
            int nextContourNumber = 1;
            foreach (DataSet ga in ((DataEntity)presentation).select(
                    "dicom:graphicAnnotationSequence/dicom:GraphicAnnotation" + "[dicom:graphicLayer='" + layerId + "']"))
            {
                // skip disabled layers
                if (ga.getIntAt(PrivateAttributes.layerDisplayFlag, 0, 1) == 0)
                {
                    continue;
                }

                for (int j = 0; j < ga.sizeOf(PrivateAttributes.graphicSequence, 0); j++)
                {
                    DataSet graphic = ga.getDataSetAt(PrivateAttributes.graphicSequence, j);
                    if (isContour(ga, graphic) && graphic.contains(PrivateAttributes.contourNumber))
                    {
                        int contourNumber = getContourNumber(graphic);
                        if (contourNumber >= nextContourNumber)
                        {
                            if (contourNumber >= getMaximumContourNumber())
                            {
                                return 1;
                            }
                            nextContourNumber = contourNumber + 1;
                        }
                    }
                }
            }
            return nextContourNumber;
        }

        /// <summary>
        /// With no trial manager bound, or one without a limit, the maximum is int.MaxValue, so the
        /// wrap to 1 effectively never happens.
        /// </summary>
        public static int getMaximumContourNumber()
        {
            if (lornevia.core.ContextBroker.isBound("#TrialManager"))
            {
                lornevia.application.mirror.data.utilities.TrialManager tm = (lornevia.application.mirror.data.utilities.TrialManager)lornevia.core.ContextBroker.bindToObject("#TrialManager");
                Integer mn = tm.getMaxNumVolume();
                if (mn != null)
                {
                    return (int)mn.intValue();
                }
            }
            return int.MaxValue;
        }

        /// <summary>
        /// Renumbers a graphic and rewrites its label text so the trailing contour number matches.
        /// </summary>
        public static void setContourNumber(DataSet ga, DataSet graphic, DataSet label, int contourNumber)
        {
            if (label != null)
            {
                System.String text = label.getStringAt(PrivateAttributes.unformattedTextValue, 0, "");
                // This must run before the graphic is renumbered, because removeContourNumber
                // reads the old number from the graphic to find the suffix. Example: "Liver 2"
                // moving from 2 to 3 becomes "Liver", then "Liver 3".
                text = removeContourNumber(ga, graphic, text);
                graphic.setAt(PrivateAttributes.contourNumber, 0, contourNumber);
                // The label's contour number and its text change in one update batch that is
                // closed even on failure; any measurement-number prefix is left in place.
                label.beginUpdate();
                try
                {
                    label.setAt(PrivateAttributes.contourNumber, 0, contourNumber);
                    text = addContourNumber(ga, graphic, text);
                    label.setAt(PrivateAttributes.unformattedTextValue, 0, text);
                }
                finally
                {
                    label.endUpdate();
                }
            }
            else
            {
                graphic.setAt(PrivateAttributes.contourNumber, 0, contourNumber);
            }
        }
        /// <summary>
        /// The exclude suffix is a localized string resource; only a trailing occurrence is
        /// removed, cut at its last position in the text.
        /// </summary>
        public static System.String removeExcludeText(System.String labelValue)
        {
            LocaleResourceManager lrm = (LocaleResourceManager)ContextBroker.bindToObject("#LocaleResourceManager");
            System.String excludeText = lrm.getStringResource(Assembly.GetExecutingAssembly(), "lornevia.application.mirror.imaging.utilities.resources.ImagingUtilsRes", "ExcludeText");
            if (com.ms.vjsharp.lang.StringImpl.endsWith(labelValue, excludeText))
                labelValue = labelValue.Substring(0, labelValue.LastIndexOf(excludeText, StringComparison.Ordinal));
            return labelValue;
        }

        /// <summary>
        /// Appends the suffix only when it is not already there, so repeated calls do not stack it.
        /// </summary>
        public static System.String addExcludeText(System.String labelValue)
        {
            LocaleResourceManager lrm = (LocaleResourceManager)ContextBroker.bindToObject("#LocaleResourceManager");
            System.String excludeText = lrm.getStringResource(Assembly.GetExecutingAssembly(), "lornevia.application.mirror.imaging.utilities.resources.ImagingUtilsRes", "ExcludeText");

            if (!com.ms.vjsharp.lang.StringImpl.endsWith(labelValue, excludeText))
                labelValue = labelValue + excludeText;
            return labelValue;
        }

        /// <summary>
        /// Unlike setContourNumber, this starts from a bare label value and builds the full text.
        /// Example: measurement number 2, contour 4 and "Node" give "2 Node 4", plus the exclude
        /// suffix on a hidden layer.
        /// </summary>
        public static void setContourNumberAndLabel(DataSet ga, DataSet graphic, DataSet label, System.String labelValue,int contourNumber)
        {
            // The graphic is numbered first so addContourNumber reads the new number.
            graphic.setAt(PrivateAttributes.contourNumber, 0, contourNumber);
            if (label != null)
            {
                label.beginUpdate();
                try
                {
                    label.setAt(PrivateAttributes.contourNumber, 0, contourNumber);
                    System.String numberedLabel = addMeasurementNumber(graphic, labelValue);
                    numberedLabel = addContourNumber(ga, graphic, numberedLabel);
                    label.setAt(PrivateAttributes.unformattedTextValue, 0, numberedLabel);
                }
                finally
                {
                    label.endUpdate();
                }
            }
        }
        ///
        ///<summary>Set the graphic label value.</summary>
        ///<param name="ga">the graphic annotation.</param>
        ///<param name="graphic">the graphic data set.</param>
        ///<param name="label">the label data set.</param>
        ///<param name="labelValue">the new label value.</param>
        ///
        public static void setGraphicLabel(DataSet ga, DataSet graphic, DataSet label, System.String labelValue)
        {
            // Builds the full text from a bare value: the measurement-number prefix first, then
            // the contour-number suffix. Nothing is written when label is null, and no update
            // batch is opened.
            if (label != null)
            {
                System.String numberedLabel = addMeasurementNumber(graphic, labelValue);
                numberedLabel = addContourNumber(ga, graphic, numberedLabel);
                label.setAt(PrivateAttributes.unformattedTextValue, 0, numberedLabel);
            }
        }

        /// <summary>
        /// Prefixes "N " only for measurement graphics whose private attributes hold a measurement
        /// number; otherwise the value is returned unchanged.
        /// </summary>
        private static System.String addMeasurementNumber(DataSet graphic, System.String labelValue)
        {
            System.String numberedLabel = labelValue;
            if(isMeasurement(graphic))
            {
                DataSet labelDS = (DataSet)graphic.aspects(contextAspect).get(PrivateAttributes.privateAttribsSeq);
                if(labelDS != null)
                {
                    if(labelDS.contains(PrivateAttributes.measurementNumber))
                    {
                        int number = labelDS.getIntAt(PrivateAttributes.measurementNumber, 0);
                        numberedLabel = java.lang.Integer.toString(number) + " " + labelValue;
                    }
                }
            }
            return numberedLabel;
        }

        private static System.String removeMeasurementNumber(DataSet graphic, System.String labelValue)
        {
            System.String numberedLabel = labelValue;
            if (isMeasurement(graphic))
            {
                DataSet labelDS = (DataSet)graphic.aspects(contextAspect).get(PrivateAttributes.privateAttribsSeq);
                if (labelDS != null)
                {
                    if (labelDS.contains(PrivateAttributes.measurementNumber))
                    {
                        int number = labelDS.getIntAt(PrivateAttributes.measurementNumber, 0);
                        // Strips the prefix only when the text starts with exactly that number and
                        // a space, cutting at the first space. Example: "2 Node 4" becomes "Node
                        // 4".
                        if (com.ms.vjsharp.lang.StringImpl.startsWith(labelValue, java.lang.Integer.toString(number) + " "))
                            numberedLabel = labelValue.Substring(labelValue.IndexOf(" ") + 1);
                    }
                }
            }
            return numberedLabel;
        }

        /// <summary>
        /// Appends " N" for contours and then the exclude suffix on a hidden layer, so the suffix
        /// always follows the number.
        /// </summary>
        private static System.String addContourNumber(DataSet ga, DataSet graphic, System.String labelValue)
        {
            if (isContour(ga, graphic))
            {
                int contourNumber = getContourNumber(graphic);
                labelValue = labelValue + " " + java.lang.Integer.toString(contourNumber);
                if (ga.getIntAt(PrivateAttributes.layerDisplayFlag, 0, 1) == 0)
                {
                    labelValue = addExcludeText(labelValue);
                }
            }
            return labelValue;
        }

        /// <summary>
        /// Undoes addContourNumber in reverse order: the exclude suffix is removed first so that
        /// the number is at the end again. Example: "Node 4" plus the suffix becomes "Node 4", then
        /// "Node".
        /// </summary>
        private static System.String removeContourNumber(DataSet ga, DataSet graphic, System.String labelValue)
        {
            System.String numberedLabel = labelValue;
            if (isContour(ga, graphic))
            {
                int contourNumber = getContourNumber(graphic);
                if (ga.getIntAt(PrivateAttributes.layerDisplayFlag, 0, 1) == 0)
                    numberedLabel = removeExcludeText(labelValue);
                // The number checked is the graphic's current contour number, so the text must
                // still end with that number for it to be removed.
                if (com.ms.vjsharp.lang.StringImpl.endsWith(numberedLabel, " " + java.lang.Integer.toString(contourNumber)))
                    numberedLabel = numberedLabel.Substring(0, ((System.String)numberedLabel).LastIndexOf(" "));
            }
            return numberedLabel;
        }

        ///
        ///<summary>Get the graphic label value.</summary>
        ///<param name="ga">the graphic annotation.</param>
        ///<param name="graphic">the graphic data set.</param>
        ///<param name="label">the label data set.</param>
        ///<return>the label value.</returns>
        ///
        public static System.String getGraphicLabel(DataSet ga, DataSet graphic, DataSet label)
        {
            // The reverse of setGraphicLabel: the measurement prefix is stripped first, then the
            // contour suffix, so "2 Node 4" returns "Node".
            if (label != null)
            {
                System.String labelText = label.getStringAt(PrivateAttributes.unformattedTextValue, 0, "");
                labelText = removeMeasurementNumber(graphic,labelText);
                labelText = removeContourNumber(ga, graphic, labelText);
                return labelText;
            }
            // A missing label reads as an empty string, never null.
            return "";
        }

        private bool m_export;
        private double m_area;

        #region contants
        public const int TEXT_ATTACHMENT_SPACING = 7;
        #endregion
        /// <summary>
        /// Created on the first generate or propagate call and kept for the life of the instance.
        /// </summary>
        private SyncThreadPool pool;
        private lornevia.application.core.interfaces.Logger logger;
        /// <summary>
        /// Resolved once, when the class is initialized, and shared by every static classifier and
        /// label helper that reads private attributes through aspects.
        /// </summary>
        private static readonly ContextAspectFactory contextAspect = (ContextAspectFactory)ContextBroker.bindToObject("#ImagingContext");
        /// <summary>
        /// The shared instance handed out by getInstance.
        /// </summary>
        private static ContourUtils instance;
        private DataNode m_image;
        private ImagingContext m_imagingContext;
        private ImagingConnection m_imagingConnection;
        private Bitplane m_bpROI;
        private java.util.ArrayList m_bpROIList;
        public const System.String PROPAGATION_SMOOTHING_PREFERENCE = "PropagationSmoothingFactor";
        public const int PROPAGATION_SMOOTHING_DEFAULT = 2;
        public const System.String SEGMENT_CONFIG_PARAM = "SegmentConfigParam";
        public const System.String SEGMENT_CONFIG_PARAM_DEFAULT = "Default";
        /// <summary>
        /// Given to each Propagator at queue time; loaded from user preferences in the constructor.
        /// </summary>
        private System.Int32 propagationSmoothingFactor;
        private partial class Generator : java.lang.Runnable
        {
            /// <summary>
            /// The Generator captures its inputs as fields so the queued work runs with the values
            /// given at queue time.
            /// </summary>
            private GenerationParameters @params;
            private Listener listener;
            private Point2D startPoint;
            private Point2D endPoint;
            private System.String layerName;
            private ContourUtils cw;
            public Generator(ContourUtils a, GenerationParameters @params, Point2D startPoint, Point2D endPoint, Listener listener, System.String layerName)
            {
                this.cw = a;
                if (a == null)
                    com.ms.vjsharp.lang.ObjectImpl.getClass(a);
                this.@params = @params;
                this.startPoint = startPoint;
                this.endPoint = endPoint;
                this.listener = listener;
                this.layerName = layerName;
            }
            public new virtual object MemberwiseClone()
            {
                com.ms.vjsharp.lang.ObjectImpl.clone(this);
                return base.MemberwiseClone();
            }
            public override System.String ToString()
            {
                return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
            }
        }

        private partial class Propagator : java.lang.Runnable
        {
            /// <summary>
            /// The Propagator holds everything one propagation needs, including the viewer and the
            /// smoothing factor captured when the work was queued.
            /// </summary>
            private DataNode nextImage;
            private DataNode nextPresentation;
            private DataSet nextGraphic;
            private DataSet currentGraphicAnnotation;
            private DataNode currentImage;
            private DataNode currentPresentation;
            private DataSet currentGraphic;
            private Listener listener;
            private Viewer viewer;
            private int smoothFactor;
            private System.String layerName;
            private ContourUtils cx;
            public Propagator(ContourUtils a, DataNode nextImage, DataNode nextPresentation, DataSet nextGraphic, DataNode currentImage, DataNode currentPresentation, DataSet currentGraphicAnnotation, DataSet currentGraphic, Listener listener, Viewer viewer, int smoothFactor, System.String layerName)
            {
                this.cx = a;
                if (a == null)
                    com.ms.vjsharp.lang.ObjectImpl.getClass(a);
                this.nextImage = nextImage;
                this.nextPresentation = nextPresentation;
                this.nextGraphic = nextGraphic;
                this.currentImage = currentImage;
                this.currentPresentation = currentPresentation;
                this.currentGraphicAnnotation = currentGraphicAnnotation;
                this.currentGraphic = currentGraphic;
                this.listener = listener;
                this.viewer = viewer;
                this.smoothFactor = smoothFactor;
                this.layerName = layerName;
            }
            public new virtual object MemberwiseClone()
            {
                com.ms.vjsharp.lang.ObjectImpl.clone(this);
                return base.MemberwiseClone();
            }
            public override System.String ToString()
            {
                return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
            }
        }

        /// <summary>
        /// The callback through which queued generation and propagation report the resulting
        /// graphic data set.
        /// </summary>
        public interface Listener : java.util.EventListener
        {
            void contourGenerated(DataSet graphic);
        }
        public ContourUtils()
        {
            m_export = false;
            m_area = 0;
            // The default is set first and then replaced by the stored preference, which falls
            // back to the same default when none is stored.
            propagationSmoothingFactor = PROPAGATION_SMOOTHING_DEFAULT;
            this.logger = Log.getLogger(this);
            m_imagingContext = (ImagingContext)ContextBroker.bindToObject("#ImagingContext");
            // The imaging connection is looked up through the imaging context bound under
            // "#ImagingContext", so that binding must exist before an instance is built.
            m_imagingConnection = (ImagingConnection)m_imagingContext.get("#Toolkit");
            propagationSmoothingFactor = Preference.getInt(com.ms.vjsharp.lang.ObjectImpl.getClass(this), PROPAGATION_SMOOTHING_PREFERENCE, PROPAGATION_SMOOTHING_DEFAULT);
        }
        public static ContourUtils getInstance()
        {
            // Creates the instance on first request and returns the same one afterwards, so every
            // caller shares its pool and smoothing factor.
            if (instance == null)
                instance = new ContourUtils();
            return instance;
        }
        public new virtual object MemberwiseClone()
        {
            com.ms.vjsharp.lang.ObjectImpl.clone(this);
            return base.MemberwiseClone();
        }
        public override System.String ToString()
        {
            return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
        }
    }
}
