/*
 * Copies the active user's contours and annotations from the images of one data view into the
 * images at the same positions in a second data view. A PortalImpl holds six ports, and a listener
 * on each port stores the connected model, viewers, data views or layer manager in this object's
 * fields, usually asking the UI to reconfigure. copyContours reads those fields, checks that both
 * views are set, show different series and share a matrix size, then walks the positions, calling
 * copyImageContours and updateProgress for each one. The layer manager decides which layers belong
 * to the current user, and changes to its active layer make the UI reset.
 */
using System;


namespace lornevia.application.mirror.ui.autocontour
{
    using data = lornevia.data;
    using dicom = lornevia.data.dicom;
    using core = lornevia.core;
    using viewer = lornevia.imaging.viewer;
    using application = lornevia.application;
    using imagingUtilities = lornevia.application.mirror.imaging.utilities;
    using data_utilities = lornevia.application.data.utilities;
    using applicationData = lornevia.application.data;

    /// <summary>
    /// Holds no connections of its own: the nested sinks fill the fields below as ports connect and
    /// clear them as ports disconnect, and the Portal members forward to the PortalImpl built in
    /// the constructor.
    /// </summary>
    public class AutoContourCore : AutoContour
    {
        #region Constants

        /// <summary>
        /// Attribute tags read and written on presentation, graphic layer and image data sets while
        /// contours are copied and matrix sizes are compared.
        /// </summary>
        private const int GraphicAnnotationSequenceTag = 0x00700001;
        private const int GraphicLayerTag = 0x00700002;
        private const int TextObjectSequenceTag = 0x00700008;
        private const int GraphicObjectSequenceTag = 0x00700009;
        private const int GraphicTypeTag = 0x00700023;
        private const int GraphicLayerSequenceTag = 0x00700060;
        private const int GraphicLayerOrderTag = 0x00700062;
        private const int GraphicLayerRGBValueTag = 0x00700067;
        private const int RowsTag = 0x00280010;
        private const int ColumnsTag = 0x00280011;
        private const int GraphicLayerOverlayActiveTag = 0x20075001;
        private const int GraphicAnnotationOriginTag = 0x65091800;
        private const int PrivateGraphicLayerOrderTag = 0x65091804;

        /// <summary>
        /// Keys for aspect values attached to copied graphic objects, text objects and graphic
        /// layers, so they stay linked to their container, image root, presentation root and draw
        /// style.
        /// </summary>
        private const int GraphicAnnotationContainerAspect = 800;
        private const int ImageRootAspect = 806;
        private const int PresentationRootAspect = 807;
        private const int DrawStyleAspect = 809;

        #endregion

        #region Members

        /// <summary>
        /// Viewer from the second viewer port; copyImageContours stores it as the draw style aspect
        /// of each output graphic layer.
        /// </summary>
        private viewer.Viewer m_viewer = null;
        private viewer.Viewer m_referenceViewer = null;
        /// <summary>
        /// Source view for copyContours; the contours are read from its images.
        /// </summary>
        private data.DataView m_inputDataView1 = null;
        /// <summary>
        /// Target view for copyContours; the copied contours are written into its presentations.
        /// </summary>
        private data.DataView m_inputDataView2 = null;
        /// <summary>
        /// Created on the first copyContours call that passes the view checks, then reused by every
        /// later call.
        /// </summary>
        private data.model.DataSet m_progressDataSet = null;

        private application.core.interfaces.Logger m_logger;

        /// <summary>
        /// Backing port container to which all Portal members of this class forward.
        /// </summary>
        private readonly core.PortalImpl portal;
        private readonly AutoContourUI ui;
        private readonly core.ContextAspectFactory contextAspect;
        private imagingUtilities.LayerManager m_layerManager;
        /// <summary>
        /// One singular port per connection: the model, two viewers, two data views and the layer
        /// manager.
        /// </summary>
        private static readonly core.Port.Definition[] PORT_DEFINITIONS = new core.Port.Definition[] {
            new core.Port.Definition(AutoContour.MODEL, typeof(data.model.DataSet), core.Port.SINGULAR, 0),
            new core.Port.Definition(AutoContour.VIEWER1, typeof(viewer.Viewer), core.Port.SINGULAR, 0),
            new core.Port.Definition(AutoContour.VIEWER2, typeof(viewer.Viewer), core.Port.SINGULAR, 0),
            new core.Port.Definition(AutoContour.DATAVIEW, typeof(data.DataView), core.Port.SINGULAR, 0),
            new core.Port.Definition(AutoContour.DATAVIEW2, typeof(data.DataView), core.Port.SINGULAR, 0),
            new core.Port.Definition(AutoContour.LAYERMANAGER, typeof(imagingUtilities.LayerManager), core.Port.SINGULAR, 0) };

