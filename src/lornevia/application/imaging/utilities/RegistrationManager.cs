/*
 * Manages point-guided and fully automatic 3D registration between a reference and a homologous
 * image series, each of which reaches it through its own viewer port and input port. Points are
 * kept in two sorted maps keyed by id, and each add or remove refreshes the pairing flags for that
 * id. startRegistration passes stack-space points and a schedule to the RegistrationEngine, then
 * lets two RegistrationSliceStack objects map their pixel memory. When both stacks report
 * creation, the engine runs, endRegistration releases the stacks and listeners are told. Settings
 * are copied from the connected model DataSet, and points can be loaded and saved through
 * persistence pins or through files named after the two series.
 */
namespace lornevia.application.imaging.utilities {
    using System;
    using java.io;
    using java.util;
    using lornevia.application.core.interfaces;
    using lornevia.application.core.utilities;
    using lornevia.application.data.comparators;
    using lornevia.application.data.utilities;
    using lornevia.core;
    using lornevia.data;
    using lornevia.data.model;
    using lornevia.imaging;
    using lornevia.imaging.viewer;
    using lornevia.toolkit;
    using lornevia.toolkit.imaging;
    using lornevia.toolkit.utility;
    using lornevia.util;
    using Lornevia_Registration;
    using Vector = lornevia.toolkit.utility.Vector;


    /// <summary> 
    /// <para>
    /// The <code>RegistrationManager</code> is an <code>Actor</code> that provides a means of
    /// managing the registration of two datasets containing 3D images.  It supports the
    /// selection of corresponding points in both their respective viewers.  When the
    /// registration is triggered the transform that brings the images into alignment is
    /// calculated.
    /// </para>
    /// </summary>
    ///
    public partial class RegistrationManager : Actor, Portal, lornevia.data.model.Context {

        /// <summary> 
        /// The reference points selected in the Reference viewer.
        /// </summary>
        ///
        private TreeMap referencePointList = new TreeMap();

        /// <summary> 
        /// The homologous points selected in the Homologous viewer.
        /// </summary>
        ///
        private TreeMap homologousPointList = new TreeMap();

        /// <summary> 
        /// The reference <code>Viewer</code>.
        /// </summary>
        /// 

        private lornevia.imaging.viewer.Viewer referenceViewer;

        /// <summary> 
        /// The homologous <code>Viewer</code>.
        /// </summary>
        /// 
        private lornevia.imaging.viewer.Viewer homologousViewer;

        /// <summary> 
        /// The reference input dataset's <code>DataView</code>.
        /// </summary>
        /// 
        private lornevia.data.DataView referenceInputDataView;

        /// <summary> 
        /// The homologous input dataset's <code>DataView</code>.
        /// </summary>
        /// 
        private lornevia.data.DataView homologousInputDataView;

        /// <summary> 
        /// Indicates whether or not the input data is registerable.
        /// </summary>
        /// 
        private bool isRegisterable = true;

        /// <summary>
        /// Obtained in the constructor from Log.getLogger. It reports which persistence pin points
        /// are loaded from or saved to, and when pins connect or disconnect.
        /// </summary>
        private lornevia.application.core.interfaces.Logger logger;

        /// <summary> 
        /// The core <code>ContextAspectFactory</code> for the "Imaging" context
        /// </summary>
        /// 
        private lornevia.core.ContextAspectFactory imagingContext;

        /// <summary>
        /// Leading segments of the identifier path handed to persistence pins. The constructor
        /// splits the "RegistrationPointsIdentifier" preference on "/", so
        /// "data/registration/points" becomes three entries, and loadPoints and savePoints append
        /// the two series UIDs after them.
        /// </summary>
        private string[] pointsIdentifier;

        /// <summary>
        /// Absolute registration folder, resolved from its preference and created by the
        /// constructor if it is missing.
        /// </summary>
        private string registrationDir;

        /// <summary>
        /// Absolute folder for point files. It is only resolved in the constructor; savePoints
        /// creates it on first use.
        /// </summary>
        private string registrationPointsDir;

        private string schedulesDir;

        /// <summary>
        /// Folder for fully automatic schedules: AUTOSCHEDULES_SUBDIR is appended to the schedules
        /// preference before the path is made absolute. Its AUTOCONFIGURATIONS_SUBDIR child holds
        /// the configuration files.
        /// </summary>
        private string schedulesFullyAutoDir;

        /// <summary>
        /// Names of the plain files found directly in schedulesDir when the constructor ran. It
        /// stays null when that folder does not exist and is not refreshed afterwards.
        /// </summary>
        private string[] schedules;

        /// <summary>
        /// Schedule given to the engine for point-guided runs, and the fallback schedule for fully
        /// automatic runs. startRegistration refuses a point-guided run while this is null.
        /// </summary>
        private string scheduleFileName;

        /// <summary>
        /// Chooses the transform direction read back by getTranslation and getRotation. It is set
        /// from the model's homologousToReference attribute, which defaults to true.
        /// </summary>
        private bool homologousToReference = true;

        /// <summary>
        /// True only after a run has finished successfully, until the next run or reset. While it
        /// is false, the transform getters return identity values and the timing getters return
        /// zero.
        /// </summary>
        private bool registrationAvailable = false;

        /// <summary>
        /// Selects the fully automatic path. startRegistration then skips the schedule and point
        /// checks and picks the schedule and configuration from the two modalities.
        /// </summary>
        private bool fullyAutomated = false;

        /// <summary>
        /// When true, savePoints also writes the point files even after a persistence pin has taken
        /// the save.
        /// </summary>
        private bool saveTestPointsData = false;

        /// <summary>
        /// Created once in the constructor with automatic smart input selection switched on, and
        /// reused for every run.
        /// </summary>
        private RegistrationEngine regEngine = null;

        private int pointStrategy = PointStrategy.extentsCentroid;

        /// <summary>
        /// Start of the asynchronous run in milliseconds. It is taken in startRegistration and
        /// compared in doRegistration to compute regTime.
        /// </summary>
        private long startTime;

        /// <summary>
        /// Duration of the last asynchronous run in seconds, rounded to two decimals.
        /// </summary>
        private double regTime = 0.0;

        private double createTime = 0.0;
        /// <summary>
        /// Cluster rooted in the infospace and registered with the data backbone under
        /// "RegistrationCluster". resetRegistration clears it.
        /// </summary>
        private DataCluster registrationDataCluster;

        /// <summary>
        /// Created lazily by the first added listener and dropped when the last one is removed, so
        /// raiseEvent does nothing while it is null.
        /// </summary>
        private EventMulticaster multicaster;

        /// <summary>
        /// Slice stacks of the current run. ssRef and ssHom are built in startRegistration, and
        /// each is released and nulled by endRegistration or resetRegistration.
        /// doRegistrationSynchronous also replaces ssHom.
        /// </summary>
        private RegistrationSliceStack ssRef;
        private RegistrationSliceStack ssHom;
        private RegistrationSliceStack ssReg;
        private RegistrationSliceStack ssOrig;
        /// <summary>
        /// Output rescale values. Only a slice stack built with calculateOutputRescaleParameters
        /// set overwrites them, taking the largest slope and the first intercept.
        /// </summary>
        private double outputRescaleSlope = 1.0;
        private double outputRescaleIntercept = 0.0;
        /// <summary>
        /// Progress counters. A run has three steps, one per created slice stack and one for the
        /// engine run, and updateProgress reports currentSteps out of totalSteps after each step.
        /// </summary>
        private int totalSteps;
        private int currentSteps;
        /// <summary>
        /// Upper limit on points per list for the public addPoint. It is also the minimum count per
        /// list that a point-guided startRegistration requires.
        /// </summary>
        private int numRegPoints = 0;
        /// <summary>
        /// Spacing between the images taken into the slice stack built by
        /// doRegistrationSynchronous. Values below 1 are treated as 1.
        /// </summary>
        private int thinOutZ = 1;
        private static readonly lornevia.imaging.volume.VolumeContext volumeContext;
        /// <summary>
        /// Shared comparator that orders the input images before an asynchronous slice stack is
        /// built.
        /// </summary>
        private static readonly java.util.Comparator comparator = new ComparatorDefault();

        /// <summary>
        /// Port names used with the PortalImpl created in the constructor. MODEL carries the
        /// settings DataSet.
        /// </summary>
        public const string MODEL = "#ModelPort";

        /// <summary> 
        /// The name of the first viewer <code>Port</code>, which provides a means of connecting
        /// the reference viewer to the registration manager.
        /// </summary>
        /// 
        public const string VIEWER1 = "#Viewer1Port";

        /// <summary> 
        /// The name of the second viewer <code>Port</code>, which provides a means of
        /// connecting the homologous viewer to the registration manager.
        /// </summary>
        /// 
        public const string VIEWER2 = "#Viewer2Port";

        /// <summary> 
        /// The name of the reference input <code>Port</code>, which provides a means of
        /// connecting the reference input image to the registration manager.
        /// </summary>
        /// 
        public const string INPUT1 = "#Input1Port";

        /// <summary> 
        /// The name of the homologous input <code>Port</code>, which provides a means of
        /// connecting the homologous input image to the registration manager.
        /// </summary>
        /// 
        public const string INPUT2 = "#Input2Port";

        /// <summary> 
        /// The name of the <code>Port</code> that connects the Registration Interactor to the
        /// registration engine.
        /// </summary>
        /// 
        public const string REGISTRATIONINTERACTOR = "#RegistrationInteractorPort";

        /// <summary> 
        /// The name of the <code>Port</code> that connects persistence bundle.
        /// </summary>
        /// 
        public const string PERSISTENCE = "#PersistencePort";

        /// <summary>
        /// SPACE is the separator splitLine searches for. The two suffixes end the point file names
        /// and mark each point's type in persisted data sets.
        /// </summary>
        private const string NEWLINE = "\r\n";
        private const string SPACE = " ";
        private const string SEMICOLON = ":";
        private const string REFERENCE_SUFFIX = "Reference";
        private const string HOMOLOGOUS_SUFFIX = "Homologous";

        /// <summary>
        /// Attribute tags passed to getAt, getIntAt, getDoubleAt and getStringAt on series and
        /// image nodes when slice stacks and point file names are built.
        /// </summary>
        private const int TAG_MODALITY = 524384;
        private const int TAG_SERIES_INSTANCE_UID = 2097166;
        private const int TAG_ROWS = 2621456;
        private const int TAG_COLUMNS = 2621457;
        private const int TAG_BITS_STORED = 2621697;
        private const int TAG_PIXEL_PADDING_VALUE = 2621728;
        private const int TAG_RESCALE_INTERCEPT = 2625618;
        private const int TAG_RESCALE_SLOPE = 2625619;

        /// <summary>
        /// Preference keys and defaults for the registration, schedules and points folders. The
        /// constructor resolves each one through Preference.getString and makes it absolute with
        /// Locator.getAbsolutePath.
        /// </summary>
        public const string PATH_PREFERENCE = "RegistrationDirectory";

        public const string PATH_DEFAULT = "data/registration";

        public const string SCHEDULES_PREFERENCE = "RegistrationSchedulesDir";

        public static readonly string SCHEDULES_DEFAULT = PATH_DEFAULT + "/schedules";

        public const string POINTS_PREFERENCE = "RegistrationPointsDir";

        public static readonly string POINTS_DEFAULT = lornevia.application.data.utilities.Janitor.REGISTRATION_POINTS_ID_DEFAULT;

        /// <summary>
        /// Subfolders appended to the schedules folder. Fully automatic schedules live in the
        /// first, and their configuration files live in the AutoConfigs folder beneath it.
        /// </summary>
        public const string AUTOSCHEDULES_SUBDIR = "/FullyAutomatic";

        public const string AUTOCONFIGURATIONS_SUBDIR = "/AutoConfigs";

