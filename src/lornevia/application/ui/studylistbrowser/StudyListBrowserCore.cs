/*
 * Backs a study list browser component. It exposes four named ports through a PortalImpl, watches
 * the study-list DataSet attached on the model port, and turns changes of chosen attributes into
 * refresh(Change) calls that subclasses implement. Load requests either go straight into the
 * application data context or are connected to the output port, depending on the model's output
 * mode, and each navigator load is written to a HIPAA audit log. When a database connection is
 * set, observers on the Image, Gspss and StructReport tables feed record additions and removals
 * into an UpdateCache, which delays and merges them per series before a worker raises
 * DbsImageAdded or DbsImageRemoved refreshes. Deletion helpers first offer the work to persistence
 * plugs and fall back to the Janitor utility.
 */
using System;
namespace lornevia.application.ui.studylistbrowser
{
	
	
	[com.ms.vjsharp.cor.JavaInterfaces("1;lornevia/application/ui/studylistbrowser/StudyListBrowser;")]
	public abstract partial class StudyListBrowserCore : StudyListBrowser
	{
		/// <summary>
		/// Holds the four port definitions built in the constructor; every public port method on
		/// this class delegates to it.
		/// </summary>
		private lornevia.core.PortalImpl portal;
		
		/// <summary>
		/// Reacts to a DataSet being connected to or disconnected from the model port.
		/// </summary>
		private lornevia.core.Portal.Listener modelPortSink;
		/// <summary>
		/// Sentry wrapping whichever model DataSet is currently connected; modelSink hears its
		/// attribute changes.
		/// </summary>
		private readonly lornevia.data.model.DataSentry model;
		private readonly lornevia.data.model.StateChangeListener modelSink;
		
		/// <summary>
		/// Forwards menu objects connected on the menu port to refresh(Change.NewMenu).
		/// </summary>
		private lornevia.core.Portal.Listener menuPortListener;
		
		/// <summary>
		/// Only logs connects and disconnects; the persistence pins themselves are read directly
		/// from the port in cleanUpSeries and cleanUpStudy.
		/// </summary>
		private lornevia.core.Portal.Listener persistencePortSink;
		
		
		/// <summary>
		/// Passed to toArray so the list of navigators is returned as a typed array; a zero-length
		/// array makes toArray allocate one of the right size.
		/// </summary>
		private static readonly lornevia.data.DataSourceNavigator[] EMPTY_DATASOURCENAVIGATOR_ARRAY = new lornevia.data.DataSourceNavigator[0];
		
		
		private readonly lornevia.application.core.interfaces.Logger logger;
		/// <summary>
		/// Separate logger that receives only audit messages built by Log and LoadImages.
		/// </summary>
		private readonly lornevia.application.core.interfaces.Logger loggerHIPAA;
		
		/// <summary>
		/// Database connection used by observeDbs, the cleanup helpers and sync; observeDbs does
		/// nothing while it is null.
		/// </summary>
		private lornevia.toolkit.database.DatabaseConnection connection;
		/// <summary>
		/// Absolute database root path, resolved from the DbRoot preference in the constructor.
		/// </summary>
		private string dbroot;
		private string dbsport;
		private bool dbsAutoShutdown;
		/// <summary>
		/// Current data source navigator; FileDataSourceLoader.run replaces it with a DcmNavigator,
		/// and isDBConnection tests its type.
		/// </summary>
		private lornevia.data.DataSourceNavigator dsNavigator;
		
		private lornevia.util.EventMulticaster multicaster;
		/// <summary>
		/// Counter turned into a unique connection name each time LoadImages connects data to the
		/// output port, giving names "0", "1", "2" and so on.
		/// </summary>
		private int id;
		/// <summary>
		/// Key acquired once on the output port; LoadImages and updateOutputMode connect through it
		/// and clear it.
		/// </summary>
		private lornevia.core.Port.Key outputPortKey;
		
		/// <summary>
		/// Saved copies of the UseCDMLoader and UseNavLoader preferences, read when a model
		/// connects and written back as system properties when it disconnects or the output mode is
		/// neither cdm nor navigator.
		/// </summary>
		private bool useCdmLoader;
		private bool useNavLoader;
		
		private static string DBSNAVIGATOR = "dbsNavigator";
		
		private static string DCMNAVIGATOR = "dcmNavigator";
		
		/// <summary>
		/// Read from the dcmNavigatorRecurseSubFolders preference, false unless set.
		/// </summary>
		private bool recurseFolders;
		
		
		/// <summary>
		/// StudyListBrowser.Listener instances, kept free of duplicates by addListener.
		/// </summary>
		private java.util.ArrayList listeners;
		
		// custom menu items added by external code
		private java.util.List customMenuItems;
		
		/// <summary>
		/// Frame data set definition, looked up once by FileDataSourceLoader.validate and then
		/// reused by every loader.
		/// </summary>
		private static lornevia.data.model.DataSetDefinition frameDef = null;
		
		private static lornevia.util.LocaleResourceManager[] lrm = new lornevia.util.LocaleResourceManager[1]; // a box to hold a shared object reference
		
		/// <summary>
		/// Class and base name passed to the locale resource manager to locate this component's
		/// string resources.
		/// </summary>
		private static java.lang.Class klass = java.lang.Class.FromType(typeof(lornevia.application.ui.studylistbrowser.StudyListBrowserCore));
		private static string fileBase = "StudyListBrowserCore";
		
		/// <summary>
		/// Postmaster taken from the imaging context at construction.
		/// </summary>
		private readonly lornevia.toolkit.Postmaster postmaster;
		/// <summary>
		/// Select results for the three observed tables; keeping them in fields keeps the observed
		/// results referenced for as long as this component lives.
		/// </summary>
		private lornevia.toolkit.database.SelectCommand.Result imageResult;
		private lornevia.toolkit.database.SelectCommand.Result gspsResult;
		private lornevia.toolkit.database.SelectCommand.Result srResult;
		/// <summary>
		/// Collects database add and delete notifications and hands them to the DbsUpdateWorker
		/// after a delay; created last in the constructor.
		/// </summary>
		private UpdateCache dbUpdateCache;
		/// <summary>
		/// Default navigator error handler; FileDataSourceLoader delegates to it unless the load
		/// was cancelled.
		/// </summary>
		private lornevia.data.DataSourceNavigator.ErrorHandler errorHandler;
		
		/// <summary>
		/// Order matters here: the portal must exist before port() and acquireKey are called, and
		/// every listener object is built before it is registered on its port or on the model
		/// sentry.
		/// </summary>
		public StudyListBrowserCore()
		{
			// The model and menu ports allow one connection each, typed DataSet and Object; the
			// output and persistence ports allow up to Int32.MaxValue connections, typed Object
			// and Persistence.
			lornevia.core.Port.Definition[] portDefs = new lornevia.core.Port.Definition[4];
			portDefs[0] = new lornevia.core.Port.Definition("#ModelPort", true, 1, new java.lang.Class[]{java.lang.Class.FromType(typeof(lornevia.data.model.DataSet))});
			portDefs[1] = new lornevia.core.Port.Definition("#OutputPort", false, System.Int32.MaxValue, new java.lang.Class[]{java.lang.Class.FromType(typeof(System.Object))}, true);
			portDefs[2] = new lornevia.core.Port.Definition("#MenuPort", true, 1, new java.lang.Class[]{java.lang.Class.FromType(typeof(System.Object))});
			portDefs[3] = new lornevia.core.Port.Definition("#PersistencePort", false, System.Int32.MaxValue, new java.lang.Class[]{java.lang.Class.FromType(typeof(lornevia.application.core.interfaces.Persistence))});
			portal = new lornevia.core.PortalImpl(this, portDefs);
			
			modelPortSink = new ModelPortSink(this);
			model = new lornevia.data.model.DataDomainSentry(new ModelQualifier(this));
			modelSink = new ModelSink(this);
			menuPortListener = new MenuPortListener(this);
			persistencePortSink = new PersistencePortSink(this);
			updateWorker = new DbsUpdateWorker(this);
			errorHandler = new NavigatorErrorHandler(this);
			
			logger = lornevia.application.core.utilities.Log.getLogger(this);
			logger.debug("StudyListBrowserCore instantiation started");
			loggerHIPAA = lornevia.application.core.utilities.Log.getLogger("lornevia.application.HIPAA");
			
			connection = null;
			dsNavigator = null;
			multicaster = null;
			postmaster = (lornevia.toolkit.Postmaster) ((lornevia.core.ContextAspectFactory) lornevia.core.ContextBroker.bindToObject("#ImagingContext")).get("#Postmaster");
			
			// Database settings are read from preferences stored under the IAPMgr class, with the
			// defaults given here when unset.
			dbsport = lornevia.util.Preference.getString(java.lang.Class.FromType(typeof(lornevia.application.services.iap.IAPMgr)), "DbPort", "3225");
			dbsAutoShutdown = lornevia.util.Preference.getBoolean(java.lang.Class.FromType(typeof(lornevia.application.services.iap.IAPMgr)), "DbAutoShutdown", false);
			dbroot = lornevia.util.Preference.getString(java.lang.Class.FromType(typeof(lornevia.application.services.iap.IAPMgr)), "DbRoot", "data/dbase/p10dbase");
			// Turns the relative default "data/dbase/p10dbase" or a configured value into an
			// absolute path.
			dbroot = lornevia.application.core.utilities.Locator.getAbsolutePath(dbroot);
			
			useCdmLoader = false;
			useNavLoader = false;
			recurseFolders = lornevia.util.Preference.getBoolean(java.lang.Class.FromType(typeof(StudyListBrowserCore)), "dcmNavigatorRecurseSubFolders", false);
			
			listeners = new java.util.ArrayList();
			customMenuItems = new java.util.ArrayList();
			id = 0;
			// Uses the public port() wrapper, which works only because portal was assigned above.
			outputPortKey = port("#OutputPort").acquireKey();
			
			portal.port("#ModelPort").addListener(modelPortSink);
			portal.port("#MenuPort").addListener(menuPortListener);
			portal.port("#PersistencePort").addListener(persistencePortSink);
			model.addListener(modelSink);
			
			// Infoset initialisation runs before connectDataSource so the data source set up there
			// can rely on it.
			StudyListBrowser.Infoset.init();
			connectDataSource();
			logger.debug("StudyListBrowserCore instantiation completed");
			dbUpdateCache = new UpdateCache(updateWorker);
		}
		
