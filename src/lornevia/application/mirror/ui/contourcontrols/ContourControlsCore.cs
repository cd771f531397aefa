/*
 * Propagates contours between images and between image series shown in a set of numbered viewers.
 * Collaborators arrive through named ports, and port listeners store them in fields: the graphic
 * interactor, the viewers indexed by pin name, the lesion and layer managers, the sync scrollers
 * and the product's mirror context. Selection changes on the graphic interactor keep selectedView
 * pointing at the selected contour's data view. A propagation call resets the shared batch state
 * and hands each matching contour to ContourUtils with a listener. Each generated contour is
 * posted back through the postmaster as a Runnable that decrements the pending count; when the
 * count reaches zero, the batch's contours are selected, shown and registered with the lesion
 * manager. The Portal members delegate to an inner PortalImpl.
 */
namespace lornevia.application.mirror.ui.contourcontrols
{
	using lornevia.data;
	using lornevia.data.model;
	using lornevia.application.mirror.ui.contourcontrols;
	using lornevia.core;
	using java.util;
	using lornevia.imaging.viewer;
	using lornevia.toolkit;
	using lornevia.application.mirror.data;
	using lornevia.application.mirror.imaging.utilities;
	using System.Reflection;
	using lornevia.util;
	using lornevia.application.ui.progressbar;
	using lornevia.application.mirror.ui.syncscroller;
	using lornevia.application.data.utilities;
	using lornevia.application.imaging.utilities;
	using Currency = lornevia.imaging.viewer.Viewer.Model.Currency;

    [com.ms.vjsharp.cor.JavaInterfaces("1;lornevia/application/mirror/ui/contourcontrols/ContourControls;")]
	public partial class ContourControlsCore : ContourControls
	{
		/// <summary>
		/// Tag read from two series nodes by areSeriesSame to compare their identifier strings when
		/// the node objects differ.
		/// </summary>
		private const int SERIES_INSTANCE_UID = 0x0020000E;
		/// <summary>
		/// Tag of the sequence whose first item is taken as the contour graphic inside each graphic
		/// annotation; annotations where this sequence is empty are skipped everywhere.
		/// </summary>
		private const int GRAPHIC_OBJECT_SEQUENCE = 0x00700009;

		private ContourControlsUI ui;
		private KernelInteractor graphicInteractor;
		private KernelInteractor segmentInteractor;
		private DataView selectedView;
		/// <summary>
		/// Number of propagation requests handed to ContourUtils and not yet reported back.
		/// propagateContour and propagateToSeries increment it, and the Done runnables decrement
		/// it. inProgress reports true while it is above zero.
		/// </summary>
		private int m_numContoursToPropagate;
		/// <summary>
		/// Set by a Done runnable when ContourUtils reports a null contour, and checked once the
		/// pending count reaches zero to decide whether to show the propagate message. Cleared at
		/// the start of each image or series batch.
		/// </summary>
		private bool m_propagationError;
		private Viewer currentViewer;
		/// <summary>
		/// Index into m_viewerList that the next/previous series methods treat as the current
		/// viewer; they step to the slot at plus or minus one.
		/// </summary>
		private int m_currentViewerNum;
		/// <summary>
		/// Highest pin number seen on the viewer port. It only grows as viewers connect and is not
		/// lowered when they disconnect, so slots up to it may hold null.
		/// </summary>
		private int m_maxViewerNum;
		/// <summary>
		/// Viewers keyed by the integer parsed from their viewer-port pin name. Pin names must
		/// parse to 0..MAX_NUM_VIEWERS-1 to fit this array.
		/// </summary>
		private Viewer[] m_viewerList;
		private MirrorContext mirrorContext;
		private Postmaster postmaster;
		/// <summary>
		/// Read from the PropagateAdjustPanAndZoom preference in the constructor. During series
		/// propagation, true selects ContourUtils.adjustForPanAndZoom and false selects
		/// adjustForMatrixSize.
		/// </summary>
		private bool m_adjustForPanAndZoom;
		private LesionManager lesionManager;
		private LayerManager layerManager;
		private readonly PortalImpl portal;
		private readonly ContextAspectFactory imagingContext;
		/// <summary>
		/// Contours reported back during the current batch. Replaced with a new list when a batch
		/// starts, and cleared by the Done runnable that completes the batch.
		/// </summary>
		private java.util.ArrayList m_propagatedContours;
		/// <summary>
		/// Sync scrollers connected on the sync-scroller port; getSyncScroller searches it for one
		/// wired to both viewers.
		/// </summary>
		private java.util.ArrayList m_syncScrollerList;
		/// <summary>
		/// Result of the product's feature-license check, taken when the product port connects;
		/// isLicensed returns it.
		/// </summary>
		private bool m_licensed;
		/// <summary>
		/// Obtained lazily from ProgressHub by updateProgress, and null until the first progress
		/// update succeeds.
		/// </summary>
		private DataSet m_progressDataSet;
		private static int MAX_NUM_VIEWERS = 16;
		/// <summary>
		/// The model, product, lesion-manager and layer-manager ports take a single connection; the
		/// interactor, viewer and sync-scroller ports accept several.
		/// </summary>
		private static readonly Port.Definition[] PORT_DEFINITIONS = new Port.Definition[] {
			new Port.Definition(ContourControls.MODEL, typeof(DataSet), Port.SINGULAR, 0),
			new Port.Definition("#ProductPort", typeof(IResponseProduct), Port.SINGULAR, 0),
			new Port.Definition(ContourControls.INTERACTOR, typeof(KernelInteractor), Port.COLLECTIVE, 0),
			new Port.Definition(ContourControls.VIEWER, typeof(Viewer), Port.COLLECTIVE, 0),
			new Port.Definition(ContourControls.LESIONMANAGER, typeof(LesionManager), Port.SINGULAR, 0),
			new Port.Definition(ContourControls.LAYERMANAGER, typeof(LayerManager), Port.SINGULAR, 0),
			new Port.Definition(ContourControls.SYNCSCROLLER, typeof(SyncScroller), Port.COLLECTIVE, 0) };
		private Portal.Listener modelPortSink;
		private Portal.Listener productPortSink;
		/// <summary>
		/// Holds the model data set that ModelPortListener passes in; ModelQualifier admits every
		/// candidate.
		/// </summary>
		private readonly DataSentry model;
		private readonly StateChangeListener modelSink;
		private Portal.Listener interactorPortSink;
		private readonly StateChangeListener graphicInteractorModelSink;
		private Portal.Listener viewerPortSink;
		private readonly StateChangeListener viewerChangeListener;
		private DataSource.ChangeListener dataViewChanged;
		private Portal.Listener lesionManagerPortSink;
		private Portal.Listener layerManagerPortSink;
		private ContourUtils.Listener propagateListener;
		private ContourUtils.Listener propagateSeriesListener;
		private Portal.Listener syncScrollerPortSink;

		/// <summary>
		/// Reports whether the viewers in two slots show the same series. Both indices must lie in
		/// 0..m_maxViewerNum, and each viewer must have a connection on its data port; otherwise
		/// the result is false. The series comes from the first data-port wire through
		/// ImageUtils.getSeries. Identical nodes match at once; otherwise the identifier strings
		/// must both exist and be equal ignoring case.
		/// </summary>
		public virtual bool areSeriesSame(int i1, int i2)
		{
			Port port;
			DataView dataView1;
			DataNode series1;
			DataView dataView2;
			DataNode series2;
			System.String id1;
			System.String id2;

			if (i1 >= 0 && i2 >= 0 && i1 <= m_maxViewerNum && i2 <= m_maxViewerNum)
			{
				port = ((Portal) (m_viewerList[i1])).port("#DataPort");

				if (port.count() == 0)
					return false;

				// Only the first pin of the data port is used as the viewer's data view.
				dataView1 = (DataView) port.pin(0).wire();

				series1 = ImageUtils.getSeries(dataView1);

				port = ((Portal) (m_viewerList[i2])).port("#DataPort");

				if (port.count() == 0)
					return false;

				dataView2 = (DataView) port.pin(0).wire();

				series2 = ImageUtils.getSeries(dataView2);

				if (series1 == series2)
				{
					return true;
				}
				else
				{
					// Distinct node objects can still describe one series, so the stored
					// identifiers are compared; a missing value reads as null and yields false.
					id1 = series1.getStringAt(SERIES_INSTANCE_UID, 0, null);

					id2 = series2.getStringAt(SERIES_INSTANCE_UID, 0, null);

					return (id1 != null) && (id2 != null) && com.ms.vjsharp.lang.StringImpl.equalsIgnoreCase(id1, id2);
				}
			}

			return false;
		}

