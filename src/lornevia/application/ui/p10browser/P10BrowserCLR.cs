/*
 * A Windows Forms control for choosing DICOM Part 10 files and loading them, built around a
 * P10Browser core that holds the portal logic and the data model. Port, listener and model calls
 * on the control are forwarded to that core. The core calls back through BrowserCore into the
 * control's private update methods to refresh the buttons, status text, progress fill, error box,
 * wait cursor and navigator. Browse writes the chosen paths into the model, while Load and Add
 * pass the DataBrowser's selection to the core.
 */
namespace lornevia.application.ui.p10browser
{
	using System;
	
	using DataSourceNavigator = lornevia.data.DataSourceNavigator;
	
	using DataNavigator = lornevia.data.model.DataNavigator;
	using DataSet = lornevia.data.model.DataSet;

    using UtilitiesLogger = lornevia.application.core.utilities.Log;
	
	/// <summary>
	/// Users browse acquired images in DICOM Part 10 format. Options on those images are presented through the action buttons
	/// in this portal.
	/// </summary>
	public class P10BrowserCLR:System.Windows.Forms.UserControl, lornevia.core.Actor, lornevia.core.Portal, lornevia.core.Viewable
    {
        /// <summary>
        /// Subclass of the core that turns each of its update callbacks into a call on the owning
        /// control; as a nested type it can reach the owner's private update methods.
        /// </summary>
        public class BrowserCore : P10Browser
		{
			private P10BrowserCLR owner;
			public override void updateAll()
			{
				owner.updateAll();
			}
			
			public override void updateButtons()
			{
				owner.updateButtons();
			}
			
			public override void updateStatus()
			{
				owner.updateStatus();
			}
			
			public override void updateProgress()
			{
				owner.updateProgress();
			}
			
			public override void updateError()
			{
				owner.updateError();
			}
			
			public override void setWait(bool wait)
			{
				owner.setWait(wait);
			}
			
			public override void setNavigator(DataSourceNavigator navigator)
			{
				owner.setNavigator(navigator);
			}
			
			public BrowserCore(P10BrowserCLR owner, lornevia.core.Portal portal):base(portal)
			{
				this.owner = owner;
			}
		}
		
		/// <summary>
		/// The Viewable and Portal members of this control delegate to this object; it is created
		/// in the constructor and never replaced.
		/// </summary>
		private readonly P10Browser core;
		
		/// <summary>
		/// cursor that is stashed away while on screen wait cursor is displayed.
		/// </summary>
		private System.Windows.Forms.Cursor savedCursor = null;
		private lornevia.util.DataBrowser browser;
		private System.Windows.Forms.Panel pnlButtons;
		private System.Windows.Forms.Button btnBrowse;
		private System.Windows.Forms.Button btnLoad;
		private System.Windows.Forms.Button btnAdd;
		private System.Windows.Forms.StatusBarPanel sbpComments;
		private System.Windows.Forms.StatusBarPanel sbpProgress;
		private System.Windows.Forms.StatusBar barStatus;
		private System.Windows.Forms.OpenFileDialog openFileDialog;
		/// <summary>
		/// InitializeComponent never assigns this container, so Dispose skips it while it stays
		/// null.
		/// </summary>
		private System.ComponentModel.Container components = null;
		
		/// <summary>
		/// Creates a <code>Portal</code>, inits the portlets.
		/// </summary>
		public P10BrowserCLR():base()
		{
			// The controls must exist before updateAll below, since the update methods read the
			// buttons and status panel directly.
			this.InitializeComponent();
			core = new lornevia.application.ui.p10browser.P10BrowserCLR.BrowserCore(this, this);
			openFileDialog = new System.Windows.Forms.OpenFileDialog();
			// Multiselect lets Browse return several paths at once, which btnBrowse_Click then
			// filters.
			openFileDialog.Multiselect = true;
			// Brings the controls in line with the core's initial state, for example disabling the
			// buttons while it is not ready.
			updateAll();
		}
		
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}
		
		/// <seealso> lornevia.core.Viewable#ports() </seealso>
		public virtual java.util.Iterator ports()
		{
			return core.ports();
		}
		
		/// <seealso> lornevia.core.Viewable#port(java.lang.String) </seealso>
		public virtual lornevia.core.Port port(string name)
		{
			return core.port(name);
		}
		
		/// <seealso> lornevia.core.Viewable#addPort(lornevia.core.Port.Definition) </seealso>
		public virtual void  addPort(lornevia.core.Port.Definition defn)
		{
			core.addPort(defn);
		}
		
