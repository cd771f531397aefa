/*
 * Provides the shared base for a pluggable application product: it owns a portal of named ports
 * and, through small sink classes, turns each pin connect or disconnect into a handler that fills
 * or clears the model, controller, information, rating, host, product and session data. The
 * controller and information datasets hold the stored state behind most getters and setters, with
 * productInformation and base-class values as fallbacks, and changes fan out to registered
 * listener lists. Licensing builds a service context from the local context, which is copied from
 * the host context, then checks out and validates a license and renews it on a postmaster timer.
 * Initialization and uninitialization run as posted results that wait for each other through
 * continuations, and a non-primary session forwards session calls to its primary. Static bootstrap
 * helpers set up preferences, the logger and install-time debugging before any instance exists.
 */
using System;
namespace lornevia.application.plugin
{
	using DataBackbone = lornevia.application.data.DataBackbone;
	
	using DataContext = lornevia.application.data.DataContext;
	
	using DataCriteria = lornevia.application.data.DataCriteria;
	
	using DataFilter = lornevia.application.data.DataFilter;
	
	using Backbone = lornevia.application.core.interfaces.Backbone;
	
	using Logger = lornevia.application.core.interfaces.Logger;
	
	using MainWindow = lornevia.application.core.interfaces.MainWindow;
	
	using AppIllegalStateException = lornevia.application.core.exceptions.AppIllegalStateException;
	
	using ContextBroker = lornevia.core.ContextBroker;
	
	using Locator = lornevia.application.core.utilities.Locator;
	
	using Log = lornevia.application.core.utilities.Log;
	
	using SimpleForm = lornevia.application.core.utilities.SimpleForm;
	
	using StringUtil = lornevia.application.core.utilities.StringUtil;
	
	using Actor = lornevia.core.Actor;
	
	using Pin = lornevia.core.Pin;
	
	using Port = lornevia.core.Port;
	
	using Portal = lornevia.core.Portal;
	
	using DataScope = lornevia.data.DataScope;
	
	using DataSource = lornevia.data.DataSource;
	
	using DataSet = lornevia.data.model.DataSet;
	
	using SequenceAttribute = lornevia.data.model.SequenceAttribute;
	
	using StateChangeListener = lornevia.data.model.StateChangeListener;
	
	using IAPMgr = lornevia.application.services.iap.IAPMgr;
	
	using ProductInformation = lornevia.c4.utilities.ProductInformation;
	
	using AsyncResult = lornevia.c4.AsyncResult;
	
	using Controller = lornevia.c4.services.Controller;
	
	using Host = lornevia.c4.Host;
	
	using Product = lornevia.c4.Product;
	
	using Rating = lornevia.c4.Rating;
	
	using Session = lornevia.c4.Session;
	
	using Service = lornevia.c4.Service;
	
	using LicenseService = lornevia.c4.services.LicenseService;
	
	using Context = lornevia.c4.utilities.Context;
	
	using Guid = lornevia.c4.utilities.Guid;
	
	using MonikerMgr = lornevia.c4.utilities.MonikerMgr;
	
	using Result = lornevia.c4.utilities.Result;
	
	using WindowingUtil = lornevia.c4.utilities.WindowingUtil;
	
	using SplashScreenBasic = lornevia.application.ui.splashscreen.SplashScreenBasic;
	
	using DataSetUtil = lornevia.application.data.utilities.DataSetUtil;
	
	using LocaleResourceManager = lornevia.util.LocaleResourceManager;
	
	using Platform = lornevia.util.Platform;
	
	using Preference = lornevia.util.Preference;
	
	using ResourceBundler = lornevia.util.ResourceBundler;
	
	using Provider = lornevia.toolkit.licensing.Provider;
	
	using Postmaster = lornevia.toolkit.Postmaster;
	
	using DatabaseConnection = lornevia.toolkit.database.DatabaseConnection;
	
	using DicomConnection = lornevia.toolkit.dicom.DicomConnection;
	
	using HardcopyConnection = lornevia.toolkit.hardcopy.HardcopyConnection;
	
	using ImagingConnection = lornevia.toolkit.imaging.ImagingConnection;
	
	using BaseInstaller = lornevia.application.plugin.installer.BaseInstaller;
	
	using BaseInstallerProperties = lornevia.application.installer.BaseInstallerProperties;
	
	public abstract partial class ProductBase : ProductBasePlatform, Backbone.Factory
	{
		/// <summary>
		/// System property key that selects the Java preferences factory; bootstrapPreferences
		/// points it at the interceptor factory for a moment and then puts the prior value back.
		/// </summary>
		public const System.String PREFS_FACTORY = "java.util.prefs.PreferencesFactory";
		
		/// <summary>
		/// Static counter shared by every instance; dataConnected post-increments it, so the first
		/// generated id ends in 1 (for example "data_image_1") and ids stay distinct across
		/// products.
		/// </summary>
		private static long dataId = 1;
		
		/// <summary>
		/// One-element holder that getLrmInstance fills lazily; the array doubles as the lock
		/// object because a static field value cannot be locked until it exists.
		/// </summary>
		private static LocaleResourceManager[] lrm = new LocaleResourceManager[] { null };
		
		/// <summary>
		/// Class token passed with fileBase to the locale resource manager, so string lookups
		/// resolve against this class rather than the runtime subclass.
		/// </summary>
		private static java.lang.Class klass = java.lang.Class.FromType(typeof(ProductBase));
		
		private static System.String fileBase = "lornevia.application.plugin.PluginResource";
		
		/// <summary>
		/// Each entry gives a port role, a flag, a count and the accepted wire types; the count is
		/// 1 for the ports whose getters read only pin(0), 2 for #RatingPort whose two pins fill
		/// rating[0] and rating[1], and Int32.MaxValue for the open-ended rate, data, product and
		/// session ports. The session port carries Product wires, the same type as the product
		/// port.
		/// </summary>
		private static readonly Port.Definition[] portDefinitions = new Port.Definition[] {
			new Port.Definition("#ModelPort", true, 1, new java.lang.Class[] { java.lang.Class.FromType(typeof(DataSet)) }),
			new Port.Definition("#ControllerPort", true, 1, new java.lang.Class[] { java.lang.Class.FromType(typeof(DataSet)) }, true),
			new Port.Definition("#InformationPort", true, 1, new java.lang.Class[] { java.lang.Class.FromType(typeof(DataSet)) }, true),
			new Port.Definition("#RatePort", false, System.Int32.MaxValue, new java.lang.Class[] { java.lang.Class.FromType(typeof(System.String)) }),
			new Port.Definition("#DataPort", false, System.Int32.MaxValue, new java.lang.Class[] { java.lang.Class.FromType(typeof(System.String)) }),
			new Port.Definition("#RatingPort", false, 2, new java.lang.Class[] { java.lang.Class.FromType(typeof(DataSet)) }, true),
			new Port.Definition("#HostPort", true, 1, new java.lang.Class[] { java.lang.Class.FromType(typeof(Host)) }),
			new Port.Definition("#ProductPort", false, System.Int32.MaxValue, new java.lang.Class[] { java.lang.Class.FromType(typeof(Product)) }, true),
			new Port.Definition("#SessionPort", false, System.Int32.MaxValue, new java.lang.Class[] { java.lang.Class.FromType(typeof(Product)) }, true) };
		
		/// <summary>
		/// Each Portal.Listener sink forwards one port's connect and disconnect to the matching
		/// handler below; each StateChangeListener sink is attached to a dataset when that
		/// dataset's pin connects.
		/// </summary>
		private readonly Portal.Listener modelPortSink;
		
		private readonly StateChangeListener modelSink;
		
		private readonly Portal.Listener controllerPortSink;
		
		private readonly StateChangeListener controllerSink;
		
		private readonly Portal.Listener informationPortSink;
		
		private readonly StateChangeListener informationSink;
		
		private readonly Portal.Listener ratePortSink;
		
		private readonly Portal.Listener dataPortSink;
		
		private readonly Portal.Listener ratingPortSink;
		
		private readonly StateChangeListener ratingSink;
		
		private readonly Portal.Listener hostPortSink;
		
		private readonly Portal.Listener productPortSink;
		
		private readonly Portal.Listener sessionPortSink;
		
		private readonly Portal.Listener childModelPortSink;
		
		/// <summary>
		/// Attached to activeData in modelConnected and removed in modelDisconnected, so it only
		/// listens while a model is connected.
		/// </summary>
		private DataSource.ChangeListener activeDataSink;
		
		/// <summary>
		/// Registered on the application backbone only for the duration of its initialize call in
		/// modelConnected.
		/// </summary>
		private readonly Backbone.Listener backboneSink;
		
		/// <summary>
		/// Added to the host in hostConnected and removed in hostDisconnected.
		/// </summary>
		private readonly Host.Listener hostListener;
		
		/// <summary>
		/// Moved from the old host context to the new one each time hostContextChanged runs.
		/// </summary>
		private readonly lornevia.c4.Context.Listener hostContextListener;
		
		/// <summary>
		/// Registered with IAPMgr in bootstrapConfiguration so iapServerStarting can rewrite server
		/// start options.
		/// </summary>
		private readonly IAPMgr.Listener iapMgrListener;
		
		/// <summary>
		/// Attached to the primary session by setPrimarySession only when the primary is another
		/// object.
		/// </summary>
		private readonly Session.Listener primarySessionListener;
		
		private readonly UsedDataManager.Product usedDataManagerProduct;
		
		/// <summary>
		/// Runs the posted initialize, uninitialize and session results and schedules the license
		/// renew task.
		/// </summary>
		public readonly Postmaster postmaster;
		
		/// <summary>
		/// Shared result returned by setters and listener registration methods that have nothing to
		/// report.
		/// </summary>
		public readonly AsyncResult voidResult;
		
		/// <summary>
		/// Every Portal method of this class delegates to this object.
		/// </summary>
		public readonly Portal portal;

		/// <summary>
		/// Fallback source for the information getters when the information dataset lacks a value;
		/// modelConnected and modelDisconnected dereference it for their audit messages, so it must
		/// be set before a model connects.
		/// </summary>
		public ProductInformation productInformation = null;
		
		/// <summary>
		/// The four listener lists ignore duplicate registrations because add and remove check
		/// contains first.
		/// </summary>
		public readonly java.util.List productListeners;
		
		public readonly java.util.List sessionListeners;
		
		public readonly java.util.List controllerListeners;
		
		public readonly java.util.List hostListeners;

		public DataCriteria dataCriteria = null;
		
		/// <summary>
		/// Read by getServices after initializeServices; an entry counts as an available service
		/// only when its value is non-empty.
		/// </summary>
		public java.util.Map availableServices = null;
		
		/// <summary>
		/// getLicenseService(Context) stores weak references here keyed by ServiceKey, so this map
		/// must exist before a license service is created locally.
		/// </summary>
		public java.util.Map existingServices = null;
		
		/// <summary>
		/// Starts as true; updateActiveData takes the old-school path while it is true.
		/// </summary>
		public readonly bool oldSchool = true;
		
		public readonly DataScope dataScope;
		
		public readonly DataFilter dataFilter;
		
		/// <summary>
		/// Maps each data wire object to the id generated for it, so a wire that reconnects reuses
		/// its earlier id in the data context.
		/// </summary>
		public readonly java.util.Map dataMap = new java.util.HashMap();
		
		public DataContext dataContext = null;
		
		/// <summary>
		/// Source taken from the data context when a model connects; modelDisconnected removes
		/// activeDataSink from it without a null check.
		/// </summary>
		public DataSource activeData = null;
		/// <summary>
		/// Index 0 holds the rating from the pin named "rate" and index 1 the rating from any other
		/// rating pin; getRating uses the same mapping.
		/// </summary>
		public Rating[] rating = { null, null };
		public readonly Port.Key controllerPortKey;
		public readonly Port.Key informationPortKey;
		public readonly Port.Key ratingPortKey;
		public readonly Port.Key productPortKey;
		public readonly Port.Key sessionPortKey;

		/// <summary>
		/// Local context created in bootstrapConfiguration and later cleared and refilled from the
		/// host context by hostContextChanged; the license code reads User.Id and Machine.Name from
		/// it.
		/// </summary>
		public Context context = null;
		
		public lornevia.c4.Context hostContext = null;
		
		private readonly BackboneFactory backboneFactory;
		
		private bool constructedFlag = false;
		
		/// <summary>
		/// Current initialize request; initialize and uninitialize null out the opposite result,
		/// and the posted results only do work while they are still the current one.
		/// </summary>
		private InitializeResult initializeResult = null;
		
		private UninitializeResult uninitializeResult = null;
		
		/// <summary>
		/// Cached by getLicenseService; hostConnected and hostDisconnected drop it so the next use
		/// rebuilds it for the new host.
		/// </summary>
		private LicenseService licenseService = null;
		
		/// <summary>
		/// License stored by checkoutLicense once licenseValidate accepts it; hasLicense and the
		/// renew timer read it.
		/// </summary>
		private License productLicense = null;
		
		/// <summary>
		/// Raw license text from the request, kept so hostDisconnected can pass it to
		/// licenseRelease.
		/// </summary>
		private System.String xmlLicenseString = null;
		
		/// <summary>
		/// Non-null while a renewal is scheduled; licenseStartRenewTimer does nothing while it is
		/// set.
		/// </summary>
		private java.util.TimerTask licenseRenewTask = null;
		
		private bool licenseRegistered = false;
		
		/// <summary>
		/// Last seen value of each service-related system property, compared by
		/// servicePropertyChanged.
		/// </summary>
		private java.util.Map serviceProperties = null;
		
		/// <summary>
		/// Equals this for the primary session; for any other value the session methods forward to
		/// it.
		/// </summary>
		private Product primarySession = null;
		
		/// <summary>
		/// useData delegates to this manager.
		/// </summary>
		private UsedDataManager usedDataManager = null;
		
		/// <summary>
		/// Reads the all-users and release-mode install properties under the Root preference path;
		/// "1" gives PERMACHINE, "2" gives PERUSER, and an empty value gives PERUSER only in
		/// release mode. Any other combination, such as an empty value with release mode "false",
		/// gives NONE.
		/// </summary>
		public static System.String getInstallationMode()
		{
			System.String mode = ProductBase.InstallationMode.NONE;
			
			System.String riPerm = java.lang.System.getProperty(Preference.path(java.lang.Class.FromType(typeof(Root)), BaseInstallerProperties.ALLUSERS_IPROPERTY), "");
			System.String riMode = java.lang.System.getProperty(Preference.path(java.lang.Class.FromType(typeof(Root)), BaseInstallerProperties.RELEASEMODE_IPROPERTY), "false");
			// java.lang.Boolean(String) is true only for "true" ignoring case, so a missing
			// property (default "false") or any other text reads as false.
			bool isReleaseMode = new java.lang.Boolean(riMode).booleanValue();
			if(riPerm == "1")
			{
				mode = ProductBase.InstallationMode.PERMACHINE;
			}
			// If we are in debug mode don't grant effective privileges (unless we are root) - we
			// don't want our debug facility to hijack another perusers OI install.
			else if ((riPerm == "2") || ((riPerm == "") && isReleaseMode))
			{
				mode = ProductBase.InstallationMode.PERUSER;
			}
			return mode;
		}
		
		/// <summary>
		/// Scans the command line, ignoring case, for an install, repair or uninstall action and
		/// for a debug-install or debug flag; the prompt appears only when both kinds are present,
		/// so ordinary runs and non-debug installs are never interrupted.
		/// </summary>
		public static void  checkForDebugger()
		{
			bool connectDebugger = false;
			bool isInstalling = false;
			
			System.String[] args = ProductBasePlatform.getCommandLineArguments();
			int i;
			for (i = 0; i < args.Length; i++)
			{
				if (args[i].ToLower().StartsWith("-dlornevia.application.installaction=install") || args[i].ToLower().StartsWith("-dlornevia.application.installaction=repair") || args[i].ToLower().StartsWith("-dlornevia.application.installaction=uninstall"))
				{
					isInstalling = true;
				}
				else if (args[i].ToLower().StartsWith("-dlornevia.application.install_debuginstall=") || args[i].ToLower().StartsWith("-dlornevia.application.debug="))
				{
					connectDebugger = true;
				}
			}
			
			if (isInstalling)
			{
				if (connectDebugger)
				{
					SimpleForm.message("Connect debugger if desired...");
				}
			}
		}
		
