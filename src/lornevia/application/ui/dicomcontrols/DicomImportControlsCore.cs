/*
 * Runs DICOM import for a controls UI: a filtered DcmQuery against a remote AE, a move of selected
 * series from a remote AE to the local AE title through DcmQueryRetrieveSCU, and import of local
 * P10 files through a replaceable P10Importer. Two ports feed it. The model port's listener wraps
 * the wired DataSet in a sentry, the DICOM context port's listener stores the context, and both
 * then call ui.reconfigure. The P10 queue, network move counts and query progress each keep their
 * own counters, and get_progressPercent reads them in a fixed priority. Move results are kept per
 * navigator in a locked map, and each finished transfer or queued file import writes one audit
 * record per series to the "lornevia.application.HIPAA" logger.
 */
namespace lornevia.application.ui.dicomcontrols {
[com.ms.vjsharp.cor.JavaInterfaces("1;lornevia/application/ui/dicomcontrols/DicomControls;")] public partial class DicomImportControlsCore : lornevia.core.PortalImpl, DicomControls {
    /// <summary>
    /// Handed to the base constructor. The listeners attached in the constructor are found by port
    /// name, "#ModelPort" and "#DicomContextPort", through port().
    /// </summary>
    private static lornevia.core.Port.Definition[] portDefinitions = { DicomControls.modelPortDef, DicomControls.dicomContextPortDef };
    private lornevia.core.Portal.Listener modelPortSink;
    /// <summary>
    /// Sentry over the DataSet wired to the model port. ModelPortListener sets or clears its
    /// DataSet, and its qualifier accepts every candidate.
    /// </summary>
    private readonly lornevia.data.model.DataSentry model;
    private readonly lornevia.data.model.StateChangeListener modelSink;
    private lornevia.core.Portal.Listener dicomContextPortSink;
    private lornevia.data.dicom.DcmQuery.QueryProgressListener dcmQueryProgressListener;
    /// <summary>
    /// Static, but reassigned by every constructor call, so all instances and nested classes log
    /// through the logger of the most recently built instance.
    /// </summary>
    private static lornevia.application.core.interfaces.Logger logger;
    private readonly DicomControlsUI ui;
    /// <summary>
    /// Set and cleared only by DicomContextPortListener. It stays null until the context port is
    /// connected, and both transfer and getLocalAETitle read it.
    /// </summary>
    private lornevia.data.dicom.DicomContext dicomContext;
    /// <summary>
    /// Starts as a DbsP10importer and can be replaced by setImporter. Every file-import call and
    /// queue count is delegated to it.
    /// </summary>
    private DicomImportControlsCore.P10Importer p10Importer;
    private lornevia.data.DataCluster cluster;
    /// <summary>
    /// Holds the move result that waitResult is blocked on, and is null at all other times.
    /// cancelOperation, abort and DelayedAbort read it to reach a running move.
    /// </summary>
    private lornevia.util.AsyncResult currentOperation;
    /// <summary>
    /// Maps each navigator to the last move result DataSet with a nonzero completed count. The map
    /// itself serves as the lock in updateResultsMap and getResultsMap.
    /// </summary>
    private java.util.HashMap resultsMap;
    /// <summary>
    /// True only while ResultsRefresher runs reconfigure, so updatingResults can report a
    /// results-driven refresh.
    /// </summary>
    private bool resultsUpdating;
    /// <summary>
    /// Checked between series by the public transfer loop. cancelOperation sets it, and so does a
    /// failed move.
    /// </summary>
    private bool cancelled;
    private lornevia.data.dicom.DcmQuery dcmQuery;
    /// <summary>
    /// A one-element array, so the static lazy holder has an object to lock on in getLrmInstance.
    /// </summary>
    private static lornevia.util.LocaleResourceManager[] lrm = new lornevia.util.LocaleResourceManager[1];
    private static java.lang.Class klass = java.lang.Class.FromType(typeof(DicomImportControlsCore));
    private static string fileBase = "lornevia.application.ui.dicomcontrols.DicomControlsResource";
    /// <summary>
    /// Written by validateOperation on every path, and read back through getTransferError.
    /// </summary>
    private string errorString;
    /// <summary>
    /// Total files queued for P10 import across asyncImportFiles calls. It is cleared by abort, or
    /// by get_progressPercent once the queue drains.
    /// </summary>
    private int totalP10Items;
    /// <summary>
    /// The network counters: the total is the sum of instance counts over the navigators passed to
    /// transfer, and the current value grows with the completed counts from ProgressLogger.
    /// </summary>
    private int totalNetItems;
    private int currentNetItems;
    /// <summary>
    /// The query counters, overwritten by QueryProgressTracker with the latest count and total.
    /// </summary>
    private int totalQueryItems;
    private int currentQueryItems;
    
    /// <summary>
    /// Every field is set and the listener objects are built before the listeners are attached to
    /// the ports and to the model, because their callbacks call reconfigure and read these fields.
    /// The logger must be assigned before the first info call.
    /// </summary>
    public DicomImportControlsCore(DicomControlsUI ui) : base(ui, portDefinitions) {
        modelPortSink = new DicomImportControlsCore.ModelPortListener(this);
        model = new lornevia.data.model.DataDomainSentry(new DicomImportControlsCore.AcceptAllQualifier(this));
        modelSink = new DicomImportControlsCore.ModelStateListener(this);
        dicomContextPortSink = new DicomImportControlsCore.DicomContextPortListener(this);
        dcmQueryProgressListener = new DicomImportControlsCore.QueryProgressTracker(this);
        p10Importer = new DbsP10importer();
        cancelled = false;
        dcmQuery = null;
        totalP10Items = 0;
        totalNetItems = 0;
        currentNetItems = 0;
        totalQueryItems = 0;
        currentQueryItems = 0;
        logger = lornevia.application.core.utilities.Log.getLogger(this);
        logger.info("DicomImportControlsCore instantiation started.");
        this.ui = ui;
        cluster = new lornevia.data.DataCluster();
        currentOperation = null;
        resultsMap = new java.util.HashMap();
        resultsUpdating = false;
        dcmQuery = null;
        port("#ModelPort").addListener(modelPortSink);
        model.addListener(modelSink);
        port("#DicomContextPort").addListener(dicomContextPortSink);
        // Runs after the listeners are attached, so the infoset is set up as the last step of
        // construction.
        DicomControls.Infoset.init();
        logger.info("DicomImportControlsCore instantiation completed.");
    }
    
    public virtual lornevia.data.dicom.DicomContext getDicomContext() {
        return dicomContext;
    }
    
    /// <summary>
    /// Starts from the model's localAETitle, which defaults to "localhost", when a model is wired.
    /// It then scans the context's AEs and returns the title of the first AE whose presentation
    /// address contains "localhost". Example: model title "WS1" and a matching AE titled "LOCALAE"
    /// gives a model updated to "LOCALAE" and a return of "LOCALAE". With no model and no matching
    /// AE the result is null.
    /// </summary>
    public virtual string getLocalAETitle() {
        string title = null;
        if ((object) getModel() != null) {
            title = getModel().getStringAt(DicomControls.Model.localAETitle, 0, "localhost");
        }
        if ((object) dicomContext != null) {
            java.util.Iterator aes = dicomContext.getAEs().iterator();
            while (aes.hasNext()) {
                lornevia.data.dicom.DicomContext.AEInfo info = (lornevia.data.dicom.DicomContext.AEInfo)aes.next();
                if (com.ms.vjsharp.lang.StringImpl.indexOf(info.presAddress, "localhost") >= 0) {
                    // The model is rewritten only when it holds a real title that differs from the
                    // matching AE's title. A model left at "localhost" is not changed, but the AE
                    // title is still returned. The set fires ModelStateListener, which calls
                    // reconfigure.
                    if (title != null && !com.ms.vjsharp.lang.StringImpl.equals(title, "localhost") && !com.ms.vjsharp.lang.StringImpl.equals(info.aeTitle, title)) {
                        getModel().set(DicomControls.Model.localAETitle, info.aeTitle);
                    }
                    return info.aeTitle;
                }
            }
        }
        return title;
    }
    
    /// <summary>
    /// Replaces the entry for nav under the map lock. A null results argument only removes any
    /// existing entry, so passing null clears that navigator.
    /// </summary>
    public virtual void updateResultsMap(lornevia.data.model.DataNavigator nav, lornevia.data.model.DataSet results) {
        lock (resultsMap) {
            if (resultsMap.containsKey(nav)) {
                resultsMap.remove(nav);
            }
            if ((object) results != null) {
                resultsMap.put(nav, results);
            }
        }
    }
    
    /// <summary>
    /// ResultsRefresher sets this to true just before reconfigure and back to false just after it.
    /// </summary>
    public virtual void updateResults(bool update) {
        resultsUpdating = update;
    }
    
    public virtual bool updatingResults() {
        return resultsUpdating;
    }
    
    /// <summary>
    /// Copies the map while holding the lock, so callers can iterate without the lock and don't see
    /// later updates. As a HashMap copy constructor, it shares the same navigator and DataSet
    /// objects.
    /// </summary>
    public virtual java.util.HashMap getResultsMap() {
        lock (resultsMap) {
            return new java.util.HashMap(resultsMap);
        }
    }
    
    /// <summary>
    /// Lazy double-checked initialisation. The outer null test skips the lock once the manager is
    /// bound, and the inner test stops a second bind when two threads race past the first test.
    /// </summary>
    private static lornevia.util.LocaleResourceManager getLrmInstance() {
        if (lrm[0] == null) {
            lock (lrm) {
                if (lrm[0] == null) {
                    lrm[0] = (lornevia.util.LocaleResourceManager)lornevia.core.ContextBroker.bindToObject("#LocaleResourceManager");
                }
            }
        }
        return lrm[0];
    }
    
    /// <summary>
    /// Looks up key in the fileBase resource family for this class through the shared locale
    /// manager.
    /// </summary>
    private static string getStringResource(string key) {
        return getLrmInstance().getStringResource(klass, fileBase, key);
    }
    
    /// <summary>
    /// Writes one audit message per entry of seriesList, so three series give three records. The
    /// details array holds six name/value pairs, with the series entry rendered through ToString
    /// and the destination taken from the localized "Localhost" resource. A null info writes
    /// nothing.
    /// </summary>
    private void hipaaLogTransfer(DicomImportControlsCore.ImportHipaaInfo info) {
        if (info == null) return;
        for (int i = 0; i < info.seriesList.size(); i++) {
            string[] details = new string[12];
            details[0] = "#Action";
            details[1] = lornevia.application.core.utilities.LogMessage.AuditActions.DcTransfer;
            details[2] = "#PatientName";
            details[3] = info.patientName;
            details[4] = "#StudyUid";
            details[5] = info.studyUID;
            details[6] = "#SeriesId";
            details[7] = info.seriesList.get(i).ToString();
            details[8] = "#DicomSource";
            details[9] = info.source;
            details[10] = "#DicomDestination";
            details[11] = getStringResource("Localhost");
            lornevia.application.core.utilities.LogMessage message = new lornevia.application.core.utilities.LogMessage("", lornevia.application.core.utilities.LogMessage.ID.SomeAudit, details);
            lornevia.application.core.utilities.Log.getLogger("lornevia.application.HIPAA").audit(message);
        }
    }
    
    /// <summary>
    /// Acts only on a query that exists and has not completed, and returns true only in that case.
    /// The counters are cleared and the progress listener detached before cancel, so a late
    /// progress callback can't refill the counters.
    /// </summary>
    public virtual bool cancelDcmQuery() {
        if ((object) dcmQuery != null && !((lornevia.util.AbstractAsyncResult) dcmQuery).isCompleted()) {
            totalQueryItems = 0;
            currentQueryItems = 0;
            dcmQuery.setProgressListener(null);
            dcmQuery.cancel();
            return true;
        }
        return false;
    }
    
    /// <summary>
    /// Any earlier query still running is cancelled first, because dcmQuery holds just one query.
    /// The new query uses the given cluster, the current context (which may still be null) and
    /// maxQueries as both the overall and the per-find limit. The method blocks until the query
    /// finishes and returns waitAndValidate's verdict.
    /// </summary>
    public virtual bool dcmQueryRequest(lornevia.data.DataCluster cluster, string sourceAE, DicomImportControlsCore.QueryCriteria criteria, int maxQueries) {
        cancelDcmQuery();
        dcmQuery = new lornevia.data.dicom.DcmQuery(cluster, sourceAE, getDicomContext());
        dcmQuery.setMaxResults(maxQueries);
        dcmQuery.setMaxResultsPerFind(maxQueries);
        // Transfer later reads numberOfSeriesRelatedInstances from the nodes it is given to size
        // its network progress.
        dcmQuery.retrieveNumberOfInstancesInSeries();
        dcmQuery.useStudyRootModelIncrementalUpdate();
        // Each criterion field that is neither null nor empty adds one filter under its own tag
        // number, and the other fields add nothing. All-empty criteria therefore run the query
        // with no filters.
        if (criteria.patientName != null && !com.ms.vjsharp.lang.StringImpl.equals(criteria.patientName, "")) {
            dcmQuery.addFilter(1048592, criteria.patientName);
        }
        if (criteria.patId != null && !com.ms.vjsharp.lang.StringImpl.equals(criteria.patId, "")) {
            dcmQuery.addFilter(1048608, criteria.patId);
        }
        if (criteria.studyId != null && !com.ms.vjsharp.lang.StringImpl.equals(criteria.studyId, "")) {
            dcmQuery.addFilter(2097168, criteria.studyId);
        }
        if (criteria.modality != null && !com.ms.vjsharp.lang.StringImpl.equals(criteria.modality, "")) {
            dcmQuery.addFilter(524384, criteria.modality);
        }
        if (criteria.accNo != null && !com.ms.vjsharp.lang.StringImpl.equals(criteria.accNo, "")) {
            dcmQuery.addFilter(524368, criteria.accNo);
        }
        if (criteria.studyDate != null && !com.ms.vjsharp.lang.StringImpl.equals(criteria.studyDate, "")) {
            dcmQuery.addFilter(524320, criteria.studyDate);
        }
        // Attached just before execute, so progress updates feed totalQueryItems and
        // currentQueryItems while the query runs.
        dcmQuery.setProgressListener(dcmQueryProgressListener);
        dcmQuery.execute();
        // If the query has not completed after the wait, waitOperation throws
        // IllegalStateException and this method does not return.
        bool succeeded = waitAndValidate(dcmQuery, -1);
        // A state that is an ArrayList is read as a list of failed DcmAsyncResults. The query
        // counters are cleared, then the failure count and each status code are logged. Either
        // branch returns the earlier waitAndValidate result unchanged.
        if (dcmQuery.state() is java.util.ArrayList) {
            currentQueryItems = 0;
            totalQueryItems = 0;
            java.util.ArrayList failures = (java.util.ArrayList)dcmQuery.state();
            logger.error(new java.lang.StringBuffer().append("Number of failures for DcmQuery: ").append(failures.size()).ToString());
            for (int i = 0; i < failures.size(); i++) {
                lornevia.data.dicom.DcmAsyncResult failure = (lornevia.data.dicom.DcmAsyncResult)failures.get(i);
                logger.error(new java.lang.StringBuffer().append("Dcm Query failure code: ").append(failure.getStatusCode()).ToString());
            }
        }
        else {
            logger.debug("Failed to detect connection failure.");
        }
        return succeeded;
    }
    
    /// <summary>
    /// Maps waitOperation's message to a flag: null gives true, and any message is logged as an
    /// error and gives false.
    /// </summary>
    [com.ms.vjsharp.cor.JavaFlags(4)] public virtual bool waitAndValidate(lornevia.util.AsyncResult res, int timeoutMillis) {
        string error = waitOperation(res, timeoutMillis);
        if (error != null) {
            logger.error(error);
            return false;
        }
        return true;
    }
    
    /// <summary>
    /// Waits through the Postmaster and throws IllegalStateException if the result is still
    /// incomplete. A failure is either the failed result of a DcmOperationResult or a
    /// DcmAsyncResult that did not succeed, and any other AsyncResult type is never treated as
    /// failed. A failure whose state is an exception gives a message with that exception's message.
    /// Otherwise the error comment is logged and returned, and a DataSet state also has its
    /// navigator logged.
    /// </summary>
    [com.ms.vjsharp.cor.JavaFlags(4)] public virtual string waitOperation(lornevia.util.AsyncResult res, int timeoutMillis) {
        lornevia.util.Postable postmaster = (lornevia.util.Postable)lornevia.core.ContextBroker.bindToObject("#Postmaster");
        postmaster.wait(res, timeoutMillis, false);
        if (!res.isCompleted()) {
            throw new java.lang.IllegalStateException("The operation has timed out");
        }
        lornevia.data.dicom.DcmAsyncResult failed = null;
        if (res is lornevia.data.dicom.DcmOperationResult) {
            failed = ((lornevia.data.dicom.DcmOperationResult) res).getFailedResult();
        }
        else if (res is lornevia.data.dicom.DcmAsyncResult && !((lornevia.data.dicom.DcmAsyncResult) res).succeded()) {
            failed = (lornevia.data.dicom.DcmAsyncResult) res;
        }
        if (failed == null) {
            return null;
        }
        object state = failed.state();
        if (state is java.lang.Exception) {
            java.lang.Exception ex = (java.lang.Exception)failed.state();
            return new java.lang.StringBuffer().append("The operation failed with exception, ").append(failed).append(", ").append(ex.getMessage()).ToString();
        }
        logger.error(new java.lang.StringBuffer().append("Operation Failed, ").append(failed).append(" - ").append(failed.getErrorComment()).ToString());
        if (state is lornevia.data.model.DataSet) {
            logger.error(((lornevia.data.model.DataSet)state).navigator());
        }
        return new java.lang.StringBuffer().append("Operation Failed, ").append(failed).append(" - ").append(failed.getErrorComment()).ToString();
    }
    
    /// <summary>
    /// Resets the network counters, then sums the instance counts of all navigators into
    /// totalNetItems before any move starts, so percentages are measured against the whole batch.
    /// Example: series of 10 and 5 instances give a total of 15. Series are then moved one at a
    /// time until the list ends or cancelled is set. A failed move throws, so no later series are
    /// attempted.
    /// </summary>
    [com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/Exception;")] public virtual void transfer(lornevia.data.model.DataNavigator[] navArray, string sourceAE) {
        reset();
        cancelled = false;
        for (int i = 0; i < navArray.Length && !cancelled; i++) {
            int instanceCount = ((lornevia.data.model.DataSet) (object) navArray[i].dataEntity()).getIntAt(lornevia.data.dicom.Dicom.numberOfSeriesRelatedInstances, 0, -1);
            totalNetItems += instanceCount;
        }
        for (int i = 0; i < navArray.Length && !cancelled; i++) {
            transfer(navArray[i], sourceAE);
        }
    }
    
    /// <summary>
    /// Moves one navigator's data from sourceAE to the local AE title. The audit info is gathered
    /// before the move, and the audit record is written only after the move is confirmed.
    /// </summary>
    [com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/Exception;")] private void transfer(lornevia.data.model.DataNavigator nav, string sourceAE) {
        lornevia.data.dicom.DcmQueryRetrieveSCU scu = new lornevia.data.dicom.DcmQueryRetrieveSCU(dicomContext);
            scu.setRemoteAE(sourceAE);
        lornevia.data.dicom.DcmSchema schema = lornevia.data.dicom.DicomContext.getDicomSchema();
        lornevia.data.model.DataNode node = (lornevia.data.model.DataNode) (object) nav.dataEntity();
        DicomImportControlsCore.ImportHipaaInfo hipaaInfo = retrieveHIPAAInfo(nav, sourceAE);
        bool keyFound = false;
        // Walks from the navigator's node up through its parents and sets each non-empty schema
        // primary key on the SCU. An empty key throws only while no lower-level key has been
        // found; above a found key, empty keys are skipped. Example: series and study keys set and
        // patient key empty gives the series and study keys on the SCU, with no error.
        for (; (object) node != null; node = node.getParent()) {
            int keyTag = schema.getPrimaryKey(node.definition());
            if (keyTag != -1 && node.contains(keyTag)) {
                lornevia.data.model.DataAttribute keyValue = node.get(keyTag);
                if (keyValue.isDBNull() || keyValue.size() < 1) {
                    if (!keyFound) {
                        throw new java.lang.IllegalStateException(new java.lang.StringBuffer().append("Primary key (0x").append(java.lang.Integer.toHexString(keyTag)).append(") is missing from source").ToString());
                    }
                }
                else {
                    keyFound = true;
                    scu.setKey(keyTag, keyValue);
                }
            }
        }
        // With no key found at any level, a wildcard "*" under tag 1048608 becomes the only key.
        if (!keyFound) {
            scu.setKey(1048608, "*");
        }
        try {
            logger.debug("Sending Move request");
            // The useStudyRoot preference, true by default, chooses the move model. ProgressLogger
            // receives the per-step callbacks for this navigator.
            bool useStudyRoot = lornevia.util.Preference.getBoolean(java.lang.Class.FromType(typeof(DicomImportControlsCore)), "useStudyRoot", true);
            lornevia.data.dicom.DcmOperationResult moveResult = scu.move(getLocalAETitle(), useStudyRoot, new DicomImportControlsCore.ProgressLogger(this, nav));
            // waitResult publishes moveResult as currentOperation during the wait, so
            // cancelOperation and abort can reach it from another thread.
            waitResult(moveResult);
                scu.release();
            // A failed move sets cancelled so the outer loop stops. It then throws with the text
            // validateOperation has just stored in errorString.
            if (validateOperation(moveResult)) {
                logger.debug("Move confirmed");
                hipaaLogTransfer(hipaaInfo);
            }
            else {
                cancelled = true;
                logger.debug("Move failed");
                throw new java.lang.Exception(getTransferError());
            }
        }
        finally {
                // Runs on every exit, including after the release above and when the failure
                // exception propagates.
                scu.abort();
        }
    }
    
    /// <summary>
    /// Sets cancelled so the transfer loop stops before its next series. A running move is
    /// cancelled at once, and DelayedAbort is posted with a delay of 1000 to abort it if it is
    /// still current by then. The network counters are zeroed whether or not a move was running.
    /// </summary>
    public virtual void cancelOperation(lornevia.data.model.DataNavigator navigator) {
        cancelled = true;
        if (currentOperation is lornevia.data.dicom.DcmOperationResult) {
            ((lornevia.data.dicom.DcmOperationResult) currentOperation).cancel();
            lornevia.util.Postable postmaster = (lornevia.toolkit.Postmaster)lornevia.core.ContextBroker.bindToObject("#Postmaster");
            postmaster.post(new DicomImportControlsCore.DelayedAbort(this), 1000);
        }
        totalNetItems = 0;
        currentNetItems = 0;
    }
    
    public virtual bool isCancelled() {
        return cancelled;
    }
    
    /// <summary>
    /// Clears the cancel flag and the network counters but leaves the P10 and query counters alone.
    /// </summary>
    public virtual void reset() {
        cancelled = false;
        totalNetItems = 0;
        currentNetItems = 0;
    }
    
    /// <summary>
    /// currentOperation is non-null only for the duration of the wait. Completion is not checked
    /// here; validateOperation does that afterwards.
    /// </summary>
    private void waitResult(lornevia.util.AsyncResult res) {
        currentOperation = res;
        lornevia.util.Postable postmaster = (lornevia.util.Postable)lornevia.core.ContextBroker.bindToObject("#Postmaster");
        postmaster.wait(res, -1, false);
        currentOperation = null;
    }
    
    public virtual string getTransferError() {
        return errorString;
    }
    
    /// <summary>
    /// Writes errorString on every path: the timed-out resource text, the exception message, the
    /// DICOM error comment, or the localized "TransferSuccessful" text. After a success,
    /// getTransferError therefore returns the success text rather than null.
    /// </summary>
    private bool validateOperation(lornevia.util.AsyncResult op) {
        errorString = null;
        if (!op.isCompleted()) {
            errorString = getStringResource("OperationTimedOut");
            logger.error("Operation has timed out");
            return false;
        }
        lornevia.data.dicom.DcmAsyncResult failed = null;
        if (op is lornevia.data.dicom.DcmOperationResult) {
            failed = ((lornevia.data.dicom.DcmOperationResult) op).getFailedResult();
        }
        else if (op is lornevia.data.dicom.DcmAsyncResult && !((lornevia.data.dicom.DcmAsyncResult) op).succeded()) {
            failed = (lornevia.data.dicom.DcmAsyncResult) op;
        }
        if (failed != null) {
            if (failed.state() is java.lang.Exception) {
                java.lang.Exception ex = (java.lang.Exception)failed.state();
                logger.error(new java.lang.StringBuffer().append("Exception in ").append(failed).append(" - ").append(ex.getMessage()).ToString());
                errorString = ex.getMessage();
            }
            else {
                logger.error(new java.lang.StringBuffer().append("").append(failed).append(" - ").append(failed.getErrorComment()).ToString());
                errorString = failed.getErrorComment();
            }
            return false;
        }
        errorString = getStringResource("TransferSuccessful");
        return true;
    }
    
    /// <summary>
    /// Uses the wire of the first pin on the model port, and returns null when nothing is
    /// connected.
    /// </summary>
    public virtual lornevia.data.model.DataSet getModel() {
        lornevia.core.Port modelPort = port("#ModelPort");
        return modelPort.count() <= 0 ? null : (lornevia.data.model.DataSet)modelPort.pin(0).wire();
    }
    
    /// <summary>
    /// Does nothing when the same model is already wired. Otherwise the old one is disconnected
    /// before the new one is connected, which drives ModelPortListener's disconnected and then
    /// connected callbacks.
    /// </summary>
    public virtual void setModel(lornevia.data.model.DataSet model) {
        lornevia.data.model.DataSet current = getModel();
        if ((object) current == (object) model) return;
        if ((object) current != null) {
            port("#ModelPort").disconnect(current);
        }
        if ((object) model != null) {
            port("#ModelPort").connect(model);
        }
    }
    
    /// <summary>
    /// Applies the maxFilesPerImportTransact preference, default 10, to the new importer. The
    /// importer assigned in the constructor does not pass through here, so only importers given to
    /// this method receive the preference.
    /// </summary>
    public virtual void setImporter(DicomImportControlsCore.P10Importer importer) {
        p10Importer = importer;
        int maxFiles = lornevia.util.Preference.getInt(java.lang.Class.FromType(typeof(DicomImportControlsCore)), "maxFilesPerImportTransact", 10);
        p10Importer.setMaxFilesPerTransaction(maxFiles);
    }
    
    /// <summary>
    /// Collects the paths that FileFindListener accepts while DcmFileInfo searches path, with deep
    /// passed straight through.
    /// </summary>
    public static java.util.List deepFindFiles(string path, bool deep) {
        DicomImportControlsCore.FileFindListener listener = new DicomImportControlsCore.FileFindListener();
        lornevia.data.dicom.DcmFileInfo.findDicomFiles(path, deep, listener);
        return listener.results;
    }
    
    /// <summary>
    /// Adds the file count to totalP10Items, so totals from several calls accumulate until progress
    /// reaches 100 or abort runs. The audit records, sourced from the localized "LocalDisk" text,
    /// are written when the files are queued, not when the import finishes.
    /// </summary>
    public virtual void asyncImportFiles(java.util.Collection fileList, string studyUID, java.util.Collection naviList) {
        totalP10Items += fileList.size();
        p10Importer.resetCounts();
        p10Importer.asyncImportFiles(fileList, studyUID);
        java.util.Iterator navigators = naviList.iterator();
        while (navigators.hasNext()) {
            lornevia.data.model.DataNavigator nav = (lornevia.data.model.DataNavigator)navigators.next();
            DicomImportControlsCore.ImportHipaaInfo info = retrieveHIPAAInfo(nav, getStringResource("LocalDisk"));
            hipaaLogTransfer(info);
        }
    }
    
    /// <summary>
    /// Stops the importer, clears the P10 total and aborts any move currently being waited on. The
    /// network counters are not reset here.
    /// </summary>
    public virtual void abort() {
        p10Importer.abort();
        totalP10Items = 0;
        if (currentOperation is lornevia.data.dicom.DcmOperationResult) {
            ((lornevia.data.dicom.DcmOperationResult) currentOperation).abort();
        }
    }
    
    [com.ms.vjsharp.cor.JavaFlags(17)] public int countFilesInQueue(java.util.Collection fileList) {
        return p10Importer.countFilesInQueue(fileList);
    }
    
    [com.ms.vjsharp.cor.JavaFlags(17)] public int countFilesInQueue(string studyUid) {
        return p10Importer.countFilesInQueue(studyUid);
    }
    
    [com.ms.vjsharp.cor.JavaFlags(17)] public int getImportErrorCount() {
        return p10Importer.getErrorCount();
    }
    
    /// <summary>
    /// Reports one activity at a time, in priority order: the P10 queue, then the network move,
    /// then the query. The first nonzero total wins. Reaching completion clears that total, so the
    /// next call falls through to the next activity, and with nothing active the result is 100.
    /// Examples: 8 files with 2 still queued give 75; 3 of 15 instances give 20. A P10 queue larger
    /// than the total is also reported as 100.
    /// </summary>
    [com.ms.vjsharp.cor.JavaFlags(0)] public virtual int get_progressPercent() {
        int percent;
        if (totalP10Items != 0) {
            int remaining = p10Importer.getNumQueueItems();
            if (remaining == 0 || remaining > totalP10Items) {
                totalP10Items = 0;
                percent = 100;
            }
            else {
                percent = (totalP10Items - remaining) * 100 / totalP10Items;
            }
        }
        else if (totalNetItems != 0) {
            int current = currentNetItems;
            if (current >= totalNetItems) {
                totalNetItems = 0;
                percent = 100;
            }
            else {
                percent = current * 100 / totalNetItems;
            }
        }
        else if (totalQueryItems != 0) {
            int current = currentQueryItems;
            if (current >= totalQueryItems) {
                totalQueryItems = 0;
                percent = 100;
            }
            else {
                percent = current * 100 / totalQueryItems;
            }
        }
        else {
            percent = 100;
        }
        return percent;
    }
    
    public virtual int getNumQueueItems() {
        return p10Importer.getNumQueueItems();
    }
    
    /// <summary>
    /// Called by the port and model listeners and by ResultsRefresher, and it always delegates to
    /// the UI.
    /// </summary>
    private void reconfigure() {
        logger.debug("Reconfiguring...");
        this.ui.reconfigure();
        logger.debug("Reconfigure complete.");
    }
    
    /// <summary>
    /// Selects the navigator and all descendants that carry a sopInstanceUid. A node with
    /// referencedFileId joins basePath and each component with File.separator. Example: base
    /// "media" with components "DICOM" and "IMG1" gives media/DICOM/IMG1 where the separator is
    /// "/". Without that attribute, the string at tag 1695096834 is used whole as the path, and
    /// nodes with neither attribute are skipped.
    /// </summary>
    public static java.util.ArrayList getFileList(lornevia.data.model.DataNavigator nav, string basePath) {
        java.util.ArrayList files = new java.util.ArrayList();
        try {
            java.util.List instances = nav.select("descendant-or-self::*[dicom:sopInstanceUid]");
            java.util.Iterator iterator = instances.iterator();
            while (iterator.hasNext()) {
                lornevia.data.model.DataNavigator instanceNav = (lornevia.data.model.DataNavigator)iterator.next();
                lornevia.data.model.DataNode node = (lornevia.data.model.DataNode) (object) instanceNav.dataEntity();
                if (node.contains(lornevia.data.dicom.Dicom.referencedFileId)) {
                    lornevia.data.model.DataAttribute fileId = node.get(lornevia.data.dicom.Dicom.referencedFileId);
                    string path = basePath;
                    for (int i = 0; i < fileId.size(); i++) {
                        path = new java.lang.StringBuffer().append(path).append(java.io.File.separator).append(fileId.getAt(i)).ToString();
                    }
                    files.add(path);
                }
                else if (node.contains(1695096834)) {
                    files.add(node.getStringAt(1695096834, 0));
                }
            }
            return files;
        }
        catch (lornevia.xml.xpath.XPathException ex) {
            // An XPath failure becomes an IllegalStateException carrying the same message, so
            // callers don't need to handle the XPath exception type.
            throw new java.lang.IllegalStateException(ex.getMessage());
        }
    }
    
    [com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")] [com.ms.vjsharp.cor.JavaFlags(4227077)] public override object MemberwiseClone() {
        com.ms.vjsharp.lang.ObjectImpl.clone(this);
        return base.MemberwiseClone();
    }
    
    /// <summary>
    /// One instance per navigator move, receiving the move's result callbacks. It adds completed
    /// counts to the owner's network progress and stores results for the UI.
    /// </summary>
    [com.ms.vjsharp.cor.JavaFlags(42)][com.ms.vjsharp.cor.JavaInterfaces("1;lornevia/util/AsyncResult+Listener;")] private class ProgressLogger : lornevia.util.AsyncResult.Listener {
        private lornevia.data.model.DataNavigator nav;
        private DicomImportControlsCore core;
        private lornevia.data.model.DataSet resultDs;
        
        public ProgressLogger(DicomImportControlsCore core, lornevia.data.model.DataNavigator dcmNav) : base() {
            nav = null;
            this.core = null;
            resultDs = null;
            this.core = core;
            nav = dcmNav;
        }
        
        /// <summary>
        /// A success with warnings only logs, and its counts are not added. A plain success reads
        /// the completed count (tag 4129) when both 4129 and 4128 are present and adds it to
        /// currentNetItems. A positive count also stores the result for the navigator and posts a
        /// refresh. Example: callbacks with counts 4, 0 and 6 add 10 and post two refreshes. A
        /// failure zeroes both network counters, so progress falls through to the next activity.
        /// </summary>
        public virtual void completed(lornevia.util.AsyncResult result) {
            lornevia.data.dicom.DcmAsyncResult dcmResult = (lornevia.data.dicom.DcmAsyncResult) result;
            if (dcmResult.succeded()) {
                if (dcmResult.isWarning()) {
                    DicomImportControlsCore.logger.debug(new java.lang.StringBuffer().append("Completed ").append(dcmResult).append(" - with warnings ").ToString());
                    object state = dcmResult.state();
                    if (state is lornevia.data.model.DataSet) {
                        DicomImportControlsCore.logger.debug(((lornevia.data.model.DataSet)state).navigator());
                    }
                }
                else {
                    resultDs = (lornevia.data.model.DataSet) (object) ((lornevia.data.model.DataSet)dcmResult.state()).copy();
                    if ((object) resultDs != null && resultDs.contains(4129) && resultDs.contains(4128)) {
                        int completedCount = resultDs.getIntAt(4129, 0, 0);
                        this.core.currentNetItems = this.core.currentNetItems + completedCount;
                        if (completedCount > 0) {
                            this.core.updateResultsMap(nav, resultDs);
                            lornevia.util.Postable postmaster = (lornevia.toolkit.Postmaster)lornevia.core.ContextBroker.bindToObject("#Postmaster");
                            // Posted rather than run inline, so reconfigure runs through the
                            // Postmaster instead of inside the result callback.
                            postmaster.post(new DicomImportControlsCore.ProgressLogger.ResultsRefresher(this));
                        }
                    }
                    DicomImportControlsCore.logger.debug(new java.lang.StringBuffer().append("Completed ").append(dcmResult).append(" - success ").ToString());
                }
            }
            else {
                DicomImportControlsCore.logger.debug(new java.lang.StringBuffer().append("Completed ").append(dcmResult).append(" - ").append(dcmResult.getErrorComment()).ToString());
                this.core.currentNetItems = 0;
                this.core.totalNetItems = 0;
            }
        }
        
        [com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")] [com.ms.vjsharp.cor.JavaFlags(4227077)] public virtual object MemberwiseClone() {
            com.ms.vjsharp.lang.ObjectImpl.clone(this);
            return base.MemberwiseClone();
        }
        
        [com.ms.vjsharp.cor.JavaFlags(4227073)] public override string ToString() {
            return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
        }
        
        /// <summary>
        /// Brackets reconfigure with updateResults(true) and updateResults(false), so
        /// updatingResults reads true for exactly the duration of that refresh.
        /// </summary>
        [com.ms.vjsharp.cor.InnerAttribute][com.ms.vjsharp.cor.JavaFlags(32)][com.ms.vjsharp.cor.JavaInterfaces("1;java/lang/Runnable;")] public class ResultsRefresher : java.lang.Runnable {
            [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)][com.ms.vjsharp.cor.JavaFlags(32770)] private DicomImportControlsCore.ProgressLogger progressLogger;
            public virtual void run() {
                progressLogger.core.updateResults(true);
                progressLogger.core.reconfigure();
                progressLogger.core.updateResults(false);
            }
            public ResultsRefresher(DicomImportControlsCore.ProgressLogger progressLogger) : base() {
                this.progressLogger = progressLogger;
                if (progressLogger == null) {
                    com.ms.vjsharp.lang.ObjectImpl.getClass(progressLogger);
                }
            }
            
            [com.ms.vjsharp.cor.JavaFlags(4227077)][com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")] public virtual object MemberwiseClone() {
                com.ms.vjsharp.lang.ObjectImpl.clone(this);
                return base.MemberwiseClone();
            }
            
            [com.ms.vjsharp.cor.JavaFlags(4227073)] public override string ToString() {
                return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
            }
        }
    }
    