		/// <summary>
		/// Follows the contour to its overlay and the overlay's main viewer, then writes purpose 0
		/// and dirty "Y" into that viewer's currency record and selects its first cell.
		/// PropagateSeriesDone calls it for the first contour of a finished batch.
		/// </summary>
		private void  updateViewer(DataSet graphic)
		{
			DataSet graphicOverlay = (DataSet) graphic.getAspect(imagingContext, lornevia.application.mirror.imaging.utilities.ContourUtils.CONTOURED_OVERLAY);

			Viewer viewer = (Viewer) graphicOverlay.getAspect(graphicOverlay, lornevia.application.mirror.imaging.utilities.ContourUtils.MAIN_VIEWER);

			// Takes the first currency record under the viewer model.
			DataSet chCurrency = (DataSet) viewer.getModel().select("./viewer:currency/viewer:Currency")[0];

			int n = 0;

			if (n >= 0)
			{
				// The two writes are grouped so that currency listeners see them as one update.
				chCurrency.beginUpdate();
				chCurrency.setAt(Currency.purpose, 0, n);
				chCurrency.setAt(Currency.dirty, 0, "Y");
				chCurrency.endUpdate();
			}

			// Selects cell 0 after the currency record has been updated.
			viewer.cell(0).select();
		}

		/// <summary>
		/// Creates every listener object first, then builds the portal from the UI and
		/// PORT_DEFINITIONS, registers the port listeners, and finally reads the postmaster and the
		/// pan-and-zoom preference.
		/// </summary>
		public ContourControlsCore(ContourControlsUI ui)
		{
			m_viewerList = new Viewer[MAX_NUM_VIEWERS];
			m_adjustForPanAndZoom = false;
			m_licensed = false;
            m_progressDataSet = null;
			modelPortSink = new ModelPortListener(this);
			productPortSink = new ProductPortListener(this);
			model = new DataDomainSentry(new ModelQualifier(this));
			modelSink = new ModelStateListener(this);
			interactorPortSink = new InteractorPortListener(this);
			graphicInteractorModelSink = new GraphicInteractorModelListener(this);
			viewerPortSink = new ViewerPortListener(this);
			viewerChangeListener = new ViewerChangeListener(this);
			dataViewChanged = new DataViewChangeListener(this);
			lesionManagerPortSink = new LesionManagerPortListener(this);
			layerManagerPortSink = new LayerManagerPortListener(this);
			propagateListener = new PropagateImageListener(this);
			propagateSeriesListener = new PropagateSeriesListener(this);
			syncScrollerPortSink = new SyncScrollerPortListener(this);
			this.ui = ui;
			// The portal must exist before any port lookup below, because port() delegates to it.
			portal = new PortalImpl((lornevia.core.Portal) ui, PORT_DEFINITIONS);
			lesionManager = null;

			// The imaging context is both the aspect key for contour data and the source of the
			// postmaster, so it is bound before either is used.
			imagingContext = (ContextAspectFactory) ContextBroker.bindToObject("#ImagingContext");

			// Goes through this class's own port(), which returns the same portal port as the
			// lines below.
			port("#ModelPort").addListener(modelPortSink);
			portal.port("#ProductPort").addListener(productPortSink);
			portal.port("#InteractorPort").addListener(interactorPortSink);
			portal.port("#ViewerPort").addListener(viewerPortSink);
			portal.port("#LesionManagerPort").addListener(lesionManagerPortSink);
			portal.port("#LayerManagerPort").addListener(layerManagerPortSink);
			portal.port("#SyncScrollerPort").addListener(syncScrollerPortSink);

			model.addListener(modelSink);
			// The postmaster runs the PropagateImageDone and PropagateSeriesDone runnables posted
			// by the propagate listeners.
			postmaster = (Postmaster) imagingContext.get("#Postmaster");
			// The preference text is parsed with Boolean.valueOf, so only "true" in any letter
			// case enables the adjustment; the default is "false".
			m_adjustForPanAndZoom = java.lang.Boolean.valueOf(Preference.getString(com.ms.vjsharp.lang.ObjectImpl.getClass(this), "PropagateAdjustPanAndZoom", "false")).booleanValue();
			m_syncScrollerList = new ArrayList();
		}

		/// <summary>
		/// The Portal members below forward unchanged to the inner PortalImpl.
		/// </summary>
		public virtual java.util.Iterator ports()
		{
			return portal.ports();
		}

		public virtual Port port(System.String name)
		{
			return portal.port(name);
		}

		public virtual void  addPort(Port.Definition defn)
		{
			portal.addPort(defn);
		}

		public virtual bool containsPort(System.String role)
		{
			return portal.containsPort(role);
		}

		public virtual void clear()
		{
			portal.clear();
		}

		public virtual void  addListener(Portal.Listener listener)
		{
			portal.addListener(listener);
		}

		public virtual void  removeListener(Portal.Listener listener)
		{
			portal.removeListener(listener);
		}

		/// <summary>
		/// Returns the data set wired to the first model-port pin, or null when nothing is
		/// connected.
		/// </summary>
		public virtual DataSet getModel()
		{
			Port p = port("#ModelPort");
			return p.count() <= 0?null:(DataSet) p.pin(0).wire();
		}

		/// <summary>
		/// Swaps the model connection: passing the current model does nothing, and passing null
		/// only disconnects. Disconnecting before connecting lets ModelPortListener clear the
		/// sentry before it receives the new data set.
		/// </summary>
		public virtual void  setModel(DataSet model)
		{
			DataSet prior = getModel();

			if (prior == model)
			{
				return;
			}

			if (prior != null)
			{
				port("#ModelPort").disconnect(prior);
			}
			if (model != null)
			{
				port("#ModelPort").connect(model);
			}
		}
		/// <summary>
		/// The data view of the selected contour's main viewer, as kept by
		/// GraphicInteractorModelListener; DataViewChangeListener sets it to null, so it may be
		/// null.
		/// </summary>
		public virtual DataView selectedDataView()
		{
			return this.selectedView;
		}
		public virtual ContextAspectFactory contextAspect()
		{
			return this.imagingContext;
		}
		/// <summary>
		/// Increments the pending count before starting the request, so the matching Done
		/// runnable's decrement balances it. The annotation's layer is mapped through layerManager
		/// to get the target layer name, which requires a connected layer manager.
		/// </summary>
		public virtual void  propagateContour(DataNode nextImage, DataNode nextPresentation, DataSet nextGraphic, DataNode currentImage, DataNode currentPresentation, DataSet currentGraphicAnnotation, DataSet currentGraphic, lornevia.application.mirror.imaging.utilities.ContourUtils.Listener listener, Viewer viewer)
		{
			m_numContoursToPropagate++;
			System.String contourLayer = currentGraphicAnnotation.getStringAt(lornevia.data.dicom.Dicom.graphicLayer, 0, "");
			System.String propagatedLayer = layerManager.getLayerName(contourLayer);
			lornevia.application.mirror.imaging.utilities.ContourUtils.getInstance().propagateContour(nextImage, nextPresentation, nextGraphic, currentImage, currentPresentation, currentGraphicAnnotation, currentGraphic, listener, viewer, propagatedLayer);
		}
		/// <summary>
		/// Does nothing unless getSelectedContour yields a contour. If the next image already holds
		/// a propagated copy, it only scrolls to that copy and selects it; otherwise it starts
		/// propagation to that image.
		/// </summary>
		public virtual void  propagateToNextImage()
		{
			DataSet currentGraphic = getSelectedContour();
			
			if (currentGraphic == null)
				return;

			DataNode nextImage = getNextImage(currentGraphic);
			DataNode currentImage = getCurrentImage(currentGraphic);
			DataSet propagatedContour = getPropagatedContour(currentGraphic, currentImage, nextImage);
			
			// getPropagatedContour also returns null when either image is missing, and
			// propagateToImage then returns without acting.
			if (propagatedContour == null)
			{
				propagateToImage(currentGraphic, currentImage, nextImage);
			}
			else
			{
				scrollToGraphic(propagatedContour);
				
				if (this.graphicInteractor != null)
				{
					GraphicUtils.selectOverlay(graphicInteractor.getModel(), propagatedContour);
				}
			}
		}
		
