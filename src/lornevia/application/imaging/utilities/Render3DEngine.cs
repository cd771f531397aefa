using System;
using java.util;
using com.ms.vjsharp.util;
using lornevia.application.data;
using lornevia.application.data.utilities;
using lornevia.application.core.interfaces;
using lornevia.application.core.utilities;
using lornevia.core;
using lornevia.data;
using lornevia.data.dicom;
using lornevia.data.model;
using lornevia.imaging;
using lornevia.imaging.volume;
using lornevia.imaging.viewer;
using lornevia.util;
using Vector = lornevia.toolkit.utility.Vector;
using StateChangeInfo = lornevia.data.model.StateChange;

namespace lornevia.application.imaging.utilities
{
    /// <summary> 
    /// <para> 
    /// Utility class performing high level management of the 3D volume rendering pipeline. 
    /// </para> 
    /// 
    /// <para> 
    /// In this context, the volume rendering pipeline refers to a structure of 
    /// DataViews and DataPins contained within a Renderer3D utility instance. 
    /// </para> 
    /// 
    /// <para> 
    /// Events within the structure can result in the volume rendering pipeline 
    /// model having to be related (such as the underlying image data textures 
    /// changing) or the instance parameters reset (such as the size or orientation 
    /// of the rendering space). Although some of this is handled by Renderer3D while 
    /// the pipeline is rendering, it is incomplete, and a class is needed to complete 
    /// or override the functionality without changing Renderer3D itself. 
    /// </para> 
    /// 
    /// <para> 
    /// This class observes the model for 3D rendering and for any relevant input 
    /// data and ensures that the pipeline renders correctly, efficiently and with 
    /// minimum impact on the user interface. 
    /// </para> 
    /// </summary> 
    public partial class Render3DEngine : PortalImpl, Actor
    {
        public const string MODEL = "#ModelPort";
        public const string RENDERER3D = "#Renderer3DPort";
        public const string RESETTER = "#ResetterPort";

        private const string DEFAULT_AUTOWL_POLICY = "none";

        private const string RENDER_PORT = "#RenderPort";
        private const string INPUT_PORT = "#InputPort";
        private const string VALIDATOR_PORT = "#ValidatorPort";
        private const string ADVANCER_PORT = "#AdvancerPort";
        private const string DATA_PORT = "#DataPort";

        private const int ASPECT_INDEX_INPUT_VIEW = 1;
        private const int ASPECT_INDEX_PIXELSIZE = 3;
        private const int ASPECT_INDEX_BOUNDS = 5;
        private const int RENDER_FINISH_OPERATION = 20;

        private const int SERIES_INSTANCE = 537350400;
        private const int IMAGE_RENDER_SERIES = 537350401;
        private const int RENDER_SERIES_GEOMETRY = 537350402;
        private const int RENDER_SERIES_VOLUME = 537350403;
        private const int GEOMETRY_THICKNESS = 537350407;
        private const int GEOMETRY_PLANE = 537350408;
        private const int PLANE_ORIGIN = 537350422;
        private const int GEOMETRY_PLANE_N = 537350423;
        private const int GEOMETRY_PLANE_U = 537350424;
        private const int INSTANCE_INPUT_VIEW_PIN_NAME = 537350471;
        private const int RENDER_SERIES_STYLE = 537350473;
        private const int VOLUME_CLASSIFMAP = 537350752;
        private const int VOLUME_BACKGROUND_INTENSITY = 537350754;
        private const int VOLUME_CLASSIFICATION = 537350757;
        private const int RENDER_SERIES_INTERACTIVITY = 537350821;
        private const string DATASET_CLASSIFICATION = "volume:Classification";
        private const string RENDER_SERIES_STYLE_REFORMAT = "REFORMAT";
        private const string RENDER_SERIES_STYLE_VOLUME = "VOLUME";

        private const int MODALITY = 524384;
        private const int PHOTOMETRIC_INTERPRETATION = 2621444;
        private const int ROWS = 2621456;
        private const int COLUMNS = 2621457;
        private const int PIXEL_SPACING = 2621488;
        private const int BITS_ALLOCATED = 2621696;
        private const int BITS_STORED = 2621697;
        private const int HIGH_BIT = 2621699;
        private const int WINDOW_CENTER = 2625616;
        private const int WINDOW_WIDTH = 2625617;
        private const int RESCALE_SLOPE = 2625619;
        private const int VOI_LUT_SEQUENCE = 2634000;
        private const string MONOCHROME2 = "MONOCHROME2";

        private const int PRESENTATION_X_POSITION = 7340097;
        private const int PRESENTATION_Y_POSITION = 7340098;
        private const int DISPLAYED_AREA_TOP_LEFT_HAND_CORNER = 7340114;
        private const int DISPLAYED_AREA_BOTTOM_RIGHT_HAND_CORNER = 7340115;
        private const int PRESENTATION_RIGHT_HANDED_DISPLAYED_AREA = 7340122;
        private const int PRESENTATION_PIXEL_SPACING = 7340289;
        private const int PRESENTATION_INTERPOLATION = 536940607;
        private const int PRESENTATION_STATE_MODALITY_LUT = 536940648;
        private const int PRESENTATION_CURRENT_BLOCK_POSITION = 536940650;

        private const int PROPERTY_AUTO_WL_POLICY = 1074221060;
        private const int VIEWABLE = 1074221062;
        private const int ACTIVATION_RENDER_PIN = 1074221066;
        private const int ACTIVATION_RENDER_POINT = 1074221067;
        private const int SERIES_REFERENCE_COUNT = 1074221074;
        private const int LIST_ACTIVATIONS = 1074221088;
        private const string PREFERENCE_PATH_AUTOWL = ".//config:Property[config:name='#autoWLPolicy']";

        private Portal.Listener modelPortSink;
        private readonly DataSentry model;

        private readonly StateChangeListener modelSink;

        private readonly Render3dImageSource.Listener render3dImageSourceSink;

        private Portal.Listener renderer3DPortSink;

        private Portal.Listener resetterPortSink;
        private Portal.Listener renderPortSink;
        private StateChangeListener imageSeriesSink;
        private Renderer3D.FinishOperation.Listener renderFinishSink;
        private Renderer3D.FinishOperation.Listener deferredRenderFinishSink;
        private StateChangeListener imageSink;
        
        private Portal.Listener inputPortSink;

        private ContextDataView.Advancer inputAdvancer;
        private ContextDataView.Validator inputValidator;
        private StateChangeListener inputModelSink;

        private lornevia.application.core.interfaces.Logger logger;
        private Renderer3D renderer3D;

        /// <summary> 
        /// <para> 
        /// This list of DataViews are classes that wish to be notified when 
        /// Render3DEngine wishes to reset the parameters for a 3D rendering. 
        /// </para> 
        /// 
        /// <para> 
        /// A class can do either part of the reset (say, resetting the size) 
        /// by overriding the relevant method, which will stop the reset method 
        /// being called on Render3DEngine. 
        /// </para> 
        /// </summary> 
        private List resetters;

        private Map renderPinsWatched;

        private Map renderImagesWatched;

        private Map inputPinsWatched;

        // This is a list of inputs currently starting to load but not in effect wrt Renderer3D. 
        private List inputsPending;

        // This is a list of inputs currently loading but not complete. 
        private Map inputsLoading;

        // This is a list of inputs that have completed loading but have not been reinstated. 
        private Map inputsLoaded;

        // Indicates whether our instance of Render3DEngine has been set up as an advancer on the context data views. 
        private bool isAdvancer;

        // This is the queue of CDVs ready to advance. 
        private List advanceQueue;

        // This is the list of images we are monitoring for render finish. 
        private List advanceImages;

        // This is the list of images we are monitoring for render finish prior to autowl being set. 
        private List waitingForAutoWL;

        // This is the list of images we have applied autowl to. 
        private List imagesAutoWL;

        private Render3DEngine.SliceStackOptimizer sliceStackOptimizer;

        // This is the list of images that have been deferred and are waiting for optimization finish. 
        private List deferredListenerImages;

        /// <summary> 
        /// Watches the inputs of the associated Renderer3D as an observer of their load progress. 
        /// </summary> 
        public Render3DEngine() : base(new Port.Definition[] {
            new Port.Definition(MODEL, true, 1, new java.lang.Class[] { java.lang.Class.FromType(typeof(DataSet)) }),
            new Port.Definition(RENDERER3D, true, 1, new java.lang.Class[] { java.lang.Class.FromType(typeof(Renderer3D)) }),
            new Port.Definition(RESETTER, false, Port.Definition.Unlimited, new java.lang.Class[] { java.lang.Class.FromType(typeof(Render3DReset)) }) })
        {
            logger = Log.getLogger(this);
            resetters = new ArrayList();
            renderPinsWatched = new HashMap();
            renderImagesWatched = new HashMap();
            inputPinsWatched = new HashMap();
            inputsPending = new ArrayList();
            inputsLoading = new HashMap();
            inputsLoaded = new HashMap();
            isAdvancer = false;
            advanceQueue = new ArrayList();
            advanceImages = new ArrayList();
            waitingForAutoWL = new ArrayList();
            imagesAutoWL = new ArrayList();
            deferredListenerImages = new ArrayList();
            model = new DataDomainSentry(new AllowAllQualifier(this));
            modelSink = new ModelChangeListener(this);
            model.addListener(modelSink);
            render3dImageSourceSink = new ImageSourceListener(this);
            imageSeriesSink = new ImageSeriesListener(this);
            renderFinishSink = new RenderFinishListener(this);
            deferredRenderFinishSink = new DeferredRenderFinishListener(this);
            imageSink = new ImageListener(this);
            inputAdvancer = new InputAdvancer(this);
            inputValidator = new InputValidator(this);
            inputModelSink = new InputModelListener(this);
            sliceStackOptimizer = new SliceStackOptimizer(this);
            modelPortSink = new ModelPortListener(this);
            renderer3DPortSink = new Renderer3DPortListener(this);
            resetterPortSink = new ResetterPortListener(this);
            renderPortSink = new RenderPortListener(this);
            inputPortSink = new InputPortListener(this);
            port(MODEL).addListener(modelPortSink);
            port(RENDERER3D).addListener(renderer3DPortSink);
            port(RESETTER).addListener(resetterPortSink);
        }

        /// <summary> 
        /// Applies the auto window/level policy of the model to a render image once its pixel 
        /// format is known; until then the image waits for its BITS_ALLOCATED and HIGH_BIT. NM 
        /// images get their fixed window instead. 
        /// </summary> 
        private void applyAutoWL(DataNode image)
        {
            if (image == null)
            {
                return;
            }
            if (!image.contains(BITS_ALLOCATED) || !image.contains(HIGH_BIT))
            {
                if (!waitingForAutoWL.contains(image))
                {
                    waitingForAutoWL.add(image);
                    image.addListener(imageSink);
                }
                return;
            }
            if (!imagesAutoWL.contains(image))
            {
                imagesAutoWL.add(image);
            }
            if (String.Equals(getAutoWLPolicy(), "none", StringComparison.OrdinalIgnoreCase))
            {
                return;
            }
            DataNode ps = null;
            Iterator i = renderImagesWatched.values().iterator();
            while (i.hasNext() && ps == null)
            {
                ResetInfo ri = (ResetInfo) i.next();
                if (ri.image() == image)
                {
                    ps = ri.presentation();
                }
            }
            if (ps != null && !specialHandlingForNM(image, ps))
            {
                lornevia.util.AutoWindowLevel.apply(image, ps);
            }
        }

        /// <summary> 
        /// Makes the renderer draw the image again by restating its interactivity. 
        /// </summary> 
        private void forceRender(DataNode image)
        {
            DataSet render = render3D(image);
            if (render != null)
            {
                render.setAt(RENDER_SERIES_INTERACTIVITY, 0, render.getDoubleAt(RENDER_SERIES_INTERACTIVITY, 0, 1.0));
            }
        }

        /// <summary> 
        /// Lets the resetters reset the GL transforms of the 3D rendering; as with the pixel 
        /// range there is no default. 
        /// </summary> 
        private void resetGLTrafos(DataSet series, ResetInfo info, Context context)
        {
            if (!resetReady(series, info, context)) return;

            Iterator i = resetters.iterator();
            while (i.hasNext())
            {
                Render3DReset tmp = (Render3DReset) i.next();
                if (tmp.resetGLTrafos(info.dataView(), info.point()))
                {
                    break;
                }
            }
        }

        private DataSet render3D(DataSet image)
        {
            DataSet render3D = image.getDataSetAt(IMAGE_RENDER_SERIES, 0);
            return render3D;
        }

        private DataSet volume(DataSet image)
        {
            DataSet volume = image.getDataSetAt(RENDER_SERIES_VOLUME, 0);
            return volume;
        }

        private DataSet geometry(DataSet image)
        {
            DataSet geometry = render3D(image).getDataSetAt(RENDER_SERIES_GEOMETRY, 0);
            return geometry;
        }

        private DataSet basePlane(DataSet image)
        {
            DataSet basePlane = geometry(image).getDataSetAt(GEOMETRY_PLANE, 0);
            return basePlane;
        }

        /// <summary> 
        /// Instruct this class to reset the parameters in the specified data view 
        /// in the 3D rendering. 
        /// </summary> 
        /// <param name="dv">the data view whose parameters are to be reset</param> 
        public virtual void reset(DataView dv)
        {
            // Every render image of the view is reset, and each one gets auto window/level.
            Iterator i = renderImagesWatched.keySet().iterator();
            while (i.hasNext())
            {
                DataSentry ds = (DataSentry) i.next();
                //  If this DataSentry's dataview is relevant, reset it. 
                ResetInfo ri = (ResetInfo) renderImagesWatched.get(ds);
                if (ri.dataView() == dv)
                {
                    resetAll(ds.getDataSet(), ri);
                    applyAutoWL(ri.image());
                }
            }
        }

