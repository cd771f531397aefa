#region Using directives

using System;

using java.io;
using java.lang;
using java.util;

using lornevia.core;
using lornevia.data;
using lornevia.data.model;
using lornevia.imaging.viewer;
using lornevia.util;
using lornevia.c4.services;
using lornevia.application.core.exceptions;
using lornevia.application.core.interfaces;
using lornevia.application.core.utilities;
using lornevia.application.ui.login;
using lornevia.application.ui.mainmenu;
using lornevia.application.ui.studylistbrowser;
using lornevia.application.imaging.utilities;
using lornevia.application.data.utilities;
using lornevia.application.c4.services.dicom;
using lornevia.application.mirror.data;
using lornevia.application.mirror.data.utilities;
using lornevia.application.mirror.imaging.utilities;
using lornevia.application.mirror.ui;
using lornevia.application.mirror.ui.suvpatientinfo;
using DC = lornevia.c4.services.dicom.DicomConstants;

#endregion

namespace lornevia.application.telleren
{
	/// <summary>
	/// Encapsulates the behavior of the application.
	/// <para>
	/// In the terminology of the architecture, the workflow object is a controller of the application.
	/// As a controller, it positions its decision-making authority right in the middle of the architecture.
	/// It supervises the configuration and synchronization of all the other control objects, referred to as the views
	/// 
	/// </para>
	/// </summary>
	public partial class MainWorkflow : Workflow
	{
		#region Public static fields

		/// <summary>
		/// Each implementation of a MainWorkflow has its own OUTPUT directory.  This key represents the 
		/// name of the java.util.Properties entry.
		/// </summary>
		public static String DATADIRECTORY_PREFERENCE = "DataDirectory";

		/// <summary>
		/// The default OUTPUT directory for each operating system.
		/// </summary>
		public static String DATADIRECTORY_DEFAULT = "${ProductDataPath}/data";

		#endregion

		#region Private fields

		/// <summary>
		/// This <code>StateChangeListener</code> is used to catch <i>login action</i> or 
		/// <i>main menu action</i> events from the Login or MainMenu objects.
		/// </summary>
		private readonly StateChangeListener controlModelSink;

		/// <summary>The MainWorkflow's Logger</summary>
		private lornevia.application.core.interfaces.Logger logger;

		///<summary>Reference to <code>Telleren</code> <code>Product</code> (the ResponseProduct and the Windows application)</summary>
		private Telleren product;

		///<summary>Reference to <code>MainUI</code> instance.</summary>
		private MainUI mainUI;

		/// <summary>List of pages initialized.</summary>
		private List pagesInitialized;

		/// <summary>The MirrorContext that stores, creates and maintains application information</summary>
		private MirrorContext mirrorContext;

		/// <summary>The date and time display of the status bar.</summary>
		private lornevia.application.mirror.StatusBarDateTime sbDateTime;

			/// <summary>The review page to be displayed when the dataBrowser is dismissed.</summary>
		private String lastReviewPage;
			
		/// <summary>The output directory used when saving data from the Report page.</summary>
		private String defaultOutputDir;

		/// <summary>A string representation of the data size and destination for the current dicom send operation</summary>
		private String dicomSendInfo;

		/// <summary>Reference to an Listener that listens to the OutputPort.</summary>
		private Portal.Listener outputPortSink;

		#endregion

		#region Constructors

		/// <summary>
		/// Constructor for the OutputPort <code>Listener</code> sink.  Enables the application to perform output
		/// tasks like Printing and Saving
		/// </summary>
		public MainWorkflow()
		{
			controlModelSink = new ControlModelListener(this);
			outputPortSink = new OutputPortListener(this);
			logger = Log.getLogger(this);
			logger.info("MainWorkflow instantiation started.");
			product = null;
			mainUI = null;
			pagesInitialized = new ArrayList();
			mirrorContext = null;
			sbDateTime = null;
			lastReviewPage = null;
			logger.info("MainWorkflow instantiation completed.");
		} //end constructor()

		#endregion

		#region Public function members

		/// <summary>
		/// Interface to core.Workflow implementation. Assigns a product with which application is to be started up. Initializes the 
		/// workflow if the context in process is ready.
		/// </summary>
		/// <param name="product">the application product to be run;</param>
		public virtual void setProduct(lornevia.c4.Product product)
		{
			// Only a Telleren product is taken; any other product is logged and left unassigned,
			// so product and mainUI stay null.
			if (product is Telleren)
			{
				this.product = (Telleren)product;
				this.mainUI = this.product.getMainUI();

				// The output directory comes from the preference keyed by
				// DATADIRECTORY_PREFERENCE, falling back to DATADIRECTORY_DEFAULT, and is made
				// absolute before use.
				this.defaultOutputDir = Locator.getAbsolutePath(Preference.getString(com.ms.vjsharp.lang.ObjectImpl.getClass(this), DATADIRECTORY_PREFERENCE, DATADIRECTORY_DEFAULT));
				File saveDir = new File(this.defaultOutputDir);
				// The directory is created up front so later saves from the Report page have a
				// place to write.
				if (!saveDir.exists())
				{
					saveDir.mkdirs();
				}

				// Initialization runs here only for a C4 product; otherwise it waits for run().
				if (this.product.isC4())
				{
					this.initialize();
				}
			}
			else
			{
				logger.error("Product expected to be an IResponse, was a [" + com.ms.vjsharp.lang.ObjectImpl.getClass(product).getName() + "].");
			}
		} //end setProduct()

