/*
 * Grows a hot-spot contour from a point the user places on an image. The constructor adds a
 * degenerate ELLIPSE graphic (four copies of the point) to a shared "hotspot" annotation.
 * generate(double) then sets up one IsoContourGenerator per target image: the shown image alone,
 * nearby slices of the data view, or resampled MPR planes produced first by a
 * RegistrationImageGenerator. The ellipse is exported once as a bitplane mask and its graphic
 * removed. Each generator then posts a threshold-and-seed segmentation whose contour is clipped by
 * that mask and becomes a POLYGON annotation. When no generator is still running, the result is
 * handed to the lesion manager.
 */
using java.awt.geom;
using java.lang;
using java.util;
using lornevia.application.core;
using lornevia.application.core.interfaces;
using lornevia.application.data;
using lornevia.application.data.utilities;
using lornevia.application.imaging.utilities;
using lornevia.application.mirror.imaging.interactors;
using lornevia.core;
using lornevia.data;
using lornevia.data.dicom;
using lornevia.data.model;
using lornevia.imaging;
using lornevia.imaging.viewer;
using lornevia.toolkit;
using lornevia.toolkit.imaging;
using lornevia.toolkit.utility;
using lornevia.util;
using Vector = lornevia.toolkit.utility.Vector;

namespace lornevia.application.mirror.imaging.utilities
{
    /// <summary>
    /// Owns the ellipse graphic, the shared ellipse mask and the list of per-image generators.
    /// Generators must be built while the ellipse graphic still exists, because their constructors
    /// measure pixels inside it; both code paths build them before createEllipse removes that
    /// graphic.
    /// </summary>
    public class IsocontourHotSpot
    {
        public class Aspects
        {
            /// <summary>
            /// Aspect index under context() that createContour uses to link each contour graphic
            /// back to its hot spot; removeHotSpot clears the same index.
            /// </summary>
            public const int hotSpot = 0;

            public Aspects()
            {
            }
        }

        /// <summary>
        /// Runs the segmentation for one image and keeps the resulting contour graphic so later
        /// runs can update its points in place. The segmenting and newSegmentation flags merge
        /// repeated requests: at most one run is in flight, and requests made during a run collapse
        /// into a single rerun.
        /// </summary>
        private class IsoContourGenerator
        {
            private DataNode image;
            /// <summary>
            /// Null for images taken straight from the data view; set to the hot spot's image for
            /// generated MPR planes, so contours attach to the shown image and get MPR lesion
            /// handling.
            /// </summary>
            private DataNode origImage;
            private DataNode presentation;
            private DataSet contourGraphic;
            private DataSet contourAnnotation;
            public PixelValueTransformer pvx;
            public Threshold2 thresh2;
            public Seed2 seed2;
            public Bitplane intersectBitplane;
            public Bitplane thresholdBitplane;
            /// <summary>
            /// Largest and smallest pixel values inside the ellipse, converted to modality values;
            /// they fix the threshold range for every run.
            /// </summary>
            private double maxDensity;
            private double minEllipseDensity;
            /// <summary>
            /// Locations of the maximum pixel inside the ellipse, used as seeds so only the region
            /// connected to the brightest point is kept.
            /// </summary>
            private Vector[] seeds;
            /// <summary>
            /// True from the moment a run is posted until SegmentationFinishedTask sees no pending
            /// rerun.
            /// </summary>
            private bool segmenting;
            /// <summary>
            /// Set when generate is called during a run; SegmentationFinishedTask consumes it by
            /// starting one more run.
            /// </summary>
            private bool newSegmentation;
            private Proxy.Listener bitplaneExportListener;
            private IsocontourHotSpot hotSpot;

            public IsoContourGenerator(IsocontourHotSpot isocontourHotSpot, DataNode image, DataNode presentation)
                : this(isocontourHotSpot, image, null, presentation)
            {
                this.hotSpot = isocontourHotSpot;
            }

            public IsoContourGenerator(IsocontourHotSpot isocontourHotSpot, DataNode image, DataNode origImage, DataNode presentation)
            {
                this.hotSpot = isocontourHotSpot;
                bitplaneExportListener = new IsocontourHotSpot.IsoContourGenerator.BitplaneExportListener(this);
                this.image = image;
                this.origImage = origImage;
                this.presentation = presentation;
                segmenting = false;
                newSegmentation = false;
                Measurer measurer = new Measurer();
                // The measurements use the hot spot's ellipse graphic, so this constructor must
                // run before removeEllipseGraphic clears it.
                seeds = measurer.pixelMaximumLocation(image, isocontourHotSpot.graphic);
                double doubleValue = measurer.pixelMaximum(image, isocontourHotSpot.graphic);
                double doubleValue2 = measurer.pixelMinimum(image, isocontourHotSpot.graphic);
                maxDensity = MeasureUtils.modalityValue(doubleValue, presentation, image);
                minEllipseDensity = MeasureUtils.modalityValue(doubleValue2, presentation, image);
            }

            public virtual bool inProgress()
            {
                return segmenting;
            }

