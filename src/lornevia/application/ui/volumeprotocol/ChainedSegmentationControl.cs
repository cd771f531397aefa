namespace lornevia.application.ui.volumeprotocol{

		using System;
		using Class = java.lang.Class;
		using Pin = lornevia.core.Pin;
		using ContextBroker = lornevia.core.ContextBroker;
		using VolumeCurrencyChangeEvent = lornevia.imaging.volume.VolumeCurrencyChangeEvent;
		using VolumeCurrencyAttachable = lornevia.imaging.volume.VolumeCurrencyAttachable;
		using LocaleResourceManager = lornevia.util.LocaleResourceManager;

	/// <summary>
	/// The Class ChainedSegmentationControl.
	/// </summary>
	public abstract class ChainedSegmentationControl : System.Windows.Forms.UserControl, VolumeCurrencyAttachable{
		/// <summary>
		/// The panel.
		/// </summary>
		private System.Windows.Forms.Panel panel;
		/// <summary>
		/// The tissue header.
		/// </summary>
		private System.Windows.Forms.Label tissueHeader;
		/// <summary>
		/// The tissue label.
		/// </summary>
		private System.Windows.Forms.Label tissueLabel;
		/// <summary>
		/// The include segmentation check.
		/// </summary>
		private System.Windows.Forms.CheckBox includeSegmentationCheck;
		/// <summary>
		/// The add new button.
		/// </summary>
		private System.Windows.Forms.Button addNewButton;
		/// <summary>
		/// The clear all button.
		/// </summary>
		private System.Windows.Forms.Button clearAllButton;
		/// <summary>
		/// The remove last button.
		/// </summary>
		private System.Windows.Forms.Button removeLastButton;
		/// <summary>
		/// The nested segmentation.
		/// </summary>
		public SegmentationControl nestedSegmentation;
		/// <summary>
		/// The controller.
		/// </summary>
		public ChainedSegmentationController controller;
		/// <summary>
		/// The lrm.
		/// </summary>
		private static LocaleResourceManager[] lrm = new LocaleResourceManager[]{null};
		/// <summary>
		/// The klass.
		/// </summary>
		private Class klass;
		/// <summary>
		/// The file base.
		/// </summary>
		private System.String fileBase;
		
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// The tool tip.
		/// </summary>
		private System.Windows.Forms.ToolTip toolTip;
		
		public ChainedSegmentationControl(){
			// The runtime class and file base are kept so that localized strings can be looked up
			// for the concrete subclass.
			klass = com.ms.vjsharp.lang.ObjectImpl.getClass(this);
			fileBase = "lornevia.application.ui.volumeprotocol.VolumeProtocolResource";
			components = null;
			// This call is required by the Windows Form Designer.
			nestedSegmentation = initNestedSegmentation();
			InitializeComponent();
			// Add Gui Stuff
			initGUI();
			// Set up controller
			controller = new ChainedSegmentationController(this);
			// The controller must exist before this call, because showNestedGUI queries it.
			showNestedGUI(false);
		}
		
		/// <summary>
		/// Inits the nested segmentation.
		/// </summary>
		/// <returns>The segmentation control.</returns>
		public abstract SegmentationControl initNestedSegmentation();

		/// <summary>
		/// Gets the lrm instance.
		/// </summary>
		/// <returns>The locale resource manager.</returns>
		private static LocaleResourceManager getLrmInstance(){
			// This is double-checked locking on the shared array. The first caller binds the
			// resource manager, and later calls skip the lock.
			if (lrm[0] == null){
				lock (lrm){
					if (lrm[0] == null){
						lrm[0] = (LocaleResourceManager) ContextBroker.bindToObject("#LocaleResourceManager");
					}
				}
			}
			return lrm[0];
		}

		/// <summary>
		/// Gets the string resource.
		/// </summary>
		/// <param name="key">The key.</param>
		/// <returns>The string.</returns>
		public virtual System.String getStringResource(System.String key){
			return getLrmInstance().getStringResource(klass, fileBase, key);
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void  Dispose(bool disposing){
			if (disposing){
				if (components != null){
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}
		
		/// <summary>
		/// Inits the component.
		/// </summary>
		private void  InitializeComponent(){
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ChainedSegmentationControl));
			this.panel = new System.Windows.Forms.Panel();
			this.tissueHeader = new System.Windows.Forms.Label();
			this.tissueLabel = new System.Windows.Forms.Label();
			this.includeSegmentationCheck = new System.Windows.Forms.CheckBox();
			this.addNewButton = new System.Windows.Forms.Button();
			this.clearAllButton = new System.Windows.Forms.Button();
			this.removeLastButton = new System.Windows.Forms.Button();
			this.panel.SuspendLayout();
			this.SuspendLayout();
			// 
			// panel
			// 
			this.panel.Controls.Add(this.tissueHeader);
			this.panel.Controls.Add(this.tissueLabel);
			this.panel.Controls.Add(this.includeSegmentationCheck);
			this.panel.Controls.Add(this.addNewButton);
			this.panel.Controls.Add(this.clearAllButton);
			this.panel.Controls.Add(this.removeLastButton);
resources.ApplyResources(this.panel, "panel");
			this.panel.Name = "panel";
			// 
			// tissueHeader
			// 
resources.ApplyResources(this.tissueHeader, "tissueHeader");
			this.tissueHeader.Name = "tissueHeader";
			// 
			// tissueLabel
			// 
resources.ApplyResources(this.tissueLabel, "tissueLabel");
			this.tissueLabel.Name = "tissueLabel";
			// 
			// includeSegmentationCheck
			// 
			this.includeSegmentationCheck.Checked = true;
			this.includeSegmentationCheck.CheckState = System.Windows.Forms.CheckState.Checked;
resources.ApplyResources(this.includeSegmentationCheck, "includeSegmentationCheck");
			this.includeSegmentationCheck.Name = "includeSegmentationCheck";
			this.includeSegmentationCheck.CheckedChanged += new System.EventHandler(this.includeSegmentationChanged);
			// 
			// addNewButton
			// 
resources.ApplyResources(this.addNewButton, "addNewButton");
			this.addNewButton.Name = "addNewButton";
			this.addNewButton.Click += new System.EventHandler(this.addNewSelected);
			// 
			// clearAllButton
			// 
resources.ApplyResources(this.clearAllButton, "clearAllButton");
			this.clearAllButton.Name = "clearAllButton";
			this.clearAllButton.Click += new System.EventHandler(this.clearAllSelected);
			// 
			// removeLastButton
			// 
resources.ApplyResources(this.removeLastButton, "removeLastButton");
			this.removeLastButton.Name = "removeLastButton";
			this.removeLastButton.Click += new System.EventHandler(this.removeLastSelected);
			// 
			// ChainedSegmentationControl
			// 
			this.Controls.Add(this.panel);
			this.Name = "ChainedSegmentationControl";
resources.ApplyResources(this, "$this");
			this.panel.ResumeLayout(false);
			this.ResumeLayout(false);

		}

		/// <summary>
		/// Inits the GUI.
		/// </summary>
		public virtual void  initGUI(){
			this.toolTip = new System.Windows.Forms.ToolTip();
			toolTip.SetToolTip(addNewButton, getStringResource("AddNewSegmentation"));
			toolTip.SetToolTip(clearAllButton, getStringResource("ClearAllSegmentations"));
			toolTip.SetToolTip(removeLastButton, getStringResource("RemoveLastSegmentation"));
			nestedSegmentation.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			// The nested control sits just below the include checkbox and fills the rest of the
			// panel, following its resizes through the anchors.
			System.Drawing.Point targetLocation = new System.Drawing.Point(0, includeSegmentationCheck.Top + includeSegmentationCheck.Height);
			nestedSegmentation.Location = targetLocation;
			nestedSegmentation.Size = new System.Drawing.Size(panel.ClientSize.Width, panel.ClientSize.Height - targetLocation.Y);
			nestedSegmentation.Visible = false;
			panel.Controls.Add(nestedSegmentation);
		}
		
		/// <summary>
		/// Sets the name of the classification.
		/// </summary>
		/// <param name="name">The name.</param>
		public virtual void  setClassificationName(System.String name){
			tissueLabel.Text = name;
		}
		
		/// <summary>
		/// Shows the nested GUI.
		/// </summary>
		/// <param name="show">If set to <c>true</c> [show].</param>
		public virtual void  showNestedGUI(bool show){
			// The include checkbox appears only once a classification is set.
			includeSegmentationCheck.Visible = controller.getClassification() != null;
			if (includeSegmentationCheck.Visible){
				includeSegmentationCheck.Checked = controller.isSegmentationIncluded();
			}
			// The chain buttons are hidden while the nested control is shown. Remove and clear
			// also need a segmentation to exist.
			addNewButton.Visible = !show && controller.isRendered();
			removeLastButton.Visible = !show && controller.isSegmented() && controller.isRendered();
			clearAllButton.Visible = !show && controller.isSegmented() && controller.isRendered();
			nestedSegmentation.Visible = show;
		}
		
		/// <summary>
		/// Adds the new selected.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The e.</param>
		private void  addNewSelected(System.Object sender, System.EventArgs e){
			controller.addNew();
		}
		
		/// <summary>
		/// Modifies the last selected.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The e.</param>
		private void  modifyLastSelected(System.Object sender, System.EventArgs e){
			controller.modifyLast();
		}
		/// <summary>
		/// Removes the last selected.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The e.</param>
		private void  removeLastSelected(System.Object sender, System.EventArgs e){
			controller.removeLast();
			// After a removal the buttons depend only on whether any segmentation is left.
			// Rendering is not checked again here.
			removeLastButton.Visible = controller.isSegmented();
			clearAllButton.Visible = controller.isSegmented();
		}
		/// <summary>
		/// Clears the all selected.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The e.</param>
		private void  clearAllSelected(System.Object sender, System.EventArgs e){
			controller.clearSegmentation();
			removeLastButton.Visible = false;
			clearAllButton.Visible = false;
		}
		
		/// <summary>
		/// Include segmentation changed.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The e.</param>
		private void  includeSegmentationChanged(System.Object sender, System.EventArgs e){
			controller.setSegmentationInclusion(includeSegmentationCheck.Checked);
		}

		/// <summary>
		/// Attached the specified pin.
		/// </summary>
		/// <param name="pin">The pin.</param>
		public virtual void  attached(Pin pin){
			controller.attached(pin);
		}
		/// <summary>
		/// Detached the specified pin.
		/// </summary>
		/// <param name="pin">The pin.</param>
		public virtual void  detached(Pin pin){
			controller.detached(pin);
		}
		/// <summary>
		/// Occurred.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The e.</param>
		public virtual void  occurred(System.Object sender, VolumeCurrencyChangeEvent e){
			controller.occurred(sender, e);
		}
		/// <summary>
		/// Sets the visible.
		/// </summary>
		/// <param name="value">The value.</param>
		public virtual void  setVisible(bool value){
			Visible = value;
		}
	}
}
