/*
 * MainWorkflow drives the application's page flow and user commands for an IResponse product.
 * setProduct stores the product, its UI and its mirror context, makes sure the data directory
 * exists, and calls initialize to open the first page. Each later reconfigure call attaches the
 * shared ControlModelListener to the models of the current page. For the first review or load page
 * it also registers the output port and SUV listeners, and pagesInitialized ensures that setup is
 * done once. Model changes come back through ControlModelListener into the login, main menu and
 * return-to-review handlers, and menu commands are routed by menuItemChosen. Save and DICOM send
 * results arrive asynchronously in SaveProgress and DicomSaveProgress, which update progress, mark
 * series and write log or audit entries.
 */
using System;
using System.Windows.Forms;
using com.ms.vjsharp.cor;

namespace lornevia.application.mirror
{
	[JavaInterfaces("1;lornevia/application/core/interfaces/Workflow;")]
	public partial class MainWorkflow : lornevia.application.core.interfaces.Workflow
	{
		/// <summary>
		/// Preference key that setProduct reads, keyed by this class, to find the directory used as
		/// the default output location.
		/// </summary>
		public static System.String DATADIRECTORY_PREFERENCE = "DataDirectory";
		/// <summary>
		/// Fallback value when the preference is not set; the value goes through
		/// Locator.getAbsolutePath before it is used as a path.
		/// </summary>
		public static System.String DATADIRECTORY_DEFAULT = "${ProductDataPath}/data";
		
		/// <summary>
		/// One listener instance serves the login, main menu and data browser models. It tells the
		/// sources apart by attribute tag, so the same object can be added to every model.
		/// </summary>
		private readonly lornevia.data.model.StateChangeListener controlModelSink;
		/// <summary>
		/// Added to the product's "#OutputPort" in reconfigure; its connected callback saves the
		/// wired data and then empties the port.
		/// </summary>
		private lornevia.core.Portal.Listener outputPortSink;
		
		/// <summary>
		/// Obtained from Log.getLogger(this) in the constructor and used for lifecycle and
		/// diagnostic messages.
		/// </summary>
		private lornevia.application.core.interfaces.Logger logger;
		/// <summary>
		/// Stays null until setProduct receives an IResponse. Most handlers dereference it without
		/// a check, so setProduct must run first.
		/// </summary>
		private lornevia.application.mirror.IResponse product;
		/// <summary>
		/// Taken from the product in setProduct; page selection, progress display and message boxes
		/// all go through it.
		/// </summary>
		private MainUI mainUI;
		/// <summary>
		/// Holds the MainUI.Page values that reconfigure has already set up. Review is also added
		/// when Load is configured, so the output port and SUV wiring happens once across both
		/// pages.
		/// </summary>
		private System.Collections.ArrayList pagesInitialized;
		/// <summary>
		/// Taken from the product in setProduct. The save listeners also use it as the aspect key
		/// when marking saved series.
		/// </summary>
		private lornevia.application.mirror.data.MirrorContext mirrorContext;
		/// <summary>
		/// Created in reconfigure while none of Load, Review or Spy has been configured and the
		/// full UI is shown.
		/// </summary>
		private StatusBarDateTime sbDateTime;
		/// <summary>
		/// Set to null in the constructor.
		/// </summary>
		private System.String lastReviewPage;
		/// <summary>
		/// Absolute path of the data directory, created on disk by setProduct if missing.
		/// setDestination offers it as the default when no output directory is passed.
		/// </summary>
		private System.String defaultOutputDir;
		/// <summary>
		/// Progress text such as "2 from 5", written by exportDataToDicomServer before each send.
		/// The DicomSaveProgress constructor reads it, so it must be set before that listener is
		/// created.
		/// </summary>
		private System.String dicomSendInfo;
		/// <summary>
		/// Locale resource lookup used for localized messages here and, through their enclosing
		/// instance, by the nested listener classes.
		/// </summary>
		private lornevia.util.LocaleResourceManager lrm;
		
		public MainWorkflow()
		{
			// Each listener keeps a back reference to this instance so it can call the workflow's
			// private handlers.
			this.controlModelSink = new ControlModelListener(this);
			this.outputPortSink = new OutputPortListener(this);
			
			// The logger exists before anything else is set up, so both instantiation messages are
			// logged.
			this.logger = lornevia.application.core.utilities.Log.getLogger(this);
			this.logger.info("MainWorkflow instantiation started.");
			this.product = null;
			this.mainUI = null;
			this.pagesInitialized = new System.Collections.ArrayList();	// Keep track of whether something have been initialized from within reconfigure.
			this.mirrorContext = null;
			this.sbDateTime = null;
			this.lastReviewPage = null;
			
			// The resource manager is bound by name from the ContextBroker and reused for every
			// localized message in this class.
			lrm = (lornevia.util.LocaleResourceManager) lornevia.core.ContextBroker.bindToObject("#LocaleResourceManager");
			this.logger.info("MainWorkflow instantiation completed.");
		}
		
		/// <summary>
		/// Assigns the product to be controlled by this worflow (the IResponse product).
		/// </summary>
		/// <param name="product">The product to be controlled</param>
		public virtual void  setProduct(lornevia.c4.Product product)
		{
			
			// Any other Product type is rejected with an error log. The workflow then stays
			// unconfigured and initialize is not called.
			if (product is IResponse)
			{
				// The UI and mirror context are read from the product before initialize runs,
				// because initialize uses both.
				this.product = (IResponse) product;
				// Let the workflow know about the UI and the data of the product:
				this.mainUI = this.product.getMainUI();
				this.mirrorContext = this.product.getMirrorContext();
				// The preference value, or the default if none is stored, is turned into an
				// absolute path and kept in defaultOutputDir.
				this.defaultOutputDir = lornevia.application.core.utilities.Locator.getAbsolutePath(lornevia.util.Preference.getString(com.ms.vjsharp.lang.ObjectImpl.getClass(this), DATADIRECTORY_PREFERENCE, DATADIRECTORY_DEFAULT));
			    java.io.File dir = new java.io.File(this.defaultOutputDir);
			    // mkdirs also creates missing parent directories, so the default export location
			    // exists before the user is offered it.
			    if (!dir.exists())
			    {
			        dir.mkdirs();
			    }
				// initialize is called last because it needs product, mainUI and mirrorContext to
				// be assigned.
				this.initialize();
			}
			else
			{
				this.logger.error("Product expected to be an IResponse, was a [" + com.ms.vjsharp.lang.ObjectImpl.getClass(product).getName() + "].");
				return;
			}
		}
		
