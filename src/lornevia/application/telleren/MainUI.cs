/*
 * Builds the main user control, which switches between a login area and a main area whose work
 * panel holds load, review, report and spy pages, one shown at a time. selectPage is the central
 * path: it records the new Page, creates each page's child controls through ProductUtil the first
 * time they are needed, toggles panel visibility and then tells registered Listener objects about
 * the change. The other methods expose those child controls and show message boxes and dialogs.
 * They also push progress into a shared data set once createProgressDataSet has run, and raise at
 * most one new-series notice between dataChanged calls.
 */
using util = java.util;
using vjslangClr = com.ms.vjsharp.lang; 
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using System.Reflection;
using lornevia.application.plugin;

namespace lornevia.application.telleren
{
    /// <summary>
    /// Hosts every page panel; the Page held in currentPage decides which one is visible, and each
    /// page's child controls are created on first use rather than in the constructor.
    /// </summary>
    public class MainUI : System.Windows.Forms.UserControl
    {
        private System.Windows.Forms.Panel spyPageWorkPanel;
        private System.Windows.Forms.Panel mainPageMainMenuPanel;
        private System.Windows.Forms.Panel spyPageControlPanel;
        private System.Windows.Forms.Panel mainPagePanel;
        private System.Windows.Forms.Panel mainPageStatusBarPanel;
        private System.Windows.Forms.Panel mainPageWorkPanel;
        private System.Windows.Forms.Panel loginPagePanel;
        private System.Windows.Forms.Panel mainPageSpyPanel;
        private System.Windows.Forms.Panel mainPageLoadPanel;
        private System.Windows.Forms.Panel mainPageReportPanel;
        private System.Windows.Forms.Panel mainPageReviewPanel;
        private System.Windows.Forms.Panel viewPagePanel;
        private System.Windows.Forms.Panel viewingControlsPanel;
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Page is a closed set of named instances: the constructor is private and only add calls
        /// it, so the static fields are the only pages and comparing them with == is enough.
        /// </summary>
        public sealed class Page
        {
            /// <summary>
            /// The map must stay declared above the static Page fields, because static initializers
            /// run in text order and add would otherwise put into a null map.
            /// </summary>
            private static java.util.Map pages = new java.util.HashMap();
            public static readonly MainUI.Page None = add("None");
            public static readonly MainUI.Page Login = add("Login");
            public static readonly MainUI.Page Load = add("Load");
            public static readonly MainUI.Page Review = add("Review");
            public static readonly MainUI.Page Spy = add("Spy");
            public static readonly MainUI.Page Report = add("Report");
            private String name;

            /// <summary>
            /// Looks the name up in the registry; an unknown or null name returns None instead of
            /// failing.
            /// </summary>
            public static MainUI.Page getPage(String name)
            {
                MainUI.Page page = None;
                if (pages.containsKey(name))
                    page = (MainUI.Page)pages.get(name);
                return page;
            }

            private Page(String name)
            {
                this.name = name;
            }

            public String getName()
            {
                return name;
            }

            /// <summary>
            /// Registers each instance under its name before it is stored in its public field; a
            /// repeated name would replace the earlier map entry, so getPage would then return the
            /// later instance.
            /// </summary>
            private static MainUI.Page add(String name)
            {
                MainUI.Page page = new MainUI.Page(name);
                pages.put(name, page);
                return page;
            }
        }

        /// <summary>
        /// Receives the previous and the new Page from selectPage, only after a real page change.
        /// </summary>
        public interface Listener
        {
            void currentPageChanged(MainUI.Page oldPage, MainUI.Page newPage);
        }

        private lornevia.c4.Product product;
        private System.Windows.Forms.Control login;
        private System.Windows.Forms.Control mainMenu;
        private System.Windows.Forms.Control statusBar;
        private System.Windows.Forms.Control dataBrowser;
        private System.Windows.Forms.Control spy;
        private System.Windows.Forms.Control viewPage;
        private System.Windows.Forms.Control viewingControls;
        private System.Windows.Forms.Control reportPage;
        private System.Windows.Forms.Control spyControls;

