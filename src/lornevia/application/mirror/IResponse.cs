/*
 * Runs the imaging product either on its own or inside a separate host. The constructor sets up
 * locale, the main UI, the main workflow and the listeners. modelConnected then attaches the role,
 * trial, workflow-selector, segmentation and menu models to the product model. Each page change
 * reaches reconfigure through PageChangeListener, which wires a page's child models and ports the
 * first time that page type is shown. When active data changes, activeDataChanged chooses a
 * workflow, swaps the data criteria, checks the data and either connects it to the view page or
 * clears it. Menu changes go through one menu service created on first use, and host attributes
 * and properties keep user, role, trial rule and default workflow in step with the managers bound
 * in the context broker.
 */
namespace lornevia.application.mirror
{
	using System;
	using System.Reflection;
	using System.Text;
	using System.Windows.Forms;
	using java.util;
	
	using lornevia.data.dicom;
	
	using lornevia;
	using lornevia.application;
	using lornevia.application.core.interfaces;
	using lornevia.application.core.utilities;
	using lornevia.application.data;
	using lornevia.application.data.utilities;
	using lornevia.application.mirror.data.utilities;
	using lornevia.application.plugin;
	using lornevia.application.plugin.installer;
	using lornevia.application.ui.mainmenu;
	using lornevia.application.ui.progressbar;
	using lornevia.application.ui.studylistbrowser;
	using lornevia.application.ui.viewingcontrols;
	using lornevia.c4;
	using lornevia.c4.utilities;
	using lornevia.core;
	using lornevia.data;
	using lornevia.data.model;
	using lornevia.imaging;
	using lornevia.toolkit.licensing;
	using lornevia.util;

	using lornevia.application.mirror.imaging.utilities;
	using lornevia.application.mirror.imaging.workflowselector;
	using lornevia.application.mirror.ui.progress;
	using lornevia.application.mirror.ui.syncscroller;
	using lornevia.application.mirror.data;
	using AsyncResult = lornevia.c4.AsyncResult;
	using MainMenu = lornevia.application.ui.mainmenu.MainMenu;
	using ProgressBar = lornevia.application.ui.progressbar.ProgressBar;
	using Platform = lornevia.util.Platform;

    public partial class IResponse : ProductBase, IResponseProduct
	{
        private const string PRODUCT_IDENTIFIER = "i-response";
		private const string LICENSE_IDENTIFIER = "ir.basic 1.0";
		private const string CONTOUR_LICENSE_IDENTIFIER = "contouring.base 1.0";
		/// <summary>
		/// getIAPLicenseIdentifiers hands out a clone of this shared static array, so a caller that
		/// changes its result does not change this list.
		/// </summary>
		private readonly static string[] IAP_LICENSE_IDENTIFIERS = new string[] {"ir.basic 1.0", "iResponse In-App Purchase", "contouring.base 1.0"};
		private const string DEFAULT_WORKFLOW = "fDM Analysis";
		public const string FORMATLOCALE_PREFERENCE = "FormatLocale";
		public const string UILANGUAGELOCALE_PREFERENCE = "UILanguageLocale";
		public const string C4_PRODUCTS = "C4_Products";
		public const string USER_ROLES_PROPERTY = "UserRoles";
		public const string TRIALS_RULES_PROPERTY = "TrialsRules";
		public const string DEFAULT_WORKFLOW_PROPERTY = "DefaultWorkflow";
		public const string DATAWARNING_PREFERENCE = "DataProblemsWarning";
		/// <summary>
		/// Epsilon marks "not yet read": the first call to userAcceptsActiveData replaces it with
		/// the preference value, default 0.010. Because the field is static, every instance then
		/// uses that value.
		/// </summary>
		private static double pixelSquarenessTolerance = System.Double.Epsilon;

		private MainUI mainUI;
		private MainWorkflow mainWorkflow;
		private PortChain portChain;
		private ProgressHub progressHub;
		private MirrorContext mirrorContext;
		/// <summary>
		/// Names of the items that addMenuToHost pushed to the host menu, kept so that
		/// removeMenuFromHost removes exactly those and then empties the list.
		/// </summary>
		private ArrayList hostMenuItems;
		/// <summary>
		/// Page types whose one-time setup reconfigure has already done; an entry for Review also
		/// stands for the setup that Load and Review share.
		/// </summary>
		private ArrayList pagesInitialized;
		/// <summary>
		/// Set by reconfigure from updateWorkflows or by setProperty; while it is null,
		/// getDefaultWorkflow falls back to the preference.
		/// </summary>
		private string defaultWorkflow;
		private GenericMenuService menuService = null;
		private DataSet progressDataSet = null;
		private UserDataManager userDataManager = null;
		private LocaleResourceManager lrm;
		/// <summary>
		/// Cache of localized strings keyed by resource name, filled by getStringResource.
		/// </summary>
		private HashMap resources;
		/// <summary>
		/// These three hold the values last received from the host. They are kept because
		/// setUserName and setUserRole do nothing until a role manager is bound, and
		/// initializeUserRoleManager and initializeTrialManager reapply them later.
		/// </summary>
		private string hostUserId = null;
		private string hostRole = null;
		private string hostTrialsRule = null;
		private ApplicationBusy applicationBusy;
		/// <summary>
		/// Static fields, shared by every instance: the product list from setProperty, and the role
		/// and trial rule names that getPropertyChoices offers.
		/// </summary>
		private static string c4ProductList;
		private static ArrayList userRolesList = new ArrayList();
		private static ArrayList trialsRulesList = new ArrayList();
        /// <summary>
        /// Returned by constructed(); it becomes true only after the constructor has run to its
        /// last step.
        /// </summary>
        private bool isConstructed;
        private readonly ArrayList properties;
        private MainUI.Listener mainUIListener;
		public lornevia.c4.services.MainMenuService.Listener hostMenuListener;
		/// <summary>
		/// Added to the mirror context in initializeProgress; it copies load counts into
		/// progressDataSet.
		/// </summary>
		private MirrorContext.ProgressListener loadProgressSink;
		
		public IResponse():this(null)
		{
		}
		
		/// <summary>
		/// Creates the listeners before the main UI so that mainUIListener can be added to it.
		/// FullUI starts as true; hostConnected sets it to false when a separate host is attached.
		/// </summary>
		public IResponse(System.Object parent):base(parent)
		{
            this.menuService = null;
			this.progressDataSet = null;
			this.userDataManager = null;
			this.hostUserId = null;
			this.hostRole = null;
			this.hostTrialsRule = null;
			this.isConstructed = false;
			this.mainUIListener = new IResponse.PageChangeListener(this);
			this.hostMenuListener = new IResponse.HostMenuListener(this);
			this.loadProgressSink = new IResponse.LoadProgressListener(this);
			this.logger.info("IResponse instantiation started.");
			this.isConstructed = false;
			// The locale resource manager is bound first because setApplicationLocale and
			// getStringResource depend on it.
			this.lrm = (LocaleResourceManager) ContextBroker.bindToObject("#LocaleResourceManager");
			this.resources = new HashMap();
			this.setApplicationLocale();
			Preference.setBoolean((typeof(lornevia.application.mirror.IResponse)), "FullUI", true);
			// Starts with the generic criteria; setCriteria replaces this once a workflow name is
			// known.
			this.dataCriteria = new IResponseCriteria();
			
			this.mainUI = new MainUI(this);
			this.mainWorkflow = new MainWorkflow();
			this.pagesInitialized = new ArrayList();
			this.portChain = null;
			this.hostMenuItems = new ArrayList();
			this.defaultWorkflow = null;
			this.applicationBusy = null;
			this.properties = new ArrayList();
			this.properties.add(DEFAULT_WORKFLOW_PROPERTY);
			this.properties.add(USER_ROLES_PROPERTY);
			this.properties.add(TRIALS_RULES_PROPERTY);
			this.mainUI.addListener(this.mainUIListener);
			
			// Gives the patient data set definition the two default keys listed below.
			DataSetDefinition definition = lornevia.core.ContextBroker.infospace().getDataSetDefinition(Dicom.Patient);
			// Patient Name, Patient ID
			int[] keys = new int[]{0x00100010, 0x00100020};
			DcmSchema.setDefaultKeys(definition, keys);
			
			ImageFrameExt.init();
			lornevia.application.services.suvmgr.SuvMgr.setDataSourceMode(1);
			
			// Set only here, at the end, so constructed() reports false while construction is
			// still running.
			this.isConstructed = true;
			this.logger.info("IResponse instantiation completed.");
        }

        /// <summary>
        /// Serves a name from the cache when it is there. On a miss it reads the name from this
        /// assembly's MirrorRes table through the locale manager and stores the result, so later
        /// calls with the same name skip the lookup.
        /// </summary>
        private string getStringResource(String resname)
		{
			System.String s = "";
			if (this.resources.containsKey(resname))
			{
				s = (System.String) this.resources.get(resname);
			}
			else
			{
				Assembly asembly = Assembly.GetExecutingAssembly();
				s = lrm.getStringResource(asembly, "lornevia.application.mirror.resources.MirrorRes", resname);
				this.resources.put(resname, s);
			}
			return s;
		}
		