		/// <summary>
		/// Called when the product is connected. Initializes the product by:
		/// selection of pages and updating the context with the id of the current user.
		/// </summary>
		private void  initialize()
		{
			// The same UserRoleManager decides the user id stored in the context and whether the
			// login page can be skipped.
			lornevia.application.mirror.data.utilities.UserRoleManager strMgr = (lornevia.application.mirror.data.utilities.UserRoleManager) lornevia.core.ContextBroker.bindToObject("#UserRoleManager");
			
			// Throws a localized AppIllegalStateException if no product is attached.
			if ((this.product == null))
			{
				lornevia.util.LocaleResourceManager lrm = (lornevia.util.LocaleResourceManager) lornevia.core.ContextBroker.bindToObject("#LocaleResourceManager");
				System.String stateMsg = lrm.getStringResource(System.Reflection.Assembly.GetExecutingAssembly(), "lornevia.application.mirror.resources.MirrorRes", "StateExceptionMsg");
				throw new lornevia.application.core.exceptions.AppIllegalStateException(stateMsg);
			}
			
			
			if ((this.mirrorContext != null) && (this.product != null))
			{
				System.String userid = strMgr.getCurrentUser();
				// An empty current user leaves the context without a "User.Id" entry;
				// doLoginAction writes the same key after a login.
				if (userid.CompareTo("") != 0)
				{
					// The product's context result is resolved to a Context before the user id is
					// stored in it.
					lornevia.c4.Context thisContext = (lornevia.c4.Context) lornevia.c4.utilities.Result.resolve(this.product.getContext());
					thisContext.put("User.Id",userid);
				}
			}
			
			// Page choice in order of precedence: preloaded DICOM data opens Review. Otherwise, in
			// the full UI only, Load opens when user info came from the command line, and Login
			// opens when it did not. In a reduced UI without preloaded data, no page is selected
			// here.
			bool dataPreloaded = this.mirrorContext.preloadDicomData();
			if (dataPreloaded)
			{
				//select review page
				this.product.selectPage(MainUI.Page.Review, null, null);
			}
			else if (this.mainUI.getFullUI())
			{
				if (strMgr.userInfoSpecifiedOnCommandLine())
				{
					//select load page
					this.mainUI.selectPage(MainUI.Page.Load);
				}
				else
				{
					//select login page
					this.mainUI.selectPage(MainUI.Page.Login);
				}
			}
		}
		
		
		/// <summary>
		/// Called by the product to let the object and its workflows known that UI has been loaded and can be modified (using selectPage).
		/// </summary>
		public virtual void  reconfigure()
		{
			// Example sequence: a call on Login adds the listener to the login model and records
			// Login. A later call on Load, in the full UI, creates the status bar clock, listens
			// to the main menu and data browser models, registers the output and SUV listeners,
			// and records Review and Load. A following call on Review finds Review recorded and
			// does nothing.
			MainUI.Page current = mainUI.getCurrentPage();
			if (!pagesInitialized.Contains(current))
			{
				// The login page gets no menu or status bar setup; its action changes reach
				// doLoginAction through the shared listener.
				if (current == MainUI.Page.Login)
				{
					((lornevia.core.Actor) mainUI.getLogin()).getModel().addListener(controlModelSink);
				}
				else if (current != MainUI.Page.None)
				{
					// Setup shared by all pages after login. Once any of Load, Review or Spy is
					// recorded, the clock and menu listener already exist and are not created
					// again.
					if (!pagesInitialized.Contains(MainUI.Page.Load) && !pagesInitialized.Contains(MainUI.Page.Review) && !pagesInitialized.Contains(MainUI.Page.Spy))
					{
						if (mainUI.getFullUI())
						{
							sbDateTime = new StatusBarDateTime((lornevia.core.Actor) mainUI.getStatusBar());
						}
						
						// getMainMenuModel may fall back to the product's configuration; a null
						// model leaves the menu without a listener.
						lornevia.data.model.DataSet model = this.getMainMenuModel();
						if (model != null)
						{
							model.addListener(controlModelSink);
						}
					}
					
					// The data browser model feeds doReturnToReviewPage and the newDataArrived
					// handling in ControlModelListener.
					if (current == MainUI.Page.Load)
					{
						((lornevia.core.Actor) mainUI.getDataBrowser()).getModel().addListener(controlModelSink);
					}
					
					// Load also triggers this block, so saving and SUV handling are wired before
					// data is loaded. Recording Review here stops a second registration when the
					// review page appears later.
					if (((current == MainUI.Page.Review) || (current == MainUI.Page.Load)) && !pagesInitialized.Contains(MainUI.Page.Review))
					{
						// Data connected to this port arrives in OutputPortListener.connected.
						product.port("#OutputPort").addListener(outputPortSink);
						// SUV changes lead to recalculateMeasurements through SuvChangeListener.
						lornevia.application.imaging.utilities.SuvUtils.addListenerForSuvUpdates(new SuvChangeListener(this));
						
						lornevia.application.c4.services.util.ServicePersistence persistence = new lornevia.application.c4.services.util.ServicePersistence();
						
						// A configuration data set for the persistence service: saveTimeout 15,
						// loadTimeout 15 and blockUI 1, each at index 0.
						lornevia.data.model.DataSet serviceModel = lornevia.core.ContextBroker.infospace().createDataSet(lornevia.data.Config.Set);
						serviceModel.setAt(lornevia.application.c4.services.util.ServicePersistence.Model.saveTimeout, 0, 15);
						serviceModel.setAt(lornevia.application.c4.services.util.ServicePersistence.Model.loadTimeout, 0, 15);
						serviceModel.setAt(lornevia.application.c4.services.util.ServicePersistence.Model.blockUI, 0, 1);
						persistence.setModel(serviceModel);
						lornevia.application.imaging.utilities.SuvUtils.addPersistence(persistence);
						
						pagesInitialized.Add(MainUI.Page.Review);
					}
				}
				
				// Review may already have been added in the block above when current is Review, so
				// this check avoids a duplicate entry.
				if (!pagesInitialized.Contains(current))
				{
					pagesInitialized.Add(current);
				}
			}
		}
		
		/// <summary>
		/// Executes the actions corresponding to the current model of the login user interface unit.
		/// </summary>
		private void  doLoginAction()
		{
			// Without a login unit there is no model to read, so nothing happens.
			if (mainUI.getLogin() == null)
			{
				return ;
			}
			
			lornevia.data.model.DataSet model = ((lornevia.core.Actor) mainUI.getLogin()).getModel();
			if (model != null)
			{
				// The action is compared without regard to case. A missing action reads as "" and
				// matches neither branch.
				System.String action = model.getStringAt(lornevia.application.mirror.ui.login.Login.Model.action, 0, "");
				
				if ((System.String.Compare(action, "login", StringComparison.OrdinalIgnoreCase) == 0))
				{
					// The user id defaults to null and is passed to UserRoleManager.login with a
					// null second argument.
					System.String userID = model.getStringAt(lornevia.application.mirror.ui.login.Login.Model.userID, 0, null);
					lornevia.application.mirror.data.utilities.UserRoleManager strMgr = (lornevia.application.mirror.data.utilities.UserRoleManager) lornevia.core.ContextBroker.bindToObject("#UserRoleManager");
					strMgr.login(userID, null);
					
					// As in initialize, the user id goes into the product context only when
					// mirrorContext and product are set and the id is non-empty.
					if (mirrorContext != null && product != null && userID.CompareTo("") != 0)
					{
						lornevia.c4.Context thisContext = (lornevia.c4.Context) lornevia.c4.utilities.Result.resolve(this.product.getContext());
						thisContext.put("User.Id",userID);
					}
					
					// The load page is selected once the login call returns.
					mainUI.selectPage(MainUI.Page.Load);
				}
				else if ((System.String.Compare(action, "shutdown", StringComparison.OrdinalIgnoreCase) == 0))
				{
					// The "shutdown" action closes the application through mainUI.exit.
					mainUI.exit();
				}
			}
		}
		
