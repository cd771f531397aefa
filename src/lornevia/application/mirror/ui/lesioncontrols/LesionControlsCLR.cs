/*
 * A Windows Forms control showing lesion selection and compare controls, which hands port,
 * listener and model handling to a LesionControlsCore created in its constructor. Reset pulls the
 * core's maximum lesion count, current lesion and compare-all flag into the combo box, checkbox
 * and compare button. User changes go back through setCurrentLesion and setCompareAll. Hide and
 * disable requests map control names to controls; hiding also restacks the visible controls and
 * resizes the group box.
 */
using lornevia.util;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using lornevia.core;
using java.util;
using lornevia.data.model;

namespace lornevia.application.mirror.ui.lesioncontrols 
{
    public class LesionControlsCLR : UserControl, LesionControls, LesionControlsUI
    {
		private IContainer components = null;

		LesionControlsCore core;

        private Button compareButton;
        private GroupBox lesionsGroupBox;
        private ComboBox currentLesionComboBox;
        private Label addLesionLabel;

        private  bool scroll = true;

        /// <summary>
        /// Pixel gaps inside the group box above the first visible control and below the last one.
        /// </summary>
        private  int TOP_SPACING = 14;
        private  int BOTTOM_SPACING = 14;

        /// <summary>
        /// Added only between the compare button and the add-lesion label, when both are visible.
        /// </summary>
        private  int GROUP_SPACING_Y = 8;
        private  int CONTROL_SPACING_Y = 0;
        private CheckBox compareAllButton;
        /// <summary>
        /// Fixed group box width applied whenever the layout is recomputed.
        /// </summary>
        private  int WIDTH = 144;

        public LesionControlsCLR() 
        {
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

			// Generate core for non-ui functionality
			core = initializeLesionControlsCore();
        }

