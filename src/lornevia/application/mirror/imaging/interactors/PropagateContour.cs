namespace lornevia.application.mirror.imaging.interactors {
    using lornevia.application.core.interfaces;
    using com.ms.vjsharp.cor;
    using lornevia.application.core.utilities;
    using lornevia.core;
    using lornevia.data.model;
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
    
    
    /// <summary>
    /// The PropagateContour interactor intercepts mouse events to
    /// propagate the lesion to another slice.
    /// </summary>
    [JavaInterfaces("1;lornevia/core/Attachable;")]
    public class PropagateContour : GraphicAnnotationExt, Attachable {
        /// <summary>List of modes, kept in a class, because of the delegation model
        /// This is sort of an enumeration style
        /// </summary>
        [JavaFlags(57)]
        public sealed class Mode {
            /// <summary> PROPAGATECONTOUR mode. Mode to propagate a contour to another slice
            /// 
            /// </summary>
            public const string PROPAGATECONTOUR = "propagateContour";
            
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
        
        /// <summary>Initialize the PropagateContour template for MIRIAM.</summary>
        [JavaFlags(25)]
        public static DataSet template() {
            // Loaded once under the lock. Each caller receives a copy, so the cached template is
            // never changed.
            lock(_template) {
                if (_template[0] == null) {
                    _template[0] = Preference.getTemplate(java.lang.Class.FromType(typeof(PropagateContour)), "PropagateContour.model", "PropagateContour.graft", "resources/PropagateContour.xml");
                }
            }
            return (DataSet) _template[0].copy();
        }
        
        /// <summary>Creates an instance of the Interactor and initialises the context aspect
        /// factory.
        /// </summary>
        public PropagateContour() {
            m_lesionManager = null;
            m_layerManager = null;
            logger = null;
            m_srcViewer = null;
            m_dstViewer = null;
            m_graphic = null;
            m_tolerance = 5;
            m_sourceViewerList = null;
            m_propagationManager = null;
            cursor = null;
            logger = Log.getLogger(this);
            logger.debug("Creating the Propagate Contour interactor");
            // The imaging context aspects are used to reach linked contour objects.
            contextAspect = ((ContextAspectFactory)(ContextBroker.bindToObject("#ImagingContext")));
        }
        
        /// <summary>Completes the interactor model from the PropagateContour template.</summary>
        [JavaFlags(4)]
        public override DataSet complete(DataSet model) {
            return lornevia.application.imaging.interactors.KernelInteractorExt.complete(model, template());
        }
        
        /// <summary>
        /// In propagate mode the contour picked by the press is dragged out of its viewer; dropped
        /// on another attached viewer, it is handed to the propagation manager for that viewer's
        /// series. Always returns false.
        /// </summary>
        [JavaFlags(4)]
        public override bool action(string mode, string phase) {
            if (!com.ms.vjsharp.lang.StringImpl.equalsIgnoreCase(mode, Mode.PROPAGATECONTOUR)) return false;
            if (com.ms.vjsharp.lang.StringImpl.equalsIgnoreCase(phase, "#start")) {
                m_srcViewer = this.getViewer();
                m_dstViewer = null;
            }
            else if (com.ms.vjsharp.lang.StringImpl.equalsIgnoreCase(phase, "#continue")) {
                this.drag(this.getEvent());
            }
            else if (com.ms.vjsharp.lang.StringImpl.equalsIgnoreCase(phase, "#stop")) {
                this.drag(this.getEvent());
                this.done();
                m_graphic = null;
            }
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
                m_lesionManager = ((LesionManager)(actor));
                if (this.contextMenu != null) {
                    this.contextMenu.setLesionManager(m_lesionManager);
                }
            }
            else if (actor is LayerManager) {
                m_layerManager = ((LayerManager)actor);
            }
            else if (actor is PropagationManager) {
                m_propagationManager = (PropagationManager)actor;
            }
            else
            if (pin.port().actor is Viewer) {
                // The list is created on the first attached viewer. Each attached viewer becomes a
                // possible drop target for drag.
                if (m_sourceViewerList == null) m_sourceViewerList = new java.util.ArrayList();
                m_sourceViewerList.add(pin.port().actor);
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
            // Managers are cleared only when they are the instance held, so unrelated detachments
            // leave them set.
            if ((actor is LesionManager) && (actor == m_lesionManager))
            {
                m_lesionManager = null;
                if (this.contextMenu != null) {
                    this.contextMenu.setLesionManager(null);
                }
            }
            else if ((actor is LayerManager) && (actor == m_layerManager))
            {
                m_layerManager = null;
            }
            else if (pin.port().actor is Viewer && m_sourceViewerList != null) 
            {
                // The viewer is removed only if it is listed, so unknown or repeated detachments
                // are ignored.
                if (m_sourceViewerList.contains(pin.port().actor)) m_sourceViewerList.remove(pin.port().actor);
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
            // Propagation is allowed when the user may edit either their own or other users'
            // measurements.
            int isPropagateAllowed = (!roleManager.getModel().getBooleanAt(UserRoleManager.Model.editOwnMeasurements, 0, false) &&!roleManager.getModel().getBooleanAt(UserRoleManager.Model.editOtherMeasurements, 0, false))?0:1;
            if (isPropagateAllowed == 0) return null;
            DataSet interactorModel = this.getGraphicInteractorModel(this.getViewer());
            if (interactorModel == null) return null;
            Event currentEvent = this.getEvent();
            Viewer.Cell cell = currentEvent.cell();
            //Graphic mode for Miriam.
            string bid = candidates[0];
            // Uses the same 5-pixel tolerant probe as editing, so a near miss still picks the
            // outline.
            DataSet[] overlays = cell.probe(null, new java.awt.Point(((MouseEvent)(currentEvent)).getCellX(), ((MouseEvent)(currentEvent)).getCellY()), Viewer.Cell.ProbePolicy.Tolerant, m_tolerance);
            DataSet[] hitGraphics = getGraphics(this.getWorkingPresentation(), overlays);
            if (hitGraphics != null && hitGraphics.Length > 0) {
                GraphicUtils.HitResults hit = GraphicUtils.getHitObject(hitGraphics, lornevia.data.dicom.Dicom.Graphic);
                if (hit.hitObject != null) {
                    // The picked graphic is kept for done, which hands it to the propagation
                    // manager.
                    m_graphic = hit.hitObject;
                    //A graphic was hit, so we can start editing
                    GraphicUtils.unselectOverlayFromModel(interactorModel);
                    return bid;
                }
            }
            //Graphic was not hit
            GraphicUtils.unselectOverlayFromModel(interactorModel);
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
            // Only the first unlabeled POLYGON is returned, so labels and other shapes are never
            // propagated.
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
            // The model comes from the first graphic annotation interactor on the viewer. A null
            // result makes solicit decline.
            for (int i = 0; i < viewer.port("#InteractorPort").count(); i++) {
                object actor = viewer.port("#InteractorPort").pin(i).wire();
                if (ImageUtils.isGraphicAnnotationInteractor(actor)) return ((GraphicAnnotationExt) actor).getModel();
            }
            return null;
        }
        
        /// <summary>
        /// Follows aspect 803 from the annotation model and then aspect 800. The result is returned
        /// only when ContourUtils treats it as a contour.
        /// </summary>
        private DataSet getSelectedContour() {
            if (m_srcViewer == null) return null;
            DataSet model = this.getGraphicInteractorModel(m_srcViewer);
            model = (DataSet)model.getAspect(contextAspect, 803);          
            if (model != null) {
                DataSet graphic = (DataSet) model.getAspect(contextAspect, 800);
                if (ContourUtils.isContour(graphic, model)) return model;
            }
            return null;
        }
        
        /// <summary> Handles DRAG events. 
        /// <param name="event">j  the event to handle
        /// </param>
        /// </summary>
        private void drag(Event @event) {
            MouseEvent mouseEvent = (MouseEvent) @event;
            // The mouse point is turned into screen coordinates so it can be tested against cells
            // of other viewers, each of which has its own cell space.
            java.awt.Point screenPoint = mouseEvent.cell().cellToScreen(new java.awt.Point(mouseEvent.getCellX(), mouseEvent.getCellY()));
            Viewer.Cell cell = m_srcViewer.cell(screenPoint);
            if (cell != null) {
                m_dstViewer = null;
                return;
            }
            // The attached viewers are searched in attach order, and the first one with a cell
            // under the pointer becomes the destination. If none matches, the destination is
            // cleared, so done does nothing.
            for (int i = 0; i < m_sourceViewerList.size(); i++) {
                // Every viewer attached through a pin is assumed to be a FormsViewer.
                FormsViewer viewer = (FormsViewer)m_sourceViewerList.get(i);
                cell = viewer.cell(screenPoint);
                if (cell != null) {
                    m_dstViewer = viewer;
                    return;
                }
            }
            m_dstViewer = null;
        }
        
        private void done() {
            // Propagation needs a source, a destination, a propagation manager and a picked
            // graphic. If any is missing, nothing happens.
            if (m_srcViewer == null || m_dstViewer == null || m_propagationManager == null || m_graphic == null) return;
            // Dropping onto the source viewer does nothing, since a contour cannot be copied onto
            // its own viewer.
            if (m_srcViewer.Equals(m_dstViewer)) return;
            m_propagationManager.setSeriesPropagation(m_srcViewer, m_dstViewer, m_graphic);
        }
        
        private LesionManager m_lesionManager = null;
        
        private LayerManager m_layerManager = null;
        
        private lornevia.application.core.interfaces.Logger logger = null;
        
        /// <summary>Source and destination of the contours'</summary>
        private Viewer m_srcViewer = null;
        
        private Viewer m_dstViewer = null;
        
        /// <summary>Input graphic for propagation</summary>
        private DataSet m_graphic = null;
        
        private int m_tolerance = 5;
        
        private java.util.ArrayList m_sourceViewerList = null;
        
        private PropagationManager m_propagationManager = null;
        
        private Cursor cursor = null;
        
        private readonly ContextAspectFactory contextAspect;
        
        private static DataSet[] _template = new DataSet[1];
    }
}
