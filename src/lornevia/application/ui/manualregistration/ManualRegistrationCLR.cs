/*
 * A Windows Forms control for manual registration that shows an on/off check box and a Clear
 * button. It passes its port, listener, model and clear operations to a ManualRegistrationCore it
 * creates with itself as owner. The constructor builds the controls, then the core, then registers
 * a StatusChangeSink and calls reconfigure, so the buttons match the core's state from the start.
 * Each status-changed event from the core refreshes the buttons again, and user clicks go back to
 * the core through setActive and clearRegistration.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;
using Event = System.EventArgs;
using lornevia.application.ui.manualregistration.events;
using lornevia.application.core.interfaces;
using lornevia.application.core.utilities;
using lornevia.core;
using lornevia.data.model;
using lornevia.util;
using ContextBroker = lornevia.core.ContextBroker;
namespace lornevia.application.ui.manualregistration
{
	
	public class ManualRegistrationCLR : System.Windows.Forms.UserControl, ManualRegistration
	{
		private System.ComponentModel.Container components = null;
		private readonly ManualRegistrationListener manualRegistrationSink;
		private readonly lornevia.application.core.interfaces.Logger logger;
		private readonly ManualRegistrationCore core;
		/// <summary>
		/// The one-element array holds the shared manager and is also the lock target for binding
		/// it lazily.
		/// </summary>
		private static LocaleResourceManager[] lrm = new LocaleResourceManager[1];
		private java.lang.Class klass;
		private String fileBase;
		private static LocaleResourceManager lrmInstance
		{
			get
			{
				// The outer test skips locking once the manager is bound; the inner test stops a
				// thread that waited on the lock from binding it a second time.
				if (lrm[0] == null) {
					lock (lrm) {
						if (lrm[0] == null) {
							lrm[0] = (LocaleResourceManager)ContextBroker.bindToObject("#LocaleResourceManager");
						}
					}
				}
				return lrm[0];
			}
			
		}


		private System.Windows.Forms.Label lblManualRegistration;
		private System.Windows.Forms.Button btnClear;
		private System.Windows.Forms.CheckBox btnOnOff;
		
		
		public ManualRegistrationCLR() : base()
		{
			manualRegistrationSink = new StatusChangeSink(this);
			klass = com.ms.vjsharp.lang.ObjectImpl.getClass(this);
			// fileBase is the runtime class name plus "Resource", so a subclass reads its strings
			// from its own resource file.
			fileBase = klass.getName() + "Resource";
			// InitializeComponent must run before reconfigure, because reconfigure writes to
			// btnOnOff and btnClear.
			InitializeComponent();
			
			logger = lornevia.application.core.utilities.Log.getLogger(this);
			logger.info("ManualRegistrationCLR instantiation started.");
			
			core = new ManualRegistrationCore(this);
			// The sink is registered before the first reconfigure, so every later status change
			// from the core also refreshes the buttons.
			core.addListener(manualRegistrationSink);
			reconfigure();
			
			logger.info("ManualRegistrationCLR instantiation completed.");
		}
		protected internal virtual String getStringResource(String key)
		{
			return lrmInstance.getStringResource(klass, fileBase, key);
		}
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}


		public virtual void addListener(lornevia.application.ui.manualregistration.events.ManualRegistrationListener listener)
		{
			core.addListener(listener);
		}

		public virtual void removeListener(lornevia.application.ui.manualregistration.events.ManualRegistrationListener listener)
		{
			core.removeListener(listener);
		}

        public virtual java.util.Iterator ports()
		{
			return core.ports();
		}

		public virtual Port port(String name)
		{
			return core.port(name);
		}

		public virtual void addPort(Port.Definition defn)
		{
			core.addPort(defn);
		}

		public virtual bool containsPort(String role)
		{
			return core.containsPort(role);
		}
		
		public virtual void clear()
		{
			core.clear();
		}

		public virtual void addListener(Portal.Listener listener)
		{
            core.addListener(listener);
		}

		public virtual void removeListener(Portal.Listener listener)
		{
            core.removeListener(listener);
		}

		public virtual DataSet getModel()
		{
			return core.getModel();
		}

		public virtual void setModel(DataSet model)
		{
			core.setModel(model);
		}

		private void reconfigure()
		{
			logger.debug("Reconfiguring...");
			
			if (core != null) {
				btnOnOff.Enabled = core.isAvailable();
				// Setting Checked raises CheckedChanged when the value differs, which calls
				// core.setActive with the state just read from the core.
				btnOnOff.Checked = core.isActive();
				btnOnOff.Text = (!core.isActive()) ? getStringResource("OffText") : getStringResource("OnText");
				// Clear is enabled only while registration is available and switched off; for
				// example, available and active gives Checked true, so Clear is disabled.
				btnClear.Enabled = (core.isAvailable() && !btnOnOff.Checked) ? true : false;
			}

			logger.debug("Reconfigure complete.");
		}


		
		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ManualRegistrationCLR));
			this.btnOnOff = new System.Windows.Forms.CheckBox();
			this.lblManualRegistration = new System.Windows.Forms.Label();
			this.btnClear = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// btnOnOff
			// 
			resources.ApplyResources(this.btnOnOff, "btnOnOff");
			this.btnOnOff.BackColor = System.Drawing.SystemColors.Control;
			this.btnOnOff.Name = "btnOnOff";
			this.btnOnOff.UseVisualStyleBackColor = false;
			this.btnOnOff.CheckedChanged += new System.EventHandler(this.btnOnOff_CheckedChanged);
			// 
			// lblManualRegistration
			// 
			resources.ApplyResources(this.lblManualRegistration, "lblManualRegistration");
			this.lblManualRegistration.Name = "lblManualRegistration";
			// 
			// btnClear
			// 
			resources.ApplyResources(this.btnClear, "btnClear");
			this.btnClear.Name = "btnClear";
			this.btnClear.Click += new System.EventHandler(this.btnClear_Click);
			// 
			// ManualRegistrationCLR
			// 
			this.Controls.Add(this.btnClear);
			this.Controls.Add(this.lblManualRegistration);
			this.Controls.Add(this.btnOnOff);
			this.Name = "ManualRegistrationCLR";
			resources.ApplyResources(this, "$this");
			this.ResumeLayout(false);
		}
		#endregion

		private void btnOnOff_CheckedChanged(System.Object sender, Event e)
		{
			// This runs on user clicks and also when reconfigure changes Checked.
			core.setActive(btnOnOff.Checked);
		}

		private void btnClear_Click(System.Object sender, Event e)
		{
			core.clearRegistration();
		}

		public class StatusChangeSink : lornevia.application.ui.manualregistration.events.ManualRegistrationListener
		{
			private readonly ManualRegistrationCLR owner;
			
			public virtual void occurred(global::lornevia.application.ui.manualregistration.events.ManualRegistrationEvent e)
			{
				// Other event types are ignored; only status changes refresh the buttons.
				if (e is global::lornevia.application.ui.manualregistration.events.ManualRegistrationStatusChangedEvent) {
					this.owner.reconfigure();
				}
			}
			
			public StatusChangeSink(ManualRegistrationCLR owner) : base()
			{
				this.owner = owner;
			}
		}
	}
}
