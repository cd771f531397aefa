/*
 * Drives the lesion controls panel: it wires the panel's ports to a model data set, viewers, an
 * input data source, a lesion manager, an interaction scheme, measure controls, a product and a
 * layer manager, and reacts to changes on each. Port and change listeners store the connected
 * objects in fields and mostly end in updateCurrentLesion, which picks the current lesion from the
 * active interaction and layer and resets the UI. calculateMeasurements walks every data view that
 * holds RECIST, crosshair, non-target or contour annotations. It writes one result set per view
 * into the product's "LesionData" report node and then marks the "ReportData" node with reportType
 * 4. cleanReports later looks for that mark and clears the old results when the model, the input
 * or its data changes.
 */
using System;
using System.Reflection;
using System.Text;
using java.text;
using java.util;
using lornevia.application.core.interfaces;
using lornevia.application.core.utilities;
using lornevia.application.data.utilities;
using lornevia.application.imaging.interactors;
using lornevia.application.imaging.utilities;
using lornevia.application.mirror.data;
using lornevia.application.mirror.data.comparators;
using lornevia.application.mirror.imaging.interactors;
using lornevia.application.mirror.imaging.utilities;
using lornevia.application.mirror.ui.layercontrols;
using lornevia.application.mirror.ui.measurecontrols;
using lornevia.application.ui.progressbar;
using lornevia.core;
using lornevia.data;
using lornevia.data.model;
using lornevia.imaging;
using lornevia.imaging.viewer;
using lornevia.util;

namespace lornevia.application.mirror.ui.lesioncontrols
{
	public partial class LesionControlsCore : LesionControls
	{
		/// <summary>
		/// Annotation type codes passed to LesionManager and Measurement. getGraphicAnnotationType
		/// maps interaction names to the RECIST, crosshair and non-target codes, and
		/// appendLesionMeasurementResult uses them to choose the target set; TYPE_CONTOUR is only
		/// handed to Measurement for volumes.
		/// </summary>
		private const int TYPE_CONTOUR						= 2;
		private const int TYPE_RECIST						= 5;
		private const int TYPE_CROSSHAIR					= 7;
		private const int TYPE_NON_TARGET					= 9;

		/// <summary>
		/// Tags read from presentation nodes (annotation groups, their layer id, their annotations,
		/// contour numbers) and from the product's report tree (child list, child name), plus the
		/// viewer currency cell index and the image attribute that getCalibrationUnits checks.
		/// </summary>
		private const int TAG_GRAPHIC_ANNOTATION_GROUP		= 0x00700001;
		private const int TAG_GRAPHIC_LAYER					= 0x00700002;
		private const int TAG_GRAPHIC_ANNOTATION			= 0x00700009;
		private const int TAG_CONTOUR_NUMBER				= 0x2001109B;
		private const int TAG_SHARED_FUNCTIONAL_GROUPS		= 0x20075101;
		private const int TAG_CHILD							= 0x40075006;
		private const int TAG_CHILD_NAME					= 0x40075000;
		private const int TAG_CELL_INDEX					= 0x4007500C;

		/// <summary>
		/// Port table handed to PortalImpl; the constructor attaches one listener to each of these
		/// roles. The viewer port is the only collective one, so several viewers can be wired at
		/// once and are collected in viewerList.
		/// </summary>
		private static readonly Port.Definition[] PORT_DEFINITIONS = new Port.Definition[] {
			new Port.Definition(LesionControls.MODEL, typeof(DataSet), Port.SINGULAR, 0),
			new Port.Definition(LesionControls.VIEWER, typeof(Viewer), Port.COLLECTIVE, 0),
			new Port.Definition(LesionControls.INPUT, typeof(DataSource), Port.SINGULAR, 0),
			new Port.Definition(LesionControls.LESIONMANAGER, typeof(LesionManager), Port.SINGULAR, 0),
			new Port.Definition(LesionControls.INTERACTIONSCHEME, typeof(InteractionScheme), Port.SINGULAR, 0),
			new Port.Definition(LesionControls.MEASURECONTROLS, typeof(MeasureControls), Port.SINGULAR, 0),
			new Port.Definition("#ProductPort", typeof(IResponseProduct), Port.SINGULAR, 0),
			new Port.Definition(LesionControls.LAYERMANAGER, typeof(LayerManager), Port.SINGULAR, 0) };

		private lornevia.application.core.interfaces.Logger logger;
		/// <summary>
		/// Every viewer connected on the viewer port, in connection order; getDataViews scans it
		/// when lesions are not 2D.
		/// </summary>
		private ArrayList viewerList;
		private LesionManager lesionManager;
		/// <summary>
		/// Progress data set, created lazily by updateProgress on first use.
		/// </summary>
		private DataSet m_progressDataSet;
		/// <summary>
		/// Viewer whose first data view is tracked; set by updateCurrentViewer and cleared when
		/// that viewer is disconnected.
		/// </summary>
		private Viewer currentViewer;
		/// <summary>
		/// While non-null, dataViewChanged is registered on this view, so any change refreshes the
		/// current lesion.
		/// </summary>
		private DataView currentDataView;
		/// <summary>
		/// Only created when the model's lesions2d flag is off; its listener refreshes the current
		/// lesion on index changes.
		/// </summary>
		private DataIndexer currentIndexer;
		private InteractionScheme interactionScheme;
		private DataSource inputDataSource;
		/// <summary>
		/// True only while calculateMeasurements runs; exposed through isCalculating.
		/// </summary>
		private bool calculating;
		/// <summary>
		/// Series date/time ordering used by PartitionComparator when sorting partitions.
		/// </summary>
		private ComparatorDateTime seriesDateTimeComparator;
		private MeasureControls measureControls;
		private LayerManager layerManager;
		private readonly LesionControlsUI ui;
		private MirrorContext mirrorContext;
		private IResponseProduct product;
		private readonly ImagingContext imagingContext;
		private readonly PortalImpl portal;
		/// <summary>
		/// Cached "#ReportPage" child of the product model; getData fills it the first time it is
		/// found and reuses it after that without searching the product again.
		/// </summary>
		private DataSet reportPageData;

		private Portal.Listener modelPortSink;
		private Portal.Listener productPortSink;
		private Portal.Listener viewerPortSink;
		private Portal.Listener lesionManagerPortSink;
		private Portal.Listener interactionSchemePortSink;
		private Portal.Listener measureControlsPortSink;
		/// <summary>
		/// Holds the connected model data set; ModelPortListener sets and clears it, and modelSink
		/// receives its attribute changes.
		/// </summary>
		private readonly DataSentry model;
		private readonly StateChangeListener modelSink;
		private readonly StateChangeListener interactionSchemeChanged;
		private readonly StateChangeListener viewerChangeListener;
		private Portal.Listener inputPortSink;
		private Portal.Listener layerManagerPortSink;
		private readonly StateChangeListener layerManagerModelSink;
		public DataSource.ChangeListener inputDataSourceChanged;
		public DataSource.ChangeListener dataViewChanged;
		private LesionManager.Listener lesionChanged;
		private readonly DataIndexer.ChangeListener indexerChanged;
		private Comparator partitionComparator;

		/// <summary>
		/// Every listener object is built before any port gets its listener, so a connection made
		/// later always finds its handler ready. The portal is built over the ui cast to Portal,
		/// and the imaging context is bound by name from ContextBroker.
		/// </summary>
		public LesionControlsCore(LesionControlsUI ui)
		{
			viewerList					= new ArrayList();
			modelPortSink            	= new ModelPortListener(this);
			productPortSink				= new ProductPortListener(this);
			viewerPortSink				= new ViewerPortListener(this);
			lesionManagerPortSink		= new LesionManagerPortListener(this);
			interactionSchemePortSink	= new InteractionSchemePortListener(this);
			measureControlsPortSink		= new MeasureControlsPortListener(this);

			model 						= new DataDomainSentry(new ModelQualifier(this));
			modelSink 					= new ModelChangeListener(this);
			interactionSchemeChanged	= new InteractionSchemeChangeListener(this);
			viewerChangeListener		= new ViewerChangeListener(this);
			inputPortSink				= new InputPortListener(this);
			layerManagerPortSink		= new LayerManagerPortListener(this);
			layerManagerModelSink		= new LayerManagerModelChangeListener(this);
			inputDataSourceChanged		= new InputDataSourceChangeListener(this);
			dataViewChanged				= new DataViewChangeListener(this);
			lesionChanged				= new LesionChangeListener(this);
			indexerChanged				= new IndexerChangeListener(this);
			partitionComparator			= new PartitionComparator(this);
			this.ui          			= ui;
			// A non-null ui that is not a Portal makes this cast throw InvalidCastException, so
			// the ui passed in must also implement Portal.
			portal           			= new PortalImpl((Portal)(this.ui),PORT_DEFINITIONS);
			imagingContext				= (ImagingContext)(ContextBroker.bindToObject("#ImagingContext"));

			// Each port listener runs its connected handler when something is wired to that role
			// and its disconnected handler when it is removed.
			portal.port("#ModelPort").addListener(modelPortSink);
			portal.port("#ViewerPort").addListener(viewerPortSink);
			portal.port("#InputPort").addListener(inputPortSink);
			portal.port("#LesionManagerPort").addListener(lesionManagerPortSink);
			portal.port("#InteractionSchemePort").addListener(interactionSchemePortSink);
			portal.port("#MeasureControlsPort").addListener(measureControlsPortSink);
			portal.port("#ProductPort").addListener(productPortSink);
			portal.port("#LayerManagerPort").addListener(layerManagerPortSink);

			// model changes after connection are routed to ModelChangeListener, which mirrors the
			// checks done in ModelPortListener.connected.
			model.addListener(modelSink);
			logger						= Log.getLogger(this);
			seriesDateTimeComparator	= new ComparatorDateTime();
			reportPageData				= null;
		}


