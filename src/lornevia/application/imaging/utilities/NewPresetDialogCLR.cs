/*
 * A Windows Forms dialog for creating a new level and width preset, or for editing an existing
 * one. The constructor stores the mode, the original name and the owning manage-presets dialog,
 * builds the controls, then fills in the three boxes. In new mode it proposes an unused numbered
 * name and takes its values from the manage dialog's getWL; in edit mode it loads the stored
 * values for the modality and name. Saving checks the name against the supplied list and parses
 * both numbers, then hands everything to the manage dialog's storePreset and closes.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

using java.lang;

using lornevia.application.core.exceptions;
using lornevia.core;
using lornevia.util;

namespace lornevia.application.imaging.utilities {
	/// <summary>
	/// Summary description for NewPresetDialogCLR.
	/// </summary>
	public partial class NewPresetDialogCLR : System.Windows.Forms.Form {
		private System.Windows.Forms.Label presetNameLabel;
		private System.Windows.Forms.TextBox presetTextBox;
		private System.Windows.Forms.Button cancelButton;
		private System.Windows.Forms.Button saveButton;
		private System.Windows.Forms.Label levelLabel;
		private System.Windows.Forms.Label widthLabel;
		private System.Windows.Forms.TextBox levelTextBox;
		private System.Windows.Forms.TextBox widthTextBox;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// True when creating a preset. In that mode, any list entry that matches the typed name
		/// counts as taken when saving.
		/// </summary>
		private bool m_bnewPreset = true;
		/// <summary>
		/// The name passed in at construction. In edit mode it lets a preset keep its own name, and
		/// it is passed to storePreset together with the new name.
		/// </summary>
		private string oldPresetName;
		private ManagePresetsDialogCLR m_managePresets = null;
		private string[] presetList = null;
		/// <summary>
		/// A one-element array, so that the shared instance has an object to lock on and is filled
		/// only once.
		/// </summary>
		private static LocaleResourceManager[] lrm = new LocaleResourceManager[1];
		private Class klass;
		private string fileBase = "lornevia.application.imaging.utilities.ImagingUtilitiesResource";

	public NewPresetDialogCLR(string modality, string presetName, bool isNewMode, string[] presetList, ManagePresetsDialogCLR managePresets)
	{
		klass = com.ms.vjsharp.lang.ObjectImpl.getClass(this);
		this.presetList = presetList;
		m_managePresets = managePresets;
		m_bnewPreset = isNewMode;
		oldPresetName = presetName;

		//
		// Required for Windows Form Designer support
		//
		InitializeComponent();
		// This must run after InitializeComponent, because it writes into the text boxes created
		// there.
		InitializeTextBoxes(modality, presetName, isNewMode, presetList);
	}

	private static LocaleResourceManager getLrmInstance() 
	{
		if (lrm[0] == null) 
		{
			lock (lrm) 
			{
				// Checked again inside the lock, so that two threads that both saw null do not
				// bind twice.
				if (lrm[0] == null)
				{
					lrm[0] = (LocaleResourceManager)ContextBroker.bindToObject("#LocaleResourceManager");
				}
			}
		}
		return lrm[0];
	} //end of getLrmInstance()
 
	private	string getStringResource(string key) 
	{
		LocaleResourceManager lrm = getLrmInstance();
		string value = lrm.getStringResource(this.klass, this.fileBase, key);
		return(value);
	} //end of getStringResource()


		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

	private void InitializeTextBoxes(string modality, string name, bool isNewMode, string[] presetList) 
	{
		double[] wlArray;

		if (isNewMode) {
			// New mode requires a non-null presetList.
			int n = presetList.Length;
			string newPresetStr = getStringResource("NewPresetNamePrefix");
			string tmpName = newPresetStr + " " + Integer.toString(n+1);			

			bool dup = false;
			int count = n + 1;
			// Each match bumps the number and rescans the whole list from the start. For example,
			// with two presets named "<prefix> 3" and "<prefix> 4", the name tries 3, then 4, and
			// settles on 5.
			do {
				dup = false;
				for (int i=0; i<n; i++) {
					if (tmpName.Equals(presetList[i])) {
						dup = true;
						count++;
						tmpName = newPresetStr + " " + Integer.toString(count);				
						break;
					}
				}
			
			} while (dup);
			wlArray = m_managePresets.getWL();
			presetTextBox.Text = tmpName;

		} else 
		{
			try 
			{
				wlArray = ManagePresetsDialogCLR.getWLPresetValues(modality, name);
			}
			catch (AppRuntimeException re)
			{
				// If the lookup fails, the boxes are left as the designer created them, including
				// an empty name.
				return;
			}
			presetTextBox.Text = name;
		}

		if (wlArray != null)
		{
			// Index 0 is the level and index 1 is the width. Both are rounded half to even, so
			// 40.5 becomes 40 and 41.5 becomes 42.
			levelTextBox.Text = Integer.toString(Convert.ToInt32(wlArray[0]));
			widthTextBox.Text = Convert.ToUInt32(wlArray[1]).ToString();
		} else
		{
			levelTextBox.Text = "";
			widthTextBox.Text = "";
		}
	}


		/// <summary>
		/// Stores the preset through the manage dialog and closes; a blank or taken name, or a
		/// level or width that is not a number (or a width below 1), keeps the dialog open with a
		/// message.
		/// </summary>
		private void saveButton_Click(object sender, System.EventArgs e)
		{
			string name = presetTextBox.Text.Trim();
			double level, width;
			bool taken = false;
			for (int i = 0; presetList != null && i < presetList.Length; i++)
			{
				// In edit mode, a match with the preset's own original name is allowed, so
				// renaming to the same name succeeds.
				if (name.Equals(presetList[i]) && (m_bnewPreset || !name.Equals(oldPresetName)))
				{
					taken = true;
				}
			}
			if (name.Length == 0 || taken)
			{
				MessageBox.Show(getStringResource("InvalidPresetName"));
				return;
			}
			// Parsing uses the invariant culture, so the decimal separator must be a period. The
			// level may be negative, but the width must be at least 1.
			if (!System.Double.TryParse(levelTextBox.Text, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out level)
				|| !System.Double.TryParse(widthTextBox.Text, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out width)
				|| width < 1)
			{
				MessageBox.Show(getStringResource("InvalidPresetValues"));
				return;
			}
			m_managePresets.storePreset(oldPresetName, name, level, width, m_bnewPreset);
			Close();
		}

		private void cancelButton_Click(object sender, System.EventArgs e)
		{
			Close();
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(NewPresetDialogCLR));
			this.presetNameLabel = new System.Windows.Forms.Label();
			this.presetTextBox = new System.Windows.Forms.TextBox();
			this.cancelButton = new System.Windows.Forms.Button();
			this.saveButton = new System.Windows.Forms.Button();
			this.levelLabel = new System.Windows.Forms.Label();
			this.widthLabel = new System.Windows.Forms.Label();
			this.levelTextBox = new System.Windows.Forms.TextBox();
			this.widthTextBox = new System.Windows.Forms.TextBox();
			this.SuspendLayout();
			// 
			// presetNameLabel
			// 
			resources.ApplyResources(this.presetNameLabel, "presetNameLabel");
			this.presetNameLabel.Name = "presetNameLabel";
			// 
			// presetTextBox
			// 
			resources.ApplyResources(this.presetTextBox, "presetTextBox");
			this.presetTextBox.Name = "presetTextBox";
			// 
			// cancelButton
			// 
			this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			resources.ApplyResources(this.cancelButton, "cancelButton");
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
			// 
			// saveButton
			// 
			resources.ApplyResources(this.saveButton, "saveButton");
			this.saveButton.Name = "saveButton";
			this.saveButton.Click += new System.EventHandler(this.saveButton_Click);
			// 
			// levelLabel
			// 
			resources.ApplyResources(this.levelLabel, "levelLabel");
			this.levelLabel.Name = "levelLabel";
			// 
			// widthLabel
			// 
			resources.ApplyResources(this.widthLabel, "widthLabel");
			this.widthLabel.Name = "widthLabel";
			// 
			// levelTextBox
			// 
			resources.ApplyResources(this.levelTextBox, "levelTextBox");
			this.levelTextBox.Name = "levelTextBox";
			this.levelTextBox.Tag = "level";
			// 
			// widthTextBox
			// 
			resources.ApplyResources(this.widthTextBox, "widthTextBox");
			this.widthTextBox.Name = "widthTextBox";
			this.widthTextBox.Tag = "width";
			// 
			// $this
			// 
			resources.ApplyResources(this, "$this");
			this.Controls.AddRange(new System.Windows.Forms.Control[] {this.presetNameLabel, this.presetTextBox, this.levelTextBox, this.widthTextBox, this.cancelButton, this.saveButton, this.levelLabel, this.widthLabel});
			this.Name = "NewPresetDialogCLR";
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion
	}
}
