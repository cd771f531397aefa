/*
 * Hosts the application's top-level screen as one control that switches between a login panel and
 * a main panel, whose work area holds the load, review, report and spy panels. selectPage is the
 * central path. It decides whether the full UI applies, redirects to Review when it does not,
 * lazily creates hosted controls from alias-configurable class names, toggles panel visibility and
 * then notifies listeners. The accessors return those lazily created controls, which stay null
 * until their page has been selected. Other members show message boxes, push progress into a data
 * set that createProgressDataSet must supply first, and show a one-shot notice when images arrive
 * for a loaded series.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Reflection;
using System.Xml;
using java.lang;
using java.io;
using java.util;
using lornevia.c4;
using lornevia.c4.utilities;
using lornevia.core;
using lornevia.data.model;
using lornevia.util;
using lornevia.application.core;
using lornevia.application.core.interfaces;
using lornevia.application.core.utilities;
using lornevia.application.plugin;
using lornevia.application.mirror.ui.viewingcontrols;
using lornevia.application.mirror.imaging.workflowselector;
using lornevia.application.imaging.viewpage;
using lornevia.application.ui.login;
using lornevia.application.ui.studylistbrowser;
using lornevia.application.ui.mainmenu;
using lornevia.application.mirror.ui.reportpage;
using lornevia.application.ui.spy;
using lornevia.application.ui.statusbar;
using static lornevia.application.ui.progressbar.ProgressBar.Model;

namespace lornevia.application.mirror
{
	public class MainUI : UserControl
	{
		#region Listener
		/// <summary>
		/// Receives page switches from selectPage, in registration order, after panel visibility
		/// has been updated; it is called only when the page actually changes.
		/// </summary>
		public interface Listener
		{
			void currentPageChanged(Page oldPage, Page newPage);
		}
		#endregion

		#region Page
		/// <summary>
		/// Closed set of named page values; each name maps to exactly one instance, so pages are
		/// compared by reference throughout this class.
		/// </summary>
		public sealed class Page
		{
			/// <summary>
			/// Returns None rather than null for a name that was never registered, e.g.
			/// getPage("Settings") yields None.
			/// </summary>
			public static Page getPage(string name)
			{
				Page page = None;

				if (pages.containsKey(name))
					page = (Page)pages.get(name);

				return page;
			}

			private Page(string name)
			{
				this.name = name;
			}

			public string getName()
			{
				return (name);
			}

			private string name; 
			/// <summary>
			/// Must stay declared before the static Page fields: static initializers run in textual
			/// order, so add would find pages null if this came later.
			/// </summary>
			private static Map pages = new HashMap();
			public static readonly Page None = add("None");
			public static readonly Page Login = add("Login");
			public static readonly Page Load = add("Load");
			public static readonly Page Review = add("Review");
			public static readonly Page Spy = add("Spy");
			public static readonly Page Report = add("Report");

			/// <summary>
			/// Registers the instance under its name; a repeated name would replace the earlier map
			/// entry while both instances still exist.
			/// </summary>
			private static Page add(string name)
			{
				Page page = new Page(name);
				pages.put(name, page);
				return page;
			}
		}
		#endregion

		/// <summary>
		/// Stores the product before ProductUtil.addControl registers this control with it, and
		/// loads three localised message fragments that newDataArrived combines later.
		/// </summary>
		public MainUI(lornevia.c4.Product product): base()
		{
			InitializeComponent();
			this.product = product;

			// Starting at None makes the first selectPage with any real page count as a change, so
			// its controls get built.
			currentPage = Page.None;
			progressDataSet = null;
			newDataArrivedMsgPopped = false;

			listeners = new java.util.ArrayList();
			logger = Log.getLogger(this);

			loginPagePanel.Dock = DockStyle.Fill;
			mainPagePanel.Dock = DockStyle.Fill;
			mainPageLoadPanel.Dock = DockStyle.Fill;
			mainPageReviewPanel.Dock = DockStyle.Fill;
			mainPageReportPanel.Dock = DockStyle.Fill;
			mainPageSpyPanel.Dock = DockStyle.Fill;

			// Important: Alerts and buttons need instance of WorkflowSelector before Workflow Console control is constructed
			workflowSelector = new WorkflowSelector();

			// Resolved by name from the context broker; the cast requires that binding to exist
			// with this type.
			lrm = (LocaleResourceManager)ContextBroker.bindToObject("#LocaleResourceManager");

			newSeriesReceived = lrm.getStringResource(Assembly.GetExecutingAssembly(), "lornevia.application.mirror.resources.MirrorRes", "NewSeriesReceivedMsg");
			newSeriesWithDescriptionReceived = lrm.getStringResource(Assembly.GetExecutingAssembly(), "lornevia.application.mirror.resources.MirrorRes", "NewSeriesWithDescriptionReceivedMsg");
			selectFromStudyList = lrm.getStringResource(Assembly.GetExecutingAssembly(), "lornevia.application.mirror.resources.MirrorRes", "SelectFromStudyListMsg");

			ProductUtil.addControl(this.product, this);
		}

		protected override void Dispose(bool disposing)
		{
			if( disposing && (components != null) )
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		//
		// Main method; behavior
		//

		public virtual void selectPage(Page page)
		{
			Page oldPage = currentPage;
			bool fullUI;

			// fullUI is read fresh on every call. Outside full UI the work panel is docked to
			// fill, and Login and Load are replaced by Review, e.g. selectPage(Login) shows
			// Review.
			fullUI = getFullUI(); 
			mainPageWorkPanel.Dock = fullUI ? DockStyle.None : DockStyle.Fill;
			if ((!fullUI) && ((page == Page.Login) || (page == Page.Load)))
				page = Page.Review;

			// The redirected page is what gets stored, so getCurrentPage and the listeners see
			// Review rather than the requested page.
			currentPage = page;
			// Selecting the current page again does nothing: no control creation, visibility
			// change or notification.
			if (oldPage != currentPage)
			{
                // Create panels on demand, lazy loading allows DB loading to be async
                if ((currentPage == Page.Login) && (login == null))
                {
                    // Each alias lets configuration replace the default class, whose name is the
                    // fallback argument; the login control is connected to the product through its
                    // host port right after creation.
                    String loginClass = ProductUtil.getClass("LOGIN_ALIAS", java.lang.Class.FromType(typeof(LoginCLR)).getName());
                    login = (Control)ProductUtil.createControl(loginPagePanel, loginClass);
                    ((Portal)login).port("#HostPort").connect(product);
                }
                if ((currentPage == Page.Load) && (dataBrowser == null))
                {
                    String studyListBrowserClass = ProductUtil.getClass("DATABROWSER_ALIAS", java.lang.Class.FromType(typeof(StudyListBrowserCLR)).getName());
                    dataBrowser = (Control)ProductUtil.createControl(mainPageLoadPanel, studyListBrowserClass);
                }

                // The view page, viewing controls and optional report page are created together on
                // the first Review or Load, so Load also builds the review controls behind it.
                if ((currentPage == Page.Review) || (currentPage == Page.Load))
				{
					if (viewPage == null)
					{
                        String viewingControlsClass = ProductUtil.getClass("MIRROR_VIEWINGCONTROLS_ALIAS", java.lang.Class.FromType(typeof(ToolbarCLR)).getName());
                        String viewPageClass = ProductUtil.getClass("VIEWPAGE_ALIAS", java.lang.Class.FromType(typeof(ViewPageCLR)).getName());
                        viewPage = (Control) ProductUtil.createControl(viewPagePanel, viewPageClass);
					    viewPage.BackColor = Color.Black;
                        viewingControls = (Control)ProductUtil.createControl(viewingControlsPanel, viewingControlsClass);

						// Without the reporting package reportPage stays null, and the Report
						// panel has no hosted control.
						if (IResponse.isCrystalReportsInstalled())
						{
							String reportPageClass = ProductUtil.getClass("MIRROR_REPORT_ALIAS", java.lang.Class.FromType(typeof(ReportPageCLR)).getName());
							reportPage = (Control) ProductUtil.createControl(mainPageReportPanel, reportPageClass);
						}

						// The toolbar panel height is the ButtonSize preference plus a 10-pixel
						// margin, and the view panel sits below it. With the default 56, the
						// toolbar is 66 pixels high and the view panel starts at y=66 and takes
						// the remaining review height.
						int viewingControlsHeight = Preference.getInt(
							java.lang.Class.FromType(typeof(ToolbarCLR)), "ButtonSize", 56);

						viewingControlsPanel.Height = viewingControlsHeight + 10;
						viewPagePanel.Location = new Point(0, viewingControlsHeight + 10);
						viewPagePanel.Height = mainPageReviewPanel.Height - viewingControlsPanel.Height;
					}
				}

				// The menu and status bar exist only in full UI and are built on the first
				// non-login page; until then getStatusBar and getProgressBar return null.
				if ((currentPage != Page.Login) && (currentPage != Page.None))
				{
					if (fullUI && (statusBar == null))
					{
                        String statusBarClass = ProductUtil.getClass("STATUSBAR_ALIAS", java.lang.Class.FromType(typeof(StatusBarCLR)).getName());
                        statusBar = (Control) ProductUtil.createControl(mainPageStatusBarPanel, statusBarClass);
					}
					if (fullUI && (mainMenu == null))
					{
                        String mainMenuClass = ProductUtil.getClass("MAINMENU_ALIAS", java.lang.Class.FromType(typeof(MainMenuCLR)).getName());
                        mainMenu = (Control) ProductUtil.createControl(mainPageMainMenuPanel, mainMenuClass);
					}
				}

				// Outside full UI spy stays null, so this check runs again on each later switch to
				// Spy.
				if ((currentPage == Page.Spy) && (spy == null))
				{
					if (fullUI)
					{
                        String spyClass = ProductUtil.getClass("SPY_ALIAS", java.lang.Class.FromType(typeof(SpyCLR)).getName());
                        String spyControlsClass = ProductUtil.getClass("SPYCONTROLS_ALIAS", java.lang.Class.FromType(typeof(SpyControlsCLR)).getName());
                        spy = (Control) ProductUtil.createControl(spyPageWorkPanel, spyClass);
                        spyControls = (Control) ProductUtil.createControl(spyPageControlPanel, spyControlsClass);
					}
				}

				// Exactly one work panel is visible. Login hides the whole main panel, and the
				// menu and status bar panels show only in full UI.
				loginPagePanel.Visible = page == Page.Login;
				mainPagePanel.Visible = page != Page.Login;
				mainPageLoadPanel.Visible = page == Page.Load;
				mainPageReviewPanel.Visible = page == Page.Review;
				mainPageReportPanel.Visible = page == Page.Report;
				mainPageSpyPanel.Visible = page == Page.Spy;
				mainPageMainMenuPanel.Visible = (page != Page.Login) && fullUI;
				mainPageStatusBarPanel.Visible = (page != Page.Login) && fullUI;

				// Listeners are walked with a live Java iterator, so a callback must not add or
				// remove listeners while it runs.
				Iterator it = listeners.iterator();
				while (it.hasNext())
				{
					Listener listener = (Listener) it.next();
					listener.currentPageChanged(oldPage, currentPage);
				}
			}
		}

		//
		// Accessors and mutators
		//
		public virtual bool getFullUI()
		{
			// A missing product, a missing controller or an absent fullUI decoration each yield
			// false.
			lornevia.c4.services.Controller controller = (product != null) ? (lornevia.c4.services.Controller)Result.resolve (product.getController ()) : null;

			bool fullUI;
			fullUI = (controller != null) && Result.resolveAsBoolean(controller.hasDecoration("fullUI"));

			return (fullUI);
		}

		public virtual Page getCurrentPage()
		{
			return (currentPage);
		}

		public virtual Control getLogin()
		{
			return (login);
		}

		public virtual Control getMainMenu()
		{
			return (mainMenu);
		}

		public virtual Control getStatusBar()
		{
			return (statusBar);
		}

		public virtual Control getProgressBar()
		{
			// Reaches the progress control through the status bar's panel port and its #Progress
			// pin; it is null until the status bar exists.
			return ((statusBar != null) ? (Control)((Portal)statusBar).port("#PanelPort").pin("#Progress").wire() : null);
		}

		public virtual Control getDataBrowser()
		{
			return (dataBrowser);
		}

		public virtual Control getViewingControls()
		{
			return (viewingControls);
		}

		public virtual Control getViewPage()
		{
			return (viewPage);
		}

		public virtual Control getReportPage()
		{
			return (reportPage);
		}

		public virtual Control getSpy()
		{
			return (spy);
		}

		public virtual Control getSpyControls()
		{
			return (spyControls);
		}

		public virtual WorkflowSelector getWorkflowSelector()
		{
			return (workflowSelector);
		}

		//
		// Methods
		//

		public virtual void displayHelpContents()
		{
			// The relative preference value is turned into an absolute path before the existence
			// check; a missing file gives a localised error box instead of opening help.
			String relativePath = Preference.getString(java.lang.Class.FromType(GetType()), "HelpFile", "${ProductDataPath}/config/lornevia.application.chm");
			String absolutePath = Locator.getAbsolutePath(relativePath);
			File documentFile = new File(absolutePath);
			if (documentFile.exists())
			{
				Help.ShowHelp(this, documentFile.getAbsolutePath());
			}
			else
			{
				String message = lrm.getStringResource(Assembly.GetExecutingAssembly(), "lornevia.application.mirror.resources.MirrorRes", "NoHelpMsg");
				String title = lrm.getStringResource(Assembly.GetExecutingAssembly(), "lornevia.application.mirror.resources.MirrorRes", "HelpErrorMsg");
				MessageBox.Show(null, message, title, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		public virtual void displayAboutMessageBox()
		{
			// Builds multi-line text from a fixed first line, adding a localised version line and
			// a build line from the assembly description when each is present.
			string versionText = "Talvetro I-Response";
			Version version = Assembly.GetExecutingAssembly().GetName().Version;
			if (version != null)
			{
				String prefixText = lrm.getStringResource(Assembly.GetExecutingAssembly(), "lornevia.application.mirror.resources.MirrorRes", "VersionText");
				versionText = versionText + "\n" + prefixText + " " + version.ToString();
			}
			AssemblyDescriptionAttribute buildAttribute = (AssemblyDescriptionAttribute)Attribute.GetCustomAttribute(Assembly.GetExecutingAssembly(), Type.GetType(java.lang.Class.FromType(typeof(AssemblyDescriptionAttribute)).getName()));
			if (buildAttribute != null)
			{
				String prefixText = lrm.getStringResource(Assembly.GetExecutingAssembly(), "lornevia.application.mirror.resources.MirrorRes", "BuildText");
				versionText = versionText + "\n" + prefixText + " " + buildAttribute.Description;
			}

            MessageBox.Show(versionText, caption, MessageBoxButtons.OK, MessageBoxIcon.Information);
		}

		public virtual void showInfo(String text, String caption)
		{
			MessageBox.Show(text, caption);
		}

		public virtual void showError(String message)
		{
			MessageBox.Show(message, caption, MessageBoxButtons.OK, MessageBoxIcon.Error);
		}

		public virtual bool showConfirmation(String message)
		{
			if (MessageBox.Show(message, caption, MessageBoxButtons.OKCancel, MessageBoxIcon.Question).Equals(DialogResult.OK))
				return (true);
			return (false);
		}

		/// <summary>
		/// Does nothing until createProgressDataSet has run. Row 0 holds the message, and when
		/// count equals total both values are zeroed: (5,5) stores 0/0, while (2,5) stores 2/5.
		/// beginUpdate and endUpdate bracket the writes as one update.
		/// </summary>
		public virtual void showProgress(String message, int count, int total, bool force)
		{
			if (progressDataSet != null)
			{
				progressDataSet.beginUpdate();
				progressDataSet.setAt(Progress.message, 0, message);
				if (count == total)
				{
					progressDataSet.setAt(Progress.total, 0, 0);
					progressDataSet.setAt(Progress.count, 0, 0);
				}
				else
				{
					progressDataSet.setAt(Progress.total, 0, total);
					progressDataSet.setAt(Progress.count, 0, count);
				}
				progressDataSet.endUpdate();
				// force pumps the message loop and then sleeps 200 ms on the calling thread, so
				// the change can be painted before a busy caller continues.
				if (force)
				{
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
		/// Duplicates are ignored, so a listener is notified once per change; equality follows the
		/// listener's Equals.
		/// </summary>
		public virtual void addListener (Listener listener)
		{
			if (listeners.contains(listener) == false)
			{
				listeners.add(listener);
			}
		}

		public virtual void removeListener (Listener listener)
		{
			if (listeners.contains(listener) == true)
			{
				listeners.remove(listener);
			}
		}

        // Output dir location can be specified by users
        public virtual string getOutputDir(string defaultOutputDir)
        {
            // Forward slashes become backslashes, so a configured C:/out is shown as C:\out. A
            // cancelled dialog returns null.
            FolderBrowserDialog folder = new FolderBrowserDialog();
            string localPath = defaultOutputDir.Replace("/", "\\");
            folder.SelectedPath = localPath;
            DialogResult result = folder.ShowDialog();
            if (result.Equals(DialogResult.OK))
            {
                return (folder.SelectedPath);
            }
            else
            {
                return (null);
            }
        }

		/// <summary>
		/// Exits only if the shutdown manager agrees, passing true through to canShutdown.
		/// </summary>
		public virtual void exit()
		{
			ShutdownManager shutdownManager = (ShutdownManager) ContextBroker.bindToObject("@Application.ShutdownManager");

			if (shutdownManager.canShutdown(true))
			{
				System.Windows.Forms.Application.Exit();
			}
		}

		/// <summary>
		/// Re-arms the new-data notice so the next newDataArrived can show it again.
		/// </summary>
		public virtual void dataChanged()
		{
			newDataArrivedMsgPopped = false;
		}

		/// <summary>
		/// Shows at most one notice between dataChanged calls. The flag is set before parsing, so a
		/// message that is not a new-images notification, or that concerns an unloaded series, also
		/// uses up the turn.
		/// </summary>
		public virtual void newDataArrived(List seriesList, String data)
		{
			if (!newDataArrivedMsgPopped)
			{
				newDataArrivedMsgPopped = true;
				
				// Check if text message is an event notification
				XmlDocument dataDoc = new XmlDocument();
				// Clearing the resolver stops the parser from fetching external resources that the
				// XML refers to.
				dataDoc.XmlResolver = null;
				dataDoc.LoadXml(data);

				XmlNode messageNode = dataDoc.SelectSingleNode("NOTIFY/MESSAGE");
				String dialogText = "";
				if (messageNode != null)
				{
					String messageValue = messageNode.InnerText;
					if (messageValue.Equals("WM_NEW_IMAGES_RECEIVED"))
					{
						String seriesDescription = "";

						// A notice appears only when the context carries a series uid that
						// isLoaded finds among the loaded series.
						XmlNode seriesNode = dataDoc.SelectSingleNode("NOTIFY/CONTEXT/T0020000E");
						if (seriesNode != null)
						{
							String seriesInstanceUid = seriesNode.InnerText;
							if (isLoaded(seriesList, seriesInstanceUid))
							{
								XmlNode seriesDescNode = dataDoc.SelectSingleNode("NOTIFY/CONTEXT/T00081030");
								if (seriesDescNode != null)
								{
									seriesDescription = seriesDescNode.InnerText;
								}
								// An empty or missing description falls back to the plain message.
								// Otherwise the description is placed between two fragments, so
								// any spacing must come from the resource strings.
								if (seriesDescription.Equals(""))
								{
									dialogText = newSeriesReceived;
								}
								else
								{
									dialogText = newSeriesWithDescriptionReceived+seriesDescription+selectFromStudyList;
								}
								showInfo(dialogText, caption);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Linear scan: a null list or uid yields false, and a series with no value at 0x0020000E
		/// reads as empty, so it cannot match a non-empty uid.
		/// </summary>
		private bool isLoaded(List seriesList, String seriesInstanceUid)
		{
			if ((seriesList != null) && (seriesInstanceUid != null))
			{
				for (int i = 0; i < seriesList.size(); i++)
				{
					DataNode series = (DataNode) seriesList.get(i);
					if(seriesInstanceUid.Equals(series.getStringAt(0x0020000E, 0, "")))
						return(true);
				}
			}
			return(false);
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Panel geometry comes from the resource file. mainPageWorkPanel nests the report, load,
		/// main menu, spy and review panels, while the status bar panel sits beside it in
		/// mainPagePanel.
		/// </summary>
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainUI));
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
		#endregion

		#region Fields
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
		private lornevia.c4.Product product;
		private Page currentPage;
		/// <summary>
		/// The hosted controls stay null until selectPage first creates them, and they are never
		/// recreated afterwards.
		/// </summary>
		private Control login;
		private Control mainMenu;
		private Control statusBar;
        private Control dataBrowser;
		private Control spy;
		private Control viewPage;
		private Control viewingControls;
		private Control reportPage;
		private Control spyControls;
		/// <summary>
		/// Null until createProgressDataSet runs; showProgress ignores calls while it is null.
		/// </summary>
		private DataSet progressDataSet;
		private WorkflowSelector workflowSelector;
		/// <summary>
		/// Set by newDataArrived and cleared by dataChanged.
		/// </summary>
		private bool newDataArrivedMsgPopped;
		/// <summary>
		/// Shared caption for the about, error, confirmation and new-data message boxes.
		/// </summary>
		private static String caption = "I-Response";
		/// <summary>
		/// Java list of Listener instances, kept free of duplicates by addListener.
		/// </summary>
		private List listeners;
		private lornevia.application.core.interfaces.Logger logger;
		private String newSeriesReceived;
		private String newSeriesWithDescriptionReceived;
		private String selectFromStudyList;
		private LocaleResourceManager lrm;
		#endregion
	}
}