		/// <summary>
		/// Executes the actions corresponding to the current model of the data browser user interface unit.
		/// </summary>
		private void doBrowserAction()
		{
			// Without a data browser unit this returns at once.
			if (mainUI.getDataBrowser() == null)
			{
				return;
			}
			lornevia.data.model.DataSet model = ((lornevia.core.Actor)mainUI.getDataBrowser()).getModel();
			if (model != null)
			{
				// The study list browser's loadComplete is checked first. The P10 browser's value
				// is read only when the first is absent, and both default to 0.
				int loadComplete = 0;
				if (model.contains(lornevia.application.ui.studylistbrowser.StudyListBrowser.Model.loadComplete)) {
					loadComplete = model.getIntAt(lornevia.application.ui.studylistbrowser.StudyListBrowser.Model.loadComplete,0, 0);
				}
				else if (model.contains(lornevia.application.ui.p10browser.P10Browser.Model.loadComplete)) {
					loadComplete = model.getIntAt(lornevia.application.ui.p10browser.P10Browser.Model.loadComplete,0, 0);
				}
			}
		}
		
		/// <summary>
		/// Returns to the review page when the study list browser sets returnToReviewPage to 1.
		/// </summary>
		private void doReturnToReviewPage()
		{
			if (mainUI.getDataBrowser() == null)
			{
				return;
			}
			lornevia.data.model.DataSet model = ((lornevia.core.Actor)mainUI.getDataBrowser()).getModel();
			if (model != null)
			{
				int returnToReviewPageAttribute = 0;
				// Only the study list browser model carries this attribute; for other models the
				// value stays 0.
				if (model.contains(lornevia.application.ui.studylistbrowser.StudyListBrowser.Model.returnToReviewPage)) {
					returnToReviewPageAttribute = model.getIntAt(lornevia.application.ui.studylistbrowser.StudyListBrowser.Model.returnToReviewPage,0, 0);
				}
				
				// Values other than 1 leave the current page unchanged.
				if (returnToReviewPageAttribute == 1)
				{
					// Review is selected only if the mirror context source already holds content,
					// so an empty load does not open an empty review page.
					if (mirrorContext.getSource().content().size() > 0)
					{
						product.selectPage(MainUI.Page.Review, null, null);
					}
				}
			}
		}
		
		
		/// <summary>
		/// Executes the actions corresponding to the current model of the main menu user interface unit.
		/// </summary>
		private void  doMainMenuAction()
		{
			// With no chosen item the value is "", which reaches menuItemChosen and matches none
			// of its commands.
			lornevia.data.model.DataSet model = this.getMainMenuModel();
			if (model != null)
			{
				// The menu item name is read at index 0 of the chosen attribute.
				System.String chosen = model.getStringAt(lornevia.application.ui.mainmenu.MainMenu.Model.chosen, 0, "");
				menuItemChosen(chosen);
			}
		}
		
		/// <summary>
		/// Called when the user has selected a menu item. Available menu items are defined in the main menu file.
		/// </summary>
		/// <param name="chosen">the menu item selected</param>
		public virtual void  menuItemChosen(System.String chosen)
		{
			// Exact commands are compared without regard to case. The "#View", "#View.Report" and
			// "#Tools.SegmentationParams" tests use IndexOf, which is case-sensitive and matches
			// anywhere in the string. "#View.Report" must be tested before the general "#View"
			// check, which would also match it.
			if ((System.String.Compare(chosen, "#File.Exit", StringComparison.OrdinalIgnoreCase) == 0))
			{
				mainUI.exit();
			}
			else if ((System.String.Compare(chosen, "#Help.Index", StringComparison.OrdinalIgnoreCase) == 0))
			{
				mainUI.displayHelpContents();
			}
			else if ((System.String.Compare(chosen, "#Help.About", StringComparison.OrdinalIgnoreCase) == 0))
			{
				mainUI.displayAboutMessageBox();
			}
			else if ((System.String.Compare(chosen, "#File.StudyList", StringComparison.OrdinalIgnoreCase) == 0))
			{
				// Any open print dialog is closed before returning to the study list.
				lornevia.application.mirror.imaging.utilities.PrintUtils.closePrintDialog();
				mainUI.selectPage(MainUI.Page.Load);
			}
			else if ((System.String.Compare(chosen, "#File.SpyPage", StringComparison.OrdinalIgnoreCase) == 0))
			{
				mainUI.selectPage(MainUI.Page.Spy);
			}
			else if ((System.String.Compare(chosen, "#File.Print", StringComparison.OrdinalIgnoreCase) == 0))
			{
				System.Object thePortal = mainUI.getViewPage();
				// Print and Save both open the film composer on the current view page; they differ
				// only in the first argument.
				lornevia.application.mirror.imaging.utilities.PrintUtils.openFilmComposer(0, thePortal, product);
			}
			else if ((System.String.Compare(chosen, "#File.Save", StringComparison.OrdinalIgnoreCase) == 0))
			{
				System.Object thePortal = mainUI.getViewPage();
				lornevia.application.mirror.imaging.utilities.PrintUtils.openFilmComposer(1, thePortal, product);
			}
			else if ((System.String.Compare(chosen, "#File.ExportToDicomNode", StringComparison.OrdinalIgnoreCase) == 0))
			{
				// Sends the loaded data to the DICOM node set in a system property.
				this.exportDataToDicomServer();
			}
			else if (chosen.IndexOf("#View.Report") >= 0)
			{
				product.selectPage(MainUI.Page.Report, null, null);
			}
			else if (chosen.IndexOf("#View") >= 0)
			{
				// The review page name comes from the menu item's configuration and is split on
				// ".". For example, "a.b.Grid.Four" gives layout "Grid" and images "Four". A
				// three-part name leaves images null, and two parts or fewer leave both null.
				System.String reviewPageName = this.getReviewPageName(chosen);
				if (reviewPageName != null)
				{
					System.String layout = null;
					System.String images = null;
					System.String[] layoutAndImages = lornevia.application.core.utilities.StringUtil.split(reviewPageName, ".");
					if (layoutAndImages.Length > 2)
						layout = layoutAndImages[2];
					if (layoutAndImages.Length > 3)
						images = layoutAndImages[3];
					product.selectPage(MainUI.Page.Review, layout, images);
				}
			}
			else if (chosen.IndexOf("#Tools.SegmentationParams") >= 0)
			{
				// "#Tools.SegmentationParams.2-E1"
				System.String param = chosen.Substring(("#Tools.SegmentationParams.").Length);
				// The text after the prefix, such as "2-E1" in the example above, becomes the
				// current segmentation parameter. The chosen item is then reported to the product
				// under its group name.
				lornevia.application.mirror.imaging.utilities.SegmentationParameters.getInstance().getModel().setAt(lornevia.application.mirror.imaging.utilities.SegmentationParameters.Model.current, 0, param);
				product.updateMenuItemSelection("#Tools.SegmentationParams", chosen);
			} 
			else if ((System.String.Compare(chosen, "#Tools.SuvMode.BodyWeight", StringComparison.OrdinalIgnoreCase) == 0))
			{
				// Each SUV mode sets the matching SUV type string and updates the "#Tools.SuvMode"
				// menu group; the SuvUtils listener registered in reconfigure then triggers a
				// measurement update.
				lornevia.application.imaging.utilities.SuvUtils.setCurrentSuvType("Body Weight");
				product.updateMenuItemSelection("#Tools.SuvMode", chosen);
			}
			else if ((System.String.Compare(chosen, "#Tools.SuvMode.LeanBodyMass", StringComparison.OrdinalIgnoreCase) == 0))
			{
				lornevia.application.imaging.utilities.SuvUtils.setCurrentSuvType("Lean Body Mass");
				product.updateMenuItemSelection("#Tools.SuvMode", chosen);
			}
			else if ((System.String.Compare(chosen, "#Tools.SuvMode.BodySurfaceArea", StringComparison.OrdinalIgnoreCase) == 0))
			{
				lornevia.application.imaging.utilities.SuvUtils.setCurrentSuvType("Body Surface Area");
				product.updateMenuItemSelection("#Tools.SuvMode", chosen);
			}
			else if ((System.String.Compare(chosen, "#Tools.SuvPatientInfo",StringComparison.OrdinalIgnoreCase) == 0))
			{
				// Opens the SUV patient information window for the image shown in the active
				// viewer.
				this.requestSUVRelatedPatientInformation();
			}
		}
		
