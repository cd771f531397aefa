/*
 * Drives a file browser whose state lives in a model data set attached through a port. The
 * constructor registers a model-port listener, which fills the connected data set from a template
 * and hands it to a sentry. It also registers a change listener on that sentry, which maps each
 * changed model attribute to one of the abstract update methods a subclass implements. Two cluster
 * validators check loaded nodes: one counts them in the model before delegating to the validator
 * it replaced, the other rejects nodes that lack identifying attributes. A load error handler logs
 * each error and answers from a preference read once at construction.
 */
namespace lornevia.application.ui.p10browser
{
    using com.ms.vjsharp.cor;
    using com.ms.vjsharp.lang;
    using java.lang;
    using lornevia.application.core.interfaces;
    using lornevia.application.core.utilities;
    using lornevia.core;
    using lornevia.data;
    using lornevia.data.dicom;
    using lornevia.data.model;
    using lornevia.toolkit;
    using lornevia.util;
    using System;
    using System.ComponentModel;
    using System.Threading;

    [JavaInterfaces("1;lornevia/core/Actor;")]
    public abstract partial class P10Browser : PortalImpl, Actor
    {
        /// <summary>
        /// Port names used as keys for base.port(...) and in DEFN, so each string must match its
        /// definition exactly.
        /// </summary>
        public const string MODEL = "#ModelPort";
        public const string CLUSTER = "#ClusterPort";
        public const string WORK_CLUSTER = "#WorkClusterPort";
        public const string OUTPUT = "#OutputPort";
        /// <summary>
        /// One-slot array that serves both as the lazily filled holder for the resource manager and
        /// as the lock guarding its first lookup.
        /// </summary>
        private static LocaleResourceManager[] lrm = new LocaleResourceManager[1];
        private static Class klass = Class.FromType(typeof(P10Browser));
        private static string fileBase = "lornevia.application.ui.p10browser.P10BrowserResource";
        private static readonly DataSourceNavigator[] EMPTY_DATASOURCENAVIGATOR_ARRAY = new DataSourceNavigator[0];
        private static readonly string[] EMPTY_STRING_ARRAY = new string[0];
        /// <summary>
        /// One model; the cluster the browsed files are read into and the one loaded data goes
        /// to; any number of outputs.
        /// </summary>
        private static readonly Port.Definition[] DEFN = new Port.Definition[] {
            new Port.Definition(MODEL, true, 1, new Class[] { Class.FromType(typeof(DataSet)) }),
            new Port.Definition(CLUSTER, true, 1, new Class[] { Class.FromType(typeof(DataCluster)) }),
            new Port.Definition(WORK_CLUSTER, true, 1, new Class[] { Class.FromType(typeof(DataCluster)) }),
            new Port.Definition(OUTPUT, false, int.MaxValue, new Class[] { Class.FromType(typeof(object)) }, true) };
        /// <summary>
        /// Registered on the model port in the constructor, so it must be assigned before that
        /// addListener call runs.
        /// </summary>
        private Portal.Listener modelPortSink;
        /// <summary>
        /// Sentry that receives the connected model data set; modelSink listens on it for attribute
        /// changes.
        /// </summary>
        private readonly DataSentry model;
        private readonly StateChangeListener modelSink;
        private readonly Postmaster postmaster;
        private DataCluster browserCluster;
        private DataSourceNavigator navigator;
        private DataSourceNavigator.ErrorHandler errorHandler;
        private int id;
        private Port.Key outputPortKey;
        /// <summary>
        /// Read once in the constructor; later preference changes do not reach LoadErrorHandler for
        /// this instance.
        /// </summary>
        private readonly bool stopLoadingOnDataError;
        /// <summary>
        /// Static cache shared by every BrowserValidator, filled on the first validate call from
        /// that node's infospace.
        /// </summary>
        private static DataSetDefinition frameDef;

        /// <summary>
        /// Abstract hooks a subclass implements to refresh its view; ModelPortListener calls
        /// updateAll on connect and disconnect, and ModelChangeListener calls the narrower ones per
        /// changed attribute.
        /// </summary>
        [JavaFlags(1028)]
	public abstract void updateAll();

