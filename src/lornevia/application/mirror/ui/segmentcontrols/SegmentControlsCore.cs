/*
 * Drives tumour segmentation and measurement for a reference series and any selected compare
 * series, then writes the results into a report dataset held by the connected product. Port
 * listeners built in the constructor capture the viewers, data views, renderer, layer manager,
 * product and model as they are wired, and several connection or input changes funnel into
 * Reconfigure, which resets the work when the reference series changes. A run goes through
 * initSegmentation, then calculator callbacks on SegmentationProgressListener, which post
 * startCompare steps until the index passes the compare list; measurementsComplete then writes the
 * report and cleanup releases the per-run arrays. The shared field m_currentCompareDataViewIndex
 * decides which array slot each callback fills: 0 for the reference and 1..n for the compare
 * series.
 */
namespace lornevia.application.mirror.ui.segmentcontrols
{
	using System;

	using Runnable = java.lang.Runnable;
	using Class = java.lang.Class;
	using Integer = java.lang.Integer;
	using String = System.String;
	using ArrayList = java.util.ArrayList;
	using HashMap = java.util.HashMap;
	using Iterator = java.util.Iterator;
	using List = java.util.List;
	using TreeMap = java.util.TreeMap;
	using File = java.io.File;
	
	using Context = lornevia.data.model.Context;
	using DataEntity = lornevia.data.model.DataEntity;
	using DataNode = lornevia.data.model.DataNode;
	using DataSet = lornevia.data.model.DataSet;
	using DataSentry = lornevia.data.model.DataSentry;
	using DataDomainSentry = lornevia.data.model.DataDomainSentry;
	using Infospace = lornevia.data.model.Infospace;
	using StateChangeEvent = lornevia.data.model.StateChangeEvent;
	using StateChangeListener = lornevia.data.model.StateChangeListener;
	using AttributeStateChange = lornevia.data.model.AttributeStateChange;
	using DataCluster = lornevia.data.DataCluster;
	using DataPoint = lornevia.data.DataPoint;
	using DataSource = lornevia.data.DataSource;
	using DataView = lornevia.data.DataView;
	using DataViewlet = lornevia.data.DataViewlet;
	using Dicom = lornevia.data.dicom.Dicom;
	using Actor = lornevia.core.Actor;
	using ContextBroker = lornevia.core.ContextBroker;
	using Pin = lornevia.core.Pin;
	using Port = lornevia.core.Port;
	using Portal = lornevia.core.Portal;
	using PortalImpl = lornevia.core.PortalImpl;
	using Postmaster = lornevia.toolkit.Postmaster;
	using Vector = lornevia.toolkit.utility.Vector;
	using Activator = lornevia.imaging.activator.Activator;
	using PresentationScope = lornevia.imaging.activator.PresentationScope;
	using FormsViewer = lornevia.imaging.viewer.FormsViewer;
	using ImageCalculator = lornevia.imaging.ImageCalculator;
	using ImagingContext = lornevia.imaging.ImagingContext;
	using ImagingUtility = lornevia.imaging.ImagingUtility;
	using Renderer3D = lornevia.imaging.volume.Renderer3D;
	using StackTransform = lornevia.imaging.volume.StackTransform;
	using VolumeContext = lornevia.imaging.volume.VolumeContext;
	using Contour = lornevia.application.fdm.Contour;
	using Image = lornevia.application.fdm.Image;
	using MeasurementData = lornevia.application.fdm.MeasurementData;
	using fDMCalculator = lornevia.application.fdm.fDMCalculator;
	using BinaryVolumeExt = lornevia.application.mirror.imaging.utilities.BinaryVolumeExt;
	using ContourUtils = lornevia.application.mirror.imaging.utilities.ContourUtils;
	using ImageUtils = lornevia.application.mirror.imaging.utilities.ImageUtils;
	using ImageValidation = lornevia.application.mirror.imaging.utilities.ImageValidation;
	using IResponseProduct = lornevia.application.mirror.imaging.utilities.IResponseProduct;
	using LayerManager = lornevia.application.mirror.imaging.utilities.LayerManager;
	using LesionManager = lornevia.application.mirror.imaging.utilities.LesionManager;
	using SeriesInfo = lornevia.application.mirror.imaging.utilities.SeriesInfo;
	using UiUtils = lornevia.application.mirror.imaging.utilities.UiUtils;
	using VolumeRECISTMeasure = lornevia.application.mirror.imaging.utilities.VolumeRECISTMeasure;
	using MirrorContext = lornevia.application.mirror.data.MirrorContext;
	using MirrorDictionary = lornevia.application.mirror.data.MirrorDictionary;
	using Partition = lornevia.application.mirror.data.Partition;
	using Study = lornevia.application.mirror.data.Study;
	using LayerControls = lornevia.application.mirror.ui.layercontrols.LayerControls;
	using DataModelUtil = lornevia.application.data.utilities.DataModelUtil;
	using TransientDataView = lornevia.application.data.TransientDataView;
	using Product = lornevia.application.core.interfaces.Product;
	using Logger = lornevia.application.core.interfaces.Logger;
	using Identifiers = lornevia.application.core.utilities.Identifiers;
	using Locator = lornevia.application.core.utilities.Locator;
	using Log = lornevia.application.core.utilities.Log;
	using SuvUtils = lornevia.application.imaging.utilities.SuvUtils;
	using ProgressBar = lornevia.application.ui.progressbar.ProgressBar;
	using Preference = lornevia.util.Preference;
	using LocaleResourceManager = lornevia.util.LocaleResourceManager;

	public partial class SegmentControlsCore : SegmentControls, Context
	{
		/// <summary>
		/// Shared by every instance. It is registered with the broker when nothing holds that name,
		/// and it is the aspect key for the overlay image list in the report and for the per-image
		/// overlay markers set in finishedCompare.
		/// </summary>
		private static Context context = new OverlayAspectContext();
		
		/// <summary>
		/// Port table built from PORT_DEFINITIONS. The Portal methods below all delegate to it.
		/// </summary>
		private readonly PortalImpl portal;
		
		private readonly SegmentControlsUI ui;
		
		/// <summary>
		/// Taken from the product when the product port connects and cleared when it disconnects.
		/// getPartitions, isSelected and the comparator lookups read it, so those need a connected
		/// product.
		/// </summary>
		private MirrorContext mirrorContext;
		
		private IResponseProduct product;
		
		private readonly ImagingContext imagingContext;
		
		private Logger m_logger;
		
		private FormsViewer m_viewer;
		
		private FormsViewer m_compareViewer;
		
		private Renderer3D m_renderer3D;
		
		/// <summary>
		/// Binary voxel volume hung on the renderer's clip dataset by createReferenceBinaryVolume.
		/// While it is non-null, Reconfigure resets the segmentation when the reference series
		/// changes.
		/// </summary>
		private BinaryVolumeExt m_binaryVolume;
		
		/// <summary>
		/// Reference view from the first data view port. Frame 0 gives the reference series, image
		/// size and per-frame positions that candidates are checked against.
		/// </summary>
		public DataView m_inputDataView1;
		
		private DataView m_inputDataView2;
		
		private DataView m_compareDataView;
		
		private DataSource m_inputDataSource;
		
		/// <summary>
		/// Compare views accepted by initMultiDataViews, in study-date order. Entry i-1 belongs to
		/// slot i of the per-run arrays.
		/// </summary>
		private ArrayList m_compareDataViewList;
		
		/// <summary>
		/// Rejection lists filled by initMultiDataViews. Each holds getSeriesInfo(DataNode) display
		/// strings for series that failed one check, and clearCompareLists replaces them all
		/// together.
		/// </summary>
		private ArrayList m_nonRegisteredSeriesList;
		
		private ArrayList m_noContoursSeriesList;
		
		private ArrayList m_otherModalitySeriesList;
		
		private ArrayList m_diffImageSizeList;
		
		private ArrayList m_noPixelSpacingList;
		
		private ArrayList m_uncorrectedPETList;
		
		private ArrayList m_insufficientInfoForSUVList;
		
		private ArrayList m_contoursOutsideSeriesList;
		
		private bool m_showFunctionalData;
		
		private bool m_overlaysEnabled;
		
		private bool m_displayOverlays;
		
		private bool m_outputPixelDataToFile;
		
		/// <summary>
		/// Increasing, decreasing and stable values per series for diffusion runs, filled by
		/// finishedCompare. The reference slot 0 is set to zero in finished.
		/// </summary>
		private double[] m_increasingTumorValuesArray;
		
		private double[] m_decreasingTumorValuesArray;
		
		private double[] m_stableTumorValuesArray;
		
		/// <summary>
		/// Measurement arrays indexed like the compare index: slot 0 is the reference and later
		/// slots are the compare series. cleanup nulls them once the report is written or the run
		/// is reset.
		/// </summary>
		private double[] m_volumeArray;
		
		private double[] m_maxDiameterArray;
		
		private double[] m_whoMeasurementArray;
		
		private double[] m_minArray;
		
		private double[] m_maxArray;
		
		private double[] m_meanArray;
		
		private double[] m_stdArray;
		
		/// <summary>
		/// Number of scatter floats each series appended to m_scatterPlotList. Slot 0 is 3 for the
		/// single zero triplet added for the reference.
		/// </summary>
		private int[] m_scatterOffsets;
		
		/// <summary>
		/// Study and series text per slot, written by getSeriesInfo(DataView) at the current index.
		/// Slot 0 also feeds the report's reference fields.
		/// </summary>
		private String[] m_physicianArray;
		
		private String[] m_institutionArray;
		
		private String[] m_studyDateArray;
		
		private String[] m_accessionNumArray;
		
		private String[] m_seriesDescriptionArray;
		
		private String[] m_studyDescriptionArray;
		
		/// <summary>
		/// Raw pixel values per compare series for diffusion runs, stored at index-1. Single
		/// reports use only slot 0 of the reference array.
		/// </summary>
		private float[][] m_pixelValueReferenceArray;
		
		private float[][] m_pixelValueCompareArray;
		
		/// <summary>
		/// Flat list of float triplets across all series: a colour code or encoded offset, a
		/// reference value and a compare value. measurementsComplete converts it to a float array
		/// for the report.
		/// </summary>
		private ArrayList m_scatterPlotList;
		
		/// <summary>
		/// Maps a compare series node to the overlay DataViewlet that finishedCompare built for it.
		/// connectOverlayDataView, getOverlayDataView and updateOverlayComparator read it.
		/// </summary>
		private HashMap m_overlayDataViewMap;
		
		/// <summary>
		/// Histogram range for single reports: start comes from the rounded minimum and stop is one
		/// past the rounded maximum. Bin i counts the values that land on start + i.
		/// </summary>
		private int m_histogramStart;
		
		private int m_histogramStop;
		
		private int[] m_histogramBins;
		
		private bool m_inProgress;
		
		/// <summary>
		/// Slot the current calculator pass fills: 0 while the reference runs, k while compare
		/// series k runs, and compare list size + 1 once startCompare has run past the end.
		/// </summary>
		private int m_currentCompareDataViewIndex;
		
		private DataSet m_progressDataSet;
		
		/// <summary>
		/// Selects the flow. DIFFUSION_REPORT feeds the reference images and then each compare
		/// series through startCompare. SINGLE_REPORT finishes after the reference. Any other value
		/// segments each series in turn through start.
		/// </summary>
		private int m_reportType;
		
		/// <summary>
		/// Series seen at the last reconfiguration. Reconfigure compares against it to tell a new
		/// reference from a repeated change.
		/// </summary>
		private DataNode m_referenceSeries;
		
		private String m_pixelDataDirectory;
		
		public LesionManager lesionManager;
		
		private bool m_compareSeriesFound;
		
		private LayerManager m_layerManager;
		
		private LocaleResourceManager lrm;
		
		/// <summary>
		/// Minimum number of contoured frames, shown in the reference warning text.
		/// initMultiDataViews tests the same count with a literal 2.
		/// </summary>
		private const int MIN_CONTOURS = 2;
		
		/// <summary>
		/// Limit on how many pixel triplets finishedCompare collects before resampling.
		/// </summary>
		private static int MAX_SCATTER_POINTS = 100000;
		
		/// <summary>
		/// Target number of scatter points per series after resampleScatterData thins the triplets.
		/// </summary>
		private const int NUM_SCATTER_POINTS = 200;
		
		/// <summary>
		/// Base added to a kept point's index to encode colours 1, 2 and 3 in the first float of
		/// each resampled triplet; for example, the fifth kept point of colour 2 becomes 2000 + 4 =
		/// 2004.
		/// </summary>
		private static int RED_SCATTER_OFFSET = 1000;
		
