/*
 * Coordinates the product's main UI, menus, workflows and data loading, and works in two modes:
 * run inside another host, or as its own host. When the host connects, the code stores whether the
 * full UI is shown; when the model connects, it registers the role manager, the workflow selector
 * and the data services before handing itself to mainWorkflow. Each page change in the main UI
 * reaches reconfigure through PageChangeListener. reconfigure attaches each page's child models
 * only once, tracking this in pagesInitialized, wires the ports, and adds or removes host menu
 * items depending on whether data is loaded. activeDataChanged checks new data against the
 * criteria and the image validation, and asks the user when images fail, before connecting the
 * data to the view page. Menu calls go through a menu service created on first use, and load
 * progress is copied into a progress data set by LoadProgressListener.
 */
using System;

using lornevia.core;
using lornevia.c4;
using lornevia.c4.services;
using lornevia.c4.utilities;
using lornevia.data;
using lornevia.data.model;
using lornevia.util;
using lornevia.application.mirror;
using lornevia.application.mirror.data;
using lornevia.application.mirror.data.utilities;
using lornevia.application.data;
using lornevia.application.data.utilities;
using lornevia.application.mirror.imaging.utilities;
using lornevia.application.mirror.imaging.workflowselector;
using lornevia.application.plugin;
using lornevia.application.plugin.installer;
using lornevia.application.core.interfaces;
using lornevia.application.ui.mainmenu;
using lornevia.application.core.utilities;
using lornevia.application.mirror.ui.progress;
using lornevia.application.ui.progressbar;
using lornevia.application.ui.studylistbrowser;
using lornevia.application.ui.viewingcontrols;
using lornevia.application.mirror.ui.reportpage;
using lornevia.application.ui.viewpageselector;
using lornevia.application.telleren.net;
	
namespace lornevia.application.telleren
{
    /// <summary>
    /// The product: connects the main UI, the menus, the workflows and the data loading.
    /// </summary>
public partial class Telleren : ProductBase,IResponseProduct
{
		/// <summary>
		/// Returned by getProductIdentifier, wrapped in a result that is already complete.
		/// </summary>
		private const string PRODUCT_IDENTIFIER = "i-response_cs";
		private const string LICENSE_IDENTIFIER = "ir.basic 1.0";
		/// <summary>
		/// Copied out by getIAPLicenseIdentifiers only when the window toolkit binding matches;
		/// otherwise callers get an empty list.
		/// </summary>
		private static readonly string[] IAP_LICENSE_IDENTIFIERS = new string[] {"ir.basic 1.0", "iResponse In-App Purchase", "contouring.base 1.0"};
		/// <summary>
		/// Fallback for the "DefaultWorkflow" preference, used by getDefaultWorkflow and
		/// updateWorkflows when no preference is stored.
		/// </summary>
		private const string DEFAULT_WORKFLOW = "fDM Analysis";
		/// <summary>
		/// Fallback for the "DefaultHttpWorkflow" preference, which reconfigure reads and selects
		/// when the review page is first set up.
		/// </summary>
		private const string DEFAULT_HTTP_WORKFLOW = "TELLEREN";
		/// <summary>
		/// Attribute key for the item name on menu item data sets; that name identifies the item in
		/// every menu service call.
		/// </summary>
		private const int MENU_ITEM_NAME = 1074221056;
		/// <summary>
		/// Attribute key for the item position; addMenuToHost passes it on only when it is zero or
		/// more, and treats a missing value as -1.
		/// </summary>
		private const int MENU_ITEM_INDEX = 1074221057;
		
		/// <summary>
		/// Static, so it is shared by all instances; it holds MIN_VALUE as a "not loaded yet"
		/// marker until userAcceptsActiveData reads the preference.
		/// </summary>
		private static double pixelSquarenessTolerance = java.lang.Double.MIN_VALUE;
		private MainUI mainUI;
		private MainWorkflow mainWorkflow;
		private PortChain portChain;
		private ProgressHub progressHub;
		private MirrorContext mirrorContext;
		/// <summary>
		/// Names of the items currently added to the host menu. A non-empty list stops
		/// addMenuToHost from adding them again and tells removeMenuFromHost what to remove.
		/// </summary>
		private java.util.List hostMenuItems;
		/// <summary>
		/// Pages whose child models are already attached. Review is also added when the Load page
		/// triggers the review setup, so that setup never runs twice.
		/// </summary>
		private java.util.List pagesInitialized;
		private string defaultWorkflow;
		/// <summary>
		/// Created on first use by getMenuService; always read through that method.
		/// </summary>
		private GenericMenuService menuService;
		/// <summary>
		/// Created together with mirrorContext in getDataContext; activeDataChanged reads its
		/// rejection state and then resets it.
		/// </summary>
		private TellerenDataValidator dataValidator;
		/// <summary>
		/// Stays null until initializeProgress runs, and LoadProgressListener ignores progress
		/// events until then.
		/// </summary>
		private DataSet progressDataSet;
		private UserDataManager userDataManager;
		private ApplicationBusy applicationBusy;
		
		private MainUI.Listener mainUIListener;
		
