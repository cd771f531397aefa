/*
 * Loads studies over HTTP and shows them on the application's view page. An HttpGateway reports
 * back to this context: status drives a status strip that is added to the main window on first
 * use, error shows a dialog, and ready hands over the loaded cluster. After ready checks that all
 * studies belong to one patient, setupMarkups builds a data scope and a markup manager, wires the
 * series reviews to the view page's composers (directly or through the thumbnail bar, as
 * thumbnailMode says), and starts reading markups one series at a time. selectProtocol then picks
 * the 2D-MPR or 2D view. The composer lists, cache masters, cached presentation states, data scope
 * and markup manager are shared by these paths and by the inner listener classes; clear tears them
 * down again.
 */
namespace lornevia.application.telleren.net {
    using System;
    using System.Reflection;
    using System.Windows.Forms;
    using System.Drawing;
    using lornevia.application.imaging.viewpage;
    using lornevia.application.mirror.data;
    using lornevia.application.mirror.data.utilities;
    using lornevia.application.mirror.imaging;
    using lornevia.application.mirror.imaging.utilities;
    using lornevia.application.mirror.ui;
    using lornevia.application.mirror.ui.layercontrols;
    using lornevia.application.mirror.ui.viewingcontrols;
    using lornevia.application.telleren.net.imaging.utilities;
    using lornevia.application.telleren.ui.datadrop;
    using lornevia.application.ui.thumbnailbar;
    using lornevia.core;
    using lornevia.data;
    using lornevia.data.model;
    using lornevia.embryos.client.imaging;
    using lornevia.imaging;
    using lornevia.imaging.protocol;
    using lornevia.net.client;
    using lornevia.net.util;
    using lornevia.util;
    using lornevia.application.data.utilities;
    using lornevia.application.telleren.ui;
    using java.util;
    
    /// <summary>
    /// The HttpGateway built in the constructor gets this object as its keeper. The notification
    /// methods below (ready, status, error, confirm, cipher, current) report on and steer each
    /// load.
    /// </summary>
    [com.ms.vjsharp.cor.JavaInterfaces("1;lornevia/net/client/HttpGateway+Keeper;")]
    public class NetContext : lornevia.application.mirror.data.MirrorContext, lornevia.net.client.HttpGateway.Keeper {
        #region Fields
        
        /// <summary>
        /// view / 2Dmpr
        /// </summary>
        private static System.String view2DMPR = "#View.2Dmpr";
        
        /// <summary>
        /// view / 2D
        /// </summary>
        private static System.String view2D = "#View.2D";
        
        /// <summary>
        /// refers to the layout defined in composite protocol for composer1 - descriptor_c1
        /// </summary>
        private System.String singleLayout;
        
        /// <summary>
        /// refers to the layout defined in composite protocol for composer1 - descriptor_c2  (composer2 will be in the middle pane)
        /// </summary>
        private System.String dualLayout;
        
        /// <summary>
        /// True when there is an error status to display, and we don't want to overwrite the display until user reads it.
        /// </summary>
        private bool errorStatus;
        
        /// <summary>
        /// It holds HttpCacheMaster objects
        /// Used for sending cancel messages.
        /// </summary>
        private java.util.Set cacheMasters;
        
        /// <summary>
        /// HttpGateway instance
        /// </summary>
        public readonly lornevia.net.client.HttpGateway gateway;
        
        /// <summary>
        /// ViewPage object that holds protocol composer and other views
        /// </summary>
        [com.ms.vjsharp.cor.JavaFlags(0)]
        public lornevia.application.imaging.viewpage.ViewPage viewPage;
        
        /// <summary>
        /// Markup Manager that has enclosure read and write methods
        /// </summary>
        private NetMarkupManager markupMgr;
        
        /// <summary>
        /// Recreated by setupMarkups for each load and fed every series review. Each connected
        /// composer's "TransientBulkDataScope" pin is wired to it, and cacheMPRPresentationStates
        /// saves merged presentation states through it.
        /// </summary>
        private lornevia.embryos.client.imaging.TransientBulkDataScope dataScope;
        
        /// <summary>
        /// The LayerControls object last found on the view page objects port by
        /// updateLayerControls. saveMarkups(bool) has it unselect all graphics before saving.
        /// </summary>
        private lornevia.application.mirror.ui.layercontrols.LayerControls layerControls;
        
        /// <summary>
        /// Every composer that getComposers has ever seen; entries are only added here. The
        /// disconnecting branch of connectInputToProtocol(bool) and updateThumbnails walk this
        /// list, so composers that have dropped out of the current list are still reached.
        /// </summary>
        private java.util.ArrayList allComposers;
        
        /// <summary>
        /// The view page's current composers, sorted by the numeric suffix of their name.
        /// getComposers rebuilds it, and ObjectsPortListener empties it when the port disconnects.
        /// </summary>
        private java.util.List composers;
        
        /// <summary>
        /// Thumbnail bar fed with one StackDataView per series in thumbnail mode. Its input is
        /// cleared before it is looked up again.
        /// </summary>
        private lornevia.application.ui.thumbnailbar.ThumbnailBarCLR thumbnailBarCLR;
        
        /// <summary>
        /// Data drop whose model is watched through dataDropModelSink, so that a change of
        /// selection runs updateThumbnails. The listener is taken off the old data drop before a
        /// new one is looked up, so it is never attached to two at once.
        /// </summary>
        private lornevia.application.telleren.ui.datadrop.DataDropCLR dataDropCLR;
        
        /// <summary>
        /// Read once, from the "ThumbnailMode" preference (default false). It chooses between the
        /// thumbnail bar and direct protocol wiring in clear, setupMarkups and ObjectsPortListener.
        /// </summary>
        private bool thumbnailMode;
        
        /// <summary>
        /// Maps a series node to the presentation state node the markup manager made for it when
        /// the series left a composer in thumbnail mode. saveMarkups writes and then empties it;
        /// clear also empties it.
        /// </summary>
        private java.util.HashMap cachedPresentationStates;
        
        /// <summary>
        /// The "LayerControlsCLR" component of each composer, each one added only once.
        /// </summary>
        private java.util.ArrayList layerControlsList;
        
        /// <summary>
        /// Number of series in the current load, counted by setupMarkups. markupRead compares the
        /// manager's read count against it.
        /// </summary>
        private int seriesCount;
        
        /// <summary>
        /// Queue of series whose markups are still to be read. Each read removes the head.
        /// </summary>
        private java.util.ArrayList seriesList;
        
        /// <summary>
        /// Re-entry guard for clear. It is set back to false after the guarded block, whether or
        /// not that block ran.
        /// </summary>
        [com.ms.vjsharp.cor.JavaFlags(0)]
        public bool clearing;
        
        /// <summary>
        /// Set by ready and cleared when validation fails. While it is false, status shows no text
        /// and an empty bar.
        /// </summary>
        [com.ms.vjsharp.cor.JavaFlags(0)]
        public bool valid;
        
        /// <summary>
        /// True only while the error dialog is open. Further error calls in that time return at
        /// once, so only one dialog shows.
        /// </summary>
        [com.ms.vjsharp.cor.JavaFlags(0)]
        public bool errorDisplayed;
        
        /// <summary>
        /// True between start and stop. inProgress reports it, and loaded acts only while it is
        /// set.
        /// </summary>
        private bool loading;
        
        /// <summary>
        /// Connect this to the application's data drop
        /// </summary>
        private readonly lornevia.data.model.StateChangeListener dataDropModelSink;
        
        /// <summary>
        /// Connect viewpage objects port (datadrop)
        /// </summary>
        private lornevia.core.Portal.Listener viewpageObjectsPortSink;
        
        /// <summary>
        /// Connect this to the Viewpage composites in order to update the protocol default layouts
        /// </summary>
        private readonly lornevia.data.model.StateChangeListener viewpageModelSink;

        /// <summary>
        /// Created lazily by addStatusBar. Every path that touches the label or the progress bar
        /// first checks statusStrip1 for null.
        /// </summary>
        private System.Windows.Forms.StatusStrip statusStrip1;
        private System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabel;
        private System.Windows.Forms.ToolStripProgressBar toolStripProgressBar;

        /// <summary>
        /// Where this context is bound: the data backbone of the application.
        /// </summary>
        public const System.String PATH = "@Application.DataBackbone";

        /// <summary>
        /// Tags of the markups (presentation states) as this context reads and writes them: the
        /// graphic annotations, the graphic layers, the layer id ("layer@user") that names who drew
        /// a layer, and the graphics of an annotation with their lesion number.
        /// </summary>
        public const int GRAPHIC_ANNOTATION = lornevia.data.dicom.Dicom.GraphicAnnotationSequence;
        public const int GRAPHIC_LAYER = lornevia.data.dicom.Dicom.GraphicLayerSequence;
        public const int GRAPHIC_CREATED_BY = lornevia.data.dicom.Dicom.graphicLayer;
        public const int MEASUREMENT_GROUP = lornevia.data.dicom.Dicom.GraphicObjectSequence;
        public const int LESION_NUMBER = lornevia.data.dicom.Dicom.graphicNumber;