		/// <summary>
		/// Lazily binds the shared LocaleResourceManager once; the array box gives a fixed object
		/// to lock on, and the second null test inside the lock stops two threads that both saw
		/// null from binding twice.
		/// </summary>
		private static lornevia.util.LocaleResourceManager getLrmInstance()
		{
			if (lrm[0] == null)
			{
				lock (lrm)
				{
					if (lrm[0] == null)
					{
						lrm[0] = (lornevia.util.LocaleResourceManager) lornevia.core.ContextBroker.bindToObject("#LocaleResourceManager");
					}
				}
			}
			return lrm[0];
		}
		/// <summary>
		/// Resolves a localised string for this class, such as "ReadingFiles" and "ReadingProgress"
		/// used by FileDataSourceLoader.
		/// </summary>
		private static string getStringResource(string key)
		{
			return StudyListBrowserCore.getLrmInstance().getStringResource(klass, fileBase, key);
		}
		virtual public lornevia.data.DataSourceNavigator getNavigator()
		{
			return dsNavigator;
		}
		/// <summary>
		/// True only when the current navigator is a DbsNavigator; false when no navigator is set,
		/// since the type test fails on null.
		/// </summary>
		virtual public bool isDBConnection()
		{
			return dsNavigator is lornevia.data.dbs.DbsNavigator;
		}
		// --------- DBS -------------
		
		// sets up DBS DB update notifications, if dbs used
		private void  observeDbs()
		{
			//  observe connection
			if (connection != null)
			{
				// get the image result
				lornevia.toolkit.database.Schema.Table schemaImg = connection.schema.table("Image");
				// Each of the three tables gets the same treatment: select, attach an observer,
				// then sync to wait for the select to finish before moving on; observer callbacks
				// then drive the UpdateCache.
				lornevia.toolkit.database.SelectCommand selImg = new lornevia.toolkit.database.SelectCommand(schemaImg);
				imageResult = selImg.select("");
				imageResult.observe(new ImageResultObserver(this), true);
                sync(imageResult);

				// get the Gspss result
				lornevia.toolkit.database.Schema.Table schemaGsps = connection.schema.table("Gspss");
				selImg = new lornevia.toolkit.database.SelectCommand(schemaGsps);
				gspsResult = selImg.select("");
				gspsResult.observe(new GspsResultObserver(this), true);
                sync(gspsResult);

                // get the structured report result
                lornevia.toolkit.database.Schema.Table schemaSR = connection.schema.table("StructReport");
                selImg = new lornevia.toolkit.database.SelectCommand(schemaSR);
                srResult = selImg.select("");
                srResult.observe(new StructReportResultObserver(this), true);
                sync(srResult);
            }
		}

		// async retrieve the seriesUid and push to updateCache
		private void  asyncRetrieveSeriesUid(lornevia.toolkit.database.Record imageRecord)
		{
			// Asks for two values on the changed record without waiting; ImageRetrieveListener
			// picks up the series UID once the result is ready and pushes it into dbUpdateCache.
			lornevia.toolkit.database.RetrieveCommand updateCommand = new lornevia.toolkit.database.RetrieveCommand(imageRecord.table());
			updateCommand.add(lornevia.data.dicom.Dicom.SeriesUid);
			updateCommand.add(266544);
			
			lornevia.toolkit.database.RetrieveCommand.Result commandResult;
			commandResult = updateCommand.retrieve(imageRecord);
			
			// add a listener to the result so we don't block, but are able to
			// grab the valuve once it (asynchronously) becomes valid
			commandResult.notify(new ImageRetrieveListener(this, imageRecord)); // called when data ready
		}
		
		/// <summary>
		/// Looks up the series UID stored on the image record and resolves study and series
		/// identifiers from it; DbsUpdateWorker needs both to be non-null.
		/// </summary>
		private RecordInfo retrieveRecordInfo(lornevia.toolkit.database.Record imageRecord)
		{
			string seriesUid = getSeriesUidFromImage(imageRecord);
			return retrieveRecordInfo(seriesUid);
		}

	    /// <summary>
	    /// Level 0 writes message[0] as debug, level 1 as error, level 2 builds an audit record;
	    /// any other level is ignored.
	    /// </summary>
	    public virtual void  Log(int level, int action, string[] message)
		{
			
			if (level == 0)
			{
				logger.debug(message[0]);
			}
			else if (level == 1)
			{
				logger.error(message[0]);
			}
			else if (level == 2)
			{
				// An action outside 0 to 7 leaves the action text empty rather than failing.
				string strAction = "";
				switch (action)
				{
					
					case 0: 
						strAction = lornevia.application.core.utilities.LogMessage.AuditActions.Install;
						break;
					
					case 1: 
						strAction = lornevia.application.core.utilities.LogMessage.AuditActions.Uninstall;
						break;
					
					case 2: 
						strAction = lornevia.application.core.utilities.LogMessage.AuditActions.Load;
						break;
					
					case 3: 
						strAction = lornevia.application.core.utilities.LogMessage.AuditActions.ModifyReviewStatus;
						break;
					
					case 4: 
						strAction = lornevia.application.core.utilities.LogMessage.AuditActions.ReadWithoutView;
						break;
					
					case 5: 
						strAction = lornevia.application.core.utilities.LogMessage.AuditActions.ModifyProtectedStatus;
						break;
					
					case 6: 
						strAction = lornevia.application.core.utilities.LogMessage.AuditActions.DcTransfer;
						break;
					
					case 7: 
						strAction = lornevia.application.core.utilities.LogMessage.AuditActions.UndeliveredTransfer;
						break;
					}
				
				string[] attribs;
				if (message == null)
				{
					attribs = new string[]{"#Action", strAction};
				}
				else
				{
					// Two slots per message entry plus two for the action pair. For example three
					// entries give an array of eight: "#Action", action, "#PatientName", m0,
					// "#StudyUid", m1, "#SeriesId", m2.
					attribs = new string[message.Length * 2 + 2];
					attribs[0] = "#Action";
					attribs[1] = strAction;
					
					// add all of the "value-attribute" pairs
					for (int i = 0; i < message.Length; i++)
					{
						// Only indexes 0 to 4 get a key name; entries past the fifth keep a null
						// key slot while their value is still stored.
						switch (i)
						{
							
							case 0:  attribs[2 + (i * 2)] = "#PatientName";  break;
							
							case 1:  attribs[2 + (i * 2)] = "#StudyUid";  break;
							
							case 2:  attribs[2 + (i * 2)] = "#SeriesId";  break;
							
							case 3:  attribs[2 + (i * 2)] = "#OldStudyStatus";  break;
							
							case 4:  attribs[2 + (i * 2)] = "#NewStudyStatus";  break;
							}
						attribs[2 + (i * 2) + 1] = message[i];
					}
				}
				lornevia.application.core.utilities.LogMessage logMsg = new lornevia.application.core.utilities.LogMessage("", lornevia.application.core.utilities.LogMessage.ID.SomeAudit, attribs);
				loggerHIPAA.audit(logMsg);
			}
		}

	    /// <summary>
	    /// Publishes the menu item id through the model's menuHit attribute so whoever watches the
	    /// model handles the menu action.
	    /// </summary>
	    public virtual void  MenuHit(string id)
		{
			getModel().setAt(StudyListBrowser.Model.menuHit, 0, id);
			return ;
		}
		
		
		/// <summary>
		/// Counts the studies that still reference the patient id; only when none remain does it
		/// look up and delete the patient row.
		/// </summary>
		private void  deletePatientIfNoStudies(lornevia.data.model.IntAttribute pidAttr, lornevia.toolkit.database.Schema.Table studyTable)
		{
			// clean up parent patient if needed
			lornevia.toolkit.database.SelectCommand selStudies = new lornevia.toolkit.database.SelectCommand(studyTable);
			lornevia.toolkit.database.SelectCommand.Result studyresult = selStudies.select(pidAttr);
			sync(studyresult);
			
			if (studyresult.size() == 0)
			{
				lornevia.toolkit.database.Schema.Table patientTable = this.connection.schema.table("Patient");
				lornevia.data.model.IntAttribute patIdAttr = new lornevia.data.model.IntAttribute(lornevia.core.ContextBroker.infospace().getAttributeDefinition(PATIENT_PID));
				// Copies the id value into an attribute built from the PATIENT_PID definition so
				// the select runs against the patient table's own key.
				patIdAttr.set(0,pidAttr.get(0));
				lornevia.toolkit.database.SelectCommand selPatient = new lornevia.toolkit.database.SelectCommand(patientTable);
				lornevia.toolkit.database.SelectCommand.Result patientResult = selPatient.select(patIdAttr);
				sync(patientResult);
				
				// Deletes only when exactly one patient matches; zero or several matches are
				// logged and nothing is deleted.
				if (patientResult.size() == 1)
				{
					patientResult.get(0).delete();
				}
				else
				{
					logger.error("Incorrect number of patients (should be 1) found with Pid = " + patIdAttr.toDcmString());
				}
			}
			return ;
		}
		
