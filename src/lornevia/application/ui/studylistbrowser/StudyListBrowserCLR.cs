using System;

using java.lang;
using java.util;

using lornevia.application.data;
using lornevia.application.services.iap;
using lornevia.application.core.interfaces;
using lornevia.application.core.utilities;
using lornevia.application.data.utilities;
using lornevia.data;
using lornevia.data.dicom;
using lornevia.data.model;
using lornevia.util;
using System.Xml;
using lornevia.toolkit.database;

namespace lornevia.application.ui.studylistbrowser
{
    /**
     * A special purpose variant of StudyListBrowser that uses
     * the native CSharp UI toolkit as the underlying UI model.
     * 
     * @see StudyListBrowserCore
     */
    public partial class StudyListBrowserCLR : System.Windows.Forms.UserControl, StudyListBrowser
    {
        private readonly StudyListBrowserCore core;

        private readonly lornevia.application.core.interfaces.Logger logger;

        private CStudyListForm browser;
        private DataCluster cluster;
        private DataSourceNavigator dsNavigator;
        private bool appendOnLoad;
        private System.Collections.ArrayList ancestors;
        private readonly System.EventHandler visibleHandler;
        private readonly System.EventHandler parentHandler;
        private System.ComponentModel.Container components = null;

        public StudyListBrowserCLR()
        {
            visibleHandler = new System.EventHandler(visibleChanged);
            parentHandler = new System.EventHandler(parentChanged);
            InitializeComponent();
            createUserControls();
            logger = Log.getLogger(this);
            logger.debug("StudyListBrowserCLR instantiation started");
            // The append preference is read once at construction, so later changes apply only to
            // new instances.
            appendOnLoad = Preference.getBoolean(com.ms.vjsharp.lang.ObjectImpl.getClass(this), "AppendOnLoad", false);
            ancestors = new System.Collections.ArrayList();

            // create core
            core = new StudyListBrowserCoreImpl(this);
            // The navigator is cached here and refreshed on DataSource and NewModel change events.
            dsNavigator = core.getNavigator();
            // start DCS if data all comes via IAP 
            if (core.isDBConnection())
                IAPMgr.startDcS();

            // Hooking ancestor events last means visibility handling starts only after the core
            // and navigator exist.
            watchControls();
            logger.debug("StudyListBrowserCLR instantiation completed");
        }

        /** Replication of the UIUtil/BasePanel function
         * for standard view access via a local display.
         *
         * @return An iterator across available views.
         * @see Portal#ports
         */
        public virtual Iterator ports()
        {
            return core.ports();

        }

        /** Replication of the UIUtil/BasePanel function
         * for standard view access via a local display.
         *
         * @see Portal#port(String)
         */
        public virtual lornevia.core.Port port(String name)
        {
            return core.port(name);
        }

        /** Replication of the UIUtil/IPortal function
         * for standard port access via a local display.
         *
         * @see Portal#addPort(Port.Definition)
         * @precondition !containsPort(defn.label())
         * @precondition defn != null
         */
        public virtual void addPort(lornevia.core.Port.Definition defn)
        {
            core.addPort(defn);
        }

        /** Replication of the UIUtil/BasePanel function
         *  to determine whether a specific port is defined.
         *
         * @return true if port is defined, false otherwise.
         * @see Portal#containsPort(String)
         */
        public virtual bool containsPort(String role)
        {
            return core.containsPort(role);
        }

        /**
         * Cleanup the receiver - clear out any internal references.
         *
         * @see Actor#clear
         */
        public virtual void clear()
        {
            core.clear();
        }

        public virtual void addListener(lornevia.core.Portal.Listener listener)
        {
            core.addListener(listener);
        }

        public virtual void removeListener(lornevia.core.Portal.Listener listener)
        {
            core.removeListener(listener);
        }

        /** The data model managed by this viewer is a study/series/image
         *  hierarchy describing the set of related objects managed within
         *  the infospace by this viewer. Typically, it models the CV study
         *  being presented by the contents of the hostSpace's data.
         *
         * @see #setModel
         * @see lornevia.graphkit.core.ToolBox#hostSpace()
         */
        public virtual DataSet getModel()
        {
            return core.getModel();

        }