        /// <summary>
        /// The measurements saved with a markup: their sequence, and the type and values of each.
        /// </summary>
        public const int MEASUREMENT = lornevia.application.mirror.ui.measurecontrols.MeasureControls.Model.measurementSequence;
        public const int MEASUREMENT_TYPE = lornevia.application.mirror.ui.measurecontrols.MeasureControls.Model.measurementType;
        public const int MEASUREMENT_VALUE = lornevia.application.mirror.ui.measurecontrols.MeasureControls.Model.measurmentValue;

        /// <summary>
        /// Image ID, which a lock-step view sets on each of its images to the name of the input pin
        /// the image was reflected from.
        /// </summary>
        public const int ACQUIRED_VIEW = lornevia.data.dicom.Dicom.imageId;

        public const int SERIES_DESCRIPTION = lornevia.data.dicom.Dicom.SeriesDescription;
        public const int OPERATORS = lornevia.data.dicom.Dicom.operatorsName;

        /// <summary>
        /// The value of a hidden graphic annotation.
        /// </summary>
        public const System.String NO = "N";

        /// <summary>
        /// What the server lets the current user do with the markups, published by setUser.
        /// </summary>
        private bool writable;
        /// <summary>
        /// writable comes from getWritable(user), while readable comes from getReadable("*"), not
        /// from the user. updateUserPermissions() turns both into the role manager's four
        /// measurement flags.
        /// </summary>
        private bool readable;

        #endregion Fields
        #region Constructors

        /// <summary>
        /// Creates the gateway, which loads the studies from the server with this context as its
        /// keeper, and opens the requestor that takes the load requests ("?host=..&uid=..") on the
        /// local address of its preferences (http.address, http.port) and hands them to the
        /// gateway.
        /// </summary>
        public NetContext() : base() {
            cacheMasters = new java.util.HashSet();
            cachedPresentationStates = new java.util.HashMap();
            allComposers = new java.util.ArrayList();
            composers = new java.util.ArrayList(2);
            layerControlsList = new java.util.ArrayList();
            seriesList = new java.util.ArrayList();
            // The three listeners are created once and reused. This lets
            // connectInputToThumbnailBar remove from an old data drop the same instance it added.
            dataDropModelSink = new NetContext.DataDropModelListener(this);
            viewpageObjectsPortSink = new NetContext.ObjectsPortListener(this);
            viewpageModelSink = new NetContext.ViewPageModelListener(this);
            // Preference keyed by this class. It is read only here, so changing it needs a new
            // context.
            thumbnailMode = lornevia.util.Preference.getBoolean(java.lang.Class.FromType(typeof(NetContext)), "ThumbnailMode", false);
            // The gateway is built before the requestor, because the requestor is handed the
            // gateway.
            gateway = new lornevia.net.client.HttpGateway(this);
            java.lang.Class requestor = java.lang.Class.FromType(typeof(lornevia.embryos.client.data.HttpRequestor));
            try {
                new lornevia.embryos.client.data.HttpRequestor(gateway).open(new java.net.InetSocketAddress(lornevia.util.Preference.getString(requestor, "http.address", "127.0.0.1"), lornevia.util.Preference.getInt(requestor, "http.port", 4478)));
            }
            catch (java.io.IOException e) {
                // An IOException while opening is only logged, so the context is still built,
                // without a requestor.
                logger().error("No requestor: " + e.getMessage());
            }
        }

        #endregion Constructors
        #region Methods
        
        /// <summary>
        /// Always returns a new, empty DataCluster; the infospace argument is not used.
        /// </summary>
        [com.ms.vjsharp.cor.JavaFlags(4)]
        protected override lornevia.data.DataCluster newDataCluster(lornevia.data.model.Infospace infospace) {
            // locals
            lornevia.data.DataCluster dataCluster = new lornevia.data.DataCluster();
            
            return dataCluster;
        }
        
        public override void  clear() {
            // doMask is always true, so the test below amounts to thumbnailMode: thumbnail mode
            // disconnects through the thumbnail bar, otherwise the composers are disconnected
            // directly.
            bool doMask = true;
            logger().debug("clear");
            if (!clearing) {
                clearing = true;
                // Dropping errorStatus lets status texts overwrite the label again after a reset.
                errorStatus = false;
                if (statusStrip1 == null)
                    addStatusBar();
                base.clear();
                cacheMasters.clear();
                cachedPresentationStates.clear();
                if (thumbnailMode == doMask)  {
                    this.connectInputToThumbnailBar(false);
                }
                else  {
                    this.connectInputToProtocol(false);
                }
                // A single space is passed as the user, while ready passes an empty string. Both
                // go through setUser, which also refreshes the permissions.
                this.setUser(" ");
                this.toolStripStatusLabel.Text = "";
                this.toolStripProgressBar.Value = 0;
                // Viewers stay blanked until a later load completes through loaded.
                this.setBlanking(true);
                clearData();
            }
            // Reset outside the if, so the flag is false whenever a call returns.
            clearing = false;
        }
        
        /// <summary> Notification that metadata querying and extraction was successful.
        /// Notification object used as loadHTML returns.
        /// 
        /// </summary>
        /// <param name="cluster">content of outermost DataCluster content, ready
        /// for image extraction.
        /// 
        /// @see DataCluster
        /// </param>
        public virtual void  ready(lornevia.data.DataCluster cluster) {
            logger().debug("ready");
            // Resets the user and permissions before the new data is added. The real user is set
            // later by markupRead, once all markups are read.
            this.setUser("");
            valid = true;
            // The cluster is registered under its own string form.
            addData(((lornevia.data.DataSource)cluster).ToString(), cluster, true);
            // Only data from one patient goes on. Otherwise validateDataSelection has already
            // shown an error, and clear resets the context with valid set to false.
            if (this.validateDataSelection()) {
                logger().debug("ready -dataValidated");
                this.setupMarkups();
                this.selectProtocol();
            }
            else  {
                valid = false;
                clear();
            }
        }
        
        /// <summary> Notification that HTML reading has made progress.
        /// 
        /// </summary>
        /// <param name="status">current status (phase) of HTTP transaction.
        /// </param>
        /// <param name="count">count of Data elements completed so far.
        /// </param>
        /// <param name="total">total count of Data elements to complete.
        /// 
        /// @see lornevia.data.DataStatus
        /// </param>
        public virtual void  status(lornevia.net.util.DataStatus status, int count, int total) {
            // The status bar goes into the main window at the first use; the context is created
            // before the main window.
            if (statusStrip1 == null)
                addStatusBar();
            
            // Once the progress bar is disposed (the main window is closing), progress is ignored.
            if (this.toolStripProgressBar.IsDisposed) { // are we shutting down?
                return;
            }

            string statusString = status.ToString();
            // While the load is not valid, text and counts are zeroed. With count = total = 0 this
            // also reaches loaded, which acts only while a load is in progress.
            if (!valid) {
                statusString = "";
                count = 0;
                total = 0;
            }
            // The maximum follows the reported total before Value is set. For example, count 3 of
            // total 10 shows a bar at 3/10.
            if (this.toolStripProgressBar.Maximum != total) {
                this.toolStripProgressBar.Maximum = total;
            }
            // An error text stays on the label until clear or the next ready resets errorStatus.
            if (!errorStatus && !this.toolStripStatusLabel.Text.Equals(statusString)) {
                this.toolStripStatusLabel.Text = statusString;
            }
            // A complete count stops the load and unblanks the viewers, but only the first time,
            // because stop clears the in-progress flag.
            if (count == total) {
                this.loaded();
            }
            // The colour is set back to blue on every call, so an error text left on screen turns
            // blue at the next report.
            this.toolStripStatusLabel.ForeColor = Color.Blue;
            this.toolStripProgressBar.Value = count;
        }
        
