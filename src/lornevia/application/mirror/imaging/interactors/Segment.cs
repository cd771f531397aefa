/*
 * Lets the user draw on the active editable layer of an image's presentation state, as a generated
 * contour (Segment) or as text (TextInteractor). For Segment, a press creates a two-point polyline
 * graphic inside a graphic annotation, and the generation parameters are built once per gesture.
 * ContourUtils then generates the contour and reports back through ContourListener, which may
 * start a new generation for the newest mouse position, select the result and post a
 * lesion-manager update through the postmaster. The fields inProgress, mouseMoved and
 * interactionComplete are shared between action and that callback, and they keep live mode to one
 * outstanding generation at a time. TextInteractor limits the inherited Text behaviour to
 * annotations on the active layer and refreshes marker attributes when the model's selection
 * changes. Both keep a LayerManager (Segment also a LesionManager) while its pin is attached and
 * drop it on detach.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using lornevia.application.core.interfaces;
using lornevia.application.core.utilities;
using lornevia.application.data;
using lornevia.application.data.utilities;
using lornevia.application.imaging.interactors;
using lornevia.application.imaging.utilities;
using lornevia.application.mirror.data.utilities;
using lornevia.application.mirror.imaging.utilities;
using lornevia.core;
using lornevia.data;
using lornevia.data.dicom;
using lornevia.data.model;
using lornevia.imaging;
using lornevia.imaging.viewer;
using lornevia.toolkit;
using lornevia.util;
using Point = java.awt.Point;
using Point2D = java.awt.geom.Point2D;
using Runnable = java.lang.Runnable;

namespace lornevia.application.mirror.imaging.interactors
{
    /// <summary>
    /// Interactor that turns a press, drag and release into a contour on the active layer, either
    /// from a drawn line (draw mode) or by regenerating point to point as the mouse moves (live
    /// mode).
    /// </summary>
    public class Segment : KernelInteractorExt, Attachable
    {
        /// <summary>
        /// Aspect keys that link data sets to related objects through aspects(context).
        /// ContourPendingAspect is set on the annotation under the ContourUtils instance while a
        /// contour is outstanding.
        /// </summary>
        private const int GraphicAnnotationAspect = 800;
        private const int ImageAspect = 806;
        private const int PresentationAspect = 807;
        private const int ViewerAspect = 809;
        private const int ContourPendingAspect = 1;

        /// <summary>
        /// Attribute tags used with setAt, set and getStringAt on the graphic, annotation, layer
        /// and configuration data sets.
        /// </summary>
        private const int GraphicLayerTag = 7340034;
        private const int GraphicAnnotationUnitsTag = 7340037;
        private const int GraphicObjectSequenceTag = 7340041;
        private const int GraphicDimensionsTag = 7340064;
        private const int NumberOfGraphicPointsTag = 7340065;
        private const int GraphicDataTag = 7340066;
        private const int GraphicTypeTag = 7340067;
        private const int GraphicLayerSequenceTag = 7340128;
        private const int GraphicLayerOrderTag = 7340130;
        private const int GraphicLayerDisplayRgbTag = 7340135;
        private const int LineStyleTag = 536940614;
        private const int LineColorTag = 536940629;
        private const int LineShapeTag = 536940657;
        private const int AnnotationKindTag = 1695094784;
        private const int PropertyValueTag = 1074221074;

        /// <summary>
        /// The annotation and graphic of the current gesture; beginDraw sets them and reset clears
        /// them.
        /// </summary>
        private DataSet graphicAnnotation;
        private DataSet graphic;
        /// <summary>
        /// Latest image point recorded while a live generation was running; it becomes the end
        /// point of the next generation.
        /// </summary>
        private Point2D mousePosition;
        /// <summary>
        /// Image point of the press, the fixed anchor of every line and live generation in a
        /// gesture.
        /// </summary>
        private Point2D startImagePoint;
        private int tolerance;
        private int defaultColor;
        /// <summary>
        /// Set at #start when no editable layer exists; it makes #continue do nothing and #stop
        /// show a warning.
        /// </summary>
        private bool invalidLayer;
        private readonly ContextAspectFactory contextAspect;
        private lornevia.application.core.interfaces.Logger logger;
        private LesionManager lesionManager;
        private LayerManager layerManager;
        private Postmaster postmaster;
        /// <summary>
        /// True while a contour generation is outstanding; ContourListener clears it.
        /// </summary>
        private bool inProgress;
        /// <summary>
        /// True when a newer mouse position arrived during a running generation, so the listener
        /// must start another.
        /// </summary>
        private bool mouseMoved;
        /// <summary>
        /// False between an accepted #start and #stop; the listener selects, registers and resets
        /// only when it is true.
        /// </summary>
        private bool interactionComplete;
        private ContextAspectFactory imagingContext;
        /// <summary>
        /// Built once per gesture by prepareSegmentation and cleared by reset.
        /// </summary>
        private ContourUtils.GenerationParameters generationParams;
        /// <summary>
        /// One-element array that serves both as the lock object and as the lazily filled template
        /// cache.
        /// </summary>
        private static readonly DataSet[] _template = new DataSet[1];
        private string layerName;
        private ContourUtils.Listener listener;

        /// <summary>
        /// Mode names that action compares case-insensitively; any mode other than live is handled
        /// as draw.
        /// </summary>
        public class Mode
        {
            public const string draw = "draw";
            public const string live = "live";

            private Segment segment;

            public Mode(Segment segment)
            {
                this.segment = segment;
            }
        }

        /// <summary>
        /// Runs one point-to-point generation. ContourListener posts it when the mouse moved while
        /// the previous generation ran.
        /// </summary>
        public class LiveSegmentor : Runnable
        {
            private Point2D startPoint;
            private Point2D endPoint;
            private string layerName;
            private Segment owner;

            public LiveSegmentor(Segment owner, Point2D startPoint, Point2D endPoint, string layerName)
            {
                this.owner = owner;
                this.startPoint = startPoint;
                this.endPoint = endPoint;
                this.layerName = layerName;
            }

            public virtual void run()
            {
                // Reads owner.generationParams and owner.listener when it runs, not when it is
                // constructed.
                ContourUtils.getInstance().generateContour(owner.generationParams, startPoint, endPoint, owner.listener, layerName);
            }
        }

        /// <summary>
        /// Posted after the final contour; it updates the overlay data and adds the lesion for the
        /// annotation and graphic.
        /// </summary>
        private class LesionManagerUpdater : Runnable
        {
            private DataSet graphic;
            private DataSet graphicAnnotation;
            private Segment owner;

            public LesionManagerUpdater(Segment owner, DataSet graphicAnnotation, DataSet graphic)
            {
                this.owner = owner;
                this.graphicAnnotation = graphicAnnotation;
                this.graphic = graphic;
            }

            public virtual void run()
            {
                // The viewer comes from the aspect that beginDraw stored on the annotation under
                // the annotation itself; image and presentation are read under that viewer's
                // context.
                Viewer viewer = (Viewer)graphicAnnotation.getAspect(graphicAnnotation, ViewerAspect);
                DataView view = ImageUtils.getFirstDataView(viewer);
                ContextAspectFactory context = (ContextAspectFactory)viewer.context();
                DataNode image = (DataNode)graphic.aspects(context).get(ImageAspect);
                DataNode presentation = (DataNode)graphic.aspects(context).get(PresentationAspect);
                // An annotation without a layer id gives an empty string here.
                string layerId = graphicAnnotation.getStringAt(GraphicLayerTag, 0, "");
                OverlayData.update(context, image, presentation, layerId, ContourUtils.getContourNumber(graphic));
                owner.lesionManager.addLesion(view, graphicAnnotation, graphic);
            }
        }

        /// <summary>
        /// Callback from ContourUtils that ends one generation and decides whether to regenerate,
        /// finish or wait.
        /// </summary>
        public class ContourListener : ContourUtils.Listener
        {
            private Segment owner;

            public ContourListener(Segment owner)
            {
                this.owner = owner;
            }

            public virtual void contourGenerated(DataSet tmpGraphic)
            {
                // The finally clears inProgress even if selecting or updating throws, so a later
                // mouse move can still start a generation.
                try
                {
                    if (tmpGraphic != null)
                    {
                        KernelInteractor interactor = owner.getGraphicInteractor(tmpGraphic);
                        // The new contour is selected only after release, so intermediate live
                        // results stay unselected.
                        if (interactor != null && owner.interactionComplete)
                            GraphicUtils.selectOverlay(interactor.getModel(), tmpGraphic);
                    }
                    // Marks the annotation as a contour and removes the pending flag that
                    // beginDraw set.
                    owner.graphicAnnotation.setAt(AnnotationKindTag, 0, "contour");
                    owner.graphicAnnotation.aspects(ContourUtils.getInstance()).remove(ContourPendingAspect);
                    // The lesion update needs a finished gesture, an attached lesion manager and
                    // an image on which that manager allows measurements; it is deferred through
                    // the postmaster.
                    if (owner.interactionComplete && owner.lesionManager != null)
                    {
                        DataNode image = (DataNode)owner.graphic.aspects(owner.contextAspect).get(ImageAspect);
                        if (owner.lesionManager.allowMeasurementsOnImage(image))
                            owner.postmaster.post(new LesionManagerUpdater(owner, owner.graphicAnnotation, owner.graphic));
                    }
                }
                finally
                {
                    owner.inProgress = false;
                }
                // A newer position recorded during this generation starts another one from the
                // press point to that position; this can happen after release too, so the release
                // point gets its own generation. If nothing moved and the gesture is over, the
                // state is reset. Otherwise the state is kept until the next move.
                if (owner.mouseMoved)
                {
                    owner.inProgress = true;
                    owner.mouseMoved = false;
                    owner.postmaster.post(new LiveSegmentor(owner, owner.startImagePoint, owner.mousePosition, owner.layerName));
                }
                else if (owner.interactionComplete)
                {
                    owner.reset();
                }
            }
        }

        /// <summary>
        /// Both context fields are bound from "#ImagingContext"; the postmaster is taken from that
        /// context. interactionComplete starts true, matching the idle state.
        /// </summary>
        public Segment()
        {
            tolerance = 5;
            defaultColor = ImagingUtility.dicomRGB(255, 153, 0);
            lesionManager = null;
            layerManager = null;
            inProgress = false;
            mouseMoved = false;
            interactionComplete = true;
            generationParams = null;
            layerName = null;
            listener = new ContourListener(this);
            contextAspect = (ContextAspectFactory)ContextBroker.bindToObject("#ImagingContext");
            postmaster = (Postmaster)contextAspect.get("#Postmaster");
            logger = Log.getLogger(this);
            imagingContext = (ContextAspectFactory)ContextBroker.bindToObject("#ImagingContext");
        }

        /// <summary>
        /// Keeps the pin's actor if it is a LesionManager or a LayerManager; any other actor is
        /// ignored.
        /// </summary>
        public override void attached(Pin pin)
        {
            base.attached(pin);
            Portal actor = pin.port().actor;
            if (actor is LesionManager)
                lesionManager = (LesionManager)actor;
            else if (actor is LayerManager)
                layerManager = (LayerManager)actor;
        }

        /// <summary>
        /// A manager is cleared only when the detached actor is the same instance that is held.
        /// </summary>
        public override void detached(Pin pin)
        {
            base.detached(pin);
            Portal actor = pin.port().actor;
            if (actor is LesionManager && actor == (object)lesionManager)
                lesionManager = null;
            else if (actor is LayerManager && actor == (object)layerManager)
                layerManager = null;
        }

        /// <summary>
        /// Loads the template once under the lock and returns a copy on each call, so callers can
        /// change their copy without touching the cache.
        /// </summary>
        public static DataSet template()
        {
            lock (_template)
            {
                if (_template[0] == null)
                    _template[0] = Preference.getTemplate(java.lang.Class.FromType(typeof(Segment)), "Segment.model", "Segment.graft", "resources/Segment.xml");
            }
            return (DataSet)_template[0].copy();
        }

        /// <summary>
        /// Completes the interactor model from the template.
        /// </summary>
        public override DataSet complete(DataSet model)
        {
            // Completes the model against a fresh template copy.
            return KernelInteractorExt.complete(model, template());
        }

        /// <summary>
        /// A press starts a rough measurement line on the active layer. In draw mode the line
        /// follows the mouse and the contour is generated from it on release; in live mode a
        /// contour is generated from the press to each new mouse position, the last one on release
        /// (which also registers it with the lesion manager). Without an editable layer nothing is
        /// drawn and the user is warned on release. Always returns false.
        /// </summary>
        public override bool action(string mode, string phase)
        {
            // Events that are not mouse events are ignored.
            lornevia.imaging.viewer.events.MouseEvent e = getEvent() as lornevia.imaging.viewer.events.MouseEvent;
            if (e == null)
                return false;
            // Cell coordinates are converted to image coordinates; every point stored in the
            // graphic is in image space.
            Point2D imagePoint = e.cell().cellToImage(new Point(e.getCellX(), e.getCellY()));
            bool live = string.Equals(mode, Mode.live, StringComparison.OrdinalIgnoreCase);
            if (string.Equals(phase, "#start", StringComparison.OrdinalIgnoreCase))
            {
                // Clears any state left from an earlier gesture before the layer check.
                reset();
                string layerId = getLayerId();
                invalidLayer = layerId == null;
                if (invalidLayer)
                    return false;
                interactionComplete = false;
                // layerManager is non-null here, because getLayerId returns an id only when a
                // manager is attached.
                layerName = layerManager.getLayerName(layerId);
                mousePosition = imagePoint;
                // Starts with a zero-length line at the press point.
                graphic = beginDraw(imagePoint, imagePoint);
                // Must follow beginDraw, because the parameters need the annotation and graphic it
                // creates.
                prepareSegmentation();
            }
            else if (string.Equals(phase, "#continue", StringComparison.OrdinalIgnoreCase))
            {
                if (invalidLayer || graphic == null)
                    return false;
                if (live)
                    continueLive(imagePoint);
                else
                    continueDraw(imagePoint);
            }
            else if (string.Equals(phase, "#stop", StringComparison.OrdinalIgnoreCase))
            {
                // The invalid-layer warning is shown only on release, so there is one warning per
                // gesture.
                if (invalidLayer)
                {
                    LocaleResourceManager resources = (LocaleResourceManager)ContextBroker.bindToObject("#LocaleResourceManager");
                    UiUtils.displayWarning(resources.getStringResource(Assembly.GetExecutingAssembly(), "lornevia.application.mirror.imaging.interactors.resources.ImagingInteractRes", "InvalidLayerMsg"));
                    return false;
                }
                if (graphic == null)
                    return false;
                // Set before the last update so the listener of the final generation selects,
                // registers and resets.
                interactionComplete = true;
                if (live)
                    continueLive(imagePoint);
                else
                {
                    // In draw mode the line end is set to the release point before endDraw
                    // generates from the whole line.
                    continueDraw(imagePoint);
                    endDraw();
                }
            }
            return false;
        }

        /// <summary>
        /// Declines with null unless there are an image, a presentation and a source series, the
        /// user role allows drawing measurements and a layer manager is attached.
        /// </summary>
        public override string solicit(string[] candidates)
        {
            DataNode image = this.image();
            if (image == null || this.presentation() == null || DataModelUtil.getSourceSeriesFromImage(image) == null)
                return null;
            UserRoleManager userRoleManager = (UserRoleManager)ContextBroker.bindToObject("#UserRoleManager");
            if (!userRoleManager.getModel().getBooleanAt(UserRoleManager.Model.drawMeasurements, 0, false) || layerManager == null)
                return null;
            return base.solicit(candidates);
        }

        /// <summary>
        /// Builds a two-point POLYLINE graphic from startPoint to endPoint inside the
        /// presentation's graphic annotation. Before that, setLayer ensures the active layer exists
        /// and assigns it to the annotation. The graphic's attributes are written inside one
        /// begin/end update.
        /// </summary>
        public virtual DataSet beginDraw(Point2D startPoint, Point2D endPoint)
        {
            DataSet presentation = this.presentation();
            DataNode image = this.image();
            graphicAnnotation = GraphicUtils.getGraphicAnnotation(presentation);
            setLayer(presentation, image, graphicAnnotation);
            DataSet newGraphic = ContextBroker.infospace().createDataSet(Dicom.Graphic);
            newGraphic.beginUpdate();
            try
            {
                newGraphic.aspects(contextAspect).set(PresentationAspect, presentation);
                newGraphic.aspects(contextAspect).set(ImageAspect, image);
                newGraphic.aspects(contextAspect).set(GraphicAnnotationAspect, graphicAnnotation);
                // This viewer link is read later by getGraphicInteractor and LesionManagerUpdater.
                graphicAnnotation.aspects(graphicAnnotation).set(ViewerAspect, this.getViewer());
                int color = getColor();
                newGraphic.setAt(LineStyleTag, 0, "SOLID");
                newGraphic.setAt(LineColorTag, 0, color);
                newGraphic.setAt(GraphicTypeTag, 0, "POLYLINE");
                newGraphic.setAt(LineShapeTag, 0, "LINE");
                // GraphicData holds x1, y1, x2, y2; a press at (12.5, 40) gives [12.5, 40, 12.5,
                // 40].
                float[] points = new float[4];
                points[0] = (float)startPoint.getX();
                points[1] = (float)startPoint.getY();
                points[2] = (float)endPoint.getX();
                points[3] = (float)endPoint.getY();
                newGraphic.set(GraphicDataTag, points);
                startImagePoint = startPoint;
                newGraphic.aspects(contextAspect).set(GraphicAnnotationAspect, graphicAnnotation);
                newGraphic.setAt(GraphicAnnotationUnitsTag, 0, "PIXEL");
                newGraphic.setAt(GraphicDimensionsTag, 0, 2);
                newGraphic.setAt(NumberOfGraphicPointsTag, 0, 2);
                // Removed again by ContourListener when the contour arrives.
                graphicAnnotation.setAspect(ContourUtils.getInstance(), ContourPendingAspect, new java.lang.Boolean(true));
            }
            finally
            {
                newGraphic.endUpdate();
            }
            // The graphic is added to the annotation's object sequence only after its own update
            // batch is closed.
            graphicAnnotation.beginUpdate();
            try
            {
                graphicAnnotation.add(GraphicObjectSequenceTag, newGraphic);
                graphicAnnotation.setAt(PrivateAttributes.graphicAnnotationType, 0, 0);
            }
            finally
            {
                graphicAnnotation.endUpdate();
            }
            return newGraphic;
        }

        /// <summary>
        /// Marks a generation as outstanding, then generates from the drawn line graphic instead of
        /// from two points.
        /// </summary>
        private void endDraw()
        {
            inProgress = true;
            ContourUtils.getInstance().generateContour(generationParams, graphic, listener, layerName);
        }

        /// <summary>
        /// Returns without parameters if image, presentation, annotation or graphic is missing. The
        /// parameters are kept for the rest of the gesture, and lesionManager may be null.
        /// </summary>
        public virtual void prepareSegmentation()
        {
            if (this.image() == null || this.presentation() == null || graphicAnnotation == null || graphic == null)
                return;
            if (generationParams == null)
                generationParams = new ContourUtils.GenerationParameters(this.image(), this.presentation(), graphicAnnotation, graphic, "snake1", lesionManager);
        }

        /// <summary>
        /// Starts a generation when none is running. While one runs, it only records the latest
        /// point. Example: press at (10,10), move to (20,20) starts generation A; moves to (25,25)
        /// and (30,30) during A only store (30,30); A's callback starts (10,10)-(30,30); a release
        /// at (32,32) during that one stores (32,32); the next callback starts (10,10)-(32,32); its
        /// callback resets.
        /// </summary>
        private void continueLive(Point2D imagePoint)
        {
            if (inProgress)
            {
                // A point within the epsilon of the stored one is ignored and does not set
                // mouseMoved.
                if (closeEnough(imagePoint, mousePosition))
                    return;
                mouseMoved = true;
                mousePosition = imagePoint;
            }
            else
            {
                inProgress = true;
                mouseMoved = false;
                ContourUtils.getInstance().generateContour(generationParams, startImagePoint, imagePoint, listener, layerName);
            }
        }

        /// <summary>
        /// Overwrites the first four GraphicData values with the anchor and the current point, then
        /// writes the array back so the graphic updates. beginDraw always creates four values.
        /// </summary>
        private void continueDraw(Point2D imagePoint)
        {
            logger.debug("continueDraw " + startImagePoint.getX() + " " + startImagePoint.getY() + " " + imagePoint.getX() + " " + imagePoint.getY());
            float[] points = (float[])graphic.get(GraphicDataTag).toArray();
            points[0] = (float)startImagePoint.getX();
            points[1] = (float)startImagePoint.getY();
            points[2] = (float)imagePoint.getX();
            points[3] = (float)imagePoint.getY();
            graphic.set(GraphicDataTag, points);
        }

        /// <summary>
        /// Returns the gesture fields to the idle values the constructor sets.
        /// </summary>
        private void reset()
        {
            graphic = null;
            graphicAnnotation = null;
            generationParams = null;
            layerName = null;
            mouseMoved = false;
            inProgress = false;
            interactionComplete = true;
        }

        /// <summary>
        /// Compares each axis separately against 0.0001: (10.00005, 20) is close to (10, 20), but
        /// (10.001, 20) is not.
        /// </summary>
        private bool closeEnough(Point2D pt1, Point2D pt2)
        {
            float epsilon = 0.0001f;
            return Math.Abs(pt1.getX() - pt2.getX()) < epsilon && Math.Abs(pt1.getY() - pt2.getY()) < epsilon;
        }

        /// <summary>
        /// Gives the active layer id only when a layer manager is attached and the active layer is
        /// editable for the active user; null means drawing is not allowed.
        /// </summary>
        private string getLayerId()
        {
            if (layerManager != null && layerManager.getEditable(layerManager.getActiveLayerName(), layerManager.getActiveUserName()))
                return layerManager.getActiveLayerId();
            return null;
        }

        /// <summary>
        /// Uses the first "#colour" configuration property in the model that has a value; with no
        /// such property or an empty one, it falls back to defaultColor.
        /// </summary>
        private int getColor()
        {
            DataEntity[] properties = this.getModel().select(".//config:Property[config:name='#colour']");
            if (properties != null && properties.Length > 0)
            {
                DataSet property = (DataSet)properties[0];
                if (property.contains(PropertyValueTag) && property.sizeOf(PropertyValueTag) > 0)
                    return property.getIntAt(PropertyValueTag, 0);
            }
            return defaultColor;
        }

        /// <summary>
        /// With an editable layer, creates the GraphicLayer in the presentation if no layer with
        /// that id exists (order 1, display RGB values set), then tags the annotation with the id.
        /// Without one, nothing changes.
        /// </summary>
        private void setLayer(DataSet presentation, DataNode image, DataSet annotation)
        {
            string layerId = getLayerId();
            if (layerId != null)
            {
                DataEntity[] layers = presentation.select(".//dicom:GraphicLayer[dicom:graphicLayer='" + layerId + "']");
                if (layers == null || layers.Length == 0)
                {
                    DataSet layer = ContextBroker.infospace().createDataSet(Dicom.GraphicLayer);
                    layer.setAt(GraphicLayerTag, 0, layerId);
                    layer.setAt(GraphicLayerOrderTag, 0, 1);
                    layer.setAt(GraphicLayerDisplayRgbTag, 0, 65535);
                    layer.setAt(GraphicLayerDisplayRgbTag, 1, 65535);
                    layer.setAt(GraphicLayerDisplayRgbTag, 2, 65535);
                    presentation.add(GraphicLayerSequenceTag, layer);
                }
                annotation.setAt(GraphicLayerTag, 0, layerId);
            }
        }

        /// <summary>
        /// Follows graphic to annotation to viewer through their aspects, then returns the first
        /// interactor-port wire that is a graphic annotation interactor. It returns null if any
        /// link is missing.
        /// </summary>
        private KernelInteractor getGraphicInteractor(DataSet graphic)
        {
            DataSet annotation = (DataSet)graphic.getAspect(contextAspect, GraphicAnnotationAspect);
            if (annotation != null)
            {
                Viewer viewer = (Viewer)annotation.getAspect(annotation, ViewerAspect);
                if (viewer != null)
                {
                    for (int i = 0; i < viewer.port("#InteractorPort").count(); i++)
                    {
                        Pin pin = viewer.port("#InteractorPort").pin(i);
                        object wired = pin.wire();
                        if (ImageUtils.isGraphicAnnotationInteractor(wired))
                            return (KernelInteractor)wired;
                    }
                }
            }
            return null;
        }
    }

    /// <summary>
    /// Text interactor restricted to the active editable layer: texts are found, created and
    /// coloured only there, and marker attributes follow selection changes.
    /// </summary>
    public class TextInteractor : Text, Attachable
    {
        private const int MarkerAspect = 801;
        private const int SelectionAspect = 803;
        private const int GraphicAnnotationAspect = 800;
        private const int ImageAspect = 806;
        private const int PresentationAspect = 807;

        private const int GraphicLayerTag = 7340034;
        private const int TextObjectSequenceTag = 7340040;
        private const int GraphicLayerSequenceTag = 7340128;
        private const int GraphicLayerOrderTag = 7340130;
        private const int GraphicLayerDisplayRgbTag = 7340135;
        private const int TextColorTag = 536940707;
        private const int PropertyValueTag = 1074221074;

        private const string ResourceName = "lornevia.application.mirror.imaging.interactors.resources.ImagingInteractRes";

        private readonly ContextAspectFactory contextAspect;
        private int defaultColor;
        private ObjectContextMenu contextMenu;
        private LayerManager layerManager;
        /// <summary>
        /// Registered on the model by complete.
        /// </summary>
        private readonly StateChangeListener modelSink;

        /// <summary>
        /// Listens to model changes; for each selection aspect change, it refreshes the attributes
        /// of the selected object's marker, if it has one. Other changes are ignored.
        /// </summary>
        public class ModelSink : StateChangeListener
        {
            private TextInteractor owner;

            public ModelSink(TextInteractor owner)
            {
                this.owner = owner;
            }

            public virtual void occurred(object source, StateChangeEvent e)
            {
                for (int i = 0; i < e.size(); i++)
                {
                    if (e.get(i) is AspectStateChange)
                    {
                        AspectStateChange change = (AspectStateChange)e.get(i);
                        if (change.tag() == SelectionAspect)
                        {
                            // The selection is read under the context of the change, but the
                            // marker under contextAspect.
                            DataSet selected = (DataSet)owner.getModel().aspects(change.context()).get(SelectionAspect);
                            if (selected != null)
                            {
                                DataSet marker = (DataSet)selected.aspects(owner.contextAspect).get(MarkerAspect);
                                if (marker != null)
                                    ImageUtils.setMarkerAttributes(marker);
                            }
                        }
                    }
                }
            }
        }

        public TextInteractor()
        {
            defaultColor = ImagingUtility.dicomRGB(255, 153, 0);
            layerManager = null;
            modelSink = new ModelSink(this);
            contextAspect = (ContextAspectFactory)ContextBroker.bindToObject("#ImagingContext");
        }

        public override void attached(Pin pin)
        {
            base.attached(pin);
            Portal actor = pin.port().actor;
            if (actor is LayerManager)
                layerManager = (LayerManager)actor;
        }

        public override void detached(Pin pin)
        {
            base.detached(pin);
            Portal actor = pin.port().actor;
            if (actor is LayerManager && actor == (object)layerManager)
                layerManager = null;
        }

        /// <summary>
        /// Each call adds modelSink to the model it is given, after the base completion.
        /// </summary>
        public override DataSet complete(DataSet model)
        {
            base.complete(model);
            model.addListener(modelSink);
            return model;
        }

        /// <summary>
        /// Declines with null unless there are an image, a presentation and a source series.
        /// </summary>
        public override string solicit(string[] candidates)
        {
            DataNode image = this.image();
            if (image == null || this.presentation() == null || DataModelUtil.getSourceSeriesFromImage(image) == null)
                return null;
            return base.solicit(candidates);
        }

        /// <summary>
        /// The layer id is computed for every event. Without one, #stop shows a warning and the
        /// other phases return before the base action, so no text is created or changed.
        /// </summary>
        public override bool action(string mode, string phase)
        {
            string layerId = getLayerId();
            if (string.Equals(phase, "#stop", StringComparison.OrdinalIgnoreCase))
            {
                if (layerId == null)
                {
                    LocaleResourceManager resources = (LocaleResourceManager)ContextBroker.bindToObject("#LocaleResourceManager");
                    string message = resources.getStringResource(Assembly.GetExecutingAssembly(), ResourceName, "InvalidLayerMsg");
                    UiUtils.displayWarning(message);
                    return false;
                }
                // In MOVE mode the existing text's overlay is selected before the base class
                // handles the release.
                if (string.Equals(mode, "MOVE", StringComparison.OrdinalIgnoreCase) && text != null)
                    GraphicUtils.selectOverlay(this.getModel(), text);
            }
            else if (layerId == null)
            {
                return false;
            }
            base.action(mode, phase);
            return false;
        }

        /// <summary>
        /// Colours text with the same rule as Segment: the configured "#colour" property, otherwise
        /// defaultColor.
        /// </summary>
        public override void setTextColour(DataSet text)
        {
            int color = getColor();
            text.setAt(TextColorTag, 0, color);
        }

        /// <summary>
        /// Keeps hit objects that belong to an annotation on the active layer and attaches that
        /// annotation, the presentation and the image to each as aspects. An object is added once
        /// per matching annotation, and with no editable layer the result is empty.
        /// </summary>
        public override DataSet[] getTexts(DataSet presentation, DataSet[] hitObjects)
        {
            List<DataSet> texts = new List<DataSet>();
            DataNode image = this.image();
            DataEntity[] annotations = getAnnotations(presentation);
            for (int i = 0; i < hitObjects.Length; i++)
            {
                for (int j = 0; j < annotations.Length; j++)
                {
                    DataSet annotation = (DataSet)annotations[j];
                    if (annotation.contains(TextObjectSequenceTag, hitObjects[i]))
                    {
                        hitObjects[i].aspects(contextAspect).set(GraphicAnnotationAspect, annotation);
                        hitObjects[i].aspects(contextAspect).set(PresentationAspect, presentation);
                        hitObjects[i].aspects(contextAspect).set(ImageAspect, image);
                        texts.Add(hitObjects[i]);
                    }
                }
            }
            return texts.ToArray();
        }

        /// <summary>
        /// Same layer rule as Segment.setLayer, except that the annotation is tagged before a
        /// missing layer is created.
        /// </summary>
        public override void setLayer(DataSet presentation, DataSet annotation)
        {
            string layerId = getLayerId();
            if (layerId != null)
            {
                annotation.setAt(GraphicLayerTag, 0, layerId);
                DataEntity[] layers = presentation.select(".//dicom:GraphicLayer[dicom:graphicLayer='" + layerId + "']");
                if (layers == null || layers.Length == 0)
                {
                    DataSet layer = ContextBroker.infospace().createDataSet(Dicom.GraphicLayer);
                    layer.setAt(GraphicLayerTag, 0, layerId);
                    layer.setAt(GraphicLayerOrderTag, 0, 1);
                    layer.setAt(GraphicLayerDisplayRgbTag, 0, 65535);
                    layer.setAt(GraphicLayerDisplayRgbTag, 1, 65535);
                    layer.setAt(GraphicLayerDisplayRgbTag, 2, 65535);
                    presentation.add(GraphicLayerSequenceTag, layer);
                }
            }
        }

        private string getLayerId()
        {
            if (layerManager != null && layerManager.getEditable(layerManager.getActiveLayerName(), layerManager.getActiveUserName()))
                return layerManager.getActiveLayerId();
            return null;
        }

        private int getColor()
        {
            DataEntity[] properties = this.getModel().select(".//config:Property[config:name='#colour']");
            if (properties != null && properties.Length > 0)
            {
                DataSet property = (DataSet)properties[0];
                if (property.contains(PropertyValueTag) && property.sizeOf(PropertyValueTag) > 0)
                    return property.getIntAt(PropertyValueTag, 0);
            }
            return defaultColor;
        }

        /// <summary>
        /// Returns the annotations on the active layer as a new array, or an empty array when there
        /// is no editable layer.
        /// </summary>
        public override DataEntity[] getAnnotations(DataSet presentation)
        {
            string layerId = getLayerId();
            DataEntity[] annotations;
            if (layerId == null)
            {
                annotations = new DataEntity[0];
            }
            else
            {
                DataEntity[] found = presentation.select(".//dicom:GraphicAnnotation[dicom:graphicLayer='" + layerId + "']");
                annotations = new DataEntity[found.Length];
                for (int i = 0; i < found.Length; i++)
                    annotations[i] = found[i];
            }
            return annotations;
        }

        /// <summary>
        /// The context menu is created on first use and reused afterwards.
        /// </summary>
        public override void showContextMenu(Point pointInViewer, DataSet text)
        {
            if (contextMenu == null)
                contextMenu = new ObjectContextMenu(this.getViewer());
            contextMenu.show(this, pointInViewer, text, true);
        }

        /// <summary>
        /// Default text comes from the localized "textText" resource.
        /// </summary>
        public override string getDefaultText()
        {
            LocaleResourceManager resources = (LocaleResourceManager)ContextBroker.bindToObject("#LocaleResourceManager");
            string defaultText = resources.getStringResource(Assembly.GetExecutingAssembly(), ResourceName, "textText");
            return defaultText;
        }

        /// <summary>
        /// Clears the overlay selection in the model before moving a text that carries a marker.
        /// </summary>
        public override void move(Point2D pt)
        {
            if (text != null && text.aspects(contextAspect).contains(MarkerAspect))
                GraphicUtils.unselectOverlayFromModel(this.getModel());
            base.move(pt);
        }
    }
}