        [JavaFlags(1028)]
	public abstract void updateButtons();

        [JavaFlags(1028)]
	public abstract void updateStatus();

        [JavaFlags(1028)]
	public abstract void updateProgress();

        [JavaFlags(1028)]
	public abstract void updateError();

        [JavaFlags(1028)]
	public abstract void setWait(bool wait);

        [JavaFlags(1028)]
	public abstract void setNavigator(DataSourceNavigator navigator);

        public P10Browser(Portal owner) : base(owner, DEFN)
        {
            this.modelPortSink = new ModelPortListener(this);
            this.model = new DataDomainSentry(new ModelQualifier(this));
            this.modelSink = new ModelChangeListener(this);
            // The postmaster is fetched from the imaging context once and kept;
            // ModelChangeListener calls its doEvents while progress counts change.
            this.postmaster = (Postmaster) ((ContextAspectFactory) ContextBroker.bindToObject("#ImagingContext")).get("#Postmaster");
            this.browserCluster = null;
            // Keyed on the runtime class, so a subclass reads its own StopLoadingOnDataError
            // preference; the value is false when it is unset.
            this.stopLoadingOnDataError = Preference.getBoolean(ObjectImpl.getClass(this), "StopLoadingOnDataError", false);
            this.errorHandler = new LoadErrorHandler(this);
            this.id = 0;
            // The key is kept so updateOutputMode can clear what was sent on the output port when
            // the output mode changes.
            this.outputPortKey = base.port("#OutputPort").acquireKey();
            // Attaching the listeners last means every field they touch is already set when the
            // first event arrives.
            this.port("#ModelPort").addListener(this.modelPortSink);
            this.model.addListener(this.modelSink);
        }

	private static string getStringResource(string key)
	{
            return getLrmInstance().getStringResource(klass, fileBase, key);
        }

        /// <summary>
        /// Double-checked lookup: the unlocked null test skips the lock once the slot is filled,
        /// and the second test under the lock stops two threads from both binding the manager.
        /// </summary>
        private static LocaleResourceManager getLrmInstance()
	{
            object locked;
            if (lrm[0] == null)
            {
                locked = lrm;
                Monitor.Enter(locked);
                try
                {
                    if (lrm[0] == null)
                    {
                        lrm[0] = (LocaleResourceManager) ContextBroker.bindToObject("#LocaleResourceManager");
                    }
                }
                finally
                {
                    Monitor.Exit(locked);
                }
            }
            return lrm[0];
        }

	/// <summary>
	/// Ready means a model is attached and either the output mode is not "none" or a data context
	/// exists; with no model the result is false whatever the mode.
	/// </summary>
	public virtual bool IsReady()
	{
            int num;
            if ((this.getModel() != null) && (!StringImpl.equals(this.getOutputMode(), "none") || (this.getDataContext() != null)))
            {
                num = 0;
            }
            else
            {
                num = 1;
            }
            // num is 0 exactly when the ready condition holds, so num ^ 1 gives 1 and the method
            // returns true; for example, a model with mode "files" gives num 0 and true, and no
            // model gives num 1 and false.
            return (num ^ 1) != 0;
        }

        private string getOutputMode()
	{
            // Falls back to "none" when no model is attached, and the same string is passed as the
            // default when the attribute is absent.
            string mode = "none";
            if (this.getModel() != null)
            {
                mode = this.getModel().getStringAt(Model.outputMode, 0, mode);
            }
            return mode;
        }

        /// <summary>
        /// Called when the model's outputMode changes: the data context's data is cleared first,
        /// then the output port key is cleared.
        /// </summary>
        private void updateOutputMode()
	{
            if (this.getDataContext() != null)
            {
                this.getDataContext().clearData();
            }
            this.outputPortKey.clear();
        }

        public override DataSet getModel()
	{
            Port modelPort = base.port("#ModelPort");
            // The model port allows at most one connection, so pin 0 is the only candidate; an
            // empty port yields null.
            return modelPort.count() == 0 ? null : (DataSet) modelPort.pin(0).wire();
        }