        /** Sets the data model to be considered in the below 4 functions
         *  operators. Note that the hierarchy itself is expected to live and
         *  be mutable, rather than be destroyed and recreated for different
         *  use cases of these operators.
         *
         * @see #getModel
         */
        public virtual void setModel(DataSet model)
        {
            core.setModel(model);

        }

        // change final to public in line with cancellation of one viewer one instance
        public virtual void DeleteStudy(String studyUID)
        {
            core.DeleteStudy(studyUID);
        }

        public virtual void markStudy(String studyUID, String menuItem)
        {
            // Menu text is matched to a mark type ignoring case; unknown text throws before the
            // core is called.
            core.markStudy(studyUID, StudyListBrowser.MarkType.parse(menuItem));
        }

        public virtual bool mergePatients(String sourceStudyUID, String destPatientID, String destPatientName, String charset)
        {
            return core.mergePatients(sourceStudyUID, destPatientID, destPatientName, charset);
        }

        public virtual void editPatient(String studyUID, String patientID, String patientName, String studyDescription, java.lang.Boolean bCreateNewPatient)
        {
            // A null flag throws here before the core is reached.
            core.editPatient(studyUID, patientID, patientName, studyDescription, bCreateNewPatient.booleanValue());
        }

        public virtual void MenuHit(String id)
        {
            core.MenuHit(id);
        }

        public virtual void DeleteSeries(String seriesUID)
        {
            core.DeleteSeries(seriesUID);
        }

        /**
         * Supports cdm.
         */
        public virtual void LoadImages(String xmlstring)
        {
            // The preference is read on every call, so changing it takes effect on the next load
            // without recreating the control.
            bool useCdm = Preference.getBoolean(com.ms.vjsharp.lang.ObjectImpl.getClass(this), "UseCDMLoader", false);

            if (useCdm == true)
            {
                core.LoadImages(addPetCorrectedImage(xmlstring), appendOnLoad);
            }
            else
            {
                XmlDocument doc = new XmlDocument();
                // Clearing the resolver stops the parser from fetching external DTDs or entities
                // named in the incoming XML string.
                doc.XmlResolver = null;
                doc.LoadXml(xmlstring);

                XmlNodeList images = doc.DocumentElement.SelectNodes("//IMAGE");
                // The array has one slot per IMAGE element, including images without the URI
                // attribute, so those slots stay null and positions keep matching document order.
                String[] o = new String[images.Count];

                int i = 0;
                foreach (XmlNode node in images)
                {
                    // Attribute names are matched exactly, so a differently cased attribute name
                    // is not found and leaves a null slot.
                    XmlNode uri = node.Attributes.GetNamedItem("T00041500");
                    if (uri != null)
                    {
                        o[i] = uri.InnerText;
                    }
                    i++;
                }
                core.LoadImages(o, appendOnLoad);
            }
        }

        /**
         * This is just for the new connectivity flow for AMD.
         *
         * Supports cdm.
         */
        public virtual void LoadImagesWithDbsNav(List dbsNavList)
        {
            // Reuses the append setting read at construction, like the other load entry points.
            core.LoadImages(dbsNavList, appendOnLoad);
        }

        public virtual void LoadImagesWithP10s(String[] p10s)
        {
            core.LoadImages(p10s, appendOnLoad);
        }

        public virtual void returnToReviewPage()
        {
            core.ReturnToReviewPage();
        }

        public virtual void newDataArrived(String msg)
        {
            core.NewDataArrived(msg);
        }

        public virtual void archiveRequested(String[] archiveInfo)
        {
            core.ArchiveRequested(archiveInfo);
        }

        public virtual void openPart10Files(String path)
        {
            core.connectDataSource(path);
        }