            public virtual void generate()
            {
                // Once a contour exists and has been deleted from the presentation, later requests
                // do nothing, so a removed contour is not brought back.
                if (contourAnnotation != null && !presentation.contains(Dicom.graphicAnnotationSequence, contourAnnotation))
                {
                    return;
                }
                if (!segmenting)
                {
                    segmenting = true;
                    // The run is posted to the postmaster rather than started inline; segmenting
                    // stays true until the export reply has been handled.
                    postmaster.post(new IsocontourHotSpot.IsoContourGenerator.SegmentationTask(this));
                }
                else
                {
                    // A run is already in flight, so only a rerun is flagged; the posted run will
                    // pick up the current density factor when it restarts.
                    newSegmentation = true;
                }
            }

            /// <summary>
            /// Builds the processing chain raster, threshold, largest seeded region, bitplane,
            /// intersection with the ellipse mask, then exports the outline asynchronously to
            /// BitplaneExportListener.
            /// </summary>
            private void startSegmentation()
            {
                // The processing objects are created only while no contour graphic exists yet;
                // later runs reuse them after cleanup has detached their inputs.
                if (contourGraphic == null)
                {
                    pvx = PixelValueTransformer.newInstance(IsocontourHotSpot.connection);
                    thresh2 = Threshold2.newInstance(IsocontourHotSpot.connection);
                    seed2 = Seed2.newInstance(IsocontourHotSpot.connection);
                    thresholdBitplane = Bitplane.newInstance(IsocontourHotSpot.connection);
                    intersectBitplane = Bitplane.newInstance(IsocontourHotSpot.connection);
                    intersectBitplane.setIncrementalMode(Bitplane.Mode.Modify);
                    intersectBitplane.setOperation(Bitplane.OperationType.Intersect);
                }
                // The threshold lies below the maximum by the density factor times the max-to-min
                // range. Example: max 1000, min 200, factor 0.8 gives 1000 - 0.8 * 800 = 360.
                double threshold = maxDensity - hotSpot.isoContourDensityFactor * Math.abs(maxDensity - minEllipseDensity);
                // The profile is a window from threshold to maximum: with 360 and 1000 the center
                // is round(680) = 680 and the width is round(640) = 640.
                int center = (int)Math.round((threshold + maxDensity) / 2.0);
                int width = (int)Math.round(maxDensity - threshold);
                pvx.set(center, width);
                Raster raster = (Raster)image.aspects(IsocontourHotSpot.imagingContext).get(1074598148);
                thresh2.setInput(raster);
                thresh2.setProfile(pvx);
                seed2.setInput(thresh2);
                // Keeps the largest thresholded region reachable from the maximum-location seeds,
                // using the hot spot's tolerance, which is 1.
                seed2.largest(hotSpot.tolerance, seeds);
                thresholdBitplane.setSource(seed2);
                intersectBitplane.setSource(thresholdBitplane);
                // The ellipse bitplane acts as the intersect modifier, so the contour cannot
                // extend beyond the ellipse drawn by the user.
                intersectBitplane.setModifier(hotSpot.ellipseBitplane);
                intersectBitplane.export(bitplaneExportListener, null, Bitplane.Format.Contour);
            }