		/// <summary>
		/// Lets PreferencesInterceptor.Factory become the Java preferences factory while keeping
		/// the prior property value visible afterwards. A command-line -D setting for the key is
		/// first copied into the system properties, then that value is saved, the property is
		/// pointed at the interceptor, the preferences system is touched, and the saved value is
		/// restored or the key removed if there was none.
		/// </summary>
		public static void  bootstrapPreferences()
		{
			System.String[] args = ProductBasePlatform.getCommandLineArguments();
			int i;
			for (i = 0; i < args.Length; i++)
			{
				if (args[i].StartsWith("-D" + PREFS_FACTORY + "="))
				{
					java.util.Properties props = java.lang.System.getProperties();
					// Takes the text after the first '=', so
					// "-Djava.util.prefs.PreferencesFactory=a.B" yields "a.B".
					System.String key = args[i].Substring(args[i].IndexOf('=') + 1);
					props.put(PREFS_FACTORY, key);
					java.lang.System.setProperties(props);
				}
			}
			System.String prefsKey = java.lang.System.getProperty(PREFS_FACTORY);
			
			java.util.Properties system = java.lang.System.getProperties();
			system.put(PREFS_FACTORY, java.lang.Class.FromType(typeof(PreferencesInterceptor.Factory)).getName());
			java.lang.System.setProperties(system);
			
			// Touching systemRoot makes the preferences system pick its factory while the property
			// still names the interceptor; the restore below must come after this call.
			java.util.prefs.Preferences.systemRoot();
			
			// restore system properties
			system.remove(PREFS_FACTORY);
			if (prefsKey != null)
			{
				system.put(PREFS_FACTORY, prefsKey);
			}
			java.lang.System.setProperties(system);
		}
		
		/// <summary>
		/// Installs the interceptor's root logger as the global logger used through Log.
		/// </summary>
		public static void  bootstrapLogger()
		{
			Log.setLogger(((Logger) LoggerInterceptor.getRoot()));
		}
		
		public ProductBase() : this((object) null)
		{
		}
		
		/// <summary>
		/// Double-checked lazy binding of "#LocaleResourceManager": the unlocked test skips the
		/// lock once bound, and the test under the lock stops two threads from binding it twice.
		/// </summary>
		private static LocaleResourceManager getLrmInstance()
		{
			if (lrm[0] == null)
			{
				lock (lrm)
				{
					if (lrm[0] == null)
					{
						lrm[0] = (LocaleResourceManager) ContextBroker.bindToObject("#LocaleResourceManager");
					}
				}
			}
			return lrm[0];
		}
		
		/// <summary>
		/// Looks up a localized string for this class's resource base; used for installer prompts
		/// and the product started and stopped audit text.
		/// </summary>
		private static System.String getStringResource(System.String key)
		{
			return getLrmInstance().getStringResource(klass, fileBase, key);
		}

		public override bool constructed()
		{
			return constructedFlag;
		}
		
		/// <summary>
		/// Order matters: the context must exist before Application.Id is fixed in it,
		/// getProductIdentifier reads the information dataset or productInformation, and this
		/// product is registered as both "#Host" and "#Product" before properties, preferences and
		/// aliases load. hostConnected later compares the "#Host" moniker against the new host to
		/// decide whether preferences need reloading.
		/// </summary>
		public virtual void  bootstrapConfiguration()
		{
			IAPMgr.addListener(iapMgrListener);

			hostContext = null;
			context = new Context();
			context.putFixed("Application.Id", Result.resolveAsString(this.getProductIdentifier()));
			MachineInfo.populateContext(context);
			MonikerMgr.Set("#Host", this);
			MonikerMgr.Set("#Product", this);
			initializeProperties();
			initializePreferences();
			initializeAliases();
		}
		
		/// <summary>
		/// Starts the property chain from an empty Properties object.
		/// </summary>
		public virtual void  initializeProperties()
		{
			initializeProperties(new java.util.Properties());
		}
		
		/// <summary>
		/// Creates and connects a controller dataset only when none is wired; the controller
		/// getters and setters dereference getControllerDataSet without null checks, so this has to
		/// run before them.
		/// </summary>
		public virtual void  initializeController()
		{
			if (this.getControllerDataSet() == null)
			{
				this.controllerPortKey.connect(ContextBroker.infospace().createDataSet(lornevia.application.core.interfaces.Product.Model.Controller.Name));
			}
		}
		
		/// <summary>
		/// Creates and connects an information dataset only when none is wired; without one the
		/// information getters fall back to productInformation.
		/// </summary>
		public virtual void  initializeInformation()
		{
			if (this.getInformationDataSet() == null)
			{
				this.informationPortKey.connect(ContextBroker.infospace().createDataSet(lornevia.application.core.interfaces.Product.Model.Information.Name));
			}
		}
		
		/// <summary>
		/// Maps a missing platform property to "" so callers can compare with String.Equals without
		/// null handling.
		/// </summary>
		private System.String getSystemProperty(System.String name)
		{
			System.String value = Platform.getSystemProperty(name);
			return (value == null)?"":value;
		}
		
		/// <summary>
		/// The first call seeds four keys (services.model and services.graft under the runtime
		/// type, product.services.model and product.services.graft under ProductBase) with "" and
		/// reports a change. Every call then swaps each stored value for the current property and
		/// reports whether any differed; for example a stored "" against a current "x" returns true
		/// and stores "x", while a repeat call with no change returns false.
		/// </summary>
		private bool servicePropertyChanged()
		{
			bool changed = false;
			
			if (this.serviceProperties == null)
			{
				this.serviceProperties = new java.util.HashMap();
				serviceProperties.put(Preference.path(java.lang.Class.FromType(this.GetType()), "services.model"), "");
				serviceProperties.put(Preference.path(java.lang.Class.FromType(this.GetType()), "services.graft"), "");
				serviceProperties.put(Preference.path(java.lang.Class.FromType(typeof(ProductBase)), "product.services.model"), "");
				serviceProperties.put(Preference.path(java.lang.Class.FromType(typeof(ProductBase)), "product.services.graft"), "");
				changed = true;
			}
			
			// The keys are copied into a list first because the loop removes and re-puts entries
			// in the same map.
			java.util.List keys = new java.util.ArrayList(serviceProperties.keySet());
			java.util.Iterator i = keys.iterator();
			while (i.hasNext())
			{
				System.String key = (System.String) i.next();
				System.String prop1 = (System.String) this.serviceProperties.remove(key);
				System.String prop2 = this.getSystemProperty(key);
				if (prop2 == null)
				{
					prop2 = "";
				}
				if (!System.String.Equals(prop1, prop2))
				{
					changed = true;
				}
				this.serviceProperties.put(key, prop2);
			}

			return changed;
		}
		
		/// <summary>
		/// Installers in a fixed order; repair walks the list forward and uninstall walks it
		/// backward, so the last installer applied is the first one undone. Subclasses can override
		/// to change the set.
		/// </summary>
		public virtual java.util.ArrayList getInstallers()
		{
			java.util.ArrayList rvalue = new java.util.ArrayList();
			
			rvalue.add(lornevia.application.plugin.installer.ConfigurationInstaller.getInstance());
			rvalue.add(lornevia.application.plugin.installer.PropertyInstaller.getInstance());
			rvalue.add(lornevia.application.plugin.installer.HIPAAInstaller.getInstance());
			rvalue.add(lornevia.application.plugin.installer.ShortcutInstaller.getInstance());
			rvalue.add(lornevia.application.plugin.installer.LicenseInstaller.getInstance());
			rvalue.add(lornevia.application.plugin.installer.DbsInstaller.getInstance());
			rvalue.add(lornevia.application.plugin.installer.DcsInstaller.getInstance());
			rvalue.add(lornevia.application.plugin.installer.ServicesInstaller.getInstance());
			rvalue.add(lornevia.application.plugin.installer.HcsInstaller.getInstance());
			rvalue.add(lornevia.application.plugin.installer.PrsInstaller.getInstance());
			rvalue.add(lornevia.application.plugin.installer.DbsMonitorInstaller.getInstance());
			rvalue.add(lornevia.application.plugin.installer.CatalogInstaller.getInstance());
			
			return rvalue;
		}
		
		public virtual void  repair()
		{
			
			// A non-empty debug-install preference shows a prompt before any repair step runs.
			if (Preference.getString(java.lang.Class.FromType(typeof(Root)), BaseInstallerProperties.DEBUGINSTALL_IPROPERTY, "") != "")
			{
				SimpleForm.message(getStringResource("StartingRepair"));
			}
			
			java.util.ArrayList installers = this.getInstallers();
			
			if (installers != null)
			{
				int index;
				// Null entries are skipped, so an override may leave gaps in the list.
				for (index = 0; index < installers.size(); index++)
				{
					BaseInstaller current = (BaseInstaller) installers.get(index);
					if (current != null)
					{
						this.repair(current);
					}
				}
			}
		}
		
		public virtual void  uninstall()
		{
			
			// Same debug-install prompt as repair, with the uninstall message.
			if (Preference.getString(java.lang.Class.FromType(typeof(Root)), BaseInstallerProperties.DEBUGINSTALL_IPROPERTY, "") != "")
			{
				SimpleForm.message(getStringResource("StartingUninstall"));
			}
			
			java.util.ArrayList installers = this.getInstallers();
			
			if (installers != null)
			{
				int index;
				// Reverse order, so installers that depend on earlier ones are removed first.
				for (index = installers.size() - 1; index >= 0; index--)
				{
					BaseInstaller current = (BaseInstaller) installers.get(index);
					if (current != null)
					{
						this.uninstall(current);
					}
				}
			}
		}
		
		public virtual void  readonlyAttributeChanged(System.String name)
		{
			// Read-only attributes always reject a change with this exception.
			throw new AppIllegalStateException("Invalid attempt to change attribute [" + name + "]:  attribute is read-only.");
		}
		
		/// <summary>
		/// Wires a newly connected model into the product: fixed entries are replaced, child
		/// entries added, the application backbone is initialized, active data and cursors are set
		/// up, the model joins the data backbone, and a start audit entry is written.
		/// modelDisconnected undoes these steps in roughly reverse order.
		/// </summary>
		public virtual void  modelConnected(Pin pin)
		{
			if (pin.wire() != null)
			{
				DataSet model = (DataSet) pin.wire();
				
				model.complete(this.getTemplate(), new int[]{lornevia.application.core.interfaces.Product.Model.Child.childName});
				
				// Existing controller, information and rating entries are removed before being
				// re-added, so reconnecting a model does not leave stale or doubled entries.
				if (model.contains(lornevia.application.core.interfaces.Product.Model.controller))
				{
					model.remove(lornevia.application.core.interfaces.Product.Model.controller);
				}
				if (model.contains(lornevia.application.core.interfaces.Product.Model.information))
				{
					model.remove(lornevia.application.core.interfaces.Product.Model.information);
				}
				if (model.contains(lornevia.application.core.interfaces.Product.Model.rating))
				{
					model.remove(lornevia.application.core.interfaces.Product.Model.rating);
				}
				model.add(lornevia.application.core.interfaces.Product.Model.controller, this.getControllerDataSet());
				model.add(lornevia.application.core.interfaces.Product.Model.information, this.getInformationDataSet());
				
				// Only ratings wired now are added here; ratingConnected adds later ones itself
				// when a model exists.
				java.util.Iterator i = this.port("#RatingPort").pins().iterator();
				while (i.hasNext())
				{
					Pin p = (Pin) i.next();
					model.add(lornevia.application.core.interfaces.Product.Model.rating, (DataSet) p.wire());
				}

				// Product and session children are both stored under Model.child and told apart by
				// the "role.name" child name.
				i = this.productPortKey.port().pins().iterator();
				while (i.hasNext())
				{
					Pin p = (Pin) i.next();
					this.addChildModel(model, p);
				}

				i = this.sessionPortKey.port().pins().iterator();
				while (i.hasNext())
				{
					Pin p = (Pin) i.next();
					this.addChildModel(model, p);
				}
				
				model.setAspect((lornevia.data.model.Context) ContextBroker.bindToObject("#ImagingContext"), lornevia.application.core.interfaces.Product.Model.Aspects.product, this);
				
				// The backbone is created once and stored as the shared instance, so later
				// products reuse the one already there.
				Backbone aspect = ApplicationBackbone.getInstance();
				if (aspect == null)
				{
					aspect = new ApplicationBackbone();
					ApplicationBackbone.setInstance(aspect);
				}
				// backboneSink is attached only around initialize, so singletonChanged reacts to
				// singletons announced during that call and not afterwards.
				aspect.addListener(this.backboneSink);
				aspect.initialize(this);
				aspect.removeListener(this.backboneSink);
				// activeData must be set here because modelDisconnected removes its listener
				// without a null check.
				this.activeData = this.getDataContext().getSource();
				this.activeData.addListener(this.activeDataSink);
				
				this.initializeCursors();
				
				model.addListener(this.modelSink);
				
				// The model becomes a child of the application data backbone only when that
				// backbone is bound.
				if (ContextBroker.isBound("@Application.DataBackbone"))
				{
					DataBackbone dataBackbone = (DataBackbone) ContextBroker.bindToObject("@Application.DataBackbone");
					((DataSet) dataBackbone.getModel()).add(lornevia.application.core.interfaces.Product.Model.child, model);
				}
				
				System.String productStartedMessage = getStringResource("ProductStarted");
				// The resource text is a MessageFormat pattern whose three arguments are
				// identifier, name and version in that order.
				System.Object[] productStartedParams = { Result.resolveAsString(productInformation.getProductIdentifier()), Result.resolveAsString(productInformation.getProductName()), Result.resolveAsString(productInformation.getProductVersion()) };
				java.text.MessageFormat productStartedString = new java.text.MessageFormat(productStartedMessage);
				Log.getLogger("lornevia.application.HIPAA").audit(((java.text.Format) productStartedString).format((System.Object) productStartedParams));

				// Registers an image codec operation and defines a transfer syntax under the same
				// identifier string; both calls run on every model connect and must keep that
				// string identical.
				lornevia.imaging.ImageMarshaller.setOperation(
					"HDP", "2.16.840.1.113669.0.1.2", "hdpcodec");
				lornevia.data.dicom.DicomContext.defineTransferSyntax(
					"2.16.840.1.113669.0.1.2", true, false, false);

			}
		}
		
		/// <summary>
		/// Reverses modelConnected: the model leaves the data backbone, listeners are removed,
		/// child entries and the product aspect are cleared, the fixed entries are dropped, and a
		/// stop audit entry is written. The shared backbone and the cursor registration are left in
		/// place.
		/// </summary>
		public virtual void  modelDisconnected(Pin pin)
		{
			if (pin.wire() != null)
			{
				DataSet model = (DataSet) pin.wire();
				
				if (ContextBroker.isBound("@Application.DataBackbone"))
				{
					DataBackbone aspect = (DataBackbone) ContextBroker.bindToObject("@Application.DataBackbone");
					((DataSet) aspect.getModel()).remove(lornevia.application.core.interfaces.Product.Model.child, model);
				}
				
				model.removeListener(this.modelSink);
				
				this.activeData.removeListener(this.activeDataSink);
				
				java.util.Iterator i = this.productPortKey.port().pins().iterator();
				while (i.hasNext())
				{
					Pin p = (Pin) i.next();
					this.removeChildModel(model, p);
				}

				i = this.sessionPortKey.port().pins().iterator();
				while (i.hasNext())
				{
					Pin p = (Pin) i.next();
					this.removeChildModel(model, p);
				}

				model.setAspect((lornevia.data.model.Context) ContextBroker.bindToObject("#ImagingContext"), lornevia.application.core.interfaces.Product.Model.Aspects.product, null);

				model.remove(lornevia.application.core.interfaces.Product.Model.rating);
				model.remove(lornevia.application.core.interfaces.Product.Model.information);
				model.remove(lornevia.application.core.interfaces.Product.Model.controller);
				
				System.String productStopMessage = getStringResource("ProductStopped");
				System.Object[] productStopParams = { Result.resolveAsString(productInformation.getProductIdentifier()), Result.resolveAsString(productInformation.getProductName()), Result.resolveAsString(productInformation.getProductVersion()) };
				java.text.MessageFormat productStopString = new java.text.MessageFormat(productStopMessage);
				Log.getLogger("lornevia.application.HIPAA").audit(((java.text.Format) productStopString).format((System.Object) productStopParams));
			}
		}
		
		public virtual void  initializeCursors()
		{
			logger.info("Initializing Images...");
			if (!ContextBroker.isBound("@Application.Images[Deprecated]"))
			{
				logger.info("Registering image resources.");
				ResourceBundler bundler = (ResourceBundler) ContextBroker.bindToObject("#ResourceManager");
				bundler.registerResources("lornevia.application.imaging.utilities.Cursors");
				ContextBroker.supersede("@Application.Images[Deprecated]", "Complete");
			}
			else
			{
				logger.info("Image resources already registered.");
			}
		}
		
		/// <summary>
		/// Checks that every rating pin has a model rating entry whose Rating.type equals the pin
		/// name and that the counts match. For example pins "rate" and "data" against model entries
		/// "rate", "data", "data" pass the first loop but fail with 2 against 3; a missing "data"
		/// entry fails in the loop instead.
		/// </summary>
		public virtual void  ratingChanged()
		{
			java.util.Iterator i = this.port("#RatingPort").pins().iterator();
			while (i.hasNext())
			{
				Pin rating = (Pin) i.next();
				
				bool exists = false;
				if (this.getModel().contains(lornevia.application.core.interfaces.Product.Model.rating))
				{
					for (int index = 0; !exists && index < this.getModel().sizeOf(lornevia.application.core.interfaces.Product.Model.rating); index++)
					{
						DataSet rate = this.getModel().getDataSetAt(lornevia.application.core.interfaces.Product.Model.rating, index, null);
						if (rate != null && rate.getStringAt(lornevia.application.core.interfaces.Product.Model.Rating.type, 0, "") == rating.name())
						{
							exists = true;
						}
					}
				}
				
				if (!exists)
				{
					throw new AppIllegalStateException("Could not find rating [" + rating.name() + "] in model.");
				}
			}
			
			// A model without rating entries counts as zero, so having no pins and no entries
			// passes.
			int wire = this.port("#RatingPort").count();
			int model = ((!this.getModel().contains(lornevia.application.core.interfaces.Product.Model.rating))?0:this.getModel().sizeOf(lornevia.application.core.interfaces.Product.Model.rating));
			
			if (wire != model)
			{
				throw new AppIllegalStateException("Too many ratings in model.");
			}
		}
		
