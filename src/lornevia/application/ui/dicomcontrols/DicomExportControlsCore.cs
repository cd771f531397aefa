using System;
using System.Runtime.CompilerServices;

using com.ms.vjsharp.lang;
using java.util;
using lornevia.core;
using lornevia.toolkit.database;
using lornevia.data;
using lornevia.data.dicom;
using lornevia.data.model;
using lornevia.util;
using lornevia.util.cdr;
using lornevia.application.core.interfaces;
using lornevia.application.core.utilities;
using lornevia.application.ui.dicomcontrols;
using lornevia.application.ui.utilities;
using lornevia.toolkit;

namespace lornevia.application.ui.dicomcontrols
{
	//==============================================================
	//
	// DicomExportControlsCore
	//
	//==============================================================

	/**
	* A core implmentation for dicom export controls     
	*
	*/

	public partial class DicomExportControlsCore : PortalImpl, DicomControls
	{
		//----------------------------------DicomExportControlsCore
		// DicomExportControlsCore.
		// 
		public  DicomExportControlsCore(DicomControlsUI ui) : base(ui, portDefinitions)
		{ 
			modelPortSink = new ModelPortListener(this);

			model = new DataDomainSentry(new ModelQualifier(this));
			modelSink = new ModelChangeListener(this);

			dicomContextPortSink = new DicomContextPortListener(this);

			dbsExporter = new DbsP10exporter();
			logger = Log.getLogger(this);
			logger.info("DicomExportControlsCore instantiation started.");

			this.ui = ui;

			currentOperation = null;

			resultsMap = new HashMap();
			updatingResultsFlag = false;

			// wire yourself to all needed ports
			port("#ModelPort").addListener(modelPortSink);
			model.addListener(modelSink);
			port("#DicomContextPort").addListener(dicomContextPortSink);


			// Do initialization for concrete information set.
			DicomControls.Infoset.init();

			logger.info("DicomExportControlsCore instantiation completed.");
		}

		public virtual DicomContext getDicomContext()
		{
            return dicomContext; 
		}

		public virtual AsyncResult getCurrentOperation()
		{
            return currentOperation;
		}

		public virtual void setExtraFilesToBurn(String directoryPath)
		{
			dbsExporter.setExtraFilesToBurn(directoryPath);
		}

		public virtual void setConflictListener(DcmDirWriter.ConflictListener conflictListener)
		{
			dbsExporter.setConflictListener(conflictListener);
		}

		// Returns the local AE title: the title of the first AE in the DicomContext whose
		// presentation address is localhost, otherwise the value held in the model.
		// Returns null if there is no model and no local AE.  A local AE title that differs
		// from a non-default model value is written back to the model.
		public virtual String getLocalAETitle()
		{
			String aet = null; // storing the value to be returned

			// if the model has a localAETitle, we will use it, 
			// otherwise, it defaults to localhost.
			if (getModel() != null)
			{ 
				// "localhost" is the default returned when the model has no local AE title.
				aet = getModel().getStringAt(DicomControls.Model.localAETitle, 0, "localhost");
			}

			if (dicomContext != null)
			{ 
				for (Iterator aeInfoIter = dicomContext.getAEs().iterator(); aeInfoIter.hasNext(); )
				{ 
					DicomContext.AEInfo aeInfo = (DicomContext.AEInfo) aeInfoIter.next();
					// if this is a local AEInfo, we will use its title

					// determine if aeInfo record is what we want
					if (StringImpl.indexOf(aeInfo.presAddress, "localhost") >= 0)
					{ 
						// we need to write the change back to the model
						if (!(aet == null) && !aet.Equals("localhost") && !aeInfo.aeTitle.Equals(aet))
						{ 
							getModel().set(DicomControls.Model.localAETitle, aeInfo.aeTitle);
						}

						return aeInfo.aeTitle;
					}
				}
			}
			return aet;
		}

