namespace lornevia.application.ui.volumeprotocol{

		using System;
		using ResourceManager = System.Resources.ResourceManager;

	/// <summary>
	/// Summary description for BinarySegmentationControl.
	/// </summary>
	public class BinarySegmentationControl : lornevia.application.ui.volumeprotocol.SegmentationControl{
		private System.Windows.Forms.Label bridgeThicknessLabel;
		private System.Windows.Forms.Label bridgeThicknessMinLabel;
		private System.Windows.Forms.Label bridgeThicknessMaxLabel;
		private System.Windows.Forms.Label bridgeThicknessCurLabel;
		private System.Windows.Forms.TrackBar bridgeThicknessScale;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public BinarySegmentationControl(){
			// This call is required by the Windows Form Designer.
			InitializeComponent();
			// Set up controller
			controller = initController();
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
		/// Gets the resources.
		/// </summary>
		/// <returns>The system.component model.component resource manager.</returns>
		public override System.ComponentModel.ComponentResourceManager getResources(){
			return new System.ComponentModel.ComponentResourceManager(typeof(BinarySegmentationControl));
		}

		/// <summary>
		/// Inits the controller.
		/// </summary>
		/// <returns>The segmentation controller.</returns>
		private SegmentationController initController(){
			return new BinarySegmentationController(this);
		}

		/// <summary>
		/// Inits the component.
		/// </summary>
		private void  InitializeComponent(){
			System.ComponentModel.ComponentResourceManager resources = getResources();
			this.bridgeThicknessLabel = new System.Windows.Forms.Label();
			this.bridgeThicknessCurLabel = new System.Windows.Forms.Label();
			this.bridgeThicknessMinLabel = new System.Windows.Forms.Label();
			this.bridgeThicknessMaxLabel = new System.Windows.Forms.Label();
			this.bridgeThicknessScale = new System.Windows.Forms.TrackBar();
			this.panel.SuspendLayout();
			((System.ComponentModel.ISupportInitialize) this.bridgeThicknessScale).BeginInit();
			this.SuspendLayout();
			// 
			// panel
			// 
			this.panel.Controls.Add(this.bridgeThicknessLabel);
			this.panel.Controls.Add(this.bridgeThicknessCurLabel);
			this.panel.Controls.Add(this.bridgeThicknessMinLabel);
			this.panel.Controls.Add(this.bridgeThicknessMaxLabel);
			this.panel.Controls.Add(this.bridgeThicknessScale);
			// 
			// bridgeThicknessLabel
			// 
resources.ApplyResources(this.bridgeThicknessLabel, "bridgeThicknessLabel");
			this.bridgeThicknessLabel.Name = "bridgeThicknessLabel";
			// 
			// bridgeThicknessCurLabel
			// 
resources.ApplyResources(this.bridgeThicknessCurLabel, "bridgeThicknessCurLabel");
			this.bridgeThicknessCurLabel.Name = "bridgeThicknessCurLabel";
			// 
			// bridgeThicknessMinLabel
			// 
resources.ApplyResources(this.bridgeThicknessMinLabel, "bridgeThicknessMinLabel");
			this.bridgeThicknessMinLabel.Name = "bridgeThicknessMinLabel";
			// 
			// bridgeThicknessMaxLabel
			// 
resources.ApplyResources(this.bridgeThicknessMaxLabel, "bridgeThicknessMaxLabel");
			this.bridgeThicknessMaxLabel.Name = "bridgeThicknessMaxLabel";
			// 
			// bridgeThicknessScale
			// 
resources.ApplyResources(this.bridgeThicknessScale, "bridgeThicknessScale");
			this.bridgeThicknessScale.Maximum = 100;
			this.bridgeThicknessScale.Minimum = 1;
			this.bridgeThicknessScale.Name = "bridgeThicknessScale";
			this.bridgeThicknessScale.TickFrequency = 10;
			this.bridgeThicknessScale.TickStyle = System.Windows.Forms.TickStyle.Both;
			this.bridgeThicknessScale.Value = 1;
			this.bridgeThicknessScale.ValueChanged += new System.EventHandler(this.bridgeThicknessChanged);
			// 
			// BinarySegmentationControl
			// 
			this.Name = "BinarySegmentationControl";
			this.panel.ResumeLayout(false);
this.panel.PerformLayout();
			((System.ComponentModel.ISupportInitialize) this.bridgeThicknessScale).EndInit();
			this.ResumeLayout(false);

		}

		/// <summary>
		/// Bridges the thickness changed.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The e.</param>
		private void  bridgeThicknessChanged(System.Object sender, System.EventArgs e){
			// The slider runs in tenths of a millimetre, from 1 to 100, which gives 0.1 to 10.0
			// mm. For example, 25 becomes 2.5 mm.
			int size = bridgeThicknessScale.Value;
			((BinarySegmentationController) controller).setBridgeThickness(size / 10.0);
			// The label goes through Java's Double.toString, so 1.0 shows as "1.0 mm".
			bridgeThicknessCurLabel.Text = new java.lang.StringBuffer().append(java.lang.Double.toString(size / 10.0)).append(" mm").ToString();
		}
		
		/// <summary>
		/// Shows the segment GUI.
		/// </summary>
		/// <param name="show">If set to <c>true</c> [show].</param>
		public override void  showSegmentGUI(bool show){
			// The base call comes first; after it the bridge thickness controls follow the same
			// visibility.
			base.showSegmentGUI(show);
			
			bridgeThicknessLabel.Visible = show;
			bridgeThicknessScale.Visible = show;
			
			bridgeThicknessMinLabel.Visible = show;
			bridgeThicknessMaxLabel.Visible = show;
			bridgeThicknessCurLabel.Visible = show;
			if (show){
				double bridgeThickness = ((BinarySegmentationController) controller).getBridgeThickness();
				// This converts millimetres back to slider steps, truncating: 2.57 mm becomes 25.
				// A stored value above 10 mm or below 0.1 mm is held to the slider's range.
				bridgeThicknessScale.Value = Math.Max(bridgeThicknessScale.Minimum, Math.Min(bridgeThicknessScale.Maximum, (int) (bridgeThickness * 10.0)));
				// The label shows the stored value as it is, not the truncated slider value.
				bridgeThicknessCurLabel.Text = new java.lang.StringBuffer().append(java.lang.Double.toString(bridgeThickness)).append(" mm").ToString();
			}
		}
	}
}