		/// <summary>
		/// Does nothing when a manager is already bound as #UserRoleManager. Otherwise it creates
		/// one, attaches it as a child model, registers it, fills the role list and then applies
		/// any user and role the host has already sent. If the command-line login fails, it shows a
		/// warning and ends the process with exit code 0.
		/// </summary>
		private void  initializeUserRoleManager()
		{
			if (lornevia.core.ContextBroker.isBound("#UserRoleManager"))
				return ;
			
			UserRoleManager manager = new UserRoleManager();
			ProductUtil.setChildModel(this, manager, "#UserRoleManager");
			// The manager must be registered before the calls below, because setUserName and
			// setUserRole return at once while nothing is bound as #UserRoleManager.
			lornevia.core.ContextBroker.supersede("#UserRoleManager", manager);
			
			this.initializeUserRoles(manager);
			if (this.hostUserId != null)
			{
				this.setUserName(hostUserId);
			}
			if (this.hostRole != null)
			{
				this.setUserRole(hostRole);
			}
			
			if (!manager.attemptCommandLineLogin())
			{
				System.String message = this.getStringResource("CommandLineLoginFailedMsg");
				UiUtils.displayWarning(message);
				System.Environment.Exit(0);
			}
		}
		
		/// <summary>
		/// Rebuilds the shared userRolesList from the manager's model and skips roles whose name is
		/// empty. When the model is null, the list is left empty.
		/// </summary>
		private void  initializeUserRoles(UserRoleManager manager)
		{
			if (!IResponse.userRolesList.isEmpty())
			{
				IResponse.userRolesList.clear();
			}
			DataSet model = manager.getModel();
			if (model == null)
				return ;
			int roleCount = model.sizeOf(UserRoleManager.Model.role, 0);
			for (int roleIndex = 0; roleIndex < roleCount; roleIndex++)
			{
				DataSet roleEntity = model.getDataSetAt(UserRoleManager.Model.role, roleIndex);
				System.String roleName = roleEntity.getStringAt((int) UserRoleManager.Model.RoleData.name, 0, "");
				if (!roleName.Equals(""))
				{
					IResponse.userRolesList.add(roleName);
				}
			}
		}
		
		/// <summary>
		/// Creates a new trial manager, attaches it as the #TrialManager child model and rebuilds
		/// the rule list from it. The trial preference is only tested for null. If a host rule is
		/// present, it is applied last through setTrialsRule.
		/// </summary>
		private void  initializeTrialManager()
		{
			System.String preferenceTrialSettings = Preference.getString((typeof(lornevia.application.mirror.IResponse)), "trial", null);
			TrialManager trialManager = new TrialManager();
			ProductUtil.setChildModel(this, trialManager, "#TrialManager");
			this.initializeTrialsRules(trialManager);
			
			// When a trial preference or a host rule exists and nothing is bound as #TrialManager
			// yet, the manager is attached as a child model a second time.
			if (preferenceTrialSettings != null || hostTrialsRule != null)
			{
				if (!lornevia.core.ContextBroker.isBound("#TrialManager"))
				{
					ProductUtil.setChildModel(this, trialManager, "#TrialManager");
				}
			}
			
			if (hostTrialsRule != null)
			{
				this.setTrialsRule(hostTrialsRule);
			}
		}
		
		/// <summary>
		/// Same pattern as initializeUserRoles: clears the shared trialsRulesList and refills it
		/// with the non-empty trial names from the manager's model.
		/// </summary>
		private void  initializeTrialsRules(TrialManager manager)
		{
			if (!IResponse.trialsRulesList.isEmpty())
			{
				IResponse.trialsRulesList.clear();
			}
			DataSet model = manager.getModel();
			if (model == null)
				return ;
			int trialsCount = model.sizeOf(TrialManager.Model.trial, 0);
			for (int trialIndex = 0; trialIndex < trialsCount; trialIndex++)
			{
				DataSet trialEntity = model.getDataSetAt(TrialManager.Model.trial, trialIndex);
				System.String ruleName = trialEntity.getStringAt((int) TrialManager.Model.TrialData.name, 0, "");
				if (!ruleName.Equals(""))
				{
					IResponse.trialsRulesList.add(ruleName);
				}
			}
		}
		
		/// <summary>
		/// Attaches the workflow selector's model only while it has none, so repeated calls keep
		/// the model that is already there.
		/// </summary>
		private void  initializeWorkflowSelector()
		{
			if (this.mainUI.getWorkflowSelector().getModel() == null)
			{
				ProductUtil.setChildModel(this, this.mainUI.getWorkflowSelector(), "#WorkflowSelector");
			}
		}
		
		/// <summary>
		/// Chooses a help file in the UI language. If the language-specific file exists, both the
		/// product's and the study list browser's help-file properties point to it; otherwise only
		/// the browser's property is set, to the configured file.
		/// </summary>
		private void  initializeUserManual()
		{
			String helpfilename = Preference.getString((typeof(lornevia.application.mirror.MainUI)), "HelpFile", "data/config/lornevia.application.mirror.chm");
			System.String language = lrm.getUILocale();
			// Only the two-letter language part is used, e.g. "en-US" becomes "en", giving a file
			// name such as "lornevia.application.mirror.en.chm".
			if (language.Length > 2)
			{
				language = language.Substring(0, (2) - (0));
			}
			// The configured name is expected to contain ".chm". IndexOf returns -1 when it does
			// not, and Insert then throws ArgumentOutOfRangeException.
			int pos = helpfilename.IndexOf(".chm");
			System.String localeFileName = helpfilename.Insert(pos, "." + language);
			System.String localeHelpfile = Preference.path((typeof(lornevia.application.ui.studylistbrowser.StudyListBrowser)), "HelpFile");
			
			System.IO.FileInfo file = new System.IO.FileInfo(localeFileName);
			if (file.Exists)
			{
				helpfilename = localeFileName;
				System.String productHelpFile = Preference.path((typeof(lornevia.application.mirror.MainUI)), "HelpFile");
				Platform.setSystemProperty(productHelpFile, localeFileName);
				Platform.setSystemProperty(localeHelpfile, localeFileName);
			}
			else
			{
				Platform.setSystemProperty(localeHelpfile, helpfilename);
			}
		}
		
		/// <summary>
		/// Adds one radio item under the '#Tools.SegmentationParams' entry for each segmentation
		/// parameter set. For example, the second set with name X becomes
		/// '#Tools.SegmentationParams.X' with index 2, its own text and the parent's label. If the
		/// parent entry is absent, nothing is added.
		/// </summary>
		private void  initializeMenu()
		{
			DataSet model = this.getMenuModel();
			if (model == null)
			{
                this.logger.error("updateViewMenu - menu model not found");
                return;
            }
            DataEntity[] segmentationMenu = model.select(".//mainmenu:Item[config:name='#Tools.SegmentationParams']");
			if (segmentationMenu.Length > 0)
			{
				DataSet menuItemSet = (DataSet) segmentationMenu[0];
				DataSet segmentationSet = global::lornevia.application.mirror.imaging.utilities.SegmentationParameters.getInstance().getModel();
				for (int z = 0; z < segmentationSet.sizeOf((int) lornevia.application.mirror.imaging.utilities.SegmentationParameters.Model.segmentParams, 0); z++)
				{
					DataSet tmpSeg = segmentationSet.getDataSetAt((int) lornevia.application.mirror.imaging.utilities.SegmentationParameters.Model.segmentParams, z);
					System.String labelText = tmpSeg.getStringAt((int) lornevia.application.mirror.imaging.utilities.SegmentationParameters.Model.SegmentParams.text, 0);
					System.String segmentName = tmpSeg.getStringAt((int) lornevia.application.mirror.imaging.utilities.SegmentationParameters.Model.SegmentParams.name, 0);
					System.String menuName = "#Tools.SegmentationParams." + segmentName;
					DataSet newEntry = lornevia.core.ContextBroker.infospace().createDataSet("mainmenu:Item");
					newEntry.setAt((int) MainMenu.Model.Item.name, 0, menuName);
					newEntry.setAt((int) MainMenu.Model.Item.text, 0, labelText);
					newEntry.setAt((int) MainMenu.Model.Item.style, 0, "radio");
					// Indexes start at 1 and follow the order of the parameter model.
					newEntry.setAt((int) MainMenu.Model.Item.index, 0, z + 1);
					newEntry.setAt((int) MainMenu.Model.visible, 0, 1);
					newEntry.setAt((int) MainMenu.Model.Item.label, 0, menuItemSet.getStringAt((int) MainMenu.Model.Item.label, 0, ""));
					menuItemSet.add(MainMenu.Model.item, newEntry);
				}
			}
		}
		
		/// <summary>
		/// Creates the menu service on first use; every menu helper below goes through this method.
		/// </summary>
		private GenericMenuService getMenuService()
		{
			if (this.menuService == null)
			{
				this.createMenuService();
			}
			return this.menuService;
		}
		