		/// <summary>
		/// Deletes the single row in the named table matching the id; like the patient check, any
		/// count other than one is logged instead.
		/// </summary>
		private void  CleanUpParentTable(string parentTableName, lornevia.data.model.IntAttribute idAttr)
		{
			// clean up parent (series or patient table) entry
			lornevia.toolkit.database.Schema.Table seriesTable = this.connection.schema.table(parentTableName);
			lornevia.toolkit.database.SelectCommand selSeries = new lornevia.toolkit.database.SelectCommand(seriesTable);
			lornevia.toolkit.database.SelectCommand.Result seriesresult = selSeries.select(idAttr);
			sync(seriesresult);
			
			if (seriesresult.size() == 1)
			{
				seriesresult.get(0).delete();
			}
			else
			{
				logger.error("Incorrect number of records (should be 1) found with id = " + idAttr.toDcmString());
			}
			return ;
		}

	    /// <summary>
	    /// Blocks the caller until the asynchronous result completes or 20000 ms (20 seconds) pass,
	    /// whichever comes first.
	    /// </summary>
	    private void  sync(lornevia.util.AsyncResult res)
		{
			this.connection.wait(res, 20000, false);
		}
		
		/// <summary>
		/// loadComplete is set to 0 before loading and to 1 afterwards, so model watchers can see
		/// when a load has finished.
		/// </summary>
		public virtual void  LoadImages(java.util.List dsNavList, bool append)
		{
			getModel().setAt(StudyListBrowser.Model.loadComplete, 0, 0);
			
			// With output mode "none" the navigators go directly into the application data
			// context; any other mode hands them to consumers on the output port.
			if (getOutputMode().Equals("none", System.StringComparison.OrdinalIgnoreCase))
			{
				lornevia.application.data.DataContext dataContext = getDataContext();
				if (!append)
				{
					dataContext.clearData();
				}
				try
				{
					dataContext.loadData((lornevia.data.DataSourceNavigator[]) dsNavList.toArray(EMPTY_DATASOURCENAVIGATOR_ARRAY));
				}
				catch (lornevia.application.core.exceptions.AppIOException exp)
				{
					this.logger.error("Failed to load with  list of dataSource navigators (" + exp + ").");
				}
			}
			else
			{
				if (!append)
				{
					// Without append, everything previously connected through the output key is
					// dropped before the new set is connected.
					outputPortKey.clear();
				}
				// connect this navigator to the output port under an unique name
				string name = System.Convert.ToString(id);
				id++;
				// Each navigator is copied with MemberwiseClone (a shallow copy), so the objects
				// handed to the output port are distinct from the caller's list while sharing
				// their referenced data.
				lornevia.data.DataSourceNavigator[] dsClone = new lornevia.data.DataSourceNavigator[dsNavList.size()];
				for (int i = 0; i < dsNavList.size(); i++)
				{
					lornevia.data.DataSourceNavigator nav = (lornevia.data.DataSourceNavigator) dsNavList.get(i);
					dsClone[i] = (lornevia.data.DataSourceNavigator)nav.MemberwiseClone();
				}
				outputPortKey.connect(name, dsClone);
			}
			
			getModel().setAt(StudyListBrowser.Model.loadComplete, 0, 1);
			
			// audit log
			java.util.Iterator iter = dsNavList.iterator();
			while (iter.hasNext())
			{
				lornevia.data.DataSourceNavigator dsNav = (lornevia.data.DataSourceNavigator) iter.next();
				lornevia.data.model.DataSet img = (lornevia.data.model.DataSet)dsNav.dataEntity();
				lornevia.data.model.DataSet ser = ((lornevia.data.model.DataNode) img).getParent();
				lornevia.data.model.DataSet pat = ((lornevia.data.model.DataNode) ser).getParent();
				lornevia.application.core.utilities.LogMessage logMsg = new lornevia.application.core.utilities.LogMessage("", lornevia.application.core.utilities.LogMessage.ID.SomeAudit, new string[]{"#Action", lornevia.application.core.utilities.LogMessage.AuditActions.Load, "#PatientName", pat.getStringAt(lornevia.data.dicom.Dicom.PatName, 0, ""), "#StudyUid", ser.getStringAt(lornevia.data.dicom.Dicom.StudyUid, 0, ""), "#SeriesId", img.getStringAt(lornevia.data.dicom.Dicom.SeriesUid, 0, "")});
				loggerHIPAA.audit(logMsg);
			}
			
			return ;
		}
		
		/// <summary>
		/// Same flow as the navigator overload, but for P10 file paths, which are passed through
		/// unchanged and produce no audit entries.
		/// </summary>
		public virtual void  LoadImages(string[] p10s, bool append)
		{
			getModel().setAt(StudyListBrowser.Model.loadComplete, 0, 0);
			
			if (getOutputMode().Equals("none", System.StringComparison.OrdinalIgnoreCase))
			{
				try
				{
					// Clearing happens inside the try, so an AppIOException from either clearing
					// or loading is logged instead of thrown.
					if (!append)
					{
						getDataContext().clearData();
					}
					getDataContext().loadData(p10s);
				}
				catch (lornevia.application.core.exceptions.AppIOException exp)
				{
					logger.error("Failed to load with list of p10 files: " + exp.getMessage());
				}
			}
			else
			{
				if (!append)
				{
					outputPortKey.clear();
				}
				// connect this navigator to the output port under an unique name
				string name = System.Convert.ToString(id);
				id++;
				outputPortKey.connect(name, p10s);
			}
			
			getModel().setAt(StudyListBrowser.Model.loadComplete, 0, 1);
			return ;
		}
		
		/// <summary>
		/// Scans the data cluster until a node is found whose series UID equals the argument, then
		/// clears the whole data context, not just that series.
		/// </summary>
		private void  clearImages(string seriesUid)
		{
			lornevia.data.DataCluster cluster = getDataContext().getCluster();
			bool found = false;
			
			for (java.util.Iterator it = cluster.content().iterator(); !found && it.hasNext(); )
			{
				System.Object obj = it.next();
				// Null entries and anything that is not a DataNode are skipped.
				if (obj == null || !(obj is lornevia.data.model.DataNode))
				{
					continue;
				}
				lornevia.data.model.DataNode node = (lornevia.data.model.DataNode) obj;
				
				lornevia.data.model.DataSet image = lornevia.application.data.utilities.DataModelUtil.getSeriesFromImage(node);
				
				if (image.getStringAt(lornevia.data.dicom.Dicom.SeriesUid, 0, "").Equals(seriesUid))
				{
					found = true;
				}
			}
			
			if (found)
			{
				getDataContext().clearData();
			}
			return ;
		}
		
		public virtual void  UpdateStudyAttributes(string studyUID, java.util.Map attribMap)
		{
			return ;
		}

	    /// <summary>
	    /// Writing 0 and then 1 means each call ends with a fresh change to 1, even if the
	    /// attribute already held 1.
	    /// </summary>
	    public virtual void  ReturnToReviewPage()
		{
			getModel().setAt(StudyListBrowser.Model.returnToReviewPage, 0, 0);
			getModel().setAt(StudyListBrowser.Model.returnToReviewPage, 0, 1);
			return ;
		}
		
		private lornevia.application.data.DataContext getDataContext()
		{
			lornevia.application.data.DataContext dataContext = null;
			if (lornevia.core.ContextBroker.isBound("@Application.DataBackbone"))
			{
				System.Object o = lornevia.core.ContextBroker.bindToObject("@Application.DataBackbone");
				if (o is lornevia.application.data.DataContext)
				{
					dataContext = (lornevia.application.data.DataContext) o;
				}
			}
			return dataContext;
		}

	    public virtual void  saveWorklistInfo(string savedData)
		{
			return ;
		}
		
		public virtual void  NewDataArrived(string msg)
		{
			getModel().setAt(StudyListBrowser.Model.newDataArrived, 0, msg);
			return ;
		}
		
		public virtual void  ArchiveRequested(string[] archiveInfo)
		{
			getModel().set(StudyListBrowser.Model.archiveRequested, archiveInfo);
			return ;
		}

		/// <summary>
		/// Falls back to "none" when no model is connected or the model has no outputMode value.
		/// </summary>
		private string getOutputMode()
		{
			string mode = "none";
			if (getModel() != null)
			{
				mode = getModel().getStringAt(StudyListBrowser.Model.outputMode, 0, mode);
			}
			return mode;
		}