		/// <summary>
		/// Exports the series to the specified dicom node
		/// </summary>
		private void exportDataToDicomServer()
		{
			
			// The property is expected to hold destination AE, destination address, source AE and
			// source address, separated by "/". If it is absent, the export is skipped without a
			// message.
			System.String destination = lornevia.util.Platform.getSystemProperty("lornevia/application/iresponse/fromP10ToDicomServer");
			if (destination == null)
				return ;
			
			System.String[] destinationSpec = lornevia.application.core.utilities.StringUtil.split(destination, "/");
			// Any count of parts other than four shows an info box with the raw property value.
			// For example, "A/B/C" splits into 3 parts and only produces the message.
			if (destinationSpec.Length != 4)
			{
				System.String errorMsg = lrm.getStringResource(System.Reflection.Assembly.GetExecutingAssembly(), "lornevia.application.mirror.resources.MirrorRes", "SendFailedMsg");
				System.String msgFmt = lrm.getStringResource(System.Reflection.Assembly.GetExecutingAssembly(), "lornevia.application.mirror.resources.MirrorRes", "SendPromptMsg");
				System.Object [] msgArgs = new System.Object[1];
				msgArgs[0] = destination;
				System.String errorInfo = System.String.Format(msgFmt, msgArgs);
				mainUI.showInfo(errorInfo, errorMsg);
			}
			else
			{
				// If there is no cluster or root, nothing is sent and no message is shown.
				lornevia.data.DataCluster theSource = this.mirrorContext.getCluster();
				if (theSource == null)
				{
					return ;
				}
				lornevia.data.model.DataNode root = theSource.getRoot();
				if (root == null)
				{
					return ;
				}
				// One StoreSCU instance and model are configured once and reused for every series
				// sent below.
				lornevia.application.c4.services.dicom.StoreSCU theService = new lornevia.application.c4.services.dicom.StoreSCU();
				lornevia.data.model.DataSet model = theService.getModel();
				model.setAt(lornevia.application.c4.services.dicom.DicomService.Model.destinationAE, 0, destinationSpec[0]);
				model.setAt(lornevia.application.c4.services.dicom.DicomService.Model.destinationAddress, 0, destinationSpec[1]);
				model.setAt(lornevia.application.c4.services.dicom.DicomService.Model.sourceAE, 0, destinationSpec[2]);
				model.setAt(lornevia.application.c4.services.dicom.DicomService.Model.sourceAddress, 0, destinationSpec[3]);
				
				// For each Patient
				int patientListSize = root.children().size();
				// Walks the patient, study and series levels below the root; every child at each
				// level is cast to DataNode.
				for (int i = 0; i < patientListSize; i++)
				{
					lornevia.data.model.DataNode patientNode = (lornevia.data.model.DataNode) root.children().get(i);
					
					// For each Study
					int studyListSize = patientNode.children().size();
					for (int j = 0; j < studyListSize; j++)
					{
						lornevia.data.model.DataNode studyNode = (lornevia.data.model.DataNode) patientNode.children().get(j);
						int seriesListSize = studyNode.children().size();
						
						// Count the series that are not presentation states.
						int seriesToSend = 0;
						// A first pass counts the non-PR series of this study, so the progress
						// text can read "n from m". The count starts again for each study.
						for (int k = 0; k < seriesListSize; k++)
						{
							lornevia.data.model.DataNode countedNode = (lornevia.data.model.DataNode) studyNode.children().get(k);
							System.String countedModality = countedNode.getStringAt(lornevia.application.mirror.data.MirrorDictionary.Attributes.modality, 0, "");
							if (System.String.Compare(countedModality, "PR", StringComparison.OrdinalIgnoreCase) != 0)
							{
								seriesToSend++;
							}
						}
						System.String totalSeries = seriesToSend.ToString();
						
						int seriesSent = 0;
						for (int k = 0; k < seriesListSize; k++)
						{
							lornevia.data.model.DataNode seriesNode = (lornevia.data.model.DataNode) studyNode.children().get(k);
							System.String modality = seriesNode.getStringAt(lornevia.application.mirror.data.MirrorDictionary.Attributes.modality, 0, "");
							if (System.String.Compare(modality, "PR", StringComparison.OrdinalIgnoreCase) != 0)
							{
								System.String seriesXml = this.getXmlString(seriesNode);
								int imageCount = seriesNode.children().size();
								// The interval is imageCount / 5 in integer division: 12 images
								// give 2, and fewer than 5 images give 0.
								model.setAt(lornevia.application.c4.services.dicom.DicomService.Model.progressInterval, 0, imageCount / 5);
								// A new progress data set is created before each series is sent.
								mainUI.createProgressDataSet();
								seriesSent++;
								// Set before DicomSaveProgress is created, because its constructor
								// formats this text into the progress message.
								dicomSendInfo = seriesSent + " from " + totalSeries;
								// Each series is sent as XML with its own listener, which reports
								// success or failure for that series.
								theService.output(seriesXml, new DicomSaveProgress(this, seriesNode, imageCount));
							}
						}
					}
				}
			}
		}
		