		/// <seealso> lornevia.core.Viewable#containsPort(java.lang.String) </seealso>
		public virtual bool containsPort(string role)
		{
			return core.containsPort(role);
		}
		
		/// <seealso> lornevia.core.Viewable#clear() </seealso>
		public virtual void  clear()
		{
			core.clear();
		}
		
		/// <seealso> lornevia.core.Viewable#addListener </seealso>
		public virtual void  addListener(lornevia.core.Portal.Listener listener)
		{
			core.addListener(listener);
		}
		
		/// <seealso> lornevia.core.Viewable#removeListener </seealso>
		public virtual void  removeListener(lornevia.core.Portal.Listener listener)
		{
			core.removeListener(listener);
		}
		
		/// <seealso> lornevia.core.Viewable#getModel </seealso>
		public virtual DataSet getModel()
		{
			return core.getModel();
		}
		
		/// <seealso> lornevia.core.Viewable#setModel </seealso>
		public virtual void  setModel(DataSet model)
		{
			core.setModel(model);
		}
		
		private void  updateAll()
		{
			updateButtons();
			updateStatus();
			updateProgress();
			updateError();
		}
		
		private void  updateButtons()
		{
			// The three buttons share one condition: they are enabled exactly when the core
			// reports ready.
			btnBrowse.Enabled = core.IsReady();
			btnLoad.Enabled = core.IsReady();
			btnAdd.Enabled = core.IsReady();
		}
		
		private void  updateStatus()
		{
			// Shown until the core is ready; after that the first value of the model's status
			// attribute is used, or an empty string if none is set.
			string s = P10Browser.Model.STATUS_UNINITIALIZED;
			if (core.IsReady())
			{
				s = getModel().getStringAt(P10Browser.Model.status, 0, "");
			}
			sbpComments.Text = s;
		}

		
		private void  updateProgress()
		{
			// Only repaints the bar; the filled width is computed in barStatus_DrawItem from the
			// model's counts.
			barStatus.Refresh();
		}
		
		private void  updateError()
		{
			string message = "";
			if (core.IsReady())
			{
				message = getModel().getStringAt(P10Browser.Model.error, 0, "");
			}
			// Writing an empty string back after the box closes means each error message is shown
			// once rather than on every later update.
			if (!message.Equals(""))
			{
				System.Windows.Forms.MessageBox.Show(message);
				getModel().setAt(P10Browser.Model.error, 0, "");
			}
		}
		
		private void  setWait(bool wait)
		{
			if (wait)
			{
				// The cursor in use before waiting is kept so that the false branch can restore
				// it.
				savedCursor = this.Cursor;
				this.Cursor = System.Windows.Forms.Cursors.WaitCursor;
			}
			else
			{
				this.Cursor = savedCursor;
			}
		}

		public virtual void  setNavigator(DataSourceNavigator navigator)
		{
			browser.setNavigator(navigator);
		}