		/// <summary>
		/// Registered with the menu service only while host menu items are present;
		/// removeMenuFromHost unregisters it.
		/// </summary>
		public MainMenuService.Listener hostMenuListener;
		private MirrorContext.ProgressListener loadProgressSink;
		
		
		/// <summary>
		/// Delegates to the overload that takes a single object, passing null.
		/// </summary>
		public Telleren():this((object)null)
		{
		}
		
		
		/// <summary>
		/// Attaches the selector's model only when it has none, so calling this again does not
		/// replace a model that is already set.
		/// </summary>
		private void  initializeWorkflowSelector()
		{
			// initialize the workflow selector, if we need to
			if (mainUI.getWorkflowSelector().getModel() == null)
			{
				ProductUtil.setChildModel(this, mainUI.getWorkflowSelector(), "#WorkflowSelector");
			}
		}
		
		
		/// <summary>
		/// Keeps the role manager registered only once: if "#UserRoleManager" is already bound, the
		/// existing one is kept. Otherwise a new one is attached as a child model, and its binding
		/// is superseded so later lookups resolve to it.
		/// </summary>
		private void  initializeUserRoleManager()
		{
			// make and initialize a user role manager, but only if one hasn't
			// been registered with Infospace already
			if (ContextBroker.isBound("#UserRoleManager"))
			{
				return ;
			}
			UserRoleManager userRoleManager = new UserRoleManager();
			ProductUtil.setChildModel(this, userRoleManager, "#UserRoleManager");
			ContextBroker.supersede("#UserRoleManager", userRoleManager);
			
			// at this point, the product has been connected into the system, and
			// thus has its model, so we can query it
			System.String pathQuery = "//product:child/product:Child[product:childName='#Login']";
			DataEntity entity = getModel();
			DataEntity[] nodes = entity.select(pathQuery);
		}
		
		
		/// <summary>
		/// Creates the service on the first call and returns the same one afterwards, so every menu
		/// operation goes through a single service.
		/// </summary>
		private GenericMenuService getMenuService()
		{
			if (menuService == null)
			{
				createMenuService();
			}
			return menuService;
		}
		


		public virtual MainUI getMainUI()
		{
			return mainUI;
		}
		
		/// <summary>
		/// Reads the preference on every call, so a changed preference is seen without any reset.
		/// </summary>
		public virtual System.String getDefaultWorkflow()
		{
			return Preference.getString(java.lang.Class.FromType(typeof(IResponse)), "DefaultWorkflow", DEFAULT_WORKFLOW);
		}
		
		
		/// <summary>
		/// Removes load buttons whose workflow is disabled, or whose feature licence check fails,
		/// and then picks the default and selected button. Example: the preference is "A" and the
		/// buttons are A and B, but A's feature is unlicensed. A is disabled in the selector and
		/// removed, no button named "A" is left, so default and selected become "B", and "B" is
		/// returned.
		/// </summary>
		private System.String updateWorkflows()                                         
		{
			System.String prefWorkflow = Preference.getString(java.lang.Class.FromType(typeof(IResponse)), "DefaultWorkflow", DEFAULT_WORKFLOW);
			if (mainUI.getDataBrowser() != null)
			{
				Actor browserActor = (Actor) mainUI.getDataBrowser();
				
				// Changes are batched between beginUpdate and endUpdate; the finally block keeps
				// the two calls balanced even if something throws.
				browserActor.getModel().beginUpdate();
				
				try
				{
					if (browserActor != null && browserActor is StudyListBrowser)
					{
						if (browserActor.getModel().contains(StudyListBrowser.Model.loadButtonSet) && browserActor.getModel().sizeOf(StudyListBrowser.Model.loadButtonSet) > 0)
						{
							WorkflowSelector workflowSelector = mainUI.getWorkflowSelector();
							// Takes a snapshot array, so removing buttons from the set inside the
							// loop does not shift the indices being walked.
							DataSet[] loadButtons = (DataSet[]) (System.Object) browserActor.getModel().@get(StudyListBrowser.Model.loadButtonSet).toArray();
							
							for (int i = 0; i < loadButtons.Length; ++i)
							{
								System.String workflowName = loadButtons[i].getStringAt(StudyListBrowser.Model.LoadButton.loadButtonName, 0, "");
								// if this workflow is enabled, and there is a license for it, we're good
								bool foundLoadButton = workflowSelector.isWorkflowEnabled(workflowName);
								if (foundLoadButton)
								{
									DataSet workflowDataSet = workflowSelector.getWorkflowDataSet(workflowName);
									if (workflowDataSet != null)
									{
										System.String featureID = workflowDataSet.getStringAt(WorkflowSelector.Model.Workflow.featureID, 0, null);
										if (featureID != null && !featureID.Equals(""))
										{
											foundLoadButton = checkFeatureLicense(featureID);
											if (!foundLoadButton)
											{
												workflowSelector.setWorkflowEnabled(workflowName, false);
											}
										}
									}
								}
								// otherwise, since it's not valid, remove it from the possible load workflows
								
								if (!foundLoadButton)
								{
									browserActor.getModel().remove(StudyListBrowser.Model.loadButtonSet, loadButtons[i]);
								}
							}
							
							// The button name is matched exactly against the preferred workflow
							// name.
							DataEntity[] defaults = browserActor.getModel().select(".//studylistbrowser:LoadButton[studylistbrowser:loadButtonName='" + prefWorkflow + "']");
							if (defaults.Length == 0 && browserActor.getModel().sizeOf(StudyListBrowser.Model.loadButtonSet) > 0)
							{
								//if this is evaluated, the pref workflow definately was not found
								//we want to select he first valid workflow as default
								DataSet firstWorkflow = browserActor.getModel().getDataSetAt(StudyListBrowser.Model.loadButtonSet, 0);
								prefWorkflow = firstWorkflow.getStringAt(StudyListBrowser.Model.LoadButton.loadButtonName, 0, "");
								
								browserActor.getModel().setAt(StudyListBrowser.Model.loadButtonDefault, 0, prefWorkflow);
							}
							else
							{
								browserActor.getModel().setAt(StudyListBrowser.Model.loadButtonDefault, 0, prefWorkflow);
							}
							
							browserActor.getModel().setAt(StudyListBrowser.Model.loadButtonSelected, 0, prefWorkflow);
							// Writes the edited load-button set back onto the browser model after
							// the removals and the default changes.
							browserActor.getModel().@set(browserActor.getModel().@get(StudyListBrowser.Model.loadButtonSet));
						}
					}
				}
				finally
				{
					browserActor.getModel().endUpdate();
				}
			}
			// Returns the preferred name, or the first remaining button's name if the preferred
			// one was dropped.
			return prefWorkflow;
		}
		
		
		/// <summary>
		/// Selects the specified workflow.
		/// </summary>
		/// <param name="workflowName">the name of the workflow</param>
		public virtual void  selectWorkflow(System.String workflowName)
		{
			// A null name is ignored; the current workflow and the menus stay as they are.
			if (workflowName == null)
				return ;
			DataSet workflowSelector = mainUI.getWorkflowSelector().getModel();
			workflowSelector.setAt(WorkflowSelector.Model.Workflow.currentWorkflow, 0, workflowName);
			
			DataSet menu = getMenuModel();
			if (menu == null)
			{
				logger.error("updateFileMenu - menu model not found");
				return ;
			}
			
			// make the hidden items related to the workflow visible
			System.String workflowPrefix = WorkflowSelector.getWorkflowPrefix();
			// First pass: hidden items whose label contains the workflow prefix are shown,
			// together with all their children, through the recursion in updateMenuItemVisibility.
			System.String workflowQuery = "//mainmenu:Item[fn:contains(config:label, '" + workflowPrefix + "') and mainmenu:visible=0]";
			DataEntity[] workflowMenuItems = menu.select(workflowQuery);
			for (int i = 0; i < workflowMenuItems.Length; i++)
			{
				updateMenuItemVisibility((DataSet) workflowMenuItems[i], true);
			}
			
			// The view and file menus are refreshed between the show pass and the hide pass.
			updateViewMenu();
			updateFileMenu();
			// hide the visible items that are not related to the workflow
			DataEntity[] showMenuItems = menu.select("//mainmenu:Item[not(fn:contains(config:label, '" + workflowPrefix + "')) and mainmenu:visible=1]");
			for (int i = 0; i < showMenuItems.Length; i++)
			{
				updateMenuItemVisibility((DataSet) showMenuItems[i], false);
			}
		}
		
		
		public virtual System.String getCurrentWorkflow()
		{
			DataSet workflowSelector = mainUI.getWorkflowSelector().getModel();
			// Returns an empty string when no current workflow has been stored.
			return workflowSelector.getStringAt(WorkflowSelector.Model.Workflow.currentWorkflow, 0, "");
		}
		
		
		public virtual void  selectPage(MainUI.Page pageType, System.String protocol, System.String composite)
		{
			// For Review and Report, the protocol is applied before the page switch, and the
			// composite only when a protocol is also given. The view menu checks are then
			// refreshed to match the page.
			if (pageType == MainUI.Page.Review || pageType == MainUI.Page.Report)
			{
				if (protocol != null)
				{
					WorkflowSelector workflowSelector = mainUI.getWorkflowSelector();
					workflowSelector.setProtocolByName(protocol);
					if (composite != null)
					{
						workflowSelector.setCompositeByName(composite);
					}
				}
				mainUI.selectPage(pageType);
				updateViewMenuItemSelection();
			}
			else
			{
				mainUI.selectPage(pageType);
			}
		}
		
