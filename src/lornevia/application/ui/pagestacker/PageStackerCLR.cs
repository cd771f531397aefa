/*
 * A Windows Forms control that stacks page controls on top of each other and shows only the one
 * named by the model's selected attribute. Portal and model calls are forwarded to a StackerCore,
 * whose abstract hooks call back into reconfigure, addPage and removePage here. Pages added
 * without a parent are docked to fill this control and start hidden.
 */
using System;
using System.Windows.Forms;
using lornevia.core;
using lornevia.data.model;
namespace lornevia.application.ui.pagestacker
{

	public class PageStackerCLR:System.Windows.Forms.UserControl, Portal, Actor, Viewable
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components;
		
		/// <summary>
		/// Constructs a new instance.
		/// </summary>
		public PageStackerCLR()
		{
			// Required for Visual Studio Windows Form Designer support
			this.InitializeComponent();
			core = new PageStackerCLR.StackerCore(this, this);
		}
		private readonly PageStacker core;
		/// <summary>
		/// The page that is now visible, or null before any selection has matched. reconfigure
		/// compares against it to skip switching to the page already shown.
		/// </summary>
		private System.Windows.Forms.Control currentPage = null;
		
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			
			base.Dispose(disposing);
		}
		
		public virtual java.util.Iterator ports()
		{
			return this.core.ports();
		}
		
		public virtual Port port(String name)
		{
			return this.core.port(name);
		}
		
		public virtual void  addPort(Port.Definition defn)
		{
			this.core.addPort(defn);
		}
		
		public virtual bool containsPort(String role)
		{
			return this.core.containsPort(role);
		}
		
		public virtual void  clear()
		{
			this.core.clear();
		}
		
		public virtual void  addListener(Portal.Listener listener)
		{
			this.core.addListener(listener);
		}
		
		public virtual void  removeListener(Portal.Listener listener)
		{
			this.core.removeListener(listener);
		}
		
		public virtual DataSet getModel()
		{
			return this.core.getModel();
		}
		
		public virtual void  setModel(DataSet model)
		{
			this.core.setModel(model);
		}
		
		protected internal virtual void  reconfigure()
		{
			if (this.getModel() != null)
			{
				// An empty selection, or a name with no pin on the page port, leaves the current
				// page showing.
				String selected = this.getModel().getStringAt(PageStacker.Model.selected, 0, "");
                
                /* Attempt to display the new current page */
                if (!selected.Equals("") && this.port("#PagePort").contains(selected))
                {
                    // The pin is looked up by the selected name, and its wire is cast to Control.
                    System.Windows.Forms.Control control = (System.Windows.Forms.Control)this.port("#PagePort").pin(selected).wire();
                    if (control != this.currentPage)
				{
					/* Suspend updating UI */
					this.SuspendLayout();
					/* Show new page */
					if (control != null)
					{
						// The new page is made visible before the old one is hidden, within one
						// suspended layout pass.
						control.Visible = true;
					}
					/* Hide old page */
					if (this.currentPage != null)
					{
						this.currentPage.Visible = false;
					}
					
					this.currentPage = control;
					
					/* Resume updating UI */
					this.ResumeLayout();
				}
			}
            }
		}
		
		protected internal virtual bool addPage(System.Object page)
		{
			if (page is System.Windows.Forms.Control)
			{
				System.Windows.Forms.Control control = (System.Windows.Forms.Control) page;
				
				/* Check if already parented */
				System.Windows.Forms.Control parent = control.Parent;
				
				// Only an unparented control is adopted and docked. A control already inside this
				// stacker is accepted as it is, while one parented elsewhere is refused with
				// false, as is anything that is not a Control.
				if (parent == null)
				{
					parent = this;
					control.Dock = DockStyle.Fill;
					this.Controls.Add(control);
				}
				
				if (parent == this)
				{
					// New pages start hidden, and reconfigure shows a page when it becomes the
					// selection.
					control.Visible = false;
					return true;
				}
			}
			
			return false;
		}
		
		protected internal virtual void  removePage(System.Object page)
		{
			if (page is System.Windows.Forms.Control)
			{
				System.Windows.Forms.Control control = (System.Windows.Forms.Control) page;
				
				// A control parented elsewhere is left untouched.
				if (control.Parent == this)
				{
					this.Controls.Remove(control);
				}
			}
		}
		
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void  InitializeComponent()
		{
			/* Visual Studio Component Designer manages this */
			this.BackColor = System.Drawing.SystemColors.Control;
			this.Name = "PageStackerCLR";
		}

		public new virtual Object MemberwiseClone()
		{
			return base.MemberwiseClone();
		}
		
		
		/* Inner classes -------------------------------------------------------
		*/
		
		public class StackerCore:PageStacker
		{
			/// <summary>
			/// Forwards the core's hooks to the enclosing control, which holds the page controls.
			/// </summary>
			protected internal override void  reconfigure()
			{
				this.enclosingInstance.reconfigure();
			}
			
			protected internal override bool addPage(System.Object page)
			{
				return this.enclosingInstance.addPage(page);
			}
			
			protected internal override void  removePage(System.Object page)
			{
				this.enclosingInstance.removePage(page);
			}
			
			public StackerCore(PageStackerCLR enclosingInstance, Portal portal):base(portal)
			{
				this.enclosingInstance = enclosingInstance;
			}
			private PageStackerCLR enclosingInstance;
		}
	}
}
