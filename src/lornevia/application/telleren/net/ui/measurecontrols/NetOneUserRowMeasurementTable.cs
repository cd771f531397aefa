/*
 * Keeps a measurement table in step with the measurement graphics stored in presentation data,
 * rebuilding or patching rows as views, series and lesions change. update() registers listeners on
 * the lesion manager, on the layer manager's model, and on either the partition series (2D lesion
 * mode) or the displayed data views, then rebuilds every row. clear() undoes those registrations
 * and stops each row's measurement. A rebuild walks each review view, each presentation's
 * annotation sets and each graphic in them, and adds a row for every graphic carrying
 * MEASUREMENT_TYPE_TAG. Nested listener classes route data-view and lesion events back into the
 * rebuild, single-row and removal methods; clear() relies on core.lesions2D() answering as it did
 * in update().
 */
using java.util;
using lornevia.application.mirror.data;
using lornevia.application.mirror.imaging.utilities;
using lornevia.application.mirror.ui.measurecontrols;
using lornevia.application.telleren.net.imaging.utilities;
using lornevia.core;
using lornevia.data;
using lornevia.data.model;
using lornevia.embryos.client.imaging;
namespace lornevia.application.telleren.net.ui.measurecontrols
{
	
	public class NetOneUserRowMeasurementTable : OneUserRowMeasurementsTable
	{
		/// <summary>
		/// Keys into DataSet lookups: annotation sets inside a presentation, graphics inside an
		/// annotation set, the text object read as the first entry, and the marker that makes a
		/// graphic count as a measurement.
		/// </summary>
		private const int GRAPHIC_ANNOTATION_TAG = 7340033;
		private const int GRAPHIC_TAG = 7340041;
		private const int TEXT_OBJECT_TAG = 7340040;
		private const int MEASUREMENT_TYPE_TAG = 536940699;
		/// <summary>
		/// Aspect keys passed with contextAspect to getAspect, to fetch the image and the
		/// presentation a graphic belongs to.
		/// </summary>
		private const int IMAGE_ASPECT = 806;
		private const int PRESENTATION_ASPECT = 807;

		private readonly Comparator rowComparator;
		/// <summary>
		/// Each listener is created once in the constructor, so the same object given to
		/// addListener in update() can later be handed to removeListener in clear().
		/// </summary>
		public DataSource.ChangeListener dataViewChanged;
		
		public LesionManager.Listener lesionChanged;
		
		public NetOneUserRowMeasurementTable(NetMeasureControlsCore core)
			: base((MeasureControlsCore) core)
		{
			rowComparator = new RowComparator(this);
			dataViewChanged = new DataViewChangeListener(this);
			lesionChanged = new LesionChangeListener(this);
			// Starts empty so clear() and updateAllMeasurements() can iterate it before any
			// update() call.
			this.rowList = new ArrayList();
		}
		
		public override void  update()
		{
			((NetMeasureControlsCore) core).getLesionManager().addListener(lesionChanged);
			DataSet dataview = ((Actor) ((NetMeasureControlsCore) core).getLayerManager()).getModel();
			dataview.addListener(layerManagerModelSink);
			if (this.core.lesions2D())
			{
				// In 2D lesion mode the watched set is each partition's node, and seriesList is
				// replaced rather than appended to.
				this.seriesList = new ArrayList();
                ArrayList partitions = this.getPartitions();
                for (int i = 0; i < partitions.size(); i++)
				{
					Partition partition = (Partition) partitions.get(i);
					DataNode series = partition.node();
					this.seriesList.add(series);
					((DataSet) series).addListener(seriesChanged);
				}
			}
			else
			{
				this.dataViewList = this.core.getDisplayedDataViews();
                for (int i = 0; i < dataViewList.size(); i++)
				{
					DataView dataView = (DataView) dataViewList.get(i);
					((DataSource) dataView).addListener(this.dataViewChanged);
				}
			}
			// Rows are rebuilt only after every listener is in place.
			updateAllMeasurements();
		}
		
		/// <summary>
		/// Each row's measurement is stopped before the rows are dropped; the series loop runs
		/// whatever the mode.
		/// </summary>
		public override void  clear()
		{
			for (int i = 0; i < rowList.size(); i++)
			{
				TableRow row = (TableRow) rowList.get(i);
				row.getMeasurement().stop();
			}
			rowList.clear();
			for (int i = 0; i < seriesList.size(); i++)
			{
				DataSet series = (DataSet) seriesList.get(i);
				series.removeListener(seriesChanged);
			}
			((NetMeasureControlsCore) core).getLesionManager().removeListener(lesionChanged);
			if (!this.core.lesions2D())
			{
				for (int i = 0; i < dataViewList.size(); i++)
				{
					((DataSource) dataViewList.get(i)).removeListener(this.dataViewChanged);
				}
				// Reset so a second clear() finds no views to detach from.
				dataViewList = new ArrayList();
			}
			DataSet dataSet = ((Actor) ((NetMeasureControlsCore) core).getLayerManager()).getModel();
			dataSet.removeListener(layerManagerModelSink);
			this.core.ClearTable();
		}
		