		public virtual MainUI getMainUI()
		{
			return this.mainUI;
		}
		
		public virtual MirrorContext getMirrorContext()
		{
			return this.mirrorContext;
		}
		
		/// <summary>
		/// Creates the busy helper on first request and returns the same one afterwards.
		/// </summary>
		public virtual ApplicationBusy getApplicationBusy()
		{
			if (this.applicationBusy == null)
				this.applicationBusy = new ApplicationBusy(this);
			return this.applicationBusy;
		}
		
		/// <summary>
		/// A value set at run time takes precedence; otherwise the DefaultWorkflow preference is
		/// used, defaulting to "fDM Analysis".
		/// </summary>
		public virtual string getDefaultWorkflow()
		{
			if (this.defaultWorkflow != null)
				return this.defaultWorkflow;
			else
				return Preference.getString((typeof(lornevia.application.mirror.IResponse)), DEFAULT_WORKFLOW_PROPERTY, DEFAULT_WORKFLOW);
		}
		
		/// <summary>
		/// Removes study list load buttons whose workflow is disabled or unlicensed, chooses the
		/// default and selected button, and returns the workflow of the default. All model edits
		/// sit between beginUpdate and endUpdate, so listeners see one change. If there is no study
		/// list browser or it has no load buttons, the default workflow is returned unchanged.
		/// </summary>
		private System.String updateWorkflows()
		{
			System.String workflow = this.getDefaultWorkflow();
			if (this.mainUI.getDataBrowser() != null)
			{
				Actor browserActor = (Actor) this.mainUI.getDataBrowser();
				browserActor.getModel().beginUpdate();
				try
				{
					if (browserActor != null && (browserActor is StudyListBrowser) 
							&& browserActor.getModel().contains(StudyListBrowser.Model.loadButtonSet) 
							&& browserActor.getModel().sizeOf(StudyListBrowser.Model.loadButtonSet) > 0)
					{
						WorkflowSelector wfSelector = this.mainUI.getWorkflowSelector();
						// The loop below removes entries from the model while it walks this array.
						DataSet[] loadButtons = (DataSet[]) browserActor.getModel().get(StudyListBrowser.Model.loadButtonSet).toArray();
						for (int i = 0; i < loadButtons.Length; ++i)
						{
							System.String loadButtonName = loadButtons[i].getStringAt((int) StudyListBrowser.Model.LoadButton.loadButtonName, 0, "");
							System.String workflowName = wfSelector.getWorkflowName(loadButtonName);
							bool enabled = wfSelector.isWorkflowEnabled(workflowName);
							if (enabled != false)
							{
								DataSet workflowSet = wfSelector.getWorkflowDataSet(workflowName);
								if (workflowSet != null)
								{
									System.String capability = workflowSet.getStringAt((int) WorkflowSelector.Model.Workflow.featureID, 0, null);
									if (capability != null && !capability.Equals(""))
									{
										// A workflow that has a feature ID stays only if that
										// feature is licensed. If the check fails, the workflow is
										// also disabled in the selector, and its button is removed
										// below.
										enabled = this.checkFeatureLicense(capability)?true:false;
										if (enabled == false)
										{
											wfSelector.setWorkflowEnabled(workflowName, false);
										}
									}
								}
							}
							if (enabled == false)
							{
								browserActor.getModel().remove(StudyListBrowser.Model.loadButtonSet, loadButtons[i]);
							}
						}
						
						//Set Default
						System.String defaultDisplayName = wfSelector.getWorkflowDisplayName(workflow);
						// Looks for the button whose name equals the display name of the default
						// workflow.
						DataEntity[] loadButtonMatch = browserActor.getModel().select(".//studylistbrowser:LoadButton[" + "studylistbrowser:loadButtonName='" + defaultDisplayName + "']");
						// If that button was removed and others are left, the first remaining
						// button becomes the default, and the returned workflow follows it.
						if ((loadButtonMatch.Length == 0) && (browserActor.getModel().sizeOf(StudyListBrowser.Model.loadButtonSet) > 0))
						{
							//Preferred button was removed
							DataSet firstButton = browserActor.getModel().getDataSetAt(StudyListBrowser.Model.loadButtonSet, 0);
							defaultDisplayName = firstButton.getStringAt((int) StudyListBrowser.Model.LoadButton.loadButtonName, 0, "");
							browserActor.getModel().setAt(StudyListBrowser.Model.loadButtonDefault, 0, defaultDisplayName);
							workflow = wfSelector.getWorkflowName(defaultDisplayName);
							this.setCriteria(defaultWorkflow);
						}
						else
						{
							// The preferred button survived, so it is kept as the default.
							browserActor.getModel().setAt(StudyListBrowser.Model.loadButtonDefault, 0, defaultDisplayName);
						}
						//Set Selected
						browserActor.getModel().setAt(StudyListBrowser.Model.loadButtonSelected, 0, defaultDisplayName);
						
						//Trigger configuration change() method in data browser
						browserActor.getModel().set(browserActor.getModel().get(StudyListBrowser.Model.loadButtonSet));
					}
				}
				finally
				{
					browserActor.getModel().endUpdate();
				}
			}
			return workflow;
		}
		
		/// <summary>
		/// Ignores null. Otherwise it stores the name as the current workflow. It then shows the
		/// hidden menu items whose label contains the workflow prefix, refreshes the View and File
		/// menus, and finally hides the visible items whose label lacks the prefix.
		/// updateMenuItemVisibility applies each change to all sub-items as well.
		/// </summary>
		public virtual void  selectWorkflow(System.String workflowName)
		{
			if (workflowName == null)
				return ;
			DataSet model = this.mainUI.getWorkflowSelector().getModel();
			model.setAt((int) lornevia.application.mirror.imaging.workflowselector.WorkflowSelector.Model.Workflow.currentWorkflow, 0, workflowName);
			
			DataSet menu = this.getMenuModel();
			if (menu == null)
			{
                this.logger.error("updateFileMenu - menu model not found");
                return;
            }
            System.String prefix = WorkflowSelector.getWorkflowPrefix();
			DataEntity[] entities = menu.select("//mainmenu:Item[fn:contains(config:label, '" + prefix + "') and mainmenu:visible=0]");
			for (int i = 0; i < entities.Length; i++)
			{
				DataSet menuItemSet = (DataSet) entities[i];
				this.updateMenuItemVisibility(menuItemSet, true);
			}
			
			this.updateViewMenu();
			this.updateViewMenuItemSelection();
			
			this.updateFileMenu();
			
			DataEntity[] inactiveEntities = menu.select("//mainmenu:Item[not(fn:contains(config:label, '" + prefix + "')) and mainmenu:visible=1]");
			for (int i = 0; i < inactiveEntities.Length; i++)
			{
                DataSet menuItemSet = (DataSet)inactiveEntities[i];
                this.updateMenuItemVisibility(menuItemSet, false);
            }
        }

        /// <summary>
        /// Returns the empty string when no workflow is current.
        /// </summary>
        public virtual string getCurrentWorkflow()
		{
			DataSet model = this.mainUI.getWorkflowSelector().getModel();
			System.String workflowName = model.getStringAt((int) lornevia.application.mirror.imaging.workflowselector.WorkflowSelector.Model.Workflow.currentWorkflow, 0, "");
			return workflowName;
		}
		
		/// <summary>
		/// For Review and Report, first applies the protocol, and the composite only when a
		/// protocol is also given. It then switches page and re-marks the View menu. Any other page
		/// is switched to directly.
		/// </summary>
		public virtual void  selectPage(MainUI.Page pageType, String protocol, String composite)
		{
			if (pageType == MainUI.Page.Review || pageType == MainUI.Page.Report)
			{
				if (protocol != null)
				{
					WorkflowSelector wfSelector = this.mainUI.getWorkflowSelector();
					wfSelector.setProtocolByName(protocol);
					if (composite != null)
					{
						wfSelector.setCompositeByName(composite);
					}
				}
				this.mainUI.selectPage(pageType);
				this.updateViewMenuItemSelection();
            }
            else
			{
				this.mainUI.selectPage(pageType);
			}
        }
		