		/// <summary>
		/// Switch to a different page.  Register any listeners.
		/// </summary>
		public virtual void reconfigure()
		{

			// pagesInitialized records which pages already have their listeners, so each listener
			// is added only once however often a page is shown.
			MainUI.Page page = mainUI.getCurrentPage();
			if (!pagesInitialized.contains(page))
			{
				if (page == MainUI.Page.Login)
				{
					((Actor)(mainUI.getLogin())).getModel().addListener(controlModelSink);
				}
				else if (page != MainUI.Page.None)
				{
					// The main menu listener, and the status bar clock on a full UI, are set up
					// only on the first page shown after Login.
					if (!pagesInitialized.contains(MainUI.Page.Load) && !pagesInitialized.contains(MainUI.Page.Review) && !pagesInitialized.contains(MainUI.Page.Spy))
					{
						if (mainUI.getFullUI())
						{
							this.sbDateTime = new lornevia.application.mirror.StatusBarDateTime(((Actor)(mainUI.getStatusBar())));
						}
						((Actor)(mainUI.getMainMenu())).getModel().addListener(controlModelSink);
					}

					if (page == MainUI.Page.Load)
					{
						((Actor)(mainUI.getDataBrowser())).getModel().addListener(controlModelSink);
					}
					// Load and Review share one output port listener and one SUV listener. Review
					// is marked as initialized when either page first appears, so showing the
					// other page later does not add them a second time.
					if ((page == MainUI.Page.Review || page == MainUI.Page.Load) && !pagesInitialized.contains(MainUI.Page.Review))
					{
						this.product.port("#OutputPort").addListener(outputPortSink);
						SuvUtils.addListenerForSuvUpdates(new SuvChangeListener(this));

						pagesInitialized.add(MainUI.Page.Review);
					}
				}
				// This check is needed because the step above may already have added Review.
				if (!pagesInitialized.contains(page))
				{
					pagesInitialized.add(page);
				}
			}
		} //end reconfigure()

		/// <summary>
		/// Call to cause the application to start executing. Go find the main window and start us up.
		/// </summary>
		/// <exception cref="AppConfigurationException">if this method is invoked without a MainWindow being bound (an application
		/// component that acts as the application's main event loop)</exception>
		public virtual void run()
		{
			// The main window must be bound before anything starts; otherwise this throws before
			// initialize() runs.
			if (!ContextBroker.isBound("@Application.MainWindow"))
			{
				throw new AppConfigurationException("No main window found.");
			}
			this.initialize();
			MainWindow mainWindow = (MainWindow)ContextBroker.bindToObject("@Application.MainWindow");
			mainWindow.run();
		}

		/// <summary>
		/// This function will process menu item selection. It will be called when a menu item is choosed.
		/// Subclases are expected to extend.
		/// </summary>
		/// <param name="chosen">The value of the menu item that has been selected.</param>
		public virtual void menuItemChosen(String chosen)
		{
			// Exact commands are compared ignoring case, while the "#View" branches below use
			// case-sensitive substring matches.
			if (chosen.Equals("#File.Exit", StringComparison.OrdinalIgnoreCase))
			{
				mainUI.exit();
			}
			else if (chosen.Equals("#Help.Index", StringComparison.OrdinalIgnoreCase))
			{
				mainUI.displayHelpContents();
			}
			else if (chosen.Equals("#Help.About", StringComparison.OrdinalIgnoreCase))
			{
				mainUI.displayAboutMessageBox();
			}
			else if (chosen.Equals("#File.StudyList", StringComparison.OrdinalIgnoreCase))
			{
				// The print dialog is closed before returning to the study list.
				PrintUtils.closePrintDialog();
				mainUI.selectPage(MainUI.Page.Load);
			}
			else if (chosen.Equals("#File.SpyPage", StringComparison.OrdinalIgnoreCase))
			{
				mainUI.selectPage(MainUI.Page.Spy);
			}
			else if (chosen.Equals("#File.Print", StringComparison.OrdinalIgnoreCase))
			{
				Object page = mainUI.getViewPage();
				// The first argument is 0 for Print and 1 for Save; keep them paired with their
				// menu items.
				PrintUtils.openFilmComposer(0, page, (IResponseProduct)product);
			}
			else if (chosen.Equals("#File.Save", StringComparison.OrdinalIgnoreCase))
			{
				Object page = mainUI.getViewPage();
				PrintUtils.openFilmComposer(1, page, (IResponseProduct)product);
			}
			else if (chosen.Equals("#File.ExportToDicomNode", StringComparison.OrdinalIgnoreCase))
			{
				exportDataToDicomServer();
			}
			else if (chosen.IndexOf("#View.Report", StringComparison.Ordinal) >= 0)
			{
				product.selectPage(MainUI.Page.Report, null, null);
			}
			else if (chosen.IndexOf("#View", StringComparison.Ordinal) >= 0)
			{
				String reviewPage = getReviewPageName(chosen);
				// A null name is passed over here; the page selection reports the error.
				if (reviewPage != null) // Error handled when select page attempted
				{
					String modality = null;
					String studyUID = null;
					// The review page name is split on dots: the third part is the modality and
					// the fourth the study UID. For example "Review.Page.PT" gives modality "PT"
					// and no study UID, and a name with two parts or fewer passes both as null.
					String[] reviewNameComponents = lornevia.application.core.utilities.StringUtil.split(reviewPage, ".");
					if (reviewNameComponents.Length > 2)
					{
						// needs to be at least 3
						modality = reviewNameComponents[2];
					}

					if (reviewNameComponents.Length > 3)
					{
						// needs to be at least 4
						studyUID = reviewNameComponents[3];
					}
					product.selectPage(MainUI.Page.Review , modality , studyUID);
				}
			}
			else if (chosen.Equals("#Tools.SuvMode.BodyWeight", StringComparison.OrdinalIgnoreCase))
			{
				// Each SUV mode sets the SUV type and then marks the chosen item within the
				// "#Tools.SuvMode" group.
				SuvUtils.setCurrentSuvType("Body Weight");
				product.updateMenuItemSelection("#Tools.SuvMode", chosen);
			}
			else if (chosen.Equals("#Tools.SuvMode.LeanBodyMass", StringComparison.OrdinalIgnoreCase))
			{
				SuvUtils.setCurrentSuvType("Lean Body Mass");
				product.updateMenuItemSelection("#Tools.SuvMode", chosen);
			}
			else if (chosen.Equals("#Tools.SuvMode.BodySurfaceArea", StringComparison.OrdinalIgnoreCase))
			{
				SuvUtils.setCurrentSuvType("Body Surface Area");
				product.updateMenuItemSelection("#Tools.SuvMode", chosen);
			}
			else if (chosen.Equals("#Tools.SuvPatientInfo", StringComparison.OrdinalIgnoreCase))
			{
				requestSUVRelatedPatientInformation();
			}
		} //end menuItemChosen()

