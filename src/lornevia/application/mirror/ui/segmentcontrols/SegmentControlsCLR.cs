/*
 * A Windows Forms user control for the segmentation panel that builds a group box with single- and
 * multi-segment buttons, a reset button and overlay and functional-data check boxes. Port,
 * listener and model calls, and every button or check box action, are forwarded to a
 * SegmentControlsCore built with this control. Reset copies the core's state back into the
 * controls, and Reconfigure runs it once a model exists. A connected FormsViewer is held so
 * interactor models can be read from it. Construction order matters: controls first, then the
 * core, then Reset.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using lornevia.core;
using lornevia.data.model;
using java.util;
using System.Drawing;

namespace lornevia.application.mirror.ui.segmentcontrols
{
	/// <summary>
	/// Windows Forms front end; port, model and listener calls are all forwarded to
	/// SegmentControlsCore.
	/// </summary>
	public class SegmentControlsCLR : UserControl, SegmentControls, SegmentControlsUI
	{
		/** A variable containing a JAVA reference to the core of the component. */
		
		private readonly SegmentControlsCore core;
		
		/// <summary>
		/// Set by ViewerConnected and cleared by ViewerDisconnected; GetInteractorModel returns
		/// null while this is null.
		/// </summary>
		lornevia.imaging.viewer.FormsViewer m_viewer = null;
		private System.Windows.Forms.CheckBox overlayCheckBox;
		private System.Windows.Forms.Button resetButton;
		private System.Windows.Forms.GroupBox segmentGroupBox;
		private System.Windows.Forms.Button multiSegmentButton;
		private System.Windows.Forms.Button singleSegmentButton;
		private CheckBox functionalDataCheckBox;
		private static String ALL_TEXT;
		private System.ComponentModel.Container components = null;
		
		//
		// Constructors:
		//
		
		public SegmentControlsCLR()
		{
			InitializeComponent();
			
			// Core is created after InitializeComponent because Reset reads the controls it
			// builds.
			core = new SegmentControlsCore(this);
			
			// The first Reset runs before any model has been set.
			Reset();
		}

		
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
components.Dispose();
				}
			}
			base.Dispose(disposing);
		}
		
		/// <summary>
		/// Left empty, so the base resize handling does not run.
		/// </summary>
		protected override void OnResize(EventArgs e)
		{
		}
		
		//
		// Methods:
		//
		
		public virtual Iterator ports()
		{
			
			return core.ports();
		}
		
		public virtual Port port(System.String name)
		{
			
			return core.port(name);
		}
		
		public virtual void addPort(Port.Definition defn)
		{
			core.addPort(defn);
		}
		
		public virtual bool containsPort(System.String role)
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
		
		public virtual void Reconfigure()
		{
			// Skips work until a model is set, since the core's getters read from it.
			if ((core != null) && (getModel() != null))
			{
				// Enabled on the functional-data box is set only here, not in Reset, so it changes
				// only when Reconfigure finds a model.
				functionalDataCheckBox.Enabled = core.getFDMEnabled();
				Reset();
			}
		}
		
		public virtual bool ViewerConnected(System.Object viewer)
		{
			
			if (viewer is lornevia.imaging.viewer.FormsViewer)
			{
				// Only FormsViewer instances are kept; any other viewer type is refused with
				// false.
				m_viewer = (lornevia.imaging.viewer.FormsViewer) viewer;
				return true;
			}
			return false;
		}
		
		public virtual void ViewerDisconnected(System.Object viewer)
		{
			
			// Clears the reference whichever viewer is passed.
			m_viewer = null;
		}
		
		public virtual DataSet GetInteractorModel(System.String interactorName)
		{
			DataSet model = null;
			if (m_viewer != null)
			{
				// Resolves the named interactor on the viewer's "#InteractorPort" and reads that
				// actor's model; returns null with no viewer connected.
				model = ((Actor) m_viewer.port("#InteractorPort").pin(interactorName).wire()).getModel();
			}
			return model;
		}
		
		public virtual void Reset()
		{
			// With NOT true, the comparisons below enable both segment buttons only while no
			// segmentation is in progress.
			bool NOT = true;
			if (core != null)
			{
				// Setting Checked here fires overlayCheckBox_CheckedChanged, pushing the same
				// state back to the core.
				overlayCheckBox.Enabled = core.getOverlaysEnabled();
				overlayCheckBox.Checked = core.getOverlaysDisplayed();
				// If the value changes, functionalDataCheckBox_CheckedChanged fires and sends it
				// to core.setShowFunctionalData.
				functionalDataCheckBox.Checked = core.getShowFunctionalData();
				// For example, inProgress() true gives true != true, so the button is disabled;
				// false gives false != true, so it is enabled.
				singleSegmentButton.Enabled = (core.inProgress() != NOT);
				multiSegmentButton.Enabled = (core.inProgress() != NOT);
			}
		}

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SegmentControlsCLR));
			this.segmentGroupBox = new System.Windows.Forms.GroupBox();
			this.functionalDataCheckBox = new System.Windows.Forms.CheckBox();
			this.singleSegmentButton = new System.Windows.Forms.Button();
			this.resetButton = new System.Windows.Forms.Button();
			this.multiSegmentButton = new System.Windows.Forms.Button();
			this.overlayCheckBox = new System.Windows.Forms.CheckBox();
			this.segmentGroupBox.SuspendLayout();
			this.SuspendLayout();
			// 
			// segmentGroupBox
			// 
			resources.ApplyResources(this.segmentGroupBox, "segmentGroupBox");
			this.segmentGroupBox.Controls.Add(this.functionalDataCheckBox);
			this.segmentGroupBox.Controls.Add(this.singleSegmentButton);
			this.segmentGroupBox.Controls.Add(this.resetButton);
			this.segmentGroupBox.Controls.Add(this.multiSegmentButton);
			this.segmentGroupBox.Controls.Add(this.overlayCheckBox);
			this.segmentGroupBox.ForeColor = System.Drawing.Color.White;
			this.segmentGroupBox.Name = "segmentGroupBox";
			this.segmentGroupBox.TabStop = false;
			// 
			// functionalDataCheckBox
			// 
			resources.ApplyResources(this.functionalDataCheckBox, "functionalDataCheckBox");
			this.functionalDataCheckBox.Name = "functionalDataCheckBox";
			this.functionalDataCheckBox.CheckedChanged += new System.EventHandler(this.functionalDataCheckBox_CheckedChanged);
			// 
			// singleSegmentButton
			// 
			this.singleSegmentButton.BackColor = System.Drawing.Color.Transparent;
			this.singleSegmentButton.BackgroundImage = global::Properties.Resources.blackButton;
			resources.ApplyResources(this.singleSegmentButton, "singleSegmentButton");
			this.singleSegmentButton.ForeColor = System.Drawing.Color.White;
			this.singleSegmentButton.Name = "singleSegmentButton";
			this.singleSegmentButton.UseVisualStyleBackColor = false;
			this.singleSegmentButton.Click += new System.EventHandler(this.singleSegmentButton_Click);
			// 
			// resetButton
			// 
			this.resetButton.BackColor = System.Drawing.Color.Transparent;
			this.resetButton.BackgroundImage = global::Properties.Resources.blackButton;
			resources.ApplyResources(this.resetButton, "resetButton");
			this.resetButton.ForeColor = System.Drawing.Color.White;
			this.resetButton.Name = "resetButton";
			this.resetButton.UseVisualStyleBackColor = false;
			this.resetButton.Click += new System.EventHandler(this.resetButton_Click);
			// 
			// multiSegmentButton
			// 
			this.multiSegmentButton.BackColor = System.Drawing.Color.Transparent;
			this.multiSegmentButton.BackgroundImage = global::Properties.Resources.blackButton;
			resources.ApplyResources(this.multiSegmentButton, "multiSegmentButton");
			this.multiSegmentButton.ForeColor = System.Drawing.Color.White;
			this.multiSegmentButton.Name = "multiSegmentButton";
			this.multiSegmentButton.UseVisualStyleBackColor = false;
			this.multiSegmentButton.Click += new System.EventHandler(this.multiSegmentButton_Click);
			// 
			// overlayCheckBox
			// 
			resources.ApplyResources(this.overlayCheckBox, "overlayCheckBox");
			this.overlayCheckBox.Name = "overlayCheckBox";
			this.overlayCheckBox.CheckedChanged += new System.EventHandler(this.overlayCheckBox_CheckedChanged);
			// 
			// SegmentControlsCLR
			// 
			this.BackColor = System.Drawing.Color.Black;
			this.Controls.Add(this.segmentGroupBox);
			this.Name = "SegmentControlsCLR";
			resources.ApplyResources(this, "$this");
			this.segmentGroupBox.ResumeLayout(false);
			this.ResumeLayout(false);

		}

		#region Methods

		private void singleSegmentButton_Click(object sender, EventArgs e)
		{
			// false selects single-segment mode; the multi-segment handler passes true.
			core.startSegment(false);
		}

		private void multiSegmentButton_Click(object sender, EventArgs e)
		{
			core.startSegment(true);
		}

		private void resetButton_Click(object sender, EventArgs e)
		{
			// Only the core is told here; control states refresh when Reset or Reconfigure runs.
			core.resetSegmentation();
		}

		private void overlayCheckBox_CheckedChanged(object sender, EventArgs e)
		{
			// Any state other than Checked, including Indeterminate, turns overlays off.
			if (overlayCheckBox.CheckState.Equals(CheckState.Checked))
			{
				core.toggleOverlays(true);
			}
			else
			{
				core.toggleOverlays(false);
			}
		}

		private void functionalDataCheckBox_CheckedChanged(object sender, EventArgs e)
		{
			// Same rule as the overlay handler: only Checked counts as true.
			core.setShowFunctionalData(functionalDataCheckBox.CheckState.Equals(CheckState.Checked));

		}
		#endregion

		/// <summary>
		/// Returns the one core created in the constructor; the field is readonly, so it stays the
		/// same for the control's lifetime.
		/// </summary>
		public virtual SegmentControlsCore getCore()
		{
			return core;
		}

}
}