		/// <summary>
		/// Checks every image of the active data and returns whether it may be used. An image
		/// without a value from checkSeriesInstanceUID makes the data invalid. Otherwise the image
		/// is validated unless its value already has recorded errors. Only failing values enter
		/// seriesList, so images of error-free series are each validated.
		/// </summary>
		public virtual bool userAcceptsActiveData()
		{
			DataSource ds = this.activeData;
			System.Collections.Hashtable seriesList = new System.Collections.Hashtable();
			bool validData = true;
			
			if (pixelSquarenessTolerance == System.Double.Epsilon)
			{
				// Read at most once per process; see the field comment.
				pixelSquarenessTolerance = Preference.getDouble((typeof(lornevia.application.imaging.utilities.Render3DEngine)), "PixelSquarenessTolerance", 0.010);
			}
			
			Iterator nodes = ds.content().iterator();
			while (nodes.hasNext())
			{
				DataNode node = (DataNode) nodes.next();
				ImageValidation imgValidation = ImageValidation.getInstance();
				System.String sopUID = imgValidation.checkSeriesInstanceUID(node);
				if (sopUID == null)
				{
					validData = false;
				}
				else if (!seriesList.ContainsKey(sopUID))
				{
					int[] errorCodes = imgValidation.validateImage(node, pixelSquarenessTolerance);
					if (errorCodes.Length > 0)
					{
						System.String errorMessage = "";
						DataNode series = DataModelUtil.getSeriesFromImage(node);
						for (int i = 0; i < errorCodes.Length; i++)
						{
							SeriesInfo seriesInfo = imgValidation.getSeriesInfo(series, errorCodes[i]);
							if (seriesInfo != null)
							{
								System.String aerror = seriesInfo.getErrorMessage();
								errorMessage = errorMessage + aerror + "\n";
							}
						}
						// The header uses the series info of the first error code and fills the
						// ImageProblemMsg placeholder {0} with its study date and series
						// description.
						SeriesInfo seriesWithError = imgValidation.getSeriesInfo(series, errorCodes[0]);
						System.String header = this.getStringResource("ImageProblemMsg");
						header = header + "\n";
						Object[] messageArguments = new Object[]{seriesWithError.getStudyDate_SeriesDescription()};
						header = System.String.Format(header, messageArguments);
						errorMessage = header + errorMessage;
						seriesList.Add(sopUID, errorMessage);
						validData = false;
					}
				}
			}
			
			if (validData == false)
			{
				StringBuilder allSeriesErrorMessage = new StringBuilder("");
				// Hashtable values come back in no set order, so the messages for several series
				// may appear in any order.
				System.Collections.IEnumerator iter = seriesList.Values.GetEnumerator();
				while (iter.MoveNext())
					allSeriesErrorMessage.Append(iter.Current);
				System.String s = allSeriesErrorMessage.ToString();
				logger.error(s);
				
				// If the DataProblemsWarning preference is "true" in any letter case, the user
				// chooses yes or no. Otherwise, data with problems is rejected without a prompt.
				System.String showWarning = Preference.getString(this.GetType(), DATAWARNING_PREFERENCE, "true");
				if (showWarning.Equals("true", StringComparison.OrdinalIgnoreCase))
				{
					System.String measurementMessage = this.getStringResource("MeasurementMsg");
					allSeriesErrorMessage.Append("\n\n");
					allSeriesErrorMessage.Append(measurementMessage);
					s = allSeriesErrorMessage.ToString();
					validData = UiUtils.displayWarningYesNo(s);
				}
			}
			return validData?true:false;
		}
		
		/// <summary>
		/// Builds a warning that lists the workflow's modalities as localized, tab-indented lines
		/// and formats it into ReasonParamMsg. The workflow display name goes into {0} and the list
		/// into {1}; for two modalities {1} is "\n\t- A\n\t- B\n\n".
		/// </summary>
		private void  displayRejection(System.String workflow)
		{
			System.String errorText = "";
			WorkflowSelector wfSelector = this.mainUI.getWorkflowSelector();
			System.String[] modalities = wfSelector.getModalities(workflow);
			System.String modalityText;
			for (int i = 0; i < modalities.Length; i++)
			{
				modalityText = this.getStringResource(modalities[i]);
				errorText = errorText + "\t- " + modalityText + "\n";
			}
			System.String displayString = this.getStringResource("ReasonParamMsg");
			Object[] stringParams = new Object[]{wfSelector.getWorkflowDisplayName(workflow), "\n" + errorText + "\n"};
			errorText = System.String.Format(displayString, stringParams);
			UiUtils.displayWarning(errorText);
		}

		/// <summary>
		/// Returns 13 installers: the ten common ones first, then the product's shortcut, property
		/// and catalog installers.
		/// </summary>
		public override ArrayList getInstallers()
		{
			ArrayList list = new ArrayList();
			list.add(ConfigurationInstaller.getInstance());
			list.add(PropertyInstaller.getInstance());
			list.add(HIPAAInstaller.getInstance());
			list.add(LicenseInstaller.getInstance());
			list.add(DbsInstaller.getInstance());
			list.add(DcsInstaller.getInstance());
			list.add(ServicesInstaller.getInstance());
			list.add(HcsInstaller.getInstance());
			list.add(PrsInstaller.getInstance());
			list.add(DbsMonitorInstaller.getInstance());
			list.add(IResponseShortcutInstaller.getInstance());
			list.add(IResponsePropertyInstaller.getInstance());
			list.add(IResponseCatalogInstaller.getInstance());
			return list;
        }
		
		/// <summary>
		/// Creates the mirror context on first call and returns that same context afterwards.
		/// </summary>
		public override DataContext getDataContext()
		{
			if (this.mirrorContext == null)
			{
                this.mirrorContext = this.createDataContext();
            }
            return this.mirrorContext;
        }
		
		/// <summary>
		/// Process the connection of a host.
		/// </summary>
		/// <param name="pin">The Pin of the host.</param>
		public override void  hostConnected(Pin pin)
		{
			base.hostConnected(pin);
			// When a separate host is attached, the full UI is turned off and the mirror context
			// runs in hosted mode.
			Preference.setBoolean((typeof(lornevia.application.mirror.IResponse)), "FullUI", !isC4());
			MirrorContext.setRunMode(isC4());
			// Each host value is applied only if present. The values are kept in any case, because
			// setUserName and setUserRole do nothing while no role manager is bound.
			this.hostUserId = Result.resolveAsString(this.context.get("User.Id"));
			if (this.hostUserId != null)
			{
                this.setUserName(this.hostUserId);
            }
            this.hostRole = Result.resolveAsString(this.context.get("User.Role"));
			if (this.hostRole != null)
			{
                this.setUserRole(this.hostRole);
            }
            this.hostTrialsRule = Result.resolveAsString(this.context.get("User.TrialsRule"));
			if (this.hostTrialsRule != null)
			{
                this.setTrialsRule(this.hostTrialsRule);
            }
        }
		
		/// <summary>
		/// Stores a new user, role or trial rule, matched by exact ordinal name. The value is
		/// applied only when running under a separate host, and null values are stored but not
		/// applied.
		/// </summary>
		public override void  hostContextAttributeChanged(System.String attribute, System.String value)
		{
			base.hostContextAttributeChanged(attribute, value);
			
			if (attribute != null && attribute.Length > 0)
			{
				if (System.String.CompareOrdinal(attribute, "User.Id") == 0)
				{
					this.hostUserId = value;
					if (this.hostUserId != null && this.isC4())
					{
                        this.setUserName(this.hostUserId);
                    }
                }
                else if (System.String.CompareOrdinal(attribute, "User.Role") == 0)
				{
					this.hostRole = value;
					
					if (this.hostRole != null && this.isC4())
					{
                        this.setUserRole(this.hostRole);
                    }
                }
                else if (System.String.CompareOrdinal(attribute, "User.TrialsRule") == 0)
				{
					this.hostTrialsRule = value;
					if (this.hostTrialsRule != null && this.isC4())
					{
                        this.setTrialsRule(this.hostTrialsRule);
                    }
                }
            }
		}
		
		public override void  modelConnected(Pin pin)
		{
            System.String config;
			if (SystemInfo.getMonitorCount() == 1)
			{
                config = "single";
            }
            else
			{
				config = "dual";
			}
			ContextBroker.supersede("@Application.Configuration", config);
			
			base.modelConnected(pin);
			this.addPort(new Port.Definition("#OutputPort", true, int.MaxValue, new java.lang.Class[]{java.lang.Class.FromType(typeof(System.Object))}));
			this.initializeUserRoleManager();
			this.initializeTrialManager();
			// The segmentation parameters must be attached before initializeMenu, which reads them
			// to build the segmentation menu.
			this.initializeWorkflowSelector();
			// The segmentation parameter sets, read by the menu and by the contouring tools.
			ProductUtil.setChildModel(this, lornevia.application.mirror.imaging.utilities.SegmentationParameters.getInstance(), "#SegmentationParameters");
			this.initializeUserManual();
			this.initializeMenu();
			lornevia.application.mirror.data.MirrorDictionary.Infoset.init();
			lornevia.application.mirror.data.MirrorExtensions.init();
			SyncScroller.Infoset.init();
			// Handed the product last, after all child models above are attached.
			this.mainWorkflow.setProduct(this);
		}
		
		public override void  initializeCursors()
		{
		}

		/// <summary>
		/// Ignores null arguments and objects that are not a Portal. It creates the named port if
		/// it is missing, then connects the wire to the given pin, or connects it without a pin
		/// when pinName is null.
		/// </summary>
		private void  connect(System.Object portal, System.String portName, System.String pinName, System.Object wire)
		{
			if (portal == null || portName == null || wire == null)
				return ;
			if (!(portal is Portal))
				return ;
			Portal portalObj = (Portal) portal;
			if (!portalObj.containsPort(portName))
			{
				portalObj.addPort(new Port.Definition(portName));
			}
			if (pinName != null)
			{
				portalObj.port(portName).connect(pinName, wire);
			}
			else
			{
				portalObj.port(portName).connect(wire);
			}
		}
		