		public virtual void updateResultsMap(DataSourceNavigator nav, DataSet results)
		{
			// An existing entry is removed first, and a null result only clears the navigator's
			// entry.
			if (resultsMap.containsKey(nav))
			{ 
				resultsMap.remove(nav);
			}
			if ( results != null )
			{
				resultsMap.put(nav, results);
			}
		}

		public virtual void updateResults(bool update)
		{
			updatingResultsFlag = update;
		}

		public virtual bool updatingResults()
		{
			return updatingResultsFlag;
		}

		public virtual HashMap getResultsMap()
		{
			return resultsMap;
		}

		// returns the datasource navigator being modified by the Dicom Controls
		public virtual DataSourceNavigator getDbNavigator()
		{
			return dbsNavigator;
		}

		// aborts the current P10 transfer operation
		public virtual void abort()
		{
			dbsExporter.abort();
		}

		public virtual int getNumDiskQueueItems()
		{
			int numQueueItems = dbsExporter.getNumQueueItems();
			// An empty disk queue resets the P10 total, so get_progressPercent stops tracking a
			// finished burn.
			if (numQueueItems == 0)
			{
				totalP10Items = 0;
			}

			return numQueueItems;
		}

		public virtual String getStatusText()
		{
			return dbsExporter.getStatusText();
		}

		/*
		CalcDataSize
		purpose:
		   spawns a separate thread to query the database and determine the size of the data
		   of the given studies
		argument:
		   Collection studyInfolist - the ExportStudyInfo entries to size
		returns:
		   an AsyncResult which completes once the calculation is done, its getSize() gives the
		   number of bytes; null if the list is empty.
		   subsequent calls to calcDataSize() will abort the previous calculation
		*/
		public virtual AsyncResult calcDataSize(Collection studyInfolist)
		{
			AsyncResult returnValue;

			// attempt to cancel a previous instance, if it exists
			abortCalcDataSize();

			// An empty list starts no thread and returns null.
			if (!studyInfolist.isEmpty())
			{ 
				calc = new DbSizeCalculator(this, studyInfolist);
				returnValue = calc.startCalc();
			}
			else
			{ 
				returnValue = null;
			}

			return returnValue;
		}

		// aborts the calcDataSize
		public virtual void abortCalcDataSize()
		{
			if (calc != null)
			{ 
				calc.abortCalc();
				calc = null;
			}
		}

		/*
		** Attempts to query the PACS for the number of images
		** in a particular DICOM series (identified by seriesUid)
		*/
		public virtual int queryNumberOfImages(String seriesUid)
		{
			int returnValue = -1;

			// create a seriesUID attribute to query with
			StringAttribute seriesUidAttr = new StringAttribute(ContextBroker.infospace().getAttributeDefinition(Dicom.seriesInstanceUid));
			seriesUidAttr.set(0, seriesUid);

			// perform a blocking call to determine the numbers of images in this SeriesUID

			// create a new select on the series uid from image table
			lornevia.toolkit.database.Schema.Table table = connection.schema.table("Image");
			lornevia.toolkit.database.SelectCommand.Result countSelectResult = new SelectCommand(table).select(seriesUidAttr);

			// block
			connection.wait(countSelectResult, 20000, false);

			// The result size is returned only when the query completed within the wait;
			// otherwise -1 is returned.
			if (countSelectResult.isCompleted())
			{ 
				returnValue = countSelectResult.size();
			}

			return returnValue;
		}

		//*******  P10 export related:

		/*
		eraseCD
		 */
		public virtual bool eraseCD()
		{
			return dbsExporter.eraseCD();
		}

		// Retrieves the LRM instance.

		private static LocaleResourceManager getLrmInstance()
		{
			// Double-checked lazy binding, with the lock on the single-slot array; the first
			// caller binds the resource manager from the ContextBroker.
			if (lrm[0] == null)
			{ 
				lock(lrm)
				{ 
					if (lrm[0] == null)
					{ 
						lrm[0] = (LocaleResourceManager) ContextBroker.bindToObject("#LocaleResourceManager");
					}
				}
			}
			return lrm[0];
		}

		// Retrieves the string resource.

		private static String getStringResource(String key)
		{
			return getLrmInstance().getStringResource(klass, fileBase, key);
		}