		/// <summary>
		/// Initialize core for the ui component
		/// </summary>
		public virtual LesionControlsCore initializeLesionControlsCore()
		{
			// Called from the constructor after InitializeComponent, so an override runs before
			// any subclass constructor body has executed.
			LesionControlsCore core = new LesionControlsCore(this);
			return core;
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

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LesionControlsCLR));
            this.lesionsGroupBox = new System.Windows.Forms.GroupBox();
            this.compareAllButton = new System.Windows.Forms.CheckBox();
            this.currentLesionComboBox = new System.Windows.Forms.ComboBox();
            this.addLesionLabel = new System.Windows.Forms.Label();
            this.compareButton = new System.Windows.Forms.Button();
            this.lesionsGroupBox.SuspendLayout();
            this.SuspendLayout();
            // 
            // lesionsGroupBox
            // 
            this.lesionsGroupBox.Controls.Add(this.compareAllButton);
            this.lesionsGroupBox.Controls.Add(this.currentLesionComboBox);
            this.lesionsGroupBox.Controls.Add(this.addLesionLabel);
            this.lesionsGroupBox.Controls.Add(this.compareButton);
            this.lesionsGroupBox.ForeColor = System.Drawing.Color.White;
            resources.ApplyResources(this.lesionsGroupBox, "lesionsGroupBox");
            this.lesionsGroupBox.Name = "lesionsGroupBox";
            this.lesionsGroupBox.TabStop = false;
            // 
            // compareAllButton
            // 
            this.compareAllButton.AllowDrop = true;
            resources.ApplyResources(this.compareAllButton, "compareAllButton");
            this.compareAllButton.Name = "compareAllButton";
            this.compareAllButton.CheckedChanged += new System.EventHandler(this.compareAllButton_CheckedChanged);
            // 
            // currentLesionComboBox
            // 
            resources.ApplyResources(this.currentLesionComboBox, "currentLesionComboBox");
            this.currentLesionComboBox.Name = "currentLesionComboBox";
            this.currentLesionComboBox.SelectedIndexChanged += new System.EventHandler(this.currentLesionComboBox_SelectedIndexChanged);
            // 
            // addLesionLabel
            // 
            resources.ApplyResources(this.addLesionLabel, "addLesionLabel");
            this.addLesionLabel.Name = "addLesionLabel";
            // 
            // compareButton
            // 
            this.compareButton.BackColor = System.Drawing.Color.Transparent;
            this.compareButton.BackgroundImage = global::Properties.Resources.blackButton;
            resources.ApplyResources(this.compareButton, "compareButton");
            this.compareButton.ForeColor = System.Drawing.Color.White;
            this.compareButton.Name = "compareButton";
            this.compareButton.UseVisualStyleBackColor = false;
            this.compareButton.Click += new System.EventHandler(this.compareButton_Click);
            // 
            // LesionControlsCLR
            // 
            this.BackColor = System.Drawing.Color.Black;
            this.Controls.Add(this.lesionsGroupBox);
            this.Name = "LesionControlsCLR";
            resources.ApplyResources(this, "$this");
            this.lesionsGroupBox.ResumeLayout(false);
            this.ResumeLayout(false);

        }
		#endregion		
		/// <summary>
		/// Returns an iterator over the set of available ports.
		/// </summary>
		public virtual Iterator ports()
		{
			// These Portal and Viewable members forward directly to core, which holds the port,
			// listener and model state.
			return core.ports();
		}

		/// <summary>
		/// Returns a specific portal or <tt>null</tt> if the portal
		/// is not available.
		/// </summary>
		public virtual Port port(System.String name)
		{
			return core.port(name);
		}

		/// <summary>
		/// Add a new port to the portal.
		/// </summary>
		public virtual void addPort(Port.Definition defn)
		{
			core.addPort(defn);
		}

		/// <summary>
		/// Check whether the role parameter is handled by the portal.
		/// </summary>
		public virtual bool containsPort(System.String role)
		{
			return core.containsPort(role);
		}

		/// <summary>
		/// Delete ports that are currently attached to the portal.
		/// </summary>
		public virtual void clear()
		{
			core.clear();
		}

		/// <summary>
		/// Add a portal resource listener.
		/// </summary>
		public virtual void addListener(Portal.Listener listener)
		{
			core.addListener(listener);
		}

		/// <summary>
		/// Remove a portal resource listener.
		/// </summary>
		public virtual void removeListener(Portal.Listener listener)
		{
			core.removeListener(listener);
		}

		/// <summary>
		/// Get viewable component's data descriptor.
		/// </summary>
		public virtual DataSet getModel()
		{
			return core.getModel();
		}

		/// <summary>
		/// Set viewable component's data descriptor.
		/// </summary>
		public virtual void setModel(DataSet model)
		{
			core.setModel(model);
		}

		/// <summary>
		/// Reconfigure viewable component after data descriptor has changed.
		/// </summary>
		public virtual void Reconfigure()
		{
		}

		/// <summary>
		/// Reset viewable compoent metrics and values.
		/// </summary>
		public virtual void Reset()
		{
            // Items are rebuilt only when the count differs, as the strings "1" to N, so item
            // index i-1 stands for lesion i; e.g. a maximum of 3 gives "1", "2", "3".
            if (this.core.getMaximumLesions() != currentLesionComboBox.Items.Count)
            {
                currentLesionComboBox.Items.Clear();
                for (int i = 1; i <= this.core.getMaximumLesions(); i++)
                    currentLesionComboBox.Items.Add(java.lang.Integer.toString(i));
            }
            
            int currentLesion = this.core.getCurrentLesion();
            // A current lesion of zero or less means none is selected, so the combo box is blanked
            // and disabled.
            if (currentLesion > 0)
            {
                currentLesionComboBox.Enabled = true;
                currentLesionComboBox.Text = java.lang.Integer.toString(currentLesion);
                // Lesion 2 maps to index 1; changing the index raises SelectedIndexChanged, which
                // writes the same lesion back to core.
                currentLesionComboBox.SelectedIndex = currentLesion - 1;
            }
            else
            {
                currentLesionComboBox.Text = "";
                currentLesionComboBox.Enabled = false;
            }
            bool compareAll = this.core.getCompareAll();
            // Assigning a new value raises CheckedChanged, which passes it back to core through
            // setCompareAll.
            if (this.compareAllButton.Checked != compareAll)
                this.compareAllButton.Checked = compareAll;

            // Single comparison is offered only while compare-all is off.
            compareButton.Enabled = !compareAll;
		}

		/// <summary>
		/// Disable controls of this viewable component.
		/// </summary>
		public virtual void DisableControls(String[] controls)
		{
			// A null array is ignored, and names that getControlFromName does not match give null
			// and are skipped.
			if (controls != null) 
			{
				for (int index=0; index<controls.Length; index++) 
				{
					Control c = getControlFromName(controls[index]);
					if (c != null) 
					{
						c.Enabled = false;
					}
				}
			}
		}
		
		/// <summary>
		/// Hide controls of this viewable component.
		/// </summary>
		public virtual void HideControls(String[] controls)
		{
			if (controls != null) 
			{
				for (int index=0; index<controls.Length; index++) 
				{
					Control c = getControlFromName(controls[index]);
					if (c != null) 
					{
						c.Visible = false;
					}
				}

                // Only hiding restacks the layout, because disabled controls keep their space.
                this.updateControlsSizePosition();
            }
        }

        private Control getControlFromName(System.String controlName)
        {
            Control c = null;
            // Matching ignores case; names other than these four return null.
            if (System.String.Equals(controlName, "compare", StringComparison.OrdinalIgnoreCase))
            {
                c = compareButton;
            }

            if (System.String.Equals(controlName, "compareAll", StringComparison.OrdinalIgnoreCase))
            {
                c = compareAllButton;
            }

            else if (System.String.Equals(controlName, "addLesion", StringComparison.OrdinalIgnoreCase))
            {
                c = addLesionLabel;
            }
            else if (System.String.Equals(controlName, "currentLesion", StringComparison.OrdinalIgnoreCase))
            {
                c = currentLesionComboBox;
            }
            return c;        
        }

        private void updateControlsSizePosition()
        {
            int xLoc, yLoc;
            bool spaceButton;
            xLoc = lesionsGroupBox.Location.X;
            // Stacking starts TOP_SPACING below the group box's own Y position and adds each
            // visible control's height in turn.
            yLoc = lesionsGroupBox.Location.Y + TOP_SPACING; //14 is offset by default

            spaceButton = false;
            // E.g. with the group box at Y 0, a 23-pixel button and a 13-pixel label, the button
            // goes at 14 and the label at 14 + 23 + 8 = 45.
            if (compareButton.Visible)
            {
                compareButton.Location = new Point(xLoc, yLoc);
                yLoc += compareButton.Size.Height;
                spaceButton = true;
            }
            if (addLesionLabel.Visible)
            {
                if (spaceButton)
                {
                    yLoc += GROUP_SPACING_Y;
                }
                addLesionLabel.Location = new Point(xLoc, yLoc);
                yLoc += addLesionLabel.Size.Height;
            }
            if (currentLesionComboBox.Visible)
            {
                currentLesionComboBox.Location = new Point(xLoc, yLoc);
                yLoc += currentLesionComboBox.Size.Height;
            }
            if (compareAllButton.Visible)
            {
                compareAllButton.Location = new Point(xLoc, yLoc);
                yLoc += compareAllButton.Size.Height;
            }

            // The running total plus the bottom gap becomes the group box height, so hidden
            // controls shrink it.
            yLoc += BOTTOM_SPACING; //14 is bottom default offset

            // Reset display rectangles
            lesionsGroupBox.Size = new Size(this.WIDTH, yLoc);
        }

        private void compareButton_Click(System.Object sender, System.EventArgs e)
        {
            // Clicks are ignored while core reports a calculation in progress.
            if (!core.isCalculating())
            {
                // Get results of Button
                LocaleResourceManager localeResourceManager = (LocaleResourceManager)ContextBroker.bindToObject("#LocaleResourceManager");
                // The progress text comes from the locale resource manager bound in ContextBroker,
                // under the key CalculateMsg.
                System.String CALC_MSG = localeResourceManager.getStringResource(System.Reflection.Assembly.GetExecutingAssembly(), "lornevia.application.mirror.ui.lesioncontrols.resources.UIlesioncontrolsRes", "CalculateMsg");

                // Display Calculating Status
                core.updateProgress(CALC_MSG, 100, 50);                          
                // Lets the form process pending messages so the progress text can paint before
                // calculateMeasurements runs synchronously on this thread.
                System.Windows.Forms.Application.DoEvents();

                // Wait sometime and do calculation
                System.Threading.Thread.Sleep(200);
                // Progress is cleared with empty text and zero values only after this call
                // returns.
                core.calculateMeasurements();
                
                // Turn Status Display Off
                core.updateProgress("", 0, 0);
            }
        }

        private void currentLesionComboBox_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            // SelectedIndex is zero-based while lesions are one-based; no selection (-1) sends
            // lesion 0 to core.
            int selection = currentLesionComboBox.SelectedIndex;
            core.setCurrentLesion(selection + 1);
        }

        private void compareAllButton_CheckedChanged(object sender, System.EventArgs e)
        {
            // Reset sets Checked from core, so a change made there also lands here and writes the
            // same value back.
            bool compareAllValue = compareAllButton.Checked;
            core.setCompareAll(compareAllValue);
        }
   }

}