		private static int GREEN_SCATTER_OFFSET = 2000;
		
		private static int BLUE_SCATTER_OFFSET = 3000;
		
		/// <summary>
		/// Ports the portal is built with. The constructor attaches one listener to each by its
		/// string name, so those names must match these roles.
		/// </summary>
		private static readonly Port.Definition[] PORT_DEFINITIONS = new Port.Definition[] {
			new Port.Definition(SegmentControls.MODEL, typeof(DataSet), Port.SINGULAR, 0),
			new Port.Definition("#ProductPort", typeof(IResponseProduct), Port.SINGULAR, 0),
			new Port.Definition(SegmentControls.VIEWER1, typeof(lornevia.imaging.viewer.Viewer), Port.SINGULAR, 0),
			new Port.Definition(SegmentControls.VIEWER2, typeof(lornevia.imaging.viewer.Viewer), Port.SINGULAR, 0),
			new Port.Definition(SegmentControls.INPUT, typeof(DataSource), Port.SINGULAR, 0),
			new Port.Definition(SegmentControls.DATAVIEW1, typeof(DataView), Port.SINGULAR, 0),
			new Port.Definition(SegmentControls.DATAVIEW2, typeof(DataView), Port.SINGULAR, 0),
			new Port.Definition(SegmentControls.RENDERER3D, typeof(Renderer3D), Port.SINGULAR, 0),
			new Port.Definition(SegmentControls.LAYERMANAGER, typeof(LayerManager), Port.SINGULAR, 0) };
		
		/// <summary>
		/// Report type codes stored in the report dataset. cleanReport treats these three values as
		/// reports it may clear.
		/// </summary>
		private const int DEFAULT_REPORT = 0;
		
		private const int DIFFUSION_REPORT = 1;
		
		private const int SINGLE_REPORT = 3;
		
		private const int ROI_ACTIVE = 1;
		
		/// <summary>
		/// Dataset tags. RENDER3D_TAG, GEOMETRY3D_TAG, VOLUME_TAG and BASE_PLANE_TAG walk from an
		/// image into its render data in the getRender3D family, and RENDER_TYPE_TAG holds the type
		/// string compared with VOLUME.
		/// </summary>
		private const int RENDER3D_TAG = 537350401;
		
		private const int GEOMETRY3D_TAG = 537350402;
		
		private const int VOLUME_TAG = 537350403;
		
		private const int BASE_PLANE_TAG = 537350408;
		
		private const int RENDER_TYPE_TAG = 537350473;
		
		private const int CLIP_TAG = 537350757;
		
		private const int CLIP_BINARY_TAG = 537350791;
		
		private const int LAYER_ACTIVE_TAG = 537350145;
		
		private const int ROI_STATE_TAG = 1695094788;
		
		private const int ACTIVATOR_RENDER_TYPE_TAG = 1695096849;
		
		private const int GRAPHIC_LAYER_TAG = 7340034;
		
		private const int OVERLAY_RENDER_TAG = 7340122;
		
		private const int RECONSTRUCT_MODE_TAG = 536940607;
		
		private const int COLOR_MODEL_NAME_TAG = 1074221569;
		
		private const int COLOR_MODEL_INPUT_TAG = 1074221570;
		
		private const int ELEMENT_NAME_TAG = 1074221056;
		
		private const int ELEMENT_RESPONSE_TAG = 1074221062;
		
		/// <summary>
		/// Aspect slots: STACK_TRANSFORM_ASPECT is read from the volume image, BINARY_VOXEL_ASPECT
		/// is set on the binary clip, and SERIES_SELECTED_ASPECT is read from a series under the
		/// mirror context.
		/// </summary>
		private const int STACK_TRANSFORM_ASPECT = 21;
		
		private const int BINARY_VOXEL_ASPECT = 2;
		
		private const int SERIES_SELECTED_ASPECT = 7;
		
		private const int PIXEL_SPACING_CHECK = 7;
		
		private const int DATE_FORMAT_MMM_DD_YYYY = 3;
		
		/// <summary>
		/// Segmentation engine for a run. initSegmentation sets its threshold and registers
		/// progressListener, resetSegmentation stops it, and cleanup drops it.
		/// </summary>
		private fDMCalculator m_calculator;
		
		/// <summary>
		/// Unit label chosen by modality in initSegmentation: SUV for PT, HU for CT, ADC for MR
		/// diffusion reports, otherwise empty. An empty label skips the resource lookup in
		/// measurementsComplete.
		/// </summary>
		private String m_units;
		
		private int m_unitDecimals;
		
		/// <summary>
		/// Change threshold handed to the calculator and written to the report. It comes from the
		/// DiffusionThreshold preference (default 55.0), or from SuvChangeThreshold (default 2.0)
		/// for PT.
		/// </summary>
		private double m_scatterThreshold;
		
		/// <summary>
		/// Port listeners, one per port. The constructor creates them and attaches each to its port
		/// by name.
		/// </summary>
		private Portal.Listener modelPortSink;
		
		private Portal.Listener productPortSink;
		
		private Portal.Listener viewerPortSink;
		
		private Portal.Listener viewer2PortSink;
		
		private Portal.Listener dataview1PortSink;
		
		private Portal.Listener dataview2PortSink;
		
		private Portal.Listener inputPortSink;
		
		private Portal.Listener render3DPortSink;
		
		private Portal.Listener layerManagerPortSink;
		
		private readonly StateChangeListener layerManagerModelSink;
		
		/// <summary>
		/// Sentry over the connected model dataset. Its qualifier accepts every candidate.
		/// </summary>
		private readonly DataSentry model;
		
		public DataSource.ChangeListener inputChanged;
		
		private fDMCalculator.ProgressListener progressListener;
		
		/// <summary>
		/// Change listeners added to the reference and compare views when their ports connect and
		/// removed when they disconnect.
		/// </summary>
		private readonly DataSource.ChangeListener referenceDataViewSink;
		
		private readonly DataSource.ChangeListener compareDataViewSink;
		
		/// <summary>
		/// Keeps the viewer and returns true only when it is a FormsViewer. Any other object
		/// returns false and leaves m_viewer unchanged.
		/// </summary>
		public virtual bool ViewerConnected(Object viewer)
		{
			bool connected;
			if (viewer is FormsViewer)
			{
				this.m_viewer = (FormsViewer) viewer;
				connected = true;
			}
			else
			{
				connected = false;
			}
			return connected;
		}

		/// <summary>
		/// Records the compare viewer only when it is a FormsViewer. connectOverlayDataView,
		/// disconnectOverlayDataView and scrollToContour drive this viewer.
		/// </summary>
		private void  Viewer2Connected(Object viewer)
		{
			if (viewer is FormsViewer)
			{
				this.m_compareViewer = (FormsViewer) viewer;
			}
		}
		
		/// <summary>
		/// Clears the compare viewer only when the object disconnecting is the one held, so a
		/// disconnect of some other viewer leaves it in place.
		/// </summary>
		private void  Viewer2Disconnected(Object viewer)
		{
			if (viewer == this.m_compareViewer)
			{
				this.m_compareViewer = null;
			}
		}
		
		/// <summary>
		/// Same rule as ViewerConnected: only a Renderer3D is kept, and getVolumeImage then reads
		/// its render port.
		/// </summary>
		public virtual bool Renderer3DConnected(Object render3D)
		{
			bool connected;
			if (render3D is Renderer3D)
			{
				this.m_renderer3D = (Renderer3D) render3D;
				connected = true;
			}
			else
			{
				connected = false;
			}
			return connected;
		}
		
		/// <summary>
		/// All listeners are created before the portal is built, because each is attached to its
		/// port right after the port table exists.
		/// </summary>
		public SegmentControlsCore(SegmentControlsUI ui)
		{
			m_viewer = null;
			m_compareViewer = null;
			m_renderer3D = null;
			m_showFunctionalData = true;
			m_overlaysEnabled = false;
			m_displayOverlays = false;
			m_inProgress = false;
			m_currentCompareDataViewIndex = 0;
			m_progressDataSet = null;
			
			modelPortSink = new ModelPortListener(this);
			productPortSink = new ProductPortListener(this);
			viewerPortSink = new ViewerPortListener(this);
			viewer2PortSink = new Viewer2PortListener(this);
			dataview1PortSink = new DataView1PortListener(this);
			dataview2PortSink = new DataView2PortListener(this);
			inputPortSink = new InputPortListener(this);
			render3DPortSink = new Renderer3DPortListener(this);
			layerManagerPortSink = new LayerManagerPortListener(this);
			layerManagerModelSink = new LayerManagerModelListener(this);
			model = new DataDomainSentry(new AcceptAllQualifier(this));
			inputChanged = new InputChangeListener(this);
			progressListener = new SegmentationProgressListener(this);
			referenceDataViewSink = new ReferenceDataViewListener(this);
			compareDataViewSink = new CompareDataViewListener(this);
			
			this.ui = ui;
			portal = new PortalImpl((lornevia.core.Portal) ui, PORT_DEFINITIONS);
			mirrorContext = null;
			
			imagingContext = (ImagingContext) ContextBroker.bindToObject("#ImagingContext");
			// Binds the shared overlay context only when the name is free, so an instance created
			// later does not replace an existing binding.
			if (!ContextBroker.isBound("@Application.SegmentControlsCore"))
			{
				ContextBroker.supersede("@Application.SegmentControlsCore", context);
			}
			
			portal.port("#ModelPort").addListener(modelPortSink);
			portal.port("#ProductPort").addListener(productPortSink);
			portal.port("#ViewerPort").addListener(viewerPortSink);
			portal.port("#ViewerPort2").addListener(viewer2PortSink);
			portal.port("#InputPort").addListener(inputPortSink);
			portal.port("#DataViewPort1").addListener(dataview1PortSink);
			portal.port("#DataViewPort2").addListener(dataview2PortSink);
			portal.port("#Renderer3DPort").addListener(render3DPortSink);
			portal.port("#LayerManagerPort").addListener(layerManagerPortSink);
			
			m_logger = Log.getLogger(this);
			m_scatterPlotList = new ArrayList();
			// OutputPixelData defaults to true, so pixel values are written after each run unless
			// the preference turns this off. The directory default is resolved through Locator and
			// created here so later writes find it.
			m_outputPixelDataToFile = Preference.getBoolean(Class.FromType(this.GetType()), "OutputPixelData", true);
			m_pixelDataDirectory = Locator.getAbsolutePath(Preference.getString(Class.FromType(this.GetType()), "PixelDataDirectory", "${ProductDataPath}/PixelDataRoot"));
			File dir = new File(m_pixelDataDirectory);
			if (!dir.exists())
			{
				dir.mkdirs();
			}
			lrm = (LocaleResourceManager) ContextBroker.bindToObject("#LocaleResourceManager");
		}
		
		private void  Reconfigure()
		{
			// Repeated changes for the same non-null series only refresh the overlay comparators.
			// A new or null series is recorded, takes the functional-data flag from getFDMEnabled,
			// resets any existing binary volume and reconfigures the UI.
			DataNode series = ImageUtils.getSeries(m_inputDataView1);
			if (series != null && m_referenceSeries == series)
			{
				this.updateOverlayComparator();
			}
			else
			{
				m_referenceSeries = series;
				if (!getFDMEnabled())
				{
					m_showFunctionalData = false;
				}
				else
				{
					m_showFunctionalData = true;
				}
				if (m_binaryVolume != null)
				{
					resetSegmentation();
				}
				if (ui != null)
				{
					ui.Reconfigure();
				}
			}
		}

		public virtual void  SetAction(String userID, String password, String action)
		{
		}
		
		public virtual Iterator ports()
		{
			return portal.ports();
		}
		
		public virtual Port port(String name)
		{
			return portal.port(name);
		}
		
		public virtual void  addPort(Port.Definition defn)
		{
			portal.addPort(defn);
		}
		
		public virtual bool containsPort(String role)
		{
			return portal.containsPort(role);
		}
		
		public virtual void  clear()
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
		/// Returns the dataset wired to the first pin of the model port, or null when nothing is
		/// connected.
		/// </summary>
		public virtual DataSet getModel()
		{
			Port modelPort = port("#ModelPort");
			return (modelPort.count() <= 0)?null:(DataSet) modelPort.pin(0).wire();
		}
		
		/// <summary>
		/// Disconnects the current model before connecting the new one. Passing the same instance
		/// does nothing, and passing null only disconnects.
		/// </summary>
		public virtual void  setModel(DataSet model)
		{
			DataSet existing = getModel();
			if (existing == model)
			{
			}
			else
			{
				if (existing != null)
				{
					Port modelPort = port("#ModelPort");
					modelPort.disconnect(existing);
				}
				if (model != null)
				{
					Port modelPort = port("#ModelPort");
					modelPort.connect(model);
				}
			}
		}
		
