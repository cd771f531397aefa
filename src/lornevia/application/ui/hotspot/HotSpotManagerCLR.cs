/*
 * User control that shows the hot spots held by HotSpotManagerCore in a combo box and lets the
 * user step through, add, remove, rename and save them. The combo always holds a NONE entry at
 * index 0, followed by the core's hot spots. Button handlers only call the core; the core reports
 * changes back through ManagerListener to handleEvent, which refreshes the combo, the SUV box and
 * the button states. The port, model and listener members pass straight through to the core.
 * isChanged records unsaved edits and drives the save button.
 */
using java.util;

using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using com.ms.vjsharp.lang;
using lornevia.core;
using lornevia.data.model;
using lornevia.util;

namespace lornevia.application.ui.hotspot
{
	public class HotSpotManagerCLR : System.Windows.Forms.UserControl, HotSpotManagerUI, lornevia.application.core.interfaces.ViewUI
	{
		private System.Windows.Forms.Panel controlPanel;
		private System.Windows.Forms.Label hotspotLabel;
		private System.Windows.Forms.Button previousButton;
		private System.Windows.Forms.ComboBox hotspotCombo;
		private System.Windows.Forms.Button nextButton;
		private System.Windows.Forms.Button addButton;
		private System.Windows.Forms.Button removeButton;
		private System.Windows.Forms.Button removeAllButton;
		private System.Windows.Forms.Button renameButton;
		private System.Windows.Forms.Button saveButton;

		/// Required designer variable.
		private System.ComponentModel.Container components = null;
		private readonly String NONE;
		private readonly HotSpotManagerCore core;
		private System.Windows.Forms.TextBox hotspotSUV;
		/// <summary>
		/// One rename dialog is created up front and reused for every rename.
		/// </summary>
		private readonly HotSpotRename renameDialog;
		/// <summary>
		/// Set by add, remove, remove-all and rename; cleared only by a successful save.
		/// </summary>
		private bool isChanged = false;
		/// <summary>
		/// Number of hot spots at which removing the selected one clears the whole list instead.
		/// </summary>
		private static int COMBOBOX_MIN_ITEM_COUNT = 1;