        /// <summary> 
        /// Instruct this class to reset the parameters in the specified data 
        /// view point in the 3D rendering. 
        /// </summary> 
        /// <param name="dv">the data view whose parameters are to be reset</param> 
        /// <param name="point">the point in the data view to be reset</param> 
        public virtual void reset(DataView dv, DataPoint point)
        {
            DataNode image = dv.image(point);

            Iterator i = renderImagesWatched.keySet().iterator();
            while (i.hasNext())
            {
                DataSentry ds = (DataSentry) i.next();
                ResetInfo ri = (ResetInfo) renderImagesWatched.get(ds);
                if ((ri.dataView() == dv) && (ri.image() == image))
                {
                    // A finish operation means the renderer is set up for this image. Auto
                    // window/level then waits for the next render to finish instead of using stale
                    // pixels.
                    Renderer3D.FinishOperation fo = (Renderer3D.FinishOperation)
                                                     image
                                                     .aspects(renderer3D.context()).get(
                                                         RENDER_FINISH_OPERATION);
                    if (fo == null)
                    {
                        applyAutoWL(image);
                    }
                    else
                    {
                        // The listener is added at most once per image, so repeated resets do not
                        // stack listeners.
                        if (!deferredListenerImages.contains(image))
                        {
                            fo.addListener(deferredRenderFinishSink);
                            deferredListenerImages.add(image);
                        }
                        forceRender(image);
                    }
                    // This is resetAll without the volume, pixel range and GL transform steps, so
                    // a single-point reset keeps classifications and transforms.
                    DataSet series = ds.getDataSet();
                    resetSize(series, ri, renderer3D.context());
                    resetCenter(series, ri, renderer3D.context());
                    resetDisplayedArea(series, ri, renderer3D.context());
                    resetOrientation(series, ri, renderer3D.context());
                    resetThickness(series, ri, renderer3D.context());
                    resetBackground(series, ri, renderer3D.context());
                    // A point maps to a single render image, so the search stops at the first
                    // match.
                    break;
                }
            }
        }

        /// <summary> 
        /// <para> 
        /// Associate this instance of Render3DEngine with a Renderer3D that 
        /// it will act as a controller for. 
        /// </para> 
        /// 
        /// <para> 
        /// This method can be called when a Renderer3D instance is already 
        /// associated - the original will be unassociated and the new one 
        /// taking its place. 
        /// </para> 
        /// 
        /// <para> 
        /// An associated Renderer3D can also be removed by passing in a null 
        /// value. 
        /// </para> 
        /// 
        /// @param renderer3D the Renderer3D instance to be associated 
        /// </summary> 
        private void setRenderer3D(Renderer3D renderer3D)
        {
            if (this.renderer3D != null)
            {
                // The keys are copied because unwatching removes entries from the map being
                // iterated.
                ArrayList pins = new ArrayList(renderPinsWatched.keySet());
                Iterator i = pins.iterator();
                while (i.hasNext())
                {
                    Pin pin = (Pin) i.next();
                    unwatchRenderPin(pin);
                }
                // Pins are unwatched while the old renderer is still assigned, because the
                // sentries' teardown uses its state.
                this.renderer3D.port(RENDER_PORT).removeListener(renderPortSink);
                pins = new ArrayList(inputPinsWatched.keySet());
                i = pins.iterator();
                while (i.hasNext())
                {
                    Pin pin = (Pin) i.next();
                    unwatchInputPin(pin);
                }
                this.renderer3D.port(INPUT_PORT).removeListener(inputPortSink);
            }

            this.renderer3D = renderer3D;

            if (this.renderer3D != null)
            {
                // Add previously ignored pins to our structure.
                Iterator i = this.renderer3D.port(INPUT_PORT).pins().iterator();
                while (i.hasNext())
                {
                    Pin pin = (Pin) i.next();
                    watchInputPin(pin);
                }
                this.renderer3D.port(INPUT_PORT).addListener(inputPortSink);
                i = this.renderer3D.port(RENDER_PORT).pins().iterator();
                while (i.hasNext())
                {
                    Pin pin = (Pin) i.next();
                    watchRenderPin(pin);
                }
                this.renderer3D.port(RENDER_PORT).addListener(renderPortSink);
            }
        }

        /// <summary> 
        /// Add a pin to the structure and mark its wire to be monitored. 
        /// </summary> 
        /// <param name="pin">the DataPin that has been added</param> 
        private void watchRenderPin(Pin pin)
        {
            // For each render image in the view, create a sentry to watch for image attribute changes. 
            Map sentries = new HashMap();
            DataView dv = (DataView) pin.wire();
            logger.debug("Watching [" + dv.length(0) + "] render images from pin [" + pin.name() + "].");
            for (int i = 0; i < dv.length(0); i++)
            {
                DataPoint dp = new DataPoint(i);
                DataNode image = dv.image(dp);
                DataSet series = Render3dModel.getSeries(image);
                // Each render image gets its own sentry on its series. Sharing may later rebind
                // the sentry to another image's series.
                DataSentry sentry = new DataSentry(series);
                ResetInfo info = new ResetInfo(this, dv, pin.name(), dp);
                Render3dImageSource ris = new Render3dImageSource(image, render3dImageSourceSink);
                logger.debug("Render Image on [" + pin.name() + ", " + dp + "] hash [" + image.GetHashCode() +
                             "].");
                sentries.put(sentry, ris);
                renderImagesWatched.put(sentry, info);
                // The sentry is registered in renderImagesWatched before the optimizer adds it,
                // because share reads its ResetInfo from that map.
                sliceStackOptimizer.add(sentry);
                sentry.addListener(imageSeriesSink);
                // The reset is skipped by resetReady until the input view has content.
                resetAll(sentry.getDataSet(), info);
            }

            renderPinsWatched.put(pin, sentries);
        }

        private void unwatchRenderPin(Pin pin)
        {
            Map sentries = (Map) renderPinsWatched.get(pin);
            logger.debug("Unwatching [" + sentries.size() + "] render images from pin [" + pin.name() + "].");
            Iterator i = sentries.entrySet().iterator();
            while (i.hasNext())
            {
                Map.Entry entry = (Map.Entry) i.next();
                DataSentry sentry = (DataSentry) entry.getKey();
                Render3dImageSource source = (Render3dImageSource) entry.getValue();
                source.stop();
                sentry.removeListener(imageSeriesSink);
                // The optimizer removes the sentry before the ResetInfo leaves the map, because
                // unshare reads it.
                sliceStackOptimizer.remove(sentry);
                ResetInfo info = (ResetInfo) renderImagesWatched.get(sentry);
                // Any auto window/level wait is dropped with the image, so ImageListener never
                // fires for an unwatched image.
                if (waitingForAutoWL.contains(info.image()))
                {
                    info.image().removeListener(imageSink);
                    waitingForAutoWL.remove(info.image());
                }
                renderImagesWatched.remove(sentry);
            }
            renderPinsWatched.remove(pin);
        }

        /// <summary> 
        /// Add a pin to the structure and mark its wire to be monitored. 
        /// </summary> 
        /// <param name="pin">the DataPin that has been added</param> 
        private void watchInputPin(Pin pin)
        {
            DataView dv = (DataView) pin.wire();
            // Only ContextDataView inputs are tracked. Other inputs never enter inputPinsWatched
            // and cause no load handling.
            if (dv is ContextDataView)
            {
                ContextDataView cdv = (ContextDataView) dv;
                logger.debug("Watching input on pin [" + pin.name() + "] with hash [" + cdv.GetHashCode() + "].");

                // Create a sentry to track changes on the series DataSet. 
                DataSentry sentry = new DataSentry(cdv.getModel());

                // If acting as the advancer for context data views, connect ourselves to the appropriate ports. 
                // If not, just set up an observer of the relevant DataSets. 
                if (isAdvancer)
                {
                    logger.info("Acting as a validator and advancer for ContextDataView on pin [" + pin.name() + "].");
                    cdv.port(VALIDATOR_PORT).connect("Render3DEngine", inputValidator);
                    cdv.port(ADVANCER_PORT).connect("Render3DEngine", inputAdvancer);
                }
                else
                {
                    logger.info("Acting as an observer for ContextDataView on pin [" + pin.name() + "].");
                    sentry.addListener(inputModelSink);
                }

                inputPinsWatched.put(pin, sentry);
            }
            else
            {
                logger.info("DataView on pin [" + pin.name() + "] is not a ContextDataView, no watching performed.");
            }
        }

        private void unwatchInputPin(Pin pin)
        {
            DataView dv = (DataView) pin.wire();
            if (dv is ContextDataView)
            {
                ContextDataView cdv = (ContextDataView) dv;
                DataSentry consumerSentry = (DataSentry) inputPinsWatched.get(pin);
                if (isAdvancer)
                {
                    logger.info("Removing ourselves as advancer for ContextDataView on pin [" + pin.name() + "].");
                    // Both connections made in watchInputPin are disconnected here.
                    cdv.port(VALIDATOR_PORT).disconnect(inputValidator);
                    cdv.port(ADVANCER_PORT).disconnect(inputAdvancer);
                }
                else
                {
                    logger.info("Removing ourselves as observer for ContextDataView on pin [" + pin.name() + "].");
                    consumerSentry.removeListener(inputModelSink);
                }
                inputPinsWatched.remove(pin);
            }
        }

        private ContextDataView getInputFromSentry(DataSentry sentry)
        {
            Iterator i = inputPinsWatched.entrySet().iterator();
            while (i.hasNext())
            {
                Map.Entry entry = (Map.Entry) i.next();
                if (sentry == entry.getValue())
                {
                    return (ContextDataView) ((Pin)entry.getKey()).wire();
                }
            }
            return null;
        }

        private ContextDataView getInputFromPinName(String pinName)
        {
            Iterator i = inputPinsWatched.keySet().iterator();
            while (i.hasNext())
            {
                Pin pin = (Pin) i.next();
                if (pinName.Equals(pin.name()))
                {
                    return (ContextDataView) pin.wire();
                }
            }
            return null;
        }

        private Pin getPinFromInput(ContextDataView cdv)
        {
            Iterator i = inputPinsWatched.keySet().iterator();
            while (i.hasNext())
            {
                Pin pin = (Pin) i.next();
                if (pin.wire() == cdv)
                {
                    return pin;
                }
            }
            return null;
        }

        private void resetAll(DataSet series, ResetInfo info)
        {
            resetSize(series, info, renderer3D.context());
            resetCenter(series, info, renderer3D.context());
            resetDisplayedArea(series, info, renderer3D.context());
            resetOrientation(series, info, renderer3D.context());
            resetThickness(series, info, renderer3D.context());
            resetVolumes(series, info, renderer3D.context());
            resetPixelRange(series, info, renderer3D.context());
            resetGLTrafos(series, info, renderer3D.context());
            resetBackground(series, info, renderer3D.context());
        }

        /// <summary> 
        /// <para> 
        /// The size of the volume rendering space should ideally be enough to 
        /// fit the diagonal length of the image data volume, to avoid clipping anywhere. 
        /// This method sets that. 
        /// </para> 
        /// 
        /// <para> 
        /// <i>Ownership:</i> This method is a candidate for customisation by other classes. 
        /// </para> 
        /// </summary> 
        /// <param name="series">a DataSet containing a 'volume:Series'</param> 
        /// <param name="info">info about the render image belonging to the renderer </param> 
        /// <param name="context">the model that will used to resolve image node aspects</param> 
        private void resetSize(DataSet series, ResetInfo info, Context context)
        {
            if (!resetReady(series, info, context)) return;

            // Give each resetter the chance to do the reset itself.
            Iterator i = resetters.iterator();
            while (i.hasNext())
            {
                Render3DReset tmp = (Render3DReset) i.next();
                if (tmp.resetSize(info.dataView(), info.point()))
                {
                    return;
                }
            }

            //  The class did not interfere: reset the size of the rendering space based on  
            //  the size of the volume's diagonal while ensuring we carry across the correct  
            //  pixel size units from the underlying image (DataSet) 
            if ((series.aspects(context) != null) && 
                (series.aspects(context).get(ASPECT_INDEX_BOUNDS) != null) && 
                (series.aspects(context).get(ASPECT_INDEX_PIXELSIZE) != null))
            {
                double[] bounds = (double[]) series.aspects(context).get(ASPECT_INDEX_BOUNDS);
                // Only the first pixel-size component is used. Inputs are validated to have square
                // pixels within the model tolerance.
                double pixsz = ((double[]) series.aspects(context).get(ASPECT_INDEX_PIXELSIZE))[0];
                DataSet image = info.image();
                int s = calcSize(info, bounds, pixsz);
                // The size and pixel spacing change inside one update, so listeners see them
                // together.
                image.beginUpdate();
                // The shorts cap the side at 32767. calcSize does not clamp the upper end.
                image.set(COLUMNS,
                          new short[] {(short) s});
                image.set(ROWS,
                          new short[] {(short) s});

                DataView inputView = (DataView) series.aspects(context).get(ASPECT_INDEX_INPUT_VIEW);
                DataNode inputImage = inputView.image(new DataPoint(0));
                // Pixel spacing is copied only when the input image has one. Otherwise a stale
                // spacing is removed so the render is not given physical units it lacks.
                if (ImagingUtility.getPixelSpacing(inputImage, null) != null)
                {
                    image.set(PIXEL_SPACING, new double[] {pixsz, pixsz});
                }
                else if (image.contains(PIXEL_SPACING))
                {
                    image.remove(PIXEL_SPACING);
                }
                
                image.endUpdate();
            }
        }