        /// <summary>
        /// Notification that an exception was caught when loading document.
        /// </summary>
        /// <param name="e"></param>
        public virtual void  error(java.lang.Exception e) {
            // Stops a second dialog while one is open.
            if (errorDisplayed) {
                return;
            }
            errorDisplayed = true;
            if (statusStrip1 == null)
                addStatusBar();
            String eMessage = e.getMessage();
            // A message that is null or empty is replaced by the exception's class name, so the
            // label and the dialog are never blank.
            if (eMessage == null || eMessage.Length == 0) {
                eMessage = com.ms.vjsharp.lang.ObjectImpl.getClass(e).getName();
            }
            lornevia.application.core.utilities.Log.getLogger(this).error("Error loading data: " + eMessage);
            // errorStatus keeps status from overwriting this red text.
            errorStatus = true;
            this.toolStripStatusLabel.ForeColor = Color.Red;
            this.toolStripStatusLabel.Text = eMessage;
            string title = getResourceString("ErrorLoadMsg");
            // Modal warning owned by the main window. errorDisplayed stays true until it is
            // closed.
            MessageBox.Show((IWin32Window)ContextBroker.bindToObject("@Application.MainWindow"), eMessage, title, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            errorDisplayed = false;
            // stop clears the in-progress flag, so loaded will not unblank, and the viewers
            // blanked by start stay blanked.
            stop();
        }
        
        /// <summary> Notification to cancel loads after user attempted cancel.
        /// 
        /// </summary>
        /// <returns> true if the application has confirmed the user's cancel, otherwise false.
        /// </returns>
        public virtual bool  confirm() {
            // Every cancel attempt is confirmed.
            return true;
        }
        
        [com.ms.vjsharp.cor.JavaFlags(4)]
        public override void  start() {
            base.start();
            // The load counts as in progress from here until stop, and the viewers are blanked
            // until loaded runs.
            loading = true;
            this.setBlanking(true);
        }
        
        public override bool  inProgress() {
            // The in-progress state is the local loading flag alone.
            bool inProgress = loading;
            return inProgress;
        }
        
        [com.ms.vjsharp.cor.JavaFlags(4)]
        public override void  stop() {
            // The flag is cleared before the base stop runs.
            loading = false;
            base.stop();
        }
        
        /// <summary>
        /// Called when all series have loaded.
        /// </summary>
        private void  loaded() {
            // Unblanking happens only when the load is still running, so a completed count after
            // an error or a stop changes nothing.
            if (this.inProgress()) {
                stop();
                this.setBlanking(false);
            }
        }
        
        /// <summary>
        /// Tests for a selectable cache master object into which the argument is a
        /// secure key request, and return its cipher attribute
        /// </summary>
        /// <param name="host">DataSet node for an A-Document.
        /// </param>
        /// <returns> String cipher, or else null if none found.
        /// </returns>
        public virtual System.String cipher(lornevia.data.model.DataSet host) {
            // Returns the first non-null cipher given by any cache master. The masters are held in
            // a HashSet, whose iteration order is not defined, so if several masters answer, which
            // one wins is not fixed.
            java.util.Iterator objects = cacheMasters.iterator();
            while (objects.hasNext()) {
                lornevia.net.client.TransientBulkCache.Master master = (lornevia.net.client.TransientBulkCache.Master)objects.next();
                System.String cipher = master.cipher(host);
                if (cipher != null) {
                    return cipher;
                }
            }
            return null;
        }
        
        /// <summary>
        /// Tests for current master request into which the argument is folded.
        /// </summary>
        /// <param name="host">DataSet node for an A-Document.
        /// </param>
        /// <returns> true if any secure request argument in the arg node.
        /// </returns>
        public virtual bool  current(lornevia.data.model.DataSet host) {
            // True as soon as any cache master says the host is current; false for an empty set.
            java.util.Iterator objects = cacheMasters.iterator();
            while (objects.hasNext()) {
                lornevia.net.client.TransientBulkCache.Master master = (lornevia.net.client.TransientBulkCache.Master)objects.next();
                if (master.current(host))
                    return true;
            }
            return false;
        }
        
        /// <summary>
        /// Runs on each data drop model change. It finds the series holding the first image of the
        /// data drop's current view, saves the states of what is on screen, and then shows that
        /// series in the selected composer.
        /// </summary>
        private void  updateThumbnails() {
            logger().debug("updateThumbnails ");
            if (dataDropCLR != null) {
                // The selected composer is matched against others by the name held in its model,
                // not by reference.
                lornevia.imaging.protocol.Composer selectedComposer = dataDropCLR.getCurrentComposer();
                System.String selectedComposerName = selectedComposer.getModel().getStringAt(lornevia.imaging.protocol.PresentationEngine.Model.Component.name, 0, "");
                lornevia.data.DataView selectedDataView = dataDropCLR.getCurrentDataView();
                lornevia.data.model.DataNode currentImage = selectedDataView.image(new lornevia.data.DataPoint(0));
                for (java.util.Iterator it = studies().iterator(); it.hasNext(); ) {
                    lornevia.application.mirror.data.Study study = (lornevia.application.mirror.data.Study)it.next();
                    for (java.util.Iterator it2 = study.series().iterator(); it2.hasNext(); ) {
                        lornevia.application.mirror.data.Series series = (lornevia.application.mirror.data.Series)it2.next();
                        lornevia.data.DataView dataView = (lornevia.data.DataView)series.review();
                        // check if there is an image for this series
                        if (dataView.contains(currentImage)) {
                            // save presentation state before updating thumbnail
                            for (int i = 0; i < allComposers.size(); i++) {
                                lornevia.imaging.protocol.Composer composer = (lornevia.imaging.protocol.Composer)allComposers.get(i);
                                System.String composerName = composer.getModel().getStringAt(lornevia.imaging.protocol.PresentationEngine.Model.Component.name, 0, "");
                                if (composerName.Equals(selectedComposerName)) {
                                    // Saves the MPR presentation state of each composer that
                                    // carries the selected composer's name.
                                    this.cacheMPRPresentationStates(composer);
                                }
                            }
                            // clear cached state for selected series
                            cachedPresentationStates.remove(series.node());
                            // cache previously displayed series
                            lornevia.data.model.DataNode displayedSeries = this.getDisplayedSeries(selectedComposer);
                            if (displayedSeries != null && displayedSeries != series.node()) {
                                // The series being replaced is cached, provided it differs from
                                // the incoming one.
                                this.cachePresentationStateSeries(displayedSeries);
                            }
                            // A 3D series goes to every known composer with the selected name; any
                            // other series goes only to the selected composer.
                            if (gateway.is3D(series.node())) {
                                for (int i = 0; i < allComposers.size(); i++) {
                                    lornevia.imaging.protocol.Composer composer = (lornevia.imaging.protocol.Composer)allComposers.get(i);
                                    System.String composerName = composer.getModel().getStringAt(lornevia.imaging.protocol.PresentationEngine.Model.Component.name, 0, "");
                                    if (composerName.Equals(selectedComposerName)) {
                                        connectInputToProtocol(true, dataView, composer);
                                    }
                                }
                            }
                            else {
                                connectInputToProtocol(true, dataView, selectedComposer);
                            }
                            
                            return;
                        }
                    }
                }
            }
        }
        
        public virtual HttpGateway getGateway() {
            HttpGateway gateway = this.gateway;
            return gateway;
        }
        
        private System.Object getDataDrop() {
            if (viewPage == null) {
                return null;
            }
            // The objects port's single pin carries a map of the view page's objects. The first
            // map value that is a DataDropCLR is returned, or null when there is no view page, no
            // pin or no match.
            if (viewPage.port("#ObjectsPort").count() > 0) {
                // There is exactly one pin within this portal
                java.util.Map objects = (java.util.Map)viewPage.port("#ObjectsPort").pin(0).wire();
                
                java.util.Iterator values = objects.values().iterator();
                while (values.hasNext()) {
                    System.Object obj = values.next();
                    if (obj is DataDropCLR) {
                        return obj;
                    }
                }
            }
            return null;
        }
        
        private System.Object getThumbnailBar() {
            if (viewPage == null) {
                return null;
            }
            // Same lookup as getDataDrop, this time for the ThumbnailBarCLR.
            if (viewPage.port("#ObjectsPort").count() > 0) {
                // There is exactly one pin within this portal
                java.util.Map objects = (java.util.Map)viewPage.port("#ObjectsPort").pin(0).wire();
                
                java.util.Iterator values = objects.values().iterator();
                while (values.hasNext()) {
                    System.Object obj = values.next();
                    if (obj is ThumbnailBarCLR) {
                        return obj;
                    }
                }
            }
            return null;
        }
        
        private java.util.List getComposers() {
            // Assigns a fresh list to the field on each call, and callers also store the result.
            composers = new java.util.ArrayList(2);
            if (viewPage == null) {
                return composers;
            }
            if (viewPage.port("#ObjectsPort").count() > 0) {
                // There is exactly one pin within this portal
                java.util.Map objects = (java.util.Map)viewPage.port("#ObjectsPort").pin(0).wire();
                
                java.util.Iterator values = objects.values().iterator();
                while (values.hasNext()) {
                    System.Object obj = values.next();
                    // Insertion sort by composer id. For ids arriving as 2, 1, 3, the list goes
                    // [2], then [1, 2] (1 < 2 stops at 0), then [1, 2, 3]. Because only a strictly
                    // smaller id stops the scan, equal ids keep their arrival order.
                    if (obj is Composer) {
                        // sort the composers according to their position
                        int id = this.getComposerId((Composer)obj);
                        int n = 0;
                        for (; n < composers.size(); n++) {
                            if (id < this.getComposerId((Composer)composers.get(n)))
                                break;
                        }
                        composers.add(n, obj);
                        
                        // allComposers keeps each composer once and only grows.
                        if (!allComposers.contains(obj))
                            allComposers.add(obj);
                    }
                }
            }
            return composers;
        }
        
        private void  getAllLayerControls() {
            for (int i = 0; i < composers.size(); i++) {
                Composer composer = (Composer)composers.get(i);
                // Each current composer's layer controls, added to layerControlsList once.
                LayerManager lc = (LayerManager)composer.component("LayerControlsCLR");
                
                if (!layerControlsList.contains(lc))
                    layerControlsList.add(lc);
            }
        }
        
        /// <param name="composer">
        /// composer
        /// </param>
        /// <returns> composer id from composer name (represented by last part of composer name)
        /// </returns>
        private int getComposerId(lornevia.imaging.protocol.Composer composer) {
            int id = 0;
            // The id is the text after the last '.'. "Composer.2" gives 2, a name without a dot
            // gives 0, and a non-numeric suffix makes Integer.parseInt throw
            // NumberFormatException.
            System.String str = composer.getModel().getStringAt(lornevia.imaging.protocol.PresentationEngine.Model.Component.name, 0);
            int index = str.LastIndexOf('.');
            if (index >= 0) {
                id = java.lang.Integer.parseInt(str.Substring(index + 1));
            }
            return id;
        }
        
        /// <param name="connect">
        /// True if we connect selected series data to thumbnailBarCLR
        /// </param>
        private void  connectInputToThumbnailBar(bool connect) {
            logger().debug("connectInputToThumbnailBar -connect " + (new java.lang.Boolean(connect)).ToString());
            java.util.ArrayList stackDataViews = new java.util.ArrayList();
            ToolbarCore toolbarCore = (ToolbarCore)ContextBroker.bindToObject("@Application.ToolbarCore");
            // On first use the view page is taken from the toolbar core's view page port. Its
            // objects port and model get this context's listeners, and the composers, layer
            // controls and composite layouts are gathered once.
            if (viewPage == null) {
                viewPage = (ViewPage)toolbarCore.port("#ViewPagePort").pin(0).wire();
                viewPage.port("#ObjectsPort").addListener(viewpageObjectsPortSink);
                composers = this.getComposers();
                this.getAllLayerControls();
                viewPage.getModel().addListener(viewpageModelSink);
                this.loadCompositeLayouts();
                this.updateLayerControls();
            }
            toolbarCore.closeAllDialogs();
            
            // The old bar's input is cleared and the old data drop listener removed before both
            // are looked up again.
            if (thumbnailBarCLR != null) {
                thumbnailBarCLR.port("#InputPort").clear();
            }
            if (dataDropCLR != null) {
                dataDropCLR.getModel().removeListener(dataDropModelSink);
            }
            
            thumbnailBarCLR = (ThumbnailBarCLR)this.getThumbnailBar();
            // Without a thumbnail bar or a data drop the method ends here, leaving the composers'
            // inputs as they were.
            if (thumbnailBarCLR == null)
                return ;
            
            dataDropCLR = (DataDropCLR)this.getDataDrop();
            if (dataDropCLR == null)
                return ;
            
            dataDropCLR.getModel().addListener(dataDropModelSink);
            
            // get all reviews from icw
            java.util.ArrayList reviewDVs = new java.util.ArrayList();
            for (java.util.Iterator it = studies().iterator(); it.hasNext(); ) {
                Study study = (Study)it.next();
                for (java.util.Iterator it2 = study.series().iterator(); it2.hasNext(); ) {
                    Series series = (Series)it2.next();
                    reviewDVs.add(series.review());
                }
            }
            int numReviews = reviewDVs.size();
            // With no series at all, the call becomes a disconnect.
            if (numReviews == 0)
                connect = false;
            
            if (connect) {
                // Each review gets its own StackDataView with a fresh model, its input port
                // connected to the review. The wrapper also goes into cacheMasters, which cipher
                // and current walk.
                for (int i = 0; i < reviewDVs.size(); i++) {
                    // wraper to monitor 3d view mode in individual series
                    StackDataView StackDataViewer = new StackDataView();
                    DataSet modelRoot = lornevia.core.ContextBroker.infospace().createDataSet(lornevia.data.Config.Element);
                    DataSet dsCfgFtrs = lornevia.core.ContextBroker.infospace().createDataSet(lornevia.data.Config.Property);
                    dsCfgFtrs.setAt(lornevia.data.Config.name, 0, "#ReuseInputContent");
                    dsCfgFtrs.setAt(lornevia.data.Config.value, 0, "true");
                    
                    StackDataViewer.setModel(modelRoot);
                    StackDataViewer.port("#InputPort").connect(reviewDVs.get(i));
                    cacheMasters.add(StackDataViewer);
                    stackDataViews.add(StackDataViewer);
                }
                
                for (int i = 0; i < stackDataViews.size(); i++) {
                    StackDataView dataView = (StackDataView)stackDataViews.get(i);
                    // Thumbnail pins are named "0", "1", and so on, in review order.
                    thumbnailBarCLR.port("#InputPort").connect(new java.lang.Integer(i).ToString(), dataView);
                }
                DataSet syncScrollelModel = toolbarCore.getSyncScrollerModel();
                if (syncScrollelModel != null) {
                    // Synchronised scrolling is enabled only with two or more series: one review
                    // writes 0, three write 1.
                    if (numReviews < 2) {
                        syncScrollelModel.setAt(lornevia.application.mirror.ui.syncscroller.SyncScroller.Model.enabled, 0, 0);
                    }
                    else {
                        syncScrollelModel.setAt(lornevia.application.mirror.ui.syncscroller.SyncScroller.Model.enabled, 0, 1);
                    }
                }
                // The first composite of the selected protocol takes singleLayout for one series
                // and dualLayout for more than one (three series also use dualLayout). Neither is
                // touched when the matching layout is null.
                if ((numReviews == 1 && singleLayout != null) || (numReviews > 1 && dualLayout != null)) {
                    DataSet modelRoot = viewPage.getModel();
                    System.String selectedProtocol = modelRoot.getStringAt(lornevia.application.imaging.viewpage.ViewPage.Model.protocol, 0);
                    DataEntity[] composites = modelRoot.select(new java.lang.StringBuffer().append("//config:element/config:Element[config:name='").append(selectedProtocol).append("']/protocol:description/protocol:Composite").ToString());
                    if (composites != null && composites.Length > 0) {
                        if (numReviews == 1) {
                            ((DataSet)composites[0]).set(PresentationEngine.Model.Composite.layout, singleLayout);
                        }
                        else {
                            ((DataSet)composites[0]).set(PresentationEngine.Model.Composite.layout, dualLayout);
                        }
                    }
                }
            }
            else {
                // Disconnect path: the bar is emptied and each current composer is disconnected.
                thumbnailBarCLR.port("#InputPort").clear();
                for (int i = 0; i < composers.size(); i++) {
                    this.connectInputToProtocol(false, null, (Composer)composers.get(i));
                }
            }
        }
        
        /// <summary> Connects the loaded series reviews to the protocol composers,
        /// or disconnects them from all composers.
        /// 
        /// </summary>
        /// <param name="connect">
        /// connect -- declaration to make connections otherwise disconnect them
        /// </param>
        private void  connectInputToProtocol(bool connect) {
            // Same first-use view page setup as connectInputToThumbnailBar.
            ToolbarCore toolbarCore = (ToolbarCore)ContextBroker.bindToObject("@Application.ToolbarCore");
            if (viewPage == null) {
                viewPage = (ViewPage)toolbarCore.port("#ViewPagePort").pin(0).wire();
                viewPage.port("#ObjectsPort").addListener(viewpageObjectsPortSink);
                composers = this.getComposers();
                this.getAllLayerControls();
                viewPage.getModel().addListener(viewpageModelSink);
                this.loadCompositeLayouts();
                this.updateLayerControls();
            }
            toolbarCore.closeAllDialogs();

            // get all reviews from icw
            java.util.ArrayList reviewDVs = new java.util.ArrayList();
            for (java.util.Iterator it = studies().iterator(); it.hasNext(); ) {
                Study study = (Study)it.next();
                for (java.util.Iterator it2 = study.series().iterator(); it2.hasNext(); ) {
                    Series series = (Series)it2.next();
                    reviewDVs.add(series.review());
                }
            }
            if (reviewDVs.size() == 0)
                connect = false;
            
            DataSet syncScrollelModel = toolbarCore.getSyncScrollerModel();
            if (syncScrollelModel != null) {
                // Synchronised scrolling is on only for two or more series.
                if (reviewDVs.size() < 2) {
                    syncScrollelModel.setAt(lornevia.application.mirror.ui.syncscroller.SyncScroller.Model.enabled, 0, 0);
                }
                else {
                    syncScrollelModel.setAt(lornevia.application.mirror.ui.syncscroller.SyncScroller.Model.enabled, 0, 1);
                }
            }
            
            if (connect) {
                // Unlike the thumbnail path, dualLayout is set only for exactly two series, so
                // with three or more the layout stays as it was.
                if ((reviewDVs.size() == 1 && singleLayout != null) || (reviewDVs.size() == 2 && dualLayout != null)) {
                    DataSet modelRoot = viewPage.getModel();
                    System.String selectedProtocol = modelRoot.getStringAt(lornevia.application.imaging.viewpage.ViewPage.Model.protocol, 0);
                    DataEntity[] composites = modelRoot.select(new java.lang.StringBuffer().append("//config:element/config:Element[config:name='").append(selectedProtocol).append("']/protocol:description/protocol:Composite").ToString());
                    if (composites != null && composites.Length > 0) {
                        if (reviewDVs.size() == 1) {
                            ((DataSet)composites[0]).set(PresentationEngine.Model.Composite.layout, singleLayout);
                        }
                        else {
                            ((DataSet)composites[0]).set(PresentationEngine.Model.Composite.layout, dualLayout);
                        }
                    }
                }
                // Reviews and composers are paired by position, up to the shorter list. With three
                // reviews and two composers, reviews 0 and 1 go to the composers with the lowest
                // ids.
                for (int i = 0; i < java.lang.Math.min(composers.size(), reviewDVs.size()); i++) {
                    DataView reviewDV = (DataView)reviewDVs.get(i);
                    Composer composer = (Composer)composers.get(i);
                    
                    // Check for redundant work
                    if (composer.port("#Input").contains("Input")) {
                        if (composer.port("#Input").pin("Input").wire() == reviewDV)
                            continue;
                    }
                    
                    // Connect composer with new data - first disconnect old sources
                    composer.port("#Input").connect("Input", reviewDV);
                    // The scope pin is rewired only when it is missing or points to another scope.
                    if (!composer.port("#Input").contains("TransientBulkDataScope") || composer.port("#Input").pin("TransientBulkDataScope").wire() != dataScope) {
                        composer.port("#Input").connect("TransientBulkDataScope", dataScope);
                    }
                    // The viewer is looked for as "Viewer.3D" first, then "Viewer.2D"; a composer
                    // with neither gets no cache masters.
                    lornevia.core.Portal doMountPoint = (lornevia.core.Portal)composer.component("Viewer.3D");
                    if (doMountPoint == null) {
                        doMountPoint = (lornevia.core.Portal)composer.component("Viewer.2D");
                    }
                    if (doMountPoint != null) {
                        java.util.Iterator it = doMountPoint.port("#DataPort").pins().iterator();
                        while (it.hasNext()) {
                            System.Object candidate = ((lornevia.core.Pin)it.next()).wire();
                            // Every cache master found on the viewer's data port is kept, so that
                            // cipher and current can consult it. A lock-step reflector also gets a
                            // Resetter pin and an image type listener; a new listener is added on
                            // each connection.
                            if (candidate is lornevia.net.client.TransientBulkCache.Master) {
                                // save http cache masters to be able to cancel loading if exist
                                cacheMasters.add(candidate);
                                // add stereo reset
                                if (candidate is LockStepDataViewReflector) {
                                    composer.port("#Input").connect("Resetter", new Net3dResetter(null, (DataView)candidate));
                                    ((DataView)candidate).addListener(new NetContext.ProtocolImageTypeListener(this));
                                }
                            }
                        }
                    }
                }
                // Reapplies the current sort order to the freshly wired composers.
                setComparator(getComparator(getCurrentSortComparator()));
            }
            else {
                // Disconnects every composer ever seen, not just the current ones. The sync
                // scroller is reset through the resetter before the Input and Resetter pins are
                // dropped.
                for (int i = 0; i < allComposers.size(); i++) {
                    Composer composer = (Composer)allComposers.get(i);
                    // Remove reset before disconnecting composer
                    if (composer.port("#Input").contains("Resetter")) {
                        Net3dResetter resetter = (Net3dResetter)composer.port("#Input").pin("Resetter").wire();
                        resetter.resetSyncScroller();
                    }
                    composer.port("#Input").disconnect("Input");
                    // Remove reset
                    composer.port("#Input").disconnect("Resetter");
                }
            }
        }
        
        /// <summary> Connects the given data view to the given composer, or disconnects
        /// the composer's input.
        /// 
        /// </summary>
        /// <param name="connect">
        /// connect -- declaration to make connections otherwise disconnect them
        /// </param>
        /// <param name="inputDv">data view to connect</param>
        /// <param name="composer">composer to connect or disconnect</param>
        public virtual void  connectInputToProtocol(bool connect, DataView inputDv, Composer composer) {
            // Single-composer form, used by updateThumbnails and by the thumbnail disconnect path.
            logger().debug("connectInputToProtocol");
            if (connect) {
                // Check for redundant work
                if (composer.port("#Input").contains("Input")) {
                    // If the composer already shows inputDv, the method returns before any
                    // rewiring or comparator update.
                    if (composer.port("#Input").pin("Input").wire() == inputDv)
                        return ;
                }
                
                // Connect composer with new data - first disconnect old sources
                composer.port("#Input").connect("Input", inputDv);
                if (!composer.port("#Input").contains("TransientBulkDataScope") || composer.port("#Input").pin("TransientBulkDataScope").wire() != dataScope) {
                    composer.port("#Input").connect("TransientBulkDataScope", dataScope);
                }
                lornevia.core.Portal doMountPoint = (lornevia.core.Portal)composer.component("Viewer.3D");
                if (doMountPoint == null) {
                    doMountPoint = (lornevia.core.Portal)composer.component("Viewer.2D");
                }
                if (doMountPoint != null) {
                    java.util.Iterator it = doMountPoint.port("#DataPort").pins().iterator();
                    while (it.hasNext()) {
                        System.Object candidate = ((lornevia.core.Pin)it.next()).wire();
                        if (candidate is lornevia.net.client.TransientBulkCache.Master) {
                            // save http cache masters to be able to cancel loading if exist
                            if (!cacheMasters.contains(candidate))
                                cacheMasters.add(candidate);
                            // add stereo reset
                            if (candidate is LockStepDataViewReflector) {
                                composer.port("#Input").connect("Resetter", new Net3dResetter(null, (DataView)candidate));
                                ((DataView)candidate).addListener(new NetContext.ComposerImageTypeListener(this));
                            }
                        }
                    }
                }
                setComparator(getComparator(getCurrentSortComparator()));
            }
            else {
                // Remove reset before disconnecting composer
                if (composer.port("#Input").contains("Resetter")) {
                    // Disconnect path for this composer only; inputDv is not used here.
                    Net3dResetter resetter = (Net3dResetter)composer.port("#Input").pin("Resetter").wire();
                    resetter.resetSyncScroller();
                }
                composer.port("#Input").disconnect("Input");
                // Remove reset
                composer.port("#Input").disconnect("Resetter");
            }
        }
        
        /// <summary>
        /// read the layout defined in composite protocol to be set for double mpr and single mpr
        /// </summary>
        private void  loadCompositeLayouts() {
            // Both layouts are reset first, so a protocol that has no such text leaves them null,
            // and the connect methods then keep the composite's layout.
            singleLayout = null;
            dualLayout = null;
            DataSet modelRoot = viewPage.getModel();
            System.String selectedProtocol = modelRoot.getStringAt(lornevia.application.imaging.viewpage.ViewPage.Model.protocol, 0);
            // Reads the first config value of the selected protocol's composite. Only a string
            // attribute is parsed.
            DataEntity[] elements = modelRoot.select(new java.lang.StringBuffer().append("//config:element/config:Element[config:name='").append(selectedProtocol).append("']/protocol:description/protocol:Composite/config:value").ToString());
            if (elements != null && elements.Length > 0 && elements[0] is lornevia.data.model.StringAttribute) {
                System.String sStr = ((lornevia.data.model.StringAttribute)elements[0]).get(0);
                // The layout is the text between the first '{' and the first '}' after the
                // keyword. For "SingleLayout{A}", '{' is at 12 and '}' at 14, so Substring(13, 1)
                // gives "A". If no '}' follows the '{', the layout stays null.
                int start = sStr.IndexOf("SingleLayout");
                if (start >= 0) {
                    int startIndex = sStr.IndexOf('{', start);
                    int endIndex = sStr.IndexOf('}', start);
                    if (startIndex > 0 && endIndex > startIndex) {
                        singleLayout = sStr.Substring(startIndex + 1, (endIndex) - (startIndex + 1));
                    }
                }
                start = sStr.IndexOf("DualLayout");
                if (start >= 0) {
                    int startIndex = sStr.IndexOf('{', start);
                    int endIndex = sStr.IndexOf('}', start);
                    if (startIndex > 0 && endIndex > startIndex) {
                        dualLayout = sStr.Substring(startIndex + 1, (endIndex) - (startIndex + 1));
                    }
                }
            }
        }
        
        private void  selectProtocol() {
            // test whether these are 3d
            bool mpr = true;
            // mpr stays true only while every series is 3D; both loops stop at the first series
            // that is not. With no series it stays true.
            for (java.util.Iterator it = studies().iterator(); mpr && it.hasNext(); ) {
                Study study = (Study)it.next();
                for (java.util.Iterator it2 = study.series().iterator(); mpr && it2.hasNext(); ) {
                    Series series = (Series)it2.next();
                    mpr = this.gateway.is3D(series.node());
                    if (!mpr) {
                        // The gateway's explanation for a non-3D series, if not empty, is kept on
                        // the status label as an error text.
                        System.String explanation = this.gateway.issue(series.node());
                        if (!explanation.Equals("")) {
                            errorStatus = true;
                            if (statusStrip1 == null)
                                addStatusBar();
                            this.toolStripStatusLabel.Text = explanation;
                        }
                    }
                }
            }
            // The main menu model is the first child named "#MainMenu" under the "#I-Response"
            // actor's model.
            DataSet responseRoot = ((lornevia.core.Actor)(lornevia.core.ContextBroker.bindToObject("#I-Response"))).getModel();
            DataSet mainMenuModel = (DataSet)responseRoot.select("//product:Child[product:childName='#MainMenu'][1]")[0];
            // All 3D: the MPR item is shown and the 2D-MPR view is chosen. Otherwise the item is
            // hidden and the plain 2D view is chosen.
            if (mpr) {
                this.setMPRMenu(mainMenuModel, true);
                mainMenuModel.setAt(lornevia.application.ui.mainmenu.MainMenu.Model.chosen, 0, view2DMPR);
            }
            else {
                this.setMPRMenu(mainMenuModel, false);
                mainMenuModel.setAt(lornevia.application.ui.mainmenu.MainMenu.Model.chosen, 0, view2D);
            }
        }
        
        private void  setMPRMenu(lornevia.data.model.DataSet menuModel, bool visible) {
            // Works on the first menu item named as the 2D-MPR view.
            DataSet mprItem = (DataSet)menuModel.select(new java.lang.StringBuffer().append("//mainmenu:Item[config:name='").append(view2DMPR).append("'][1]").ToString())[0];
            int visibleVal = mprItem.getIntAt(lornevia.application.ui.mainmenu.MainMenu.Model.visible, 0, 0);
            // visible true visibleVal == 0, change
            // visible false visibleVal == 1, change
            if ((visible && visibleVal == 0) || (!visible && visibleVal == 1)) {
                // Writes only on a real change: showing an item whose value is 0 writes 1, hiding
                // one whose value is 1 writes 0. Any other value is left as it is.
                mprItem.setAt(lornevia.application.ui.mainmenu.MainMenu.Model.visible, 0, !visible ? 0 : 1);
            }
        }
        
        /// <summary>
        /// If comparator is changing act.
        /// </summary>
        [com.ms.vjsharp.cor.JavaFlags(4)]
        public override void  setComparator(java.util.Comparator comparator) {
            // The composers list is null while the base context is being built. Nothing is
            // sorted before then.
            if (composers == null)
                return ;
            // Passes the comparator to each current composer's "StackDataView" component, where
            // there is one.
            for (java.util.Iterator it = composers.iterator(); it.hasNext(); ) {
                Composer composer = (Composer)it.next();
                DataViewlet dataViewlet = (DataViewlet)composer.component("StackDataView");
                if (dataViewlet != null) {
                    dataViewlet.setComparator(comparator);
                }
            }
        }
        
        /// <summary>
        /// Call with true arg to mask image presentations during exploration, and subsequent false arg to unmask.
        /// </summary>
        private void  setBlanking(bool blanking) {
            // Only current composers with a "Viewer.3D" and a model are touched. Their first
            // "#Blanking" property gets "Blank" while blanking and "Noop" after.
            for (int i = 0; i < composers.size(); i++) {
                Composer composer = (Composer)composers.get(i);
                Actor viewer = (Actor)composer.component("Viewer.3D");
                if (viewer == null) {
                    continue;
                }
                DataSet model = viewer.getModel();
                if (model == null) {
                    continue;
                }
                lornevia.data.model.DataEntity[] blankings = model.select(".//config:Property[config:name='#Blanking'][1]");
                if (blankings.Length > 0) {
                    ((DataSet)blankings[0]).setAt(lornevia.data.Config.value, 0, !blanking ? "Noop" : "Blank");
                }
            }
        }
        
        private void  setupMarkups() {
            // doConnect is always true, so the later test amounts to thumbnailMode.
            bool doConnect = true;
            logger().debug("setupMarkups");
            // The previous load's scope is cleared before it is replaced.
            if (dataScope != null) {
                dataScope.clear();
            }
            dataScope = new lornevia.embryos.client.imaging.TransientBulkDataScope();
            markupMgr = new NetMarkupManager();
            // The markup manager reads from the new scope, which gets every series review as
            // input.
            markupMgr.port("#InputPort").connect(dataScope);
            for (java.util.Iterator it = studies().iterator(); it.hasNext(); ) {
                Study study = (Study)it.next();
                for (java.util.Iterator it2 = study.series().iterator(); it2.hasNext(); ) {
                    Series series = (Series)it2.next();
                    dataScope.port("#InputPort").connect(series.review());
                }
            }
            // The inputs are connected before the markups are read.
            if (thumbnailMode == doConnect)  {
                this.connectInputToThumbnailBar(true);
            }else  {
                this.connectInputToProtocol(true);
            }
            // Counts and queues every series; seriesCount is the total that markupRead waits for.
            seriesCount = 0;
            seriesList = new java.util.ArrayList();
            for (java.util.Iterator it = studies().iterator(); it.hasNext(); ) {
                Study study = (Study)it.next();
                for (java.util.Iterator it2 = study.series().iterator(); it2.hasNext(); ) {
                    Series series = (Series)it2.next();
                    seriesCount += 1;
                    seriesList.add(series);
                }
            }
            // Only the first read starts here. The rest of the queue is read by later markupRead
            // calls; with no series nothing is read.
            if (seriesList.size() > 0) {
                Series series = (Series)seriesList.remove(0);
                markupMgr.read(series.node());
            }
        }
        
        /// <summary>
        /// Reads the markups of the next queued series;
        /// once all series are read, sets the current user
        /// </summary>
        public virtual void  markupRead() {
            // With three series, setupMarkups reads the first and two further calls read the rest.
            // A call on the empty queue sets the user, provided the manager's read count has
            // reached seriesCount.
            if (seriesList.size() > 0) {
                Series series = (Series)seriesList.remove(0);
                markupMgr.read(series.node());
            }else if (markupMgr.markupsRead() == seriesCount) {
                // all markups read so the current user is known
                this.setUser(markupMgr.getCurrentUser());
            }
        }

        public virtual void saveMarkups(bool confirm) {
            // Saving is offered only if the role manager allows at least one kind of measurement
            // work.
            UserRoleManager manager = (UserRoleManager)ContextBroker.bindToObject("#UserRoleManager");
            bool drawMeasurements = manager.getModel().getBooleanAt(lornevia.application.mirror.data.utilities.UserRoleManager.Model.drawMeasurements, 0, false);
            bool editOwnMeasurements = manager.getModel().getBooleanAt(lornevia.application.mirror.data.utilities.UserRoleManager.Model.editOwnMeasurements, 0, false);
            bool editOtherMeasurements = manager.getModel().getBooleanAt(lornevia.application.mirror.data.utilities.UserRoleManager.Model.editOtherMeasurements, 0, false);
            if (drawMeasurements || editOwnMeasurements || editOtherMeasurements) {
                string msg = getResourceString("ConfirmSaveMarkupMsg");
                // With confirm false, the save runs without asking.
                if (!confirm || lornevia.application.mirror.imaging.utilities.UiUtils.displayConfirmation(msg)) {
                    if (layerControls != null)
                        layerControls.getModel().setAt(lornevia.application.mirror.ui.layercontrols.LayerControls.Model.unselectAllGraphics, 0, 1);
                    saveMarkups();
                }
            }
        }

        /// <summary> Called before closing, expected to "flush the cache" if any.
        /// 
        /// 
        /// @see lornevia.application.mirror.ui.viewingcontrols.FileToolbar
        /// </summary>
        public virtual void saveMarkups() {
            logger().debug("saveMarkups");
            // Before any load there is no markup manager and nothing to save.
            if (markupMgr == null)
                return;
            // For each current composer with an input, the series of its first image is saved.
            for (int i = 0; i < composers.size(); i++) {
                Composer composer = (Composer)composers.get(i);
                if (!composer.port("#Input").contains("Input"))
                    continue;
                DataView review = (DataView)composer.port("#Input").pin("Input").wire();
                DataNode image = review.image(new lornevia.data.DataPoint(0));
                DataNode node = DataModelUtil.getSeriesFromImage(image);
                markupMgr.save(node);
            }

            // Then the states cached for series not on screen are saved, and the map is emptied so
            // the next save does not repeat them.
            for (java.util.Iterator it = cachedPresentationStates.keySet().iterator(); it.hasNext(); ) {
                DataNode node = (DataNode)it.next();
                DataNode presentationStateSeries = (DataNode)cachedPresentationStates.get(node);
                markupMgr.savePresentationStateSeries(node, presentationStateSeries);
            }
            cachedPresentationStates.clear();
        }

        /// <summary> Provides the markupManager in use on this StudyLoader</summary>
        /// <returns> MarkupManager</returns>
        public virtual NetMarkupManager getMarkupManager() {
            // Made on demand, for example by setUser before any load; setupMarkups replaces it
            // with a new one.
            if (markupMgr == null) {
                markupMgr = new NetMarkupManager();
            }
            NetMarkupManager manager = this.markupMgr;
            return manager;
        }
        
        /// <summary>
        /// Retrieve the loaded layer controls.
        /// </summary>
        private void  updateLayerControls() {
            // The first LayerControls among the objects replaces the field. If none is found, the
            // old one is kept.
            if (viewPage != null && viewPage.port("#ObjectsPort").count() > 0) {
                LayerControls oldLayerControls = layerControls;
                // There is exactly one pin within this portal
                java.util.Map objects = (java.util.Map)viewPage.port("#ObjectsPort").pin(0).wire();
                
                java.util.Iterator values = objects.values().iterator();
                while (values.hasNext()) {
                    System.Object obj = values.next();
                    if (obj is LayerControls) {
                        layerControls = (LayerControls)obj;

                        break;
                    }
                }
                // A replaced LayerControls has all its graphics unselected.
                if (oldLayerControls != layerControls && oldLayerControls != null)
                    oldLayerControls.getModel().setAt(lornevia.application.mirror.ui.layercontrols.LayerControls.Model.unselectAllGraphics, 0, 1);
            }
        }
        
        /// <summary>
        /// Verifies that all selected studies belong to the same patient,
        /// and reports an error otherwise.
        /// </summary>
        private bool  validateDataSelection() {
            logger().debug("validateDataSelection");
            bool valid = true;
            System.String firstPatientName = "";
            System.String firstPatientId = "";
            // Compares the patient name and id, both taken from each study's parent, with the
            // first non-empty values, ignoring case. For example, names "", "ab" and "AB" pass,
            // while "ab" followed by "" fails.
            for (java.util.Iterator it = studies().iterator(); it.hasNext(); ) {
                Study study = (Study)it.next();
                System.String patientName = ((DataSet)study.study.getParent()).getStringAt(lornevia.data.dicom.Dicom.patientName, 0, "");
                System.String patientId = ((DataSet)study.study.getParent()).getStringAt(lornevia.data.dicom.Dicom.patientId, 0, "");
                if (firstPatientName.Equals("")) {
                    firstPatientName = patientName;
                }else if (!firstPatientName.Equals(patientName, StringComparison.OrdinalIgnoreCase)) {
                    valid = false;
                    break;
                }
                if (firstPatientId.Equals("")) {
                    firstPatientId = patientId;
                }else if (!firstPatientId.Equals(patientId, StringComparison.OrdinalIgnoreCase)) {
                    valid = false;
                    break;
                }
            }
            if (!valid) {
                // On failure, error shows the dialog and stops the load before false is returned.
                this.error(new java.lang.Exception("Selected Studies belong to different patients."));
            }
            return valid;
        }

        private void addStatusBar() {
            // The main window must be bound by now. The strip is built with the window's layout
            // suspended, added to it, and then laid out.
            Form mainWindow = (Form)ContextBroker.bindToObject("@Application.MainWindow");
            this.statusStrip1 = new System.Windows.Forms.StatusStrip();
            this.toolStripStatusLabel = new System.Windows.Forms.ToolStripStatusLabel();
            this.toolStripProgressBar = new System.Windows.Forms.ToolStripProgressBar();
            this.statusStrip1.SuspendLayout();
            mainWindow.SuspendLayout();
            // 
            // statusStrip1
            // 
            this.statusStrip1.BackColor = System.Drawing.SystemColors.Control;
            this.statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripStatusLabel,
            this.toolStripProgressBar});
            this.statusStrip1.Location = new System.Drawing.Point(0, 649);
            this.statusStrip1.Name = "statusStrip1";
            this.statusStrip1.Size = new System.Drawing.Size(1060, 22);
            this.statusStrip1.TabIndex = 0;
            // Tooltip-free strip text comes from the "StatusStripMsg" resource.
            string title = getResourceString("StatusStripMsg");
            this.statusStrip1.Text = title;
            // 
            // toolStripStatusLabel
            // 
            this.toolStripStatusLabel.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.toolStripStatusLabel.Name = "toolStripStatusLabel";
            this.toolStripStatusLabel.Size = new System.Drawing.Size(626, 17);
            // Spring lets the label take the strip's spare width, with its text right-aligned next
            // to the progress bar.
            this.toolStripStatusLabel.Spring = true;
            this.toolStripStatusLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // toolStripProgressBar
            // 
            this.toolStripProgressBar.Name = "toolStripProgressBar";
            this.toolStripProgressBar.Size = new System.Drawing.Size(386, 16);
            // 
            // MainForm
            // 
            mainWindow.Controls.Add(this.statusStrip1);
            this.statusStrip1.ResumeLayout(false);
            this.statusStrip1.PerformLayout();
            mainWindow.ResumeLayout(false);
            mainWindow.PerformLayout();
        }

