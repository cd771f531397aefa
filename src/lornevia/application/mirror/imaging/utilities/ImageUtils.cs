/*
 * Static helpers for an imaging viewer. They convert stored pixel values to modality units, test
 * presentation states for contours and non-point graphics by layer or by user, remove one user's
 * annotations, scroll a viewer's data pins to a slice offset, and label an image's orientation.
 * The static constructor reads preferences, localized view-name strings and context services once.
 * Every method that uses imagingContext, markerColor, the measurement format or the view-name
 * texts relies on that constructor having run. The two nested classes expose an int array as a
 * byte stream: OverlayImageStreaming owns the pixels and the length, and each OverlayImageStream
 * it hands out keeps its own read position.
 */
using System;
using com.ms.vjsharp.lang;

namespace lornevia.application.mirror.imaging.utilities
{
    using lornevia.application.core.interfaces;

    using lornevia.core;

    using lornevia.data;
    using lornevia.data.dicom;
    using lornevia.data.model;

    using lornevia.toolkit;

    using lornevia.toolkit.utility;
    using Vector = lornevia.toolkit.utility.Vector;

    using lornevia.imaging;
    using lornevia.imaging.viewer;
    using lornevia.imaging.volume;

    using lornevia.util;

    using lornevia.application.data.matchers;
    using lornevia.application.data.utilities;

    using lornevia.application.imaging.utilities;
    using lornevia.application.mirror.data;
    using lornevia.application.mirror.imaging.interactors;
    using System.Reflection;

    public partial class ImageUtils
    {
        /** Monochrome color space (Unused) */
        private const String MONO = "MONOCHROME";
        //**************************************************