		public virtual bool getShowFunctionalData()
		{
			return m_showFunctionalData;
		}
		
		public virtual void  setShowFunctionalData(bool showFunctionalData)
		{
			m_showFunctionalData = showFunctionalData;
		}
		
		public virtual bool getOverlaysEnabled()
		{
			return m_overlaysEnabled;
		}
		
		public virtual bool getOverlaysDisplayed()
		{
			return m_displayOverlays;
		}
		
		/// <summary>
		/// Returns true unconditionally, so Reconfigure sets m_showFunctionalData to true on every
		/// new series.
		/// </summary>
		public virtual bool getFDMEnabled()
		{
			return true;
		}
		
		private DataSet getVolumeImage()
		{
			// A panel given no renderer has no render port either.
			Port renderPort = (m_renderer3D == null) ? null : m_renderer3D.port("#RenderPort");
			if (renderPort == null)
			{
				return null;
			}
			// Scans the render port's images in order and returns the first whose render type
			// equals VOLUME, ignoring case. It returns null when none match.
			TransientDataView dataView = (TransientDataView) renderPort.pin("0").wire();
			for (int i = 0; i < dataView.length(0); i++)
			{
				DataSet image = dataView.image(new DataPoint(i));
				DataSet render3D = getRender3D(image);
				String type = render3D.getStringAt(RENDER_TYPE_TAG, 0);
				if (type.Equals("VOLUME", StringComparison.OrdinalIgnoreCase))
				{
					return image;
				}
			}
			return null;
		}
		
		private void  createReferenceBinaryVolume()
		{
			
			// Nothing is created when no volume image exists or its basic render has no clipping
			// dataset.
			DataSet image = this.getVolumeImage();
			if (image == null)
			{
				return ;
			}
			VolumeContext vctx = (VolumeContext) ContextBroker.bindToObject("#VolumeContext");
			StackTransform stackTransform = (StackTransform) image.aspects(vctx).get(STACK_TRANSFORM_ASPECT);
			DataSet render3D = getRender3D(image);
			DataSet basicRender = render3D.getDataSetAt(VOLUME_TAG, 0);
			DataSet clipping = basicRender.getDataSetAt(CLIP_TAG, 0);
			if (clipping == null)
			{
				return ;
			}
			// Reuses the existing binary clip dataset, or creates one and stores it on the
			// clipping dataset so later lookups find the same object.
			DataSet binaryClip = clipping.getDataSetAt(CLIP_BINARY_TAG, 0, null);
			if (binaryClip == null)
			{
				binaryClip = ContextBroker.infospace().createDataSet("volume:CustomBinaryClip");
				clipping.setAt(CLIP_BINARY_TAG, 0, binaryClip);
			}
			m_logger.debug("Creating volume for the Reference input series");
			String user = this.getUserName();
			// Built from the reference view, the active layer's user and the image's stack
			// transform, then attached to the binary clip as its voxel aspect.
			m_binaryVolume = new BinaryVolumeExt(m_inputDataView1, user, stackTransform);
			binaryClip.aspects(vctx).set(BINARY_VOXEL_ASPECT, m_binaryVolume);
		}
		
		private void  initSegmentation()
		{
			
			m_currentCompareDataViewIndex = 0;
			
			// The index is 0 here, so this fills the reference slot of the text arrays.
			this.getSeriesInfo(m_inputDataView1);
			m_units = "";
			m_unitDecimals = 0;
			// The defaults hold unless the reference modality changes them. PT switches to SUV
			// with its own decimals and threshold, while CT and diffusion MR change only the unit
			// label.
			m_scatterThreshold = Preference.getDouble(Class.FromType(this.GetType()), "DiffusionThreshold", 55.0);
			String modality = m_referenceSeries.getStringAt(Dicom.Modality, 0, "");
			if (modality.Equals("PT", StringComparison.OrdinalIgnoreCase))
			{
				m_units = "SUV";
				m_unitDecimals = Preference.getInt(Class.FromType(this.GetType()), "SuvDecimals", 2);
				m_scatterThreshold = Preference.getDouble(Class.FromType(this.GetType()), "SuvChangeThreshold", 2.0);
			}
			else if (modality.Equals("CT", StringComparison.OrdinalIgnoreCase))
			{
				m_units = "HU";
			}
			else if (modality.Equals("MR", StringComparison.OrdinalIgnoreCase) && m_reportType == DIFFUSION_REPORT)
			{
				m_units = "ADC";
			}
			m_calculator.setThreshold(m_scatterThreshold);
			
			Image[] images = this.getImages(m_inputDataView1);
			// The listener is registered before the calculator starts, so finished and error
			// callbacks reach this instance.
			m_calculator.addListener(progressListener);
			
			m_currentCompareDataViewIndex = 0;
			this.updateSegmentationProgress();
			
			// Diffusion loads the reference images and moves straight to the first compare series.
			// Other report types segment the reference first and continue from the finished
			// callback.
			if (m_reportType == DIFFUSION_REPORT)
			{
				m_calculator.setReferenceImages(images);
				this.startCompare();
			}
			else
			{
				m_calculator.start(images);
			}
		}
		
		private void  startCompare()
		{
			
			// Advances to the next compare slot, or ends the run when the list is exhausted. With
			// 2 compare views, index 1 runs view 0, index 2 runs view 1, and index 3 (= 2 + 1)
			// calls measurementsComplete.
			m_currentCompareDataViewIndex = m_currentCompareDataViewIndex + 1;
			
			if (m_currentCompareDataViewIndex == m_compareDataViewList.size() + 1)
			{
				this.measurementsComplete();
			}
			else
			{
				DataView dataView = (DataView) m_compareDataViewList.get(m_currentCompareDataViewIndex - 1);
				this.getSeriesInfo(dataView);
				Image[] images = this.getImages(dataView);
				if (m_reportType == DIFFUSION_REPORT)
				{
					m_calculator.startCompare(images);
				}
				else
				{
					m_calculator.start(images);
				}
			}
		}
		
		/// <summary>
		/// Reads frame 0's series and its parent study, then writes six text fields into the slot
		/// for the current index. Missing attributes become empty strings.
		/// </summary>
		private void  getSeriesInfo(DataView dataView)
		{
			DataNode image = dataView.image(new DataPoint(0));
			DataNode series = DataModelUtil.getSeriesFromImage(image);
			DataNode study = series.getParent();
			m_physicianArray[m_currentCompareDataViewIndex] = study.getStringAt(Dicom.ReferringPhysician, 0, "");
			m_institutionArray[m_currentCompareDataViewIndex] = series.getStringAt(Dicom.InstitutionName, 0, "");
			m_studyDateArray[m_currentCompareDataViewIndex] = study.getStringAt(Dicom.StudyDate, 0, "");
			m_accessionNumArray[m_currentCompareDataViewIndex] = study.getStringAt(Dicom.AccessionNumber, 0, "");
			m_seriesDescriptionArray[m_currentCompareDataViewIndex] = series.getStringAt(Dicom.SeriesDescription, 0, "");
			m_studyDescriptionArray[m_currentCompareDataViewIndex] = study.getStringAt(Dicom.StudyDescription, 0, "");
		}
		
		/// <summary>
		/// Called from measurementsComplete and resetSegmentation. It recreates the compare and
		/// rejection lists, drops the calculator and per-run arrays, clears the in-progress flag
		/// and resets the UI.
		/// </summary>
		private void  cleanup()
		{
			
			this.clearCompareLists();
			m_calculator = null;
			m_physicianArray = null;
			m_institutionArray = null;
			m_studyDateArray = null;
			m_accessionNumArray = null;
			m_seriesDescriptionArray = null;
			m_studyDescriptionArray = null;
			m_volumeArray = null;
			m_minArray = null;
			m_maxArray = null;
			m_meanArray = null;
			m_stdArray = null;
			m_maxDiameterArray = null;
			m_whoMeasurementArray = null;
			// Diffusion runs also release the scatter and pixel buffers. Single runs drop only the
			// reference pixel array they used.
			if (this.diffusionReport())
			{
				m_decreasingTumorValuesArray = null;
				m_increasingTumorValuesArray = null;
				m_stableTumorValuesArray = null;
				m_scatterOffsets = null;
				m_scatterPlotList = null;
				m_pixelValueReferenceArray = null;
				m_pixelValueCompareArray = null;
			}
			else if (this.singleReport())
			{
				m_pixelValueReferenceArray = null;
			}
			m_inProgress = false;
			if (ui != null)
			{
				ui.Reset();
			}
		}
		
		/// <summary>
		/// Builds one calculator Image per frame. Each carries geometry from the frame's
		/// attributes, a PixelDataProvider for its values, and the contours drawn by the active
		/// layer's user.
		/// </summary>
		private Image[] getImages(DataView dataView)
		{
			
			String userName = this.getUserName();
			
			Image[] images = new Image[dataView.length(0)];
			for (int i = 0; i < dataView.length(0); i++)
			{
				DataNode image = dataView.image(new DataPoint(i));
				DataNode presentation = dataView.presentation(image);
				PixelDataProvider pdProvider = new PixelDataProvider(this, image, presentation);
				Contour[] contours = null;
				// Keeps only annotations whose graphic layer maps to the active user, compared
				// ignoring case.
				DataEntity[] annotations = presentation.select(".//dicom:GraphicAnnotation");
				ArrayList gaList = new ArrayList();
				for (int j = 0; j < annotations.Length; j++)
				{
					DataSet annotation = (DataSet) annotations[j];
					String userInfo = annotation.getStringAt(GRAPHIC_LAYER_TAG, 0, "");
					if (m_layerManager.getUserInfo(userInfo).Equals(userName, StringComparison.OrdinalIgnoreCase))
					{
						gaList.add(annotation);
					}
				}
				ArrayList contourList = new ArrayList();
				for (int j = 0; j < gaList.size(); j++)
				{
					DataSet layer = (DataSet) gaList.get(j);
					if ((layer.contains(Dicom.GraphicObjectSequence)) && (layer.sizeOf(Dicom.GraphicObjectSequence) > 0))
					{
						DataSet[] seqGO = (DataSet[]) layer.get(Dicom.GraphicObjectSequence).toArray();
						for (int k = 0; k < seqGO.Length; k++)
						{
							// Every contour object in a kept layer is used. A missing ROI state
							// defaults to 1, which counts as active.
							if (ContourUtils.isContour(layer, seqGO[k]))
							{
								bool active = layer.getIntAt(ROI_STATE_TAG, 0, 1) == ROI_ACTIVE;
								float[] data = ((float[]) seqGO[k].get(Dicom.GraphicData).toArray());
								Contour c = new Contour(active, data);
								contourList.add(c);
							}
						}
					}
				}
				// Frames without contours get a null contour array, not an empty one.
				if (contourList.size() > 0)
				{
					ArrayList cc = contourList;
					contours = (Contour[]) cc.toArray(new Contour[0]);
				}
				String sopInstanceUid = image.getStringAt(Dicom.SOPInstanceUID, 0, "");
				int rows = image.getIntAt(Dicom.Rows, 0);
				int columns = image.getIntAt(Dicom.Columns, 0);
				// A missing InstanceNumber becomes -1, and missing pixel spacing falls back to 1.0
				// by 1.0.
				int instanceNumber = image.getIntAt(Dicom.InstanceNumber, 0, - 1);
				double sliceThickness = ImageUtils.getSliceThickness(image);
				double[] pixelSpacing = ImagingUtility.getPixelSpacing(image, new double[]{1.0, 1.0});
				double[] imagePosition = ((double[]) image.get(Dicom.ImagePositionPatient).toArray());
				double[] imageOrientation = ((double[]) image.get(Dicom.ImageOrientationPatient).toArray());
				images[i] = new Image(sopInstanceUid, rows, columns, instanceNumber, sliceThickness, pixelSpacing, imagePosition, imageOrientation, pdProvider, contours);
			}
			return images;
		}
		
