namespace lornevia.application.mirror.ui.measurecontrols
{
	/// <summary> Measure Controls Core</summary>
	[com.ms.vjsharp.cor.JavaInterfaces("1;lornevia/application/mirror/ui/measurecontrols/MeasureControls;")]
	public partial class MeasureControlsCore : MeasureControls
	{
		private static readonly lornevia.core.Port.Definition[] PORT_DEFINITIONS = new lornevia.core.Port.Definition[] {
			new lornevia.core.Port.Definition(MeasureControls.MODEL, typeof(lornevia.data.model.DataSet), lornevia.core.Port.SINGULAR, 0),
			new lornevia.core.Port.Definition("#ProductPort", typeof(lornevia.application.mirror.imaging.utilities.IResponseProduct), lornevia.core.Port.SINGULAR, 0),
			new lornevia.core.Port.Definition(MeasureControls.VIEWER, typeof(lornevia.imaging.viewer.Viewer), lornevia.core.Port.COLLECTIVE, 0),
			new lornevia.core.Port.Definition(MeasureControls.LESIONMANAGER, typeof(lornevia.application.mirror.imaging.utilities.LesionManager), lornevia.core.Port.SINGULAR, 0),
			new lornevia.core.Port.Definition(MeasureControls.SYNCSCROLLER, typeof(lornevia.application.mirror.ui.syncscroller.SyncScroller), lornevia.core.Port.COLLECTIVE, 0),
			new lornevia.core.Port.Definition(MeasureControls.INPUT, typeof(lornevia.data.DataSource), lornevia.core.Port.SINGULAR, 0),
			new lornevia.core.Port.Definition(MeasureControls.LAYERMANAGER, typeof(lornevia.application.mirror.imaging.utilities.LayerManager), lornevia.core.Port.SINGULAR, 0) };
		[com.ms.vjsharp.cor.JavaFlags(20)]
		public readonly MeasureControlsUI m_ui;
		private readonly lornevia.core.PortalImpl portal;
		[com.ms.vjsharp.cor.JavaFlags(4)]
		public lornevia.application.core.interfaces.Logger m_logger;
		private bool m_listenerAdded;
		private lornevia.application.mirror.imaging.utilities.LesionManager m_lesionManager;
		private java.util.ArrayList m_syncScrollerList;
		private java.util.ArrayList m_viewerList;
		private lornevia.data.DataSource m_inputDataSource;
		[com.ms.vjsharp.cor.JavaFlags(4)]
		public MeasurementsTable m_measurementsTable;
		[com.ms.vjsharp.cor.JavaFlags(4)]
		public lornevia.application.mirror.data.MirrorContext m_mirrorContext;
		private lornevia.application.mirror.imaging.utilities.LayerManager m_layerManager;
		/// <summary> Listener to connection alerts at the ModelPort</summary>
		private lornevia.core.Portal.Listener modelPortSink;
		
		/// <summary> Listener to connection alerts at the ProductPort</summary>
		private lornevia.core.Portal.Listener productPortSink;
		
		/// <summary> Listener to connection alerts at the ViewerPort</summary>
		private lornevia.core.Portal.Listener viewerPortSink;
		
		/// <summary> Listener to connection alerts at the ViewerDataPort</summary>
		private lornevia.core.Portal.Listener viewerDataPortSink;
		
		private lornevia.core.Portal.Listener lesionManagerPortSink;
		
		/// <summary> Listener to connection alerts at the ScrollerPort</summary>
		private lornevia.core.Portal.Listener syncScrollerPortSink;
		
		/// <summary> Changed?</summary>
		public lornevia.data.DataSource.ChangeListener dataViewChanged;
		
		
		/// <summary> The model for this interface.</summary>
		private readonly lornevia.data.model.DataSentry model;
		
		/// <summary> Listener for data changes in the model</summary>
		private readonly lornevia.data.model.StateChangeListener modelSink;
		
		private lornevia.core.Portal.Listener inputPortSink;
		
		public lornevia.data.DataSource.ChangeListener inputDataSourceChanged;
		
		private lornevia.core.Portal.Listener layerManagerPortSink;

        /// <summary>Reconfigure the measurement dialog<para>
		/// </para></summary>
		[com.ms.vjsharp.cor.JavaFlags(4)]
		public virtual void  reconfigure()
		{
			// The previous table is disposed before a new one is built. When the input is missing
			// or empty, no new table is created.
			if (m_measurementsTable != null)
			{
				m_measurementsTable.dispose();
				m_measurementsTable = null;
			}
			
			if (m_inputDataSource != null && m_inputDataSource.content().size() > 0)
			{
				// The compareAll flag in the model decides the table type. A change to that flag
				// reaches this method through the model change listener.
				if (compareAll())
				{
					// Create a table with rows showing measurements from all users
					m_measurementsTable = new AllUsersRowMeasurementsTable(this);
				}
				else
				{
					// Create a table with rows showing measurements for a single user
					m_measurementsTable = new OneUserRowMeasurementsTable(this);
				}
				// The new table is filled at once, so the UI shows current rows after every
				// rebuild.
				m_measurementsTable.update();
			}
		}
		
		/// <summary> Construct a measure controls</summary>
		/// <param name="ui">The user interface for this object.
		/// </param>
		public MeasureControlsCore(MeasureControlsUI ui)
		{
			m_listenerAdded = false;
			m_viewerList = new java.util.ArrayList();
			// Set default values for member data
			m_mirrorContext = null;
			
			
			// Initialise the port sinks
			modelPortSink = new JMeasureControlsModelPortSink(this);
			
			productPortSink = new JMeasureControlsProductPortSink(this);
			
			viewerPortSink = new JMeasureControlsViewerPortSink(this);
			
			viewerDataPortSink = new JMeasureControlsViewerDataPortSink(this);
			
			lesionManagerPortSink = new JMeasureControlsLesionManagerPortSink(this);
			
			syncScrollerPortSink = new JMeasureControlsSyncScrollerPortSink(this);
			
			dataViewChanged = new JMeasureControlsDataViewChangeListener(this);
			model = new lornevia.data.model.DataDomainSentry(new JMeasureControlsModelQualifier(this));
			modelSink = new JMeasureControlsModelChangeListener(this);
			inputPortSink = new JMeasureControlsInputPortSink(this);
			inputDataSourceChanged = new JMeasureControlsInputDataSourceChangeListener(this);
			layerManagerPortSink = new JMeasureControlsLayerManagerPortSink(this);
			
			m_ui = ui;
			// The port listeners are added only after the portal exists, and every sink is built
			// before that, so a connection made during setup finds its sink ready.
			portal = new lornevia.core.PortalImpl((lornevia.core.Portal) ui, PORT_DEFINITIONS);
			portal.port("#ModelPort").addListener(modelPortSink);
			portal.port("#ProductPort").addListener(productPortSink);
			portal.port("#ViewerPort").addListener(viewerPortSink);
			portal.port("#LesionManagerPort").addListener(lesionManagerPortSink);
			portal.port("#SyncScrollerPort").addListener(syncScrollerPortSink);
			portal.port("#InputPort").addListener(inputPortSink);
			portal.port("#LayerManagerPort").addListener(layerManagerPortSink);
			// The model sentry watches the DataSet that the ModelPort sink hands it. Changes to
			// compareAll then rebuild the table.
			model.addListener(modelSink);
			m_logger = lornevia.application.core.utilities.Log.getLogger(this);
			
			// Initialise the measurements table
			m_measurementsTable = null;
			m_syncScrollerList = new java.util.ArrayList();
		}
		
		
		/* Update method for the measurements table */
		public virtual void  UpdateTable()
		{
			// Only update the display if the GUI exists
			if (m_ui != null)
				m_ui.UpdateTable();
		}
		
		
		/* Clear method for the measurements table */
		public virtual void  ClearTable()
		{
			// Only update the display if the GUI exists
			if (m_ui != null)
				m_ui.ClearTable();
		}
		
		
		/* Delete row from the measurements table */
		public virtual void  RemoveTableRow(int row)
		{
			// Only update the display if the GUI exists
			if (m_ui != null)
				m_ui.RemoveTableRow(row);
		}
		
		
		/* Update row in the measurements table */
		public virtual void  UpdateTableRow(int row)
		{
			// Only update the display if the GUI exists
			if (m_ui != null)
				m_ui.UpdateTableRow(row);
		}
		
