namespace lornevia.application.mirror.imaging.interactors {
    using lornevia.application.core.interfaces;
    using com.ms.vjsharp.cor;
    using lornevia.application.core.utilities;
    using lornevia.core;
    using lornevia.data.model;
    using lornevia.data;
    using lornevia.imaging;
    using lornevia.imaging.viewer;
    using lornevia.imaging.viewer.events;
    using lornevia.application.data;
    using lornevia.application.mirror.imaging;
    using lornevia.application.mirror.imaging.utilities;
    using lornevia.application.imaging.utilities;
    using lornevia.application.mirror.data;
    using lornevia.application.mirror.data.utilities;
    using com.ms.vjsharp.util;
    using System;
    using System.Reflection;
    using System.Drawing;
    using lornevia.util;
    using System.Windows.Forms;
    using Lornevia.Segmentation.LesionContouring;
    using Lornevia.Segmentation.Framework;
    
    /// <summary>
    /// The EditContour interactor intercepts mouse events to
    /// modifi polygons of a lesion contour.
    /// </summary>
    [JavaInterfaces("1;lornevia/core/Attachable;")]
    public class EditContour : GraphicAnnotationExt, Attachable {
        /// <summary>
        /// Set per drag in beginEditPolygon and cleared in endEditPolygon.
        /// </summary>
        public Lornevia.Segmentation.LesionContouring.ILesionSegmenter m_lesionSegmenter;

        /// <summary>List of modes, kept in a class, because of the delegation model
        /// This is sort of an enumeration style
        /// </summary>
        [JavaFlags(57)]
        public sealed class Mode {
            /// <summary> EDITCONTOUR mode. Mode to edit polygon contour through limited touch interface</summary>
            public const string EDITCONTOUR = "editContour";
            
            public Mode() {
            }
            
            [JavaFlags(4227077)]
            [JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
            public object MemberwiseClone() {
                com.ms.vjsharp.lang.ObjectImpl.clone(this);
                return base.MemberwiseClone();
            }
            
            [JavaFlags(4227073)]
            public override string ToString() {
                return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
            }
        }
        
        /// <summary>Used to customize the contextmenu.</summary>
        private ObjectContextMenu contextMenu;
        
        /// <summary>Initialize the EditContour template for MIRIAM.</summary>
        [JavaFlags(25)]
        public static DataSet template() {
            // The template is loaded once under the lock, so concurrent first calls load it only
            // once.
            lock(_template) {
                if (_template[0] == null) {
                    _template[0] = Preference.getTemplate(java.lang.Class.FromType(typeof(EditContour)), "EditContour.model", "EditContour.graft", "resources/EditContour.xml");
                }
            }
            return (DataSet) _template[0].copy();
        }
        
        /// <summary>Creates an instance of the Interactor and initialises the context aspect
        /// factory.
        /// </summary>
        public EditContour() {
            lesionManager = null;
            layerManager = null;
            logger = null;
            screenSpace = false;
            m_image2D = null;
            m_activeIndex = 0;
            m_tolerance = 5;
            cursor = null;
            logger = Log.getLogger(this);
            logger.debug("Creating the Edit Contour interactor");
            contextAspect = ((ContextAspectFactory)(ContextBroker.bindToObject("#ImagingContext")));
        }
        
        /// <summary>Completes the interactor model from the EditContour template.</summary>
        [JavaFlags(4)]
        public override DataSet complete(DataSet model) {
            return lornevia.application.imaging.interactors.KernelInteractorExt.complete(model, template());
        }
        
        /// <summary>
        /// In edit mode a drag moves the contour point nearest the press: the segmenter traces the
        /// outline anew through the mouse position while the drag goes on, and the release keeps
        /// the result. Always returns false.
        /// </summary>
        [JavaFlags(4)]
        public override bool action(string mode, string phase) {
            if (!com.ms.vjsharp.lang.StringImpl.equalsIgnoreCase(mode, Mode.EDITCONTOUR) || graphic == null) return false;
            if (com.ms.vjsharp.lang.StringImpl.equalsIgnoreCase(phase, "#start")) this.beginEditPolygon(this.getMousePosition(true));
            else if (com.ms.vjsharp.lang.StringImpl.equalsIgnoreCase(phase, "#continue")) this.continueEditPolygon();
            else if (com.ms.vjsharp.lang.StringImpl.equalsIgnoreCase(phase, "#stop")) this.endEditPolygon();
            return false;
        }
        