        private static string getResourceString(string key) {
            Assembly thisAssembly = Assembly.GetExecutingAssembly();
            // Looks up the key in this assembly's NetRes resources through the locale resource
            // manager.
            LocaleResourceManager resMgr = (LocaleResourceManager)ContextBroker.bindToObject("#LocaleResourceManager");
            string resString = resMgr.getStringResource(thisAssembly, "lornevia.application.telleren.net.resources.NetRes", key);
            return resString;
        }

        public virtual void setUser(System.String user) {
            logger().debug("setUser " + (System.Object)user);
            // The permissions are taken from the markup manager before the update. The user and
            // the four flags are then written inside one beginUpdate/endUpdate pair on the role
            // manager model.
            updateUserPermissions(user);
            UserRoleManager userManager = (UserRoleManager)ContextBroker.bindToObject("#UserRoleManager");
            userManager.getModel().beginUpdate();
            userManager.getModel().setAt(lornevia.application.mirror.data.utilities.UserRoleManager.Model.currentUser, 0, user);
            updateUserPermissions();
            userManager.getModel().endUpdate();
        }

        /// <summary>
        /// Takes what the server lets the user do with the markups of the loaded series: draw and
        /// edit his own where he may write them, see the others' where they may be read.
        /// </summary>
        private void updateUserPermissions(System.String user) {
            // getMarkupManager creates a manager if none exists yet, as when clear runs before the
            // first load.
            NetMarkupManager manager = getMarkupManager();
            writable = manager.getWritable(user);
            readable = manager.getReadable("*");
        }