		/// <summary>
		/// Mirror of propagateToNextImage toward the preceding image in selectedView.
		/// </summary>
		public virtual void  propagateToPreviousImage()
		{
			DataSet currentGraphic = getSelectedContour();
			
			if (currentGraphic == null)
				return;
			
			DataNode prevImage = getPreviousImage(currentGraphic);
			DataNode currentImage = getCurrentImage(currentGraphic);
			
			DataSet propagatedContour = getPropagatedContour(currentGraphic, currentImage, prevImage);
			
			if (propagatedContour == null)
			{
				
				propagateToImage(currentGraphic, currentImage, prevImage);
			}
			else
			{
				scrollToGraphic(propagatedContour);
				
				if (this.graphicInteractor != null)
				{
					GraphicUtils.selectOverlay(graphicInteractor.getModel(), propagatedContour);
				}
			}
		}
		
		/// <summary>
		/// Searches the destination image's presentation in the overlay's main viewer for an
		/// existing copy of the contour. A candidate must sit on the overlay's graphic layer, have
		/// the same contour number, have a non-null ContourUtils aspect under key 2 and pass
		/// isContour. Returns the first candidate that passes all checks, or null.
		/// </summary>
		private DataSet getPropagatedContour(DataSet graphic, DataNode srcImage, DataNode dstImage)
		{
			int contourNumber = ContourUtils.getContourNumber(graphic);
			
			DataSet graphicOverlay = (DataSet) (graphic.getAspect(imagingContext, ContourUtils.CONTOURED_OVERLAY));
			
			// overlay is null
			
			if (dstImage == null || srcImage == null || graphicOverlay == null)
				return null;
			
			Viewer viewer = (Viewer) graphicOverlay.getAspect(graphicOverlay, ContourUtils.MAIN_VIEWER);
			
			System.String graphicLayer = graphicOverlay.getStringAt(lornevia.data.dicom.Dicom.graphicLayer, 0, "");
			
			DataView view = ImageUtils.getFirstDataView(viewer);
			
			DataNode dstPresentation = view.presentation(dstImage);
			
			// Selects graphic annotations at any depth whose graphicLayer equals the overlay's
			// layer name.
			DataEntity[] candidateContours = dstPresentation.select(".//dicom:GraphicAnnotation[dicom:graphicLayer='" + graphicLayer + "']");
			
			if (candidateContours == null || candidateContours.Length == 0)
				return null;
			
			for (int i = 0; i < candidateContours.Length; i++)
			{
				DataSet graphicAnnotation = (DataSet) candidateContours[i];
				
				if (graphicAnnotation.sizeOf(GRAPHIC_OBJECT_SEQUENCE, 0) <= 0)
					continue;
				
				DataSet candidateContour = graphicAnnotation.getDataSetAt(GRAPHIC_OBJECT_SEQUENCE, 0);
				
				int candidateContourNumber = ContourUtils.getContourNumber(candidateContour);
				
				if (candidateContourNumber != contourNumber)
					continue;
				
				if (candidateContour.getAspect(ContourUtils.getInstance(), 2) == null)
					continue;
				
				if (ContourUtils.isContour(graphicAnnotation, candidateContour))
					return candidateContour;
			}
			
			return null;
		}
		
		/// <summary>
		/// Starts an image batch. It clears the error flag, the result list and the pending count,
		/// then calls propagateContour for each annotation in the source presentation whose layer
		/// and contour number match and which passes isContour. Results come back through
		/// propagateListener. Returns before touching batch state if an image or the overlay is
		/// missing.
		/// </summary>
		private void  propagateToImage(DataSet graphic, DataNode srcImage, DataNode dstImage)
		{
			
			int contourNumber = lornevia.application.mirror.imaging.utilities.ContourUtils.getContourNumber(graphic);
			
			DataSet graphicOverlay = (DataSet) (graphic.getAspect(imagingContext, lornevia.application.mirror.imaging.utilities.ContourUtils.CONTOURED_OVERLAY));
			
			// overlay is null
			
			if (dstImage == null || srcImage == null || graphicOverlay == null)
				return ;
			
			// Batch state must be reset before propagateContour increments the count for this
			// batch.
			m_propagationError = false;
			
			m_propagatedContours = new java.util.ArrayList();
			
			m_numContoursToPropagate = 0;
			
			Viewer viewer = (Viewer) graphicOverlay.getAspect(graphicOverlay, lornevia.application.mirror.imaging.utilities.ContourUtils.MAIN_VIEWER);
			
			System.String graphicLayer = graphicOverlay.getStringAt(lornevia.data.dicom.Dicom.graphicLayer, 0, "");
			
			DataView view = lornevia.application.mirror.imaging.utilities.ImageUtils.getFirstDataView(viewer);
			
			DataNode srcPresentation = view.presentation(srcImage);
			
			// Candidates come from the source image's presentation, not from the destination
			// image.
			DataEntity[] candidateContours = srcPresentation.select(".//dicom:GraphicAnnotation[dicom:graphicLayer='" + graphicLayer + "']");
			
			if (candidateContours == null || candidateContours.Length == 0)
				return ;
			
			for (int i = 0; i < candidateContours.Length; i++)
			{
				DataSet graphicAnnotation = (DataSet) candidateContours[i];
				
				if (graphicAnnotation.sizeOf(GRAPHIC_OBJECT_SEQUENCE, 0) <= 0)
					continue;
				
				DataSet candidateContour = graphicAnnotation.getDataSetAt(GRAPHIC_OBJECT_SEQUENCE, 0);
				
				int candidateContourNumber = lornevia.application.mirror.imaging.utilities.ContourUtils.getContourNumber(candidateContour);
				
				if (candidateContourNumber != contourNumber)
					continue;
				
				if (lornevia.application.mirror.imaging.utilities.ContourUtils.isContour(graphicAnnotation, candidateContour))
				{
					// Passes candidateContour both as the graphic to copy and as the source
					// graphic. Series propagation instead passes an adjusted copy.
					propagateContour(dstImage, getPresentationFromImage(dstImage), candidateContour, srcImage, srcPresentation, graphicAnnotation, candidateContour, propagateListener, viewer);
				}
			}
			// Refreshes the UI after all requests in the batch have been dispatched.
			reset();
		}
		
		/// <summary>
		/// Looks up the presentation in selectedView, so selectedView must be non-null.
		/// </summary>
		public virtual DataNode getPresentationFromImage(DataNode image)
		{
			return this.selectedView.presentation(image);
		}
		
		/// <summary>
		/// Uses the currentViewer field as the source viewer.
		/// </summary>
		public virtual void  propagateToSeries(Viewer nextViewer)
		{
			DataSet selectedGraphic = getSelectedContour();
			
			if (selectedGraphic == null)
				return;
			
			propagateToSeries(currentViewer, nextViewer, selectedGraphic);
		}
		
