using System;
namespace lornevia.application.plugin
{
	using DataSet = lornevia.data.model.DataSet;
	using StateChangeEvent = lornevia.data.model.StateChangeEvent;
	using AttributeStateChange = lornevia.data.model.AttributeStateChange;
	using ContextBroker = lornevia.core.ContextBroker;
	using Pin = lornevia.core.Pin;
	using Port = lornevia.core.Port;
	using PortalImpl = lornevia.core.PortalImpl;
	using Log = lornevia.application.core.utilities.Log;
	using Aliases = lornevia.application.core.utilities.Aliases;
	using AsyncResult = lornevia.c4.AsyncResult;
	using Host = lornevia.c4.Host;
	using Product = lornevia.c4.Product;
	using Service = lornevia.c4.Service;
	using LicenseService = lornevia.c4.services.LicenseService;
	using ProductInformation = lornevia.c4.utilities.ProductInformation;
	using CompletedResult = lornevia.c4.utilities.CompletedResult;
	using Result = lornevia.c4.utilities.Result;
	using Postmaster = lornevia.toolkit.Postmaster;
	using Preference = lornevia.util.Preference;
	using Platform = lornevia.util.Platform;
	using IAPMgr = lornevia.application.services.iap.IAPMgr;
	using BaseInstaller = lornevia.application.plugin.installer.BaseInstaller;
	using Model = lornevia.application.core.interfaces.Product.Model;

	public abstract partial class ProductBase
	{
		/// <summary>
		/// Builds the product's ports and listeners, finds its catalog information, takes the keys
		/// of its sealed ports, wires its own controller and information data sets and reads its
		/// configuration. parent is the window owner handed to ProductBasePlatform.
		/// </summary>
		public ProductBase(System.Object parent) : base(parent)
		{
			// The command line's -D properties (the installer's bootstrap hands its properties and
			// the install action on so) are system properties of the product.
			ProductUtil.parseCmdLineProperties();
			checkForDebugger();
			this.postmaster = (Postmaster) ContextBroker.bindToObject("#Postmaster");
			this.voidResult = new CompletedResult(this, null);
			this.productListeners = new java.util.ArrayList();
			this.sessionListeners = new java.util.ArrayList();
			this.controllerListeners = new java.util.ArrayList();
			this.hostListeners = new java.util.ArrayList();
			this.availableServices = new java.util.HashMap();
			this.existingServices = new java.util.HashMap();

			this.modelPortSink = new ModelPortSink(this);
			this.modelSink = new ModelSink(this);
			this.controllerPortSink = new ControllerPortSink(this);
			this.controllerSink = new ControllerSink(this);
			this.informationPortSink = new InformationPortSink(this);
			this.informationSink = new InformationSink(this);
			this.ratePortSink = new RatePortSink(this);
			this.dataPortSink = new DataPortSink(this);
			this.ratingPortSink = new RatingPortSink(this);
			this.ratingSink = new RatingSink(this);
			this.hostPortSink = new HostPortSink(this);
			this.productPortSink = new ProductPortSink(this);
			this.sessionPortSink = new SessionPortSink(this);
			this.childModelPortSink = new ChildModelPortSink(this);
			this.activeDataSink = new ActiveDataSink(this);
			this.backboneSink = new BackboneSink(this);
			this.hostListener = new HostSink(this);
			this.hostContextListener = new HostContextSink(this);
			this.iapMgrListener = new IapMgrSink(this);
			this.primarySessionListener = new PrimarySessionSink(this);
			this.usedDataManagerProduct = new UsedDataProduct(this);
			this.usedDataManager = new UsedDataManager(this.usedDataManagerProduct);

			this.portal = new PortalImpl(this, portDefinitions);
			this.controllerPortKey = this.port("#ControllerPort").acquireKey();
			this.informationPortKey = this.port("#InformationPort").acquireKey();
			this.ratingPortKey = this.port("#RatingPort").acquireKey();
			this.productPortKey = this.port("#ProductPort").acquireKey();
			this.sessionPortKey = this.port("#SessionPort").acquireKey();
			this.port("#ModelPort").addListener(this.modelPortSink);
			this.port("#ControllerPort").addListener(this.controllerPortSink);
			this.port("#InformationPort").addListener(this.informationPortSink);
			this.port("#RatePort").addListener(this.ratePortSink);
			this.port("#DataPort").addListener(this.dataPortSink);
			this.port("#RatingPort").addListener(this.ratingPortSink);
			this.port("#HostPort").addListener(this.hostPortSink);
			this.port("#ProductPort").addListener(this.productPortSink);
			this.port("#SessionPort").addListener(this.sessionPortSink);

			this.productInformation = (ProductInformation) ProductInformation.getInformation(Result.resolveAsString(this.getProductIdentifier()));
			this.backboneFactory = new BackboneFactory(this, this.getName());
			this.setPrimarySession(this);

			this.bootstrapConfiguration();
			this.initializeController();
			this.initializeInformation();
			this.constructedFlag = true;
			this.installAction();
		}