        private void handleStudyListEvent(StudyListBrowserCore.Change e, Object eventInfo)
        {
            // Every change kind from the core is sent to the form through this dispatcher; kinds
            // not matched below are ignored.
            if (e == StudyListBrowserCore.Change.All)
            {
                browser.UpdateUI();
            }
            else if (e == StudyListBrowserCore.Change.NewModel)
            {
                // Events whose info is null or not a string are ignored, so the form keeps its
                // current source.
                if (eventInfo != null && eventInfo is String)
                {
                    // Load data in corresponding dicomsource on current form.
                    dsNavigator = core.getNavigator();
                    browser.LoadDataSource((String)eventInfo, false);
                    browser.UpdateUI();
                    browser.PopulateStudyList(dsNavigator);
                }
            }
            else if (e == StudyListBrowserCore.Change.LoadButtons)
            {
                // VW-5.1 UI
                browser.UpdateLoadButtonUI();
            }
            else if (e == StudyListBrowserCore.Change.ArchiveButton)
            {
                browser.UpdateArchiveButton();
            }
            else if (e == StudyListBrowserCore.Change.ArchiveCompleted)
            {
                // The cast assumes the event info is a string or null; any other type throws here.
                browser.UpdateArchiveState((String)eventInfo);
            }
            else if (e == StudyListBrowserCore.Change.StudyListColumns)
            {
                browser.UpdateStudyListColumnUI();
            }
            else if (e == StudyListBrowserCore.Change.SeriesListColumns)
            {
                browser.UpdateSeriesListColumnUI();
            }
            else if (e == StudyListBrowserCore.Change.DataSource)
            {
                if (eventInfo != null && eventInfo is String)
                {
                    // The navigator is fetched again before populating, because a data source
                    // change can replace it in the core.
                    dsNavigator = core.getNavigator();
                    browser.LoadDataSource((String)eventInfo, false);
                    browser.PopulateStudyList(dsNavigator);
                }
            }
            else if (e == StudyListBrowserCore.Change.DbsImageAdded)
            {
                if (eventInfo != null && eventInfo is StudyListBrowserCore.DbsEvent)
                {
                    // eventInfo is record: DbsEvent
                    String _studyUid = ((StudyListBrowserCore.DbsEvent)eventInfo).studyUid();
                    String _seriesUid = ((StudyListBrowserCore.DbsEvent)eventInfo).seriesUid();
                    Record _record = ((StudyListBrowserCore.DbsEvent)eventInfo).record();
                    browser.imageAdded(_record, _studyUid, _seriesUid);
                }
            }
            else if (e == StudyListBrowserCore.Change.DbsImageRemoved)
            {
                // eventInfo is Key of image.
                if (eventInfo != null && eventInfo is String)
                {
                    browser.imageRemoved((String)eventInfo);
                }
            }
            else if (e == StudyListBrowserCore.Change.NewMenu)
            {
                // Any info that is not a menu service, including null, clears the form's menu
                // service.
                if (eventInfo != null && eventInfo is lornevia.c4.services.MainMenuService)
                {
                    // The new menu is loaded for the current Studylist
                    browser.setMenuService((lornevia.c4.services.MainMenuService)eventInfo);
                }
                else
                {
                    browser.setMenuService(null);
                }
            }
        }

        //
        // VisibleChanged event handling
        //
        private void visibleChanged(object sender, System.EventArgs e)
        {
            updateVisibility();
        }

        //
        // ParentChanged event handling
        //
        private void parentChanged(object sender, System.EventArgs e)
        {
            // A new parent means a different ancestor chain, so handlers are removed from the old
            // chain before the new one is hooked; otherwise handlers would pile up on controls
            // that are no longer ancestors.
            unwatchControls();
            watchControls();
            updateVisibility();
        }

        //
        // Change event handling setup
        //
        private void watchControls()
        {
            watchControl(this, true, true);
        }

        //
        // Change event handling teardown
        //
        private void unwatchControls()
        {
            System.Collections.ArrayList watched =
                new System.Collections.ArrayList(ancestors);

            foreach (System.Windows.Forms.Control c in watched)
            {
                watchControl(c, false, false);
            }
        }