		/// <summary>
		/// Build Java ArrayList of Installer
		/// </summary>
		/// <returns>Java ArrayList of Installer</returns>
        public override java.util.ArrayList getInstallers()
		{
		    // A new list is built on each call, and the installers appear in the order they are
		    // added here.
		    java.util.ArrayList installers = new java.util.ArrayList();
				
			installers.add(ConfigurationInstaller.getInstance());
			installers.add(PropertyInstaller.getInstance());
			installers.add(HIPAAInstaller.getInstance());
			installers.add(LicenseInstaller.getInstance());
			installers.add(DbsInstaller.getInstance());
			installers.add(DcsInstaller.getInstance());
			installers.add(HcsInstaller.getInstance());
			installers.add(PrsInstaller.getInstance());
    		installers.add(IResponseShortcutInstaller.getInstance());
			installers.add(IResponsePropertyInstaller.getInstance());
			installers.add(CatalogInstaller.getInstance());
					
			return installers;
		}
		

		/// <summary>
		/// Returns the data context, creating it on first use.
		/// </summary>
		/// <returns>the data context</returns>
		public override DataContext getDataContext()
		{
			// The first call creates the context and its load validator together; every later call
			// returns that same context.
			if (mirrorContext == null)
			{
				mirrorContext = createDataContext();
				dataValidator = new TellerenDataValidator(this);
				mirrorContext.setLoadValidator(dataValidator);
			}
			
			return mirrorContext;
		}
		
		/// <summary>
		/// Called when connected to host.
		/// </summary>
		public override void hostConnected(lornevia.core.Pin pin)
		{
			// The full UI is shown only when the product is its own host, and the same mode is
			// passed to MirrorContext.
			base.hostConnected(pin);
			Preference.setBoolean(java.lang.Class.FromType(typeof(IResponse)), "FullUI", ((!isC4())));
			MirrorContext.setRunMode(isC4());
		}
		
