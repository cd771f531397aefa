/*
 * A Windows Forms control that implements the auto-contour view by forwarding all port, portal and
 * model calls to an AutoContourCore, which is built with this control. The control itself tracks
 * only the connected FormsViewer, which ViewerConnected sets and ViewerDisconnected clears.
 * GetInteractorModel uses that viewer to fetch interactor models. The copy-contours button
 * forwards its clicks to the core. InitializeComponent runs before the core is created, so the
 * core receives a control whose child controls already exist.
 */
using System;

using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using lornevia.data.model;
using lornevia.util;
using lornevia.imaging.viewer;
using lornevia.core;


namespace lornevia.application.mirror.ui.autocontour
{
    ////////////////////////////////////////////////////////////////////////////////////////
	public class AutoContourCLR : System.Windows.Forms.UserControl, AutoContour, AutoContourUI
    ////////////////////////////////////////////////////////////////////////////////////////
	{
        /// <summary>
        /// Created in the constructor, and every delegating member dereferences it without a null
        /// check.
        /// </summary>
        private AutoContourCore core;
        /// <summary>
        /// A null value means no FormsViewer is connected, and GetInteractorModel then returns
        /// null.
        /// </summary>
        private FormsViewer m_viewer = null; // the viewer to/from which this actor is connected

        private System.Windows.Forms.Panel pnlControls;
        private System.Windows.Forms.GroupBox autoContourGroupBox;
        private System.Windows.Forms.Button copyContoursButton;
        private Container components = null;

        public AutoContourCLR()
        {
            InitializeComponent();

            // The core receives this control, which also implements AutoContourUI.
            core = new AutoContourCore(this);
        }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The override does not call base.OnResize, so the Resize event is not raised from this
        /// control's resize handling.
        /// </summary>
        protected override void OnResize(System.EventArgs e)
        {
        }

        #region pin/port/portal methods

        /// <summary>
        /// The Portal members forward unchanged to core, so ports and listeners live only in the
        /// core.
        /// </summary>
        public virtual java.util.Iterator ports()
        ////////////////////////////////////////////////////////////////////////////////////////
        {
            return core.ports();
        }

        public virtual lornevia.core.Port port(String name)
        ////////////////////////////////////////////////////////////////////////////////////////
        {
            return core.port(name);
        }

        public virtual void addPort(lornevia.core.Port.Definition defn) 
        ////////////////////////////////////////////////////////////////////////////////////////
        {
            core.addPort(defn);
        }

        public virtual bool containsPort(String role) 
        ////////////////////////////////////////////////////////////////////////////////////////
        {
            return core.containsPort(role);
        }

        public virtual void clear() 
        ////////////////////////////////////////////////////////////////////////////////////////
        {
            core.clear();
        }

        public virtual void addListener(lornevia.core.Portal.Listener listener) 
        ////////////////////////////////////////////////////////////////////////////////////////
        {
            core.addListener(listener);
        }

        public virtual void removeListener(lornevia.core.Portal.Listener listener) 
        ////////////////////////////////////////////////////////////////////////////////////////
        {
            core.removeListener(listener);
        }
		#endregion

		#region actor methods

        /// <summary>
        /// The model is stored by the core, and getModel and setModel pass straight through to it.
        /// </summary>
        public virtual DataSet getModel() 
        ////////////////////////////////////////////////////////////////////////////////////////
        {
            return core.getModel();
        }

        public virtual void setModel(DataSet model) 
        ////////////////////////////////////////////////////////////////////////////////////////
        {
            core.setModel(model);
        }
		#endregion

		#region viewable methods

        public  virtual void Reconfigure()
        ////////////////////////////////////////////////////////////////////////////////////////
        {
            if (core != null && getModel() != null) { }
        }

        /// <summary>
        /// Only a FormsViewer is accepted: any other object leaves m_viewer as it was and returns
        /// false.
        /// </summary>
        public virtual bool ViewerConnected(Object viewer)
        ////////////////////////////////////////////////////////////////////////////////////////
        {
            // store reference to connected viewer
            if (viewer is FormsViewer)
            {
                m_viewer = (FormsViewer)viewer;
                return true;
            }
            else
            {
                return false;
            }

        }

        // Called when a Viewer plays out
        public virtual void ViewerDisconnected(Object viewer)
        {
            // reset reference to connected viewer
            m_viewer = null;
        }
        #endregion

        #region AutoContourUI Implementation

        /// <summary>
        /// Returns null while no viewer is connected. Otherwise it takes the pin named
        /// interactorName on the viewer's "#InteractorPort" and casts that pin's wire to Actor. A
        /// wire that is not an Actor throws InvalidCastException, and a null wire throws
        /// NullReferenceException at getModel.
        /// </summary>
        public virtual DataSet GetInteractorModel(String interactorName)
        ////////////////////////////////////////////////////////////////////////////////////////
        {
            DataSet interactor = null;

            if (m_viewer != null)
            {
                Actor iActor = (Actor)m_viewer.port("#InteractorPort").pin(interactorName).wire();
                interactor = iActor.getModel();
            }

            return interactor;
        }

        #endregion
        #region Ungenerated methods
        /// <summary>
        /// Reset has an empty body, so calling it changes nothing.
        /// </summary>
        public virtual void Reset() { }

        #endregion

        #region Component Designer generated code
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AutoContourCLR));
            this.pnlControls = new System.Windows.Forms.Panel();
            this.autoContourGroupBox = new System.Windows.Forms.GroupBox();
            this.copyContoursButton = new System.Windows.Forms.Button();
            this.pnlControls.SuspendLayout();
            this.autoContourGroupBox.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnlControls
            // 
            this.pnlControls.Controls.Add(this.autoContourGroupBox);
            resources.ApplyResources(this.pnlControls, "pnlControls");
            this.pnlControls.Name = "pnlControls";
            // 
            // autoContourGroupBox
            // 
            this.autoContourGroupBox.Controls.Add(this.copyContoursButton);
            this.autoContourGroupBox.ForeColor = System.Drawing.Color.White;
            resources.ApplyResources(this.autoContourGroupBox, "autoContourGroupBox");
            this.autoContourGroupBox.Name = "autoContourGroupBox";
            this.autoContourGroupBox.TabStop = false;
            // 
            // copyContoursButton
            // 
            this.copyContoursButton.BackColor = System.Drawing.Color.Transparent;
            this.copyContoursButton.BackgroundImage = global::Properties.Resources.blackButton;
            resources.ApplyResources(this.copyContoursButton, "copyContoursButton");
            this.copyContoursButton.ForeColor = System.Drawing.Color.White;
            this.copyContoursButton.Name = "copyContoursButton";
            this.copyContoursButton.UseVisualStyleBackColor = false;
            this.copyContoursButton.Click += new System.EventHandler(this.copyContoursButton_Click);
            // 
            // AutoContourCLR
            // 
            this.BackColor = System.Drawing.Color.Black;
            this.Controls.Add(this.pnlControls);
            this.Name = "AutoContourCLR";
            resources.ApplyResources(this, "$this");
            this.pnlControls.ResumeLayout(false);
            this.autoContourGroupBox.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion

        /// <summary>
        /// Attached to the button's Click event in InitializeComponent, and it hands the work to
        /// the core.
        /// </summary>
        private void copyContoursButton_Click(object sender, System.EventArgs e)
        {
            core.copyContours();
        }

  }
}