		/// <summary> Reset internal Controls State
		/// </summary>
		public virtual void  reset()
		{
			totalNetItems = 0;
			currentNetItems = 0;
		}

		// Cancel current network data transfer operation
		public virtual void  cancelOperation(lornevia.data.DataSourceNavigator navigator)
		{
			// The exporter is aborted first. A running network operation is then cancelled, and a
			// hard abort is posted one second later through DelayedAbort in case the cancel did
			// not finish it. With no operation running, the navigator's pending work is cancelled
			// instead.
			netTransferAborted = true;
			dbsExporter.abort();
			
			if (currentOperation == null)
			{
				if (navigator != null)
				{
					navigator.cancel();
				}
			}
			else if (currentOperation is DcmOperationResult)
			{
				((DcmOperationResult) currentOperation).cancel();
				Postable postmaster = (Postmaster) ContextBroker.bindToObject("#Postmaster");
				postmaster.post(new DelayedAbort(this), 1000);
			}
			totalNetItems = 0;
			currentNetItems = 0;
			totalP10Items = 0;
		}

		private void waitResult(AsyncResult res)
		{
			// currentOperation stays set only while the wait blocks, which is what lets
			// cancelOperation and DelayedAbort reach the running operation. The -1 timeout waits
			// with no limit.
			currentOperation = res;
			Postable postmaster = (Postable) ContextBroker.bindToObject("#Postmaster");
			postmaster.wait(res, - 1, false);
			currentOperation = null;
		}

		/*
		* Returns the last transfer error
		*/
		public virtual String getTransferError()
		{
			return errorString;
		}

		private bool validateOperation(AsyncResult op)
		{

            errorString = null;

            // An operation that has not completed after its wait counts as timed out. errorString
            // is always reset first, so it holds only this call's outcome.
            if (!op.isCompleted())
            {
            errorString = getStringResource("OperationTimedOut");
            logger.error("Operation has timed out");
            return false;
            }

			// if this is a move command, get the result from there
            DcmAsyncResult failedRes = null;


            // A move-style operation reports its failure through getFailedResult. A plain result
            // counts as failed only when it did not succeed.
            if (op is DcmOperationResult)
            {
                failedRes = ((DcmOperationResult)op).getFailedResult();
            }
            else if (op is DcmAsyncResult && !((DcmAsyncResult)op).succeded())
            {
                failedRes = (DcmAsyncResult)op;
            }

			if (failedRes != null)
			{ 
				// A failed result whose state is an exception reports that exception's message;
				// otherwise its error comment is used.
				if (failedRes.state() is java.lang.Exception)
				{ 
					java.lang.Exception ex = (java.lang.Exception) failedRes.state();
					logger.error("Exception in " + failedRes + " - " + ex.getMessage());
					errorString = ex.getMessage();
				}
				else
				{ 
					logger.error(failedRes + " - " + failedRes.getErrorComment());
					errorString = failedRes.getErrorComment();
				}

				return false;
			}

			// On success errorString holds the success message, so getTransferError is never null
			// after a validation.
			errorString = getStringResource("TransferSuccessful");
			return true;
		}

		public virtual bool isOpticalDrive(String path)
		{
			return DbsP10exporter.getDriveType(path) == Win32DriveType.DRIVE_CDROM;
		}

		/**
		* Returns model */
		public virtual DataSet getModel()
		{
			Port userPort = port("#ModelPort");
			return userPort.count() <= 0 ? null : (DataSet) userPort.pin(0).wire();
		}

		/**
		* Sets model
		* @param model
		* @undocumented 
		*/
		public virtual void setModel(DataSet model)
		{ 
			DataSet oldModel = getModel();
			// Setting the current model again does nothing, which avoids a needless disconnect and
			// reconnect that would each reconfigure the UI.
			if (oldModel == model)
			{ 
				return;
			}

			// disconnect old model if any
			if (oldModel != null)
			{ 
				port("#ModelPort").disconnect(oldModel);
			}

			// set new model if any
			if (model != null)
			{ 
				port("#ModelPort").connect(model);
			}
		}