        private core.Portal.Listener modelPortSink;
        private core.Portal.Listener dataviewPortSink;
        private core.Portal.Listener dataview2PortSink;
        private core.Portal.Listener viewer1PortSink;
        private core.Portal.Listener viewer2PortSink;
        /// <summary>
        /// Receives the data set from the model port; its DomainQualifier accepts every candidate.
        /// </summary>
        private readonly data.model.DataSentry model;
        private core.Portal.Listener layerManagerPortSink;
        private readonly data.model.StateChangeListener layerManagerModelSink;
        #endregion

        #region Constructors

        /// <summary>
        /// The sinks are created before the portal so they can be attached to the ports as soon as
        /// the PortalImpl exists.
        /// </summary>
        public AutoContourCore(AutoContourUI ui)
        {
            this.modelPortSink = new ModelPortSink(this);
            this.dataviewPortSink = new DataViewPortSink(this);
            this.dataview2PortSink = new DataView2PortSink(this);
            this.viewer1PortSink = new ReferenceViewerPortSink(this);
            this.viewer2PortSink = new ViewerPortSink(this);
            this.model = new data.model.DataDomainSentry(new DomainQualifier(this));
            this.layerManagerPortSink = new LayerManagerPortSink(this);
            this.layerManagerModelSink = new LayerManagerModelSink(this);

            this.ui = ui;
            // The UI object is passed as the owner of the ports, so the cast needs ui to implement
            // Portal.
            this.portal = new core.PortalImpl((lornevia.core.Portal) ui, PORT_DEFINITIONS);
            this.portal.port("#ModelPort").addListener(modelPortSink);
            this.portal.port("#ViewerPort1").addListener(viewer1PortSink);
            this.portal.port("#ViewerPort2").addListener(viewer2PortSink);
            this.portal.port("#DataViewPort").addListener(dataviewPortSink);
            this.portal.port("#DataView2Port").addListener(dataview2PortSink);
            this.portal.port("#LayerManagerPort").addListener(layerManagerPortSink);

            // Aspect factory from the imaging context; copyImageContours uses it to attach
            // container and root aspects to copied objects.
            this.contextAspect = (core.ContextAspectFactory)core.ContextBroker.bindToObject("#ImagingContext");
            this.m_logger = application.core.utilities.Log.getLogger(this);
        }

        #endregion

        #region Methods

        /// <summary>
        /// Asks the UI to rebuild itself after a model or viewer connection changes; does nothing
        /// when there is no UI.
        /// </summary>
        private void Reconfigure()
        {
            if (ui != null)
            {
                ui.Reconfigure();
            }            
        }

        /// <summary>
        /// Called when the layer manager's active layer changes; forwards to the UI only when one
        /// exists.
        /// </summary>
        private void Reset()
        {
            if (ui != null)
            {
                ui.Reset();
            }
        }

        #endregion

        #region AutoContour

        public virtual void SetAction(String userID, String password, String action)
        {
        }

        #endregion
        
        #region core.Portal Members

        /// <summary>
        /// Each Portal member below forwards directly to the PortalImpl built in the constructor.
        /// </summary>
        public virtual java.util.Iterator ports()
        {
            java.util.Iterator iterator = portal.ports();
            return iterator;
        }

        public virtual core.Port port(System.String name)
        {
            core.Port port = portal.port(name);
            return port;
        }

        public virtual void addPort(core.Port.Definition defn)
        {
            portal.addPort(defn);
        }