        /// <summary> 
        /// <para> 
        /// It is not necessary to centre the base plane of the volume rendering space  
        /// with the base plane of the original image, but in some situations (for  
        /// instance, image registration) it is helpful to do so. This method sets  
        /// that. 
        /// </para> 
        /// 
        /// <para> 
        /// <i>Ownership:</i> This method is a candidate for customisation by other classes. 
        /// </para> 
        /// </summary> 
        /// <param name="series">a DataSet containing a 'volume:Series'</param> 
        /// <param name="info">info about the render image belonging to the renderer </param> 
        /// <param name="context">the model that will used to resolve image node aspects</param> 
        private void resetCenter(DataSet series, ResetInfo info, Context context)
        {
            if (!resetReady(series, info, context)) return;

            // Give each resetter the chance to do the reset itself.
            Iterator i = resetters.iterator();
            while (i.hasNext())
            {
                Render3DReset tmp = (Render3DReset) i.next();
                if (tmp.resetCenter(info.dataView(), info.point()))
                {
                    return;
                }
            }

            //  The class did not interfere: reset the centre of the rendering space's base plane 
            //  to the centre of the volume's bounding box. 
            if ((series.aspects(context) != null) && (series.aspects(context).get(ASPECT_INDEX_BOUNDS) != null))
            {
                double[] bounds = (double[]) series.aspects(context).get(ASPECT_INDEX_BOUNDS);
                // The origin is the box centre. For example, bounds {0, 0, 0, 100, 200, 50} give
                // (50, 100, 25).
                Vector tmpVec = new Vector((0.5*(bounds[0] + bounds[3])), 
                                           (0.5*(bounds[1] + bounds[4])), 
                                           (0.5*(bounds[2] + bounds[5])));
                basePlane(info.image()).set(PLANE_ORIGIN, (Vector.toArray(tmpVec)));
            }
        }

        /// <summary> 
        /// <para> 
        /// The displayed area determines how the rendered volume is "camera'ed" using the pinhole camera model  
        /// supported by OpenGL. When the DISPLAY_FRAME's origin is aligned with the centre of the volume, this  
        /// model simplifies to generating an orthographic representation of the data. We are free to choose the  
        /// origin of DISPLAY_FRAME and still able to work with a good quality image but in this method we choose the  
        /// simplest case: align the origin with the centre of the base plane. 
        /// </para> 
        /// 
        /// <para> 
        /// <i>Ownership:</i> This method is a candidate for customisation by other classes. 
        /// </para> 
        /// </summary> 
        /// <param name="series">a DataSet containing a 'volume:Series'</param> 
        /// <param name="info">info about the render image belonging to the renderer </param> 
        /// <param name="context">the model that will used to resolve image node aspects</param> 
        private void resetDisplayedArea(DataSet series, ResetInfo info, Context context)
        {
            if (!resetReady(series, info, context)) return;

            // Give each resetter the chance to do the reset itself.
            Iterator i = resetters.iterator();
            while (i.hasNext())
            {
                Render3DReset tmp = (Render3DReset) i.next();
                if (tmp.resetDisplayedArea(info.dataView(), info.point()))
                {
                    return;
                }
            }

            //  The class did not interfere: underlying presentation series have their 
            //  'right-handed displayed area' updated to match the current parameters of  
            //  the multiplanar image source. 
            if ((series.aspects(context) != null) && (series.aspects(context).get(ASPECT_INDEX_BOUNDS) != null) && 
                (series.aspects(context).get(ASPECT_INDEX_PIXELSIZE) != null))
            {
                double[] bounds = (double[]) series.aspects(context).get(ASPECT_INDEX_BOUNDS);
                double pixsz = ((double[]) series.aspects(context).get(ASPECT_INDEX_PIXELSIZE))[0];
                int s = calcSize(info, bounds, pixsz);

                // A missing displayed area is created and attached below, so the presentation
                // always ends up with one after this step.
                DataSet da = info.presentation().getDataSetAt(PRESENTATION_RIGHT_HANDED_DISPLAYED_AREA, 0, null); 
                if (da == null) 
                { 
                    da = ContextBroker.infospace().createDataSet(Dicom.DisplayedAreaSelection);
                } 
                da.beginUpdate(); 
                // The area spans pixel 1 to s in both axes, matching the square s x s image that
                // resetSize writes.
                da.set(DISPLAYED_AREA_TOP_LEFT_HAND_CORNER, new int[] {1, 1}); 
                da.set(DISPLAYED_AREA_BOTTOM_RIGHT_HAND_CORNER, new int[] {s, s}); 
                da.set(PRESENTATION_INTERPOLATION, "INTERPOLATE"); 
                DataView inputView = (DataView) series.aspects(context).get(ASPECT_INDEX_INPUT_VIEW);
                DataNode inputImage = inputView.image(new DataPoint(0));
                if (ImagingUtility.getPixelSpacing(inputImage, null) != null)
                {
                    da.set(PRESENTATION_PIXEL_SPACING, new double[] {pixsz, pixsz});
                }
                else if (da.contains(PRESENTATION_PIXEL_SPACING))
                {
                    da.remove(PRESENTATION_PIXEL_SPACING);
                }
                da.endUpdate(); 
                info.presentation().setAt(PRESENTATION_RIGHT_HANDED_DISPLAYED_AREA, 0, da);
                DataSet cbp = info.presentation().getDataSetAt(PRESENTATION_CURRENT_BLOCK_POSITION, 0, null); 
                // The current block position is optional. When present, it is reset to "N" and 0
                // before the area and block are correlated.
                if (cbp != null) 
                { 
                    cbp.beginUpdate();  
                    cbp.setAt(PRESENTATION_X_POSITION, 0, "N");
                    cbp.setAt(PRESENTATION_Y_POSITION, 0, 0);
                    cbp.endUpdate(); 
                } 
                GeomTrafo.correlate(da, cbp); 
            }
        }

        /// <summary> 
        /// Find the pixel size of the volume rendering space. 
        /// </summary> 
        /// <param name="info">info about the render image belonging to the renderer</param> 
        /// <param name="bounds">the bounds of the volume</param> 
        /// <param name="pixsz">the expected pixel size of the volume</param> 
        /// <returns>the size in pixels of one side of the volume</returns> 
        private int calcSize(ResetInfo info, double[] bounds, double pixsz)
        {
            DataSet image = info.image();
            // The bounds array holds two opposite corners as {x0, y0, z0, x1, y1, z1}, so this
            // difference is the box diagonal up to sign. The sign does not matter, because only
            // Math.Abs of components and the magnitude are used below.
            Vector bbox = new Vector(bounds[0] - bounds[3], 
                                     bounds[1] - bounds[4], 
                                     bounds[2] - bounds[5]);
            DataSet renderSeries = render3D(image);
            int s = 0;
            // A missing style defaults to REFORMAT, so a render series with no style attribute is
            // sized like a reformat, not by the full diagonal.
            if ((renderSeries != null) && 
                (renderSeries.getStringAt(RENDER_SERIES_STYLE, 0, RENDER_SERIES_STYLE_REFORMAT).Equals(
                    RENDER_SERIES_STYLE_REFORMAT)))
            {
                DataSet basePlane = Render3dModel.getBasePlane(image);
                Vector bp_n = new Vector((double[]) basePlane.get(GEOMETRY_PLANE_N).toArray());
                Vector bp_y = new Vector((double[]) basePlane.get(GEOMETRY_PLANE_U).toArray());
                // The in-plane x axis is the cross product of the normal and the up vector. The
                // plane axes therefore need no separate storage, but N and U must both be present
                // on the base plane.
                Vector bp_x = new Vector(bp_n.vectorproduct(bp_y));
                // Each axis picks the bounding-box component along which it mostly points. A
                // reformat plane only has to cover the larger of those two extents, not the full
                // 3D diagonal.
                double a = Math.Abs((Vector.toArray(bbox))[bp_y.largestComponent()]);
                double b = Math.Abs((Vector.toArray(bbox))[bp_x.largestComponent()]);
                // For example, a 200 x 150 in-plane extent at pixsz 0.5 gives max(200, 150) / 0.5
                // = 400 pixels.
                s =
                    Utilities.doubleToInt(((Math.Max(a, b))/pixsz));
            } 
            else 
            { 
                // For volumes the full diagonal is used, so no orientation clips. For example, a
                // box of (200, 200, 100) has magnitude 300, which gives 600 pixels at pixsz 0.5.
                s = Utilities.doubleToInt((bbox.magnitude()/pixsz)); 
            }
            // Only transient views can shrink the rendering. The first VIEWABLE item's percentSize
            // (default 100) scales the side length. For example, 600 at 75 percent becomes 450.
            if (info.dataView() is TransientDataView)
            {
                TransientDataView dv = (TransientDataView) info.dataView();
                SequenceAttribute viewable = (SequenceAttribute) dv.getModel().get(VIEWABLE);
                // An empty or missing VIEWABLE sequence leaves the size unscaled.
                if (viewable != null && viewable.size() > 0)
                {
                    DataSet viewableItem = viewable.get(0);
                    double percentSize = viewableItem.getIntAt(DataDictionary.Attributes.percentSize, 0, 100) / 100.0;
                    s = Utilities.doubleToInt(s * percentSize);
                }
            }
            
            // Clamp and round the side length up to an even pixel count with a minimum of 2. For
            // example, 451 becomes 452, 450 stays 450, and 0 or 1 becomes 2. The same value feeds
            // ROWS/COLUMNS in resetSize and the bottom-right corner in resetDisplayedArea, so both
            // stay consistent only while this rule is shared.
            s = s < 2 ? 2 : (((s)%2 == 1) ? ++s : s);
            return s;
        }

        /// <summary> 
        /// <para> 
        /// Most 3D rendering algorithms attempt to create a representation of 3D data from  
        /// a 2D view. A perspective 'camera' can be defined but this adds processing cost  
        /// to graphics engines, therefore it is often more preferable to adopt an  
        /// 'orthographic' camera. This method sets the orientation of the multiplanar  
        /// image source belonging to the 3D rendering space to be aligned with one of these  
        /// cameras. 
        /// </para> 
        /// 
        /// <para> 
        /// <i>Ownership:</i> This method is a candidate for customisation by other classes. 
        /// </para> 
        /// </summary> 
        /// <param name="series">a DataSet containing a 'volume:Series'</param> 
        /// <param name="info">info about the render image belonging to the renderer </param> 
        /// <param name="context">the model that will used to resolve image node aspects</param> 
        private void resetOrientation(DataSet series, ResetInfo info, Context context)
        {
            if (!resetReady(series, info, context)) return;

            // Give each resetter the chance to do the reset itself.
            Iterator i = resetters.iterator();
            while (i.hasNext())
            {
                Render3DReset tmp = (Render3DReset) i.next();
                if (tmp.resetOrientation(info.dataView(), info.point()))
                {
                    return;
                }
            }

            //  The class did not interfere: restore the base plane of the 3D rendering space  
            //  to the orientation recorded when the render image was first watched. 
            DataSet base_plane = basePlane(info.image());

            base_plane.beginUpdate();
            base_plane.set(GEOMETRY_PLANE_U, info.up());
            base_plane.set(GEOMETRY_PLANE_N, info.normal());
            base_plane.endUpdate(); 
        }

        /// <summary> 
        /// <para> 
        /// Updates background and foreground intensity values.  
        /// </para> 
        /// 
        /// <para> 
        /// <i>Ownership:</i> This method is a candidate for customisation by other classes. 
        /// </para> 
        /// </summary> 
        /// <param name="series">a DataSet containing a 'volume:Series'</param> 
        /// <param name="info">info about the render image belonging to the renderer </param> 
        /// <param name="context">the model that will used to resolve image node aspects</param> 
        private void resetBackground(DataSet series, ResetInfo info, Context context)
        {
            if (!resetReady(series, info, context)) return;

            // Give each resetter the chance to do the reset itself.
            Iterator i = resetters.iterator();
            while (i.hasNext())
            {
                Render3DReset tmp = (Render3DReset) i.next();
                if (tmp.resetBackground(info.dataView(), info.point()))
                {
                    return;
                }
            }

            //  The class did not interfere: set the background intensity of the single volume  
            //  from the modality of the source series: -1000 for CT, 0 for PT, NM and MR. 
            DataSet series3D = render3D(info.image());
            DataSet[] volumeArray = (DataSet[]) series3D.get(RENDER_SERIES_VOLUME).toArray();

            // Only a single-volume series gets a default background. Multi-volume series and
            // unlisted modalities keep their current value.
            if (volumeArray.Length == 1) 
            { 
                DataSet v = volumeArray[0];
                DataNode seriesNode = DataModelUtil.getSourceSeriesFromImage(info.image());
                String modality = seriesNode.getStringAt(MODALITY, 0, ""); 
                if (modality.Equals("CT")) 
                { 
                    v.set(VOLUME_BACKGROUND_INTENSITY, new int[] {-1000});
                } 
                else if (modality.Equals("PT") || 
                         modality.Equals("NM") || 
                         modality.Equals("MR")) 
                { 
                    v.set(VOLUME_BACKGROUND_INTENSITY, new int[] {0});
                } 
            } 
        }

        /// <summary> 
        /// <para> 
        /// Thickness of the 3D rendering space along the viewer's line of sight. 
        /// </para> 
        /// 
        /// <para> 
        /// <i>Ownership:</i> This method is a candidate for customisation by other classes. 
        /// </para> 
        /// </summary> 
        /// <param name="series">a DataSet containing a 'volume:Series'</param> 
        /// <param name="info">info about the render image belonging to the renderer </param> 
        /// <param name="context">the model that will used to resolve image node aspects</param> 
        private void resetThickness(DataSet series, ResetInfo info, Context context)
        {
            if (!resetReady(series, info, context)) return;

            // Give each resetter the chance to do the reset itself.
            Iterator i = resetters.iterator();
            while (i.hasNext())
            {
                Render3DReset tmp = (Render3DReset) i.next();
                if (tmp.resetThickness(info.dataView(), info.point()))
                {
                    return;
                }
            }
            //  The class did not interfere: the 3D rendering space thickness is set to 0. 
            DataSet geom = geometry(info.image());
            // A thickness of 0 is the default for every reset, whatever the style.
            geom.set(GEOMETRY_THICKNESS, new double[] {0.0}); 
        }