		public virtual void  childChanged()
		{
		}
		
		/// <summary>
		/// Seeds a newly wired controller dataset from the current getters, which read this same
		/// dataset and fall back to base values, so existing values are kept and gaps filled. The
		/// writes sit between beginUpdate and endUpdate so they are grouped, and zOrder is reset to
		/// "" so no stale front or back request is pending.
		/// </summary>
		public virtual void  controllerConnected(Pin pin)
		{
			if (pin.wire() != null)
			{
				DataSet controller = (DataSet) pin.wire();
				
				controller.addListener(this.controllerSink);
				
				controller.beginUpdate();

				System.Boolean bvalue;
				// Booleans are stored in the dataset as the strings "true" and "false"; the parse
				// only round-trips the resolved value.
				bvalue = ((System.Boolean) (Boolean.Parse(Result.resolveAsBoolean(this.getUseable()).ToString())));
				System.Boolean shown = ((System.Boolean) (Boolean.Parse(Result.resolveAsBoolean(this.getShown()).ToString())));
				
				controller.set(lornevia.application.core.interfaces.Product.Model.Controller.decorations, (System.String[]) Result.resolve(this.getDecorations()));
				controller.setAt(lornevia.application.core.interfaces.Product.Model.Controller.useable, 0, (bvalue == false)?"false":"true");
				controller.setAt(lornevia.application.core.interfaces.Product.Model.Controller.owner, 0, WindowingUtil.windowToInt(Result.resolveAsString(this.getOwner())));
				controller.set(lornevia.application.core.interfaces.Product.Model.Controller.position, (int[]) Result.resolve(this.getPosition()));
				controller.set(lornevia.application.core.interfaces.Product.Model.Controller.progress, (int[]) Result.resolve(this.getProgress()));
				controller.setAt(lornevia.application.core.interfaces.Product.Model.Controller.state, 0, Result.resolveAsString(this.getState()));
				controller.setAt(lornevia.application.core.interfaces.Product.Model.Controller.status, 0, Result.resolveAsString(this.getStatus()));
				controller.setAt(lornevia.application.core.interfaces.Product.Model.Controller.shown, 0, (shown == false)?"false":"true");
				controller.setAt(lornevia.application.core.interfaces.Product.Model.Controller.window, 0, WindowingUtil.windowToInt(Result.resolveAsString(this.getWindow())));
				controller.setAt(lornevia.application.core.interfaces.Product.Model.Controller.zOrder, 0, "");
				
				controller.endUpdate();
			}
		}
		
		/// <summary>
		/// The controller dataset is expected to stay wired for the product's lifetime, so any
		/// disconnect is treated as an error.
		/// </summary>
		public virtual void  controllerDisconnected(Pin pin)
		{
			throw new AppIllegalStateException("Controller dataset should never be disconnected.");
		}
		
		/// <summary>
		/// Returns null when the controller port is empty; most controller getters and setters
		/// dereference the result directly.
		/// </summary>
		public override DataSet getControllerDataSet()
		{
			DataSet controller = null;
			if (this.port("#ControllerPort").count() > 0)
			{
				controller = (DataSet) this.port("#ControllerPort").pin(0).wire();
			}
			return controller;
		}
		
		/// <summary>
		/// Each of these change handlers lets the base react first and then passes the freshly read
		/// value to every controller listener in registration order.
		/// </summary>
		public override void  controllerDecorationsChanged()
		{
			base.controllerDecorationsChanged();
			java.util.Iterator v = this.controllerListeners.iterator();
			while (v.hasNext())
			{
				Controller.Listener listener = (Controller.Listener) v.next();
				listener.decorationsChanged(this, (System.String[]) Result.resolve(this.getDecorations()));
			}
		}
		
		public override void  controllerUseableChanged()
		{
			base.controllerUseableChanged();
			java.util.Iterator v = this.controllerListeners.iterator();
			while (v.hasNext())
			{
				Controller.Listener listener = (Controller.Listener) v.next();
				listener.useableChanged(this, Result.resolveAsBoolean(this.getUseable()));
			}
		}
		
		public override void  controllerOwnerChanged()
		{
			base.controllerOwnerChanged();
			java.util.Iterator v = this.controllerListeners.iterator();
			while (v.hasNext())
			{
				Controller.Listener listener = (Controller.Listener) v.next();
				listener.ownerChanged(this, Result.resolveAsString(this.getOwner()));
			}
		}
		
		public override void  controllerPositionChanged()
		{
			base.controllerPositionChanged();
			java.util.Iterator v = this.controllerListeners.iterator();
			while (v.hasNext())
			{
				Controller.Listener listener = (Controller.Listener) v.next();
				listener.positionChanged(this, (int[]) Result.resolve(this.getPosition()));
			}
		}
		
		/// <summary>
		/// Unlike most of the other change handlers there is no base call here; listeners get the
		/// progress pair read back from the dataset.
		/// </summary>
		public virtual void  controllerProgressChanged()
		{
			java.util.Iterator v = this.controllerListeners.iterator();
			while (v.hasNext())
			{
				Controller.Listener listener = (Controller.Listener) v.next();
				listener.progressChanged(this, (int[]) Result.resolve(this.getProgress()));
			}
		}
		
		public override void  controllerStateChanged()
		{
			base.controllerStateChanged();
			java.util.Iterator v = this.controllerListeners.iterator();
			while (v.hasNext())
			{
				Controller.Listener listener = (Controller.Listener) v.next();
				listener.stateChanged(this, Result.resolveAsString(this.getState()));
			}
		}
		
		/// <summary>
		/// Any non-blank status, after trimming, forces useable to "false" before listeners hear of
		/// the status; for example "Loading" disables the product, while "   " leaves useable
		/// alone. Clearing the status does not set useable back to true.
		/// </summary>
		public virtual void  controllerStatusChanged()
		{
			DataSet controller = this.getControllerDataSet();
			
			if (controller.getStringAt(lornevia.application.core.interfaces.Product.Model.Controller.status, 0, "").Trim() != "")
			{
				controller.setAt(lornevia.application.core.interfaces.Product.Model.Controller.useable, 0, "false");
			}
			
			java.util.Iterator v = this.controllerListeners.iterator();
			while (v.hasNext())
			{
				Controller.Listener listener = (Controller.Listener) v.next();
				listener.statusChanged(this, Result.resolveAsString(this.getStatus()));
			}
		}
		
		public override void  controllerShownChanged()
		{
			base.controllerShownChanged();
			java.util.Iterator v = this.controllerListeners.iterator();
			while (v.hasNext())
			{
				Controller.Listener listener = (Controller.Listener) v.next();
				listener.shownChanged(this, Result.resolveAsBoolean(this.getShown()));
			}
		}
		
		public override void  controllerWindowChanged()
		{
			base.controllerWindowChanged();
			java.util.Iterator v = this.controllerListeners.iterator();
			while (v.hasNext())
			{
				Controller.Listener listener = (Controller.Listener) v.next();
				listener.windowChanged(this, Result.resolveAsString(this.getWindow()));
			}
		}
		
		/// <summary>
		/// zOrder works as a one-shot request: "front" or "back", ignoring case, is acted on and
		/// then reset to "" so the same request can be made again. The "" written by the reset, and
		/// any other value, matches neither branch, so the reset does not trigger a second round.
		/// </summary>
		public virtual void  controllerZOrderChanged()
		{
			DataSet controller = this.getControllerDataSet();
			System.String zOrder = controller.getStringAt(lornevia.application.core.interfaces.Product.Model.Controller.zOrder, 0, "");
			
			bool sentToBack = System.String.Equals(zOrder, "back", StringComparison.OrdinalIgnoreCase);
			bool broughtToFront = System.String.Equals(zOrder, "front", StringComparison.OrdinalIgnoreCase);
			
			if ((sentToBack || broughtToFront))
			{
				base.controllerZOrderChanged(broughtToFront);
				if (!System.String.Equals(zOrder, "", StringComparison.OrdinalIgnoreCase))
				{
					controller.setAt(lornevia.application.core.interfaces.Product.Model.Controller.zOrder, 0, "");
				}
				java.util.Iterator v = this.controllerListeners.iterator();
				while (v.hasNext())
				{
					Controller.Listener listener = (Controller.Listener) v.next();
					if (sentToBack)
					{
						listener.sentToBack(this);
					}
					else
					{
						listener.broughtToFront(this);
					}
				}
			}
		}
		
		/// <summary>
		/// Writes only when the state differs, so repeated window events do not raise redundant
		/// controller changes.
		/// </summary>
		public override void  windowStateChanged(System.String state)
		{
			DataSet controller = this.getControllerDataSet();
			if (state != controller.getStringAt(lornevia.application.core.interfaces.Product.Model.Controller.state, 0, ""))
			{
				controller.setAt(lornevia.application.core.interfaces.Product.Model.Controller.state, 0, state);
			}
		}
		
		/// <summary>
		/// Fills a newly wired information dataset; each getter already reads this dataset first
		/// and falls back to productInformation, so existing values are kept and missing ones
		/// filled. informationSink is attached only after the writes, so they are not reported to
		/// it.
		/// </summary>
		public virtual void  informationConnected(Pin pin)
		{
			if (pin.wire() != null)
			{
				DataSet information = (DataSet) pin.wire();
				information.setAt(lornevia.application.core.interfaces.Product.Model.Information.companyName, 0, Result.resolveAsString(this.getCompanyName()));
				information.setAt(lornevia.application.core.interfaces.Product.Model.Information.companyPhone, 0, Result.resolveAsString(this.getCompanyPhone()));
				information.setAt(lornevia.application.core.interfaces.Product.Model.Information.companyURL, 0, Result.resolveAsString(this.getCompanyURL()));
				information.setAt(lornevia.application.core.interfaces.Product.Model.Information.productFamily, 0, Result.resolveAsString(this.getProductFamily()));
				information.setAt(lornevia.application.core.interfaces.Product.Model.Information.productIdentifier, 0, Result.resolveAsString(this.getProductIdentifier()));
				information.setAt(lornevia.application.core.interfaces.Product.Model.Information.productName, 0, Result.resolveAsString(this.getProductName()));
				information.setAt(lornevia.application.core.interfaces.Product.Model.Information.productDescription, 0, Result.resolveAsString(this.getProductDescription()));
				information.setAt(lornevia.application.core.interfaces.Product.Model.Information.productVersion, 0, Result.resolveAsString(this.getProductVersion()));
				information.setAt(lornevia.application.core.interfaces.Product.Model.Information.productLocation, 0, Result.resolveAsString(this.getProductLocation()));
				information.setAt(lornevia.application.core.interfaces.Product.Model.Information.productClass, 0, Result.resolveAsString(this.getProductClass()));
				information.setAt(lornevia.application.core.interfaces.Product.Model.Information.productIcon, 0, Result.resolveAsString(this.getProductIcon()));
				information.setAt(lornevia.application.core.interfaces.Product.Model.Information.productContainer, 0, Result.resolveAsString(this.getProductContainer()));
				information.setAt(lornevia.application.core.interfaces.Product.Model.Information.productArguments, 0, Result.resolveAsString(this.getProductArguments()));
				information.setAt(lornevia.application.core.interfaces.Product.Model.Information.productRemote, 0, Result.resolveAsString(this.getProductRemote()));
				information.setAt(lornevia.application.core.interfaces.Product.Model.Information.platformVersions, 0, Result.resolveAsString(this.getPlatformVersions()));
				
				information.addListener(this.informationSink);
			}
		}
		
		public virtual void  informationDisconnected(Pin pin)
		{
			// The information dataset is expected to stay wired, so any disconnect is treated as
			// an error.
			throw new AppIllegalStateException("Information dataset should never be disconnected.");
		}
		
		/// <summary>
		/// Returns null when the information port is empty; getInformationDataSetValue handles that
		/// case.
		/// </summary>
		public virtual DataSet getInformationDataSet()
		{
			DataSet information = null;
			if (this.port("#InformationPort").count() > 0)
			{
				information = (DataSet) this.port("#InformationPort").pin(0).wire();
			}
			return information;
		}
		
		/// <summary>
		/// Returns def when no information dataset is wired, and also when the dataset has no value
		/// for the tag.
		/// </summary>
		public virtual System.String getInformationDataSetValue(int tag, System.String def)
		{
			System.String rvalue = def;
			if (this.getInformationDataSet() != null)
			{
				rvalue = this.getInformationDataSet().getStringAt(tag, 0, def);
			}
			return rvalue;
		}
		
		/// <summary>
		/// Builds "&lt;product location&gt;/license/&lt;product identifier&gt;", for example
		/// "C:/App" and "viewer" give "C:/App/license/viewer".
		/// </summary>
		public virtual System.String getDefaultLicenseLocation()
		{
			System.String loc = Result.resolveAsString(this.getProductLocation()) + "/license/" + Result.resolveAsString(getProductIdentifier());
			return loc;
		}
		
		public virtual void  licenseLocationChanged()
		{
		}
		
		/// <summary>
		/// Creates the license service once and caches it. The context carries location, user,
		/// host, feature, type, server code and product and company details taken from the local
		/// context and the information getters; the server code comes from LicenseFactory and falls
		/// back to getLicenseCode when that throws.
		/// </summary>
		public virtual LicenseService getLicenseService()
		{
			ProductBase thiz = this;
			
			if (this.licenseService == null)
			{
				System.String lictype = getLicenseType();
				Context licctx = new Context();
				
				System.String machineName, serverCode;
				try
				{
					machineName = Result.resolveAsString(this.context.get("Machine.Name"));
					serverCode = LicenseFactory.instance().getServerCode(lictype, machineName);
				}
				catch (System.Exception)
				{
					serverCode = this.getLicenseCode();
				}
				
				System.String userId = Result.resolveAsString(this.context.get("User.Id"));
				System.String hostId = Result.resolveAsString(this.context.get("Machine.Name"));
				System.String productName = Result.resolveAsString(this.getProductName());
				System.String productFamily = Result.resolveAsString(this.getProductFamily());
				System.String companyName = Result.resolveAsString(this.getCompanyName());
				System.String companyPhone = Result.resolveAsString(this.getCompanyPhone());
				System.String companyURL = Result.resolveAsString(this.getCompanyURL());
				
				licctx.put("License.LocalLocation", getLicenseLocation());
				licctx.put("License.UserId", userId);
				licctx.put("License.HostId", hostId);
				licctx.put("License.Feature", this.getLicenseIdentifier());
				licctx.put("License.Type", lictype);
				licctx.put("License.ServerCode", serverCode);
				licctx.put("License.ProductName", productName);
				licctx.put("License.ProductFamily", productFamily);
				licctx.put("License.CompanyName", companyName);
				licctx.put("License.CompanyPhone", companyPhone);
				licctx.put("License.CompanyURL", companyURL);
				
				System.String[] iapFeatureIds = getIAPLicenseIdentifiers();
				System.String[] requiredFeatureIds = this.getRequiredLicenseIdentifiers();
				System.String[] optionalFeatureIds = this.getOptionalLicenseIdentifiers();
				System.String requires = "";
				System.String optionals = "";
				// Feature lists are joined with ';' and no leading separator, so ["a","b"] becomes
				// "a;b".
				for (int index = 0; index < requiredFeatureIds.Length; index++)
				{
					requires = requires + ((requires.Length > 0)?";":"");
					requires = requires + requiredFeatureIds[index];
				}
				for (int index = 0; index < optionalFeatureIds.Length; index++)
				{
					optionals = optionals + ((optionals.Length > 0)?";":"");
					optionals = optionals + optionalFeatureIds[index];
				}
				
				// When no required or optional features are given, the product's own identifier
				// and then each IAP identifier become the required list; for example identifier
				// "A" with IAPs ["B","C"] gives "A;B;C", and identifier "" with IAP ["B"] gives
				// "B".
				if ((requires.Length == 0) && (optionals.Length == 0))
				{
					requires = requires + getLicenseIdentifier();
					for (int index = 0; index < iapFeatureIds.Length; index++)
					{
						requires = requires + ((requires.Length > 0)?";":"");
						requires = requires + iapFeatureIds[index];
					}
				}
				
				// Empty lists are left out of the context instead of stored as "".
				if (requires.Length > 0)
				{
					licctx.put("License.RequiredFeatures", requires);
				}
				if (optionals.Length > 0)
				{
					licctx.put("License.OptionalFeatures", optionals);
				}
				
				// A company e-mail entry is added only when the company name starts with a fixed
				// prefix, compared in lower case.
				if (companyName.ToLower().StartsWith("talvetro"))
				{
					licctx.put("License.CompanyEmail", "LicenseRequest@talvetro.example");
				}
				
				this.licenseService = thiz.getLicenseService(licctx);
			}
			return this.licenseService;
		}
		