		public HotSpotManagerCLR() 
		{
			InitializeComponent();

			// Colours come from preferences as colour names, read per class.
			String background = Preference.getString(ObjectImpl.getClass(this), "BackColor", "black");
			String foreground = Preference.getString(ObjectImpl.getClass(this), "ForeColor", "gainsboro");
			this.BackColor = Color.FromName(background);
			this.ForeColor = Color.FromName(foreground);

			this.core = new HotSpotManagerCore(this);
			this.core.addListener(new HotSpotManagerCLR.ManagerListener(this));

			// NONE must be set before updateHotSpotList runs, because that method puts it at index
			// 0 of the combo.
			this.NONE = HotSpotManagerCore.getStringResource("None");
			this.renameDialog = new HotSpotRename(NONE);

			this.updateHotSpotList();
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

		#region Component_Designer_generated_code
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(HotSpotManagerCLR));
			this.controlPanel = new System.Windows.Forms.Panel();
			this.hotspotSUV = new System.Windows.Forms.TextBox();
			this.removeAllButton = new System.Windows.Forms.Button();
			this.saveButton = new System.Windows.Forms.Button();
			this.renameButton = new System.Windows.Forms.Button();
			this.removeButton = new System.Windows.Forms.Button();
			this.addButton = new System.Windows.Forms.Button();
			this.nextButton = new System.Windows.Forms.Button();
			this.hotspotCombo = new System.Windows.Forms.ComboBox();
			this.previousButton = new System.Windows.Forms.Button();
			this.hotspotLabel = new System.Windows.Forms.Label();
			this.controlPanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// controlPanel
			// 
			this.controlPanel.Controls.Add(this.hotspotSUV);
			this.controlPanel.Controls.Add(this.removeAllButton);
			this.controlPanel.Controls.Add(this.saveButton);
			this.controlPanel.Controls.Add(this.renameButton);
			this.controlPanel.Controls.Add(this.removeButton);
			this.controlPanel.Controls.Add(this.addButton);
			this.controlPanel.Controls.Add(this.nextButton);
			this.controlPanel.Controls.Add(this.hotspotCombo);
			this.controlPanel.Controls.Add(this.previousButton);
			this.controlPanel.Controls.Add(this.hotspotLabel);
			resources.ApplyResources(this.controlPanel, "controlPanel");
			this.controlPanel.Name = "controlPanel";
			// 
			// hotspotSUV
			// 
			resources.ApplyResources(this.hotspotSUV, "hotspotSUV");
			this.hotspotSUV.Name = "hotspotSUV";
			this.hotspotSUV.ReadOnly = true;
			// 
			// removeAllButton
			// 
			resources.ApplyResources(this.removeAllButton, "removeAllButton");
			this.removeAllButton.Name = "removeAllButton";
			this.removeAllButton.Click += new System.EventHandler(this.removeAllButton_Click);
			// 
			// saveButton
			// 
			resources.ApplyResources(this.saveButton, "saveButton");
			this.saveButton.Name = "saveButton";
			this.saveButton.Click += new System.EventHandler(this.saveButton_Click);
			// 
			// renameButton
			// 
			resources.ApplyResources(this.renameButton, "renameButton");
			this.renameButton.Name = "renameButton";
			this.renameButton.Click += new System.EventHandler(this.renameButton_Click);
			// 
			// removeButton
			// 
			resources.ApplyResources(this.removeButton, "removeButton");
			this.removeButton.Name = "removeButton";
			this.removeButton.Click += new System.EventHandler(this.removeButton_Click);
			// 
			// addButton
			// 
			resources.ApplyResources(this.addButton, "addButton");
			this.addButton.Name = "addButton";
			this.addButton.Click += new System.EventHandler(this.addButton_Click);
			// 
			// nextButton
			// 
			resources.ApplyResources(this.nextButton, "nextButton");
			this.nextButton.Name = "nextButton";
			this.nextButton.Click += new System.EventHandler(this.nextButton_Click);
			// 
			// hotspotCombo
			// 
			this.hotspotCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			resources.ApplyResources(this.hotspotCombo, "hotspotCombo");
			this.hotspotCombo.Name = "hotspotCombo";
			this.hotspotCombo.SelectedIndexChanged += new System.EventHandler(this.hotspotCombo_SelectedIndexChanged);
			// 
			// previousButton
			// 
			resources.ApplyResources(this.previousButton, "previousButton");
			this.previousButton.Name = "previousButton";
			this.previousButton.Click += new System.EventHandler(this.previousButton_Click);
			// 
			// hotspotLabel
			// 
			resources.ApplyResources(this.hotspotLabel, "hotspotLabel");
			this.hotspotLabel.Name = "hotspotLabel";
			// 
			// HotSpotManagerCLR
			// 
			this.Controls.Add(this.controlPanel);
			this.Name = "HotSpotManagerCLR";
			resources.ApplyResources(this, "$this");
			this.controlPanel.ResumeLayout(false);
			this.controlPanel.PerformLayout();
			this.ResumeLayout(false);
		}
		#endregion

		/// <summary>
		/// Maps each core event type to the refresh it needs. The hot-spot test stands apart from
		/// the chain that follows it.
		/// </summary>
		private void handleEvent(HotSpotManagerCore.HotSpotManagerEvent e)
		{
			if (e is HotSpotManagerCore.HotSpotManagerHotSpotEvent)
				this.updateCurrentHotSpot();
			if (e is HotSpotManagerCore.HotSpotManagerSuvEvent)
				this.updateCurrentHotSpotSUV();
			else if (e is HotSpotManagerCore.HotSpotManagerHotSpotListEvent)
				this.updateHotSpotList();
			else if (e is HotSpotManagerCore.HotSpotManagerReadyEvent)
				this.updateControls();
			else if (e is HotSpotManagerCore.HotSpotManagerEnableEvent)
				this.enable();
		}