		/// <summary>
		/// Runs the installers when the product is started for an install action (the
		/// InstallAction property that the installer's bootstrap hands on): install, repair
		/// (also the "Repair" an installer leaves for a retry) or uninstall. None runs nothing.
		/// </summary>
		public virtual void installAction()
		{
			System.String action = Preference.getString(java.lang.Class.FromType(typeof(lornevia.application.Root)), "InstallAction", "").Trim();
			if (action.Equals("install", StringComparison.OrdinalIgnoreCase))
			{
				this.install();
			}
			else if (action.Equals("repair", StringComparison.OrdinalIgnoreCase))
			{
				this.repair();
			}
			else if (action.Equals("uninstall", StringComparison.OrdinalIgnoreCase))
			{
				this.uninstall();
			}
		}

		/// <summary>
		/// Installs with every installer, in their order.
		/// </summary>
		public virtual void install()
		{
			if (Preference.getString(java.lang.Class.FromType(typeof(lornevia.application.Root)), lornevia.application.installer.BaseInstallerProperties.DEBUGINSTALL_IPROPERTY, "") != "")
			{
				lornevia.application.core.utilities.SimpleForm.message(getStringResource("StartingInstall"));
			}
			java.util.ArrayList installers = this.getInstallers();
			for (int index = 0; installers != null && index < installers.size(); index++)
			{
				BaseInstaller current = (BaseInstaller) installers.get(index);
				if (current != null)
				{
					this.install(current);
				}
			}
		}

		/// <summary>
		/// Installs with one installer; a failure is logged so that the installers after it still
		/// run.
		/// </summary>
		public virtual void install(BaseInstaller installer)
		{
			try
			{
				installer.install(this);
			}
			catch (System.Exception e)
			{
				logger.error("Install by [" + installer.GetType().FullName + "] failed (" + e + ").");
			}
		}

		/// <summary>
		/// The product's certificate: the one its assembly is signed with, as PEM text, which the
		/// host's ProductValidator checks against the C4 certificate authority. An assembly that
		/// is not signed gives an empty answer, which the validator refuses.
		/// </summary>
		public override AsyncResult validate(System.String unused)
		{
			System.String certificate = "";
			try
			{
				System.Security.Cryptography.X509Certificates.X509Certificate signer = System.Security.Cryptography.X509Certificates.X509Certificate.CreateFromSignedFile(this.GetType().Assembly.Location);
				certificate = "-----BEGIN CERTIFICATE-----\n" + Convert.ToBase64String(signer.Export(System.Security.Cryptography.X509Certificates.X509ContentType.Cert), Base64FormattingOptions.InsertLineBreaks) + "\n-----END CERTIFICATE-----\n";
			}
			catch (System.Exception e)
			{
				logger.warning("Product's assembly carries no certificate (" + e.Message + ").");
			}
			return new CompletedResult(this, certificate);
		}