		/// <summary>
		/// Called when connected to model.
		/// </summary>
		public override void modelConnected(lornevia.core.Pin pin)
		{
			//supersede some env variables for the c# dlls
			System.String xres1280 = (SystemInfo.getMonitorCount() != 1) ? "dual" : "single";
			ContextBroker.supersede("@Application.Configuration", xres1280);
	
			base.modelConnected(pin);
			// Output port that takes any object type and allows an unlimited number of
			// connections.
			this.addPort(new lornevia.core.Port.Definition("#OutputPort", true, Int32.MaxValue, new java.lang.Class [] { java.lang.Class.FromType(typeof (object))}));
			
			initializeUserRoleManager();

			initializeWorkflowSelector();
			
			initializeDataInOutServices();
			lornevia.application.mirror.data.MirrorExtensions.init();
			
			// Last, as in C4 it opens Review, which needs the role manager and the selector model.
			mainWorkflow.setProduct(this);
		}	
	
		public override void initializeCursors()
		{
		}
		
		/// <summary>
		/// Does nothing unless portal is a Portal and the port name and wire are non-null. Creates
		/// the port if it is missing, and connects to a named pin only when pinName is given.
		/// </summary>
		private void  connect(System.Object portal, System.String portName, System.String pinName, System.Object wire)
		{
			if (portal != null && portName != null && wire != null && ((System.Object) portal) is Portal)
			{
				Portal p = (Portal) portal;
				if (!p.containsPort(portName))
				{
					p.addPort(new Port.Definition(portName));
				}
				if (pinName != null)
					p.port(portName).connect(pinName, wire); // connect to a pin in a port
				else
					p.port(portName).connect(wire);
			}
		}
		
		
		/// <summary>
		/// Silently does nothing when the port does not exist or any argument is null.
		/// </summary>
		private void  disconnect(System.Object portal, System.String portName, System.Object wire)
		{
			// have to cast specifically because the "portal" for the message source is not actually
			// declared to be a portal (e.g. it's an interface that is extended by portals)
			if (portal != null && portName != null && wire != null && ((System.Object) portal) is Portal)
			{
				Portal p = (Portal) portal;
				if (p.containsPort(portName))
				{
					p.port(portName).disconnect(wire);
				}
			}
		}
		
		
		/// <summary>
		/// Returns false for a null argument, for a portal that is not a Portal, or for a missing
		/// port, as well as for a wire that is not attached.
		/// </summary>
		private bool isConnected(System.Object portal, System.String portName, System.Object wire)
		{
			bool result = false;
			if (portal != null && portName != null && wire != null && ((System.Object) portal) is Portal)
			{
				Portal p = (Portal) portal;
				if (p.containsPort(portName))
				{
					if (p.port(portName).containsWire(wire))
					{
						result = true;
					}
				}
			}
			return result;
		}
		
		/// <summary>
		/// Called when the active data changes.
		/// </summary>
        public override void  activeDataChanged()
		{
			// Empty content disconnects the view page's data port. Non-empty content switches to
			// Review and then must pass the criteria check and the user's image check before it is
			// connected. A failure at either step clears the data and, in full UI, returns to
			// Load.
			logger.debug("activeDataChanged");
			PrintUtils.closePrintDialog();
			
			base.activeDataChanged();

			// Any rejection found by the validator during the load is shown once here; reset then
			// clears it for the next load.
			if (dataValidator.getAnyRejected())
			{
				UiUtils.displayWarning(dataValidator.getReason());
			}
			
			//regardless we need to set the validator to our internal state to say we've been notified
			dataValidator.reset();
			
			mainUI.dataChanged();
			if (activeData.content().size() > 0)
			{
				logger.debug("activeDataChanged - content > 0");
				mainUI.selectPage(MainUI.Page.Review);
				
				// check the loaded data against the product's criteria
				IResponseCriteria criteria = (IResponseCriteria) dataCriteria;
				java.util.List matched = new java.util.ArrayList();
				java.util.List unmatched = new java.util.ArrayList();
				java.util.List rejected = new java.util.ArrayList();
				// Only the rejected list decides the result; the matched and unmatched lists are
				// filled but not read.
				criteria.match(getDataContext().getSource(), matched, unmatched, rejected);
				if (rejected.size() > 0)
				{
					getDataContext().clearData();
					if (mainUI.getFullUI())
					{
						mainUI.selectPage(MainUI.Page.Load);
					}
					return ;
				}
				
				// make sure we actually can accept this data before we set the port
				if (!userAcceptsActiveData())
				{
					getDataContext().clearData();
					if (mainUI.getFullUI())
					{
						mainUI.selectPage(MainUI.Page.Load);
					}
					return ;
				}
				
				// Checked first so the same data source is not wired to the data port twice.
				if (!isConnected(mainUI.getViewPage(), "#DataPort", activeData))
				{
					connect(mainUI.getViewPage(), "#DataPort", null, activeData);
				}
			}
			else
			{
				logger.debug("activeDataChanged - empty content ");
				// disconnect the data port when this is empty just to clear the field.
				if (mainUI.getViewPage() != null && isConnected(mainUI.getViewPage(), "#DataPort", activeData))
				{
					disconnect(mainUI.getViewPage(), "#DataPort", activeData);
				}
			}
		}



		public override lornevia.c4.AsyncResult getProductIdentifier()
		{
			return new CompletedResult(this, PRODUCT_IDENTIFIER);
		}
		
		
		public override System.String getLicenseIdentifier()
		{
			return "";
		}

		
		public override System.String[] getIAPLicenseIdentifiers()
		{
			// Callers get the shared empty list unless "#Window.Toolkit" is bound to
			// "Forms.Window.Toolkit", compared without regard to case.
			System.String[] licenses = ProductBasePlatform.EMPTY_STRING_LIST;
			System.String toolkit = (System.String) ContextBroker.bindToObject("#Window.Toolkit");
			if (System.String.Equals(toolkit, "Forms.Window.Toolkit", StringComparison.OrdinalIgnoreCase))
			{
				// A copy is returned, so changes a caller makes to the array do not reach the
				// static list.
				licenses = (System.String[]) System.Array.CreateInstance(typeof(System.String), IAP_LICENSE_IDENTIFIERS.Length);
				System.Array.Copy(IAP_LICENSE_IDENTIFIERS, 0, licenses, 0, IAP_LICENSE_IDENTIFIERS.Length);
			}
			return licenses;
		}

