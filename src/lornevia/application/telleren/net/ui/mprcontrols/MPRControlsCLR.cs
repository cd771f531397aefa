/*
 * Shows a panel for slice thickness, render mode and interpolation, and passes every port and
 * model call straight to an MPRControlsCore. The core calls Reconfigure when a view is connected
 * to its input port or one of its views changes. Reconfigure reads values through getProperty and
 * sets the combo box indices. Their SelectedIndexChanged handlers then write the chosen value back
 * to all inputs through setProperty. Each combo box shows its _UI array, but its handler looks up
 * the same index in the parallel value array, so each pair of arrays must keep the same order.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using com.ms.vjsharp.cor;
using com.ms.vjsharp.lang;
using java.lang;
using java.util;
using lornevia.core;
using lornevia.data;
using lornevia.data.model;

namespace lornevia.application.telleren.net.ui.mprcontrols
{
	[JavaInterfaces("2;lornevia/application/telleren/net/ui/mprcontrols/MPRControls;lornevia/application/telleren/net/ui/mprcontrols/MPRControlsUI;")]
	public partial class MPRControlsCLR : UserControl, MPRControls, MPRControlsUI
	{
		/// <summary>
		/// Created in the constructor. The port, listener and model methods below only forward to
		/// it.
		/// </summary>
		[JavaFlags(0)]
		public MPRControlsCore core;

		private GroupBox MPRpropertiesGroupBox;
		private Label label1;
		private Label label2;
		private ComboBox modeComboBox;
		private ComboBox interpolationComboBox;
		private Label label3;
		private Label label4;
		[JavaFlags(0)]
		public TextBox thicknessBox;
		private Button resetButton;
		private IContainer components;

		public MPRControlsCLR()
		{
			this.InitializeComponent();
			// The core must exist before Reset, because Reset changes the combo box selections and
			// their SelectedIndexChanged handlers write through the core.
			this.core = new MPRControlsCore(this);
			this.Reset();
		}

		public virtual Iterator ports()
		{
			Iterator iterator = this.core.ports();
			return iterator;
		}

		public virtual Port port(string name)
		{
			Port port = this.core.port(name);
			return port;
		}

		public virtual void addPort(Port.Definition defn)
		{
			this.core.addPort(defn);
		}

		public virtual bool containsPort(string role)
		{
			bool flag = this.core.containsPort(role);
			return flag;
		}

		public virtual void clear()
		{
			this.core.clear();
		}

		public virtual void addListener(Portal.Listener listener)
		{
			this.core.addListener(listener);
		}

		public virtual void removeListener(Portal.Listener listener)
		{
			this.core.removeListener(listener);
		}

		public virtual DataSet getModel()
		{
			DataSet dataSet = this.core.getModel();
			return dataSet;
		}

		public virtual void setModel(DataSet model)
		{
			this.core.setModel(model);
		}

		/// <summary>
		/// Refreshes the controls from the first input's properties. When a combo box index changes
		/// here, its handler fires and writes that value back to every connected input.
		/// </summary>
		public virtual void Reconfigure()
		{
			this.setThicknessUI();
			// Mode and interpolation are stored in different subsets of the first image, so a
			// missing subset makes getProperty return "" and the combo box falls back to its first
			// entry.
			this.modeComboBox.SelectedIndex = this.getIndex(MPRControls.MPR_RENDER_MODE, this.core.getProperty(537350416));
			this.interpolationComboBox.SelectedIndex = this.getIndex(MPRControls.MPR_RENDER_INTERP, this.core.getProperty(537350405));
		}

		/// <summary>
		/// Restores the defaults: thickness "1.0", the first mode and the third interpolation
		/// entry. The combo box changes reach the inputs through their handlers; the thickness text
		/// does not.
		/// </summary>
		public virtual void Reset()
		{
			this.thicknessBox.Text = "1.0";
			this.modeComboBox.DataSource = new System.Collections.ArrayList(MPRControls.MPR_RENDER_MODE_UI);
			this.modeComboBox.SelectedIndex = 0;
			this.interpolationComboBox.DataSource = new System.Collections.ArrayList(MPRControls.MPR_RENDER_INTERP_UI);
			// Index 2 only works if MPR_RENDER_INTERP_UI has at least three entries; otherwise the
			// ComboBox throws ArgumentOutOfRangeException.
			this.interpolationComboBox.SelectedIndex = 2;
		}

		/// <summary>
		/// An empty string, which getProperty returns when there is no input or image, maps to the
		/// first entry.
		/// </summary>
		private int getIndex(string[] arr, string str)
		{
			int index;
			if (StringImpl.equals(str, ""))
			{
				index = 0;
			}
			else
			{
				// A value that is not in arr gives -1. That clears the combo box selection, and
				// the change handlers skip -1, so nothing is written back.
				index = Array.IndexOf(arr, str);
			}
			return index;
		}

		[JavaFlags(4)]
		protected override void Dispose(bool disposing)
		{
            // InitializeComponent never assigns components, so it stays null and only the base
            // dispose runs.
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

		private void InitializeComponent()
		{
			this.MPRpropertiesGroupBox = new GroupBox();
			this.resetButton = new Button();
			this.label4 = new Label();
			this.thicknessBox = new TextBox();
			this.interpolationComboBox = new ComboBox();
			this.label3 = new Label();
			this.label2 = new Label();
			this.modeComboBox = new ComboBox();
			this.label1 = new Label();
			this.MPRpropertiesGroupBox.SuspendLayout();
			this.SuspendLayout();
			Control.ControlCollection controls = this.MPRpropertiesGroupBox.Controls;
			controls.Add(this.resetButton);
			controls.Add(this.label4);
			controls.Add(this.thicknessBox);
			controls.Add(this.interpolationComboBox);
			controls.Add(this.label3);
			controls.Add(this.label2);
			controls.Add(this.modeComboBox);
			controls.Add(this.label1);
			this.MPRpropertiesGroupBox.ForeColor = Color.White;
			this.MPRpropertiesGroupBox.Location = new System.Drawing.Point(8, 10);
			this.MPRpropertiesGroupBox.Name = "MPRpropertiesGroupBox";
			this.MPRpropertiesGroupBox.Size = new System.Drawing.Size(143, 224);
			this.MPRpropertiesGroupBox.TabIndex = 0;
			this.MPRpropertiesGroupBox.TabStop = false;
			this.MPRpropertiesGroupBox.Text = "MPR properties";
			this.resetButton.BackColor = Color.Black;
			this.resetButton.Location = new System.Drawing.Point(25, 192);
			this.resetButton.Name = "resetButton";
			this.resetButton.Size = new System.Drawing.Size(75, 23);
			this.resetButton.TabIndex = 8;
			this.resetButton.Text = "Reset";
			this.resetButton.UseVisualStyleBackColor = false;
			this.resetButton.Click += new System.EventHandler(this.resetButton_Click);
			this.label4.AutoSize = true;
			this.label4.Location = new System.Drawing.Point(111, 54);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(23, 13);
			this.label4.TabIndex = 7;
			this.label4.Text = "mm";
			this.thicknessBox.CharacterCasing = CharacterCasing.Lower;
			this.thicknessBox.Location = new System.Drawing.Point(6, 48);
			this.thicknessBox.Name = "thicknessBox";
			this.thicknessBox.Size = new System.Drawing.Size(94, 20);
			this.thicknessBox.TabIndex = 6;
			this.thicknessBox.KeyDown += new System.Windows.Forms.KeyEventHandler(this.thicknessBox_KeyDown);
			this.thicknessBox.Leave += new System.EventHandler(this.thicknessBox_Leave);
			this.interpolationComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
			this.interpolationComboBox.Location = new System.Drawing.Point(5, 160);
			this.interpolationComboBox.Name = "interpolationComboBox";
			this.interpolationComboBox.Size = new System.Drawing.Size(129, 21);
			this.interpolationComboBox.TabIndex = 5;
			this.interpolationComboBox.SelectedIndexChanged += new System.EventHandler(this.interpolationComboBox_SelectedIndexChanged);
			this.label3.AutoSize = true;
			this.label3.Font = new Font("Microsoft Sans Serif", 8.25f, FontStyle.Bold, GraphicsUnit.Point, 0);
			this.label3.ForeColor = Color.White;
			this.label3.Location = new System.Drawing.Point(6, 136);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(78, 13);
			this.label3.TabIndex = 4;
			this.label3.Text = "Interpolation";
			this.label2.AutoSize = true;
			this.label2.Font = new Font("Microsoft Sans Serif", 8.25f, FontStyle.Bold, GraphicsUnit.Point, 0);
			this.label2.ForeColor = Color.White;
			this.label2.Location = new System.Drawing.Point(6, 80);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(38, 13);
			this.label2.TabIndex = 3;
			this.label2.Text = "Mode";
			this.modeComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
			this.modeComboBox.Location = new System.Drawing.Point(6, 104);
			this.modeComboBox.Name = "modeComboBox";
			this.modeComboBox.Size = new System.Drawing.Size(128, 21);
			this.modeComboBox.TabIndex = 2;
			this.modeComboBox.SelectedIndexChanged += new System.EventHandler(this.modeComboBox_SelectedIndexChanged);
			this.label1.AutoSize = true;
			this.label1.Font = new Font("Microsoft Sans Serif", 8.25f, FontStyle.Bold, GraphicsUnit.Point, 0);
			this.label1.ForeColor = Color.White;
			this.label1.Location = new System.Drawing.Point(3, 24);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(97, 13);
			this.label1.TabIndex = 1;
			this.label1.Text = "Slice Thickness";
			this.AutoScaleMode = AutoScaleMode.Inherit;
			this.BackColor = Color.Black;
			this.Controls.Add(this.MPRpropertiesGroupBox);
			this.Name = "MPRControlsCLR";
			this.Size = new System.Drawing.Size(158, 240);
			this.MPRpropertiesGroupBox.ResumeLayout(false);
			this.MPRpropertiesGroupBox.PerformLayout();
			this.ResumeLayout(false);
		}

		private void resetButton_Click(object sender, System.EventArgs e)
		{
			// Reset only changes the thickness text, so it is pushed to the inputs separately
			// here.
			this.Reset();
			this.setThickness();
		}

		private void modeComboBox_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// The index is -1 after getIndex finds no match, and this guard keeps the value-array
			// lookup below in range.
			if (this.modeComboBox.SelectedIndex >= 0)
			{
				// Looks up MPR_RENDER_MODE, not the displayed list. For example, picking display
				// entry 1 writes MPR_RENDER_MODE[1] into every connected input.
				this.core.setProperty(537350416, MPRControls.MPR_RENDER_MODE[this.modeComboBox.SelectedIndex]);
			}
		}

		private void interpolationComboBox_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if (this.interpolationComboBox.SelectedIndex >= 0)
			{
				// Like the mode handler, this uses the same index into the value array
				// MPR_RENDER_INTERP, which must line up with MPR_RENDER_INTERP_UI.
				this.core.setProperty(537350405, MPRControls.MPR_RENDER_INTERP[this.interpolationComboBox.SelectedIndex]);
			}
		}

		/// <summary>
		/// Return commits the typed thickness. Leaving the box also commits it, so one edit can be
		/// applied twice.
		/// </summary>
		private void thicknessBox_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			if (e.KeyCode.Equals(Keys.Return))
			{
				this.setThickness();
			}
		}

		private void thicknessBox_Leave(object sender, System.EventArgs e)
		{
			this.setThickness();
		}

		/// <summary>
		/// Writes the typed thickness into the inputs.
		/// </summary>
		private void setThickness()
		{
			// The raw text is passed on unparsed. The core turns it into a java.lang.Double only
			// for double attributes, where text such as "abc" throws NumberFormatException.
			this.core.setProperty(537350407, this.thicknessBox.Text);
		}

		private void setThicknessUI()
		{
			string property = this.core.getProperty(537350407);
			if (StringImpl.equals(property, ""))
			{
				// Keep this default the same as the one in Reset.
				this.thicknessBox.Text = "1.0";
			}
			else
			{
				// The value is shown as getAt(0).ToString() returns it, so the box may show a
				// different format from the "1.0" default.
				this.thicknessBox.Text = property;
			}
		}

		[JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
		[JavaFlags(4227077)]
		public virtual object MemberwiseClone()
		{
			ObjectImpl.clone(this);
			return base.MemberwiseClone();
		}
	}
}