        /// <summary>
        /// Starts as None and changes only in selectPage; it is compared by reference against the
        /// Page fields.
        /// </summary>
        private Page currentPage;

        /// <summary>
        /// Stays null until createProgressDataSet is called, and showProgress does nothing while it
        /// is null.
        /// </summary>
        private lornevia.data.model.DataSet progressDataSet;
        private lornevia.application.mirror.imaging.workflowselector.WorkflowSelector workflowSelector;
        /// <summary>
        /// Set when newDataArrived takes a notification and cleared by dataChanged, so at most one
        /// notification is processed between two dataChanged calls.
        /// </summary>
        private bool newDataArrivedMsgPopped;
        /// <summary>
        /// Title for the about, error and confirmation boxes and for the new-series notice.
        /// </summary>
        private static String caption = "I-Response";

        /// <summary>
        /// Notified in insertion order by selectPage; addListener keeps it free of duplicates.
        /// </summary>
        private java.util.List listeners;
        private lornevia.application.core.interfaces.Logger logger;
        /// <summary>
        /// Localized message parts, read once in the constructor and joined by newDataArrived.
        /// </summary>
        String newSeriesReceived;
        String newSeriesWithDescriptionReceived;
        String selectFromStudyList;

		public MainUI(lornevia.c4.Product product)
		{
           // Must run first, because the panels docked below are created inside
           // InitializeComponent.
           InitializeComponent();
            this.product = product;
            currentPage = Page.None;
            progressDataSet = null;
            newDataArrivedMsgPopped = false;
            listeners = new java.util.ArrayList();
            logger = lornevia.application.core.utilities.Log.getLogger(this);

			// Filling makes each page panel cover its parent's whole area, so hiding all but one
			// leaves only that page on screen.
			loginPagePanel.Dock = DockStyle.Fill;
			mainPagePanel.Dock = DockStyle.Fill;
			mainPageLoadPanel.Dock = DockStyle.Fill;
			mainPageReviewPanel.Dock = DockStyle.Fill;
			mainPageReportPanel.Dock = DockStyle.Fill;
			mainPageSpyPanel.Dock = DockStyle.Fill;
            workflowSelector = new lornevia.application.mirror.imaging.workflowselector.WorkflowSelector();

            // Read once here through getResourceString so newDataArrived can build its text
            // without further lookups.
            newSeriesReceived = getResourceString("NewSeriesReceivedMsg");
            newSeriesWithDescriptionReceived = getResourceString("NewSeriesWithDescriptionReceivedMsg");
            selectFromStudyList = getResourceString("SelectFromStudyListMsg");

            // Runs last, once all fields and panels are ready.
            ProductUtil.addControl(product, this);
        }
        
        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                if (components != null) 
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }

        /// <summary>
        /// Records the page and, only when it differs from the current one, creates missing child
        /// controls, updates panel visibility and notifies listeners. Choosing the current page
        /// again does nothing beyond re-setting the work panel dock.
        /// </summary>
        public virtual void selectPage(Page page)
        {
            Page old = currentPage;
            // In the reduced UI the work panel fills the main area and Login and Load are
            // redirected to Review. For example, with getFullUI returning false,
            // selectPage(Page.Load) makes Review the current page.
            bool fullUI = getFullUI();
            mainPageWorkPanel.Dock = !fullUI ? DockStyle.Fill : DockStyle.None; 
            if (!fullUI)
            {
                if (page == MainUI.Page.Login || page == MainUI.Page.Load)
                    page = MainUI.Page.Review;
            }

            currentPage = page;

            // The comparison uses the page after redirection, so a redirected request for the page
            // already shown does nothing.
            if (old != currentPage)
            {
                // Each child control is created once, on first need, and kept.
                // ProductUtil.getClass looks up a class name under the alias key, falling back to
                // the default class given here, and createControl places the new control inside
                // the named panel.
                if (currentPage == Page.Login && login == null)
                {
                    String name = ProductUtil.getClass(
                        "LOGIN_ALIAS",
                        java.lang.Class.FromType(typeof(lornevia.application.ui.login.LoginCLR)).getName());
                    login = (System.Windows.Forms.Control)ProductUtil.createControl(loginPagePanel, name);
                    ((lornevia.core.Portal)login).port("#HostPort").connect(product);
                }

                if (currentPage == Page.Load && dataBrowser == null)
                {
                    String name = ProductUtil.getClass(
                        "DATABROWSER_ALIAS",
                        java.lang.Class.FromType(typeof(lornevia.application.ui.studylistbrowser.StudyListBrowserCLR)).getName());
                    dataBrowser = (System.Windows.Forms.Control)ProductUtil.createControl(mainPageLoadPanel, name);
                }

                // Load and Review share the view page and viewing controls, so visiting either one
                // creates them. The report page is created in the same step only when the Telleren
                // installation check returns true, so reportPage can stay null and the Report
                // panel empty.
                if (currentPage == Page.Review || currentPage == Page.Load)
                {
                    if (viewPage == null)
                    {
                        String vcName = ProductUtil.getClass(
                            "MIRROR_VIEWINGCONTROLS_ALIAS",
                            java.lang.Class.FromType(typeof(lornevia.application.telleren.ui.viewingcontrols.ToolbarCLR)).getName());
                        String vpName = ProductUtil.getClass(
                            "VIEWPAGE_ALIAS",
                            java.lang.Class.FromType(typeof(lornevia.application.imaging.viewpage.ViewPageCLR)).getName());
                        viewPage = (System.Windows.Forms.Control)ProductUtil.createControl(viewPagePanel, vpName);
                        viewPage.BackColor = Color.Black;
                        viewingControls = (System.Windows.Forms.Control)ProductUtil.createControl(viewingControlsPanel, vcName);

                        if (lornevia.application.telleren.Telleren.isCrystalReportsInstalled() == true)
                        {
                            String repName = ProductUtil.getClass(
                                "MIRROR_REPORT_ALIAS",
                                java.lang.Class.FromType(typeof(lornevia.application.mirror.ui.reportpage.ReportPageCLR)).getName());
                            reportPage = (System.Windows.Forms.Control)ProductUtil.createControl(mainPageReportPanel, repName);
                        }

                        //Calculate viewport size based on button size
                        int ButtonSize = lornevia.util.Preference.getInt(
                            java.lang.Class.FromType(typeof(lornevia.application.telleren.ui.viewingcontrols.ToolbarCLR)),
                            "ButtonSize",
                            56 );
                            
                        // The toolbar button size comes from preferences, with a default of 56.
                        // With that value the controls panel is 66 pixels tall, the view page
                        // starts at y = 62, and its height is the review panel height minus 66.
                        viewingControlsPanel.Height = ButtonSize + 10;
                        viewPagePanel.Location = new Point(0, ButtonSize + 6);
                        viewPagePanel.Height = mainPageReviewPanel.Height - viewingControlsPanel.Height;
                    }
                }


                // Every page other than Login and None shares the status bar and main menu, which
                // are created on the first such page.
                if (currentPage != Page.Login && currentPage != Page.None)
                {
                    if (statusBar == null)
                    {
                        String name = ProductUtil.getClass(
                            "STATUSBAR_ALIAS",
                            java.lang.Class.FromType(typeof(lornevia.application.ui.statusbar.StatusBarCLR)).getName());
                        statusBar = (System.Windows.Forms.Control)ProductUtil.createControl(mainPageStatusBarPanel, name);
                    }

                    if (mainMenu == null)
                    {
                        String name = ProductUtil.getClass(
                            "MAINMENU_ALIAS",
                            java.lang.Class.FromType(typeof(lornevia.application.ui.mainmenu.MainMenuCLR)).getName());
                        mainMenu = (System.Windows.Forms.Control)ProductUtil.createControl(mainPageMainMenuPanel, name);
                    }
                }

                // Spy controls are created only in full UI. Otherwise spy stays null, its panel is
                // shown empty, and creation is tried again on each later change to Spy.
                if (currentPage == Page.Spy &&  spy == null)
                {
                    if (fullUI)
                    {
                        String p = ProductUtil.getClass(
                            "SPY_ALIAS",
                            java.lang.Class.FromType(typeof(lornevia.application.ui.spy.SpyCLR)).getName());
                        String sp = ProductUtil.getClass(
                            "SPYCONTROLS_ALIAS",
                            java.lang.Class.FromType(typeof(lornevia.application.ui.spy.SpyControlsCLR)).getName());
                        spy = (System.Windows.Forms.Control)ProductUtil.createControl(spyPageWorkPanel, p);
                        spyControls = (System.Windows.Forms.Control)ProductUtil.createControl(spyPageControlPanel, sp);
                    }
                }

                // Visibility follows the resolved page: at most one page panel shows inside the
                // main area, while Login replaces the whole main area, including its menu and
                // status bar.
                loginPagePanel.Visible = page == Page.Login;
                mainPagePanel.Visible = page != Page.Login;
                mainPageLoadPanel.Visible = page == Page.Load;
                mainPageReviewPanel.Visible = page == Page.Review;
				mainPageReportPanel.Visible = page == Page.Report;
                mainPageSpyPanel.Visible = page == Page.Spy;
                mainPageMainMenuPanel.Visible = page != Page.Login;
                mainPageStatusBarPanel.Visible = page != Page.Login;

                //Notify event subscriber
                java.util.Iterator iter = listeners.iterator();
                // Listeners run after the panels are switched and receive the previous page and
                // the resolved page; an exception thrown by one listener keeps the rest from being
                // told.
                while( iter.hasNext() ) {
                    Listener listener = (Listener)iter.next();
                    listener.currentPageChanged(old, currentPage);
                }
            }
        }