        /// <summary>
        /// One-slot array holding the shared resource manager. The array itself is also the lock
        /// object in getLrmInstance.
        /// </summary>
        private static lornevia.util.LocaleResourceManager[] lrm = new lornevia.util.LocaleResourceManager[1];


        /// <summary>
        /// Class token and resource bundle base, passed with each key to the resource manager when
        /// error messages are looked up.
        /// </summary>
        private java.lang.Class klass;
        private string fileBase = "lornevia.application.imaging.utilities.ImagingUtilitiesResource";

        /// <summary>
        /// Double-checked lazy lookup. The slot is tested without the lock and then again inside
        /// it, so concurrent first callers bind "#LocaleResourceManager" only once and later calls
        /// skip the lock.
        /// </summary>
        private static LocaleResourceManager getLrmInstance() {
            if (lrm[0] == null) {
                lock (lrm) {
                    if (lrm[0] == null) {
                        lrm[0] = (LocaleResourceManager)lornevia.core.ContextBroker.bindToObject("#LocaleResourceManager");
                    }
                }
            }
            return lrm[0];
        }

        /// <summary>
        /// Looks up a localized message, such as the texts that startRegistration reports on
        /// failure. The key is resolved against fileBase for this class.
        /// </summary>
        private string getStringResource(string key) {
            string mess = getLrmInstance().getStringResource(klass, fileBase, key);
            return mess;
        }

        /// <summary>
        /// Static, so the points folder is checked and created at most once per process, by
        /// whichever instance saves first, under a lock on the type.
        /// </summary>
        private static bool pointsDirInitialized = false;

        /// <summary>
        /// Port bookkeeping that the Portal members below delegate to.
        /// </summary>
        private PortalImpl portal;

        /// <summary>
        /// Sentry holding the model DataSet connected on the MODEL port. modelSink listens on it
        /// for attribute changes.
        /// </summary>
        private readonly DataSentry model;

        private Portal.Listener modelPortSink;

        private readonly lornevia.data.model.StateChangeListener modelSink;

        private Portal.Listener viewer1PortSink;

        private Portal.Listener viewer2PortSink;

        private Portal.Listener input1PortSink;

        private Portal.Listener input2PortSink;

        private Portal.Listener persistencePortSink;

        /// <summary>
        /// Given to both slice stacks in startRegistration. Its created callback counts progress
        /// and starts the engine once both stacks exist.
        /// </summary>
        private SliceStackListener sliceStackCreated;

        public RegistrationManager() : 
                base() {
            klass = java.lang.Class.FromType(this.GetType());
            // Each definition gives a name, a flag, a connection limit and the accepted types.
            // MODEL accepts a DataSet, PERSISTENCE accepts any number of Persistence objects, and
            // the remaining ports accept one object of any type.
            this.portal = new PortalImpl(this, new lornevia.core.Port.Definition[] {
                        new lornevia.core.Port.Definition(MODEL, true, 1, new java.lang.Class[] {
                                    java.lang.Class.FromType(typeof(DataSet))}),
                        new lornevia.core.Port.Definition(VIEWER1, false, 1, new java.lang.Class[] {
                                    java.lang.Class.FromType(typeof(object))}),
                        new lornevia.core.Port.Definition(VIEWER2, false, 1, new java.lang.Class[] {
                                    java.lang.Class.FromType(typeof(object))}),
                        new lornevia.core.Port.Definition(INPUT1, false, 1, new java.lang.Class[] {
                                    java.lang.Class.FromType(typeof(object))}),
                        new lornevia.core.Port.Definition(INPUT2, false, 1, new java.lang.Class[] {
                                    java.lang.Class.FromType(typeof(object))}),
                        new lornevia.core.Port.Definition(REGISTRATIONINTERACTOR, true, 1, new java.lang.Class[] {
                                    java.lang.Class.FromType(typeof(object))}),
                        new lornevia.core.Port.Definition(PERSISTENCE, false, int.MaxValue, new java.lang.Class[] {
                                    java.lang.Class.FromType(typeof(lornevia.application.core.interfaces.Persistence))})});
            this.model = new lornevia.data.model.DataDomainSentry(new ModelQualifier());
            this.modelPortSink = new ModelPortListener(this);
            this.modelSink = new ModelStateListener(this);
            this.viewer1PortSink = new Viewer1PortListener(this);
            this.viewer2PortSink = new Viewer2PortListener(this);
            this.input1PortSink = new Input1PortListener(this);
            this.input2PortSink = new Input2PortListener(this);
            this.persistencePortSink = new PersistencePortListener(this);
            this.sliceStackCreated = new SliceStackCreatedListener(this);
            // The imaging context resolves images to MemoryBulk objects and raster aspects while
            // slice stacks are built.
            this.imagingContext = (lornevia.core.ContextAspectFactory)lornevia.core.ContextBroker.bindToObject("#ImagingContext");
            // Touching Infoset forces its static initialization, which loads the infoset XML that
            // every Model tag is resolved from. This happens before the listeners are attached.
            RegistrationManager.Infoset.init();
            portal.port(MODEL).addListener(modelPortSink);
            portal.port(VIEWER1).addListener(viewer1PortSink);
            portal.port(VIEWER2).addListener(viewer2PortSink);
            portal.port(INPUT1).addListener(input1PortSink);
            portal.port(INPUT2).addListener(input2PortSink);
            portal.port(PERSISTENCE).addListener(persistencePortSink);
            model.addListener(modelSink);
            logger = Log.getLogger(this);
            // The registration folder is created if it is missing. File.mkdir makes only the last
            // level, so a missing parent leaves the folder absent.
            registrationDir = lornevia.util.Preference.getString(java.lang.Class.FromType(typeof(RegistrationManager)), PATH_PREFERENCE, PATH_DEFAULT);
            registrationDir = Locator.getAbsolutePath(registrationDir);
            File dir = new File(registrationDir);
            if (!dir.exists()) {
                dir.mkdir();
            }
            // The fully automatic folder is derived from the preference before that value is made
            // absolute, so both paths share the same base.
            schedulesDir = lornevia.util.Preference.getString(java.lang.Class.FromType(this.GetType()), SCHEDULES_PREFERENCE, SCHEDULES_DEFAULT);
            schedulesFullyAutoDir = Locator.getAbsolutePath(schedulesDir + AUTOSCHEDULES_SUBDIR);
            schedulesDir = Locator.getAbsolutePath(schedulesDir);
            dir = new File(schedulesDir);
            // Two passes over the listing: the first counts plain files to size the array, and the
            // second fills it, skipping subfolders. For example, files a.par and b.par next to a
            // FullyAutomatic folder give a two-entry array.
            if (dir.exists()) {
                File[] files = dir.listFiles();
                int fileCount = 0;
                for (int fileIndex = 0; fileIndex < files.Length; fileIndex++) {
                    if (files[fileIndex].isFile()) {
                        fileCount++;
                    }
                }
                this.schedules = new string[fileCount];
                int scheduleIndex = 0;
                for (int fileIndex = 0; fileIndex < files.Length; fileIndex++) {
                    if (files[fileIndex].isFile()) {
                        schedules[scheduleIndex] = files[fileIndex].getName();
                        scheduleIndex++;
                    }
                }
            }
            registrationPointsDir = lornevia.util.Preference.getString(java.lang.Class.FromType(this.GetType()), POINTS_PREFERENCE, POINTS_DEFAULT);
            registrationPointsDir = Locator.getAbsolutePath(registrationPointsDir);
            // The identifier preference is read under Janitor's class rather than this one, and
            // its segments are separated by "/".
            string pointsIDProperty = lornevia.util.Preference.getString(java.lang.Class.FromType(typeof(lornevia.application.data.utilities.Janitor)), "RegistrationPointsIdentifier", "data/registration/points");
            if (pointsIDProperty != null && pointsIDProperty.Length > 0) {
                StringTokenizer st = new StringTokenizer(pointsIDProperty, "/");
                int numPointIDs = st.countTokens();
                this.pointsIdentifier = new string[numPointIDs];
                for (int index = 0; index < numPointIDs; index++) {
                    this.pointsIdentifier[index] = st.nextToken();
                }
            }
            this.regEngine = new RegistrationEngine();
            this.regEngine.SetAutoSmartInputSelection(true);
            this.registrationDataCluster = new DataCluster(ContextBroker.infospace());
            // Register the RegistrationCluster in the Global namespace  
            lornevia.application.data.DataContext DB = (lornevia.application.data.DataContext)ContextBroker.bindToObject("@Application.DataBackbone");
            // Exposes the cluster root under the name "RegistrationCluster" in the data backbone,
            // where other parts of the application can find it.
            DB.addMiscModel("RegistrationCluster", this.registrationDataCluster.getRoot());
        }

        /// <summary>
        /// The Portal members pass straight through to the PortalImpl built in the constructor.
        /// </summary>
        public virtual java.util.Iterator ports() {
            java.util.Iterator ports = this.portal.ports();
            return ports;
        }

        public virtual Port port(string name) {
            Port port = this.portal.port(name);
            return port;
        }

        public virtual void addPort(Port.Definition defn) {
            this.portal.addPort(defn);
        }

        public virtual bool containsPort(string role) {
            bool contains = this.portal.containsPort(role);
            return contains;
        }

        public virtual void clear() {
            this.portal.clear();
        }

        // interface Portal
        public virtual void addListener(Portal.Listener listener) {
            this.portal.addListener(listener);
        }

        public virtual void removeListener(Portal.Listener listener) {
            this.portal.removeListener(listener);
        }

        /// <summary> 
        /// Returns the <code>DataSet</code> object representing this manager.
        /// </summary>
        /// <returns>The <code>DataSet</code> that this object Actor controls.
        /// </returns>
        ///
        public virtual DataSet getModel() {
            // The model is whatever is wired to the first MODEL pin. With no pin connected, the
            // result is null.
            Port port = this.port(MODEL);
            DataSet dataSet = (port.count() <= 0) ? null : ((DataSet)port.pin(0).wire());
            return dataSet;
        }

        /// <summary> 
        /// Sets the <code>DataSet</code> object that this object Actor controls.
        /// </summary>
        ///
        /// <param name="model">The <code>DataSet</code> to control.
        /// </param>
        /// 
        public virtual void setModel(DataSet model) {
            // Passing the current instance changes nothing. Otherwise the old model is
            // disconnected before the new one is connected, which keeps the single MODEL pin free;
            // passing null only disconnects.
            DataSet existingModel = getModel();
            if (existingModel == model) {
                return;
            }
            if (existingModel != null) {
                this.port(MODEL).disconnect(existingModel);
            }
            if (model != null) {
                this.port(MODEL).connect(model);
            }
        }

        /// <summary> 
        /// Set whether or not the selected datasets are regsiterable.
        /// </summary>
        ///
        /// <param name="yes">True if the datasets are registerable.
        /// </param>
        /// 
        public virtual void setIsRegisterable(bool yes) {
            this.isRegisterable = yes;
        }

        /// <summary> 
        /// Returns a new registration point for the given viewer.
        /// </summary>
        /// <param name="viewer">The viewer the point belongs to.
        /// </param>
        /// <returns>The new point, or null if the input data is not registerable.
        /// </returns>
        /// 
        public virtual RegistrationPoint getNewPoint(lornevia.imaging.viewer.Viewer viewer) {
            // Returns null once setIsRegisterable(false) has been called, so callers must be ready
            // for no point.
            if (!this.isRegisterable)
                return null;
            RegistrationPoint point = new RegistrationPoint(viewer);
            return point;
        }

        /// <summary> 
        /// Returns an array of <code>RegistrationPoint</code> objects corresponding to the
        /// given viewer.
        /// </summary>
        /// <param name="viewer">The viewer from which to obtain the list of
        /// <code>RegistrationPoint</code> objects.
        /// </param>
        /// <returns>An array of <code>RegistrationPoint</code> objects.
        /// </returns>
        ///
        public virtual object[] getRegistrationPoints(lornevia.imaging.viewer.Viewer viewer) {
            // Values come out in ascending id order because the map is a TreeMap keyed by id. A
            // viewer showing neither input gives an empty array.
            TreeMap pointList = getPointList(viewer);
            object[] array = pointList.values().toArray();
            return array;
        }

