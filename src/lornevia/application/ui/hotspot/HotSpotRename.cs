/*
 * Shows a modal dialog for renaming a hot spot, returning a trimmed name that is neither blank nor
 * equal to a forbidden name. The caller passes the forbidden name to the constructor, calls
 * setOldName to fill the label and text box, shows the form, then reads getNewName. Leaving the
 * text box runs the Validating check, which the Cancel button skips because it does not cause
 * validation. Label and error texts come from a locale resource manager bound once, on first use,
 * through ContextBroker.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using com.ms.vjsharp.lang;
using java.lang;
using lornevia.application.ui;
using lornevia.core;
using lornevia.util;

namespace lornevia.application.ui.hotspot
{
	public class HotSpotRename : System.Windows.Forms.Form
	{
		#region Visual Components declaration
		
		private System.Windows.Forms.TextBox newNameText;
		private System.Windows.Forms.Button okButton;
		private System.Windows.Forms.Button cancelButton;
		private System.Windows.Forms.Label oldNameLabel;
		private System.Windows.Forms.Label newNameLabel;
		#endregion

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// Compared with the trimmed text, so " name " with surrounding spaces is also rejected.
		/// </summary>
		private String invalidName;
		private String oldName;
		/// <summary>
		/// Set only by the OK click, so getNewName returns an empty string after Cancel.
		/// </summary>
		private String newName;
		
		public HotSpotRename(String invalidName)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			this.invalidName = invalidName;
			this.oldName = "";
			this.newName = "";
		}
		#region ResourceManager

		/// <summary>
		/// A one-element array is used so the same object can serve as the lock target and as the
		/// holder for the lazily bound manager.
		/// </summary>
		private static LocaleResourceManager[] lrm= new LocaleResourceManager[1];
		private static java.lang.Class klass=null;
		private static String fileBase="hotspot";

		private static LocaleResourceManager getLrmInstance()
		{
			if (lrm[0]==null)
			{
				lock(lrm) {
					// Checked again inside the lock so that two threads racing past the first
					// check bind only once.
					if (lrm[0] == null) {
						lrm[0]=(LocaleResourceManager)ContextBroker.bindToObject("#LocaleResourceManager");
					}
				}
			}
			return lrm[0];
		}

		public static String getStringResource(String key)
		{
			return getLrmInstance().getStringResource(klass,fileBase,key);
		}
		#endregion
		
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) {
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		
		public virtual void setOldName(String oldName)
		{
			this.oldName = oldName;
			// For an old name "Spot1" the label reads the localized OldNameLabel text, a space,
			// then "Spot1".
			oldNameLabel.Text = new StringBuffer().append(getStringResource("OldNameLabel")).append(" ").append(oldName).ToString();
			newNameText.Text = oldName;
			// The old name is preselected so typing replaces it.
			newNameText.SelectAll();
		}
		
		public virtual String getNewName()
		{
			return newName;
		}
		
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(HotSpotRename));
			this.oldNameLabel = new System.Windows.Forms.Label();
			this.newNameLabel = new System.Windows.Forms.Label();
			this.newNameText = new System.Windows.Forms.TextBox();
			this.okButton = new System.Windows.Forms.Button();
			this.cancelButton = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// oldNameLabel
			// 
			resources.ApplyResources(this.oldNameLabel, "oldNameLabel");
			this.oldNameLabel.Name = "oldNameLabel";
			// 
			// newNameLabel
			// 
			resources.ApplyResources(this.newNameLabel, "newNameLabel");
			this.newNameLabel.Name = "newNameLabel";
			// 
			// newNameText
			// 
			resources.ApplyResources(this.newNameText, "newNameText");
			this.newNameText.Name = "newNameText";
			this.newNameText.Validating += new System.ComponentModel.CancelEventHandler(this.newNameText_Validating);
			// 
			// okButton
			// 
			this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			resources.ApplyResources(this.okButton, "okButton");
			this.okButton.Name = "okButton";
			this.okButton.Click += new System.EventHandler(this.okButton_Click);
			// 
			// cancelButton
			// 
			this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancelButton.CausesValidation = false;
			resources.ApplyResources(this.cancelButton, "cancelButton");
			this.cancelButton.Name = "cancelButton";
			// 
			// HotSpotRename
			// 
			this.AcceptButton = this.okButton;
			resources.ApplyResources(this, "$this");
			this.CancelButton = this.cancelButton;
			this.Controls.Add(this.cancelButton);
			this.Controls.Add(this.okButton);
			this.Controls.Add(this.newNameText);
			this.Controls.Add(this.newNameLabel);
			this.Controls.Add(this.oldNameLabel);
			this.Name = "HotSpotRename";
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		
		private void okButton_Click(Object sender, System.EventArgs e)
		{
			// Trimmed the same way as in validation, so the stored name matches what was checked.
			newName = newNameText.Text.Trim();
		}
		
		private void newNameText_Validating(Object sender, System.ComponentModel.CancelEventArgs e)
		{
			// Input of only spaces trims to length 0 and fails the first test.
			if ((newNameText.Text.Trim().Length < 1) || (newNameText.Text.Trim().Equals(invalidName)))
			{
				MessageBox.Show(getStringResource("InvalidHotSpotName"), getStringResource("Error"));
				// Cancelling keeps focus in the text box until a valid name is entered.
				e.Cancel = true;
			}
		}
	}
}