		/// <summary>
		/// Full rebuild: empties the table, stops and drops all rows and records the active user
		/// name. With no input it returns early without calling UpdateTable.
		/// </summary>
		public override void  updateAllMeasurements()
		{
			this.core.ClearTable();
			stopMeasurements(rowList);
			rowList.clear();
			tableUserName = core.getActiveUserName();
			if (!core.hasInput())
			{
				return ;
			}
			if (core.lesions2D())
			{
				for (int i = 0; i < seriesList.size(); i++)
				{
					DataNode series = (DataNode) seriesList.get(i);
					// Series whose partition lookup gives null add no rows.
					Partition partition = mirrorContext.getPartition(series);
					if (partition != null)
					{
						DataView reviewView = partition.review();
						updateAllMeasurements(reviewView);
					}
				}
			}
			else
			{
				for (int i = 0; i < dataViewList.size(); i++)
				{
					DataView dataview = (DataView) dataViewList.get(i);
					// A lock-step reflector is expanded image by image: NetUtils.dataView maps
					// image j to its member view. A reflector of 3 images yields up to 3
					// single-view rebuilds. LockStepMpr members first get lesion data made for
					// their graphics.
					if (dataview is LockStepDataViewReflector)
					{
						LockStepDataViewReflector lockstepDataView = (LockStepDataViewReflector) dataview;
						for (int j = 0; j < lockstepDataView.length(0); j++)
						{
							DataView reviewView = NetUtils.dataView(lockstepDataView, (DataSet) lockstepDataView.image(new DataPoint(j)));
							// An image without the acquired-view tag has no member view.
							if (reviewView == null)
							{
								continue;
							}
							if (reviewView is LockStepMpr)
							{
								this.addLesionData(reviewView);
							}
							updateAllMeasurements(reviewView);
						}
					}
					else
					{
						updateAllMeasurements(dataview);
					}
				}
			}
			// The table is refreshed once, after all views have added their rows.
			core.UpdateTable();
			return ;
		}
		
		/// <summary>
		/// A reflector is sent to the full rebuild, which expands its members itself, instead of
		/// being walked here.
		/// </summary>
		public override void  updateAllMeasurements(DataView dataView)
		{
			if (dataView is LockStepDataViewReflector)
			{
				updateAllMeasurements();
				return ;
			}
			for (int index = 0; index < dataView.length(0); index++)
			{
				DataNode image = dataView.image(new DataPoint(index));
				DataNode presentation = dataView.presentation(image);
				// Annotation sets refused by displayMeasurements are skipped; inside the rest,
				// only graphics that contain MEASUREMENT_TYPE_TAG become rows.
				if (((DataSet) presentation).contains(GRAPHIC_ANNOTATION_TAG))
				{
					for (int n = 0; n < ((DataSet) presentation).sizeOf(GRAPHIC_ANNOTATION_TAG); n++)
					{
						DataSet graphicAnnotation = ((DataSet) presentation).getDataSetAt(GRAPHIC_ANNOTATION_TAG, n);
						if (!displayMeasurements(graphicAnnotation))
						{
							continue;
						}
						for (int j = 0; j < graphicAnnotation.sizeOf(GRAPHIC_TAG, 0); j++)
						{
							DataSet graphic = graphicAnnotation.getDataSetAt(GRAPHIC_TAG, j);
							if (graphic.contains(MEASUREMENT_TYPE_TAG))
							{
								// setID stays empty in 2D lesion mode and is looked up from the
								// image otherwise.
								System.String setID = "";
								if (!core.lesions2D())
								{
									setID = this.core.getSetID((DataSet) image);
								}
								// Rebuilt rows pass a null partition and false; updateRow passes
								// its resolved partition and true.
								addTableRow(image, presentation, graphicAnnotation, graphic, (Partition) null, dataView, setID, false);
							}
						}
					}
				}
			}
		}
		