        /// <summary>
        /// Publishes the permissions taken for the current user in the role manager model; the
        /// measurements of other users are never edited here.
        /// </summary>
        private void updateUserPermissions() {
            UserRoleManager userManager = (UserRoleManager)ContextBroker.bindToObject("#UserRoleManager");
            DataSet model = userManager.getModel();
            // Flags are written as the strings "true" and "false". Drawing and editing one's own
            // measurements both follow writable, and editing others' measurements is always
            // "false".
            model.setAt(lornevia.application.mirror.data.utilities.UserRoleManager.Model.drawMeasurements, 0, writable ? "true" : "false");
            model.setAt(lornevia.application.mirror.data.utilities.UserRoleManager.Model.editOwnMeasurements, 0, writable ? "true" : "false");
            model.setAt(lornevia.application.mirror.data.utilities.UserRoleManager.Model.viewOtherMeasurements, 0, readable ? "true" : "false");
            model.setAt(lornevia.application.mirror.data.utilities.UserRoleManager.Model.editOtherMeasurements, 0, "false");
        }

        private void cacheMPRPresentationStates(lornevia.imaging.protocol.Composer composer) {
            logger().debug("cacheMPRPresentationStates ");
            // Acts only on a composer with an input and a "Viewer.3D" whose first data view is a
            // lock-step reflector.
            if (!composer.port("#Input").contains("Input")) {
                return;
            }
            DataView dataView = (DataView)composer.port("#Input").pin("Input").wire();
            lornevia.core.Portal lockStepViewer = (lornevia.core.Portal)composer.component("Viewer.3D");
            if (lockStepViewer == null) {
                return;
            }
            DataView lockStepDataView = ImageUtils.getFirstDataView((lornevia.imaging.viewer.Viewer)lockStepViewer);
            if (lockStepDataView is LockStepDataViewReflector) {
                DataNode selectedImage = dataView.image(new lornevia.data.DataPoint(0));
                DataNode node = DataModelUtil.getSeriesFromImage(selectedImage);
                System.String seriesUid = node.getStringAt(lornevia.data.dicom.Dicom.seriesInstanceUid, 0, "");

                // The first node the scope merges for the series UID of the composer's first image
                // is saved through the scope. An empty or null result saves nothing.
                java.util.List mergedSeries = dataScope.merge(seriesUid);
                if (mergedSeries != null && mergedSeries.size() > 0) {
                    DataNode presentationState = (DataNode)dataScope.merge(seriesUid).get(0);
                    dataScope.save(java.util.Arrays.asList(new DataNode[] { presentationState }));
                }
            }
        }

