/*
 * Implements an interactor where a mouse drag sketches a shape on the image and, when the mouse is
 * released, an IsocontourHotSpot generates a contour from it. attached and detached keep
 * references to the LesionManager and LayerManager peers. solicit accepts the interaction only
 * when it has a layer manager, an image, a presentation and draw permission. action runs a #start,
 * #continue, #stop sequence. #start records the point and whether an editable layer exists,
 * #continue creates the hot spot on the first real movement and then reshapes it, and #stop
 * applies the last movement and has the hot spot generate. Colour, density factor and 3D mode come
 * from model properties, falling back to preference-based defaults read in the constructor.
 */
namespace lornevia.application.mirror.imaging.interactors {
    using com.ms.vjsharp.lang;
    using com.ms.vjsharp.util;
    using java.awt;
    using java.awt.geom;
    using System.Reflection;
    using lornevia.core;
    using lornevia.data.model;
    using lornevia.imaging;
    using lornevia.imaging.viewer;
    using lornevia.imaging.viewer.events;
    using lornevia.application.core.interfaces;
    using lornevia.application.core.utilities;
    using lornevia.application.imaging.interactors;
    using lornevia.application.mirror.data.utilities;
    using lornevia.application.mirror.imaging.utilities;
    using lornevia.util;
    [com.ms.vjsharp.cor.JavaInterfaces("1;lornevia/core/Attachable;")]
    public class Isocontour : KernelInteractorExt, Attachable {
        /// <summary>
        /// Shape being drawn in the current drag; null from #start until the pointer first moves,
        /// and cleared again by finish.
        /// </summary>
        private IsocontourHotSpot currentHotSpot;
        private LayerManager layerManager;
        private LesionManager lesionManager;
        private static int tolerance;
        private int defaultColor;
        private static lornevia.application.core.interfaces.Logger logger;
        /// <summary>
        /// Image-space position of the previous mouse event in the drag; modify moves the shape by
        /// the difference from it.
        /// </summary>
        private Point2D ptLast;
        /// <summary>
        /// Set at #start when there is no editable active layer; it stops drawing for the whole
        /// drag and triggers a warning at #stop.
        /// </summary>
        private bool invalidLayer;
        private double defaultDensityFactor;
        private bool default3DMode;
        /// <summary>
        /// One-element array used both as the lazily filled template cache and as the lock guarding
        /// it.
        /// </summary>
        private static readonly DataSet[] _template = new DataSet[1];
        public Isocontour()
            : base() {
            // Colour used when the model has no usable #colour property.
            this.defaultColor = ImagingUtility.dicomRGB(255, 153, 0);
            logger = Log.getLogger(this);
            this.layerManager = null;
            this.lesionManager = null;
            // Both defaults are read from preferences keyed on IsocontourHotSpot, not on this
            // class; the density factor falls back to 0.8.
            this.defaultDensityFactor = Preference.getDouble(java.lang.Class.FromType(typeof(IsocontourHotSpot)), "IsocontourDensityFactor", 0.8);
            this.default3DMode = Preference.getBoolean(java.lang.Class.FromType(typeof(IsocontourHotSpot)), "Isocontour3D", false);
        }
        [com.ms.vjsharp.cor.JavaFlags(25)]
        public static DataSet template() {
            // Loading happens once under the lock, so concurrent first calls load the template
            // only once.
            lock (_template) {
                if (_template[0] == null) {
                    _template[0] = Preference.getTemplate(java.lang.Class.FromType(typeof(Isocontour)), "Isocontour.model", "Isocontour.graft", "resources/Isocontour.xml");
                }
            }
            // Callers get the result of copy() rather than the cached set itself.
            return (DataSet)_template[0].copy();
        }
        /// <summary>
        /// Completes the interactor model from the template.
        /// </summary>
        [com.ms.vjsharp.cor.JavaFlags(4)]
        public override DataSet complete(DataSet model) {
            // Fills the given model from a fresh template copy.
            return KernelInteractorExt.complete(model, template());
        }
        /// <summary>
        /// Records the peer by its type; actors that are neither manager are ignored.
        /// </summary>
        public override void attached(Pin pin) {
            base.attached(pin);
            Portal actor = pin.port().actor;
            if (actor is LesionManager) {
                this.lesionManager = (LesionManager)actor;
            }
            else if (actor is LayerManager) {
                this.layerManager = (LayerManager)actor;
            }
        }
        /// <summary>
        /// A manager is cleared only when it is the same instance that was attached, so detaching
        /// another manager of the same type keeps the current reference.
        /// </summary>
        public override void detached(Pin pin) {
            base.detached(pin);
            Portal actor = pin.port().actor;
            if (actor is LesionManager && (object)actor == (object)this.lesionManager) {
                this.lesionManager = null;
            }
            else if (actor is LayerManager && (object)actor == (object)this.layerManager) {
                this.layerManager = null;
            }
        }
        [com.ms.vjsharp.cor.JavaFlags(4)]
        public override string solicit(string[] candidates) {
            if (this.layerManager == null) {
                return null;
            }
            if (this.image() == null || this.presentation() == null) {
                return null;
            }
            UserRoleManager roleManager = (UserRoleManager)ContextBroker.bindToObject("#UserRoleManager");
            bool canDraw = roleManager.getModel().getBooleanAt(UserRoleManager.Model.drawMeasurements, 0, false);
            bool canEdit = roleManager.getModel().getBooleanAt(UserRoleManager.Model.editOwnMeasurements, 0, false) || roleManager.getModel().getBooleanAt(UserRoleManager.Model.editOtherMeasurements, 0, false);
            if (canDraw == false) {
                return null;
            }
            var image = this.image();
            // If the image has a 537350401 entry, its 537350473 string decides: "reformat" in any
            // letter case is accepted, and anything else, including an empty value, is declined.
            // An image with no such entry is accepted.
            if (image.sizeOf(537350401, 0) > 0) {
                var imageInfo = image.getDataSetAt(537350401, 0);
                string imageKind = imageInfo.getStringAt(537350473, 0, "");
                if (StringImpl.equalsIgnoreCase(imageKind, "REFORMAT")) {
                    return candidates[0];
                }
                else {
                    return null;
                }
            }
            return candidates[0];
        }
        [com.ms.vjsharp.cor.JavaFlags(4)]
        public override bool action(string mode, string phase) {
            var viewerEvent = this.getEvent();
            if (viewerEvent is MouseEvent) {
                Viewer.Cell cell = viewerEvent.cell();
                // Cell coordinates are converted to image coordinates, so every stored point and
                // delta is in image space.
                Point cellPoint = new Point(((MouseEvent)viewerEvent).getCellX(), ((MouseEvent)viewerEvent).getCellY());
                Point2D imagePoint = cell.cellToImage(cellPoint);
                if (StringImpl.equalsIgnoreCase(phase, "#start")) {
                    this.ptLast = imagePoint;
                    // The layer check is made once per drag, so a layer change during the drag
                    // does not take effect until the next #start.
                    this.invalidLayer = this.getLayerId() == null;
                    this.currentHotSpot = null;
                }
                else if (StringImpl.equalsIgnoreCase(phase, "#continue")) {
                    if (this.currentHotSpot != null) {
                        this.modify(imagePoint);
                    }
                    else if (this.invalidLayer == false && this.closeEnough(this.ptLast, imagePoint) == false) {
                        this.beginDraw(imagePoint);
                    }
                    // Updated on every #continue, so each modify call applies only the movement
                    // since the previous event.
                    this.ptLast = imagePoint;
                }
                else if (StringImpl.equalsIgnoreCase(phase, "#stop")) {
                    // The warning appears whenever the layer was invalid at #start, even though
                    // nothing was drawn.
                    if (this.invalidLayer) {
                        var resourceManager = (LocaleResourceManager)ContextBroker.bindToObject("#LocaleResourceManager");
                        var message = resourceManager.getStringResource(Assembly.GetExecutingAssembly(), "lornevia.application.mirror.imaging.interactors.resources.ImagingInteractRes", "InvalidLayerMsg");
                        UiUtils.displayWarning(message);
                    }
                    if (this.currentHotSpot != null) {
                        this.modify(imagePoint);
                    }
                    // finish does nothing when no shape was started.
                    this.finish();
                }
            }
            return false;
        }
        /// <summary>
        /// Builds the hot spot at the first moved point on the active layer, using the configured
        /// colour and 3D mode. It then registers the hot spot as an aspect of its own graphic under
        /// IsocontourHotSpot.context().
        /// </summary>
        private void beginDraw(Point2D imagePoint) {
            var layerId = this.getLayerId();
            int color = this.getColor();
            this.currentHotSpot = new IsocontourHotSpot(this.getViewer(), this.image(), this.presentation(), layerId, this.layerManager.getLayerName(layerId), color, imagePoint, this.lesionManager, this.get3DMode());
            this.currentHotSpot.getGraphicDataSet().setAspect(IsocontourHotSpot.context(), 0, this.currentHotSpot);
        }
        /// <summary>
        /// Reads attribute 7340066 as a float array of at least eight values and shifts it by the
        /// drag delta (dx,dy). Read as four x,y pairs, pair 0 moves by (0,dy/2), pair 1 by
        /// (dx,dy/2), pair 2 by (dx/2,0) and pair 3 by (dx/2,dy). For a delta of (4,2), indices 1
        /// and 3 gain 1, index 2 gains 4, indices 4 and 6 gain 2, and index 7 gains 2.
        /// </summary>
        private void modify(Point2D imagePoint) {
            float deltaX = (float)(imagePoint.getX() - this.ptLast.getX());
            float deltaY = (float)(imagePoint.getY() - this.ptLast.getY());
            var graphic = this.currentHotSpot.getGraphicDataSet();
            var points = (float[])graphic.get(7340066).toArray();
            points[1] += deltaY / 2.0F;
            points[2] += deltaX;
            points[3] += deltaY / 2.0F;
            points[4] += deltaX / 2.0F;
            points[6] += deltaX / 2.0F;
            points[7] += deltaY;
            // The modified array is written back; until then the graphic still holds the old
            // values.
            graphic.set(7340066, points);
        }
        /// <summary>
        /// Generates the contour with the current density factor, then clears the hot spot so a
        /// later #stop cannot generate it again.
        /// </summary>
        private void finish() {
            if (this.currentHotSpot == null) {
                return;
            }
            this.currentHotSpot.generate(this.getDensityFactor());
            this.currentHotSpot = null;
        }
        /// <summary>
        /// Returns null when there is no layer manager or when the active layer is not editable by
        /// the active user.
        /// </summary>
        private string getLayerId() {
            if (this.layerManager != null && this.layerManager.getEditable(this.layerManager.getActiveLayerName(), this.layerManager.getActiveUserName())) {
                return this.layerManager.getActiveLayerId();
            }
            else {
                return null;
            }
        }
        private int getColor() {
            // Only the first matching #colour property is used; its first 1074221074 value wins,
            // and otherwise the default colour applies.
            DataEntity[] properties = this.getModel().select(".//config:Property[config:name='#colour']");
            if (properties != null && properties.Length > 0) {
                var property = (DataSet)properties[0];
                if (property.contains(1074221074) && property.sizeOf(1074221074) > 0) {
                    return property.getIntAt(1074221074, 0);
                }
            }
            return this.defaultColor;
        }
        private double getDensityFactor() {
            // Same lookup pattern as getColor, reading the first 1074221078 value as a double.
            DataEntity[] properties = this.getModel().select(".//config:Property[config:name='#IsoContourDensityFactor']");
            if (properties != null && properties.Length > 0) {
                var property = (DataSet)properties[0];
                if (property.sizeOf(1074221078, 0) > 0) {
                    return property.getDoubleAt(1074221078, 0);
                }
            }
            return this.defaultDensityFactor;
        }
        private bool get3DMode() {
            DataEntity[] properties = this.getModel().select(".//config:Property[config:name='#IsoContour3D']");
            if (properties != null && properties.Length > 0) {
                var property = (DataSet)properties[0];
                // A value of 1 turns 3D mode on and any other integer turns it off. If the
                // property or value is absent, the preference default applies.
                if (property.sizeOf(1074221074, 0) > 0) {
                    int value = property.getIntAt(1074221074, 0);
                    return value == 1;
                }
            }
            return this.default3DMode;
        }
        private bool closeEnough(Point2D pt1, Point2D pt2) {
            var epsilon = 0.0001F;
            // Both axes must differ by strictly less than 0.0001 for the points to count as the
            // same.
            if (java.lang.Math.abs(pt1.getX() - pt2.getX()) < (double)epsilon && java.lang.Math.abs(pt1.getY() - pt2.getY()) < (double)epsilon) {
                return true;
            }
            return false;
        }
    }
}