        /// <summary>
        /// Passing the model already attached does nothing; otherwise the old one is disconnected
        /// before the new one is connected, so the port never holds two; passing null only
        /// disconnects.
        /// </summary>
        public override void setModel(DataSet model)
	{
            DataSet current = this.getModel();
            if (current != model)
            {
                if (current != null)
                {
                    base.port("#ModelPort").disconnect(current);
                }
                if (model != null)
                {
                    base.port("#ModelPort").connect(model);
                }
            }
        }

        [JavaFlags(0x39)]
        public sealed class Model
	{
            /// <summary>
            /// Attribute tags are resolved through the p10browser infoset when the class is first
            /// used, and ModelChangeListener compares changed tags against them.
            /// </summary>
            public static readonly int outputMode = Infoset.tag("outputMode");
            public static readonly int sources = Infoset.tag("sources");
            public static readonly int selectedCount = Infoset.tag("selectedCount");
            public static readonly int loadedCount = Infoset.tag("loadedCount");
            public static readonly int status = Infoset.tag("status");
            public static readonly int error = Infoset.tag("error");
            public static readonly int loadComplete = Infoset.tag("loadComplete");
            public static readonly string STATUS_UNINITIALIZED = "Not initialized";
            public static readonly string STATUS_LOADING = "Loading...";
            public static readonly string STATUS_LOADED = "Loaded";
            public const string STATUS_READY = "";
            public static readonly string ERROR_SOURCES = "The selected files could not be read.";
            public static readonly string ERROR_NAVIGATION = "The selected files could not be browsed.";
            public static readonly string ERROR_LOADING = "The selected images could not be loaded.";
            public const string OUTPUT_NONE = "none";
            public const string OUTPUT_FILES = "files";
            public const string OUTPUT_CDM = "cdm";
            public const string OUTPUT_NAVIGATOR = "navigator";
            public const string OUTPUT_DATACLUSTER = "datacluster";
            private static DataSet md;

            /// <summary>
            /// Builds the shared template once, on first call, from the infospace's empty data set,
            /// and afterwards returns md.copy() rather than md itself.
            /// </summary>
            [JavaFlags(0x19)]
            public static DataSet template()
	    {
                // Its defaults are those of the infoset's empty data set.
                if (md == null)
                    md = new DataSet(ContextBroker.infospace().nullDataSet);
                return (DataSet) md.copy();
            }
        }

        [JavaFlags(0x39)]
        public sealed class Infoset
	{
            /// <summary>
            /// Looked up once by the prefix, and Model's tag fields depend on it being resolved.
            /// </summary>
            public static readonly global::lornevia.data.model.Infoset instance = ContextBroker.infospace().getInfosetByPrefix(prefix());

            public static string prefix()
	    {
                return "p10browser";
            }

            [JavaFlags(8)]
            public static Class klass()
	    {
                return Class.FromType(typeof(P10Browser.Infoset));
            }

            /// <summary>
            /// Maps an attribute name to its integer tag through this infoset's attribute
            /// definitions.
            /// </summary>
            public static int tag(string name)
	    {
                return instance.getAttributeDefinition(name).getTag();
            }
        }

        [InnerAttribute, JavaInterfaces("1;lornevia/data/DataCluster+Validator;"), JavaFlags(0x22)]
        private class P10BrowserValidator : DataCluster.Validator
        {
            [EditorBrowsable(EditorBrowsableState.Never), JavaFlags(0x8002)]
            private P10Browser browser;
            private DataCluster.Validator replaced;

            [JavaFlags(2)]
            public P10BrowserValidator(P10Browser browser, DataCluster.Validator replaced)
	    {
                this.browser = browser;
                if (browser == null)
                {
                    // Calling GetType on a null browser throws NullReferenceException, so a null
                    // owner fails at construction rather than later; the other inner classes
                    // repeat this check.
                    browser.GetType();
                }
                this.replaced = replaced;
            }

            [JavaFlags(2)]
            public virtual DataCluster.Validator getReplacedValidator()
	    {
                return this.replaced;
            }

