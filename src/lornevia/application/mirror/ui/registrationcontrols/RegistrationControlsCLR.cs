/*
 * Provides a Windows Forms panel for image registration whose controls both mirror and drive a
 * RegistrationControlsCore, which also owns the panel's ports, listeners and data model.
 * Reconfigure, Reset and ResetAll copy core state into the check boxes, buttons and group boxes,
 * while the click and change handlers forward user actions to core. A PortSink registered on the
 * registration manager port stores the connected RegistrationManager and subscribes a
 * PointsListener. That listener's point events keep the point combo box sorted and in step with
 * the manager. RegistrationSchedule persists the chosen schedule name as a preference and maps it
 * back to an index in a schedule list.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using java.util;
namespace lornevia.application.mirror.ui.registrationcontrols
{
	/// <summary>
	/// Summary description for RegistrationControls.
	/// </summary>
	public class RegistrationControlsCLR : System.Windows.Forms.UserControl, RegistrationControls, RegistrationControlsUI, lornevia.application.core.interfaces.Render3DReset
	{
		private System.Windows.Forms.GroupBox pointsGroupBox;
		private System.Windows.Forms.Button savePointsButton;
		private System.Windows.Forms.Button loadPointsButton;
		private System.Windows.Forms.GroupBox registrationGroupBox;
		private System.Windows.Forms.Button startButton;
		private System.Windows.Forms.Button resetButton;
		private System.Windows.Forms.CheckBox linkCheckBox;
		private System.Windows.Forms.Button saveButton;

		/// <summary>
		/// Holds the registration logic and port state; created in the constructor after
		/// InitializeComponent and never replaced.
		/// </summary>
		private readonly RegistrationControlsCore core;
        /// <summary>
        /// Set and cleared by PortSink as the registration manager port connects and disconnects;
        /// null while nothing is connected.
        /// </summary>
        private lornevia.application.imaging.utilities.RegistrationManager registrationManager = null;
		private lornevia.application.core.interfaces.Logger logger;
		private string patientName;

        private string studyInstanceUid;
		private string seriesInstanceUid;
        private		System.Windows.Forms.GroupBox scheduleGroupBox;
		private System.Windows.Forms.ComboBox scheduleComboBox;
		private System.Windows.Forms.Button clearPointsButton;
		private System.Windows.Forms.CheckBox fullyAutomatedCheckBox;
		private System.Windows.Forms.ComboBox registrationPointsComboBox;
		private System.Windows.Forms.Button prevRegistrationPointButton;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// Registered on the registration manager port in the constructor, so connecting that port
		/// runs PortSink.connected.
		/// </summary>
		private lornevia.core.Portal.Listener registrationManagerPortSink;
		private System.Windows.Forms.Button nextRegistrationPointButton;
		private System.Windows.Forms.Button saveAllButton;
		private System.Windows.Forms.Button saveTransformationButton;
		private System.Windows.Forms.GroupBox saveGroupBox;

        /// <summary>
        /// Subscribed to the connected RegistrationManager by PortSink so that point additions,
        /// removals and replacements reach the point combo box.
        /// </summary>
        private lornevia.application.imaging.utilities.RegistrationManager.Listener pointsChanged; 

		public RegistrationControlsCLR()
		{
			this.components = null;
			this.registrationManagerPortSink = new PortSink(this);
			// The points listener must exist before PortSink.connected subscribes it to a manager.
			this.pointsChanged = new PointsListener(this);
			InitializeComponent();
			// my initialization goes here...
			core = new RegistrationControlsCore(this);
			// port forwards to core, so this call must come after core is created.
			port("#RegistrationManagerPort").addListener(registrationManagerPortSink);
            logger = lornevia.application.core.utilities.Log.getLogger(this);
			// The panel starts disabled; ResetAll enables it only when core.validateInput returns
			// true.
			Enabled = false;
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

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
        private void InitializeComponent()
        {
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(lornevia.application.mirror.ui.registrationcontrols.RegistrationControlsCLR));
			this.pointsGroupBox = new System.Windows.Forms.GroupBox();
			this.nextRegistrationPointButton = new System.Windows.Forms.Button();
			this.prevRegistrationPointButton = new System.Windows.Forms.Button();
			this.registrationPointsComboBox = new System.Windows.Forms.ComboBox();
			this.clearPointsButton = new System.Windows.Forms.Button();
			this.loadPointsButton = new System.Windows.Forms.Button();
			this.savePointsButton = new System.Windows.Forms.Button();
			this.registrationGroupBox = new System.Windows.Forms.GroupBox();
			this.startButton = new System.Windows.Forms.Button();
			this.fullyAutomatedCheckBox = new System.Windows.Forms.CheckBox();
			this.linkCheckBox = new System.Windows.Forms.CheckBox();
			this.resetButton = new System.Windows.Forms.Button();
			this.saveTransformationButton = new System.Windows.Forms.Button();
			this.saveAllButton = new System.Windows.Forms.Button();
			this.saveButton = new System.Windows.Forms.Button();
			this.scheduleGroupBox = new System.Windows.Forms.GroupBox();
			this.scheduleComboBox = new System.Windows.Forms.ComboBox();
			this.saveGroupBox = new System.Windows.Forms.GroupBox();
			this.pointsGroupBox.SuspendLayout();
			this.registrationGroupBox.SuspendLayout();
			this.scheduleGroupBox.SuspendLayout();
			this.saveGroupBox.SuspendLayout();
			this.SuspendLayout();
			// 
			// pointsGroupBox
			// 
			this.pointsGroupBox.Controls.Add(this.nextRegistrationPointButton);
			this.pointsGroupBox.Controls.Add(this.prevRegistrationPointButton);
			this.pointsGroupBox.Controls.Add(this.registrationPointsComboBox);
			this.pointsGroupBox.Controls.Add(this.clearPointsButton);
			this.pointsGroupBox.Controls.Add(this.loadPointsButton);
			this.pointsGroupBox.Controls.Add(this.savePointsButton);
			this.pointsGroupBox.ForeColor = System.Drawing.Color.White;
			resources.ApplyResources(this.pointsGroupBox, "pointsGroupBox");
			this.pointsGroupBox.Name = "pointsGroupBox";
			this.pointsGroupBox.TabStop = false;
			// 
			// nextRegistrationPointButton
			// 
			this.nextRegistrationPointButton.BackColor = System.Drawing.Color.Transparent;
			this.nextRegistrationPointButton.BackgroundImage = Properties.Resources.blackButton;
			resources.ApplyResources(this.nextRegistrationPointButton, "nextRegistrationPointButton");
			this.nextRegistrationPointButton.ForeColor = System.Drawing.Color.White;
			this.nextRegistrationPointButton.Name = "nextRegistrationPointButton";
			this.nextRegistrationPointButton.UseVisualStyleBackColor = false;
			this.nextRegistrationPointButton.Click += new System.EventHandler(this.nextRegistrationPointButton_Click);
			// 
			// prevRegistrationPointButton
			// 
			this.prevRegistrationPointButton.BackColor = System.Drawing.Color.Transparent;
			this.prevRegistrationPointButton.BackgroundImage = Properties.Resources.blackButton;
			resources.ApplyResources(this.prevRegistrationPointButton, "prevRegistrationPointButton");
			this.prevRegistrationPointButton.ForeColor = System.Drawing.Color.White;
			this.prevRegistrationPointButton.Name = "prevRegistrationPointButton";
			this.prevRegistrationPointButton.UseVisualStyleBackColor = false;
			this.prevRegistrationPointButton.Click += new System.EventHandler(this.prevRegistrationPointButton_Click);
			// 
			// registrationPointsComboBox
			// 
			resources.ApplyResources(this.registrationPointsComboBox, "registrationPointsComboBox");
			this.registrationPointsComboBox.Name = "registrationPointsComboBox";
			this.registrationPointsComboBox.SelectedIndexChanged += new System.EventHandler(this.registrationPointsComboBox_SelectedIndexChanged);
			// 
			// clearPointsButton
			// 
			this.clearPointsButton.BackColor = System.Drawing.Color.Transparent;
			this.clearPointsButton.BackgroundImage = Properties.Resources.blackButton;
			resources.ApplyResources(this.clearPointsButton, "clearPointsButton");
			this.clearPointsButton.ForeColor = System.Drawing.Color.White;
			this.clearPointsButton.Name = "clearPointsButton";
			this.clearPointsButton.UseVisualStyleBackColor = false;
			this.clearPointsButton.Click += new System.EventHandler(this.clearPointsButton_Click);
			// 
			// loadPointsButton
			// 
			this.loadPointsButton.BackColor = System.Drawing.Color.Transparent;
			this.loadPointsButton.BackgroundImage = Properties.Resources.blackButton;
			resources.ApplyResources(this.loadPointsButton, "loadPointsButton");
			this.loadPointsButton.ForeColor = System.Drawing.Color.White;
			this.loadPointsButton.Name = "loadPointsButton";
			this.loadPointsButton.UseVisualStyleBackColor = false;
			this.loadPointsButton.Click += new System.EventHandler(this.loadPointsButton_Click);
			// 
			// savePointsButton
			// 
			this.savePointsButton.BackColor = System.Drawing.Color.Transparent;
			this.savePointsButton.BackgroundImage = Properties.Resources.blackButton;
			resources.ApplyResources(this.savePointsButton, "savePointsButton");
			this.savePointsButton.ForeColor = System.Drawing.Color.White;
			this.savePointsButton.Name = "savePointsButton";
			this.savePointsButton.UseVisualStyleBackColor = false;
			this.savePointsButton.Click += new System.EventHandler(this.savePointsButton_Click);
			// 
			// registrationGroupBox
			// 
			this.registrationGroupBox.Controls.Add(this.startButton);
			this.registrationGroupBox.Controls.Add(this.fullyAutomatedCheckBox);
			this.registrationGroupBox.Controls.Add(this.linkCheckBox);
			this.registrationGroupBox.Controls.Add(this.resetButton);
			this.registrationGroupBox.ForeColor = System.Drawing.Color.White;
			resources.ApplyResources(this.registrationGroupBox, "registrationGroupBox");
			this.registrationGroupBox.Name = "registrationGroupBox";
			this.registrationGroupBox.TabStop = false;
			// 
			// startButton
			// 
			this.startButton.BackColor = System.Drawing.Color.Transparent;
			this.startButton.BackgroundImage = Properties.Resources.blackButton;
			resources.ApplyResources(this.startButton, "startButton");
			this.startButton.ForeColor = System.Drawing.Color.White;
			this.startButton.Name = "startButton";
			this.startButton.UseVisualStyleBackColor = false;
			this.startButton.Click += new System.EventHandler(this.startButton_Click);
			// 
			// fullyAutomatedCheckBox
			// 
			resources.ApplyResources(this.fullyAutomatedCheckBox, "fullyAutomatedCheckBox");
			this.fullyAutomatedCheckBox.Name = "fullyAutomatedCheckBox";
			this.fullyAutomatedCheckBox.CheckedChanged += new System.EventHandler(this.fullyAutomatedCheckBox_CheckedChanged);
			// 
			// linkCheckBox
			// 
			resources.ApplyResources(this.linkCheckBox, "linkCheckBox");
			this.linkCheckBox.Name = "linkCheckBox";
			this.linkCheckBox.CheckedChanged += new System.EventHandler(this.linkCheckBox_CheckedChanged);
			// 
			// resetButton
			// 
			this.resetButton.BackColor = System.Drawing.Color.Transparent;
			this.resetButton.BackgroundImage = Properties.Resources.blackButton;
			resources.ApplyResources(this.resetButton, "resetButton");
			this.resetButton.ForeColor = System.Drawing.Color.White;
			this.resetButton.Name = "resetButton";
			this.resetButton.UseVisualStyleBackColor = false;
			this.resetButton.Click += new System.EventHandler(this.resetButton_Click);
			// 
			// saveTransformationButton
			// 
			this.saveTransformationButton.BackColor = System.Drawing.Color.Transparent;
			this.saveTransformationButton.BackgroundImage = Properties.Resources.blackButton;
			resources.ApplyResources(this.saveTransformationButton, "saveTransformationButton");
			this.saveTransformationButton.ForeColor = System.Drawing.Color.White;
			this.saveTransformationButton.Name = "saveTransformationButton";
			this.saveTransformationButton.UseVisualStyleBackColor = false;
			this.saveTransformationButton.Click += new System.EventHandler(this.saveTransformationButton_Click);
			// 
			// saveAllButton
			// 
			this.saveAllButton.BackColor = System.Drawing.Color.Transparent;
			this.saveAllButton.BackgroundImage = Properties.Resources.blackButton;
			resources.ApplyResources(this.saveAllButton, "saveAllButton");
			this.saveAllButton.ForeColor = System.Drawing.Color.White;
			this.saveAllButton.Name = "saveAllButton";
			this.saveAllButton.UseVisualStyleBackColor = false;
			this.saveAllButton.Click += new System.EventHandler(this.saveAllButton_Click);
			// 
			// saveButton
			// 
			this.saveButton.BackColor = System.Drawing.Color.Transparent;
			this.saveButton.BackgroundImage = Properties.Resources.blackButton;
			resources.ApplyResources(this.saveButton, "saveButton");
			this.saveButton.ForeColor = System.Drawing.Color.White;
			this.saveButton.Name = "saveButton";
			this.saveButton.UseVisualStyleBackColor = false;
			this.saveButton.Click += new System.EventHandler(this.saveButton_Click);
			// 
			// scheduleGroupBox
			// 
			this.scheduleGroupBox.Controls.Add(this.scheduleComboBox);
			this.scheduleGroupBox.ForeColor = System.Drawing.Color.White;
			resources.ApplyResources(this.scheduleGroupBox, "scheduleGroupBox");
			this.scheduleGroupBox.Name = "scheduleGroupBox";
			this.scheduleGroupBox.TabStop = false;
			// 
			// scheduleComboBox
			// 
			resources.ApplyResources(this.scheduleComboBox, "scheduleComboBox");
			this.scheduleComboBox.Name = "scheduleComboBox";
			this.scheduleComboBox.SelectedIndexChanged += new System.EventHandler(this.scheduleComboBox_SelectedIndexChanged);
			// 
			// saveGroupBox
			// 
			this.saveGroupBox.Controls.Add(this.saveTransformationButton);
			this.saveGroupBox.Controls.Add(this.saveAllButton);
			this.saveGroupBox.Controls.Add(this.saveButton);
			this.saveGroupBox.ForeColor = System.Drawing.Color.White;
			resources.ApplyResources(this.saveGroupBox, "saveGroupBox");
			this.saveGroupBox.Name = "saveGroupBox";
			this.saveGroupBox.TabStop = false;
			// 
			// RegistrationControlsCLR
			// 
			this.BackColor = System.Drawing.Color.Black;
			this.Controls.Add(this.saveGroupBox);
			this.Controls.Add(this.scheduleGroupBox);
			this.Controls.Add(this.registrationGroupBox);
			this.Controls.Add(this.pointsGroupBox);
			this.Name = "RegistrationControlsCLR";
			resources.ApplyResources(this, "$this");
			this.pointsGroupBox.ResumeLayout(false);
			this.registrationGroupBox.ResumeLayout(false);
			this.scheduleGroupBox.ResumeLayout(false);
			this.saveGroupBox.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion
	
		#region lornevia.application.module.Module

		/// <summary>
		/// Returns all the ports that the object supports.
		/// </summary>
		/// <returns></returns>
		public virtual java.util.Iterator ports()
		{
			// Port and listener bookkeeping lives in core; the module and portal members here
			// forward to it unchanged.
			return this.core.ports();
		}

		/// <summary>
		/// Returns the port corresponding to the specified role.
		/// </summary>
		/// <param name="name">Name of the port to return.</param>
		/// <returns></returns>
		public virtual lornevia.core.Port port(string name)
		{
			return this.core.port(name);
		}

		/// <summary>
		/// Adds a new port to the collection of ports supported by the object.
		/// </summary>
		/// <param name="defn"></param>
		public virtual void addPort(lornevia.core.Port.Definition defn)
		{
			this.core.addPort(defn);
		}

		/// <summary>
		/// Determines if the object originates or terminates a binding
		/// to any local port with the specified role.
		/// </summary>
		/// <param name="role">The role of interest.</param>
		/// <returns>
		///    <c>true</c> if this instance contains port the specified
		///    role; otherwise, <c>false</c>.
		/// </returns>
		public virtual bool containsPort(string role)
		{
			return this.core.containsPort(role);
		}

		/// <summary>
		/// Releases all the references held by a module so that
		/// it can be properly garbage collected.
		/// </summary>
		public virtual void clear()
		{
			this.core.clear();
		}

		#endregion

		#region lornevia.core.Portal

		/// <summary>
		/// Register the specified listener.
		/// </summary>
		/// <param name="listener">The listener to register.</param>
		public virtual void addListener(lornevia.core.Portal.Listener listener)
		{
			this.core.addListener(listener);
		}

		/// <summary>
		/// Removes the specified listener.
		/// </summary>
		/// <param name="listener">The listener to remove.</param>
		public virtual void removeListener(lornevia.core.Portal.Listener listener)
		{
			this.core.removeListener(listener);
		}


		#endregion

        #region lornevia.application.mirror.ui.registrationcontrols.RegistrationControlsUI

		public virtual lornevia.data.model.DataSet getModel()
		{
			return this.core.getModel();
		}

		public virtual void setModel(lornevia.data.model.DataSet model)
		{
			this.core.setModel(model);
		}
	
	    public virtual void Reconfigure()
		{
			// With invert true, automated ^ invert equals !automated, so the schedule and point
			// group boxes are usable only in manual mode; automated true disables both.
			bool invert = true;
			// Fills the schedule list only while it is still empty.
			this.initScheduleComboBox();
			bool automated = this.core.getFullyAutomatedMode();
			// Checked is assigned only on a mismatch; when it does change, the CheckedChanged
			// handler finds core already in that mode and skips setFullyAutomatedMode.
			if (this.fullyAutomatedCheckBox.Checked != automated)
			{
				this.fullyAutomatedCheckBox.Checked = automated;
			}
			this.scheduleGroupBox.Enabled = automated ^ invert;
			this.pointsGroupBox.Enabled = automated ^ invert;
		}

        public virtual void Reset()
        {
            // Syncing the link check box raises its handler, which then sees no difference from
            // viewersLinked and neither accepts nor cancels registration.
            bool linked = this.core.viewersLinked();
            if (this.linkCheckBox.Checked != linked)
            {
                this.linkCheckBox.Checked = linked;
            }
            // All three save buttons follow whether core reports a registration as available.
            this.saveButton.Enabled = this.core.isRegistrationAvailable();
            this.saveAllButton.Enabled = this.core.isRegistrationAvailable();
            this.saveTransformationButton.Enabled = this.core.isRegistrationAvailable();
        }

		public virtual void ResetAll()
		{
			// Enables or disables the whole panel, child controls included, from core's input
			// validation before the button states are refreshed.
			this.Enabled = this.core.validateInput();
			this.Reset();
		}

        /// <summary>
        /// These Render3DReset members pass the view and point straight to core and return its
        /// answer.
        /// </summary>
        public virtual bool resetSize(lornevia.data.DataView dv, lornevia.data.DataPoint pt)
        {
            return this.core.resetSize(dv, pt);
        }

        public virtual bool resetCenter(lornevia.data.DataView dv, lornevia.data.DataPoint pt)
        {
            return this.core.resetCenter(dv, pt);
        }

        public virtual bool resetDisplayedArea(lornevia.data.DataView dv, lornevia.data.DataPoint pt)
        {
            return this.core.resetDisplayedArea(dv, pt);
        }

        public virtual bool resetOrientation(lornevia.data.DataView dv, lornevia.data.DataPoint pt)
        {
            return this.core.resetOrientation(dv, pt);
        }

        public virtual bool resetThickness(lornevia.data.DataView dv, lornevia.data.DataPoint pt)
        {
            return this.core.resetThickness(dv, pt);
        }

        public virtual bool resetPixelRange(lornevia.data.DataView dv, lornevia.data.DataPoint pt)
        {
            return this.core.resetPixelRange(dv, pt);
        }

        public virtual bool resetGLTrafos(lornevia.data.DataView dv, lornevia.data.DataPoint pt)
        {
            return this.core.resetGLTrafos(dv, pt);
        }

        public virtual bool resetBackground(lornevia.data.DataView dv, lornevia.data.DataPoint pt)
        {
            return this.core.resetBackground(dv, pt);
        }
		#endregion

        #region private
        
		private void savePointsButton_Click(object sender, System.EventArgs e)
		{
			this.core.savePoints();
		}

	    private void loadPointsButton_Click(object sender, System.EventArgs e)
		{
			bool invert = true;
			// After loading, fully automated mode is switched off by unchecking the box, whose
			// CheckedChanged handler updates core and the registration tools.
			this.core.loadPoints();
			bool automated = this.core.getFullyAutomatedMode();
			if (automated)
			{
				this.fullyAutomatedCheckBox.Checked = false;
			}
			// automated is read again so it reflects the mode after the checkbox was unchecked above.
			automated = this.fullyAutomatedCheckBox.Checked;
			this.scheduleGroupBox.Enabled = automated ^ invert;
			this.pointsGroupBox.Enabled = automated ^ invert;
		}

        private void startButton_Click(object sender, System.EventArgs e)
        {
            this.core.startRegistration();
        }
		private void resetButton_Click(object sender, System.EventArgs e)
		{
			this.core.restoreInitialSettings();
		}
	
		private void linkCheckBox_CheckedChanged(object sender, System.EventArgs e)
		{
			bool link = this.linkCheckBox.Checked;
			// Acting only on a mismatch with core keeps programmatic syncs from Reset from
			// touching the registration; checking accepts it, unchecking cancels it.
			if (this.core.viewersLinked() != link)
            {
                if (link)
                {
                    this.core.acceptRegistration(true);
                }
                else
                {
                    this.core.cancelRegistration();
                }
            }
		}

		private void saveButton_Click(object sender, System.EventArgs e)
		{
			this.core.saveSeries();
		}

		private void saveAllButton_Click(object sender, System.EventArgs e)
		{
			this.core.saveAllSeries();
		}

		private void initScheduleComboBox()
		{
			// Runs once: a list that already has items is left alone, and a null or empty schedule
			// array leaves the box empty.
			if (this.scheduleComboBox.Items.Count == 0)
			{
				string[] schedules = this.core.getSchedules();
				if (schedules != null && schedules.Length > 0)
				{
					for (int i = 0; i < schedules.Length; ++i)
					{
						string filename = schedules[i];
						this.scheduleComboBox.Items.Add(filename);
					}
					// When this index differs from the current selection, SelectedIndexChanged
					// fires, which writes the index back to core and stores the schedule name as a
					// preference.
					this.scheduleComboBox.SelectedIndex = this.core.getCurrentScheduleIndex();
				}
			}
		}

		private void clearPointsButton_Click(object sender, System.EventArgs e)
		{
			this.core.clearPoints();
			this.updatePointButtonStates();
		}

		private void scheduleComboBox_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			int index = this.scheduleComboBox.SelectedIndex;
			this.core.setCurrentScheduleIndex(index);
			object item = this.scheduleComboBox.SelectedItem;
			// The displayed text of the selected item is persisted, so the preference holds a
			// name; RegistrationSchedule.queryIndexPreference maps that name back to an index.
			string name = this.scheduleComboBox.GetItemText(item);
			RegistrationSchedule.saveNamePreference(name);
		}

		private void fullyAutomatedCheckBox_CheckedChanged(object sender, System.EventArgs e)
		{
			bool invert = true;
			bool automated = this.fullyAutomatedCheckBox.Checked;
			// Core is written only on a change, so the syncs done by Reconfigure and loadPoints do
			// not set the mode a second time.
			if (this.core.getFullyAutomatedMode() != automated)
			{
				this.core.setFullyAutomatedMode(automated);
			}
			this.scheduleGroupBox.Enabled = automated ^ invert;
			this.pointsGroupBox.Enabled = automated ^ invert;
			// Registration tools follow the same rule as the group boxes and are enabled only when
			// not automated.
			this.core.enableRegistrationTools(automated ^ invert);
		}

		private void addPoint(java.lang.Integer id)
		{
			// Keeps the items in ascending id order. With items 2, 5, 9 and id 7, the loop stops
			// at index 2, inserts there to give 2, 5, 7, 9, and selects index 2. Id 12 passes
			// every item and is appended at index 3.
			System.Windows.Forms.ComboBox.ObjectCollection items = this.registrationPointsComboBox.Items;
			for (int i = 0; i < items.Count; ++i)
			{
				java.lang.Integer item = (java.lang.Integer)items[i];	
				if (item.intValue() == id.intValue())
				{
					// Reselecting the current index raises no SelectedIndexChanged, so the points
					// are shown directly instead; an id already in the list never changes the
					// automated mode.
					if (this.registrationPointsComboBox.SelectedIndex != i)
					{
						this.registrationPointsComboBox.SelectedIndex = i;
					}
					else
					{
						this.core.showRegistrationPoints(item);
					}
					return;
				}
				if (item.intValue() > id.intValue())
				{
					// Either way the new id goes before the first larger item and is selected, and
					// that selection raises SelectedIndexChanged, which shows the point.
					if (i > 0)
					{
						items.Insert(i, id);
						this.registrationPointsComboBox.SelectedIndex = i;
					}
					else
					{
						items.Insert(0, id);
						this.registrationPointsComboBox.SelectedIndex = 0;
					}
					this.updatePointButtonStates();
					// A newly added point turns off fully automated mode through the check box
					// handler.
					if (this.core.getFullyAutomatedMode())
					{
						this.fullyAutomatedCheckBox.Checked = false;
					}
					return;
				}
			}
			items.Add(id);
			this.registrationPointsComboBox.SelectedIndex = items.Count - 1;
			this.updatePointButtonStates();
			if (this.core.getFullyAutomatedMode())
			{
				this.fullyAutomatedCheckBox.Checked = false;
			}
		}

		private void removePoint(java.lang.Integer id)
		{
			System.Windows.Forms.ComboBox.ObjectCollection items = this.registrationPointsComboBox.Items;
			// An id not in the list leaves the items untouched, but the button states are still
			// refreshed below.
			for (int i = 0; i < items.Count; ++i)
			{
				java.lang.Integer item = (java.lang.Integer)items[i];	
				if (item.intValue() == id.intValue())
				{
					items.Remove(item);
					// After a removal the first remaining point is selected; when none remain, the
					// text is blanked so no removed id stays on display.
					if (items.Count > 0)
					{
						this.registrationPointsComboBox.SelectedIndex = 0;
					}
					else
					{
						this.registrationPointsComboBox.Text = "";
					}
					break;
				}
			}
			this.updatePointButtonStates();
		}

		private void updatePoints(java.util.TreeSet pointIds)
		{
			System.Windows.Forms.ComboBox.ObjectCollection items = this.registrationPointsComboBox.Items;
			items.Clear();
			// A TreeSet yields its ids in ascending order, which matches the order addPoint
			// maintains; an empty set only clears the displayed text.
			if (pointIds.size() > 0)
			{
				items.AddRange(pointIds.toArray());
				this.registrationPointsComboBox.SelectedIndex = 0;
			}
			else
			{
				this.registrationPointsComboBox.Text = "";
			}
			this.updatePointButtonStates();
		}

		private void prevRegistrationPointButton_Click(object sender, System.EventArgs e)
		{
			// Moves back one step; nothing happens with fewer than two items or when index 0 is
			// selected.
			if (this.registrationPointsComboBox.Items.Count > 1)
			{
				int i = this.registrationPointsComboBox.SelectedIndex;
				if (i > 0)
				{
					this.registrationPointsComboBox.SelectedIndex = i - 1;
					this.updatePointButtonStates();
				}
			}
		}

		private void nextRegistrationPointButton_Click(object sender, System.EventArgs e)
		{
			// Moves forward one step; nothing happens with fewer than two items or when the last
			// item is selected.
			if (this.registrationPointsComboBox.Items.Count > 1)
			{
				int i = this.registrationPointsComboBox.SelectedIndex;
				if (i < this.registrationPointsComboBox.Items.Count - 1)
				{
					this.registrationPointsComboBox.SelectedIndex = i + 1;
					this.updatePointButtonStates();
				}
			}
		}

		private void updatePointButtonStates()
		{
			// With 3 items and index 2 selected, previous is enabled and next disabled; with one
			// item both stay disabled. With no items, the combo box and the save and clear buttons
			// are disabled as well.
			int n = this.registrationPointsComboBox.Items.Count;
			if (n > 1)
			{
				int i = this.registrationPointsComboBox.SelectedIndex;
				this.prevRegistrationPointButton.Enabled = i > 0;
				this.nextRegistrationPointButton.Enabled = i < n - 1;
			}
			else
			{
				this.prevRegistrationPointButton.Enabled = false;
				this.nextRegistrationPointButton.Enabled = false;
			}
			this.registrationPointsComboBox.Enabled = n == 0 ? false : true;
			this.savePointsButton.Enabled = n == 0 ? false : true;
			this.clearPointsButton.Enabled = n == 0 ? false : true;
		}

		private void registrationPointsComboBox_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// SelectedItem is null when no item is selected, and that null is passed on to core.
			java.lang.Integer pointId = (java.lang.Integer)this.registrationPointsComboBox.SelectedItem;
			this.core.showRegistrationPoints(pointId);
			this.updatePointButtonStates();
		}

		private void saveTransformationButton_Click(object sender, System.EventArgs e)
		{
			this.core.saveTransformation();
		}
#endregion

/// <summary>
/// Nested in RegistrationControlsCLR so it can set the owner's private registrationManager field
/// and reach its listener and logger.
/// </summary>
public class PortSink : lornevia.core.Portal.Listener
{
	private RegistrationControlsCLR owner;

	public PortSink(RegistrationControlsCLR owner)
	{
		this.owner = owner;
	}

	public virtual void connected(lornevia.core.Pin pin)
	{
		// The pin's wire is cast to RegistrationManager; an object of another type throws
		// InvalidCastException here.
		owner.registrationManager = (lornevia.application.imaging.utilities.RegistrationManager)pin.wire();
		owner.registrationManager.addListener(owner.pointsChanged);
        owner.logger.debug("RegistrationManager connected to RegistrationControlsCLR");
	}

	public virtual void disconnected(lornevia.core.Pin pin)
	{
		// The null check turns a disconnect without a prior connect into a no-op.
		if (owner.registrationManager != null)
		{
			owner.registrationManager.removeListener(owner.pointsChanged);
			owner.registrationManager = null;
		}
	}
}

/// <summary>
/// Turns manager point events into combo box updates on the owner by testing each event's runtime
/// type; point events of other types are ignored.
/// </summary>
public class PointsListener : lornevia.application.imaging.utilities.RegistrationManager.Listener
{
	private RegistrationControlsCLR owner;

	public PointsListener(RegistrationControlsCLR owner)
	{
		this.owner = owner;
	}

	public virtual void occurred(lornevia.application.imaging.utilities.RegistrationManager.PointEvent e)
	{
		if (e is lornevia.application.imaging.utilities.RegistrationManager.PointAddedEvent)
		{
			lornevia.application.imaging.utilities.RegistrationManager.PointAddedEvent added = (lornevia.application.imaging.utilities.RegistrationManager.PointAddedEvent)e;
			owner.addPoint(added.pointId());
		}
		else if (e is lornevia.application.imaging.utilities.RegistrationManager.PointRemovedEvent)
		{
			lornevia.application.imaging.utilities.RegistrationManager.PointRemovedEvent removed = (lornevia.application.imaging.utilities.RegistrationManager.PointRemovedEvent)e;
			owner.removePoint(removed.pointId());
		}
		else if (e is lornevia.application.imaging.utilities.RegistrationManager.PointsChangedEvent)
		{
			lornevia.application.imaging.utilities.RegistrationManager.PointsChangedEvent changed = (lornevia.application.imaging.utilities.RegistrationManager.PointsChangedEvent)e;
			owner.updatePoints(changed.pointIds());
		}
	}

	public virtual void registrationFinished(lornevia.application.imaging.utilities.RegistrationManager.RegistrationEvent e)
	{
	}

	public virtual void registrationProgress(lornevia.application.imaging.utilities.RegistrationManager.RegistrationProgressEvent e)
	{
	}
}
}

/// <summary>
/// Stores the selected schedule file name as a preference keyed by this class and tag, and maps a
/// stored name to a position in a schedule list.
/// </summary>
public class RegistrationSchedule
{
	public const string CURRSCHEDULE_PREFERENCE_TAG = "CurrentSchedule";
	public const string CURRSCHEDULE_DEFAULT = "Quality.par";

	public RegistrationSchedule()
	{

	}

	/// <summary>
	/// Returns the first schedule that name begins with, ignoring case, because the compared region
	/// starts at 0 in both strings and spans the schedule's length. With Fast.par and Quality.par,
	/// the name quality.par returns 1. Null or empty input, or no match, returns -1.
	/// </summary>
	private static int name2Index(string[] schedules, string name)
	{
		if (schedules == null || schedules.Length == 0 || name == null || com.ms.vjsharp.lang.StringImpl.length(name) == 0)
		{
			return -1;
		}
		for (int i = 0; i < schedules.Length; ++i)
		{
			if (com.ms.vjsharp.lang.StringImpl.regionMatches(name, true, 0, schedules[i], 0, com.ms.vjsharp.lang.StringImpl.length(schedules[i])))
			{
				return i;
			}
		}
		return -1;
	}

	public static string queryNamePreference()
	{
		// Besides serving as the lookup default, the default name also replaces a stored value
		// that comes back null or empty.
		string name = lornevia.util.Preference.getString(java.lang.Class.FromType(typeof(RegistrationSchedule)), CURRSCHEDULE_PREFERENCE_TAG, CURRSCHEDULE_DEFAULT);
		if (string.IsNullOrEmpty(name))
		{
			name = CURRSCHEDULE_DEFAULT;
		}
		return name;
	}

	public static int queryIndexPreference(string[] schedules)
	{
		// Returns -1 when the stored name matches no schedule in the list.
		int index = name2Index(schedules, queryNamePreference());
		return index;
	}

	public static void saveNamePreference(string name)
	{
		lornevia.util.Preference.setString(java.lang.Class.FromType(typeof(RegistrationSchedule)), CURRSCHEDULE_PREFERENCE_TAG, name);
	}
}
}