		/// <summary>
		/// Rebuilds the combo from scratch: NONE first, then the core's hot spots in the order
		/// returned, then reselects the current one.
		/// </summary>
		private void updateHotSpotList()
		{
			this.hotspotCombo.Items.Clear();
			this.hotspotCombo.Items.Add(NONE);
			String[] hotspots = this.core.getHotSpots();
			for (int i = 0;i < hotspots.GetLength(0); i++)
			{
				this.hotspotCombo.Items.Add(hotspots[i]);
			}
			this.updateCurrentHotSpot();			
		}

		private void updateCurrentHotSpot()
		{
			String hotspot = this.core.getCurrentHotSpot();
			// The core reports "no current hot spot" as an empty string, which is shown as NONE
			// with a blank SUV.
			if (ObjectImpl.equals(hotspot, ""))
			{
				hotspotCombo.Text = NONE;
				hotspotSUV.Text = "";
			}
			else
			{
				hotspotCombo.Text = hotspot;
				String hotspot_suv = this.core.getCurrentHotSpotSUV();
				hotspotSUV.Text = hotspot_suv;
			}
			this.updateControls();
		}

		private void updateCurrentHotSpotSUV()
		{
			String text = null;
			if (ObjectImpl.equals(hotspotCombo.Text, NONE))
			{
				text = StringImpl.createString("");
			}
			else
			{
				text = this.core.getCurrentHotSpotSUV();
			}
			hotspotSUV.Text = text;
		}

		/// <summary>
		/// Recomputes the enabled state of every control from the core and the combo contents.
		/// </summary>
		private void updateControls()
		{
			this.updateHotSpotLabel();
			this.updatePreviousButton();
			this.updateHotSpotCombo();
			this.updateHotSpotSUV();
			this.updateNextButton();
			this.updateAddButton();
			this.updateRemoveButton();
			this.updateRemoveAllButton();
			this.updateRenameButton();
			this.updateSaveButton();
		}

		private void updateHotSpotLabel()
		{
			this.hotspotLabel.Enabled = this.core.isReady();
		}

		private void updatePreviousButton()
		{
			// Index 0 is NONE, so stepping back is allowed only from index 2 upward. With items
			// [None, A, B], B (index 2) enables the button and A (index 1) does not.
			this.previousButton.Enabled = this.hotspotCombo.Items.IndexOf(this.hotspotCombo.Text) > 1;
		}

		private void updateHotSpotCombo()
		{
			// Enabled only when at least one hot spot follows NONE.
			this.hotspotCombo.Enabled = this.hotspotCombo.Items.Count > 1;
		}

		private void updateHotSpotSUV()
		{
			this.hotspotSUV.Enabled = this.hotspotCombo.Items.Count > 1;
		}

		private void updateNextButton()
		{
			// With items [None, A, B], the count is 3; B is at index 2 and 2 < 2 is false, so the
			// button is disabled at the last hot spot.
			this.nextButton.Enabled = this.hotspotCombo.Items.IndexOf(this.hotspotCombo.Text) < (this.hotspotCombo.Items.Count -1);
		}

		private void updateAddButton()
		{
			this.addButton.Enabled = this.core.isReady();
		}

		private void updateRemoveButton()
		{
			this.removeButton.Enabled = !ObjectImpl.equals(hotspotCombo.Text,this.NONE);
		}

		private void updateRemoveAllButton()
		{
			// Asks the core for its count rather than looking at the combo items.
			this.removeAllButton.Enabled = this.core.countHotSpots() > 0;
		}

		private void updateRenameButton()
		{
			this.renameButton.Enabled = !ObjectImpl.equals(hotspotCombo.Text,this.NONE);
		}
				
		private void updateSaveButton()
		{
			this.saveButton.Enabled = isChanged;
		}

		public virtual Iterator ports()
		{
			return this.core.ports();
		}

		public virtual Port port(String name)
		{
			return this.core.port(name);
		}

		public virtual void addPort(Port.Definition defn)
		{
			this.core.addPort(defn);
		}

		public virtual bool containsPort(String role)
		{
			return this.core.containsPort(role);
		}

		public virtual void clear()
		{
			this.core.clear();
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
			return this.core.getModel();
		}

		public virtual void setModel(DataSet model)
		{
			this.core.setModel(model);
		}