		/// <summary>
		/// Displays the window with Suv related PatientInfo.
		/// </summary>
		private void requestSUVRelatedPatientInformation()
		{
			
			// Finds the first viewer with an active image, goes from that image to its source
			// series, and requests SUV info for the series UID. Each missing link returns quietly,
			// except an empty series UID, which is logged.
			java.util.Map viewObjects = null;
			lornevia.core.Portal thePortal = (lornevia.core.Portal) mainUI.getViewPage();
			// The map of view objects is taken from pin 0 of the view page's "#ObjectsPort", when
			// that port has any pins.
			if (thePortal.port("#ObjectsPort").count() > 0)
				viewObjects = (java.util.Map) thePortal.port("#ObjectsPort").pin(0).wire();
			
			if (viewObjects == null)
				return ;
			
			lornevia.imaging.viewer.Viewer selectedViewer = null;
			int activeImage = - 1;
			
			java.util.Iterator it = (viewObjects.values()).iterator();
			object o;
			while (it.hasNext())
			{
				o = it.next();
				if (o is lornevia.imaging.viewer.Viewer)
				{
					lornevia.imaging.viewer.Viewer aViewer = (lornevia.imaging.viewer.Viewer) o;
					lornevia.data.model.DataSet currency = (lornevia.data.model.DataSet)aViewer.getModel().select("./viewer:currency/viewer:Currency")[0];
					// The default of -1 skips viewers without the value. When several viewers
					// qualify, the order of the map's values decides which one wins.
					activeImage = currency.getIntAt(0x4007500C, 0, - 1);
					if (activeImage >= 0)
					{
						selectedViewer = aViewer;
						break;
					}
				}
			}
			if (selectedViewer == null)
				return ;
			
			// The active index is used as a single-coordinate DataPoint into the viewer's first
			// data view.
			lornevia.data.DataView dataView = lornevia.application.mirror.imaging.utilities.ImageUtils.getFirstDataView(selectedViewer);
			lornevia.data.model.DataNode currentImage = dataView.image(new lornevia.data.DataPoint(activeImage));
			if (currentImage == null)
				return ;
			
			lornevia.data.model.DataNode series = lornevia.application.data.utilities.DataModelUtil.getSourceSeriesFromImage(currentImage);
			if (series == null)
				return ;
			
			System.String seriesUID = series.getStringAt(lornevia.application.mirror.data.MirrorDictionary.Attributes.seriesUID, 0, "");
			if (seriesUID.Equals(""))
			{
				logger.info("requestSUVRelatedPatientInformation(): can't determine series UID");
				return ;
			}
			
			lornevia.application.mirror.ui.suvpatientinfo.SuvPatientInfoUI suvPatientInfoUI = new lornevia.application.mirror.ui.suvpatientinfo.SuvPatientInfoUI();
			// A new SuvPatientInfoUI is created for each request and passed to SuvUtils with the
			// series UID and the current image.
			lornevia.application.imaging.utilities.SuvUtils.requestSuvInfo(suvPatientInfoUI, seriesUID, currentImage);
		}
		
		/// <summary>
		/// Recalculate the measurements.
		/// </summary>
		private void  recalculateMeasurements()
		{
			
			// Runs after SUV changes; measurements on every presentation of every viewer on the
			// view page are recalculated.
			java.util.Map viewObjects = null;
			lornevia.core.Portal thePortal = (lornevia.core.Portal) mainUI.getViewPage();
			if (thePortal.port("#ObjectsPort").count() > 0)
				viewObjects = (java.util.Map) thePortal.port("#ObjectsPort").pin(0).wire();
			
			if (viewObjects == null)
				return ;
			
			java.util.Iterator it = (viewObjects.values()).iterator();
			object o;
			while (it.hasNext())
			{
				o = it.next();
				if (o is lornevia.imaging.viewer.Viewer)
				{
					lornevia.imaging.viewer.Viewer v = (lornevia.imaging.viewer.Viewer) o;
					lornevia.data.DataView dataView = lornevia.application.mirror.imaging.utilities.ImageUtils.getFirstDataView(v);
					// Viewers without a data view are skipped.
					if (dataView == null)
						continue;
					
					// Image positions are counted by adding the lengths of all dimensions. For
					// example, rank 2 with lengths 3 and 4 gives 7, so indexes 0 to 6 are visited
					// as single-coordinate points.
					int numberOfImages = 0;
					for (int i = 0; i < dataView.rank(); i++)
					{
						numberOfImages += dataView.length(i);
					}
					
					for (int i = 0; i < numberOfImages; i++)
					{
						lornevia.data.model.DataNode image = dataView.image(new lornevia.data.DataPoint(i));
						// Positions without an image or a presentation are skipped; recalculation
						// works on the presentation.
						if (image == null)
							continue;
						
						lornevia.data.model.DataNode presentation = dataView.presentation(new lornevia.data.DataPoint(i));
						if (presentation == null)
							continue;
						
						lornevia.application.imaging.utilities.MeasureUtils.recalculateMeasurements(presentation);
					}
				}
			}
		}
		
		/// <returns>null in case not a menu item belonging to another user interface.</returns>
		private System.String getReviewPageName(System.String chosen)
		{
			
			// Looks up the first main menu item whose config name equals the chosen string. It
			// returns that item's reviewPageName attribute, or null if there is no menu model, no
			// match or no attribute.
			lornevia.data.model.DataSet model = this.getMainMenuModel();
			if (model != null) 
			{
				lornevia.data.model.DataEntity[] items = model.select(".//mainmenu:Item[config:name='" + chosen + "']");
				if (items.Length > 0)
				{
					lornevia.data.model.DataSet item = (lornevia.data.model.DataSet) items[0];
					return item.getStringAt(lornevia.application.mirror.data.MirrorDictionary.Attributes.reviewPageName, 0, null);
				}
			}
			
			return null;
		}
		
		/// <summary>
		/// Carry out command, i.e., run application.
		/// </summary>
		[JavaThrownExceptions("1;lornevia/application/core/exceptions/AppConfigurationException;")]
		public virtual void  run()
		{
			// The main window must be bound under "@Application.MainWindow"; otherwise an
			// AppConfigurationException is thrown before anything runs.
			if (!lornevia.core.ContextBroker.isBound("@Application.MainWindow"))
			{
				throw new lornevia.application.core.exceptions.AppConfigurationException("No main window found.");
			}
			
			lornevia.application.core.interfaces.MainWindow window;
			
			window = (lornevia.application.core.interfaces.MainWindow) lornevia.core.ContextBroker.bindToObject("@Application.MainWindow");
			// Control passes to the main window's run method.
			window.run();
		}
		
