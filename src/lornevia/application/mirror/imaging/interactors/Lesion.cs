/*
 * Turns mouse presses, drags and releases in an image viewer cell into lesion graphics. A target
 * lesion (annotation type 5) is a two-point line and a non-target lesion (type 9) is a four-point
 * ellipse, and each is kept in a graphic annotation of the presentation state. solicit decides
 * which modes are offered, using hitLesion and getHitLine to find an editable lesion under the
 * press. action then drives the #start, #continue and #stop phases through beginDraw, modify and
 * endDraw, or hands edits to the attached LesionManager. The fields graphic, graphicAnnotation,
 * editHandle, markerHit and measurementText carry one gesture's state between phases and are
 * cleared by reset; without both managers attached, no new lesion is drawn.
 */
namespace lornevia.application.mirror.imaging.interactors {
    
    /// <summary>
    /// Lets the user draw and modify target (line) and non-target (ellipse) lesions
    /// </summary>
    [com.ms.vjsharp.cor.JavaInterfaces("1;lornevia/core/Attachable;")] public class Lesion : lornevia.application.imaging.interactors.KernelInteractorExt, lornevia.core.Attachable {
        
        /// <summary>
        /// Name of the line width preference
        /// </summary>
        public const string LESIONLINEWIDTH_PREFERENCE = "LesionLineWidth";
        
        /// <summary>
        /// Default line width
        /// </summary>
        public const double LESIONLINEWIDTH_DEFAULT = 1d;
        
        /// <summary>
        /// Name of the display measurement preference
        /// </summary>
        public const string LESIONDISPLAYMEASUREMENT_PREFERENCE = "LesionDisplayMeasurement";
        
        /// <summary>
        /// Default display measurement
        /// </summary>
        public const bool LESIONDISPLAYMEASUREMENT_DEFAULT = false;
        
        /// <summary>
        /// Current graphic annotation
        /// </summary>
        private lornevia.data.model.DataSet graphicAnnotation;
        
        /// <summary>
        /// Current graphic
        /// </summary>
        private lornevia.data.model.DataSet graphic;
        
        /// <summary>
        /// Previous mouse location
        /// </summary>
        private java.awt.geom.Point2D ptLast;
        
        /// <summary>
        /// Current handle being edited
        /// </summary>
        private int editHandle;
        
        /// <summary>
        /// Whether a line marker was hit
        /// </summary>
        private bool markerHit;
        
        /// <summary>
        /// Current line measurement text overlay
        /// </summary>
        private lornevia.data.model.DataSet measurementText;
        
        /// <summary>
        /// Tolerance (in pixels) to account for hits near markers
        /// </summary>
        private int tolerance;
        
        /// <summary>
        /// Default lesion color
        /// </summary>
        private int defaultColor;
        
        /// <summary>
        /// Current graphic type
        /// </summary>
        private int graphicAnnotationType;
        
        /// <summary>
        /// Whether too many lesions were drawn or not
        /// </summary>
        private bool tooManyLesions;
        
        /// <summary>
        /// Whether the current layer is invalid
        /// (e.g. The user is not the owner of floating lesions)
        /// </summary>
        private bool invalidLayer;
        
        /// <summary>
        /// Decimal format for lesion measurement
        /// </summary>
        private java.text.DecimalFormat decimalFormat;

        /// <summary>
        /// Lesion manager
        /// </summary>
        private lornevia.application.mirror.imaging.utilities.LesionManager lesionManager;
        
        /// <summary>
        /// Layer manager
        /// </summary>
        private lornevia.application.mirror.imaging.utilities.LayerManager layerManager;
        
        /// <summary>
        /// Whether the MPR lesion measurement is displayed
        /// </summary>
        private bool displayLesionMeasurement;
        
        /// <summary>
        /// Line width of the lesion graphic
        /// </summary>
        private double lineWidth;
        
        /// <summary>
        /// The contextAspect associated with this interactor
        /// </summary>
        private readonly lornevia.core.ContextAspectFactory contextAspect;
        
        /// <summary>
        /// Logger
        /// </summary>
        private lornevia.application.core.interfaces.Logger logger;
        
        /// <summary>
        /// Current context menu
        /// </summary>
        private lornevia.application.mirror.imaging.utilities.LesionContextMenu contextMenu;
        
        /// <summary>
        /// Mode names are compared case-insensitively with the candidates in solicit and with the
        /// mode in action. drawTarget and drawNonTarget are offered on every press, and the other
        /// candidates only over an editable lesion.
        /// </summary>
        [com.ms.vjsharp.cor.JavaFlags(36)] [com.ms.vjsharp.cor.InnerAttribute] public class Mode {
            
            public const string drawTarget = "drawtarget";
            
            public const string drawNonTarget = "drawnontarget";
            
            public const string modify = "modify";
            
            public const string menu = "menu";
            
            [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never), com.ms.vjsharp.cor.JavaFlags(32770)] private Lesion owner;
            
            [com.ms.vjsharp.cor.JavaFlags(4)] public Mode(Lesion owner) {
                this.owner = owner;
            }
            
            [com.ms.vjsharp.cor.JavaFlags(4227077), com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")] public virtual object MemberwiseClone() {
                com.ms.vjsharp.lang.ObjectImpl.clone(this);
                return base.MemberwiseClone();
            }
            
            [com.ms.vjsharp.cor.JavaFlags(4227073)] public override string ToString() {
                return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
            }
        }
        
        /// <summary>
        /// Registered on the interactor model in complete. It reacts only to aspect changes with
        /// tag 803 and re-applies the marker attributes to the data set found under aspect 801 of
        /// the value stored there.
        /// </summary>
        [com.ms.vjsharp.cor.JavaFlags(32)] [com.ms.vjsharp.cor.InnerAttribute, com.ms.vjsharp.cor.JavaInterfaces("1;lornevia/data/model/StateChangeListener;")] public class ModelListener : lornevia.data.model.StateChangeListener {
            
            [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never), com.ms.vjsharp.cor.JavaFlags(32770)] private Lesion owner;
            