		/// <summary>
		/// Asks getService for a "LicenseService" matching the context; when none comes back a
		/// local ProductLicense is created, given this host and the context, and recorded in
		/// existingServices as a weak reference keyed by name and a copy of the context.
		/// </summary>
		private LicenseService getLicenseService(Context context)
		{
			LicenseService rvalue = (LicenseService) Result.resolve(this.getService("LicenseService", context));
			if (rvalue == null)
			{
				rvalue = new ProductLicense();
				if (rvalue == null)
				{
					rvalue = null;
					return rvalue;
				}
				((Service) rvalue).setHost(this);
				((Service) rvalue).setContext(context);
				ServiceKey key = new ServiceKey("LicenseService", context);
				this.existingServices.put(key, new java.lang.@ref.WeakReference(rvalue));
			}
			return rvalue;
		}
		
		/// <summary>
		/// An empty license identifier, the default, marks a product that needs no license;
		/// licenseValidate and checkoutLicense then skip the product's own license.
		/// </summary>
		public bool isUnlicensed()
		{
			return this.getLicenseIdentifier() == "";
		}
		
		/// <summary>
		/// Builds the request data and asks the service for a license. The type comes from
		/// userData[0] when non-empty, else the service context's License.Type, else "ELM"; an
		/// empty server code becomes "none". For example type "ELM" with no code sends &lt;data
		/// type="ELM"&gt;&lt;server_code&gt;&lt;![CDATA[none]]&gt;&lt;/server_code&gt;&lt;/data&gt;.
		/// Any exception is swallowed and "License.Null" returned.
		/// </summary>
		public virtual System.String licenseRequest(System.String feature, System.String[] userData)
		{
			System.String rvalue = "License.Null";
			try
			{
				LicenseService service = this.getLicenseService();
				if (service != null)
				{
					lornevia.c4.Context ctx = (lornevia.c4.Context) Result.resolve(((Service) service).getContext());
					System.String licType = "";
					if (userData != null && userData[0] != null && userData[0] != "")
					{
						licType = userData[0];
					}
					else
					{
						licType = Result.resolveAsString(ctx.get("License.Type"));
					}
					if (licType == null || licType == "")
					{
						// default license type
						licType = "ELM";
					}
					System.String serverCode = Result.resolveAsString(ctx.get("License.ServerCode"));
					if (serverCode == null || serverCode == "")
					{
						serverCode = "none";
					}
					System.String licData = "<data type=\"" + licType + "\">" + "<server_code><![CDATA[" + serverCode + "]]></server_code>" + "</data>";
					
					rvalue = Result.resolveAsString(service.requestLicense(feature, licData));
				}
			}
			catch (System.Exception)
			{
			}
			return rvalue;
		}
		
		/// <summary>
		/// Returns null when creation throws; licenseValidate then rejects the null license.
		/// </summary>
		public virtual License licenseCreate(System.String xmlLicenseString, System.String type)
		{
			License rvalue = null;
			try
			{
				rvalue = LicenseFactory.instance().createLicense(xmlLicenseString, type);
			}
			catch (System.Exception)
			{
			}
			return rvalue;
		}
		
		/// <summary>
		/// Unlicensed products pass without checks; otherwise the license must exist and cover
		/// getLicenseIdentifier or an IllegalStateException is thrown, and an accepted license is
		/// cast to CLicense and reset.
		/// </summary>
		public virtual void  licenseValidate(License license)
		{
			if (isUnlicensed())
			{
				return ;
			}
			if (license == null || (!license.isLicensed(this.getLicenseIdentifier())))
			{
				throw new java.lang.IllegalStateException("License is invalid");
			}
			
			CLicense licSrc = (CLicense) license;
			licSrc.reset();
		}
		
		/// <summary>
		/// Schedules one renewal task for a held license of a licensed product, at three quarters
		/// of its timeout converted to milliseconds; for example a 600 s timeout gives 450 s, that
		/// is 450000 ms, passed as both numeric arguments. A negative timeout schedules nothing.
		/// </summary>
		public virtual void  licenseStartRenewTimer()
		{
			if (this.licenseRenewTask == null)
			{
				if (this.productLicense != null && (!isUnlicensed()))
				{
					double seconds = this.productLicense.getTimeoutSeconds();
					if (seconds >= 0)
					{
						// renew a bit more frequently than at timeout point
						seconds = seconds * 0.75;
						
						seconds = seconds * 1000;
						this.licenseRenewTask = this.postmaster.post(new LicenseRenewer(this), (int) seconds, (int) seconds);
					}
				}
			}
		}
		
		/// <summary>
		/// Cancels and forgets the task so licenseStartRenewTimer can schedule a new one.
		/// </summary>
		public virtual void  licenseStopRenewTimer()
		{
			if (this.licenseRenewTask != null)
			{
				this.licenseRenewTask.cancel();
				this.licenseRenewTask = null;
			}
		}
		
		public License getLicense()
		{
			return this.productLicense;
		}
		
		/// <summary>
		/// Registers each new data wire in the data context under a generated id, reusing the id
		/// for a wire seen before, then updates the "data" rating and loads the data by that id.
		/// The finally block tells product listeners about string wires even when registering or
		/// loading throws.
		/// </summary>
		public virtual void  dataConnected(Pin pin)
		{
			if (pin.wire() != null)
			{
				try
				{
					if (!this.dataMap.containsKey(pin.wire()))
					{
						System.String id = "data_" + pin.name() + "_" + (dataId++);
						this.dataMap.put(pin.wire(), id);
						this.getDataContext().addData(id, pin.wire(), false);
					}
					
					this.updateRating("data");
					this.getDataContext().loadData((System.String) this.dataMap.get(pin.wire()));
				}
				finally
				{
					if (pin.wire() is System.String)
					{
						java.util.Iterator v = this.productListeners.iterator();
						while (v.hasNext())
						{
							Product.Listener listener = (Product.Listener) v.next();
							listener.usedDataChanged(this, pin.name(), (System.String) pin.wire());
						}
					}
				}
			}
		}
		
		/// <summary>
		/// Attaches ratingSink and adds the rating to the model when one exists. The pin named
		/// "rate" fills rating[0]; any other name fills rating[1] and refreshes the active data.
		/// </summary>
		public virtual void  ratingConnected(Pin pin)
		{
			if (pin.wire() != null)
			{
				DataSet rating = (DataSet) pin.wire();
				
				rating.addListener(this.ratingSink);
				if (this.getModel() != null)
				{
					this.getModel().add(lornevia.application.core.interfaces.Product.Model.rating, rating);
				}
				
				if (pin.name() == "rate")
				{
					this.rating[0] = new RatingDataSet(rating);
				}
				else
				{
					this.rating[1] = new RatingDataSet(rating);
					this.updateActiveData();
				}
			}
		}
		
		/// <summary>
		/// Mirror of ratingConnected: the model entry and listener are removed, and clearing
		/// rating[1] also refreshes the active data.
		/// </summary>
		public virtual void  ratingDisconnected(Pin pin)
		{
			if (pin.wire() != null)
			{
				DataSet rating = (DataSet) pin.wire();
				
				if (this.getModel() != null)
				{
					this.getModel().remove(lornevia.application.core.interfaces.Product.Model.rating, rating);
				}
				rating.removeListener(this.ratingSink);
				
				if (pin.name() == "rate")
				{
					this.rating[0] = null;
				}
				else
				{
					this.rating[1] = null;
					this.updateActiveData();
				}
			}
		}

		/// <summary>
		/// Only a change to the dataset on the "data" rating pin affects the active data.
		/// </summary>
		public virtual void  ratingAcceptedChanged(DataSet rating)
		{
			if (this.port("#RatingPort").contains("data") && this.port("#RatingPort").pin("data").wire() == rating)
			{
				this.updateActiveData();
			}
		}
		
		public virtual void  updateActiveData()
		{
			// oldSchool picks which update path runs.
			if (this.oldSchool)
			{
				this.updateActiveDataOldSchool();
			}
			else
			{
				this.updateActiveDataNewSchool();
			}
		}
		
		public virtual void  activeDataChanged()
		{
		}
		
		/// <summary>
		/// Detects a host change by comparing with the "#Host" moniker (set to this product in
		/// bootstrapConfiguration), rebuilds the local context from the new host, reloads
		/// preferences only when the host really changed, listens to the host and tells product
		/// listeners. An existing license service is then dropped with the license, XML and renew
		/// timer and rebuilt for the new host's user and machine; the license itself is not checked
		/// out again here.
		/// </summary>
		public virtual void  hostConnected(Pin pin)
		{
			if (pin.wire() != null)
			{
				Host host = (Host) pin.wire();
				bool hostChanged = false;
				if (MonikerMgr.Get("#Host") != host)
				{
					hostChanged = true;
				}
				MonikerMgr.Set("#Host", host);
				hostContextChanged();
				if (hostChanged)
				{
					initializePreferences();
				}
				host.addListener(this.hostListener);
				
				java.util.Iterator v = this.productListeners.iterator();
				while (v.hasNext())
				{
					Product.Listener listener = (Product.Listener) v.next();
					listener.hostChanged(this, (Host) Result.resolve(this.getHost()));
				}
				
				if (this.licenseService != null)
				{
					this.licenseService = null;
					this.productLicense = null;
					this.xmlLicenseString = null;
					this.licenseStopRenewTimer();
					this.getLicenseService();
				}
			}
		}
		
		/// <summary>
		/// Clears the "#Host" moniker only if it still names this host, refreshes the local
		/// context, stops listening and tells product listeners the host is now null. When a
		/// license service exists, licenseRelease gets the held XML, the service is dropped and
		/// renewal stops; productLicense itself is kept.
		/// </summary>
		public virtual void  hostDisconnected(Pin pin)
		{
			if (pin.wire() != null)
			{
				Host host = (Host) pin.wire();
				if (MonikerMgr.Get("#Host") == host)
				{
					MonikerMgr.Set("#Host", null);
				}
				hostContextChanged();
				host.removeListener(this.hostListener);
				
				java.util.Iterator v = this.productListeners.iterator();
				while (v.hasNext())
				{
					Product.Listener listener = (Product.Listener) v.next();
					listener.hostChanged(this, null);
				}
				
				if (this.licenseService != null)
				{
					licenseRelease(this.xmlLicenseString);
					
					this.licenseService = null;
					this.licenseStopRenewTimer();
				}
			}
		}
		
		/// <summary>
		/// The child entry is added before listeners hear of the new product, so they already find
		/// it in the model.
		/// </summary>
		public virtual void  productConnected(Pin pin)
		{
			if (pin.wire() != null)
			{
				this.addChildModel(this.getModel(), pin);
				
				java.util.Iterator v = this.productListeners.iterator();
				while (v.hasNext())
				{
					Product.Listener listener = (Product.Listener) v.next();
					listener.productsChanged(this, (Product) pin.wire(), true);
				}
			}
		}
		
		/// <summary>
		/// The child entry is removed before listeners hear that the product left.
		/// </summary>
		public virtual void  productDisconnected(Pin pin)
		{
			if (pin.wire() != null)
			{
				this.removeChildModel(this.getModel(), pin);
				
				java.util.Iterator v = this.productListeners.iterator();
				while (v.hasNext())
				{
					Product.Listener listener = (Product.Listener) v.next();
					listener.productsChanged(this, (Product) pin.wire(), false);
				}
			}
		}
		
		/// <summary>
		/// Matches by object identity and returns the first pin whose wire is the product, or null
		/// if none.
		/// </summary>
		public virtual Pin getProductPin(System.Object product)
		{
			Pin productPin = null;
			java.util.Iterator i = this.productPortKey.port().pins().iterator();
			while (i.hasNext())
			{
				Pin p = (Pin) i.next();
				if (p.wire() == product)
				{
					productPin = p;
					break;
				}
			}
			return productPin;
		}
		
		/// <summary>
		/// The pin name doubles as the session id passed to session listeners.
		/// </summary>
		public virtual void  sessionConnected(Pin pin)
		{
			if (pin.wire() != null)
			{
				this.addChildModel(this.getModel(), pin);
				this.fireSessionChanged(pin.name(), true);
			}
		}
		
		public virtual void  sessionDisconnected(Pin pin)
		{
			if (pin.wire() != null)
			{
				this.removeChildModel(this.getModel(), pin);
				this.fireSessionChanged(pin.name(), false);
			}
		}
		
		/// <summary>
		/// Also called by PrimarySessionSink, so a secondary session relays the primary's session
		/// events to its own listeners.
		/// </summary>
		public virtual void  fireSessionChanged(System.String id, bool added)
		{
			java.util.Iterator v = this.sessionListeners.iterator();
			while (v.hasNext())
			{
				Session.Listener listener = (Session.Listener) v.next();
				listener.sessionChanged(this, id, added);
			}
		}
		
		/// <summary>
		/// Same identity search as getProductPin, over the session port.
		/// </summary>
		public virtual Pin getSessionPin(System.Object product)
		{
			Pin sessionPin = null;
			java.util.Iterator i = this.sessionPortKey.port().pins().iterator();
			while (i.hasNext())
			{
				Pin p = (Pin) i.next();
				if (p.wire() == product)
				{
					sessionPin = p;
					break;
				}
			}
			return sessionPin;
		}
		
		/// <summary>
		/// Adds a child entry for the wired object under the name "role.name". A full actor
		/// supplies its own model and gets childModelPortSink on its model port, so later model
		/// changes update the entry; any other object gets a placeholder dataset with a notice
		/// text. A full actor without a model yet adds nothing now, and a null parent model adds
		/// nothing.
		/// </summary>
		public virtual void  addChildModel(DataSet model, Pin pin)
		{
			if (model != null)
			{
				DataSet data = null;
				Actor actor = this.getFullActor(pin.wire());
				if (actor != null)
				{
					data = actor.getModel();
					((Portal) actor).port("#ModelPort").addListener(this.childModelPortSink);
				}
				else
				{
					data = ContextBroker.infospace().createDataSet(lornevia.application.core.interfaces.Product.Model.Child.Name);
					data.setAt(lornevia.data.Config.value, 0, "Product is not a full Actor.");
				}
				
				if (data != null)
				{
					data.setAt(lornevia.application.core.interfaces.Product.Model.Child.childName, 0, this.childName(pin));
					model.add(lornevia.application.core.interfaces.Product.Model.child, data);
				}
			}
		}

		/// <summary>
		/// Removes the first child entry whose childName equals the pin's "role.name" and stops
		/// listening to a full actor's model port; both steps are skipped when the model is null or
		/// has no child entries.
		/// </summary>
		public virtual void  removeChildModel(DataSet model, Pin pin)
		{
			if ((model != null) && model.contains(lornevia.application.core.interfaces.Product.Model.child))
			{
				DataSet data = null;
				SequenceAttribute list = (SequenceAttribute) model.get(lornevia.application.core.interfaces.Product.Model.child);
				java.util.Iterator i = list.iterator();
				while (i.hasNext())
				{
					DataSet set = (DataSet) i.next();
					if (this.childName(pin) == set.getStringAt(lornevia.application.core.interfaces.Product.Model.Child.childName, 0, ""))
					{
						data = set;
						break;
					}
				}
				
				if (data != null)
				{
					model.remove(lornevia.application.core.interfaces.Product.Model.child, data);
				}
				
				Actor actor = this.getFullActor(pin.wire());
				if (actor != null)
				{
					((Portal) actor).port("#ModelPort").removeListener(this.childModelPortSink);
				}
			}
		}
		
		/// <summary>
		/// The pin belongs to a child actor's model port, so its owning actor is looked up among
		/// product pins first and then session pins to find the name for the new entry.
		/// </summary>
		public virtual void  childModelConnected(Pin pin)
		{
			Actor actor = (Actor) pin.port().actor;
			
			Pin productPin = this.getProductPin(actor);
			if (productPin == null)
			{
				productPin = this.getSessionPin(actor);
			}
			
			this.addChildModel(this.getModel(), productPin);
		}
		
		/// <summary>
		/// Same lookup as childModelConnected, then the entry is removed.
		/// </summary>
		public virtual void  childModelDisconnected(Pin pin)
		{
			Actor actor = (Actor) pin.port().actor;
			
			Pin productPin = this.getProductPin(actor);
			if (productPin == null)
			{
				productPin = this.getSessionPin(actor);
			}
			
			this.removeChildModel(this.getModel(), productPin);
		}
		
		/// <summary>
		/// Joins the port role and pin name, so a pin "viewer" on a port with role "#ProductPort"
		/// gives "#ProductPort.viewer".
		/// </summary>
		private System.String childName(Pin pin)
		{
			System.String role = pin.port().role() + "." + pin.name();
			return role;
		}
		
		/// <summary>
		/// An object counts as a full actor only if it is both an Actor and a Portal and has a
		/// "#ModelPort"; otherwise null.
		/// </summary>
		private Actor getFullActor(System.Object o)
		{
			Actor rvalue = null;
			if (o is Actor && o is Portal && ((Portal) o).containsPort("#ModelPort"))
			{
				rvalue = (Actor) o;
			}
			return rvalue;
		}
		