            /// <summary>
            /// Creates a new POLYGON graphic from interleaved x,y pixel points and places it in the
            /// presentation. It makes sure the target graphic layer exists, links the graphic to
            /// its presentation, image and annotation, and numbers and labels it. It registers the
            /// hot-spot link and the change listener, and returns the annotation that holds the
            /// graphic.
            /// </summary>
            private DataSet createContour(float[] graphicData, int contourNumber)
            {
                // Looks for an existing graphic layer whose name equals the hot spot's layer id.
                DataEntity[] dataEntities = presentation.select(new global::System.Text.StringBuilder().Append(".//dicom:GraphicLayer[dicom:graphicLayer='").Append(hotSpot.layerId).Append("']")
                    .ToString());
                // No such layer yet: create it with order 1 and all three recommended display RGB
                // values set to 65535, then add it to the presentation.
                if (dataEntities == null || dataEntities.Length == 0)
                {
                    DataSet dataSet = ContextBroker.infospace().createDataSet(Dicom.GraphicLayer);
                    dataSet.setAt(Dicom.graphicLayer, 0, hotSpot.layerId);
                    dataSet.setAt(Dicom.graphicLayerOrder, 0, 1);
                    dataSet.setAt(Dicom.graphicLayerRecommendedDisplayRgbValue, 0, 65535);
                    dataSet.setAt(Dicom.graphicLayerRecommendedDisplayRgbValue, 1, 65535);
                    dataSet.setAt(Dicom.graphicLayerRecommendedDisplayRgbValue, 2, 65535);
                    presentation.add(7340128, dataSet);
                }
                DataSet graphicAnnotation = GraphicUtils.getGraphicAnnotation(presentation);
                graphicAnnotation.setAt(Dicom.graphicLayer, 0, hotSpot.layerId);
                graphicAnnotation.setAt(PrivateAttributes.graphicAnnotationType, 0, 0);
                // Marks this annotation as a contour annotation, unlike the "hotspot" annotation
                // that holds the ellipse.
                graphicAnnotation.setAt(1695094784, 0, "contour");
                DataSet graphic = ContextBroker.infospace().createDataSet(Dicom.Graphic);
                graphic.beginUpdate();
                graphic.set(Dicom.graphicData, graphicData);
                graphic.setAt(Dicom.graphicType, 0, "POLYGON");
                graphic.setAt(Dicom.graphicLineColor, 0, hotSpot.contourColor);
                graphic.setAt(Dicom.graphicLineStyle, 0, "SOLID");
                // The point count is half the array length because the array interleaves x and y,
                // so 20 floats give 10 points.
                graphic.setAt(Dicom.numberOfGraphicPoints, 0, graphicData.Length / 2);
                graphic.setAt(Dicom.graphicAnnotationUnits, 0, "PIXEL");
                graphic.setAt(Dicom.graphicDimensions, 0, 2);
                graphic.endUpdate();
                graphic.setAspect(IsocontourHotSpot.imagingContext, 807, this.presentation);
                // Generated MPR planes point the graphic at the original image they were resampled
                // from; plain slices point at themselves.
                if (origImage == null)
                {
                    graphic.setAspect(IsocontourHotSpot.imagingContext, 806, image);
                }
                else
                {
                    graphic.setAspect(IsocontourHotSpot.imagingContext, 806, origImage);
                }
                graphic.setAspect(IsocontourHotSpot.imagingContext, 800, graphicAnnotation);
                graphicAnnotation.setAspect(graphicAnnotation, 809, hotSpot.viewer);
                ContourUtils.setContourNumber(graphicAnnotation, graphic, null, contourNumber);
                ContourUtils.generateLabel(graphicAnnotation, graphic, hotSpot.layerName);
                // The graphic is added only after it has a number and a label, so the label can be
                // found and its attachment index set.
                graphicAnnotation.add(7340041, new DataSet[]
				{
					graphic
				});
                DataSet label = GraphicUtils.findLabel(graphic);
                ContourUtils.setAttachmentIndex(graphic, label);
                // Lesion data is created here only for generated MPR planes, and only when the
                // lesion manager associates MPR lesions with a plane; the plane's patient position
                // is passed along.
                if (hotSpot.lesionManager != null && origImage != null && ImageUtils.isMPRImage(origImage) && hotSpot.lesionManager.isAssociateMPRLesionToPlane())
                {
                    double[] vector = (double[])image.get(Dicom.imagePositionPatient).toArray();
                    new LesionData(hotSpot.lesionManager, this.origImage, graphic, label, vector);
                }
                // Only the contour on the hot spot's own image is selected in the viewer, through
                // the first graphic-annotation interactor found on its interactor port.
                if (image == hotSpot.image)
                {
                    for (int i = 0; i < hotSpot.viewer.port("#InteractorPort").count(); i++)
                    {
                        object obj = hotSpot.viewer.port("#InteractorPort").pin(i).wire();
                        if (ImageUtils.isGraphicAnnotationInteractor(obj))
                        {
                            DataSet model = ((GraphicAnnotationExt)obj).getModel();
                            GraphicUtils.selectOverlay(model, graphic);
                            break;
                        }
                    }
                }
                // Storing the graphic makes later runs update its points instead of creating
                // another contour.
                contourGraphic = graphic;
                // Links the graphic back to the hot spot and listens for edits to its points, so a
                // manual edit drops the hot-spot link.
                contourGraphic.setAspect(IsocontourHotSpot.context(), 0, hotSpot);
                contourGraphic.addListener(hotSpot.contourGraphicChanged);
                return graphicAnnotation;
            }

            /// <summary>
            /// Detaches every stage of the chain and clears the intermediate bitplanes after each
            /// run. It also detaches the shared ellipse bitplane's source, which
            /// EllipseBitplaneExportListener has already cleared.
            /// </summary>
            private void cleanup()
            {
                hotSpot.ellipseBitplane.setSource(null);
                intersectBitplane.setSource(null);
                intersectBitplane.setModifier(null);
                thresholdBitplane.setSource(null);
                seed2.setInput(null);
                thresh2.setProfile(null);
                thresh2.setInput(null);
                intersectBitplane.clear();
                thresholdBitplane.clear();
            }

            /// <summary>
            /// Removes the hot-spot link and the change listener from this generator's contour,
            /// leaving the contour itself in the presentation.
            /// </summary>
            public virtual void removeHotSpot()
            {
                contourGraphic.aspects(IsocontourHotSpot.context()).remove(0);
                contourGraphic.removeListener(hotSpot.contourGraphicChanged);
            }

            public virtual DataSet getContourAnnotation()
            {
                return contourAnnotation;
            }

            public virtual DataSet getContourGraphic()
            {
                return contourGraphic;
            }

            /// <summary>
            /// Receives the contour export of the intersect bitplane and always posts
            /// SegmentationFinishedTask afterwards, even when no contour was returned.
            /// </summary>
            public class BitplaneExportListener : Proxy.Listener
            {
                private IsocontourHotSpot.IsoContourGenerator generator;

                public BitplaneExportListener(IsocontourHotSpot.IsoContourGenerator generator)
                {
                    this.generator = generator;
                }

