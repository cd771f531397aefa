/*
 * Holds the support code for a contour-pushing interactor that edits existing polygon annotations
 * with a circular cursor. Nested constants name its preferences, the image and screen coordinate
 * spaces, and the push mode. attached and detached track the LesionManager and LayerManager peers
 * and pass the lesion manager to the context menu. findContours gathers the current user's
 * eligible polygon graphic objects and wires aspects onto them. toPushTool and fromPushTool
 * convert point arrays between image and cell coordinates when working in screen space.
 * applyPoints writes a point array back into a graphic object, and notifyChange passes that edit
 * on to the overlay and the lesion manager. The cursor size list with its current index sets both
 * the circle cursor and the push radius.
 */
namespace lornevia.application.mirror.imaging.interactors {
    using com.ms.vjsharp.lang;
    using System.Reflection;
    using com.ms.vjsharp.util;
    using java.awt;
    using java.awt.geom;
    using java.util;
    using Lornevia.Segmentation.PushTool;
    using lornevia.core;
    using lornevia.data;
    using lornevia.data.model;
    using lornevia.imaging;
    using lornevia.imaging.viewer;
    using lornevia.imaging.viewer.events;
    using lornevia.application.core.interfaces;
    using lornevia.application.core.utilities;
    using lornevia.application.data;
    using lornevia.application.imaging.interactors;
    using lornevia.application.imaging.utilities;
    using lornevia.application.mirror.data.utilities;
    using lornevia.application.mirror.imaging.utilities;
    using lornevia.util;

    [com.ms.vjsharp.cor.JavaInterfaces("1;lornevia/core/Attachable;")]
    public partial class PushTool : KernelInteractorExt, Attachable {
        [com.ms.vjsharp.cor.JavaFlags(57)]
        public sealed class Preference {
            /// <summary>
            /// Preference keys for the coordinate space the tool works in and for its list of
            /// cursor sizes.
            /// </summary>
            public const string SPACE = "PushToolSpace";
            public const string CURSOR_SIZES = "PushToolCursorSizes";

            [com.ms.vjsharp.cor.JavaFlags(57)]
            public sealed class Space {
                /// <summary>
                /// Allowed values of the SPACE preference.
                /// </summary>
                public const string IMAGE = "image";
                public const string SCREEN = "screen";
            }
        }
        [com.ms.vjsharp.cor.JavaFlags(57)]
        public sealed class Mode {
            public const string PUSH = "push";
        }
        private static readonly DataSet[] _template = new DataSet[1];
        /// <summary>
        /// Key under which each graphic object stores its annotation (800), image (806) and
        /// presentation (807).
        /// </summary>
        private readonly ContextAspectFactory contextAspect;
        private ObjectContextMenu contextMenu;
        private LesionManager lesionManager;
        private DataSet[] contours;
        private bool[] updateRequired;
        private Lornevia.Segmentation.PushTool.PushTool[] pushTools;
        private LayerManager layerManager;
        private lornevia.application.core.interfaces.Logger logger;
        private bool pushing;
        private int[] lastMouseLocation;
        /// <summary>
        /// When true, points, mouse positions and the radius are in cell pixels; when false, they
        /// are in image coordinates.
        /// </summary>
        private bool screenSpace;
        /// <summary>
        /// Cursor radii in cell pixels; cursorIndex selects the current one, and getRadius scales
        /// it to image units when not in screen space.
        /// </summary>
        private int[] cursorSizes;
        private int cursorIndex;
        private System.Windows.Forms.Cursor cursor;
        [com.ms.vjsharp.cor.JavaFlags(25)]
        public static DataSet template() {
            lock (_template) {
                if (_template[0] == null) {
                    _template[0] = lornevia.util.Preference.getTemplate(java.lang.Class.FromType(typeof(PushTool)), "PushTool.model", "PushTool.graft", "resources/PushTool.xml");
                }
            }
            // Returns the result of copy() on the cached template, loaded once under the lock.
            return (DataSet)_template[0].copy();
        }
        /// <summary>
        /// Besides recording the lesion manager, it is handed to an existing context menu so the
        /// menu and the tool use the same one.
        /// </summary>
        public override void attached(Pin pin) {
            base.attached(pin);
            Portal actor = pin.port().actor;
            if (actor is LesionManager) {
                this.lesionManager = (LesionManager)actor;
                if (this.contextMenu != null) {
                    this.contextMenu.setLesionManager(this.lesionManager);
                }
            }
            else if (actor is LayerManager) {
                this.layerManager = (LayerManager)actor;
            }
        }
        /// <summary>
        /// Clears a manager only when it is the same instance that was attached, and clears the
        /// context menu's lesion manager along with it.
        /// </summary>
        public override void detached(Pin pin) {
            base.detached(pin);
            Portal actor = pin.port().actor;
            if (actor is LesionManager && (object)actor == (object)this.lesionManager) {
                this.lesionManager = null;
                if (this.contextMenu != null) {
                    this.contextMenu.setLesionManager(null);
                }
            }
            else if (actor is LayerManager && (object)actor == (object)this.layerManager) {
                this.layerManager = null;
            }
        }

