/*
 * A Windows Forms user control that meets the view page contract by forwarding port, listener,
 * model and current-page calls to a ViewPageCore. It also supplies the page handling itself: each
 * page is a hidden child control that fills the view, and at most one page is shown at a time.
 * Selecting a page shows it and hides the one shown before, inside a single suspended layout pass.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using java.util;
using lornevia.application.core.utilities;
using lornevia.core;
using lornevia.data.model;
using Control=System.Windows.Forms.Control;


namespace lornevia.application.imaging.viewpage
{
	public class ViewPageCLR : UserControl, ViewPage, ViewPageUI
	{
		private readonly ViewPageCore core;
		private Control currentPage;
		private System.ComponentModel.Container components = null;
		
		public ViewPageCLR()
		{
			// 
			// Required for Windows Form Designer support
			// 
			InitializeComponent();
			
			// Created after InitializeComponent and given this control, which implements
			// ViewPageUI, so the core works against a fully initialized control.
			this.core = new ViewPageCore(this);
		}
		
		[com.ms.vjsharp.cor.JavaFlags(0x0004)]
		protected override void Dispose(bool disposing)
		{
			// Owned components are released only on an explicit Dispose, never from the finalizer
			// path.
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}
		
		virtual public Iterator ports()
		{
			return core.ports();
		}
		
		virtual public Port port(System.String name)
		{
			return core.port(name);
		}
		
		virtual public void  addPort(Port.Definition defn)
		{
			core.addPort(defn);
		}
		
		virtual public bool containsPort(System.String role)
		{
			return core.containsPort(role);
		}
		
		virtual public void clear()
		{
			core.clear();
		}
		
		virtual public void  addListener(Portal.Listener listener)
		{
			core.addListener(listener);
		}
		
		virtual public void  removeListener(Portal.Listener listener)
		{
			core.removeListener(listener);
		}
		
		virtual public DataSet getModel()
		{
			return core.getModel();
		}
		
		virtual public void  setModel(DataSet model)
		{
			core.setModel(model);
		}
		
		/// <summary>
		/// The page stays hidden until selectPage shows it, and docking it to Fill makes it cover
		/// the whole view. It is returned as a plain object, so callers keep it opaque and pass it
		/// back to removePage or selectPage.
		/// </summary>
		virtual public System.Object addPage(System.String name)
		{
			System.Windows.Forms.Control page = new System.Windows.Forms.Control();
			page.Dock = System.Windows.Forms.DockStyle.Fill;
			page.Name = name;
			page.Visible = false;
			Controls.Add(page);
			
			return page;
		}
		
		virtual public void  removePage(System.Object page)
		{
			// Objects that are not controls, or controls that are not children of this view, are
			// ignored, so removing the same page twice does nothing.
			if (page is System.Windows.Forms.Control)
			{
				System.Windows.Forms.Control p = (System.Windows.Forms.Control) page;
				if (p.Parent == this)
				{
					Controls.Remove(p);
				}
			}
		}
		
		virtual public void  selectPage(System.Object page)
		{
			if (page is System.Windows.Forms.Control)
			{
				System.Windows.Forms.Control p = (System.Windows.Forms.Control) page;
				// Reselecting the page already shown does nothing.
				if (p.Parent == this && p != currentPage)
				{
					try
					{
						// The new page is shown before the old one is hidden, and the finally
						// block resumes layout even when an exception has been logged.
						SuspendLayout();
						if (p != null)
							p.Visible = true;
						if (currentPage != null)
							currentPage.Visible = false;
						currentPage = p;
					}
					catch (System.Exception e)
					{
						Log.getLogger(this).warning("Problem selecting page (" + e + ").");
					}
					finally
					{
						ResumeLayout();
					}
				}
			}
		}
		
		virtual public ProtocolPage getCurrentPage()
		{
			return core.getCurrentPage();
		}
		
		virtual public void refreshCurrentPage()
		{
			object control = core.getCurrentPage().getControl();
			if (control is System.Windows.Forms.Control)
			{
				System.Windows.Forms.Control component = (System.Windows.Forms.Control) control;
				// Setting Fill again while Dock is already Fill changes nothing, so Dock is reset
				// to None first to make layout size the control to the current bounds again.
				component.Dock = System.Windows.Forms.DockStyle.None;
				component.Dock = System.Windows.Forms.DockStyle.Fill;
			}
		}
		
		virtual public void highlightTopLeftViewport()
		{
			core.makeTopLeftViewportCurrent();
		}
		
		private void  InitializeComponent()
		{
			// 
			// ViewPageCLR
			// 
			BackColor = SystemColors.Control;
			Name = "ViewPageCLR";
		}
	}
}
