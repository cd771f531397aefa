/*
 * Shows the window/level presets for the current modality in a list and lets the user add, edit
 * and delete them. The form keeps viewer, modality, current preset and listeners in a
 * ManagePresetsDialogCore that it creates with itself as the UI. The core calls back
 * presetsUpdated to reload the list. Preset XML is held in static fields shared by every instance,
 * and deletePreset removes a node there and saves the file before the core is told through
 * erasePreset. Message text comes from a locale resource manager that is bound once and then
 * shared.
 */
namespace lornevia.application.imaging.utilities
{
	using System;
	using System.ComponentModel;
	using System.Windows.Forms;
	using System.Xml;
	using lornevia.core;
	using lornevia.util;
	using lornevia.imaging.viewer;

	public partial class ManagePresetsDialogCLR : System.Windows.Forms.Form, ManagePresetsDialogUI
	{
		public const String CONFIG_FILE_PREFERENCE = "WLPresetsConfigFile";
		public const String CONFIG_FILE_DEFAULT = "urn:lornevia.application.imaging.utilities.ManagePresetsDialogCLR/resources/" +
			"lornevia.application.WLpresets.xml";
	
		/// <summary>
		/// Shared across all dialog instances. deletePreset saves to fileName and reads from presetsDocument.
		/// </summary>
		private static string fileName;
		private static XmlDocument presetsDocument;
		/// <summary>
		/// This one-slot array holds the shared resource manager and also serves as the lock for
		/// its lazy binding in getLrmInstance.
		/// </summary>
		private static lornevia.util.LocaleResourceManager[] lrm = {null};
		/// <summary>
		/// Class whose assembly holds the resources.
		/// </summary>
		private static java.lang.Class klass = java.lang.Class.FromType(typeof(ManagePresetsDialogCLR));
		private static string fileBase = "lornevia.application.imaging.utilities";
		private static readonly string[] EMPTY_PRESETS = new string[0];

		private System.Windows.Forms.Button newButton;
		private System.Windows.Forms.Button editButton;
		private System.Windows.Forms.Button deleteButton;
		private System.Windows.Forms.Button closeButton;
		private System.Windows.Forms.ListBox presetListBox;
		private System.Windows.Forms.Label label1;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		private ManagePresetsDialogCore core;

		private static XmlDocument xmlDoc() 
		{
			return presetsDocument;
		}

		/// <summary>
		/// Returns false without change when name is null, no document is loaded, no element has
		/// the modality as its ID, or no PRESET child has a matching id. GetElementById finds only
		/// attributes that the document's DTD declares as IDs. A match is removed, and the whole
		/// document saved to fileName, only if its read_only attribute is exactly n.
		/// </summary>
		public static bool deletePreset(String modality, String name) 
		{
			if (name == null) {
				return false;
			}
			XmlDocument doc = xmlDoc();
			if (doc == null) {
				return false;
			}
			XmlNode set = doc.GetElementById(modality);
			if(set == null) {
				return false;
			}
			XmlNode preset = null;
			foreach (XmlNode candidate in set.SelectNodes("child::PRESET"))
			{
				XmlNode id = candidate.Attributes.GetNamedItem("id");
				if (id != null && id.Value == name)
				{
					preset = candidate;
					break;
				}
			}
			if(preset!=null && preset.Attributes.GetNamedItem("read_only", "").Value.Equals("n")) 
			{
				set.RemoveChild(preset);
				doc.Save(fileName);
				return true;
			}
			else 
			{
				return false;
			}
		}

		public ManagePresetsDialogCLR()
		{
			// The core must exist before updatePresets reads the modality, and InitializeComponent
			// must build the list box before updatePresets fills it.
			this.core = new ManagePresetsDialogCore(this);
			//
			// This call is required by the Windows Form Designer.
			//
			this.InitializeComponent();

			updatePresets();
		}