		/// <summary>
		/// Intializes the service to save P10 series to a specific directory or to a dicom node.
		/// If outputDir is set ut is expected to be a fully qualified path to a directory.
		/// </summary>
		private bool setDestination(lornevia.c4.services.DICOMOutService service, System.String outputDir, int dataSize)
		{
			// For P10Exporter, an explicit outputDir is used as given. Otherwise the UI is asked,
			// with defaultOutputDir proposed, and a null answer returns false without touching the
			// model.
			if ((service is lornevia.application.mirror.services.dicom.P10Exporter))
			{
				lornevia.application.mirror.services.dicom.P10Exporter p10Service = (lornevia.application.mirror.services.dicom.P10Exporter) service;
				if (outputDir == null)
				{
					outputDir = mainUI.getOutputDir(defaultOutputDir);
				}
				
				if (outputDir == null)
				{
					return false;
				}
				
				// The progress interval is max(1, dataSize / 10): 25 items give 2, and 7 items
				// give 1 instead of 0.
				int progressInterval = (System.Math.Max(1, dataSize / 10));
				p10Service.getModel().setAt(lornevia.application.c4.services.dicom.DicomService.Model.progressInterval, 0, progressInterval);
				p10Service.getModel().setAt(lornevia.application.c4.services.dicom.DicomService.Model.p10ExportDestination, 0, outputDir);
			}
			else if (service is lornevia.application.c4.services.dicom.StoreSCU && !mirrorContext.getRemoteAE().Equals(""))
			{
				lornevia.application.c4.services.dicom.StoreSCU theService = (lornevia.application.c4.services.dicom.StoreSCU) service;
				lornevia.data.model.DataSet model = theService.getModel();
				model.setAt(lornevia.application.c4.services.dicom.DicomService.Model.sourceAE, 0, mirrorContext.getLocalAE());
				model.setAt(lornevia.application.c4.services.dicom.DicomService.Model.sourceAddress, 0, mirrorContext.getLocalAddress());
				model.setAt(lornevia.application.c4.services.dicom.DicomService.Model.destinationAE, 0, mirrorContext.getRemoteAE());
				model.setAt(lornevia.application.c4.services.dicom.DicomService.Model.destinationAddress, 0, mirrorContext.getRemoteAddress());
			}
			return true;
		}
		
		
		/// <summary>
		/// Log information about a saved series.
		/// </summary>
		private void logSeriesInfo(lornevia.data.model.DataNode series)
		{
			// The series is expected to sit below a study, which sits below a patient; each level
			// is reached through getParent.
			lornevia.data.model.DataNode study = series.getParent();
			lornevia.data.model.DataNode patient = study.getParent();
			
			// The study date is reformatted by ImageUtils.dicomDate before it is joined with the
			// series description for the info log.
			System.String studyDate = lornevia.application.mirror.imaging.utilities.ImageUtils.dicomDate(study.getStringAt(lornevia.application.mirror.data.MirrorDictionary.Attributes.studyDate, 0, ""), 3);
			System.String seriesInfo = studyDate + " " + series.getStringAt(lornevia.application.mirror.data.MirrorDictionary.Attributes.seriesDescription, 0, "");
			lornevia.application.core.utilities.Log.getLogger(this).info("Saved series " + seriesInfo);
			
			System.String patientName = patient.getStringAt(lornevia.application.mirror.data.MirrorDictionary.Attributes.patientName, 0, "");
			System.String studyUID = study.getStringAt(lornevia.application.mirror.data.MirrorDictionary.Attributes.studyUID, 0, "");
			System.String seriesUID = series.getStringAt(lornevia.application.mirror.data.MirrorDictionary.Attributes.seriesUID, 0, "");
			lornevia.application.core.utilities.LogMessage hipaaLogMsg;
			
			System.String modality = series.getStringAt(lornevia.application.mirror.data.MirrorDictionary.Attributes.modality, 0, "");
			System.String actions;
			// PR series are audited as a presentation state; any other modality uses the localized
			// new-series text as the action.
			if ((System.String.Compare(modality, "PR", StringComparison.OrdinalIgnoreCase) == 0))
			{
				actions = lornevia.application.core.utilities.LogMessage.AuditActions.PresentationState;
			}
			else
			{
				actions = lrm.getStringResource(System.Reflection.Assembly.GetExecutingAssembly(), "lornevia.application.mirror.resources.MirrorRes", "NewSeriesCreatedMsg");
			}
			// The audit message takes alternating key and value strings and is sent to the
			// dedicated audit logger.
			hipaaLogMsg = new lornevia.application.core.utilities.LogMessage("", lornevia.application.core.utilities.LogMessage.ID.SomeAudit, new System.String[]{"#Action", actions, "#PatientName", patientName, "#StudyUid", studyUID, "#SeriesId", seriesUID});
			lornevia.application.core.utilities.Log.getLogger("lornevia.application.HIPAA").audit(hipaaLogMsg);
		}
		
		/// <summary>
		/// Builds a secondary-capture audit message from one DICOM file in the given directory. The
		/// file is read into a new relaxed cluster, and the series, study and patient are found
		/// from the image. It returns null if the directory is missing or empty, or if the read
		/// reports a non-null state.
		/// </summary>
		private lornevia.application.core.utilities.LogMessage constructSCHIPAALog(System.String directoryPath)
		{
			lornevia.application.core.utilities.LogMessage hipaaLogMsg = null;
			
			System.String firstImage;
			
			java.io.File candidateDir = new java.io.File(directoryPath);
			if (candidateDir.exists() && candidateDir.isDirectory())
			{
                java.io.File[] imageFileList = candidateDir.listFiles();
				
				if (imageFileList != null && imageFileList.Length > 0)
				{
					// The first entry of listFiles is used; java.io.File gives no ordering
					// guarantee, so any file in the directory may be chosen.
					firstImage = imageFileList[0].getAbsolutePath();
					lornevia.data.dicom.DcmReader dcmReader = new lornevia.data.dicom.DcmReader();
					lornevia.data.DataCluster dataCluster = new lornevia.application.data.DataClusterRelaxed(lornevia.core.ContextBroker.infospace());
					if (dcmReader.read(dataCluster, firstImage).state() == null)
					{
						lornevia.data.model.DataNode series = lornevia.application.data.utilities.DataModelUtil.getSeriesFromImage((lornevia.data.model.DataNode) dataCluster.content().iterator().next());
						lornevia.data.model.DataNode study = series.getParent(); 
						lornevia.data.model.DataNode patient = study.getParent(); 
							
						hipaaLogMsg = 
							new lornevia.application.core.utilities.LogMessage("", lornevia.application.core.utilities.LogMessage.ID.SomeAudit, 
							new System.String[]{"#Action", lornevia.application.core.utilities.LogMessage.AuditActions.SecondaryCapture, 
												"#PatientName", patient.getStringAt(lornevia.application.mirror.data.MirrorDictionary.Attributes.patientName,0, ""),
												"#StudyUid", study.getStringAt(lornevia.application.mirror.data.MirrorDictionary.Attributes.studyUID,0, ""),
												"#SeriesId", series.getStringAt(lornevia.application.mirror.data.MirrorDictionary.Attributes.seriesUID,0, "")});
					}
				}
			}
			return hipaaLogMsg;
		}
		