		/* Update a cell in the measurements table */
		public virtual void  UpdateTableCell(int row, int col)
		{
			// Only update the display if the GUI exists
			if (m_ui != null)
				m_ui.UpdateTableCell(row, col);
		}
		
		
		/* Insert row in the measurements table */
		public virtual void  InsertTableRow(int row)
		{
			// Only update the display if the GUI exists
			if (m_ui != null)
				m_ui.InsertTableRow(row);
		}
		
		// Portal methods
		public virtual java.util.Iterator ports()
		{
			java.util.Iterator iter = this.portal.ports();
			return iter;
		}
		
		public virtual lornevia.core.Port port(string name)
		{
			return this.portal.port(name);
		}
		
		public virtual void  addPort(lornevia.core.Port.Definition defn)
		{
			this.portal.addPort(defn);
		}
		
		public virtual bool containsPort(string role)
		{
			return this.portal.containsPort(role);
		}
		
		public virtual void  clear()
		{
			this.portal.clear();
		}
		
		public virtual void  addListener(lornevia.core.Portal.Listener listener)
		{
			this.portal.addListener(listener);
		}
		
		public virtual void  removeListener(lornevia.core.Portal.Listener listener)
		{
			this.portal.removeListener(listener);
		}
		
		/// <summary>Get the model<para>
		/// </para></summary>
		public virtual lornevia.data.model.DataSet getModel()
		{
			lornevia.core.Port modelPort = port("#ModelPort");
			// The model is the wire on pin 0 of the ModelPort, or null when nothing is connected.
			lornevia.data.model.DataSet model = modelPort.count() <= 0?null:(lornevia.data.model.DataSet) modelPort.pin(0).wire();
			return model;
		}
		
		/// <summary>Set the model<para>
		/// </para></summary>
		public virtual void  setModel(lornevia.data.model.DataSet model)
		{
			lornevia.data.model.DataSet current = getModel();
			// Connecting the same model again is skipped. Otherwise the old model is disconnected
			// before the new one is connected, so the port never holds two models.
			if (current == model)
			{
				return ;
			}
			if (current != null)
			{
				port("#ModelPort").disconnect(current);
			}
			if (model != null)
			{
				port("#ModelPort").connect(model);
			}
		}
		
		/// <summary> Returns the viewers.
		/// 
		/// </summary>
		/// <returns> The viewers
		/// </returns>
		public virtual java.util.List getViewers()
		{
			java.util.List viewerList = m_viewerList;
			return viewerList;
		}
		
		/// <summary> Get the LesionManager system.
		/// 
		/// </summary>
		/// <returns> The lesion manager.
		/// </returns>
		[com.ms.vjsharp.cor.JavaFlags(4)]
		public virtual lornevia.application.mirror.imaging.utilities.LesionManager getLesionManager()
		{
			lornevia.application.mirror.imaging.utilities.LesionManager manager = m_lesionManager;
			return manager;
		}
		
		/// <summary> Get the LayerManager system.
		/// 
		/// </summary>
		/// <returns> The layer manager.
		/// </returns>
		[com.ms.vjsharp.cor.JavaFlags(4)]
		public virtual lornevia.application.mirror.imaging.utilities.LayerManager getLayerManager()
		{
			lornevia.application.mirror.imaging.utilities.LayerManager manager = m_layerManager;
			return manager;
		}
		
		
		/// <summary> If the specified table row contains a lesion, scroll the display to show that lesion</summary>
		/// <param name="tableRow">The row of the table containing the lesion
		/// </param>
		public virtual void  scrollToLesion(int tableRow)
		{
			// Check if we have a table to scroll
			if (m_measurementsTable == null)
				return ;
			
			// Check if this is a header row
			if (tableRow < m_measurementsTable.getNumberOfHeaderRows())
				return ;
			
			// Scroll all viewers to show the lesion corresponding to the table row
			for (int count = 0; count < m_viewerList.size(); count++)
			{
				lornevia.imaging.viewer.Viewer viewer = (lornevia.imaging.viewer.Viewer) m_viewerList.get(count);
				lornevia.data.DataView dataView = lornevia.application.mirror.imaging.utilities.ImageUtils.getFirstDataView(viewer);
				// The mode is read again for each viewer, but it comes from the shared model, so
				// every viewer is handled the same way.
				if (lesions2D())
				{
					// Scroll to image if in 2D mode and the slice contains the lesion
					Measurement measurement = m_measurementsTable.getMeasurement(tableRow);
					// The 2D scroll happens only if this viewer's DataView holds the measurement's
					// first image. A viewer showing another series is left where it is.
					if (measurement != null && dataView.contains(measurement.getDataView().image(new lornevia.data.DataPoint(0))))
					{
						int index = m_lesionManager.findImageIndex(dataView, measurement.getLayerId(), measurement.getMeasurementType(), measurement.getLesionNumber());
						lornevia.application.mirror.imaging.utilities.ImageUtils.scrollToOffset(viewer, index);
					}
				}
				else
				{
					// Scroll to the lesion if in 3D MPR mode
					Measurement measurement = m_measurementsTable.getMeasurement(tableRow);
					if (measurement != null)
					{
						scrollToMPRLesion(dataView, measurement.getSetId(), measurement.getLayerId(), measurement.getMeasurementType(), measurement.getLesionNumber());
					}
				}
			}
		}
		