        /// <summary>
        /// Returns false here; a subclass can override it to reach the Login, Load and Spy pages
        /// and to keep the work panel's resource layout.
        /// </summary>
        public virtual bool getFullUI()
        {
            return false;
        }

        public virtual MainUI.Page getCurrentPage()
        {
            return currentPage;
        }

        public virtual System.Windows.Forms.Control getLogin()
        {
            return login;
        }

        public virtual System.Windows.Forms.Control getMainMenu()
        {
            return mainMenu;
        }

        public virtual System.Windows.Forms.Control getStatusBar()
        {
            return statusBar;
        }

        /// <summary>
        /// Follows the status bar's panel port to its progress pin. Returns null until a page other
        /// than Login or None has created the status bar, or when nothing is wired to the pin.
        /// </summary>
        public virtual System.Windows.Forms.Control getProgressBar()
        {
            if (statusBar != null)
            {
                System.Windows.Forms.Control result = (System.Windows.Forms.Control)((lornevia.core.Portal)statusBar).port("#PanelPort").pin("#Progress").wire();
                if (result != null)
                    return result;
            }
            return null;
        }

        public virtual System.Windows.Forms.Control getDataBrowser() 
        {
            return dataBrowser;
        }

        public virtual System.Windows.Forms.Control getViewingControls() 
        {
            return viewingControls;
        }

        public virtual System.Windows.Forms.Control getViewPage() 
        {
            return viewPage;
        }

        public virtual System.Windows.Forms.Control getReportPage() 
        {
            return reportPage;
        }

        public virtual lornevia.c4.Product getProduct() 
        {
            return product;
        }

        public virtual System.Windows.Forms.Control getSpy() { 
            return spy;
        }

        public virtual System.Windows.Forms.Control getSpyControls() {
            return spyControls;
        }