		/// <summary>
		/// The Portal members from here to removeListener forward directly to the PortalImpl built
		/// in the constructor.
		/// </summary>
		public virtual Iterator ports()
		{

			return this.portal.ports();
		}//ports


		public virtual Port port(String name)
		{

			return this.portal.port(name);
		}//port


		public virtual void addPort(Port.Definition defn)
		{

			this.portal.addPort(defn);
		}//addPort


		public virtual bool containsPort(String role)
		{

			return this.portal.containsPort(role);
		}//containsPort


		public virtual void clear()
		{

			this.portal.clear();
		}//clear


		public virtual void addListener(Portal.Listener listener)
		{

			this.portal.addListener(listener);
		}//addListener


		public virtual void removeListener(Portal.Listener listener)
		{

			this.portal.removeListener(listener);
		}//removeListener


		/// <summary>
		/// Reads the data set wired to the first pin of the model port; returns null when nothing
		/// is connected.
		/// </summary>
		public virtual DataSet getModel()
		{

			Port p = port("#ModelPort");  

			DataSet model = p.count() > 0 ? ((DataSet)(p.pin(0).wire())) : null;

			return model;
		}//getModel


		/// <summary>
		/// Passing the data set already connected does nothing. Otherwise the old model is
		/// disconnected before the new one is connected, so the port holds one data set, and each
		/// step fires ModelPortListener; passing null only disconnects.
		/// </summary>
		public virtual void setModel(DataSet model)
		{
			DataSet old_model = getModel();

			if (old_model == model)
				return;

			if (old_model != null)
			{

				port("#ModelPort").disconnect(old_model);
			}


			if (model != null)
				port("#ModelPort").connect(model);
		}//setModel


		/// <summary>
		/// A negative cellIndex is ignored entirely, so currentViewer stays as it was. Otherwise
		/// the viewer becomes current, and its first data view replaces the tracked one only if it
		/// is a different object; only then are listeners swapped and the current lesion
		/// recomputed.
		/// </summary>
		public virtual void updateCurrentViewer(Viewer viewer, int cellIndex)
		{
			if (cellIndex >= 0)
			{
				bool update = false;

				// currentViewer has to be assigned before getDataView, which reads it.
				currentViewer = viewer;
				DataView newDataView = getDataView(cellIndex);

				//Check to see whether we are dealing with images or 3d volumes

				bool lesions2d = getModel().getIntAt(LesionControls.Model.lesions2d, 0, 1) == 1;

				// Same data view as before: no listener is rebound and the current lesion is left
				// alone.
				if (currentDataView != newDataView)
				{

					if (currentDataView != null)
					{

						if (!lesions2d)
						{

							// In 3D mode an indexer was created together with the old data view,
							// so it is released with it.
							currentIndexer.removeListener();
							currentIndexer = null;
						}

						currentDataView.removeListener(dataViewChanged);
						currentDataView = null;
					}


					if (newDataView != null)
					{

						// Registering dataViewChanged means any later change to this view triggers
						// updateCurrentLesion.
						newDataView.addListener(dataViewChanged);
						currentDataView = newDataView;

						if (!lesions2d)
						{

							// The indexer watches the viewer and calls IndexerChangeListener,
							// which also refreshes the current lesion.
							currentIndexer = new DataIndexer(viewer);
							currentIndexer.addListener(indexerChanged);
						}
					}

					update = true;
				}


				if (update)
					updateCurrentLesion();
			}
		}//updateCurrentViewer	


		/// <summary>
		/// cellIndex is only tested for sign: any index of 0 or more returns the first data view of
		/// currentViewer, so indexes 3 and 0 give the same view; a negative index returns null.
		/// </summary>
		public virtual DataView getDataView(int cellIndex)
		{

			DataView dataView = null;

			if (cellIndex >= 0)
			{
				dataView = ImageUtils.getFirstDataView(currentViewer);
			}

			return dataView;
		}//getDataView


		/// <summary>
		/// Two-stage lookup. First, if not cached yet, the product model's child list is searched
		/// for the child named "#ReportPage". Then that node's TAG_CHILD sequence is searched for a
		/// child whose TAG_CHILD_NAME equals name. For example, getData("LesionData") returns the
		/// node that calculateMeasurements fills. The result is null when there is no product, no
		/// report page or no matching child.
		/// </summary>
		private DataSet getData(String name)
		{
			DataSet data = null;

			if (reportPageData == null && product != null)
			{

				DataSet dataSet = ((Actor)product).getModel();

				if (dataSet != null && dataSet.contains(Product.Model.child) == true)
				{

					SequenceAttribute seq = (SequenceAttribute)dataSet.get(Product.Model.child);

					Iterator it = seq.iterator();
					while (it.hasNext())
					{

						DataSet d = (DataSet)it.next();

						if (d.getStringAt(Product.Model.Child.childName, 0, "").Equals("#ReportPage"))
						{

							reportPageData = d;
							break;
						}
					}//while
				}//if
			}//if

			if (reportPageData != null && reportPageData.contains(TAG_CHILD) == true)
			{

				SequenceAttribute seq = (SequenceAttribute)reportPageData.get(TAG_CHILD);

				Iterator it = seq.iterator();
				while (it.hasNext())
				{

					DataSet d = (DataSet)it.next();

					if (d.getStringAt(TAG_CHILD_NAME, 0, "").Equals(name))
					{

						data = d;
						break;
					}
				}//while
			}//if

			return data;
		}//getData


		/// <summary>
		/// Clears measurements written by an earlier calculateMeasurements. Only a "ReportData"
		/// node whose reportType is 4, the value measurementCalculated writes, triggers this: the
		/// LesionData children are removed and reportType is set to -1, so a second call finds
		/// nothing to do. It is called when the input port connects or disconnects, when the input
		/// data changes and when the model asks to reconfigure.
		/// </summary>
		private void cleanReports()
		{

			DataSet dataNode = getData("ReportData");

			if (dataNode != null)
			{

				int reportType = dataNode.getIntAt(MirrorDictionary.Attributes.reportType, 0, - 1);

				if (reportType == 4)
				{

					// delete old measurements..

					DataSet lesionData = getData("LesionData");

					if (lesionData != null && lesionData.contains(TAG_CHILD) == true)
					{

						lesionData.remove(TAG_CHILD);
					}

					dataNode.setAt(MirrorDictionary.Attributes.reportType, 0, - 1);
				}
			}
		}//cleanReports



		public virtual bool isCalculating()
		{

			return calculating;
		}//isCalculating