		/// <summary>
		/// getLrmInstance returns the localized text resource
		/// manager singleton instance for this module. Because an
		/// "open" LRM is initially unbound, a singleton instance
		/// is created using the default saved preference string to bind
		/// it.
		/// <strong>NB.</strong> this illustrates a simple localized
		/// text lookup algorithm where clients need only call the
		/// getStringResource() routine herein to have the locale-specific value
		/// returned. According to this algorithm, a single resource language
		/// is active in the runtime environment at a time. There are strategies
		/// known to support the presence of multiple language resources that may
		/// be used with alternative algorithms.
		/// </summary>
		private static LocaleResourceManager getLrmInstance() 
		{
			if (lrm[0] == null) 
			{
				// The check is repeated under the lock so that two threads racing past the first
				// check bind the manager only once.
				lock (lrm)
				{
					if (lrm[0] == null)
					{
						lrm[0] = (LocaleResourceManager)
							ContextBroker.bindToObject("#LocaleResourceManager");
					}
				}
			}
			return lrm[0];
		}
		/// <summary>
		/// getStringResource takes as an argument the key to
		/// a localized text resource and returns a localized
		/// value.
		/// </summary>
		private String getStringResource(String key) 
		{
			return getLrmInstance().getStringResource(klass, fileBase, key);
		}

		public virtual double[] getWL() 
		{
			return core.getWL();
		}

		public virtual Viewer getViewer() 
		{
			return core.getViewer();
		}

		public virtual void setViewer(Viewer viewer) 
		{
			core.setViewer(viewer);
		}

		public virtual String getModality() 
		{
			return core.getModality();
		}

		public virtual void setModality(String modality) 
		{
			core.setModality(modality);
		}

		public virtual bool storePreset(String oldName, String newName, double level, double width, bool bNewPreset)
		{
			// Writes the preset to the file first. The returned value comes only from
			// core.storePreset, which makes newName current and calls presetsUpdated to reload the
			// list.
			savePreset( core.getModality(), oldName,  newName, level, width, bNewPreset);
			return core.storePreset(newName, level, width);
		}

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

		public virtual void updatePresets() 
		{

			String[] ps = getWLPresets();
			// Clearing the items leaves no selection, so updateButtonStates disables edit and
			// delete until the user picks again. A null list leaves the box empty.
			presetListBox.Items.Clear();
			if (ps != null) 
			{
				presetListBox.Items.AddRange(ps);
			}
			
			this.updateButtonStates();
		}

		public virtual string[] getWLPresets()
		{
			return getWLPresets(core.getModality());
		}


		public virtual String getCurrentPreset() 
		{
			return core.getCurrentPreset();
		}

		private void confirmedDeleteEvent(String presetID) 
		{
			ManagePresetsDialogCLR mpdclr = this;

			// The || short-circuits, so the core hears of the deletion only when the file removal
			// succeeded. Either failure shows the warning.
			if (!deletePreset(core.getModality(), presetID) ||
				!core.erasePreset(presetID)) 
			{
				MessageBox.Show(mpdclr.getStringResource("DeletePresetWarning"));
			}
		}

		private void presetListBox_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			this.updateButtonStates();
		}

		private void newButton_Click(object sender, System.EventArgs e)
		{
			String modality=core.getModality();
			string[] st=getWLPresets();
			// Opens the preset editor modally with an empty name, true, the current names and this
			// dialog. editButton_Click passes the selected name and false instead.
			NewPresetDialogCLR npd = new NewPresetDialogCLR(modality,"",true,st,this);
			npd.BringToFront();
			npd.ShowDialog();
		}

		private void closeButton_Click(object sender, System.EventArgs e)
		{

			this.Close();
		}

		private void editButton_Click(object sender, System.EventArgs e)
		{
			String presetName = presetListBox.Text;
			// Text is empty when nothing is selected, so the click is ignored.
			if(presetName==null || presetName.Equals(""))
				return;

			String modality=core.getModality();
			string[] npds=getWLPresets();
			NewPresetDialogCLR npd = new NewPresetDialogCLR(modality,presetName,false,npds,this);
			npd.BringToFront();
			npd.ShowDialog();
		}