            public virtual void occurred(object source, lornevia.data.model.StateChangeEvent e) {
                // One event can carry several changes, so each is checked and those of other kinds
                // or tags are skipped.
                for (int i = 0; i < e.size(); i++) {
                    if (e.get(i) is lornevia.data.model.AspectStateChange) {
                        lornevia.data.model.AspectStateChange change = (lornevia.data.model.AspectStateChange)e.get(i);
                        if (change.tag() == 803) {
                            // The value is read back from the model's aspects for the change's
                            // context, not from the change itself; when nothing is stored under
                            // 803 for that context, nothing is done.
                            lornevia.data.model.DataSet selected = (lornevia.data.model.DataSet)owner.getModel().aspects(change.context()).get(803);
                            if (selected != null) {
                                lornevia.data.model.DataSet marker = (lornevia.data.model.DataSet)selected.aspects(owner.contextAspect).get(801);
                                if (marker != null) {
                                    lornevia.application.mirror.imaging.utilities.ImageUtils.setMarkerAttributes(marker);
                                }
                            }
                        }
                    }
                }
            }
            
            public ModelListener(Lesion owner) {
                this.owner = owner;
            }
            
            [com.ms.vjsharp.cor.JavaFlags(4227077), com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")] public virtual object MemberwiseClone() {
                com.ms.vjsharp.lang.ObjectImpl.clone(this);
                return base.MemberwiseClone();
            }
            