		/// <summary>
		/// Rebuilds the LesionData report from scratch. It clears the old children, finds the views
		/// that carry measurements, and copies identifying attributes from the first view's source
		/// (or the first series of the mirror context) into the report. It then adds one result
		/// child per measured view and finally marks ReportData through measurementCalculated. With
		/// no LesionData node it only logs an error.
		/// </summary>
		public virtual void calculateMeasurements()
		{

			calculating = true;


			DataSet dataSet = getReportDataSet();

			if (dataSet != null)
			{
				String layerId					= getLayerId();

				String userName						= layerManager.getActiveUserName();
				// The non-target layer is looked up by the layer manager's non-target layer name
				// for the active user; this id replaces the user name when non-target lesions are
				// queried.
				String nonTargetLayerId						= layerManager.getLayerId(layerManager.getNonTargetLayerName(), userName);

				// Old results are dropped first so repeated runs do not accumulate children.
				dataSet.remove(TAG_CHILD);


				// This set is replaced by a fresh one for each view in the loop below.
				DataSet resultDataSet			= ContextBroker.infospace().createDataSet(lornevia.data.Config.Element);



				// Holds only views with at least one RECIST, crosshair, contour or non-target
				// annotation (see hasMeasurements).
				ArrayList dataViews				= getDataViews(userName, nonTargetLayerId);

				DataNode sourceSeries			= null;

				// The report's identifying attributes come from the first measured view's source
				// series; with no measured view, the first series of the mirror context is used
				// instead.
				if (dataViews.size() > 0)
				{

					DataView dataView				= (DataView)dataViews.get(0);
					DataNode image					= dataView.image(new DataPoint(0));
					sourceSeries					= DataModelUtil.getSourceSeriesFromImage(image);
				}
				else
				{

					List seriesList				= mirrorContext.seriesList();
					if (seriesList.size() > 0)
					{

						sourceSeries				= (DataNode)seriesList.get(0);
					}

				}//if

				// Without any source series nothing is written to the report, but
				// measurementCalculated still runs below.
				if (sourceSeries != null)
				{

					// The source node is the series' grandparent (series, then study, then
					// source); four of its attributes are copied to the report with "" as default,
					// followed by the active layer id.
					DataNode study					= sourceSeries.getParent();
					DataNode source					= study.getParent();
					dataSet.setAt(0x00100010, 0, source.getStringAt(0x00100010, 0, ""));
					dataSet.setAt(0x00100020, 0, source.getStringAt(0x00100020, 0, ""));
					dataSet.setAt(0x00100040, 0, source.getStringAt(0x00100040, 0, ""));
					dataSet.setAt(0x00100030, 0, source.getStringAt(0x00100030, 0, ""));
					dataSet.setAt(MirrorDictionary.Attributes.activeLayer, 0, layerId);

					if (layerManager != null)
					{

						dataSet.setAt(MirrorDictionary.Attributes.activeLayerName, 0, layerManager.getActiveLayerName());
						dataSet.setAt(MirrorDictionary.Attributes.activeUserName, 0, layerManager.getActiveUserName());
					}


					// One result set per measured view carries study and series attributes plus
					// the calibration units. generateMeasurementData fills it and attaches it to
					// the report only when at least one measurement kind produced entries.
					for (int i = 0; i < dataViews.size(); i++)
					{

						DataView dataView								= (DataView)dataViews.get(i);

						DataNode image									= dataView.image(new DataPoint(0));
						sourceSeries									= DataModelUtil.getSourceSeriesFromImage(image);

						study										= sourceSeries.getParent();

						resultDataSet									= ContextBroker.infospace().createDataSet(lornevia.data.Config.Element);
						resultDataSet.setAt(0x00080020, 0, study.getStringAt(0x00080020, 0, ""));
						resultDataSet.setAt(0x00081030, 0, study.getStringAt(0x00081030, 0, ""));
						resultDataSet.setAt(0x00080080, 0, study.getStringAt(0x00080080, 0, ""));
						resultDataSet.setAt(0x00080090, 0, study.getStringAt(0x00080090, 0, ""));
						resultDataSet.setAt(0x0008103E, 0, sourceSeries.getStringAt(0x0008103E, 0, ""));
						resultDataSet.setAt(0x0020000E, 0, sourceSeries.getStringAt(0x0020000E, 0, ""));
						resultDataSet.setAt(MirrorDictionary.Attributes.calibrationUnits, 0, getCalibrationUnits(dataView));

						generateMeasurementData(dataView, userName, nonTargetLayerId, resultDataSet, dataSet);
					}//for
				}//if

				// Sets reportType 4 on ReportData, which is the mark cleanReports looks for.
				measurementCalculated();
			}//if

			else
			{

				logger.error("Cannot find dataset for lesion measurements!");
			}

			calculating = false;
		}//calculateMeasurements


		/// <summary>
		/// The fourth argument receives the measurement sets and is then added as a TAG_CHILD of
		/// the fifth. RECIST, crosshair and contour lookups use the user name, while non-target
		/// lookups use the non-target layer id. measured becomes true as soon as any kind yields
		/// entries.
		/// </summary>
		private void generateMeasurementData(DataView dataView, String userName, String nonTargetLayerId, DataSet reportPageDataSet, DataSet resultDataSet)
		{

			bool measured = false;


			if (hasRecists(dataView, userName))
			{

				List identifiers			= new ArrayList();
				List totals					= new ArrayList();
				List ids					= new ArrayList();
				List values					= new ArrayList();
				// calculateLesion fills four parallel lists with one entry per view from
				// getDataviews (one per image for MPR input, otherwise one).
				calculateLesion(dataView, userName, TYPE_RECIST, identifiers, totals, ids, values);

				// identifiers always gets one entry per view from getDataviews (a single null for
				// non-MPR input), so this holds even when no annotation matched, and such entries
				// become measurement sets without totals or ids.
				if (identifiers.size() > 0)
				{

					appendLesionMeasurementResult(reportPageDataSet, TYPE_RECIST, identifiers, totals, ids, values);
					measured			= true;
				}//if
			}//if


			if (hasCrosshairs(dataView, userName))
			{

				List identifiers			= new ArrayList();
				List totals					= new ArrayList();
				List ids					= new ArrayList();
				List values					= new ArrayList();
				calculateLesion(dataView, userName, TYPE_CROSSHAIR, identifiers, totals, ids, values);

				if (identifiers.size() > 0)
				{

					appendLesionMeasurementResult(reportPageDataSet, TYPE_CROSSHAIR, identifiers, totals, ids, values);
					measured			= true;
				}//if
			}//if


			if (hasNonTargetLesions(dataView, nonTargetLayerId))
			{

				List identifiers			= new ArrayList();
				List totals					= new ArrayList();
				List ids					= new ArrayList();
				List values					= new ArrayList();
				// For non-target lesions the layer id is passed where calculateLesion expects a
				// user name.
				calculateLesion(dataView, nonTargetLayerId, TYPE_NON_TARGET, identifiers, totals, ids, values);

				if (identifiers.size() > 0)
				{

					appendLesionMeasurementResult(reportPageDataSet, TYPE_NON_TARGET, identifiers, totals, ids, values);
					measured			= true;
				}//if
			}//if

			if (hasContours(dataView, userName))
			{

				List identifiers			= new ArrayList();
				List totals					= new ArrayList();
				List ids					= new ArrayList();
				List values					= new ArrayList();
				// Contours are measured as volumes; the lists have the same parallel shape as for
				// lesions.
				calculateVolume(dataView, userName, identifiers, totals, ids, values);

				if (identifiers.size() > 0)
				{

					appendVolumeMeasurementResult(reportPageDataSet, identifiers, totals, ids, values);
					measured			= true;
				}
			}//if

			if (measured == true)
			{

				// Attaches the filled set under TAG_CHILD of the other set passed in.
				resultDataSet.add(TAG_CHILD, reportPageDataSet);
			}//if
		}//generateMeasurementData


		/// <summary>
		/// Walks the four parallel lists in step and builds one MeasurementSet per entry: setId
		/// from the identifier, total, indexed ids and the value strings, each skipped when its
		/// entry is null. For example, two MPR views give two sets with their view names as setId.
		/// RECIST entries go to recistSet, crosshair entries to crosshairSet, and any other type to
		/// nonTargetSet.
		/// </summary>
		private void appendLesionMeasurementResult(DataSet reportDataSet, int graphicAnnotationType, List identifiers, List totals, List ids, List values)
		{

			ListIterator it1 = identifiers.listIterator();
			ListIterator it2 = totals.listIterator();
			ListIterator it3 = ids.listIterator();
			ListIterator it4 = values.listIterator();

			// The other three iterators advance once per identifier, so the lists must have equal
			// length; the calculate methods keep them aligned by adding nulls for views without
			// results.
			while (it1.hasNext())
			{

				DataSet dataSet				= ContextBroker.infospace().createDataSet(LesionControls.Model.MeasurementSet.Name);

				String identifier			= (String)it1.next();

				if (identifier != null)
				{

					dataSet.set(LesionControls.Model.MeasurementSet.setId, identifier);
				}//if

				java.lang.Double total		= (java.lang.Double)it2.next();

				if (total != null)
				{

					dataSet.setAt(LesionControls.Model.MeasurementSet.total, 0, total.doubleValue());
				}//if

				List id						= (List)it3.next();

				if (id != null)
				{

					// Lesion ids are written at indices 0 to n-1 of the ids attribute in list
					// order.
					for (int j = 0; j < id.size(); j++)
					{

						dataSet.setAt(LesionControls.Model.MeasurementSet.ids, j, (String)id.get(j));
					}
				}//if

				List value					= (List)it4.next();

				// Values are stored as one String array; entries may be formatted numbers, "-" for
				// volumes without a value, or null for non-target lesions.
				if (value != null) dataSet.set(LesionControls.Model.MeasurementSet.values, (String[])value.toArray(new String[0]));

				if (graphicAnnotationType == TYPE_RECIST)
					reportDataSet.add(LesionControls.Model.recistSet, dataSet);
				else
					if (graphicAnnotationType == TYPE_CROSSHAIR)
					reportDataSet.add(LesionControls.Model.crosshairSet, dataSet);
				else
					reportDataSet.add(LesionControls.Model.nonTargetSet, dataSet);
			}//while
		}//appendLesionMeasurementResult