		/// <summary> Scroll an MPR viewer to the location of a specified lesion</summary>
		/// <param name="dataView">The dataView contains a multiplanar display.
		/// </param>
		/// <param name="identifier">The view containing the lesion to show
		/// </param>
		/// <param name="layerId">The layer containing the lesion to show
		/// </param>
		/// <param name="measurementType">The type of lesion to show
		/// </param>
		/// <param name="lesionNum">The number of the lesion to show
		/// </param>
		[com.ms.vjsharp.cor.JavaFlags(4)]
		public virtual void  scrollToMPRLesion(lornevia.data.DataView dataView, string identifier, string layerId, int measurementType, int lesionNum)
		{
			lornevia.data.model.DataSet lesionGraphic = null;
			
			// Find the correct plane and presentation state
			for (int x = 0; x < dataView.length(0); x++)
			{
				lornevia.data.model.DataNode image = dataView.image(new lornevia.data.DataPoint(x));
				if (com.ms.vjsharp.lang.StringImpl.equals(lornevia.application.mirror.imaging.utilities.ImageUtils.viewName(image), identifier))
				{
					lornevia.data.model.DataNode presentation = dataView.presentation(image);
					
					// Search graphic annotations until we find the one containing the lesion
					for (int y = 0; y < presentation.sizeOf(7340033, 0) && lesionGraphic == null; y++)
					{
						lornevia.data.model.DataSet graphic = presentation.getDataSetAt(7340033, y);
						string id = graphic.getStringAt(7340034, 0, "");
						// Only annotations whose layer id equals layerId and that have at least
						// one contour are searched. Empty annotations are skipped, so
						// getDataSetAt(..., 0) below always has an item.
						if (com.ms.vjsharp.lang.StringImpl.equals(layerId, id) && graphic.sizeOf(7340041, 0) > 0)
						{
							// Measurement types 0, 1 and 3 are matched against lesion, crosshair
							// and non-target graphics. Each contour's number is then compared with
							// lesionNum. Type 2 looks only at the first contour and uses
							// ContourUtils to read its number.
							if ((lornevia.application.mirror.imaging.utilities.ContourUtils.isLesion(graphic, null) && measurementType == 0) || (lornevia.application.mirror.imaging.utilities.ContourUtils.isCrosshair(graphic, null) && measurementType == 1) || (lornevia.application.mirror.imaging.utilities.ContourUtils.isNonTarget(graphic, null) && measurementType == 3))
							{
								// Look for lesions, crosshairs and nontarget contours
								for (int ci = 0; ci < graphic.sizeOf(7340041); ci++)
								{
									lornevia.data.model.DataSet contour = graphic.getDataSetAt(7340041, ci);
									int contourNum = contour.getIntAt(536940699, 0, 0);
									if (contourNum == lesionNum)
									{
										lesionGraphic = contour;
										break;
									}
								}
							}
							else if (measurementType == 2)
							{
								// Look for contours inside of segmented ellipses
								lornevia.data.model.DataSet contour = graphic.getDataSetAt(7340041, 0);
								if (lornevia.application.mirror.imaging.utilities.ContourUtils.isContour(graphic, contour))
								{
									int contourNum = lornevia.application.mirror.imaging.utilities.ContourUtils.getContourNumber(contour);
									if (contourNum == lesionNum)
									{
										lesionGraphic = contour;
										break;
									}
								}
							}
						}
					}
				}
			}
			// Scroll to the required layer
			if (lesionGraphic != null)
			{
				// The scroll is carried out by the LesionData aspect that the lesion manager
				// attached to the contour. If no aspect is attached, nothing happens.
				lornevia.application.mirror.imaging.utilities.LesionData lesion = (lornevia.application.mirror.imaging.utilities.LesionData) lesionGraphic.getAspect(m_lesionManager, 0);
				if (lesion != null)
					lesion.scrollToLesion();
			}
		}
		
		
		/// <summary> Scroll to first lesion in target layer</summary>
		/// <param name="layerName">The layer name CT or MR
		/// </param>
		/// <param name="userName">The user name H1, H2
		/// </param>
		public virtual void  scrollToFirstTargetLesion(string layerName, string userName)
		{
			string layerId = m_layerManager.getLayerId(layerName, userName);
			
			// Break any scrolling link
			setLinkedScrolling(false);
			
			for (int count = 0; count < m_viewerList.size(); count++)
			{
				lornevia.imaging.viewer.Viewer viewer = (lornevia.imaging.viewer.Viewer) m_viewerList.get(count);
				lornevia.data.DataView dataView = lornevia.application.mirror.imaging.utilities.ImageUtils.getFirstDataView(viewer);
				if (lesions2D())
				{
					// Attempt to find the first of either a lesion or boundary measurement.
					int lesioni = m_lesionManager.findImageIndex(dataView, layerId, 0, 1);
					int bnddryi = m_lesionManager.findImageIndex(dataView, layerId, 1, 1);
					
					// If we didn't find either, default the lesion to the first slice.
					int index = 0;
					// findImageIndex returns -1 when nothing is found. If both are -1, or the only
					// hit is at 0, index stays 0 and the viewer goes to the first slice. Example:
					// lesioni 7 and bnddryi -1 gives 7; lesioni 7 and bnddryi 3 gives 3.
					if (bnddryi == - 1)
					{
						if (lesioni > 0)
						{
							index = lesioni;
						}
					}
					else if (lesioni == - 1)
					{
						if (bnddryi > 0)
						{
							index = bnddryi;
						}
					}
					else
					{
						index = System.Math.Min(lesioni, bnddryi);
					}
					// index starts at 0 and only takes lesioni or bnddryi when they are above 0,
					// or their minimum, so in 2D mode this returns after scrolling the first
					// viewer; the info message below is reached only in MPR mode or when there are
					// no viewers.
					lornevia.application.mirror.imaging.utilities.ImageUtils.scrollToOffset(viewer, index);
					if (index >= 0)
					{
						return ;
					}
				}
				else
				{
					// Attempt to find the first of either a lesion and boundary first
					int lesioni = this.getFirstLesionOffset(dataView, layerId, 5);
					int bnddryi = this.getFirstLesionOffset(dataView, layerId, 7);
					lornevia.data.model.DataSet lesionGraphic = null;
					
					// If we didn't find either, default the lesion to the first slice.
					if (bnddryi == - 1)
					{
						if (lesioni >= 0)
						{
							lesionGraphic = m_lesionManager.findGraphic(dataView, layerId, 0, 1);
						}
					}
					else if (lesioni == - 1)
					{
						if (bnddryi >= 0)
						{
							lesionGraphic = m_lesionManager.findGraphic(dataView, layerId, 1, 1);
						}
					}
					else if (lesioni < bnddryi)
					{
						lesionGraphic = m_lesionManager.findGraphic(dataView, layerId, 0, 1);
					}
					else
					{
						lesionGraphic = m_lesionManager.findGraphic(dataView, layerId, 1, 1);
					}
					
					if (lesionGraphic != null)
					{
						lornevia.application.mirror.imaging.utilities.LesionData lesion = (lornevia.application.mirror.imaging.utilities.LesionData) lesionGraphic.getAspect(m_lesionManager, 0);
						if (lesion != null)
							lesion.scrollToLesion();
					}
				}
			}
			
			// Show the info message
			lornevia.util.LocaleResourceManager lrm = (lornevia.util.LocaleResourceManager) lornevia.core.ContextBroker.bindToObject("#LocaleResourceManager");
			System.String infoMsg = lrm.getStringResource(System.Reflection.Assembly.GetExecutingAssembly(), "lornevia.application.mirror.ui.measurecontrols.resources.UImeasurecontrolsRes", "ErrorScrollMsg");
			lornevia.application.mirror.imaging.utilities.UiUtils.displayInfo(infoMsg);
		}
		