        private void cachePresentationStateSeries(lornevia.data.model.DataNode node) {
            logger().debug("cachePresentationSeries");
            UserRoleManager manager = (UserRoleManager)ContextBroker.bindToObject("#UserRoleManager");
            bool drawMeasurements = manager.getModel().getBooleanAt(lornevia.application.mirror.data.utilities.UserRoleManager.Model.drawMeasurements, 0, false);
            bool editOwnMeasurements = manager.getModel().getBooleanAt(lornevia.application.mirror.data.utilities.UserRoleManager.Model.editOwnMeasurements, 0, false);
            bool editOtherMeasurements = manager.getModel().getBooleanAt(lornevia.application.mirror.data.utilities.UserRoleManager.Model.editOtherMeasurements, 0, false);
            logger().debug("cachePresentationSeries drawMeas " + (new java.lang.Boolean(drawMeasurements)).ToString() + " editOwnMeasurments " + (new java.lang.Boolean(editOwnMeasurements)).ToString() + " editOtherMeasurements " + (new java.lang.Boolean(editOtherMeasurements)).ToString());
            // Nothing is cached without any measurement permission. A null state leaves no entry,
            // and a new state replaces an older one for the same node.
            if (drawMeasurements || editOwnMeasurements || editOtherMeasurements) {
                DataNode prMarkup = markupMgr.createPresentationState(node);
                if (prMarkup != null) {
                    cachedPresentationStates.put(node, prMarkup);
                }
            }
        }