		/// <summary>
		/// Called when a model connects and whenever outputMode changes; it clears both the data
		/// context and the output port before applying the new mode.
		/// </summary>
		private void  updateOutputMode()
		{
			getDataContext().clearData();
			outputPortKey.clear();
			
			string mode = getOutputMode();
			
			// Modes are compared case-insensitively; "files" is rejected with an exception after
			// the data has already been cleared.
			if (mode.Equals("files", System.StringComparison.OrdinalIgnoreCase))
			{
				throw new java.lang.UnsupportedOperationException("StudyListBrowser does not support output mode of 'files'.");
			}
			else if (mode.Equals("cdm", System.StringComparison.OrdinalIgnoreCase))
			{
				lornevia.util.Platform.setSystemProperty(lornevia.util.Preference.path(com.ms.vjsharp.lang.ObjectImpl.getClass(this), "UseCDMLoader"), "true");
				lornevia.util.Platform.setSystemProperty(lornevia.util.Preference.path(com.ms.vjsharp.lang.ObjectImpl.getClass(this), "UseNavLoader"), "false");
			}
			else if (mode.Equals("navigator", System.StringComparison.OrdinalIgnoreCase))
			{
				lornevia.util.Platform.setSystemProperty(lornevia.util.Preference.path(com.ms.vjsharp.lang.ObjectImpl.getClass(this), "UseCDMLoader"), "false");
				lornevia.util.Platform.setSystemProperty(lornevia.util.Preference.path(com.ms.vjsharp.lang.ObjectImpl.getClass(this), "UseNavLoader"), "true");
			}
			else
			{
				// For "none" or any unknown mode, the loader flags saved from preferences when the
				// model connected are written back.
				lornevia.util.Platform.setSystemProperty(lornevia.util.Preference.path(com.ms.vjsharp.lang.ObjectImpl.getClass(this), "UseCDMLoader"), (useCdmLoader == true?"true":"false"));
				lornevia.util.Platform.setSystemProperty(lornevia.util.Preference.path(com.ms.vjsharp.lang.ObjectImpl.getClass(this), "UseNavLoader"), (useNavLoader == true?"true":"false"));
			}
        }
		
		/// <summary>
		/// Offers the deletion to each persistence plug that supports saving; deleteComplete stays
		/// true only if every such plug returns true. For example two plugs returning true and
		/// false give false, so the Janitor cleanup runs. With no pins, or with pins none of which
		/// support saving, no Janitor call happens. Every path returns true.
		/// </summary>
		private bool cleanUpSeries(string seriesUID)
		{
			bool deleteComplete = false;
			
			// see if any persistence plugs can handle the deletion first
			java.util.List pins = portal.port("#PersistencePort").pins();
			if (pins.size() > 0)
			{
				deleteComplete = true;
				for (java.util.ListIterator i = pins.listIterator(); i.hasNext(); )
				{
					lornevia.core.Pin p = (lornevia.core.Pin) i.next();
					lornevia.application.core.interfaces.Persistence wire = (lornevia.application.core.interfaces.Persistence) p.wire();
					if (wire != null && wire.isSaveSupported())
					{
						bool set = wire.delete(seriesUID);
						if (!set)
						{
							logger.warning("Could not delete data assocaited with " + seriesUID + " from persistence pin [" + p.name() + "].");
						}
						deleteComplete = deleteComplete && set;
					}
				}
			}
			if (!deleteComplete)
			{
				lornevia.application.data.utilities.Janitor.cleanUpSeries(seriesUID);
				deleteComplete = true;
			}
			
			return deleteComplete;
		}
		
		/// <summary>
		/// Same scheme as cleanUpSeries, keyed by study UID and falling back to
		/// Janitor.cleanUpStudy.
		/// </summary>
		private bool cleanUpStudy(string studyUID)
		{
			bool deleteComplete = false;
			
			// see if any persistence plugs can handle the deletion first
			java.util.List pins = portal.port("#PersistencePort").pins();
			if (pins.size() > 0)
			{
				deleteComplete = true;
				for (java.util.ListIterator i = pins.listIterator(); i.hasNext(); )
				{
					lornevia.core.Pin p = (lornevia.core.Pin) i.next();
					lornevia.application.core.interfaces.Persistence wire = (lornevia.application.core.interfaces.Persistence) p.wire();
					if (wire != null && wire.isSaveSupported())
					{
						bool set = wire.delete(studyUID);
						if (!set)
						{
							logger.warning("Could not delete data assocaited with " + studyUID + " from persistence pin [" + p.name() + "].");
						}
						deleteComplete = deleteComplete && set;
					}
				}
			}
			if (!deleteComplete)
			{
				lornevia.application.data.utilities.Janitor.cleanUpStudy(studyUID);
				deleteComplete = true;
			}
			
			return deleteComplete;
		}

	    public virtual java.util.Iterator ports()
		{
			return portal.ports();
		}
		
		public virtual lornevia.core.Port port(string name)
		{
			return portal.port(name);
		}
		
		public virtual void  addPort(lornevia.core.Port.Definition defn)
		{
			portal.addPort(defn);
		}
		
		public virtual bool containsPort(string role)
		{
			return portal.containsPort(role);
		}
		
		public virtual void  clear()
		{
			portal.clear();
		}
		
		public virtual void  addListener(lornevia.core.Portal.Listener listener)
		{
			portal.addListener(listener);
		}
		
		public virtual void  removeListener(lornevia.core.Portal.Listener listener)
		{
			portal.removeListener(listener);
		}
		
		/// <summary>
		/// Returns the DataSet wired to the first model-port pin, or null when nothing is
		/// connected.
		/// </summary>
		public virtual lornevia.data.model.DataSet getModel()
		{
			lornevia.core.Port p = port("#ModelPort");
			return (p.count() <= 0)?null:(lornevia.data.model.DataSet) p.pin(0).wire();
		}
		
		/// <summary>
		/// Does nothing when the same object is already connected; otherwise disconnects the
		/// current model before connecting the new one, and passing null just disconnects. The port
		/// listener then runs ModelPortSink.connected or disconnected.
		/// </summary>
		public virtual void  setModel(lornevia.data.model.DataSet model)
		{
			lornevia.data.model.DataSet current = getModel();
			if ((System.Object) current == (System.Object) model)
			{
				return ;
			}
			if ((System.Object) current != null)
			{
				port("#ModelPort").disconnect(current);
			}
			if ((System.Object) model != null)
			{
				port("#ModelPort").connect(model);
			}
		}
		
		/// <summary>
		/// SR, KO and PR series are hidden unless the matching Display preference is true; any
		/// other modality, and a null modality, is visible.
		/// </summary>
		public static bool isModalityVisible(string modality)
		{
			if (((!lornevia.util.Preference.getBoolean(java.lang.Class.FromType(typeof(StudyListBrowserCore)), "DisplaySRSeries", false)) && modality != null && modality.Equals("SR", System.StringComparison.OrdinalIgnoreCase)))
			{
				return false;
			}
			if (((!lornevia.util.Preference.getBoolean(java.lang.Class.FromType(typeof(StudyListBrowserCore)), "DisplayKOSeries", false)) && modality != null && modality.Equals("KO", System.StringComparison.OrdinalIgnoreCase)))
			{
				return false;
			}
			if (((!lornevia.util.Preference.getBoolean(java.lang.Class.FromType(typeof(StudyListBrowserCore)), "DisplayPresentationSeries", false)) && modality != null && modality.Equals("PR", System.StringComparison.OrdinalIgnoreCase)))
			{
				return false;
			}
			return true;
		}
		
		public virtual java.util.List getListeners()
		{
			return listeners;
		}
		
		/// <summary>
		/// Adding an already present listener is a no-op, so each listener is held at most once.
		/// </summary>
		public virtual void  addListener(StudyListBrowser.Listener listener)
		{
			if (!listeners.contains(listener))
			{
				listeners.add(listener);
			}
		}
		
		public virtual void  removeListener(StudyListBrowser.Listener listener)
		{
			if (listeners.contains(listener))
			{
				listeners.remove(listener);
			}
		}
		
		/// <summary>
		/// Custom menu items follow the same no-duplicates rule; getCustomMenuItems returns a
		/// snapshot array.
		/// </summary>
		public virtual void  addCustomMenuItem(System.Object menuItem)
		{
			if (!customMenuItems.contains(menuItem))
			{
				customMenuItems.add(menuItem);
			}
		}
		
		public virtual void  removeCustomMenuItem(System.Object menuItem)
		{
			if (customMenuItems.contains(menuItem))
			{
				customMenuItems.remove(menuItem);
			}
		}
		
		public virtual System.Object[] getCustomMenuItems()
		{
			return customMenuItems.toArray();
		}
		
		/// <summary>
		/// Subclasses redraw the part named by the Change value; the second form carries extra data
		/// such as a DbsEvent, a record handle, a data source name or a menu object.
		/// </summary>
		public abstract void  refresh(Change content);
		public abstract void  refresh(Change content, System.Object eventInfo);
		
		public virtual void  loadSelectedStudies()
		{
		}
		