    [com.ms.vjsharp.cor.JavaFlags(42)][com.ms.vjsharp.cor.JavaInterfaces("1;lornevia/data/dicom/DcmFileInfo+DicomFindFileListener;")] private class FileFindListener : lornevia.data.dicom.DcmFileInfo.DicomFindFileListener {
        private bool acceptDatasetOnlyFiles;
        public java.util.ArrayList results;
        
        /// <summary>
        /// Returns true in every case. DICOMDIR entries are never collected, dataset-only files are
        /// collected only when the acceptDatasetFiles preference is true, and every other file name
        /// is added.
        /// </summary>
        public virtual bool found(string fileName, lornevia.data.dicom.DcmFileInfo fileInfo) {
            if (fileInfo.isDICOMDIR()) {
                return true;
            }
            if (!acceptDatasetOnlyFiles && fileInfo.isDataSet()) {
                return true;
            }
            results.add(fileName);
            return true;
        }
        
        /// <summary>
        /// The preference is read once per listener, so each deepFindFiles call sees its current
        /// value.
        /// </summary>
        [com.ms.vjsharp.cor.JavaFlags(2)] public FileFindListener() : base() {
            acceptDatasetOnlyFiles = lornevia.util.Preference.getBoolean(java.lang.Class.FromType(typeof(DicomImportControlsCore)), "acceptDatasetFiles", false);
            results = new java.util.ArrayList();
        }
        
        [com.ms.vjsharp.cor.JavaFlags(4227077)][com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")] public virtual object MemberwiseClone() {
            com.ms.vjsharp.lang.ObjectImpl.clone(this);
            return base.MemberwiseClone();
        }
        
        [com.ms.vjsharp.cor.JavaFlags(4227073)] public override string ToString() {
            return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
        }
    }
    