		//Initialises the multiple data views.
		public virtual void  initMultiDataViews()
		{
			// Walks every partition of every study and sends each selected series other than the
			// reference either to the compare list or to one rejection list. The checks run in
			// order: modality, PET readiness, pixel spacing, image size, contour placement,
			// contour count and frame registration.
			m_compareSeriesFound = false;
			
			TreeMap tmpCompareDataViewMap = new TreeMap();
			
			m_currentCompareDataViewIndex = 0;
			
			int tWidth, tHeight;
			DataNode image0 = m_inputDataView1.image(new DataPoint(0));
			if (image0 == null)
			{
				return ;
			}
			DataNode series1 = DataModelUtil.getSeriesFromImage(image0);
			String parentSeriesUid = series1.getStringAt(Dicom.SeriesInstanceUID, 0);
			String refModality = series1.getStringAt(Dicom.Modality, 0, "");
			
			// Reference width, height and per-frame patient positions are what every candidate is
			// measured against.
			tWidth = m_inputDataView1.image(new DataPoint(0)).getIntAt(Dicom.Columns, 0);
			tHeight = m_inputDataView1.image(new DataPoint(0)).getIntAt(Dicom.Rows, 0);
			object[] refFrames = new Object[m_inputDataView1.length(0)];
			for (int j = 0; j < refFrames.Length; j++)
			{
				DataNode image = m_inputDataView1.image(new DataPoint(j));
				refFrames[j] = (new ImageCalculator(image)).patientposition();
			}
			ArrayList partitions = this.getPartitions();
			String user = this.getUserName();
			for (int j = 0; j < partitions.size(); j++)
			{
				Partition partition = (Partition) partitions.get(j);
				series1 = partition.node();
				String seriesUid = series1.getStringAt(Dicom.SeriesInstanceUID, 0, "");
				// Unselected series and the reference itself are skipped without being listed
				// anywhere.
				if ((!seriesUid.Equals(parentSeriesUid)) && this.isSelected(series1))
				{
					m_compareSeriesFound = true;
					String modality = series1.getStringAt(Dicom.Modality, 0, "");
					if (!modality.Equals(refModality, StringComparison.OrdinalIgnoreCase))
					{
						String seriesInfo = this.getSeriesInfo(series1);
						m_otherModalitySeriesList.add(seriesInfo);
					}
					else
					{
						int countContours = 0;
						DataView review = partition.review();
						image0 = review.image(new DataPoint(0));
						// For PT, a non-positive pixel scale or a false result from
						// pixelValuesInBQML rejects the series before any other check runs.
						if (modality.Equals("PT", StringComparison.OrdinalIgnoreCase))
						{
							double valueScale = SuvUtils.getCurrentPixelScaleValue(image0);
							if (valueScale <= 0.0)
							{
								String seriesInfo = this.getSeriesInfo(series1);
								m_insufficientInfoForSUVList.add(seriesInfo);
								continue;
							}
							if (!SuvUtils.pixelValuesInBQML(image0))
							{
								String seriesInfo = this.getSeriesInfo(series1);
								m_uncorrectedPETList.add(seriesInfo);
								continue;
							}
						}
						if (!this.hasPixelSpacing(series1))
						{
							String seriesInfo = this.getSeriesInfo(series1);
							m_noPixelSpacingList.add(seriesInfo);
							continue;
						}
						int width = image0.getIntAt(Dicom.Columns, 0);
						int height = image0.getIntAt(Dicom.Rows, 0);
						if (width != tWidth || height != tHeight)
						{
							String seriesInfo = this.getSeriesInfo(series1);
							m_diffImageSizeList.add(seriesInfo);
						}
						else
						{
							// A single frame with a contour outside its image rejects the whole
							// series and stops the scan. Otherwise, frames with in-image contours
							// are counted.
							int tDataLen = review.length(0);
							object[] frames = new Object[tDataLen];
							bool contourOutside = false;
							for (int i = 0; i < review.length(0); i++)
							{
								image0 = review.image(new DataPoint(i));
								frames[i] = (new ImageCalculator(image0)).patientposition();
								DataNode presentation = review.presentation(image0);
								ArrayList contours = this.getContours(presentation, user);
								if (contours.size() > 0)
								{
									if (this.contoursInsideImage(contours, image0))
									{
										countContours++;
									}
									else
									{
										contourOutside = true;
										String seriesInfo = this.getSeriesInfo(series1);
										m_contoursOutsideSeriesList.add(seriesInfo);
										break;
									}
								}
							}
							if (!contourOutside)
							{
								// At least two contoured frames are needed. After that, the frame
								// positions must match the reference for the series to be
								// accepted.
								if (countContours >= 2)
								{
									if (!this.compareFrames(refFrames, frames))
									{
										String seriesInfo = this.getSeriesInfo(series1);
										m_nonRegisteredSeriesList.add(seriesInfo);
									}
									else
									{
										DataNode study = series1.getParent();
										String dateSort = study.getStringAt(Dicom.StudyDate, 0, "");
										// The key sorts by study date and then by partition index,
										// so two series from one study stay distinct; for example,
										// dates 20200105 and 20190310 place the 2019 view first.
										tmpCompareDataViewMap.put(dateSort + "_" + j, review);
									}
								}
								else
								{
									String seriesInfo = this.getSeriesInfo(series1);
									m_noContoursSeriesList.add(seriesInfo);
								}
							}
						}
					}
				}
			}
			// Inserting at index 0 puts the date-ordered views ahead of anything already in the
			// list.
			m_compareDataViewList.addAll(0, tmpCompareDataViewMap.values());
			m_logger.debug("# of series = " + m_compareDataViewList.size());
		}
		
		//Reset the segmentation software for a new segmentation to proceed
		public virtual void  resetSegmentation()
		{
			// Stops any running calculation, hides overlays if they are shown, and disables them
			// before touching the renderer.
			if (m_calculator != null)
			{
				m_calculator.stopCalculation();
			}
			if (m_displayOverlays)
			{
				toggleOverlays(false);
			}
			
			m_overlaysEnabled = false;
			
			// Without a volume image or clipping dataset the method returns here, so the lists,
			// overlay map and per-run arrays keep their current contents.
			DataSet image = this.getVolumeImage();
			if (image == null)
			{
				return ;
			}
			DataSet render3D = getRender3D(image);
			DataSet basicRender = render3D.getDataSetAt(VOLUME_TAG, 0);
			DataSet clipping = basicRender.getDataSetAt(CLIP_TAG, 0);
			if (clipping == null)
			{
				return ;
			}
			// The binary clip is detached even when no binary volume exists.
			clipping.setAt(CLIP_BINARY_TAG, 0, null);
			// Only when a volume existed are the lists recreated, the index zeroed and the
			// progress bar set back to its first step with the segmentation message.
			if (m_binaryVolume != null)
			{
				m_binaryVolume.clear();
				m_binaryVolume = null;
				this.clearCompareLists();
				m_currentCompareDataViewIndex = 0;
				setProgressMessage("SegmentationMsg");
				this.updateSegmentationProgress();
			}
			m_overlayDataViewMap = null;
			this.cleanup();
		}
		
		/// <summary>
		/// getBasePlane goes through getGeometry, which goes through getRender3D. getVolume reads
		/// VOLUME_TAG from the image itself, whereas createReferenceBinaryVolume reads it from the
		/// render dataset.
		/// </summary>
		public virtual DataSet getRender3D(DataSet image)
		{
			return image.getDataSetAt(RENDER3D_TAG, 0);
		}
		
		public virtual DataSet getVolume(DataSet image)
		{
			return image.getDataSetAt(VOLUME_TAG, 0);
		}
		
		public virtual DataSet getGeometry(DataSet image)
		{
			return getRender3D(image).getDataSetAt(GEOMETRY3D_TAG, 0);
		}
		
		public virtual DataSet getBasePlane(DataSet image)
		{
			return getGeometry(image).getDataSetAt(BASE_PLANE_TAG, 0);
		}
		
		//Called when the segmentation software has finished measurements on the series.
		private void  measurementsComplete()
		{
			
			// A report is written only when a product is connected. Without one, pixel data may
			// still be written and cleanup still runs; a product with no ReportData dataset
			// returns before either.
			if (product != null)
			{
				DataSet model = this.getReportDataSet();
				if (model == null)
				{
					return ;
				}
				// The report is cleared and rebuilt between beginUpdate and endUpdate, so no field
				// from an earlier run survives.
				model.beginUpdate();
				model.clear();
				model.setAt(ELEMENT_NAME_TAG, 0, "ReportData");
				String layerID = this.getLayerId();
				model.setAt(MirrorDictionary.Attributes.activeLayer, 0, layerID);
				if (m_layerManager != null)
				{
					model.setAt(MirrorDictionary.Attributes.activeLayerName, 0, m_layerManager.getActiveLayerName());
					model.setAt(MirrorDictionary.Attributes.activeUserName, 0, m_layerManager.getActiveUserName());
				}
				DataNode series = m_referenceSeries.getParent();
				DataNode study = series.getParent();
				model.setAt(Dicom.PatientName, 0, study.getStringAt(Dicom.PatientName, 0, ""));
				model.setAt(Dicom.PatientID, 0, study.getStringAt(Dicom.PatientID, 0, ""));
				model.setAt(Dicom.PatientBirthDate, 0, study.getStringAt(Dicom.PatientBirthDate, 0, ""));
				model.setAt(Dicom.PatientSex, 0, study.getStringAt(Dicom.PatientSex, 0, ""));
				model.setAt(MirrorDictionary.Attributes.units, 0, m_units);
				String displayUnits = m_units;
				if (!m_units.Equals(""))
				{
					displayUnits = lrm.getStringResource(System.Reflection.Assembly.GetExecutingAssembly(), "lornevia.application.mirror.ui.segmentcontrols.resources.UIsegmentcontrolsRes", m_units);
				}
				model.setAt(MirrorDictionary.Attributes.displayUnits, 0, displayUnits);
				model.setAt(MirrorDictionary.Attributes.pixelChangeThreshold, 0, m_scatterThreshold);
				model.setAt(MirrorDictionary.Attributes.unitDecimals, 0, m_unitDecimals);
				model.set(SegmentControls.Model.tumorVolume, m_volumeArray);
				model.set(SegmentControls.Model.maxDiameter, m_maxDiameterArray);
				model.set(SegmentControls.Model.whoMeasurement, m_whoMeasurementArray);
				model.set(SegmentControls.Model.min, m_minArray);
				model.set(SegmentControls.Model.max, m_maxArray);
				model.set(SegmentControls.Model.mean, m_meanArray);
				model.set(SegmentControls.Model.standardDeviation, m_stdArray);
				// Slot 0 of each text array fills the reference fields, and the full arrays, slot
				// 0 included, fill the compare fields.
				model.setAt(SegmentControls.Model.referencePhysician, 0, m_physicianArray[0]);
				model.setAt(SegmentControls.Model.referenceInstitution, 0, m_institutionArray[0]);
				model.setAt(SegmentControls.Model.referenceStudyDate, 0, m_studyDateArray[0]);
				model.setAt(SegmentControls.Model.referenceAccessionNum, 0, m_accessionNumArray[0]);
				model.setAt(SegmentControls.Model.referenceSeriesDescription, 0, m_seriesDescriptionArray[0]);
				model.setAt(SegmentControls.Model.referenceStudyDescription, 0, m_studyDescriptionArray[0]);
				model.set(SegmentControls.Model.comparePhysician, m_physicianArray);
				model.set(SegmentControls.Model.compareInstitution, m_institutionArray);
				model.set(SegmentControls.Model.compareStudyDate, m_studyDateArray);
				model.set(SegmentControls.Model.compareAccessionNum, m_accessionNumArray);
				model.set(SegmentControls.Model.compareSeriesDescription, m_seriesDescriptionArray);
				model.set(SegmentControls.Model.compareStudyDescription, m_studyDescriptionArray);
				model.setAt(MirrorDictionary.Attributes.reportType, 0, m_reportType);
				if (this.diffusionReport())
				{
					model.set(SegmentControls.Model.increasingTumorValues, m_increasingTumorValuesArray);
					model.set(SegmentControls.Model.decreasingTumorValues, m_decreasingTumorValuesArray);
					model.set(SegmentControls.Model.stableTumorValues, m_stableTumorValuesArray);
					// The scatter list holds boxed floats and is unboxed one by one into a float
					// array for the report.
					float[] scatterData0 = new float[m_scatterPlotList.size()];
					for (int i = 0; i < m_scatterPlotList.size(); i++)
					{
						scatterData0[i] = (float) m_scatterPlotList.get(i);
					}
					model.set(SegmentControls.Model.scatterPlotValues, scatterData0);
					model.set(SegmentControls.Model.scatterPlotOffsets, m_scatterOffsets);
					
					// Overlays are enabled and shown before the generated image list is stored on
					// the report under the shared context.
					m_overlaysEnabled = true;
					
					toggleOverlays(true);
					List olList = generateImages();
					model.setAspect(context, 0, olList);
				}
				// Only single reports carry a histogram; the range and bins come from the finished
				// callback.
				if (m_reportType == SINGLE_REPORT)
				{
					model.setAt(SegmentControls.Model.histogramStart, 0, m_histogramStart);
					model.setAt(SegmentControls.Model.histogramStop, 0, m_histogramStop);
					model.set(SegmentControls.Model.histogramBins, m_histogramBins);
				}
				model.endUpdate();
			}
			if (m_outputPixelDataToFile)
			{
				this.writePixelDataToFile();
			}
			this.cleanup();
		}
		