		/// <summary> Reconfigures the UI.</summary>
		private void  reconfigure()
		{ 
			logger.debug("Reconfiguring...");
			ui.reconfigure();
			logger.debug("Reconfigure complete.");
		}

		/*
		* Percent of moves completed
		*/
		public virtual int get_progressPercent()
		{ 
			if (totalP10Items != 0)
			{ 
				int queueItems = getNumDiskQueueItems();
				// A queue that has emptied, or grown past the recorded total, counts as finished
				// and clears the total. Otherwise the percent comes from the remaining items, e.g.
				// total 8 with 2 queued gives (8 - 2) * 100 / 8 = 75.
				if (queueItems == 0 || queueItems > totalP10Items)
				{ 
					totalP10Items = 0;
					return 100;
				}
				return (totalP10Items - queueItems) * 100 / totalP10Items;
			}
			else if (totalNetItems != 0)
			{ 
				int currentVal = currentNetItems;
				// Network progress is capped at 100, and reaching the total clears it so later
				// calls fall through to the idle 100. For example, 3 of 12 items gives 3 * 100 /
				// 12 = 25.
				if (currentVal >= totalNetItems)
				{ 
					totalNetItems = 0;
					return 100;
				}
				return currentVal * 100 / totalNetItems;
			}
			else
				return 100;
		}


		public partial class DbSizeCalculator : java.lang.Runnable
		{
			public DbSizeCalculator(DicomExportControlsCore paramThis, Collection studyInfolist)
			{
				outer = paramThis;
				thread = new java.lang.Thread(this);
				result = null;
				abort = false;
				contextAspect = (ContextAspectFactory) ContextBroker.bindToObject("#ImagingContext");
				// The study list is copied, so later changes by the caller do not affect the
				// running calculation.
				this.studyInfolist = new ArrayList(studyInfolist);
				postmaster = (Postmaster) ((ContextAspectFactory) ContextBroker.bindToObject("#ImagingContext")).get("#Postmaster");
			}
			public virtual void run()
			{
				System.Threading.Interlocked.Increment(ref calcRunning);
				// Each calculator bumps the shared static counter and waits in 100 ms steps while
				// another calculation is still running, so only one sizing query runs at a time.
				// An aborted waiter skips the query and never completes its result. The counter is
				// updated atomically, but returning on interrupt skips the decrement at the end.
				while (calcRunning > 1 && !this.isAborted())
				{ 
					try
					{ 
						java.lang.Thread.currentThread();
						java.lang.Thread.sleep(100);
					}
					catch (java.lang.InterruptedException)
					{ 
						return;
					}
				}

				if (!this.isAborted())
				{ 
					long totalSize = this.calcDataSize(studyInfolist);
					// An abort that arrives during the query leaves the result uncompleted, so
					// callers waiting on an aborted calculation get no size.
					if (!this.isAborted())
					{ 
						result.setCompleted(totalSize);
					}
				}
				System.Threading.Interlocked.Decrement(ref calcRunning);
			}

			// "synchronized" prevents isAborted() from changing state in the middle of
			// another thread;
			[MethodImpl(MethodImplOptions.Synchronized)]
			public bool isAborted()
			{
				return abort;
			}

			[MethodImpl(MethodImplOptions.Synchronized)]
			public virtual void  abortCalc()
			{
				abort = true;
			}

			private long calcDataSize(Collection studyInfolist)
			{
				long nbytes = 0;
				for (Iterator it = studyInfolist.iterator(); it.hasNext() && !this.isAborted(); )
				{ 
					ExportStudyInfo info = (ExportStudyInfo) it.next();
					for (Iterator idit = info.seriesList.iterator(); idit.hasNext() && !this.isAborted(); )
					{ 
						nbytes += this.calcSeriesSize(idit.next().ToString());
					}
				}
				 
				// An aborted walk reports 0 rather than a partial byte count.
				return this.isAborted() ? 0 : nbytes;
			}