		#endregion

		#region Private function members

		/// <summary>
		/// Binds the data backbone, synchronizes the current user and shows the Review page.
		/// </summary>
		/// <exception cref="AppIllegalStateException">if no product has been assigned</exception>
		private void initialize()
		{
			// Throws when no product has been assigned, because every later step depends on it.
			if (product == null)
			{
				String msg = getResourceString("StateExceptionMsg");
				throw new AppIllegalStateException(msg);
			}

			// The data backbone is optional; without it the user is not copied into the context,
			// but the Review page is still selected.
			if (ContextBroker.isBound("@Application.DataBackbone"))
			{
				mirrorContext = (MirrorContext)ContextBroker.bindToObject("@Application.DataBackbone");
			}

			if (mirrorContext != null && product != null)
			{
				UserRoleManager roleMgr = (UserRoleManager)ContextBroker.bindToObject("#UserRoleManager");
				String user = roleMgr.getCurrentUser();
				// An empty current user is not written to the context, so the "User.Id" value
				// already there is kept.
				if (String.CompareOrdinal(user, "") != 0)
				{
					lornevia.c4.Context ctx = (lornevia.c4.Context)lornevia.c4.utilities.Result.resolve(product.getContext());
					ctx.put("User.Id", user);
				}
			}

			product.selectPage(MainUI.Page.Review, null, null);
		} //end initialize()

		/// <summary>
		/// Export data in mirror or image workstation audience to a DICOM server
		/// </summary>
		private void exportDataToDicomServer()
		{
			// The export target comes from a system property; when it is absent the export is
			// skipped silently.
			String severInfo = Platform.getSystemProperty("lornevia/application/iresponse/fromP10ToDicomServer");

			if (severInfo == null)
				return;

			String[] serverProp = lornevia.application.core.utilities.StringUtil.split(severInfo, "/");

			// The property must have exactly four "/"-separated parts, in this order: destination
			// AE, destination address, source AE, source address. For example
			// "DEST/desthost/SRC/srchost". Any other count shows the raw value to the user and
			// stops.
			if (serverProp.Length != 4)
			{
				String title = getResourceString("SendFailedMsg");
				String msgPrompt = getResourceString("SendPromptMsg");
				Object[] args = { severInfo };
				String msg = String.Format(msgPrompt , args);
				mainUI.showInfo(msg, title);
				return;
			}

			DataCluster cluster = ((lornevia.application.data.DataContext)mirrorContext).getCluster();
			if (cluster == null)
				return;

			DataNode ds = cluster.getRoot();
			if (ds == null)
				return;

			// One StoreSCU is configured once and reused for every instance sent below.
			StoreSCU storeSCU = new StoreSCU();
			DataSet set = storeSCU.getModel();
			set.setAt(DicomService.Model.destinationAE, 0, serverProp[0]);
			set.setAt(DicomService.Model.destinationAddress, 0, serverProp[1]);
			set.setAt(DicomService.Model.sourceAE, 0, serverProp[2]);
			set.setAt(DicomService.Model.sourceAddress, 0, serverProp[3]);

			// The tree is walked study, then series, then instance. Nodes with modality "PR" are
			// neither counted nor sent.
			int studyNodeCount = ds.children().size();
			for (int i = 0; i < studyNodeCount; i++)
			{
				DataNode studyNode = (DataNode)ds.children().get(i);

				int seriesNodeCount = studyNode.children().size();
				for (int j = 0; j < seriesNodeCount; j++)
				{
					DataNode seriesNode = (DataNode)studyNode.children().get(j);

					int cnt = seriesNode.children().size();
					// Sendable instances are counted in a first pass so each progress message can
					// show the series total.
					int instanceCount = 0;
					for (int k = 0; k < cnt; k++)
					{
						DataNode instNode = (DataNode)seriesNode.children().get(k);

						String modality = ((DataSet)instNode).getStringAt(DC.DcmElt.MODALITY, 0, "");
						if (!modality.Equals("PR", StringComparison.OrdinalIgnoreCase))
						{
							instanceCount++;
						}
					}

					String str = new Integer(instanceCount).ToString();
					for (int k = 0; k < cnt; k++)
					{
						DataNode instNode = (DataNode)seriesNode.children().get(k);

						String modality = ((DataSet)instNode).getStringAt(DC.DcmElt.MODALITY, 0, "");
						if (!modality.Equals("PR", StringComparison.OrdinalIgnoreCase))
						{
							String dataFile = getXmlString(instNode);

							//create a progress DataSet to get the real-time progress display
							//set the interval size according to how many instances in the series
							int size = instNode.children().size();
							// The progress interval is one fifth of the child count. For example
							// 12 children give 2 and 4 children give 0, by integer division.
							set.setAt(DicomService.Model.progressInterval, 0, (size / 5));
							// A fresh progress data set is created before each send.
							mainUI.createProgressDataSet();
							// dicomSendInfo must be set before DicomSaveProgress is constructed,
							// because the constructor reads it to build its message.
							dicomSendInfo = "" + (k + 1).ToString() + " from " + str;
							storeSCU.output(dataFile, new DicomSaveProgress(this, instNode, size));
						}
					}
				}
			}
		} //end exportDataToDicomServer()