		/// <summary>
		/// Returns the model for the MainMenu.
		/// </summary>
		private lornevia.data.model.DataSet  getMainMenuModel()
		{
			// Uses the main menu unit's model when the UI has one. Otherwise it falls back to the
			// product's child configuration entry named "#MainMenu", and it returns null if
			// neither exists.
			lornevia.data.model.DataSet model = null;

			if (mainUI.getMainMenu() == null)
			{
				lornevia.data.model.DataEntity[] nrSet = product.getModel().select("product:child/product:Child[product:childName='#MainMenu']");
				if (nrSet.Length > 0)
				{
					model = (lornevia.data.model.DataSet) nrSet[0];
				}
			}
			else
			{
				model = ((lornevia.core.Actor) mainUI.getMainMenu()).getModel();
			}
			
			return model;
		}

        /// <summary>
        /// Handles every attribute change in an event by tag, so one event with several changes can
        /// call several handlers in order.
        /// </summary>
        public class ControlModelListener: lornevia.data.model.StateChangeListener
        {
            public virtual void  occurred(System.Object source, lornevia.data.model.StateChangeEvent e)
            {
                for (int i = 0; i < e.size(); i++)
                {
                    if (e.get(i) is lornevia.data.model.AttributeStateChange)
                    {
                        lornevia.data.model.AttributeStateChange theAttributeStateChange = (lornevia.data.model.AttributeStateChange) e.get(i);
                        if (theAttributeStateChange.tag() == lornevia.application.mirror.ui.login.Login.Model.action)
                        {
                            Enclosing_Instance.doLoginAction();
                        }
                        else if (theAttributeStateChange.tag() == lornevia.application.ui.mainmenu.MainMenu.Model.chosen)
                        {
                            Enclosing_Instance.doMainMenuAction();
                        }
                        else if (theAttributeStateChange.tag() == lornevia.application.ui.studylistbrowser.StudyListBrowser.Model.returnToReviewPage)
                        {
                            Enclosing_Instance.doReturnToReviewPage();
                        }
                        else if (theAttributeStateChange.tag() == lornevia.application.ui.studylistbrowser.StudyListBrowser.Model.newDataArrived)
                        {
                            // The source is the browser data set that fired the change; its
                            // newDataArrived value is the series UID, passed on with the loaded
                            // series list.
                            if (source != null)
                            {
                                System.String seriesUID = ((lornevia.data.model.DataSet) source).getStringAt(lornevia.application.ui.studylistbrowser.StudyListBrowser.Model.newDataArrived, 0, "");
                                Enclosing_Instance.mainUI.newDataArrived(Enclosing_Instance.mirrorContext.loadedSeriesList(), seriesUID);
                            }
                        }
                    }
                }
            }
            public ControlModelListener(MainWorkflow enclosingInstance)
            {
                this.Enclosing_Instance = enclosingInstance;
            }
            [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
            private MainWorkflow Enclosing_Instance;
        }

		/// <summary>
		/// Saves whatever is wired to a pin connected to the product's output port.
		/// </summary>
		public class OutputPortListener : lornevia.core.Portal.Listener
		{
			public virtual void connected(lornevia.core.Pin pin)
			{
				// The data is saved first and the whole port is then cleared, so the next
				// connection starts from an empty port.
				Enclosing_Instance.saveData(pin.wire());
				
				// empty this port.
				Enclosing_Instance.product.port("#OutputPort").clear();
			}
			/// <summary>
			/// Nothing is done on disconnect.
			/// </summary>
			public virtual void disconnected(lornevia.core.Pin pin)
			{}
			public OutputPortListener(MainWorkflow enclosingInstance)
			{
				this.Enclosing_Instance = enclosingInstance;
			}
			[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
			private MainWorkflow Enclosing_Instance;
		}

        /// <summary>
        /// Forwards every SUV change to recalculateMeasurements on the enclosing workflow.
        /// </summary>
        public class SuvChangeListener: lornevia.application.core.interfaces.SuvManager.Listener
        {
            /// <summary>
            /// Event that is invoked when Suv change occurs.
            /// </summary>
            public virtual void occurred(lornevia.application.core.interfaces.SuvChangeEvent e)
            {
                Enclosing_Instance.recalculateMeasurements();
            }
			
			public SuvChangeListener(MainWorkflow enclosingInstance)
            {
                this.Enclosing_Instance = enclosingInstance;
            }
			[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
			private MainWorkflow Enclosing_Instance;
        }
		
		/// <summary>
		/// Inner class to listen for success with the DICOM storage.
		/// </summary>
		[JavaInterfaces("1;lornevia/c4/services/OutputService+OutputStatus+Listener;")]
		private class SaveProgress : lornevia.c4.services.OutputService.OutputStatus.Listener
		{
			/// <summary>
			/// Listener for save jobs; data may be a single series node, a list of series nodes, or
			/// a directory path string.
			/// </summary>
			private System.String progressMsg;
			private System.Object data;
			private int dataSize;
			private System.String outputDir;
			private lornevia.c4.AsyncResult voidResult;

            [com.ms.vjsharp.cor.JavaFlags(0)]
            public lornevia.application.core.utilities.LogMessage hipaaLogMsg;
			