        /// <summary> Respond to pin attachment events to get information about the target
        /// <param name="pin">the attaching pin
        /// </param>
        /// </summary>
        [JavaFlags(1)]
        public override void attached(Pin pin) {
            base.attached(pin);
            Portal actor = pin.port().actor;
            // instanceof LesionManager
            if (actor is LesionManager) {
                lesionManager = ((LesionManager)(actor));
                if (this.contextMenu != null) {
                    this.contextMenu.setLesionManager(lesionManager);
                }
            }
            else // instanceof LayerManager
            if (actor is LayerManager) {
                layerManager = ((LayerManager)actor);
            }
        }
        
        /// <summary> Respond to pin detachment events to set the status flags
        /// <param name="pin">the attaching pin
        /// </param>
        /// </summary>
        [JavaFlags(1)]
        public override void detached(Pin pin) {
            base.detached(pin);
            Portal actor = pin.port().actor;
            // A manager is cleared only if it is the one held, so detaching a different manager
            // leaves the current one in place.
            if (actor is LesionManager && actor == lesionManager)
            {
                lesionManager = null;
                if (this.contextMenu != null) 
                {
                    this.contextMenu.setLesionManager(null);
                }
            }
            else if ((actor is LayerManager) && (actor == layerManager))
            {
                layerManager = null;
            }
        }
        
        /// <summary>Checks protocol context, sets context menu for the interactor and
        /// checks if mouse hovered over an object.
        /// </summary>
        /// <param name="candidates">the candidate modes to bid on
        /// </param>
        /// <returns> the bid string or null to decline
        /// </returns>
        [JavaFlags(4)]
        public override string solicit(string[] candidates) {
            if (this.image() == null || this.presentation() == null || candidates.Length == 0) return null;
            UserRoleManager roleManager = (UserRoleManager)ContextBroker.bindToObject("#UserRoleManager");
            // Editing is offered when the user may edit either their own or other users'
            // measurements. Both flags default to false if absent.
            int isEditAllowed = (!roleManager.getModel().getBooleanAt(UserRoleManager.Model.editOwnMeasurements, 0, false) &&!roleManager.getModel().getBooleanAt(UserRoleManager.Model.editOtherMeasurements, 0, false))?0:1;
            if (isEditAllowed == 0) return null;
            DataSet interactorModel = this.getGraphicInteractorModel(this.getViewer());
            if (interactorModel == null) return null;
            Event currentEvent = this.getEvent();
            Viewer.Cell cell = currentEvent.cell();
            //Graphic mode for Miriam.
            string bid = candidates[0];
            // A tolerant probe within m_tolerance (5) pixels lets a near miss still count as a
            // hit.
            DataSet[] overlays = cell.probe(null, new java.awt.Point(((MouseEvent)(currentEvent)).getCellX(), ((MouseEvent)(currentEvent)).getCellY()), Viewer.Cell.ProbePolicy.Tolerant, m_tolerance);
            DataSet[] hitGraphics = getGraphics(this.getWorkingPresentation(), overlays);
            if (hitGraphics != null && hitGraphics.Length > 0) {
                GraphicUtils.HitResults hit = GraphicUtils.getHitObject(hitGraphics, lornevia.data.dicom.Dicom.Graphic);
                if (hit.hitObject != null) {
                    // The hit graphic is held for the whole drag, and every later edit step writes
                    // to it.
                    this.graphic = hit.hitObject;
                    //A graphic was hit, so we can start editing
                    GraphicUtils.unselectOverlayFromModel(interactorModel);
                    return bid;
                }
            }
            //Graphic was not hit
            GraphicUtils.unselectOverlayFromModel(interactorModel);
            return null;
        }
        