        public virtual bool containsPort(System.String role)
        {
            bool porContained = portal.containsPort(role);
            return porContained;
        }

        public virtual void clear()
        {
            portal.clear();
        }

        public virtual void addListener(core.Portal.Listener listener)
        {
            portal.addListener(listener);
        }

        public virtual void removeListener(core.Portal.Listener listener)
        {
            portal.removeListener(listener);
        }

        #endregion

        #region core.Portal Properties

        /**
          * Returns the current data model.
          * @return the current data model.
          * @see #setModel
          */

        public virtual data.model.DataSet getModel()
        {
            // With no pin connected the result is null; otherwise the object wired to the first
            // pin is returned.
            core.Port modelPort = port("#ModelPort");
            data.model.DataSet model = modelPort.count() <= 0 ? null : (data.model.DataSet)modelPort.pin(0).wire();
            return model;
        }

        /**
          * Connects the specified data model, disconnecting any currently
          * connected. Note that it is not an error to connect a null model.
          * @param model the data model.
          * @see #getModel
          */

        public virtual void setModel(data.model.DataSet model)
        {
            data.model.DataSet current = getModel();
            // Reference equality, so reconnecting the same model does nothing and raises no port
            // events.
            if (current == model)
                return;
            // The old model is disconnected first, so the model sink sees a disconnect before it
            // sees the new connect; a null argument only disconnects.
            if (current != null)
            {
                port("#ModelPort").disconnect(current);
            }
            if (model != null)
            {
                port("#ModelPort").connect(model);
            }
        }

        #endregion

        #region Transverse callback method