		private void  createMenuService()
		{
			// The host's "MainMenuService" is used when the host provides one; a null result means
			// no such host service, and a local service is then built over the main menu model.
			lornevia.c4.Context ctx = (lornevia.c4.Context) lornevia.c4.utilities.Result.resolve(getContext());
			lornevia.c4.Host host = (lornevia.c4.Host) lornevia.c4.utilities.Result.resolve(getHost());
			MainMenuService mainMenuService = (MainMenuService) lornevia.c4.utilities.Result.resolve(host.getService("MainMenuService", ctx));
			
			// if we don't have a C4, we need to provide our own mechanism for the menu
			if (mainMenuService == null)
			{
				// Needs mainUI's main menu to be an Actor with a model.
				menuService = new MirrorMainMenuService(((Actor) mainUI.getMainMenu()).getModel(), logger);
			}
			else
			{
				menuService = new C4MainMenuService(mainMenuService, logger);
			}
		}
		
		/// <summary>
		/// Retrieve the DataSet that holds the model for the Main Toolbar
		/// </summary>
		/// <returns> DataSet - Model for Main Toolbar</returns>
		private DataSet getMenuModel()
		{
			// Relative path to the product's child entry named "#MainMenu"; the first match is
			// used.
			System.String pathQuery = "product:child/product:Child[product:childName='#MainMenu']";
			DataSet menuModel = (DataSet) getModel().select(pathQuery)[0];
			return menuModel;
		}
		
		/// <summary>
		/// updates the File Menu options.
		/// </summary>
		private void  updateFileMenu()
		{
			DataSet menu = getMenuModel();
			if (menu == null)
			{
				logger.error("updateFileMenu - menu model not found");
				return ;
			}
		
			// show the dicom export item only when a dicom server is configured
   			System.String url = lornevia.util.Platform.getSystemProperty("lornevia/application/iresponse/fromP10ToDicomServer");
			DataEntity[] exportNode = menu.select(".//mainmenu:Item[config:name='#File.ExportToDicomNode']");
			if (exportNode.Length > 0)
			{
				updateMenuItemVisibility((DataSet) exportNode[0], url != null);
			}
		}
		
		private void  updateViewMenuItemSelection()
		{
			// On the Report page the item with text "Report" is checked; otherwise it is the item
			// whose text equals the selector's composite name. Each direct child of "#View" is
			// checked exactly when its text matches, compared with case.
			MainUI.Page currentPage = mainUI.getCurrentPage();
			System.String compositeSelected;
			if (currentPage == MainUI.Page.Report)
			{
				compositeSelected = "Report";
			}
			else
			{
				WorkflowSelector workflowSelector = mainUI.getWorkflowSelector();
				compositeSelected = workflowSelector.getCompositeName();
			}
			
			DataSet menu = getMenuModel();
			if (menu == null)
			{
				logger.error("updateViewMenuItemSelection - menu model not found");
				return ;
			}
			
			DataEntity[] viewNode = menu.select(".//mainmenu:Item[config:name='#View']");
			if (viewNode != null && viewNode.Length > 0)
			{
				DataSet viewMenu = (DataSet) viewNode[0];
				if (viewMenu.contains(MainMenu.Model.item))
				{
					for (int i = 0; i < viewMenu.sizeOf(MainMenu.Model.item); ++i)
					{
						DataSet itemMenu = viewMenu.getDataSetAt(MainMenu.Model.item, i);
						System.String itemText = itemMenu.getStringAt(MainMenu.Model.Item.text, 0, "");
						System.String itemName = itemMenu.getStringAt(MENU_ITEM_NAME, 0, "");
						getMenuService().setChecked(itemName, itemText.Equals(compositeSelected));
					}
				}
			}
		}
		
		/// <summary>
		/// Adds the visible host items of the menu model to the host's menu.
		/// </summary>
		private void  addMenuToHost()
		{
			DataSet menu = getMenuModel();
			if (menu == null)
			{
				logger.error("addMenuToHost - menu model not found");
				return ;
			}
			
			// Only visible items whose label contains "host" are added, and only while
			// hostMenuItems is empty, so calling this twice does not add duplicates.
			DataEntity[] hostItems = menu.select("//mainmenu:Item[fn:contains(config:label, 'host') and mainmenu:visible=1]");
			if (hostItems != null && hostItems.Length > 0 && hostMenuItems.size() == 0)
			{
				// The listener is registered before the items are added.
				getMenuService().addListener(hostMenuListener);
				for (int i = 0; i < hostItems.Length; ++i)
				{
					DataSet hostItem = (DataSet) hostItems[i];
					System.String itemName = hostItem.getStringAt(MENU_ITEM_NAME, 0, "");
					getMenuService().addItem(itemName);
					hostMenuItems.add(itemName);
					
					// Falls back to the item name when no display text is stored.
					System.String itemText = hostItem.getStringAt(MainMenu.Model.Item.text, 0, itemName);
					getMenuService().setText(itemName, itemText);
					
					int itemIndex = hostItem.getIntAt(MENU_ITEM_INDEX, 0, -1);
					if (itemIndex >= 0)
					{
						getMenuService().setIndex(itemName, itemIndex);
					}
					
					// Checked only when the stored value is exactly 1; a missing value counts as
					// 0.
					int itemChecked = hostItem.getIntAt(MainMenu.Model.Item.@checked, 0, 0);
					getMenuService().setChecked(itemName, itemChecked == 1);
				}
			}
		}
		