        /// <summary> 
        /// Lets the resetters reset the pixel range of the 3D rendering. 
        /// </summary> 
        /// <param name="series">a DataSet containing a 'volume:Series'</param> 
        /// <param name="info">info about the render image belonging to the renderer </param> 
        /// <param name="context">the model that will used to resolve image node aspects</param> 
        private void resetPixelRange(DataSet series, ResetInfo info, Context context)
        {
            if (!resetReady(series, info, context)) return;

            // Give each resetter the chance to do the reset itself.
            Iterator i = resetters.iterator();
            while (i.hasNext())
            {
                Render3DReset tmp = (Render3DReset) i.next();
                // Pixel range has no default. If no resetter handles it, nothing changes.
                if (tmp.resetPixelRange(info.dataView(), info.point()))
                {
                    break;
                }
            }
        }

        private void copyAttribute(DataSet to, DataSet from, int tag)
        {
            if (from.contains(tag))
            {
                to.set((DataAttribute) from.get(tag).copy());
            }
            else if (to.contains(tag))
            {
                to.remove(tag);
            }
        }

        /// <summary> 
        /// <para> 
        /// Replaces the classification of every volume in the rendering series with a 
        /// new, empty one and drops any classification map. 
        /// </para> 
        /// 
        /// <para> 
        /// <i>Ownership:</i> This method is a candidate for customisation by other classes. 
        /// </para> 
        /// </summary> 
        /// <param name="series">a DataSet containing a 'volume:Series'</param> 
        /// <param name="info">info about the render image belonging to the renderer </param> 
        /// <param name="context">the model that will used to resolve image node aspects</param> 
        private void resetVolumes(DataSet series, ResetInfo info, Context context)
        {
            // resetVolumes does not check resetReady, so classifications are replaced even before
            // the input has content.
            DataSet series3D = render3D(info.image()); 
            DataSet[] volumeArray = (DataSet[]) series3D.get(RENDER_SERIES_VOLUME).toArray(); 
            for (int n = 0; n < volumeArray.Length; n++) 
            { 
                // The classification map is removed and a fresh empty classification set on every
                // volume, discarding any user classification.
                volumeArray[n].remove(VOLUME_CLASSIFMAP); 
                DataSet classif = ContextBroker.infospace().createDataSet(DATASET_CLASSIFICATION); 
             
                volumeArray[n].set(VOLUME_CLASSIFICATION, classif);
            } 
        }

        /// <summary> 
        /// Tests whether the render series has a loaded input view with content and 
        /// its render image is not deferred by a load optimizer. 
        /// </summary> 
        private bool resetReady(DataSet series, ResetInfo info, Context context)
        {
            bool result;
            // A reset needs an input view aspect with at least one content item. Until then every
            // reset method returns early without touching the image.
            if ((series.aspects(context) == null) || (series.aspects(context).get(ASPECT_INDEX_INPUT_VIEW) == null))
            {
                result = false;
            }
            //  Ignore data views with no content.  
            else if (((DataView)series.aspects(context).get(ASPECT_INDEX_INPUT_VIEW)).content().size() < 1)
            {
                result = false;
            }
            else
            {
                DataView view = (DataView) series.aspects(context).get(ASPECT_INDEX_INPUT_VIEW);
                LoadOptimizer optimizer = null;
                // The load may be in progress or finished but not yet reinstated, and both states
                // are checked. The loaded map wins if both hold.
                if (inputsLoading.containsKey(view))
                {
                    optimizer = (LoadOptimizer) inputsLoading.get(view);
                }
                if (inputsLoaded.containsKey(view))
                {
                    optimizer = (LoadOptimizer) inputsLoaded.get(view);
                }
                // While its activation is held, an image is not reset. reinstate resets it after
                // reactivation.
                if (optimizer != null && optimizer.isDependentDeferred(info.image()))
                {
                    result = false;
                }
                else
                {
                    //  Default response is true.  
                    result = true;
                }
            }
            return result;
        }

        private DataSet removeActivation(DataSentry ds, DataView dv, DataPoint pt)
        {
            DataSet activation = null;
            if (renderer3D != null && renderer3D.getModel() != null)
            {
                Pin pin = findPin(dv);
                if (pin != null)
                {
                    SequenceAttribute activationList =
                            (SequenceAttribute) renderer3D.getModel().get(LIST_ACTIVATIONS);
                    if (activationList != null)
                    {
                        for (int i = 0; i < activationList.size(); i++)
                        {
                            DataSet tmp = activationList.get(i);
                            // An activation matches on pin name and point index. A point with no
                            // index match leaves the list unchanged and returns null.
                            if (pin.name().Equals(tmp.getStringAt(ACTIVATION_RENDER_PIN, 0, "")) &&
                                tmp.getIntAt(ACTIVATION_RENDER_POINT, 0, -1) == pt.get(0))
                            {
                                activation = tmp;
                                break;
                            }
                        }
                        if (activation != null)
                        {
                            renderer3D.getModel().remove(LIST_ACTIVATIONS, activation);
                            // A deactivated image must not share its slice stack, so it leaves the
                            // optimizer together with its activation.
                            sliceStackOptimizer.remove(ds);
                        }
                    }
                }
            }
            return activation;
        }

        private void addActivation(DataSentry ds, DataSet activation)
        {
            if (activation != null && renderer3D != null && renderer3D.getModel() != null)
            {
                // Sharing is restored before the activation returns to the model.
                sliceStackOptimizer.add(ds);
                renderer3D.getModel().add(LIST_ACTIVATIONS, activation);
            }
        }

        private Pin findPin(DataView dv)
        {
            if (renderer3D != null)
            {
                Iterator i = renderer3D.port(RENDER_PORT).pins().iterator();
                while (i.hasNext())
                {
                    Pin pin = (Pin) i.next();
                    if (pin.wire() == dv)
                    {
                        return pin;
                    }
                }
            }
            return null;
        }

        private void loadStart(ContextDataView cdv)
        {
            // Forget the auto window/level applied to images coming from this input. 
            List autoWLToDelete = new ArrayList();
            Iterator i = imagesAutoWL.iterator();
            while (i.hasNext())
            {
                DataNode node = (DataNode) i.next();
                if (Render3dImageSource.getSourceDataView(node) == cdv)
                {
                    autoWLToDelete.add(node);
                }
            }

            Iterator j = autoWLToDelete.iterator();
            while (j.hasNext())
            {
                DataNode node = (DataNode) j.next();
                imagesAutoWL.remove(node);
            }

            // An input that already finished but has not yet been reinstated is only recorded as
            // pending. inputLoaded restarts it once all loading inputs are done.
            if (inputsLoaded.containsKey(cdv))
            {
                logger.info("Input on pin [" + getPinFromInput(cdv).name() + "] has begun loading - added to pending list.");
                inputsPending.add(cdv);
            }
            else if (inputsLoading.containsKey(cdv))
            {
                LoadOptimizer optimizer = (LoadOptimizer) inputsLoading.get(cdv);
                // The input has already finished and is waiting for render images, so a new start
                // completes the old load before queueing the restart.
                if (optimizer.getLoadComplete())
                {
                    logger.info("Input on pin [" + getPinFromInput(cdv).name() + "] has restarted loading - added to pending list.");
                    inputsPending.add(cdv);
                    dequeue(cdv);
                    inputLoaded(cdv);
                }
                else
                {
                    logger.warning("Load request for input on pin [" + getPinFromInput(cdv).name() + "] that is already loading.");
                }
            }
            else
            {
                logger.info("Input on pin [" + getPinFromInput(cdv).name() + "] has begun loading.");
                // A new LoadOptimizer immediately defers dependents and holds viewers. This must
                // come after the input pin is watched, because the constructor looks the pin up.
                inputsLoading.put(cdv, new LoadOptimizer(this, cdv));
                if (isAdvancer)
                {
                    // Only an advancer serialises inputs through the queue. Observers load all
                    // inputs at once.
                    enqueue(cdv);
                }
            }
        }

        private void loadEnd(ContextDataView cdv)
        {
            if (inputsLoading.containsKey(cdv))
            {
                logger.info("Input on pin [" + getPinFromInput(cdv).name() + "] has finished loading.");
                LoadOptimizer optimizer = (LoadOptimizer) inputsLoading.get(cdv);
                optimizer.setLoadComplete(true);
                // When this input is at the head of the queue and images are still rendering,
                // completion is deferred. RenderFinishListener finishes it after the last image
                // renders. An empty input never waits.
                if (isAdvancer && advanceQueue.indexOf(cdv) == 0 && 
                    advanceImages.size() > 0 && cdv.content().size() > 0)
                {
                    // In this case, we will wait until the rendering has complete on the images.
                    logger.debug("Input on pin [" + getPinFromInput(cdv).name() + "] is waiting on render images before completing finish.");
                    return;
                }
                
                if (isAdvancer)
                {
                    dequeue(cdv);
                }
                inputLoaded(cdv);
            }
            else
            {
                logger.warning("Load complete request for input on pin [" + getPinFromInput(cdv).name() + "] that wasn't loading.");
            }
        }

        private void enqueue(ContextDataView cdv)
        {
            if (!advanceQueue.contains(cdv))
            {
                logger.info("Input on pin [" + getPinFromInput(cdv).name() + "] has been queued for loading.");
                advanceQueue.add(cdv);
                // Only the input that becomes the head of the queue is advanced. Later inputs wait
                // until dequeue removes the head.
                if (advanceQueue.size() == 1)
                {
                    advance();
                }
            }
            else
            {
                logger.warning("Queue request for input on pin [" + getPinFromInput(cdv).name() + "] when already queued.");
            }
        }

        private void dequeue(ContextDataView cdv)
        {
            if (advanceQueue.contains(cdv))
            {
                logger.info("Input on pin [" + getPinFromInput(cdv).name() + "] has been dequeued for loading.");
                int index = advanceQueue.indexOf(cdv);
                advanceQueue.remove(cdv);
                // Only removing the head advances the next input. Removing a waiting entry leaves
                // the current advance untouched.
                if (index == 0)
                {
                    advance();
                }
            }
            else
            {
                logger.warning("Dequeue request for input on pin [" + getPinFromInput(cdv).name() + "] not queued.");
            }
        }

        private void requeue(ContextDataView cdv)
        {
            dequeue(cdv);
            enqueue(cdv);
        }

        private void advance()
        {
            // Finish listeners of the previous head are removed before the list is rebuilt, so
            // stale render completions never count for the new head.
            Iterator i = advanceImages.iterator();
            while (i.hasNext())
            {
                DataNode image = (DataNode) i.next();
                Renderer3D.FinishOperation fo = (Renderer3D.FinishOperation)
                        image.aspects(renderer3D.context()).get(RENDER_FINISH_OPERATION);
                if (fo != null)
                {
                    fo.removeListener(renderFinishSink);
                }
            }
            advanceImages.clear();

            // If there is anything in the queue, advance it. 
            if (advanceQueue.size() > 0)
            {
                // This assumes the head input is still in inputsLoading.
                ContextDataView cdv = (ContextDataView) advanceQueue.get(0);
                LoadOptimizer optimizer = (LoadOptimizer) inputsLoading.get(cdv);
                List dependents = optimizer.getDependentImages();
                Iterator j = dependents.iterator();
                while (j.hasNext())
                {
                    DataNode image = (DataNode) j.next();
                    // Deferred images do not render during the load, so waiting on them would
                    // never end.
                    if (!optimizer.isDependentDeferred(image))
                    {
                        advanceImages.add(image);
                        Renderer3D.FinishOperation fo = (Renderer3D.FinishOperation)
                            image.aspects(renderer3D.context()).get(RENDER_FINISH_OPERATION);
                        if (fo != null)
                        {
                            fo.addListener(renderFinishSink);
                        }
                    }
                }
                logger.debug("Advancing input on pin [" + getPinFromInput(cdv).name() + "]...");
                logger.debug("...waiting on [" + advanceImages.size() + "] render images.");
                cdv.advance();
                // The reset runs after advancing, so dependents are reset against the new content
                // only once.
                optimizer.resetDependents();

                // With no content no render will finish, so the load ends immediately instead of
                // stalling the queue.
                if (cdv.content().size() < 1)
                {
                    logger.info("Render3DEngine has found no images in source, ending immediately.");
                    loadEnd(cdv);
                }
            }
        }

        private void inputLoaded(ContextDataView cdv)
        {
            if (!inputsLoading.containsKey(cdv))
            {
                logger.warning("Received inputLoaded for [" + getPinFromInput(cdv).name() + "] not in loading list.");
            }
            else
            {
                logger.info("Received inputLoaded for [" + getPinFromInput(cdv).name() + "], moving to loaded list.");
                // The optimizer moves to inputsLoaded and keeps its held viewers and activations
                // until every input has loaded.
                inputsLoaded.put(cdv, inputsLoading.remove(cdv));

                // If there's nothing left loading, reinstate each loaded input 
                // and start work on any inputs that are waiting to start loading. 
                if (inputsLoading.size() == 0)
                {
                    logger.info("Load fully complete, reinstating...");
                    Iterator i = inputsLoaded.values().iterator();
                    while (i.hasNext())
                    {
                        LoadOptimizer optimizer = (LoadOptimizer) i.next();
                        optimizer.reinstate();
                        Iterator j = optimizer.getDependentImages().iterator();
                        while (j.hasNext())
                        {
                            DataNode image = (DataNode) j.next();
                            applyAutoWL(image);
                        }
                    }

                    // The loaded list is cleared before pending inputs restart, so loadStart
                    // treats them as new loads.
                    inputsLoaded.clear();

                    logger.info("Starting any pending inputs...");
                    Iterator k = inputsPending.iterator();
                    while (k.hasNext())
                    {
                        ContextDataView pending = (ContextDataView) k.next();
                        // Only pending inputs whose model is still enabled (nonzero) are
                        // restarted. Disabled ones are dropped when the list is cleared.
                        if (pending.getModel() != null && 
                                pending.getModel().getIntAt(DataDictionary.Attributes.enabled, 0, 0) != 0)
                        {
                            loadStart(pending);
                        }
                    }
                    inputsPending.clear();
                    logger.info("Finished starting pending inputs.");
                }
                else
                {
                    logger.info("Load not fully complete, still waiting for [" + inputsLoading.size() + 
                            "] to complete.");
                }
            }
        }