                /// <summary>
                /// The longest exported contour (the region's outline, shifted by the reply's
                /// origin into image pixels) becomes the generator's contour: a new contour
                /// annotation on the first run, new points of the same graphic on later ones (which
                /// keep the hot-spot link). The run then finishes on the postmaster.
                /// </summary>
                public virtual void occurred(Proxy.Message message)
                {
                    Bitplane.ExportReply reply = message as Bitplane.ExportReply;
                    Bitplane.Contour outline = null;
                    for (int i = 0; reply != null && reply.getContours() != null && i < reply.getContours().Length; i++)
                    {
                        // Ties keep the earlier contour, so with point counts 12, 40, 40 the first
                        // 40-point contour wins.
                        if (outline == null || reply.getContours()[i].npoints > outline.npoints)
                            outline = reply.getContours()[i];
                    }
                    if (outline != null && outline.npoints > 0)
                    {
                        float[] graphicData = new float[2 * outline.npoints];
                        for (int i = 0; i < outline.npoints; i++)
                        {
                            // Contour points are relative to the reply's origin; adding getX and
                            // getY turns them into image pixel coordinates.
                            graphicData[2 * i] = outline.xpoints[i] + reply.getX();
                            graphicData[2 * i + 1] = outline.ypoints[i] + reply.getY();
                        }
                        if (generator.contourGraphic == null)
                        {
                            generator.contourAnnotation = generator.createContour(graphicData, generator.hotSpot.contourNumber);
                        }
                        else
                        {
                            // The listener is removed around this update so that replacing the
                            // points here does not count as a user edit and drop the hot-spot
                            // link.
                            generator.contourGraphic.removeListener(generator.hotSpot.contourGraphicChanged);
                            generator.contourGraphic.beginUpdate();
                            generator.contourGraphic.set(Dicom.graphicData, graphicData);
                            generator.contourGraphic.setAt(Dicom.numberOfGraphicPoints, 0, outline.npoints);
                            generator.contourGraphic.endUpdate();
                            generator.contourGraphic.addListener(generator.hotSpot.contourGraphicChanged);
                        }
                    }
                    // The finishing step is posted rather than run inline, so cleanup and any
                    // rerun happen after this callback returns.
                    postmaster.post(new IsocontourHotSpot.IsoContourGenerator.BitplaneExportListener.SegmentationFinishedTask(this));
                }

                /// <summary>
                /// Ends a run: cleans up, then either starts the rerun flagged during the run or
                /// marks the generator idle and lets the hot spot check whether all generators are
                /// done.
                /// </summary>
                public class SegmentationFinishedTask : java.lang.Runnable
                {
                    private IsocontourHotSpot.IsoContourGenerator.BitplaneExportListener listener;

                    public SegmentationFinishedTask(IsocontourHotSpot.IsoContourGenerator.BitplaneExportListener listener)
                    {
                        this.listener = listener;
                    }

                    public virtual void run()
                    {
                        listener.generator.cleanup();
                        if (listener.generator.newSegmentation)
                        {
                            listener.generator.newSegmentation = false;
                            // segmenting stays true across the rerun, so generate calls made
                            // meanwhile keep being merged into newSegmentation.
                            listener.generator.segmenting = true;
                            postmaster.post(new IsocontourHotSpot.IsoContourGenerator.BitplaneExportListener.SegmentationFinishedTask.RestartSegmentationTask(this));
                            return;
                        }
                        // Only an idle generator is counted as done by generationDone.
                        listener.generator.segmenting = false;
                        listener.generator.hotSpot.generationDone();
                    }

                    /// <summary>
                    /// Starts the flagged rerun as a separate posted task.
                    /// </summary>
                    public class RestartSegmentationTask : java.lang.Runnable
                    {
                        private IsocontourHotSpot.IsoContourGenerator.BitplaneExportListener.SegmentationFinishedTask task;

                        public RestartSegmentationTask(IsocontourHotSpot.IsoContourGenerator.BitplaneExportListener.SegmentationFinishedTask task)
                        {
                            this.task = task;
                        }

                        public virtual void run()
                        {
                            task.listener.generator.startSegmentation();
                        }
                    }
                }

                public class StartSegmentationTask : java.lang.Runnable
                {
                    private IsocontourHotSpot.IsoContourGenerator.BitplaneExportListener listener;

                    public StartSegmentationTask(IsocontourHotSpot.IsoContourGenerator.BitplaneExportListener listener)
                    {
                        this.listener = listener;
                    }

                    public virtual void run()
                    {
                        listener.generator.startSegmentation();
                    }
                }
            }

            /// <summary>
            /// Posted by generate to start the first run of a segmentation cycle.
            /// </summary>
            public class SegmentationTask : java.lang.Runnable
            {
                private IsocontourHotSpot.IsoContourGenerator generator;

                public SegmentationTask(IsocontourHotSpot.IsoContourGenerator generator)
                {
                    this.generator = generator;
                }

                public virtual void run()
                {
                    generator.startSegmentation();
                }
            }
        }

        /// <summary>
        /// Private context type whose single instance, returned by context(), holds the hot-spot
        /// aspect on contour graphics.
        /// </summary>
        public class HotSpotContext : Context
        {
            public HotSpotContext()
            {
            }
        }

        /// <summary>
        /// Watches contour graphics for edits. A change to the attribute tag under which the
        /// constructor stores the ellipse points makes the hot spot drop its links to all of its
        /// contours.
        /// </summary>
        public class ContourGraphicChangeListener : StateChangeListener
        {
            private IsocontourHotSpot hotSpot;

            public ContourGraphicChangeListener(IsocontourHotSpot hotSpot)
            {
                this.hotSpot = hotSpot;
            }

            public virtual void occurred(object source, StateChangeEvent e)
            {
                for (int i = 0; i < e.size(); i++)
                {
                    if (e.get(i) is AttributeStateChange)
                    {
                        int num = ((AttributeStateChange)e.get(i)).tag();
                        // Only the first matching change in an event is acted on; the break stops
                        // the scan after removeHotSpot.
                        if (num == 7340066)
                        {
                            hotSpot.removeHotSpot();
                            break;
                        }
                    }
                }
            }
        }