		/// <summary>
		/// Moves primarySessionListener from the old primary to the new one; a product that is its
		/// own primary never listens to itself, and setting the same value again does nothing.
		/// </summary>
		public virtual void  setPrimarySession(Product session)
		{
			if (this.primarySession != session)
			{
				if (this.primarySession != null && this.primarySession != this)
				{
					((Session) this.primarySession).removeListener(this.primarySessionListener);
				}
				
				this.primarySession = session;
				
				if (this.primarySession != null && this.primarySession != this)
				{
					((Session) this.primarySession).addListener(this.primarySessionListener);
				}
			}
		}
		
		/// <summary>
		/// True only when primarySession is this object; null or another product gives false.
		/// </summary>
		public virtual bool isPrimarySession()
		{
			return (this == this.primarySession);
		}
		
		/// <summary>
		/// Called through BackboneSink while the backbone initializes. A new logger replaces the
		/// cached one; a splash screen opens only with the "fullUI" decoration and closes at once
		/// if a main window is already bound; a new main window closes a bound splash screen. It
		/// returns true for every singleton.
		/// </summary>
		public virtual bool singletonChanged(System.String singleton)
		{
			System.Object obj = ContextBroker.bindToObject(singleton);
			
			if (singleton == "@Application.Logger")
			{
				logger = Log.getLogger(this);
			}
			else if (singleton == "@Application.SplashScreen")
			{
				if (Result.resolveAsBoolean(this.hasDecoration("fullUI")))
				{
					SplashScreenBasic splashScreen = (SplashScreenBasic) ContextBroker.bindToObject("@Application.SplashScreen");
					splashScreen.open();
					if (ContextBroker.isBound("@Application.MainWindow"))
					{
						MainWindow mainWindow = (MainWindow) ContextBroker.bindToObject("@Application.MainWindow");
						splashScreen.close(mainWindow);
					}
				}
			}
			else if (singleton == "@Application.MainWindow")
			{
				MainWindow mainWindow = (MainWindow) obj;
				if (ContextBroker.isBound("@Application.SplashScreen"))
				{
					SplashScreenBasic splashScreen = (SplashScreenBasic) ContextBroker.bindToObject("@Application.SplashScreen");
					splashScreen.close(mainWindow);
				}
			}
			
			return true;
		}
		
		/// <summary>
		/// For each IAP identifier the server type chooses the preference class and the identifier
		/// prefix chooses the preference key; identifiers with no matching prefix are skipped. For
		/// example server PrS with "pr.3d 1.0" gives key "pr3d.license.key". The options string is
		/// threaded through each update and returned.
		/// </summary>
		public virtual System.String iapServerStarting(IAPMgr.Server server, System.String options)
		{
			System.String[] IDs = this.getIAPLicenseIdentifiers();
			for (int i = 0; i < IDs.Length; i++)
			{
				System.String id = IDs[i];
				java.lang.Class klass = null;
				System.String key = null;
				if (server == IAPMgr.Server.DbS)
				{
					klass = java.lang.Class.FromType(typeof(lornevia.toolkit.database.DatabaseConnection));
					if (id.StartsWith("db.base"))
					{
						key = "dbbase.license.key";
					}
					else if (id.StartsWith("db.vsfile"))
					{
						key = "dbvsfile.license.key";
					}
				}
				else if (server == IAPMgr.Server.DcS)
				{
					klass = java.lang.Class.FromType(typeof(lornevia.toolkit.dicom.DicomConnection));
					if (id.StartsWith("dc.base"))
					{
						key = "dcbase.license.key";
					}
				}
				else if (server == IAPMgr.Server.HcS)
				{
					klass = java.lang.Class.FromType(typeof(lornevia.toolkit.hardcopy.HardcopyConnection));
					if (id.StartsWith("hc.base"))
					{
						key = "hcbase.license.key";
					}
				}
				else if (server == IAPMgr.Server.PrS)
				{
					klass = java.lang.Class.FromType(typeof(lornevia.toolkit.imaging.ImagingConnection));
					if (id.StartsWith("pr.base"))
					{
						key = "prbase.license.key";
					}
					else if (id.StartsWith("pr.3d"))
					{
						key = "pr3d.license.key";
					}
					else if (id.StartsWith("pr.seg3"))
					{
						key = "prseg3.license.key";
					}
				}
				
				if (key != null)
				{
					options = this.setInMemoryIapLicense(id, klass, key, options);
				}
			}
			
			return options;
		}
		
		/// <summary>
		/// Fetches the ELM key for the feature; when non-empty, stores "id key" as a system
		/// property under the class's preference path, hands the key to the license provider and
		/// rewrites each -lickey "id ..." in options to the new key, or appends one. For example -x
		/// -lickey "pr.base OLD" with key NEW becomes -x -lickey "pr.base NEW". On an exception the
		/// error is logged and options are returned as modified so far.
		/// </summary>
		public virtual System.String setInMemoryIapLicense(System.String id, java.lang.Class klass, System.String pref, System.String options)
		{
			System.String rvalue = options;
			try
			{
				System.String lic = this.getELMLicenseKey(id);
				if (lic != null && lic != "")
				{
					System.String entry = id + " " + lic;
					Platform.setSystemProperty(Preference.path(klass, pref), entry);
					Provider provider = (Provider) ContextBroker.bindToObject("#LicenseProvider");
					provider.setLicenseKey(id, lic);
					if (rvalue != null)
					{
						bool found = false;
						System.String tok = "-lickey \"" + id + " ";
						int foundat = rvalue.IndexOf(tok, 0);
						while (foundat >= 0)
						{
							int rembeg = foundat + (tok).Length;
							
							System.String exist = rvalue.Substring(rembeg, (rvalue.IndexOf('\"', rembeg)) - rembeg);
							rvalue = StringUtil.replace(rvalue, tok + exist, tok + lic);
							found = true;
							foundat = rvalue.IndexOf(tok, foundat + 1);
						}
						if (!found)
						{
							rvalue = rvalue + " -lickey \"" + entry + "\"";
						}
					}
				}
			}
			catch (System.Exception e)
			{
				logger.error("Could not retrieve in memory license for [" + id + "] (" + e.Message + ").");
			}
			return rvalue;
		}
		
		/// <summary>
		/// Moves the listener off the old host context, empties the local context and, when a host
		/// with a context is wired, replays every host attribute through
		/// hostContextAttributeChanged so User.Id side effects run; with no host the local context
		/// stays empty.
		/// </summary>
		public virtual void  hostContextChanged()
		{
			if (this.hostContext != null)
			{
				this.hostContext.removeListener(this.hostContextListener);
			}
			if (this.context != null)
			{
				this.context.clear();
			}
			
			Host host = (Host) Result.resolve(this.getHost());
			this.hostContext = (host != null)?(lornevia.c4.Context) Result.resolve(host.getContext()):null;
			if (this.hostContext != null)
			{
				this.hostContext.addListener(this.hostContextListener);
				System.String[] attributes = (System.String[]) Result.resolve(this.hostContext.attributes());
				for (int i = 0; i < attributes.Length; i++)
				{
					if (this.context != null)
					{
						this.hostContextAttributeChanged(attributes[i], Result.resolveAsString(this.hostContext.get(attributes[i])));
					}
				}
			}
		}
		
		/// <summary>
		/// The value is stored before the User.Id check, so initializePreferences already sees the
		/// new user; only an exact ordinal "User.Id" match reloads preferences and sets the logging
		/// user name property.
		/// </summary>
		public virtual void  hostContextAttributeChanged(System.String attribute, System.String value)
		{
			this.context.put(attribute, value);
			if (attribute != null && (attribute).Length > 0 && String.CompareOrdinal(attribute, "User.Id") == 0)
			{
				this.initializePreferences();
				Platform.setSystemProperty("lornevia/application/LoggingUserName", value);
			}
		}
		
		/// <summary>
		/// Joins family and name after trimming, dropping the name when it equals the family and
		/// falling back to the identifier when both are blank. For example "Suite" and "Viewer"
		/// give "Suite Viewer", while "Viewer" and "Viewer" give "Viewer " with the trailing space.
		/// </summary>
		public virtual System.String getName()
		{
			System.String rvalue = "";
			
			System.String family = Result.resolveAsString(this.getProductFamily()).Trim();
			System.String name = Result.resolveAsString(this.getProductName()).Trim();
			if (family != "")
			{
				rvalue = rvalue + family;
				rvalue = rvalue + " ";
			}
			if (name != "" && name != family)
			{
				rvalue = rvalue + name;
			}
			if (rvalue == "")
			{
				rvalue = rvalue + Result.resolveAsString(this.getProductIdentifier()).Trim();
			}
			
			return rvalue;
		}

		public virtual DataContext getDataContext()
		{
			if (this.dataContext == null)
			{
				this.dataContext = new DataContext();
			}
			return this.dataContext;
		}
		
		/// <summary>
		/// Returning "" marks the product as unlicensed; licensed subclasses override this.
		/// </summary>
		public virtual System.String getLicenseIdentifier()
		{
			return "";
		}

		/// <summary>
		/// Server code used when LicenseFactory cannot supply one.
		/// </summary>
		public virtual System.String getLicenseCode()
		{
			return "None";
		}
		
		public virtual System.String[] getIAPLicenseIdentifiers()
		{
			return lornevia.application.plugin.ProductBasePlatform.EMPTY_STRING_LIST;
		}
		
		public virtual System.String[] getRequiredLicenseIdentifiers()
		{
			return lornevia.application.plugin.ProductBasePlatform.EMPTY_STRING_LIST;
		}

		public virtual System.String[] getOptionalLicenseIdentifiers()
		{
			return lornevia.application.plugin.ProductBasePlatform.EMPTY_STRING_LIST;
		}

		/// <summary>
		/// Reads "LicenseType" under the runtime class's preference path, defaulting to "ELM".
		/// </summary>
		public virtual System.String getLicenseType()
		{
			return Preference.getString(java.lang.Class.FromType(this.GetType()), "LicenseType", "ELM");
		}

		/// <summary>
		/// True when a valid license is held; otherwise whatever licenseAvailable reports.
		/// </summary>
		public virtual System.Boolean getLicensed()
		{
			System.Boolean rvalue = false;
			
			if (this.hasLicense())
			{
				rvalue = true;
			}
			else
			{
				rvalue = this.licenseAvailable();
			}
			
			return rvalue;
		}
		
		/// <summary>
		/// True only when a license is held and it reports itself valid.
		/// </summary>
		public bool hasLicense()
		{
			int _bvalue;
			_bvalue = ((this.productLicense != null) && this.productLicense.isValid())?1:0;
			bool rvalue = _bvalue != 0;
			
			return rvalue;
		}

		/// <summary>
		/// For a licensed product, requests, creates and validates a license of the configured
		/// type, stores it with its XML and starts renewal; if validation throws, the previously
		/// held license and XML stay. Whether or not the product is licensed, the provider is then
		/// given a DICOM base key when it has none, trying the first feature and then the second,
		/// and failures there are only logged.
		/// </summary>
		public virtual void  checkoutLicense()
		{
			if (!this.isUnlicensed())
			{
				int count = 1;
				System.String[] userData = new System.String[count];
				userData[0] = this.getLicenseType();
				
				System.String lic = this.licenseRequest(this.getLicenseIdentifier(), userData);
				License license = this.licenseCreate(lic, userData[0]);
				this.licenseValidate(license);
				this.productLicense = license;
				this.xmlLicenseString = lic;
				this.licenseStartRenewTimer();
			}
			
			// This "if" essentially extends the above license request into the 
			// Session's provider and to subsequent licensing of IAPs
			Provider provider = (Provider) ContextBroker.bindToObject("#LicenseProvider");
			if (provider != null)
			{
				try
				{
					if (provider.getLicense("oe.dicom.base 1.0") == null)
					{
						System.String feature = this.getELMLicenseKey("oe.dicom.base 1.0");
						if ((feature != null) && (feature.Trim() != ""))
						{
							provider.setLicenseKey("oe.dicom.base 1.0", feature);
						}
						else
						{
							feature = this.getELMLicenseKey("pr.base 3.11");
							if ((feature != null) && (feature.Trim() != ""))
							{
								provider.setLicenseKey("pr.base 3.11", feature);
							}
						}
					}
				}
				catch (System.Exception e)
				{
					logger.warning("Could not setup oe.dicom.base license [" + e.Message + "].");
				}

			}
		}
		
		/// <summary>
		/// A non-blank "licenselocation" preference under Root overrides the default, made absolute
		/// through Locator; otherwise the default location is used.
		/// </summary>
		public virtual System.String getLicenseLocation()
		{
			System.String rvalue = this.getDefaultLicenseLocation();
			
			System.String loc = Preference.getString(java.lang.Class.FromType(typeof(Root)), "licenselocation", "").Trim();
			if (loc.Length > 0)
			{
				rvalue = lornevia.application.core.utilities.Locator.getAbsolutePath(loc);
			}
			
			return rvalue;
		}

		/// <summary>
		/// Reuses the held license's key when it is an ELM license for the same feature, ignoring
		/// case; otherwise getLicenseKey does a request and release round trip.
		/// </summary>
		public virtual System.String getELMLicenseKey(System.String feature)
		{
			if (this.getLicense() != null)
			{
				License license = this.getLicense();
				if (license is ELMLicense && System.String.Equals(license.getFeatureID(), feature, StringComparison.OrdinalIgnoreCase))
				{
					return license.getLicenseKey();
				}
			}
			System.String licensekeyRvalue = this.getLicenseKey(feature, "ELM");
			return licensekeyRvalue;
		}
		
		/// <summary>
		/// Same lookup as getELMLicenseKey, with the same ELM type.
		/// </summary>
		public virtual System.String getAppLicenseKey(System.String feature)
		{
			if (this.getLicense() != null)
			{
				License license = this.getLicense();
				if (license is ELMLicense && System.String.Equals(license.getFeatureID(), feature, StringComparison.OrdinalIgnoreCase))
				{
					return license.getLicenseKey();
				}
			}
			System.String licensekeyRvalue = this.getLicenseKey(feature, "ELM");
			return licensekeyRvalue;
		}
		
		/// <summary>
		/// Builds a fresh license context for one feature and type, gets a service for it, requests
		/// and creates a license and, when it covers the feature, takes its key and releases the
		/// license at once. It returns "" when no service or no covering license is found;
		/// exceptions from the request or creation are not caught here.
		/// </summary>
		public System.String getLicenseKey(System.String feature, System.String type)
		{
			ProductBase thiz = this;
			Context licenseCtx = new Context();
			licenseCtx.put("License.ProductName", Result.resolveAsString(this.getProductName()));
			licenseCtx.put("License.LocalLocation", this.getLicenseLocation());
			licenseCtx.put("License.UserId", Result.resolveAsString(this.context.get("User.Id")));
			licenseCtx.put("License.HostId", Result.resolveAsString(this.context.get("Machine.Name")));
			licenseCtx.put("License.Feature", feature);
			licenseCtx.put("License.Type", type);
			System.String serverCode = "None";
			try
			{
				System.String machineName = Result.resolveAsString(this.context.get("Machine.Name"));
				serverCode = LicenseFactory.instance().getServerCode(type, machineName);
			}
			catch (System.Exception)
			{
				serverCode = this.getLicenseCode();
			}
			licenseCtx.put("License.ServerCode", serverCode);
			licenseCtx.put("License.ProductFamily", Result.resolveAsString(this.getProductFamily()));
			licenseCtx.put("License.CompanyName", Result.resolveAsString(this.getCompanyName()));
			licenseCtx.put("License.CompanyPhone", Result.resolveAsString(this.getCompanyPhone()));
			licenseCtx.put("License.CompanyURL", Result.resolveAsString(this.getCompanyURL()));
			
			LicenseService service = thiz.getLicenseService(licenseCtx);
			System.String rvalue = "";
			if (service != null)
			{
				System.String licRequestData = "<data type=\"" + type + "\">" + "<server_code><![CDATA[" + serverCode + "]]></server_code>" + "</data>";
				System.String licXML = Result.resolveAsString(service.requestLicense(feature, licRequestData));
				License license = LicenseFactory.instance().createLicense(licXML, type);
				if (license != null && license.isLicensed(feature))
				{
					rvalue = license.getLicenseKey();
					service.releaseLicense(licXML);
				}
			}
			
			return rvalue;
		}
		
		/// <summary>
		/// The product serves as its own information object.
		/// </summary>
		public override AsyncResult getInformation()
		{
			return new lornevia.c4.utilities.CompletedResult(this, this);
		}
		
		/// <summary>
		/// The product serves as its own controller.
		/// </summary>
		public override AsyncResult getController()
		{
			return new lornevia.c4.utilities.CompletedResult(this, this);
		}
		
