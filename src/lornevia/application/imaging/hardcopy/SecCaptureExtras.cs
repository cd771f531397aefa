namespace lornevia.application.imaging.hardcopy
{
	using System;
	using System.ComponentModel;
	using System.Windows.Forms;
	using com.ms.vjsharp;
	using lornevia.util;
	using System.Resources;
	using java.lang;
	using System = global::System;
    using lornevia.application.core.interfaces;
    using lornevia.application.core.utilities;
    using lornevia.c4.services;
    using lornevia.c4;
	using lornevia.core;
	using lornevia.data.model;
    using java.io;

	public class SecCaptureExtras:System.Windows.Forms.UserControl
	{
		private void  InitializeComponent()
		{
			ComponentResourceManager resources = new ComponentResourceManager(typeof(SecCaptureExtras));
			this.panel1 = new System.Windows.Forms.Panel();
			this.DICOMTransferCheckBox = new System.Windows.Forms.CheckBox();
			this.launchPresCheckBox = new System.Windows.Forms.CheckBox();
			this.presFilenameTextBox = new System.Windows.Forms.TextBox();
			this.presFilenameLabel = new System.Windows.Forms.Label();
			this.savePresCheckBox = new System.Windows.Forms.CheckBox();
			this.panel1.SuspendLayout();
			this.SuspendLayout();
			//
			// panel1
			//
			this.panel1.Controls.Add(this.DICOMTransferCheckBox);
			this.panel1.Controls.Add(this.launchPresCheckBox);
			this.panel1.Controls.Add(this.presFilenameTextBox);
			this.panel1.Controls.Add(this.presFilenameLabel);
			this.panel1.Controls.Add(this.savePresCheckBox);
			resources.ApplyResources(this.panel1, "panel1");
			this.panel1.Name = "panel1";
			//
			// DICOMTransferCheckBox
			//
			this.DICOMTransferCheckBox.Checked = true;
			this.DICOMTransferCheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
			resources.ApplyResources(this.DICOMTransferCheckBox, "DICOMTransferCheckBox");
			this.DICOMTransferCheckBox.Name = "DICOMTransferCheckBox";
			this.DICOMTransferCheckBox.CheckedChanged += new System.EventHandler(this.DICOMTransferCheckBox_CheckedChanged);
			//
			// launchPresCheckBox
			//
			resources.ApplyResources(this.launchPresCheckBox, "launchPresCheckBox");
			this.launchPresCheckBox.Name = "launchPresCheckBox";
			this.launchPresCheckBox.CheckedChanged += new System.EventHandler(this.launchPresCheckBox_CheckedChanged);
			//
			// presFilenameTextBox
			//
			resources.ApplyResources(this.presFilenameTextBox, "presFilenameTextBox");
			this.presFilenameTextBox.Name = "presFilenameTextBox";
			this.presFilenameTextBox.TextChanged += new System.EventHandler(this.presFilenameTextBox_TextChanged);
			//
			// presFilenameLabel
			//
			resources.ApplyResources(this.presFilenameLabel, "presFilenameLabel");
			this.presFilenameLabel.Name = "presFilenameLabel";
			//
			// savePresCheckBox
			//
			resources.ApplyResources(this.savePresCheckBox, "savePresCheckBox");
			this.savePresCheckBox.Name = "savePresCheckBox";
			this.savePresCheckBox.CheckedChanged += new System.EventHandler(this.savePresCheckBox_CheckedChanged);
			//
			// SecCaptureExtras
			//
			this.Controls.Add(this.panel1);
			this.Name = "SecCaptureExtras";
			resources.ApplyResources(this, "$this");
			this.panel1.ResumeLayout(false);
			this.panel1.PerformLayout();
			this.ResumeLayout(false);
		}
		/// <summary>
		/// With a null controller the form returns before InitializeComponent, so no child controls
		/// are created and the handlers are never wired.
		/// </summary>
		public SecCaptureExtras(System.Object tabController)
		{
			controller = null;
			if (tabController == null)
				return ;
			controller = (SecCaptureExtrasController) tabController;
			// The controller is seeded to match the designer defaults: transfer checked, launch
			// and save unchecked, default file name.
			controller.setDICOMTransfer(true);
			controller.setLaunchPres(false);
			controller.setPresFilename("defaultConference.cep");
			controller.setSavePres(false);
			// Runs after seeding because the designer's Checked assignment can raise
			// CheckedChanged, which writes to the controller.
			InitializeComponent();
		}
		public new virtual object MemberwiseClone()
		{
			com.ms.vjsharp.lang.ObjectImpl.clone(this);
			return base.MemberwiseClone();
		}
		protected override void  Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}
		
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.CheckBox savePresCheckBox;
		private System.Windows.Forms.CheckBox DICOMTransferCheckBox;
		private System.Windows.Forms.CheckBox launchPresCheckBox;
		private System.Windows.Forms.TextBox presFilenameTextBox;
		private System.Windows.Forms.Label presFilenameLabel;
		private System.ComponentModel.IContainer components;
		
		// a controller which connects the logic of this GUI to other GUIs in the
		// Film Composer Extras tabbed component
		private SecCaptureExtrasController controller;
		
		/// <summary> Method to set the state of the controller based on the state of the
		/// DICOMTransferCheckbox.
		/// </summary>
		private void  DICOMTransferCheckBox_CheckedChanged(System.Object sender, System.EventArgs e)
		{
		    controller.setDICOMTransfer(this.DICOMTransferCheckBox.Checked);
		}
		
		/// <summary> If the Launch Presentation checkbox gets selected/unselected, we want to
		/// change the state of the corresponding controller model variable
		/// </summary>
		private void  launchPresCheckBox_CheckedChanged(System.Object sender, System.EventArgs e)
		{
            controller.setLaunchPres(this.launchPresCheckBox.Checked);			
		}
		
		/// <summary> If the presFilenameTextBox gets changed, the filename metadata in the corresponding
		/// controller (and this sc extras) need to be updated to this new filename.
		/// </summary>
		private void  presFilenameTextBox_TextChanged(System.Object sender, System.EventArgs e)
		{
			controller.setPresFilename(this.presFilenameTextBox.Text);
		}
		
		/// <summary> If the Save Presentation is checked then we want to enable fields related to
		/// this function. Specifically, we want to actually save the presentation and also
		/// (optional) give the presentation a new filename and optionally launch the pres
		/// as well.
		/// </summary>
		private void  savePresCheckBox_CheckedChanged(System.Object sender, System.EventArgs e)
		{
			// Enabled state follows the save box: the file name and launch option only take effect
			// when saving.
			controller.setSavePres(this.savePresCheckBox.Checked);
			
			// if the save pres checkbox was selected it means we want to save this pres, therefore
			// we need all the other fields to at least have default values that are going to save
			// the pres correctly
			if (this.savePresCheckBox.Checked)
			{
				this.presFilenameTextBox.Enabled = true;
				this.presFilenameLabel.Enabled = true;
				
				// check to see if the filename has been set, if not then use the default one
				if (this.presFilenameTextBox.Text == null || (this.presFilenameTextBox.Text.Length == 0))
				{
					this.presFilenameTextBox.Text = "defaultConference.cep";
					controller.setPresFilename("defaultConference.cep");
				}
				
				this.launchPresCheckBox.Enabled = true;
			}
			else
			{
				this.presFilenameTextBox.Enabled = false;
				this.presFilenameLabel.Enabled = false;
				this.launchPresCheckBox.Enabled = false;
			}
		}
	}
}