		/// <summary>
		/// A service of the product's own list (its services and the product services
		/// templates), made once per name and context; any other is asked of the host. Null when
		/// neither has it.
		/// </summary>
		public override AsyncResult getService(System.String name, lornevia.c4.Context context)
		{
			this.initializeServices();
			ServiceKey key = new ServiceKey(name, context);
			java.lang.@ref.WeakReference reference = (java.lang.@ref.WeakReference) this.existingServices.get(key);
			System.Object service = (reference != null) ? reference.get() : null;
			if (service == null)
			{
				System.String className = (System.String) this.availableServices.get(name);
				if (className != null && className.Length > 0)
				{
					service = java.lang.Class.forName(className).newInstance();
					((Service) service).setHost(this);
					((Service) service).setContext(context);
					this.existingServices.put(key, new java.lang.@ref.WeakReference(service));
				}
				else
				{
					Host host = (Host) Result.resolve(this.getHost());
					if (host != null && (!this.Equals(host)))
					{
						return host.getService(name, context);
					}
				}
			}
			return new CompletedResult(this, service);
		}

		/// <summary>
		/// Reads the services the product offers (name and class) from the product services
		/// template of ProductBase and the services template of the product's class, again only
		/// when one of their properties has changed.
		/// </summary>
		public virtual void initializeServices()
		{
			if (this.servicePropertyChanged())
			{
				this.availableServices.clear();
				this.addServices(Preference.getTemplate(java.lang.Class.FromType(typeof(ProductBase)), "product.services.model", "product.services.graft", null));
				this.addServices(Preference.getTemplate(java.lang.Class.FromType(this.GetType()), "services.model", "services.graft", null));
			}
		}

		private void addServices(DataSet services)
		{
			if (services != null && services.contains(lornevia.application.core.interfaces.Product.Attributes.service))
			{
				for (int i = 0; i < services.sizeOf(lornevia.application.core.interfaces.Product.Attributes.service); i++)
				{
					DataSet service = services.getDataSetAt(lornevia.application.core.interfaces.Product.Attributes.service, i, null);
					System.String name = service.getStringAt(lornevia.application.core.interfaces.Product.Attributes.Service.serviceName, 0, "").Trim();
					if (name.Length > 0)
					{
						this.availableServices.put(name, service.getStringAt(lornevia.application.core.interfaces.Product.Attributes.Service.serviceClass, 0, "").Trim());
					}
				}
			}
		}

		/// <summary>
		/// The template the product model is completed from: the data set the model and graft
		/// preferences of the product's class name; null when they name none.
		/// </summary>
		public virtual DataSet getTemplate()
		{
			return Preference.getTemplate(java.lang.Class.FromType(this.GetType()), "model", "graft", null);
		}

		/// <summary>
		/// Sets the system properties that the properties model and graft preferences of the
		/// product's class name, expanded against the given properties; none when no model is
		/// named.
		/// </summary>
		public virtual void initializeProperties(java.util.Properties properties)
		{
			java.lang.Class productClass = java.lang.Class.FromType(this.GetType());
			if (Platform.getSystemProperty(Preference.path(productClass, "properties.model")) != null)
			{
				Preference.loadProperties(productClass, "properties.model", "properties.graft", null, new PreferenceExpander(this, properties));
			}
		}

		/// <summary>
		/// Loads the defaults that the preferences model and graft preferences of the product's
		/// class name into the user preferences, keeping values already set.
		/// </summary>
		public virtual void initializePreferences()
		{
			java.lang.Class productClass = java.lang.Class.FromType(this.GetType());
			if (Preference.getString(productClass, "preferences.model", null) != null)
			{
				Preference.loadPreferences(java.util.prefs.Preferences.userRoot(), productClass, "preferences.model", "preferences.graft", null, new PreferenceExpander(this, new java.util.Properties()));
			}
		}

		/// <summary>
		/// Registers the product's class aliases (its aliases template) for the current toolkit.
		/// </summary>
		public virtual void initializeAliases()
		{
			Aliases.getInstance().addClasses(this);
		}

		/// <summary>
		/// Repairs with one installer; a failure is logged so that the installers after it still
		/// run.
		/// </summary>
		public virtual void repair(BaseInstaller installer)
		{
			try
			{
				installer.repair(this);
			}
			catch (System.Exception e)
			{
				logger.error("Repair by [" + installer.GetType().FullName + "] failed (" + e + ").");
			}
		}

		public virtual void uninstall(BaseInstaller installer)
		{
			try
			{
				installer.uninstall(this);
			}
			catch (System.Exception e)
			{
				logger.error("Uninstall by [" + installer.GetType().FullName + "] failed (" + e + ").");
			}
		}