		/// <summary>
		/// Same guards as connect; it disconnects only when the port already exists and never
		/// creates one.
		/// </summary>
		private void  disconnect(System.Object portal, System.String portName, System.Object wire)
		{
			if (portal == null || portName == null || wire == null)
				return ;
			if (!(portal is Portal))
				return ;
			Portal portalObj = (Portal) portal;
			if (portalObj.containsPort(portName))
			{
				portalObj.port(portName).disconnect(wire);
			}
		}
		
		/// <summary>
		/// Returns true only for a Portal that has the named port with this exact wire on it.
		/// </summary>
		private bool isConnected(System.Object portal, System.String portName, System.Object wire)
		{
			bool connected = false;
			if (portal != null && portName != null && wire != null)
			{
				if (portal is Portal)
				{
					Portal portalObj = (Portal) portal;
					if (portalObj.containsPort(portName) && portalObj.port(portName).containsWire(wire))
					{
						connected = true;
					}
				}
			}
			return connected;
		}
		
		/// <summary>
		/// Called after a model has been connected.
		/// </summary>
		/// <param name="pin">The pin connecting the model.</param>
		public override void  dataConnected(Pin pin)
		{
			// Empty data after connecting shows the rejection for the default workflow; otherwise,
			// a partial load reported by the criteria produces a warning.
			base.dataConnected(pin);
			if (this.activeData.content().size() == 0)
			{
				this.displayRejection(this.defaultWorkflow);
            }
            else if (((IResponseCriteria)dataCriteria).getPartial())
			{
				UiUtils.displayWarning(getStringResource("PartialLoadMsg"));
			}
        }
		
		/// <summary>
		/// Invoked when the data model becomes available or unavailable.
		/// </summary>
		public override void  activeDataChanged()
		{
			// Closes any open print dialog before the data underneath it changes.
			PrintUtils.closePrintDialog();
			
			base.activeDataChanged();
			
			this.mainUI.dataChanged();
			
			if (this.activeData.content().size() > 0)
			{
				// With the full UI, the workflow comes from the load button the user selected in
				// the browser; otherwise the default workflow is used.
				System.String loadButtonName = this.getDefaultWorkflow();
				WorkflowSelector wfSelector = this.mainUI.getWorkflowSelector();
				if (this.mainUI.getFullUI() && this.mainUI.getDataBrowser() != null)
				{
					DataSet browserModel = ((Actor) this.mainUI.getDataBrowser()).getModel();
					System.String selectedButton = browserModel.getStringAt(StudyListBrowser.Model.loadButtonSelected, 0, null);
					loadButtonName = wfSelector.getWorkflowName(selectedButton);
				}
				
				this.selectWorkflow(loadButtonName);
				// Switches the criteria to this workflow before they are matched against the data
				// below.
				this.setCriteria(loadButtonName);
				
				// When no rating exists for "data", the data is matched against the criteria here.
				// Any missed match rejects the load and clears the data.
				Rating ratingObj = (Rating) Result.resolve(this.getRating("data"));
				if (ratingObj == null)
				{
					ArrayList goodMatches = new ArrayList();
					ArrayList poorMatches = new ArrayList();
					ArrayList missedMatches = new ArrayList();
					dataCriteria.match(this.getDataContext().getSource(), goodMatches, poorMatches, missedMatches);
					if (missedMatches.size() > 0)
					{
						this.displayRejection(loadButtonName);
						this.getDataContext().clearData();
						return ;
					}
				}
				
				this.mainUI.selectPage(MainUI.Page.Review);
				// If validation fails or the user declines, the data is cleared and the full UI
				// returns to the Load page.
				if (!userAcceptsActiveData())
				{
					this.getDataContext().clearData();
					if (this.mainUI.getFullUI())
					{
						this.mainUI.selectPage(MainUI.Page.Load);
					}
				}
				else
				{
					// Connects the data to the view page only once, so repeated changes do not add
					// a second wire.
					if (!this.isConnected(this.mainUI.getViewPage(), "#DataPort", this.activeData))
					{
						this.connect(this.mainUI.getViewPage(), "#DataPort", null, this.activeData);
					}
					// Without the full UI, the product's host-labelled menu items go to the host
					// menu.
					if (this.mainUI.getFullUI() == false)
					{
						this.addMenuToHost();
					}
					((global::lornevia.application.services.suvmgr.SuvMgr) global::lornevia.application.services.suvmgr.SuvMgr.getInstance()).addOtherSource(this.activeData, true);
				}
			}
			else
			{
				// With no data present, the data is disconnected, the host menu items are taken
				// back, and the source is deregistered from the SUV manager.
				if (this.mainUI.getViewPage() != null && this.isConnected(this.mainUI.getViewPage(), "#DataPort", this.activeData))
				{
					this.disconnect(this.mainUI.getViewPage(), "#DataPort", this.activeData);
				}
				if (this.mainUI.getFullUI() == false)
				{
					this.removeMenuFromHost();
				}
				((global::lornevia.application.services.suvmgr.SuvMgr) global::lornevia.application.services.suvmgr.SuvMgr.getInstance()).addOtherSource(this.activeData, false);
			}
		}
		
		/// <summary>
		/// Return the product identifier.
		/// </summary>
		/// <returns>Product identifier.</returns>
		public override AsyncResult getProductIdentifier()
		{
			AsyncResult identifierResult = new CompletedResult(this, PRODUCT_IDENTIFIER);
			return identifierResult;
		}
		
		/// <summary>
		/// Return the license identifier.
		/// </summary>
		/// <returns>License identifier.</returns>
		public override System.String getLicenseIdentifier()
		{
			System.String licenseIdentifier = LICENSE_IDENTIFIER;
			return licenseIdentifier;
		}
		
		/// <summary>
		/// Returns a list of the iOS in-app purchase license IDs.
		/// </summary>
		/// <returns>List of license ids.</returns>
		public override System.String[] getIAPLicenseIdentifiers()
		{
			// Only the Forms window toolkit gets the license list; any other toolkit gets the
			// empty list. Both names are lower-cased, so the comparison ignores case.
			System.String[] iapLicenses = ProductBasePlatform.EMPTY_STRING_LIST;
			System.String toolkit = ((System.String) ContextBroker.bindToObject("#Window.Toolkit"));
			if (toolkit.ToLower().Equals((System.Object) "Forms.Window.Toolkit".ToLower()))
			{
				iapLicenses = (System.String[]) IAP_LICENSE_IDENTIFIERS.Clone();
			}
			return iapLicenses;
		}

		/// <summary>
		/// Uses the host's MainMenuService when the host provides one. Otherwise it wraps the
		/// product's own main menu model, which is null when the UI has no main menu.
		/// </summary>
		private void createMenuService()
		{
			lornevia.c4.Context context = (lornevia.c4.Context) Result.resolve(getContext());
			lornevia.c4.Host host = (lornevia.c4.Host) Result.resolve(getHost());
			lornevia.c4.services.MainMenuService mainService = (lornevia.c4.services.MainMenuService) Result.resolve(host.getService("MainMenuService", context));
			if (mainService == null)
			{
				DataSet menu = null;
				if (this.mainUI.getMainMenu() != null)
				{
					menu = ((Actor) this.mainUI.getMainMenu()).getModel();
				}
				
				this.menuService = new MirrorMainMenuService(menu, this.logger);
			}
			else
			{
				this.menuService = new C4MainMenuService(mainService, this.logger);
			}
		}
		
		/// <summary>
		/// Returns the product child named #MainMenu; every menu helper reads the menu through this
		/// method.
		/// </summary>
		private DataSet getMenuModel()
		{
			DataSet menu = (DataSet) this.getModel().select("product:child/product:Child[product:childName='#MainMenu']")[0];
			return menu;
		}
		
		/// <summary>
		/// Shows the "export to DICOM node" item only while the system property read here is set to
		/// any value.
		/// </summary>
		private void  updateFileMenu()
		{
			DataSet model = this.getMenuModel();
			if (model == null)
			{
                this.logger.error("updateFileMenu - menu model not found");
                return;
            }
            System.String p10 = Platform.getSystemProperty("lornevia/application/iresponse/fromP10ToDicomServer");
			DataEntity[] dbExportEntity = model.select(".//mainmenu:Item[config:name='#File.ExportToDicomNode']");
			if (dbExportEntity.Length > 0)
			{
				DataSet menuItemSet = (DataSet) dbExportEntity[0];
                this.updateMenuItemVisibility(menuItemSet, (p10 != null)?true:false);
            }
		}
		