        [com.ms.vjsharp.cor.JavaFlags(4)]
        public override string solicit(string[] candidates) {
            if (this.image() == null || this.presentation() == null) {
                return null;
            }
            UserRoleManager roleManager = (UserRoleManager)ContextBroker.bindToObject("#UserRoleManager");
            if (roleManager.getModel().getBooleanAt(UserRoleManager.Model.editOwnMeasurements, 0, false) == false && roleManager.getModel().getBooleanAt(UserRoleManager.Model.editOtherMeasurements, 0, false) == false) {
                return null;
            }
            else {
                return base.solicit(candidates);
            }
        }
        /// <summary>
        /// Stores the viewer on the annotation under 809, and the annotation, image and
        /// presentation on the graphic object under contextAspect. Each is set only when absent, so
        /// repeated calls keep the first values. notifyChange later reads the annotation back from
        /// 800.
        /// </summary>
        private void setupAspects(DataSet ga, DataSet go, DataSet image, DataSet ps) {
            if (ga.getAspect(ga, 809) == null) {
                ga.aspects(ga).set(809, this.getViewer());
            }
            if (go.getAspect(this.contextAspect, 800) == null) {
                go.aspects(this.contextAspect).set(800, ga);
                go.aspects(this.contextAspect).set(806, image);
                go.aspects(this.contextAspect).set(807, ps);
            }
        }
        /// <summary>
        /// Steps to the next larger size, but stays put at the last index; the current cursor is
        /// applied to the cell even when the size did not change.
        /// </summary>
        private void enlargeCursor() {
            if (this.cursorIndex < this.cursorSizes.Length - 1) {
                this.setCursor(this.cursorIndex + 1);
            }
            if (this.cursor != null) {
                this.getEvent().cell().setCursor(this.cursor);
            }
        }
        /// <summary>
        /// Mirror of enlargeCursor that stops at index 0.
        /// </summary>
        private void shrinkCursor() {
            if (this.cursorIndex > 0) {
                this.setCursor(this.cursorIndex - 1);
            }
            if (this.cursor != null) {
                this.getEvent().cell().setCursor(this.cursor);
            }
        }

        /// <summary>
        /// Updates the index, calls createTools(1), and builds a circle cursor with the radius at
        /// that index. It does not apply the cursor; the callers do.
        /// </summary>
        private void setCursor(int index) {
            this.cursorIndex = index;
            this.createTools(1);
            var firstTool = this.pushTools[0];
            this.cursor = Lornevia.Segmentation.PushTool.PushTool.CreateCircleCursor(this.cursorSizes[index]);
        }