		/// <summary>
		/// Connects the model (or, with null, only disconnects the one before).
		/// </summary>
		public override void setModel(DataSet model)
		{
			Port port = this.port("#ModelPort");
			port.clear();
			if (model != null)
			{
				port.connect(model);
			}
		}

		/// <summary>
		/// Rates the data: wires it to the rate pin of the id, or unwires the pin when data is
		/// null.
		/// </summary>
		public override AsyncResult rateData(System.String id, System.String data)
		{
			Port port = this.port("#RatePort");
			if (port.contains(id))
			{
				port.disconnect(id);
			}
			if (data != null)
			{
				port.connect(id, data);
			}
			return this.voidResult;
		}

		/// <summary>
		/// Rated data is registered in the data context like used data, the rate rating is
		/// brought up to date and the listeners are told.
		/// </summary>
		public virtual void rateConnected(Pin pin)
		{
			if (pin.wire() != null)
			{
				if (!this.dataMap.containsKey(pin.wire()))
				{
					System.String id = "rate_" + pin.name() + "_" + (dataId++);
					this.dataMap.put(pin.wire(), id);
					this.getDataContext().addData(id, pin.wire(), false);
				}
				this.updateRating("rate");
				this.fireRatedDataChanged(pin.name(), (System.String) pin.wire());
			}
		}

		public virtual void rateDisconnected(Pin pin)
		{
			if (pin.wire() != null)
			{
				this.removeData(pin.wire());
				this.updateRating("rate");
				this.fireRatedDataChanged(pin.name(), null);
			}
		}

		/// <summary>
		/// Used data that is unwired leaves the data context; the data rating follows and the
		/// listeners are told.
		/// </summary>
		public virtual void dataDisconnected(Pin pin)
		{
			if (pin.wire() != null)
			{
				this.removeData(pin.wire());
				this.updateRating("data");
				java.util.Iterator v = this.productListeners.iterator();
				while (v.hasNext())
				{
					Product.Listener listener = (Product.Listener) v.next();
					listener.usedDataChanged(this, pin.name(), null);
				}
			}
		}

		private void removeData(System.Object wire)
		{
			System.String id = (System.String) this.dataMap.remove(wire);
			if (id != null)
			{
				this.getDataContext().removeData(id);
			}
		}

		private void fireRatedDataChanged(System.String id, System.String data)
		{
			java.util.Iterator v = this.productListeners.iterator();
			while (v.hasNext())
			{
				Product.Listener listener = (Product.Listener) v.next();
				listener.ratedDataChanged(this, id, data);
			}
		}

		/// <summary>
		/// Scores the data context's source with the product's criteria into the rating of the
		/// type ("rate" or "data"): granularity, score and the accepted, validated and rejected
		/// items. Nothing happens without such a rating or without criteria.
		/// </summary>
		public virtual void updateRating(System.String type)
		{
			Port port = this.port("#RatingPort");
			if (this.dataCriteria == null || !port.contains(type))
			{
				return;
			}
			DataSet rating = (DataSet) port.pin(type).wire();
			java.util.List accepted = new java.util.ArrayList();
			java.util.List validated = new java.util.ArrayList();
			java.util.List rejected = new java.util.ArrayList();
			int score = this.dataCriteria.match(this.getDataContext().getSource(), accepted, validated, rejected);
			rating.beginUpdate();
			rating.setAt(Model.Rating.type, 0, type);
			rating.setAt(Model.Rating.granularity, 0, this.dataCriteria.granularity());
			rating.setAt(Model.Rating.score, 0, score);
			rating.set(Model.Rating.accepted, toStrings(accepted));
			rating.set(Model.Rating.validated, toStrings(validated));
			rating.set(Model.Rating.rejected, toStrings(rejected));
			rating.endUpdate();
		}

		private static System.String[] toStrings(java.util.List items)
		{
			System.String[] strings = new System.String[items.size()];
			for (int i = 0; i < strings.Length; i++)
			{
				strings[i] = System.Convert.ToString(items.get(i));
			}
			return strings;
		}