			private const int FILE_ID_TAG = 6624064;
			private const int VOL_ID_TAG = 266544;
			private const int VOL_PATH_TAG = 266545;

			private String currentVolID;
			private String currentVolPath;

			private String getP10VolumePath(String volID)
			{
				StringAttribute data = null;

				// Only do the query from the DB if this volume id has not been queried the last time.
				if (currentVolID == null || !StringImpl.equals(volID, currentVolID))
				{ 
					StringAttribute volExpr = new StringAttribute(ContextBroker.infospace().getAttributeDefinition(VOL_ID_TAG));
					volExpr.set(0, volID);

					Schema.Table table = outer.connection.schema.table("P10VolumeInfo");
					SelectCommand.Result res = new SelectCommand(table).select(volExpr);

					outer.connection.wait(res, 20000, false);

					if (isAborted())
						return "";
					// More than one row is logged as an error, but the first row is still used.
					if (res.size() != 1)
					{
						logger.error("Incorrect number of VolumePath entries found (should be 1) in the P10VolumeInfo table for VolumeID = " + volExpr.toDcmString());
					}

					if (res.size() < 1)
						return "";

					Record record = res.get(0);

					RetrieveCommand rtrvComm = new RetrieveCommand(record.table()).add(VOL_PATH_TAG);

					lornevia.toolkit.database.RetrieveCommand.Result rtrvRes = rtrvComm.retrieve(record);
					outer.connection.wait(rtrvRes, 20000, false);
					
					if (isAborted())
						return "";

					data = (StringAttribute) rtrvRes.values().get(ContextBroker.infospace().getAttributeDefinition(VOL_PATH_TAG));

					// A missing path attribute leaves the cache as it was, so the path of the
					// previous volume is returned.
					if (data != null)
					{
						currentVolPath = data.toDcmString();
						currentVolID = volID;
					}
				} // of if

				return currentVolPath;
			}




			public virtual AsyncResult startCalc()
			{
				AsyncResult returnValue;
				// A calculator starts only once; a second startCalc returns null instead of a
				// second thread.
				if (result == null)
				{ 
					result = new Result(this, this);
					thread.setPriority(4);
					thread.start();
					returnValue = result;
				}
				else
				{ 
					returnValue = null;
				}
				return returnValue;
			}

			private java.lang.Thread thread;
			private readonly Collection studyInfolist;
			private Result result;
			private bool abort;
			private readonly Postmaster postmaster;
			private readonly ContextAspectFactory contextAspect;
			private DicomExportControlsCore outer;

			public class Result : AbstractAsyncResult
			{
				public Result(DbSizeCalculator paramThis, DbSizeCalculator calc)
				{
					size = 0;
					this.calc = calc;
				}
				public override object state()
				{
					return null;
				}
				public override object identity()
				{
					return calc;

				}
				public virtual void setCompleted(long size)
				{
					this.size = size;
					complete();
				}

				public virtual long getSize()
				{
					return size;

				}

				private readonly DbSizeCalculator calc;
				private long size;
			}
		}

		private class AeExportHandler : DbsAeExporter.DcmResultHandler
		{
			public virtual void  waitResult(AsyncResult res)
			{
				outer.waitResult(res);
			}
			public virtual bool validateOperation(AsyncResult res)
			{
				return outer.validateOperation(res);
			}
            public virtual string getTransferError()
            {

                return outer.getTransferError();

            }
			public AeExportHandler(DicomExportControlsCore enclosingInstance)
			{
				outer = enclosingInstance;
			}

			private DicomExportControlsCore outer;
		}