        /// <summary>
        /// Returns an empty array when the active layer is not editable, because getUserName is
        /// then null. Otherwise it makes two passes over the presentation's graphic annotations.
        /// </summary>
        private DataSet[] findContours() {
            string layerId = this.getLayerId();
            string userName = this.getUserName();
            ArrayList result = new ArrayList();
            if (userName != null) {
                var annotations = this.presentation().select(".//dicom:GraphicAnnotation");
                ArrayList ownAnnotations = new ArrayList();
                // First pass: keeps annotations whose layer's user info matches the active user,
                // ignoring case. The layer manager is non-null here because getUserName returned
                // non-null.
                for (int i = 0; i < annotations.Length; i++) {
                    var annotation = (DataSet)annotations[i];
                    string graphicLayer = annotation.getStringAt(7340034, 0, "");
                    if (StringImpl.equalsIgnoreCase(this.layerManager.getUserInfo(graphicLayer), this.getUserName())) {
                        ownAnnotations.add(annotation);
                    }
                }
                for (int i = 0; i < ownAnnotations.size(); i++) {
                    var annotation = (DataSet)ownAnnotations.get(i);
                    var graphicObject = annotation.getDataSetAt(7340041, 0, null);
                    if (graphicObject == null) {
                        continue;
                    }
                    string linkValue = graphicObject.getStringAt(536940657, 0, null);
                    // Second pass: keeps a graphic object only if all of these hold. The
                    // annotation has graphicAnnotationType 0 or 1. The type string is exactly
                    // "POLYGON". Attribute 537350160 is "Y", with an absent value counting as "Y".
                    // It has no non-empty 536940657 link value.
                    if (annotation.contains(PrivateAttributes.graphicAnnotationType) && StringImpl.equals("POLYGON", graphicObject.getStringAt(7340067, 0, null)) && StringImpl.equalsIgnoreCase(graphicObject.getStringAt(537350160, 0, "Y"), "Y")) {
                        if (linkValue == null || StringImpl.equals("", (object)linkValue)) {
                            if (annotation.getIntAt(PrivateAttributes.graphicAnnotationType, 0, 0) == 1 || annotation.getIntAt(PrivateAttributes.graphicAnnotationType, 0, 0) == 0) {
                                this.setupAspects(annotation, graphicObject, this.image(), this.presentation());
                                // Each accepted object gets its aspects set before it is returned,
                                // so later notifyChange calls can find its annotation.
                                result.add(graphicObject);
                            }
                        }
                    }
                }
            }
            return (DataSet[])result.toArray(new DataSet[result.size()]);
        }

        /// <summary>
        /// Converts the points in place from image to cell coordinates in screen space; in image
        /// space it leaves them unchanged.
        /// </summary>
        private void toPushTool(System.Drawing.PointF[] points) {
            if (this.screenSpace) {
                var imagePoint = new Point2D.Float();
                for (int i = 0; i < points.Length; i++) {
                    imagePoint.setLocation((double)points[i].X, (double)points[i].Y);
                    var cellPoint = this.getEvent().cell().imageToCell(imagePoint);
                    points[i].X = cellPoint.x;
                    points[i].Y = cellPoint.y;
                }
            }
        }

        /// <summary>
        /// Reverse of toPushTool, also in place. Cell positions are rounded to integers first, so a
        /// round trip can shift a point by up to half a cell pixel.
        /// </summary>
        private void fromPushTool(System.Drawing.PointF[] points) {
            if (this.screenSpace) {
                var cellPoint = new Point();
                for (int i = 0; i < points.Length; i++) {
                    cellPoint.x = Utilities.floatToInt(points[i].X);
                    cellPoint.y = Utilities.floatToInt(points[i].Y);
                    var imagePoint = this.getEvent().cell().cellToImage(cellPoint);
                    points[i].X = (float)imagePoint.getX();
                    points[i].Y = (float)imagePoint.getY();
                }
            }
        }

        /// <summary>
        /// Flattens the points into x0,y0,x1,y1 order; three points give six floats and a count of
        /// 3 in 7340065.
        /// </summary>
        private void applyPoints(DataSet go, System.Drawing.PointF[] points) {
            int coordinateCount = 2 * points.Length;
            float[] coordinates = new float[coordinateCount];
            int index = 0;
            for (int i = 0; i < points.Length; i++) {
                coordinates[index] = points[i].X;
                coordinates[index + 1] = points[i].Y;
                index += 2;
            }
            // The count, coordinates and label attachment are changed inside one begin/end update,
            // and the finally block makes sure endUpdate runs even if a step throws.
            go.beginUpdate();
            try {
                go.setAt(7340065, 0, points.Length);
                go.set(7340066, coordinates);
                var label = GraphicUtils.findLabel(go);
                // A label attached to the contour has its attachment index recalculated against
                // the new points.
                if (label != null) {                    
                    ContourUtils.setAttachmentIndex(go, label);
                }
            }
            finally {
                go.endUpdate();
            }
        }
        
        /// <summary>
        /// Stops silently when there is no lesion manager, measurements are not allowed on this
        /// image, the viewer has no data view, or the object has no annotation aspect from
        /// setupAspects.
        /// </summary>
        private void notifyChange(DataSet go) {
            if (this.lesionManager == null || this.lesionManager.allowMeasurementsOnImage(this.image()) == false) {
                return;
            }
            Viewer viewer = this.getEvent().cell().getViewer();
            DataView view = ImageUtils.getFirstDataView(viewer);
            if (view == null) {
                return;
            }
            DataSet annotation = (DataSet)go.aspects(this.contextAspect).get(800);
            if (annotation == null) {
                return;
            }
            // The overlay is updated before the lesion manager is told about the change.
            OverlayData.update(this.contextAspect, this.image(), this.presentation(), this.getLayerId(), ContourUtils.getContourNumber(go));
            this.lesionManager.modifyLesion(view, annotation, go);
        }