		/// <summary>
		/// All data loaded in the data context is active; the product is told it changed.
		/// </summary>
		public virtual void updateActiveDataOldSchool()
		{
			this.activeDataChanged();
		}

		/// <summary>
		/// Only the data the data rating accepts is active: the accepted items are loaded, the
		/// others unloaded, and the product is told.
		/// </summary>
		public virtual void updateActiveDataNewSchool()
		{
			if (this.rating[1] != null)
			{
				java.util.List accepted = java.util.Arrays.asList((System.Object[]) Result.resolve(this.rating[1].getAccepted()));
				java.util.Iterator i = this.dataMap.values().iterator();
				while (i.hasNext())
				{
					System.String id = (System.String) i.next();
					if (accepted.contains(id))
					{
						this.getDataContext().loadData(id);
					}
					else
					{
						this.getDataContext().unloadData(id);
					}
				}
			}
			this.activeDataChanged();
		}

		/// <summary>
		/// Reports a move or resize of the product's window into the controller's position,
		/// only when it differs from the position held.
		/// </summary>
		public override void windowPositionChanged(int x, int y, int w, int h)
		{
			DataSet controller = this.getControllerDataSet();
			int[] position = new int[] { x, y, w, h };
			int[] held = (int[]) Result.resolve(this.getPosition());
			if (held == null || held.Length != 4 || held[0] != x || held[1] != y || held[2] != w || held[3] != h)
			{
				controller.set(Model.Controller.position, position);
			}
		}

		/// <summary>
		/// Whether the licence service grants the product's licence (always for a product that
		/// needs none); a failing service counts as no.
		/// </summary>
		public virtual System.Boolean licenseAvailable()
		{
			if (this.isUnlicensed())
			{
				return true;
			}
			bool available = false;
			try
			{
				LicenseService service = this.getLicenseService();
				available = service != null && Result.resolveAsBoolean(service.hasLicense(this.getLicenseIdentifier()));
			}
			catch (System.Exception e)
			{
				logger.warning("Could not check license [" + this.getLicenseIdentifier() + "] (" + e.Message + ").");
			}
			return available;
		}

		public virtual void licenseRelease()
		{
			this.licenseRelease(this.xmlLicenseString);
		}

		/// <summary>
		/// Stops renewing and hands the licence back to the service; the product holds no licence
		/// afterwards.
		/// </summary>
		public virtual void licenseRelease(System.String xmlLicense)
		{
			this.licenseStopRenewTimer();
			try
			{
				if (this.licenseService != null && xmlLicense != null)
				{
					Result.resolve(this.licenseService.releaseLicense(xmlLicense));
				}
			}
			catch (System.Exception e)
			{
				logger.warning("Could not release license (" + e.Message + ").");
			}
			this.productLicense = null;
			this.xmlLicenseString = null;
		}

		/// <summary>
		/// Renews the held licence with the service; a renewed licence that does not validate is
		/// dropped and renewing stops.
		/// </summary>
		public virtual void licenseRenew()
		{
			if (this.productLicense == null || this.licenseService == null)
			{
				return;
			}
			try
			{
				System.String xmlLicense = Result.resolveAsString(this.licenseService.renewLicense(this.xmlLicenseString));
				License license = this.licenseCreate(xmlLicense, this.getLicenseType());
				this.licenseValidate(license);
				this.productLicense = license;
				this.xmlLicenseString = xmlLicense;
			}
			catch (System.Exception e)
			{
				logger.error("License renewal failed (" + e.Message + ").");
				this.productLicense = null;
				this.xmlLicenseString = null;
				this.licenseStopRenewTimer();
			}
		}

		private partial class OpenSessionResult
		{
			/// <summary>
			/// Makes the session, another instance of the product's class led by this primary,
			/// wires it to the session port under its id and initializes it.
			/// </summary>
			public virtual void run()
			{
				Product session = (Product) java.lang.Class.FromType(outer.GetType()).newInstance();
				if (session is ProductBase)
				{
					((ProductBase) session).setPrimarySession(outer);
				}
				session.setHost((Host) Result.resolve(outer.getHost()));
				outer.sessionPortKey.connect(this.id, session);
				session.initialize();
				this.session = session;
				this.complete(session);
			}
		}

