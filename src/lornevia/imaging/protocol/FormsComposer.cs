/*
 * Windows Forms control that acts as a composer by forwarding its model and portal calls to an
 * inner FormsComposerImpl. It passes itself to that object both as owner and as parent portal, so
 * the engine's composites are placed in this control and composer colours land on its ForeColor
 * and BackColor.
 */
using System;
namespace lornevia.imaging.protocol
{
	
	public class FormsComposer:System.Windows.Forms.UserControl, Composer
	{
		public static readonly lornevia.core.Port.Definition[] CONFORMANCE = ComposerImpl.CONFORMANCE;
		public const System.String INPUT = "#Input";
		public readonly ComposerImpl inner;
		public FormsComposer()
		{
			// init runs before InitializeComponent, applying the preferred colours at once.
			this.inner = new FormsComposerImpl(this, this).init();
			InitializeComponent();
			this.ControlRemoved += new System.Windows.Forms.ControlEventHandler(onControlRemoved);
		}
		public virtual void  onControlRemoved(System.Object sender, System.Windows.Forms.ControlEventArgs args)
		{
			// A child composer removed from this control is given a null model.
			if (args.Control is Composer)
				((lornevia.core.Actor) ((Composer) args.Control)).setModel(null);
		}
		public virtual lornevia.data.model.DataSet getModel()
		{
			return this.inner.getModel();
		}
		public virtual void  setModel(lornevia.data.model.DataSet model)
		{
			// The same model is a no-op; otherwise the old model is detached and the child
			// controls removed before the new one is built, and null leaves the control empty.
			if (this.inner.getModel() == model)
				return ;

			this.inner.setModel(null);
			Controls.Clear();

			if (model != null)
				this.inner.setModel(model);
		}
		public virtual java.util.Iterator ports()
		{
			return this.inner.ports();
		}
		public virtual lornevia.core.Port port(System.String name)
		{
			return this.inner.port(name);
		}
		public virtual void  addPort(lornevia.core.Port.Definition defn)
		{
			this.inner.addPort(defn);
		}
		public virtual bool containsPort(System.String role)
		{
			return this.inner.containsPort(role);
		}
		public virtual void  clear()
		{
			this.inner.clear();
		}
		public virtual void  addListener(lornevia.core.Portal.Listener listener)
		{
			this.inner.addListener(listener);
		}
		public virtual void  removeListener(lornevia.core.Portal.Listener listener)
		{
			this.inner.removeListener(listener);
		}
		public virtual System.Object component(System.String name)
		{
			return this.inner.component(name);
		}
		private void  InitializeComponent()
		{
			SuspendLayout();
			ResumeLayout(false);
		}
		public class FormsComposerImpl:ComposerImpl
		{
			public override void  updateForeColor(java.awt.Color color)
			{
				System.Drawing.Color fore = System.Drawing.Color.Empty;
				// Only red, green and blue are copied, so the colour is opaque; null becomes
				// Color.Empty.
				if (color != null)
					fore = System.Drawing.Color.FromArgb(color.getRed(), color.getGreen(), color.getBlue());
				enclosing_instance.ForeColor = fore;
			}
			public override void  updateBackColor(java.awt.Color color)
			{
				System.Drawing.Color back = System.Drawing.Color.Empty;
				if (color != null)
					back = System.Drawing.Color.FromArgb(color.getRed(), color.getGreen(), color.getBlue());
				enclosing_instance.BackColor = back;
			}
			public override bool isDisposed()
			{
                // Always false, so the deferred input binding never skips because of disposal.
                return false;
			}
			public FormsComposerImpl(FormsComposer enclosing_instance, lornevia.core.Portal dummy0):base(dummy0)
			{
				this.enclosing_instance = enclosing_instance;
			}
			private FormsComposer enclosing_instance;
		}
	}
}