		/// <summary>
		/// SUV measurement depends on additional information, which is obtained from the current series.
		/// This method will trigger periodic updates of suv type (if that is specified) as new information
		/// is obtained.
		/// </summary>
		private void requestSUVRelatedPatientInformation()
		{
			Map viewPortContents = null;
			Portal p = (Portal)mainUI.getViewPage();
			// Viewer contents are read from the first pin of "#ObjectsPort"; with no pin there is
			// nothing to do.
			if (p.port("#ObjectsPort").count() > 0)
			{
				viewPortContents = (Map)((Portal)p).port("#ObjectsPort").pin(0).wire();
			}

			if (viewPortContents == null)
				return;

			// loop over all viewers to look for any views, we need the currency for each viewer. if that's
			// >= 0, then the viewer has something in it.
			Viewer foundViewer = null;
			// A currency of -1 means the viewer is empty. The first viewer with a currency of 0 or
			// more is used.
			int foundCurrency = - 1;
			for (Iterator it = viewPortContents.values().iterator(); it.hasNext(); /*nothing */)
			{
				Object obj = it.next();
				if (obj is Viewer)
				{
					Viewer viewer = (Viewer)obj;
					DataSet set = (DataSet)((DataEntity)((Actor)viewer).getModel()).select("./viewer:currency/viewer:Currency")[0];
					foundCurrency = set.getIntAt(0x4007500C, 0, -1);
					if (foundCurrency >= 0)
					{
						foundViewer = viewer;
						break;
					}
				}
			}

			if (foundViewer == null)
				return;

			// get the image data based on the given frame number (Currency #) (the dataPoint)
			DataView dataView = ImageUtils.getFirstDataView(foundViewer);
			DataNode imageNode = dataView.image(new DataPoint(foundCurrency));
			if (imageNode == null)
				return;

			// get the data node that has the series node for that image
			DataNode sourceSeriesNode = DataModelUtil.getSourceSeriesFromImage(imageNode);
			if (sourceSeriesNode == null)
				return;

			// get the series' series uid.
			String sourceSeriesUID = ((DataSet)sourceSeriesNode).getStringAt(DC.DcmElt.SERIES_UID, 0, "");
			// Without a series UID the SUV request cannot be made, so it is logged and dropped.
			if (sourceSeriesUID.Equals(""))
			{
				logger.info("requestSUVRelatedPatientInformation(): can't determine series UID");
				return;
			}

			// we know the series, now we can set up to call the SuvManager and get information about that series.
			SuvPatientInfoUI suvExtraInfoUI = new SuvPatientInfoUI();
			// The request goes out with the found series UID and the image shown at that currency.
			SuvUtils.requestSuvInfo(suvExtraInfoUI, sourceSeriesUID, imageNode);
		}

		/// <summary>
		/// Convenience function to find all current viewer instances, and tell each to
		/// recalculate any existing measurements (since some types of measurements cache
		/// the calculation, and thus may need to be updated).
		/// </summary>
		private void recalculateMeasurements()
		{
			Map viewPortContents = null;
			Portal p = (Portal)mainUI.getViewPage();
			if (p.port("#ObjectsPort").count() > 0)
			{
				viewPortContents = (Map)((Portal)p).port("#ObjectsPort").pin(0).wire();
			}

			if (viewPortContents == null)
				return;

			for (Iterator it = viewPortContents.values().iterator(); it.hasNext(); /*nothing */)
			{
				Object obj = it.next();
				if (obj is Viewer)
				{
					Viewer viewer = (Viewer)obj;
					DataView dataView = ImageUtils.getFirstDataView(viewer);
					if (dataView == null)
						continue;

					// get the total number of images there should be.
					int total = 0;
					// The image count is the sum of the lengths over every rank. For example a
					// rank of 2 with lengths 3 and 4 gives 7 indexes to visit.
					for (int i = 0; i < dataView.rank(); i++)
					{
						total = total + dataView.length(i);
					}

					// loop over those images to recalc
					for (int index = 0; index < total; index++)
					{
						DataNode imageNode = dataView.image(new DataPoint(index));
						// Images with no node or no presentation state are skipped; only
						// presentation states carry measurements to recalculate.
						if (imageNode == null)
							continue;

						// get the presentation state
						DataNode presentationState = dataView.presentation(new DataPoint(index));
						if (presentationState == null)
							continue;

						MeasureUtils.recalculateMeasurements((DataSet)presentationState);
					}
				}
			}
		}