        private void beginEditPolygon(java.awt.Point mousePoint) {
            SegmentationParameters pSegParam = SegmentationParameters.getInstance();
            // When no segmenter is configured, the "mixed" named parameter set is used.
            // continueEditPolygon and endEditPolygon rely on a non-null segmenter.
            m_lesionSegmenter = pSegParam.getLesionSegmenter();
            if (m_lesionSegmenter == null)
                m_lesionSegmenter = pSegParam.getLesionSegmenter(defaultSegmentParamName);
            // Segmentation parameters and the image copy are prepared once per drag rather than
            // per mouse move.
            this.setSegParameters();

            // The stored point count sets the array size. It must match the flat x,y float array,
            // which is read pairwise, or indexing overruns.
            m_numPoints = graphic.getIntAt(0x700021, 0, 0);
            float[] points = (float[])graphic.get(0x700022).toArray();
            int k = 0;
            m_points = new PointF[m_numPoints];
            for (int i = 0; i < m_points.Length; i++)
            {
                m_points[i].X = points[k];
                m_points[i].Y = points[k + 1];
                k += 2;
            }

            // Must run before the fixed-point default below, which is computed from m_activeIndex.
            this.getActiveIndex(mousePoint);

            //Establish fixed points if necessary
    	    ContourUtils cu = ContourUtils.getInstance();
		    // Fixed points stored by an earlier edit are reused, so repeated edits keep the same
		    // anchors rather than moving with each new drag point.
		    if(graphic.aspects(cu).contains(0))
		    {
			    m_fixedPoints = (int[])graphic.getAspect(cu, 0);
		    }
		    else
		    {
			    m_fixedPoints = new int[2];
			    // With no stored fixed points, two anchors are placed a quarter and three quarters
			    // of the way round the contour from the dragged point, so the segmenter keeps the
			    // far side in place. For example, 20 points and active index 3 give anchors
			    // (3+5)%20 = 8 and (3+15)%20 = 18. The casts truncate, and the modulo keeps both
			    // indices inside 0..m_numPoints-1.
			    m_fixedPoints[0] = (m_activeIndex + (int)(0.25*m_numPoints))%m_numPoints;
			    m_fixedPoints[1] = (m_activeIndex + (int)(0.75*m_numPoints))%m_numPoints;
		    }
        }
        
        private void continueEditPolygon()
        {

	        // Each step starts from m_points, which is read once in beginEditPolygon and never
	        // updated here. Every drag step therefore re-segments from the outline as it was at
	        // drag start, not from the previous step's result.
	        SegmentedItem oldSegInfo = new SegmentedItem(m_points, m_fixedPoints);
            java.awt.Point mousePoint = this.getMousePosition(true);
            PointF editPoint = new PointF(mousePoint.x, mousePoint.y);
         
            //Do segmentation using partitions
            EditInfo editInfo = new EditInfo(oldSegInfo, m_image2D, m_activeIndex, editPoint, m_windowCenter, m_windowWidth);
	        SegmentedItem newSegInfo = new SegmentedItem();
	        m_lesionSegmenter.EditContour(editInfo, ref newSegInfo);

            PointF[] newPoints = newSegInfo.GetContour();
	        this.applyPoints(graphic, newPoints);
        }

        private void endEditPolygon() {
	        SegmentedItem oldSegInfo = new SegmentedItem(m_points, m_fixedPoints);
            java.awt.Point mousePoint = this.getMousePosition(true);
            PointF editPoint = new PointF(mousePoint.x, mousePoint.y);
         
            //Do segmentation using partitions
            EditInfo editInfo = new EditInfo(oldSegInfo, m_image2D, m_activeIndex, editPoint, m_windowCenter, m_windowWidth);
	        SegmentedItem newSegInfo = new SegmentedItem();
	        m_lesionSegmenter.EditContour(editInfo, ref newSegInfo);

            PointF[] newPoints = newSegInfo.GetContour();        
	        this.applyPoints(graphic, newPoints);
            // Only the final edit stores the segmenter's fixed points on the graphic. The next
            // beginEditPolygon then picks them up instead of deriving new anchors.
            graphic.setAspect(ContourUtils.getInstance(), 0, newSegInfo.FixedPoints);

            // The edited graphic is reselected in the annotation interactor's model, since solicit
            // cleared the selection when the drag began.
            DataSet interactorModel = getGraphicInteractorModel(this.getViewer());
            GraphicUtils.selectOverlay(interactorModel, graphic);
            this.notifyChange(graphic);
            // The segmenter is dropped so each drag obtains a fresh one in beginEditPolygon.
            m_lesionSegmenter = null;

            //Update the measurements
            DataSet go = (DataSet)graphic.getAspect(contextAspect, 800);
            // Measurements are recomputed only for graphics whose linked object has annotation
            // type 1.
            if (go != null && go.getIntAt(PrivateAttributes.graphicAnnotationType, 0, 0) == 1)
                MeasureUtils.modifyMeasurement(graphic);
        }