        private String getAutoWLPolicy()
        {
            // If the model hasn't been initialized, or not autoWLPolicy specified, return the default.
            if (getModel() == null || 
                    getModel().select(PREFERENCE_PATH_AUTOWL).Length == 0)
            {
                return DEFAULT_AUTOWL_POLICY;
            }

            // If the autoWLPolicy value is missing, return the default. 
            DataSet prefs = (DataSet) getModel().select(PREFERENCE_PATH_AUTOWL)[0];
            String policy = prefs.getStringAt(PROPERTY_AUTO_WL_POLICY, 0, DEFAULT_AUTOWL_POLICY);

            return policy;
        }

        /// <summary> 
        /// <para> 
        /// Ensure that a list of images are valid for 3D rendering. 
        /// </para> 
        /// 
        /// <para> 
        /// <i>Ownership:</i> This method is a candidate for customisation by other classes. 
        /// </para> 
        /// 
        /// @param images a list of DataSets representing DICOM images 
        /// @return true if the images are ready for rendering, false otherwise 
        /// </summary> 
        private bool areImagesValid(List images)
        {
            //  We need at least four images to safely work out most of the information 
            //  a fully realised geometry set should have.  The images also have to be  
            //  consistent in other respects in order not to give visual rendering errors. 
            if (images.size() < 4)
            {
                logger.debug("areImagesValid failed:  Less than 4 images.");
                return false;
            }

            DataSet image1 = (DataSet) images.get(0);

            // Resolve the underlying image.
            image1 = DataModelUtil.getImageFromImage((DataNode) image1);

            if (!isImageValid(image1))
            {
                return false;
            }
            ImageCalculator image1calc = new ImageCalculator(image1);
            Vector[] patientPosition1 = image1calc.patientposition();
            double[] pixelSize1 = image1calc.pixelsize();
            
            //  Discover whether the pixel sizes of these images are all the same. 
            for (int i = 1; i < images.size(); i++)
            {
                DataSet image2 = (DataSet) images.get(i);

                // Resolve the underlying image. 
                image2 = DataModelUtil.getImageFromImage((DataNode) image2);

                if (!isImageValid(image2))
                {
                    return false;
                }
                ImageCalculator image2calc = new ImageCalculator(image2);
                Vector[] patientPosition2 = image2calc.patientposition();
                double[] pixelSize2 = image2calc.pixelsize();
                // All images are compared with the first one only, so the tolerance is applied
                // against image 1 and not chained. Only the first pixel-size component is
                // compared.
                if (Math.Abs(pixelSize1[0] - pixelSize2[0]) > getSquarenessTolerance())
                {
                    logger.debug("areImagesValid failed:  pixel sizes differ.");
                    return false;
                }
                if ((image1.getIntAt(BITS_ALLOCATED, 0) != image2.getIntAt(BITS_ALLOCATED, 0)) ||
                    (image1.getIntAt(BITS_STORED, 0) != image2.getIntAt(BITS_STORED, 0)) ||
                    (image1.getIntAt(HIGH_BIT, 0) != image2.getIntAt(HIGH_BIT, 0)))
                {
                    logger.debug("areImagesValid failed:  pixel formats differ.");
                    return false;
                }
                if ((image1.getIntAt(ROWS, 0) != image2.getIntAt(ROWS, 0)) ||
                    (image1.getIntAt(COLUMNS, 0) != image2.getIntAt(COLUMNS, 0)))
                {
                    logger.debug("areImagesValid failed:  image sizes differ.");
                    return false;
                }
                // Images count as parallel only when the unit row and column direction vectors,
                // entries 1 and 2 of patientposition, are exactly equal. No tolerance is used
                // here.
                if (!patientPosition1[1].unit().Equals(patientPosition2[1].unit()) ||
                    !patientPosition1[2].unit().Equals(patientPosition2[2].unit()))
                {
                    logger.debug("areImagesValid failed:  images are not parallel.");
                    return false;
                }
            }

            return true;
        }

        /// <summary> 
        /// <para> 
        /// Returns if a given image is valid for 3D. 
        /// </para> 
        /// </summary> 
        /// <param name="image">the image to test</param> 
        /// <returns>true if the image has square pixels and a MONOCHROME2 pixel format</returns> 
        public virtual bool isImageValid(DataSet image)
        {
            // Test for x-y anisotropism. 
            ImageCalculator calc = new ImageCalculator(image);
            double[] pixelSize = calc.pixelsize();
            // With no model the tolerance is 0.0, so pixels must be exactly square.
            if ((Math.Abs(pixelSize[0] - pixelSize[1])) > getSquarenessTolerance())
            {
                logger.debug("isImageValid failed:  image has non-square pixels.");
                return false;
            }

            // Only the MONOCHROME2 pixel format is accepted. 
            if (!String.Equals(image.getStringAt(PHOTOMETRIC_INTERPRETATION, 0, ""), MONOCHROME2, StringComparison.OrdinalIgnoreCase))
            {
                logger.debug("isImageValid failed:  image has invalid pixel format.");
                return false;
            }
            return true;
        }

        /// <summary> 
        /// <para> 
        /// Fills in any optimization settings and the pixel squareness tolerance missing 
        /// from the model, using the preferences. 
        /// </para> 
        /// 
        /// <para> 
        /// <i>Ownership:</i> This method is a candidate for customisation by other classes. 
        /// </para> 
        /// </summary> 
        /// <param name="model">the model to apply the preferences to</param> 
        private void completeModel(DataSet model)
        {
            completeModelAttribute(model, DataDictionary.Attributes.optimizeReformat, "OptimizeReformat");
            completeModelAttribute(model, DataDictionary.Attributes.optimizeVolume, "OptimizeVolume");
            completeModelAttribute(model, DataDictionary.Attributes.optimize2D, "Optimize2D");
            completeModelAttribute(model, DataDictionary.Attributes.optimize3D, "Optimize3D");
            completeModelAttribute(model, DataDictionary.Attributes.optimizeSliceStack, "OptimizeSliceStack");
            // Values the model already holds are never overwritten by preferences.
            if (!model.contains(DataDictionary.Attributes.pixelSquarenessTolerance))
            {
                model.setAt(DataDictionary.Attributes.pixelSquarenessTolerance, 0, Preference.getDouble(com.ms.vjsharp.lang.ObjectImpl.getClass(this), "PixelSquarenessTolerance", 0.0));
            }
        }

        private void completeModelAttribute(DataSet model, int tag, String pref)
        {
            if (!model.contains(tag))
            {
                // Booleans are stored as 1 or 0, matching how LoadOptimizer and the slice stack
                // optimizer read them.
                model.setAt(tag, 0, Preference.getBoolean(com.ms.vjsharp.lang.ObjectImpl.getClass(this), pref, false) ? 1 : 0);
            }
        }

        /// <summary> 
        /// Returns the model associated with this instance of Render3DEngine, 
        /// or null if there is none. 
        /// </summary> 
        public virtual DataSet getModel()
        {
            Port modelPort = port(MODEL);
            return (modelPort.count() > 0) ? (DataSet) modelPort.pin(0).wire() : null;
        }

        /// <summary> 
        /// <para> 
        /// Associates this instance of Render3DEngine with a model from 
        /// the infospace. Any previously-assigned model will be counted 
        /// as unassigned. 
        /// </para> 
        /// 
        /// <para> 
        /// @param model a DataSet containing a 3D model 
        /// </para> 
        /// </summary> 
        public virtual void setModel(DataSet model)
        {
            DataSet previous = getModel();
            // Setting the same model again is a no-op, so no disconnect or connect events fire.
            if (previous == model) return;

            if (previous != null)
            {
                port(MODEL).disconnect(previous);
            }
            if (model != null)
            {
                port(MODEL).connect(model);
            }
        }

        private double getSquarenessTolerance()
        {
            return getModel() == null ? 
                0.0 : getModel().getDoubleAt(DataDictionary.Attributes.pixelSquarenessTolerance, 0, 0.0);
        }

        private bool specialHandlingForNM(DataNode image, DataNode ps)
        {
            bool result = false;
            String modality = MeasureUtils.getModality(image);
            if (modality.Equals("NM")) 
            { 
                result = true; 
    
                // Fixed window for NM images, narrowed when a rescale slope other than 1 is present. 
                double fudgedWindowCenter = 150; 
                double fudgedWindowWidth = 600; 
                if (ps.contains(PRESENTATION_STATE_MODALITY_LUT)) { 
                    DataSet mod = ps.getDataSetAt(PRESENTATION_STATE_MODALITY_LUT,  
                                                        0); 
                    if (mod.contains(RESCALE_SLOPE)) { 
                        double rescale = mod.getDoubleAt(RESCALE_SLOPE, 0, 0.0); 
                        if (rescale != 1.0) { 
                            fudgedWindowCenter = 129; 
                            fudgedWindowWidth = 4; 
                        } 
                    } 
                } 
                DataSet voi = ps.getDataSetAt(VOI_LUT_SEQUENCE, 0, null); 
                if (voi != null) { 
                    voi.setAt(WINDOW_CENTER, 0, fudgedWindowCenter); 
                    voi.setAt(WINDOW_WIDTH, 0, fudgedWindowWidth); 
                } 
            } 
            return result;
        }
 
        private class ResetInfo
        {
            private readonly Render3DEngine _enclosing;
            public DataView dv;
            private String name;
            public DataPoint dataPoint;
            private double[] normalVector;
            private double[] upVector;
            private DataSet activation;

            public ResetInfo(Render3DEngine enclosing, DataView dv, String pinName, DataPoint point)
            {
                _enclosing = enclosing;
                this.dv = dv;
                name = pinName;
                dataPoint = point;
                normalVector = (double[]) enclosing.basePlane(image()).get(GEOMETRY_PLANE_N).toArray(
                    new double[] {0, 0, -1});
                upVector = (double[]) enclosing.basePlane(image()).get(GEOMETRY_PLANE_U).toArray(
                    new double[] {0, 1, 0});
                activation = null;
            }

            public virtual DataView dataView()
            {
                return dv;
            }

            public virtual String pinName()
            {
                return name;
            }

            public virtual DataPoint point()
            {
                return dataPoint;
            }

            public virtual DataNode image()
            {
                return dv.image(dataPoint);
            }

            public virtual DataNode presentation()
            {
                return dv.presentation(dataPoint);
            }

            public virtual double[] normal()
            {
                return normalVector;
            }

            public virtual double[] up()
            {
                return upVector;
            }

            public virtual DataSet getActivation()
            {
                return activation;
            }

            public virtual void setActivation(DataSet activation)
            {
                this.activation = activation;
            }
        }

        public class VolumeType
        {
            public const String Volume = "VOLUME";
            public const String Reformat = "REFORMAT";
        }

        private class SliceStackOptimizer
        {
            private Map originalSeriesDataSets;
            private Map sharedSeriesDataSets;
            private bool optimizeSliceStack;
            private readonly Render3DEngine _enclosing;

            public SliceStackOptimizer(Render3DEngine enclosing)
            {
                _enclosing = enclosing;

                originalSeriesDataSets = new HashMap();
                sharedSeriesDataSets = new HashMap();
                optimizeSliceStack = false;
                update();
            }

            public virtual void update()
            {
                bool oss = false;
                if (_enclosing.getModel() != null)
                {
                    oss = _enclosing.getModel().getIntAt(DataDictionary.Attributes.optimizeSliceStack, 0, 0) != 0;
                }
                // Sharing is rebuilt only when the model flag actually flips. Repeated updates
                // with the same value cost nothing and never double-share.
                if (oss != optimizeSliceStack)
                {
                    optimizeSliceStack = oss;
                    updateSharing();
                }
            }

            private void updateSharing()
            {
                Iterator i = _enclosing.renderImagesWatched.keySet().iterator();
                while (i.hasNext())
                {
                    DataSentry sentry = (DataSentry) i.next();
                    if (optimizeSliceStack)
                    {
                        share(sentry);
                    }
                    else
                    {
                        unshare(sentry);
                    }
                }
            }

            public virtual void add(DataSentry sentry)
            {
                if (optimizeSliceStack)
                {
                    share(sentry);
                }
            }

            public virtual void remove(DataSentry sentry)
            {
                if (optimizeSliceStack)
                {
                    List toresetagain = new ArrayList();

                    // Only reset series matching the original when the removed is the sharing one. 
                    if (originalSeriesDataSets.get(sentry) == sentry.getDataSet())
                    {
                        // The keys are copied because unshare removes entries from
                        // originalSeriesDataSets during this loop.
                        HashSet sentries = new HashSet(originalSeriesDataSets.keySet());
                        Iterator i = sentries.iterator();
                        while (i.hasNext())
                        {
                            DataSentry entry = (DataSentry) i.next();
                            // Skip the one being removed. 
                            if (sentry != entry)
                            {
                                // Unshare in preparation for removal. 
                                if (sentry.getDataSet() == entry.getDataSet())
                                {
                                    // Every other sentry on the owner's series is unshared first,
                                    // so the owner's count can fall to zero and its name leaves
                                    // sharedSeriesDataSets.
                                    unshare(entry);
                                    toresetagain.add(entry);
                                }
                            }
                        }
                    }
                    // The removed sentry itself is always unshared, whether it was the owner or a
                    // borrower.
                    unshare(sentry);
                    // Only reset as necessary. 
                    Iterator j = toresetagain.iterator();
                    while (j.hasNext())
                    {
                        DataSentry entry = (DataSentry) j.next();
                        // The displaced sentries share again afterwards. The first one becomes the
                        // new owner under the same instance name and the rest are redirected to
                        // it.
                        share(entry);
                    }
                }
            }