		/// <summary>
		/// Returns the one current initialize result. A new request waits for an in-progress
		/// uninitialize through InitializeContinuation, or otherwise clears the old uninitialize
		/// and is posted at once. A repeat call while an uninitialize runs is accepted only if the
		/// initialize has not started or finished; in the remaining case the stale uninitialize is
		/// cleared so useData sees the product as initialized.
		/// </summary>
		public override AsyncResult initialize()
		{
			if (this.initializeResult == null)
			{
				this.initializeResult = new InitializeResult(this);
				
				if (this.uninitializeResult != null && this.uninitializeResult.inProgress())
				{
					this.uninitializeResult.notify(new InitializeContinuation(this));
				}
				else
				{
					this.uninitializeResult = null;
					this.postmaster.post(this.initializeResult);
				}
			}
			else if (this.uninitializeResult != null && this.uninitializeResult.inProgress())
			{
				if (this.initializeResult.inProgress() || this.initializeResult.isComplete())
				{
					throw new java.lang.IllegalStateException("Unexpected initialization state.");
				}
			}
			else
			{
				this.uninitializeResult = null;
			}
			
			return this.initializeResult;
		}
		
		/// <summary>
		/// Mirror of initialize with the roles swapped; in every branch that does not throw, a held
		/// license is also released.
		/// </summary>
		public override AsyncResult uninitialize()
		{
			if (this.uninitializeResult == null)
			{
				this.uninitializeResult = new UninitializeResult(this);
				
				if (this.initializeResult != null && this.initializeResult.inProgress())
				{
					this.initializeResult.notify(new UninitializeContinuation(this));
				}
				else
				{
					this.initializeResult = null;
					this.postmaster.post(this.uninitializeResult);
				}
			}
			else if (this.initializeResult != null && this.initializeResult.inProgress())
			{
				if (this.uninitializeResult.inProgress() || this.uninitializeResult.isComplete())
				{
					throw new java.lang.IllegalStateException("Unexpected uninitialization state.");
				}
			}
			else
			{
				this.initializeResult = null;
			}
			
			if (this.productLicense != null)
			{
				this.licenseRelease();
			}
			return this.uninitializeResult;
		}
		
		/// <summary>
		/// Returns a snapshot array of the wired products; later connections do not change it.
		/// </summary>
		public override AsyncResult getProducts()
		{
			java.util.List v = new java.util.ArrayList(this.productPortKey.port().count());
			java.util.Iterator i = this.productPortKey.port().pins().iterator();
			while (i.hasNext())
			{
				Pin pin = (Pin) i.next();
				v.add(pin.wire());
			}
			return new lornevia.c4.utilities.CompletedResult(this, v.toArray(new Product[0]));
		}
		
		/// <summary>
		/// Returns null when no product pin has that identifier as its name.
		/// </summary>
		public override AsyncResult getProduct(System.String productIdentifier)
		{
			Product product = null;
			if (this.productPortKey.port().contains(productIdentifier))
			{
				product = (Product) this.productPortKey.port().pin(productIdentifier).wire();
			}
			return new lornevia.c4.utilities.CompletedResult(this, product);
		}
		
		/// <summary>
		/// Returns null when the rate port has no pin with that id.
		/// </summary>
		public override AsyncResult getRatedData(System.String id)
		{
			System.String data = null;
			if (this.port("#RatePort").contains(id))
			{
				data = (System.String) this.port("#RatePort").pin(id).wire();
			}
			return new lornevia.c4.utilities.CompletedResult(this, data);
		}
		
		/// <summary>
		/// Only pins whose wire is a string are listed, so pins with a null wire are left out.
		/// </summary>
		public override AsyncResult getRatedDataIdentifiers()
		{
			java.util.List v = new java.util.ArrayList(this.port("#RatePort").count());
			java.util.Iterator i = this.port("#RatePort").pins().iterator();
			while (i.hasNext())
			{
				Pin pin = (Pin) i.next();
				if (pin.wire() is System.String)
				{
					v.add(pin.name());
				}
			}
			return new lornevia.c4.utilities.CompletedResult(this, v.toArray(ProductBasePlatform.EMPTY_STRING_LIST));
		}
		
		/// <summary>
		/// Non-null data is accepted only after initialization has completed and while no
		/// uninitialize is pending; null data passes at any time.
		/// </summary>
		public override AsyncResult useData(System.String id, System.String data)
		{
			bool hasInitialized = this.initializeResult != null && this.initializeResult.isComplete() && this.uninitializeResult == null;
			if ((!hasInitialized) && data != null)
			{
				throw new java.lang.IllegalStateException("Product cannot accept data until initialized.");
			}
			
			return usedDataManager.useData(id, data);
		}
		
		/// <summary>
		/// Returns null when the data port has no pin with that id.
		/// </summary>
		public override AsyncResult getUsedData(System.String id)
		{
			System.String data = null;
			if (this.port("#DataPort").contains(id))
			{
				data = (System.String) this.port("#DataPort").pin(id).wire();
			}
			return new lornevia.c4.utilities.CompletedResult(this, data);
		}
		
		/// <summary>
		/// Only pins whose wire is a string are listed, as in getRatedDataIdentifiers.
		/// </summary>
		public override AsyncResult getUsedDataIdentifiers()
		{
			java.util.List v = new java.util.ArrayList(this.port("#DataPort").count());
			java.util.Iterator i = this.port("#DataPort").pins().iterator();
			while (i.hasNext())
			{
				Pin pin = (Pin) i.next();
				if (pin.wire() is System.String)
				{
					v.add(pin.name());
				}
			}
			return new lornevia.c4.utilities.CompletedResult(this, v.toArray(ProductBasePlatform.EMPTY_STRING_LIST));
		}
		
		public override AsyncResult getRating(System.String type)
		{
			// "rate" selects rating[0] and any other type, null included, selects rating[1].
			return new lornevia.c4.utilities.CompletedResult(this, this.rating[(type == "rate")?0:1]);
		}
		
		/// <summary>
		/// Does nothing when the host is unchanged; otherwise the port is cleared before
		/// connecting, so it holds at most one host, and a null host leaves it empty.
		/// </summary>
		public override AsyncResult setHost(Host host)
		{
			if (host != ((Host) Result.resolve(this.getHost())))
			{
				this.port("#HostPort").clear();
				if (host != null)
				{
					this.port("#HostPort").connect(host);
				}
			}

			return this.voidResult;
		}
		
		public override AsyncResult getHost()
		{
			Host host = null;
			if (this.port("#HostPort").count() > 0)
			{
				host = (Host) this.port("#HostPort").pin(0).wire();
			}
			return new lornevia.c4.utilities.CompletedResult(this, host);
		}
		
		public override AsyncResult addListener(Product.Listener listener)
		{
			if (!this.productListeners.contains(listener))
			{
				this.productListeners.add(listener);
			}
			return this.voidResult;
		}
		
		public override AsyncResult removeListener(Product.Listener listener)
		{
			if (this.productListeners.contains(listener))
			{
				this.productListeners.remove(listener);
			}
			return this.voidResult;
		}
		
		/// <summary>
		/// Each information getter returns the value in the information dataset, falling back to
		/// productInformation when the dataset is missing or has no value.
		/// </summary>
		public override AsyncResult getCompanyName()
		{
			return new lornevia.c4.utilities.CompletedResult(this, this.getInformationDataSetValue(lornevia.application.core.interfaces.Product.Model.Information.companyName, ProductInformation.getCompanyName(productInformation)));
		}
		
		public override AsyncResult getCompanyURL()
		{
			return new lornevia.c4.utilities.CompletedResult(this, this.getInformationDataSetValue(lornevia.application.core.interfaces.Product.Model.Information.companyURL, ProductInformation.getCompanyURL(productInformation)));
		}
		
		public override AsyncResult getCompanyPhone()
		{
			return new lornevia.c4.utilities.CompletedResult(this, this.getInformationDataSetValue(lornevia.application.core.interfaces.Product.Model.Information.companyPhone, ProductInformation.getCompanyPhone(productInformation)));
		}
		
		public override AsyncResult getProductFamily()
		{
			return new lornevia.c4.utilities.CompletedResult(this, this.getInformationDataSetValue(lornevia.application.core.interfaces.Product.Model.Information.productFamily, ProductInformation.getProductFamily(productInformation)));
		}
		
		public override AsyncResult getProductName()
		{
			return new lornevia.c4.utilities.CompletedResult(this, this.getInformationDataSetValue(lornevia.application.core.interfaces.Product.Model.Information.productName, ProductInformation.getProductName(productInformation)));
		}
		
		public override AsyncResult getProductIdentifier()
		{
			return new lornevia.c4.utilities.CompletedResult(this, this.getInformationDataSetValue(lornevia.application.core.interfaces.Product.Model.Information.productIdentifier, ProductInformation.getProductIdentifier(productInformation)));
		}
		
		public override AsyncResult getProductDescription()
		{
			return new lornevia.c4.utilities.CompletedResult(this, this.getInformationDataSetValue(lornevia.application.core.interfaces.Product.Model.Information.productDescription, ProductInformation.getProductDescription(productInformation)));
		}
		
		public override AsyncResult getProductVersion()
		{
			return new lornevia.c4.utilities.CompletedResult(this, this.getInformationDataSetValue(lornevia.application.core.interfaces.Product.Model.Information.productVersion, ProductInformation.getProductVersion(productInformation)));
		}
		
		public override AsyncResult getProductLocation()
		{
			return new lornevia.c4.utilities.CompletedResult(this, this.getInformationDataSetValue(lornevia.application.core.interfaces.Product.Model.Information.productLocation, ProductInformation.getProductLocation(productInformation)));
		}
		
		public override AsyncResult getProductClass()
		{
			return new lornevia.c4.utilities.CompletedResult(this, this.getInformationDataSetValue(lornevia.application.core.interfaces.Product.Model.Information.productClass, ProductInformation.getProductClass(productInformation)));
		}
		
		public override AsyncResult getProductIcon()
		{
			return new lornevia.c4.utilities.CompletedResult(this, this.getInformationDataSetValue(lornevia.application.core.interfaces.Product.Model.Information.productIcon, ProductInformation.getProductIcon(productInformation)));
		}
		
		public override AsyncResult getProductContainer()
		{
			return new lornevia.c4.utilities.CompletedResult(this, this.getInformationDataSetValue(lornevia.application.core.interfaces.Product.Model.Information.productContainer, ProductInformation.getProductContainer(productInformation)));
		}
		
		public override AsyncResult getProductArguments()
		{
			return new lornevia.c4.utilities.CompletedResult(this, this.getInformationDataSetValue(lornevia.application.core.interfaces.Product.Model.Information.productArguments, ProductInformation.getProductArguments(productInformation)));
		}
		
		public override AsyncResult getProductRemote()
		{
			return new lornevia.c4.utilities.CompletedResult(this, this.getInformationDataSetValue(lornevia.application.core.interfaces.Product.Model.Information.productRemote, ProductInformation.getProductRemote(productInformation)));
		}
		
		public override AsyncResult getPlatformVersions()
		{
			return new lornevia.c4.utilities.CompletedResult(this, this.getInformationDataSetValue(lornevia.application.core.interfaces.Product.Model.Information.platformVersions, ProductInformation.getPlatformVersions(productInformation)));
		}
		
		/// <summary>
		/// Owner and window are stored as integers through windowToInt and turned back into strings
		/// by the getters.
		/// </summary>
		public override AsyncResult setOwner(System.String owner)
		{
			this.getControllerDataSet().setAt(lornevia.application.core.interfaces.Product.Model.Controller.owner, 0, WindowingUtil.windowToInt(owner));
			return this.voidResult;
		}
		
		/// <summary>
		/// The base owner, converted to an integer, is the default when the dataset holds no owner.
		/// </summary>
		public override AsyncResult getOwner()
		{
			int _bvalue;
			_bvalue = (WindowingUtil.windowToInt(Result.resolveAsString(base.getOwner())));
			int windowTo = _bvalue;
			return new lornevia.c4.utilities.CompletedResult(this, WindowingUtil.windowToString(new java.lang.Integer(this.getControllerDataSet().getIntAt(lornevia.application.core.interfaces.Product.Model.Controller.owner, 0, windowTo))));
		}
		
		public override AsyncResult getWindow()
		{
			int _bvalue;
			_bvalue = (WindowingUtil.windowToInt(Result.resolveAsString(base.getWindow())));
			int windowTo = _bvalue;
			return new lornevia.c4.utilities.CompletedResult(this, WindowingUtil.windowToString(new java.lang.Integer(this.getControllerDataSet().getIntAt(lornevia.application.core.interfaces.Product.Model.Controller.window, 0, windowTo))));
		}
		
		/// <summary>
		/// Writes only when the value changes, so no change event fires for a no-op.
		/// </summary>
		public override AsyncResult setUseable(bool enabled)
		{
			System.Boolean bvalue;
			bvalue = ((System.Boolean) (Boolean.Parse(Result.resolveAsBoolean(this.getUseable()).ToString())));
			if (enabled != (bool) bvalue)
			{
				this.getControllerDataSet().setAt(lornevia.application.core.interfaces.Product.Model.Controller.useable, 0, (enabled == false)?"false":"true");
			}
			return this.voidResult;
		}
		
		/// <summary>
		/// Reads the stored "true" or "false" flag, defaulting to the base useable value.
		/// </summary>
		public override AsyncResult getUseable()
		{
			return new lornevia.c4.utilities.CompletedResult(this, DataSetUtil.getBoolean(this.getControllerDataSet(), lornevia.application.core.interfaces.Product.Model.Controller.useable, Result.resolveAsBoolean(base.getUseable())));
		}
		
		public override AsyncResult getStatus()
		{
			return new lornevia.c4.utilities.CompletedResult(this, this.getControllerDataSet().getStringAt(lornevia.application.core.interfaces.Product.Model.Controller.status, 0, ""));
		}
		
		/// <summary>
		/// Defaults to [0, 0]; the dataset value is used only when it holds exactly two entries.
		/// </summary>
		public override AsyncResult getProgress()
		{
			int[] progress;
			int[] count = new int[2];
			count[0] = 0; count[1] = 0;
			progress = count;
			
			int[] rvalue = progress;
			DataSet controller = this.getControllerDataSet();
			if (controller.sizeOf(lornevia.application.core.interfaces.Product.Model.Controller.progress, 0)==2)
			{
				rvalue = (int[]) controller.get(lornevia.application.core.interfaces.Product.Model.Controller.progress).toArray((object) progress);
			}
			return new lornevia.c4.utilities.CompletedResult(this, rvalue);
		}
		
		/// <summary>
		/// Treats the decorations as unchanged when the lengths match and every new entry is
		/// present ignoring case, so order does not matter; for example current [a, b] and new [B,
		/// A] cause no write.
		/// </summary>
		public override AsyncResult setDecorations(System.String[] decorations)
		{
			bool same = true;
			System.String[] local = (System.String[]) Result.resolve(this.getDecorations());
			if (decorations.Length != local.Length)
			{
				same = false;
			}
			else
			{
				for (int index = 0; same && index < decorations.Length; index++)
				{
					if (!Result.resolveAsBoolean(this.hasDecoration(decorations[index])))
					{
						same = false;
					}
				}
			}
			if (!same)
			{
				this.getControllerDataSet().set(lornevia.application.core.interfaces.Product.Model.Controller.decorations, decorations);
			}
			
			return this.voidResult;
		}
		
		/// <summary>
		/// The base decorations apply until the controller dataset has its own decorations
		/// attribute.
		/// </summary>
		public override AsyncResult getDecorations()
		{
			System.String[] rvalue = (System.String[]) Result.resolve(base.getDecorations());
			DataSet controller = this.getControllerDataSet();
			if (controller.contains(lornevia.application.core.interfaces.Product.Model.Controller.decorations))
			{
				rvalue = (System.String[]) controller.get(lornevia.application.core.interfaces.Product.Model.Controller.decorations).toArray((object) rvalue);
			}
			return new lornevia.c4.utilities.CompletedResult(this, rvalue);
		}
			
		/// <summary>
		/// Matching ignores case, so "FullUI" finds "fullUI".
		/// </summary>
		public override AsyncResult hasDecoration(System.String decoration)
		{
		System.String[] decorations = (System.String[]) Result.resolve(this.getDecorations());
		bool decorated = false;
		
		for (int index = 0; index < decorations.Length; index++)
		{
			if (System.String.Equals(decorations[index], decoration, StringComparison.OrdinalIgnoreCase))
			{
				decorated = true;
				break;
			}
		}
		
		return new lornevia.c4.utilities.CompletedResult(this, decorated);
		}
			
		/// <summary>
		/// Appends the decoration at the end only when it is not already present ignoring case.
		/// </summary>
		public override AsyncResult addDecoration(System.String decoration)
		{
		if(!Result.resolveAsBoolean(this.hasDecoration(decoration)))
		{
		System.String[] decorations = (System.String[]) Result.resolve(this.getDecorations());
		System.String[] values = new System.String[decorations.Length + 1];
		for (int index = 0; index < decorations.Length; index++)
		{
			values[index] = decorations[index];
		}
		values[decorations.Length] = decoration;
		this.getControllerDataSet().set(lornevia.application.core.interfaces.Product.Model.Controller.decorations, values);
		}
		
		return this.voidResult;
		}
			