		/// <summary>
		/// Adds the row for one graphic. Image and presentation come from the graphic's aspects,
		/// not from dataView.
		/// </summary>
		public override void  updateRow(DataView dataView, DataSet graphicAnnotation, DataSet graphic)
		{
			DataView givenDataView;
			Partition partition = null;
			DataNode image = (DataNode) graphic.getAspect((Context) contextAspect, IMAGE_ASPECT);
			System.String setID = "";
			if (!this.core.lesions2D())
			{
				setID = this.core.getSetID((DataSet) image);
			}
			// Image 0 of the given view decides the MPR test. A 2D non-MPR view is replaced by its
			// partition's review view, and no row is added when the series has no partition.
			if (this.core.lesions2D() && !ImageUtils.isMPRImage(dataView.image(new DataPoint(0))))
			{
				DataNode series = ImageUtils.getSeries((DataSource) dataView);
				partition = mirrorContext.getPartition(series);
				if (partition == null)
				{
					return ;
				}
				givenDataView = partition.review();
			}
			else if (dataView is LockStepDataViewReflector)
			{
				LockStepDataViewReflector lockSTep_dataview = (LockStepDataViewReflector) dataView;
				givenDataView = NetUtils.dataView(lockSTep_dataview, (DataSet) image);
                // When the image gives no member view, the member is looked up by setID instead.
                if (givenDataView == null) {
                    givenDataView = NetUtils.getDataView(lockSTep_dataview, setID);
                }
			}
			else
			{
				givenDataView = dataView;
			}
			DataNode presentation = (DataNode) graphic.getAspect((Context) contextAspect, PRESENTATION_ASPECT);
			addTableRow(image, presentation, graphicAnnotation, graphic, partition, givenDataView, setID, true);
		}
		/// <summary>
		/// Resolves the target view the same way updateRow does; a reflector recurses once per
		/// member image and returns.
		/// </summary>
		public override void  removeAllMeasurements(DataView givenDataView)
		{
			ArrayList rows = new ArrayList();
			DataView dataView = null;
			Partition partition = null;
			if (this.core.lesions2D() && !ImageUtils.isMPRImage(givenDataView.image(new DataPoint(0))))
			{
				DataNode series = ImageUtils.getSeries((DataSource) givenDataView);
				partition = mirrorContext.getPartition(series);
				dataView = partition.review();
			}
			else
			{
				if (givenDataView is LockStepDataViewReflector)
				{
					LockStepDataViewReflector lockstepDataView = (LockStepDataViewReflector) givenDataView;
					for (int j = 0; j < lockstepDataView.length(0); j++)
					{
                        dataView = NetUtils.dataView(lockstepDataView, (DataSet) lockstepDataView.image(new DataPoint(j)));
						removeAllMeasurements(dataView);
					}
					return ;
				}
				dataView = givenDataView;
			}
			// A null view, such as a member image with no view, removes nothing.
			if (dataView == null)
				return ;
            for (int i = 0; i < rowList.size(); i++)
			{
				TableRow row = (TableRow) rowList.get(i);
				Measurement m = row.getMeasurement();
				// Rows match when their measurement's view equals the resolved view.
				if (m.getDataView().Equals(dataView))
				{
					rows.add(row);
				}
			}
			// Rows are stopped and removed, the RECIST line cleared and the table refreshed only
			// when at least one row matched.
			if (rows.size() > 0)
			{
				stopMeasurements(rows);
				rowList.removeAll(rows);
				VolumeRECISTMeasure.clearRecistLine(dataView);
				core.UpdateTable();
			}
		}
		