        private DataNode getDisplayedSeries(lornevia.imaging.protocol.Composer composer) {
            // Null when the composer has no input. Otherwise it is the series of the input's first
            // image.
            if (!composer.port("#Input").contains("Input")) {
                return null;
            }
            DataView dataView = (DataView)composer.port("#Input").pin("Input").wire();
            DataNode selectedImage = dataView.image(new lornevia.data.DataPoint(0));
            DataNode displayedSeries = DataModelUtil.getSeriesFromImage(selectedImage);
            return displayedSeries;
        }
        
        private static lornevia.util.Logger logger() {
            // Messages go to the logger keyed by NetMarkupManager's class.
            lornevia.util.Logger logger = lornevia.util.Logger.getLogger(java.lang.Class.FromType(typeof(NetMarkupManager)));
            return logger;
        }
        #endregion Methods
        #region Classes
        
        /// <summary>
        /// Updates the thumbnails when the data drop selection changes
        /// </summary>
        [com.ms.vjsharp.cor.JavaInterfaces("1;lornevia/data/model/StateChangeListener;")]
        [com.ms.vjsharp.cor.InnerAttribute]
        [com.ms.vjsharp.cor.JavaFlags(32)]
        public class DataDropModelListener : lornevia.data.model.StateChangeListener {
            [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
            [com.ms.vjsharp.cor.JavaFlags(32770)]
            private NetContext context;

            /// <summary>
            /// Any change of the data drop model, whatever it contains, runs updateThumbnails.
            /// </summary>
            public virtual void occurred(System.Object source, StateChangeEvent e) {
                context.updateThumbnails();
            }

            public DataDropModelListener(NetContext context) {
                this.context = context;
            }
        }
        