		/// <summary>
		/// Kinds of refresh passed to refresh(), numbered 0 to 10 by the IntEnum base.
		/// </summary>
		[com.ms.vjsharp.cor.JavaFlags(60)]
		public sealed class Change:lornevia.util.IntEnum
		{
			public static readonly Change All = new Change("All", 0);
			public static readonly Change NewModel = new Change("NewModel", 1);
			public static readonly Change LoadButtons = new Change("LoadButtons", 2);
			public static readonly Change StudyListColumns = new Change("StudyListColumns", 3);
			public static readonly Change SeriesListColumns = new Change("SeriesListColumns", 4);
			public static readonly Change DataSource = new Change("DataSource", 5);
			public static readonly Change DbsImageAdded = new Change("DbsImageAdded", 6);
			public static readonly Change DbsImageRemoved = new Change("DbsImageRemoved", 7);
			public static readonly Change NewMenu = new Change("NewMenu", 8);
			public static readonly Change ArchiveButton = new Change("ArchiveButton", 9);
			public static readonly Change ArchiveCompleted = new Change("ArchiveCompleted", 10);
			private Change(string name, int value):base(name, value)
			{
			}
		}
		
		
		[com.ms.vjsharp.cor.InnerAttribute, com.ms.vjsharp.cor.JavaFlags(33)]
		public class DbsEvent
		{
			private string studyInstanceUid;
			private string seriesInstanceUid;
			private lornevia.toolkit.database.Record dbRecord;
			
			[com.ms.vjsharp.cor.JavaFlags(32770), System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
			private StudyListBrowserCore owner;
			
			public DbsEvent(StudyListBrowserCore outer, lornevia.toolkit.database.Record record, string studyUid, string seriesUid)
			{
				owner = outer;
				if (outer == null)
				{
					com.ms.vjsharp.lang.ObjectImpl.getClass(outer);
				}
				this.dbRecord = record;
				this.studyInstanceUid = studyUid;
				this.seriesInstanceUid = seriesUid;
			}
			
			virtual public string studyUid()
			{
				return studyInstanceUid;
			}
			
			virtual public string seriesUid()
			{
				return seriesInstanceUid;
			}
			
			virtual public lornevia.toolkit.database.Record record()
			{
				return dbRecord;
			}
		}
		
		[com.ms.vjsharp.cor.InnerAttribute, com.ms.vjsharp.cor.JavaFlags(34)]
		private class RecordInfo
		{
			public string studyUid;
			public string seriesUid;
			
			[com.ms.vjsharp.cor.JavaFlags(32770), System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
			private StudyListBrowserCore owner;
			
			public RecordInfo(StudyListBrowserCore outer, string studyUid, string seriesUid)
			{
				owner = outer;
				if (outer == null)
				{
					com.ms.vjsharp.lang.ObjectImpl.getClass(outer);
				}
				this.studyUid = studyUid;
				this.seriesUid = seriesUid;
			}
		}
		
		
		[com.ms.vjsharp.cor.InnerAttribute, com.ms.vjsharp.cor.JavaInterfaces("3;lornevia/data/DataCluster+Validator;lornevia/application/ui/utilities/ProcessingDialog+ProcessingJob;lornevia/data/DataSourceNavigator+ErrorHandler;"), com.ms.vjsharp.cor.JavaFlags(34)]
		private class FileDataSourceLoader:lornevia.data.DataCluster.Validator, lornevia.application.ui.utilities.ProcessingDialog.ProcessingJob, lornevia.data.DataSourceNavigator.ErrorHandler
		{
			private java.util.List files;
			private bool cancelled = false;
			private lornevia.application.ui.utilities.ProcessingDialog statusDlg;
			private int loadedCount = 0;
			private bool skipEmptyPatient;
			
			[com.ms.vjsharp.cor.JavaFlags(32770), System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
			private StudyListBrowserCore owner;
			
			public FileDataSourceLoader(StudyListBrowserCore outer, java.util.List files)
			{
				owner = outer;
				if (outer == null)
				{
					com.ms.vjsharp.lang.ObjectImpl.getClass(outer);
				}
				// skipEmptyPatient defaults to true, which makes validate require both patient
				// name and MRN instead of just one of them.
				this.skipEmptyPatient = lornevia.util.Preference.getBoolean(java.lang.Class.FromType(typeof(lornevia.application.ui.studylistbrowser.StudyListBrowserCore)), "skipEmptyPatientOnImport", true);
				this.files = files;
				statusDlg = new lornevia.application.ui.utilities.ProcessingDialog(this, StudyListBrowserCore.getStringResource("ReadingFiles"), true);
				statusDlg.start();
			}
			
			public virtual void  run()
			{
				
				lornevia.data.DataCluster cluster = new lornevia.data.DataCluster();
				try
				{
					cluster.setValidator(this);
					
					java.util.List f = files;
					// Copies the file list into a string array for the DcmNavigator; the owner's
					// navigator is replaced only if construction succeeds.
					string[] fileNames = (string[]) f.toArray(new string[files.size()]);
					owner.dsNavigator = new lornevia.data.dicom.DcmNavigator(cluster, this, fileNames);
				}
				catch (java.io.IOException e)
				{
					throw new java.lang.IllegalStateException("Failed to set new data source", e);
				}
				finally
				{
					// The cluster is reset and its validator detached whether or not the navigator
					// was built; an IOException is rethrown as IllegalStateException with the
					// cause kept.
					cluster.reset();
					cluster.setValidator(null);
				}
			}
			
			public virtual void  cancel()
			{
				cancelled = true;
			}
			
			/// <summary>
			/// After cancel, errors are not passed to the owner's handler and false is returned
			/// directly.
			/// </summary>
			public virtual bool handle(java.lang.Exception e)
			{
				if (cancelled)
				{
					return false;
				}
				else
				{
					return owner.errorHandler.handle(e);
				}
			}
			
			/// <summary>
			/// Returns true to accept a node, false to skip it; once cancelled it throws so that
			/// loading stops.
			/// </summary>
			public virtual bool validate(lornevia.data.model.DataNode data)
			{
				if (cancelled)
				{
					throw new java.lang.IllegalStateException("Operation cancelled");
				}
				
				if (StudyListBrowserCore.frameDef == null)
				{
					StudyListBrowserCore.frameDef = data.infospace().getDataSetDefinition(lornevia.data.dicom.Dicom.Frame);
				}
				
				// Frame nodes are lifted to their parent, so all checks below start from the node
				// that carries the instance UID.
				if (data.definition().isDerivedFrom(StudyListBrowserCore.frameDef))
				{
					data = data.getParent();
				}
				
				// Each level up the parent chain must carry its identifier; the first empty one
				// logs a warning and rejects the node.
				string sopInstanceUID = data.getStringAt(lornevia.data.dicom.Dicom.ImageUid, 0, "");

				if (sopInstanceUID.Length == 0)
				{
					owner.logger.warning("StudyListBrowserCore: sopInstanceUID is missing or empty. Ignoring data.");
					return false;
				}
				
				lornevia.data.model.DataNode image = data.getParent();
				string seriesInstanceUID = image.getStringAt(lornevia.data.dicom.Dicom.SeriesUid, 0, "");
				
				if (seriesInstanceUID.Length == 0)
				{
					owner.logger.warning("StudyListBrowserCore: seriesInstanceUID is missing or empty. Ignoring data.");
					return false;
				}

				lornevia.data.model.DataNode series = image.getParent();
				string studyInstanceUID = series.getStringAt(lornevia.data.dicom.Dicom.StudyUid, 0, "");

				if (studyInstanceUID.Length == 0)
				{
					owner.logger.warning("StudyListBrowserCore: studyInstanceUID is missing or empty. Ignoring data.");
					return false;
				}
				
				lornevia.data.model.DataNode study = series.getParent();
				string patientName = study.getStringAt(lornevia.data.dicom.Dicom.PatName, 0, "").Trim();
				string patientMrn = study.getStringAt(lornevia.data.dicom.Dicom.PatMrn, 0, "").Trim();

				// With both name and MRN empty the node is always rejected; with exactly one empty
				// it is rejected only when skipEmptyPatient is set.
				if (patientName.Length == 0 && patientMrn.Length == 0)
				{
					owner.logger.warning("StudyListBrowserCore: patientName and patientId are missing or empty. Ignoring data.");
					return false;
				}
				if (this.skipEmptyPatient == true)
				{
					if (patientName.Length == 0 || patientMrn.Length == 0)
					{
						owner.logger.warning("StudyListBrowserCore: patientName or patientId are missing or empty. Ignoring data.");
						return false;
					}
				}

				// update progress dialog
				loadedCount++;
				
				// Updates the status text on the 1st, 6th, 11th and so on accepted node, so the
				// dialog is refreshed on every fifth node rather than on each one.
				if (loadedCount % 5 == 1)
				{
					string format = StudyListBrowserCore.getStringResource("ReadingProgress");
					
					System.Object[] args = new System.Object[2];
					
					args[0] = loadedCount.ToString();
					args[1] = files.size().ToString();
					
					string statusMsg = java.text.MessageFormat.format(format, args);
					
					statusDlg.setStatusText(statusMsg);
				}
				
				return true;
			}
		}
		
