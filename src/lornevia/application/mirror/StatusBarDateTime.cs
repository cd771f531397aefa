namespace lornevia.application.mirror
{
	using DateFormat = java.text.DateFormat;
	using Date = java.util.Date;
	using ContextAspectFactory = lornevia.core.ContextAspectFactory;
	using ContextBroker = lornevia.core.ContextBroker;
	using Actor = lornevia.core.Actor;
	using DataEntity = lornevia.data.model.DataEntity;
	using DataSet = lornevia.data.model.DataSet;
	using StatusBar = lornevia.application.ui.statusbar.StatusBar;
	using Postmaster = lornevia.toolkit.Postmaster;
	
	public class StatusBarDateTime
	{
		/// <summary>
		/// Updates should be posted every second via the system's postmaster.
		/// </summary>
		private readonly Postmaster postmaster;
		
		/// <summary>
		/// The StatusBar that will contain this DateTime Field
		/// </summary>
		private Actor statusBar;
		
		/// <summary>
		/// The panel holding the date/time text (<see cref="findPanel"/>)
		/// </summary>
		private DataSet panel;
		
		public StatusBarDateTime(Actor statusBar)
		{
			// The postmaster must come from the imaging context before the first update, because
			// initialize posts the next tick right away.
			postmaster = (Postmaster)((ContextAspectFactory) ContextBroker.bindToObject("#ImagingContext")).@get("#Postmaster");
			this.statusBar = statusBar;
			// The panel must be found before initialize runs; updateTime reads it and does nothing
			// while it is null.
			panel = this.findPanel();
			this.initialize();
		}
		
		/// <summary>
		/// Initialize this field by performing the first update of the
		/// date/time field.
		/// </summary>
		private void  initialize()
		{
			this.updateTime();
		}
		
		/// <summary>
		/// Update the date/time field and schedule the next update
		/// one second later via the postmaster.
		/// </summary>
		private void  updateTime()
		{
			// With no panel the chain stops here: no text is set and no further update is posted,
			// so the clock never starts.
			if (panel != null)
			{
				panel.setAt(StatusBar.Model.Panel.text, 0, DateFormat.getDateTimeInstance(DateFormat.FULL, DateFormat.FULL).format(new Date()));
                // Each update schedules the next one, so the clock keeps ticking only as long as
                // every run reaches this post. The delay is in milliseconds, one second.
                postmaster.post(new StatusBarDateTime.UpdateTimeRunnable(this), 1000);
			}
		}
		
		/// <summary>
		/// Find the panel containing this date/time field<p>
		/// Called by the constructor.
		/// </summary>
		/// <returns> DataSet the panel containing this field
		/// </returns>
		private DataSet findPanel()
		{
			if (statusBar != null && statusBar.getModel() != null)
			{
				// Only the first panel whose config name is "#DateTime" is used; others matching
				// the same name are ignored.
				DataEntity[] panels = statusBar.getModel().select("//statusbar:Panel[config:name='#DateTime']");
				if (panels.Length > 0)
				{
					return (DataSet) panels[0];
				}
			}
			
			return null;
		}
		
		[com.ms.vjsharp.cor.JavaFlags(4227077)]
		[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
		public virtual object MemberwiseClone()
		{
		    com.ms.vjsharp.lang.ObjectImpl.clone(this);
			return base.MemberwiseClone();
		}
		
		[com.ms.vjsharp.cor.JavaFlags(4227073)]
		public override System.String ToString()
		{
			return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
		}
		
		[com.ms.vjsharp.cor.JavaInterfaces("1;java/lang/Runnable;")]
		[com.ms.vjsharp.cor.JavaFlags(32)]
		[com.ms.vjsharp.cor.InnerAttribute()]
		public class UpdateTimeRunnable : java.lang.Runnable
		{
			[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
			[com.ms.vjsharp.cor.JavaFlags(32770)]
			private StatusBarDateTime owner;
			
			/// <summary>
			/// Runs on whatever thread the postmaster uses and re-enters updateTime, which repeats
			/// the one-second cycle.
			/// </summary>
			public virtual void  run()
			{
				owner.updateTime();
			}
			public UpdateTimeRunnable(StatusBarDateTime outer)
			{
				this.owner = outer;
				if (outer == null)
				{
				    com.ms.vjsharp.lang.ObjectImpl.getClass(outer);
				}
			}
			[com.ms.vjsharp.cor.JavaFlags(4227077)]
			[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
			public virtual object MemberwiseClone()
			{
				com.ms.vjsharp.lang.ObjectImpl.clone(this);
				return base.MemberwiseClone();
			}
			
			[com.ms.vjsharp.cor.JavaFlags(4227073)]
			public override System.String ToString()
			{
				return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
			}
		}
	}
}