		/// <summary>
		/// Same walk as appendLesionMeasurementResult, but every set goes to volumeSet.
		/// </summary>
		private void appendVolumeMeasurementResult(DataSet reportDataSet, List identifiers, List totals, List ids, List values)
		{

			ListIterator it1 = identifiers.listIterator();
			ListIterator it2 = totals.listIterator();
			ListIterator it3 = ids.listIterator();
			ListIterator it4 = values.listIterator();

			while (it1.hasNext())
			{

				DataSet dataSet				= ContextBroker.infospace().createDataSet(LesionControls.Model.MeasurementSet.Name);

				String identifier			= (String)it1.next();

				if (identifier != null)
				{

					dataSet.set(LesionControls.Model.MeasurementSet.setId, identifier);
				}//if

				java.lang.Double total		= (java.lang.Double)it2.next();

				if (total != null)
				{

					dataSet.setAt(LesionControls.Model.MeasurementSet.total, 0, total.doubleValue());
				}//if

				List id						= (List)it3.next();

				if (id != null)
				{

					for (int j = 0; j < id.size(); j++)
					{

						dataSet.setAt(LesionControls.Model.MeasurementSet.ids, j, (String)id.get(j));
					}
				}//if

				List value					= (List)it4.next();

				if (value != null) dataSet.set(LesionControls.Model.MeasurementSet.values, (String[])value.toArray(new String[0]));

				reportDataSet.add(LesionControls.Model.volumeSet, dataSet);
			}//while
		}//appendVolumeMeasurementResult


		/// <summary>
		/// Finds the "LesionData" child of the product's "#ReportPage" node by index, without using
		/// the reportPageData cache. The search stops at the first "#ReportPage" even if it has no
		/// LesionData. Returns null when there is no product or no match.
		/// </summary>
		private DataSet getReportDataSet()
		{

			DataSet reportDataSet = null;

			if (product != null)
			{

				DataSet result = ((Actor)product).getModel();

				for (int i = 0; i < result.sizeOf(lornevia.application.core.interfaces.Product.Model.child, 0); i++)
				{

					DataSet dataSet	= result.getDataSetAt(lornevia.application.core.interfaces.Product.Model.child, i);

					if (dataSet.getStringAt(lornevia.application.core.interfaces.Product.Model.Child.childName, 0, "").Equals("#ReportPage"))
					{

						for (int j = 0; j < dataSet.sizeOf(TAG_CHILD, 0); j++)
						{

							DataSet reportPageDataSet	= dataSet.getDataSetAt(TAG_CHILD, j);

							if (reportPageDataSet.getStringAt(TAG_CHILD_NAME, 0, "").Equals("LesionData"))
							{

								reportDataSet			= reportPageDataSet;
								break;
							}//if
						}//for

						break;
					}//if
				}//for
			}//if

			return reportDataSet;
		}//getReportDataSet



		/// <summary>
		/// Selects the ReportData element of the product model by path and sets reportType 4 on the
		/// first match; without a product it does nothing.
		/// </summary>
		private void measurementCalculated()
		{

			if (product != null)
			{

				DataEntity[] report							= ((Actor)product).getModel().select("//config:element/config:Element[config:name='ReportData']");
				DataSet first								= ((DataSet)report[0]);
				first.setAt(MirrorDictionary.Attributes.reportType, 0, 4);
			}//if
		}//measurementCalculated


		/// <summary>
		/// Scans every presentation of the view. Groups whose layer owner differs from userName
		/// (ignoring case) or that have no annotations are skipped, and only the first annotation
		/// of each remaining group is tested with ContourUtils.isContour. Returns true at the first
		/// contour found.
		/// </summary>
		private bool hasContours(DataView dataView, String userName)
		{

			for (int h = 0; h < dataView.length(0); h++)
			{

				DataNode dataNode				= dataView.presentation(new DataPoint(h));

				for (int i = 0; i < dataNode.sizeOf(TAG_GRAPHIC_ANNOTATION_GROUP, 0); i++)
				{

					DataSet graphicAnnotationGroup	= dataNode.getDataSetAt(TAG_GRAPHIC_ANNOTATION_GROUP, i);
					String layerId					= graphicAnnotationGroup.getStringAt(TAG_GRAPHIC_LAYER, 0, "");

					if (userName.Equals(layerManager.getUserInfo(layerId), StringComparison.OrdinalIgnoreCase) == false || graphicAnnotationGroup.sizeOf(TAG_GRAPHIC_ANNOTATION, 0) == 0)
						continue;

					DataSet annotation				= graphicAnnotationGroup.getDataSetAt(TAG_GRAPHIC_ANNOTATION, 0);

					if (ContourUtils.isContour(graphicAnnotationGroup, annotation) == true)
						return true;
				}
			}

			return false;
		}//hasContours


		private bool hasRecists(DataView dataView, String userName)
		{
			// RECIST and crosshair checks ask the lesion manager per user; non-target checks count
			// lesion ids on the given layer instead.
			return lesionManager.hasLesionsForUser(dataView, userName, TYPE_RECIST) == true ? true : false;
		}//hasRecists


		private bool hasCrosshairs(DataView dataView, String userName)
		{
			return lesionManager.hasLesionsForUser(dataView, userName, TYPE_CROSSHAIR) == true ? true : false;
		}//hasCrosshairs


		private bool hasNonTargetLesions(DataView dataView, String layerId)
		{
			return lesionManager.getLesionIds(dataView, layerId, TYPE_NON_TARGET).size() > 0 ? true : false;
		}//hasNonTargetLesions


		/// <summary>
		/// Rejects a lesion number already in use for the current layer and annotation type. For
		/// example, with existing ids "1" and "3", asking for 3 shows a warning and resets to the
		/// first lesion, while asking for 2 passes it on to the lesion manager. Nothing happens
		/// without a current viewer and data view.
		/// </summary>
		public virtual void setCurrentLesion(int currentLesion)
		{

			if (currentViewer == null || currentDataView == null)
				return;

			String currentInteraction = interactionScheme.getCurrentInteraction();
			int graphicAnnotationType = getGraphicAnnotationType(currentInteraction);
			String layerId = getLayerId(currentInteraction);


			ArrayList lesionList			= lesionManager.getLesionList(currentViewer, layerId, graphicAnnotationType);

			for (int i = 0; i < lesionList.size(); i++)
			{

				String temp					= (String)lesionList.get(i);
				// Int32.Parse throws FormatException for an entry that is not a plain integer.
				int lesionId				= System.Int32.Parse(temp);

				if (currentLesion == lesionId)
				{
					LocaleResourceManager stringResourcesManager = (LocaleResourceManager)ContextBroker.bindToObject("#LocaleResourceManager");

					String ellipseErrorMessage = "";
					// The type text defaults to "" for interactions that map to no annotation
					// type.
					if (graphicAnnotationType == TYPE_RECIST)
					{
						ellipseErrorMessage					= stringResourcesManager.getStringResource(Assembly.GetExecutingAssembly(), "lornevia.application.mirror.ui.lesioncontrols.resources.UIlesioncontrolsRes", "RecistText");
					}
					else if (graphicAnnotationType == TYPE_CROSSHAIR)
					{
						ellipseErrorMessage					= stringResourcesManager.getStringResource(Assembly.GetExecutingAssembly(), "lornevia.application.mirror.ui.lesioncontrols.resources.UIlesioncontrolsRes", "CrosshairText");
					}
					else if (graphicAnnotationType == TYPE_NON_TARGET)
					{
						ellipseErrorMessage					= stringResourcesManager.getStringResource(Assembly.GetExecutingAssembly(), "lornevia.application.mirror.ui.lesioncontrols.resources.UIlesioncontrolsRes", "NonTargetLesionText");
					}


					String lesionErrorMessage				= stringResourcesManager.getStringResource(Assembly.GetExecutingAssembly(), "lornevia.application.mirror.ui.lesioncontrols.resources.UIlesioncontrolsRes", "LesionMsg");
					// The warning text takes the type text as argument 0 and the requested number
					// as argument 1.
					lesionErrorMessage											= String.Format(lesionErrorMessage, new object[]{ellipseErrorMessage, currentLesion.ToString()});
					UiUtils.displayWarning(lesionErrorMessage);

					updateCurrentLesion();
					return;
				}//if
			}//for


			lesionManager.setCurrentLesion(currentLesion);

		}//setCurrentLesion