        //
        // Control watcher impl
        //
        private void watchControl(System.Windows.Forms.Control c, bool watch, bool recursive)
        {
            if (c != null)
            {
                if (watch)
                {
                    c.VisibleChanged += visibleHandler;
                    c.ParentChanged += parentHandler;
                    ancestors.Add(c);
                }
                else
                {
                    // Handlers are only removed from controls this instance hooked, so unwatching
                    // a control twice does nothing.
                    if (ancestors.Contains(c))
                    {
                        c.VisibleChanged -= visibleHandler;
                        c.ParentChanged -= parentHandler;
                        ancestors.Remove(c);
                    }
                }
                if (recursive)
                {
                    // The walk climbs through Parent until it reaches null, so every ancestor up
                    // to the top-level control is hooked or unhooked.
                    watchControl(c.Parent, watch, recursive);
                }
            }
        }

        //
        // Tests visibility of all ancestors
        //
        /// <summary>
        /// The study list puts its menu on the main window while it is shown and takes it away
        /// when it (or a control around it) is hidden.
        /// </summary>
        private void updateVisibility()
        {
            if (browser != null)
                browser.showMainMenu(ancestorsVisible());
        }

        private bool ancestorsVisible()
        {
            // A control counts as visible here only when it and every parent up to the root have
            // Visible set.
            System.Windows.Forms.Control p = this;
            while (p != null)
            {
                if (!p.Visible)
                {
                    return false;
                }
                p = p.Parent;
            }
            return true;
        }