        /// <summary>
        /// Picks the contour vertex closest to the mouse by squared distance, so no square root is
        /// needed. On a tie the earlier vertex wins because the comparison is strict. An empty
        /// point array leaves m_activeIndex unchanged.
        /// </summary>
        private void getActiveIndex(java.awt.Point mousePoint) {
            float dx, dy;
            float minDistance = java.lang.Float.MAX_VALUE;
            
            float[] points = (float[])graphic.get(0x700022).toArray();
            int j = 0;
            int k = 0;
            while (j < points.Length)
            {
                dx = mousePoint.x - points[j];
                dy = mousePoint.y - points[j + 1];
                if ((dx * dx + dy * dy < minDistance))
                {
                    minDistance = dx * dx + dy * dy;
                    m_activeIndex = k;
                }

                j = j + 2;
                k++;
            }

        }
        
        private void setSegParameters()
        {
	        // These values feed every EditContour call, so they must be set before the first drag
	        // step.
	        DataSet origRefVolume = this.presentation().getDataSetAt(0x20011068, 0, null);
	        ContourUtils.Image2Modality modality = new ContourUtils.Image2Modality(origRefVolume, this.image());
	        double minValue = modality.getModalityMin();

            DataSet voi = this.presentation().getDataSetAt(0x283110, 0, null);
            // voi is used without a null check, so the presentation must carry this sequence when
            // an edit begins.
            m_windowWidth = Convert.ToInt32(java.lang.Math.round(voi.getDoubleAt(0x281051, 0)));
            // The window center is shifted by the modality minimum so it matches the rebased pixel
            // values of m_image2D. For example, a center of 40 with a minimum of -1024 becomes
            // 1064. The width is a span, so it is only rounded.
            m_windowCenter = Convert.ToInt32(java.lang.Math.round(voi.getDoubleAt(0x281050, 0) - minValue));
            m_image2D = modality.clone2modality();
        }
        
        private void applyPoints(DataSet go, PointF[] points)
        {
            // Flattens the points to x0,y0,x1,y1,... so that three points become six floats.
            float[] floatPoints = new float[2 * points.Length];
            int j = 0;
		    for(int i = 0; i < points.Length; i++)
		    {
			    floatPoints[j] = points[i].X;
			    floatPoints[j+1] = points[i].Y;
			    j += 2;
            }

            // The count, the coordinates and the label index are written inside one update
            // bracket, so observers see one consistent change. The finally block always closes the
            // bracket, even if a write throws.
            go.beginUpdate();
            try
            {
                go.setAt(0x700021, 0, points.Length);
                go.set(0x700022, floatPoints);

                // Record the attached label in the graphic for propagation purposes
                DataSet label = GraphicUtils.findLabel(go);
                if (label != null) ContourUtils.setAttachmentIndex(go, label);
            }
            finally
            {
                go.endUpdate();
            }
        }
        
        /// <summary>Modify the history for the modified graphic and produce the result.</summary>
        /// <param name="go">the graphic to modify
        /// </param>
        private void notifyChange(DataSet go) {
            // Nothing is recorded without a lesion manager or when measurements are not allowed on
            // this image. Graphics without a linked contour or without a data view are likewise
            // skipped.
            if (lesionManager == null || !lesionManager.allowMeasurementsOnImage(this.image())) return;
            Event e = this.getEvent();
            Viewer viewer = e.cell().getViewer();
            DataView dataview = ImageUtils.getFirstDataView(viewer);
            if (dataview == null) return;
            DataSet contour = (DataSet)go.aspects(contextAspect).get(800);
            if (contour == null) return;
            
            // The overlay data is updated before the lesion is modified, using the editable layer
            // id, which may be null.
            OverlayData.update(contextAspect, this.image(), this.presentation(), this.getLayerId(), ContourUtils.getContourNumber(go));
            lesionManager.modifyLesion(dataview, contour, go);
        }
        
        /// <summary>
        /// Cell coordinates are converted to image pixels unless screenSpace is set. screenSpace is
        /// only ever false here, so the edit always works in image space.
        /// </summary>
        private java.awt.Point getMousePosition(bool isCellRelative) {
            MouseEvent currentEvent = (MouseEvent) this.getEvent();

            // Cell point is in screen orientation
            java.awt.Point point = new java.awt.Point(currentEvent.getCellX(), currentEvent.getCellY());

            //convert to cell orientation
            if (!isCellRelative)
                point = (this.getEvent().cell().screenToCell(point));

            // If it's screen space we stop here
            if (screenSpace) return point;

            // If we're in image space we need to continue
            java.awt.geom.Point2D imagePoint = this.getEvent().cell().cellToImage(point);
            point = new java.awt.Point(Utilities.doubleToInt(imagePoint.getX()), Utilities.doubleToInt(imagePoint.getY()));
            return point;
        }
        