		/// <summary>
		/// Same view resolution as the one-argument overload, but a row must also match
		/// measurementType and userName.
		/// </summary>
		public override void  removeAllMeasurements(DataView givenDataView, System.String userName, int measurementType)
		{
			ArrayList rows = new ArrayList();
			DataView dataView = null;
			Partition partition = null;
			if (this.core.lesions2D() && !ImageUtils.isMPRImage(givenDataView.image(new DataPoint(0))))
			{
				DataNode series = ImageUtils.getSeries((DataSource) givenDataView);
				partition = mirrorContext.getPartition(series);
				dataView = partition.review();
			}
			else
			{
				if (givenDataView is LockStepDataViewReflector)
				{
					LockStepDataViewReflector lockstepDataView = (LockStepDataViewReflector) givenDataView;
					for (int j = 0; j < lockstepDataView.length(0); j++)
					{
                        dataView = NetUtils.dataView(lockstepDataView, (DataSet) lockstepDataView.image(new DataPoint(j)));
						removeAllMeasurements(dataView, userName, measurementType);
					}
					return ;
				}
				dataView = givenDataView;
			}
			if (dataView == null)
				return ;
            for (int i = 0; i < rowList.size(); i++)
			{
				TableRow row = (TableRow) rowList.get(i);
				Measurement m = row.getMeasurement();
				if (m.getDataView().Equals(dataView) && m.getMeasurementType() == measurementType && m.getUserName().Equals(userName))
				{
					rows.add(row);
				}
			}
			// Unlike the one-argument overload, this refreshes the table even when nothing matched
			// and leaves the RECIST line alone.
			stopMeasurements(rows);
			rowList.removeAll(rows);
			core.UpdateTable();
		}  
		/// <summary>
		/// For each graphic in an annotation set holding at least one graphic, builds LesionData
		/// when the lesion manager's aspect 0 on that graphic is null.
		/// </summary>
		private void addLesionData(DataView dataView)
		{
			for (int i = 0; i < dataView.length(0); i++)
			{
				DataSet presentation = dataView.presentation(new DataPoint(i));
				DataNode image = dataView.image(new DataPoint(i));
				
				if (presentation.contains(GRAPHIC_ANNOTATION_TAG))
				{
					for (int n = 0; n < presentation.sizeOf(GRAPHIC_ANNOTATION_TAG); n++)
					{
						DataSet graphicAnnotation = presentation.getDataSetAt(GRAPHIC_ANNOTATION_TAG, n);
						if (graphicAnnotation != null && graphicAnnotation.contains(GRAPHIC_TAG) && graphicAnnotation.sizeOf(GRAPHIC_TAG) > 0)
						{
                            DataSet[] graphicList = (DataSet[]) graphicAnnotation.get(GRAPHIC_TAG).toArray();
							DataSet graphicPatient = null;
							if (graphicAnnotation.contains(TEXT_OBJECT_TAG))
							{
								// The first text object of the set is passed along, or null when
								// the set has none.
								graphicPatient = graphicAnnotation.getDataSetAt(TEXT_OBJECT_TAG, 0);
							}
							for (int j = 0; j < graphicList.Length; j++)
							{
								DataSet graphic = graphicList[j];
								object lesion = graphic.getAspect((Context) ((NetMeasureControlsCore) core).getLesionManager(), 0);
								if (lesion == null)
								{
									LesionData lesionData = new LesionData(((NetMeasureControlsCore) core).getLesionManager(), image, graphic, graphicPatient);
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Orders rows by their measurements through getMeasurementsComparator. The same reference
		/// compares equal, and a null row sorts after any row: compare(null, row) returns 1,
		/// compare(row, null) returns -1.
		/// </summary>
		public class RowComparator : Comparator
		{
			private NetOneUserRowMeasurementTable instance;
			public virtual int compare(System.Object o1, System.Object o2)
			{
				if (o1 == o2)
				{
					return 0;
				}
				if (o1 == null)
				{
					return 1;
				}
				if (o2 == null)
				{
					return - 1;
				}
				TableRow t1 = (TableRow) o1;
				TableRow t2 = (TableRow) o2;
				Measurement m1 = t1.getMeasurement();
				Measurement m2 = t2.getMeasurement();
				return instance.getMeasurementsComparator().compare(m1, m2);
			}
			public RowComparator(NetOneUserRowMeasurementTable enclosing_Instance)
			{
				instance = enclosing_Instance;
			}
		}

		public class DataViewChangeListener : DataSource.ChangeListener
		{
			private NetOneUserRowMeasurementTable instance;
			/// <summary>
			/// Any change on a view runs the single-view rebuild for that view; a reflector source
			/// turns into a full rebuild.
			/// </summary>
			public virtual void  occurred(DataSource source, DataSource.ChangeEvent changeEvent)
			{
				DataView givenDataView = (DataView) source;
				instance.updateAllMeasurements(givenDataView);
			}

			public DataViewChangeListener(NetOneUserRowMeasurementTable enclosing_Instance)
			{
				instance = enclosing_Instance;
			}
		}

		public class LesionChangeListener : LesionManager.Listener
		{
			private NetOneUserRowMeasurementTable instance;

			/// <summary>
			/// An added lesion updates one row. Modified, removed and all-changed events rebuild
			/// the whole table. All-removed drops rows by view, user and type. Any other event type
			/// is ignored.
			/// </summary>
			public virtual void  occurred(LesionManager.LesionEvent lesionEvent)
			{
				if (lesionEvent is LesionManager.LesionAddedEvent)
				{
					LesionManager.LesionAddedEvent addedEvent = (LesionManager.LesionAddedEvent) lesionEvent;
					instance.updateRow(addedEvent.getDataView(), addedEvent.getGraphicAnnotation(), addedEvent.getGraphic());
				}
				else if (lesionEvent is LesionManager.LesionModifiedEvent)
				{
					instance.updateAllMeasurements();
				}
				else if (lesionEvent is LesionManager.LesionRemovedEvent)
				{
					instance.updateAllMeasurements();
				}
				else if (lesionEvent is LesionManager.LesionAllRemovedEvent)
				{
					LesionManager.LesionAllRemovedEvent allRemoved = (LesionManager.LesionAllRemovedEvent) lesionEvent;
					instance.removeAllMeasurements(allRemoved.getDataView(), allRemoved.getUserName(), allRemoved.getMeasurementType());
				}
				else if (lesionEvent is LesionManager.LesionAllChangedEvent)
				{
					instance.updateAllMeasurements();
				}
			}

			public LesionChangeListener(NetOneUserRowMeasurementTable enclosing_Instance)
			{
				instance = enclosing_Instance;
			}
		}
	}
}