        /** 
         * Overriden to release the designer components.
         */
        protected override void Dispose(bool disposing)
        {
            // Only designer components are released here; the form and watched ancestors are not
            // touched.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        // PT series without a Corrected Image value take it from their first image file; zoom needs it.
        private String addPetCorrectedImage(String xmlstring)
        {
            // XLM parse and replace occurrences.
            XmlDocument doc = new XmlDocument();
            // External resources are not resolved here either, matching the non-CDM path.
            doc.XmlResolver = null;
            doc.LoadXml(xmlstring);
            XmlNodeList series = doc.DocumentElement.SelectNodes("//SERIES");
            foreach (XmlNode se in series)
            {
                XmlNode mod = se.Attributes.GetNamedItem("T00080060"); //Modality for the series
                // Only series whose modality text equals PT, ignoring case, are patched; every
                // other series passes through unchanged.
                if (mod != null && String.Equals(mod.InnerText, "PT", StringComparison.OrdinalIgnoreCase))
                {
                    // The series-level value counts as missing when the attribute is absent or
                    // holds only whitespace; any non-blank value is kept as it is and no file is
                    // read.
                    XmlNode pixel_offset = se.Attributes.GetNamedItem("T00280051"); //Image Pixel Offset for the series
                    if (pixel_offset == null || pixel_offset.InnerText.Trim().Equals(""))
                    {
                        XmlNodeList images = se.SelectNodes("./IMAGE");
                        if (images.Count > 0)
                        {
                            // Retrieve the first image.
                            XmlNode image = images[0];
                            XmlNode image_uri = image.Attributes.GetNamedItem("T00041500");
                            if (image_uri != null)
                            {
                                // Read the first image.
                                // 1. Read the file as Part10.
                                // 2. Extract the StoredImageID.
                                DcmReader part10Reader = new DcmReader();

                                // relaxed data validation no longer optional - DataClusterRelaxed is default
                                DataCluster tmpCluster = new DataClusterRelaxed(lornevia.core.ContextBroker.infospace());
                                String imageURI = image_uri.InnerText;
                                // A null state from the read result is taken as success; on any
                                // other state the series is left unchanged and the method moves on
                                // to the next SERIES element.
                                if (part10Reader.read(tmpCluster, imageURI).state() == null)
                                {
                                    // Only the first node of the temporary cluster is used, so the
                                    // value always comes from the first IMAGE of the series.
                                    DataNode node = (DataNode)tmpCluster.content().iterator().next();
                                    DataSet seriesDs = DataModelUtil.getSeriesFromImage(node);
                                    if (seriesDs.contains(0x00280051))
                                    {
                                        String correctedImage = "";
                                        DataAttribute attr = seriesDs.get(0x00280051);
                                        // Multi-valued attributes are joined with a backslash and
                                        // no trailing separator: the values "1", "2" and "3"
                                        // become "1\2\3", and a single value "5" stays "5".
                                        String[] vals = (String[])attr.toArray(new String[0]);
                                        for (int i = 0; i < vals.Length; i++)
                                        {
                                            correctedImage += vals[i];
                                            if (i + 1 < vals.Length)
                                                correctedImage += "\\";
                                        }

                                        // so now replace the attribute.
                                        ((XmlElement)se).SetAttribute("T00280051", correctedImage);
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // The whole document is re-serialised, including series that were not touched, so the
            // caller always gets a rebuilt XML string rather than the input text.
            return doc.OuterXml;
        }

        /// <summary>
        /// Code generated by the .NET Compact Framework Visual Component Designer.
        /// Contents may be lost if manually altered.
        /// </summary>
        private void createUserControls()
        {
            browser = new CStudyListForm(this);
            SuspendLayout();
            //
            // browser
            //
            this.browser.Dock = System.Windows.Forms.DockStyle.Fill;
            this.browser.Location = new System.Drawing.Point(0, 32);
            this.browser.Name = "browser";
            this.browser.Size = new System.Drawing.Size(704, 402);
            this.browser.TabIndex = 1;
            // The form fills the whole control, so the fixed location and size above are
            // overridden by docking.
            Controls.Add(this.browser);
            ResumeLayout(false);
        }

        private void InitializeComponent()
        {
            SuspendLayout();
            // 
            // StudyListBrowserCLR
            // 
            Name = "StudyListBrowserCLR";
            Size = new System.Drawing.Size(704, 456);
            ResumeLayout(false);

        }

        /**
             * Replication of the UIUtil/BasePanel function
             * listeners which will be notified when an internal state change
             * occurs. Since externals can obtain references to the model, this
             * will be a general form event.
             *
             * <code>StudyListBrowser.Listener</code> is a specific
             * form of the listener.
             *
             * @return A List of listeners.
             * @deprecated
             */
        public virtual List getListeners()
        {
            return core.getListeners();
        }

        /** The externally exposed interface.
             */
        //-------------------   StudyListBrowser.Listeners -------------------
        public virtual void addListener(StudyListBrowser.Listener listener)
        {
            core.addListener(listener);
        }

        public virtual void removeListener(StudyListBrowser.Listener listener)
        {
            core.removeListener(listener);
        }

        /** The externally exposed interface.
             *
             */
        public virtual Object[] getCustomMenuItems()
        {
            return core.getCustomMenuItems();
        }

        //VW5.1 
        public virtual void addCustomMenuItem(Object menuItem)
        {
            core.addCustomMenuItem(menuItem);
        }
        //VW5.1 
        public virtual void removeCustomMenuItem(Object menuItem)
        {
            core.removeCustomMenuItem(menuItem);
        }

        public virtual void loadSelectedStudies()
        {
            // Loads whatever patients are selected in the form, bypassing XML parsing.
            browser.LoadAllSelectedPatients();
        }

        /** Implementor of StudyListBrowserCore. 
         */
        public class StudyListBrowserCoreImpl : StudyListBrowserCore
        {
            [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
            private StudyListBrowserCLR owner;

            /// <summary>
            /// Changes without extra information are forwarded with null event info, which the
            /// handler treats as no payload.
            /// </summary>
            public override void refresh(StudyListBrowserCore.Change content)
            {
                owner.handleStudyListEvent(content, null);
            }

            public override void refresh(StudyListBrowserCore.Change content, Object eventInfo)
            {
                owner.handleStudyListEvent(content, eventInfo);
            }

            public StudyListBrowserCoreImpl(StudyListBrowserCLR owner)
            {
                // The owner receives every refresh; it must be set before the core raises any
                // change.
                this.owner = owner;
            }
        }

    } // end class StudyListBrowserCLR
} // end namespace lornevia.application.ui.studylistbrowser