        /// <summary>
        /// Reads the mouse event's cell position, converting from screen positions first when
        /// isCellRelative is false. It returns a cell point in screen space and an image point
        /// rounded to integers otherwise. It assumes the current event is a MouseEvent.
        /// </summary>
        private Point getMousePosition(bool isCellRelative) {
            var mouseEvent = (MouseEvent)this.getEvent();
            Point cellPoint = new Point(mouseEvent.getCellX(), mouseEvent.getCellY());
            if (isCellRelative == false) {
                cellPoint = this.getEvent().cell().screenToCell(cellPoint);
            }
            if (this.screenSpace) {
                return cellPoint;
            }
            else {
                var imagePoint = this.getEvent().cell().cellToImage(cellPoint);
                return new Point(Utilities.doubleToInt(imagePoint.getX()), Utilities.doubleToInt(imagePoint.getY()));
            }
        }

        /// <summary>
        /// In screen space the radius is the cursor size itself. Otherwise the image units per cell
        /// pixel are measured by mapping cell x from 0 to 100. For example, if 100 cell pixels span
        /// 50 image units, scaleX is 0.5 and a cursor size of 20 gives a radius of 10.
        /// </summary>
        private int getRadius() {
            if (this.screenSpace) {
                return this.cursorSizes[this.cursorIndex];
            }
            else {
                Point2D origin = this.getEvent().cell().cellToImage(new Point(0, 0));
                Point2D offset = this.getEvent().cell().cellToImage(new Point(100, 0));
                double scaleX = (double)(offset.getX() - origin.getX());
                scaleX /= 100;
                offset = this.getEvent().cell().cellToImage(new Point(0, 100));
                double scaleY = (double)(offset.getY() - origin.getY());
                scaleY /= 100;
                return Utilities.doubleToInt(this.cursorSizes[this.cursorIndex] * scaleX);
            }
        }

        [com.ms.vjsharp.cor.JavaFlags(4)]
        public virtual ObjectContextMenu getContextMenu() {
            if (this.contextMenu == null) {
                this.contextMenu = new ObjectContextMenu(this.getViewer());
                this.contextMenu.setLesionManager(this.lesionManager);
            }
            return this.contextMenu;
        }

        [com.ms.vjsharp.cor.JavaFlags(4)]
        public virtual void showContextMenu(Point pointInViewer, DataSet graphic) {
            this.getContextMenu().show(this, pointInViewer, graphic, false);
        }

        /// <summary>
        /// Both getLayerId and getUserName return null unless the active layer is editable by the
        /// active user.
        /// </summary>
        private string getLayerId() {
            if (this.layerManager != null && this.layerManager.getEditable(this.layerManager.getActiveLayerName(), this.layerManager.getActiveUserName())) {
                return this.layerManager.getActiveLayerId();
            }
            else {
                return null;
            }
        }

        private string getUserName() {
            if (this.layerManager != null && this.layerManager.getEditable(this.layerManager.getActiveLayerName(), this.layerManager.getActiveUserName())) {
                return this.layerManager.getActiveUserName();
            }
            else {
                return null;
            }
        }

        /// <summary>
        /// Looks up the key in the interactors' localized resource set.
        /// </summary>
        public virtual string getResourceString(string key) {
            var resourceManager = (LocaleResourceManager)ContextBroker.bindToObject("#LocaleResourceManager");
            return resourceManager.getStringResource(Assembly.GetExecutingAssembly(), "lornevia.application.mirror.imaging.interactors.resources.ImagingInteractRes", key);
        }

        /// <summary>
        /// Returns the model of the first graphic annotation interactor wired to the viewer's
        /// #InteractorPort, or null when there is none.
        /// </summary>
        private DataSet getGraphicInteractorModel(Viewer viewer) {
            for (int i = 0; i < viewer.port("#InteractorPort").count(); i++) {
                var interactor = viewer.port("#InteractorPort").pin(i).wire();
                if (ImageUtils.isGraphicAnnotationInteractor(interactor)) {
                    return ((GraphicAnnotationExt)interactor).getModel();
                }
            }
            return null;
        }
    }
}