		/// <summary> Returns the offset value of the first lesion found per layer.</summary>
		/// <param name="dataView">The top level node in the Viewers model
		/// </param>
		/// <param name="layerId">The id of the layer to process
		/// </param>
		/// <param name="lesionGraphicType">Indicates graphic type. Unidimensional, bidimensional(contour) or crosshair
		/// </param>
		/// <returns> the offset value of the first lesion found per layer
		/// </returns>
		private int getFirstLesionOffset(lornevia.data.DataView dataView, string layerId, int lesionGraphicType)
		{
			// Returns the index of the first slice whose presentation holds a graphic of the given
			// type for layerId, or -1 if no slice has one (including an empty view).
			int firstLesionSlice = - 1;
			for (int i = 0; i < dataView.length(0); i++)
			{
				lornevia.data.model.DataSet presentation = dataView.presentation(new lornevia.data.DataPoint(i));
				if (lornevia.application.mirror.imaging.utilities.LesionManager.findGraphicAnnotation(presentation, layerId, lesionGraphicType, false) != null)
				{
					firstLesionSlice = i;
					break;
				}
			}
			return firstLesionSlice;
		}
		
		/// <summary> Check if the viewers are linked to scroll together
		/// 
		/// </summary>
		/// <returns> True if the viewers are linked
		/// </returns>
		private bool getLinkedScrolling()
		{
			// Only the first scroller is read, on the assumption that all scrollers carry the same
			// link value, which setLinkedScrolling keeps in step. With no scrollers the viewers
			// count as unlinked.
			if (m_syncScrollerList.size() > 0)
			{
				lornevia.application.mirror.ui.syncscroller.SyncScroller linkScroller = (lornevia.application.mirror.ui.syncscroller.SyncScroller) m_syncScrollerList.get(0);
				bool link = linkScroller.getModel().getIntAt(lornevia.application.mirror.ui.syncscroller.SyncScroller.Model.link, 0, 0) == 1?true:false;
				return link;
			}
			else
			{
				return false;
			}
		}
		
		/// <summary> Scroll all viewers by the same amount so that they show corresponding images
		/// 
		/// </summary>
		/// <param name="link">The indication of if to make the viewers scroll together
		/// </param>
		private void  setLinkedScrolling(bool link)
		{
			for (int count = 0; count < m_syncScrollerList.size(); count++)
			{
				// Get a synchronized scroller
				lornevia.application.mirror.ui.syncscroller.SyncScroller scroller = (lornevia.application.mirror.ui.syncscroller.SyncScroller) m_syncScrollerList.get(count);
				
				// Alter the link
				scroller.getModel().beginUpdate();
				scroller.getModel().setAt(lornevia.application.mirror.ui.syncscroller.SyncScroller.Model.link, 0, (link == false)?0:1);
				scroller.getModel().setAt(lornevia.application.mirror.ui.syncscroller.SyncScroller.Model.policy, 0, 2);
				scroller.getModel().endUpdate();
			}
		}
		
		/// <summary> Find all the DataViews which are currently being displayed by the viewers
		/// 
		/// </summary>
		/// <returns> A list of DataViews
		/// </returns>
		public virtual java.util.ArrayList getDisplayedDataViews()
		{
			java.util.ArrayList list = new java.util.ArrayList();
			
			// Get the trees from the viewers
			for (int count = 0; count < m_viewerList.size(); count++)
			{
				lornevia.imaging.viewer.Viewer viewer = (lornevia.imaging.viewer.Viewer) m_viewerList.get(count);
				
				lornevia.data.DataView dataView = lornevia.application.mirror.imaging.utilities.ImageUtils.getFirstDataView(viewer);
				if (dataView != null)
				{
					list.add(dataView);
				}
			}
			return list;
		}
		
		/// <summary> Are we in 2D or MPR display mode?
		/// 
		/// </summary>
		/// <returns> True if we are in 2D
		/// </returns>
		public virtual bool lesions2D()
		{
			// If the model has no lesions2d value, the default of 1 means 2D mode. The call needs
			// a model connected to the ModelPort, because getModel returns null otherwise.
			return getModel().getIntAt(MeasureControls.Model.lesions2d, 0, 1) == 1?true:false;
		}
		
		/// <summary> Are we in compare all or compare a user mode?
		/// 
		/// </summary>
		/// <returns> True if we are in compare all
		/// </returns>
		public virtual bool compareAll()
		{
			// If the model has no compareAll value, the default of 0 means single-user mode.
			return getModel().getIntAt(MeasureControls.Model.compareAll, 0, 0) == 1?true:false;
		}

		/// <summary> Display file chooser for saving file
		/// </summary>
		public virtual void exportResultsTable()
		{
            string filePath = m_ui.SelectOutputFile();
			// A null path means the user cancelled, and nothing is written. The table must exist
			// when the user confirms a path.
			if (filePath != null)
			{
				m_measurementsTable.writeResultsTableToFile(filePath);
			}
		}
		
		/// <summary> Replace every occurrence of a substring</summary>
		/// <param name="target">The string to search
		/// </param>
		/// <param name="from">The original substring
		/// </param>
		/// <param name="to">The replacement substring
		/// </param>
		public static System.String replaceSubString(System.String target, System.String from, System.String to)
		{
			// Check if substring is present
			int index = com.ms.vjsharp.lang.StringImpl.indexOf(target, from);
			// When from does not occur, target is returned unchanged. Otherwise each match is
			// copied over in turn and the search starts again after the replaced part, so matches
			// never overlap. Example: target "a.b.c", from ".", to "-" gives "a-b-c".
			if (index == - 1)
			{
				return target;
			}
			
			// Compute CharArray of from substring
			int fromLength = com.ms.vjsharp.lang.StringImpl.length(from);
			char[] targetArray = com.ms.vjsharp.lang.StringImpl.toCharArray(target);
			
			// Create a string buffer to hold the converted result of the subString
			java.lang.StringBuffer subStringChange = new java.lang.StringBuffer();
			int start = 0;
			
			while (index !=  - 1)
			{
				// Copy all the characters in the from string except the substring
				subStringChange.append(targetArray, start, index - start);
				
				// Insert the replacement subString
				subStringChange.append(to);
				// If from is empty, this index does not move forward and the loop never ends.
				// Callers must pass a non-empty from.
				start = index + fromLength;
				index = com.ms.vjsharp.lang.StringImpl.indexOf(target, from, start);
			}
			
			// Append the remaining part of the string
			subStringChange.append(targetArray, start, targetArray.Length - start);
			
			// return the replaced string
			return subStringChange.ToString();
		}
		