		/// <summary>
		/// On the Report page, checks "#View.Report"; on any other page, checks "#View." plus the
		/// current composite name. Every other direct child of '#View' is unchecked, using an
		/// exact, case-sensitive name match.
		/// </summary>
		private void  updateViewMenuItemSelection()
		{
			MainUI.Page currentPageType = this.mainUI.getCurrentPage();
			System.String selectedViewName;
			if (currentPageType == MainUI.Page.Report)
			{
				selectedViewName = "#View.Report";
			}
			else
			{
				WorkflowSelector wfSelector = this.mainUI.getWorkflowSelector();
				selectedViewName = "#View." + wfSelector.getCompositeName();
			}
			
			DataSet v_Model = this.getMenuModel();
			if (v_Model == null)
			{
                this.logger.error("updateViewMenuItemSelection - menu model not found");
                return;
            }
            DataEntity[] v_ViewEntity = v_Model.select(".//mainmenu:Item[config:name='#View']");
			if (v_ViewEntity != null && v_ViewEntity.Length > 0)
			{
				DataSet v_ViewSet = (DataSet) v_ViewEntity[0];
				if (v_ViewSet.contains(MainMenu.Model.item))
				{
					int v_N = v_ViewSet.sizeOf(MainMenu.Model.item);
					for (int v_I = 0; v_I < v_N; v_I++)
					{
						DataSet v_ItemSet = v_ViewSet.getDataSetAt(MainMenu.Model.item, v_I);
						System.String v_ItemName = v_ItemSet.getStringAt((int) MainMenu.Model.Item.name, 0, "");
						this.getMenuService().setChecked(v_ItemName, v_ItemName.Equals(selectedViewName));
					}
				}
			}
		}
		
		/// <summary>
		/// Pushes each visible menu item whose label contains 'host' to the host menu and records
		/// its name. The text defaults to the item name, an index is applied only when it is 0 or
		/// more, and the item is checked only when its value is 1.
		/// </summary>
		private void  addMenuToHost()
		{
			DataSet menu = this.getMenuModel();
			if (menu == null)
			{
                this.logger.error("addMenuToHost - menu model not found");
                return;
            }
            DataEntity[] entities = menu.select("//mainmenu:Item[fn:contains(config:label, 'host') and mainmenu:visible=1]");
			if (entities != null && entities.Length > 0)
			{
				this.getMenuService().addListener(this.hostMenuListener);
				
				for (int i = 0; i < entities.Length; i++)
				{
					DataSet menuItemSet = ((DataSet) entities[i]);
					System.String name = menuItemSet.getStringAt((int) MainMenu.Model.Item.name, 0, "");
					this.getMenuService().addItem(name);
					this.hostMenuItems.add(name);
					System.String text = menuItemSet.getStringAt((int) MainMenu.Model.Item.text, 0, name);
					this.getMenuService().setText(name, text);
					int index = menuItemSet.getIntAt((int) MainMenu.Model.Item.index, 0, -1);
					if (index >= 0)
					{
						this.getMenuService().setIndex(name, index);
					}
					int checkVal = menuItemSet.getIntAt((int) MainMenu.Model.Item.@checked, 0, 0);
					this.getMenuService().setChecked(name, (checkVal == 1)?true:false);
				}
			}
		}
		
		/// <summary>
		/// Removes the listener and every recorded item from the menu service, then empties the
		/// record; it does nothing when no items were pushed.
		/// </summary>
		private void  removeMenuFromHost()
		{
			if (this.hostMenuItems.size() > 0)
			{
				this.getMenuService().removeListener(this.hostMenuListener);
				
				for (int i = 0; i < this.hostMenuItems.size(); i++)
				{
					System.String itemName = (System.String) this.hostMenuItems.get(i);
					this.getMenuService().removeItem(itemName);
				}
				this.hostMenuItems.clear();
			}
		}
		
		/// <summary>
		/// Like updateViewMenuItemSelection, but for any parent item. The selected name is matched
		/// ignoring case, and an unknown parent changes nothing.
		/// </summary>
		public virtual void  updateMenuItemSelection(System.String parentItem, System.String selectedItem)
		{
			DataSet v_Model = this.getMenuModel();
			if (v_Model == null)
			{
                this.logger.error("updateMenuItemSelection - menu model not found");
                return;
            }
            DataEntity[] v_ViewEntity = v_Model.select(".//mainmenu:Item[config:name='" + parentItem + "']");
			if (v_ViewEntity != null && v_ViewEntity.Length > 0)
			{
				DataSet v_ViewSet = (DataSet) v_ViewEntity[0];
				if (v_ViewSet.contains(MainMenu.Model.item))
				{
					int v_N = v_ViewSet.sizeOf(MainMenu.Model.item);
					for (int v_I = 0; v_I < v_N; v_I++)
					{
						DataSet v_ItemSet = v_ViewSet.getDataSetAt(MainMenu.Model.item, v_I);
						System.String v_ItemName = v_ItemSet.getStringAt((int) MainMenu.Model.Item.name, 0, "");
						this.getMenuService().setChecked(v_ItemName, v_ItemName.Equals(selectedItem, StringComparison.OrdinalIgnoreCase));
					}
				}
			}
		}
		
		/// <summary>
		/// Sets the item first and then recurses into all nested items, so a whole subtree ends up
		/// with the same visibility.
		/// </summary>
		private void  updateMenuItemVisibility(DataSet menuItem, bool visible)
		{
			this.getMenuService().setVisible(menuItem.getStringAt((int) MainMenu.Model.Item.name, 0, null), visible);
			if (menuItem.contains(MainMenu.Model.item))
			{
				int m_N = menuItem.sizeOf(MainMenu.Model.item);
				for (int m_I = 0; m_I < m_N; m_I++)
				{
					DataSet m_ItemSet = menuItem.getDataSetAt(MainMenu.Model.item, m_I);
					this.updateMenuItemVisibility(m_ItemSet, visible);
				}
			}
		}
		
		private MirrorContext createDataContext()
		{
			MirrorContext newContext = new MirrorContext();
			return newContext;
		}
		
		/// <summary>
		/// Returns true when the installer-path preference read from Root is non-empty; reconfigure
		/// uses this to decide whether the real report page is wired.
		/// </summary>
		public static bool isCrystalReportsInstalled()
		{
			bool isInstalled = Preference.getString((typeof(lornevia.application.Root)), "Install_" + "CrystalReportsInstallerPath", "").Equals("")?false:true;
			return isInstalled;
		}
		
		/// <summary>
		/// Returns the product child named #ViewingControls; reconfigure adds hidden and disabled
		/// control names to it.
		/// </summary>
		private DataSet getViewingControlsModel()
		{
			DataSet ctrlModel = (DataSet) this.getModel().select("product:child/config:Element[product:childName='#ViewingControls']")[0];
			return ctrlModel;
		}