        /// <summary>
        /// Copies into the output view's presentation at one position each layer of the input
        /// presentation that is owned by the active user, active, holding a polygon or ellipse
        /// contour or annotation; only the first graphic object of each such layer is considered.
        /// </summary>
        private void copyImageContours(data.DataView inputDataView, data.DataView outputDataView, int position)
        {

            // Preparation
            data.DataPoint p = new data.DataPoint(position);
            data.model.DataNode inputPresentationRoot = inputDataView.presentation(p);
            data.model.DataNode outputPresentationRoot = outputDataView.presentation(p);
            data.model.DataNode inputImageRoot = inputDataView.image(p);
            data.model.DataNode outputImageRoot = outputDataView.image(p);
            // The active user name; it is null when no layer manager is connected.
            String layerId = this.getActiveUserName();

            // Copy
            outputPresentationRoot.beginUpdate();
            
            // Copy graphic layers without regard for ordering (match on layer id)
            for (int i = 0; i < inputPresentationRoot.sizeOf(GraphicAnnotationSequenceTag, 0); ++i)
            {
                data.model.DataSet graphicLayer = inputPresentationRoot.getDataSetAt(GraphicAnnotationSequenceTag, i);
                // A layer without the overlay-active attribute reads as "Y", so it counts as
                // active; the comparison ignores case.
                bool active = System.String.Compare(graphicLayer.getStringAt(GraphicLayerOverlayActiveTag, 0, "Y"),"Y", StringComparison.CurrentCultureIgnoreCase)==0;
                // Copy data in those layers whose ids belong to currently logged-in user
                String graphicLayerID = graphicLayer.getStringAt(GraphicLayerTag, 0, "");
                // A layer is copied only when the user the layer manager reports for its id
                // matches the active user name, ignoring case.
                if (String.Compare(m_layerManager.getUserInfo(graphicLayerID), layerId, StringComparison.CurrentCultureIgnoreCase)==0)
                {
                    // Do not copy data in those layers that don't have data or are deactivated
                    if (active && graphicLayer.sizeOf(GraphicObjectSequenceTag, 0) > 0)
                    {
                        // Original contour
                        data.model.DataSet inputGraphicAnnotation = graphicLayer.getDataSetAt(GraphicObjectSequenceTag, 0);

                        // Do not copy data which is not meant to be a contour or an annotation
                        bool isContour = lornevia.application.mirror.imaging.utilities.ContourUtils.isContour(graphicLayer, inputGraphicAnnotation);
                        // When a graphic is both, it is treated as a contour, because the type
                        // chosen below tests isContour first.
                        bool isAnnotation = lornevia.application.mirror.imaging.utilities.ContourUtils.isAnnotation(graphicLayer, inputGraphicAnnotation);
                        if (isContour || isAnnotation)
                        {
                            // The comparisons below are case sensitive, so "POLYGON" matches and
                            // "polygon" does not.
                            String shapeType = inputGraphicAnnotation.getStringAt(GraphicTypeTag, 0, "");
                            if (String.Compare(shapeType, "POLYGON") == 0 || String.Compare(shapeType, "ELLIPSE") == 0)
                            {

                                // Get-or-create new graphic layer
                                data.model.DataEntity[] graphicLayerSelected = outputPresentationRoot.select(".//dicom:GraphicLayer[dicom:graphicLayer='" + graphicLayerID + "']");
                                // A graphic layer with this id is added to the output only when
                                // none exists, so repeated copies reuse the first one.
                                if (graphicLayerSelected == null || graphicLayerSelected.Length == 0)
                               {
                                    data.model.DataSet graphicLayerPresentationSet = core.ContextBroker.infospace().createDataSet(dicom.Dicom.GraphicLayer);
                                    graphicLayerPresentationSet.setAt(GraphicLayerTag,  0, graphicLayerID);	//	layer id must be unique
                                    graphicLayerPresentationSet.setAt(GraphicLayerOrderTag, 0, 1);	//	layer order by z-order
                                    graphicLayerPresentationSet.setAt(GraphicLayerRGBValueTag, 0, 65535);	//	red
                                    graphicLayerPresentationSet.setAt(GraphicLayerRGBValueTag, 1, 65535);	//	green
                                    graphicLayerPresentationSet.setAt(GraphicLayerRGBValueTag, 2, 65535);	//	blue
                                    outputPresentationRoot.add(GraphicLayerSequenceTag, graphicLayerPresentationSet);
                                }

                                string type = isContour ? "contour" : "annotation";
                                // GraphicUtils supplies the graphic annotation data set that
                                // receives the copy; it is tagged with the source layer id on the
                                // next line.
                                data.model.DataSet outputGraphicLayer = lornevia.application.imaging.utilities.GraphicUtils.getGraphicAnnotation(outputPresentationRoot);
                                
                                outputGraphicLayer.setAt(GraphicLayerTag, 0, graphicLayerID);
                                
                                // Adjust for matrix size
                                data.model.DataSet outputGraphicAnnotation = (data.model.DataSet)inputGraphicAnnotation.copy();
                                // The copied graphic is rescaled from the input image and
                                // presentation to the output ones before it is attached.
                                outputGraphicAnnotation = lornevia.application.mirror.imaging.utilities.ContourUtils.getInstance().adjustForMatrixSize(outputGraphicAnnotation, inputImageRoot, inputPresentationRoot, outputImageRoot, outputPresentationRoot);

                                // The private annotation type is set to 0 and the origin is set to
                                // "contour" or "annotation" from the check above.
                                outputGraphicLayer.setAt(applicationData.PrivateAttributes.graphicAnnotationType, 0, 0);
                                outputGraphicLayer.setAt(GraphicAnnotationOriginTag, 0, type);
                                outputGraphicLayer.aspects(outputGraphicLayer).set(DrawStyleAspect, m_viewer);
                                
                                // Set graphic annotation container and image root
                                outputGraphicAnnotation.aspects(contextAspect).set(GraphicAnnotationContainerAspect, outputGraphicLayer);
                                // These three aspects tie the copied graphic to its output layer,
                                // image root and presentation root.
                                outputGraphicAnnotation.aspects(contextAspect).set(ImageRootAspect, outputImageRoot);
                                outputGraphicAnnotation.aspects(contextAspect).set(PresentationRootAspect, outputPresentationRoot);
                                                                
                                // Create graphic annotation hierarchy
                                outputGraphicLayer.set(GraphicObjectSequenceTag, new data.model.DataSet[] { outputGraphicAnnotation });
                                // The private layer order is copied only when the source layer has
                                // it; otherwise the output keeps whatever value it had.
                                if (graphicLayer.contains(PrivateGraphicLayerOrderTag))
                                {
                                    outputGraphicLayer.setAt(PrivateGraphicLayerOrderTag, 0, graphicLayer.getIntAt(PrivateGraphicLayerOrderTag, 0, 1));
                                }

                                // Label
                                data.model.DataSet inputTextObject = imagingUtilities.ContourUtils.getLabelDataSet(graphicLayer, inputGraphicAnnotation);
                                // The label is copied only when the source graphic has a text
                                // object; the copy gets the label read from the source and the
                                // same aspects as the graphic.
                                if (inputTextObject != null)
                                {
                                    data.model.DataSet outputTextObject = (data.model.DataSet)inputTextObject.copy();
                                    String label = imagingUtilities.ContourUtils.getGraphicLabel(graphicLayer, inputGraphicAnnotation, inputTextObject);
                                    imagingUtilities.ContourUtils.setGraphicLabel(outputGraphicLayer, outputGraphicAnnotation, outputTextObject, label);
                                    outputTextObject.aspects(contextAspect).set(GraphicAnnotationContainerAspect, outputGraphicLayer);
                                    outputTextObject.aspects(contextAspect).set(ImageRootAspect, outputImageRoot);
                                    outputTextObject.aspects(contextAspect).set(PresentationRootAspect, outputPresentationRoot);
                                    outputGraphicLayer.add(TextObjectSequenceTag, outputTextObject);
                                }
                                
                            }
                        }
                    }
                }
            }
            // Closes the update opened before the layer loop, so every change at this position is
            // applied as one batch.
            outputPresentationRoot.endUpdate();
        }

