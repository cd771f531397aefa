namespace lornevia.application.ui.spy
{
	#region Using Directives
	using System;
	using System.Windows.Forms;
	using lornevia.application.core.utilities;
	using lornevia.application.core.interfaces;
	using lornevia.application.data.utilities;
	using lornevia.core;
	using lornevia.data.model;
	using lornevia.util;
	using lornevia.application.ui.spy.events;
	#endregion
	
	/// <summary>Summary description for SpyCLR.</summary>
	public class SpyCLR : UserControl, Spy
	{
		#region Nested Type Declarations
		/// <summary>
		/// Turns core notifications into a rebuild of this control; only entity changes matter
		/// here, and every other spy event is ignored.
		/// </summary>
		private class SpyEventSink : SpyListener
		{
			public virtual  void  occurred(SpyEvent e)
			{
				if (e is SpyEntityChangedEvent)
				{
					outerInstance.reconfigure();
				}
			}
			public SpyEventSink(SpyCLR enclosingInstance)
			{
				InitBlock(enclosingInstance);
			}
			private SpyCLR outerInstance;

			/// <summary>
			/// Returns a shallow copy of the current <see cref="SpyEventSink"/>.
			/// </summary>
			/// <returns> A new object that is a copy of the current instance.
			/// </returns>
			virtual public System.Object MemberwiseClone(){com.ms.vjsharp.lang.ObjectImpl.clone(this); return base.MemberwiseClone();}
			
			/// <summary>
			/// Returns a <see cref="System.String"/> that represents the current <see cref="Object"/>.
			/// </summary>
			/// <inheritdoc />
			/// <returns>
			/// A <see cref="System.String"/> that represents the current
			/// <see cref="Object"/>.
			/// </returns>
			override public System.String ToString() { return com.ms.vjsharp.lang.ObjectImpl.jloToString(this); }
			private void  InitBlock(SpyCLR enclosingInstance)
			{
				this.outerInstance = enclosingInstance;
			}
		}
		#endregion

		#region Instance Variables

		private System.ComponentModel.Container components = null;

		private readonly SpyListener spySink;
		private readonly lornevia.application.core.interfaces.Logger logger;
		private readonly SpyCore core;
		
		private ObjectBrowser browser;

		#endregion

		#region Constructors and Destructors

		/// <summary>Construct new SpyCLR instance.</summary>
		public SpyCLR()
		{
			// The sink is created before the core exists because it only stores this instance; it
			// is registered once the core and logger are ready.
			spySink = new SpyEventSink(this);

			InitializeComponent();

			this.logger = Log.getLogger(this);
			logger.info("SpyCLR instantiation started.");
			
			// The core is built after InitializeComponent so that the browser field is already set
			// when the first reconfigure runs.
			this.core = new SpyCore(this);
			this.core.addListener(spySink);
			
			// An initial pass so the browser shows the current entity and visibility without
			// waiting for the first change event.
			reconfigure();
			
			logger.info("SpyCLR instantiation completed.");
		}

		/// <summary>Clean up any resources being used.</summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing && components != null )
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}
		#endregion

		#region Instance Methods

		/// <summary>
		/// The core check matters because nothing here stops a reconfigure from being reached while
		/// the core field is still null.
		/// </summary>
		private void reconfigure()
		{
			logger.debug("Reconfiguring...");
			
			if (core != null)
			{
				reconfigureBrowser();
			}
			
			logger.debug("Reconfigure complete.");
		}

		private void reconfigureBrowser()
		{
			logger.debug("Reconfiguring browser...");
			
			// When the model has no showBrowser value the browser stays visible, since true is the
			// default.
			browser.Visible = DataSetUtil.getBoolean(getModel(), Spy.Model.showBrowser, true);

			// The source is reset only when the entity reference differs, so a repeated change
			// event does not reload the same object into the browser.
			if (browser.getSource() != core.getEntity())
			{
				browser.setSource(core.getEntity());
			}
			
			logger.debug("Browser reconfigure complete.");
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.browser = new ObjectBrowser();
			this.SuspendLayout();
			// 
			// browser
			// 
			this.browser.Dock = System.Windows.Forms.DockStyle.Fill;
			this.browser.Location = new System.Drawing.Point(0, 0);
			this.browser.Name = "browser";
			this.browser.Size = new System.Drawing.Size(704, 496);
			this.browser.TabIndex = 0;
			// 
			// SpyCLR
			// 
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.browser});
			this.Name = "SpyCLR";
			this.Size = new System.Drawing.Size(704, 496);
			this.ResumeLayout(false);

		}
		#endregion

		#region Spy Interface methods

		/// <inheritdoc />
		public virtual  void  addListener(SpyListener listener)
		{
			// All listener, port and model calls are passed straight to the core, so this control
			// adds no state of its own.
			core.addListener(listener);
		}

		/// <inheritdoc />
		public virtual  void  removeListener(SpyListener listener)
		{
			core.removeListener(listener);
		}

		/// <inheritdoc />
		public virtual  java.util.Iterator ports()
		{
			return core.ports();
		}

		/// <inheritdoc />
		public virtual  Port port(System.String name)
		{
			return core.port(name);
		}

		/// <inheritdoc />
		public virtual  void  addPort(Port.Definition defn)
		{
			core.addPort(defn);
		}

		/// <inheritdoc />
		public virtual  bool containsPort(System.String role)
		{
			return core.containsPort(role);
		}

		/// <inheritdoc />
		public virtual  void  clear()
		{
			core.clear();
		}

		/// <inheritdoc />
		public virtual  void  addListener(Portal.Listener listener)
		{
            core.addListener(listener);
		}

		/// <inheritdoc />
		public virtual  void  removeListener(Portal.Listener listener)
		{
            core.removeListener(listener);
		}
		
		/// <inheritdoc />
		public virtual  DataSet getModel()
		{
			return core.getModel();
		}

		/// <inheritdoc />
		public virtual  void  setModel(DataSet model)
		{
			core.setModel(model);
		}
		#endregion

		/// <summary>
		/// Returns a shallow copy of the current <see cref="SpyCLR"/>.
		/// </summary>
		/// <returns> A new object that is a copy of the current instance.
		/// </returns>
		virtual public System.Object MemberwiseClone(){com.ms.vjsharp.lang.ObjectImpl.clone(this); return base.MemberwiseClone();}
		#endregion
	}
}