        /// <summary>
        /// Called on every page change. The first time a page type is shown, it attaches that
        /// page's child models and port connections and records the page in pagesInitialized. It
        /// always ends with mainWorkflow.reconfigure, whether or not any setup ran.
        /// </summary>
        private void reconfigure()
        {
            MainUI.Page pageType = this.mainUI.getCurrentPage();
            if (!this.pagesInitialized.contains(pageType))
            {
                if (pageType == MainUI.Page.Login)
                {
                    ProductUtil.setChildModel(this, this.mainUI.getLogin(), "#Login");
                    this.pagesInitialized.add(pageType);
                }
                else if (pageType != MainUI.Page.None)
                {
                    // Runs only before any Load, Review or Spy setup. With the full UI it attaches
                    // and publishes the status bar and main menu; without it, it hides the study
                    // list controls.
                    if (this.pagesInitialized.contains(MainUI.Page.Load) == false && this.pagesInitialized.contains(MainUI.Page.Review) == false && this.pagesInitialized.contains(MainUI.Page.Spy) == false)
                    {
                        if (this.mainUI.getFullUI())
                        {
                            ProductUtil.setChildModel(this, this.mainUI.getStatusBar(), "#StatusBar");
                            if ((ContextBroker.isBound("@Application.StatusBar") == false) && (this.mainUI.getStatusBar() != null))
                            {
                                ContextBroker.supersede("@Application.StatusBar", this.mainUI.getStatusBar());
                            }
                        }
                        else
                        {
                            DataSet viewingControlsModel = getViewingControlsModel();
                            viewingControlsModel.add(ViewingControls.Model.hideControls, "studylist");
                        }
                        if (this.mainUI.getFullUI())
                        {
                            ProductUtil.setChildModel(this, this.mainUI.getMainMenu(), "#MainMenu");
                            if ((ContextBroker.isBound("@Application.MainMenu") == false) && (this.mainUI.getMainMenu() != null))
                            {
                                ContextBroker.supersede("@Application.MainMenu", this.mainUI.getMainMenu());
                            }
                        }
                    }
                    if (pageType == MainUI.Page.Load)
                    {
                        ProductUtil.setChildModel(this, this.mainUI.getDataBrowser(), "#DataBrowser");
                        this.pagesInitialized.add(pageType);
                    }
                    // Load and Review share one setup; it marks Review as done, so a later switch
                    // to either page does not repeat it.
                    if ((pageType == MainUI.Page.Review || pageType == MainUI.Page.Load) && !this.pagesInitialized.contains(MainUI.Page.Review))
                    {
                        this.initializeProgress();
                        this.portChain = new PortChain();
                        ProductUtil.setChildModel(this, this.mainUI.getViewPage(), "#ViewPage");
                        ProductUtil.setChildModel(this, this.mainUI.getViewingControls(), "#ViewingControls");
                        ProductUtil.setChildModel(this, this.portChain, "#PortChain");
                        if (isCrystalReportsInstalled())
                        {
                            ProductUtil.setChildModel(this, this.mainUI.getReportPage(), "#ReportPage");
                            connect(this.mainUI.getReportPage(), "#ProductPort", "Product", this);
                        }
                        else
                        {
                            DataSet reportPageModel = ContextBroker.infospace().createDataSet(lornevia.application.core.interfaces.Product.Model.Child.Name);
                            reportPageModel.setAt(lornevia.application.core.interfaces.Product.Model.Child.childName, 0, "#ReportPage");
                            reportPageModel.complete(lornevia.application.mirror.ui.reportpage.ReportPage.Model.template());
                            this.getModel().add(lornevia.application.core.interfaces.Product.Model.child, reportPageModel);
                        }

                        // Disable controls when no contour license
                        if (!this.checkFeatureLicense(CONTOUR_LICENSE_IDENTIFIER))
                        {
                            DataSet vcModel = this.getViewingControlsModel();
                            vcModel.add(ViewingControls.Model.disableControls, "segment.draw");
                            vcModel.add(ViewingControls.Model.disableControls, "segment.live");
                            vcModel.add(ViewingControls.Model.disableControls, "pushtool");
                        }

                        // Wires the workflow selector into the view page, the view page into the
                        // viewing controls, and both into the port chain.
                        connect(this.mainUI.getViewPage(), "#WorkflowSelectorPort", "0", this.mainUI.getWorkflowSelector());
                        connect(this.mainUI.getViewingControls(), "#ViewPagePort", "0", this.mainUI.getViewPage());
                        connect(this.portChain, "#PortalPort", "ViewPage", this.mainUI.getViewPage());
                        connect(this.portChain, "#PortalPort", "ViewingControls", this.mainUI.getViewingControls());
                        setProductInToolbar();
                        this.pagesInitialized.add(MainUI.Page.Review);
                        // updateWorkflows runs after the wiring, and its result is then used for
                        // the criteria and the selected workflow.
                        this.defaultWorkflow = this.updateWorkflows();
						this.setCriteria(this.defaultWorkflow);
						this.selectWorkflow(this.defaultWorkflow);
                        lornevia.application.mirror.imaging.utilities.ResourceHandler.registerResources("images");
                    }
                    else if (pageType == MainUI.Page.Spy)
                    {
                        // The Spy page gets its own child models, and its controls are connected
                        // to it directly.
                        ProductUtil.setChildModel(this, this.mainUI.getSpy(), "#Spy");
                        ProductUtil.setChildModel(this, this.mainUI.getSpyControls(), "#SpyControls");
                        connect(this.mainUI.getSpyControls(), "#SpyPort", null, this.mainUI.getSpy());
                        this.pagesInitialized.add(pageType);

                    }
                }
            }
            this.mainWorkflow.reconfigure();
		}
		
		/// <summary>
		/// Runs once: it creates the progress hub, connects it to the controller data and the
		/// progress bar when present, and publishes it. It then adds a "DataLoading" entry with
		/// count and total 0 and the localized "Loading" message, which LoadProgressListener
		/// updates.
		/// </summary>
		private void  initializeProgress()
		{
			if (this.progressHub == null)
			{
				this.progressHub = new ProgressHub();
				ProductUtil.setChildModel(this, this.progressHub, "#LoadProgress");
				if (this.getControllerDataSet() != null)
				{
					this.progressHub.port("#ControllerModelPort").connect(this.getControllerDataSet());
				}
				if (this.mainUI.getProgressBar() != null)
				{
					this.progressHub.port("#ProgressBarPort").connect(this.mainUI.getProgressBar());
				}
				lornevia.core.ContextBroker.supersede("#ProgressHub", this.progressHub);
				
				System.String loadingString = this.getStringResource("Loading");
				this.progressDataSet = lornevia.core.ContextBroker.infospace().createDataSet(Config.Element);
				this.progressDataSet.setAt((int) ProgressBar.Model.Progress.name, 0, "DataLoading");
				this.progressDataSet.setAt((int) ProgressBar.Model.Progress.count, 0, 0);
				this.progressDataSet.setAt((int) ProgressBar.Model.Progress.total, 0, 0);
				this.progressDataSet.setAt((int) ProgressBar.Model.Progress.message, 0, loadingString);
				this.progressHub.getModel().add(ProgressBar.Model.progress, this.progressDataSet);
				// mirrorContext must already have been created by getDataContext before the first
				// Load or Review setup.
				this.mirrorContext.addListener(this.loadProgressSink);
			}
		}
		
		/// <summary>
		/// True when the resolved host is a different object; when standalone, the product acts as
		/// its own host.
		/// </summary>
		public virtual bool isC4()
		{
			bool isC4Host = (Result.resolve(this.getHost()) != this)?true:false;
			return isC4Host;
		}
		
		/// <summary>
		/// Property names are matched ignoring case, by upper-casing both sides. Unknown names
		/// yield a result holding null. C4_Products returns the static product list.
		/// </summary>
		public override AsyncResult getProperty(System.String name)
		{
			if (name == null)
			{
				return new CompletedResult(this, (System.Object) null);
			}
			else
			{
				System.String value = null;
				if (name.ToUpper().Equals((System.String) DEFAULT_WORKFLOW_PROPERTY.ToUpper()))
				{
					value = this.defaultWorkflow;
				}
				else if (name.ToUpper().Equals((System.String) USER_ROLES_PROPERTY.ToUpper()))
				{
					value = this.hostRole;
				}
				else if (name.ToUpper().Equals((System.String) TRIALS_RULES_PROPERTY.ToUpper()))
				{
					value = this.hostTrialsRule;
				}
				else if (name.ToUpper().Equals((System.String) C4_PRODUCTS.ToUpper()))
				{
					return new CompletedResult(IResponse.c4ProductList);
                }
                return new CompletedResult(this, value);
            }
        }

        public override AsyncResult getProperties()
		{
			AsyncResult propertiesResult = new CompletedResult(this, this.properties.toArray(ProductBasePlatform.EMPTY_STRING_LIST));
			return propertiesResult;
		}
		
		/// <summary>
		/// DefaultWorkflow returns one fixed comma-separated string rather than an array. Roles and
		/// trial rules return arrays built from the shared lists, and any other name returns null.
		/// </summary>
		public override AsyncResult getPropertyChoices(System.String name)
		{
			if (name == null)
			{
				return new CompletedResult(this, (System.Object) null);
			}
			else
			{
				System.String[] choices = null;
				if (name.ToUpper().Equals((System.String) DEFAULT_WORKFLOW_PROPERTY.ToUpper()))
				{
					return new CompletedResult(this, "Lesion Analysis, fDM Analysis, Pet Analysis");
				}
				if (name.ToUpper().Equals((System.String) USER_ROLES_PROPERTY.ToUpper()))
				{
					choices = (System.String[]) IResponse.userRolesList.toArray(ProductBasePlatform.EMPTY_STRING_LIST);
				}
				if (name.ToUpper().Equals((System.String) TRIALS_RULES_PROPERTY.ToUpper()))
				{
					choices = (System.String[]) IResponse.trialsRulesList.toArray(ProductBasePlatform.EMPTY_STRING_LIST);
				}
				return new CompletedResult(this, choices);
			}
		}
		
		/// <summary>
		/// Names are matched ignoring case, and the result always holds null. Setting
		/// DefaultWorkflow also switches the criteria. A C4_Products list that does not contain
		/// "response" (case-sensitive) exits the Forms application.
		/// </summary>
		public override AsyncResult setProperty(System.String name, System.String value)
		{
			if (name == null)
			{
				return new CompletedResult(this, (System.Object) null);
			}
			else
			{
				if (name.ToUpper().Equals((System.String) DEFAULT_WORKFLOW_PROPERTY.ToUpper()))
				{
					this.defaultWorkflow = value;
					this.setCriteria(this.defaultWorkflow);
				}
				else if (name.ToUpper().Equals((System.String) C4_PRODUCTS.ToUpper()))
				{
					IResponse.c4ProductList = value;

					if (!IResponse.c4ProductList.Contains("response"))
					{
						System.Windows.Forms.Application.Exit();
                    }
				}
				else if (name.ToUpper().Equals((System.String) USER_ROLES_PROPERTY.ToUpper()))
				{
					this.hostRole = value;
					this.setUserRole(this.hostRole);
				}
				else if (name.ToUpper().Equals((System.String) TRIALS_RULES_PROPERTY.ToUpper()))
				{
					this.hostTrialsRule = value;
					this.setTrialsRule(this.hostTrialsRule);
				}
				return new CompletedResult(this, (System.Object) null);
			}
		}
		