		[com.ms.vjsharp.cor.JavaFlags(42)]
		private class UpdateCache
		{
			private static lornevia.toolkit.Postmaster postmaster = (lornevia.toolkit.Postmaster) ((lornevia.core.ContextAspectFactory) lornevia.core.ContextBroker.bindToObject("#ImagingContext")).get("#Postmaster");
			
			/// <summary>
			/// Delay in milliseconds both before a runnable is posted to run and as the minimum age
			/// a job must reach before it is processed.
			/// </summary>
			private static int waitTimeout = 1000;
			
			private readonly Worker worker;
			private readonly java.util.Map imagesAdded;
			private readonly java.util.List imagesDeleted;
			private readonly java.util.List ignoreImages;
			
			/// <summary>
			/// Static flags, so the guard against overlapping runs is shared by every UpdateCache
			/// instance.
			/// </summary>
			private static bool processingImageAdded = false;
			private java.lang.Runnable imageAddedRunnable;
			
			private static bool processingImageDeleted = false;
			private java.lang.Runnable imageDeletedRunnable;
			
			public UpdateCache( Worker worker)
			{
				imageAddedRunnable = new ImageAddedRunnable(this);
				imageDeletedRunnable = new ImageDeletedRunnable(this);
				this.worker = worker;
				imagesAdded = new java.util.HashMap();
				imagesDeleted = new java.util.ArrayList();
				ignoreImages = new java.util.ArrayList();
			}
			
			private bool hasAddedJobs()
			{
				lock (imagesAdded)
				{
					return imagesAdded.values().size() > 0;
				}
			}
			
			private bool hasDeletedJobs()
			{
				lock (imagesDeleted)
				{
					return imagesDeleted.size() > 0;
				}
			}
			
			private void  removeAddedJob(UpdateJob job)
			{
				lock (imagesAdded)
				{
					imagesAdded.values().remove(job);
				}
			}
			
			private void  removeDeletedJob(UpdateJob job)
			{
				lock (imagesDeleted)
				{
					imagesDeleted.remove(job);
				}
			}
			
			/// <summary>
			/// Returns the first added job whose age exceeds waitTimeout, or null when all pending
			/// jobs are still younger.
			/// </summary>
			private UpdateJob getNextAddedJob()
			{
				lock (imagesAdded)
				{
					for (java.util.Iterator i = imagesAdded.values().iterator(); i.hasNext(); )
					{
						UpdateJob job = (UpdateJob) i.next();
						long timeout = job.getTimeout();
						if (timeout > waitTimeout)
						{
							return job;
						}
					}
				}
				
				return null;
			}
			
			private UpdateJob getNextDeletedJob()
			{
				lock (imagesDeleted)
				{
					for (java.util.Iterator i = imagesDeleted.iterator(); i.hasNext(); )
					{
						UpdateJob job = (UpdateJob) i.next();
						long timeout = job.getTimeout();
						if (timeout > waitTimeout)
						{
							return job;
						}
					}
				}
				return null;
			}
			
			/// <summary>
			/// Registers a handle whose next add or delete notification should be dropped; the
			/// handle is removed again when that notification arrives.
			/// </summary>
			public virtual void  addIgnoreImage(int recordHandle)
			{
				lock (ignoreImages)
				{
					ignoreImages.add(new java.lang.Integer(recordHandle));
				}
			}
			
			/// <summary>
			/// An ignored handle is consumed here and nothing is queued. A new series posts the
			/// runnable; a series already pending gets its job replaced, which also resets its
			/// timestamp. For example an image at t=0 posts the runnable for about t=1000; a second
			/// one at t=600 replaces the job, the run at t=1000 sees an age of 400 and reposts, and
			/// the job is handled around t=2000.
			/// </summary>
			public virtual void  onNewImageAdded(lornevia.toolkit.database.Record imgRecord, string seriesUid)
			{
				java.lang.Integer hdl;
				lock (ignoreImages)
				{
					hdl = new java.lang.Integer(imgRecord.handle);
					if (ignoreImages.contains(hdl))
					{
						ignoreImages.remove(hdl);
						return ;
					}
				}
				// A null series UID is dropped without queuing anything.
				if (seriesUid != null)
				{
					lock (imagesAdded)
					{
						if (!imagesAdded.containsKey(seriesUid))
						{
							imagesAdded.put(seriesUid, new UpdateJob(imgRecord, seriesUid));
							postmaster.post(imageAddedRunnable, waitTimeout);
						}
						else
						{
							imagesAdded.put(seriesUid, new UpdateJob(imgRecord, seriesUid));
						}
					}
				}
			}
			
			/// <summary>
			/// Queues the handle as a job ID string and posts the runnable; an ignored handle is
			/// consumed instead.
			/// </summary>
			public virtual void  onImageDeleted(int recordHandle)
			{
				lock (ignoreImages)
				{
					java.lang.Integer hdl = new java.lang.Integer(recordHandle);
					if (ignoreImages.contains(hdl))
					{
						ignoreImages.remove(hdl);
						return ;
					}
				}
				lock (imagesDeleted)
				{
					System.String rh = System.Convert.ToString(recordHandle);
					UpdateJob job = new UpdateJob(null, rh);
					if (!imagesDeleted.contains(job))
					{
						imagesDeleted.add(job);
						postmaster.post(imageDeletedRunnable, waitTimeout);
					}
				}
			}
			[com.ms.vjsharp.cor.JavaFlags(42)]
			private class UpdateJob
			{
				public readonly lornevia.toolkit.database.Record imgRecord;
				public readonly string jobID;
				/// <summary>
				/// Creation time in milliseconds; getTimeout returns the job's age, not a limit.
				/// </summary>
				public long timestamp;
				
				public UpdateJob(lornevia.toolkit.database.Record imgRecord, string jobID)
				{
					this.imgRecord = imgRecord;
					this.jobID = jobID;
					this.timestamp = java.lang.System.currentTimeMillis();
				}
				
				[com.ms.vjsharp.cor.JavaFlags(17)]
				public long getTimeout()
				{
					return java.lang.System.currentTimeMillis() - timestamp;
				}
			}
			[com.ms.vjsharp.cor.InnerAttribute, com.ms.vjsharp.cor.JavaFlags(32), com.ms.vjsharp.cor.JavaInterfaces("1;java/lang/Runnable;")]
			public class ImageAddedRunnable:java.lang.Runnable
			{
				[com.ms.vjsharp.cor.JavaFlags(32770), System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
				private UpdateCache updateCache;
				
				/// <summary>
				/// Handles at most one ready job per run. The job is removed only when the worker
				/// reports success, so a failed job stays queued and is retried; the runnable keeps
				/// reposting itself every waitTimeout while any added job remains.
				/// </summary>
				virtual public void  run()
				{
					if (!UpdateCache.processingImageAdded)
					{
						UpdateCache.processingImageAdded = true;
						UpdateJob job = updateCache.getNextAddedJob();
						if (job != null)
						{
							if (updateCache.worker.processNewImage(job.imgRecord, job.jobID))
							{
								updateCache.removeAddedJob(job);
							}
						}
						UpdateCache.processingImageAdded = false;
					}
					if (updateCache.hasAddedJobs())
					{
						UpdateCache.postmaster.post(this, UpdateCache.waitTimeout);
					}
				}
				
				public ImageAddedRunnable(UpdateCache outer)
				{
					updateCache = outer;
					if (outer == null)
					{
						com.ms.vjsharp.lang.ObjectImpl.getClass(outer);
					}
				}
			}
			[com.ms.vjsharp.cor.InnerAttribute, com.ms.vjsharp.cor.JavaFlags(32), com.ms.vjsharp.cor.JavaInterfaces("1;java/lang/Runnable;")]
			public class ImageDeletedRunnable:java.lang.Runnable
			{
				[com.ms.vjsharp.cor.JavaFlags(32770), System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
				private UpdateCache updateCache;
				
				/// <summary>
				/// Mirrors ImageAddedRunnable for deletions, passing the handle string to
				/// processDeletedImage.
				/// </summary>
				virtual public void  run()
				{
					if (!UpdateCache.processingImageDeleted)
					{
						UpdateCache.processingImageDeleted = true;
						UpdateJob job = updateCache.getNextDeletedJob();
						if (job != null)
						{
							if (updateCache.worker.processDeletedImage(job.jobID))
							{
								updateCache.removeDeletedJob(job);
							}
						}
						UpdateCache.processingImageDeleted = false;
					}
					if (updateCache.hasDeletedJobs())
					{
						UpdateCache.postmaster.post(this, UpdateCache.waitTimeout);
					}
				}
				
				public ImageDeletedRunnable(UpdateCache outer)
				{
					updateCache = outer;
					if (outer == null)
					{
						com.ms.vjsharp.lang.ObjectImpl.getClass(outer);
					}
				}
			}
			
			[com.ms.vjsharp.cor.JavaFlags(1545), com.ms.vjsharp.cor.JavaInterface]
			public interface Worker
			{
				bool processNewImage(lornevia.toolkit.database.Record imgRecord, string seriesUID);
				bool processDeletedImage(string recordHandle);
			}
		}
		
		[com.ms.vjsharp.cor.InnerAttribute, com.ms.vjsharp.cor.JavaInterfaces("1;lornevia/util/AsyncResult+Listener;"), com.ms.vjsharp.cor.JavaFlags(34)]
		private class ImageRetrieveListener:lornevia.util.AsyncResult.Listener
		{
			private lornevia.toolkit.database.Record imageRecord;
			