		public virtual void attached(Pin pin)
		{
			this.core.attached(pin);
		}

		public virtual void detached(Pin pin)
		{
			this.core.detached(pin);
		}

		public virtual void selected(bool selected)
		{
			this.core.selected(selected);
		}

		private void enable()
		{
			this.Enabled = this.core.getEnable();
		}
		private void previousButton_Click(object sender, System.EventArgs e)
		{
			int index = this.hotspotCombo.Items.IndexOf(this.hotspotCombo.Text);
			if (index > 1)
			{
				this.core.setCurrentHotSpot((String)this.hotspotCombo.Items[index -1]);
			}
		}

		private void hotspotCombo_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			String hotspot = this.hotspotCombo.Text;
			// Selecting NONE is passed to the core as an empty string.
			this.core.setCurrentHotSpot((!ObjectImpl.equals(hotspot, NONE)) ? hotspot : "");
		}

		private void nextButton_Click(object sender, System.EventArgs e)
		{
			int index = this.hotspotCombo.Items.IndexOf(this.hotspotCombo.Text);
			if (index < (this.hotspotCombo.Items.Count -1))
			{
				this.core.setCurrentHotSpot((String)this.hotspotCombo.Items[index +1]);
			}
		}

		private void addButton_Click(object sender, System.EventArgs e)
		{
			isChanged = true;
			// The core creates the hot spot and returns its name, which then becomes current.
			this.core.setCurrentHotSpot(this.core.addHotSpot());
		}
		
		private void removeButton_Click(object sender, System.EventArgs e)
		{
			if (ObjectImpl.equals(hotspotCombo.Text, NONE) == false)
			{
				isChanged = true;
				// Count minus the NONE entry is the number of hot spots; with one left, the whole
				// list is cleared instead of removing by name.
				if (hotspotCombo.Items.Count - 1 == COMBOBOX_MIN_ITEM_COUNT)
				{
					this.core.removeHotSpotsAll();
				}
				else
				{
					this.core.removeHotSpot(hotspotCombo.Text);
				}
			}
		}

		private void renameButton_Click(object sender, System.EventArgs e)
		{
			if (! ObjectImpl.equals(hotspotCombo.Text, NONE))
			{
				String name = null;
				renameDialog.setOldName(this.core.getCurrentHotSpot());
				// name stays null unless the dialog returns OK, so Cancel changes nothing.
				if (renameDialog.ShowDialog(this).Equals(DialogResult.OK))
				{
					name = renameDialog.getNewName();
				}
				if (name != null)
				{
					isChanged = true;
					// The combo text still holds the old name here; the new name becomes current
					// afterwards.
					this.core.renameHotSpot(hotspotCombo.Text, name);
					this.core.setCurrentHotSpot(name);
				}
			}
		}
		
		private void saveButton_Click(object sender, System.EventArgs e)
		{
			try
			{
				// The flag is cleared before saving. On AppIOException it is set again and the
				// error box is shown; the success note is skipped.
				isChanged = false;
				this.core.saveHotSpots();
				this.updateSaveButton();
			}
			catch (lornevia.application.core.exceptions.AppIOException)
			{
				isChanged = true;
				this.updateSaveButton();
				MessageBox.Show(
					HotSpotManagerCore.getStringResource("HotSpotsSaveError"),
					HotSpotManagerCore.getStringResource("Error"));
				return;
			}
			MessageBox.Show(
				HotSpotManagerCore.getStringResource("HotSpotsSaved"),
				HotSpotManagerCore.getStringResource("Note"));
		}

		private void removeAllButton_Click(object sender, System.EventArgs e)
		{
			isChanged = true;
			this.core.removeHotSpotsAll();
		}

		/// <summary>
		/// Forwards each core event to the owning control's handleEvent.
		/// </summary>
		public class ManagerListener : HotSpotManagerCore.Listener
		{
			public virtual void occurred(HotSpotManagerCore.HotSpotManagerEvent e)
			{
				owner.handleEvent(e);
			}

			private HotSpotManagerCLR owner;

			public ManagerListener(HotSpotManagerCLR owner)
			{
				this.owner = owner;
			}
		}
	}
}