		/// <summary>
		/// Looks the key up in the segment-controls resources. It does nothing while no progress
		/// dataset exists.
		/// </summary>
		public virtual void  setProgressMessage(String resourceKey)
		{
			if (m_progressDataSet != null)
			{
				String message = lrm.getStringResource(System.Reflection.Assembly.GetExecutingAssembly(), "lornevia.application.mirror.ui.segmentcontrols.resources.UIsegmentcontrolsRes", resourceKey);
				m_progressDataSet.setAt(ProgressBar.Model.Progress.message, 0, message);
			}
		}
		
		private void  updateSegmentationProgress()
		{
			if (m_progressDataSet != null)
			{
				// Counts the reference as one step; for example, with 2 compare views at index 0
				// this reports step 1 of 3.
				int total = m_compareDataViewList.size() + 1;
				int count = m_currentCompareDataViewIndex + 1;
				this.updateProgress(total, count);
			}
		}
		
		private void  updateProgress(int total, int count)
		{
			if (m_progressDataSet != null)
			{
				// On the last step both values go to 0, which clears the bar; for example, 3 of 3
				// writes 0 and 0 rather than 3 and 3.
				if (count == total)
				{
					m_progressDataSet.beginUpdate();
					try
					{
						m_progressDataSet.setAt(ProgressBar.Model.Progress.total, 0, 0);
						m_progressDataSet.setAt(ProgressBar.Model.Progress.count, 0, 0);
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
						m_progressDataSet.setAt(ProgressBar.Model.Progress.total, 0, total);
						m_progressDataSet.setAt(ProgressBar.Model.Progress.count, 0, count);
					}
					finally
					{
						m_progressDataSet.endUpdate();
					}
				}
			}
		}
		
		private void  connectOverlayDataView()
		{
			// Empty compare views are ignored.
			if (m_inputDataView2.length(0) > 0)
			{
				DataNode image = m_inputDataView2.image(new DataPoint(0));
				DataNode series = DataModelUtil.getSeriesFromImage(image);
				// When no overlay was built for the compare series, any existing overlay is
				// removed instead.
				DataViewlet dataViewlet = (DataViewlet) m_overlayDataViewMap.get(series);
				if (dataViewlet == null)
				{
					this.disconnectOverlayDataView();
					return ;
				}
				// Removes an existing Overlay pin before the new viewlet is connected.
				if (m_compareViewer.port("#DataPort").pin("Overlay") != null)
				{
					m_compareViewer.port("#DataPort").disconnect("Overlay");
				}
				// Only frames present in both the overlay and the compare view are handled.
				int minLen = System.Math.Min(dataViewlet.length(0), m_inputDataView2.length(0));
				DataSet overlayRender = null;
				PresentationScope activator = this.getOverlayPresentationScope();
				if (activator != null)
				{
					overlayRender = activator.getModel().getDataSetAt(OVERLAY_RENDER_TAG, 0, null);
				}
				// Without an overlay render on the presentation scope, each overlay frame gets its
				// own copy of the matching compare frame's overlay render, set to REPLICATE. With
				// one, a single copy from compare frame 0 is set on the scope's model.
				if (overlayRender == null)
				{
					for (int i = 0; i < minLen; i++)
					{
						DataPoint dataPoint = new DataPoint(i);
						DataNode inputPresentation = m_inputDataView2.presentation(dataPoint);
						overlayRender = inputPresentation.getDataSetAt(OVERLAY_RENDER_TAG, 0);
						DataNode overlayPresentation = dataViewlet.presentation(dataPoint);
						DataSet copy = (DataSet) overlayRender.copy();
						copy.setAt(RECONSTRUCT_MODE_TAG, 0, "REPLICATE");
						overlayPresentation.setAt(OVERLAY_RENDER_TAG, 0, copy);
					}
				}
				else if (minLen > 0)
				{
					DataNode inputPresentation = m_inputDataView2.presentation(new DataPoint(0));
					overlayRender = inputPresentation.getDataSetAt(OVERLAY_RENDER_TAG, 0);
					DataSet copy = (DataSet) overlayRender.copy();
					copy.setAt(RECONSTRUCT_MODE_TAG, 0, "REPLICATE");
					activator.getModel().setAt(OVERLAY_RENDER_TAG, 0, copy);
				}
				// The renderer then blends the first two data-port pins with ColorBlend2 and
				// reapplies the colour map with blending on.
				m_compareViewer.port("#DataPort").connect("Overlay", dataViewlet);
				DataSet viewerModel = m_compareViewer.getModel();
				DataSet renderXml = (DataSet) (viewerModel.select(".//viewer:Renderer")[0]);
				renderXml.beginUpdate();
				try
				{
					renderXml.setAt(COLOR_MODEL_NAME_TAG, 0, "ColorBlend2");
					renderXml.set(COLOR_MODEL_INPUT_TAG, new String[]{m_compareViewer.port("#DataPort").pin(0).name(), m_compareViewer.port("#DataPort").pin(1).name()});
					ImageUtils.applyCurrentColourMap(renderXml, true);
				}
				finally
				{
					renderXml.endUpdate();
				}
			}
		}
		
		private void  disconnectOverlayDataView()
		{
			// Resets the renderer to the first pin alone and the colour map without blending, then
			// removes the Overlay pin if present.
			DataSet viewerModel = m_compareViewer.getModel();
			DataSet renderXml = (DataSet) (viewerModel.select(".//viewer:Renderer")[0]);
			renderXml.beginUpdate();
			renderXml.setAt(COLOR_MODEL_NAME_TAG, 0, "");
			renderXml.set(COLOR_MODEL_INPUT_TAG, new String[]{m_compareViewer.port("#DataPort").pin(0).name()});
			ImageUtils.applyCurrentColourMap(renderXml, false);
			renderXml.endUpdate();
			if (m_compareViewer.port("#DataPort").pin("Overlay") != null)
			{
				m_compareViewer.port("#DataPort").disconnect("Overlay");
			}
		}
		
		/// <summary>
		/// Validates the reference view. It warns and returns false on the first frame with a
		/// contour outside its image, or when fewer than two frames carry contours.
		/// </summary>
		private bool hasContours(DataView dataView)
		{
			String userName = this.getUserName();
			int numContours = 0;
			for (int i = 0; i < dataView.length(0); i++)
			{
				DataNode image = dataView.image(new DataPoint(i));
				DataNode presentation = dataView.presentation(image);
				ArrayList contours = this.getContours(presentation, userName);
				if (contours.size() > 0)
				{
					if (this.contoursInsideImage(contours, image))
					{
						numContours++;
					}
					else
					{
						String msg = lrm.getStringResource(System.Reflection.Assembly.GetExecutingAssembly(), "lornevia.application.mirror.ui.segmentcontrols.resources.UIsegmentcontrolsRes", "ReferenceContoursOutsideMsg");
						UiUtils.displayWarning(msg);
						return false;
					}
				}
			}
			if (numContours < 2)
			{
				String msg = lrm.getStringResource(System.Reflection.Assembly.GetExecutingAssembly(), "lornevia.application.mirror.ui.segmentcontrols.resources.UIsegmentcontrolsRes", "ContourMinMsg");
				// MIN_CONTOURS is passed as the single argument for formatting into the resource
				// text.
				Object[] args = new Object[]{System.Convert.ToString(MIN_CONTOURS)};
				String text = System.String.Format(msg, args);
				UiUtils.displayWarning(text);
				return false;
			}
			return true;
		}
		
		/// <summary>
		/// Concatenates the partitions of every study in iteration order. It needs mirrorContext,
		/// so the product must be connected.
		/// </summary>
		private ArrayList getPartitions()
		{
			ArrayList result = new ArrayList();
			Iterator studyIterator = mirrorContext.studies().iterator();
			while (studyIterator.hasNext())
			{
				Study study = (Study) studyIterator.next();
				result.addAll(study.partitions());
			}
			return result;
		}
		
		private String getLayerId()
		{
			// Empty when no layer manager is connected.
			String result;
			if (m_layerManager != null)
			{
				result = m_layerManager.getActiveLayerId();
			}
			else
			{
				result = "";
			}
			return result;
		}
		
		private String getUserName()
		{
			// Empty when no layer manager is connected. getImages and getContours compare layer
			// owners against this name.
			String result;
			if (m_layerManager != null)
			{
				result = m_layerManager.getActiveUserName();
			}
			else
			{
				result = "";
			}
			return result;
		}
		
		private bool compareFrames(Object[] refFrames, Object[] frames)
		{
			// Compares patient-position vectors only over the shorter frame list; for example, a
			// 40-frame reference against 30 candidate frames checks the first 30. Any unequal
			// vector fails the match.
			int size = System.Math.Min(refFrames.Length, frames.Length);
			for (int j = 0; j < size; j++)
			{
				Vector[] refFrame = (Vector[]) refFrames[j];
				Vector[] frame = (Vector[]) frames[j];
				for (int i = 0; i < frame.Length; i++)
				{
					if (!refFrame[i].equals(frame[i]))
					{
						return false;
					}
				}
			}
			
			return true;
		}
		
		private void  updateOverlayComparator()
		{
			// Re-sorts every built overlay viewlet with the mirror context's current comparator.
			// It does nothing before any overlay exists.
			if ((m_overlayDataViewMap != null) && (m_overlayDataViewMap.size() > 0))
			{
				Iterator iterator = m_overlayDataViewMap.values().iterator();
				while (iterator.hasNext())
				{
					DataViewlet dataViewlet = (DataViewlet) iterator.next();
					dataViewlet.setComparator(mirrorContext.getComparator(mirrorContext.getCurrentSortComparator()));
				}
			}
		}
		
		//Displays the first contour found for user passed.
		private void  scrollToContour()
		{
			if (m_compareViewer != null)
			{
				String userName = this.getUserName();
				int referenceOffset = ImageUtils.getFirstContourOffsetForUser(m_inputDataView1, userName);
				int cmp = ImageUtils.getFirstContourOffsetForUser(m_inputDataView2, userName);
				
				// A negative offset means no contour. With reference 5 and compare 3 it scrolls to
				// 3; with only reference 5 it scrolls to 5; with neither it scrolls to 0.
				int offset = 0;
				if (referenceOffset < 0)
				{
					offset = System.Math.Max(0, cmp);
				}
				else if (cmp < 0)
				{
					offset = referenceOffset;
				}
				else
				{
					offset = System.Math.Min(referenceOffset, cmp);
				}
				ImageUtils.scrollToOffset(m_compareViewer, offset);
			}
		}
		
		private bool diffusionReport()
		{
			return (m_reportType == DIFFUSION_REPORT)?true:false;
		}
		
		private bool singleReport()
		{
			return (m_reportType == SINGLE_REPORT)?true:false;
		}
		
		private void  clearCompareLists()
		{
			// Allocates new lists rather than clearing the old ones, so any other reference to an
			// old list keeps its contents.
			m_compareDataViewList = new ArrayList();
			m_nonRegisteredSeriesList = new ArrayList();
			m_noContoursSeriesList = new ArrayList();
			m_otherModalitySeriesList = new ArrayList();
			m_diffImageSizeList = new ArrayList();
			m_noPixelSpacingList = new ArrayList();
			m_uncorrectedPETList = new ArrayList();
			m_insufficientInfoForSUVList = new ArrayList();
			m_contoursOutsideSeriesList = new ArrayList();
		}
		