            private void share(DataSentry sentry)
            {
                ResetInfo ri = (ResetInfo) _enclosing.renderImagesWatched.get(sentry);
                _enclosing.logger.debug("SS share() called for [" + ri.image().GetHashCode() + "].");
                // A sentry whose activation was taken away by a LoadOptimizer stays unshared until
                // its activation returns. addActivation re-adds it to the optimizer at that point.
                if (ri.getActivation() != null)
                {
                    _enclosing.logger.debug("Image is non-active, no sharing done.");
                    return;
                }
                // share is idempotent per sentry, so repeated add or update calls never bump the
                // reference count twice.
                if (originalSeriesDataSets.containsKey(sentry))
                {
                    _enclosing.logger.debug("Slice stack already shared.");
                    return;
                }
                String instance =
                        sentry.getDataSet().getStringAt(INSTANCE_INPUT_VIEW_PIN_NAME, 0, "");
                _enclosing.logger.debug("Slice stack instance is [" + instance + "].");
                // Series without an input pin name cannot be matched to others, so they keep their
                // own slice stack.
                if (instance.Equals(""))
                {
                    _enclosing.logger.debug("No instance specified to share.");
                    return;
                }
                DataSet series = null;
                DataSet currentSeries = sentry.getDataSet();
                _enclosing.logger.debug("Current instance dataset is [" + currentSeries.GetHashCode() + "].");

                // If we've already shared this instance before, we will use that one. 
                if (sharedSeriesDataSets.containsKey(instance))
                {
                    series = (DataSet) sharedSeriesDataSets.get(instance);
                    _enclosing.logger.debug("Making use of previously saved instance dataset [" + series.GetHashCode() + "].");
                    DataSet rs = ri.image().getDataSetAt(IMAGE_RENDER_SERIES, 0, null);
                    // The sentry is detached before the SERIES_INSTANCE swap. Otherwise the
                    // remove/add would raise change events on a sentry still bound to the old
                    // series, and ImageSeriesListener would react to a half-swapped state.
                    sentry.setDataSet(null);
                    // The render series must reference exactly one instance: the old one is
                    // removed before the shared one is added.
                    rs.remove(SERIES_INSTANCE, currentSeries);
                    rs.add(SERIES_INSTANCE, series);
                    sentry.setDataSet(series);

                    DataView cdv = (DataView) currentSeries.aspects(Singletons.getVolumeContext()).get(ASPECT_INDEX_INPUT_VIEW);
                    if (cdv != null)
                    {
                        _enclosing.logger.debug("Removing dataview aspect [" + cdv.GetHashCode() + "].");
                    }
                    else
                    {
                        _enclosing.logger.debug("No dataview aspect to remove.");
                    }
                    // The replaced series loses its input-view aspect while shared. unshare
                    // restores it from the shared series, so the shared one is the single carrier
                    // of the input view.
                    currentSeries.aspects(Singletons.getVolumeContext()).remove(ASPECT_INDEX_INPUT_VIEW);
                }
                else
                {
                    series = sentry.getDataSet();
                    _enclosing.logger.debug("First one to share this instance, dataset is [" + series.GetHashCode() + "].");
                    // The first sentry with a given instance name becomes the owner of the shared
                    // series. Later sentries with the same name are redirected to it.
                    sharedSeriesDataSets.put(instance, series);
                }
                // The map always records the series that the sentry held before sharing. unshare
                // relies on this to know whether a swap has to be undone.
                originalSeriesDataSets.put(sentry, currentSeries);
                // The reference count lives on the shared series itself and counts every sentry
                // using it, the owner included. For example, an owner and two redirected sentries
                // give 3.
                int rc = series.getIntAt(SERIES_REFERENCE_COUNT, 0, 0) + 1;
                series.setAt(SERIES_REFERENCE_COUNT, 0, rc);
                _enclosing.logger.debug("Reference count on [" + series.GetHashCode() + "] is now [" + rc);
            }

            private void unshare(DataSentry sentry)
            {
                ResetInfo ri = (ResetInfo) _enclosing.renderImagesWatched.get(sentry);
                _enclosing.logger.debug("SS unshare() called for [" + ri.image().GetHashCode() + "].");
                if (!originalSeriesDataSets.containsKey(sentry))
                {
                    _enclosing.logger.debug("Slice stack isn't shared.");
                    return;
                }
                DataSet series = sentry.getDataSet();
                // The original series, as opposed to the shared series the sentry now points at.
                DataSet currentSeries = (DataSet) originalSeriesDataSets.get(sentry);
                _enclosing.logger.debug("Shared instance dataset is [" + series.GetHashCode() + "]," +
                             " original instance dataset is [" + currentSeries.GetHashCode() + "].");
                // The entry is removed first, so a nested unshare of the same sentry returns early
                // instead of decrementing twice.
                originalSeriesDataSets.remove(sentry);

                // If the shared dataset is not the original one, put the original back. 
                if (series != currentSeries)
                {
                    _enclosing.logger.debug("Putting original back.");
                    DataSet rs = ri.image().getDataSetAt(IMAGE_RENDER_SERIES, 0, null);
                    DataView inputView = (DataView) series.aspects(Singletons.getVolumeContext()).get(ASPECT_INDEX_INPUT_VIEW);
                    if (inputView != null)
                    {
                        _enclosing.logger.debug("Putting dataview aspect [" + inputView.GetHashCode() + "] back on original.");
                    }
                    else
                    {
                        _enclosing.logger.debug("No dataview aspect to back on original.");
                    }
                    // The input-view aspect is copied back onto the original before the sentry is
                    // rebound, so the original again resolves its own input view.
                    currentSeries.aspects(Singletons.getVolumeContext()).set(ASPECT_INDEX_INPUT_VIEW, inputView);
                    // As in share, the sentry is detached while SERIES_INSTANCE is swapped back,
                    // so no events fire for an intermediate state.
                    sentry.setDataSet(null);
                    rs.remove(SERIES_INSTANCE, series);
                    rs.add(SERIES_INSTANCE, currentSeries);
                    sentry.setDataSet(currentSeries);
                }
                else
                {
                    _enclosing.logger.debug("Original is the shared dataset, no change needed.");
                }

                // Reduce the reference count on the series. 
                int rc = series.getIntAt(SERIES_REFERENCE_COUNT, 0, 0) - 1;
                _enclosing.logger.debug("Reference count on shared dataset is [" + rc + "].");
                series.setAt(SERIES_REFERENCE_COUNT, 0, rc);
                // Nothing is using this series, remove every reference to it. 
                if (rc == 0)
                {
                    String inst = series.getStringAt(INSTANCE_INPUT_VIEW_PIN_NAME, 0, "");
                    sharedSeriesDataSets.remove(inst);
                    _enclosing.logger.debug("Nothing left shared for [" + inst + "].");
                }
            }
        }

        public class ModelPortListener : Portal.Listener
        {
            private readonly Render3DEngine _enclosing;

            public ModelPortListener(Render3DEngine enclosing)
            {
                _enclosing = enclosing;
            }

            public virtual void connected(Pin pin)
            {
                // Discover the actual model to tie into on the supplied pin. 
                DataSet model = (DataSet) pin.wire();

                // If there is no model to monitor, just return, ignore this event. 
                if (model == null)
                {
                    return;
                }

                _enclosing.logger.info("Model set.");
                _enclosing.completeModel(model);
                // The model is completed before the sentry and optimizer see it, so update reads a
                // defined optimizeSliceStack value.
                _enclosing.model.setDataSet(model);
                _enclosing.sliceStackOptimizer.update();
            }

            public virtual void disconnected(Pin pin)
            {
                _enclosing.logger.info("Model removed.");
                _enclosing.model.setDataSet(null);
                _enclosing.sliceStackOptimizer.update();
            }
        }

        public class AllowAllQualifier : DataDomainSentry.Qualifier
        {
            private readonly Render3DEngine _enclosing;

            public AllowAllQualifier(Render3DEngine enclosing)
            {
                _enclosing = enclosing;
            }

            public virtual bool belongs(DataSet candidate, DataSet parent)
            {
                return true;
            }
        }

        public class ModelChangeListener : StateChangeListener
        {
            private readonly Render3DEngine _enclosing;

            public ModelChangeListener(Render3DEngine enclosing)
            {
                _enclosing = enclosing;
            }

            /// <summary> 
            /// Updates slice stack sharing when the model's slice stack setting changes. 
            /// </summary> 
            /// <param name="source">the source of the change</param> 
            /// <param name="e">the changes</param> 
            public virtual void occurred(Object source, StateChangeEvent e)
            {
                for (int n = 0; n < e.size(); n++)
                {
                    StateChangeInfo info = e.get(n);
                    if (info is AttributeStateChange)
                    {
                        AttributeStateChange change = (AttributeStateChange) info;
                        int tag = change.tag();
                        if (tag == DataDictionary.Attributes.optimizeSliceStack)
                        {
                            _enclosing.sliceStackOptimizer.update();
                        }
                    }
                }
            }
        }

        /// <summary> 
        /// Listener for render image source updates; it takes no action. 
        /// </summary> 
        public class ImageSourceListener : Render3dImageSource.Listener
        {
            private readonly Render3DEngine _enclosing;

            public ImageSourceListener(Render3DEngine enclosing)
            {
                _enclosing = enclosing;
            }

            public virtual void sourceUpdated(Render3dImageSource source)
            {
            }

            public virtual void sourceChanged(Render3dImageSource source)
            {
            }
        }

        public class Renderer3DPortListener : Portal.Listener
        {
            private readonly Render3DEngine _enclosing;

            public Renderer3DPortListener(Render3DEngine enclosing)
            {
                _enclosing = enclosing;
            }

            public virtual void connected(Pin pin)
            {
                _enclosing.logger.info("Renderer3D connected.");
                _enclosing.setRenderer3D((Renderer3D) pin.wire());
            }

            public virtual void disconnected(Pin pin)
            {
                _enclosing.logger.info("Renderer3D disconnected.");
                _enclosing.setRenderer3D(null);
            }
        }

        public class ResetterPortListener : Portal.Listener
        {
            private readonly Render3DEngine _enclosing;

            public ResetterPortListener(Render3DEngine enclosing)
            {
                _enclosing = enclosing;
            }

            public virtual void connected(Pin pin)
            {
                if (pin.wire() != null)
                {
                    _enclosing.logger.info("Resetter connected on pin [" + pin.name() + "].");
                    // The wire must implement Render3DReset. The reset methods cast each entry
                    // without checking.
                    _enclosing.resetters.add(pin.wire());
                }
            }

            public virtual void disconnected(Pin pin)
            {
                if (pin.wire() != null)
                {
                    _enclosing.logger.info("Resetter disconnected from pin [" + pin.name() + "].");
                    _enclosing.resetters.remove(pin.wire());
                }
            }
        }

        public class RenderPortListener : Portal.Listener
        {
            private readonly Render3DEngine _enclosing;

            public RenderPortListener(Render3DEngine enclosing)
            {
                _enclosing = enclosing;
            }

            public virtual void connected(Pin pin)
            {
                _enclosing.logger.info("New render dataview connected to our associated Renderer3D on pin [" + 
                            pin.name() + "].");
                _enclosing.watchRenderPin(pin);
            }

            public virtual void disconnected(Pin pin)
            {
                _enclosing.logger.info("Render dataview disconnected from our associated Renderer3D from pin [" +
                            pin.name() + "].");
                _enclosing.unwatchRenderPin(pin);
            }
        }

        public class ImageSeriesListener : StateChangeListener
        {
            private readonly Render3DEngine _enclosing;

            public ImageSeriesListener(Render3DEngine enclosing)
            {
                _enclosing = enclosing;
            }