		/// <summary>
		/// Copies every contour with the selected contour's layer and number from each slice of
		/// currentViewer's first view into a slice of nextViewer's first view. The target slice is
		/// the same index, or a location-mapped offset when both series are linked in one
		/// sync-scroller group. Each target slice receives contours from at most one source slice.
		/// If the two index-0 images are not parallel, it shows an error and stops before any batch
		/// state changes.
		/// </summary>
		public virtual void  propagateToSeries(Viewer currentViewer, Viewer nextViewer, DataSet selectedGraphic)
		{
			bool multipleSlicePropagation = false;
			
			java.util.ArrayList scrolledImgIn = new java.util.ArrayList();

			DataSet selectedGraphicOverlay = (DataSet) (selectedGraphic.getAspect(imagingContext, lornevia.application.mirror.imaging.utilities.ContourUtils.CONTOURED_OVERLAY));

			System.String graphicLayer = selectedGraphicOverlay.getStringAt(lornevia.data.dicom.Dicom.graphicLayer, 0, "");

			int srcContourNumber = lornevia.application.mirror.imaging.utilities.ContourUtils.getContourNumber(selectedGraphic);

			DataView nextView = lornevia.application.mirror.imaging.utilities.ImageUtils.getFirstDataView(nextViewer);

			DataView currentView = lornevia.application.mirror.imaging.utilities.ImageUtils.getFirstDataView(currentViewer);

			SyncScroller syncScrollerObj = getSyncScroller(currentViewer, nextViewer);

			LinkInfo srcLinkInfo = null, dstLinkInfo = null;

			DataPoint point = new DataPoint(0);

			// The index-0 image of each view supplies the source series and is used in the
			// parallel check.
			DataNode currentImage = currentView.image(point);

			DataNode srcSeries = DataModelUtil.getSourceSeriesFromImage(currentImage);

			DataNode nextImage = nextView.image(point);

			DataNode dstSeries = DataModelUtil.getSourceSeriesFromImage(nextImage);

			// Link info is available only when one sync scroller is wired to both viewers;
			// otherwise both remain null and slices map by index.
			if (syncScrollerObj != null)
			{
				srcLinkInfo = (lornevia.application.mirror.ui.syncscroller.LinkInfo) srcSeries.getAspect(syncScrollerObj, SyncScroller.LINKED_VOLUME);
				dstLinkInfo = (lornevia.application.mirror.ui.syncscroller.LinkInfo) dstSeries.getAspect(syncScrollerObj, SyncScroller.LINKED_VOLUME);
			}

			// Location mapping needs both series linked, both link infos present and equal group
			// indices. For example, groups 2 and 2 enable it, while groups 2 and 3 fall back to
			// same-index mapping.
			if (isLinked(srcSeries) && isLinked(dstSeries))
			{
				if (srcLinkInfo != null && dstLinkInfo != null)
				{
					if (srcLinkInfo.getGroupIndex() == dstLinkInfo.getGroupIndex())
					{
						multipleSlicePropagation = true;
					}
				}
			}

			bool isParallel = lornevia.application.mirror.imaging.utilities.ImageUtils.checkImagesAreParallel(currentImage, nextImage);

			if (!isParallel)
			{
				LocaleResourceManager lr = (LocaleResourceManager) lornevia.core.ContextBroker.bindToObject("#LocaleResourceManager");
				System.String UiMessage1 = lr.getStringResource(System.Reflection.Assembly.GetExecutingAssembly(), "lornevia.application.mirror.ui.contourcontrols.resources.UIcontourcontrolsRes", "ParallelSeriesMsg");
				UiUtils.displayError(UiMessage1);
				return ;
			}

			m_propagationError = false;

			m_propagatedContours = new java.util.ArrayList();

			m_numContoursToPropagate = 0;
			
			bool isImageScrolledIn = false;
			
			// Shows half progress before dispatching; PropagateSeriesDone sets the progress to 0
			// of 0 when the batch ends.
			updateProgress(50, 100);
			
			for (int i = 0; i < currentView.length(0); i++)
			{
				isImageScrolledIn = false;
				point = new DataPoint(i);
				DataNode currentPresentation = currentView.presentation(point);
				DataEntity[] candidateContours = currentPresentation.select(".//dicom:GraphicAnnotation[dicom:graphicLayer='" + graphicLayer + "']");
				
				if (candidateContours == null || candidateContours.Length == 0)
					continue;
				
				DataNode currentImageInCurrentSeries = currentView.image(new DataPoint(i));
				
				int targetSliceIndex = 0;
				
				// Example: if source slice 5 lies at location 12.5 and dstLinkInfo maps that
				// location to offset 7, the contours go to slice 7; without linking they go to
				// slice 5.
				if (multipleSlicePropagation == true)
				{
					double imageCenterLocation = srcLinkInfo.getImageLocation(currentImageInCurrentSeries);

					targetSliceIndex = dstLinkInfo.getImageOffset(nextViewer, imageCenterLocation);
				}
				else
				{
					targetSliceIndex = i;
				}

				// Offsets below zero or past the end of the target view are skipped. In index
				// mode, this drops the tail slices when the source series has more slices than the
				// target.
				if (targetSliceIndex < 0 || (targetSliceIndex >= nextView.length(0)))
					continue;

				// Once a target slice has received contours, later source slices that map to it
				// are skipped, so the first source slice wins.
				if (scrolledImgIn.contains((object)new java.lang.Integer(targetSliceIndex)))
					continue;

				DataNode imageInNextSeries = nextView.image(new DataPoint(targetSliceIndex));

				DataNode nextPresentation = nextView.presentation(imageInNextSeries);
				
				for (int j = 0; j < candidateContours.Length; j++)
				{
					DataSet graphicAnnotation = (DataSet) candidateContours[j];
					
					if (graphicAnnotation.sizeOf(GRAPHIC_OBJECT_SEQUENCE, 0) <= 0)
						continue;
					
					DataSet candidateContour = graphicAnnotation.getDataSetAt(GRAPHIC_OBJECT_SEQUENCE, 0);
					
					if (!lornevia.application.mirror.imaging.utilities.ContourUtils.isContour(graphicAnnotation, candidateContour))
						continue;
					
					int candidateContourNumber = lornevia.application.mirror.imaging.utilities.ContourUtils.getContourNumber(candidateContour);
					
					if (candidateContourNumber != srcContourNumber)
						continue;

					// The copy handed to ContourUtils is rescaled for the target slice, either for
					// pan and zoom or for matrix size.
					DataSet adjustedContourDataset;
					
					if (m_adjustForPanAndZoom == true)
					{
						adjustedContourDataset = lornevia.application.mirror.imaging.utilities.ContourUtils.getInstance().adjustForPanAndZoom(candidateContour, currentPresentation, nextPresentation, currentImageInCurrentSeries, imageInNextSeries);
					}
					else
					{
						adjustedContourDataset = lornevia.application.mirror.imaging.utilities.ContourUtils.getInstance().adjustForMatrixSize(candidateContour, currentImageInCurrentSeries, currentPresentation, imageInNextSeries, nextPresentation);
					}

					if (imageInNextSeries != null && graphicAnnotation != null)
					{
						// reset runs before each request is counted and dispatched.
						reset();
						m_numContoursToPropagate++;
						// The target layer is derived from the overlay's layer name, which
						// requires a connected layer manager.
						System.String propagatedLayer = layerManager.getLayerName(graphicLayer);
						lornevia.application.mirror.imaging.utilities.ContourUtils.getInstance().propagateContour(imageInNextSeries, nextPresentation, adjustedContourDataset, currentImageInCurrentSeries, currentPresentation, graphicAnnotation, candidateContour, propagateSeriesListener, nextViewer, propagatedLayer);

						// Scrolls the target viewer to the slice just written, so after the loop
						// it rests on the last target slice.
						lornevia.application.mirror.imaging.utilities.ImageUtils.scrollToOffset(nextViewer, targetSliceIndex);
						isImageScrolledIn = true;
					}
				}
				
				// The slice is recorded only when at least one contour was dispatched to it.
				if (isImageScrolledIn == true)
				{
					scrolledImgIn.add((object)new java.lang.Integer(targetSliceIndex));
				}
			}
		}
		/// <summary>
		/// Does nothing when the current index is already at m_maxViewerNum; otherwise it
		/// propagates to the viewer in the next slot.
		/// </summary>
		public virtual void  propagateToNextSeries()
		{
			if (m_currentViewerNum >= m_maxViewerNum)
				return ;

			Viewer nextViewer = m_viewerList[m_currentViewerNum + 1];

			propagateToSeries(nextViewer);
		}