    /// <summary>
    /// Holds the patient, study, source and series list for hipaaLogTransfer. The constructor sets
    /// the fields, which are readonly, and each series entry is written through its ToString.
    /// </summary>
    [com.ms.vjsharp.cor.InnerAttribute][com.ms.vjsharp.cor.JavaFlags(34)] private class ImportHipaaInfo {
        public readonly string patientName;
        public readonly string studyUID;
        public readonly string source;
        public readonly java.util.List seriesList;
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)][com.ms.vjsharp.cor.JavaFlags(32770)] private DicomImportControlsCore outer;
        public ImportHipaaInfo(DicomImportControlsCore outer, string patientName, string studyUID, string source, java.util.List seriesList) : base() {
            this.outer = outer;
            if (outer == null) {
                com.ms.vjsharp.lang.ObjectImpl.getClass(outer);
            }
            this.patientName = patientName;
            this.studyUID = studyUID;
            this.source = source;
            this.seriesList = seriesList;
        }
        
        [com.ms.vjsharp.cor.JavaFlags(4227077)][com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")] public virtual object MemberwiseClone() {
            com.ms.vjsharp.lang.ObjectImpl.clone(this);
            return base.MemberwiseClone();
        }
        
        [com.ms.vjsharp.cor.JavaFlags(4227073)] public override string ToString() {
            return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
        }
    }
    
    /// <summary>
    /// A null or empty field means dcmQueryRequest adds no filter for it.
    /// </summary>
    [com.ms.vjsharp.cor.InnerAttribute][com.ms.vjsharp.cor.JavaFlags(33)] public class QueryCriteria {
        public string patientName;
        public string patId;
        public string studyId;
        public string modality;
        public string accNo;
        public string studyDate;
        [com.ms.vjsharp.cor.JavaFlags(32770)][System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)] private DicomImportControlsCore outer;
        public QueryCriteria(DicomImportControlsCore outer, string patientName, string patId, string studyId, string modality, string accNo, string studyDate) : base() {
            this.outer = outer;
            if (outer == null) {
                com.ms.vjsharp.lang.ObjectImpl.getClass(outer);
            }
            this.patientName = patientName;
            this.patId = patId;
            this.studyId = studyId;
            this.modality = modality;
            this.accNo = accNo;
            this.studyDate = studyDate;
        }
        
        [com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")] [com.ms.vjsharp.cor.JavaFlags(4227077)] public virtual object MemberwiseClone() {
            com.ms.vjsharp.lang.ObjectImpl.clone(this);
            return base.MemberwiseClone();
        }
        
        [com.ms.vjsharp.cor.JavaFlags(4227073)] public override string ToString() {
            return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
        }
    }
    
    /// <summary>
    /// A DataCluster that tells the UI about every node passed to add, after the base add has run
    /// and whatever it returns.
    /// </summary>
    [com.ms.vjsharp.cor.InnerAttribute][com.ms.vjsharp.cor.JavaFlags(33)] public class DataClusterExt : lornevia.data.DataCluster {
        private DicomControlsUI ui;
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)][com.ms.vjsharp.cor.JavaFlags(32770)] private DicomImportControlsCore outer;
        public DataClusterExt(DicomImportControlsCore outer, DicomControlsUI ui) : base() {
            this.outer = outer;
            if (outer == null) {
                com.ms.vjsharp.lang.ObjectImpl.getClass(outer);
            }
            this.ui = ui;
        }
        
        public override bool add(lornevia.data.model.DataNode newNode, lornevia.data.model.DataNode parentNode) {
            bool added = base.add(newNode, parentNode);
            this.ui.nodeAdded(newNode);
            return added;
        }
        
        [com.ms.vjsharp.cor.JavaFlags(4227077)][com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")] public new virtual object MemberwiseClone() {
            com.ms.vjsharp.lang.ObjectImpl.clone(this);
            return base.MemberwiseClone();
        }
    }
    
    /// <summary>
    /// connected ignores a null wire. Otherwise the DataSet is completed against the model template
    /// before it is given to the sentry, and reconfigure runs after. disconnected clears the sentry
    /// and reconfigures.
    /// </summary>
    [com.ms.vjsharp.cor.InnerAttribute][com.ms.vjsharp.cor.JavaFlags(32)][com.ms.vjsharp.cor.JavaInterfaces("1;lornevia/core/Portal+Listener;")] public class ModelPortListener : lornevia.core.Portal.Listener {
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)][com.ms.vjsharp.cor.JavaFlags(32770)] private DicomImportControlsCore owner;
        public virtual void connected(lornevia.core.Pin pin) {
            DicomImportControlsCore.logger.info("Model set.");
            lornevia.data.model.DataSet dataSet = (lornevia.data.model.DataSet) pin.wire();
            if ((object) dataSet == null) {
                return;
            }
            dataSet.complete(DicomControls.Model.template());
            owner.model.setDataSet(dataSet);
            owner.reconfigure();
        }
        
        public virtual void disconnected(lornevia.core.Pin pin) {
            DicomImportControlsCore.logger.info("Model unset.");
            owner.model.setDataSet(null);
            owner.reconfigure();
        }
        
        public ModelPortListener(DicomImportControlsCore owner) : base() {
            this.owner = owner;
            if (owner == null) {
                com.ms.vjsharp.lang.ObjectImpl.getClass(owner);
            }
        }
        
        [com.ms.vjsharp.cor.JavaFlags(4227077)][com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")] public virtual object MemberwiseClone() {
            com.ms.vjsharp.lang.ObjectImpl.clone(this);
            return base.MemberwiseClone();
        }
        
        [com.ms.vjsharp.cor.JavaFlags(4227073)] public override string ToString() {
            return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
        }
    }
    
    /// <summary>
    /// belongs returns true for every candidate and parent, so the sentry filters nothing out.
    /// </summary>
    [com.ms.vjsharp.cor.InnerAttribute][com.ms.vjsharp.cor.JavaFlags(32)][com.ms.vjsharp.cor.JavaInterfaces("1;lornevia/data/model/DataDomainSentry+Qualifier;")] public class AcceptAllQualifier : lornevia.data.model.DataDomainSentry.Qualifier {
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)][com.ms.vjsharp.cor.JavaFlags(32770)] private DicomImportControlsCore owner;
        public virtual bool belongs(lornevia.data.model.DataSet candidate, lornevia.data.model.DataSet parent) {
            return true;
        }
        
        public AcceptAllQualifier(DicomImportControlsCore owner) : base() {
            this.owner = owner;
            if (owner == null) {
                com.ms.vjsharp.lang.ObjectImpl.getClass(owner);
            }
        }
        
        [com.ms.vjsharp.cor.JavaFlags(4227077)][com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")] public virtual object MemberwiseClone() {
            com.ms.vjsharp.lang.ObjectImpl.clone(this);
            return base.MemberwiseClone();
        }
        
        [com.ms.vjsharp.cor.JavaFlags(4227073)] public override string ToString() {
            return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
        }
    }
    
    /// <summary>
    /// Calls reconfigure once for each attribute change to localAETitle in the event, so two such
    /// changes in one event reconfigure twice. getLocalAETitle's model update arrives here as well.
    /// </summary>
    [com.ms.vjsharp.cor.InnerAttribute][com.ms.vjsharp.cor.JavaFlags(32)][com.ms.vjsharp.cor.JavaInterfaces("1;lornevia/data/model/StateChangeListener;")] public class ModelStateListener : lornevia.data.model.StateChangeListener {
        [com.ms.vjsharp.cor.JavaFlags(32770)][System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)] private DicomImportControlsCore owner;
        public virtual void occurred(object source, lornevia.data.model.StateChangeEvent changeEvent) {
            for (int i = 0; i < changeEvent.size(); i++) {
                if (changeEvent.get(i) is lornevia.data.model.AttributeStateChange) {
                    lornevia.data.model.AttributeStateChange change = (lornevia.data.model.AttributeStateChange) changeEvent.get(i);
                    if (change.tag() == DicomControls.Model.localAETitle) {
                        owner.reconfigure();
                    }
                }
            }
        }
        
        public ModelStateListener(DicomImportControlsCore owner) : base() {
            this.owner = owner;
            if (owner == null) {
                com.ms.vjsharp.lang.ObjectImpl.getClass(owner);
            }
        }
        
        [com.ms.vjsharp.cor.JavaFlags(4227077)][com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")] public virtual object MemberwiseClone() {
            com.ms.vjsharp.lang.ObjectImpl.clone(this);
            return base.MemberwiseClone();
        }
        
        [com.ms.vjsharp.cor.JavaFlags(4227073)] public override string ToString() {
            return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
        }
    }
    
    /// <summary>
    /// The wired object becomes the owner's DicomContext, which is cleared to null on disconnect.
    /// Each change triggers reconfigure, so the UI follows the AEs available for getLocalAETitle
    /// and transfer.
    /// </summary>
    [com.ms.vjsharp.cor.InnerAttribute][com.ms.vjsharp.cor.JavaFlags(32)][com.ms.vjsharp.cor.JavaInterfaces("1;lornevia/core/Portal+Listener;")] public class DicomContextPortListener : lornevia.core.Portal.Listener {
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)][com.ms.vjsharp.cor.JavaFlags(32770)] private DicomImportControlsCore owner;
        public virtual void connected(lornevia.core.Pin pin) {
            DicomImportControlsCore.logger.info("DicomContext set.");
            owner.dicomContext = (lornevia.data.dicom.DicomContext) pin.wire();
            owner.reconfigure();
        }
        
        public virtual void disconnected(lornevia.core.Pin pin) {
            DicomImportControlsCore.logger.info("DicomContext unset.");
            owner.dicomContext = null;
            owner.reconfigure();
        }
        
        public DicomContextPortListener(DicomImportControlsCore owner) : base() {
            this.owner = owner;
            if (owner == null) {
                com.ms.vjsharp.lang.ObjectImpl.getClass(owner);
            }
        }
        
        [com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")] [com.ms.vjsharp.cor.JavaFlags(4227077)] public virtual object MemberwiseClone() {
            com.ms.vjsharp.lang.ObjectImpl.clone(this);
            return base.MemberwiseClone();
        }
        
        [com.ms.vjsharp.cor.JavaFlags(4227073)] public override string ToString() {
            return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
        }
    }
    
    /// <summary>
    /// Overwrites both query counters with the latest values instead of adding to them. The current
    /// result passed in is not used.
    /// </summary>
    [com.ms.vjsharp.cor.InnerAttribute][com.ms.vjsharp.cor.JavaFlags(32)][com.ms.vjsharp.cor.JavaInterfaces("1;lornevia/data/dicom/DcmQuery+QueryProgressListener;")] public class QueryProgressTracker : lornevia.data.dicom.DcmQuery.QueryProgressListener {
        [com.ms.vjsharp.cor.JavaFlags(32770)][System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)] private DicomImportControlsCore owner;
        public virtual void onQueryProgress(lornevia.data.dicom.DcmQuery source, lornevia.data.model.DataSet currentResult, int currentCount, int totalCount) {
            owner.currentQueryItems = currentCount;
            owner.totalQueryItems = totalCount;
        }
        
        public QueryProgressTracker(DicomImportControlsCore owner) : base() {
            this.owner = owner;
            if (owner == null) {
                com.ms.vjsharp.lang.ObjectImpl.getClass(owner);
            }
        }
        
        [com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")] [com.ms.vjsharp.cor.JavaFlags(4227077)] public virtual object MemberwiseClone() {
            com.ms.vjsharp.lang.ObjectImpl.clone(this);
            return base.MemberwiseClone();
        }
        
        [com.ms.vjsharp.cor.JavaFlags(4227073)] public override string ToString() {
            return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
        }
    }
    
    /// <summary>
    /// Posted by cancelOperation to run later. It aborts and zeroes the network counters only if a
    /// move is still being waited on at that point; once waitResult has cleared currentOperation it
    /// does nothing.
    /// </summary>
    [com.ms.vjsharp.cor.InnerAttribute][com.ms.vjsharp.cor.JavaFlags(32)][com.ms.vjsharp.cor.JavaInterfaces("1;java/lang/Runnable;")] public class DelayedAbort : java.lang.Runnable {
        [com.ms.vjsharp.cor.JavaFlags(32770)][System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)] private DicomImportControlsCore owner;
        public virtual void run() {
            if (owner.currentOperation != null && owner.currentOperation is lornevia.data.dicom.DcmOperationResult) {
                ((lornevia.data.dicom.DcmOperationResult) owner.currentOperation).abort();
                owner.totalNetItems = 0;
                owner.currentNetItems = 0;
            }
        }
        
        public DelayedAbort(DicomImportControlsCore owner) : base() {
            this.owner = owner;
            if (owner == null) {
                com.ms.vjsharp.lang.ObjectImpl.getClass(owner);
            }
        }
        
        [com.ms.vjsharp.cor.JavaFlags(4227077)][com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")] public virtual object MemberwiseClone() {
            com.ms.vjsharp.lang.ObjectImpl.clone(this);
            return base.MemberwiseClone();
        }
        
        [com.ms.vjsharp.cor.JavaFlags(4227073)] public override string ToString() {
            return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
        }
    }
    
    /// <summary>
    /// The contract the core uses for local file import. getNumQueueItems drives the P10 branch of
    /// get_progressPercent, and setImporter calls setMaxFilesPerTransaction.
    /// </summary>
    [com.ms.vjsharp.cor.JavaFlags(1545)][com.ms.vjsharp.cor.JavaInterface] public interface P10Importer {
        void setMaxFilesPerTransaction(int count);
        void resetCounts();
        void asyncImportFiles(java.util.Collection fileList, string studyUID);
        int countFilesInQueue(string studyUID);
        int countFilesInQueue(java.util.Collection fileList);
        void abort();
        int getNumQueueItems();
        int getErrorCount();
    }
}
}