        /// <summary> 
        /// Returns the <code>RegistrationPoint</code> from the reference viewer that
        /// corresponds to the given identifier.
        /// </summary>
        /// <param name="id">The reference <code>RegistrationPoint</code> identifier.
        /// </param>
        /// <returns>The <code>RegistrationPoint</code>.
        /// </returns>
        ///
        public virtual RegistrationPoint getReferencePoint(int id) {
            // Looks the id up by its int value and returns null when the reference list lacks it.
            RegistrationPoint point = getPoint(this.referencePointList, id);
            return point;
        }

        /// <summary> 
        /// Returns the <code>RegistrationPoint</code> from the homologous viewer that
        /// corresponds to the given identifier.
        /// </summary>
        /// <param name="id">The homologous <code>RegistrationPoint</code> identifier.
        /// </param>
        /// <returns>The <code>RegistrationPoint</code>.
        /// </returns>
        ///
        public virtual RegistrationPoint getHomologousPoint(int id) {
            // Same lookup as getReferencePoint, run against the homologous list.
            RegistrationPoint point = getPoint(this.homologousPointList, id);
            return point;
        }

        /// <summary> 
        /// Add the given point to this RegistrationPointManager and update a key to
        /// identifify if both the reference and corresponding homologous point
        /// exist.
        /// </summary>
        /// <param name="point">The point to add to this RegistrationPointManager.
        /// </param>
        /// 
        public virtual void addPoint(RegistrationPoint point) {
            // Adds only while the viewer's list holds fewer than numRegPoints points. Otherwise
            // the call does nothing and raises no event. Points loaded by loadPoints go through
            // the private overload and bypass this limit.
            TreeMap pointList = getPointList(point.getViewer());
            // Trying to add new points to this manager,
            //  but not more than the number defined in the schedule file
            if (pointList.size() < this.numRegPoints) {
                this.addPoint(point, true);
            }
        }

        /// <summary>
        /// Gives a point without an id the lowest free id of its list, stores it (replacing any
        /// point with the same id), refreshes the pairing flags for that id and optionally raises
        /// PointAddedEvent. Example: with reference ids 1 and 2 and homologous id 1, a new
        /// homologous point gets id 2 and both points with id 2 become paired.
        /// </summary>
        private void addPoint(RegistrationPoint point, bool sendEvent) {
            TreeMap pointList = getPointList(point.getViewer());
            java.lang.Integer id = point.getId();
            if (id == null) {
                id = this.getNewPointId(pointList);
                point.setId(id);
            }
            pointList.put(id, point);
            this.setPaired(id);
            if (sendEvent) {
                this.raiseEvent(new PointAddedEvent(this, point.getId()));
            }
        }

        /// <summary> 
        /// Update the given point in the registration manager.  If the point does
        /// not exist in the manager it is added.
        /// </summary>
        /// <param name="point">The <code>RegistrationPoint</code> to update.
        /// </param>
        /// 
        public virtual void updatePoint(RegistrationPoint point) {
            // Inserts only when the point is absent. A point already stored is left untouched,
            // because the map holds the object itself.
            if (!this.hasPoint(point)) {
                this.addPoint(point);
            }
        }

        /// <summary> 
        /// Remove the given <code>RegistrationPoint</code> from this manager.
        /// </summary>
        /// <param name="point">The <code>RegistrationPoint</code> to remove.
        /// </param>
        /// 
        public virtual void removePoint(RegistrationPoint point) {
            // A point without an id was never stored, so it is only disposed.
            java.lang.Integer id = point.getId();
            if (id != null) {
                TreeMap pointList = getPointList(point.getViewer());
                pointList.remove(id);
                // Recomputed after removal, so the remaining partner, if any, is marked unpaired.
                setPaired(id);
                // If the corresponding point does not exist inform listeners.
                if (getPoint(this.referencePointList, id.intValue()) == null && getPoint(this.homologousPointList, id.intValue()) == null) {
                    raiseEvent(new PointRemovedEvent(this, point.getId()));
                }
            }
            // Disposal happens in every case, including when the point was in neither list.
            point.dispose();
        }

        /// <summary> 
        /// Clear all points from this manager.
        /// </summary>
        /// 
        public virtual void clearPoints() {
            // Both lists are emptied, and listeners get a PointsChangedEvent with an empty id set
            // rather than one removal event per point.
            clearPoints(this.referencePointList);
            clearPoints(this.homologousPointList);
            this.raiseEvent(new PointsChangedEvent(this, new TreeSet()));
        }

        private void clearPoints(TreeMap pointList) {
            // Points are copied to an array and disposed before the map is cleared, so each stored
            // point is disposed once.
            object[] pointArray = pointList.values().toArray();
            foreach (RegistrationPoint point in pointArray) {
                point.dispose();
            }
            pointList.clear();
        }

        /// <summary> 
        /// Indicates if the given viewer has associated
        /// <code>RegistrationPoint</code> objects.
        /// </summary>
        /// <param name="viewer">The <code>Viewer</code> in question.
        /// </param>
        /// <returns>True if the viewer has points.
        /// </returns>
        ///
        public virtual bool hasPoints(Viewer viewer) {
            // Uses the same viewer-to-list mapping as getPointList, so an unknown viewer reports
            // no points.
            TreeMap pointList = this.getPointList(viewer);
            bool hasPoints = !pointList.isEmpty();
            return hasPoints;
        }

        /// <summary> 
        /// Indicates the number of associated <code>RegistrationPoint</code> objects for
        /// the given viewer.
        /// </summary>
        /// <param name="viewer">The <code>Viewer</code> in question.
        /// </param>
        /// <returns>The number of points of the viewer.
        /// </returns>
        ///
        public virtual int getNumberOfPoints(Viewer viewer) {
            TreeMap pointList = this.getPointList(viewer);
            int no = pointList.size();
            return no;
        }

        /// <summary> 
        /// Indicates if the given <code>RegistrationPoint</code> is controlled by this manager.
        /// </summary>
        /// <param name="point">the <code>RegistrationPoint</code> in question
        /// </param>
        /// <returns>True if the manager has the point.
        /// </returns>
        ///
        public virtual bool hasPoint(RegistrationPoint point) {
            TreeMap pointList = this.getPointList(point.getViewer());
            // containsValue scans the whole map and compares values with equals.
            bool hasPoint = pointList.containsValue(point);
            return hasPoint;
        }

        /// <summary>
        /// Asks every stored point to add its graphics again, reference points first and then
        /// homologous points.
        /// </summary>
        public virtual void updatePointGraphics() {
            Iterator referenceIter = this.referencePointList.values().iterator();
            RegistrationPoint referencePoint;
            while (referenceIter.hasNext()) {
                referencePoint = (RegistrationPoint)referenceIter.next();
                referencePoint.addGraphics();
            }
            Iterator homologousIter = this.homologousPointList.values().iterator();
            while (homologousIter.hasNext()) {
                RegistrationPoint homologousPoint = (RegistrationPoint)homologousIter.next();
                homologousPoint.addGraphics();
            }
        }

        /// <summary> 
        /// Returns the list appropriate for the given <code>Viewer</code>.
        /// </summary>
        /// <param name="viewer">The <code>Viewer</code> in question.
        /// </param>
        /// <returns>A <code>TreeMap</code> of the registration points associated with
        /// this <code>Viewer</code>; or an empty one if the viewer is not in this manager.
        /// </returns>
        ///
        private TreeMap getPointList(Viewer viewer) {
            // The viewer is matched to a list by identity: the source data view behind the first
            // image of its primary data view is compared with the two input data views. Any other
            // viewer gets a new empty map, and whatever is put into it is lost.
            DataView viewerInputDataView = ViewerInfo.getPrimaryDataView(viewer);
            DataView imageDataView = Render3dImageSource.getSourceDataView(viewerInputDataView.image(new DataPoint(0)));
            if (imageDataView != null) {
                if (this.referenceInputDataView == imageDataView) {
                    return this.referencePointList;
                } else if (this.homologousInputDataView == imageDataView) {
                    return this.homologousPointList;
                }
            }
            return new TreeMap();
        }

        /// <summary>
        /// The modality checks compare case-insensitively and return false for null. PET is
        /// recognised by the code "PT".
        /// </summary>
        private bool isCT(string modality) {
            if (modality != null && string.Compare(modality, "CT", StringComparison.OrdinalIgnoreCase) == 0) {
                return true;
            }
            return false;
        }

        private bool isMR(string modality) {
            if (modality != null && string.Compare(modality, "MR", StringComparison.OrdinalIgnoreCase) == 0) {
                return true;
            }
            return false;
        }

        private bool isPET(string modality) {
            if (modality != null && string.Compare(modality, "PT", StringComparison.OrdinalIgnoreCase) == 0) {
                return true;
            }
            return false;
        }

        /// <summary> 
        /// Starts the registration process.
        /// </summary>
        /// 
        public virtual void startRegistration() {
            // Each failed check ends the run through endRegistration, so listeners receive a
            // failed RegistrationEvent with a localized message instead of an exception.
            if (!this.isRegisterable) {
                this.endRegistration(false, getStringResource("InputDataCannotBeRegistered"));
                return;
            }
            if (!this.fullyAutomated) {
                if (this.scheduleFileName == null) {
                    this.endRegistration(false, getStringResource("ScheduleFileNotPresent"));
                    return;
                }
                //check if we have enough points for registration
                if (this.referencePointList.size() < this.numRegPoints) {
                    // Example: with numRegPoints 4 and three reference points, the message is
                    // formatted with "4" and the run stops before any slice stack is built.
                    string errorMsg = getStringResource("InvalidNumberOfRreferencePoints");
                    string errorDetails = String.Format(errorMsg, java.lang.Integer.toString(this.numRegPoints));
                    this.endRegistration(false, errorDetails);
                    return;
                }
                if (this.homologousPointList.size() < this.numRegPoints) {
                    string errorMsg = getStringResource("InvalidNumberOfComparePoints");
                    string errorDetails = String.Format(errorMsg, java.lang.Integer.toString(this.numRegPoints));
                    this.endRegistration(false, errorDetails);
                    return;
                }
                //The floating volume's point set;
                float[] ReferenceFeatures = this.getStackPoints(this.referenceInputDataView, this.referencePointList);
                this.regEngine.SetReferenceFeatures(ReferenceFeatures, this.referencePointList.size());
                //The stationary volume's point set;
                float[] HomologousFeatures = this.getStackPoints(this.homologousInputDataView, this.homologousPointList);
                this.regEngine.SetHomologousFeatures(HomologousFeatures, this.homologousPointList.size());
            }
            // Three progress steps: one per created slice stack and one for the engine run.
            this.totalSteps = 3;
            this.currentSteps = 0;
            this.startTime = new java.util.Date().getTime();
            // Both stacks are built from the content of the input data views, sorted with the
            // shared comparator and mapped read-only, without computing output rescale values.
            this.ssRef = new RegistrationSliceStack(this, ((lornevia.data.DataSource)this.referenceInputDataView).content(), comparator, true, false);
            this.ssHom = new RegistrationSliceStack(this, ((lornevia.data.DataSource)this.homologousInputDataView).content(), comparator, true, false);
            // The schedule and configuration are chosen before the stacks start loading. In fully
            // automatic mode they depend on the series modalities, which the stack constructors
            // have just read.
            if (this.fullyAutomated) {
                this.setFullyAutoScheduleAndConfig(this.ssRef, this.ssHom);
            } else {
                this.regEngine.SetSchedule(this.scheduleFileName);
            }
            // notify starts each stack's chain of pixel mappings. The run itself begins in
            // SliceStackCreatedListener once both stacks exist, and its result reaches listeners
            // through registrationFinished.
            ssRef.notify(sliceStackCreated);
            ssHom.notify(sliceStackCreated);
        }