            public virtual bool validate(DataNode node)
	    {
                bool valid = true;
                // A missing loadedCount reads as -1, so the first node stores 0 and later nodes
                // store 1, 2 and so on; the count rises even when the replaced validator then
                // rejects the node.
                this.browser.getModel().setAt(Model.loadedCount, 0, this.browser.getModel().getIntAt(Model.loadedCount, 0, -1) + 1);
                if (this.replaced != null)
                {
                    // With no replaced validator, every node is accepted.
                    valid = this.replaced.validate(node);
                }
                return valid;
            }
        }

        [InnerAttribute, JavaInterfaces("1;lornevia/data/DataCluster+Validator;"), JavaFlags(0x24)]
        public class BrowserValidator : DataCluster.Validator
        {
            [JavaFlags(0)]
            public bool skipEmptyPatient;
            [JavaFlags(0)]
            public lornevia.application.core.interfaces.Logger logger;
            [EditorBrowsable(EditorBrowsableState.Never), JavaFlags(0x8002)]
            private P10Browser browser;

            public BrowserValidator(P10Browser browser, bool skipEmptyPatient)
            {
                this.browser = browser;
                if (browser == null)
                {
                    browser.GetType();
                }
                this.logger = Log.getLogger(Class.FromType(typeof(P10Browser)).getName());
                this.skipEmptyPatient = skipEmptyPatient;
            }

            public virtual bool validate(DataNode node)
	    {
                if (P10Browser.frameDef == null)
                {
                    P10Browser.frameDef = node.infospace().getDataSetDefinition(Dicom.Frame);
                }
                // A frame node is replaced by its parent, so the checks below always start from
                // the instance level.
                if (node.definition().isDerivedFrom(P10Browser.frameDef))
                {
                    node = node.getParent();
                }
                // Each identifier is read with an empty default, so an absent attribute and an
                // empty one are both rejected.
                string sopInstanceUid = node.getStringAt(0x80018, 0, "");
                if (StringImpl.length(sopInstanceUid) == 0)
                {
                    this.logger.warning("P10Browser: sopInstanceUID is missing or empty. Ignoring data.");
                    return false;
                }
                // Walks up the tree: instance to series to study to patient, checking one
                // identifier at each level.
                DataNode series = node.getParent();
                string seriesInstanceUid = series.getStringAt(0x20000E, 0, "");
                if (StringImpl.length(seriesInstanceUid) == 0)
                {
                    this.logger.warning("P10Browser: seriesInstanceUID is missing or empty. Ignoring data.");
                    return false;
                }
                DataNode study = series.getParent();
                string studyInstanceUid = study.getStringAt(0x20000D, 0, "");
                if (StringImpl.length(studyInstanceUid) == 0)
                {
                    this.logger.warning("P10Browser: studyInstanceUID is missing or empty. Ignoring data.");
                    return false;
                }
                DataNode patient = study.getParent();
                // Name and ID are trimmed, so values made only of spaces count as empty.
                string patientName = StringImpl.trim(patient.getStringAt(0x100010, 0, ""));
                string patientId = StringImpl.trim(patient.getStringAt(0x100020, 0, ""));
                // Without skipEmptyPatient, one of the two is enough: a name of "  " with an ID of
                // "123" passes here.
                if ((StringImpl.length(patientName) == 0) && (StringImpl.length(patientId) == 0))
                {
                    this.logger.warning("P10Browser: patientName and patientId are missing or empty. Ignoring data.");
                    return false;
                }
                // With skipEmptyPatient set, both are required, so that same node is rejected.
                if (this.skipEmptyPatient && ((StringImpl.length(patientName) == 0) || (StringImpl.length(patientId) == 0)))
                {
                    this.logger.warning("P10Browser: patientName or patientId are missing or empty. Ignoring data.");
                    return false;
                }
                return true;
            }
        }

        [InnerAttribute, JavaInterfaces("1;lornevia/core/Portal+Listener;"), JavaFlags(0x20)]
        public class ModelPortListener : Portal.Listener
        {
            [EditorBrowsable(EditorBrowsableState.Never), JavaFlags(0x8002)]
            private P10Browser browser;