        /// <summary>
        /// Keeps the context in step with the view page objects port.
        /// </summary>
        [com.ms.vjsharp.cor.InnerAttribute]
        [com.ms.vjsharp.cor.JavaFlags(32)]
        [com.ms.vjsharp.cor.JavaInterfaces("1;lornevia/core/Portal+Listener;")]
        public class ObjectsPortListener : lornevia.core.Portal.Listener {
            [com.ms.vjsharp.cor.JavaFlags(32770)]
            [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
            private NetContext context;

            public virtual void connected(lornevia.core.Pin pin) {
                bool doConnect = true;
                // A pin connected with no object is ignored. Otherwise the composers and layer
                // controls are gathered again, the inputs reconnected in the current mode, and the
                // toolbar's lesion controls updated.
                if (pin.wire() != null) {
                    context.composers = context.getComposers();
                    context.getAllLayerControls();
                    if (context.thumbnailMode == doConnect) {
                        context.connectInputToThumbnailBar(true);
                    }
                    else {
                        context.connectInputToProtocol(true);
                    }
                    context.updateLayerControls();
                    ToolbarCore toolbarCore = (ToolbarCore)ContextBroker.bindToObject("@Application.ToolbarCore");
                    toolbarCore.updateLesionControls();
                }
            }

            public virtual void disconnected(lornevia.core.Pin pin) {
                // Only the current composer list is emptied; allComposers still holds them for
                // later disconnects.
                context.composers.clear();
            }

            public ObjectsPortListener(NetContext context) {
                this.context = context;
            }
        }
        
        /// <summary>
        /// Reloads the composite layouts when the view page composite changes
        /// </summary>
        [com.ms.vjsharp.cor.JavaFlags(32)]
        [com.ms.vjsharp.cor.JavaInterfaces("1;lornevia/data/model/StateChangeListener;")]
        [com.ms.vjsharp.cor.InnerAttribute]
        public class ViewPageModelListener : lornevia.data.model.StateChangeListener {
            [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
            [com.ms.vjsharp.cor.JavaFlags(32770)]
            private NetContext context;
            
            /// <summary>
            /// Reloads the layouts once for each attribute change tagged as the view page
            /// composite, so one event may trigger several reloads.
            /// </summary>
            public virtual void occurred(System.Object source, StateChangeEvent e) {
                for (int i = 0; i < e.size(); i++) {
                    if (e.get(i) is AttributeStateChange) {
                        AttributeStateChange asc = (AttributeStateChange)e.get(i);
                        if (asc.tag() == lornevia.application.imaging.viewpage.ViewPage.Model.composite) {
                            context.loadCompositeLayouts();
                        }
                    }
                }
            }
            
            public ViewPageModelListener(NetContext context) {
                this.context = context;
            }
        }
        
        /// <summary>
        /// "3D" image type if there is only 3d series rendering
        /// </summary>
        [com.ms.vjsharp.cor.JavaFlags(32)]
        [com.ms.vjsharp.cor.InnerAttribute]
        [com.ms.vjsharp.cor.JavaInterfaces("1;lornevia/data/DataSource+ChangeListener;")]
        public class ProtocolImageTypeListener : lornevia.data.DataSource.ChangeListener {
            [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
            [com.ms.vjsharp.cor.JavaFlags(32770)]
            private NetContext context;
            
            public virtual void occurred(lornevia.data.DataSource sender, lornevia.data.DataSource.ChangeEvent @event) {
                // Walks dimension 0 of the reflector. An image with no Render3D volume of type
                // '2D' is tagged "3D"; an image that has one is left as it is, and no tag is ever
                // removed.
                for (int i = 0; i < ((DataView)sender).length(0); i++) {
                    DataSet d = ((DataView)sender).image(new lornevia.data.DataPoint(i));
                    DataEntity[] vols = d.select(".//volume:Render3D[volume:type='2D'][1]");
                    if (vols.Length == 0) {
                        d.setAt(lornevia.application.data.DataDictionary.Attributes.imageType, 0, "3D");
                    }
                }
            }
            
            public ProtocolImageTypeListener(NetContext context) {
                this.context = context;
            }
        }
        
        /// <summary>
        /// "3D" image type if there is only 3d series rendering
        /// </summary>
        [com.ms.vjsharp.cor.JavaFlags(32)]
        [com.ms.vjsharp.cor.InnerAttribute]
        [com.ms.vjsharp.cor.JavaInterfaces("1;lornevia/data/DataSource+ChangeListener;")]
        public class ComposerImageTypeListener : lornevia.data.DataSource.ChangeListener {
            [com.ms.vjsharp.cor.JavaFlags(32770)]
            [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
            private NetContext context;
            
            /// <summary>
            /// Same tagging as ProtocolImageTypeListener, attached by the single-composer
            /// connectInputToProtocol.
            /// </summary>
            public virtual void occurred(lornevia.data.DataSource sender, lornevia.data.DataSource.ChangeEvent @event) {
                for (int i = 0; i < ((DataView)sender).length(0); i++) {
                    DataSet d = ((DataView)sender).image(new lornevia.data.DataPoint(i));
                    DataEntity[] vols = d.select(".//volume:Render3D[volume:type='2D'][1]");
                    if (vols.Length == 0) {
                        d.setAt(lornevia.application.data.DataDictionary.Attributes.imageType, 0, "3D");
                    }
                }
            }
            
            public ComposerImageTypeListener(NetContext context) {
                this.context = context;
            }
        }
        #endregion Classes
    }
}