        /// <summary>
        /// DoEvents lets the Windows Forms message loop handle pending messages, so a progress
        /// display can repaint while work continues on this thread.
        /// </summary>
        private void updateProgress() {
            this.currentSteps = this.currentSteps + 1;
            this.raiseEvent(new RegistrationProgressEvent(this, this.totalSteps, this.currentSteps));
            System.Windows.Forms.Application.DoEvents();
        }

        /// <summary> 
        /// Obtains the bulk mapping of the given image and waits for it.
        /// </summary>
        /// <param name="image">The image whose pixel data is mapped.
        /// </param>
        /// <returns>The mapping, or null if no image is given.
        /// </returns>
        ///
        public virtual BulkMapping getImageMapping(DataSet image) {
            // Binds the image to its MemoryBulk through the imaging context, requests a mapping
            // and waits on the postmaster with a limit of 10000. The mapping is then taken from
            // the result's state.
            if (image == null) {
                return null;
            }
            Postmaster postmaster = (Postmaster)this.imagingContext.get("#Postmaster");
            MemoryBulk bulk = (MemoryBulk)this.imagingContext.bind(image);
            AsyncResult result = bulk.obtain((DataSet)null, true);
            postmaster.wait(result, 10000, false);
            BulkMapping mapping = (BulkMapping)result.state();
            return mapping;
        }

        /// <summary>
        /// A renderer attribute names the data pin to use, and an empty name means the first pin of
        /// "#DataPort". A named pin that does not exist gives null, as does an empty port.
        /// </summary>
        private DataView getFirstDataView(Viewer viewer) {
            DataSet renderer = (DataSet)viewer.getModel().select(".//viewer:Renderer")[0];
            string pinName = renderer.getStringAt(1074221570, 0, "");
            DataView dataView = null;
            if ("".Equals(pinName)) {
                if (viewer.port("#DataPort").pins().size() > 0) {
                    dataView = (DataView)((Pin)viewer.port("#DataPort").pins().get(0)).wire();
                }
            } else if (viewer.port("#DataPort").pin(pinName) != null) {
                dataView = (DataView)viewer.port("#DataPort").pin(pinName).wire();
            }
            return dataView;
        }

        /// <summary> 
        /// Registers the given data view against the current reference slice stack
        /// and waits for the result.
        /// </summary>
        /// <param name="homDataView">The homologous data view.
        /// </param>
        /// <returns>False if there is no reference slice stack.
        /// </returns>
        ///
        public virtual bool doRegistrationSynchronous(DataView homDataView) {
            // Needs a reference stack still held from an earlier run. Without one it returns false
            // and does nothing.
            if (this.ssRef == null) {
                return false;
            }
            // registrationAvailable stays false during the engine run, so the getters return
            // identity values until the run finishes.
            this.registrationAvailable = false;
            this.totalSteps = 3;
            this.currentSteps = 0;
            // The homologous stack is built synchronously from every thinOutZ-th image, and the
            // run is always fully automatic. Only the homologous stack is released afterwards, so
            // ssRef stays for later calls, and no events are raised.
            this.ssHom = new RegistrationSliceStack(this, homDataView.content(), this.thinOutZ);
            this.regEngine.Run(this.ssRef.getSliceStack(), this.ssHom.getSliceStack(), RegistrationGuidanceMode.FullyAutomatic, "");
            if (this.ssHom != null) {
                this.ssHom.releaseSliceStack();
                this.ssHom = null;
            }
            this.registrationAvailable = true;
            return true;
        }

        /// <summary>
        /// Runs the engine on the two finished stacks and then closes the run. In fully automatic
        /// mode the feature points are not used; otherwise the points set in startRegistration
        /// guide the engine.
        /// </summary>
        private void doRegistration() {
            RegistrationGuidanceMode mode = (this.fullyAutomated ? RegistrationGuidanceMode.FullyAutomatic : RegistrationGuidanceMode.FeatureGuided);
            this.regEngine.Run(this.ssRef.getSliceStack(), this.ssHom.getSliceStack(), mode, "");
            long endTime = new java.util.Date().getTime();
            // Seconds rounded to two decimals. Example: 12345 ms gives 12.345, times 100 is
            // 1234.5, rounding gives 1235, and dividing by 100 gives 12.35.
            this.regTime = (endTime - this.startTime) / 1000.0;
            this.regTime = java.lang.Math.round(this.regTime * 100.0) / 100.0;
            this.updateProgress();
            // Counted as the third progress step. The stacks are then released and a successful
            // RegistrationEvent with a null message is raised.
            this.endRegistration(true, null);
        }

        /// <summary>
        /// Wraps one series as an engine SliceStack. It keeps the sorted images plus one
        /// BulkMapping and one pixel address per image, and builds the stack once every address is
        /// known. The asynchronous path maps images one at a time through BulkMappingListener; the
        /// thinning constructor maps them all at once and builds immediately.
        /// </summary>
        private class RegistrationSliceStack {
            private RegistrationManager manager;
            private ArrayList images;
            /// <summary>
            /// Index of the image whose mapping is awaited. The asynchronous chain requests one
            /// image at a time and advances this index after each completion.
            /// </summary>
            private int currentImage;
            private long[] pixelAddress;
            public SliceStackListener listener;
            private bool readOnly;
            private BulkMapping[] bulks;
            private SliceStack sliceStack;
            /// <summary>
            /// Set by releaseSliceStack. A mapping that completes afterwards is ignored, which ends
            /// the chain.
            /// </summary>
            private bool released = false;
            private bool calculateOutputRescaleParameters = false;
            private string modality;
            private DataNode series;
            private AsyncResult.Listener bulkMappingListener;

            /// <summary>
            /// Sorts a copy of the input with the given comparator and reads the modality from the
            /// series of the first image, so at least one image is required. No memory is mapped
            /// until notify is called.
            /// </summary>
            public RegistrationSliceStack(RegistrationManager manager, java.util.Collection inputImages, java.util.Comparator comparator, bool readOnly, bool calculateOutputRescaleParameters) {
                this.manager = manager;
                this.bulkMappingListener = new BulkMappingListener(this);
                images = new ArrayList(inputImages);
                java.util.Collections.sort(images, comparator);
                this.readOnly = readOnly;
                this.calculateOutputRescaleParameters = calculateOutputRescaleParameters;
                DataNode firstImage = (DataNode)images.get(0);
                this.series = DataModelUtil.getSourceSeriesFromImage(firstImage);
                if (this.series != null) {
                    this.modality = (string)this.series.getAt(TAG_MODALITY, 0, null);
                }
            }
            ///<summary>
            /// Creates the slice stack at once from every <i>thinOutZ</i>-th image.
            ///</summary>
            public RegistrationSliceStack(RegistrationManager manager, java.util.Collection inputImages, int thinOutZ) {
                this.manager = manager;
                this.bulkMappingListener = new BulkMappingListener(this);
                this.calculateOutputRescaleParameters = false;
                if (thinOutZ < 1) {
                    thinOutZ = 1;
                }
                // Example: 10 images with thinOutZ 3 give 10 / 3 = 3 slices, taken from positions
                // 0, 3 and 6 in input order; the remainder is dropped. With fewer images than
                // thinOutZ, size is 0 and images.get(0) throws.
                int size = inputImages.size() / thinOutZ;
                object[] imgs = inputImages.toArray();
                this.images = new ArrayList(size);
                for (int i = 0; i < size; i++) {
                    this.images.add(i, imgs[i * thinOutZ]);
                }
                DataNode firstImage = (DataNode)images.get(0);
                this.series = DataModelUtil.getSourceSeriesFromImage(firstImage);
                if (this.series != null) {
                    this.modality = (string)this.series.getAt(TAG_MODALITY, 0, null);
                }
                // The selection above follows the collection's own order; sorting happens only
                // after thinning.
                java.util.Comparator comparator = new ComparatorDefault();
                java.util.Collections.sort(this.images, comparator);
                this.readOnly = true;
                this.pixelAddress = new long[size];
                this.bulks = new BulkMapping[size];
                // Each image is mapped synchronously through getImageMapping. An image without a
                // mapping gets address 0.
                for (int i = 0; i < size; i++) {
                    firstImage = (DataNode)this.images.get(i);
                    BulkMapping bulk = this.manager.getImageMapping(firstImage);
                    this.bulks[i] = bulk;
                    if (bulk != null) {
                        this.pixelAddress[i] = bulk.obtainAddress();
                    }
                    else {
                        this.pixelAddress[i] = 0;
                    }
                }
                // The listener is still null here, so this stack raises no created event.
                this.createSliceStack();
            }

            public virtual string getModality() {
                return this.modality;
            }

            /// <summary>
            /// Stores the listener, resets the bulk and address arrays to the image count and
            /// requests the first image. BulkMappingListener continues with the rest, and
            /// createSliceStack notifies the listener when done.
            /// </summary>
            public virtual void notify(SliceStackListener listener) {
                this.listener = listener;
                this.bulks = new BulkMapping[this.images.size()];
                this.pixelAddress = new long[this.images.size()];
                // obtain the pixel address for the first raster.
                this.currentImage = 0;
                this.getPixelAddress();
            }

            public virtual SliceStack getSliceStack() {
                return this.sliceStack;
            }

            /// <summary>
            /// Releases the address of every mapping obtained so far and drops the SliceStack. The
            /// released flag is set first, so a completion still pending stores nothing more.
            /// </summary>
            public virtual void releaseSliceStack() {
                this.released = true;
                for (int i = 0; i < this.bulks.Length; i++) {
                    BulkMapping bulk = this.bulks[i];
                    if (bulk != null) {
                        bulk.releaseAddress();
                    }
                }
                this.sliceStack = null;
            }

            /// <summary>
            /// Read-only view, so changes attempted through it throw.
            /// </summary>
            public virtual List getImages() {
                return java.util.Collections.unmodifiableList(images);
            }

            /// <summary>
            /// Requests the mapping of the image at currentImage, writable only when readOnly is
            /// false. The result goes to bulkMappingListener, which stores it and either moves on
            /// to the next image or builds the stack.
            /// </summary>
            private void getPixelAddress() {
                DataNode firstImage = (DataNode)this.images.get(this.currentImage);
                this.manager.imagingContext.bind(firstImage);
                MemoryBulk bulk = (MemoryBulk)this.manager.imagingContext.bind(firstImage);
                AsyncResult result = bulk.obtain((DataSet)null, readOnly);
                result.notify(bulkMappingListener);
            }