		private String getSeriesInfo(DataNode series)
		{
			// Builds "description date seriesText number", using resource text for a missing study
			// description or series number; for example, description, formatted study date, the
			// series word, then 4.
			DataNode study = series.getParent();
			String studyDate = study.getStringAt(Dicom.StudyDate, 0, "");
			String noStudyDesc = lrm.getStringResource(System.Reflection.Assembly.GetExecutingAssembly(), "lornevia.application.mirror.ui.segmentcontrols.resources.UIsegmentcontrolsRes", "NoStudyDescMsg");
			String result = study.getStringAt(Dicom.StudyDescription, 0, noStudyDesc);
			result = result + " " + ImageUtils.dicomDate(studyDate, DATE_FORMAT_MMM_DD_YYYY);
			String seriesNum;
			if (series.contains(Dicom.SeriesNumber) && series.sizeOf(Dicom.SeriesNumber) > 0)
			{
				seriesNum = System.Convert.ToString(series.getIntAt(Dicom.SeriesNumber, 0));
			}
			else
			{
				String noSeriesNum = lrm.getStringResource(System.Reflection.Assembly.GetExecutingAssembly(), "lornevia.application.mirror.ui.segmentcontrols.resources.UIsegmentcontrolsRes", "NoSeriesNumMsg");
				seriesNum = noSeriesNum;
			}
			String seriesText = lrm.getStringResource(System.Reflection.Assembly.GetExecutingAssembly(), "lornevia.application.mirror.ui.segmentcontrols.resources.UIsegmentcontrolsRes", "SeriesText");
			result = result + " " + seriesText + " " + seriesNum;
			return result;
		}
		
		private void  cleanReport()
		{
			if (product == null)
			{
				return ;
			}
			// Clears only the first ReportData element found, and only when its type is one of the
			// three this class writes. It then sets the type to -1; other types and a missing
			// element are left alone.
			String xql = "//config:element/config:Element[config:name='ReportData']";
			DataSet productModel = ((Actor) product).getModel();
			DataEntity[] results = productModel.select(xql);
			if (results.Length == 0)
			{
				return ;
			}
			DataSet model = (DataSet) results[0];
			int type = model.getIntAt(MirrorDictionary.Attributes.reportType, 0, - 1);
			if (type == SINGLE_REPORT || type == DEFAULT_REPORT || type == DIFFUSION_REPORT)
			{
				model.beginUpdate();
				model.clear();
				model.setAt(ELEMENT_NAME_TAG, 0, "ReportData");
				model.setAt(MirrorDictionary.Attributes.reportType, 0, - 1);
				model.endUpdate();
			}
		}
		
		//Gets the overlay PresentationScope of the compare viewer.
		private PresentationScope getOverlayPresentationScope()
		{
			// Returns the first PresentationScope on the activator port whose model lists Overlay
			// among its render types, compared case-sensitively.
			for (int i = 0; i < m_compareViewer.port("#ActivatorPort").count(); i++)
			{
				Pin pin = m_compareViewer.port("#ActivatorPort").pin(i);
				if (pin.wire() is PresentationScope)
				{
					PresentationScope activator = (PresentationScope) pin.wire();
					DataSet model = activator.getModel();
					if (model.contains(ACTIVATOR_RENDER_TYPE_TAG))
					{
						for (int j = 0; j < model.sizeOf(ACTIVATOR_RENDER_TYPE_TAG); j++)
						{
							if (model.getStringAt(ACTIVATOR_RENDER_TYPE_TAG, j, "").Equals("Overlay"))
							{
								return activator;
							}
						}
					}
				}
			}
			return null;
		}
		
		private bool hasPixelSpacing(DataNode series)
		{
			// A null result from the pixel-spacing validation counts as spacing present; any
			// returned SeriesInfo counts as missing.
			SeriesInfo seriesInfo = ImageValidation.getInstance().getSeriesInfo(series, PIXEL_SPACING_CHECK);
			return (seriesInfo)!= null?false:true;
		}
		
		private bool isSelected(DataNode series)
		{
			// Selected only when the series carries the selection aspect under the mirror context
			// with value 1. An absent aspect counts as unselected.
			Integer selected = (Integer) series.getAspect(mirrorContext, SERIES_SELECTED_ASPECT);
			return (selected != null)?(selected.intValue() == 1?true:false):false;
		}
		
		private ArrayList getContours(DataNode presentation, String userName)
		{
			ArrayList contourList = new ArrayList();
			// Unlike getImages, only the first graphic object of each layer is tested. A layer
			// counts only when its active flag is Y (the default when absent) and its user
			// matches.
			for (int k = 0; k < presentation.sizeOf(Dicom.GraphicAnnotationSequence, 0); k++)
			{
				DataSet layer = presentation.getDataSetAt(Dicom.GraphicAnnotationSequence, k);
				bool active = layer.getStringAt(LAYER_ACTIVE_TAG, 0, "Y").Equals("Y", StringComparison.OrdinalIgnoreCase);
				String userInfo = layer.getStringAt(GRAPHIC_LAYER_TAG, 0, "");
				if (m_layerManager.getUserInfo(userInfo).Equals(userName, StringComparison.OrdinalIgnoreCase))
				{
					if ((active) && (layer.sizeOf(Dicom.GraphicObjectSequence, 0) > 0))
					{
						DataSet graphicObject = layer.getDataSetAt(Dicom.GraphicObjectSequence, 0);
						if (ContourUtils.isContour(layer, graphicObject))
						{
							contourList.add(graphicObject);
						}
					}
				}
			}
			return contourList;
		}
		
		private bool contoursInsideImage(ArrayList contourList, DataNode image)
		{
			// GraphicData is read as x,y pairs, and each point must lie in [0, columns) by [0,
			// rows); for example, on a 512×512 image the point (512, 10) fails. Missing Rows or
			// Columns default to 0, so any point fails.
			int rows = image.getIntAt(Dicom.Rows, 0, 0);
			int columns = image.getIntAt(Dicom.Columns, 0, 0);
			for (int j = 0; j < contourList.size(); j++)
			{
				DataSet go = (DataSet) contourList.get(j);
				float[] data = ((float[]) go.get(Dicom.GraphicData).toArray());
				for (int i = 0; i < data.Length / 2; i++)
				{
					float valueX = data[2 * i];
					float valueY = data[2 * i + 1];
					if (valueX < 0 || valueX >= columns || valueY < 0 || valueY >= rows)
					{
						return false;
					}
				}
			}
			return true;
		}
		
		private DataView createOverlayDataView(DataView inputDataView)
		{
			// Builds a new patient, study and series with fresh UIDs, plus one 8-bit MONOCHROME2
			// derived image per input frame. Each copies size, position, orientation, spacing, SOP
			// class and instance number so the overlay frames line up with the compare frames.
			Infospace infospace = ContextBroker.infospace();
			DataCluster cluster = new DataCluster(ContextBroker.infospace());
			DataViewlet dataViewlet = new DataViewlet(mirrorContext.getComparator(mirrorContext.getCurrentSortComparator()));
			
			dataViewlet.beginUpdate();
			DataNode root = (DataNode) infospace.createDataSet(Dicom.Root);
			DataNode patient = (DataNode) infospace.createDataSet(Dicom.Patient);
			DataNode study = (DataNode) infospace.createDataSet(Dicom.Study);
			DataNode series = (DataNode) infospace.createDataSet(Dicom.Series);
			patient.setAt(Dicom.PatientID, 0, Identifiers.DICOM.generatePatientID());
			patient.setAt(Dicom.PatientName, 0, "OverlayPatient");
			study.setAt(Dicom.StudyInstanceUID, 0, Identifiers.DICOM.generateUID());
			study.setAt(Dicom.StudyID, 0, "OverlayStudy");
			series.setAt(Dicom.SeriesInstanceUID, 0, Identifiers.DICOM.generateUID());
			
			for (int i = 0; i < inputDataView.length(0); i++)
			{
				DataPoint dataPoint = new DataPoint(i);
				DataNode inputImage = inputDataView.image(dataPoint);
				// Geometry is taken from the image returned by getImageFromImage for each frame.
				inputImage = DataModelUtil.getImageFromImage(inputImage);
				double[] refImagePosition = ((double[]) inputImage.get(Dicom.ImagePositionPatient).toArray());
				double[] refImageOrientation = ((double[]) inputImage.get(Dicom.ImageOrientationPatient).toArray());
				double[] refPixelSpacing = ImagingUtility.getPixelSpacing(inputImage, new double[]{1.0, 1.0});
				DataNode image = (DataNode) infospace.createDataSet(Dicom.Image);
				image.setAt(Dicom.SOPInstanceUID, 0, Identifiers.DICOM.generateUID());
				image.setAt(Dicom.BitsAllocated, 0, 8);
				image.setAt(Dicom.BitsStored, 0, 8);
				image.setAt(Dicom.HighBit, 0, 7);
				image.setAt(Dicom.Rows, 0, inputImage.getIntAt(Dicom.Rows, 0));
				image.setAt(Dicom.Columns, 0, inputImage.getIntAt(Dicom.Columns, 0));
				image.set(Dicom.ImagePositionPatient, refImagePosition);
				image.set(Dicom.ImageOrientationPatient, refImageOrientation);
				image.set(Dicom.pixelSpacing, refPixelSpacing);
				image.set(Dicom.ImageType, new String[]{"DERIVED", "SECONDARY"});
				image.setAt(Dicom.PhotometricInterpretation, 0, "MONOCHROME2");
				image.setAt(Dicom.SOPClassUID, 0, inputImage.getStringAt(Dicom.SOPClassUID, 0, ""));
				if (inputImage.contains(Dicom.InstanceNumber) && inputImage.sizeOf(Dicom.InstanceNumber) > 0)
				{
					int instNum = inputImage.getIntAt(Dicom.InstanceNumber, 0);
					image.setAt(Dicom.InstanceNumber, 0, instNum);
				}
				
				// The same series, study and patient nodes are reused; parents are reassigned on
				// every pass.
				image.setParent(series);
				series.setParent(study);
				study.setParent(patient);
				patient.setParent(root);
				
				cluster.adoptDataNode(image);
				// Images enter the viewlet with no presentation. Pixel data is attached later by
				// finishedCompare.
				dataViewlet.put(image, null);
			}
			// The cluster is reconfigured once, after every image has been adopted.
			cluster.reconfigure();
			
			dataViewlet.endUpdate();
			return dataViewlet;
		}
		
		public virtual DataView getOverlayDataView(DataView dataView)
		{
			// Looks the overlay up by the series of frame 0. It returns null when none was built
			// for that series.
			DataNode inputImage = dataView.image(new DataPoint(0));
			DataNode series = DataModelUtil.getSeriesFromImage(inputImage);
			DataView outputDataView = (DataView) m_overlayDataViewMap.get(series);
			return outputDataView;
		}
		
		private ArrayList resampleScatterData(ArrayList scatterPlotDataList)
		{
			ArrayList result = new ArrayList();
			// Keeps about NUM_SCATTER_POINTS triplets by stepping over whole triplets. For 120000
			// floats, div = 120000 / 600 = 200, so the step is 600 floats and 200 triplets are
			// kept; 300 floats give div 0, raised to 1, so every triplet is kept.
			int div = scatterPlotDataList.size() / (NUM_SCATTER_POINTS * 3);
			if (div == 0)
			{
				div = 1;
			}
			div *= 3;
			for (int i = 0, j = 0; i < scatterPlotDataList.size(); i += div, j++)
			{
				int value0 = (int) (float) scatterPlotDataList.get(i);
				int offset;
				// Colour codes 1 to 3 become base + kept index; any other code becomes 0. The two
				// values follow unchanged.
				switch (value0)
				{
					
					case 1: 
						offset = RED_SCATTER_OFFSET + j;
						break;
					
					case 2: 
						offset = GREEN_SCATTER_OFFSET + j;
						break;
					
					case 3: 
						offset = BLUE_SCATTER_OFFSET + j;
						break;
					
					default: 
						offset = 0;
						break;
					
				}
				result.add((float) offset);
				result.add(scatterPlotDataList.get(i + 1));
				result.add(scatterPlotDataList.get(i + 2));
			}
			return result;
		}
		
		private int getImageNumber(DataView dataView, String sopInstanceUid)
		{
			// Returns the view index of the frame with this SOP instance UID, or -1 when the UID
			// is null or not found.
			if (sopInstanceUid != null)
			{
				for (int i = 0; i < dataView.length(0); i++)
				{
					DataNode image = dataView.image(new DataPoint(i));
					if (image.getStringAt(Dicom.SOPInstanceUID, 0, "").Equals(sopInstanceUid))
					{
						return i;
					}
				}
			}
			return - 1;
		}
		
		public virtual bool inProgress()
		{
			return m_inProgress;
		}
		