		/// <summary>
		/// Removes the items added by addMenuToHost from the host's menu.
		/// </summary>
		private void  removeMenuFromHost()
		{
			// After the listener and each item are removed, the list is cleared, which allows
			// addMenuToHost to add the items again later.
			if (hostMenuItems.size() > 0)
			{
				getMenuService().removeListener(hostMenuListener);
				for (int i = 0; i < hostMenuItems.size(); ++i)
				{
					System.String itemName = (System.String) hostMenuItems.@get(i);
					getMenuService().removeItem(itemName);
				}
				hostMenuItems.clear();
			}
		}
		
		// update the checked state of the child items of the given menu item.
		public virtual void  updateMenuItemSelection(System.String parentItem, System.String selectedItem)
		{
			// Each direct child of parentItem is checked when its name equals selectedItem,
			// compared without regard to case, and unchecked otherwise. Only one level below the
			// parent is touched.
			DataSet menu = getMenuModel();
			if (menu == null)
			{
				logger.error("updateMenuItemSelection - menu model not found");
				return ;
			}
			
			DataEntity[] viewItem = menu.select(".//mainmenu:Item[config:name='" + parentItem + "']");
			if (viewItem != null && viewItem.Length > 0)
			{
				DataSet parentMenuItem = (DataSet) viewItem[0];
				if (parentMenuItem.contains(MainMenu.Model.item))
				{
					for (int i = 0; i < parentMenuItem.sizeOf(MainMenu.Model.item); ++i)
					{
						DataSet itemMenu = parentMenuItem.getDataSetAt(MainMenu.Model.item, i);
						System.String itemName = itemMenu.getStringAt(MENU_ITEM_NAME, 0, "");
						getMenuService().setChecked(itemName, System.String.Equals(itemName, selectedItem, StringComparison.OrdinalIgnoreCase));
					}
				}
			}
		}
		
		
		/// <summary>
		/// Updates the visibility of menu item
		/// </summary>
		/// <param name="menuItem">the menu item to modify</param>
		/// <param name="visible">whether the item is visible or not</param>
		private void  updateMenuItemVisibility(DataSet menuItem, bool visible)
		{
			// Applies the state to the item and then, depth first, to every item below it.
			getMenuService().setVisible(menuItem.getStringAt(MENU_ITEM_NAME, 0, null), visible);
			if (menuItem.contains(MainMenu.Model.item))
			{
				for (int i = 0; i < menuItem.sizeOf(MainMenu.Model.item); ++i)
				{
					DataSet itemMenu = menuItem.getDataSetAt(MainMenu.Model.item, i);
					updateMenuItemVisibility(itemMenu, visible);
				}
			}
		}

		private MirrorContext createDataContext()
		{
			return new NetContext();
		}

		public static bool isCrystalReportsInstalled()
		{
			// Always returns false, so reconfigure builds a placeholder report page model instead
			// of attaching the report page.
			return false;
		}

		private DataSet getViewingControlsModel()
		{
			DataSet productModel = getModel();
			// Takes the first "#ViewingControls" child element of the product model.
			DataEntity viewingControlsNode = productModel.select("product:child/config:Element[product:childName='#ViewingControls']")[0];
			return (DataSet) viewingControlsNode;
		}