            /// <summary>
            /// Builds the engine SliceStack from the image geometry. The x and y coordinates start
            /// at the first image's position in stack space and step by the pixel spacing, z comes
            /// from each image's own position, and missing rescale values per slice default to
            /// slope 1 and intercept 0. Example: a transformed x of -100 with spacing 0.5 gives
            /// -100, -99.5, -99 and so on.
            /// </summary>
            private void createSliceStack() {
                DataNode firstImage = (DataNode)this.images.get(0);
                DataNode container = DataModelUtil.getImageFromImage(firstImage);
                // Patient-to-stack matrix of the first image's container. Its upper 3x3 part is
                // also handed over below as the stack orientation.
                Matrix xform = this.manager.getPatientToStackMatrix(container);
                int width = container.getIntAt(TAG_COLUMNS, 0);
                int height = container.getIntAt(TAG_ROWS, 0);
                // More than 8 stored bits selects LocalMarshal.shortSize, otherwise byteSize. The
                // slice type below is INT16 only when that size equals 2.
                int bytesPerPixel = (container.getIntAt(TAG_BITS_STORED, 0) > 8 ? LocalMarshal.shortSize : LocalMarshal.byteSize);
                DataNode input = container;
                // The spacing defaults to 1.0 by 1.0 when the container gives none.
                double[] spacings = ImagingUtility.getPixelSpacing(input, new double[] {
                            1.0, 1.0});
                int count = images.size();
                float[] xPoints = new float[width];
                float[] yPoints = new float[height];
                float[] zPoints = new float[count];
                float[] rescaleSlope = new float[count];
                float[] rescaleIntercept = new float[count];
                ImageCalculator calculator = new ImageCalculator(firstImage);
                Vector[] calculatorPos = calculator.patientposition();
                Vector rasPos = Vector.multiply(xform, calculatorPos[0]);
                for (int i = 0; i < width; i++) {
                    xPoints[i] = (float)(rasPos.x() + i * spacings[0]);
                }
                for (int i = 0; i < height; i++) {
                    yPoints[i] = (float)(rasPos.y() + i * spacings[1]);
                }
                for (int j = 0; j < count; j++) {
                    firstImage = (DataNode)images.get(j);
                    calculator = new ImageCalculator(firstImage);
                    Vector[] slicePos = calculator.xyzposition();
                    // Each raster gets its frame from the slice's position vectors before the
                    // stack is created.
                    lornevia.toolkit.imaging.Raster raster = (lornevia.toolkit.imaging.Raster)firstImage.aspects((lornevia.data.model.Context)this.manager.imagingContext).get(1074598148);
                    raster.setFrame(slicePos[0], slicePos[1], slicePos[2]);
                    Vector calculatorPos0 = calculator.patientposition()[0];
                    rasPos = Vector.multiply(xform, calculatorPos0);
                    zPoints[j] = (float)rasPos.z();
                    rescaleSlope[j] = (float)firstImage.getDoubleAt(TAG_RESCALE_SLOPE, 0, 1);
                    rescaleIntercept[j] = (float)firstImage.getDoubleAt(TAG_RESCALE_INTERCEPT, 0, 0);
                }
                // Example: slopes 1.0, 2.5 and 2.0 give an output slope of 2.5, while the
                // intercept is taken from the first slice only.
                if (calculateOutputRescaleParameters) {
                    this.manager.outputRescaleSlope = rescaleSlope[0];
                    for (int j = 1; j < rescaleSlope.Length; j++) {
                        if (rescaleSlope[j] > this.manager.outputRescaleSlope) {
                            this.manager.outputRescaleSlope = rescaleSlope[j];
                        }
                    }
                    this.manager.outputRescaleIntercept = rescaleIntercept[0];
                }
                SliceStack.ImageDataType sliceStackType;
                if (bytesPerPixel == 2)
                    sliceStackType = SliceStack.ImageDataType.INT16_TYPE;
                else
                    sliceStackType = SliceStack.ImageDataType.INT8_TYPE;
                this.sliceStack = new SliceStack(width, height, count, sliceStackType, this.pixelAddress, xPoints, yPoints, zPoints);
                // The orientation is the upper-left 3x3 part of the matrix in row order: entry (i,
                // j) goes to index i*3+j.
                double[] array = new double[9];
                for (int i = 0; i < 3; i++) {
                    for (int j = 0; j < 3; j++) {
                        array[i * 3 + j] = xform.get(i, j);
                    }
                }
                this.sliceStack.SetOrientation(array);
                this.sliceStack.SetRescaleSlopeIntercept(rescaleSlope, rescaleIntercept);
                if (series != null) {
                    if (modality != null) {
                        this.sliceStack.SetModality(modality);
                    }
                    // The padding value is read as an integer and passed on only when the series
                    // holds at least one value for it.
                    if (series.contains(TAG_PIXEL_PADDING_VALUE) && series.sizeOf(TAG_PIXEL_PADDING_VALUE) > 0) {
                        double pixelPaddingValue = series.getIntAt(TAG_PIXEL_PADDING_VALUE, 0, 0);
                        this.sliceStack.SetPixelPaddingValue(pixelPaddingValue);
                    }
                }
                // The listener is cleared after one call, so a stack reports creation at most once
                // per notify.
                if (this.listener != null) {
                    this.listener.created(new SliceStackEvent(this));
                    this.listener = null;
                }
            }

            /// <summary>
            /// Drives the asynchronous chain. Each completion stores the mapping and its address at
            /// currentImage, advances the index, and either requests the next image or builds the
            /// stack after the last one.
            /// </summary>
            public class BulkMappingListener : AsyncResult.Listener {
                private RegistrationSliceStack stack;

                public BulkMappingListener(RegistrationSliceStack stack) {
                    this.stack = stack;
                }

                public virtual void completed(AsyncResult result) {
                    // After release, the completion is ignored and the mapping it carries is not
                    // stored.
                    if (!stack.released) {
                        BulkMapping bulk = (BulkMapping)result.state();
                        stack.bulks[stack.currentImage] = bulk;
                        stack.pixelAddress[stack.currentImage] = bulk.obtainAddress();
                        stack.currentImage = stack.currentImage + 1;
                        // Example: with three images, the completions for indexes 0 and 1 each
                        // request the next image, and the third completion builds the stack.
                        if (stack.currentImage == stack.images.size()) {
                            stack.createSliceStack();
                        } else {
                            stack.getPixelAddress();
                        }
                    }
                }
            }
        } // class RegistrationSliceStack

        /// <summary>
        /// Chooses the schedule and configuration files from the pair of modalities. CT, MR and PET
        /// pairs of the same modality use their own schedule with the same-modality configuration.
        /// PET with CT or MR, in either order, uses the different-modality configuration. Any other
        /// pair, such as CT with MR, gets the generic schedule. A missing configuration file is
        /// skipped, and a missing schedule file falls back to scheduleFileName.
        /// </summary>
        private void setFullyAutoScheduleAndConfig(RegistrationSliceStack ssRef, RegistrationSliceStack ssHom) {
            string referenceModality = ssRef.getModality();
            string homologousModality = ssHom.getModality();
            string mediaSpecificPointStrategy = null;
            string configurationFileName = "SameModality_Config.txt";
            if (isCT(referenceModality) && isCT(homologousModality)) {
                mediaSpecificPointStrategy = "CT_CT.par";
            } else if (isMR(referenceModality) && isMR(homologousModality)) {
                mediaSpecificPointStrategy = "MR_MR.par";
            } else if (isPET(referenceModality) && isPET(homologousModality)) {
                mediaSpecificPointStrategy = "PET_PET.par";
            } else if ((isPET(referenceModality) && isCT(homologousModality)) || (isPET(homologousModality) && isCT(referenceModality))) {
                mediaSpecificPointStrategy = "PET_CT.par";
                configurationFileName = "DifferentModality_Config.txt";
            } else if ((isPET(referenceModality) && isMR(homologousModality)) || (isPET(homologousModality) && isMR(referenceModality))) {
                mediaSpecificPointStrategy = "PET_MR.par";
                configurationFileName = "DifferentModality_Config.txt";
            } else {
                mediaSpecificPointStrategy = "NoModalitySpecific.par";
            }
            // Example: a CT pair resolves to the fully automatic folder, then AutoConfigs, then
            // SameModality_Config.txt, joined with the platform separator.
            string fullyAutoConfigFilePath = this.schedulesFullyAutoDir + AUTOCONFIGURATIONS_SUBDIR + File.separator + configurationFileName;
            File fullyAutoConfigFile = new File(fullyAutoConfigFilePath);
            if (fullyAutoConfigFile.exists()) {
                this.regEngine.Configure(fullyAutoConfigFilePath);
            }
            string fullyAutoSchedFilePath = this.schedulesFullyAutoDir + File.separator + mediaSpecificPointStrategy;
            fullyAutoConfigFile = new File(fullyAutoSchedFilePath);
            if (fullyAutoConfigFile.exists()) {
                this.regEngine.SetSchedule(fullyAutoSchedFilePath);
            } else {
                this.regEngine.SetSchedule(scheduleFileName);
            }
        }

        /// <summary> 
        /// Simple checker
        /// </summary>
        /// <returns>true if RegistrationEngine code is available
        /// </returns>
        ///
        public virtual bool isRegistrationAvailable() {
            bool regisAvail = this.registrationAvailable;
            return regisAvail;
        }

        /// <summary>
        /// Translation of the final transform in the direction chosen by homologousToReference. It
        /// is all zero before a successful run.
        /// </summary>
        public virtual double[] getTranslation() {
            double[] translation;
            if (this.registrationAvailable) {
                TransformMode mode = (this.homologousToReference ? TransformMode.HOMOLOGOUS_TO_REFERENCE : TransformMode.REFERENCE_TO_HOMOLOGOUS);
                Xform3D xform = this.regEngine.GetFinalTranformationMatrix(mode);
                translation = xform.GetTranslation();
            } else {
                translation = new double[3];
                translation[0] = 0.0;
                translation[1] = 0.0;
                translation[2] = 0.0;
            }
            return translation;
        }

        /// <summary>
        /// Rotation as nine values. Before a successful run it is the identity in row order.
        /// </summary>
        public virtual double[] getRotation() {
            double[] rotation;
            if (this.registrationAvailable) {
                TransformMode mode = (this.homologousToReference ? TransformMode.HOMOLOGOUS_TO_REFERENCE : TransformMode.REFERENCE_TO_HOMOLOGOUS);
                Xform3D xform = this.regEngine.GetFinalTranformationMatrix(mode);
                rotation = xform.GetRotationMatrix();
            } else {
                rotation = new double[9];
                rotation[0] = 1.0;
                rotation[1] = 0.0;
                rotation[2] = 0.0;
                rotation[3] = 0.0;
                rotation[4] = 1.0;
                rotation[5] = 0.0;
                rotation[6] = 0.0;
                rotation[7] = 0.0;
                rotation[8] = 1.0;
            }
            return rotation;
        }

        /// <summary>
        /// Rotation angles of the final transform. They are all zero before a successful run.
        /// </summary>
        public virtual double[] getAngles() {
            double[] angles;
            if (registrationAvailable) {
                TransformMode mode = (this.homologousToReference ? TransformMode.REFERENCE_TO_HOMOLOGOUS : TransformMode.HOMOLOGOUS_TO_REFERENCE);
                Xform3D xform = this.regEngine.GetFinalTranformationMatrix(mode);
                angles = xform.GetRotationAngles();
            } else {
                angles = new double[3];
                angles[0] = 0.0;
                angles[1] = 0.0;
                angles[2] = 0.0;
            }
            return angles;
        }

        /// <summary>
        /// Metric properties object from the engine. updateRegistrationMetricProperties expects an
        /// ObjectProperties back and calls its Update.
        /// </summary>
        public virtual object getRegistrationPropertiesObject() {
            object propertiesObject = this.regEngine.GetMetricProperties();
            return propertiesObject;
        }

        public virtual void updateRegistrationMetricProperties(object propertiesObject) {
            ObjectProperties properties = (ObjectProperties)propertiesObject;
            properties.Update();
        }

        /// <summary>
        /// Both timings read as zero until a run has succeeded.
        /// </summary>
        public virtual double getRegistrationTime() {
            double regTime = (!this.registrationAvailable ? 0.0 : this.regTime);
            return regTime;
        }

        public virtual double getCreateTime() {
            double createTime = (!this.registrationAvailable ? 0.0 : this.createTime);
            return createTime;
        }

        /// <summary>
        /// Moves the homologous points to the engine's transformed feature positions. Each xyz
        /// triple is mapped back to patient space with the inverse of the homologous
        /// patient-to-stack matrix and written to the point at the same position in id order. The
        /// loop stops at the shorter of the two, so six values and three points update only the
        /// first two points. Nothing happens before a successful run.
        /// </summary>
        public virtual void updateHomologousPoints() {
            if (registrationAvailable) {
                float[] xFormedFeatures = this.regEngine.GetFinalHomologousFeatures();
                object[] homologousPoints = homologousPointList.values().toArray();
                for (int vector_index = 0, arr_Index = 0; vector_index < xFormedFeatures.Length && arr_Index < homologousPoints.Length; vector_index += 3, arr_Index++) {
                    RegistrationPoint point = (RegistrationPoint)homologousPoints[arr_Index];
                    lornevia.toolkit.utility.Vector vector = new lornevia.toolkit.utility.Vector(xFormedFeatures[vector_index], xFormedFeatures[vector_index + 1], xFormedFeatures[vector_index + 2]);
                    DataSet image = DataModelUtil.getImageFromImage(homologousInputDataView.image(new DataPoint(0)));
                    Matrix matrix = getPatientToStackMatrix(image);
                    Matrix invert = matrix.invert();
                    Vector multiply = Vector.multiply(invert, vector);
                    point.setPoint(multiply);
                }
            }
        }