        /// <summary>Called by System's context menu manager (see AppletHost). 
        /// Implementation replaces default menu with customized version.
        /// </summary>
        [JavaFlags(4)]
        public override lornevia.application.mirror.imaging.utilities.ObjectContextMenu getContextMenu() {
            // The menu is created lazily and wired to the current lesion manager. attached and
            // detached keep it in step afterwards.
            if (contextMenu == null) {
                // Define custom behaviour for empty contours. Wire label to contextmenu.
                contextMenu = new ObjectContextMenu( this.getViewer());
                contextMenu.setLesionManager(lesionManager);
            }
            return contextMenu;
        }
        
        /// <summary>Called by the ContextMenuManager to display the context menu. 
        /// It requires interactors to implement this method .Implementation
        /// replaces default menu with customized version.
        /// </summary>
        [JavaFlags(4)]
        public override void showContextMenu(java.awt.Point pointInViewer, DataSet graphic) {
            this.getContextMenu().show(this, pointInViewer, graphic, false);
        }
        
        /// <summary>
        /// Returns a layer id only when the active layer is editable by the active user; otherwise
        /// it returns null.
        /// </summary>
        private string getLayerId() {
            if (layerManager != null) {
                if (layerManager.getEditable(layerManager.getActiveLayerName(), layerManager.getActiveUserName()))
                    return layerManager.getActiveLayerId();
            }
            return null;
        }
        
        /// <summary> Return the string from the resource bundle</summary>
        public virtual string getResourceString(string key) {
            LocaleResourceManager localizer = (LocaleResourceManager)ContextBroker.bindToObject("#LocaleResourceManager");
            return localizer.getStringResource(Assembly.GetExecutingAssembly(), "lornevia.application.mirror.imaging.interactors.resources.ImagingInteractRes", key);
        }
        
        /// <summary>Checks if the hitgraphics is actually a polygon graphic and
        /// not a graphical model label.
        /// </summary>
        /// <param name="presentation">presentation of the image
        /// </param>
        /// <param name="hitGraphics">list of the graphics, which are probably hit
        /// </param>
        /// <returns> a list of all actual polygon graphics
        /// </returns>
        [JavaFlags(4)]
        public override DataSet[] getGraphics(DataSet presentation, DataSet[] hitGraphics) {
            // Only the first unlabeled POLYGON is returned. A label string marks a graphical model
            // label, which must not be edited as a contour.
            DataSet[] graphics = base.getGraphics(presentation, hitGraphics);
            for (int g = 0; g < graphics.Length; g++) {
                string type = graphics[g].getStringAt(7340067, 0, "");
                string label = graphics[g].getStringAt(0x20011071, 0, "");
                if (com.ms.vjsharp.lang.StringImpl.equalsIgnoreCase(type, "POLYGON") && label.Equals(""))
                {
                    DataSet[] result = new DataSet[1];
                    result[0] = graphics[g];
                    return result;
                }
            }
            return new DataSet[0];
        }
        
        /// <summary>Gets the model of the graphic annotation interactor. </summary>
        /// <param name="viewer">the viewer
        /// </param>
        /// <returns> the model of the graphic interactor
        /// </returns>
        private DataSet getGraphicInteractorModel(Viewer viewer) {
            // The first interactor on the viewer's port that is a graphic annotation interactor
            // supplies the model. Null means there is none, and callers then decline.
            for (int i = 0; i < viewer.port("#InteractorPort").count(); i++) {
                object actor = viewer.port("#InteractorPort").pin(i).wire();
                if (ImageUtils.isGraphicAnnotationInteractor(actor)) return ((GraphicAnnotationExt) actor).getModel();
            }
            return null;
        }
        
        private DataSet graphic;
        
        private LesionManager lesionManager = null;
        
        private LayerManager layerManager = null;
        
        private lornevia.application.core.interfaces.Logger logger = null;
        
        private bool screenSpace;
        
        /// <summary>Used to hold modality transformation properties</summary>
        private int m_windowWidth;
        
        private int m_windowCenter;
        
        private Image2D m_image2D = null;
        
        private int m_activeIndex = 0;
        
        private PointF[] m_points;
        
        private int m_numPoints;
        
        private int[] m_fixedPoints;
        
        private int m_tolerance = 5;
        
        private Cursor cursor = null;
        
        private readonly ContextAspectFactory contextAspect;
        
        private const string defaultSegmentParamName = "mixed";
        
        private static DataSet[] _template = new DataSet[1];
    }
}