		private void deleteButton_Click(object sender, System.EventArgs e)
		{
			ManagePresetsDialogCLR mpdclr = this;

			String presetName = presetListBox.Text;
			if(presetName==null || presetName.Equals(""))
				return;
			
			String confStr =
  				mpdclr.getStringResource("DeletePresetConfirmation");
			// The confirmation resource is a format string whose {0} receives the preset name.
			// Only a Yes answer goes on to delete.
			String msg = String.Format(confStr, presetName);

			if (MessageBox.Show(msg, 
				"", 
				MessageBoxButtons.YesNo)
				.Equals(DialogResult.Yes)) 
			{
				mpdclr.confirmedDeleteEvent(presetName);
			}
		}

		private void InitializeComponent()
		{
			ManagePresetsDialogCLR mpdclr = this;
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ManagePresetsDialogCLR));
			this.newButton = new System.Windows.Forms.Button();
			this.editButton = new System.Windows.Forms.Button();
			this.deleteButton = new System.Windows.Forms.Button();
			this.closeButton = new System.Windows.Forms.Button();
			this.presetListBox = new System.Windows.Forms.ListBox();
			this.label1 = new System.Windows.Forms.Label();
			mpdclr.SuspendLayout();
			// 
			// newButton
			// 
			resources.ApplyResources(this.newButton, "newButton");
			this.newButton.Name = "newButton";
			this.newButton.Click += new System.EventHandler(this.newButton_Click);
			// 
			// editButton
			// 
			resources.ApplyResources(this.editButton, "editButton");
			this.editButton.Name = "editButton";
			this.editButton.Click += new System.EventHandler(this.editButton_Click);
			// 
			// deleteButton
			// 
			resources.ApplyResources(this.deleteButton, "deleteButton");
			this.deleteButton.Name = "deleteButton";
			this.deleteButton.Click += new System.EventHandler(this.deleteButton_Click);
			// 
			// closeButton
			// 
			resources.ApplyResources(this.closeButton, "closeButton");
			this.closeButton.Name = "closeButton";
			this.closeButton.Click += new System.EventHandler(this.closeButton_Click);
			// 
			// presetListBox
			// 
			resources.ApplyResources(this.presetListBox, "presetListBox");
			this.presetListBox.Name = "presetListBox";
			this.presetListBox.SelectedIndexChanged += new System.EventHandler(this.presetListBox_SelectedIndexChanged);
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// ManagePresetsDialogCLR
			// 
			resources.ApplyResources(this, "$this");
			mpdclr.Controls.Add(this.label1);
			mpdclr.Controls.Add(this.presetListBox);
			mpdclr.Controls.Add(this.closeButton);
			mpdclr.Controls.Add(this.deleteButton);
			mpdclr.Controls.Add(this.editButton);
			mpdclr.Controls.Add(this.newButton);
			mpdclr.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			mpdclr.Name = "ManagePresetsDialogCLR";
			mpdclr.ResumeLayout(false);

		}

		/// <summary>
		/// Synchronized on this form instance, so add and remove calls are serialized here before
		/// the core takes its own lock.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
		public virtual void addPresetChangeListener(ManagePresetsDialogCore.WLPresetsChangeEventListener l) 
		{
			core.addPresetChangeListener(l);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
		public virtual void removePresetChangeListener(ManagePresetsDialogCore.WLPresetsChangeEventListener l)
		{
			core.removePresetChangeListener(l);
		}

		public virtual void presetsUpdated() 
		{
			updatePresets();
		}

		private void updateButtonStates()
		{
			if(presetListBox.SelectedIndex==-1)
			{
				editButton.Enabled=false;
				deleteButton.Enabled=false;
			}
			else
			{
				editButton.Enabled=true;
				deleteButton.Enabled=true;
			}
		}



	}
}