		/// <summary>
		/// Helper utility to resolve the given main menu item value to tell if it's the name of a ReviewPage, and if so,
		/// what's the name of that ReviewPage
		/// </summary>
		private String getReviewPageName(String chosen)
		{
			DataSet mainMenu = null;

			// it might not be initialized yet
			if (mainUI.getMainMenu() == null)
			{
				// wanted to only do one select, but it didn't seem to work
				DataEntity[] entity = ((DataEntity)product.getModel()).select("//product:Child[product:childName='#MainMenu']");
				if (entity.Length > 0)
				{
					mainMenu = (DataSet)entity[0];
				}
			}
			else
			{
				mainMenu = ((Actor)(mainUI.getMainMenu())).getModel();
			}

			// now search
			if (mainMenu != null)
			{
				// The chosen value is put directly into the query; a value with no matching item
				// yields null.
				DataEntity[] entity = ((DataEntity)mainMenu).select(".//mainmenu:Item[config:name='" + chosen + "']");
				if (entity.Length > 0)
				{
					DataSet options = (DataSet)entity[0];
					return options.getStringAt(MirrorDictionary.Attributes.reviewPageName, 0, null);
				}
			}

			return null;
		}

		/// <summary>
		/// Handles <i>login action</i> StateChangeEvents from the Login object.
		/// </summary>
		private void doLoginAction()
		{
			if (mainUI.getLogin() == null)
			{
				return;
			}

			DataSet ds = ((Actor)(mainUI.getLogin())).getModel();
			if (ds != null)
			{
				// for reliability, make sure login on mirror is the same as the one on the user role management
				if (mirrorContext != null && product != null)
				{
					UserRoleManager roleMgr = (UserRoleManager)ContextBroker.bindToObject("#UserRoleManager");
					String user = roleMgr.getCurrentUser();
					if (String.CompareOrdinal(user, "") != 0)
					{
						lornevia.c4.Context ctx = (lornevia.c4.Context)lornevia.c4.utilities.Result.resolve(product.getContext());
						ctx.put("User.Id", user);
					}
				}

				// determine the action from login screen
				String action = ds.getStringAt(Login.Model.action, 0, "");
				// Only "login" and "shutdown" are acted on, ignoring case; any other action is
				// ignored.
				if (action.Equals("login", StringComparison.OrdinalIgnoreCase))
				{
					mainUI.selectPage(MainUI.Page.Load);
				}
				else if (action.Equals("shutdown", StringComparison.OrdinalIgnoreCase))
				{
					mainUI.exit();
				}
			}
		}

		/// <summary>
		/// Handles <i>(various browser)</i> StateChangeEvents from the DataBrowser object.
		/// </summary>
		private void doBrowserAction()
		{
			if (mainUI.getDataBrowser() == null)
			{
				return;
			}

			DataSet ds = ((Actor)(mainUI.getDataBrowser())).getModel();

			if (ds != null)
			{
				int action = 0;

				if (ds.contains(StudyListBrowser.Model.loadComplete))
				{
					action = ds.getIntAt(StudyListBrowser.Model.loadComplete, 0, 0);
				}
				else if (ds.contains(lornevia.application.ui.p10browser.P10Browser.Model.loadComplete))
				{
					action = ds.getIntAt(lornevia.application.ui.p10browser.P10Browser.Model.loadComplete, 0, 0);
				}
			}
		}

		/// <summary>
		/// Helper function to see if the data just loaded is supposed to take you back to the Review page
		/// </summary>
		private void doReturnToReviewPage()
		{
			if (mainUI.getDataBrowser() == null)
			{
				return;
			}

			DataSet ds = ((Actor)(mainUI.getDataBrowser())).getModel();
			if (ds != null)
			{
				int action = 0;

				if (ds.contains(StudyListBrowser.Model.returnToReviewPage))
				{
					action = ds.getIntAt(StudyListBrowser.Model.returnToReviewPage, 0, 0);
				}

				// The Review page is shown only when the flag is 1 and the data source actually
				// holds content.
				if (action == 1)
				{
					if (((lornevia.application.data.DataContext)mirrorContext).getSource().content().size() > 0)
					{
						product.selectPage(MainUI.Page.Review, null, null);
					}
				}
			}
		}

		/// <summary>
		/// Handles <i>menu action</i> StateChangeEvents from the MainMenu object.
		/// </summary>
		private void doMainMenuAction()
		{
			if (mainUI.getMainMenu() == null)
			{
				return;
			}
			DataSet ds = ((Actor)(mainUI.getMainMenu())).getModel();
			if (ds != null)
			{
				// determine the selection from main menu
				String chosen = ds.getStringAt(MainMenu.Model.chosen, 0, "");
				menuItemChosen(chosen);
			}
		}

		/// <summary>
		/// Configures the destination of the given output service.
		/// </summary>
		/// <param name="service">The service used to write the data.</param>
		/// <param name="outputDir">The output directory; when null the user is asked for one.</param>
		/// <param name="dataSize">The approximate number of data elements being written.</param>
		/// <returns>false if no output directory could be determined, true otherwise</returns>
		private bool setDestination(DICOMOutService service, String outputDir, int dataSize)
		{
			if (service is lornevia.application.mirror.services.dicom.P10Exporter)
			{
				lornevia.application.mirror.services.dicom.P10Exporter exporter = (lornevia.application.mirror.services.dicom.P10Exporter)service;
				// When no directory is given the user is asked, starting from defaultOutputDir. If
				// the user gives none, false is returned and nothing is configured.
				if (outputDir == null)
				{
					outputDir = mainUI.getOutputDir(defaultOutputDir);
				}
				if (outputDir == null)
				{
					return false;
				}

				// The progress interval is a tenth of the data size but never below 1. For example
				// 25 gives 2 and 5 gives 1.
				int interval = System.Math.Max(1, dataSize / 10);
				exporter.getModel().setAt(DicomService.Model.progressInterval, 0, interval);
				exporter.getModel().setAt(DicomService.Model.p10ExportDestination, 0, outputDir);
			}
			else if (service is StoreSCU && !mirrorContext.getRemoteAE().Equals(""))
			{
				StoreSCU storeSCU = (StoreSCU)service;
				DataSet set = storeSCU.getModel();
				set.setAt(DicomService.Model.sourceAE, 0, mirrorContext.getLocalAE());
				set.setAt(DicomService.Model.sourceAddress, 0, mirrorContext.getLocalAddress());
				set.setAt(DicomService.Model.destinationAE, 0, mirrorContext.getRemoteAE());
				set.setAt(DicomService.Model.destinationAddress, 0, mirrorContext.getRemoteAddress());
			}
			return true;
		} //end setDestination()