        /// <summary>
        /// Converts patient points to stack coordinates with the matrix of the data view's first
        /// image. The result is flattened as x, y, z triples in ascending id order.
        /// </summary>
        private float[] getStackPoints(DataView dataView, TreeMap patientPointList) {
            DataSet image = DataModelUtil.getImageFromImage(dataView.image(new DataPoint(0)));
            Matrix patToStackMatrix = getPatientToStackMatrix(image);
            ArrayList stackPoints = new ArrayList();
            object[] array = patientPointList.values().toArray();
            foreach (RegistrationPoint point in array) {
                Vector vector = Vector.multiply(patToStackMatrix, point.getPoint());
                stackPoints.add(vector);
            }
            float[] pointValues = getPointValues(stackPoints);
            return pointValues;
        }

        /// <summary>
        /// Splits on runs of spaces after trimming: each space found ends a token, and the rest is
        /// trimmed again. Example: " a  b c " gives a, b and c. Tabs do not separate tokens, and an
        /// empty line gives one empty token.
        /// </summary>
        private string[] splitLine(string line) {
            ArrayList results = new ArrayList();
            line = line.Trim();
            int index = line.IndexOf(SPACE, StringComparison.Ordinal);
            while (index >= 0) {
                results.add(line.Substring(0, index));
                line = line.Substring(index);
                line = line.Trim();
                index = line.IndexOf(SPACE, StringComparison.Ordinal);
            }
            results.add(line);
            string[] array = new string[results.size()];
            array = (string[])results.toArray(array);
            return array;
        }

        /// <summary> 
        /// Returns the file name in which each point is saved in.
        /// </summary>
        ///
        /// <param name="suffix">Appended to image id's to differentiate between
        /// the reference points and compare points.
        /// </param>
        /// <returns>The string fileName for the Registration Points
        /// </returns>
        private string getFileName(string suffix) {
            // Both series UIDs come from the parent series of each input's first image. Example:
            // UIDs A and B with suffix Reference give the file A-B-Reference inside the points
            // folder.
            DataPoint index = new DataPoint(0);
            DataNode refDataNode = DataModelUtil.getImageFromImage(this.referenceInputDataView.image(index));
            DataNode homDataNode = DataModelUtil.getImageFromImage(this.homologousInputDataView.image(index));
            DataNode refSeries = refDataNode.getParent();
            DataNode homSeries = homDataNode.getParent();
            string fileName = refSeries.getStringAt(TAG_SERIES_INSTANCE_UID, 0) + "-" + homSeries.getStringAt(TAG_SERIES_INSTANCE_UID, 0) + "-" + suffix;
            string filePath = this.registrationPointsDir + File.separator + fileName;
            return filePath;
        }

        /// <summary>
        /// The same two UIDs, reference first. loadPoints and savePoints append them to the
        /// identifier path and also pass the reference UID on its own.
        /// </summary>
        private string[] getSeriesUIDs() {
            DataPoint index = new DataPoint(0);
            DataNode refDataNode = DataModelUtil.getImageFromImage(this.referenceInputDataView.image(index));
            DataNode homDataNode = DataModelUtil.getImageFromImage(this.homologousInputDataView.image(index));
            DataNode refSeries = refDataNode.getParent();
            DataNode homSeries = homDataNode.getParent();
            string[] seriesUIDs = new string[2];
            seriesUIDs[0] = refSeries.getStringAt(TAG_SERIES_INSTANCE_UID, 0);
            seriesUIDs[1] = homSeries.getStringAt(TAG_SERIES_INSTANCE_UID, 0);
            return seriesUIDs;
        }

        /// <summary>
        /// Flattens vectors into three floats each, so n points give 3n values in list order.
        /// </summary>
        private float[] getPointValues(ArrayList pointList) {
            float[] pointValues = new float[pointList.size() * 3];
            for (int vector_index = 0; vector_index < pointValues.Length; vector_index += 3) {
                Vector vector = (Vector)pointList.get(vector_index / 3);
                pointValues[vector_index] = (float)vector.x();
                pointValues[vector_index + 1] = (float)vector.y();
                pointValues[vector_index + 2] = (float)vector.z();
            }
            return pointValues;
        }

        /// <summary>
        /// Null listeners are ignored. The multicaster is created on the first add.
        /// </summary>
        public virtual void addListener(Listener listener) {
            if (listener != null) {
                if (this.multicaster == null) {
                    this.multicaster = new EventMulticaster();
                }
                this.multicaster.add(listener);
            }
        }

        /// <summary>
        /// Removing the last listener drops the multicaster.
        /// </summary>
        public virtual void removeListener(Listener listener) {
            if (listener != null) {
                if (this.multicaster != null) {
                    this.multicaster.remove(listener);
                    if (this.multicaster.isEmpty()) {
                        this.multicaster = null;
                    }
                }
            }
        }

        /// <summary>
        /// The three overloads choose the Listener method by event type: point events go to
        /// occurred, finish events to registrationFinished and progress events to
        /// registrationProgress.
        /// </summary>
        private void raiseEvent(PointEvent e) {
            if (this.multicaster != null) {
                foreach (var l in this.multicaster.invocations()) {
                    ((Listener)l).occurred(e);
                }
            }
        }

        private void raiseEvent(RegistrationEvent e) {
            if (this.multicaster != null) {
                foreach (var l in this.multicaster.invocations()) {
                    ((Listener)l).registrationFinished(e);
                }
            }
        }

        private void raiseEvent(RegistrationProgressEvent e) {
            if (this.multicaster != null) {
                foreach (var l in this.multicaster.invocations()) {
                    ((Listener)l).registrationProgress(e);
                }
            }
        }

        /// <summary> 
        /// Get the next available point identifier.
        /// </summary>
        /// <param name="pointList">The list of points containing point ids.
        /// </param>
        /// <returns>The point id.
        /// </returns>
        ///
        private java.lang.Integer getNewPointId(TreeMap pointList) {
            // Returns the lowest id not yet used, counting from 1, by walking the sorted keys
            // until one skips past the counter. Example: keys 1, 2, 4 give 3; keys 1, 2, 3 give 4;
            // keys 2, 3 give 1; an empty map gives 1.
            int newId = 1;
            Iterator iter = pointList.keySet().iterator();
            while (iter.hasNext()) {
                java.lang.Integer key = (java.lang.Integer)iter.next();
                if (key.intValue() > newId) {
                    break;
                }
                newId++;
            }
            return new java.lang.Integer(newId);
        }

        /// <summary> 
        /// Set whether or not the two respective points are selected on their
        /// respective viewer.
        /// </summary>
        /// <param name="id">The point identifier of the pair.
        /// </param>
        ///
        private void setPaired(java.lang.Integer id) {
            // A pair is complete only when both lists hold the id. Both points get the same flag,
            // and a missing side is skipped.
            RegistrationPoint referencePoint = getPoint(this.referencePointList, id.intValue());
            RegistrationPoint homologousPoint = getPoint(this.homologousPointList, id.intValue());
            bool paired = referencePoint != null && homologousPoint != null;
            if (referencePoint != null) {
                referencePoint.setPaired(paired);
            }
            if (homologousPoint != null) {
                homologousPoint.setPaired(paired);
            }
        }

        /// <param name="pointList">The list of points in which to find the first matching
        /// id.  The first match is returned.
        /// </param>
        /// <param name="id">The identifier of the point to find.
        /// </param>
        /// <returns>The point or null if none found.
        /// </returns>
        private RegistrationPoint getPoint(TreeMap pointList, int id) {
            // Linear scan over the keys, compared by int value. It returns null when no key
            // matches.
            Iterator iter = pointList.keySet().iterator();
            while (iter.hasNext()) {
                java.lang.Integer key = (java.lang.Integer)iter.next();
                if (key.intValue() == id) {
                    return (RegistrationPoint)pointList.get(key);
                }
            }
            return null;
        }

        /// <summary> 
        /// Returns the ids of all reference and homologous points in ascending order.
        /// </summary>
        ///
        private TreeSet getAllPointIds() {
            // Union of both key sets in ascending order. A homologous id is added only when the
            // reference list lacks it.
            TreeSet ids = new TreeSet();
            ids.addAll(this.referencePointList.keySet());
            Iterator iter = this.homologousPointList.keySet().iterator();
            while (iter.hasNext()) {
                java.lang.Integer id = (java.lang.Integer)iter.next();
                if (getPoint(this.referencePointList, id.intValue()) == null) {
                    ids.add(id);
                }
            }
            return ids;
        }

        /// <summary>
        /// Reads the third line of a schedule file and takes its seventh space-separated field as a
        /// number truncated to int, so a field of 4.7 gives 4. The reader is closed even when
        /// reading or parsing throws, and the exception then propagates.
        /// </summary>
        private int getNumberOfPoints(File scheduleFile) {
            int numPoints = 3;
            FileReader reader = new FileReader(scheduleFile);
            BufferedReader bufferedReader = new BufferedReader(reader);
            try {
                string line = bufferedReader.readLine();
                line = bufferedReader.readLine();
                line = bufferedReader.readLine();
                string[] values = splitLine(line);
                numPoints = (int)java.lang.Double.parseDouble(values[6]);
            } finally {
                bufferedReader.close();
            }
            return numPoints;
        }

        public virtual int getnumRegPoints() {
            int points = this.numRegPoints;
            return points;
        }

        /// <summary> 
        /// An interface for listening to the events of this type of Bundle.
        /// </summary>
        ///
        public interface Listener : java.util.EventListener {
            /// <summary>
            /// Callbacks raised by this manager: point changes, the end of a run with its success
            /// flag and message, and each progress step.
            /// </summary>
            void occurred(PointEvent e);
            void registrationFinished(RegistrationEvent e);
            void registrationProgress(RegistrationProgressEvent e);
        }

        /// <summary>
        /// Internal callback that a RegistrationSliceStack fires once after building its
        /// SliceStack.
        /// </summary>
        private interface SliceStackListener : java.util.EventListener {
            void created(SliceStackEvent e);
        }

        /// <summary>
        /// Ends a run in either outcome. The flag takes the result, every held stack is released
        /// and nulled, and listeners get a RegistrationEvent carrying the message, which is null on
        /// success.
        /// </summary>
        private void endRegistration(bool succeeded, string errorMessage) {
            this.registrationAvailable = succeeded;
            if (ssRef != null) {
                ssRef.releaseSliceStack();
                ssRef = null;
            }
            if (ssHom != null) {
                ssHom.releaseSliceStack();
                ssHom = null;
            }
            if (ssReg != null) {
                ssReg.releaseSliceStack();
                ssReg = null;
            }
            this.raiseEvent(new RegistrationEvent(this, succeeded, errorMessage));
        }

        /// <summary> 
        /// Reset the registration engine and stop reregistration
        /// </summary>
        ///
        public virtual void resetRegistration() {
            // Works like endRegistration but raises no event: the stacks are released, the cluster
            // is cleared and results become unavailable.
            if (ssRef != null) {
                ssRef.releaseSliceStack();
                ssRef = null;
            }
            if (ssHom != null) {
                ssHom.releaseSliceStack();
                ssHom = null;
            }
            if (ssReg != null) {
                ssReg.releaseSliceStack();
                ssReg = null;
            }
            this.registrationDataCluster.clear();
            this.registrationAvailable = false;
        }