            [com.ms.vjsharp.cor.JavaFlags(4227073)] public override string ToString() {
                return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
            }
        }
        
        /// <summary>
        /// One-slot array that caches the template and also serves as its lock object, because a
        /// static field that still holds null could not be locked.
        /// </summary>
        private static readonly lornevia.data.model.DataSet[] _template = new lornevia.data.model.DataSet[1];
        
        /// <summary>
        /// A single listener instance made in the constructor, so complete registers the same
        /// object on each model it completes.
        /// </summary>
        private readonly lornevia.data.model.StateChangeListener modelSink;
        
        /// <summary>
        /// Constructor
        /// Initialize variables
        /// </summary>
        public Lesion() : base() {
            // -1 means no handle, so modify moves every point of the graphic together.
            editHandle = -1;
            markerHit = false;
            // Pixel tolerance passed with ProbePolicy.Tolerant to the cell probe in hitLesion.
            tolerance = 5;
            // Fallback colour used by getColor when the model has no #colour property; it is built
            // from the components 255, 153 and 0.
            defaultColor = lornevia.imaging.ImagingUtility.dicomRGB(255, 150 + 3, 0 + 0);
            lesionManager = null;
            layerManager = null;
            displayLesionMeasurement = false;
            // The default set here is replaced below by the stored preference, which falls back to
            // the same default.
            lineWidth = LESIONLINEWIDTH_DEFAULT;
            this.modelSink = new Lesion.ModelListener(this);
            // Bound by name once. It is the key for every aspect read and write on graphics,
            // markers and texts in this class.
            this.contextAspect = ((lornevia.core.ContextAspectFactory)(lornevia.core.ContextBroker.bindToObject("#ImagingContext")));
            logger = lornevia.application.core.utilities.Log.getLogger(this);
            lineWidth = lornevia.util.Preference.getDouble(com.ms.vjsharp.lang.ObjectImpl.getClass(this), LESIONLINEWIDTH_PREFERENCE, LESIONLINEWIDTH_DEFAULT);
            displayLesionMeasurement = lornevia.util.Preference.getBoolean(com.ms.vjsharp.lang.ObjectImpl.getClass(this), LESIONDISPLAYMEASUREMENT_PREFERENCE, LESIONDISPLAYMEASUREMENT_DEFAULT);
            // The pattern is a space followed by the shared measurement format, so every formatted
            // length begins with a space.
            decimalFormat = decimalFormat = new java.text.DecimalFormat(" " + lornevia.application.mirror.imaging.utilities.ImageUtils.getMeasurementsDecimalFormat());
        }
        
        [com.ms.vjsharp.cor.JavaFlags(25)] public static lornevia.data.model.DataSet template() {
            lock (_template) {
                if (_template[0] == null) {
                    // Loaded from preferences on the first call only, with resources/Lesion.xml as
                    // the named resource; later calls reuse the cached data set.
                    _template[0] = lornevia.util.Preference.getTemplate(java.lang.Class.FromType(typeof(Lesion)), "Lesion.model", "Lesion.graft", "resources/Lesion.xml");
                }
            }
            // The cached template itself is not handed out; each caller gets what copy() yields
            // from it.
            return (lornevia.data.model.DataSet)_template[0].copy();
        }
        
        /// <summary>
        /// Action to perform when attached
        /// </summary>
        /// <param name="pin"> Pin
        /// </param>
        public override void attached(lornevia.core.Pin pin) {
            // The base class handles the pin first, and then the type of the port's actor decides
            // which manager reference is kept.
            base.attached(pin);
            lornevia.core.Portal actor = pin.port().actor;
            if (actor is lornevia.application.mirror.imaging.utilities.LesionManager) {
                lesionManager = (lornevia.application.mirror.imaging.utilities.LesionManager)actor;
                // A menu made before the manager arrived is given the manager now; a menu made
                // later takes it in getContextMenu.
                if (contextMenu != null) {
                    contextMenu.setLesionManager(lesionManager);
                }
            } else if (actor is lornevia.application.mirror.imaging.utilities.LayerManager) {
                layerManager = (lornevia.application.mirror.imaging.utilities.LayerManager)actor;
            }
        }
        
        /// <summary>
        /// Action to perform when detached
        /// </summary>
        /// <param name="pin"> Pin
        /// </param>
        public override void detached(lornevia.core.Pin pin) {
            base.detached(pin);
            lornevia.core.Portal actor = pin.port().actor;
            // Only the instance currently held is cleared, so detaching another manager of the
            // same type leaves the reference in place.
            if (actor is lornevia.application.mirror.imaging.utilities.LesionManager && (object)actor == (object)lesionManager) {
                lesionManager = null;
                if (contextMenu != null) {
                    contextMenu.setLesionManager(null);
                }
            } else if (actor is lornevia.application.mirror.imaging.utilities.LayerManager && (object)actor == (object)layerManager) {
                layerManager = null;
            }
        }
        
        /// <summary>
        /// Completes the interactor model from the template and follows its selection.
        /// </summary>
        [com.ms.vjsharp.cor.JavaFlags(4)] public override lornevia.data.model.DataSet complete(lornevia.data.model.DataSet model) {
            // Merges the template into the model through the base class, then registers modelSink
            // so that ModelListener sees the model's aspect changes.
            lornevia.application.imaging.interactors.KernelInteractorExt.complete(model, template());
            model.addListener(modelSink);
            return model;
        }
        
        /// <summary>
        /// Offers the drawing modes on any press, the modify and menu modes only on a press that
        /// hits a lesion (its line or ellipse, a handle or its label) that the user may edit: a
        /// press elsewhere goes on to drawing or to another interactor.
        /// </summary>
        [com.ms.vjsharp.cor.JavaFlags(4)] public override string solicit(string[] candidates) {
            lornevia.imaging.viewer.events.MouseEvent e = this.getEvent() as lornevia.imaging.viewer.events.MouseEvent;
            java.util.ArrayList offered = new java.util.ArrayList();
            for (int i = 0; i < candidates.Length; i++) {
                // Drawing modes pass whatever the position. Any other candidate passes only when
                // the event is a mouse event that hits an editable lesion, and hitLesion is run
                // again for each such candidate.
                if (com.ms.vjsharp.lang.StringImpl.equalsIgnoreCase(candidates[i], Mode.drawTarget) || com.ms.vjsharp.lang.StringImpl.equalsIgnoreCase(candidates[i], Mode.drawNonTarget) || e != null && hitLesion(e)) {
                    offered.add(candidates[i]);
                }
            }
            // hitLesion leaves the hit lesion in graphic and graphicAnnotation. reset clears this
            // so that action starts from empty state and repeats the hit test itself.
            reset();
            return base.solicit((string[])offered.toArray(new string[offered.size()]));
        }
        
        /// <summary>
        /// Whether the press hits a target or non-target lesion that the user may edit; the hit
        /// lesion is then the current graphic.
        /// </summary>
        private bool hitLesion(lornevia.imaging.viewer.events.MouseEvent e) {
            // Probes at the press position in cell coordinates; the hits are tried first as target
            // lesions, then as non-target ones.
            lornevia.data.model.DataSet[] hits = e.cell().probe(null, new java.awt.Point(e.getCellX(), e.getCellY()), lornevia.imaging.viewer.Viewer.Cell.ProbePolicy.Tolerant, tolerance);
            // getHitLine resets the gesture state on entry. The second call runs only when the
            // first found nothing, and then starts from the same cleared state.
            return getHitLine(hits, true) || getHitLine(hits, false);
        }
        
        /// <summary>
        /// Draws a target line or non-target ellipse (started on the first move away from the
        /// press), modifies the lesion or handle hit by the press, or opens the lesion menu on the
        /// lesion hit. Drawing needs an editable layer and room for another lesion of the kind; a
        /// refused drawing is reported when the button is released. Always returns false.
        /// </summary>
        [com.ms.vjsharp.cor.JavaFlags(4)] public override bool action(string mode, string phase) {
            // Only mouse events are handled; any other event is ignored.
            lornevia.imaging.viewer.events.MouseEvent e = this.getEvent() as lornevia.imaging.viewer.events.MouseEvent;
            if (e == null) {
                return false;
            }
            lornevia.imaging.viewer.Viewer.Cell cell = e.cell();
            java.awt.Point cellPoint = new java.awt.Point(e.getCellX(), e.getCellY());
            // Drawing and dragging below work in the image coordinates from cellToImage; only the
            // context menu uses cell coordinates.
            java.awt.geom.Point2D imagePoint = cell.cellToImage(cellPoint);
            bool draw = com.ms.vjsharp.lang.StringImpl.equalsIgnoreCase(mode, Mode.drawTarget) || com.ms.vjsharp.lang.StringImpl.equalsIgnoreCase(mode, Mode.drawNonTarget);
            if (com.ms.vjsharp.lang.StringImpl.equalsIgnoreCase(phase, "#start")) {
                // Each gesture starts from reset state. ptLast anchors both the first drag delta
                // and the start point of a new drawing.
                reset();
                ptLast = imagePoint;
                if (draw) {
                    // Type 5 is the target line and type 9 the non-target ellipse; beginDraw,
                    // endDraw and the lesion count all key on this value.
                    graphicAnnotationType = com.ms.vjsharp.lang.StringImpl.equalsIgnoreCase(mode, Mode.drawTarget) ? 5 : 9;
                    string layerId = getLayerId(graphicAnnotationType == 5);
                    // Both checks run on the press, but their warnings wait for #stop. For
                    // example, with a maximum of 10 and 10 lesions of this type already on the
                    // layer, tooManyLesions is true and no drawing starts.
                    invalidLayer = layerId == null || lesionManager == null;
                    tooManyLesions = !invalidLayer && lornevia.application.mirror.imaging.utilities.LesionManager.getNumberOfLesions(lornevia.application.mirror.imaging.utilities.ImageUtils.getFirstDataView(this.getViewer()), layerId, graphicAnnotationType) >= lesionManager.getMaximumLesions(graphicAnnotationType);
                    // Nothing is created on the press; beginDraw waits for the first real move in
                    // #continue.
                    return false;
                }
                // Modify and menu need an editable lesion under the press; hitLesion also fills
                // graphic, graphicAnnotation and markerHit.
                if (!hitLesion(e)) {
                    return false;
                }
                if (com.ms.vjsharp.lang.StringImpl.equalsIgnoreCase(mode, Mode.menu)) {
                    // The menu point adds the cell's location to the cell point, so a press at
                    // (20, 30) in a cell located at (100, 0) opens it at (120, 30). The reset
                    // after it leaves graphic null, so the #continue and #stop phases of this
                    // gesture change nothing.
                    getContextMenu().show(new java.awt.Point(cellPoint.x + cell.getLocation().x, cellPoint.y + cell.getLocation().y), graphicAnnotation, graphic);
                    reset();
                } else {
                    // This is -1 unless a marker was hit, in which case the marker point nearest
                    // the press becomes the handle.
                    editHandle = getEditHandle(imagePoint);
                    // the length drawn with the lesion follows it
                    setTextObject(graphic);
                }
            } else if (com.ms.vjsharp.lang.StringImpl.equalsIgnoreCase(phase, "#continue")) {
                // Drawing begins only once the pointer leaves the press point, so a click without
                // movement creates no lesion. beginDraw starts at ptLast (the press point), and
                // the modify just after it applies the whole move made so far.
                if (draw && graphic == null && !invalidLayer && !tooManyLesions && !closeEnough(imagePoint, ptLast)) {
                    beginDraw(ptLast);
                }
                if (graphic != null) {
                    modify(imagePoint);
                    // ptLast moves on with each event, so modify receives the step since the
                    // previous event, not the distance since the press.
                    ptLast = imagePoint;
                }
            } else if (com.ms.vjsharp.lang.StringImpl.equalsIgnoreCase(phase, "#stop")) {
                lornevia.util.LocaleResourceManager resourceManager = (lornevia.util.LocaleResourceManager)lornevia.core.ContextBroker.bindToObject("#LocaleResourceManager");
                // Only one message is shown per gesture, and an invalid layer is reported ahead of
                // the lesion limit.
                if (draw && invalidLayer) {
                    lornevia.application.mirror.imaging.utilities.UiUtils.displayWarning(resourceManager.getStringResource(System.Reflection.Assembly.GetExecutingAssembly(), "lornevia.application.mirror.imaging.interactors.resources.ImagingInteractRes", "InvalidLayerMsg"));
                } else if (draw && tooManyLesions) {
                    string message = resourceManager.getStringResource(System.Reflection.Assembly.GetExecutingAssembly(), "lornevia.application.mirror.imaging.interactors.resources.ImagingInteractRes", "TooManyLesionsMsg");
                    // The maximum for this lesion type is passed as the format argument of the
                    // localized message.
                    lornevia.application.mirror.imaging.utilities.UiUtils.displayWarning(string.Format(message, lesionManager.getMaximumLesions(graphicAnnotationType)));
                } else if (draw && graphic != null) {
                    // A drawn lesion is finished in endDraw, which can still reject it.
                    endDraw();
                } else if (graphic != null && lesionManager != null) {
                    // A move, resize or handle drag reaches the lesion manager only when one is
                    // attached; otherwise the changed points stay in the graphic without a
                    // modifyLesion call.
                    lornevia.application.imaging.utilities.GraphicUtils.selectOverlay(this.getModel(), graphic);
                    lesionManager.modifyLesion(lornevia.application.mirror.imaging.utilities.ImageUtils.getFirstDataView(this.getViewer()), graphicAnnotation, graphic);
                }
                // Clears the gesture state so that the next press starts fresh.
                reset();
            }
            return false;
        }
        
        /// <summary>
        /// The lesion menu, made on first use with the lesion manager attached by then.
        /// </summary>
        private lornevia.application.mirror.imaging.utilities.LesionContextMenu getContextMenu() {
            // Made lazily because no manager exists at construction time; attached and detached
            // keep the manager of an existing menu up to date.
            if (contextMenu == null) {
                contextMenu = new lornevia.application.mirror.imaging.utilities.LesionContextMenu(this);
                contextMenu.setLesionManager(lesionManager);
            }
            return contextMenu;
        }
        
        /// <summary>
        /// Begin drawing a new lesion at the given point
        /// </summary>
        /// <param name="imagePoint"> Current mouse point
        /// </param>
        [com.ms.vjsharp.cor.JavaFlags(4)] public virtual void beginDraw(java.awt.geom.Point2D imagePoint) {
            lornevia.data.model.DataSet presentationState = this.presentation();
            string layerId = getLayerId(graphicAnnotationType == 5);
            // The annotation is found for the layer and type chosen in #start, passing true to
            // findGraphicAnnotation, and is then stamped with the description of the type.
            graphicAnnotation = lornevia.application.mirror.imaging.utilities.LesionManager.findGraphicAnnotation(presentationState, layerId, graphicAnnotationType, true);
            graphicAnnotation.setAt(1695094784, 0, lornevia.application.mirror.imaging.utilities.ContourUtils.graphicAnnotationTypeToDescription(graphicAnnotationType));
            graphic = lornevia.core.ContextBroker.infospace().createDataSet(lornevia.data.dicom.Dicom.Graphic);
            graphic.beginUpdate();
            try {
                // Links the new graphic to the presentation state, annotation and image through
                // aspects 807, 800 and 806, the same aspects getHitLine sets on a graphic found by
                // a press.
                graphic.aspects(contextAspect).set(807, presentationState);
                graphic.aspects(contextAspect).set(800, graphicAnnotation);
                graphic.aspects(contextAspect).set(806, this.image());
                // The colour comes from the model's #colour property when one exists, else
                // defaultColor.
                int color = getColor();
                string lineStyle = "SOLID";
                graphic.setAt(536940615, 0, lineWidth);
                graphic.setAt(536940614, 0, lineStyle);
                graphic.setAt(536940629, 0, color);
                graphic.setAt(7340037, 0, "PIXEL");
                graphic.setAt(7340064, 0, 2);
                if (graphicAnnotationType == 5) {
                    // A line starts as two identical points, and handle 1 is its second end, so
                    // the drag moves only that end. A press at (0, 0) dragged to (30, 40) gives
                    // the line from (0, 0) to (30, 40).
                    graphic.setAt(7340067, 0, "POLYLINE");
                    graphic.setAt(536940657, 0, "LINE");
                    float[] points = new float[4];
                    points[0] = (float)imagePoint.getX();
                    points[1] = (float)imagePoint.getY();
                    points[2] = (float)imagePoint.getX();
                    points[3] = (float)imagePoint.getY();
                    graphic.set(7340066, points);
                    editHandle = 1;
                } else if (graphicAnnotationType == 9) {
                    // The ellipse starts as four identical points, and handle 4 drags the corner
                    // opposite the press. From a press at (0, 0), a drag to (10, 20) gives points
                    // (0, 10), (10, 10), (5, 0) and (5, 20): the first pair spans the width at
                    // mid-height and the second the height at mid-width.
                    graphic.setAt(7340067, 0, "ELLIPSE");
                    float[] points = new float[8];
                    points[0] = (float)imagePoint.getX();
                    points[1] = (float)imagePoint.getY();
                    points[2] = (float)imagePoint.getX();
                    points[3] = (float)imagePoint.getY();
                    points[4] = (float)imagePoint.getX();
                    points[5] = (float)imagePoint.getY();
                    points[6] = (float)imagePoint.getX();
                    points[7] = (float)imagePoint.getY();
                    graphic.set(7340066, points);
                    editHandle = 4;
                } else {
                    lornevia.util.LocaleResourceManager resourceManager = (lornevia.util.LocaleResourceManager)lornevia.core.ContextBroker.bindToObject("#LocaleResourceManager");
                    string message = resourceManager.getStringResource(System.Reflection.Assembly.GetExecutingAssembly(), "lornevia.application.mirror.imaging.interactors.resources.ImagingInteractRes", "UnsupLesionMsg");
                    // Any other type is refused with a localized message. The finally block still
                    // closes the update, and the graphic is never added to the annotation.
                    throw new java.lang.IllegalStateException(message);
                }
                // Stores half the float count: 2 for the line, 4 for the ellipse.
                graphic.setAt(7340065, 0, graphic.sizeOf(7340066) / 2);
                // The manager's current lesion number is stamped on the graphic; endDraw and the
                // measurement text methods read it back.
                int currentLesion = lesionManager.getCurrentLesion();
                graphic.setAt(536940699, 0, currentLesion);
            } finally {
                graphic.endUpdate();
            }
            // The graphic joins the annotation only after its update is closed.
            graphicAnnotation.add(7340041, graphic);
        }
        
        /// <summary>
        /// Finish drawing the current lesion
        /// </summary>
        private void endDraw() {
            // Without a lesion manager, the drawn graphic stays in the annotation but is not
            // checked, labelled or registered.
            if (lesionManager == null) {
                return;
            }
            lornevia.data.DataView dataView = lornevia.application.mirror.imaging.utilities.ImageUtils.getFirstDataView(this.getViewer());
            // Only target lines are length-checked. A line whose length the manager rejects is
            // deleted again, and the warning names the allowed range; ellipses skip the check.
            if (graphicAnnotationType == 5) {
                double length = lornevia.application.mirror.imaging.utilities.LesionManager.getLength(this.image(), this.presentation(), graphic, 0);
                if (!lesionManager.isRECISTValid(length)) {
                    lornevia.util.LocaleResourceManager resourceManager = (lornevia.util.LocaleResourceManager)lornevia.core.ContextBroker.bindToObject("#LocaleResourceManager");
                    string message = resourceManager.getStringResource(System.Reflection.Assembly.GetExecutingAssembly(), "lornevia.application.mirror.imaging.interactors.resources.ImagingInteractRes", "InvalidRECISTMsg");
                    message = string.Format(message, lesionManager.getRECISTAllowedRange());
                    lornevia.application.mirror.imaging.utilities.UiUtils.displayWarning(message);
                    lesionManager.deleteGraphic(dataView, this.presentation(), graphicAnnotation, graphic);
                    return;
                }
            }
            lornevia.application.imaging.utilities.GraphicUtils.selectOverlay(this.getModel(), graphic);
            // The layer is read from the annotation itself, so the label names the layer the
            // lesion was drawn on.
            string layerId = graphicAnnotation.getStringAt(7340034, 0);
            string layerName = layerManager.getLayerName(layerId);
            // Falls back to the manager's current lesion when the graphic carries no number.
            int lesionNumber = graphic.getIntAt(536940699, 0, lesionManager.getCurrentLesion());
            lornevia.data.model.DataSet label = lornevia.application.imaging.utilities.GraphicUtils.generateLabelForGraphic(graphic);
            label.beginUpdate();
            // The label is the layer name, a space and the lesion number, so layer "A" with lesion
            // 3 gives "A 3".
            label.setAt(7340038, 0, layerName + " " + java.lang.Integer.toString(lesionNumber));
            label.setAt(537350196, 0, 7);
            label.setAt(537350193, 0, "IGNORE");
            lornevia.application.imaging.utilities.GraphicUtils.setLabelPosition(graphic, label);
            label.endUpdate();
            lornevia.data.model.DataNode imageNode = this.image();
            // On an MPR image with plane association enabled, a LesionData is built from the
            // manager, image, graphic and label; measurementText is added to it when this gesture
            // has one.
            if (lornevia.application.mirror.imaging.utilities.ImageUtils.isMPRImage(imageNode) && lesionManager.isAssociateMPRLesionToPlane()) {
                lornevia.application.mirror.imaging.utilities.LesionData lesionData = new lornevia.application.mirror.imaging.utilities.LesionData(lesionManager, imageNode, graphic, label);
                if (measurementText != null) {
                    lesionData.addText(measurementText);
                }
            }
            // Registration with the manager is the last step, after the label exists.
            lesionManager.addLesion(dataView, graphicAnnotation, graphic);
        }
        
        /// <summary>
        /// Modify the lesion
        /// </summary>
        /// <param name="imagePoint"> Current mouse point
        /// </param>
        private void modify(java.awt.geom.Point2D imagePoint) {
            // Both checks look at the annotation and decide how a handle drag maps onto the
            // points; a graphic that is neither kind can only be moved whole.
            bool isLesion = lornevia.application.mirror.imaging.utilities.ContourUtils.isLesion(graphicAnnotation, null);
            bool isNonTarget = lornevia.application.mirror.imaging.utilities.ContourUtils.isNonTarget(graphicAnnotation, null);
            // The step since the previous event, because ptLast moves on with each #continue.
            float dx = (float)(imagePoint.getX() - ptLast.getX());
            float dy = (float)(imagePoint.getY() - ptLast.getY());
            // A graphic that has a marker under aspect 801 is first unselected in the model.
            if (graphic.aspects(contextAspect).contains(801)) {
                lornevia.application.imaging.utilities.GraphicUtils.unselectOverlayFromModel(this.getModel());
            }
            // The points are x, y pairs that are changed here and written back whole below.
            float[] points = (float[])graphic.get(7340066).toArray();
            // With no handle, every x is shifted by dx and every y by dy, so the lesion moves
            // without changing shape.
            if (editHandle < 0) {
                for (int i = 0; i < points.Length / 2; i++) {
                    points[i * 2] += dx;
                    points[i * 2 + 1] += dy;
                }
            } else if (isLesion) {
                // Handle 0 moves the first end of the line, and every other handle moves the
                // second end.
                if (editHandle == 0) {
                    points[0] += dx;
                    points[1] += dy;
                } else {
                    points[2] += dx;
                    points[3] += dy;
                }
            } else if (isNonTarget) {
                // Even handles move one x end and one y end (a corner of the box), odd handles a
                // single end (a side). Points 0 and 1 stay at mid-height and points 2 and 3 at
                // mid-width by taking half the move: handle 3 with dx = 10 moves point 1's x by 10
                // and the x of points 2 and 3 by 5. A handle outside 0 to 7 changes nothing.
                switch (editHandle) {
                    case 0:
                        points[0] += dx;
                        points[1] += dy / 2f;
                        points[3] += dy / 2f;
                        points[4] += dx / 2f;
                        points[5] += dy;
                        points[6] += dx / 2f;
                        break;
                    case 1:
                        points[5] += dy;
                        points[1] += dy / 2f;
                        points[3] += dy / 2f;
                        break;
                    case 2:
                        points[1] += dy / 2f;
                        points[2] += dx;
                        points[3] += dy / 2f;
                        points[4] += dx / 2f;
                        points[5] += dy;
                        points[6] += dx / 2f;
                        break;
                    case 3:
                        points[2] += dx;
                        points[4] += dx / 2f;
                        points[6] += dx / 2f;
                        break;
                    case 4:
                        points[1] += dy / 2f;
                        points[2] += dx;
                        points[3] += dy / 2f;
                        points[4] += dx / 2f;
                        points[6] += dx / 2f;
                        points[7] += dy;
                        break;
                    case 5:
                        points[1] += dy / 2f;
                        points[3] += dy / 2f;
                        points[7] += dy;
                        break;
                    case 6:
                        points[0] += dx;
                        points[1] += dy / 2f;
                        points[3] += dy / 2f;
                        points[4] += dx / 2f;
                        points[6] += dx / 2f;
                        points[7] += dy;
                        break;
                    case 7:
                        points[0] += dx;
                        points[4] += dx / 2f;
                        points[6] += dx / 2f;
                        break;
                }
            }
            graphic.set(7340066, points);
            // The label is repositioned after each move unless the label found for the graphic is
            // this gesture's measurement text.
            if (lornevia.application.imaging.utilities.GraphicUtils.findLabel(graphic) != measurementText) {
                lornevia.application.imaging.utilities.GraphicUtils.setLabelPosition(graphic);
            }
            if (lesionManager != null) {
                // Only target lines get a live length; ellipses show no measurement.
                if (isLesion) {
                    updateMeasurementText(graphic);
                }
            }
        }
        
        /// <summary>
        /// Reset data sets and variables
        /// </summary>
        private void reset() {
            // invalidLayer is not cleared here; #start recomputes it for the draw modes, which are
            // the only modes that read it.
            graphic = null;
            graphicAnnotation = null;
            editHandle = -1;
            markerHit = false;
            tooManyLesions = false;
            measurementText = null;
        }
        
        /// <summary>
        /// Find current hit handle
        /// </summary>
        /// <param name="hits"> data set hit
        /// </param>
        /// <param name="target"> True if target else false for NonTarget
        /// </param>
        /// <returns> true if lesion selected</returns>
        private bool getHitLine(lornevia.data.model.DataSet[] hits, bool target) {
            // Starts from cleared state, so a failed search leaves graphic and graphicAnnotation
            // null.
            reset();
            if (hits == null) {
                return false;
            }
            lornevia.application.mirror.data.utilities.UserRoleManager userRoleManager = (lornevia.application.mirror.data.utilities.UserRoleManager)lornevia.core.ContextBroker.bindToObject("#UserRoleManager");
            // Users without the editOwnMeasurements right hit nothing, so modify and menu are
            // never offered to them.
            if (!userRoleManager.getModel().getBooleanAt(lornevia.application.mirror.data.utilities.UserRoleManager.Model.editOwnMeasurements, 0, false)) {
                return false;
            }
            // The layer of the requested kind must be editable for the active user; otherwise no
            // lesion of that kind is hit.
            string layerId = getLayerId(target);
            if (layerId == null) {
                return false;
            }
            string userName = getUserName();
            if (userName == null) {
                return false;
            }
            lornevia.data.model.DataSet presentationState = this.presentation();
            for (int i = 0; i < hits.Length; i++) {
                lornevia.data.model.DataSet annotation = getGraphicAnnotation(presentationState, hits[i]);
                if (annotation == null) {
                    continue;
                }
                // Only lesions on layers whose user equals the active user, ignoring case, are
                // accepted.
                string annotationLayerId = annotation.getStringAt(7340034, 0, "");
                if (!com.ms.vjsharp.lang.StringImpl.equalsIgnoreCase(layerManager.getUserInfo(annotationLayerId), getUserName())) {
                    continue;
                }
                if (!lornevia.application.mirror.imaging.utilities.ContourUtils.isLesion(annotation, null) && !lornevia.application.mirror.imaging.utilities.ContourUtils.isNonTarget(annotation, null)) {
                    continue;
                }
                // The first hit that passes every check is taken; later hits are looked at only
                // for markers.
                graphicAnnotation = annotation;
                // A hit carrying aspect 802 yields the data set stored there and counts as a
                // marker hit, which lets getEditHandle pick a handle.
                lornevia.data.model.DataSet marker = (lornevia.data.model.DataSet)hits[i].aspects(contextAspect).get(802);
                if (marker != null) {
                    graphic = marker;
                    markerHit = true;
                } else if (com.ms.vjsharp.lang.StringImpl.equalsIgnoreCase(hits[i].name(), lornevia.data.dicom.Dicom.Text)) {
                    // A text hit resolves to its graphic without a marker hit, so dragging the
                    // text moves the whole lesion.
                    graphic = lornevia.application.imaging.utilities.GraphicUtils.findGraphic(hits[i]);
                } else if (com.ms.vjsharp.lang.StringImpl.equalsIgnoreCase(hits[i].name(), lornevia.data.dicom.Dicom.Graphic)) {
                    // A graphic hit still prefers a marker further on in the hit array. With
                    // several markers, the aspect 802 value of the last one is used, and with none
                    // the graphic itself is taken.
                    for (int j = i + 1; j < hits.Length; j++) {
                        marker = (lornevia.data.model.DataSet)hits[j].aspects(contextAspect).get(802);
                        if (marker != null) {
                            graphic = marker;
                            markerHit = true;
                        }
                    }
                    if (!markerHit) {
                        graphic = hits[i];
                    }
                }
                lornevia.data.model.DataNode imageNode = this.image();
                // The chosen graphic is linked to annotation, presentation state and image as in
                // beginDraw, and the annotation to this viewer, so that later steps can read these
                // aspects.
                graphic.setAspect(contextAspect, 800, graphicAnnotation);
                graphic.setAspect(contextAspect, 807, presentationState);
                graphic.setAspect(contextAspect, 806, imageNode);
                graphicAnnotation.setAspect(graphicAnnotation, 809, this.getViewer());
                // An MPR lesion without LesionData stored under the lesion manager's aspect key
                // gets one built with the graphic's label.
                if (lesionManager != null && lornevia.application.mirror.imaging.utilities.ImageUtils.isMPRImage(imageNode) && lesionManager.isAssociateMPRLesionToPlane()) {
                    lornevia.application.mirror.imaging.utilities.LesionData lesionData = (lornevia.application.mirror.imaging.utilities.LesionData)graphic.getAspect(lesionManager, 0);
                    if (lesionData == null) {
                        lornevia.data.model.DataSet label = lornevia.application.imaging.utilities.GraphicUtils.findLabel(graphic);
                        lesionData = new lornevia.application.mirror.imaging.utilities.LesionData(lesionManager, imageNode, graphic, label);
                        if (measurementText != null) {
                            lesionData.addText(measurementText);
                        }
                    }
                }
                return true;
            }
            return false;
        }
        
        /// <summary>
        /// Determine which handle was hit for the given marker
        /// </summary>
        /// <param name="imagePoint"> Current mouse click
        /// </param>
        /// <returns> index of handle to edit</returns>
        private int getEditHandle(java.awt.geom.Point2D imagePoint) {
            // Without a marker hit, -1 makes modify move the whole lesion.
            if (!markerHit) {
                return -1;
            }
            lornevia.data.model.DataSet marker = (lornevia.data.model.DataSet)graphic.aspects(contextAspect).get(801);
            float[] points = (float[])marker.get(7340066).toArray();
            float minDistance = java.lang.Float.MAX_VALUE;
            int handle = -1;
            // Picks the marker point nearest the press; a tie keeps the lower index, because only
            // a strictly smaller distance replaces the best so far. Marker points (0, 0) and (10,
            // 0) with a press at (7, 1) give distances of about 7.07 and 3.16, so handle 1 is
            // chosen.
            for (int i = 0; i < points.Length / 2; i++) {
                float x = points[i * 2];
                float y = points[i * 2 + 1];
                float distance = (float)java.lang.Math.sqrt((imagePoint.getX() - x) * (imagePoint.getX() - x) + (imagePoint.getY() - y) * (imagePoint.getY() - y));
                if (distance < minDistance) {
                    handle = i;
                    minDistance = distance;
                }
            }
            return handle;
        }
        
        /// <summary>
        /// Whether two points are close enough to be considered the same
        /// </summary>
        /// <param name="pt1"> First point
        /// </param>
        /// <param name="pt2"> Second point
        /// </param>
        /// <returns> true if yes</returns>
        private bool closeEnough(java.awt.geom.Point2D pt1, java.awt.geom.Point2D pt2) {
            float epsilon = 0.0001f;
            // Both coordinates must differ by less than 0.0001; in action this keeps drawing from
            // starting before the pointer actually moves.
            return java.lang.Math.abs(pt1.getX() - pt2.getX()) < epsilon && java.lang.Math.abs(pt1.getY() - pt2.getY()) < epsilon;
        }
        
        /// <summary>
        /// Get a layer ID
        /// </summary>
        /// <param name="target"> True if target else false for NonTarget
        /// </param>
        /// <returns> current layer ID</returns>
        private string getLayerId(bool target) {
            // Returns null when no layer manager is attached or when the layer of the requested
            // kind is not editable for the active user; callers treat null as a refusal.
            if (layerManager != null) {
                if (target) {
                    if (layerManager.getEditable(layerManager.getActiveLayerName(), layerManager.getActiveUserName())) {
                        return layerManager.getActiveLayerId();
                    }
                } else if (layerManager.getEditable(layerManager.getNonTargetLayerName(), layerManager.getActiveUserName())) {
                    return layerManager.getActiveNonTargetLayerId();
                }
            }
            return null;
        }
        
        /// <summary>
        /// Get a layer user
        /// </summary>
        /// <returns> user</returns>
        private string getUserName() {
            if (layerManager != null) {
                // Null when no layer manager is attached, which makes getHitLine refuse every hit.
                return layerManager.getActiveUserName();
            }
            return null;
        }
        
        /// <summary>
        /// Find lesion color from graphic
        /// </summary>
        /// <returns> color</returns>
        private int getColor() {
            // Uses the first #colour property in the model and its first value at tag 1074221074;
            // a missing property or an empty value falls back to defaultColor.
            lornevia.data.model.DataEntity[] properties = this.getModel().select(".//config:Property[config:name='#colour']");
            if (properties != null && properties.Length > 0) {
                lornevia.data.model.DataSet property = (lornevia.data.model.DataSet)properties[0];
                if (property.contains(1074221074) && property.sizeOf(1074221074) > 0) {
                    return property.getIntAt(1074221074, 0);
                }
            }
            return defaultColor;
        }
        
        /// <summary>
        /// Get the graphic annotation for the given graphic
        /// </summary>
        /// <param name="presentation"> Current presentation state
        /// </param>
        /// <param name="graphic"> Current graphic
        /// </param>
        /// <returns> graphic annotation</returns>
        private lornevia.data.model.DataSet getGraphicAnnotation(lornevia.data.model.DataSet presentation, lornevia.data.model.DataSet graphic) {
            // A graphic already linked through aspect 800 is answered directly. Otherwise the
            // presentation's annotations under 7340033 are searched for one holding the graphic
            // under 7340041, the list that beginDraw adds to; the first match wins, and null means
            // none.
            if (graphic.aspects(contextAspect).contains(800)) {
                return (lornevia.data.model.DataSet)graphic.aspects(contextAspect).get(800);
            }
            if (presentation.contains(7340033)) {
                for (int i = 0; i < presentation.sizeOf(7340033); i++) {
                    lornevia.data.model.DataSet annotation = presentation.getDataSetAt(7340033, i);
                    if (annotation.contains(7340041, graphic)) {
                        return annotation;
                    }
                }
            }
            return null;
        }
        
        /// <summary>
        /// Create the measurement overlay (Text) for the given data set
        /// </summary>
        /// <param name="graphic"> Current graphic
        /// </param>
        public virtual void createMeasurementText(lornevia.data.model.DataSet graphic) {
            lornevia.data.model.DataSet annotation = (lornevia.data.model.DataSet)graphic.aspects(contextAspect).get(800);
            // Falls back to lesion 1 when the graphic carries no number.
            int lesionNumber = graphic.getIntAt(536940699, 0, 1);
            lornevia.data.model.DataSet text = lornevia.core.ContextBroker.infospace().createDataSet(lornevia.data.dicom.Dicom.Text);
            text.beginUpdate();
            text.setAt(536940653, 0, "Arial");
            // Starts empty; updateMeasurementText writes the formatted length into it.
            text.setAt(7340038, 0, "");
            text.setAt(536940672, 0, "TOPRIGHT");
            text.setAt(536940699, 0, lesionNumber);
            // Takes the graphic's colour value when the graphic has one.
            if (graphic.contains(536940629)) {
                int color = graphic.getIntAt(536940629, 0);
                text.setAt(536940707, 0, color);
            }
            text.setAt(536940709, 0, 0);
            // The value 1 under 537350197 marks this text as a measurement text, and setTextObject
            // matches only texts that carry it.
            text.setAt(537350197, 0, 1);
            text.setAt(537350196, 0, 7);
            text.setAt(537350193, 0, "IGNORE");
            // Shares the graphic's annotation link so that the text can be traced back to its
            // annotation.
            text.aspects(contextAspect).set(800, graphic.aspects(contextAspect).get(800));
            text.endUpdate();
            // Added to the annotation's text list under 7340040, where setTextObject and
            // removeMeasurementText look for it.
            annotation.add(7340040, text);
            measurementText = text;
        }
        
        /// <summary>
        /// Update the measurement text for the given graphic
        /// </summary>
        /// <param name="graphic"> Current graphic
        /// </param>
        public virtual void updateMeasurementText(lornevia.data.model.DataSet graphic) {
            // With measurement display enabled, an existing measurement text for this lesion is
            // looked up first and reused before a new one is made.
            if (displayLesionMeasurement) {
                setTextObject(graphic);
            }
            if (measurementText == null) {
                createMeasurementText(graphic);
            }
            // The length is recomputed from image, presentation and graphic on each call. For
            // example, 12.5 becomes " 12.5" if the shared pattern shows one decimal.
            double length = lornevia.application.mirror.imaging.utilities.LesionManager.getLength(this.image(), this.presentation(), graphic, 0);
            measurementText.setAt(7340038, 0, decimalFormat.format(length));
        }
        
        /// <summary>
        /// Find the existing measurement text for the given graphic
        /// </summary>
        /// <param name="graphic"> Current graphic
        /// </param>
        private void setTextObject(lornevia.data.model.DataSet graphic) {
            lornevia.data.model.DataSet annotation = (lornevia.data.model.DataSet)graphic.aspects(contextAspect).get(800);
            // The graphic's lesion number, 0 when absent, is compared with each text in the
            // annotation's list under 7340040.
            int lesionNumber = graphic.getIntAt(536940699, 0, 0);
            if (annotation.contains(7340040)) {
                for (int i = 0; i < annotation.sizeOf(7340040); i++) {
                    lornevia.data.model.DataSet text = annotation.getDataSetAt(7340040, i);
                    // Only measurement texts that carry the same lesion number are matched. The
                    // first one found is kept: the lesion's label, made after it, is attached to
                    // the same point of the line.
                    if (text.getIntAt(536940699, 0) == lesionNumber && text.getIntAt(537350197, 0, 0) == 1) {
                        measurementText = text;
                        break;
                    }
                }
            }
        }
        
        /// <summary>
        /// Delete the measurement text
        /// </summary>
        /// <param name="graphic"> Current graphic
        /// </param>
        public virtual void removeMeasurementText(lornevia.data.model.DataSet graphic) {
            // Does nothing unless this gesture holds a measurement text; otherwise that text is
            // removed from the graphic's annotation and the field is cleared.
            if (measurementText != null) {
                lornevia.data.model.DataSet annotation = (lornevia.data.model.DataSet)graphic.aspects(contextAspect).get(800);
                annotation.remove(7340040, measurementText);
                measurementText = null;
            }
        }
        
        [com.ms.vjsharp.cor.JavaFlags(4227077), com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")] public override object MemberwiseClone() {
            // Runs ObjectImpl.clone on this object before returning the base class's
            // MemberwiseClone result.
            com.ms.vjsharp.lang.ObjectImpl.clone(this);
            return base.MemberwiseClone();
        }
        
        [com.ms.vjsharp.cor.JavaFlags(4227073)] public override string ToString() {
            // The text form comes from ObjectImpl.jloToString.
            return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
        }
    }
}