        public class ImageGeneratorListener : RegistrationImageGenerator.Listener
        {
            private IsocontourHotSpot hotSpot;

            public ImageGeneratorListener(IsocontourHotSpot hotSpot)
            {
                this.hotSpot = hotSpot;
            }

            /// <summary>
            /// Progress is ignored; only completion matters.
            /// </summary>
            public virtual void progress(int count, int total)
            {
            }

            /// <summary>
            /// Runs when the MPR planes posted by generate(double) have been resampled. It adds a
            /// generator for each output plane, tears down the image generator and clears the
            /// in-progress flag, then continues exactly as generate(double) would have.
            /// </summary>
            public virtual void completed()
            {
                DataView dataView = (DataView)hotSpot.imageGenerator.port("#OutputPort").pin(0).wire();
                for (int i = 0; i < dataView.length(0); i++)
                {
                    // Each generated plane gets the hot spot's presentation, and the original
                    // image as origImage, so contours attach to the shown image.
                    hotSpot.generators.add(new IsocontourHotSpot.IsoContourGenerator(hotSpot, dataView.image(new DataPoint(i)), hotSpot.image, hotSpot.presentation));
                }
                // The ports are cleared and the generator is dropped, so later generate(double)
                // calls reuse the existing generator list instead of resampling again.
                hotSpot.imageGenerator.port("#InputPort").clear();
                hotSpot.imageGenerator.port("#OutputPort").clear();
                hotSpot.imageGenerator = null;
                hotSpot.imageGenerationInProgress = false;
                // The ellipse mask is still needed on the first pass; if it already exists,
                // segmentation starts directly.
                if (hotSpot.ellipseBitplane == null)
                {
                    hotSpot.createEllipse();
                }
                else
                {
                    hotSpot.generate();
                }
            }
        }

        /// <summary>
        /// Handles the end of the ellipse export. The mask is kept, its source geometry detached
        /// and the ellipse graphic removed, then every generator starts segmenting.
        /// </summary>
        public class EllipseBitplaneExportListener : Proxy.Listener
        {
            private IsocontourHotSpot hotSpot;

            public EllipseBitplaneExportListener(IsocontourHotSpot hotSpot)
            {
                this.hotSpot = hotSpot;
            }

            public virtual void occurred(Proxy.Message message)
            {
                // The source is detached before the ellipse graphic is removed, so the mask keeps
                // what was exported.
                hotSpot.ellipseBitplane.setSource(null);
                hotSpot.removeEllipseGraphic();
                hotSpot.generate();
            }
        }

        /// <summary>
        /// Posted by generate(double) to run the MPR resampling outside the call that set it up.
        /// </summary>
        public class ImageGenerationTask : java.lang.Runnable
        {
            private IsocontourHotSpot hotSpot;

            public ImageGenerationTask(IsocontourHotSpot hotSpot)
            {
                this.hotSpot = hotSpot;
            }

            public virtual void run()
            {
                hotSpot.imageGenerator.generateImages(hotSpot.imageGeneratorListner);
            }
        }

        public const string ISOCONTOURDENSITYFACTOR_PREFERENCE = "IsocontourDensityFactor";
        /// <summary>
        /// Default fraction of the in-ellipse max-to-min range subtracted from the maximum to form
        /// the threshold.
        /// </summary>
        public const double ISOCONTOURDENSITYFACTOR_DEFAULT = 0.8;
        public const string ISOCONTOUR3D_PREFERENCE = "Isocontour3D";
        public const bool ISOCONTOUR3D_DEFAULT = false;

        private const string ISOCONTOURELLIPSECOLOUR_PREFERENCE = "IsocontourHotSpotColour";

        /// <summary>
        /// Default line color of the ellipse graphic, yellow as a DICOM RGB value; the constructor
        /// reads the preference by the same key string.
        /// </summary>
        private static readonly int ISOCONTOURELLIPSECOLOUR_DEFAULT = ImagingUtility.dicomRGB(255, 255, 0);

        /// <summary>
        /// The single context under which contour graphics carry their hot spot; exposed by
        /// context().
        /// </summary>
        private static readonly Context hotSpotContext = new IsocontourHotSpot.HotSpotContext();

        private static readonly ContextAspectFactory imagingContext = (ContextAspectFactory)ContextBroker.bindToObject("#ImagingContext");

        private static readonly global::lornevia.toolkit.imaging.ImagingConnection connection = global::lornevia.toolkit.imaging.ImagingConnection.getInstance();

        /// <summary>
        /// Queue for the deferred tasks used to start runs, finish runs and start image generation.
        /// </summary>
        private static readonly Postmaster postmaster = (Postmaster)IsocontourHotSpot.imagingContext.get("#Postmaster");

        private static global::lornevia.application.core.interfaces.Logger logger;

        private Viewer viewer;

        private DataView dataView;

        private DataNode image;

        private ArrayList generators;

        private DataNode presentation;

        private string layerId;

        private string layerName;

        private int color;

        private int contourColor;

        private int contourNumber;

        private DataSet graphicAnnotation;

        private DataSet graphic;

        private double isoContourDensityFactor;

        /// <summary>
        /// Seed tolerance passed to Seed2.largest in every run.
        /// </summary>
        private int tolerance = 1;

        private LesionManager lesionManager;

        private bool threeDMode;

        /// <summary>
        /// Mask of the ellipse, created once by createEllipse and shared by all generators as their
        /// intersect modifier.
        /// </summary>
        private Bitplane ellipseBitplane;