            /// <summary> 
            /// Resets the rendering parameters of a render image when the aspects of 
            /// its series change, and optimizes dependents added while their input loads. 
            /// </summary> 
            /// <param name="source">the DataSentry of the render series</param> 
            /// <param name="e">the changes</param> 
            public virtual void occurred(Object source, StateChangeEvent e)
            {
                bool doSize = false;
                bool doOrientation = false;
                DataSentry ds = (DataSentry) source;
                ResetInfo ri = (ResetInfo) _enclosing.renderImagesWatched.get(ds);

                String pin = ds.getDataSet().getStringAt(INSTANCE_INPUT_VIEW_PIN_NAME, 0, "");

                for (int n = 0; n < e.size(); n++)
                {
                    StateChangeInfo info = e.get(n);
                    if (info is AttributeStateChange)
                    {
                        AttributeStateChange change = (AttributeStateChange) info;
                        ContextDataView inputView = _enclosing.getInputFromPinName(pin);
                        // The dependent is optimized only while its input is loading and its pin
                        // name changes.
                        if (inputView != null && _enclosing.inputsLoading.containsKey(inputView))
                        {
                            int tag = change.tag();
                            if (tag == INSTANCE_INPUT_VIEW_PIN_NAME)
                            {
                                LoadOptimizer optimizer = (LoadOptimizer) _enclosing.inputsLoading.get(inputView);
                                optimizer.dependentAddedDuringLoad(ds, ri);
                            }
                        }
                    }
                    if (info is AspectStateChange)
                    {
                        AspectStateChange change = (AspectStateChange) info;

                        // Catch either new data or an update to an existing data on the input port 
                        if (change.context() == _enclosing.renderer3D.context() && change.tag() == ASPECT_INDEX_INPUT_VIEW)
                        {
                            String descriptor = ds.getDataSet().getStringAt(
                                    INSTANCE_INPUT_VIEW_PIN_NAME, 0, "");
                            _enclosing.logger.debug("Input for [" + ri.image().GetHashCode() +
                                         "] is now [" + descriptor + "].");
                            DataView inputView = (DataView) ds.getDataSet().aspects(
                                    Singletons.getVolumeContext()).get(ASPECT_INDEX_INPUT_VIEW);
                            if (inputView != null)
                            {
                                _enclosing.logger.debug("Input DV for [" + ri.image().GetHashCode() +
                                             "] is now [" + inputView.GetHashCode() + "].");
                            }
                            else
                            {
                                _enclosing.logger.debug("Input DV for [" + ri.image().GetHashCode() +
                                             "] is now [null]");
                            }
                        }

                        // Skip resets while the input of this render image is still loading. 
                        if (!pin.Equals(""))
                        {
                            ContextDataView cdv = _enclosing.getInputFromPinName(pin);
                            if (cdv != null && _enclosing.inputsLoading.containsKey(cdv))
                            {
                                continue;
                            }
                        }

                        if (change.context() == _enclosing.renderer3D.context())
                        {
                            int tag = change.tag();
                            switch (tag)
                            {
                                case ASPECT_INDEX_BOUNDS:
                                case ASPECT_INDEX_PIXELSIZE:
                                    // One event may carry both the bounds and the pixel-size
                                    // change. The flag runs the geometric resets once per event.
                                    if (!doSize)
                                    {
                                        doSize = true;
                                        _enclosing.resetSize(ds.getDataSet(), ri, change.context());
                                        _enclosing.resetCenter(ds.getDataSet(), ri, change.context());
                                        _enclosing.resetDisplayedArea(ds.getDataSet(), ri, change.context());
                                        _enclosing.resetOrientation(ds.getDataSet(), ri, change.context());
                                        _enclosing.resetThickness(ds.getDataSet(), ri, change.context());
                                    }
                                    break;
                                // These aspect indexes have no named constants here. They trigger
                                // the volume, pixel range and GL transform resets once per event.
                                case 12:
                                case 13:
                                case 15:
                                    if (!doOrientation)
                                    {
                                        doOrientation = true;
                                        _enclosing.resetVolumes(ds.getDataSet(), ri, change.context());
                                        _enclosing.resetPixelRange(ds.getDataSet(), ri, change.context());
                                        _enclosing.resetGLTrafos(ds.getDataSet(), ri, change.context());
                                    }
                                    break;
                                default:
                                    break;
                            }
                        }
                    }
                }
            }
        }

        public class RenderFinishListener : Renderer3D.FinishOperation.Listener
        {
            private readonly Render3DEngine _enclosing;

            public RenderFinishListener(Render3DEngine enclosing)
            {
                _enclosing = enclosing;
            }

            public virtual void occurred(DataSet image, Context context)
            {
                _enclosing.logger.debug("Render Finish for hash [" + image.GetHashCode() + "].");
                if (_enclosing.advanceImages.contains(image))
                {
                    _enclosing.logger.debug("Renderer3D operation finished for monitored image.");
                    Renderer3D.FinishOperation listener = (Renderer3D.FinishOperation)
                            image.aspects(_enclosing.renderer3D.context()).get(
                                RENDER_FINISH_OPERATION);
                    if (listener != null)
                    {
                        listener.removeListener(_enclosing.renderFinishSink);
                    }
                    _enclosing.advanceImages.remove(image);

                    // The input completes only when the last monitored image finishes. If it had
                    // not finished loading yet, it goes to the back of the queue so other inputs
                    // can advance.
                    if (_enclosing.advanceImages.size() == 0)
                    {
                        DataSet series = Render3dModel.getSeries(image);
                        DataView dv = (DataView) series.aspects(_enclosing.renderer3D.context()).get(
                                ASPECT_INDEX_INPUT_VIEW);
                        if (dv != null && dv is ContextDataView)
                        {
                            ContextDataView cdv = (ContextDataView) dv;
                            _enclosing.logger.debug("Source CDV is [" + cdv.GetHashCode() + "].");
                            if (_enclosing.inputsLoading.containsKey(cdv))
                            {
                                LoadOptimizer optimizer = (LoadOptimizer) _enclosing.inputsLoading.get(cdv);
                                if (optimizer.getLoadComplete())
                                {
                                    _enclosing.dequeue(cdv);
                                    _enclosing.inputLoaded(cdv);
                                }
                                else
                                {
                                    _enclosing.requeue(cdv);
                                }
                            }
                            else
                            {
                                _enclosing.logger.warning("Renderer3D operation finished but dataview not marked as loading...ignoring.");
                            }
                        }
                        else
                        {
                            _enclosing.logger.warning("Renderer3D operation finished but dataview null or incorrect type...ignoring.");
                        }
                    }
                    
                    // Auto window/level is applied at most once per image between load starts.
                    if (!_enclosing.imagesAutoWL.contains(image))
                    {
                        _enclosing.applyAutoWL((DataNode) image);
                    }
                }
                else
                {
                    _enclosing.logger.warning("Renderer3D operation finished for unmonitored image...ignoring.");
                }
            }
        }

        public class DeferredRenderFinishListener : Renderer3D.FinishOperation.Listener
        {
            private readonly Render3DEngine _enclosing;

            public DeferredRenderFinishListener(Render3DEngine enclosing)
            {
                _enclosing = enclosing;
            }

            public virtual void occurred(DataSet image, Context context)
            {
                _enclosing.logger.debug("Renderer3D operation finished for deferred image.");
                _enclosing.deferredListenerImages.remove(image);
                Renderer3D.FinishOperation listener = (Renderer3D.FinishOperation)
                        image.aspects(_enclosing.renderer3D.context()).get(
                            RENDER_FINISH_OPERATION);
                if (listener != null)
                {
                    listener.removeListener(_enclosing.deferredRenderFinishSink);
                }
                // This removes the mark that LoadOptimizer put on the image while its activation
                // was held.
                if (image.contains(DataDictionary.Attributes.optimizeVolume))
                {
                    image.remove(DataDictionary.Attributes.optimizeVolume);
                }
                else
                {
                    _enclosing.logger.warning("Could not find optimizeVolume tag.");
                }
                _enclosing.applyAutoWL((DataNode) image);
            }
        }

        public class ImageListener : StateChangeListener
        {
            private readonly Render3DEngine _enclosing;

            public ImageListener(Render3DEngine enclosing)
            {
                _enclosing = enclosing;
            }

            /// <summary> 
            /// Applies auto window/level to a waiting image once its pixel format 
            /// attributes have arrived. 
            /// </summary> 
            /// <param name="source">the image that changed</param> 
            /// <param name="e">the changes</param> 
            public virtual void occurred(Object source, StateChangeEvent e)
            {
                for (int n = 0; n < e.size(); n++)
                {
                    StateChangeInfo info = e.get(n);
                    if (info is AttributeStateChange)
                    {
                        AttributeStateChange change = (AttributeStateChange) info;
                        int tag = change.tag();
                        switch (tag)
                        {
                            case BITS_ALLOCATED:
                            case HIGH_BIT:
                                DataNode image = (DataNode) source;
                                if (_enclosing.waitingForAutoWL.contains(image))
                                {
                                    // Auto window/level waits until both BITS_ALLOCATED and
                                    // HIGH_BIT are present. Either change can be the one that
                                    // completes the pair.
                                    if (image.contains(BITS_ALLOCATED) && 
                                            image.contains(HIGH_BIT))
                                    {
                                        // Remove image from waiting list. 
                                        _enclosing.waitingForAutoWL.remove(image);
                                        image.removeListener(_enclosing.imageSink);
                                        // Apply autowl to the image. 
                                        _enclosing.applyAutoWL(image);
                                    }
                                }
                                break;
                            default:
                                break;
                        }
                    }
                }
            }
        }

        /// <summary> 
        /// General callback for ContextDataView on input PIN. 
        /// </summary> 
        public class InputPortListener : Portal.Listener
        {
            private readonly Render3DEngine _enclosing;

            public InputPortListener(Render3DEngine enclosing)
            {
                _enclosing = enclosing;
            }

            public virtual void connected(Pin pin)
            {
                _enclosing.logger.info("New input dataview connected to our associated Renderer3D on pin [" + pin.name() +
                            "].");
                _enclosing.watchInputPin(pin);
            }

            public virtual void disconnected(Pin pin)
            {
                _enclosing.logger.info("Input dataview disconnected from our associated Renderer3D from pin [" +
                            pin.name() + "].");
                _enclosing.unwatchInputPin(pin);
            }
        }

        /// <summary> 
        /// Callback interface for reporting when input data is advancing on the input pin. 
        /// </summary> 
        public class InputAdvancer : ContextDataView.Advancer
        {
            private readonly Render3DEngine _enclosing;

            public InputAdvancer(Render3DEngine enclosing)
            {
                _enclosing = enclosing;
            }

            public virtual void start(ContextDataView source)
            {
                _enclosing.logger.info("Advancer indicates input loading has started for ContextDataView on pin [" + 
                            _enclosing.getPinFromInput(source).name() + "].");
                _enclosing.loadStart(source);
            }

            public virtual void end(ContextDataView source)
            {
                _enclosing.logger.info("Advancer indicates input loading has completed for ContextDataView on pin [" +
                            _enclosing.getPinFromInput(source).name() + "].");
                _enclosing.loadEnd(source);
            }
        }

        /// <summary> 
        /// Callback interface for validating input data being sent on the input pin. 
        /// </summary> 
        public class InputValidator : ContextDataView.Validator
        {
            private readonly Render3DEngine _enclosing;

            public InputValidator(Render3DEngine enclosing)
            {
                _enclosing = enclosing;
            }

            public virtual List validate(List images)
            {
                // An invalid stack is replaced by an empty list rather than passed through
                // partially.
                return _enclosing.areImagesValid(images) ? images : new ArrayList();
            }
        }

        /// <summary> 
        /// Callback for input model load progress messages on the input pin, used when 
        /// this instance observes the inputs instead of acting as their advancer. 
        /// </summary> 
        public class InputModelListener : StateChangeListener
        {
            private readonly Render3DEngine _enclosing;

            public InputModelListener(Render3DEngine enclosing)
            {
                _enclosing = enclosing;
            }