		/// <summary> Get the number of columns in the results table
		/// 
		/// </summary>
		/// <returns> The number of columns in the results table
		/// </returns>
		public virtual int getNumberOfColumns()
		{
			if (m_measurementsTable != null)
			{
				return m_measurementsTable.getNumberOfColumns();
			}
			else
			{
				return 0;
			}
		}
		
		/// <summary> Get the number of rows in the results table
		/// 
		/// </summary>
		/// <returns> The number of rows in the results table
		/// </returns>
		public virtual int getNumberOfRows()
		{
			if (m_measurementsTable != null)
			{
				return m_measurementsTable.getNumberOfRows();
			}
			else
			{
				return 0;
			}
		}
		
		/// <summary> Get the contents of the specified results table cell</summary>
		/// <param name="row">The row containing the cell to query
		/// </param>
		/// <param name="col">The column containing the cell to query
		/// 
		/// </param>
		/// <returns> The cell contents, as text
		/// </returns>
		public virtual System.String getCellValue(int row, int col)
		{
			if (m_measurementsTable != null)
			{
				return m_measurementsTable.getCellValue(row, col);
			}
			else
			{
				return "";
			}
		}
		
		/// <summary> Does the input data have any content</summary>
		/// <returns> True if there is current input
		/// </returns>
		public virtual bool hasInput()
		{
			return (m_inputDataSource != null && m_inputDataSource.content().size() > 0)?true:false;
		}
		
		/// <summary> Get the current DataView</summary>
		/// <returns> The active data view
		/// </returns>
		public virtual lornevia.data.DataView getCurrentDataView()
		{
			for (int count = 0; count < m_viewerList.size(); count++)
			{
				lornevia.imaging.viewer.Viewer viewer = (lornevia.imaging.viewer.Viewer) m_viewerList.get(count);
				// Returns the DataView of the first current viewer that has at least one image. A
				// current viewer with an empty view is skipped.
				if (this.isCurrentViewer(viewer))
				{
					lornevia.data.DataView dataView = lornevia.application.mirror.imaging.utilities.ImageUtils.getFirstDataView(viewer);
					if (dataView.length(0) > 0)
					{
						return dataView;
					}
				}
			}
			return null;
		}
		
		/// <summary> Get the number of header columns in the results table
		/// 
		/// </summary>
		/// <returns> The number of header columns in the results table
		/// </returns>
		public virtual int getNumberOfHeaderColumns()
		{
			if (m_measurementsTable != null)
			{
				return m_measurementsTable.getNumberOfHeaderColumns();
			}
			else
			{
				return 0;
			}
		}

		/// <summary> Get the number of header rows in the results table
		/// 
		/// </summary>
		/// <returns> The number of header rows in the results table
		/// </returns>
		public virtual int getNumberOfHeaderRows()
		{
			if (m_measurementsTable != null)
			{
				return m_measurementsTable.getNumberOfHeaderRows();
			}
			else
			{
				return 0;
			}
		}
		
		/// <summary> Is this viewer currently displaying an image in its full
		/// hierarchy state ? In other words, is this viewer the current viewer?
		/// </summary>
		private bool isCurrentViewer(lornevia.imaging.viewer.Viewer viewer)
		{
			lornevia.data.model.DataSet current = viewer.getModel().getDataSetAt(1074221314, 0, null);
			if (current != null)
			{
				int index = current.getIntAt(1074221068, 0, 0);
				// A viewer counts as current when its model holds the entry and the index stored
				// in it is zero or more. A missing entry means it is not current.
				return (index >= 0);
			}
			else
			{
				return false;
			}
		}
		
		/// <summary> Get the contextual layer identifier (used to link lesions to layers)
		/// 
		/// </summary>
		/// <returns> The layer id
		/// </returns>
		public virtual System.String getLayerId()
		{
			if (m_layerManager != null)
			{
				return m_layerManager.getActiveLayerId();
			}
			else
			{
				return "";
			}
		}
		
		/// <summary> Get the view identifier for an image in a multi view set</summary>
		/// <param name="image">The set to check
		/// 
		/// </param>
		/// <returns> The identifier for the set, if any
		/// </returns>
		public virtual System.String getSetID(lornevia.data.model.DataSet image)
		{
			// In 2D mode measurements carry no set id, so an empty string is returned. In MPR mode
			// the image's view name is used, and scrollToMPRLesion matches that name again.
			if (lesions2D())
			{
				return "";
			}
			else
			{
				return lornevia.application.mirror.imaging.utilities.ImageUtils.viewName(image);
			}
		}
		
		/// <summary> Retrieve the active non target layer id.
		/// Used that the new cursor created allways will point to this layer
		/// If the layer manager is null the id return will be empty.
		/// </summary>
		public virtual System.String getActiveNonTargetLayerId()
		{
			if (m_layerManager != null)
			{
				return m_layerManager.getActiveNonTargetLayerId();
			}
			else
			{
				return "";
			}
		}
		
		/// <summary> returns the contextual user name (used to link lesions to a specific user)
		/// 
		/// </summary>
		/// <returns> String representing the tag.
		/// </returns>
		public virtual System.String getActiveUserName()
		{
			if (m_layerManager != null)
			{
				return m_layerManager.getActiveUserName();
			}
			else
			{
				return "";
			}
		}
		
		/// <summary> Compute the length of the lesion defined by a Data Set directed
		/// graph when applied to a specific CT/MR Data Set hierarchy.
		/// </summary>
		public virtual double getLength(lornevia.data.model.DataNode image, lornevia.data.model.DataNode presentation, lornevia.data.model.DataSet graphic, int index)
		{
			double length = lornevia.application.mirror.imaging.utilities.LesionManager.getLength(image, presentation, graphic, index);
			return length;
		}
		
		/// <summary> Get the data view which contains a specified DICOM series</summary>
		/// <param name="seriesInstanceUid">Uid of the Series to scroll
		/// </param>
		public virtual lornevia.data.DataView getDataView(System.String seriesInstanceUid)
		{
			for (int count = 0; count < m_viewerList.size(); count++)
			{
				lornevia.imaging.viewer.Viewer viewer = (lornevia.imaging.viewer.Viewer) m_viewerList.get(count);
				lornevia.data.DataView dataView = lornevia.application.mirror.imaging.utilities.ImageUtils.getFirstDataView(viewer);
				// Viewers with empty views, or without a source series, are skipped. The first
				// viewer whose series uid equals seriesInstanceUid is returned, and null if none
				// does.
				if (dataView.length(0) > 0)
				{
					lornevia.data.model.DataNode exam = getSourceSeries(dataView);
					if (exam == null)
						continue;
					
					System.String uid = exam.getStringAt(2097166, 0, "");
					if (com.ms.vjsharp.lang.StringImpl.equals(uid, seriesInstanceUid))
					{
						return dataView;
					}
				}
			}
			return null;
		}
		