		private void  reconfigure()
		{
			// Example: the first switch to Load runs the shared setup, attaches the data browser
			// and the review pages, and marks both Load and Review. A later switch to Review finds
			// Review already marked and goes straight to the host menu update. Login is set up on
			// its own and never triggers the shared setup, and a None page attaches nothing.
			logger.debug("reconfigure");
    		
			MainUI.Page currentPage = mainUI.getCurrentPage();
			// Taken before any setup, and used only to decide whether to add or remove the host
			// menu items.
			bool hasData = (activeData.content().size() > 0 ? true : false);
    		
			if (!pagesInitialized.contains(currentPage))
			{
				if (currentPage == MainUI.Page.Login)
				{
					ProductUtil.setChildModel(this, mainUI.getLogin(), "#Login");
					pagesInitialized.add(currentPage);
				}
				else if (currentPage != MainUI.Page.None)
				{
					// initialize these pages only once
					if (!pagesInitialized.contains(MainUI.Page.Load) && !pagesInitialized.contains(MainUI.Page.Review) && !pagesInitialized.contains(MainUI.Page.Spy))
					{
						ProductUtil.setChildModel(this, mainUI.getStatusBar(), "#StatusBar");
						if (!ContextBroker.isBound("@Application.StatusBar") && mainUI.getStatusBar() != null)
						{
							ContextBroker.supersede("@Application.StatusBar", mainUI.getStatusBar());
						}
						
						// Outside the full UI, the study list is added to the viewing controls'
						// hidden controls.
						if (!mainUI.getFullUI())
						{
							DataSet model = getViewingControlsModel();
							model.add(lornevia.application.ui.viewingcontrols.ViewingControls.Model.hideControls, "studylist");
						}
						ProductUtil.setChildModel(this, mainUI.getMainMenu(), "#MainMenu");
						if (!ContextBroker.isBound("@Application.MainMenu") && mainUI.getMainMenu() != null)
						{
							ContextBroker.supersede("@Application.MainMenu", mainUI.getMainMenu());
						}
					}
					
					if (currentPage == MainUI.Page.Load)
					{
						ProductUtil.setChildModel(this, mainUI.getDataBrowser(), "#DataBrowser");
						pagesInitialized.add(currentPage);
					}
					
					if ((currentPage == MainUI.Page.Review || currentPage == MainUI.Page.Load) && !pagesInitialized.contains(MainUI.Page.Review))
					{
						// initializeProgress registers a listener on mirrorContext, so
						// getDataContext must have created the context before this point.
						initializeProgress();
						portChain = new PortChain();
						ProductUtil.setChildModel(this, mainUI.getViewPage(), "#ViewPage");
						ProductUtil.setChildModel(this, mainUI.getViewingControls(), "#ViewingControls");
						ProductUtil.setChildModel(this, portChain, "#PortChain");
						if (isCrystalReportsInstalled())
						{
							ProductUtil.setChildModel(this, mainUI.getReportPage(), "#ReportPage");
						}
						else
						{
							// Builds a child entry named "#ReportPage" from the report page
							// template, so the product model still has a report page child.
							DataSet reportModel = ContextBroker.infospace().createDataSet(lornevia.application.core.interfaces.Product.Model.Child.Name);
							reportModel.setAt(lornevia.application.core.interfaces.Product.Model.Child.childName, 0, "#ReportPage");
							reportModel.complete(ReportPage.Model.template());
							getModel().add(lornevia.application.core.interfaces.Product.Model.child, reportModel);
						}
						// Wires the selector to the view page, the view page to the viewing
						// controls, and both views into the port chain under pins "0", "ViewPage"
						// and "ViewingControls".
						connect(mainUI.getViewPage(), "#WorkflowSelectorPort", "0", mainUI.getWorkflowSelector());
						connect(mainUI.getViewingControls(), "#ViewPagePort", "0", mainUI.getViewPage());
						connect(portChain, "#PortalPort", "ViewPage", mainUI.getViewPage());
						// Casts the viewing controls to ToolbarCLR, which fails if the main UI
						// supplies another type.
						setProductInToolbar();
						connect(portChain, "#PortalPort", "ViewingControls", mainUI.getViewingControls());
						pagesInitialized.add(MainUI.Page.Review);
						defaultWorkflow = Preference.getString(java.lang.Class.FromType(typeof(IResponse)), "DefaultHttpWorkflow", DEFAULT_HTTP_WORKFLOW);
						// Selecting the workflow also shows and hides the menu items tied to it.
						selectWorkflow(defaultWorkflow);
						lornevia.application.mirror.imaging.utilities.ResourceHandler.registerResources("images");
					}
					else if (currentPage == MainUI.Page.Spy)
					{
						ProductUtil.setChildModel(this, mainUI.getSpy(), "#Spy");
						ProductUtil.setChildModel(this, mainUI.getSpyControls(), "#SpyControls");
						connect(mainUI.getSpyControls(), "#SpyPort", null, mainUI.getSpy());
						pagesInitialized.add(currentPage);
					}
				}
			}
			
			// Host menu items are handled only when another object is the host: added when data is
			// loaded, removed when it is not.
			if (isC4())
			{
				if (hasData)
				{
					addMenuToHost();
				}
				else
				{
					removeMenuFromHost();
				}
			}

			// Runs on every page change, whether or not anything was initialized above.
			mainWorkflow.reconfigure();
		}
		
		private void  initializeProgress()
		{
			// Builds the progress hub only once; the controller and progress bar ports are
			// connected only when those objects exist.
			if (progressHub == null)
			{
				progressHub = new ProgressHub();
				ProductUtil.setChildModel(this, progressHub, "#LoadProgress");
				if (getControllerDataSet() != null)
				{
					progressHub.port("#ControllerModelPort").connect(getControllerDataSet());
				}
				if (mainUI.getProgressBar() != null)
				{
					progressHub.port("#ProgressBarPort").connect(mainUI.getProgressBar());
				}
				ContextBroker.supersede("#ProgressHub", progressHub);
				progressDataSet = ContextBroker.infospace().createDataSet(Config.Element);
				// The progress entry is named "DataLoading", and its count and total start at 0
				// until LoadProgressListener updates them.
				progressDataSet.setAt(ProgressBar.Model.Progress.name, 0, "DataLoading");
				progressDataSet.setAt(ProgressBar.Model.Progress.count, 0, 0);
				progressDataSet.setAt(ProgressBar.Model.Progress.total, 0, 0);
				progressDataSet.setAt(ProgressBar.Model.Progress.message, 0, "Loading: {c} of {t}, {p}%");
				progressHub.getModel().add(ProgressBar.Model.progress, progressDataSet);
				// From here on, load progress events from mirrorContext update progressDataSet.
				mirrorContext.addListener(loadProgressSink);
			}
		}
		
		private void  setProductInToolbar()
		{
			lornevia.application.telleren.ui.viewingcontrols.ToolbarCLR viewingControls = (lornevia.application.telleren.ui.viewingcontrols.ToolbarCLR) getMainUI().getViewingControls();
			// Connects this product to the "Product" pin only when the port exists and the pin is
			// not already connected.
			if (viewingControls.containsPort("#ProductPort") && (!viewingControls.port("#ProductPort").contains("Product")))
				viewingControls.port("#ProductPort").connect("Product", this);
		}
		
		
		public virtual bool isC4()
		{
			// True when the resolved host is some object other than this product.
			return lornevia.c4.utilities.Result.resolve(getHost()) != this;
		}

		public virtual MirrorContext getMirrorContext()
		{
			return mirrorContext;
		}
		
		public virtual lornevia.application.mirror.imaging.utilities.ApplicationBusy getApplicationBusy()
		{
			// Created on the first call and reused afterwards.
			if (applicationBusy == null)
			{
				applicationBusy = new lornevia.application.mirror.imaging.utilities.ApplicationBusy(this);
			}
			return applicationBusy;
		}
		