		/// <summary>
		/// Drops every entry equal to the decoration ignoring case; for example [a, fullUI] without
		/// "FULLUI" becomes [a].
		/// </summary>
		public override AsyncResult removeDecoration(System.String decoration)
		{
		if(Result.resolveAsBoolean(this.hasDecoration(decoration)))
		{
		System.String[] decorations = (System.String[]) Result.resolve(this.getDecorations());
		System.String[] values = new System.String[decorations.Length - 1];
		int j = 0;
		for (int index = 0; index < decorations.Length; index++)
		{
			if (!System.String.Equals(decorations[index], decoration, StringComparison.OrdinalIgnoreCase))
			{
				values[j] = decorations[index];
				j++;
			}
		}
		this.getControllerDataSet().set(lornevia.application.core.interfaces.Product.Model.Controller.decorations, values);
		}
		
		return this.voidResult;
		}
		
		/// <summary>
		/// Writes only when the state differs from the current one.
		/// </summary>
		public override AsyncResult setState(System.String state)
		{
			if (state != Result.resolveAsString(this.getState()))
			{
				this.getControllerDataSet().setAt(lornevia.application.core.interfaces.Product.Model.Controller.state, 0, state);
			}
			return this.voidResult;
		}
		
		public override AsyncResult getState()
		{
			// The base state is the default when the dataset has none.
			return new lornevia.c4.utilities.CompletedResult(this, this.getControllerDataSet().getStringAt(lornevia.application.core.interfaces.Product.Model.Controller.state, 0, Result.resolveAsString(base.getState())));
		}
		
		public override AsyncResult setShown(bool visible)
		{
			System.Boolean bvalue;
			bvalue = ((System.Boolean) (Boolean.Parse(Result.resolveAsBoolean(this.getShown()).ToString())));
			if (visible != (bool) bvalue)
			{
				this.getControllerDataSet().setAt(lornevia.application.core.interfaces.Product.Model.Controller.shown, 0, (visible == false)?"false":"true");
			}
			return this.voidResult;
		}
		
		public override AsyncResult getShown()
		{
			return new lornevia.c4.utilities.CompletedResult(this, DataSetUtil.getBoolean(this.getControllerDataSet(), lornevia.application.core.interfaces.Product.Model.Controller.shown, Result.resolveAsBoolean(base.getShown())));
		}
		
		/// <summary>
		/// Ignores null or anything other than four values and writes the whole array only when
		/// some element differs from the current position.
		/// </summary>
		public override AsyncResult setPosition(int[] position)
		{
			if (position != null && position.Length == 4)
			{
				int[] old = (int[]) Result.resolve(this.getPosition());
				for (int index = 0; index < 4; index++)
				{
					if (position[index] != old[index])
					{
						this.getControllerDataSet().set(lornevia.application.core.interfaces.Product.Model.Controller.position, position);
						break;
					}
				}
			}
			return this.voidResult;
		}
		
		/// <summary>
		/// The base position is used unless the dataset holds exactly four values.
		/// </summary>
		public override AsyncResult getPosition()
		{
			int[] rvalue = (int[]) Result.resolve(base.getPosition());
			DataSet controller = this.getControllerDataSet();
			if (controller.sizeOf(lornevia.application.core.interfaces.Product.Model.Controller.position, 0) == 4)
			{
				rvalue = (int[]) controller.get(lornevia.application.core.interfaces.Product.Model.Controller.position).toArray((object) ProductBasePlatform.EMPTY_INT_LIST);
			}
			return new lornevia.c4.utilities.CompletedResult(this, rvalue);
		}
		
		/// <summary>
		/// Leaves a "front" request in zOrder; controllerZOrderChanged acts on it and resets it.
		/// </summary>
		public override AsyncResult bringToFront()
		{
			this.getControllerDataSet().setAt(lornevia.application.core.interfaces.Product.Model.Controller.zOrder, 0, "front");
			return this.voidResult;
		}
		
		/// <summary>
		/// Leaves a "back" request in zOrder for controllerZOrderChanged.
		/// </summary>
		public override AsyncResult sendToBack()
		{
			this.getControllerDataSet().setAt(lornevia.application.core.interfaces.Product.Model.Controller.zOrder, 0, "back");
			return this.voidResult;
		}
		
		/// <summary>
		/// The product exposes no properties: lists are empty and setProperty reports false.
		/// </summary>
		public override AsyncResult getProperties()
		{
			return new lornevia.c4.utilities.CompletedResult(this, new System.String[0]);
		}
		
		public override AsyncResult getPropertyChoices(System.String name)
		{
			return new lornevia.c4.utilities.CompletedResult(this, new System.String[0]);
		}
		
		public override AsyncResult setProperty(System.String name, System.String value)
		{
			return new lornevia.c4.utilities.CompletedResult(this, false);
		}
		
		public override AsyncResult getProperty(System.String name)
		{
			return this.voidResult;
		}
		
		public override AsyncResult addListener(Controller.Listener listener)
		{
			if (!this.controllerListeners.contains(listener))
			{
				this.controllerListeners.add(listener);
			}
			return this.voidResult;
		}
		
		public override AsyncResult removeListener(Controller.Listener listener)
		{
			if (this.controllerListeners.contains(listener))
			{
				this.controllerListeners.remove(listener);
			}
			return this.voidResult;
		}
		
		/// <summary>
		/// The primary checks that the id is non-blank and unused and posts an OpenSessionResult,
		/// which generates a guid when none is given; a secondary session forwards the call to its
		/// primary.
		/// </summary>
		public override AsyncResult openSession(System.String id, System.String guid)
		{
			AsyncResult rvalue = null;
			if (this.isPrimarySession())
			{
				if (id == null || id.Trim() == "")
				{
					throw new java.lang.IllegalArgumentException("Call to openSession must specify a non-null, non-empty id.");
				}
				else if (this.sessionPortKey.port().contains(id))
				{
					throw new java.lang.IllegalArgumentException("Call to openSession cannot receive an already used id.");
				}
				else
				{
					rvalue = new OpenSessionResult(this, id, guid);
					this.postmaster.post((OpenSessionResult) rvalue);
				}
			}
			else
			{
				rvalue = ((Session) this.primarySession).openSession(id, guid);
			}
			return rvalue;
		}
		
		/// <summary>
		/// The primary requires a non-blank id that names an open session before posting a
		/// CloseSessionResult; a secondary forwards the call to its primary.
		/// </summary>
		public override AsyncResult closeSession(System.String id)
		{
			AsyncResult rvalue = null;
			if (this.isPrimarySession())
			{
				if (id == null || id.Trim() == "")
				{
					throw new java.lang.IllegalArgumentException("Call to closeSession must specify a non-null, non-empty id.");
				}
				else if (!this.sessionPortKey.port().contains(id))
				{
					throw new java.lang.IllegalArgumentException("Call to closeSession must specify an active id.");
				}
				else
				{
					rvalue = new CloseSessionResult(this, id);
					this.postmaster.post((CloseSessionResult) rvalue);
				}
			}
			else
			{
				rvalue = ((Session) this.primarySession).closeSession(id);
			}

			return rvalue;
		}
		
		/// <summary>
		/// A blank id selects the primary session in getSession.
		/// </summary>
		public override AsyncResult getPrimarySession()
		{
			return getSession("");
		}
		
		/// <summary>
		/// On the primary, a blank id returns the primary itself, a known id returns that session
		/// and any other id throws; a secondary forwards to its primary.
		/// </summary>
		public override AsyncResult getSession(System.String id)
		{
			AsyncResult rvalue = null;
			if (this.isPrimarySession())
			{
				Product product = null;
				if (id == null || id.Trim() == "")
				{
					product = this.primarySession;
				}
				else if (this.sessionPortKey.port().contains(id))
				{
					product = (Product) this.sessionPortKey.port().pin(id).wire();
				}
				else
				{
					throw new java.lang.IllegalArgumentException("Call to getSession with an unidentified id (" + id + ").");
				}
				rvalue = new lornevia.c4.utilities.CompletedResult(this, product);
			}
			else
			{
				rvalue = ((Session) this.primarySession).getSession(id);
			}
			return rvalue;
		}
		
		/// <summary>
		/// The primary's id is ""; a secondary finds itself among the primary's session pins by
		/// identity and uses that pin's name, throwing if it is not listed.
		/// </summary>
		public override AsyncResult getSessionId()
		{
			AsyncResult rvalue = null;
			if (this.isPrimarySession())
			{
				rvalue = new lornevia.c4.utilities.CompletedResult(this, "");
			}
			else
			{
				ProductBase primary = (ProductBase) this.primarySession;
				java.util.Iterator i = primary.sessionPortKey.port().pins().iterator();
				while (i.hasNext())
				{
					Pin wire = (Pin) i.next();
					if (wire.wire() == (object) this)
					{
						rvalue = new lornevia.c4.utilities.CompletedResult(this, wire.name());
					}
				}
				if (rvalue == null)
				{
					throw new java.lang.IllegalStateException("Could not find our session in primary session's list.");
				}
			}
			return rvalue;
		}
		
		/// <summary>
		/// The primary lists its session pin names; a secondary asks its primary.
		/// </summary>
		public override AsyncResult getSessionIds()
		{
			AsyncResult rvalue = null;
			if (this.isPrimarySession())
			{
				java.util.List v = new java.util.ArrayList(this.sessionPortKey.port().count());
				java.util.Iterator i = this.sessionPortKey.port().pins().iterator();
				while (i.hasNext())
				{
					Pin wire = (Pin) i.next();
					v.add(wire.name());
				}
				rvalue = new lornevia.c4.utilities.CompletedResult(this, v.toArray(ProductBasePlatform.EMPTY_STRING_LIST));
			}
			else
			{
				rvalue = ((Session) this.primarySession).getSessionIds();
			}
			return rvalue;
		}
		
		public override AsyncResult addListener(Session.Listener listener)
		{
			if (!sessionListeners.contains(listener))
			{
				sessionListeners.add(listener);
			}
			return this.voidResult;
		}
		
		public override AsyncResult removeListener(Session.Listener listener)
		{
			if (sessionListeners.contains(listener))
			{
				sessionListeners.remove(listener);
			}

			return this.voidResult;
		}
		
		public override AsyncResult getDescription()
		{
			// Appends " Host" to the product description.
			return new lornevia.c4.utilities.CompletedResult(this, Result.resolveAsString(getProductDescription()) + " Host");
		}
		
		/// <summary>
		/// Collects the service names with non-empty values and then adds the host's services not
		/// already listed, skipping the host when it is this product itself.
		/// </summary>
		public override AsyncResult getServices()
		{
			this.initializeServices();
			
			java.util.List services = new java.util.ArrayList();
			java.util.Iterator i = availableServices.entrySet().iterator();
			while (i.hasNext())
			{
				java.util.Map.Entry entry = (java.util.Map.Entry) i.next();
				System.String key = (System.String) entry.getKey();
				System.String value = (System.String) entry.getValue();
				if (value.Length > 0)
				{
					services.add(key);
				}
			}
			
			Host host = (Host) Result.resolve(this.getHost());
			if (host != null && (!this.Equals(host)))
			{
				System.String[] values = (System.String[]) Result.resolve(host.getServices());
				for (int index = 0; index < values.Length; index++)
				{
					if (!services.contains(values[index]))
					{
						services.add(values[index]);
					}
				}
			}
			
			return new lornevia.c4.utilities.CompletedResult(this, services.toArray(ProductBasePlatform.EMPTY_STRING_LIST));
		}
		
		public override AsyncResult getContext()
		{
			return new lornevia.c4.utilities.CompletedResult(this, this.context);
		}
		
		public override AsyncResult addListener(Host.Listener listener)
		{
			if (!this.hostListeners.contains(listener))
			{
				this.hostListeners.add(listener);
			}
			return this.voidResult;
		}
		
		public override AsyncResult removeListener(Host.Listener listener)
		{
			if (this.hostListeners.contains(listener))
			{
				this.hostListeners.remove(listener);
			}
			return this.voidResult;
		}
		
		/// <summary>
		/// Returns null until a model is wired to the model port.
		/// </summary>
		public override DataSet getModel()
		{
			Port port = this.port("#ModelPort");
			return (port.count() > 0)?(DataSet) port.pin(0).wire():null;
		}
		
		/// <summary>
		/// The port and listener methods below pass straight through to the portal.
		/// </summary>
		public override java.util.Iterator ports()
		{
			return this.portal.ports();
		}
		
		public override Port port(System.String name)
		{
			return this.portal.port(name);
		}
		
		public override void  addPort(Port.Definition defn)
		{
			this.portal.addPort(defn);
		}
		
		public override bool containsPort(System.String role)
		{
			return this.portal.containsPort(role);
		}
		
		public override void  clear()
		{
			this.portal.clear();
		}
		
		public override void  addListener(Portal.Listener listener)
		{
			this.portal.addListener(listener);
		}
		
		public override void  removeListener(Portal.Listener listener)
		{
			this.portal.removeListener(listener);
		}
		
		/// <summary>
		/// The data backbone identifier yields this product's data context; every other identifier
		/// goes to backboneFactory.
		/// </summary>
		public virtual System.Object construct(System.String identifier)
		{
			System.Object rvalue = null;
			if (identifier == "@Application.DataBackbone")
			{
				rvalue = this.getDataContext();
			}
			else
			{
				rvalue = this.backboneFactory.construct(identifier);
			}
			return rvalue;
		}

		/// <summary>
		/// String codes returned by getInstallationMode; they differ from the raw property values
		/// it reads, since "1" maps to PERMACHINE "1" while "2" maps to PERUSER "0".
		/// </summary>
		public class InstallationMode
		{
			public static System.String PERUSER = "0";
			public static System.String PERMACHINE = "1";
			public static System.String NONE = "2";
			
			public InstallationMode()
			{
			}
		}
		
		/// <summary>
		/// Posted initialize work: it creates and sets a model only while it is still the product's
		/// current request and one is missing, and it completes in every case so waiters are
		/// released even when superseded. running covers only the work itself, so inProgress is
		/// false before the run starts.
		/// </summary>
		private class InitializeResult : lornevia.c4.utilities.AsyncResultBase, java.lang.Runnable
		{
			public bool running;
			
			private ProductBase outer;
			
			public override System.Object getIdentity()
			{
				return outer;
			}
			public override System.Object getState()
			{
				return null;
			}
			public virtual void  run()
			{
				if (this.outer.initializeResult == this)
				{
					running = true;
					if (outer.getModel() == null)
					{
						outer.setModel(ContextBroker.infospace().createDataSet(lornevia.application.core.interfaces.Product.Model.Name));
					}
					running = false;
				}
				this.complete();
			}
			public virtual bool inProgress()
			{
				return running;
			}
			public InitializeResult(ProductBase enclosing_InnerClassAccess)
			{
				outer = enclosing_InnerClassAccess;
				// Dereferencing outer when the argument is null makes construction fail at once
				// with a NullReferenceException; every nested class below uses the same guard.
				if (enclosing_InnerClassAccess == null)
				{
					outer.GetType();
				}
				running = false;
			}
		}
		
		/// <summary>
		/// Posted uninitialize work: while still current, a primary first copies its session pins,
		/// because closing sessions changes the port, detaches each ProductBase session from itself
		/// and closes each one, waiting on the result, and then the model is cleared. It completes
		/// in every case.
		/// </summary>
		private class UninitializeResult : lornevia.c4.utilities.AsyncResultBase, java.lang.Runnable
		{
			public bool running;
			
			private ProductBase outer;
			
			public override System.Object getIdentity()
			{
				return outer;
			}
			public override System.Object getState()
			{
				return null;
			}
			public virtual void  run()
			{
				if (this.outer.uninitializeResult == this)
				{
					running = true;
					if (outer.isPrimarySession())
					{
						java.util.ArrayList list = new java.util.ArrayList(outer.sessionPortKey.port().pins());
						java.util.Iterator i = list.iterator();
						while (i.hasNext())
						{
							Pin wire = (Pin) i.next();
							if (wire.wire() is ProductBase)
							{
								((ProductBase) wire.wire()).setPrimarySession(null);
							}
							Result.resolve(outer.closeSession(wire.name()));
						}
					}
					if (outer.getModel() != null)
					{
						outer.setModel((DataSet) null);
					}
					this.running = false;
				}
				this.complete();
			}
			public virtual bool inProgress()
			{
				return running;
			}
			
			public UninitializeResult(ProductBase enclosing_InnerClassAccess)
			{
				outer = enclosing_InnerClassAccess;
				if (enclosing_InnerClassAccess == null)
				{
					outer.GetType();
				}
				this.running = false;
			}
		}
		
		private partial class OpenSessionResult : lornevia.c4.utilities.AsyncResultBase, java.lang.Runnable
		{
			private System.String id;
			private System.String guid;
			private Product session = null;
			private System.Object state = null;
			
			private ProductBase outer;
			
			/// <summary>
			/// Keeps the id and the guid, generating a guid when none is given.
			/// </summary>
			public OpenSessionResult(ProductBase enclosing_InnerClassAccess, System.String id, System.String guid)
			{
				outer = enclosing_InnerClassAccess;
				if (enclosing_InnerClassAccess == null)
				{
					outer.GetType();
				}
				this.id = id;
				this.guid = guid != null?guid:Guid.generate();
			}
			public override System.Object getIdentity()
			{
				return outer;
			}
			public override System.Object getState()
			{
				return this.state;
			}
			/// <summary>
			/// The state is stored before signalling completion, so getState already holds it when
			/// listeners run.
			/// </summary>
			private void  complete(System.Object state)
			{
				this.state = state;
				this.complete();
			}
		}
		