		/// <summary> Get the mirror context
		/// 
		/// </summary>
		/// <returns> MirrorContext
		/// </returns>
		public virtual lornevia.application.mirror.data.MirrorContext getMirrorContext()
		{
			lornevia.application.mirror.data.MirrorContext mContext = m_mirrorContext;
			return mContext;
		}
		
		/// <summary> Forces the table to sort by the values of the specified column
		/// 
		/// </summary>
		/// <param name="columnIndex">The index of the column to sort
		/// </param>
		public virtual void  sortByColumn(int columnIndex)
		{
			if (m_measurementsTable != null)
			{
				m_measurementsTable.sortByColumn(columnIndex);
			}
		}
		
		[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
		[com.ms.vjsharp.cor.JavaFlags(4227077)]
		public virtual object MemberwiseClone()
		{
			com.ms.vjsharp.lang.ObjectImpl.clone(this);
			return base.MemberwiseClone();
		}
		
		[com.ms.vjsharp.cor.JavaFlags(4227073)]
		public override System.String ToString()
		{
			return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
		}
		
		[com.ms.vjsharp.cor.JavaInterfaces("1;lornevia/core/Portal+Listener;")]
		[com.ms.vjsharp.cor.JavaFlags(32)]
		[com.ms.vjsharp.cor.InnerAttribute]
		public class JMeasureControlsModelPortSink : lornevia.core.Portal.Listener
		{
			[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
			[com.ms.vjsharp.cor.JavaFlags(32770)]
			private MeasureControlsCore outer;

			public virtual void  connected(lornevia.core.Pin pin)
			{
				lornevia.data.model.DataSet current = (lornevia.data.model.DataSet) pin.wire();
				if (current == null)
					return ;
				
				// Ensure that all of the required contents are present
				current.complete(lornevia.application.mirror.ui.measurecontrols.MeasureControls.Model.template());
				// Register as a listener to the model
				this.outer.model.setDataSet(current);
			}
			
			public virtual void  disconnected(lornevia.core.Pin pin)
			{
				// Detaching the sentry stops change events from a model that is no longer
				// connected.
				this.outer.model.setDataSet(null);
			}
			public JMeasureControlsModelPortSink(MeasureControlsCore parent)
			{
				outer = parent;
				if (parent == null)
				{
					throw new java.lang.NullPointerException();
				}
			}
			
			[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
			[com.ms.vjsharp.cor.JavaFlags(4227077)]
			public virtual object MemberwiseClone()
			{
				com.ms.vjsharp.lang.ObjectImpl.clone(this);
				return base.MemberwiseClone();
			}
			
			[com.ms.vjsharp.cor.JavaFlags(4227073)]
			public override System.String ToString()
			{
				return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
			}
		}
		
		[com.ms.vjsharp.cor.JavaFlags(32)]
		[com.ms.vjsharp.cor.InnerAttribute]
		[com.ms.vjsharp.cor.JavaInterfaces("1;lornevia/core/Portal+Listener;")]
		public class JMeasureControlsProductPortSink : lornevia.core.Portal.Listener
		{
			[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
			[com.ms.vjsharp.cor.JavaFlags(32770)]
			private MeasureControlsCore outer;

			public virtual void  connected(lornevia.core.Pin pin)
			{
				lornevia.application.mirror.imaging.utilities.IResponseProduct product = (lornevia.application.mirror.imaging.utilities.IResponseProduct) pin.wire();
				// The mirror context is taken from the connected product and cleared again on
				// disconnect.
				this.outer.m_mirrorContext = product.getMirrorContext();
			}
			
			public virtual void  disconnected(lornevia.core.Pin pin)
			{
				this.outer.m_mirrorContext = null;
			}
			public JMeasureControlsProductPortSink(MeasureControlsCore parent)
			{
				outer = parent;
				if (parent == null)
				{
					throw new java.lang.NullPointerException();
				}
			}
			
			[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
			[com.ms.vjsharp.cor.JavaFlags(4227077)]
			public virtual object MemberwiseClone()
			{
				com.ms.vjsharp.lang.ObjectImpl.clone(this);
				return base.MemberwiseClone();
			}
			
			[com.ms.vjsharp.cor.JavaFlags(4227073)]
			public override System.String ToString()
			{
				return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
			}
		}
		
		[com.ms.vjsharp.cor.JavaFlags(32)]
		[com.ms.vjsharp.cor.JavaInterfaces("1;lornevia/core/Portal+Listener;")]
		[com.ms.vjsharp.cor.InnerAttribute]
		public class JMeasureControlsViewerPortSink : lornevia.core.Portal.Listener
		{
			[com.ms.vjsharp.cor.JavaFlags(32770)]
			[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
			private MeasureControlsCore outer;

			public virtual void  connected(lornevia.core.Pin pin)
			{
				// Register as a listener with the data model
				lornevia.imaging.viewer.Viewer viewer = (lornevia.imaging.viewer.Viewer) pin.wire();
				this.outer.m_viewerList.add(viewer);
				// If the viewer has no DataView yet, this listens on its DataPort instead, and the
				// data port sink attaches the change listener once a view arrives.
				lornevia.data.DataView current = lornevia.application.mirror.imaging.utilities.ImageUtils.getFirstDataView(viewer);
				if (current != null)
				{
					current.addListener(this.outer.dataViewChanged);
				}
				else
				{
					// Listen for data model to become available
					viewer.port("#DataPort").addListener(this.outer.viewerDataPortSink);
				}
			}
			
			public virtual void  disconnected(lornevia.core.Pin pin)
			{
				lornevia.imaging.viewer.Viewer viewer = (lornevia.imaging.viewer.Viewer) pin.wire();
				lornevia.data.DataView current = lornevia.application.mirror.imaging.utilities.ImageUtils.getFirstDataView(viewer);
				// The listener is removed before the viewer leaves the list, so a viewer that is
				// gone raises no more scroll events.
				if (current != null)
				{
					current.removeListener(this.outer.dataViewChanged);
				}
				this.outer.m_viewerList.remove(viewer);
			}
			public JMeasureControlsViewerPortSink(MeasureControlsCore parent)
			{
				outer = parent;
				if (parent == null)
				{
					throw new java.lang.NullPointerException();
				}
			}
			
			[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
			[com.ms.vjsharp.cor.JavaFlags(4227077)]
			public virtual object MemberwiseClone()
			{
				com.ms.vjsharp.lang.ObjectImpl.clone(this);
				return base.MemberwiseClone();
			}
			
			[com.ms.vjsharp.cor.JavaFlags(4227073)]
			public override System.String ToString()
			{
				return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
			}
		}
		
		[com.ms.vjsharp.cor.JavaInterfaces("1;lornevia/core/Portal+Listener;")]
		[com.ms.vjsharp.cor.JavaFlags(32)]
		[com.ms.vjsharp.cor.InnerAttribute]
		public class JMeasureControlsViewerDataPortSink : lornevia.core.Portal.Listener
		{
			[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
			[com.ms.vjsharp.cor.JavaFlags(32770)]
			private MeasureControlsCore outer;

			public virtual void  connected(lornevia.core.Pin pin)
			{
				// Register as a listener with the data model
				lornevia.data.DataView current = (lornevia.data.DataView) pin.wire();
				// The view is attached only if it belongs to a viewer already in the list, and
				// only once.
				for (int count = 0; count < this.outer.m_viewerList.size(); count++)
				{
					lornevia.imaging.viewer.Viewer viewer = (lornevia.imaging.viewer.Viewer) this.outer.m_viewerList.get(count);
					lornevia.data.DataView dataView = lornevia.application.mirror.imaging.utilities.ImageUtils.getFirstDataView(viewer);
					if (dataView == current)
					{
						current.addListener(this.outer.dataViewChanged);
						break;
					}
				}
			}
			
			public virtual void  disconnected(lornevia.core.Pin pin)
			{
			}
			public JMeasureControlsViewerDataPortSink(MeasureControlsCore parent)
			{
				outer = parent;
				if (parent == null)
				{
					throw new java.lang.NullPointerException();
				}
			}
			
			[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
			[com.ms.vjsharp.cor.JavaFlags(4227077)]
			public virtual object MemberwiseClone()
			{
				com.ms.vjsharp.lang.ObjectImpl.clone(this);
				return base.MemberwiseClone();
			}
			
			[com.ms.vjsharp.cor.JavaFlags(4227073)]
			public override System.String ToString()
			{
				return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
			}
		}
		
		[com.ms.vjsharp.cor.JavaFlags(32)]
		[com.ms.vjsharp.cor.InnerAttribute]
		[com.ms.vjsharp.cor.JavaInterfaces("1;lornevia/core/Portal+Listener;")]
		public class JMeasureControlsLesionManagerPortSink : lornevia.core.Portal.Listener
		{
			[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
			[com.ms.vjsharp.cor.JavaFlags(32770)]
			private MeasureControlsCore outer;

			public virtual void  connected(lornevia.core.Pin pin)
			{
				// findImageIndex, findGraphic and the lesion aspect lookups all need this lesion
				// manager to be connected.
				this.outer.m_lesionManager = (lornevia.application.mirror.imaging.utilities.LesionManager) pin.wire();
			}
			
			public virtual void  disconnected(lornevia.core.Pin pin)
			{
				this.outer.m_lesionManager = null;
			}
			public JMeasureControlsLesionManagerPortSink(MeasureControlsCore parent)
			{
				outer = parent;
				if (parent == null)
				{
					throw new java.lang.NullPointerException();
				}
			}
			
			[com.ms.vjsharp.cor.JavaFlags(4227077)]
			[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
			public virtual object MemberwiseClone()
			{
				com.ms.vjsharp.lang.ObjectImpl.clone(this);
				return base.MemberwiseClone();
			}
			
			[com.ms.vjsharp.cor.JavaFlags(4227073)]
			public override System.String ToString()
			{
				return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
			}
		}
		
		[com.ms.vjsharp.cor.JavaInterfaces("1;lornevia/core/Portal+Listener;")]
		[com.ms.vjsharp.cor.JavaFlags(32)]
		[com.ms.vjsharp.cor.InnerAttribute]
		public class JMeasureControlsSyncScrollerPortSink : lornevia.core.Portal.Listener
		{
			[com.ms.vjsharp.cor.JavaFlags(32770)]
			[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
			private MeasureControlsCore outer;

			public virtual void  connected(lornevia.core.Pin pin)
			{
				// Register as a listener with the scroller
				this.outer.m_syncScrollerList.add(pin.wire());
			}
			
			public virtual void  disconnected(lornevia.core.Pin pin)
			{
				this.outer.m_syncScrollerList.remove(pin.wire());
			}
			public JMeasureControlsSyncScrollerPortSink(MeasureControlsCore parent)
			{
				outer = parent;
				if (parent == null)
				{
					throw new java.lang.NullPointerException();
				}
			}
			
			[com.ms.vjsharp.cor.JavaFlags(4227077)]
			[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
			public virtual object MemberwiseClone()
			{
				com.ms.vjsharp.lang.ObjectImpl.clone(this);
				return base.MemberwiseClone();
			}
			
			[com.ms.vjsharp.cor.JavaFlags(4227073)]
			public override System.String ToString()
			{
				return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
			}
		}
		
		[com.ms.vjsharp.cor.JavaInterfaces("1;lornevia/data/DataSource+ChangeListener;")]
		[com.ms.vjsharp.cor.JavaFlags(32)]
		[com.ms.vjsharp.cor.InnerAttribute]
		public class JMeasureControlsDataViewChangeListener : lornevia.data.DataSource.ChangeListener
		{
			[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
			[com.ms.vjsharp.cor.JavaFlags(32770)]
			private MeasureControlsCore outer;

			public virtual void  occurred(lornevia.data.DataSource source, lornevia.data.DataSource.ChangeEvent e)
			{
				lornevia.data.DataView dataView = (lornevia.data.DataView) source;
				
				// On change ensure that layers of the specified type are visible
				if (!this.outer.getLinkedScrolling())
				{
					System.String user = this.outer.getActiveUserName();
					for (int count = 0; count < this.outer.m_viewerList.size(); count++)
					{
						lornevia.imaging.viewer.Viewer viewer = (lornevia.imaging.viewer.Viewer) this.outer.m_viewerList.get(count);
						lornevia.data.DataView current = lornevia.application.mirror.imaging.utilities.ImageUtils.getFirstDataView(viewer);
						if (current == dataView && this.outer.lesions2D())
						{
							lornevia.application.mirror.imaging.utilities.ImageUtils.scrollToUserGraphic(viewer, user);
							break;
						}
					}
				}
			}
			public JMeasureControlsDataViewChangeListener(MeasureControlsCore parent)
			{
				outer = parent;
				if (parent == null)
				{
					throw new java.lang.NullPointerException();
				}
			}
			
			[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
			[com.ms.vjsharp.cor.JavaFlags(4227077)]
			public virtual object MemberwiseClone()
			{
				com.ms.vjsharp.lang.ObjectImpl.clone(this);
				return base.MemberwiseClone();
			}
			
			[com.ms.vjsharp.cor.JavaFlags(4227073)]
			public override System.String ToString()
			{
				return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
			}
		}
		
		[com.ms.vjsharp.cor.JavaFlags(32)]
		[com.ms.vjsharp.cor.JavaInterfaces("1;lornevia/data/model/DataDomainSentry+Qualifier;")]
		[com.ms.vjsharp.cor.InnerAttribute]
		public class JMeasureControlsModelQualifier : lornevia.data.model.DataDomainSentry.Qualifier
		{
			[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
			[com.ms.vjsharp.cor.JavaFlags(32770)]
			private MeasureControlsCore outer;

			public virtual bool belongs(lornevia.data.model.DataSet candidate, lornevia.data.model.DataSet parent)
			{
				// Every candidate is accepted, so the sentry tracks the whole model.
				return true;
			}
			public JMeasureControlsModelQualifier(MeasureControlsCore parent)
			{
				outer = parent;
				if (parent == null)
				{
					throw new java.lang.NullPointerException();
				}
			}
			
			[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
			[com.ms.vjsharp.cor.JavaFlags(4227077)]
			public virtual object MemberwiseClone()
			{
				com.ms.vjsharp.lang.ObjectImpl.clone(this);
				return base.MemberwiseClone();
			}
			
			[com.ms.vjsharp.cor.JavaFlags(4227073)]
			public override System.String ToString()
			{
				return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
			}
		}
		
		[com.ms.vjsharp.cor.JavaInterfaces("1;lornevia/data/model/StateChangeListener;")]
		[com.ms.vjsharp.cor.JavaFlags(32)]
		[com.ms.vjsharp.cor.InnerAttribute]
		public class JMeasureControlsModelChangeListener : lornevia.data.model.StateChangeListener
		{
			[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
			[com.ms.vjsharp.cor.JavaFlags(32770)]
			private MeasureControlsCore outer;

			public virtual void  occurred(object source, lornevia.data.model.StateChangeEvent e)
			{
				// Only attribute changes to compareAll rebuild the table. Each such change in one
				// event triggers its own rebuild.
				for (int i = 0; i < e.size(); i++)
				{
					if (e.get(i) is lornevia.data.model.AttributeStateChange)
					{
						lornevia.data.model.AttributeStateChange change = (lornevia.data.model.AttributeStateChange) e.get(i);
						if (change.tag() == MeasureControls.Model.compareAll)
						{
							this.outer.reconfigure();
						}
					}
				}
			}
			public JMeasureControlsModelChangeListener(MeasureControlsCore parent)
			{
				outer = parent;
				if (parent == null)
				{
					throw new java.lang.NullPointerException();
				}
			}
			
			[com.ms.vjsharp.cor.JavaFlags(4227077)]
			[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
			public virtual object MemberwiseClone()
			{
				com.ms.vjsharp.lang.ObjectImpl.clone(this);
				return base.MemberwiseClone();
			}
			
			[com.ms.vjsharp.cor.JavaFlags(4227073)]
			public override System.String ToString()
			{
				return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
			}
		}
		
		[com.ms.vjsharp.cor.JavaFlags(32)]
		[com.ms.vjsharp.cor.JavaInterfaces("1;lornevia/core/Portal+Listener;")]
		[com.ms.vjsharp.cor.InnerAttribute]
		public class JMeasureControlsInputPortSink : lornevia.core.Portal.Listener
		{
			[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
			[com.ms.vjsharp.cor.JavaFlags(32770)]
			private MeasureControlsCore outer;

			public virtual void  connected(lornevia.core.Pin pin)
			{
				this.outer.m_inputDataSource = (lornevia.data.DataSource) pin.wire();
				// The change listener is added before the first rebuild, so changes to the input
				// from then on rebuild the table again.
				this.outer.m_inputDataSource.addListener(this.outer.inputDataSourceChanged);
				this.outer.reconfigure();
			}
			
			public virtual void  disconnected(lornevia.core.Pin pin)
			{
				if (this.outer.m_inputDataSource != null)
				{
					this.outer.m_inputDataSource.removeListener(this.outer.inputDataSourceChanged);
					this.outer.m_inputDataSource = null;
					this.outer.reconfigure();
				}
			}
			public JMeasureControlsInputPortSink(MeasureControlsCore parent)
			{
				outer = parent;
				if (parent == null)
				{
					throw new java.lang.NullPointerException();
				}
			}
			
			[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
			[com.ms.vjsharp.cor.JavaFlags(4227077)]
			public virtual object MemberwiseClone()
			{
				com.ms.vjsharp.lang.ObjectImpl.clone(this);
				return base.MemberwiseClone();
			}
			
			[com.ms.vjsharp.cor.JavaFlags(4227073)]
			public override System.String ToString()
			{
				return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
			}
		}
		
		[com.ms.vjsharp.cor.JavaInterfaces("1;lornevia/data/DataSource+ChangeListener;")]
		[com.ms.vjsharp.cor.JavaFlags(32)]
		[com.ms.vjsharp.cor.InnerAttribute]
		public class JMeasureControlsInputDataSourceChangeListener : lornevia.data.DataSource.ChangeListener
		{
			[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
			[com.ms.vjsharp.cor.JavaFlags(32770)]
			private MeasureControlsCore outer;

			public virtual void  occurred(lornevia.data.DataSource source, lornevia.data.DataSource.ChangeEvent e)
			{
				// On any change, just re-configure the dialog entirely
				if (this.outer.m_inputDataSource != null)
				{
					this.outer.reconfigure();
				}
			}
			public JMeasureControlsInputDataSourceChangeListener(MeasureControlsCore parent)
			{
				outer = parent;
				if (parent == null)
				{
					throw new java.lang.NullPointerException();
				}
			}
			
			[com.ms.vjsharp.cor.JavaFlags(4227077)]
			[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
			public virtual object MemberwiseClone()
			{
				com.ms.vjsharp.lang.ObjectImpl.clone(this);
				return base.MemberwiseClone();
			}
			
			[com.ms.vjsharp.cor.JavaFlags(4227073)]
			public override System.String ToString()
			{
				return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
			}
		}
		
		[com.ms.vjsharp.cor.JavaFlags(32)]
		[com.ms.vjsharp.cor.JavaInterfaces("1;lornevia/core/Portal+Listener;")]
		[com.ms.vjsharp.cor.InnerAttribute]
		public class JMeasureControlsLayerManagerPortSink : lornevia.core.Portal.Listener
		{
			[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
			[com.ms.vjsharp.cor.JavaFlags(32770)]
			private MeasureControlsCore outer;

			public virtual void  connected(lornevia.core.Pin pin)
			{
				// The layer manager is held only while it is connected. The getters for layer id
				// and user name return "" while it is null.
				this.outer.m_layerManager = (lornevia.application.mirror.imaging.utilities.LayerManager) pin.wire();
			}
			
			public virtual void  disconnected(lornevia.core.Pin pin)
			{
				this.outer.m_layerManager = null;
			}
			public JMeasureControlsLayerManagerPortSink(MeasureControlsCore parent)
			{
				outer = parent;
				if (parent == null)
				{
					throw new java.lang.NullPointerException();
				}
			}
			
			[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
			[com.ms.vjsharp.cor.JavaFlags(4227077)]
			public virtual object MemberwiseClone()
			{
				com.ms.vjsharp.lang.ObjectImpl.clone(this);
				return base.MemberwiseClone();
			}
			
			[com.ms.vjsharp.cor.JavaFlags(4227073)]
			public override System.String ToString()
			{
				return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
			}
		}
	}
}