        public virtual lornevia.application.mirror.imaging.workflowselector.WorkflowSelector getWorkflowSelector() { 
            return workflowSelector;
        }

        /// <summary>
        /// The help file path comes from preferences, with a default containing the
        /// ${ProductDataPath} placeholder that Locator.getAbsolutePath resolves; a missing file
        /// shows a localized error box instead of the help viewer.
        /// </summary>
        public virtual void displayHelpContents()
        {
            String helpFile = lornevia.util.Preference.getString(vjslangClr.ObjectImpl.getClass(this), "HelpFile", "${ProductDataPath}/config/lornevia.application.mirror.telleren.chm");
			helpFile = lornevia.application.core.utilities.Locator.getAbsolutePath(helpFile);

			java.io.File helpFileObj = new java.io.File(helpFile);
            if (helpFileObj.exists() == true) {
                Help.ShowHelp(this, helpFileObj.getAbsolutePath());
            }
            else
            {
                String errorMsg = getResourceString("NoHelpMsg");
                String caption = getResourceString("HelpErrorMsg");

                MessageBox.Show(null, errorMsg, caption, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Appends the executing assembly's version and its description attribute, each only when
        /// present, as version and build lines after a fixed title text.
        /// </summary>
        public virtual void displayAboutMessageBox()
        {
            String msgTxt = "Talvetro I-Response\u2122 CS 2.1";
            System.Version ver = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
            if (ver != null) {
                msgTxt = msgTxt + "\nVersion: " + ver.ToString();
            }

            AssemblyDescriptionAttribute descriptionAttribute =
                (AssemblyDescriptionAttribute)Attribute.GetCustomAttribute(Assembly.GetExecutingAssembly(), 
                                                                           Type.GetType(java.lang.Class.FromType(typeof(AssemblyDescriptionAttribute)).getName()));
            if (descriptionAttribute != null) {
                msgTxt = msgTxt + "\nBuild: " + descriptionAttribute.Description;
            }
            MessageBox.Show(msgTxt, MainUI.caption, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        public virtual void showInfo(String text, String caption)
        {
            MessageBox.Show(text, caption);
        }

        public virtual void showError(String message)
        {
            MessageBox.Show(message, MainUI.caption, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        /// <summary>
        /// Returns true only for OK; Cancel or closing the box gives false.
        /// </summary>
        public virtual bool showConfirmation(String message)
        {
            //Show confirmation message to the user
            DialogResult result;
            result = MessageBox.Show( message, MainUI.caption, MessageBoxButtons.OKCancel, MessageBoxIcon.Question);
            if (result.Equals(DialogResult.OK))
                return true;
            return false;
        }

        /// <summary>
        /// When count equals total, both are stored as 0; otherwise they are stored as given. For
        /// example, 3 of 10 stores 3 and 10, while 10 of 10 stores 0 and 0. The writes sit between
        /// beginUpdate and endUpdate so the three fields change as one update. With force, the
        /// message loop is pumped and the thread sleeps 200 ms so the change is painted even during
        /// blocking work.
        /// </summary>
        public virtual void showProgress(String message, int count, int total, bool force)
        {
            if (progressDataSet != null)
            {
                progressDataSet.beginUpdate();
                progressDataSet.setAt(lornevia.application.ui.progressbar.ProgressBar.Model.Progress.message, 0, message);
                if (count == total) {
                    progressDataSet.setAt(lornevia.application.ui.progressbar.ProgressBar.Model.Progress.total, 0, 0);
                    progressDataSet.setAt(lornevia.application.ui.progressbar.ProgressBar.Model.Progress.count, 0, 0);
                }
                else {
                    progressDataSet.setAt(lornevia.application.ui.progressbar.ProgressBar.Model.Progress.total, 0, total);
                    progressDataSet.setAt(lornevia.application.ui.progressbar.ProgressBar.Model.Progress.count, 0, count);
                }
                progressDataSet.endUpdate();
                if( force ) {
                    System.Windows.Forms.Application.DoEvents();
                    System.Threading.Thread.Sleep(200);
                }
            }
        }

        /// <summary>
        /// Takes the progress data set that showProgress fills from the product's progress hub
        /// (see ProgressHub).
        /// </summary>
        public virtual void createProgressDataSet()
        {
            progressDataSet = lornevia.application.mirror.ui.progress.ProgressHub.createProgressDataSet("MainUI");
        }

        /// <summary>
        /// Duplicates are ignored as judged by the list's contains, so a listener added twice is
        /// notified once per change and removed by a single removeListener call.
        /// </summary>
        public virtual void addListener(Listener listener)
        {
            if (!listeners.contains(listener))
                listeners.add(listener);
        }

        public virtual void removeListener(Listener listener)
        {
            if (listeners.contains(listener))
                listeners.remove(listener);
        }

        /// <summary>
        /// Lays out the panel tree. mainPagePanel holds the status bar and work panels, and the
        /// work panel holds the report, load, main menu, spy and review panels. Spy and review each
        /// hold their own two subpanels, and loginPagePanel sits beside mainPagePanel. Sizes and
        /// positions come from the resource file.
        /// </summary>
        private void InitializeComponent()
        {
			System.ComponentModel.ComponentResourceManager resources = 
				new System.ComponentModel.ComponentResourceManager(typeof(MainUI));
			this.spyPageWorkPanel = new System.Windows.Forms.Panel();
			this.mainPageMainMenuPanel = new System.Windows.Forms.Panel();
			this.spyPageControlPanel = new System.Windows.Forms.Panel();
			this.mainPagePanel = new System.Windows.Forms.Panel();
			this.mainPageStatusBarPanel = new System.Windows.Forms.Panel();
			this.mainPageWorkPanel = new System.Windows.Forms.Panel();
			this.mainPageReportPanel = new System.Windows.Forms.Panel();
			this.mainPageLoadPanel = new System.Windows.Forms.Panel();
			this.mainPageSpyPanel = new System.Windows.Forms.Panel();
			this.mainPageReviewPanel = new System.Windows.Forms.Panel();
			this.viewingControlsPanel = new System.Windows.Forms.Panel();
			this.viewPagePanel = new System.Windows.Forms.Panel();
			this.loginPagePanel = new System.Windows.Forms.Panel();
			this.mainPagePanel.SuspendLayout();
			this.mainPageWorkPanel.SuspendLayout();
			this.mainPageSpyPanel.SuspendLayout();
			this.mainPageReviewPanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// spyPageWorkPanel
			// 
			resources.ApplyResources(this.spyPageWorkPanel, "spyPageWorkPanel");
			this.spyPageWorkPanel.Name = "spyPageWorkPanel";
			// 
			// mainPageMainMenuPanel
			// 
			resources.ApplyResources(this.mainPageMainMenuPanel, "mainPageMainMenuPanel");
			this.mainPageMainMenuPanel.Name = "mainPageMainMenuPanel";
			// 
			// spyPageControlPanel
			// 
			resources.ApplyResources(this.spyPageControlPanel, "spyPageControlPanel");
			this.spyPageControlPanel.BackColor = System.Drawing.SystemColors.Control;
			this.spyPageControlPanel.Name = "spyPageControlPanel";
			// 
			// mainPagePanel
			// 
			this.mainPagePanel.Controls.Add(this.mainPageStatusBarPanel);
			this.mainPagePanel.Controls.Add(this.mainPageWorkPanel);
			resources.ApplyResources(this.mainPagePanel, "mainPagePanel");
			this.mainPagePanel.Name = "mainPagePanel";
			// 
			// mainPageStatusBarPanel
			// 
			resources.ApplyResources(this.mainPageStatusBarPanel, "mainPageStatusBarPanel");
			this.mainPageStatusBarPanel.Name = "mainPageStatusBarPanel";
			// 
			// mainPageWorkPanel
			// 
			resources.ApplyResources(this.mainPageWorkPanel, "mainPageWorkPanel");
			this.mainPageWorkPanel.Controls.Add(this.mainPageReportPanel);
			this.mainPageWorkPanel.Controls.Add(this.mainPageLoadPanel);
			this.mainPageWorkPanel.Controls.Add(this.mainPageMainMenuPanel);
			this.mainPageWorkPanel.Controls.Add(this.mainPageSpyPanel);
			this.mainPageWorkPanel.Controls.Add(this.mainPageReviewPanel);
			this.mainPageWorkPanel.Name = "mainPageWorkPanel";
			// 
			// mainPageReportPanel
			// 
			resources.ApplyResources(this.mainPageReportPanel, "mainPageReportPanel");
			this.mainPageReportPanel.Name = "mainPageReportPanel";
			// 
			// mainPageLoadPanel
			// 
			resources.ApplyResources(this.mainPageLoadPanel, "mainPageLoadPanel");
			this.mainPageLoadPanel.Name = "mainPageLoadPanel";
			// 
			// mainPageSpyPanel
			// 
			this.mainPageSpyPanel.Controls.Add(this.spyPageWorkPanel);
			this.mainPageSpyPanel.Controls.Add(this.spyPageControlPanel);
			resources.ApplyResources(this.mainPageSpyPanel, "mainPageSpyPanel");
			this.mainPageSpyPanel.Name = "mainPageSpyPanel";
			// 
			// mainPageReviewPanel
			// 
			this.mainPageReviewPanel.Controls.Add(this.viewingControlsPanel);
			this.mainPageReviewPanel.Controls.Add(this.viewPagePanel);
			resources.ApplyResources(this.mainPageReviewPanel, "mainPageReviewPanel");
			this.mainPageReviewPanel.Name = "mainPageReviewPanel";
			// 
			// viewingControlsPanel
			// 
			resources.ApplyResources(this.viewingControlsPanel, "viewingControlsPanel");
			this.viewingControlsPanel.Name = "viewingControlsPanel";
			// 
			// viewPagePanel
			// 
			resources.ApplyResources(this.viewPagePanel, "viewPagePanel");
			this.viewPagePanel.Name = "viewPagePanel";
			// 
			// loginPagePanel
			// 
			resources.ApplyResources(this.loginPagePanel, "loginPagePanel");
			this.loginPagePanel.Name = "loginPagePanel";
			// 
			// MainUI
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.mainPagePanel);
			this.Controls.Add(this.loginPagePanel);
			this.Name = "MainUI";
			this.mainPagePanel.ResumeLayout(false);
			this.mainPageWorkPanel.ResumeLayout(false);
			this.mainPageSpyPanel.ResumeLayout(false);
			this.mainPageReviewPanel.ResumeLayout(false);
			this.ResumeLayout(false);

        }

        /// <summary>
        /// Forward slashes become backslashes before the path is preselected, so "C:/out/run1"
        /// becomes "C:\out\run1". Returns the chosen folder on OK and null otherwise; a null
        /// default throws on Replace.
        /// </summary>
        public virtual System.String getOutputDir(System.String defaultOutputDir)
        {
            FolderBrowserDialog fbd = new FolderBrowserDialog();
            String convertedDefaultOutputDir = defaultOutputDir.Replace("/", "\\");

            fbd.SelectedPath = convertedDefaultOutputDir ;

            DialogResult result = fbd.ShowDialog();
            if (result.Equals(DialogResult.OK))
            {
                return fbd.SelectedPath;
            }
            return null;
        }

        /// <summary>
        /// Exits only when the shutdown manager, bound by name through ContextBroker, agrees
        /// through canShutdown(true).
        /// </summary>
        public virtual void exit()
        {
            lornevia.application.core.interfaces.ShutdownManager sdm = (lornevia.application.core.interfaces.ShutdownManager)lornevia.core.ContextBroker.bindToObject("@Application.ShutdownManager");
            if (sdm.canShutdown(true))
                System.Windows.Forms.Application.Exit();
        }

        /// <summary>
        /// Re-arms newDataArrived so the next notification can show a message again.
        /// </summary>
        public virtual void dataChanged()
        {
            logger.debug("dataChanged ");
			newDataArrivedMsgPopped = false;
        }
        
		/// <summary>
		/// The flag is set before the XML is parsed, so every notification blocks later ones until
		/// dataChanged, even one that is not about new images, names a series not in the list or
		/// fails to parse. Only a WM_NEW_IMAGES_RECEIVED message whose series appears in seriesList
		/// shows a notice.
		/// </summary>
		public virtual void newDataArrived(java.util.List seriesList, String data)
        {
			logger.debug("newDataArrived: Data " + data);
			if (newDataArrivedMsgPopped == false)
            {
				newDataArrivedMsgPopped = true;
                
				XmlDocument messageDoc = new XmlDocument();
				messageDoc.LoadXml(data);

				XmlNode msgNode = messageDoc.SelectSingleNode("NOTIFY/MESSAGE");
				String msgText = "";
				if (msgNode != null)
				{
					String msg = msgNode.InnerText;
					if (vjslangClr.StringImpl.equals(msg,"WM_NEW_IMAGES_RECEIVED")) {

						String seriesDescription = "";

						// The series UID comes from the context element T0020000E; isLoaded
						// compares it with the value stored at tag 0x0020000E of each series node.
						XmlNode node = messageDoc.SelectSingleNode("NOTIFY/CONTEXT/T0020000E");
						if (node != null)
						{
							String seriesInstanceUid = node.InnerText;

							if (isLoaded(seriesList, seriesInstanceUid)) {
								node = messageDoc.SelectSingleNode("NOTIFY/CONTEXT/T00081030");
								if (node != null)
								{
									seriesDescription = node.InnerText;
								}

								// With no description, the plain message is used. With description
								// "Chest", the text is newSeriesWithDescriptionReceived + "Chest"
								// + selectFromStudyList.
								if (vjslangClr.StringImpl.equals(seriesDescription, ""))
								{
									msgText = newSeriesReceived;
								} else {
									msgText = newSeriesWithDescriptionReceived + seriesDescription + selectFromStudyList;
								}
								showInfo(msgText, caption);
							}
						}
					}
				}
            }
        }
        
        /// <summary>
        /// Scans the series nodes in order and returns true at the first match; a null list or null
        /// UID returns false without scanning.
        /// </summary>
        private bool isLoaded(java.util.List seriesList, String seriesInstanceUid)
        {
            logger.debug("isLoaded - seriesInstanceUid " + seriesInstanceUid);
            if( seriesList != null && seriesInstanceUid != null) {
                for(int i = 0; i < seriesList.size(); i++ ) {
                    lornevia.data.model.DataNode node = (lornevia.data.model.DataNode)seriesList.get(i);
                    if (vjslangClr.StringImpl.equals(seriesInstanceUid, node.getStringAt(0x0020000E, 0, ""))) {
                        logger.debug("isLoaded - seriesInstanceUid " + seriesInstanceUid + " true ");
                        return true;
                    }
                }
            }
            logger.debug("isLoaded - seriesInstanceUid " + seriesInstanceUid + " false ");
            return false;
        }

        /// <summary>
        /// Binds the locale resource manager by name through ContextBroker on every call, then
        /// reads the key from the named resource set in the assembly of the type found by name.
        /// </summary>
        private static String getResourceString(String key)
        {
            System.Type type = System.Type.GetType("lornevia.application.mirror.MainUI");
            Assembly assembly = Assembly.GetAssembly(type);

            lornevia.util.LocaleResourceManager lrm = (lornevia.util.LocaleResourceManager)lornevia.core.ContextBroker.bindToObject("#LocaleResourceManager");
            return lrm.getStringResource(assembly, "lornevia.application.mirror.resources.MirrorRes", key);
        }

	}
}