		/// <summary>
		/// Needs a current viewer, data view, lesion manager and interaction scheme, otherwise
		/// returns silently. For a lesion-drawing interaction the first lesion id on the matching
		/// layer becomes current; any other interaction sets 0. Most change listeners end here, and
		/// it always finishes by resetting the UI.
		/// </summary>
		public virtual void updateCurrentLesion()
		{

			if (currentViewer == null || currentDataView == null || lesionManager == null || interactionScheme == null)
				return;

			String currentInteraction	= interactionScheme.getCurrentInteraction();
			int graphicAnnotationType	= getGraphicAnnotationType(currentInteraction);

			int currentLesion;

			if (graphicAnnotationType > -1)
			{

				String layerId			= getLayerId(currentInteraction);
				currentLesion		= lesionManager.getFirstLesionId(currentViewer, layerId, graphicAnnotationType);
			}

			else
			{

				currentLesion		= 0;
			}


			lesionManager.setCurrentLesion(currentLesion);


			if (ui != null)
			{

				ui.Reset();
			}

		}//updateCurrentLesion


		/// <summary>
		/// For an interaction with no annotation type, -1 is passed to the lesion manager; without
		/// a lesion manager the maximum is 0.
		/// </summary>
		public virtual int getMaximumLesions()
		{

			if (lesionManager != null)
			{

				String currentInteraction	= interactionScheme.getCurrentInteraction();
				int graphicAnnotationType	= getGraphicAnnotationType(currentInteraction);

				return lesionManager.getMaximumLesions(graphicAnnotationType);
			}//if

			return 0;
		}//getMaximumLesions


		public virtual int getCurrentLesion()
		{

			if (lesionManager != null)
			{

				return lesionManager.getCurrentLesion();
			}//if

			return 0;
		}//getCurrentLesion


		/// <summary>
		/// Collects every partition of every study in the mirror context and sorts them by series
		/// date/time through PartitionComparator.
		/// </summary>
		private ArrayList getPartitions()
		{

			ArrayList partitions   = new ArrayList();
			Iterator iter          = mirrorContext.studies().iterator();

			while (iter.hasNext())
			{

				Study study			= (Study)iter.next();

				partitions.addAll(study.partitions());
			}

			Collections.sort(partitions, partitionComparator);


			return partitions;
		}//getPartitions


		/// <summary>
		/// Merges two ascending Integer lists into one ascending list, keeping a value once when
		/// both heads are equal. For example, [1,3,5] and [2,3,6] give [1,2,3,5,6]. Duplicates
		/// inside one list are all kept, and elements of list1 must be java.lang.Integer for the
		/// cast.
		/// </summary>
		private ArrayList mergeSortedIntegerLists(ArrayList list1, ArrayList list2)
		{

			ArrayList list	= new ArrayList();

			int index1		= 0;
			int index2		= 0;

			while (index1 < list1.size() && index2 < list2.size())
			{

				int value	= ((java.lang.Integer)list1.get(index1)).compareTo(list2.get(index2));

				if (0 == value)
				{

					list.add(list1.get(index1));

					index1++;
					index2++;
				}//if

				else
					if (value < 0)
				{

					list.add(list1.get(index1++));
				}//if

				else
				{

					list.add(list2.get(index2++));
				}//if
			}//while


			while (index1 < list1.size())
			{

				list.add(list1.get(index1++));
			}//while

			while (index2 < list2.size())
			{

				list.add(list2.get(index2++));
			}//while


			return list;
		}//mergeSortedIntegerLists

		/// <summary>
		/// Takes this panel's progress data set from the progress hub (see ProgressHub).
		/// </summary>
		private void createProgressDataSet()
		{
			m_progressDataSet = lornevia.application.mirror.ui.progress.ProgressHub.createProgressDataSet("LesionControls");
		}

		/// <summary>
		/// Creates the progress data set on first use. If creation yields null the update is
		/// dropped; otherwise message, total and count are written between beginUpdate and
		/// endUpdate.
		/// </summary>
		public virtual void updateProgress(String message, int total, int count)
		{

			if (m_progressDataSet == null)
			{

				createProgressDataSet();
			}

			if (m_progressDataSet != null)
			{

				m_progressDataSet.beginUpdate();

				m_progressDataSet.setAt(ProgressBar.Model.Progress.message, 0, message);
				m_progressDataSet.setAt(ProgressBar.Model.Progress.total, 0, total);
				m_progressDataSet.setAt(ProgressBar.Model.Progress.count, 0, count);

				m_progressDataSet.endUpdate();
			}//if
		}//updateProgress


		/// <summary>
		/// Both accessors return "" when no layer manager is connected.
		/// </summary>
		public virtual String getLayerId()
		{

			return layerManager != null ? layerManager.getActiveLayerId() : "";
		}//getLayerId


		public virtual String getUserName()
		{

			return layerManager != null ? layerManager.getActiveUserName() : "";
		}//getUserName


		/// <summary>
		/// Interaction names are compared ignoring case, so "RECIST.DrawTarget" gives TYPE_RECIST;
		/// any other name gives -1, which updateCurrentLesion treats as no lesion type.
		/// </summary>
		private int getGraphicAnnotationType(String currentInteraction)
		{

			if (currentInteraction.Equals("recist.drawtarget", StringComparison.OrdinalIgnoreCase))
			{

				return TYPE_RECIST;
			}
			else if (currentInteraction.Equals("crosshair.drawtarget", StringComparison.OrdinalIgnoreCase))
			{

				return TYPE_CROSSHAIR;
			}
			else if (currentInteraction.Equals("lesion.drawnontarget", StringComparison.OrdinalIgnoreCase))
			{

				return TYPE_NON_TARGET;
			}
			else
				return - 1;
		}//getGraphicAnnotationType


		/// <summary>
		/// The non-target interaction draws on the active non-target layer; every other interaction
		/// uses the active layer.
		/// </summary>
		private String getLayerId(String currentInteraction)
		{

			if (currentInteraction.Equals("lesion.drawnontarget", StringComparison.OrdinalIgnoreCase))
			{

				return layerManager != null ? layerManager.getActiveNonTargetLayerId() : "";
			}
			else
			{

				return this.getLayerId();
			}
		}//getLayerId


		/// <summary>
		/// Returns "mm" or "pixels". When the first image carries the shared functional groups tag
		/// and its source image has no pixel spacing, the result is "pixels" at once. Otherwise the
		/// resolved image's spacing is read through its presentation when there is one, else from
		/// the image alone. Null spacing gives "pixels"; if no image can be resolved, the result
		/// stays "mm".
		/// </summary>
		private String getCalibrationUnits(DataView dataView)
		{

			bool calibrationByFOV	= true;

			DataNode image			= dataView.image(new DataPoint(0));

			if (image.contains(TAG_SHARED_FUNCTIONAL_GROUPS))
			{

				DataView sourceDataView		= DataModelUtil.getSourceDataViewFromImage(image);

				if (sourceDataView != null && sourceDataView.length(0) > 0)
				{

					DataNode sourceImage	= sourceDataView.image(new DataPoint(0));

					if (ImagingUtility.getPixelSpacing(sourceImage, null) == null)
						return "pixels";
				}//if
			}


			image = DataModelUtil.getImageFromImage(image);

			if (image != null)
			{

				DataNode presentation	= dataView.presentation(image);

				if (presentation != null)
				{

					if (ImagingUtility.getPixelSpacing(image, presentation, null) == null)
					{

						calibrationByFOV = false;
					}
				}//if

				else
					if (ImagingUtility.getPixelSpacing(image, null) == null)
				{

					calibrationByFOV = false;
				}//if
			}//if


			return calibrationByFOV == true ? "mm" : "pixels";
		}//getCalibrationUnits


		/// <summary>
		/// Both helpers forward the control names to the UI and do nothing when there is none.
		/// </summary>
		private void disableControls(String[] controls)
		{

			if (ui != null)
			{

				ui.DisableControls(controls);
			}
		}//disableControls


		private void hideControls(String[] controls)
		{

			if (ui != null)
			{

				ui.HideControls(controls);
			}
		}//hideControls


		/// <summary>
		/// lesions2d defaults to 1 when the model lacks it. In 2D mode the candidates are the
		/// review views of all partitions in series date order. Otherwise they are the first data
		/// view of each connected viewer that holds at least one image. Only views passing
		/// hasMeasurements are returned.
		/// </summary>
		private ArrayList getDataViews(String userName, String nonTargetLayerId)
		{

			ArrayList dataViews				= new ArrayList();

			//Check to see whether we are dealing with images or 3d volumes

			bool lesions2d = getModel().getIntAt(LesionControls.Model.lesions2d, 0, 1) == 1;

			if (lesions2d)
			{

				ArrayList partitions   = getPartitions();

				for (int j = 0; j < partitions.size(); j++)
				{

					Partition partition    		= (Partition)partitions.get(j);
					DataView dataView			= partition.review();

					if (hasMeasurements(dataView, userName, nonTargetLayerId))
						dataViews.add(dataView);
				}//for
			}//if
			else
			{
				for (int i = 0; i < viewerList.size(); i++)
				{

					Viewer viewer					= (Viewer)viewerList.get(i);

					DataView dataView				= ImageUtils.getFirstDataView(viewer);

					if (dataView.length(0) > 0)
					{

						if (hasMeasurements(dataView, userName, nonTargetLayerId))
							dataViews.add(dataView);
					}
				}//for
			}

			return dataViews;
		}//getDataViews