		private class ProgressLogger : DbsAeExporter.ProgressLogger
		{
			public ProgressLogger(DicomExportControlsCore core, DataSourceNavigator dcmNav, String dest)
			{
				nav = null;
				this.core = null;
				resultDs = null;
				this.dest = "";
				this.core = core;
				nav = dcmNav;
				this.dest = dest;
			}
			public virtual void completed(AsyncResult result)
			{
				DcmAsyncResult dr = (DcmAsyncResult) result;

				if (dr.succeded())
				{ 
					if (dr is DcmMoveCmd)
					{ 
						HipaaUtilities.logHipaaExport(nav, dest);
					}
					if (dr.isWarning())
					{ 						
						logger.debug("Completed " + dr + " - with warnings ");
						Object state = dr.state();
						if (state is DataSet)
						{
							logger.debug(((DataSet) state).navigator());
						}
					}
					else
					{ 
						// resultDs is shared with the posted ResultsUpdate, so a later completion
						// can replace it before the update runs.
						resultDs = (DataSet) dr.state();
						// Progress counts are read only when both the progress and the status
						// attributes are present. Any positive progress posts a results update. A
						// zero status on a move adds the progress to the network count and posts a
						// clear.
						if (resultDs != null && resultDs.contains(4129) && resultDs.contains(4128))
						{
							int progressNumber = resultDs.getIntAt(4129, 0, 0);
							int statCode = resultDs.getIntAt(4128, 0, -1);
							if (progressNumber > 0)
							{ 
								Postable postmaster = (Postmaster) ContextBroker.bindToObject("#Postmaster");
								postmaster.post(new ResultsUpdate(this));
							}
							if (statCode == 0 && result is DcmMoveCmd)
							{ 
								core.currentNetItems = core.currentNetItems + progressNumber;
								Postable postmaster = (Postmaster) ContextBroker.bindToObject("#Postmaster");
								postmaster.post(new ResultsClear(this));
							}
						}
						logger.debug("Completed " + dr + " - success ");
					}
				}
				else
				{ 
					logger.debug("Completed " + dr + " - " + dr.getErrorComment());
				}
			}

			/// <summary>
			/// Stores the received results for the navigator and reconfigures the UI.
			/// </summary>
			public class ResultsUpdate : java.lang.Runnable
			{
				public virtual void run()
				{
					// The updating flag brackets the map change and the reconfigure, so UI code
					// can tell that the reconfigure came from a results refresh.
					outer.core.updateResults(true);
					outer.core.updateResultsMap(outer.nav, outer.resultDs);
					outer.core.reconfigure();
					outer.core.updateResults(false);
				}
				public ResultsUpdate(ProgressLogger enclosingInstance)
				{
					outer = enclosingInstance;
				}

				private ProgressLogger outer;
			}

			/// <summary>
			/// Clears the results for the navigator and reconfigures the UI.
			/// </summary>
			public class ResultsClear : java.lang.Runnable
			{
				public virtual void run()
				{
					outer.core.updateResults(true);
					outer.core.updateResultsMap(outer.nav, null);
					outer.core.reconfigure();
					outer.core.updateResults(false);
				}
				public ResultsClear(ProgressLogger enclosingInstance)
				{
					outer = enclosingInstance;
				}

				private ProgressLogger outer;
			}

			private DataSourceNavigator nav;
			private DicomExportControlsCore core;
			private DataSet resultDs;
			private String dest;
		}

        
		public class ExportStudyInfo : Object
		{
			public String patientName = "";
			public String studyUID = "";
			public List seriesList;

			public ExportStudyInfo(DicomExportControlsCore paramThis, String patientName, String studyUID, List seriesList)
			{
				this.patientName = patientName;
				this.studyUID = studyUID;
				this.seriesList = seriesList;
			}
		}

        
		public class ModelPortListener : Portal.Listener
		{
			public virtual void  connected(Pin pin)
			{ 
				logger.info("Model set.");
				DataSet modelSet = (DataSet) pin.wire();
				// A null wire is ignored. Otherwise the model is completed against the template
				// before it is used, so the fields the controls read exist.
				if (modelSet == null)
					return ;
				modelSet.complete(DicomControls.Model.template());

				outer.model.setDataSet(modelSet);
				outer.reconfigure();
			}

			public virtual void  disconnected(Pin pin)
			{ 
				logger.info("Model unset.");
				outer.model.setDataSet(null);
				outer.reconfigure();
			}
			public ModelPortListener(DicomExportControlsCore enclosingInstance)
			{
				outer = enclosingInstance;
			}