			[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
			private MainWorkflow Enclosing_Instance;
			
			/// <summary>
			/// For a single item, progress is shown at once at 50 of 100. A string data value is
			/// treated as a directory path, and its audit message is prepared here before the save
			/// completes.
			/// </summary>
			public SaveProgress(MainWorkflow enclosingInstance, System.Object data, int dataSize, System.String outputDir)
			{
				this.Enclosing_Instance = enclosingInstance; 
                this.voidResult = new lornevia.c4.utilities.CompletedResult(this, null);
				this.data = data;
				this.dataSize = dataSize;
				this.outputDir = outputDir;
				this.progressMsg = enclosingInstance.lrm.getStringResource(System.Reflection.Assembly.GetExecutingAssembly(), "lornevia.application.mirror.resources.MirrorRes", "SaveProgressMsg");
				if (dataSize == 1)
				{
					enclosingInstance.mainUI.showProgress(progressMsg, 50, 100, true);
				}
				
				if (data is System.String)
				{
					this.hipaaLogMsg = enclosingInstance.constructSCHIPAALog(((System.String) data));
				}
			}
			
			/// <summary>
			/// The first two entries of the progress array are passed to the progress display with
			/// the localized save message.
			/// </summary>
			public virtual lornevia.c4.AsyncResult progress(lornevia.c4.services.OutputService.OutputStatus result, int[] progress)
			{
				Enclosing_Instance.mainUI.showProgress(progressMsg, progress[0], progress[1], false);
				return this.voidResult;
			}

            public virtual lornevia.c4.AsyncResult status(lornevia.c4.services.OutputService.OutputStatus result, System.String status)
			{
				// The progress display is reset on every status callback, whatever the status.
				Enclosing_Instance.mainUI.showProgress(progressMsg, 0, 0, false);
				
				// On success, saved series are logged and given aspect value 1 on the mirror
				// context; for a path string, the prepared audit message is written if one was
				// built.
				if (System.String.Equals(status, (lornevia.application.c4.services.dicom.DicomStatus.Status.succeeded).ToString()))
				{
					if (this.data is lornevia.data.model.DataNode)
					{
						lornevia.data.model.DataNode series = (lornevia.data.model.DataNode) data;
						Enclosing_Instance.logSeriesInfo(series);
						series.setAspect(Enclosing_Instance.mirrorContext, 4, new java.lang.Integer(1));
						
						System.String modality = series.getStringAt(lornevia.application.mirror.data.MirrorDictionary.Attributes.modality, 0, "");
						// For a PR series saved to a directory, each child gets the path outputDir
						// + "\" + its attribute value + ".dcm". For example, "C:\out" and "x" give
						// "C:\out\x.dcm".
						if (System.String.Compare(modality, "PR", StringComparison.OrdinalIgnoreCase) == 0 && outputDir != null)
						{
							// In this case the P10 exporter must have flattened the tree so that the presentation states are stored directly
							// under the series element with the image file elements.
							java.util.List list = series.children();
							for (int i = 0; i < list.size(); i++)
							{
								lornevia.data.model.DataNode presentationStateImage = (lornevia.data.model.DataNode) list.get(i);
								System.String fullFilePath = outputDir + "\\" + presentationStateImage.getStringAt(0x00080018, 0, "") + ".dcm";
								presentationStateImage.setAt(0x65092002, 0, fullFilePath);
							}
						}
					}
					else if (this.data is java.util.ArrayList)
					{
						java.util.ArrayList dataArray = (java.util.ArrayList) data;
						for (int i = 0; i < dataArray.size(); i++)
						{
							lornevia.data.model.DataNode series = (lornevia.data.model.DataNode) dataArray.get(i);
							Enclosing_Instance.logSeriesInfo(series);
							series.setAspect(Enclosing_Instance.mirrorContext, 4, new java.lang.Integer(1));
						}
					}
					else if (this.data is System.String && hipaaLogMsg != null)
					{
						lornevia.application.core.utilities.Log.getLogger("lornevia.application.HIPAA").audit(hipaaLogMsg);
					}
				}
				else if (!System.String.Equals(status, (lornevia.application.c4.services.dicom.DicomStatus.Status.inprocess).ToString()))
				{
					if (this.data is lornevia.data.model.DataNode)
					{
						lornevia.data.model.DataNode series = (lornevia.data.model.DataNode) data;
						series.setAspect(Enclosing_Instance.mirrorContext, 4, new java.lang.Integer(0));
					}
					else if (this.data is java.util.ArrayList)
					{
						java.util.ArrayList dataArray = (java.util.ArrayList) data;
						for (int i = 0; i < dataArray.size(); i++)
						{
							lornevia.data.model.DataNode series = (lornevia.data.model.DataNode) dataArray.get(i);
							series.setAspect(Enclosing_Instance.mirrorContext, 4, new java.lang.Integer(0));
						}
					}
					
					if (System.String.Equals(status, (lornevia.application.c4.services.dicom.DicomStatus.Status.failed).ToString()))
					{
						System.String errorMsg = Enclosing_Instance.lrm.getStringResource(System.Reflection.Assembly.GetExecutingAssembly(), "lornevia.application.mirror.resources.MirrorRes", "SaveFailedMsg");
						Enclosing_Instance.mainUI.showError(errorMsg);
					}
				}
				
				return this.voidResult;
			}
		}


		/// <summary>
		/// Inner class to listen for success or failure with the DICOM storage.
		/// </summary>
		[JavaInterfaces("1;lornevia/c4/services/OutputService+OutputStatus+Listener;")]
		private class DicomSaveProgress : lornevia.c4.services.OutputService.OutputStatus.Listener
		{
			private System.String progressMsg;
			private lornevia.data.model.DataNode series;
			private int dataSize;
			private lornevia.c4.AsyncResult voidResult;
			
			[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
			private MainWorkflow Enclosing_Instance;
			
			/// <summary>
			/// Formats the send message from dicomSendInfo; the message is shown only when dataSize
			/// is 1.
			/// </summary>
			public DicomSaveProgress(MainWorkflow enclosingInstance, System.Object data, int dataSize)
			{
				this.Enclosing_Instance = enclosingInstance; 

				this.voidResult = new lornevia.c4.utilities.CompletedResult(this, null);
				this.series = (lornevia.data.model.DataNode) data;
				this.dataSize = dataSize;
				System.String fmt = enclosingInstance.lrm.getStringResource(System.Reflection.Assembly.GetExecutingAssembly(), "lornevia.application.mirror.resources.MirrorRes", "SaveDicomMsg");
				System.Object[] args = new System.Object[] {enclosingInstance.dicomSendInfo};
				System.String message = System.String.Format (fmt,args);
				if (dataSize == 1)
				{
					enclosingInstance.mainUI.showProgress(message, 50, 100, true);
				}
			}
			
			public virtual lornevia.c4.AsyncResult progress(lornevia.c4.services.OutputService.OutputStatus result, int[] progress)
			{
				Enclosing_Instance.mainUI.showProgress(progressMsg, progress[0], progress[1], false);
				return this.voidResult;
			}

            /// <summary>
            /// After the progress reset, success and failure are logged with the series description
            /// and UID ("unknown" when absent). A failure also shows a localized error naming the
            /// series; other statuses do nothing more.
            /// </summary>
            public virtual lornevia.c4.AsyncResult status(lornevia.c4.services.OutputService.OutputStatus result, System.String status)
			{
				Enclosing_Instance.mainUI.showProgress(progressMsg, 0, 0, false);
				
				System.String seriesUID = series.getStringAt(lornevia.application.mirror.data.MirrorDictionary.Attributes.seriesUID, 0, "unknown");
				System.String seriesDescription = series.getStringAt(lornevia.application.mirror.data.MirrorDictionary.Attributes.seriesDescription, 0, "");
				if (System.String.Equals(status, (lornevia.application.c4.services.dicom.DicomStatus.Status.succeeded).ToString()))
				{
					lornevia.application.core.utilities.Log.getLogger(this).info("Series " + seriesDescription + "(" + seriesUID + ") has been successfully sent to the DICOM server");
				}
				else if (System.String.Equals(status, (lornevia.application.c4.services.dicom.DicomStatus.Status.failed).ToString()))
				{
					lornevia.application.core.utilities.Log.getLogger(this).info("Failed to send series " + seriesDescription + "(" + seriesUID + ") to the DICOM server.");
					System.String fmt = Enclosing_Instance.lrm.getStringResource(System.Reflection.Assembly.GetExecutingAssembly(), "lornevia.application.mirror.resources.MirrorRes", "FailedSeriesMsg");
					System.Object[] args = new System.Object[] {seriesDescription, seriesUID};
					System.String message = System.String.Format (fmt,args);
					Enclosing_Instance.mainUI.showError(message);
				}

				return this.voidResult;
			}
		}
	}
}