        #region form generated code
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(P10BrowserCLR));
            this.pnlButtons = new System.Windows.Forms.Panel();
            this.btnAdd = new System.Windows.Forms.Button();
            this.btnLoad = new System.Windows.Forms.Button();
            this.btnBrowse = new System.Windows.Forms.Button();
            this.browser = new lornevia.util.DataBrowser();
            this.barStatus = new System.Windows.Forms.StatusBar();
            this.sbpComments = new System.Windows.Forms.StatusBarPanel();
            this.sbpProgress = new System.Windows.Forms.StatusBarPanel();
            this.pnlButtons.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.sbpComments)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.sbpProgress)).BeginInit();
            this.SuspendLayout();
            // 
            // pnlButtons
            // 
            this.pnlButtons.Controls.Add(this.btnAdd);
            this.pnlButtons.Controls.Add(this.btnLoad);
            this.pnlButtons.Controls.Add(this.btnBrowse);
            resources.ApplyResources(this.pnlButtons, "pnlButtons");
            this.pnlButtons.Name = "pnlButtons";
            // 
            // btnAdd
            // 
            resources.ApplyResources(this.btnAdd, "btnAdd");
            this.btnAdd.Name = "btnAdd";
            this.btnAdd.Click += new System.EventHandler(this.btnAdd_Click);
            // 
            // btnLoad
            // 
            resources.ApplyResources(this.btnLoad, "btnLoad");
            this.btnLoad.Name = "btnLoad";
            this.btnLoad.Click += new System.EventHandler(this.btnLoad_Click);
            // 
            // btnBrowse
            // 
            resources.ApplyResources(this.btnBrowse, "btnBrowse");
            this.btnBrowse.Name = "btnBrowse";
            this.btnBrowse.Click += new System.EventHandler(this.btnBrowse_Click);
            // 
            // browser
            // 
            resources.ApplyResources(this.browser, "browser");
            this.browser.Name = "browser";
            // 
            // barStatus
            // 
            resources.ApplyResources(this.barStatus, "barStatus");
            this.barStatus.Name = "barStatus";
            this.barStatus.Panels.AddRange(new System.Windows.Forms.StatusBarPanel[] {
            this.sbpComments,
            this.sbpProgress});
            this.barStatus.ShowPanels = true;
            this.barStatus.DrawItem += new System.Windows.Forms.StatusBarDrawItemEventHandler(this.barStatus_DrawItem);
            // 
            // sbpComments
            // 
            resources.ApplyResources(this.sbpComments, "sbpComments");
            // 
            // sbpProgress
            // 
            resources.ApplyResources(this.sbpProgress, "sbpProgress");
            // 
            // P10BrowserCLR
            // 
            this.Controls.Add(this.browser);
            this.Controls.Add(this.barStatus);
            this.Controls.Add(this.pnlButtons);
            this.Name = "P10BrowserCLR";
            resources.ApplyResources(this, "$this");
            this.pnlButtons.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.sbpComments)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.sbpProgress)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion

        private void  barStatus_DrawItem(object sender, System.Windows.Forms.StatusBarDrawItemEventArgs sbdevent)
        {
            if (core.IsReady())
            {
                // Both counts default to 0 when missing, which together with the total check below
                // leaves the bar unfilled.
                int total = getModel().getIntAt(P10Browser.Model.selectedCount, 0, 0);
                int current = getModel().getIntAt(P10Browser.Model.loadedCount, 0, 0);
                if (total > 0)
                {
                    System.Drawing.Rectangle r = sbdevent.Bounds;
                    // Multiplying before dividing keeps integer precision: a 200-pixel panel with
                    // 3 of 12 images loaded gets 200*3/12 = 50 pixels, whereas 200*(3/12) would
                    // give 0.
                    r.Width = r.Width * current / total;
                    sbdevent.Graphics.FillRectangle(System.Drawing.Brushes.Blue, r);
                }
            }
        }
        
        private void  btnBrowse_Click(System.Object sender, System.EventArgs e)
        {
            if (openFileDialog.ShowDialog(this).Equals(System.Windows.Forms.DialogResult.OK))
            {
                string[] selectedFiles = openFileDialog.FileNames;
                string[] trimmedFiles = null;
                // DICOMDIR filtering applies only to multi-file selections; a single file, even a
                // DICOMDIR, passes through unchanged.
                if (selectedFiles.Length > 1)
                {
                    // The first pass counts the kept files so the array is sized exactly, and the
                    // second copies them in order; for example DICOMDIR, a.dcm, b.dcm gives
                    // actualFiles 2 and trimmedFiles a.dcm, b.dcm.
                    int actualFiles = selectedFiles.Length;
                    for (int i = 0; i < selectedFiles.Length; i++)
                    {
                        if (selectedFiles[i].EndsWith("DICOMDIR"))
                        {
                            UtilitiesLogger.getLogger(this).warning("A DICOMDIR file was selected along with other Part 10 files. The DICOMDIR will be ignored.");
                            actualFiles--;
                        }
                    }
                    trimmedFiles = new string[actualFiles];
                    for (int i = 0, j = 0; i < selectedFiles.Length; i++)
                    {
                        if (!selectedFiles[i].EndsWith("DICOMDIR"))
                        {
                            trimmedFiles[j++] = selectedFiles[i];
                        }
                    }
                }
                else
                {
                    trimmedFiles = selectedFiles;
                }
                getModel().set(P10Browser.Model.sources, trimmedFiles);
            }
        }
        
        private void  btnLoad_Click(System.Object sender, System.EventArgs e)
        {
            // Load and Add differ only in the flag passed to loadImages: false here and true in
            // btnAdd_Click.
            core.loadImages(browser.selection(), false);
        }
        
        private void  btnAdd_Click(System.Object sender, System.EventArgs e)
        {
            core.loadImages(browser.selection(), true);
        }
	}
}