        /** Returns true if the interactor is a GraphicAnnotationIntr
         * @param interactor
         * @return
         */
        public static Boolean isGraphicAnnotationInteractor(Object interactor)
        {
            // True only for GraphicAnnotationExt instances that are neither EditContour nor
            // PropagateContour; a null interactor fails every is test and yields false.
            if ((interactor is GraphicAnnotationExt) && (!(interactor is EditContour) && !(interactor is PropagateContour)))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// The view-name labels are loaded from the locale resources in the static constructor.
        /// viewName combines them, appending obliqueText to the dominant axis label.
        /// </summary>
        private static String coronalText;

        private static String sagittalText;

        private static String axialText;

        private static String obliqueText;

        private static String unknownText;

        /// <summary>
        /// The preference is a colour string whose first character is dropped before the rest is
        /// parsed as hex, so the default "#00FF00" becomes 0x00FF00 = 65280.
        /// </summary>
        public const String MARKERCOLOR_PREFERENCE = "MarkerColor";
        public const String MARKERCOLOR_DEFAULT = "#00FF00";

        /// <summary>
        /// Number of decimal places for measurement display; the static constructor also derives
        /// measurementsDecimalFormat from it.
        /// </summary>
        public const String MEASUREMENTSDECIMALS_PREFERENCE = "MeasurementsDecimals";
        public const Int32 MEASUREMENTSDECIMALS_DEFAULT = 2;

        private static lornevia.application.core.interfaces.Logger logger;

        /** Measurement of 3D volumes (i.e. shapes) */
        private static Measurer3D measurer3D;

        /// <summary>
        /// Bound once in the static constructor; getImageMapping and clearGraphics(DataView, ...)
        /// reuse it for binding images and for looking up the Postmaster.
        /// </summary>
        private static ContextAspectFactory imagingContext;

        /// <summary>
        /// Parsed RGB integer that setMarkerAttributes writes as the graphic line colour.
        /// </summary>
        private static int markerColor;

        /// <summary>
        /// Pattern built from measurementsDecimals: "0.00" for 2 decimals, and "0" for zero or a
        /// negative count.
        /// </summary>
        private static String measurementsDecimalFormat;

        private static int measurementsDecimals;

        /// <summary>
        /// Public tolerance; closeEnough and viewName use their own literal tolerances, not this
        /// field.
        /// </summary>
        public static double EPSILON;

        /// <summary>
        /// Order matters here: markerColor and the decimal format need Preference, and the
        /// view-name texts need the locale resource manager bound through ContextBroker. A failure
        /// in any step fails type initialization, and every member of the class then becomes
        /// unusable.
        /// </summary>
        static ImageUtils()
        {
            EPSILON = 0.0001;
            logger = lornevia.application.core.utilities.Log.getLogger("lornevia.application.mirror.imaging.utilities.ImageUtils");
            measurer3D = new Measurer3D();
            imagingContext = (ContextAspectFactory)ContextBroker.bindToObject("#ImagingContext");

            // Substring(1) strips the leading character and parseInt with radix 16 reads the
            // remaining digits, so "#FF0000" gives 16711680. A stored value that is not hex after
            // its first character makes parseInt throw here.
            markerColor = java.lang.Integer.parseInt(Preference.getString(java.lang.Class.FromType(typeof(ImageUtils)), MARKERCOLOR_PREFERENCE, MARKERCOLOR_DEFAULT).Substring(1), 16);
            measurementsDecimals = Preference.getInt(java.lang.Class.FromType(typeof(ImageUtils)), MEASUREMENTSDECIMALS_PREFERENCE, MEASUREMENTSDECIMALS_DEFAULT);
            // new String('0', n) repeats the zero n times, so 3 decimals yields "0.000".
            measurementsDecimalFormat = measurementsDecimals > 0 ? "0." + new String('0', measurementsDecimals) : "0";

            coronalText = getResourceString("coronalText");
            sagittalText = getResourceString("sagittalText");
            axialText = getResourceString("axialText");
            obliqueText = getResourceString("obliqueText");
            unknownText = getResourceString("unknownText");
        }

        /// <summary>
        /// Rescales the image's pixels into modality units. When the first modality transform item
        /// holds a Modality LUT, each pixel goes through ModalityTransform. Otherwise the item's
        /// linear slope and intercept apply, times an SUV scale for images the PET matcher accepts.
        /// Returns null when the image yields no float pixels.
        /// </summary>
        public static float[] getPixelValuesInModalityUnits(lornevia.data.model.DataSet image, lornevia.data.model.DataSet presentation)
        {
            float[] pixels = getFloatPixelValues(image);
            if (pixels == null)
            {
                return null;
            }

            // Identity defaults: when there is no transform item, the linear formula changes
            // nothing unless an SUV scale applies.
            Double slope = 1d;
            Double intercept = 0d;
            Double suvScale = 1d;

            DataSet mvAttr = null;
            // isHU stays true when the presentation has no modality transform sequence, so such
            // images take the linear path with the default slope and intercept.
            Boolean isHU = true;
            if (presentation.contains(Dicom.modalityGlTrafoSequence))
            {
                // Only the first item of the transform sequence is consulted.
                mvAttr = presentation.getDataSetAt(Dicom.modalityGlTrafoSequence, 0, null);

                if (mvAttr.contains(Dicom.ModalityLUTSequence))
                {
                    isHU = false;
                }
            }

            if (isHU && mvAttr != null)
            {
                // A missing slope or intercept falls back to 1 or 0 respectively.
                slope = mvAttr.getDoubleAt(Dicom.RescaleSlope, 0, 1);
                intercept = mvAttr.getDoubleAt(Dicom.RescaleIntercept, 0, 0);
            }

            DataMatcherPET matcher = new DataMatcherPET();

            if (matcher.isMatch((DataNode)image))
            {
                // The SUV scale enters only the linear formula; on the LUT path it only takes part
                // in deciding whether the loop runs.
                suvScale = SuvUtils.getCurrentPixelScaleValue(image);
                // A non-positive scale is logged and replaced by 1, so such PET pixels are left
                // unscaled.
                if (suvScale <= 0)
                {
                    logger.info("getPixelValuesInModalityUnits(): no suv scale information.");
                    suvScale = 1d;
                }
            }

            // The loop is skipped when every factor is within 0.0001 of identity, leaving the
            // values as read. For example, slope 1, intercept -1024 and scale 1 run the loop, and
            // a stored 1024 becomes 0.
            if (!isHU || !closeEnough(slope, 1d) || !closeEnough(intercept, 0d) || !closeEnough(suvScale, 1d))
            {
                for (Int32 i = 0; i < pixels.Length; i++)
                {
                    double tmp;
                    if (isHU)
                    {
                        // Example: pixel 100, slope 2, intercept -10 and suvScale 0.5 give (200 -
                        // 10) * 0.5 = 95.
                        tmp = (pixels[i] * slope + intercept) * suvScale;
                    }
                    else
                    {
                        tmp = ModalityTransform.toModalityValue(mvAttr, pixels[i]);
                    }
                    // Results overwrite the array in place, and that same array is returned.
                    pixels[i] = (float)tmp;
                }
            }

            return pixels;
        }

        private static Boolean closeEnough(Double d1, Double d2)
        {
            // Absolute tolerance of 0.0001: 1.00005 counts as 1, while 1.0002 does not.
            return Math.Abs(d1 - d2) < 0.0001;
        }

        /// <summary>
        /// Integer codes for overlay colours, with 0 meaning transparent.
        /// </summary>
        public class OverlayColor
        {
            public const int TRANSPARENT = 0;
            public const int RED = 1;
            public const int GREEN = 2;
            public const int BLUE = 3;
        }

        /// <summary>
        /// Synchronous form: binds the image to a memory bulk and starts obtain. It then waits on
        /// the Postmaster with a limit of 10000, in the wait call's units, before taking the
        /// mapping from the result's state. Returns null for a null image.
        /// </summary>
        public static BulkMapping getImageMapping(DataSet image)
        {
            if (image == null)
            {
                return null;
            }
               
            Postmaster mm = (Postmaster) imagingContext.get("#Postmaster");

            MemoryBulk bulk = (MemoryBulk) imagingContext.bind(image);
            AsyncResult result = bulk.obtain(null, true);
            mm.wait(result, 10000, false);

            BulkMapping map = (BulkMapping) result.state();

            return map;
        }

        /// <summary>
        /// Asynchronous form: it binds and obtains in the same way, then registers the listener on
        /// the result instead of waiting.
        /// </summary>
        public static void getImageMapping(
                lornevia.data.model.DataSet image, lornevia.util.AsyncResult.Listener listener)
        {
            MemoryBulk bulk = (MemoryBulk) imagingContext.bind(image);
            AsyncResult result = bulk.obtain(null, true);
            result.notify(listener);
        }

        /**
         * @param image
         * @return Returns the location of the image center wrt to a plane parallel
         * with the axial plane that goes through the origin
         */
        public static Double getSliceLocation(lornevia.data.model.DataSet image)
        {
            // The result is orientation[0] dotted with the cross product of orientation[1] and
            // orientation[2]. That product is not normalized, so the value is a true distance only
            // when those two vectors are orthonormal.
            ImageCalculator calculator = new ImageCalculator(image);
            Vector[] orientation = calculator.patientposition();
            Vector normal = orientation[1].vectorproduct(orientation[2]);
            return normal.scalarproduct(orientation[0]);
        }

        public static void scrollToContour(Viewer viewer, String layerId)
        {
            // Nothing scrolls when the viewer has no data view or when no slice holds a contour on
            // the layer.
            DataView dataView = getFirstDataView(viewer);
            if (dataView != null)
            {
                int offset = getFirstContourOffset(dataView, layerId);
                if (offset >= 0)
                {
                    scrollToOffset(viewer, offset);
                }
            }
        }

        /// <summary>
        /// Linear scan over dimension 0 of the view; returns the first index whose presentation
        /// passes hasContour, or -1 when none does.
        /// </summary>
        public static int getFirstContourOffset(DataView dataView, String layerId)
        {
            int offset = -1;
            for (int i = 0; i < dataView.length(0); i++)
            {
                DataSet presentation = dataView.presentation(new DataPoint(i));
                if (ImageUtils.hasContour(presentation, layerId))
                {
                    offset = i;
                    break;
                }
            }
            return offset;
        }

        /// <summary>
        /// Same scan as getFirstContourOffset, but it tests hasContourForUser; returns -1 when no
        /// slice matches.
        /// </summary>
        public static int getFirstContourOffsetForUser(DataView dataView, String userName)
        {
            int offset = -1;
            for (int i = 0; i < dataView.length(0); i++)
            {
                DataSet presentation = dataView.presentation(new DataPoint(i));
                if (ImageUtils.hasContourForUser(presentation, userName))
                {
                    offset = i;
                    break;
                }
            }
            return offset;
        }

        public static void scrollToUserGraphic(Viewer viewer, String userName)
        {
            DataView dataView = getFirstDataView(viewer);
            if (dataView != null)
            {
                int offset = -1;
                for (int i = 0; i < dataView.length(0); i++)
                {
                    DataSet presentation = dataView.presentation(new DataPoint(i));
                    if (hasGraphicsForUser(presentation, userName))
                    {
                        offset = i;
                        break;
                    }
                }
                // When no slice has the user's graphics, offset stays -1 and scrollToOffset
                // ignores it.
                scrollToOffset(viewer, offset);
            }
        }

        /***Returns the first GraphicAnnotation that matches the layerId
         ** 
         *** @param presentationState Presentation State containing
         * GraphicAnnotation Modules
         * @param layerId Layer = for GraphicObject and TextObject elements
         * @return If one is found, a valid GraphicAnnotation Module (DataSet) is
         * returned, otherwise null is returned.
         */
        public static DataSet findGraphicAnnotation(DataSet presentationState, String layerId)
        {
            // The layer id sits inside single quotes in the predicate, so only annotations whose
            // graphicLayer equals it exactly are selected, and only the first match is returned.
            DataEntity[] entities = presentationState.select(".//dicom:GraphicAnnotation" + "[dicom:graphicLayer='" + layerId + "']");
			
            if (entities != null && entities.Length > 0)
            {
                return (DataSet) entities[0];
            }
            return null;
        }

        public static Boolean hasContour(DataSet presentation, String layerId)
        {
            // Unlike findGraphicAnnotation, this checks every matching annotation and every
            // graphic object in each, stopping at the first one ContourUtils accepts.
            DataEntity[] entities = presentation.select(
                ".//dicom:GraphicAnnotation" + "[dicom:graphicLayer='" + layerId + "']");
            if (entities != null)
            {
                for (int i = 0; i < entities.Length; i++)
                {
                    DataSet graphicAnno = (DataSet) entities[i];
                    if (graphicAnno.contains(Dicom.GraphicObjectSequence) && graphicAnno.sizeOf(Dicom.GraphicObjectSequence) > 0)
                    {
                        DataSet[] graphicObjects = (DataSet[]) graphicAnno.get(Dicom.GraphicObjectSequence).toArray();
                        foreach (DataSet t in graphicObjects)
                        {
                            if (ContourUtils.isContour(graphicAnno, t))
                            {
                                return true;
                            }
                        }
                    }
                }
            }
            return false;
        }

        public static Boolean hasContourForUser(DataSet presentation, String userName)
        {
            // A layer counts only when its user info equals userName ignoring case, it is visible,
            // and its first graphic object is a contour; later objects in the layer are not
            // examined.
            for (int layerIndex = 0; layerIndex < presentation.sizeOf(Dicom.GraphicAnnotationSequence, 0); layerIndex++)
            {
                DataSet graphicLayerSeq = presentation.getDataSetAt(Dicom.GraphicAnnotationSequence, layerIndex);
                // A missing visibility value defaults to "Y", so such layers are treated as
                // visible.
                Boolean visible = StringImpl.equalsIgnoreCase(graphicLayerSeq.getStringAt(Dicom.graphicAnnotationVisibility, 0, "Y"), "Y");
                String layerInfo = graphicLayerSeq.getStringAt(Dicom.graphicLayer, 0, "");

                // If drawn by user
                if (StringImpl.equalsIgnoreCase(LayerUtils.getUserInfo(layerInfo), userName))
                {
                    if (visible && graphicLayerSeq.sizeOf(Dicom.GraphicObjectSequence, 0) > 0)
                    {
                        DataSet graphicAnno = graphicLayerSeq.getDataSetAt(Dicom.GraphicObjectSequence, 0);
                        if (ContourUtils.isContour(graphicLayerSeq, graphicAnno))
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// True as soon as any slice's first annotation for layerId holds a graphic object whose
        /// type is not POINT; a layer of points alone does not count, while an empty type does.
        /// </summary>
        public static Boolean hasGraphics(DataView dataView, String layerId)
        {
            for (int i = 0; i < dataView.length(0); i++)
            {
                DataSet presentation = dataView.presentation(new DataPoint(i));

                DataSet graphicAnno = findGraphicAnnotation(presentation, layerId);
                if (graphicAnno != null && graphicAnno.contains(Dicom.GraphicObjectSequence) && graphicAnno.sizeOf(Dicom.GraphicObjectSequence) > 0)
                {
                    DataSet[] shapes = (DataSet[]) graphicAnno.get(Dicom.GraphicObjectSequence).toArray();

                    for (int j = 0; j < shapes.Length; j++)
                    {
                        DataSet shape = shapes[j];

                        String type = shape.getStringAt(Dicom.GraphicType, 0, "");

                        if (!StringImpl.equalsIgnoreCase(type, "POINT"))
                            return true;
                    }
                }
            }
            return false;
        }

        public static Boolean hasGraphicsForUser(DataView dataView, String userName)
        {
            for (int i = 0; i < dataView.length(0); i++)
            {
                DataSet presentation = dataView.presentation(new DataPoint(i));

                // Stops at the first slice with the user's non-point graphics.
                if (hasGraphicsForUser(presentation, userName))
                {
                    return true;
                }
            }

            return false;
        }

        public static Boolean hasGraphicsForUser(DataSet presentation, String userName)
        {
            // Applies the same user and visibility filter as hasContourForUser, but any graphic
            // object whose type is not POINT qualifies, including one with no type.
            for (int layerIndex = 0; layerIndex < presentation.sizeOf(Dicom.GraphicAnnotationSequence, 0); layerIndex++)
            {
                DataSet graphicLayerSeq = presentation.getDataSetAt(Dicom.GraphicAnnotationSequence, layerIndex);
                Boolean visible = StringImpl.equalsIgnoreCase(graphicLayerSeq.getStringAt(Dicom.graphicAnnotationVisibility, 0, "Y"), "Y");
                String layerInfo = graphicLayerSeq.getStringAt(Dicom.graphicLayer, 0, "");

                // If drawn by user
                if (StringImpl.equalsIgnoreCase(userName, LayerUtils.getUserInfo(layerInfo)))
                {
                    if (visible)
                    {
                        for (int j = 0; j < graphicLayerSeq.sizeOf(Dicom.GraphicObjectSequence, 0); j++)
                        {
                            DataSet shape = graphicLayerSeq.getDataSetAt(Dicom.GraphicObjectSequence, j);

                            String type = shape.getStringAt(Dicom.GraphicType, 0, "");

                            if (!StringImpl.equalsIgnoreCase(type, "POINT"))
                                return true;
                        }
                    }
                }
            }

            return false;
        }

        public static void clearGraphics(DataView dataView, String userName)
        {
            for (int i = 0; i < dataView.length(0); i++)
            {
                DataPoint point = new DataPoint(i);
                DataNode image = dataView.image(point);
                DataNode presentation = dataView.presentation(point);

                // The removal runs before the overlay update, so updateExistingOverlays sees the
                // presentation without the user's annotations.
                clearGraphics(presentation, userName);

                OverlayData.updateExistingOverlays(ImageUtils.imagingContext, image, presentation, userName);
            }
        }

        public static Boolean checkImagesAreParallel(DataNode image1, DataNode image2)
        {
            // A frame is replaced by its parent node, and the orientation is read from that
            // parent.
            if (ImageUtils.isFrame(image1))
            {
                image1 = image1.getParent();
            }

            if (ImageUtils.isFrame(image2))
            {
                image2 = image2.getParent();
            }

            double[] iop1;
            DataAttribute attribute = image1.get(Dicom.ImageOrientationPatient);

            // Either image lacking six orientation values makes the method return false.
            if (attribute != null && attribute.size() >= 6)
            {
                iop1 = (double[]) attribute.toArray();
            }
            else
            {
                return false;
            }

            double[] iop2;
            attribute = image2.get(Dicom.ImageOrientationPatient);

            if (attribute != null && attribute.size() >= 6)
            {
                iop2 = (double[]) attribute.toArray();
            }
            else
            {
                return false;
            }

            // The first three orientation values are the row direction and the next three the
            // column direction; their cross product is the plane normal.
            Vector u1 = new Vector(iop1[0], iop1[1], iop1[2]);
            Vector v1 = new Vector(iop1[3], iop1[4], iop1[5]);
            Vector normal1 = u1.vectorproduct(v1);
            normal1.normalize();

            Vector u2 = new Vector(iop2[0], iop2[1], iop2[2]);
            Vector v2 = new Vector(iop2[3], iop2[4], iop2[5]);
            Vector normal2 = u2.vectorproduct(v2);
            normal2.normalize();

            // Both normals are unit length, so this is the cosine of the angle between them. A
            // tolerance of 0.0001 around 1 accepts angles below about 0.8 degrees. Opposite
            // normals give -1 and are reported as not parallel.
            Double cosAngle = normal1.scalarproduct(normal2);

            if (closeEnough(cosAngle, 1))
            {
                return true;
            }

            return false;
        }

        public static void clearGraphics(Partition partition, String userName)
        {
            // A null partition does nothing; otherwise each view is cleared in turn.
            if (partition != null)
            {
                for (Int32 i = 0; i < partition.getViewCount(); ++i)
                {
                    clearGraphics(partition.review(i), userName);
                }
            }
        }

        //---------------------------------------------------------------------
        // Querying
        //---------------------------------------------------------------------
        public static Double queryVolume(DataSet image, DataSet shape)
        {
            // The shape volume from Measurer3D is multiplied by slice thickness and both pixel
            // spacings, then divided by 1000. Example: volume 2000, thickness 2 and spacing 0.5 x
            // 0.5 give 2 * 0.5 * 0.5 * 2000 / 1000 = 1.
            Measurer3D.Reply.Volume round = measurer3D.shapeVolume(shape);
            Double volume = round.getVolume();

            // The image is replaced by the node DataModelUtil returns, and spacing and thickness
            // are read from that node.
            image = DataModelUtil.getImageFromImage((DataNode)image);
            DataSet ownerImage = image;

            // Missing spacing defaults to 1 by 1. A missing thickness defaults to 0, which makes
            // the whole result 0.
            double[] pixelSpacing = lornevia.imaging.ImagingUtility.getPixelSpacing(ownerImage, new double[] { 1d, 1d });
            Double thickness = image.getDoubleAt(Dicom.SliceThickness, 0, 0);
            Double queryValue = thickness * pixelSpacing[0] * pixelSpacing[1] * volume / 1000;
            return queryValue;
        }

        /// <summary>
        /// Returns the renderer item nested in the viewer model, or null when the viewer, its model
        /// or the item is missing.
        /// </summary>
        public static DataSet getRendererDataSet(Viewer viewer)
        {
            DataSet renderer = null;
            if (viewer != null)
            {
                DataSet viewerDS = viewer.getModel();
                if (viewerDS != null)
                {
                    renderer = viewerDS.getDataSetAt(0x40075100, 0, null);
                }
            }
            return renderer;
        }

        public static DataView getFirstDataView(Viewer viewer)
        {
            DataView dataView = null;
            DataSet renderer = getRendererDataSet(viewer);
            if (renderer == null)
            {
                return dataView;
            }
            // An empty master id selects the wire of the first pin on the data port; otherwise it
            // selects the pin with that name. The result is null when no such pin exists.
            String masterId = renderer.getStringAt(0x40075202, 0, "");
            if (StringImpl.equals(masterId, ""))
            {
                if (viewer.port("#DataPort").pins().size() > 0)
                    dataView = (DataView) ((Pin) viewer.port("#DataPort").pins().get(0)).wire();
            }
            else if (viewer.port("#DataPort").pin(masterId) != null)
                dataView = (DataView) viewer.port("#DataPort").pin(masterId).wire();

            return dataView;
        }

        /**
         * Scrolls all data ports to an offset
         * @param viewer the Viewer
         * @param offset the offset to be used
         */
        public static void scrollToOffset(Viewer viewer, Int32 offset)
        {
            // Negative offsets do nothing, so callers can pass -1 for "not found".
            if (offset >= 0)
            {
                DataSet renderer = getRendererDataSet(viewer);
                String[] masterImageList = new String[0];
                // When the renderer lists master names, only pins with those names are moved; with
                // an empty or absent list, every pin on the data port is moved.
                if (renderer.contains(0x40075202) && renderer.sizeOf(0x40075202) > 0)
                {
                    masterImageList = (String[]) renderer.get(0x40075202).toArray();
                }

                DataIndexer indexer = new DataIndexer(viewer);
                for (Int32 i = 0; i < viewer.port("#DataPort").pins().size(); i++)
                {
                    Pin pin = viewer.port("#DataPort").pin(i);
                    if (masterImageList.Length == 0)
                    {
                        // The offset is written only when it differs, so pins already on that
                        // slice see no set call.
                        if (offset != indexer.getOffset(pin.name()))
                        {
                            indexer.setOffset(pin.name(), offset);
                        }
                    }
                    else
                    {
                        for (Int32 j = 0; j < masterImageList.Length; j++)
                        {
                            if (StringImpl.equals(pin.name(), masterImageList[j]))
                            {
                                if (offset != indexer.getOffset(pin.name()))
                                {
                                    indexer.setOffset(pin.name(), offset);
                                }
                                // Stops comparing names once this pin has matched one master
                                // entry.
                                break;
                            }
                        }
                    }
                }
            }
        }

        public static void setMarkerAttributes(DataSet marker)
        {
            // The begin/end update pair brackets the changes: a marker image, no fill, zero fill
            // transparency, the preference colour, and no explicit line width.
            marker.beginUpdate();
            marker.setAt(Dicom.graphicMarkerType, 0, "marker.png");
            marker.setAt(Dicom.GraphicFilled, 0, "N");
            marker.setAt(Dicom.contourFillTransparency, 0, 0.0);
            marker.setAt(Dicom.graphicLineColor, 0, markerColor);
            if (marker.contains(Dicom.graphicLineWidth))
            {
                marker.remove(Dicom.graphicLineWidth);
            }
            marker.endUpdate();
        }

        public static DataNode getSeries(DataSource dataSource)
        {
            // Returns null when the source is null or empty; otherwise it returns the series of
            // the first content node.
            if (dataSource == null || dataSource.content().size() <= 0)
                return null;

            DataNode node = (DataNode) dataSource.content().iterator().next();
            return DataModelUtil.getSeriesFromImage(node);
        }

        /// <summary>
        /// Flattens one level only. A child with children contributes those children, and a leaf
        /// child contributes itself. For example, image A with 3 children plus childless image B
        /// yield 4 entries.
        /// </summary>
        public static java.util.List getImages(DataNode series)
        {
            java.util.ArrayList images = new java.util.ArrayList();
            java.util.Iterator iter = series.children().iterator();
        
	        while (iter.hasNext())
	        {
				DataNode node = (DataNode) iter.next();
				if (node.children().size() > 0)
				{
					images.addAll(node.children());
				}
				else
				{
					images.add(node);
				}
            }
            return images;
        }

        public static void applyCurrentColourMap(DataSet rendererModel, Boolean fusionOn)
        {
            // Swaps a colour list between a renderer sub-item and the second item of the first
            // ColorBlend2 operation; when either is missing, nothing changes.
            DataSet vds = rendererModel.getDataSetAt(0x40075205, 0, null);
            DataSet colourMap = null;
            DataEntity[] nodes = rendererModel.select(".//viewer:Operation[config:name='ColorBlend2']");
            if (nodes.Length > 0)
            {
                DataSet ds = (DataSet) nodes[0];
                colourMap = ds.getDataSetAt(0x40075019, 1, null);
            }

            if (vds != null && colourMap != null)
            {
                if (fusionOn)
                {
                    // With fusion on, a non-empty list is moved out of the sub-item into the
                    // colour map. Without one, the map gets black-to-white.
                    if (vds.contains(0x40075004) && vds.sizeOf(0x40075004) > 0)
                    {
                        colourMap.set(0x40075212, (String[]) vds.get(0x40075004).toArray());
                        vds.remove(0x40075004);
                    }
                    else
                    {
                        colourMap.set(0x40075212, 
                            new String[] { "black", "white"});
                    }
                }
                else
                {
                    // With fusion off, the colour map's list is copied back into the sub-item.
                    vds.set(0x40075004, (String[]) colourMap.get(0x40075212).toArray());
                }
            }
        }

        /// <summary>
        /// Works in two passes over the presentation: annotations whose layer user info matches
        /// userName ignoring case, then graphic layer entries with matching user info.
        /// </summary>
        public static void clearGraphics(DataNode presentation, String userName)
        {
            DataEntity[] graphicAnnotations = presentation.select(".//dicom:GraphicAnnotation");
            // Matches are collected first and removed afterwards, so the removals never change the
            // entities being iterated.
            java.util.ArrayList remove = new java.util.ArrayList();

            Int32 iter;
            for (iter = 0; iter < graphicAnnotations.Length;iter++)
            {
                DataSet anno = (DataSet) graphicAnnotations[iter];

                String layerInfo = anno.getStringAt(Dicom.graphicLayer, 0, "");
                if (StringImpl.equalsIgnoreCase(userName, LayerUtils.getUserInfo(layerInfo)))
                {
                    remove.add(anno);
                }
            }
          
            if (remove.size() > 0)
            {
                for (iter = 0; iter< remove.size(); iter++)
                {
                    ((DataSet)remove.get(iter)).remove(Dicom.graphicLayer);
                    // The layer attribute is cleared on each annotation before that annotation is
                    // detached from the sequence.
                    presentation.remove(Dicom.GraphicAnnotationSequence, remove.get(iter));
                }

                // When no items remain, the empty sequence attribute itself is dropped.
                if (presentation.sizeOf(Dicom.GraphicAnnotationSequence, 0) == 0)
                {
                    presentation.remove(Dicom.GraphicAnnotationSequence);
                }
            }

            DataEntity[] graphicLayers = presentation.select(".//dicom:GraphicLayer");
            java.util.ArrayList graphicLayerRemove = new java.util.ArrayList();

            for (Int32 j = 0; j < graphicLayers.Length; j++)
            {
                DataSet vdm = (DataSet) graphicLayers[j];

                String layerInfo = vdm.getStringAt(Dicom.graphicLayer, 0, "");

                if (StringImpl.equalsIgnoreCase(userName, LayerUtils.getUserInfo(layerInfo)))
                {
                    graphicLayerRemove.add(vdm);
                }
            }

            if (graphicLayerRemove.size() > 0)
            {
                for (Int32 k = 0; k < graphicLayerRemove.size(); k++)
                {
                    // Do not remove if shutter as application will reset it later
                    if (!(((DataSet)graphicLayerRemove.get(k))).contains(0x65091805))
                    {
                        // With only one item left, the whole sequence attribute is removed rather
                        // than the single item.
                        if (presentation.sizeOf(Dicom.GraphicLayerSequence) > 1)
                            presentation.remove(Dicom.GraphicLayerSequence, graphicLayerRemove.get(k));
                        else
                            presentation.remove(Dicom.GraphicLayerSequence);
                    }
                }
            }
        }

        public static Boolean isMPRImage(DataNode image)
        {
            // False when the sequence is absent or empty. A missing value in the first item
            // defaults to "REFORMAT", so such an item counts as MPR.
            if (image.contains(0x20075101) && image.sizeOf(0x20075101) > 0)
            {
                DataSet imageTypeSequence = image.getDataSetAt(0x20075101, 0);
                String s = imageTypeSequence.getStringAt(0x20075149, 0, "REFORMAT");
                if (StringImpl.equalsIgnoreCase(s, "REFORMAT"))
                {
                    return true;
                }
            }

            return false;
        }

        public static String getMeasurementsDecimalFormat()
        {
            return measurementsDecimalFormat;
        }

        public static Int32 getMeasurementsDecimals()
        {
            return measurementsDecimals;
        }

        public static String viewName(DataSet image)
        {
            String viewName = unknownText;
            Double epsilon = 0.001;

            if (image != null)
            {
                // The normal is the cross product of the first two orientation vectors. Each
                // absolute component above 0.001 counts, and the largest one picks the label: x
                // for sagittal, y for coronal, z for axial.
                Vector[] orientation = ImageCalculator.getOrientation(image);

                Vector n = Vector.vectorproduct(orientation[0], orientation[1]);
                Double nx = Math.Abs(n.x());
                Double ny = Math.Abs(n.y());
                Double nz = Math.Abs(n.z());

                Double size = 0.0;
                Int32 count = 0;
                // The x test needs no comparison because size starts at 0. Ties keep the earlier
                // axis, since the later tests use a strict greater-than.
                if (Math.Abs(nx - 0.0) > epsilon)
                {
                    count++;
                    size = nx;
                    viewName = sagittalText;
                }
                if (Math.Abs(ny - 0.0) > epsilon)
                {
                    count++;
                    if (ny > size)
                    {
                        size = ny;
                        viewName = coronalText;
                    }
                }
                if (Math.Abs(nz - 0.0) > epsilon)
                {
                    count++;
                    if (nz > size)
                    {
                        viewName = axialText;
                    }
                }
                // Example: normal (0, 0.1, 0.99) counts two axes, so coronal is replaced by axial
                // and the result is axial followed by the oblique text. A null image returns
                // unknownText.
                if (count > 1)
                {
                    viewName = viewName + obliqueText;
                }
            }
            return viewName;
        }

        /// <summary>Return true if there are spatial slices</summary>
        public static Boolean hasSpatialSlices(DataNode image)
        {
            if (!image.contains(Dicom.FrameIncrementPointer))
            {
                DataModelUtil.getAttributeFromImageOrP10(image, Dicom.FrameIncrementPointer);
            }
            // Returns true at the first FrameIncrementPointer value equal to the tag constant
            // below; otherwise it returns false.
            for (Int32 i = 0; i < image.sizeOf(Dicom.FrameIncrementPointer, 0); i++)
            {
                Int32 val = image.getIntAt(Dicom.FrameIncrementPointer, i);
                if (val == 0x00540080)
                {
                    return true;
                }
            }
            return false;
        }

        public static Boolean isFrame(DataNode image)
        {
            // True when the node's definition derives from the Frame dataset definition of its
            // infospace.
            if (image.definition().isDerivedFrom(image.infospace().getDataSetDefinition(Dicom.Frame)))
            {
                return true;
            }
            return false;
        }

        public static Double getSliceThickness(DataNode image)
        {
            // Frames delegate to their parent, so every frame reports its parent's thickness.
            if (ImageUtils.isFrame(image))
            {
                image = image.getParent();
            }

            // When the node lacks thickness, the value comes from DataModelUtil and the first
            // entry is returned. Otherwise, or when that lookup returns nothing, the node's own
            // value is used, defaulting to 0.
            if (!image.contains(Dicom.SliceThickness))
            {
                DataAttribute attribute = DataModelUtil.getAttributeFromImageOrP10(image, Dicom.SliceThickness);
                if (attribute != null && attribute.size() > 0)
                {
                    double[] thickness = (double[]) attribute.toArray();
                    return thickness[0];
                }
            }

            return image.getDoubleAt(Dicom.SliceThickness, 0, 0);
        }
        private static String getResourceString(String key)
        {
            // Each call looks up the locale resource manager and reads the key from this
            // assembly's ImagingUtilsRes table.
            Assembly assembly = Assembly.GetExecutingAssembly();
            LocaleResourceManager resourceManager = (LocaleResourceManager)ContextBroker.bindToObject("#LocaleResourceManager");
            return resourceManager.getStringResource(assembly, "lornevia.application.mirror.imaging.utilities.resources.ImagingUtilsRes", key);
        }

        /// <summary>
        /// Holds width * height ints and serves them as one byte per pixel.
        /// </summary>
        public class OverlayImageStreaming : BulkStreaming
        {
            private Int32 rows;
            private Int32 cols;
            private Int32 cy;
            private Int32[] pixels;

            public OverlayImageStreaming(Int32[] values, Int32 width, Int32 height)
            {
                rows = height;
                cols = width;
                // cy is both the pixel count and the stream length in bytes.
                cy = rows * cols;

                pixels = new Int32[cy];
                // Copies the given values; when values is shorter than width * height, the
                // remaining entries stay 0.
                for (Int32 i = 0; i < values.Length; i++)
                {
                    pixels[i] = values[i];
                }
            }

            public String getTransferSyntax()
            {
                // Fixed transfer syntax reported for this stream and passed through by
                // OverlayImageStream.
                return "1.2.840.10008.1.2.1";
            }

            public String getFileName()
            {
                return ObjectImpl.getClass(this).getName();
            }

            public BulkStream getStream()
            {
                return new OverlayImageStream(this);
            }

            public Int32 length()
            {
                return this.cy;
            }

            /// <summary>
            /// Negative offset or count throws, an offset past the end returns 0, and count is
            /// clamped to what remains. Example: cy 100, offset 90 and count 20 write 10 bytes and
            /// return 10.
            /// </summary>
            public Int32 read(Int64 address, Int32 offset, Int32 count)
            {
                if (offset < 0 || count < 0)
                {
                    throw new System.ArgumentException();
                }

                if (offset > this.cy)
                {
                    return 0;
                }

                if (offset + count > this.cy)
                {
                    count = this.cy - offset;
                }

                WriteBuffer buf = new WriteBuffer(address, count);
                for (Int32 i = offset; i < offset + count; i++)
                {
                    // The cast keeps only the low 8 bits as a signed byte, so 300 is written as
                    // 44.
                    buf.putByte((sbyte) pixels[i]);
                }
                return count;
            }
        }

        /// <summary>
        /// A read-only cursor over an OverlayImageStreaming. read uses the current position but
        /// does not move it, so callers advance with setPosition between reads.
        /// </summary>
        public class OverlayImageStream : BulkStream
        {
            private OverlayImageStreaming hub;

            private Int32 position;

            public OverlayImageStream(OverlayImageStreaming hub)
            {
                this.position = 0;
                this.hub = hub;
            }

            public void setPosition(Int32 pos)
            {
                // A position equal to the length is allowed and marks the end of the data;
                // anything beyond it throws.
                if (pos < 0 || pos > this.hub.length())
                {
                    throw new System.ArgumentException();
                }

                this.position = pos;
            }

            public Int32 read(Int64 buffer, Int32 count)
            {
                return this.hub.read(buffer, this.position, count);
            }

            public String getTransferSyntax()
            {
                return this.hub.getTransferSyntax();
            }

            public Boolean canRead()
            {
                return true;
            }

            public Boolean canWrite()
            {
                return false;
            }

            public Boolean canSeek()
            {
                return true;
            }

            public Int32 getLength()
            {
                return this.hub.length();
            }

            public void setLength(Int32 length)
            {
                // Length is fixed by the hub's pixel count, so resizing is not supported.
                throw new NotSupportedException();
            }

            public Int32 getPosition()
            {
                return this.position;
            }

            public void write(Int64 buffer, Int32 count)
            {
                // Writing is not supported, which matches canWrite returning false.
                throw new NotSupportedException();
            }
        }
    }
}
