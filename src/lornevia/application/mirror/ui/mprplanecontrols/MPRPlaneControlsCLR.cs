/*
 * A Windows Forms control that lets the user pick one of three MPR planes and hands all other work
 * to an MPRPlaneControlsCore it creates with itself as the UI. Port, model and listener calls pass
 * straight to the core. The core calls back through reset() when its input source connects,
 * changes or disconnects. Every selection change, whether from the user or from code, sends the
 * combo index to core.setMPRPlane.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using com.ms.vjsharp.cor;
using lornevia.data.model;
using lornevia.core;

namespace lornevia.application.mirror.ui.mprplanecontrols
{
	[JavaInterfaces("2;lornevia/application/mirror/ui/mprplanecontrols/MPRPlaneControls;lornevia/application/mirror/ui/mprplanecontrols/MPRPlaneControlsUI;")]
	public class MPRPlaneControlsCLR : System.Windows.Forms.UserControl, MPRPlaneControls, MPRPlaneControlsUI
	{
		private System.Windows.Forms.GroupBox mprPlaneGroupBox;
		private System.Windows.Forms.ComboBox mprPlaneComboBox;
		private System.ComponentModel.IContainer components;
		private MPRPlaneControlsCore core;
		
		/// <summary>
		/// The core is built after InitializeComponent. Setting index 0 after that raises
		/// SelectedIndexChanged, which pushes the first plane to any viewers already connected.
		/// </summary>
		public MPRPlaneControlsCLR()
		{
			InitializeComponent();
			
			core = new MPRPlaneControlsCore(this);
			
			// This line must stay after the core is created, because the change handler calls
			// core.setMPRPlane and would throw on a null core.
			mprPlaneComboBox.SelectedIndex = 0;
		}
		
		[JavaFlags(4)]
		protected override void  Dispose(bool disposing)
		{
			if (disposing && components != null)
				components.Dispose();
			base.Dispose(disposing);
		}
		
		/// <summary>
		/// The item order fixes the index sent to setMPRPlane: 0 is Coronal, 1 is Sagittal and 2 is
		/// Axial. DropDownList style blocks typed text, so the selection is always one of these
		/// items.
		/// </summary>
		private void  InitializeComponent()
		{
			this.mprPlaneGroupBox = new System.Windows.Forms.GroupBox();
			this.mprPlaneComboBox = new System.Windows.Forms.ComboBox();
			this.mprPlaneGroupBox.SuspendLayout();
			this.SuspendLayout();
			this.mprPlaneGroupBox.Controls.Add(this.mprPlaneComboBox);
			this.mprPlaneGroupBox.ForeColor = System.Drawing.Color.White;
			this.mprPlaneGroupBox.Location = new System.Drawing.Point(7, 10);
			this.mprPlaneGroupBox.Name = "mprPlaneGroupBox";
			this.mprPlaneGroupBox.Size = new System.Drawing.Size(143, 61);
			this.mprPlaneGroupBox.TabIndex = 0;
			this.mprPlaneGroupBox.TabStop = false;
			this.mprPlaneGroupBox.Text = "MPR Plane";
			this.mprPlaneComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.mprPlaneComboBox.FormattingEnabled = true;
			this.mprPlaneComboBox.Items.AddRange(new System.Object[]{"Coronal", "Sagittal", "Axial"});
			this.mprPlaneComboBox.Location = new System.Drawing.Point(9, 25);
			this.mprPlaneComboBox.Name = "mprPlaneComboBox";
			this.mprPlaneComboBox.Size = new System.Drawing.Size(122, 21);
			this.mprPlaneComboBox.TabIndex = 0;
			this.mprPlaneComboBox.SelectedIndexChanged += new System.EventHandler(this.mprPlaneComboBox_SelectedIndexChanged);
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.Color.Black;
			this.Controls.Add(this.mprPlaneGroupBox);
			this.Name = "MPRPlaneControlsCLR";
			this.Size = new System.Drawing.Size(160, 83);
			this.mprPlaneGroupBox.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		
		/// <summary>
		/// The control keeps no model or port state of its own; these members return whatever the
		/// core's portal holds.
		/// </summary>
		public virtual DataSet getModel()
		{
			return core.getModel();
		}
		
		public virtual void setModel(DataSet model)
		{
			this.core.setModel(model);
		}
		
		public virtual java.util.Iterator ports()
		{
			return core.ports();
		}
		
		public virtual Port port(System.String name)
		{
			return core.port(name);
		}
		
		public virtual void addPort(Port.Definition defn)
		{
			core.addPort(defn);
		}
		
		public virtual bool containsPort(System.String role)
		{
			return core.containsPort(role);
		}
		
		public virtual void clear()
		{
			core.clear();
		}
		
		public virtual void addListener(Portal.Listener listener)
		{
			core.addListener(listener);
		}
		
		public virtual void removeListener(Portal.Listener listener)
		{
			core.removeListener(listener);
		}
		
		/// <summary>
		/// Called by the core when the input data source connects, changes or disconnects. It sends
		/// the viewers back to the first plane through the change handler.
		/// </summary>
		public virtual void reset()
		{
			mprPlaneComboBox.SelectedIndex = 0;
		}
		
		private void mprPlaneComboBox_SelectedIndexChanged(System.Object sender, System.EventArgs e)
		{
			core.setMPRPlane(mprPlaneComboBox.SelectedIndex);
		}
		
		[JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
		[JavaFlags(4227077)]
		public virtual System.Object MemberwiseClone()
		{
			com.ms.vjsharp.lang.ObjectImpl.clone(this);
			return base.MemberwiseClone();
		}
	}
}