        #endregion

        /// <summary>
        /// Copies the active user's contours and annotations from the first data view's series
        /// into the second's, image by image at the same positions, showing the progress. Views
        /// of the same series, or of images of different matrix sizes, are left alone.
        /// </summary>
        public virtual void copyContours()
        {
            // Different sizes would leave the copies unscaled to the target. Empty views also stop
            // here, because isSameMatrix is false when either view has no images.
            if (m_inputDataView1 == null || m_inputDataView2 == null
                || isSameSeries(m_inputDataView1, m_inputDataView2) || !isSameMatrix(m_inputDataView1, m_inputDataView2))
            {
                return;
            }
            if (m_progressDataSet == null)
            {
                m_progressDataSet = lornevia.application.mirror.ui.progress.ProgressHub.createProgressDataSet("AutoContour");
            }
            // Only positions present in both views are copied: with 40 source and 35 target
            // images, positions 0 to 34 are processed.
            int total = Math.Min(m_inputDataView1.length(0), m_inputDataView2.length(0));
            for (int i = 0; i < total; i++)
            {
                copyImageContours(m_inputDataView1, m_inputDataView2, i);
                updateProgress(i + 1, total);
            }
        }

        #region Utilities

        /// <summary>
        /// True only when every x, y pair lies strictly inside the image: for width 512, x = 0 and
        /// x = 512 fail, while x = 511.5 passes.
        /// </summary>
        private bool isContourValid(int width, int height, float[] coords)
        {
            bool result =true;
            for (int i = 0; i < coords.Length; i += 2)
            {
                if (coords[i] <= 0 || coords[i] >= width || coords[i + 1] <= 0 || coords[i + 1] >= height)
                {
                    result = false;
                    break;
                }
            }
            return result;
        }
        

        /// <summary>
        /// Writes the progress count and total, and clears both to zero on the last step: with
        /// total 3, counts 1 and 2 show 1/3 and 2/3, and count 3 resets the bar.
        /// </summary>
        private void updateProgress(int count, int total)
        {
            // Update progress
            if (m_progressDataSet != null)
            {
                if (count == total)
                {
                    // Dismiss progress bar
                    m_progressDataSet.beginUpdate();
                    // The finally block closes the update even if a write throws.
                    try
                    {
                        m_progressDataSet.setAt(application.ui.progressbar.ProgressBar.Model.Progress.total, 0, 0);
                        m_progressDataSet.setAt(application.ui.progressbar.ProgressBar.Model.Progress.count, 0, 0);

                    }
                    finally
                    {
                        m_progressDataSet.endUpdate();
                    }
                }
                else
                {
                    m_progressDataSet.beginUpdate();
                    try
                    {
                        m_progressDataSet.setAt(application.ui.progressbar.ProgressBar.Model.Progress.total, 0, total);
                        m_progressDataSet.setAt(application.ui.progressbar.ProgressBar.Model.Progress.count, 0, count);

                    }
                    finally
                    {
                        m_progressDataSet.endUpdate();
                    }
                }

            }
        }