        private RegistrationImageGenerator imageGenerator;

        /// <summary>
        /// True while MPR planes are being resampled; it holds back segmentation until
        /// ImageGeneratorListener.completed clears it.
        /// </summary>
        private bool imageGenerationInProgress;

        /// <summary>
        /// Shared change listener instance, so the same object can be added to and removed from
        /// each contour graphic.
        /// </summary>
        private readonly StateChangeListener contourGraphicChanged;

        private RegistrationImageGenerator.Listener imageGeneratorListner;

        private Proxy.Listener ellipseBitplaneExportListener;

        /// <summary>
        /// Builds the ellipse graphic at the given point and reserves the contour number;
        /// segmentation only starts when generate(double) is called.
        /// </summary>
        public IsocontourHotSpot(Viewer viewer, DataNode image, DataNode presentation, string layerId, string layerName, int contourColor, Point2D point, LesionManager lesionManager, bool threeD)
        {
            contourGraphicChanged = new IsocontourHotSpot.ContourGraphicChangeListener(this);
            imageGeneratorListner = new IsocontourHotSpot.ImageGeneratorListener(this);
            ellipseBitplaneExportListener = new IsocontourHotSpot.EllipseBitplaneExportListener(this);
            // The preference key string matches the private colour constant; the default is
            // yellow.
            color = Preference.getInt(com.ms.vjsharp.lang.ObjectImpl.getClass(this), "IsocontourHotSpotColour", ISOCONTOURELLIPSECOLOUR_DEFAULT);
            this.viewer = viewer;
            dataView = ImageUtils.getFirstDataView(viewer);
            this.image = image;
            this.presentation = presentation;
            this.layerId = layerId;
            this.layerName = layerName;
            this.contourColor = contourColor;
            this.lesionManager = lesionManager;
            threeDMode = threeD;
            // MPR images whose lesions are tied to a plane use MPR-specific contour numbering; all
            // others are numbered per presentation and layer.
            if (ImageUtils.isMPRImage(image) && lesionManager != null && lesionManager.isAssociateMPRLesionToPlane())
            {
                contourNumber = ContourUtils.getNextMPRContourNumber(lesionManager, image, presentation, layerId);
            }
            else
            {
                contourNumber = ContourUtils.getNextContourNumber(presentation, layerId);
            }
            graphic = ContextBroker.infospace().createDataSet(Dicom.Graphic);
            graphic.beginUpdate();
            graphic.setAt(Dicom.graphicLineWidth, 0, 1.0);
            graphic.setAt(Dicom.graphicLineStyle, 0, "SOLID");
            graphic.setAt(Dicom.graphicLineColor, 0, color);
            graphic.setAt(Dicom.graphicAnnotationUnits, 0, "PIXEL");
            graphic.setAt(Dicom.graphicDimensions, 0, 2);
            graphic.setAt(Dicom.graphicType, 0, "ELLIPSE");
            DataSet dataSet = graphic;
            int gRAPHIC_POINTS = 7340066;
            // All four ellipse points start at the click point, giving a zero-size ellipse that is
            // presumably resized afterwards; generate(double) reads these points as two axis
            // endpoint pairs.
            float[] value = new float[]
			{
				(float)point.getX(),
				(float)point.getY(),
				(float)point.getX(),
				(float)point.getY(),
				(float)point.getX(),
				(float)point.getY(),
				(float)point.getX(),
				(float)point.getY()
			};
            dataSet.set(gRAPHIC_POINTS, value);
            // Half the number of stored floats, so the eight values give 4 points.
            graphic.setAt(Dicom.numberOfGraphicPoints, 0, graphic.sizeOf(Dicom.graphicData) / 2);
            graphic.endUpdate();
            // All hot-spot ellipses of a presentation share one annotation, which
            // removeEllipseGraphic takes into account.
            graphicAnnotation = getHotSpotsGraphicAnnotation(presentation);
            graphicAnnotation.add(7340041, graphic);
        }

        public static Context context()
        {
            return hotSpotContext;
        }

        /// <summary>
        /// Returns the presentation's graphic annotation tagged with the string "hotspot", creating
        /// and adding it if none exists; the first match is used.
        /// </summary>
        private DataSet getHotSpotsGraphicAnnotation(DataSet presentation)
        {
            DataSet dataSet = null;
            for (int i = 0; i < presentation.sizeOf(Dicom.graphicAnnotationSequence, 0); i++)
            {
                DataSet dataSetAt = presentation.getDataSetAt(Dicom.graphicAnnotationSequence, i);
                string stringAt = dataSetAt.getStringAt(1695094784, 0, "");
                if (stringAt.Equals("hotspot"))
                {
                    dataSet = dataSetAt;
                    break;
                }
            }
            if (dataSet == null)
            {
                dataSet = ContextBroker.infospace().createDataSet(Dicom.GraphicAnnotation);
                dataSet.setAt(1695094784, 0, "hotspot");
                presentation.add(7340033, dataSet);
            }
            return dataSet;
        }

        public virtual DataSet getGraphicDataSet()
        {
            return graphic;
        }