		private bool hasMeasurements(DataView dataView, String userName, String nonTargetLayerId)
		{

			// Checks run in this order and stop at the first true result.
			return hasRecists(dataView, userName) || hasCrosshairs(dataView, userName) || hasContours(dataView, userName) || hasNonTargetLesions(dataView, nonTargetLayerId) ? true : false;
		}//hasMeasurements


		/// <summary>
		/// Only fills a missing data view from currentViewer and never replaces an existing one;
		/// unlike updateCurrentViewer it creates no indexer.
		/// </summary>
		private void setCurrentDataView()
		{

			if (currentViewer != null && currentDataView == null)
			{

				DataView dataView				= getDataView(0);

				if (dataView != null)
				{

					dataView.addListener(dataViewChanged);
					currentDataView				= dataView;
				}
			}
		}//setCurrentDataView


		public virtual void setCompareAll(bool @checked)
		{

			if (measureControls != null)
			{

				// The compare-all flag is stored as 1 or 0 in the measure controls model; the UI
				// is reset even when no measure controls are connected.
				measureControls.getModel().setAt(MeasureControls.Model.compareAll, 0, @checked == false ? 0 : 1);
			}

			if (this.ui != null)
			{

				this.ui.Reset();
			}
		}//setCompareAll


		public virtual bool getCompareAll()
		{

			// Only a stored value of exactly 1 counts as true; without measure controls the result
			// is false.
			int compareAll = 0;
			if (measureControls != null)
			{

				compareAll = measureControls.getModel().getIntAt(MeasureControls.Model.compareAll, 0, 0);
			}

			return (compareAll == 1);
		}//getCompareAll

		/// <summary>
		/// Clears the output lists, splits the input into views with getDataviews, and then walks
		/// every image of each view. Groups owned by userName (exact match) whose first annotation
		/// is a contour produce one entry. Measurement.calculateVolume supplies the value, which is
		/// added to the view's total and formatted for display.
		/// </summary>
		private void calculateVolume(DataView inputDataView, String userName, List identifiers, List totals, List ids, List values)
		{

			identifiers.clear();
			totals.clear();
			values.clear();
			ids.clear();

			String layerName;
			List dataViews		= new ArrayList();

			// identifiers is filled here with one entry per view (view names for MPR input,
			// otherwise null), and dataViews gets the matching views.
			getDataviews(inputDataView, identifiers, dataViews);

			ListIterator it1		= identifiers.listIterator();
			ListIterator it2		= dataViews.listIterator();

			DecimalFormat formatter		= new DecimalFormat(ImageUtils.getMeasurementsDecimalFormat());


			while (it1.hasNext())
			{

				String identifier			= (String)it1.next();
				DataView dataView			= (DataView)it2.next();

				double total				= 0.0;

				List temporaryIds			= new ArrayList();
				List temporaryValues		= new ArrayList();

				for (int i = 0; i < dataView.length(0); i++)
				{

					DataNode image			= dataView.image(new DataPoint(i));
					DataNode dataNode		= dataView.presentation(image);
					for (int j = 0; j < dataNode.sizeOf(TAG_GRAPHIC_ANNOTATION_GROUP, 0); j++)
					{

						DataSet graphicAnnotationGroup		= dataNode.getDataSetAt(TAG_GRAPHIC_ANNOTATION_GROUP, j);
						String layerId2						= graphicAnnotationGroup.getStringAt(TAG_GRAPHIC_LAYER, 0, "");

						layerName							= layerManager.getLayerName(layerId2);


						if (userName.Equals(layerManager.getUserInfo(graphicAnnotationGroup.getStringAt(TAG_GRAPHIC_LAYER, 0, ""))) == false || graphicAnnotationGroup.sizeOf(TAG_GRAPHIC_ANNOTATION, 0) == 0)
							continue;

						DataSet annotation					= graphicAnnotationGroup.getDataSetAt(TAG_GRAPHIC_ANNOTATION, 0);

						if (ContourUtils.isContour(graphicAnnotationGroup, annotation) == true)
						{

							int contourNumber				= ContourUtils.getContourNumber(annotation);

							// Contours are identified as layer name plus contour number. For
							// example, contour 2 on layer "Liver" appearing on five slices gives
							// "Liver 2" once, because the check below skips repeats.
							String lesionIdentifier			= (new StringBuilder()).Append(layerManager.getLayerName(graphicAnnotationGroup.getStringAt(TAG_GRAPHIC_LAYER, 0, ""))).Append(" ").Append(contourNumber).ToString();

							if (temporaryIds.contains(lesionIdentifier))
								continue;

							Measurement measurement				= new Measurement(lesionManager, TYPE_CONTOUR, layerId2, layerName, userName, contourNumber, identifier != null ? identifier : "", dataView);
							measurement.calculateVolume(image, dataNode, graphicAnnotationGroup, annotation);

							double value						= 0.0;
							String valueString					= "-";

							// A measurement without a value adds 0 to the total and shows "-".
							if (measurement.getValue() != null)
							{

								value							= measurement.getValue().doubleValue();
								valueString						= formatter.format(value);
							}//if

							total								+= value;

							temporaryIds.add(lesionIdentifier);
							temporaryValues.add(valueString);
						}//if
					}//for
				}//for


				// A view with no contour gets null total, ids and values so the four lists stay
				// aligned with identifiers.
				if (temporaryIds.size() > 0)
				{

					totals.add(new java.lang.Double(total));
					ids.add(temporaryIds);
					values.add(temporaryValues);
				}//if

				else
				{

					totals.add(null);
					ids.add(null);
					values.add(null);
				}//if
			}//while
		}//calculateVolume


		/// <summary>
		/// For each view from getDataviews, only images whose presentation has annotation groups
		/// are examined. LesionManager.findAllGraphicAnnotations returns the groups of the
		/// requested type for userName (a layer id for non-target calls). Each annotation carrying
		/// a contour number adds an id "layerName number" and a value string, and the view's total
		/// sums the numeric values.
		/// </summary>
		public virtual void calculateLesion(DataView inputDataView, String userName, int graphicAnnotationType, List identifiers, List totals, List ids, List values)
		{

			identifiers.clear();
			totals.clear();
			ids.clear();
			values.clear();

			DecimalFormat formatter			= new DecimalFormat(ImageUtils.getMeasurementsDecimalFormat());

			List dataViews			= new ArrayList();

			getDataviews(inputDataView, identifiers, dataViews);

			ListIterator it					= dataViews.listIterator();

			while (it.hasNext())
			{

				DataView dataView			= (DataView)it.next();

				double total				= 0.0;
				List temporaryIds			= new ArrayList();
				List temporaryValues		= new ArrayList();

				ListIterator it1			= getAnnotatedImages(dataView).listIterator();
				while (it1.hasNext())
				{

					DataNode source				= (DataNode)it1.next();
					DataNode presentation		= dataView.presentation(source);

					ArrayList lesions			= LesionManager.findAllGraphicAnnotations(presentation, userName, graphicAnnotationType);

					for (int i = 0; i < lesions.size(); i++)
					{

						DataSet graphicAnnotation	= (DataSet)lesions.get(i);
						String layerName				= layerManager.getLayerName(graphicAnnotation.getStringAt(TAG_GRAPHIC_LAYER, 0, ""));

						// Groups with no annotations are skipped.
						if (!graphicAnnotation.contains(TAG_GRAPHIC_ANNOTATION) || graphicAnnotation.sizeOf(TAG_GRAPHIC_ANNOTATION) <= 0)
							continue;

						DataSet[] annotations				= (DataSet[])graphicAnnotation.get(TAG_GRAPHIC_ANNOTATION).toArray();

						for (int j = 0; j < annotations.Length; j++)
						{

							// Only annotations with a contour number are counted; others in the
							// same group are ignored.
							if (annotations[j].contains(TAG_CONTOUR_NUMBER))
							{

								double recistLength			= 0;
								String lesionIdentifier		= null;


								if (graphicAnnotationType == TYPE_RECIST)
								{

									// A RECIST value is the length at offset 0, shown in the
									// measurement decimal format.
									recistLength			= LesionManager.getLength(source, presentation, annotations[j], 0);
									lesionIdentifier		= formatter.format(recistLength);
								}
								else if (graphicAnnotationType == TYPE_CROSSHAIR)
								{

									// A crosshair value is length times width, read at offsets 0
									// and 4. For example, length 20 and width 10 give total 200
									// and the text "200(20/10)" in the configured format.
									double length			= LesionManager.getLength(source, presentation, annotations[j], 0);
									double width			= LesionManager.getLength(source, presentation, annotations[j], 4);

									recistLength			= length * width;
									lesionIdentifier		= (new StringBuilder()).Append(formatter.format(recistLength)).Append("(").Append(formatter.format(length)).Append("/").Append(formatter.format(width)).Append(")").ToString();
								}

								// Non-target annotations match neither branch, so they add 0 to
								// the total and a null value string.
								total					+= recistLength;

								temporaryIds.add((new StringBuilder()).Append(layerName).Append(" ").Append(new int? (annotations[j].getIntAt(TAG_CONTOUR_NUMBER, 0))).ToString());
								temporaryValues.add(lesionIdentifier);
							}//if
						}//for
					}//for
				}//while

				// Views with no matching annotation get null entries so all four lists stay
				// aligned.
				if (temporaryIds.size() > 0)
				{

					totals.add(new java.lang.Double(total));
					ids.add(temporaryIds);
					values.add(temporaryValues);
				}//if

				else
				{

					totals.add(null);
					ids.add(null);
					values.add(null);
				}
			}//while
		}//calculateLesion