		/// <summary>
		/// Checks each loaded image node and collects one message per series with invalid images,
		/// keyed by series UID, so later images of that series are skipped. A node with no series
		/// UID marks the data invalid but adds no message. If anything is invalid, a yes/no warning
		/// is shown and the user's answer is returned; otherwise true is returned.
		/// </summary>
		public virtual bool userAcceptsActiveData()
		{
			DataSource activeDataStore = activeData;
			System.Collections.IDictionary errorMessages = new System.Collections.Hashtable();
			bool allClustersValid = true;
			// The tolerance starts at java.lang.Double.MIN_VALUE, so the preference is read on
			// first use only.
			if (pixelSquarenessTolerance == java.lang.Double.MIN_VALUE)
			{
				pixelSquarenessTolerance = Preference.getDouble(java.lang.Class.FromType(typeof(lornevia.application.imaging.utilities.Render3DEngine)), "PixelSquarenessTolerance", 0.01);
			}
			java.util.Iterator dataObjects = activeDataStore.content().iterator();
			while (dataObjects.hasNext())
			{
				DataNode imageNode = (DataNode) dataObjects.next();
				ImageValidation imageValidator = ImageValidation.getInstance();
				
				System.String seriesInstanceUID = imageValidator.checkSeriesInstanceUID(imageNode);
				if (seriesInstanceUID == null)
				{
					// no series attribute
					allClustersValid = false;
					continue;
				}
				else if (errorMessages.Contains(seriesInstanceUID))
				{
					continue;
				}
				// Returns the indices of the invalid images; an empty array means the image
				// passed.
				int[] invalidImages = imageValidator.validateImage(imageNode, pixelSquarenessTolerance);
				if (invalidImages.Length > 0)
				{
					System.String invalidSeriesMessage = "";
				
					DataNode series = (DataNode) DataModelUtil.getSeriesFromImage(imageNode);
					for (int i = 0; i < invalidImages.Length; ++i)
					{
						SeriesInfo seriesInfo = imageValidator.getSeriesInfo(series, invalidImages[i]);
					
						if (seriesInfo != null)
						{
							System.String error = seriesInfo.getErrorMessage();
							invalidSeriesMessage += error + "\n";
						}
					}
					// The header names the series using the first invalid image's info.
					SeriesInfo seriesInfo1 = imageValidator.getSeriesInfo(series, invalidImages[0]);
					System.String errMsg = "Images from series {0} have problems: ";
					errMsg = errMsg + "\n";
					errMsg = System.String.Format(errMsg, new System.Object[] { seriesInfo1.getStudyDate_SeriesDescription() });
					invalidSeriesMessage = errMsg + invalidSeriesMessage;
					errorMessages[seriesInstanceUID] = invalidSeriesMessage;
					allClustersValid = false;
				}
			}
			if (!allClustersValid)
			{
				//build an error message based on the nodes we got rejected for.
				System.String errorMessage = "";
				// Hashtable order is not defined, so series messages may appear in any order.
				System.Collections.IEnumerator messages = (new System.Collections.ArrayList(errorMessages.Values)).GetEnumerator();
				while (messages.MoveNext())
				{
					System.String message = (System.String) messages.Current;
					errorMessage = errorMessage + message;
				}
				logger.error(errorMessage);
				System.String displayMessage = "Measurements may be unreliable.  Do you want to continue?";
				errorMessage = errorMessage + "\n\n" + displayMessage;
				// The user's answer replaces the result, so choosing yes accepts the data despite
				// the problems.
				allClustersValid = UiUtils.displayWarningYesNo(errorMessage);
			}
			return allClustersValid;
		}
		
        
        /// <summary>
		/// Called when the current page is changed in the main UI.
		/// Depending on the new page, the product is reconfigured.
		/// </summary>
		public class PageChangeListener : MainUI.Listener
		{
			private Telleren owner;
			
			public virtual void  currentPageChanged(MainUI.Page oldPage, MainUI.Page newPage)
			{
				// Reconfigures on every page change, whichever page was left or entered.
				owner.reconfigure();
			}
			
			public PageChangeListener(Telleren enclosingInstance)
			{
				owner = enclosingInstance;
			}
        }
        /// <summary>
		/// Called when a menu item is chosen.
		/// </summary>
		public class HostMenuListener : MainMenuService.Listener
		{
			private Telleren owner;
			
			public virtual lornevia.c4.AsyncResult itemSelected(MainMenuService menuService, System.String item)
			{
				// Passes the chosen item's name to mainWorkflow when it is set, and always returns
				// the owner's void result.
				if (owner.mainWorkflow != null)
				{
					owner.mainWorkflow.menuItemChosen(item);
				}
				return owner.voidResult;
			}
			
			public HostMenuListener(Telleren enclosingInstance)
			{
				owner = enclosingInstance;
			}
        }
        /// <summary>
		/// Called when mirror database load progress changes.
		/// </summary>
		public class LoadProgressListener : MirrorContext.ProgressListener
		{
			private Telleren owner;
			
			public virtual void  occurred(System.Object sender, MirrorContext.ProgressEvent e)
			{
				// Events that arrive before initializeProgress has created the data set are
				// dropped.
				if (owner.progressDataSet == null)
				{
					return ;
				}
				// Count and total are written inside a single update batch, and the finally block
				// closes the batch even on failure.
				owner.progressDataSet.beginUpdate();
			    try
				{
					owner.progressDataSet.setAt(ProgressBar.Model.Progress.count, 0, e.count());
					owner.progressDataSet.setAt(ProgressBar.Model.Progress.total, 0, e.total());
				}
				finally
				{
					owner.progressDataSet.endUpdate();
				}
			}
			
			public LoadProgressListener(Telleren enclosingInstance)
			{
				owner = enclosingInstance;
			}
        }
    }
}