        /// <summary>
        /// Sets the density factor and starts or restarts contour generation. The first call
        /// decides which images get generators; later calls reuse that list and only rerun
        /// segmentation with the new factor.
        /// </summary>
        public virtual void generate(double densityFactor)
        {
            isoContourDensityFactor = densityFactor;
            if (generators == null)
            {
                generators = new ArrayList();
                // Images without spatial position, or with 3D mode off, get a single generator for
                // the shown image.
                if (!hasLocation(image) || !threeDMode)
                {
                    generators.add(new IsocontourHotSpot.IsoContourGenerator(this, image, presentation));
                }
                else
                {
                    // Spacing in patient-coordinate units between generated MPR planes.
                    double num = 5.0;
                    float[] array = (float[])graphic.get(Dicom.graphicData).toArray();
                    double[] pixelSpacing = ImagingUtility.getPixelSpacing(image, new double[]
					{
						1.0,
						1.0
					});
                    // Half the length of the first axis, in units from the pixel spacing, which
                    // defaults to 1,1. Example: endpoints (10,20) and (30,20) at spacing 0.5 give
                    // 20 * 0.5 / 2 = 5.
                    double a = System.Math.Sqrt(System.Math.Pow((array[0] - array[2]) * pixelSpacing[0], 2.0) + System.Math.Pow((array[1] - array[3]) * pixelSpacing[1], 2.0)) / 2.0;
                    // The radius is the larger of the two half-axes, so the 3D range covers the
                    // ellipse's longest extent.
                    a = System.Math.Max(a, System.Math.Sqrt(System.Math.Pow((array[4] - array[6]) * pixelSpacing[0], 2.0) + System.Math.Pow((array[5] - array[7]) * pixelSpacing[1], 2.0)) / 2.0);
                    double sliceLocation = ImageUtils.getSliceLocation(image);
                    // MPR images have no neighbouring slices in the data view, so planes are
                    // resampled on either side along the plane normal.
                    if (ImageUtils.isMPRImage(image))
                    {
                        DataSet dataSetAt = image.getDataSetAt(537350401, 0);
                        DataSet dataSetAt2 = dataSetAt.getDataSetAt(537350402, 0);
                        DataSet dataSetAt3 = dataSetAt2.getDataSetAt(537350408, 0);
                        // The plane normal comes from nested data sets of the image and is
                        // normalized, so scaled steps are in patient units.
                        Vector vector = new Vector((double[])dataSetAt3.get(537350423).toArray());
                        vector.normalize();
                        Vector vector2 = new Vector((double[])image.get(Dicom.imagePositionPatient).toArray());
                        // The shown image gets its generator now; the other planes get theirs in
                        // ImageGeneratorListener.completed.
                        generators.add(new IsocontourHotSpot.IsoContourGenerator(this, image, presentation));
                        // Planes per side is round(radius / 5) minus one. Example: radius 12 gives
                        // round(2.4) = 2, so one plane at +5 and one at -5; a radius below 7.5
                        // adds none.
                        int num2 = (int)Math.round(a / num);
                        DataViewlet dataViewlet = new DataViewlet();
                        // Copies stepped along the normal from the image position; the loop below
                        // adds the mirror set in the opposite direction.
                        for (int i = 1; i < num2; i++)
                        {
                            DataNode dataNode = copyImage(image);
                            Vector vector3 = vector2.add(vector.scale(i * num));
                            dataNode.set(Dicom.imagePositionPatient, vector3.toArray());
                            dataViewlet.put(dataNode, null);
                        }
                        for (int j = 1; j < num2; j++)
                        {
                            DataNode dataNode2 = copyImage(image);
                            Vector vector4 = vector2.subtract(vector.scale(j * num));
                            dataNode2.set(Dicom.imagePositionPatient, vector4.toArray());
                            dataViewlet.put(dataNode2, null);
                        }
                        imageGenerator = new RegistrationImageGenerator();
                        DataSet dataSet = ContextBroker.infospace().createDataSet(Config.Set);
                        // Zero translation and an identity rotation, so the planes are resampled
                        // from the source view without any transform.
                        dataSet.set(RegistrationImageGenerator.Model.translation, new double[]
						{
							0.0,
							0.0,
							0.0
						});
                        dataSet.set(RegistrationImageGenerator.Model.rotation, new double[]
						{
							1.0,
							0.0,
							0.0,
							0.0,
							1.0,
							0.0,
							0.0,
							0.0,
							1.0
						});
                        imageGenerator.setModel(dataSet);
                        DataView sourceDataViewFromImage = DataModelUtil.getSourceDataViewFromImage(image);
                        imageGenerator.port("#InputPort").connect("0", sourceDataViewFromImage);
                        imageGenerator.port("#OutputPort").connect("0", dataViewlet);
                        // Set before posting, so the check below and any generate() call wait for
                        // ImageGeneratorListener.completed.
                        imageGenerationInProgress = true;
                        postmaster.post(new IsocontourHotSpot.ImageGenerationTask(this));
                    }
                    else
                    {
                        // The index starts at the view length, so no slice can end the scan before
                        // the shown image has been found.
                        int num3 = dataView.length(0);
                        for (int k = 0; k < dataView.length(0); k++)
                        {
                            DataNode dataNode3 = dataView.image(new DataPoint(k));
                            if (dataNode3 == image)
                            {
                                generators.add(new IsocontourHotSpot.IsoContourGenerator(this, image, presentation));
                                num3 = k;
                            }
                            else
                            {
                                double sliceLocation2 = ImageUtils.getSliceLocation(dataNode3);
                                // Slices whose location lies within the radius of the shown
                                // image's location get their own generator, paired with their own
                                // presentation.
                                if (Math.abs(sliceLocation - sliceLocation2) <= a)
                                {
                                    generators.add(new IsocontourHotSpot.IsoContourGenerator(this, dataNode3, dataView.presentation(dataNode3)));
                                }
                                else if (k > num3)
                                {
                                    // After the shown image, the first slice outside the radius
                                    // ends the scan.
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            // While MPR planes are being generated, ImageGeneratorListener.completed continues the
            // work instead.
            if (!imageGenerationInProgress)
            {
                if (ellipseBitplane == null)
                {
                    createEllipse();
                }
                else
                {
                    generate();
                }
            }
        }

        /// <summary>
        /// Exports the ellipse geometry of the hot-spot annotation as a map bitplane;
        /// EllipseBitplaneExportListener then removes the ellipse graphic and starts segmentation.
        /// </summary>
        private void createEllipse()
        {
            ellipseBitplane = Bitplane.newInstance(connection);
            ellipseBitplane.setIncrementalMode(Bitplane.Mode.Modify);
            Geometry source = (Geometry)graphicAnnotation.aspects(imagingContext).get(1074598153);
            ellipseBitplane.setSource(source);
            ellipseBitplane.setOperation(Bitplane.OperationType.Copy);
            ellipseBitplane.export(ellipseBitplaneExportListener, null, Bitplane.Format.Map);
        }

        private void generate()
        {
            // Runs while planes are being generated are skipped; completion calls this again.
            if (imageGenerationInProgress)
            {
                return;
            }
            for (int i = 0; i < generators.size(); i++)
            {
                IsocontourHotSpot.IsoContourGenerator isoContourGenerator = (IsocontourHotSpot.IsoContourGenerator)generators.get(i);
                isoContourGenerator.generate();
            }
        }

        /// <summary>
        /// Makes an image data set that copies the attributes of img but not its file references or
        /// pixel data, to serve as an empty target plane for resampling.
        /// </summary>
        private DataNode copyImage(DataNode img)
        {
            DataNode dataNode = (DataNode)ContextBroker.infospace().createDataSet(Dicom.Image);
            dataNode.complete(img);
            if (dataNode.contains(Dicom.referencedFilePath))
            {
                dataNode.remove(Dicom.referencedFilePath);
            }
            if (dataNode.contains(Dicom.referencedDataUri))
            {
                dataNode.remove(Dicom.referencedDataUri);
            }
            if (dataNode.contains(Dicom.referencedFileId))
            {
                dataNode.remove(Dicom.referencedFileId);
            }
            if (dataNode.contains(Dicom.pixelData))
            {
                dataNode.remove(Dicom.pixelData);
            }
            return dataNode;
        }

        /// <summary>
        /// Called when a contour's points are edited; it drops the hot-spot link and listener from
        /// every generator's contour.
        /// </summary>
        private void removeHotSpot()
        {
            for (int i = 0; i < generators.size(); i++)
            {
                IsocontourHotSpot.IsoContourGenerator isoContourGenerator = (IsocontourHotSpot.IsoContourGenerator)generators.get(i);
                isoContourGenerator.removeHotSpot();
            }
        }

        private void removeEllipseGraphic()
        {
            if (graphicAnnotation != null)
            {
                // Other hot spots' graphics share this annotation, so only this graphic is removed
                // while any remain; otherwise the whole annotation is removed.
                if (graphicAnnotation.sizeOf(Dicom.graphicObjectSequence, 0) > 1)
                {
                    graphicAnnotation.remove(Dicom.graphicObjectSequence, graphic);
                }
                else
                {
                    presentation.remove(Dicom.graphicAnnotationSequence, graphicAnnotation);
                }
                graphic = null;
                graphicAnnotation = null;
            }
        }

        /// <summary>
        /// Frames depend on their parent having spatial slices; other images need exactly 6
        /// orientation values and 3 position values.
        /// </summary>
        private bool hasLocation(DataNode image)
        {
            if (ImageUtils.isFrame(image))
            {
                return ImageUtils.hasSpatialSlices(image.getParent());
            }
            int num;
            if (image.sizeOf(Dicom.imageOrientationPatient, 0) != 6 || image.sizeOf(Dicom.imagePositionPatient, 0) != 3)
            {
                num = 0;
            }
            else
            {
                num = 1;
            }
            return num != 0;
        }

        /// <summary>
        /// Called after each generator finishes a run. Once none is still running, it passes the
        /// first available contour annotation and graphic to the lesion manager.
        /// </summary>
        private void generationDone()
        {
            DataSet annotation = null;
            DataSet graphic = null;
            bool anyInProgress = false;
            for (int i = 0; i < generators.size(); i++)
            {
                IsocontourHotSpot.IsoContourGenerator isoContourGenerator = (IsocontourHotSpot.IsoContourGenerator)generators.get(i);
                if (!isoContourGenerator.inProgress())
                {
                    // The annotation and graphic come from the first idle generator with a
                    // non-null annotation, because the pair is only taken while annotation is
                    // still null.
                    if (annotation == null)
                    {
                        annotation = isoContourGenerator.getContourAnnotation();
                        graphic = isoContourGenerator.getContourGraphic();
                    }
                }
                else
                {
                    anyInProgress = true;
                }
            }
            if (!anyInProgress && annotation != null && lesionManager != null)
            {
                lesionManager.addLesion(dataView, annotation, graphic);
            }
        }
    }
}