		/// <summary>
		/// MPR input is split into one DataViewlet per image, each holding that image with its
		/// presentation and named by ImageUtils.viewName; these branches append, and callers clear
		/// the lists first. Other input yields a single null identifier paired with the input view
		/// itself. The input view must hold at least one image, since image 0 is read to decide the
		/// branch.
		/// </summary>
		public virtual void getDataviews(DataView inputDataView, List identifiers, List dataViews)
		{

			DataNode image		= inputDataView.image(new DataPoint(0));

			if (ImageUtils.isMPRImage(image))
			{

				for (int i = 0; i < inputDataView.length(0); i++)
				{

					DataViewlet viewlet		= new DataViewlet();

					image					= inputDataView.image(new DataPoint(i));
					DataNode presentation	= inputDataView.presentation(image);

					String viewName			= ImageUtils.viewName(image);

					viewlet.put(image, presentation);
					identifiers.add(viewName);
					dataViews.add(viewlet);
				}//for
			}//if

			else
			{

				identifiers.clear();
				identifiers.add(null);

				dataViews.clear();
				dataViews.add(inputDataView);
			}//if
		}//getDataviews

		/// <summary>
		/// Returns the images whose presentation exists and includes annotation groups, in view
		/// order; calculateLesion only measures these.
		/// </summary>
		public virtual List getAnnotatedImages(DataView dataView)
		{

			List result						= new ArrayList();

			for (int i = 0; i < dataView.length(0); i++)
			{

				DataPoint dataPoint			= new DataPoint(i);
				DataNode presentation		= dataView.presentation(dataPoint);

				if (presentation != null && presentation.includes(TAG_GRAPHIC_ANNOTATION_GROUP))
				{

					result.add(dataView.image(dataPoint));
				}//if
			}//for

			return result;
		}//getAnnotatedImages


		/// <summary>
		/// On connect, the model is completed from the LesionControls template and handed to the
		/// sentry. Disable and hide lists present in it are applied at once, and a reconfigure
		/// attribute clears old reports and refreshes the current lesion. Disconnect only detaches
		/// the sentry.
		/// </summary>
		public class ModelPortListener : Portal.Listener
		{
			private LesionControlsCore enclosingInstance;

			public ModelPortListener(LesionControlsCore enclosingInstance)
			{
				this.enclosingInstance = enclosingInstance;
			}

			public virtual void connected(Pin pin)
			{
				DataSet dataSet = (DataSet)pin.wire();
				if (dataSet == null)
					return;

				dataSet.complete(LesionControls.Model.template());
				enclosingInstance.model.setDataSet(dataSet);

				if (dataSet.contains(LesionControls.Model.disableControls))
				{

					enclosingInstance.disableControls((String[])dataSet.get(LesionControls.Model.disableControls).toArray());
				}

				if (dataSet.contains(LesionControls.Model.hideControls))
				{

					enclosingInstance.hideControls((String[])dataSet.get(LesionControls.Model.hideControls).toArray());
				}

				if (dataSet.contains(LesionControls.Model.reconfigure))
				{

					enclosingInstance.cleanReports();
					enclosingInstance.updateCurrentLesion();
				}
			}

			public virtual void disconnected(Pin pin)
			{
				enclosingInstance.model.setDataSet(null);
			}
		}//ModelPortListener


		/// <summary>
		/// product and mirrorContext are always set and cleared together; getPartitions and
		/// calculateMeasurements read mirrorContext, and the report lookups read product.
		/// </summary>
		public class ProductPortListener : Portal.Listener
		{
			private LesionControlsCore enclosingInstance;

			public ProductPortListener(LesionControlsCore enclosingInstance)
			{
				this.enclosingInstance = enclosingInstance;
			}

			public virtual void connected(Pin pin)
			{
				enclosingInstance.product = (IResponseProduct)pin.wire();
				enclosingInstance.mirrorContext = enclosingInstance.product.getMirrorContext();
			}

			public virtual void disconnected(Pin pin)
			{
				enclosingInstance.product = null;
				enclosingInstance.mirrorContext = null;
			}
		}//ProductPortListener


		/// <summary>
		/// On connect, the viewer joins viewerList and the first currency node of its model is
		/// watched. The viewer becomes current using its cell index, which defaults to -1 and is
		/// then ignored by updateCurrentViewer. On disconnect the same node is unwatched, and the
		/// current viewer and data view are cleared only if this viewer was current.
		/// </summary>
		public class ViewerPortListener : Portal.Listener
		{
			private LesionControlsCore enclosingInstance;

			public ViewerPortListener(LesionControlsCore enclosingInstance)
			{
				this.enclosingInstance = enclosingInstance;
			}

			public virtual void connected(Pin pin)
			{
				Viewer viewer = (Viewer)pin.wire();

				enclosingInstance.viewerList.add(viewer);

				DataSet viewerState = (DataSet)viewer.getModel().select("./viewer:currency/viewer:Currency")[0];

				viewerState.addListener(enclosingInstance.viewerChangeListener);

				enclosingInstance.updateCurrentViewer(viewer, viewerState.getIntAt(TAG_CELL_INDEX, 0, -1));
			}

			public virtual void disconnected(Pin pin)
			{
				Viewer viewer = (Viewer)pin.wire();

				enclosingInstance.viewerList.remove(viewer);

				DataSet viewerState = (DataSet)viewer.getModel().select("./viewer:currency/viewer:Currency")[0];

				viewerState.removeListener(enclosingInstance.viewerChangeListener);

				if (enclosingInstance.currentViewer == viewer)
				{

					enclosingInstance.currentViewer = null;

					if (enclosingInstance.currentDataView != null)
					{

						enclosingInstance.currentDataView.removeListener(enclosingInstance.dataViewChanged);
						enclosingInstance.currentDataView = null;
					}
				}
			}
		}//ViewerPortListener


		/// <summary>
		/// Connecting registers lesionChanged and immediately recomputes the current lesion;
		/// disconnecting unregisters it before dropping the reference.
		/// </summary>
		public class LesionManagerPortListener : Portal.Listener
		{
			private LesionControlsCore enclosingInstance;

			public LesionManagerPortListener(LesionControlsCore enclosingInstance)
			{
				this.enclosingInstance = enclosingInstance;
			}

			public virtual void connected(Pin pin)
			{
				enclosingInstance.lesionManager = (LesionManager)pin.wire();
				enclosingInstance.lesionManager.addListener(enclosingInstance.lesionChanged);
				enclosingInstance.updateCurrentLesion();
			}

			public virtual void disconnected(Pin pin)
			{
				enclosingInstance.lesionManager.removeListener(enclosingInstance.lesionChanged);
				enclosingInstance.lesionManager = null;
			}
		}//LesionManagerPortListener


		public partial class InteractionSchemePortListener : Portal.Listener
		{
			/// <summary>
			/// Back reference to the controls whose fields the listener updates.
			/// </summary>
			private LesionControlsCore enclosingInstance;

			public InteractionSchemePortListener(LesionControlsCore enclosingInstance)
			{
				this.enclosingInstance = enclosingInstance;
			}
		}//InteractionSchemePortListener


		/// <summary>
		/// Holds the measure controls read and written by getCompareAll and setCompareAll.
		/// </summary>
		public class MeasureControlsPortListener : Portal.Listener
		{
			private LesionControlsCore enclosingInstance;

			public MeasureControlsPortListener(LesionControlsCore enclosingInstance)
			{
				this.enclosingInstance = enclosingInstance;
			}

			public virtual void connected(Pin pin)
			{
				enclosingInstance.measureControls = (MeasureControls)pin.wire();
			}

			public virtual void disconnected(Pin pin)
			{
				enclosingInstance.measureControls = null;
			}
		}//MeasureControlsPortListener


		public class ModelQualifier : DataDomainSentry.Qualifier
		{
			private LesionControlsCore enclosingInstance;

			public ModelQualifier(LesionControlsCore enclosingInstance)
			{
				this.enclosingInstance = enclosingInstance;
			}

