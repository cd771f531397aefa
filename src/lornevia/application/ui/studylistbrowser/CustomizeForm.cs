/*
 * Provides a tool-window dialog with a Font tab and a Color tab. The constructor first runs
 * InitializeComponent, which builds the buttons, the tab control and both tab pages from the
 * form's resources. It then calls createUserControls, which creates a FontUserControl and a
 * ColorUserControl and docks each one into its tab page.
 */
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using lornevia.core;

namespace lornevia.application.ui.studylistbrowser
{
	/// <summary>
	/// Summary description for CustomizeForm.
	/// </summary>
	public class CustomizeForm : System.Windows.Forms.Form
	{
		public CustomizeForm()
		{
			InitializeComponent();

			// This must run after InitializeComponent, because it adds controls to FontPage and
			// ColorPage, which are still null before that call.
			createUserControls();
			
		}

		#region Protected methods

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// Only an explicit Dispose call passes true; the designer container is released then,
			// before the base form disposes its child controls.
			if (disposing)
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}
		#endregion

		#region Private methods

		private void createUserControls() 
		{
			//create and add the font usercontrol to the font tab page
			m_FontPage = new FontUserControl();

			//create and add the color usercontrol to the color tab page
			m_ColorPage = new ColorUserControl();

			//suspend layout
			FontPage.SuspendLayout();
			// Layout is suspended on both pages and on the form so the property changes below
			// cause no layout passes until the ResumeLayout calls at the end.
			ColorPage.SuspendLayout();
			SuspendLayout();

			//
			// m_FontPage
			//
			m_FontPage.Anchor = ( (AnchorStyles.Top | AnchorStyles.Left) );
			m_FontPage.AutoScroll = false;
			m_FontPage.AutoScrollMargin = new System.Drawing.Size(0, 0);
			m_FontPage.AutoScrollMinSize = new System.Drawing.Size(0, 0);
			// With Dock set to Fill, the page sizes this control to its client area, so the
			// Location and Size set below are replaced once layout runs.
			m_FontPage.Dock = System.Windows.Forms.DockStyle.Fill;
			m_FontPage.Enabled = true;
			m_FontPage.ImeMode = System.Windows.Forms.ImeMode.Inherit;
			m_FontPage.Location = new System.Drawing.Point(0, 0);
			m_FontPage.Name = "m_FontPage";
			m_FontPage.RightToLeft = System.Windows.Forms.RightToLeft.Inherit;
			m_FontPage.Size = new System.Drawing.Size(376, 446);
			m_FontPage.Visible = true;

			//
			// m_ColorPage
			//
			m_ColorPage.Anchor = ( (AnchorStyles.Top | AnchorStyles.Left) );
			m_ColorPage.AutoScroll = false;
			m_ColorPage.AutoScrollMargin = new System.Drawing.Size(0, 0);
			m_ColorPage.AutoScrollMinSize = new System.Drawing.Size(0, 0);
			// The color control is docked the same way as the font control, filling its own tab
			// page.
			m_ColorPage.Dock = System.Windows.Forms.DockStyle.Fill;
			m_ColorPage.Enabled = true;
			m_ColorPage.ImeMode = System.Windows.Forms.ImeMode.Inherit;
			m_ColorPage.Location = new System.Drawing.Point(0, 0);
			m_ColorPage.Name = "m_ColorPage";
			m_ColorPage.RightToLeft = System.Windows.Forms.RightToLeft.Inherit;
			m_ColorPage.Size = new System.Drawing.Size(376, 446);
			m_ColorPage.Visible = true;

			// Adding each user control to its tab page makes that page its parent, so it is shown
			// with the page and disposed along with it.
			FontPage.Controls.Add(m_FontPage);
			ColorPage.Controls.Add(m_ColorPage);

			FontPage.ResumeLayout(false);
			ColorPage.ResumeLayout(false);

			// Passing false resumes layout without forcing an immediate pass; pending layout runs
			// later, for example when the form is shown.
			ResumeLayout(false);
		}

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CustomizeForm));
			this.m_Close = new System.Windows.Forms.Button();
			this.tabControl1 = new System.Windows.Forms.TabControl();
			this.FontPage = new System.Windows.Forms.TabPage();
			this.ColorPage = new System.Windows.Forms.TabPage();
			this.m_Apply = new System.Windows.Forms.Button();
			this.tabControl1.SuspendLayout();
			this.SuspendLayout();
			// 
			// m_Close
			// 
			resources.ApplyResources(this.m_Close, "m_Close");
			this.m_Close.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.m_Close.Name = "m_Close";
			// 
			// tabControl1
			// 
			resources.ApplyResources(this.tabControl1, "tabControl1");
			this.tabControl1.Controls.Add(this.FontPage);
			this.tabControl1.Controls.Add(this.ColorPage);
			this.tabControl1.Name = "tabControl1";
			this.tabControl1.SelectedIndex = 0;
			// 
			// FontPage
			// 
			resources.ApplyResources(this.FontPage, "FontPage");
			this.FontPage.Name = "FontPage";
			// 
			// ColorPage
			// 
			resources.ApplyResources(this.ColorPage, "ColorPage");
			this.ColorPage.Name = "ColorPage";
			// 
			// m_Apply
			// 
			resources.ApplyResources(this.m_Apply, "m_Apply");
			this.m_Apply.Name = "m_Apply";
			// 
			// CustomizeForm
			// 
			resources.ApplyResources(this, "$this");
			this.Controls.Add(this.m_Close);
			this.Controls.Add(this.tabControl1);
			this.Controls.Add(this.m_Apply);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
			this.Name = "CustomizeForm";
			this.ShowInTaskbar = false;
			this.tabControl1.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion

		#region attributes

		/// <summary>
		/// Close button to close the form
		/// </summary>
		private System.Windows.Forms.Button m_Close;


		/// <summary>
		/// Holds FontPage and ColorPage; the first tab is selected when the form opens.
		/// </summary>
		private System.Windows.Forms.TabControl tabControl1;
		private System.Windows.Forms.TabPage FontPage;
		private System.Windows.Forms.TabPage ColorPage;
		private System.Windows.Forms.Button m_Apply;


		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// Font control
		/// </summary>
		private FontUserControl m_FontPage;
		/// <summary>
		/// Color control
		/// </summary>
		private ColorUserControl m_ColorPage;
		
		#endregion
	}
}