		/// <summary>
		/// Logs a saved series and writes the matching HIPAA audit message.
		/// </summary>
		/// <param name="series">The series that has been saved.</param>
		private void logSeriesInfo(DataNode series)
		{
			DataNode study = series.getParent();
			DataNode patient = study.getParent();

			// (0008,0020) study date
			String studyDate = ImageUtils.dicomDate(((DataSet)study).getStringAt(0x00080020, 0, ""), 3);
			String seriesName = studyDate + " " + ((DataSet)series).getStringAt(DC.DcmElt.SERIES_DESCRIPTION, 0, "");
			Log.getLogger(this).info("Saved series " + seriesName);

			// (0010,0010) patient name, (0020,000D) study instance uid
			String patientName = ((DataSet)patient).getStringAt(0x00100010, 0, "");
			String studyUID = ((DataSet)study).getStringAt(0x0020000D, 0, "");
			String seriesUID = ((DataSet)series).getStringAt(DC.DcmElt.SERIES_UID, 0, "");
			String modality = ((DataSet)series).getStringAt(DC.DcmElt.MODALITY, 0, "");

			String action;
			// Presentation states are audited under their own action; every other modality counts
			// as a new series.
			if (modality.Equals("PR", StringComparison.OrdinalIgnoreCase))
			{
				action = LogMessage.AuditActions.PresentationState;
			}
			else
			{
				action = "New Series Created";
			}

			LogMessage logMsg = new LogMessage("", LogMessage.ID.SomeAudit, new String[]
				{
					"#Action", action,
					"#PatientName", patientName,
					"#StudyUid", studyUID,
					"#SeriesId", seriesUID
				});
			// Audit entries go to the dedicated HIPAA logger, apart from the workflow log.
			Log.getLogger("lornevia.application.HIPAA").audit(logMsg);
		} //end logSeriesInfo()

		/// <summary>
		/// Builds the HIPAA audit message for a secondary capture saved into the given directory.
		/// </summary>
		/// <param name="directoryPath">The directory that holds the saved files.</param>
		/// <returns>the audit message, or null if the first file could not be read</returns>
		private LogMessage constructSCHIPAALog(String directoryPath)
		{
			LogMessage logMsg = null;
			File directory = new File(directoryPath);
			if (directory.exists() && directory.isDirectory())
			{
				// Only the first file in the directory is read to identify patient, study and
				// series. An empty or missing directory gives null.
				File[] files = directory.listFiles();
				if (files != null && files.Length > 0)
				{
					String fileName = files[0].getAbsolutePath();
					lornevia.data.dicom.DcmReader reader = new lornevia.data.dicom.DcmReader();
					DataCluster cluster = new lornevia.application.data.DataClusterRelaxed(ContextBroker.infospace());
					// A null state is treated as a successful read; any other state leaves the
					// message null.
					if (((lornevia.util.AsyncResult)reader.read(cluster, fileName)).state() == null)
					{
						DataNode series = DataModelUtil.getSeriesFromImage((DataNode)cluster.content().iterator().next());
						DataNode study = series.getParent();
						DataNode patient = study.getParent();

						logMsg = new LogMessage("", LogMessage.ID.SomeAudit, new String[]
							{
								"#Action", LogMessage.AuditActions.SecondaryCapture,
								"#PatientName", ((DataSet)patient).getStringAt(0x00100010, 0, ""),
								"#StudyUid", ((DataSet)study).getStringAt(0x0020000D, 0, ""),
								"#SeriesId", ((DataSet)series).getStringAt(DC.DcmElt.SERIES_UID, 0, "")
							});
					}
				}
			}
			return logMsg;
		} //end constructSCHIPAALog()

		#endregion

		#region Private static function members

		private static String getResourceString(String key)
		{
			// Resources are looked up in the assembly that holds the mirror MainWorkflow type and
			// its MirrorRes bundle.
			Type type = Type.GetType("lornevia.application.mirror.MainWorkflow");
			System.Reflection.Assembly ass = System.Reflection.Assembly.GetAssembly(type);
			LocaleResourceManager manager = (LocaleResourceManager)ContextBroker.bindToObject("#LocaleResourceManager");
			return manager.getStringResource(ass, "lornevia.application.mirror.resources.MirrorRes", key);
		}

		#endregion

		/// <summary>
		/// Shares information between the parent and inner workflow.
		/// </summary>
		private class SaveProgress : OutputService.OutputStatus.Listener
		{
			private String progressMsg;
			private Object data;
			private int dataSize;
			private String outputDir;
			private lornevia.c4.AsyncResult voidResult;

			/// <summary>An audit message used to record secondary capture save actions</summary>
			public LogMessage hipaaLogMsg;