        /// <summary> 
        /// Load points from the first persistence pin that supports loading, or
        /// from the file system if there is none.
        /// </summary>
        /// 
        public virtual void loadPoints() {
            // Clears the current points first, which already raises an empty PointsChangedEvent.
            // Only the first persistence pin that supports loading is tried, even when it returns
            // nothing. The file system is read only when no pin supports loading.
            RegistrationManager originBase = this;
            //remove current points
            this.clearPoints();
            bool useFileSystem = true;
            java.util.List persistencePins = this.port(PERSISTENCE).pins();
            if (persistencePins.size() > 0) {
                string[] series = originBase.getSeriesUIDs();
                int pointIdLength = this.pointsIdentifier.Length;
                int seriesLength = series.Length;
                // Example: identifier segments data, registration and points plus UIDs A and B
                // give the five ids data, registration, points, A and B. The reference UID is also
                // passed on its own.
                int numId = pointIdLength + seriesLength;
                string[] ids = new string[numId];
                java.lang.System.arraycopy(this.pointsIdentifier, 0, ids, 0, pointIdLength);
                java.lang.System.arraycopy(series, 0, ids, pointIdLength, seriesLength);
                java.util.ListIterator iter = persistencePins.listIterator();
                while (iter.hasNext()) {
                    Pin pin = (Pin)iter.next();
                    Persistence persistence = (Persistence)pin.wire();
                    if (persistence != null && persistence.isLoadSupported()) {
                        this.logger.info("Attempting to load registration points from persistence pin [" + pin.name() + "].");
                        DataSet loaded = persistence.load(ids, series[0]);
                        if (loaded != null) {
                            // process load
                            if (loaded.contains(Model.point)) {
                                this.logger.info("Found points in persistence pin [" + pin.name() + "], using.");
                                SequenceAttribute points = (SequenceAttribute)loaded.get(Model.point);
                                for (int index = 0; index < points.size(); index++) {
                                    DataSet pointDataSet = points.get(index);
                                    // Each loaded point goes to the viewer named by its type.
                                    // Unknown types are logged and skipped.
                                    string type = pointDataSet.getStringAt(Model.Point.type, 0, "");
                                    Viewer viewer = null;
                                    if (REFERENCE_SUFFIX.Equals(type)) {
                                        viewer = this.referenceViewer;
                                    } else if (HOMOLOGOUS_SUFFIX.Equals(type)) {
                                        viewer = this.homologousViewer;
                                    }
                                    if (viewer != null) {
                                        RegistrationPoint point = new RegistrationPoint(viewer);
                                        double x = pointDataSet.getDoubleAt(Model.Point.vector, 0);
                                        double y = pointDataSet.getDoubleAt(Model.Point.vector, 1);
                                        double z = pointDataSet.getDoubleAt(Model.Point.vector, 2);
                                        lornevia.toolkit.utility.Vector vector = new lornevia.toolkit.utility.Vector(x, y, z);
                                        point.setPoint(vector);
                                        // A stored id is kept. A point without one receives the
                                        // lowest free id in addPoint.
                                        if (pointDataSet.contains(Model.Point.id)) {
                                            int id = pointDataSet.getIntAt(Model.Point.id, 0);
                                            point.setId(new java.lang.Integer(id));
                                        }
                                        // The private overload bypasses the numRegPoints limit and
                                        // raises no per-point event, because one
                                        // PointsChangedEvent follows at the end.
                                        originBase.addPoint(point, false);
                                        point.updatePointLocation();
                                    } else {
                                        this.logger.warning("Persistence pin [" + pin.name() + "] contained unknown point type: " + type + ".");
                                    }
                                }
                            } else {
                                this.logger.warning("Persistence pin [" + pin.name() + "] contained no points.");
                            }
                        }
                        // Set even when the pin returned null or no points, so the file system is
                        // not consulted in that case.
                        useFileSystem = false;
                        break;
                    }
                }
            }
            if (useFileSystem) {
                //no persistence pin supports loading, so check the file system
                string path = originBase.getFileName(REFERENCE_SUFFIX);
                //load reference
                originBase.loadPoints(path, this.referenceViewer);
                //load homologous
                path = originBase.getFileName(HOMOLOGOUS_SUFFIX);
                originBase.loadPoints(path, this.homologousViewer);
            }
            // Listeners get the ids of all loaded points from both lists in ascending order.
            originBase.raiseEvent(new PointsChangedEvent(this, originBase.getAllPointIds()));
        }

        /// <summary> 
        /// Save the reference and homologous points to the persistence pins, or to
        /// the file system if no pin supports saving.
        /// </summary>
        /// 
        public virtual void savePoints() {
            RegistrationManager originBase = this;
            // Saving needs both lists to be non-empty; otherwise nothing is written.
            if (this.referencePointList.size() == 0 || this.homologousPointList.size() == 0) {
                //nothing to save...skipping	
                return;
            }
            bool useFileSystem = true;
            java.util.List persistencePins = this.portal.port(PERSISTENCE).pins();
            if (persistencePins.size() > 0) {
                // One data set holds every point as a child with its type, three vector components
                // and an optional id, reference points first.
                DataSet dataSet = ContextBroker.infospace().createDataSet(lornevia.data.Config.Element);
                // add the reference points
                object[] reference = this.referencePointList.values().toArray();
                for (int index = 0; index < reference.Length; index++) {
                    DataSet point = ContextBroker.infospace().createDataSet(Model.Point.Name);
                    point.set(Model.Point.type, REFERENCE_SUFFIX);
                    RegistrationPoint regPoint = (RegistrationPoint)reference[index];
                    lornevia.toolkit.utility.Vector vector = regPoint.getPoint();
                    point.setAt(Model.Point.vector, 0, vector.x());
                    point.setAt(Model.Point.vector, 1, vector.y());
                    point.setAt(Model.Point.vector, 2, vector.z());
                    java.lang.Integer id = regPoint.getId();
                    if (id != null) {
                        point.setAt(Model.Point.id, 0, id.intValue());
                    }
                    dataSet.add(Model.point, point);
                }
                // add the homologous points
                object[] homologous = this.homologousPointList.values().toArray();
                for (int index = 0; index < homologous.Length; index++) {
                    DataSet point = ContextBroker.infospace().createDataSet(Model.Point.Name);
                    point.set(Model.Point.type, HOMOLOGOUS_SUFFIX);
                    RegistrationPoint regPoint = (RegistrationPoint)homologous[index];
                    lornevia.toolkit.utility.Vector vector = regPoint.getPoint();
                    point.setAt(Model.Point.vector, 0, vector.x());
                    point.setAt(Model.Point.vector, 1, vector.y());
                    point.setAt(Model.Point.vector, 2, vector.z());
                    java.lang.Integer id = regPoint.getId();
                    if (id != null) {
                        point.setAt(Model.Point.id, 0, id.intValue());
                    }
                    dataSet.add(Model.point, point);
                }
                string[] series = originBase.getSeriesUIDs();
                int pointIdLength = this.pointsIdentifier.Length;
                int seriesLength = series.Length;
                int numId = pointIdLength + seriesLength;
                string[] ids = new string[numId];
                java.lang.System.arraycopy(this.pointsIdentifier, 0, ids, 0, pointIdLength);
                java.lang.System.arraycopy(series, 0, ids, pointIdLength, seriesLength);
                java.util.ListIterator iter = persistencePins.listIterator();
                // Unlike loading, every pin that supports saving receives the data. A failed save
                // is logged and still counts as handled by persistence.
                while (iter.hasNext()) {
                    Pin pin = (Pin)iter.next();
                    Persistence persistence = (Persistence)pin.wire();
                    if (persistence != null && persistence.isSaveSupported()) {
                        this.logger.info("Saving registration points to persistence pin [" + pin.name() + "].");
                        if (!persistence.save(ids, series[0], dataSet)) {
                            //report error
                            this.logger.error("Could not save registration points to persistence pin [" + pin.name() + "].");
                        }
                        useFileSystem = false;
                    }
                }
            }
            // Files are written when no pin supports saving, or in addition to the pins when
            // saveTestPointsData is set.
            if (useFileSystem || this.saveTestPointsData) {
                //use the file system if no persistence pin saved the points or test data is wanted
                //initialize the regPointsDir.
                lock (typeof(RegistrationManager)) {
                    // The lock on the type and the static flag make this folder check run once per
                    // process. File.mkdir creates only the last folder level.
                    if (!pointsDirInitialized) {
                        File dir = new File(this.registrationPointsDir);
                        if (!dir.exists()) {
                            dir.mkdir();
                        }
                        pointsDirInitialized = true;
                    }
                }
                // Reference and homologous points go to separate files named by getFileName.
                string filePath = originBase.getFileName(REFERENCE_SUFFIX);
                originBase.savePoints(filePath, this.referencePointList.values().toArray());
                filePath = originBase.getFileName(HOMOLOGOUS_SUFFIX);
                originBase.savePoints(filePath, this.homologousPointList.values().toArray());
            }
        }

        /// <summary> 
        /// Returns the string file path to the registration directory.
        /// </summary>
        ///
        public virtual string getRegistrationDirectory() {
            string dir = this.registrationDir;
            return dir;
        }

        /// <summary> 
        /// Returns the file names of the available registration schedules.
        /// </summary>
        ///
        /// <returns>The string list of schdules filenames
        /// </returns>
        public virtual string[] getSchedules() {
            // Returns the array itself, so callers share it. It is null when the schedules folder
            // was missing at construction.
            string[] files = schedules;
            return files;
        }

        /// <summary>
        /// Values for the pointStrategy setting. The model attribute defaults to 0, which is
        /// extentsCentroid.
        /// </summary>
        public class PointStrategy {
            public const int extentsCentroid = 0;
            public const int momentCentroid = 1;
        }

        /// <summary>
        /// Common base of the three point events, so the single occurred callback receives them
        /// all.
        /// </summary>
        public abstract class PointEvent : java.util.EventObject {
            public PointEvent(object source) : 
                    base(source) {
            }
        }

        /// <summary>
        /// Raised by addPoint when sending is enabled, carrying the id assigned to the new point.
        /// </summary>
        public class PointAddedEvent : PointEvent {
            private java.lang.Integer id;

            /// <summary> 
            /// Constructs a new <code>PointAddedEvent</code> for the given id.
            /// </summary>
            /// <param name="source">The <code>RegistrationManager</code> that constructed
            /// this event.
            /// </param>
            /// <param name="id">The id of the point added.
            /// </param>
            ///
            public PointAddedEvent(object source, java.lang.Integer id) : 
                    base(source) {
                this.id = id;
            }

            /// <summary> 
            /// Returns the id associated with this even.
            /// </summary>
            /// <returns>The id.
            /// </returns>
            /// 
            public virtual java.lang.Integer pointId() {
                java.lang.Integer id = this.id;
                return id;
            }
        }

        /// <summary>
        /// Raised by removePoint once neither list holds the id.
        /// </summary>
        public class PointRemovedEvent : PointEvent {
            private java.lang.Integer id;

            /// <summary> 
            /// Constructs a new <code>PointRemovedEvent</code> for the given id.
            /// </summary>
            /// <param name="source">The <code>RegistrationManager</code> that constructed
            /// this event.
            /// </param>
            /// <param name="id">The id of the point removed.
            /// </param>
            ///
            public PointRemovedEvent(object source, java.lang.Integer id) : 
                    base(source) {
                this.id = id;
            }

            /// <summary> 
            /// Returns the id associated with this even.
            /// </summary>
            /// <returns>The id.
            /// </returns>
            /// 
            public virtual java.lang.Integer pointId() {
                java.lang.Integer id = this.id;
                return id;
            }
        }

        public class PointsChangedEvent : PointEvent {
            /// <summary>
            /// The set is stored as given, not copied. clearPoints passes an empty set, and
            /// loadPoints passes all current ids.
            /// </summary>
            public TreeSet ids;