            public virtual void occurred(Object source, StateChangeEvent e)
            {
                // Find the attribute update. 
                for (int n = 0; n < e.size(); n++)
                {
                    StateChangeInfo info = e.get(n);
                    if (info is AttributeStateChange)
                    {
                        AttributeStateChange change = (AttributeStateChange) info;
                        if (change.tag() == DataDictionary.Attributes.loadProgress)
                        {
                            DataSentry ds = (DataSentry) source;
                            ContextDataView cdv = _enclosing.getInputFromSentry(ds);

                            // First value of the load progress. 
                            int subs = ds.getDataSet().getIntAt(DataDictionary.Attributes.loadProgress, 
                                                                    0, 0);
                            // Second value of the load progress. 
                            int prog = ds.getDataSet().getIntAt(DataDictionary.Attributes.loadProgress, 
                                                                    1, 0);

                            if (cdv == null)
                            {
                                _enclosing.logger.warning("Callback for unknown ContextDataView received.");
                            }
                            else if (subs == 0)
                            {
                                // Progress start or end: call relevant method. 
                                if (prog != 0)
                                {
                                    _enclosing.logger.info("Progress indicates input loading has started for ContextDataView on pin [" +
                                                _enclosing.getPinFromInput(cdv).name() + "].");
                                    _enclosing.loadStart(cdv);
                                }
                                else
                                {
                                    _enclosing.logger.info("Progress indicates input loading has completed for ContextDataView on pin [" +
                                                _enclosing.getPinFromInput(cdv).name() + "].");
                                    _enclosing.loadEnd(cdv);
                                }
                            }
                            else
                            {
                                // Progress during load: reset the dependents once. 
                                if (_enclosing.inputsLoading.containsKey(cdv))
                                {
                                    _enclosing.logger.debug("Progress message, checking whether dependents should be reset.");
                                    LoadOptimizer optimizer = (LoadOptimizer) _enclosing.inputsLoading.get(cdv);
                                    optimizer.resetDependents();
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary> 
        /// Holds the state of one loading input and the optimizations applied to the 
        /// render images that depend on it while it loads. 
        /// </summary> 
        private class LoadOptimizer
        {
            private readonly Render3DEngine _enclosing;
            private ContextDataView cdv;
            private String cdvPinName;
            private bool resetDone;
            private bool loadComplete;
            private bool optimizeVolume;
            private bool optimizeReformat;
            private bool optimize2D;
            private bool optimize3D;
            private Map viewers2DHeld;

            private List undecorated;

            public LoadOptimizer(Render3DEngine enclosing, ContextDataView cdv)
            {
                _enclosing = enclosing;
                // The field stays null until after the debug line. The lookup below uses the
                // constructor argument, so the pin must already be registered in inputPinsWatched
                // when a LoadOptimizer is made.
                this.cdv = null;
                cdvPinName = null;
                resetDone = false;
                loadComplete = false;
                // These are the defaults used when there is no model: volumes and 2D viewers are
                // optimized, reformats and 3D decoration are not. A model value overrides each
                // one.
                optimizeVolume = true;
                optimizeReformat = false;
                optimize2D = true;
                optimize3D = false;
                viewers2DHeld = new HashMap();
                undecorated = new ArrayList();

                enclosing.logger.debug("LoadOptimizer created for [" + enclosing.getPinFromInput(cdv).name() + "].");
                
                this.cdv = cdv;
                // Dependents are later matched by this pin name against each series'
                // INSTANCE_INPUT_VIEW_PIN_NAME, not by view identity.
                cdvPinName = enclosing.getPinFromInput(cdv).name();

                if (enclosing.getModel() != null)
                {
                    optimizeVolume = enclosing.getModel().getIntAt(DataDictionary.Attributes.optimizeVolume, 0, optimizeVolume ? 1 : 0) != 0;
                    optimizeReformat = enclosing.getModel().getIntAt(DataDictionary.Attributes.optimizeReformat, 0, optimizeReformat ? 1 : 0) != 0;
                    optimize2D = enclosing.getModel().getIntAt(DataDictionary.Attributes.optimize2D, 0, optimize2D ? 1 : 0) != 0;
                    optimize3D = enclosing.getModel().getIntAt(DataDictionary.Attributes.optimize3D, 0, optimize3D ? 1 : 0) != 0;
                }
                initialize();
            }

            private List getDependents()
            {
                List dependents = new ArrayList();
                Iterator i = _enclosing.renderImagesWatched.keySet().iterator();
                while (i.hasNext())
                {
                    DataSentry sentry = (DataSentry) i.next();
                    if ((sentry.getDataSet().getStringAt(INSTANCE_INPUT_VIEW_PIN_NAME, 0, "")).Equals(cdvPinName))
                    {
                        dependents.add(sentry);
                    }
                }
                return dependents;
            }

            public virtual List getDependentImages()
            {
                ArrayList dependentImages = new ArrayList();
                Iterator i = getDependents().iterator();
                while (i.hasNext())
                {
                    DataSentry sentry = (DataSentry) i.next();
                    dependentImages.add(((ResetInfo)_enclosing.renderImagesWatched.get(sentry)).image());
                }
                return dependentImages;
            }

            private List getDeferredDependents()
            {
                List deferredDependents = new ArrayList();
                Iterator i = _enclosing.renderImagesWatched.entrySet().iterator();
                while (i.hasNext())
                {
                    Map.Entry entry = (Map.Entry) i.next();
                    DataSentry sentry = (DataSentry) entry.getKey();
                    ResetInfo ri = (ResetInfo) entry.getValue();
                    if (sentry.getDataSet().getStringAt(
                            INSTANCE_INPUT_VIEW_PIN_NAME, 0, "").Equals(cdvPinName)
                            && ri.getActivation() != null)
                    {
                        deferredDependents.add(sentry);
                    }
                }
                return deferredDependents;
            }

            public virtual bool isDependentDeferred(DataNode image)
            {
                Iterator i = getDeferredDependents().iterator();
                while (i.hasNext())
                {
                    DataSentry sentry = (DataSentry) i.next();
                    ResetInfo ri = (ResetInfo)_enclosing.renderImagesWatched.get(sentry);
                    if (image == ri.image())
                    {
                        return true;
                    }
                }
                return false;
            }

            public virtual void resetDependents()
            {
                // The reset runs once per load. Later progress messages and advance calls do
                // nothing until a new LoadOptimizer is created.
                if (!resetDone)
                {
                    Iterator i = getDependents().iterator();
                    while (i.hasNext())
                    {
                        DataSentry sentry = (DataSentry) i.next();
                        _enclosing.resetAll(sentry.getDataSet(), (ResetInfo) _enclosing.renderImagesWatched.get(sentry));
                    }
                    resetDone = true;
                }
            }

            private void initialize()
            {
                _enclosing.logger.debug("LoadOptimizer initializing for [" + cdvPinName + "].");
                
                if (optimize2D)
                {
                    _enclosing.logger.debug("Optimizing for 2D.");
                    // 2D viewers are disconnected from the input for the whole load and
                    // reconnected with their original tags in reinstate. Without that they would
                    // redraw on every slice that arrives.
                    viewers2DHeld.putAll(cdv.getViewers());
                    Iterator k = viewers2DHeld.keySet().iterator();
                    while (k.hasNext())
                    {
                        Viewer viewer = (Viewer) k.next();
                        viewer.port(DATA_PORT).disconnect(cdv);
                    }
                }

                // Only the first reformat found on this input keeps its activation, so one
                // reformat still updates during the load. Which one is first depends on map
                // iteration order.
                bool firstReformatKept = false;
                Iterator i = _enclosing.renderImagesWatched.entrySet().iterator();
                while (i.hasNext())
                {
                    Map.Entry entry = (Map.Entry) i.next();
                    DataSentry sentry = (DataSentry) entry.getKey();
                    ResetInfo info = (ResetInfo) entry.getValue();
                    if ((sentry.getDataSet().getStringAt(INSTANCE_INPUT_VIEW_PIN_NAME, 0, ""))
                        .Equals(cdvPinName))
                    {
                        _enclosing.logger.debug("Found dependent on [" + info.pinName() + ", " + 
                                     info.point().ToString() + "].");
                        TransientDataView dv = null;
                        if (info.dataView() is TransientDataView)
                        {
                            dv = (TransientDataView) info.dataView();
                        }
                        if (optimizeVolume && dv != null)
                        {
                            _enclosing.logger.debug("Optimizing for Volume.");
                            DataSet series = info.image().getDataSetAt(IMAGE_RENDER_SERIES, 0);
                            if (series != null && 
                                    series.getStringAt(RENDER_SERIES_STYLE, 0, "")
                                    .Equals(RENDER_SERIES_STYLE_VOLUME))
                            {
                                // Remove the volume activation this image is the target of.      
                                _enclosing.logger.info("Removing activation for [" + info.pinName() + ", " + 
                                             info.point().ToString() + "].");
                                // removeActivation returns null when no matching activation
                                // exists. In that case the image is not treated as deferred,
                                // because deferred means a non-null activation.
                                info.setActivation(_enclosing.removeActivation(sentry, info.dataView(), info.point()));
                                // Mark the image as optimized. 
                                if (info.image().contains(DataDictionary.Attributes.optimizeVolume))
                                {
                                    _enclosing.logger.warning("optimizeVolume tag already on image.");
                                }
                                else
                                {
                                    info.image().setAt(DataDictionary.Attributes.optimizeVolume, 0, 1);
                                }
                            }
                        }
                        if (optimizeReformat && dv != null)
                        {
                            _enclosing.logger.debug("Optimizing for Reformat.");
                            DataSet series = info.image().getDataSetAt(IMAGE_RENDER_SERIES, 0);
                            if (series != null && 
                                    series.getStringAt(RENDER_SERIES_STYLE, 0, "")
                                        .Equals(RENDER_SERIES_STYLE_REFORMAT))
                            {
                                // The first reformat stays active; the activations of the others are removed.      
                                if (!firstReformatKept)
                                {
                                    firstReformatKept = true;
                                }
                                else
                                {
                                    _enclosing.logger.info("Removing activation for [" + info.pinName() + ", " +
                                                 info.point().ToString() + "].");
                                    info.setActivation(_enclosing.removeActivation(sentry, info.dataView(), info.point()));
                                    // Mark the image as optimized. 
                                    if (info.image().contains(DataDictionary.Attributes.optimizeReformat))
                                    {
                                        _enclosing.logger.warning("optimizeReformat tag already on image.");
                                    }
                                    else
                                    {
                                        info.image().setAt(DataDictionary.Attributes.optimizeReformat, 0, 1);
                                    }
                                }
                            }
                        }
                        // Each transient view is undecorated once even when several of its images
                        // depend on this input. reinstate decorates each one exactly once.
                        if (optimize3D && dv != null && !undecorated.contains(dv))
                        {
                            _enclosing.logger.debug("Optimizing for 3D.");
                            dv.undecorate();
                            undecorated.add(dv);
                        }

                        DataNode image = info.image();
                        Renderer3D.FinishOperation listener = (Renderer3D.FinishOperation)
                                image.aspects(_enclosing.renderer3D.context()).get(
                            RENDER_FINISH_OPERATION);
                        if (listener != null)
                        {
                            // A pending deferred-finish listener from an earlier reset is dropped.
                            // The image is about to be deferred again, and the listener would
                            // otherwise apply auto window/level mid-load.
                            if (_enclosing.deferredListenerImages.contains(image))
                            {
                                listener.removeListener(_enclosing.deferredRenderFinishSink);
                                _enclosing.deferredListenerImages.remove(image);
                            }
                        }
                    }
                }
            }

            public virtual void dependentAddedDuringLoad(DataSentry sentry, ResetInfo ri)
            {
                _enclosing.logger.debug("Dependent [" + ri.image().GetHashCode() + "] added during load.");
                TransientDataView dv = null;
                if (ri.dataView() is TransientDataView)
                {
                    dv = (TransientDataView) ri.dataView();
                }
                if (optimizeVolume && dv != null)
                {
                    _enclosing.logger.debug("Dependent added is a volume.");
                    // A dependent that already has its activation held is left alone, so an
                    // activation is never removed twice and lost.
                    if (ri.getActivation() == null)
                    {
                        DataSet series = ri.image().getDataSetAt(IMAGE_RENDER_SERIES, 0);
                        if (series != null && 
                                series.getStringAt(RENDER_SERIES_STYLE, 0, "")
                                .Equals(RENDER_SERIES_STYLE_VOLUME))
                        {
                            // Remove the volume activation this image is the target of.      
                            _enclosing.logger.info("Removing activation for [" + ri.pinName() + ", " + 
                                         ri.point().ToString() + "].");
                            ri.setActivation(_enclosing.removeActivation(sentry, ri.dataView(), ri.point()));
                            // Mark the image as optimized. 
                            if (ri.image().contains(DataDictionary.Attributes.optimizeVolume))
                            {
                                _enclosing.logger.warning("optimizeVolume tag already on image.");
                            }
                            else
                            {
                                ri.image().setAt(DataDictionary.Attributes.optimizeVolume, 0, 1);
                            }
                        }
                    }
                    else
                    {
                        _enclosing.logger.debug("Already optimized, doing nothing.");
                    }
                }
            }

            public virtual void reinstate()
            {
                Iterator i = viewers2DHeld.entrySet().iterator();
                while (i.hasNext())
                {
                    Map.Entry entry = (Map.Entry) i.next();
                    Viewer viewer = (Viewer) entry.getKey();
                    Object tag = entry.getValue();
                    viewer.port(DATA_PORT).connect((String) tag, cdv);
                }
                viewers2DHeld.clear();

                Iterator j = undecorated.iterator();
                while (j.hasNext())
                {
                    TransientDataView dv = (TransientDataView) j.next();
                    dv.decorate();
                }
                undecorated.clear();

                // Copy the list, as reinstating changes the deferred dependents. 
                List deferredDependents = new ArrayList(getDeferredDependents());
                _enclosing.logger.debug("Reinstate found [" + deferredDependents.size() + "] entries in deferredDependents.");
                
                Iterator k = deferredDependents.iterator();
                while (k.hasNext())
                {
                    DataSentry sentry = (DataSentry) k.next();
                    ResetInfo ri = (ResetInfo) _enclosing.renderImagesWatched.get(sentry);
                    DataSet series = ri.image().getDataSetAt(IMAGE_RENDER_SERIES, 0);
                    if (series != null && 
                            series.getStringAt(RENDER_SERIES_STYLE, 0, "")
                            .Equals(RENDER_SERIES_STYLE_VOLUME) && 
                            _enclosing.getModel() != null &&
                            _enclosing.getModel().contains(DataDictionary.Attributes.minMatrixForInteractivity))
                    {
                        int[] minMatrixForInteractivity = (int[])_enclosing.getModel().get(
                                DataDictionary.Attributes.minMatrixForInteractivity).toArray();
                        // minMatrixForInteractivity must hold exactly {rows, cols}. A source
                        // matrix smaller in either dimension gets interactivity 1.0, otherwise 0.
                        // For example, with {256, 256}, a 128 x 512 source gives 1.0.
                        if (minMatrixForInteractivity != null && minMatrixForInteractivity.Length == 2)
                        {
                            DataNode sourceImage = Render3dImageSource.getSourceImage(ri.image());
                            if (sourceImage != null)
                            {
                                int rows = sourceImage.getIntAt(ROWS, 0);
                                int cols = sourceImage.getIntAt(COLUMNS, 0);
                                if (rows < minMatrixForInteractivity[0] || cols < minMatrixForInteractivity[1])
                                {
                                    setInteractivity(ri.image(), 1.0);
                                }
                                else
                                {
                                    setInteractivity(ri.image(), 0);
                                }
                            }
                        }
                        else
                        {
                            _enclosing.logger.warning("minMatrixForInteractivity size is invalid.");
                        }
                    }
                    _enclosing.logger.debug("Reinstating [" + ri.pinName() + ", " + ri.point().ToString() + "].");
                    DataSet act = ri.getActivation();
                    // The activation is cleared before it is re-added. addActivation shares the
                    // slice stack again, and share skips any sentry that still holds an
                    // activation.
                    ri.setActivation(null);
                    _enclosing.addActivation(sentry, act);
                    if (optimizeReformat)
                    {
                        if (ri.image().contains(DataDictionary.Attributes.optimizeReformat))
                        {
                            ri.image().remove(DataDictionary.Attributes.optimizeReformat);
                        }
                        else
                        {
                            _enclosing.logger.warning("Could not find optimizeReformat tag.");
                        }
                    }
                    // The image is reset after reactivation, because resetReady refuses to reset
                    // while the image is still deferred.
                    _enclosing.resetAll(sentry.getDataSet(), ri);
                    DataNode image = ri.image();
                    Renderer3D.FinishOperation listener = (Renderer3D.FinishOperation)
                            image.aspects(_enclosing.renderer3D.context()).get(
                            RENDER_FINISH_OPERATION);
                    if (listener != null)
                    {
                        // The listener is added once per image. DeferredRenderFinishListener then
                        // removes the optimizeVolume mark and applies auto window/level when the
                        // first render finishes.
                        if (!_enclosing.deferredListenerImages.contains(image))
                        {
                            listener.addListener(_enclosing.deferredRenderFinishSink);
                            _enclosing.deferredListenerImages.add(image);
                        }
                    }
                }
            }

            private void setInteractivity(DataSet image, double value)
            {
                DataSet series = image.getDataSetAt(IMAGE_RENDER_SERIES, 0);
                if (series != null)
                {
                    series.setAt(RENDER_SERIES_INTERACTIVITY, 0, value); 
                }
            }

            public virtual void setLoadComplete(bool loadComplete)
            {
                this.loadComplete = loadComplete;
            }

            public virtual bool getLoadComplete()
            {
                return loadComplete;
            }
        }
    }
}