			private MainWorkflow parent;

			/// <summary>
			/// Constructor for a nested class that stores information related to saving data to the file system.
			/// </summary>
			/// <param name="parent">The owning workflow.</param>
			/// <param name="data">The data being saved.</param>
			/// <param name="dataSize">The approximate number of data elements being saved.</param>
			/// <param name="outputDir">The output directory the dat is being saved to.</param>
			public SaveProgress(MainWorkflow parent, Object data, int dataSize, String outputDir)
			{
				this.parent = parent;
				this.voidResult = new lornevia.c4.utilities.CompletedResult(this, null);
				this.data = data;
				this.dataSize = dataSize;
				this.outputDir = outputDir;
				String msg = getResourceString("SaveProgressMsg");
				this.progressMsg = msg;
				// A data size of 1 shows progress right away, because no periodic updates are
				// expected.
				if (dataSize == 1)
				{
					parent.mainUI.showProgress(this.progressMsg, 1, 2, true);
				}

				// If this is a directory save action also construct the HIPAA log message now
				if (data is String)
				{
					this.hipaaLogMsg = parent.constructSCHIPAALog((String)data);
				}
			}

			/// <summary>
			/// Tell the Output dialog how far we are through the save process for the current file type.
			/// </summary>
			/// <param name="result">Ignored</param>
			/// <param name="progress">2 int array: [0] current position, [1] current target</param>
			/// <returns>asynchronous result (completed result)</returns>
			public virtual lornevia.c4.AsyncResult progress(OutputService.OutputStatus result, int[] progress)
			{
				parent.mainUI.showProgress(this.progressMsg, progress[0], progress[1], false);
				return voidResult;
			} //end progress()

			/// <summary>
			///  If we got ended as we were expecting, update the file system with the new data saved.
			///  If we got ended because of  an error, post or log the error
			///  Either way, shut down the saving dialog.
			///  </summary>
			///  <param name="result">Not used</param>
			/// <param name="status">one of (succeeded, failed, canceled)</param>
			///  <returns>asynchronous result (completed result)</returns>
			public virtual lornevia.c4.AsyncResult status(OutputService.OutputStatus result, String status)
			{
				// Progress is cleared first on every status, whatever the outcome.
				parent.mainUI.showProgress(this.progressMsg, 0, 0, false);

				if (status.Equals(((IntEnum)DicomStatus.Status.succeeded).ToString()))
				{
					if (this.data is DataNode)
					{
						DataNode node = (DataNode)this.data;
						parent.logSeriesInfo(node);
						((DataSet)node).setAspect(parent.mirrorContext, 4, new Integer(1));
						String modality = ((DataSet)node).getStringAt(DC.DcmElt.MODALITY, 0, "");
						if (modality.Equals("PR", StringComparison.OrdinalIgnoreCase))
						{
							// For presentation states each instance records the path it was
							// written to: the output directory, then the SOP instance UID, then
							// ".dcm".
							if (this.outputDir != null)
							{
								List children = node.children();
								for (int i = 0; i < children.size(); i++)
								{
									DataNode instance = (DataNode)children.get(i);
									String amsFileName = outputDir + "\\" + ((DataSet)instance).getStringAt(DC.DcmElt.SOP_INSTANCE_UID, 0, "") + ".dcm";
									((DataSet)instance).setAt(0x65092002, 0, amsFileName);
								}
							}
						}
					}
					else if (this.data is ArrayList)
					{
						ArrayList tmpList = (ArrayList)this.data;
						for (int i = 0; i < tmpList.size(); i++)
						{
							DataNode node = (DataNode)tmpList.get(i);
							parent.logSeriesInfo(node);
							((DataSet)node).setAspect(parent.mirrorContext, 4, new Integer(1));
						}
					}
					else if (this.data is String)
					{
						// log the HIPAA log message
						if (hipaaLogMsg != null)
						{
							Log.getLogger("lornevia.application.HIPAA").audit(hipaaLogMsg);
						}

						// if the data is a String instance and it's not a periodic progress status message
						// remove the directory
						String directoryPath = (String)data;
						File directory = new File(directoryPath);
						if (directory.exists() && directory.isDirectory())
						{
							File[] files = directory.listFiles();
							if (files != null && files.Length > 0)
							{
								for (int i = 0; i < files.Length; i++)
								{
									files[i].delete();
								}
							}
							directory.delete();
						}
					}
				}
				else if (!status.Equals(((IntEnum)DicomStatus.Status.inprocess).ToString()))
				{
					// we only really need to tell about the series that failed or were cancelled
					if (this.data is DataNode)
					{
						DataNode node = (DataNode)this.data;
						((DataSet)node).setAspect(parent.mirrorContext, 4, new Integer(0));
					}
					else if (this.data is ArrayList)
					{
						ArrayList tmpList = (ArrayList)this.data;
						for (int i = 0; i < tmpList.size(); i++)
						{
							DataNode node = (DataNode)tmpList.get(i);
							((DataSet)node).setAspect(parent.mirrorContext, 4, new Integer(0));
						}
					}

					// Only failure shows an error; a cancel just resets the aspect.
					if (status.Equals(((IntEnum)DicomStatus.Status.failed).ToString()))
					// bad job, send an error to the output dialog
					{
						String msgTxt = getResourceString("SaveFailedMsg");
						parent.mainUI.showError(msgTxt);
					}
				}
				return voidResult;
			} //end status()
		} //end SaveProgress
		