		public virtual bool hasNextViewer()
		{
			return (m_currentViewerNum >= m_maxViewerNum) ? false:true;

		}
		/// <summary>
		/// True only when a higher slot exists, that slot holds a viewer, and the viewer's first
		/// data view contains at least one image.
		/// </summary>
		public virtual bool canPropagateToNextSeries()
		{
			if (m_currentViewerNum >= m_maxViewerNum)
			{
				return false;
			}
			else
			{
				int childCount;
				Viewer nextViewer = m_viewerList[m_currentViewerNum + 1];
				if (nextViewer == null)
				{
					return false;
				}
				DataView nextView = lornevia.application.mirror.imaging.utilities.ImageUtils.getFirstDataView(nextViewer);
				childCount = nextView.length(0);
				if (childCount == 0)
				{
					return false;
				}
				else
				{
					return true;
				}
			}
		}
		/// <summary>
		/// Does nothing at slot 0; otherwise it propagates to the viewer in the preceding slot.
		/// </summary>
		public virtual void  propagateToPreviousSeries()
		{
			if (m_currentViewerNum <= 0)
				return ;

			Viewer nextViewer = m_viewerList[m_currentViewerNum - 1];

			propagateToSeries(nextViewer);
		}
		public virtual bool hasPreviousViewer()
		{
			return (m_currentViewerNum == 0) ? false : true;
		}
		/// <summary>
		/// True when the current index is not 0 and the preceding viewer's first data view has at
		/// least one image; unlike the next-series check, the slot is not tested for null.
		/// </summary>
		public virtual bool canPropagateToPreviousSeries()
		{
			if (m_currentViewerNum == 0)
			{
				return false;
			}
			else
			{
				int childCount;
				Viewer previousViewer = m_viewerList[m_currentViewerNum - 1];
				DataView nextView = ImageUtils.getFirstDataView(previousViewer);
				childCount = nextView.length(0);
				
				if (childCount == 0)
				{
					return false;
				}
				else
				{
					return true;
				}
			}
		}
		/// <summary>
		/// Reads the interactor model's selected graphic overlay and returns it only if it forms a
		/// contour with its contoured-overlay aspect and its main viewer is one of the connected
		/// viewers. Returns null in every other case, including when no interactor or model is
		/// connected.
		/// </summary>
		public virtual DataSet getSelectedContour()
		{
			if (graphicInteractor != null && graphicInteractor.getModel() != null)
			{
				DataSet graphicOverlay = (DataSet) (graphicInteractor.getModel().getAspect(imagingContext, ManageGraphics.SELECTED_GRAPHIC_OVERLAY));
				if (graphicOverlay != null)
				{
					DataSet graphic = (DataSet) (graphicOverlay.getAspect(imagingContext, ContourUtils.CONTOURED_OVERLAY));
					if (lornevia.application.mirror.imaging.utilities.ContourUtils.isContour(graphic, graphicOverlay))
					{
						if (allowPropagation(graphicOverlay))
						{
							return graphicOverlay;
						}
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Returns an empty string when no layer manager is connected.
		/// </summary>
		private System.String getLayerId()
		{
			if (layerManager != null)
			{
				return layerManager.getActiveLayerId();
			}
			return "";
		}
		/// <summary>
		/// Resolves the active layer id to its name, or returns an empty string without a layer
		/// manager.
		/// </summary>
		private System.String getActiveLayerName()
		{
			if (layerManager != null)
			{
				return layerManager.getLayerName(layerManager.getActiveLayerId());
			}
			return "";
		}
		public virtual int getCurrentViewerNum()
		{
			return m_currentViewerNum;
		}
		public virtual int getMaxViewerNum()
		{
			return m_maxViewerNum;
		}
		/// <summary>
		/// Follows graphic, then contoured overlay, then main viewer, then the first data view, and
		/// returns null at the first missing link.
		/// </summary>
		public virtual DataView getDataView(DataSet graphic)
		{
			if (graphic != null)
			{
				DataSet graphicOverlay = (DataSet) (graphic.getAspect(imagingContext, ContourUtils.CONTOURED_OVERLAY));
				if (graphicOverlay != null)
				{
					Viewer viewer = (Viewer) (graphicOverlay.getAspect(graphicOverlay, ContourUtils.MAIN_VIEWER));
					if (viewer != null)
					{
						return ImageUtils.getFirstDataView(viewer);
					}
				}
			}
			return null;
		}
		/// <summary>
		/// Returns the image stored as the graphic's current-image aspect, which may be null.
		/// </summary>
		public virtual DataNode getCurrentImage(DataSet graphic)
		{
			DataNode currentImage = (DataNode) (graphic.getAspect(imagingContext, ContourUtils.CURRENT_IMAGE));
			return currentImage;
		}
		/// <summary>
		/// Reports whether the main viewer of the graphic's overlay is one of the entries in
		/// m_viewerList, compared by reference across every slot.
		/// </summary>
		public virtual bool allowPropagation(DataSet graphic)
		{
			DataSet graphicOverlay = (DataSet) (graphic.getAspect(imagingContext, ContourUtils.CONTOURED_OVERLAY));
			Viewer candidateViewer = (Viewer) (graphicOverlay.getAspect(graphicOverlay, ContourUtils.MAIN_VIEWER));
			for (int i = 0; i < m_viewerList.Length; i++)
			{
				if (m_viewerList[i] == candidateViewer)
				{
					return true;
				}
			}
			return false;
		}
		/// <summary>
		/// Scans selectedView for the image stored as the graphic's current image and returns the
		/// image after it. It returns null when the image is last, is not found, or there is no
		/// view or graphic. Example: in a view of 10 images, a current image at index 3 yields
		/// index 4, and at index 9 yields null.
		/// </summary>
		public virtual DataNode getNextImage(DataSet graphic)
		{
			if (selectedView != null && graphic != null)
			{
				DataNode currentImage = (DataNode) (graphic.getAspect(imagingContext, ContourUtils.CURRENT_IMAGE));
				if (currentImage != null)
				{
					for (int i = 0; i < selectedView.length(0); i++)
					{
						DataNode image = selectedView.image(new DataPoint(i));
						if (image == currentImage)
						{
							// Last item
							if (i >= selectedView.length(0) - 1)
							{
								return null;
							}
							else
							{
								return selectedView.image(new DataPoint(i + 1));
							}
						}
					}
				}
			}
			return null;
		}
		/// <summary>
		/// Same scan as getNextImage, returning the preceding image, or null when the current image
		/// is first or absent.
		/// </summary>
		public virtual DataNode getPreviousImage(DataSet graphic)
		{
			if (selectedView != null && graphic != null)
			{
				DataNode currentImage = (DataNode) (graphic.getAspect(imagingContext, ContourUtils.CURRENT_IMAGE));
				if (currentImage != null)
				{
					for (int i = 0; i < selectedView.length(0); i++)
					{
						DataNode image = selectedView.image(new DataPoint(i));
						if (image == currentImage)
						{
							// First item
							if (i <= 0)
							{
								return null;
							}
							else
							{
								return selectedView.image(new DataPoint(i - 1));
							}
						}
					}
				}
			}
			return null;
		}
		/// <summary>
		/// Costs a full scan of selectedView through getNextImage on each call.
		/// </summary>
		public virtual bool hasNextImage(DataSet graphic)
		{
			return (getNextImage(graphic) == null) ? false:true;
		}
		public virtual bool hasPreviousImage(DataSet graphic)
		{
			return (getPreviousImage(graphic) == null) ? false:true;
		}
		/// <summary>
		/// True while some propagation request in the current batch has not reported back.
		/// </summary>
		public virtual bool inProgress()
		{
			return (m_numContoursToPropagate > 0)?true:false;
		}

		/// <summary>
		/// Forwards to the UI when one is set; called after selection changes, dispatch and batch
		/// completion so the controls refresh.
		/// </summary>
		private void  reset()
		{
			if (this.ui != null)
			{
				ui.Reset();
			}
		}
		
		private void  disableControls(System.String[] controls)
		{
			if (this.ui != null)
			{
				ui.DisableControls(controls);
			}
		}
		
		private void  hideControls(System.String[] controls)
		{
			if (this.ui != null)
			{
				ui.HideControls(controls);
			}
		}
		
		/// <summary>
		/// Scrolls the overlay's main viewer to the first index whose image is the graphic's
		/// current image; if none matches, it does not scroll.
		/// </summary>
		public virtual void  scrollToGraphic(DataSet graphic)
		{
			DataSet graphicOverlay = (DataSet) (graphic.getAspect(imagingContext, ContourUtils.CONTOURED_OVERLAY));
			DataNode currentImage = (DataNode) (graphic.getAspect(imagingContext, ContourUtils.CURRENT_IMAGE));
			Viewer viewer = (Viewer) graphicOverlay.getAspect(graphicOverlay, ContourUtils.MAIN_VIEWER);
			
			DataView view = ImageUtils.getFirstDataView(viewer);
			
			for (int i = 0; i < view.length(0); i++)
			{
				DataNode image = view.image(new DataPoint(i));
				
				if (image == currentImage)
				{
					ImageUtils.scrollToOffset(viewer, i);
					break;
				}
			}
		}
		
		/// <summary>
		/// True only when the series' linked aspect in mirrorContext equals OBJECT_LINKED; a
		/// missing aspect gives false. mirrorContext comes from the product port.
		/// </summary>
		private bool isLinked(DataNode series)
		{
			java.lang.Integer i = (java.lang.Integer) series.getAspect(mirrorContext, MirrorContext.IS_SERIES_LINKED);
			return (i != null)?(i.intValue() == SeriesLinkRelation.OBJECT_LINKED):false;
		}
		
		/// <summary>
		/// Called by PropagateImageDone with a read-only view of the batch's list. The caller
		/// clears that list right after this returns, so an override must copy the contours to keep
		/// them.
		/// </summary>
		public virtual void  contoursPropagated(java.util.List propagatedContours)
		{
			// override this to get the propagated contours
		}
		
		/// <summary>
		/// Returns the first sync scroller in which two viewer-port pins are wired to either of the
		/// two viewers, or null. The counter restarts for each scroller and is checked after each
		/// pin, so two matching pins end the search at once.
		/// </summary>
		private SyncScroller getSyncScroller(Viewer currentViewer, Viewer nextViewer)
		{
			for (int i = 0; i < m_syncScrollerList.size(); i++)
			{
				SyncScroller ss = (SyncScroller) m_syncScrollerList.get(i);
				int counter = 0;
				
				for (int j = 0; j < ss.port("#ViewerPort").count(); j++)
				{
					Pin pin = ss.port("#ViewerPort").pin(j);
					if (pin.wire() == currentViewer || pin.wire() == nextViewer)
					{
						counter++;
					}
					
					if (counter == 2)
					{
						return ss;
					}
				}
			}
			
			return null;
		}

		public virtual bool isLicensed()
		{
			return m_licensed;
		}

		/// <summary>
		/// Runs series propagation with the given source viewer, target viewer and graphic,
		/// bypassing getSelectedContour.
		/// </summary>
		public virtual void  setSeriesPropagation(Viewer srcViewer, Viewer dstViewer, DataSet graphic)
		{
			propagateToSeries(srcViewer, dstViewer, graphic);
		}
		
		/// <summary>
		/// Takes this panel's progress data set from the progress hub (see ProgressHub).
		/// </summary>
		private void createProgressDataSet()
		{
			m_progressDataSet = lornevia.application.mirror.ui.progress.ProgressHub.createProgressDataSet("ContourControls");
		}

		/// <summary>
		/// Writes total and count within a single update. The finally block keeps endUpdate paired
		/// with beginUpdate if a write throws. If ProgressHub yields no data set, nothing is
		/// written and the next call retries.
		/// </summary>
		private void  updateProgress(int count, int total)
		{
			if (null == m_progressDataSet)
			{
				createProgressDataSet();
			}
			if (null != m_progressDataSet)
			{
				m_progressDataSet.beginUpdate();
				try
				{
					m_progressDataSet.setAt(ProgressBar.Model.Progress.total, 0, total); m_progressDataSet.setAt(ProgressBar.Model.Progress.count, 0, count);
				}
				finally
				{
					m_progressDataSet.endUpdate();
				}
			}
		}

        /// <summary>
        /// Runs on the postmaster for each contour that image propagation reports back. It stores
        /// the contour or flags an error, then decrements the pending count. The run that drops the
        /// count to zero passes the list to contoursPropagated, scrolls to and selects the first
        /// contour, updates its overlay data and registers it as a lesion, then clears the list,
        /// resets the UI and shows the message if any contour failed. Example: three requests with
        /// one null result bring the count from 3 to 0, collect two contours and show the message.
        /// </summary>
        [com.ms.vjsharp.cor.InnerAttribute()]
        [com.ms.vjsharp.cor.JavaInterfaces("1;java/lang/Runnable;")]
        [com.ms.vjsharp.cor.JavaFlags(34)]
        private class PropagateImageDone : java.lang.Runnable
        {
            private DataSet graphic;
            private DataSet graphicAnnotation;
            private DataView dataView;
            private ContourControlsCore outer;

            public PropagateImageDone(ContourControlsCore outer, DataSet graphic)
            {
                this.outer = outer;
                this.graphic = graphic;
            }

            public virtual void  run()
            {
                if (graphic == null)
                {
                    outer.m_propagationError = true;
                }
                else
                {
                    outer.m_propagatedContours.add(graphic);
                }

                outer.m_numContoursToPropagate--;

                // Only the run that completes the batch acts; earlier runs just count.
                if (outer.m_numContoursToPropagate <= 0)
                {
                    if (outer.m_propagatedContours.size() > 0)
                    {
                        DataSet firstContour = (DataSet) outer.m_propagatedContours.get(0);
                        outer.contoursPropagated(java.util.Collections.unmodifiableList(outer.m_propagatedContours));
                        outer.scrollToGraphic(firstContour);

                        if (outer.graphicInteractor != null)
                        {
                            GraphicUtils.selectOverlay(outer.graphicInteractor.getModel(), firstContour);
                        }

                        // Only the first contour of the batch is passed to the lesion manager.
                        if (outer.lesionManager != null)
                        {
                            DataSet overlay = (DataSet) firstContour.getAspect(outer.imagingContext, ContourUtils.CONTOURED_OVERLAY);
                            DataNode currentImage = (DataNode) firstContour.aspects(outer.imagingContext).get(ContourUtils.CURRENT_IMAGE);
                            DataNode currentPresentation = (DataNode) firstContour.aspects(outer.imagingContext).get(ContourUtils.CURRENT_PRESENTATION);
                            OverlayData.update(outer.imagingContext, currentImage, currentPresentation, overlay.getStringAt(lornevia.data.dicom.Dicom.graphicLayer, 0, ""), ContourUtils.getContourNumber(firstContour));
                            Viewer viewer = (Viewer) overlay.getAspect(overlay, ContourUtils.MAIN_VIEWER);
                            DataView view = ImageUtils.getFirstDataView(viewer);
                            outer.lesionManager.addLesion(view, overlay, firstContour);
                        }

                        outer.m_propagatedContours.clear();
                    }

                    outer.reset();

                    if (outer.m_propagationError)
                    {
                        LocaleResourceManager lrm = (LocaleResourceManager) ContextBroker.bindToObject("#LocaleResourceManager");
                        System.String msg = lrm.getStringResource(System.Reflection.Assembly.GetExecutingAssembly(), "lornevia.application.mirror.ui.contourcontrols.resources.UIcontourcontrolsRes", "ContourPropagateMsg");
                        UiUtils.displayInfo(msg);
                    }
                }
            }
        }

        /// <summary>
        /// Completion runnable for series propagation. It counts the same way as
        /// PropagateImageDone. At the end of the batch it refreshes the first contour's viewer
        /// through updateViewer instead of scrolling, and updates overlay data for each collected
        /// contour. It then registers the first contour as a lesion, zeroes the progress and resets
        /// the UI.
        /// </summary>
        [com.ms.vjsharp.cor.InnerAttribute()]
        [com.ms.vjsharp.cor.JavaInterfaces("1;java/lang/Runnable;")]
        [com.ms.vjsharp.cor.JavaFlags(34)]
        private class PropagateSeriesDone : java.lang.Runnable
        {
            private DataSet graphic;
            private ContourControlsCore outer;

            public PropagateSeriesDone(ContourControlsCore outer, DataSet graphic)
            {
                this.outer = outer;
                this.graphic = graphic;
            }

            public virtual void  run()
            {
                if (graphic == null)
                {
                    outer.m_propagationError = true;
                }
                else
                {
                    outer.m_propagatedContours.add(graphic);
                }

                outer.m_numContoursToPropagate--;

                if (outer.m_numContoursToPropagate <= 0)
                {
                    if (outer.m_propagatedContours.size() > 0)
                    {
                        DataSet firstContour = (DataSet) outer.m_propagatedContours.get(0);
                        outer.updateViewer(firstContour);

                        if (outer.graphicInteractor != null)
                        {
                            GraphicUtils.selectOverlay(outer.graphicInteractor.getModel(), firstContour);
                        }

                        if (outer.lesionManager != null)
                        {
                            // Updates overlay data for every contour in the batch, while only the
                            // first contour is added as a lesion below.
                            for (int i = 0; i < outer.m_propagatedContours.size(); i++)
                            {
                                DataSet contour = (DataSet) outer.m_propagatedContours.get(i);
                                DataSet contourOverlay = (DataSet) contour.getAspect(outer.imagingContext, ContourUtils.CONTOURED_OVERLAY);
                                DataNode currentImage = (DataNode) contour.aspects(outer.imagingContext).get(ContourUtils.CURRENT_IMAGE);
                                DataNode currentPresentation = (DataNode) contour.aspects(outer.imagingContext).get(ContourUtils.CURRENT_PRESENTATION);
                                OverlayData.update(outer.imagingContext, currentImage, currentPresentation, contourOverlay.getStringAt(lornevia.data.dicom.Dicom.graphicLayer, 0, ""), ContourUtils.getContourNumber(firstContour));
                            }

                            DataSet overlay = (DataSet) firstContour.getAspect(outer.imagingContext, ContourUtils.CONTOURED_OVERLAY);
                            Viewer viewer = (Viewer) overlay.getAspect(overlay, ContourUtils.MAIN_VIEWER);
                            DataView view = ImageUtils.getFirstDataView(viewer);
                            outer.lesionManager.addLesion(view, overlay, firstContour);
                        }

                        outer.m_propagatedContours.clear();
                    }

                    // Sets both progress values to zero once the batch has finished.
                    outer.updateProgress(0, 0);
                    outer.reset();

                    if (outer.m_propagationError)
                    {
                        LocaleResourceManager lrm = (LocaleResourceManager) ContextBroker.bindToObject("#LocaleResourceManager");
                        System.String msg = lrm.getStringResource(System.Reflection.Assembly.GetExecutingAssembly(), "lornevia.application.mirror.ui.contourcontrols.resources.UIcontourcontrolsRes", "ContourPropagateMsg");
                        UiUtils.displayInfo(msg);
                    }
                }
            }
        }

		/// <summary>
		/// On connect, completes the data set against the model template, hands it to the sentry
		/// and applies any disable or hide lists it already holds. On disconnect, it clears the
		/// sentry.
		/// </summary>
		public class ModelPortListener : Portal.Listener
		{
			private ContourControlsCore outer;

			public ModelPortListener(ContourControlsCore outer)
			{
				this.outer = outer;
			}

			public virtual void  connected(Pin pin)
			{
				DataSet dataset = (DataSet) pin.wire();
				if (dataset != null)
				{
					dataset.complete(ContourControls.Model.template());
					outer.model.setDataSet(dataset);
					// The lists are applied only when the attributes are present;
					// ModelStateListener handles later changes to them.
					if (dataset.contains(ContourControls.Model.disableControls))
					{
						outer.disableControls((System.String[]) (object) dataset.get(ContourControls.Model.disableControls).toArray());
					}
					if (dataset.contains(ContourControls.Model.hideControls))
					{
						outer.hideControls((System.String[]) (object) dataset.get(ContourControls.Model.hideControls).toArray());
					}
				}
			}

			public virtual void  disconnected(Pin pin)
			{
				outer.model.setDataSet((DataSet) null);
			}
		}

		/// <summary>
		/// On connect, records the license check for "contouring.base 1.0" and takes the mirror
		/// context. On disconnect, it clears only the context and leaves m_licensed unchanged.
		/// </summary>
		public class ProductPortListener : Portal.Listener
		{
			private ContourControlsCore outer;

			public ProductPortListener(ContourControlsCore outer)
			{
				this.outer = outer;
			}

			public virtual void  connected(Pin pin)
			{
				IResponseProduct responseProduct = (IResponseProduct) pin.wire();
				outer.m_licensed = responseProduct.checkFeatureLicense("contouring.base 1.0");
				outer.mirrorContext = responseProduct.getMirrorContext();
			}

			public virtual void  disconnected(Pin pin)
			{
				outer.mirrorContext = null;
			}
		}

		/// <summary>
		/// Admits every candidate data set into the model sentry.
		/// </summary>
		public class ModelQualifier : DataDomainSentry.Qualifier
		{
			private ContourControlsCore outer;

			public ModelQualifier(ContourControlsCore outer)
			{
				this.outer = outer;
			}

			public virtual bool belongs(DataSet candidate, DataSet parent)
			{
				return true;
			}
		}

		/// <summary>
		/// Reapplies the disable or hide lists whenever an attribute change in the event carries
		/// one of those two tags; other changes are ignored.
		/// </summary>
		public class ModelStateListener : StateChangeListener
		{
			private ContourControlsCore outer;

			public ModelStateListener(ContourControlsCore outer)
			{
				this.outer = outer;
			}

			public virtual void  occurred(System.Object source, StateChangeEvent e)
			{
				if (outer.getModel() != null)
				{
					for (int i = 0; i < e.size(); i++)
					{
						if (e.get(i) is AttributeStateChange)
						{
							int tag = ((AttributeStateChange) e.get(i)).tag();
							if (tag == ContourControls.Model.disableControls)
							{
								outer.disableControls((System.String[]) (object) outer.getModel().get(ContourControls.Model.disableControls).toArray());
							}
							else if (tag == ContourControls.Model.hideControls)
							{
								outer.hideControls((System.String[]) (object) outer.getModel().get(ContourControls.Model.hideControls).toArray());
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Keeps only connections that ImageUtils identifies as graphic-annotation interactors, and
		/// listens to that interactor's model for selection changes. On disconnect, it detaches
		/// from the currently stored interactor, clears it and resets the UI.
		/// </summary>
		public class InteractorPortListener : Portal.Listener
		{
			private ContourControlsCore outer;

			public InteractorPortListener(ContourControlsCore outer)
			{
				this.outer = outer;
			}

			public virtual void  connected(Pin pin)
			{
				if (lornevia.application.mirror.imaging.utilities.ImageUtils.isGraphicAnnotationInteractor(pin.wire()))
				{
					outer.graphicInteractor = (KernelInteractor) pin.wire();
					if (outer.graphicInteractor != null && outer.graphicInteractor.getModel() != null)
					{
						outer.graphicInteractor.getModel().addListener(outer.graphicInteractorModelSink);
					}
				}
			}

			public virtual void  disconnected(Pin pin)
			{
				if (outer.graphicInteractor != null && outer.graphicInteractor.getModel() != null)
				{
					outer.graphicInteractor.getModel().removeListener(outer.graphicInteractorModelSink);
				}
				outer.graphicInteractor = null;
				outer.reset();
			}
		}

		/// <summary>
		/// When the selected graphic overlay aspect changes, moves the data-view listener from the
		/// old selectedView to the view of the newly selected contour, and then resets the UI.
		/// </summary>
		public class GraphicInteractorModelListener : StateChangeListener
		{
			private ContourControlsCore outer;

			public GraphicInteractorModelListener(ContourControlsCore outer)
			{
				this.outer = outer;
			}

			public virtual void  occurred(System.Object source, StateChangeEvent e)
			{
				for (int i = 0; i < e.size(); i++)
				{
					if (e.get(i) is AspectStateChange)
					{
						AspectStateChange change = (AspectStateChange) e.get(i);
						if (change.tag() == ManageGraphics.SELECTED_GRAPHIC_OVERLAY)
						{
							DataView dv = outer.getDataView(outer.getSelectedContour());
							// The listener is moved only when the view actually changes, so one
							// view never receives a second registration here.
							if (outer.selectedView != dv)
							{
								if (outer.selectedView != null)
								{
									outer.selectedView.removeListener(outer.dataViewChanged);
								}
								outer.selectedView = dv;
								if (outer.selectedView != null)
								{
									outer.selectedView.addListener(outer.dataViewChanged);
								}
							}
							outer.reset();
						}
					}
				}
			}
		}

		/// <summary>
		/// Stores the viewer in the slot given by its pin name, raises m_maxViewerNum if needed and
		/// listens to the viewer's currency record. A viewer whose currency purpose is 0 or more
		/// (the default is -1 when unset) becomes currentViewer.
		/// </summary>
		public class ViewerPortListener : Portal.Listener
		{
			private ContourControlsCore outer;

			public ViewerPortListener(ContourControlsCore outer)
			{
				this.outer = outer;
			}

			public virtual void  connected(Pin pin)
			{
				int numViewer = java.lang.Integer.parseInt(pin.name());
				Viewer viewer = (Viewer) pin.wire();
				outer.m_viewerList[numViewer] = viewer;
				if (numViewer > outer.m_maxViewerNum)
				{
					outer.m_maxViewerNum = numViewer;
				}
				DataSet currencyModel = (DataSet) viewer.getModel().select("./viewer:currency/viewer:Currency")[0];
				currencyModel.addListener(outer.viewerChangeListener);

				int id = currencyModel.getIntAt(Currency.purpose, 0, -1);
				if (id >= 0)
				{
					outer.currentViewer = viewer;
				}
			}

			/// <summary>
			/// Empties the viewer's slot and removes the currency listener; m_maxViewerNum and
			/// currentViewer are left unchanged.
			/// </summary>
			public virtual void  disconnected(Pin pin)
			{
				Viewer viewer = (Viewer) pin.wire();
				int numViewer = java.lang.Integer.parseInt(pin.name());
				outer.m_viewerList[numViewer] = null;
				DataSet currencyModel = (DataSet) viewer.getModel().select("./viewer:currency/viewer:Currency")[0];
				currencyModel.removeListener(outer.viewerChangeListener);
			}
		}

		public partial class ViewerChangeListener : StateChangeListener
		{
			/// <summary>
			/// Owning controls instance whose state this listener works on.
			/// </summary>
			private ContourControlsCore outer;

			public ViewerChangeListener(ContourControlsCore outer)
			{
				this.outer = outer;
			}
		}

		/// <summary>
		/// Reacts to any change in the selected view by dropping that view and its listener,
		/// unselecting the overlay in the interactor model and resetting the UI. Image navigation
		/// then needs a fresh contour selection to set selectedView again.
		/// </summary>
		public class DataViewChangeListener : DataSource.ChangeListener
		{
			private ContourControlsCore outer;

			public DataViewChangeListener(ContourControlsCore outer)
			{
				this.outer = outer;
			}

			public virtual void  occurred(DataSource sender, DataSource.ChangeEvent @event)
			{
				if (outer.selectedView != null)
				{
					outer.selectedView.removeListener(outer.dataViewChanged);
				}
				outer.selectedView = null;
				if (outer.graphicInteractor != null && outer.graphicInteractor.getModel() != null)
				{
					GraphicUtils.unselectOverlayFromModel(outer.graphicInteractor.getModel());
				}
				outer.reset();
			}
		}

		/// <summary>
		/// Keeps the connected lesion manager; the Done runnables skip lesion registration while it
		/// is null.
		/// </summary>
		public class LesionManagerPortListener : Portal.Listener
		{
			private ContourControlsCore outer;

			public LesionManagerPortListener(ContourControlsCore outer)
			{
				this.outer = outer;
			}

			public virtual void  connected(Pin pin)
			{
				outer.lesionManager = (LesionManager) pin.wire();
			}

			public virtual void  disconnected(Pin pin)
			{
				outer.lesionManager = null;
			}
		}

		/// <summary>
		/// Keeps the connected layer manager, which propagateContour and propagateToSeries require
		/// for target layer names.
		/// </summary>
		public class LayerManagerPortListener : Portal.Listener
		{
			private ContourControlsCore outer;

			public LayerManagerPortListener(ContourControlsCore outer)
			{
				this.outer = outer;
			}

			public virtual void  connected(Pin pin)
			{
				outer.layerManager = (LayerManager) pin.wire();
			}

			public virtual void  disconnected(Pin pin)
			{
				outer.layerManager = null;
			}
		}

		/// <summary>
		/// Posts each generated contour, or null on failure, to the postmaster as a
		/// PropagateImageDone, so the batch counting runs in the postmaster's runnable rather than
		/// in the ContourUtils callback.
		/// </summary>
		public class PropagateImageListener : ContourUtils.Listener
		{
			private ContourControlsCore outer;

			public PropagateImageListener(ContourControlsCore outer)
			{
				this.outer = outer;
			}

			public virtual void  contourGenerated(DataSet graphic)
			{
				outer.postmaster.post(new PropagateImageDone(outer, graphic));
			}
		}

		/// <summary>
		/// Posts each series result to the postmaster as a PropagateSeriesDone, which does the
		/// batch counting for series propagation.
		/// </summary>
		public class PropagateSeriesListener : ContourUtils.Listener
		{
			private ContourControlsCore outer;

			public PropagateSeriesListener(ContourControlsCore outer)
			{
				this.outer = outer;
			}

			public virtual void  contourGenerated(DataSet graphic)
			{
				outer.postmaster.post(new PropagateSeriesDone(outer, graphic));
			}
		}

		/// <summary>
		/// Adds or removes the wired sync scroller in m_syncScrollerList as pins connect and
		/// disconnect.
		/// </summary>
		public class SyncScrollerPortListener : Portal.Listener
		{
			private ContourControlsCore outer;

			public SyncScrollerPortListener(ContourControlsCore outer)
			{
				this.outer = outer;
			}

			public virtual void  connected(Pin pin)
			{
				outer.m_syncScrollerList.add(pin.wire());
			}

			public virtual void  disconnected(Pin pin)
			{
				outer.m_syncScrollerList.remove(pin.wire());
			}
		}
    }
}