			private DicomExportControlsCore outer;
		}

        
		public class ModelQualifier : DataDomainSentry.Qualifier
		{
			/// <summary>
			/// Every data set is accepted into the model domain.
			/// </summary>
			public virtual bool belongs(DataSet candidate, DataSet parent)
			{
				return true;

			}
			public ModelQualifier(DicomExportControlsCore enclosingInstance)
			{
			}
		}

        
		public class ModelChangeListener : StateChangeListener
		{
			public virtual void  occurred(Object source, StateChangeEvent e)
			{
				for (int index = 0; index < e.size(); index++)
				{
					if (e.get(index) is AttributeStateChange)
					{
						AttributeStateChange change = (AttributeStateChange) e.get(index);
						// Only a change to the local AE title triggers a reconfigure; other
						// attribute changes are ignored.
						if (change.tag() == DicomControls.Model.localAETitle)
						{
							outer.reconfigure();
						}
					}
				}
			}
			public ModelChangeListener(DicomExportControlsCore enclosingInstance)
			{
				outer = enclosingInstance;
			}

			private DicomExportControlsCore outer;
		}

        
		public class DicomContextPortListener : Portal.Listener
		{
			public virtual void  connected(Pin pin)
			{ 
				logger.info("DicomContext set.");
                outer.dicomContext = (DicomContext)pin.wire();
 				outer.reconfigure();
			}

			public virtual void  disconnected(Pin pin)
			{ 
				logger.info("DicomContext unset.");
				outer.dicomContext = null;
				outer.reconfigure();
			}
			public DicomContextPortListener(DicomExportControlsCore enclosingInstance)
			{
				outer = enclosingInstance;
			}

			private DicomExportControlsCore outer;
		}

		public class DelayedAbort : java.lang.Runnable
		{
			public virtual void run()
			{
				// The hard abort runs only if the operation is still current; waitResult clears
				// currentOperation once the operation ends.
				if (outer.currentOperation != null && outer.currentOperation is DcmOperationResult)
				{
					((DcmOperationResult) outer.currentOperation).abort();
					outer.totalNetItems = 0;
					outer.currentNetItems = 0;
				}
			}
			public DelayedAbort(DicomExportControlsCore enclosingInstance)
			{
				outer = enclosingInstance;
			}

			private DicomExportControlsCore outer;
		}

		private static Port.Definition[] portDefinitions = { DicomControls.modelPortDef, DicomControls.dicomContextPortDef };
		//----------------------------------DicomExportControlsCore


		//--- private internal sinks
		private Portal.Listener modelPortSink;
		private readonly DataSentry model;
		private readonly StateChangeListener modelSink;
		private Portal.Listener dicomContextPortSink;

		//--- private internal members
		private static lornevia.application.core.interfaces.Logger logger;

		private readonly DicomControlsUI ui;

		private DicomContext dicomContext = null;

		private AsyncResult currentOperation;

		private HashMap resultsMap;
		private bool updatingResultsFlag;

		private DbsP10exporter dbsExporter;

		private static String tempCDbaseFolder = "c:\\LorneVia\\application\\src\\XMLResources\\extraBurnFiles";

		private DataSourceNavigator dbsNavigator;

		private DatabaseConnection connection;

		// LocaleResourceManager
		private static LocaleResourceManager[] lrm = new LocaleResourceManager[1];

		//Class of this class. Needed to find the locale .bundle file resource
		private static java.lang.Class klass = java.lang.Class.FromType(typeof(DicomExportControlsCore));
		// The root name of the locale .bundle file resource
		private static String fileBase = "lornevia.application.ui.dicomcontrols.DicomControlsResource";

		// number of data size calculations currently running
		private static int calcRunning = 0;
		private DbSizeCalculator calc = null;

		// flag set to true when a transfer has been cancelled
		private bool netTransferAborted = false;
		// message of the last validated transfer (error or success)
		private String errorString = null;

		private int totalP10Items = 0;
		private int totalNetItems = 0;
		private int currentNetItems = 0;
	} // of class DicomExportControlsCore

	// end of file
}