			[com.ms.vjsharp.cor.JavaFlags(32770), System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
			private StudyListBrowserCore owner;
			
			public ImageRetrieveListener(StudyListBrowserCore outer, lornevia.toolkit.database.Record imageRecord)
			{
				owner = outer;
				if (outer == null)
				{
					com.ms.vjsharp.lang.ObjectImpl.getClass(outer);
				}
				this.imageRecord = imageRecord;
			}
			
			/// <summary>
			/// Ignores results of any other type; otherwise reads the series UID from the retrieved
			/// values and queues the record under that series in the update cache.
			/// </summary>
			virtual public void  completed(lornevia.util.AsyncResult r)
			{
				if (r is lornevia.toolkit.database.RetrieveCommand.Result)
				{
					lornevia.toolkit.database.RetrieveCommand.Result commandResult = (lornevia.toolkit.database.RetrieveCommand.Result) r;
					lornevia.data.model.StringAttribute seriesUidAttr = (lornevia.data.model.StringAttribute) commandResult.values().get(lornevia.core.ContextBroker.infospace().getAttributeDefinition(lornevia.data.dicom.Dicom.SeriesUid));
					
					string seriesUID = seriesUidAttr.toDcmString();
					
					if (seriesUID != null)
					{
						owner.dbUpdateCache.onNewImageAdded(imageRecord, seriesUID);
					}
				}
			}
		}
		[com.ms.vjsharp.cor.InnerAttribute, com.ms.vjsharp.cor.JavaInterfaces("1;lornevia/core/Portal+Listener;"), com.ms.vjsharp.cor.JavaFlags(32)]
		public class ModelPortSink:lornevia.core.Portal.Listener
		{
			[com.ms.vjsharp.cor.JavaFlags(32770), System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
			private StudyListBrowserCore owner;
			
			/// <summary>
			/// On a new model: completes it against the Model template, points the sentry at it,
			/// refreshes with the current data source (default "LOCAL"), saves the loader
			/// preferences, then applies the output mode. A null wire is ignored.
			/// </summary>
			virtual public void  connected(lornevia.core.Pin pin)
			{
				lornevia.data.model.DataSet studyListModel = (lornevia.data.model.DataSet) pin.wire();
				
				if (studyListModel == null)
				{
					return ;
				}
				studyListModel.complete(StudyListBrowser.Model.template()); // assure authoritative
				
				owner.model.setDataSet(studyListModel);
				owner.refresh(StudyListBrowserCore.Change.NewModel, studyListModel.getStringAt(StudyListBrowser.Model.currentDataSource, 0, "LOCAL"));
				
				// These saved values are what updateOutputMode and disconnected later write back
				// as system properties.
				owner.useCdmLoader = lornevia.util.Preference.getBoolean(com.ms.vjsharp.lang.ObjectImpl.getClass(this), "UseCDMLoader", false);
				owner.useNavLoader = lornevia.util.Preference.getBoolean(com.ms.vjsharp.lang.ObjectImpl.getClass(this), "UseNavLoader", false);
				owner.updateOutputMode();
			}
			
			/// <summary>
			/// Restores the saved loader flags, detaches the sentry from the model and triggers a
			/// NewModel refresh with no model data.
			/// </summary>
			virtual public void  disconnected(lornevia.core.Pin pin)
			{
				lornevia.util.Platform.setSystemProperty(lornevia.util.Preference.path(com.ms.vjsharp.lang.ObjectImpl.getClass(this), "UseCDMLoader"), (owner.useCdmLoader == true?"true":"false"));
				lornevia.util.Platform.setSystemProperty(lornevia.util.Preference.path(com.ms.vjsharp.lang.ObjectImpl.getClass(this), "UseNavLoader"), (owner.useNavLoader == true?"true":"false"));
				owner.model.setDataSet(null);
				owner.refresh(StudyListBrowserCore.Change.NewModel);
			}
			
			public ModelPortSink(StudyListBrowserCore outer)
			{
				owner = outer;
				if (outer == null)
				{
					com.ms.vjsharp.lang.ObjectImpl.getClass(outer);
				}
			}
		}
		
		
		[com.ms.vjsharp.cor.InnerAttribute, com.ms.vjsharp.cor.JavaInterfaces("1;lornevia/data/model/DataDomainSentry+Qualifier;"), com.ms.vjsharp.cor.JavaFlags(32)]
		public class ModelQualifier:lornevia.data.model.DataDomainSentry.Qualifier
		{
			[com.ms.vjsharp.cor.JavaFlags(32770), System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
			private StudyListBrowserCore owner;
			
			/// <summary>
			/// Accepts every candidate, so the sentry follows all data sets under the model.
			/// </summary>
			public virtual bool belongs(lornevia.data.model.DataSet candidate, lornevia.data.model.DataSet parent)
			{
				return true;
			}
			
			public ModelQualifier(StudyListBrowserCore outer)
			{
				owner = outer;
				if (outer == null)
				{
					com.ms.vjsharp.lang.ObjectImpl.getClass(outer);
				}
			}
		}
		[com.ms.vjsharp.cor.InnerAttribute, com.ms.vjsharp.cor.JavaInterfaces("1;lornevia/data/model/StateChangeListener;"), com.ms.vjsharp.cor.JavaFlags(32)]
		public class ModelSink:lornevia.data.model.StateChangeListener
		{
			[com.ms.vjsharp.cor.JavaFlags(32770), System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
			private StudyListBrowserCore owner;
			
			/// <summary>
			/// Walks the changes in order. An outputMode change reapplies the mode and keeps
			/// scanning; the first change matching any other handled tag triggers one refresh and
			/// stops the scan, so later changes in the same event are not looked at.
			/// </summary>
			public virtual void  occurred(System.Object source, lornevia.data.model.StateChangeEvent e)
			{
				for (int i = 0; i < e.size(); i++)
				{
					if (e.get(i) is lornevia.data.model.AttributeStateChange)
					{
						lornevia.data.model.AttributeStateChange asc = (lornevia.data.model.AttributeStateChange) e.get(i);
						lornevia.data.model.DataSet source2 = ((lornevia.data.model.DataSentry) source).getDataSet();
						if (asc.tag() == StudyListBrowser.Model.outputMode)
						{
							owner.updateOutputMode();
						}
						else if (asc.tag() == StudyListBrowser.Model.LoadButton.loadButtonName || asc.tag() == StudyListBrowser.Model.loadButtonSet)
						{
							owner.refresh(StudyListBrowserCore.Change.LoadButtons);
							break;
						}
						else if (asc.tag() == StudyListBrowser.Model.enableArchive)
						{
							owner.refresh(StudyListBrowserCore.Change.ArchiveButton);
							break;
						}
						else if (asc.tag() == StudyListBrowser.Model.archiveCompleted)
						{
							owner.refresh(StudyListBrowserCore.Change.ArchiveCompleted, source2.getStringAt(StudyListBrowser.Model.archiveCompleted, 0, ""));
							break;
						}
						else if (asc.tag() == StudyListBrowser.Model.currentDataSource)
						{
							owner.refresh(StudyListBrowserCore.Change.DataSource, source2.getStringAt(StudyListBrowser.Model.currentDataSource, 0, "LOCAL"));
							break;
						}
						else if (asc.tag() == StudyListBrowser.Model.reviewStatus)
						{
							// A reviewStatus change is reported as a DataSource refresh carrying
							// the review status value, with "LOCAL" as its default.
							owner.refresh(StudyListBrowserCore.Change.DataSource, source2.getStringAt(StudyListBrowser.Model.reviewStatus, 0, "LOCAL"));
							break;
						}
					}
				}
			}
			
			public ModelSink(StudyListBrowserCore outer)
			{
				
				owner = outer;
				if (outer == null)
				{
						com.ms.vjsharp.lang.ObjectImpl.getClass(outer);
				}
			}
		}

		
		[com.ms.vjsharp.cor.InnerAttribute, com.ms.vjsharp.cor.JavaInterfaces("1;lornevia/core/Portal+Listener;"), com.ms.vjsharp.cor.JavaFlags(32)]
		public class MenuPortListener:lornevia.core.Portal.Listener
		{
			[com.ms.vjsharp.cor.JavaFlags(32770), System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
			private StudyListBrowserCore owner;
			
			virtual public void  connected(lornevia.core.Pin pin)
			{
				
				// Passes the newly wired menu object along with the refresh; the disconnect
				// refresh carries no object.
				owner.refresh(StudyListBrowserCore.Change.NewMenu, pin.wire());
			}
			
			virtual public void  disconnected(lornevia.core.Pin pin)
			{
				owner.refresh(StudyListBrowserCore.Change.NewMenu);
			}
			
			public MenuPortListener(StudyListBrowserCore outer)
			{
				owner = outer;
				if (outer == null)
				{
						com.ms.vjsharp.lang.ObjectImpl.getClass(outer);
				}
			}
		}
		[com.ms.vjsharp.cor.InnerAttribute, com.ms.vjsharp.cor.JavaInterfaces("1;lornevia/core/Portal+Listener;"), com.ms.vjsharp.cor.JavaFlags(32)]
		public class PersistencePortSink:lornevia.core.Portal.Listener
		{
			[com.ms.vjsharp.cor.JavaFlags(32770), System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
			private StudyListBrowserCore owner;
			
			virtual public void  connected(lornevia.core.Pin pin)
			{
				owner.logger.debug("Persistence connected on pin [" + pin.name() + "].");
			}
			
			virtual public void  disconnected(lornevia.core.Pin pin)
			{
				owner.logger.debug("Persistence disconnected from pin [" + pin.name() + "].");
			}
			
			public PersistencePortSink(StudyListBrowserCore outer)
			{
				owner = outer;
				if (outer == null)
				{
					com.ms.vjsharp.lang.ObjectImpl.getClass(outer);
				}
			}
		}
		