			/// <summary>
			/// Accepts every candidate, so the sentry takes any data set it is given.
			/// </summary>
			public virtual bool belongs(DataSet candidate, DataSet parent)
			{
				return true;
			}
		}//ModelQualifier


		public class ModelChangeListener : StateChangeListener
		{
			private LesionControlsCore enclosingInstance;

			public ModelChangeListener(LesionControlsCore enclosingInstance)
			{
				this.enclosingInstance = enclosingInstance;
			}

			/// <summary>
			/// Handles only attribute changes and repeats the checks of ModelPortListener.connected
			/// for disable, hide and reconfigure; other tags are ignored.
			/// </summary>
			public virtual void occurred(object source, StateChangeEvent e)
			{
				for (int i = 0; i < e.size(); i++)
				{

					if (e.get(i) is AttributeStateChange)
					{

						AttributeStateChange change = (AttributeStateChange)e.get(i);

						if (change.tag() == LesionControls.Model.disableControls)
						{
							enclosingInstance.disableControls((String[])enclosingInstance.getModel().get(LesionControls.Model.disableControls).toArray());
						}

						else if (change.tag() == LesionControls.Model.hideControls)
						{
							enclosingInstance.hideControls((String[])enclosingInstance.getModel().get(LesionControls.Model.hideControls).toArray());
						}

						else if (change.tag() == LesionControls.Model.reconfigure)
						{

							enclosingInstance.cleanReports();
							enclosingInstance.updateCurrentLesion();
						}
					}
				}
			}
		}//ModelChangeListener


		public class InteractionSchemeChangeListener : StateChangeListener
		{
			private LesionControlsCore enclosingInstance;

			public InteractionSchemeChangeListener(LesionControlsCore enclosingInstance)
			{
				this.enclosingInstance = enclosingInstance;
			}

			public virtual void occurred(object source, StateChangeEvent e)
			{
				for (int i = 0; i < e.size(); i++)
				{

					if (e.get(i) is AttributeStateChange)
					{

						AttributeStateChange change = (AttributeStateChange)e.get(i);

						// Only a change of the current interaction matters, since it decides the
						// annotation type and layer used by updateCurrentLesion.
						if (change.tag() == InteractionScheme.Model.current)
						{
							enclosingInstance.updateCurrentLesion();
						}
					}
				}
			}
		}//InteractionSchemeChangeListener


		public partial class ViewerChangeListener : StateChangeListener
		{
			private LesionControlsCore enclosingInstance;

			/// <summary>
			/// Stores the controls whose current viewer this listener works on.
			/// </summary>
			public ViewerChangeListener(LesionControlsCore enclosingInstance)
			{
				this.enclosingInstance = enclosingInstance;
			}
		}//ViewerChangeListener


		public class InputPortListener : Portal.Listener
		{
			private LesionControlsCore enclosingInstance;

			public InputPortListener(LesionControlsCore enclosingInstance)
			{
				this.enclosingInstance = enclosingInstance;
			}

			/// <summary>
			/// Old reports are cleared before the new source is stored. setCurrentDataView then
			/// picks a data view if a viewer is already current and none is tracked yet.
			/// </summary>
			public virtual void connected(Pin pin)
			{

				enclosingInstance.cleanReports();

				enclosingInstance.inputDataSource = (DataSource)pin.wire();
				enclosingInstance.inputDataSource.addListener(enclosingInstance.inputDataSourceChanged);
				enclosingInstance.setCurrentDataView();
			}

			public virtual void disconnected(Pin pin)
			{

				// Reports are cleared before the listener is removed; the source is then dropped.
				enclosingInstance.cleanReports();

				enclosingInstance.inputDataSource.removeListener(enclosingInstance.inputDataSourceChanged);
				enclosingInstance.inputDataSource = null;
			}
		}//InputPortListener


		public class LayerManagerPortListener : Portal.Listener
		{
			private LesionControlsCore enclosingInstance;

			public LayerManagerPortListener(LesionControlsCore enclosingInstance)
			{
				this.enclosingInstance = enclosingInstance;
			}

			/// <summary>
			/// The layer manager's own model is watched so that layer and user changes refresh the
			/// current lesion.
			/// </summary>
			public virtual void connected(Pin pin)
			{

				enclosingInstance.layerManager = (LayerManager)pin.wire();
				((Actor)enclosingInstance.layerManager).getModel().addListener(enclosingInstance.layerManagerModelSink);
			}

			public virtual void disconnected(Pin pin)
			{

				// A disconnect without a stored layer manager does nothing.
				if (enclosingInstance.layerManager != null)
				{

					((Actor)enclosingInstance.layerManager).getModel().removeListener(enclosingInstance.layerManagerModelSink);
					enclosingInstance.layerManager = null;
				}
			}
		}//LayerManagerPortListener


		public class LayerManagerModelChangeListener : StateChangeListener
		{
			private LesionControlsCore enclosingInstance;

			public LayerManagerModelChangeListener(LesionControlsCore enclosingInstance)
			{
				this.enclosingInstance = enclosingInstance;
			}

			public virtual void occurred(object source, StateChangeEvent e)
			{
				for (int i = 0; i < e.size(); i++)
				{

					if (e.get(i) is AttributeStateChange)
					{

						AttributeStateChange change = (AttributeStateChange)e.get(i);

						// Deleting active graphics, switching the active layer and switching the
						// active user all lead to updateCurrentLesion.
						if (change.tag() == LayerControls.Model.activeGraphicsDeleted)
						{
							enclosingInstance.updateCurrentLesion();
						}
						else if (change.tag() == LayerControls.Model.activeLayer || change.tag() == LayerControls.Model.activeUser)
						{
							enclosingInstance.updateCurrentLesion();
						}
					}
				}
			}
		}//LayerManagerModelChangeListener


		public class InputDataSourceChangeListener : DataSource.ChangeListener
		{
			private LesionControlsCore enclosingInstance;

			public InputDataSourceChangeListener(LesionControlsCore enclosingInstance)
			{
				this.enclosingInstance = enclosingInstance;
			}

			public virtual void occurred(DataSource source, DataSource.ChangeEvent @event)
			{

				// Events arriving after the input has been disconnected are ignored.
				if (enclosingInstance.inputDataSource != null)
				{

					enclosingInstance.cleanReports();
					enclosingInstance.setCurrentDataView();
				}
			}
		}//InputDataSourceChangeListener


		public class DataViewChangeListener : DataSource.ChangeListener
		{
			private LesionControlsCore enclosingInstance;

			public DataViewChangeListener(LesionControlsCore enclosingInstance)
			{
				this.enclosingInstance = enclosingInstance;
			}

			/// <summary>
			/// Any change of the tracked data view refreshes the current lesion.
			/// </summary>
			public virtual void occurred(DataSource source, DataSource.ChangeEvent @event)
			{

				enclosingInstance.updateCurrentLesion();
			}
		}//DataViewChangeListener


		public class LesionChangeListener : LesionManager.Listener
		{
			private LesionControlsCore enclosingInstance;

			public LesionChangeListener(LesionControlsCore enclosingInstance)
			{
				this.enclosingInstance = enclosingInstance;
			}

			public virtual void occurred(LesionManager.LesionEvent e)
			{
				// Only added, removed, all-removed and all-changed events refresh the current
				// lesion; other lesion events are ignored.
				if (e is LesionManager.LesionAddedEvent || e is LesionManager.LesionRemovedEvent || e is LesionManager.LesionAllRemovedEvent || e is LesionManager.LesionAllChangedEvent)
				{
					enclosingInstance.updateCurrentLesion();
				}
			}
		}//LesionChangeListener


		public class IndexerChangeListener : DataIndexer.ChangeListener
		{
			private LesionControlsCore enclosingInstance;

			public IndexerChangeListener(LesionControlsCore enclosingInstance)
			{
				this.enclosingInstance = enclosingInstance;
			}

			/// <summary>
			/// Index changes on the 3D indexer refresh the current lesion.
			/// </summary>
			public virtual void changed(DataIndexer source)
			{
				enclosingInstance.updateCurrentLesion();
			}
		}//IndexerChangeListener


		public class PartitionComparator : Comparator
		{
			private LesionControlsCore enclosingInstance;

			public PartitionComparator(LesionControlsCore enclosingInstance)
			{
				this.enclosingInstance = enclosingInstance;
			}

			/// <summary>
			/// Orders partitions by comparing their nodes with the series date/time comparator and
			/// returns that comparator's result unchanged.
			/// </summary>
			public virtual int compare(object o1, object o2)
			{
				Partition p1 = (Partition)o1;
				Partition p2 = (Partition)o2;
				int v1 = enclosingInstance.seriesDateTimeComparator.compare(p1.node(), p2.node());
				return v1;
			}
		}//PartitionComparator
	}//LesionControlsCore
}