		private DataSet getReportDataSet()
		{
			// Looks in the product model's first child named #ReportPage for a response named
			// ReportData. It returns null when there is no product, no such page or no such
			// response, and the search stops at that first page.
			DataSet result = null;
			if (product != null)
			{
				DataSet model = ((Actor) product).getModel();
				for (int i = 0; i < model.sizeOf(Product.Model.child, 0); i++)
				{
					DataSet childElement = model.getDataSetAt(Product.Model.child, i);
					if (childElement.getStringAt(Product.Model.Child.childName, 0, "").Equals("#ReportPage"))
					{
						for (int j = 0; j < childElement.sizeOf(ELEMENT_RESPONSE_TAG, 0); j++)
						{
							DataSet response = childElement.getDataSetAt(ELEMENT_RESPONSE_TAG, j);
							if (response.getStringAt(ELEMENT_NAME_TAG, 0, "").Equals("ReportData"))
							{
								result = response;
								break;
							}
						}
						break;
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Gives the calculator's Image its pixel values on request, converted to modality units
		/// from the stored frame and presentation.
		/// </summary>
		private class PixelDataProvider:Image.PixelDataProvider
		{
			public DataNode image;
			
			public DataNode presentation;
			
			private SegmentControlsCore enclosingInstance;
			
			public PixelDataProvider(SegmentControlsCore enclosingInstance, DataNode img, DataNode presentation)
			{
				this.enclosingInstance = enclosingInstance;
				this.image = img;
				this.presentation = presentation;
			}
			
			public virtual void  setPixelData(float[] pixelData)
			{
				float[] data = ImageUtils.getPixelValuesInModalityUnits(image, presentation);
				// Copies into the caller's buffer, which must hold at least as many values as the
				// frame returns.
				for (int i = 0; i < data.Length; i++)
				{
					pixelData[i] = data[i];
				}
			}
		}
		
		/// <summary>
		/// Carries no state. Its instances act as the broker entry and aspect key described at the
		/// static field.
		/// </summary>
		public class OverlayAspectContext:Context
		{
			public OverlayAspectContext()
			{
			}
		}
		
		public class ModelPortListener:Portal.Listener
		{
			private SegmentControlsCore enclosingInstance;
			
			public ModelPortListener(SegmentControlsCore enclosingInstance)
			{
				this.enclosingInstance = enclosingInstance;
			}
			
			public virtual void  connected(Pin pin)
			{
				// A null wire is ignored. Otherwise the dataset is completed against the model
				// template before the sentry gets it and the instance reconfigures.
				DataSet modelSet = (DataSet) pin.wire();
				if (modelSet == null)
				{
					return ;
				}
				modelSet.complete(SegmentControls.Model.template());
				enclosingInstance.model.setDataSet(modelSet);
				enclosingInstance.Reconfigure();
			}
			
			public virtual void  disconnected(Pin pin)
			{
				// The sentry is emptied before reconfiguring.
				enclosingInstance.model.setDataSet(null);
				enclosingInstance.Reconfigure();
			}
		}
		
		public class ProductPortListener:Portal.Listener
		{
			private SegmentControlsCore enclosingInstance;
			
			public ProductPortListener(SegmentControlsCore enclosingInstance)
			{
				this.enclosingInstance = enclosingInstance;
			}
			
			public virtual void  connected(Pin pin)
			{
				// The mirror context comes from the product, so both are set and cleared together.
				enclosingInstance.product = (IResponseProduct) pin.wire();
				enclosingInstance.mirrorContext = enclosingInstance.product.getMirrorContext();
			}
			
			public virtual void  disconnected(Pin pin)
			{
				enclosingInstance.product = null;
				enclosingInstance.mirrorContext = null;
			}
		}
		
		public class ViewerPortListener:Portal.Listener
		{
			private SegmentControlsCore enclosingInstance;
			
			public ViewerPortListener(SegmentControlsCore enclosingInstance)
			{
				this.enclosingInstance = enclosingInstance;
			}
			
			public virtual void  connected(Pin pin)
			{
				// Tells the UI first, then keeps the viewer here if it is a FormsViewer, then
				// reconfigures.
				enclosingInstance.ui.ViewerConnected(pin.wire());
				enclosingInstance.ViewerConnected(pin.wire());
				enclosingInstance.Reconfigure();
			}
			
			public virtual void  disconnected(Pin pin)
			{
				enclosingInstance.ui.ViewerDisconnected(pin.wire());
				enclosingInstance.Reconfigure();
			}
		}
		
		public class Viewer2PortListener:Portal.Listener
		{
			private SegmentControlsCore enclosingInstance;
			
			public Viewer2PortListener(SegmentControlsCore enclosingInstance)
			{
				this.enclosingInstance = enclosingInstance;
			}
			
			public virtual void  connected(Pin pin)
			{
				// Stores the compare viewer, then reconfigures.
				enclosingInstance.Viewer2Connected(pin.wire());
				enclosingInstance.Reconfigure();
			}
			
			public virtual void  disconnected(Pin pin)
			{
				enclosingInstance.Viewer2Disconnected(pin.wire());
				enclosingInstance.Reconfigure();
			}
		}
		
		public class DataView1PortListener:Portal.Listener
		{
			private SegmentControlsCore enclosingInstance;
			
			public DataView1PortListener(SegmentControlsCore enclosingInstance)
			{
				this.enclosingInstance = enclosingInstance;
			}
			
			public virtual void  connected(Pin pin)
			{
				// Stores the view and subscribes referenceDataViewSink. No reconfiguration happens
				// here; later changes arrive through that listener.
				enclosingInstance.m_inputDataView1 = (DataView) pin.wire();
				enclosingInstance.m_inputDataView1.addListener(enclosingInstance.referenceDataViewSink);
				enclosingInstance.m_logger.debug("DataView #1 hooked up in SegmentControlsCore");
			}
			
			public virtual void  disconnected(Pin pin)
			{
				enclosingInstance.m_inputDataView1.removeListener(enclosingInstance.referenceDataViewSink);
				enclosingInstance.m_inputDataView1 = null;
			}
		}
		
		public class DataView2PortListener:Portal.Listener
		{
			private SegmentControlsCore enclosingInstance;
			
			public DataView2PortListener(SegmentControlsCore enclosingInstance)
			{
				this.enclosingInstance = enclosingInstance;
			}
			
			public virtual void  connected(Pin pin)
			{
				// Stores the view and subscribes compareDataViewSink, which reconnects overlays
				// and scrolls on change.
				enclosingInstance.m_inputDataView2 = (DataView) pin.wire();
				enclosingInstance.m_inputDataView2.addListener(enclosingInstance.compareDataViewSink);
				enclosingInstance.m_logger.debug("DataView #2 hooked up in SegmentControlsCore");
			}
			
			public virtual void  disconnected(Pin pin)
			{
				enclosingInstance.m_inputDataView2.removeListener(enclosingInstance.compareDataViewSink);
				enclosingInstance.m_inputDataView2 = null;
			}
		}
		
		public class InputPortListener:Portal.Listener
		{
			private SegmentControlsCore enclosingInstance;
			
			public InputPortListener(SegmentControlsCore enclosingInstance)
			{
				this.enclosingInstance = enclosingInstance;
			}
			
			public virtual void  connected(Pin pin)
			{
				// Subscribes inputChanged so later input changes reconfigure, then reconfigures
				// for the new input.
				enclosingInstance.m_inputDataSource = (DataSource) pin.wire();
				enclosingInstance.m_inputDataSource.addListener(enclosingInstance.inputChanged);
				enclosingInstance.Reconfigure();
				enclosingInstance.m_logger.debug("Input DataView hooked up in SegmentControlsCore");
			}
			
			public virtual void  disconnected(Pin pin)
			{
				// Acts only when an input was recorded.
				if (enclosingInstance.m_inputDataSource != null)
				{
					enclosingInstance.m_inputDataSource.removeListener(enclosingInstance.inputChanged);
					enclosingInstance.m_inputDataSource = null;
					enclosingInstance.Reconfigure();
				}
			}
		}
		
		public class Renderer3DPortListener:Portal.Listener
		{
			private SegmentControlsCore enclosingInstance;
			
			public Renderer3DPortListener(SegmentControlsCore enclosingInstance)
			{
				this.enclosingInstance = enclosingInstance;
			}
			
			public virtual void  connected(Pin pin)
			{
				enclosingInstance.Renderer3DConnected(pin.wire());
			}
			
			public virtual void  disconnected(Pin pin)
			{
				// Clears the renderer whichever renderer disconnects.
				enclosingInstance.m_renderer3D = null;
			}
		}
		
		public class LayerManagerPortListener:Portal.Listener
		{
			private SegmentControlsCore enclosingInstance;
			
			public LayerManagerPortListener(SegmentControlsCore enclosingInstance)
			{
				this.enclosingInstance = enclosingInstance;
			}
			
			public virtual void  connected(Pin pin)
			{
				// Subscribes to the layer manager's model so that changing the active layer resets
				// the segmentation.
				enclosingInstance.m_layerManager = (LayerManager) pin.wire();
				((Actor) enclosingInstance.m_layerManager).getModel().addListener(enclosingInstance.layerManagerModelSink);
			}
			
			public virtual void  disconnected(Pin pin)
			{
				// Unsubscribes only when a layer manager is held.
				if (enclosingInstance.m_layerManager != null)
				{
					((Actor) enclosingInstance.m_layerManager).getModel().removeListener(enclosingInstance.layerManagerModelSink);
					enclosingInstance.m_layerManager = null;
				}
			}
		}
		
		public class LayerManagerModelListener:StateChangeListener
		{
			private SegmentControlsCore enclosingInstance;
			
			public LayerManagerModelListener(SegmentControlsCore enclosingInstance)
			{
				this.enclosingInstance = enclosingInstance;
			}
			
			public virtual void  occurred(System.Object source, StateChangeEvent e)
			{
				// Resets once for each attribute change on the active layer tag in the batch.
				for (int i = 0; i < e.size(); i++)
				{
					if (e.get(i) is AttributeStateChange)
					{
						AttributeStateChange attributeStateChange = (AttributeStateChange) e.get(i);
						if (attributeStateChange.tag() == LayerControls.Model.activeLayer)
						{
							enclosingInstance.resetSegmentation();
						}
					}
				}
			}
		}
		
		public class AcceptAllQualifier:DataDomainSentry.Qualifier
		{
			private SegmentControlsCore enclosingInstance;
			
			public AcceptAllQualifier(SegmentControlsCore enclosingInstance)
			{
				this.enclosingInstance = enclosingInstance;
			}
			
			public virtual bool belongs(DataSet candidate, DataSet parent)
			{
				// Accepts every candidate into the model sentry.
				return true;
			}
		}
		
		public class InputChangeListener:DataSource.ChangeListener
		{
			private SegmentControlsCore enclosingInstance;
			
			public InputChangeListener(SegmentControlsCore enclosingInstance)
			{
				this.enclosingInstance = enclosingInstance;
			}
			
			public virtual void  occurred(DataSource source, DataSource.ChangeEvent changeEvent)
			{
				// Reconfigures only while an input source is connected.
				if (enclosingInstance.m_inputDataSource != null)
				{
					enclosingInstance.Reconfigure();
				}
			}
		}
		
		public class SegmentationProgressListener:fDMCalculator.ProgressListener
		{
			private SegmentControlsCore enclosingInstance;
			
			public SegmentationProgressListener(SegmentControlsCore enclosingInstance)
			{
				this.enclosingInstance = enclosingInstance;
			}
			
			public virtual void  report(int total, int count)
			{
				// Forwards calculator progress only for single reports. The other report types
				// advance per series through updateSegmentationProgress.
				if (enclosingInstance.singleReport())
				{
					enclosingInstance.updateProgress(total, count);
				}
			}
			
			public virtual void  error()
			{
				// A reference failure resets the segmentation before logging.
				enclosingInstance.resetSegmentation();
				enclosingInstance.m_logger.error("Segmentation for the reference series failed");
			}
			
			public virtual void  finished(MeasurementData measurementData)
			{
				int arrayIndex;
				// Diffusion writes the reference into slot 0; other types use the current index,
				// which is 0 for the reference.
				if (enclosingInstance.diffusionReport())
				{
					arrayIndex = 0;
				}
				else
				{
					arrayIndex = enclosingInstance.m_currentCompareDataViewIndex;
				}
				// Volume is divided by 1000; for example, 2500 becomes 2.5.
				enclosingInstance.m_volumeArray[arrayIndex] = measurementData.getVolume() / 1000.0;
				enclosingInstance.m_maxDiameterArray[arrayIndex] = measurementData.getRecist();
				enclosingInstance.m_whoMeasurementArray[arrayIndex] = measurementData.getWho();
				enclosingInstance.m_minArray[arrayIndex] = measurementData.getMin();
				enclosingInstance.m_maxArray[arrayIndex] = measurementData.getMax();
				enclosingInstance.m_meanArray[arrayIndex] = measurementData.getMean();
				enclosingInstance.m_stdArray[arrayIndex] = measurementData.getStdDev();
				if (enclosingInstance.singleReport())
				{
					float[] referencePixelValues = measurementData.getTumorValues();
					enclosingInstance.m_pixelValueReferenceArray[0] = referencePixelValues;
					String modality = enclosingInstance.m_referenceSeries.getStringAt(Dicom.Modality, 0, "");
					if (modality.Equals("PT", StringComparison.OrdinalIgnoreCase))
					{
						enclosingInstance.m_histogramStart = (int) java.lang.Math.round(measurementData.getMin() * enclosingInstance.m_unitDecimals);
						enclosingInstance.m_histogramStop = (int) java.lang.Math.round(measurementData.getMax() * enclosingInstance.m_unitDecimals) + 1;
						int histogramDataSize = enclosingInstance.m_histogramStop - enclosingInstance.m_histogramStart;
						enclosingInstance.m_histogramBins = new int[histogramDataSize];
						for (int i = 0; i < referencePixelValues.Length; i++)
						{
							int Data = java.lang.Math.round(referencePixelValues[i] * enclosingInstance.m_unitDecimals);
							enclosingInstance.m_histogramBins[Data - enclosingInstance.m_histogramStart] = enclosingInstance.m_histogramBins[Data - enclosingInstance.m_histogramStart] + 1;
						}
					}
					else
					{
						// Non-PT histogram: min 10.4 and max 14.6 give start 10 and stop 16, so
						// there are 6 bins for the rounded values 10 to 15.
						enclosingInstance.m_histogramStart = (int) java.lang.Math.round(measurementData.getMin());
						enclosingInstance.m_histogramStop = (int) java.lang.Math.round(measurementData.getMax()) + 1;
						int histogramDataSize = enclosingInstance.m_histogramStop - enclosingInstance.m_histogramStart;
						enclosingInstance.m_histogramBins = new int[histogramDataSize];
						for (int i = 0; i < referencePixelValues.Length; i++)
						{
							int Data = java.lang.Math.round(referencePixelValues[i]);
							enclosingInstance.m_histogramBins[Data - enclosingInstance.m_histogramStart] = enclosingInstance.m_histogramBins[Data - enclosingInstance.m_histogramStart] + 1;
						}
					}
					// Hands measurementsComplete to the Postmaster instead of calling it from
					// inside this callback.
					Postmaster postmaster = (Postmaster) ContextBroker.bindToObject("#Postmaster");
					postmaster.post(new MeasurementsCompleteRunnable(this));
				}
				else if (enclosingInstance.diffusionReport())
				{
					// Diffusion reference results are zero change and a single zero triplet, so
					// slot 0 of the offsets is 3.
					enclosingInstance.m_increasingTumorValuesArray[0] = 0.0;
					enclosingInstance.m_decreasingTumorValuesArray[0] = 0.0;
					enclosingInstance.m_stableTumorValuesArray[0] = 0.0;
					enclosingInstance.m_scatterPlotList.add(0f);
					enclosingInstance.m_scatterPlotList.add(0f);
					enclosingInstance.m_scatterPlotList.add(0f);
					enclosingInstance.m_scatterOffsets[0] = 3;
				}
				else
				{
					// Default reports advance the progress bar and post startCompare for the next
					// series.
					enclosingInstance.updateSegmentationProgress();
					Postmaster postmaster = (Postmaster) ContextBroker.bindToObject("#Postmaster");
					postmaster.post(new StartCompareRunnable(this));
				}
				// Draws the maximum-diameter line on the reference frame named by the calculator,
				// if that frame is in the view.
				int recistImageIndex = enclosingInstance.getImageNumber(enclosingInstance.m_inputDataView1, measurementData.getRecistImageSopInstanceUid());
				if (recistImageIndex >= 0)
				{
					VolumeRECISTMeasure.showRecistLine(enclosingInstance.m_inputDataView1, enclosingInstance.getLayerId(), measurementData.getMaxDiameterPoints(), recistImageIndex);
				}
			}
			
			public virtual void  errorCompare()
			{
				// The failed series is looked up before resetSegmentation, which recreates the
				// compare list empty.
				DataView dataView = (DataView) enclosingInstance.m_compareDataViewList.get(enclosingInstance.m_currentCompareDataViewIndex - 1);
				DataNode image = dataView.image(new DataPoint(0));
				DataNode series = DataModelUtil.getSeriesFromImage(image);
				enclosingInstance.m_logger.error("Segmentation for the compare series " + series.getStringAt(Dicom.SeriesInstanceUID, 0, "") + " failed");
				enclosingInstance.resetSegmentation();
			}
			
			public virtual void  finishedCompare(MeasurementData measurementData, HashMap overlayData, double increasing, double stable, double decreasing, float[] referencePixelValues, float[] comparePixelValues, int[] overlayColors)
			{
				// Compare results go to the slot for the current compare series.
				enclosingInstance.m_volumeArray[enclosingInstance.m_currentCompareDataViewIndex] = measurementData.getVolume() / 1000.0;
				enclosingInstance.m_maxDiameterArray[enclosingInstance.m_currentCompareDataViewIndex] = measurementData.getRecist();
				enclosingInstance.m_whoMeasurementArray[enclosingInstance.m_currentCompareDataViewIndex] = measurementData.getWho();
				enclosingInstance.m_minArray[enclosingInstance.m_currentCompareDataViewIndex] = measurementData.getMin();
				enclosingInstance.m_maxArray[enclosingInstance.m_currentCompareDataViewIndex] = measurementData.getMax();
				enclosingInstance.m_meanArray[enclosingInstance.m_currentCompareDataViewIndex] = measurementData.getMean();
				enclosingInstance.m_stdArray[enclosingInstance.m_currentCompareDataViewIndex] = measurementData.getStdDev();
				if (enclosingInstance.diffusionReport())
				{
					enclosingInstance.m_increasingTumorValuesArray[enclosingInstance.m_currentCompareDataViewIndex] = increasing;
					enclosingInstance.m_decreasingTumorValuesArray[enclosingInstance.m_currentCompareDataViewIndex] = decreasing;
					enclosingInstance.m_stableTumorValuesArray[enclosingInstance.m_currentCompareDataViewIndex] = stable;
					ArrayList offsetData = new ArrayList();
					// Packs up to MAX_SCATTER_POINTS triplets of colour code, reference value and
					// compare value. Resampling then keeps about NUM_SCATTER_POINTS of them.
					for (int i = 0; i < referencePixelValues.Length && i < MAX_SCATTER_POINTS; i++)
					{
						offsetData.add((float) overlayColors[i]);
						offsetData.add(referencePixelValues[i]);
						offsetData.add(comparePixelValues[i]);
					}
					ArrayList resampledData = enclosingInstance.resampleScatterData(offsetData);
					enclosingInstance.m_scatterPlotList.addAll(resampledData);
					// Records how many floats this series added, so the report can split the flat
					// scatter list by series.
					enclosingInstance.m_scatterOffsets[enclosingInstance.m_currentCompareDataViewIndex] = resampledData.size();
					// Pixel arrays have no reference slot, so compare series k is stored at k-1.
					enclosingInstance.m_pixelValueReferenceArray[enclosingInstance.m_currentCompareDataViewIndex - 1] = referencePixelValues;
					enclosingInstance.m_pixelValueCompareArray[enclosingInstance.m_currentCompareDataViewIndex - 1] = comparePixelValues;
				}
				// Builds the overlay view for this series and fills each frame from overlayData,
				// keyed by SOP instance UID.
				DataView inputDataView = (DataView) enclosingInstance.m_compareDataViewList.get(enclosingInstance.m_currentCompareDataViewIndex - 1);
				DataView outputDataView = enclosingInstance.createOverlayDataView(inputDataView);
				DataNode inputImage0 = inputDataView.image(new DataPoint(0));
				int width = inputImage0.getIntAt(Dicom.Columns, 0);
				int height = inputImage0.getIntAt(Dicom.Rows, 0);
				DataNode series = DataModelUtil.getSeriesFromImage(inputImage0);
				for (int i = 0; i < outputDataView.length(0); i++)
				{
					DataPoint dataPoint = new DataPoint(i);
					DataNode outputImage = outputDataView.image(dataPoint);
					inputImage0 = inputDataView.image(dataPoint);
					String sopInstanceUid = inputImage0.getStringAt(Dicom.SOPInstanceUID, 0, "");
					int[] dataOverlay = (int[]) overlayData.get(sopInstanceUid);
					double[] imagePosition = ((double[]) inputImage0.get(Dicom.ImagePositionPatient).toArray());
					if (dataOverlay != null)
					{
						outputImage.setAt(Dicom.PixelData, 0, new ImageUtils.OverlayImageStreaming(dataOverlay, width, height));
						// Frames with overlay data are flagged on the input image with value 1
						// under the shared context. Frames without data get an all-zero buffer of
						// width × height.
						inputImage0.setAspect(SegmentControlsCore.context, 0, new Integer(1));
					}
					else
					{
						int imageSize = width * height;
						dataOverlay = new int[imageSize];
						outputImage.setAt(Dicom.PixelData, 0, new ImageUtils.OverlayImageStreaming(dataOverlay, width, height));
					}
					outputImage.set(Dicom.ImagePositionPatient, imagePosition);
				}
				// Registers the overlay under its series for connectOverlayDataView and
				// getOverlayDataView.
				enclosingInstance.m_overlayDataViewMap.put(series, outputDataView);
				enclosingInstance.updateSegmentationProgress();
				int recistImageIndex = enclosingInstance.getImageNumber(inputDataView, measurementData.getRecistImageSopInstanceUid());
				if (recistImageIndex >= 0)
				{
					VolumeRECISTMeasure.showRecistLine(inputDataView, enclosingInstance.getLayerId(), measurementData.getMaxDiameterPoints(), recistImageIndex);
				}
				// Posts the next startCompare, which either runs the next series or completes the
				// run.
				Postmaster postmaster = (Postmaster) ContextBroker.bindToObject("#Postmaster");
				postmaster.post(new NextCompareRunnable(this));
			}
			
			/// <summary>
			/// Posted through the Postmaster by the finished callbacks. Each one calls back into
			/// the outer instance to continue the run.
			/// </summary>
			public class MeasurementsCompleteRunnable:Runnable
			{
				private SegmentationProgressListener enclosingInstance;
				
				public MeasurementsCompleteRunnable(SegmentationProgressListener enclosingInstance)
				{
					this.enclosingInstance = enclosingInstance;
				}
				
				public virtual void  run()
				{
					enclosingInstance.enclosingInstance.measurementsComplete();
				}
			}
			
			public class StartCompareRunnable:Runnable
			{
				private SegmentationProgressListener enclosingInstance;
				
				public StartCompareRunnable(SegmentationProgressListener enclosingInstance)
				{
					this.enclosingInstance = enclosingInstance;
				}
				
				public virtual void  run()
				{
					// Continues from the reference to the first compare series.
					enclosingInstance.enclosingInstance.startCompare();
				}
			}
			
			public class NextCompareRunnable:Runnable
			{
				private SegmentationProgressListener enclosingInstance;
				
				public NextCompareRunnable(SegmentationProgressListener enclosingInstance)
				{
					this.enclosingInstance = enclosingInstance;
				}
				
				public virtual void  run()
				{
					// Continues from one compare series to the next, or completes the run.
					enclosingInstance.enclosingInstance.startCompare();
				}
			}
		}
		
		public class ReferenceDataViewListener:DataSource.ChangeListener
		{
			private SegmentControlsCore enclosingInstance;
			
			public ReferenceDataViewListener(SegmentControlsCore enclosingInstance)
			{
				this.enclosingInstance = enclosingInstance;
			}
			
			public virtual void  occurred(DataSource dataSource, DataSource.ChangeEvent changeEvent)
			{
				// A reference change reconfigures, clears any report of a known type and scrolls
				// the compare viewer to the first contour.
				enclosingInstance.Reconfigure();
				enclosingInstance.cleanReport();
				enclosingInstance.scrollToContour();
			}
		}
		
		public class CompareDataViewListener:DataSource.ChangeListener
		{
			private SegmentControlsCore enclosingInstance;
			
			public CompareDataViewListener(SegmentControlsCore enclosingInstance)
			{
				this.enclosingInstance = enclosingInstance;
			}
			
			public virtual void  occurred(DataSource dataSource, DataSource.ChangeEvent changeEvent)
			{
				// Reconnects the overlay for the newly shown compare series only while overlays
				// are displayed.
				if (enclosingInstance.m_displayOverlays)
				{
					enclosingInstance.connectOverlayDataView();
				}
				enclosingInstance.scrollToContour();
			}
		}
	}
}