        /// <summary>
        /// Compares the series parents of the first image of each view by reference; when either
        /// view is empty the answer is false.
        /// </summary>
        private bool isSameSeries(data.DataView dataView1, data.DataView dataView2)
        {
            if (dataView1.length(0) > 0 && dataView2.length(0) > 0)
            {
                data.DataPoint p = new data.DataPoint(0);
                data.model.DataNode seriesParent1 = data_utilities.DataModelUtil.getSeriesFromImage(dataView1.image(p));
                data.model.DataNode seriesParent2 = data_utilities.DataModelUtil.getSeriesFromImage(dataView2.image(p));
                if (seriesParent1 == seriesParent2)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// True only when both first images have Rows and Columns and both values agree; a missing
        /// attribute or an empty view gives false.
        /// </summary>
        private bool isSameMatrix(data.DataView dataView1, data.DataView dataView2)
        {
            if (dataView1.length(0) > 0 && dataView2.length(0) > 0)
            {
                data.DataPoint p = new data.DataPoint(0);
                data.model.DataNode image1 = dataView1.image(p);
                data.model.DataNode image2 = dataView2.image(p);
                if (image1.contains(RowsTag) && image2.contains(RowsTag)
                    && image1.contains(ColumnsTag) && image2.contains(ColumnsTag))
                {
                    int row1 = image1.getIntAt(RowsTag, 0);
                    int column1 = image1.getIntAt(ColumnsTag, 0);
                    int row2 = image2.getIntAt(RowsTag, 0);
                    int column2 = image2.getIntAt(ColumnsTag, 0);
                    if (row1 == row2 && column1 == column2)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// An empty string when no layer manager is connected.
        /// </summary>
        private String getLayerId()
        {
            if (m_layerManager != null)
            {
                return m_layerManager.getActiveLayerId();
            }
            return "";
        }

        /// <summary>
        /// Null when no layer manager is connected, and this null then reaches the ownership
        /// comparison in copyImageContours.
        /// </summary>
        private String getActiveUserName()
        {
            if (m_layerManager != null)
            {
                return m_layerManager.getActiveUserName();
            }
            return null;
        }


        #endregion

        #region Sinks

        /// <summary>
        /// Completes a newly connected data set from the AutoContour model template, hands it to
        /// the sentry and reconfigures the UI.
        /// </summary>
        public class ModelPortSink : core.Portal.Listener
        {
            private AutoContourCore owner;

            public ModelPortSink(AutoContourCore owner)
            {
                this.owner = owner;
            }

            public virtual void connected(core.Pin pin)
            {
                data.model.DataSet dataSet = (data.model.DataSet)pin.wire();
                // A connection that carries no data set is ignored, so the sentry keeps its
                // previous data set.
                if (dataSet != null)
                {
                    dataSet.complete(AutoContour.Model.template());
                    owner.model.setDataSet(dataSet);
                    owner.Reconfigure();
                }
            }

            public virtual void disconnected(core.Pin pin)
            {
                // The sentry is cleared and the UI reconfigured on every disconnect.
                owner.model.setDataSet(null);
                owner.Reconfigure();
            }
        }

        public class DataViewPortSink : core.Portal.Listener
        {
            private AutoContourCore owner;

            public DataViewPortSink(AutoContourCore owner)
            {
                this.owner = owner;
            }

            public virtual void connected(core.Pin pin)
            {
                // The view wired here becomes the copy source.
                owner.m_inputDataView1 = (data.DataView)pin.wire();
                owner.m_logger.debug("DataView Connected ");
            }

            public virtual void disconnected(core.Pin pin)
            {
                owner.m_inputDataView1 = null;
            }
        }

        public class DataView2PortSink : core.Portal.Listener
        {
            private AutoContourCore owner;

            public DataView2PortSink(AutoContourCore owner)
            {
                this.owner = owner;
            }

            public virtual void connected(core.Pin pin)
            {
                // The view wired here becomes the copy target.
                owner.m_inputDataView2 = (data.DataView)pin.wire();
                owner.m_logger.debug("DataView2 Connected ");
            }

            public virtual void disconnected(core.Pin pin)
            {
                owner.m_inputDataView2 = null;
            }
        }

        /// <summary>
        /// Handles the first viewer port; the viewer it stores is not read by the copy code.
        /// </summary>
        public class ReferenceViewerPortSink : core.Portal.Listener
        {
            private AutoContourCore owner;

            public ReferenceViewerPortSink(AutoContourCore owner)
            {
                this.owner = owner;
            }

            public virtual void connected(core.Pin pin)
            {
                owner.m_referenceViewer = (viewer.Viewer)pin.wire();
                owner.Reconfigure();
            }

            public virtual void disconnected(core.Pin pin)
            {
                // The null check makes a second disconnect a no-op, so the UI is not reconfigured
                // twice.
                if (owner.m_referenceViewer != null)
                {
                    owner.m_referenceViewer = null;
                    owner.Reconfigure();
                }
            }
        }

        public class ViewerPortSink : core.Portal.Listener
        {
            private AutoContourCore owner;

            public ViewerPortSink(AutoContourCore owner)
            {
                this.owner = owner;
            }

            public virtual void connected(core.Pin pin)
            {
                // The UI is told about the new viewer before it reconfigures.
                owner.m_viewer = (viewer.Viewer)pin.wire();
                owner.ui.ViewerConnected(owner.m_viewer);
                owner.Reconfigure();
            }

            public virtual void disconnected(core.Pin pin)
            {
                // The UI is told which viewer is going away while the field still holds it.
                if (owner.m_viewer != null)
                {
                    owner.ui.ViewerDisconnected(owner.m_viewer);
                    owner.m_viewer = null;
                    owner.Reconfigure();
                }
            }
        }

        public class DomainQualifier : data.model.DataDomainSentry.Qualifier
        {
            private AutoContourCore owner;

            public DomainQualifier(AutoContourCore owner)
            {
                this.owner = owner;
            }

            /// <summary>
            /// Accepts every candidate, so the sentry's domain has no filter.
            /// </summary>
            public virtual bool belongs(data.model.DataSet candidate, data.model.DataSet parent)
            {
                return true;
            }
        }

        public class LayerManagerPortSink : core.Portal.Listener
        {
            private AutoContourCore owner;

            public LayerManagerPortSink(AutoContourCore owner)
            {
                this.owner = owner;
            }

            public virtual void connected(core.Pin pin)
            {
                // The layer manager must also be an Actor, because its model is used to listen for
                // active layer changes.
                owner.m_layerManager = (imagingUtilities.LayerManager)pin.wire();
                ((core.Actor)owner.m_layerManager).getModel().addListener(owner.layerManagerModelSink);
            }

            public virtual void disconnected(core.Pin pin)
            {
                // The listener is removed from the old manager's model before the reference is
                // dropped, so it no longer calls back into this object.
                if (owner.m_layerManager != null)
                {
                    ((core.Actor)owner.m_layerManager).getModel().removeListener(owner.layerManagerModelSink);
                    owner.m_layerManager = null;
                }
            }
        }

        public class LayerManagerModelSink : data.model.StateChangeListener
        {
            private AutoContourCore owner;

            public LayerManagerModelSink(AutoContourCore owner)
            {
                this.owner = owner;
            }

            public virtual void occurred(object source, data.model.StateChangeEvent e)
            {
                // Reset runs once for each active layer change in the event, so an event with two
                // such changes resets the UI twice.
                for (int i = 0; i < e.size(); i++)
                {
                    data.model.AttributeStateChange change = e.get(i) as data.model.AttributeStateChange;
                    if (change != null && change.tag() == layercontrols.LayerControls.Model.activeLayer)
                    {
                        owner.Reset();
                    }
                }
            }
        }

        #endregion
    }
}