		[com.ms.vjsharp.cor.InnerAttribute, com.ms.vjsharp.cor.JavaFlags(32), com.ms.vjsharp.cor.JavaInterfaces("1;lornevia/application/ui/studylistbrowser/StudyListBrowserCore+UpdateCache+Worker;")]
		public class DbsUpdateWorker:UpdateCache.Worker
		{
			
			[com.ms.vjsharp.cor.JavaFlags(32770), System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
			private StudyListBrowserCore owner;
			
			/// <summary>
			/// Synchronously fetches two values from the record, waiting up to 20 seconds. An empty
			/// or absent series value returns false, which keeps the job in the UpdateCache for a
			/// later retry; otherwise the record's study and series are resolved and a
			/// DbsImageAdded refresh is sent with a DbsEvent.
			/// </summary>
			public virtual bool processNewImage(lornevia.toolkit.database.Record imageRecord, string SeriesUID)
			{
				string seriesUidVal = null;
				
				lornevia.toolkit.database.RetrieveCommand retrieveCmd = new lornevia.toolkit.database.RetrieveCommand(imageRecord.table());
				retrieveCmd.add(6624064);
				retrieveCmd.add(266544);
				
				lornevia.toolkit.database.RetrieveCommand.Result seriesResult = retrieveCmd.retrieve(imageRecord);
				owner.sync(seriesResult);
				
				if (seriesResult.values().size() != 0)
				{
					lornevia.data.model.StringAttribute seriesUidAttr = (lornevia.data.model.StringAttribute) seriesResult.values().get(lornevia.core.ContextBroker.infospace().getAttributeDefinition(266544));
					seriesUidVal = seriesUidAttr.toDcmString();
					if (seriesUidVal.Length == 0)
					{
						seriesUidVal = null;
					}
				}
				if (seriesUidVal == null)
				{
					// ignore records that are not series.
					return false;
				}
				
				RecordInfo ri = owner.retrieveRecordInfo(imageRecord);
				if (ri != null && ri.seriesUid != null && ri.studyUid != null)
				{
					DbsEvent e = new DbsEvent(owner, imageRecord, ri.studyUid, ri.seriesUid);
					owner.refresh(StudyListBrowserCore.Change.DbsImageAdded, e);
					return true;
				}
				else
				{
					owner.logger.error("processNewImage( ): failed to retrieve info");
					return false;
				}
			}
			
			/// <summary>
			/// Always succeeds, handing the record handle string to a DbsImageRemoved refresh.
			/// </summary>
			public virtual bool processDeletedImage(string recordHandle)
			{
				owner.refresh(StudyListBrowserCore.Change.DbsImageRemoved, recordHandle);
				return true;
			}

			public DbsUpdateWorker(StudyListBrowserCore outer)
			{
				owner = outer;
				if (outer == null)
				{
						com.ms.vjsharp.lang.ObjectImpl.getClass(outer);
				}
			}
		}
		[com.ms.vjsharp.cor.InnerAttribute, com.ms.vjsharp.cor.JavaFlags(32), com.ms.vjsharp.cor.JavaInterfaces("1;lornevia/data/DataSourceNavigator+ErrorHandler;")]
		public class NavigatorErrorHandler:lornevia.data.DataSourceNavigator.ErrorHandler
		{
			
			[com.ms.vjsharp.cor.JavaFlags(32770), System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
			private StudyListBrowserCore owner;
			
			/// <summary>
			/// Logs the message and stack trace, then returns false.
			/// </summary>
			public virtual bool handle(java.lang.Exception e)
			{
				owner.logger.error("Exception = " + e.getMessage());
				e.printStackTrace();
				return false;
			}
			
			public NavigatorErrorHandler(StudyListBrowserCore outer)
			{
				owner = outer;
				if (outer == null)
				{
					com.ms.vjsharp.lang.ObjectImpl.getClass(outer);
				}
			}
		}
		
		[com.ms.vjsharp.cor.InnerAttribute, com.ms.vjsharp.cor.JavaInterfaces("1;lornevia/data/dbs/DbsNavigator+Resolver;"), com.ms.vjsharp.cor.JavaFlags(32)]
		public class CdmNodeResolver:lornevia.data.dbs.DbsNavigator.Resolver
		{
			
			[com.ms.vjsharp.cor.JavaFlags(32770), System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
			private StudyListBrowserCore owner;
			
			/// <summary>
			/// Delegates resolution of each node to the resolver held by the CdmContext singleton.
			/// </summary>
			virtual public void  resolve(lornevia.data.DataCluster cluster, lornevia.data.model.DataNode node)
			{
				lornevia.application.data.CdmContext.getInstance().getResolver().resolve(cluster, node);
			}
			
			public CdmNodeResolver(StudyListBrowserCore outer)
			{
				owner = outer;
				if (outer == null)
				{
					com.ms.vjsharp.lang.ObjectImpl.getClass(outer);
				}
			}
		}
		
		[com.ms.vjsharp.cor.InnerAttribute, com.ms.vjsharp.cor.JavaInterfaces("1;lornevia/toolkit/database/SelectCommand+Observer;"), com.ms.vjsharp.cor.JavaFlags(32)]
		public class ImageResultObserver:lornevia.toolkit.database.SelectCommand.Observer
		{
			[com.ms.vjsharp.cor.JavaFlags(32770), System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
			private StudyListBrowserCore owner;
			
			/// <summary>
			/// Both additions and changes trigger an asynchronous series UID lookup, so a changed
			/// record can queue an update just as a new one does.
			/// </summary>
			public virtual void  added(lornevia.toolkit.database.Record record)
			{
				owner.asyncRetrieveSeriesUid(record);
			}
			
			public virtual void  changed(lornevia.toolkit.database.Record record)
			{
				owner.asyncRetrieveSeriesUid(record);
			}
			
			/// <summary>
			/// Removals carry only a handle, which goes straight to the delete queue.
			/// </summary>
			public virtual void  removed(int recordHandle)
			{
				owner.dbUpdateCache.onImageDeleted(recordHandle);
			}
			
			public ImageResultObserver(StudyListBrowserCore outer)
			{
				owner = outer;
				if (outer == null)
				{
					com.ms.vjsharp.lang.ObjectImpl.getClass(outer);
				}
			}
		}
		[com.ms.vjsharp.cor.InnerAttribute, com.ms.vjsharp.cor.JavaInterfaces("1;lornevia/toolkit/database/SelectCommand+Observer;"), com.ms.vjsharp.cor.JavaFlags(32)]
		public class GspsResultObserver:lornevia.toolkit.database.SelectCommand.Observer
		{
			[com.ms.vjsharp.cor.JavaFlags(32770), System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
			private StudyListBrowserCore owner;
			/// <summary>
			/// Gspss records go through the same add, change and remove path as images.
			/// </summary>
			public virtual void  added(lornevia.toolkit.database.Record record)
			{
				owner.asyncRetrieveSeriesUid(record);
			}
			
			public virtual void  changed(lornevia.toolkit.database.Record record)
			{
				owner.asyncRetrieveSeriesUid(record);
			}
			
			public virtual void  removed(int recordHandle)
			{
				owner.dbUpdateCache.onImageDeleted(recordHandle);
			}
			
			public GspsResultObserver(StudyListBrowserCore outer)
			{
				owner = outer;
				if (outer == null)
				{
					com.ms.vjsharp.lang.ObjectImpl.getClass(outer);
				}
			}
		}
		[com.ms.vjsharp.cor.InnerAttribute, com.ms.vjsharp.cor.JavaInterfaces("1;lornevia/toolkit/database/SelectCommand+Observer;"), com.ms.vjsharp.cor.JavaFlags(32)]
		public class StructReportResultObserver:lornevia.toolkit.database.SelectCommand.Observer
		{
			[com.ms.vjsharp.cor.JavaFlags(32770), System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
			private StudyListBrowserCore owner;
			
			/// <summary>
			/// Structured report records are handled identically to images.
			/// </summary>
			public virtual void  added(lornevia.toolkit.database.Record record)
			{
				owner.asyncRetrieveSeriesUid(record);
			}
			
			public virtual void  changed(lornevia.toolkit.database.Record record)
			{
				owner.asyncRetrieveSeriesUid(record);
			}
			
			public virtual void  removed(int recordHandle)
			{
				owner.dbUpdateCache.onImageDeleted(recordHandle);
			}
			
			public StructReportResultObserver(StudyListBrowserCore outer)
			{
				owner = outer;
				if (outer == null)
				{
					com.ms.vjsharp.lang.ObjectImpl.getClass(outer);
				}
			}
		}
	}
}