		/// <summary>
		/// Shares information between the parent workflow and the Dicom Save Progress class.
		/// </summary>
		private class DicomSaveProgress : OutputService.OutputStatus.Listener
		{
			private String progressMsg;
			private DataNode series;
			private int dataSize;
			private lornevia.c4.AsyncResult voidResult;
			private MainWorkflow parent;

			/// <summary>
			/// Constructor for a nested class that stores information related to sending data to the Dicom server
			/// </summary>
			/// <param name="parent">The owning workflow.</param>
			/// <param name="data">The data being sent.</param>
			/// <param name="dataSize">The approximate numebr of data elements being sent.</param>
			public DicomSaveProgress(MainWorkflow parent, Object data, int dataSize) 
			{
				this.parent = parent;
				this.voidResult = new lornevia.c4.utilities.CompletedResult(this, null);
				this.series = (DataNode)data;
				this.dataSize = dataSize;
				String title = getResourceString("SaveDicomMsg");
				Object[] args = { parent.dicomSendInfo };
				String msg = String.Format(title , args);
				this.progressMsg = msg;
				if (dataSize == 1)
				{
					parent.mainUI.showProgress(msg, 1, 2, true);
				}
			}

			/// <summary>
			/// Tell the Output dialog how far we are through the save process for the current file type.
			/// </summary>
			/// <param name="result">Ignored</param>
			/// <param name="progress">2 int array: [0] current position, [1] current target</param>
			/// <returns>voidResult</returns>
			public virtual lornevia.c4.AsyncResult progress(OutputService.OutputStatus result, int[] progress)
			{
				parent.mainUI.showProgress(this.progressMsg, progress[0], progress[1], false);
				return voidResult;
			} //end progress()

			/// <summary>
			/// Output the amount of the save that is complete
			/// </summary>
			/// <param name="result">Not used</param>
			/// <param name="status">one of (succeeded, failed, canceled)</param>
			/// <returns>voidResult</returns>
			public virtual lornevia.c4.AsyncResult status(OutputService.OutputStatus result, String status)
			{
				parent.mainUI.showProgress(this.progressMsg, 0, 0, false);
				// A missing series UID is reported as "unknown".
				String uid = ((DataSet)series).getStringAt(DC.DcmElt.SERIES_UID, 0, "unknown");
				String desc = ((DataSet)series).getStringAt(DC.DcmElt.SERIES_DESCRIPTION, 0, "");
				// Success is only logged. Failure is logged and shown to the user, and other
				// statuses give no message.
				if (status.Equals(((lornevia.util.IntEnum)DicomStatus.Status.succeeded).ToString()))
				{
					Log.getLogger(this).info("Series " + desc + "(" + uid + ") has been successfully sent to the DICOM server");
				}
				else if (status.Equals(((IntEnum)DicomStatus.Status.failed).ToString()))
				{
					Log.getLogger(this).info("Failed to send series " + desc + "(" + uid + ") to the DICOM server.");
					String titleTxt = getResourceString("FailedSeriesMsg");
					Object[] args = { desc, uid };
					String msgTxt = String.Format(titleTxt , args);
					parent.mainUI.showError(msgTxt);
				}
				return voidResult;
			} //end status()
		} //end DicomSaveProgress

		/// <summary>
		/// Dispatches <i>login action</i>, <i>main menu action</i> and data browser events to the workflow.
		/// </summary>
		public class ControlModelListener : StateChangeListener
		{
			private MainWorkflow parent;

			public ControlModelListener(MainWorkflow parent)
			{
				this.parent = parent;
			}

			public virtual void occurred(Object source, StateChangeEvent e)
			{
				// Every attribute change in the event is dispatched, so one event can trigger
				// several handlers.
				for (int i = 0; i < e.size(); i++)
				{
					if (e.get(i) is AttributeStateChange)
					{
						AttributeStateChange change = (AttributeStateChange)e.get(i);
						if (change.tag() == Login.Model.action)
						{
							parent.doLoginAction();
						}
						else if (change.tag() == MainMenu.Model.chosen)
						{
							parent.doMainMenuAction();
						}
						else if (change.tag() == StudyListBrowser.Model.returnToReviewPage)
						{
							parent.doReturnToReviewPage();
						}
						else if (change.tag() == StudyListBrowser.Model.newDataArrived && source != null)
						{
							String arrived = ((DataSet)source).getStringAt(StudyListBrowser.Model.newDataArrived, 0, "");
							parent.mainUI.newDataArrived(parent.mirrorContext.seriesList(), arrived);
						}
					}
				}
			} //end occurred()
		} //end ControlModelListener

		/// <summary>
		/// Listens to the OutputPort and saves the data connected to it.
		/// </summary>
		public class OutputPortListener : Portal.Listener
		{
			private MainWorkflow parent;

			public OutputPortListener(MainWorkflow parent)
			{
				this.parent = parent;
			}

			public virtual void connected(Pin pin)
			{
				// The wired data is saved first, then the port is cleared so the next connection
				// starts from an empty port.
				parent.saveData(pin.wire());
				parent.product.port("#OutputPort").clear();
			}

			public virtual void disconnected(Pin pin)
			{
			}
		} //end OutputPortListener

		/// <summary>
		/// Recalculates the measurements whenever the SUV settings change.
		/// </summary>
		public class SuvChangeListener : SuvManager.Listener
		{
			private MainWorkflow parent;

			public SuvChangeListener(MainWorkflow parent)
			{
				this.parent = parent;
			}

			public virtual void occurred(SuvChangeEvent e)
			{
				// Any SUV setting change recalculates all measurements, because some measurements
				// keep a cached result.
				parent.recalculateMeasurements();
			}
		} //end SuvChangeListener
	}
}