            public virtual void connected(Pin pin)
	    {
                // Only a non-null wire is adopted; its missing attributes are filled from
                // Model.template() before the sentry sees it, so reads such as getOutputMode find
                // the template defaults.
                DataSet dataSet = (DataSet) pin.wire();
                if (dataSet != null)
                {
                    dataSet.complete(P10Browser.Model.template());
                    this.browser.model.setDataSet(dataSet);
                    this.browser.updateAll();
                }
            }

            /// <summary>
            /// On disconnect the sentry is emptied and the view is refreshed, after which getModel
            /// returns null.
            /// </summary>
            public virtual void disconnected(Pin pin)
	    {
                this.browser.model.setDataSet(null);
                this.browser.updateAll();
            }

            public ModelPortListener(P10Browser browser)
            {
                this.browser = browser;
                if (browser == null)
                {
                    browser.GetType();
                }
            }
        }

        [InnerAttribute, JavaInterfaces("1;lornevia/data/model/DataDomainSentry+Qualifier;"), JavaFlags(0x20)]
        public class ModelQualifier : DataDomainSentry.Qualifier
        {
            [JavaFlags(0x8002), EditorBrowsable(EditorBrowsableState.Never)]
            private P10Browser browser;

            /// <summary>
            /// Every data set qualifies, so the sentry holds whatever the model port connects.
            /// </summary>
            public virtual bool belongs(DataSet item, DataSet set)
	    {
                return true;
            }

            public ModelQualifier(P10Browser browser)
            {
                this.browser = browser;
                if (browser == null)
                {
                    browser.GetType();
                }
            }
        }

        [InnerAttribute, JavaInterfaces("1;lornevia/data/model/StateChangeListener;"), JavaFlags(0x20)]
        public class ModelChangeListener : StateChangeListener
        {
            [JavaFlags(0x8002), EditorBrowsable(EditorBrowsableState.Never)]
            private P10Browser browser;

            /// <summary>
            /// A single event can carry several changes, and each attribute change is dispatched on
            /// its own; other change types are ignored.
            /// </summary>
            public virtual void occurred(object source, StateChangeEvent e)
	    {
                for (int i = 0; i < e.size(); i++)
                {
                    if (e.get(i) is AttributeStateChange)
                    {
                        AttributeStateChange change = (AttributeStateChange) e.get(i);
                        int index = change.tag();
                        if (index == P10Browser.Model.sources)
                        {
                            // UpdateSources is declared elsewhere in this partial class.
                            this.browser.UpdateSources();
                        }
                        else if (index == P10Browser.Model.outputMode)
                        {
                            this.browser.updateOutputMode();
                        }
                        else if (index == P10Browser.Model.loadedCount || index == P10Browser.Model.selectedCount)
                        {
                            // Both counts share one progress refresh; doEvents follows each
                            // refresh, so a run of count changes calls it once per change.
                            this.browser.updateProgress();
                            this.browser.postmaster.doEvents();
                        }
                        else if (index == P10Browser.Model.status)
                        {
                            this.browser.updateStatus();
                        }
                        else if (index == P10Browser.Model.error)
                        {
                            this.browser.updateError();
                        }
                    }
                }
            }

            public ModelChangeListener(P10Browser browser)
            {
                this.browser = browser;
                if (browser == null)
                {
                    browser.GetType();
                }
            }
        }

        [InnerAttribute, JavaInterfaces("1;lornevia/data/DataSourceNavigator+ErrorHandler;"), JavaFlags(0x20)]
        public class LoadErrorHandler : DataSourceNavigator.ErrorHandler
        {
            [JavaFlags(0x8002), EditorBrowsable(EditorBrowsableState.Never)]
            private P10Browser browser;

            /// <summary>
            /// Returns the negation of stopLoadingOnDataError: with the preference false (the
            /// default) the result is true, and with it true the result is false.
            /// </summary>
            public virtual bool handle(java.lang.Exception e)
	    {
                Log.getLogger(this).warning("Data loading error (" + e.ToString() + ").");
                bool keepGoing = true;
                return this.browser.stopLoadingOnDataError ^ keepGoing;
            }

            public LoadErrorHandler(P10Browser browser)
            {
                this.browser = browser;
                if (browser == null)
                {
                    browser.GetType();
                }
            }
        }
    }
}