		private partial class CloseSessionResult
		{
			/// <summary>
			/// Unwires the session of the id and uninitializes it.
			/// </summary>
			public virtual void run()
			{
				Product session = (Product) outer.sessionPortKey.port().pin(this.id).wire();
				outer.sessionPortKey.disconnect(this.id);
				if (session is ProductBase)
				{
					((ProductBase) session).setPrimarySession(null);
				}
				session.uninitialize();
				this.complete(session);
			}
		}

		public partial class ModelSink
		{
			/// <summary>
			/// Changes of the model's rating or child lists are checked and passed on.
			/// </summary>
			public virtual void occurred(System.Object source, StateChangeEvent e)
			{
				bool ratingChanged = false;
				bool childChanged = false;
				for (int i = 0; i < e.size(); i++)
				{
					if (e.get(i) is AttributeStateChange)
					{
						int tag = ((AttributeStateChange) e.get(i)).tag();
						ratingChanged = ratingChanged || tag == Model.rating;
						childChanged = childChanged || tag == Model.child;
					}
				}
				if (ratingChanged)
				{
					outer.ratingChanged();
				}
				if (childChanged)
				{
					outer.childChanged();
				}
			}
		}

		public partial class ControllerSink
		{
			/// <summary>
			/// Each changed controller attribute is applied to the window and told to the
			/// controller listeners.
			/// </summary>
			public virtual void occurred(System.Object source, StateChangeEvent e)
			{
				for (int i = 0; i < e.size(); i++)
				{
					if (!(e.get(i) is AttributeStateChange))
					{
						continue;
					}
					int tag = ((AttributeStateChange) e.get(i)).tag();
					if (tag == Model.Controller.decorations)
					{
						outer.controllerDecorationsChanged();
					}
					else if (tag == Model.Controller.useable)
					{
						outer.controllerUseableChanged();
					}
					else if (tag == Model.Controller.owner)
					{
						outer.controllerOwnerChanged();
					}
					else if (tag == Model.Controller.position)
					{
						outer.controllerPositionChanged();
					}
					else if (tag == Model.Controller.progress)
					{
						outer.controllerProgressChanged();
					}
					else if (tag == Model.Controller.state)
					{
						outer.controllerStateChanged();
					}
					else if (tag == Model.Controller.status)
					{
						outer.controllerStatusChanged();
					}
					else if (tag == Model.Controller.shown)
					{
						outer.controllerShownChanged();
					}
					else if (tag == Model.Controller.window)
					{
						outer.controllerWindowChanged();
					}
					else if (tag == Model.Controller.zOrder)
					{
						outer.controllerZOrderChanged();
					}
				}
			}
		}

		public partial class InformationSink
		{
			/// <summary>
			/// The information is read-only once filled: any change is refused.
			/// </summary>
			public virtual void occurred(System.Object source, StateChangeEvent e)
			{
				for (int i = 0; i < e.size(); i++)
				{
					if (e.get(i) is AttributeStateChange)
					{
						outer.readonlyAttributeChanged(((AttributeStateChange) e.get(i)).definition().getName());
					}
				}
			}
		}

		public partial class RatingSink
		{
			/// <summary>
			/// A change of a rating's accepted list is passed on with that rating.
			/// </summary>
			public virtual void occurred(System.Object source, StateChangeEvent e)
			{
				for (int i = 0; i < e.size(); i++)
				{
					if (e.get(i) is AttributeStateChange && ((AttributeStateChange) e.get(i)).tag() == Model.Rating.accepted)
					{
						outer.ratingAcceptedChanged((DataSet) e.getSource());
						return;
					}
				}
			}
		}

		public partial class UsedDataProduct
		{
			/// <summary>
			/// Wires the data to the data pin of the id, in place of the data it had; null data only
			/// unwires it.
			/// </summary>
			public virtual AsyncResult useData(UsedDataManager mgr, System.String id, System.String data)
			{
				Port port = outer.port("#DataPort");
				if (port.contains(id))
				{
					port.disconnect(id);
				}
				if (data != null)
				{
					port.connect(id, data);
				}
				return outer.voidResult;
			}
		}
	}
}