		/// <summary>
		/// The viewing controls must be a ToolbarCLR. The product is connected to its "Product" pin
		/// only when that pin is not already connected.
		/// </summary>
		private void  setProductInToolbar()
		{
			global::lornevia.application.mirror.ui.viewingcontrols.ToolbarCLR toolbar = (global::lornevia.application.mirror.ui.viewingcontrols.ToolbarCLR) this.getMainUI().getViewingControls();
			if (toolbar.containsPort("#ProductPort"))
			{
				if (!toolbar.port("#ProductPort").contains("Product"))
				{
					toolbar.port("#ProductPort").connect("Product", this);
				}
            }
		}
		
		/// <summary>
		/// Does nothing unless a role manager is bound. Inside one update, it writes the user, sets
		/// the model back on the manager and recomputes the capabilities from the user and the
		/// stored current role.
		/// </summary>
		private void  setUserName(System.String user)
		{
			if (!lornevia.core.ContextBroker.isBound("#UserRoleManager"))
				return ;
			
			UserRoleManager manager = (UserRoleManager) lornevia.core.ContextBroker.bindToObject("#UserRoleManager");
			if (manager != null)
			{
				DataSet model = manager.getModel();
				model.beginUpdate();
				try
				{
					model.setAt(UserRoleManager.Model.currentUser, 0, user);
					manager.setModel(model);
					System.String currentRole = model.getStringAt(UserRoleManager.Model.currentRole, 0, "");
					manager.setUserCapabilities(user, currentRole);
				}
				finally
				{
					model.endUpdate();
				}
			}
		}
		
		/// <summary>
		/// Returns early when the role equals the stored one, so capabilities are not recomputed.
		/// Otherwise it writes the role and recomputes the capabilities for the stored user within
		/// one update.
		/// </summary>
		private void  setUserRole(System.String role)
		{
			if (!lornevia.core.ContextBroker.isBound("#UserRoleManager"))
				return ;
			
			UserRoleManager manager = (UserRoleManager) lornevia.core.ContextBroker.bindToObject("#UserRoleManager");
			if (manager != null)
			{
				DataSet model = manager.getModel();
				System.String currentRole = model.getStringAt(UserRoleManager.Model.currentRole, 0, "");
				if (role == currentRole)
					return;
                model.beginUpdate();
				try
				{
					model.setAt(UserRoleManager.Model.currentRole, 0, role);
					System.String user = model.getStringAt(UserRoleManager.Model.currentUser, 0, "");
					manager.setUserCapabilities(user, role);
				}
				finally
				{
					model.endUpdate();
				}
			}
		}
		
		/// <summary>
		/// Ignores null or empty rules. If no trial manager is bound yet, one is created, attached,
		/// registered and its rule list rebuilt before the rule is applied.
		/// </summary>
		private void  setTrialsRule(System.String rule)
		{
			if (rule == null || rule.Equals(""))
				return ;
			
			TrialManager manager = null;
			if (!lornevia.core.ContextBroker.isBound("#TrialManager"))
			{
				manager = new TrialManager();
				ProductUtil.setChildModel(this, manager, "#TrialManager");
				lornevia.core.ContextBroker.supersede("#TrialManager", manager);
				this.initializeTrialsRules(manager);
			}
			else
			{
				manager = (TrialManager) lornevia.core.ContextBroker.bindToObject("#TrialManager");
			}
			if (manager != null)
			{
				manager.setTrialsSettings(rule);
            }
        }

        /// <summary>
        /// After the base host setup, if no contouring license is installed, it asks
        /// getELMLicenseKey for a key and registers it when it is not blank. Any exception is
        /// logged and not rethrown, so the host setup result is still returned.
        /// </summary>
        public override AsyncResult setHost(lornevia.c4.Host host)
		{
			AsyncResult result = base.setHost(host);
			
			lornevia.toolkit.licensing.Provider provider = (lornevia.toolkit.licensing.Provider) lornevia.core.ContextBroker.bindToObject("#LicenseProvider");
			if (provider != null)
			{
				try
				{
					if (provider.getLicense(CONTOUR_LICENSE_IDENTIFIER) == null)
					{
						System.String key = this.getELMLicenseKey(CONTOUR_LICENSE_IDENTIFIER);
						if (key != null)
						{
							if (!key.Trim().Equals(""))
							{
								provider.setLicenseKey(CONTOUR_LICENSE_IDENTIFIER, key);
							}
						}
					}
				}
				catch (System.Exception ex)
				{
                    this.logger.error("Unable to register a provider for licensing " + ex.Message);
                }
            }

			return result;
		}

		/// <summary>
		/// Maps the workflow name, ignoring case, to a criteria class; for example "pet analysis"
		/// gives PETCriteria. An existing instance is kept when its exact type already matches, so
		/// repeated calls keep its state. Null or unknown names fall back to IResponseCriteria.
		/// </summary>
		private void  setCriteria(System.String workflow)
		{
			if (System.String.Equals(workflow, Workflows.FDM_ANALYSIS, StringComparison.OrdinalIgnoreCase))
			{
				if ((this.dataCriteria == null) || (dataCriteria.GetType() != (typeof(lornevia.application.mirror.fDMCriteria))))
				{
                    this.dataCriteria = new fDMCriteria();
                }
            }
            else if (System.String.Equals(workflow, Workflows.PET_ANALYSIS, StringComparison.OrdinalIgnoreCase))
			{
				if ((this.dataCriteria == null) || (dataCriteria.GetType() != (typeof(lornevia.application.mirror.PETCriteria))))
				{
                    this.dataCriteria = new PETCriteria();
                }
            }
            else if (System.String.Equals(workflow, Workflows.PET_CT_ANALYSIS, StringComparison.OrdinalIgnoreCase))
			{
				if ((this.dataCriteria == null) || (dataCriteria.GetType() != (typeof(lornevia.application.mirror.PETCTCriteria))))
				{
                    this.dataCriteria = new PETCTCriteria();
                }
            }
            else if (System.String.Equals(workflow, Workflows.LESION_ANALYSIS, StringComparison.OrdinalIgnoreCase))
			{
				if ((this.dataCriteria == null) || (dataCriteria.GetType() != (typeof(lornevia.application.mirror.LesionCriteria))))
				{
                    this.dataCriteria = new LesionCriteria();
                }
            }
            else if ((this.dataCriteria == null) || (dataCriteria.GetType() != (typeof(lornevia.application.mirror.IResponseCriteria))))
			{
				this.dataCriteria = new IResponseCriteria();
			}
		}
		
        public override System.Boolean constructed()
        {
            return this.isConstructed;
        }

        /// <summary>
        /// Workflow names that setCriteria compares against, ignoring case.
        /// </summary>
        public class Workflows
        {
            public static string FDM_ANALYSIS = "fDM Analysis";
            public static string PET_ANALYSIS = "PET Analysis";
            public static string PET_CT_ANALYSIS = "PET-CT Analysis";
            public static string LESION_ANALYSIS = "Lesion Analysis";
        }

        /// <summary>
        /// Every page change triggers reconfigure; the old and new pages are not passed on, because
        /// reconfigure reads the current page itself.
        /// </summary>
        public class PageChangeListener:MainUI.Listener
        {
            private IResponse owner;
            public virtual void currentPageChanged(MainUI.Page oldPage, MainUI.Page newPage)
            {
                this.owner.reconfigure();
            }
            public PageChangeListener(IResponse owner)
            {
                this.owner = owner;
            }
        }

        /// <summary>
        /// Forwards a chosen host menu item to the main workflow when one exists and returns the
        /// owner's void result.
        /// </summary>
        public class HostMenuListener:lornevia.c4.services.MainMenuService.Listener
        {
            private IResponse owner;
            public virtual AsyncResult itemSelected(lornevia.c4.services.MainMenuService menuService, System.String item)
            {
                if (this.owner.mainWorkflow != null)
                {
                    this.owner.mainWorkflow.menuItemChosen(item);
                }
                AsyncResult result = this.owner.voidResult;
                return result;
            }
            public HostMenuListener(IResponse owner)
            {
                this.owner = owner;
            }
        }

        /// <summary>
        /// Ignores events that arrive before initializeProgress has created progressDataSet. Count
        /// and total are written in one update, so the progress bar never shows a count from one
        /// event with a total from another.
        /// </summary>
        public class LoadProgressListener:MirrorContext.ProgressListener
        {
            private IResponse owner;
            public virtual void occurred(System.Object sender, lornevia.application.mirror.data.MirrorContext.ProgressEvent e)
            {
                if (this.owner.progressDataSet == null)
                {
                    return ;
                }
                this.owner.progressDataSet.beginUpdate();
                try
                {
                    this.owner.progressDataSet.setAt((int) lornevia.application.ui.progressbar.ProgressBar.Model.Progress.count, 0, e.count());
                    this.owner.progressDataSet.setAt((int) lornevia.application.ui.progressbar.ProgressBar.Model.Progress.total, 0, e.total());
                }
                finally
                {
                    this.owner.progressDataSet.endUpdate();
                }
            }
            public LoadProgressListener(IResponse owner)
            {
                this.owner = owner;
            }
        }
    }
}
