/*
 * A modal dialog that asks for a contour index. getNewIndex clamps the previous value into the
 * spinner's range, shows the dialog and returns the chosen number, or -1 when it is cancelled. The
 * constructor replaces the spinner's maximum of 65535 with ContourUtils' maximum contour number.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace lornevia.application.mirror.imaging.utilities
{
	public class ContourIndexSelectorCLR
		: System.Windows.Forms.Form
	{
		private System.Windows.Forms.Button cmdOK;
        private System.Windows.Forms.Button cmdCancel;
		private System.Windows.Forms.NumericUpDown numericUpDown1;
		private System.Windows.Forms.Label label1;
		/// <summary>
		/// Holds -1 for cancel, or the chosen index; the button handlers set it before closing.
		/// </summary>
		int result = -1;
		private System.ComponentModel.IContainer components;

		/// <summary>
		/// Required designer constructor.
		/// </summary>
		public ContourIndexSelectorCLR()
		{
			InitializeComponent();
			// This must follow InitializeComponent, which sets the maximum to 65535.
			numericUpDown1.Maximum = ContourUtils.getMaximumContourNumber();
		}

		/// <summary>
		/// Required designer dispose method.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// Required designer initialization method.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ContourIndexSelectorCLR));
			this.cmdOK = new System.Windows.Forms.Button();
			this.cmdCancel = new System.Windows.Forms.Button();
			this.numericUpDown1 = new System.Windows.Forms.NumericUpDown();
			this.label1 = new System.Windows.Forms.Label();

			((System.ComponentModel.ISupportInitialize)(this.numericUpDown1)).BeginInit();

			this.SuspendLayout();

			// cmdOK
			resources.ApplyResources(this.cmdOK, "cmdOK");
			this.cmdOK.Name = "cmdOK";
			this.cmdOK.UseVisualStyleBackColor = true;
			this.cmdOK.Click += new System.EventHandler(this.cmdOK_Click);

			// cmdCancel
			this.cmdCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			resources.ApplyResources(this.cmdCancel, "cmdCancel");
			this.cmdCancel.Name = "cmdCancel";
			this.cmdCancel.UseVisualStyleBackColor = true;
			this.cmdCancel.Click += new System.EventHandler(this.cmdCancel_Click);

			// numericUpDown1
			resources.ApplyResources(this.numericUpDown1, "numericUpDown1");
			this.numericUpDown1.Maximum = new System.Decimal(new int[]{65535,0,0,0});
			this.numericUpDown1.Minimum = new System.Decimal(new int[]{1,0,0,0});
			this.numericUpDown1.Name = "numericUpDown1";
			this.numericUpDown1.Value = new System.Decimal(new int[]{1,0,0,0});

			// label1
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";

			// ContourIndexSelectorCLR
			this.AcceptButton = this.cmdOK;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.cmdCancel;
			this.Controls.Add(this.label1);
			this.Controls.Add(this.numericUpDown1);
			this.Controls.Add(this.cmdCancel);
			this.Controls.Add(this.cmdOK);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ContourIndexSelectorCLR";

			((System.ComponentModel.ISupportInitialize)(this.numericUpDown1)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		private void cmdCancel_Click(object sender, System.EventArgs e)
		{
			this.result = -1;
			this.Close();
		}

		private void cmdOK_Click(object sender, System.EventArgs e)
		{
			this.result = decimal.ToInt32(this.numericUpDown1.Value);
			this.Close();
		}

		public virtual int getNewIndex(int previous)
		{
			// Setting Value outside the spinner's range throws ArgumentOutOfRangeException, so 0
			// becomes 1 and anything above the maximum becomes the maximum.
			if (previous < decimal.ToInt32(this.numericUpDown1.Minimum))
				previous = decimal.ToInt32(this.numericUpDown1.Minimum);

			if (previous > decimal.ToInt32(this.numericUpDown1.Maximum))
				previous = decimal.ToInt32(this.numericUpDown1.Maximum);

			this.numericUpDown1.Value = previous;

			// Select all text in the input
			numericUpDown1.Select(0, numericUpDown1.Text.Length);
			numericUpDown1.Focus();
		   	// Blocks until a button handler closes the form, then result is read.
		   	this.ShowDialog();

			return this.result;
		}
	}
}