		private partial class CloseSessionResult : lornevia.c4.utilities.AsyncResultBase, java.lang.Runnable
		{
			private System.String id;
			private System.Object state = null;
			
			private ProductBase outer;
			
			/// <summary>
			/// Keeps the id of the session to close.
			/// </summary>
			public CloseSessionResult(ProductBase enclosing_InnerClassAccess, System.String id)
			{
				outer = enclosing_InnerClassAccess;
				if (enclosing_InnerClassAccess == null)
				{
					outer.GetType();
				}
				this.id = id;
			}
			public override System.Object getIdentity()
			{
				return outer;
			}
			public override System.Object getState()
			{
				return this.state;
			}
			/// <summary>
			/// The state is stored before signalling completion, as in OpenSessionResult.
			/// </summary>
			private void  complete(System.Object state)
			{
				this.state = state;
				this.complete();
			}
		}
		
		/// <summary>
		/// Key for the existingServices map: two keys are equal when their service names match and
		/// Context.same reports their contexts alike. The context is copied at construction, so
		/// later changes to the caller's context do not alter the key.
		/// </summary>
		private class ServiceKey
		{
			private readonly System.String serviceName;
			private readonly lornevia.c4.Context initialContext;
			
			private const int fODD_PRIME_NUMBER = 37;
			
			public ServiceKey(System.String serviceName, lornevia.c4.Context initialContext)
			{
				// A null name is stored as "" so equality and hashing do not have to handle null.
				if (serviceName == null)
				{
					this.serviceName = "";
				}
				else
				{
					this.serviceName = serviceName;
				}
				this.initialContext = new Context(initialContext);
			}

			/// <summary>
			/// Combines the name hash and context hash as seed * 37 + root; for example seed 2 and
			/// root 5 give 79.
			/// </summary>
			private static int  hash(int aSeed, int root)
			{
				return (int) (aSeed * fODD_PRIME_NUMBER + root);
			}

			public override bool Equals(System.Object obj)
			{
				return this == obj || (obj is ServiceKey && serviceName == ((ServiceKey) obj).serviceName && Result.resolveAsBoolean(Context.same(this.initialContext, ((ServiceKey) obj).initialContext)));
			}

			public override int GetHashCode()
			{
				int contextHash = this.initialContext.GetHashCode();
				return hash(this.serviceName.GetHashCode(), contextHash);
			}
		}
		
		/// <summary>
		/// Routes model pin connect and disconnect to modelConnected and modelDisconnected.
		/// </summary>
		public class ModelPortSink : Portal.Listener
		{
			private ProductBase outer;

			public ModelPortSink(ProductBase enclosing_InnerClassAccess)
			{
				outer = enclosing_InnerClassAccess;
				if (enclosing_InnerClassAccess == null)
				{
					outer.GetType();
				}
			}
			public virtual void  connected(Pin pin)
			{
				outer.modelConnected(pin);
			}
			
			public virtual void  disconnected(Pin pin)
			{
				outer.modelDisconnected(pin);
			}
		}
		
		public partial class ModelSink : StateChangeListener
		{
			private ProductBase outer;

			public ModelSink(ProductBase enclosing_InnerClassAccess)
			{
				outer = enclosing_InnerClassAccess;
				if (enclosing_InnerClassAccess == null)
				{
					outer.GetType();
				}
			}
		}
		
		/// <summary>
		/// Routes controller pin events to the handlers; a disconnect ends in the exception thrown
		/// by controllerDisconnected.
		/// </summary>
		public class ControllerPortSink : Portal.Listener
		{
			private ProductBase outer;

			public ControllerPortSink(ProductBase enclosing_InnerClassAccess)
			{
				outer = enclosing_InnerClassAccess;
				if (enclosing_InnerClassAccess == null)
				{
					outer.GetType();
				}
			}
			public virtual void  connected(Pin pin)
			{
				outer.controllerConnected(pin);
			}
			
			public virtual void  disconnected(Pin pin)
			{
				outer.controllerDisconnected(pin);
			}
		}
		
		public partial class ControllerSink : StateChangeListener
		{
			private ProductBase outer;

			public ControllerSink(ProductBase enclosing_InnerClassAccess)
			{
				outer = enclosing_InnerClassAccess;
				if (enclosing_InnerClassAccess == null)
				{
					outer.GetType();
				}
			}
		}
		
		/// <summary>
		/// Routes information pin events to the handlers; a disconnect ends in the exception thrown
		/// by informationDisconnected.
		/// </summary>
		public class InformationPortSink : Portal.Listener
		{
			private ProductBase outer;

			public InformationPortSink(ProductBase enclosing_InnerClassAccess)
			{
				outer = enclosing_InnerClassAccess;
				if (enclosing_InnerClassAccess == null)
				{
					outer.GetType();
				}
			}
			
			public virtual void  connected(Pin pin)
			{
				outer.informationConnected(pin);
			}

			public virtual void  disconnected(Pin pin)
			{
				outer.informationDisconnected(pin);
			}
		}
		
		public partial class InformationSink : StateChangeListener
		{
			private ProductBase outer;

			public InformationSink(ProductBase enclosing_InnerClassAccess)
			{
				outer = enclosing_InnerClassAccess;
				if (enclosing_InnerClassAccess == null)
				{
					outer.GetType();
				}
			}
		}
		
		/// <summary>
		/// Routes rate pin events to rateConnected and rateDisconnected.
		/// </summary>
		public class RatePortSink : Portal.Listener
		{
			private ProductBase outer;

			public RatePortSink(ProductBase enclosing_InnerClassAccess)
			{
				outer = enclosing_InnerClassAccess;
				if (enclosing_InnerClassAccess == null)
				{
					outer.GetType();
				}
			}
			
			public virtual void  connected(Pin pin)
			{
				outer.rateConnected(pin);
			}

			public virtual void  disconnected(Pin pin)
			{
				outer.rateDisconnected(pin);
			}
		}
		
		/// <summary>
		/// Routes data pin events to dataConnected and dataDisconnected.
		/// </summary>
		public class DataPortSink : Portal.Listener
		{
			private ProductBase outer;

			public DataPortSink(ProductBase enclosing_InnerClassAccess)
			{
				outer = enclosing_InnerClassAccess;
				if (enclosing_InnerClassAccess == null)
				{
					outer.GetType();
				}
			}
			
			public virtual void  connected(Pin pin)
			{
				outer.dataConnected(pin);
			}

			public virtual void  disconnected(Pin pin)
			{
				outer.dataDisconnected(pin);
			}
		}
		
		/// <summary>
		/// Routes rating pin events, which fill or clear the two rating slots.
		/// </summary>
		public class RatingPortSink : Portal.Listener
		{
			private ProductBase outer;

			public RatingPortSink(ProductBase enclosing_InnerClassAccess)
			{
				outer = enclosing_InnerClassAccess;
				if (enclosing_InnerClassAccess == null)
				{
					outer.GetType();
				}
			}
			
			public virtual void  connected(Pin pin)
			{
				outer.ratingConnected(pin);
			}

			public virtual void  disconnected(Pin pin)
			{
				outer.ratingDisconnected(pin);
			}
		}
		
		public partial class RatingSink : StateChangeListener
		{
			private ProductBase outer;

			public RatingSink(ProductBase enclosing_InnerClassAccess)
			{
				outer = enclosing_InnerClassAccess;
				if (enclosing_InnerClassAccess == null)
				{
					outer.GetType();
				}
			}
		}
		
		/// <summary>
		/// Routes host pin events, which refresh the host moniker, context and license service.
		/// </summary>
		public class HostPortSink : Portal.Listener
		{
			private ProductBase outer;

			public HostPortSink(ProductBase enclosing_InnerClassAccess)
			{
				outer = enclosing_InnerClassAccess;
				if (enclosing_InnerClassAccess == null)
				{
					outer.GetType();
				}
			}
			public virtual void  connected(Pin pin)
			{
				outer.hostConnected(pin);
			}

			public virtual void  disconnected(Pin pin)
			{
				outer.hostDisconnected(pin);
			}
		}
		
		/// <summary>
		/// Routes product pin events, which add or remove child entries and notify product
		/// listeners.
		/// </summary>
		public class ProductPortSink : Portal.Listener
		{
			private ProductBase outer;

			public ProductPortSink(ProductBase enclosing_InnerClassAccess)
			{
				outer = enclosing_InnerClassAccess;
				if (enclosing_InnerClassAccess == null)
				{
					outer.GetType();
				}
			}
			public virtual void  connected(Pin pin)
			{
				outer.productConnected(pin);
			}
			
			public virtual void  disconnected(Pin pin)
			{
				outer.productDisconnected(pin);
			}
		}
		
		/// <summary>
		/// Routes session pin events, which add or remove child entries and notify session
		/// listeners.
		/// </summary>
		public class SessionPortSink : Portal.Listener
		{
			private ProductBase outer;

			public SessionPortSink(ProductBase enclosing_InnerClassAccess)
			{
				outer = enclosing_InnerClassAccess;
				if (enclosing_InnerClassAccess == null)
				{
					outer.GetType();
				}
			}
			public virtual void  connected(Pin pin)
			{
				outer.sessionConnected(pin);
			}
			
			public virtual void  disconnected(Pin pin)
			{
				outer.sessionDisconnected(pin);
			}
		}
		
		/// <summary>
		/// Attached to each child actor's model port in addChildModel, so a child's model appearing
		/// or going away updates this product's child entry.
		/// </summary>
		public class ChildModelPortSink : Portal.Listener
		{
			private ProductBase outer;
			
			public ChildModelPortSink(ProductBase enclosing_InnerClassAccess)
			{
				outer = enclosing_InnerClassAccess;
				if (enclosing_InnerClassAccess == null)
				{
					outer.GetType();
				}
			}
			public virtual void  connected(Pin pin)
			{
				outer.childModelConnected(pin);
			}
			public virtual void  disconnected(Pin pin)
			{
				outer.childModelDisconnected(pin);
			}
		}
		
		/// <summary>
		/// Forwards any change of the active data source to activeDataChanged; the event details
		/// are not passed on.
		/// </summary>
		public class ActiveDataSink : DataSource.ChangeListener
		{
			private ProductBase outer;

			public ActiveDataSink(ProductBase enclosing_InnerClassAccess)
			{
				outer = enclosing_InnerClassAccess;
				if (enclosing_InnerClassAccess == null)
				{
					outer.GetType();
				}
			}
			public virtual void  occurred(DataSource source, DataSource.ChangeEvent @event)
			{
				outer.activeDataChanged();
			}
		}
		
		/// <summary>
		/// Passes backbone singleton notices to singletonChanged and returns its answer.
		/// </summary>
		public class BackboneSink : Backbone.Listener
		{
			private ProductBase outer;

			public BackboneSink(ProductBase enclosing_InnerClassAccess)
			{
				outer = enclosing_InnerClassAccess;
				if (enclosing_InnerClassAccess == null)
				{
					outer.GetType();
				}
			}
			public virtual bool occurred(System.String singleton)
			{
				return outer.singletonChanged(singleton);
			}
		}
		
		/// <summary>
		/// A replaced host context triggers a full rebuild of the local context.
		/// </summary>
		public class HostSink : Host.Listener
		{
			private ProductBase outer;
			
			public HostSink(ProductBase enclosing_InnerClassAccess)
			{
				outer = enclosing_InnerClassAccess;
				if (enclosing_InnerClassAccess == null)
				{
					outer.GetType();
				}
			}
			public virtual AsyncResult contextChanged(Host host)
			{
				outer.hostContextChanged();
				return outer.voidResult;
			}
		}
		
		/// <summary>
		/// Single attribute changes in the host context are copied one at a time.
		/// </summary>
		public class HostContextSink : lornevia.c4.Context.Listener
		{
			private ProductBase outer;
			
			public HostContextSink(ProductBase enclosing_InnerClassAccess)
			{
				outer = enclosing_InnerClassAccess;
				if (enclosing_InnerClassAccess == null)
				{
					outer.GetType();
				}
			}
			public virtual AsyncResult attributeChanged(lornevia.c4.Context context, System.String attribute, System.String value)
			{
				outer.hostContextAttributeChanged(attribute, value);
				return outer.voidResult;
			}
		}
		
		/// <summary>
		/// Lets the product rewrite a server's start options through iapServerStarting.
		/// </summary>
		public class IapMgrSink : IAPMgr.Listener
		{
			private ProductBase outer;

			public IapMgrSink(ProductBase enclosing_InnerClassAccess)
			{
				outer = enclosing_InnerClassAccess;
				if (enclosing_InnerClassAccess == null)
				{
					outer.GetType();
				}
			}
			public virtual System.String serverStarting(IAPMgr.Server server, System.String options)
			{
				return outer.iapServerStarting(server, options);
			}
		}
		
		/// <summary>
		/// Relays the primary session's session events to this product's session listeners.
		/// </summary>
		public class PrimarySessionSink : Session.Listener
		{
			private ProductBase outer;
			
			public PrimarySessionSink(ProductBase enclosing_InnerClassAccess)
			{
				outer = enclosing_InnerClassAccess;
				if (enclosing_InnerClassAccess == null)
				{
					outer.GetType();
				}
			}
			public virtual AsyncResult sessionChanged(Session session, System.String id, bool added)
			{
				outer.fireSessionChanged(id, added);
				return outer.voidResult;
			}
		}
		
		public partial class UsedDataProduct : UsedDataManager.Product
		{
			private ProductBase outer;

			public UsedDataProduct(ProductBase enclosing_InnerClassAccess)
			{
				outer = enclosing_InnerClassAccess;
				if (enclosing_InnerClassAccess == null)
				{
					outer.GetType();
				}
			}
		}
		
		/// <summary>
		/// On its first expand, copies every entry of the stored properties into the props argument
		/// and then expands through Locator; the copy happens once per expander, so only the props
		/// passed in that first call receive the entries.
		/// </summary>
		public class PreferenceExpander : Preference.Expander
		{
			private bool appDataPathInitializationCompelete = false;
			private bool propsInitializationCompelete = false;

			private ProductBase outer;
			
			public readonly java.util.Properties properties;
			
			public virtual System.String expand(System.String key, System.String value, java.util.Properties props)
			{
				if (!propsInitializationCompelete)
				{
					java.util.Iterator e = ((java.util.Hashtable) properties).entrySet().iterator();
					while (e.hasNext())
					{
						java.util.Map.Entry ee = (java.util.Map.Entry) e.next();
						System.String k = (System.String) ee.getKey();
						System.String v = (System.String) ee.getValue();
						props.setProperty(k, v);
					}
					propsInitializationCompelete = true;
				}
				
				return lornevia.application.core.utilities.Locator.expand(value, props);
			}
			public PreferenceExpander(ProductBase enclosing_InnerClassAccess, java.util.Properties h)
			{
				outer = enclosing_InnerClassAccess;
				if (enclosing_InnerClassAccess == null)
				{
					outer.GetType();
				}
				properties = h;
				appDataPathInitializationCompelete = false;
				propsInitializationCompelete = false;
			}
		}
		
		/// <summary>
		/// Scheduled by licenseStartRenewTimer; each run calls licenseRenew.
		/// </summary>
		public class LicenseRenewer : java.lang.Runnable
		{
			private ProductBase outer;

			public LicenseRenewer(ProductBase enclosing_InnerClassAccess)
			{
				outer = enclosing_InnerClassAccess;
				if (enclosing_InnerClassAccess == null)
				{
					outer.GetType();
				}
			}
			public virtual void  run()
			{
				outer.licenseRenew();
			}
		}
		
		/// <summary>
		/// Registered on an in-progress uninitialize; when it completes, the waiting initialize is
		/// posted if it is still requested, and the finished uninitialize is cleared.
		/// </summary>
		public class InitializeContinuation : AsyncResult.Listener
		{
			private ProductBase outer;

			public InitializeContinuation(ProductBase enclosing_InnerClassAccess)
			{
				outer = enclosing_InnerClassAccess;
				if (enclosing_InnerClassAccess == null)
				{
					outer.GetType();
				}
			}
			public virtual void  complete(AsyncResult result)
			{
				if (outer.initializeResult != null)
				{
					outer.uninitializeResult = null;
					outer.postmaster.post(outer.initializeResult);
				}
			}
		}
		
		/// <summary>
		/// Registered on an in-progress initialize; when it completes, the waiting uninitialize is
		/// posted if it is still requested, and the finished initialize is cleared.
		/// </summary>
		public class UninitializeContinuation : AsyncResult.Listener
		{
			private ProductBase outer;

			public UninitializeContinuation(ProductBase enclosing_InnerClassAccess)
			{
				outer = enclosing_InnerClassAccess;
				if (enclosing_InnerClassAccess == null)
				{
					outer.GetType();
				}
			}
			public virtual void  complete(AsyncResult result)
			{
				if (outer.uninitializeResult != null)
				{
					outer.initializeResult = null;
					outer.postmaster.post(outer.uninitializeResult);
				}
			}
		}
	}
}