            /// <summary> 
            /// Constructs a new <code>PointsChangedEvent</code> for the given ids.
            /// </summary>
            /// <param name="source">The <code>RegistrationManager</code> that constructed
            /// this event.
            /// </param>
            /// <param name="ids">The list of ids.
            /// </param>
            ///
            public PointsChangedEvent(object source, TreeSet ids) : 
                    base(source) {
                this.ids = ids;
            }

            /// <summary> 
            /// Returns a list of all point ids associated with this even.
            /// </summary>
            /// <returns>The set of ids.
            /// </returns>
            /// 
            public virtual TreeSet pointIds() {
                TreeSet ids = this.ids;
                return ids;
            }
        }

        /// <summary>
        /// Outcome of a run: the success flag and, for failures reported by startRegistration, a
        /// localized message. The message is null on success.
        /// </summary>
        public class RegistrationEvent : java.util.EventObject {
            private string errorMessage;
            private bool hasSucceeded;

            public RegistrationEvent(object source, bool succeeded, string errorMessage) : 
                    base(source) {
                this.errorMessage = errorMessage;
                this.hasSucceeded = succeeded;
            }

            public virtual string getErrorMessage() {
                string message = this.errorMessage;
                return message;
            }

            public virtual bool succeeded() {
                return this.hasSucceeded;
            }
        }

        /// <summary>
        /// Sent after each progress step. During an asynchronous run, total is 3 and count rises
        /// from 1 to 3.
        /// </summary>
        public class RegistrationProgressEvent : java.util.EventObject {
            private int total;
            private int count;

            /// <summary> 
            /// Constructs a new <code>RegistrationProgressEvent</code> with the specified
            /// <code>total</code> of steps and current <code>count</code>
            /// </summary>
            /// <param name="total">The total number of steps.
            /// </param>
            /// <param name="count">The number of steps, which have already been performed.
            /// </param>
            ///
            public RegistrationProgressEvent(object source, int total, int count) : 
                    base(source) {
                this.total = total;
                this.count = count;
            }

            /// <summary> 
            /// Gets the total number of steps in the procedure.
            /// </summary>
            /// <returns>The total number of steps.
            /// </returns>
            ///
            public virtual int getTotal() {
                int t = this.total;
                return t;
            }

            /// <summary> 
            /// Gets the number of steps done.
            /// </summary>
            /// <returns>The number of steps, which have already been done. This number
            /// can be less or equal to <code>getTotal()</code> value.
            /// </returns>
            ///
            public virtual int getCount() {
                return this.count;
            }
        }

        public interface RegisteredSeriesListener : java.util.EventListener {
            void seriesCreated(DataNode series);
        }

        /// <summary>
        /// Its source is the RegistrationSliceStack that has just built its SliceStack.
        /// </summary>
        private class SliceStackEvent : java.util.EventObject {
            public SliceStackEvent(object source) : 
                    base(source) {
            }
        }

        /// <summary>
        /// Loads the infoset XML once, in its static initializer. tag maps an attribute name to its
        /// numeric tag, and Model uses it for each of its attribute constants.
        /// </summary>
        public sealed class Infoset {
            public const string prefix = "registrationmanager";

            public static readonly lornevia.data.model.Infoset instance = lornevia.data.xml.XmlInfoset.load(java.lang.Class.FromType(typeof(RegistrationManager)), prefix, "RegistrationManagerInfoset.xml");

            public static int tag(string name) {
                int tag = instance.getAttributeDefinition(name).getTag();
                return tag;
            }

            /// <summary> 
            /// Dummy method so that we can force the static constructor to run
            /// if it has not done so already
            /// </summary>
            public static void init() {
            }
        }

        public sealed partial class Model {
            /// <summary>
            /// Names and tags of the settings DataSet, resolved from the infoset when Model is
            /// first used.
            /// </summary>
            public static readonly string Name = Infoset.prefix + ":RegistrationManager";

            // int: This attribute hold the flag for fully automated registration
            public static readonly int fullyAutomated = Infoset.tag("fullyAutomated");

            // int: This attribute hold the flag for doing the registration from the homologous to the reference or the other way
            public static readonly int homologousToReference = Infoset.tag("homologousToReference");

            // int: The selected strategy for point matching during registration
            public static readonly int pointStrategy = Infoset.tag("pointStrategy");

            public static readonly int centroidFactor = Infoset.tag("centroidFactor");

            // int: This attribute hold the flag to explicitlety save the relevant points data
            public static readonly int saveTestPointsData = Infoset.tag("saveTestPointsData");

            // Sequence of Model.Point
            public static readonly int point = Infoset.tag("point");

            /// <summary>
            /// Layout of each saved point record: a type string (Reference or Homologous), an
            /// optional integer id and a three-value vector.
            /// </summary>
            public sealed class Point {
                public static readonly string Name = Infoset.prefix + ":Point";
                public static readonly int type = Infoset.tag("type");
                public static readonly int id = Infoset.tag("id");
                public static readonly int vector = Infoset.tag("vector");
            }
        }

        /// <summary>
        /// Accepts every candidate data set, so the sentry keeps whatever model is set on it.
        /// </summary>
        private sealed class ModelQualifier : lornevia.data.model.DataDomainSentry.Qualifier {
            public bool belongs(lornevia.data.model.DataSet candidate, lornevia.data.model.DataSet parent) {
                return true;
            }
        }

        /// <summary>
        /// On connection, completes the model with Model.template, hands it to the sentry and
        /// copies the settings. homologousToReference defaults to true, fullyAutomated and
        /// saveTestPointsData default to false, and pointStrategy defaults to 0.
        /// </summary>
        private sealed class ModelPortListener : Portal.Listener {
            private readonly RegistrationManager outer;

            public ModelPortListener(RegistrationManager outer) {
                this.outer = outer;
            }

            public void connected(Pin pin) {
                DataSet m = (DataSet)pin.wire();
                if (m == null) {
                    return;
                }
                m.complete(Model.template());
                outer.model.setDataSet(m);
                // A flag is on only when the stored string equals true ignoring case: "TRUE"
                // enables it, while "yes" or "1" leaves it off.
                outer.homologousToReference = string.Equals(m.getStringAt(Model.homologousToReference, 0, "true"), "true", StringComparison.OrdinalIgnoreCase);
                outer.fullyAutomated = string.Equals(m.getStringAt(Model.fullyAutomated, 0, "false"), "true", StringComparison.OrdinalIgnoreCase);
                outer.pointStrategy = m.getIntAt(Model.pointStrategy, 0, 0);
                outer.saveTestPointsData = string.Equals(m.getStringAt(Model.saveTestPointsData, 0, "false"), "true", StringComparison.OrdinalIgnoreCase);
            }

            public void disconnected(Pin pin) {
                outer.model.setDataSet(null);
            }
        }

        /// <summary>
        /// Keeps the copied settings current. Each attribute change in the event is matched by tag
        /// and re-read from the sentry's data set with the same defaults as on connection; other
        /// changes are ignored.
        /// </summary>
        private sealed class ModelStateListener : lornevia.data.model.StateChangeListener {
            private readonly RegistrationManager outer;

            public ModelStateListener(RegistrationManager outer) {
                this.outer = outer;
            }

            public void occurred(object source, StateChangeEvent e) {
                for (int xx = 0; xx < e.size(); xx++) {
                    if (e.get(xx) is AttributeStateChange) {
                        AttributeStateChange asc = (AttributeStateChange)e.get(xx);
                        DataSet modelds = ((DataSentry)source).getDataSet();
                        if (asc.tag() == Model.fullyAutomated) {
                            outer.fullyAutomated = string.Equals(modelds.getStringAt(Model.fullyAutomated, 0, "false"), "true", StringComparison.OrdinalIgnoreCase);
                        } else if (asc.tag() == Model.homologousToReference) {
                            outer.homologousToReference = string.Equals(modelds.getStringAt(Model.homologousToReference, 0, "true"), "true", StringComparison.OrdinalIgnoreCase);
                        } else if (asc.tag() == Model.pointStrategy) {
                            outer.pointStrategy = modelds.getIntAt(Model.pointStrategy, 0, 0);
                        } else if (asc.tag() == Model.saveTestPointsData) {
                            outer.saveTestPointsData = string.Equals(modelds.getStringAt(Model.saveTestPointsData, 0, "false"), "true", StringComparison.OrdinalIgnoreCase);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Tracks the viewer wired to VIEWER1, which loadPoints uses as the target for reference
        /// points.
        /// </summary>
        private sealed class Viewer1PortListener : Portal.Listener {
            private readonly RegistrationManager outer;

            public Viewer1PortListener(RegistrationManager outer) {
                this.outer = outer;
            }

            public void connected(Pin pin) {
                outer.referenceViewer = (lornevia.imaging.viewer.Viewer)pin.wire();
            }

            public void disconnected(Pin pin) {
                outer.referenceViewer = null;
            }
        }

        /// <summary>
        /// Tracks the viewer wired to VIEWER2, which loadPoints uses as the target for homologous
        /// points.
        /// </summary>
        private sealed class Viewer2PortListener : Portal.Listener {
            private readonly RegistrationManager outer;

            public Viewer2PortListener(RegistrationManager outer) {
                this.outer = outer;
            }

            public void connected(Pin pin) {
                outer.homologousViewer = (lornevia.imaging.viewer.Viewer)pin.wire();
            }

            public void disconnected(Pin pin) {
                outer.homologousViewer = null;
            }
        }

        /// <summary>
        /// Tracks the reference input view. getPointList, getFileName and startRegistration all
        /// read it, so it must be connected before points are added, saved or registered.
        /// </summary>
        private sealed class Input1PortListener : Portal.Listener {
            private readonly RegistrationManager outer;

            public Input1PortListener(RegistrationManager outer) {
                this.outer = outer;
            }

            public void connected(Pin pin) {
                outer.referenceInputDataView = (DataView)pin.wire();
            }

            public void disconnected(Pin pin) {
                if (outer.referenceInputDataView != null) {
                    outer.referenceInputDataView = null;
                }
            }
        }

        /// <summary>
        /// Tracks the homologous input view, used the same way as the reference one and also by
        /// updateHomologousPoints.
        /// </summary>
        private sealed class Input2PortListener : Portal.Listener {
            private readonly RegistrationManager outer;

            public Input2PortListener(RegistrationManager outer) {
                this.outer = outer;
            }

            public void connected(Pin pin) {
                outer.homologousInputDataView = (DataView)pin.wire();
            }

            public void disconnected(Pin pin) {
                if (outer.homologousInputDataView != null) {
                    outer.homologousInputDataView = null;
                }
            }
        }

        /// <summary>
        /// Only logs pin changes, because loadPoints and savePoints read the current pins each time
        /// they run.
        /// </summary>
        private sealed class PersistencePortListener : Portal.Listener {
            private readonly RegistrationManager outer;

            public PersistencePortListener(RegistrationManager outer) {
                this.outer = outer;
            }

            public void connected(Pin pin) {
                outer.logger.debug("Persistence connected on pin [" + pin.name() + "].");
            }

            public void disconnected(Pin pin) {
                outer.logger.debug("Persistence disconnected from pin [" + pin.name() + "].");
            }
        }

        /// <summary>
        /// Called once by each slice stack of startRegistration. Every call counts a progress step,
        /// and a call that finds both stacks built starts doRegistration, so the second stack to
        /// finish starts the run.
        /// </summary>
        private sealed class SliceStackCreatedListener : SliceStackListener {
            private readonly RegistrationManager outer;

            public SliceStackCreatedListener(RegistrationManager outer) {
                this.outer = outer;
            }

            public void created(SliceStackEvent e) {
                outer.updateProgress();
                // when both ssRef and ssHom sliceStacks are created start the registration task
                if (outer.ssRef != null && outer.ssHom != null && outer.ssRef.getSliceStack() != null && outer.ssHom.getSliceStack() != null) {
                    outer.doRegistration();
                }
            }
        }

    }
}
