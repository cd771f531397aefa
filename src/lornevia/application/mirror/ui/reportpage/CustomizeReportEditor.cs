/*
 * A dialog for editing a doctor's notes and detecting whether they were edited. setDrNotes records
 * the starting text in the box's Tag, and drNotesChanged compares Tag with the current Text, so
 * setDrNotes must come first or Tag is null. OK hides the form with an OK result rather than
 * closing it.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using lornevia.util;

namespace lornevia.application.mirror.ui.reportpage
{
	public class CustomizeReportEditor : Form
	{
		private Label drNotesLabel;

		private Button btnCancel;

		private Button btnOK;

		private RichTextBox richTextBoxDrNotes;

		private IContainer components;

		public CustomizeReportEditor()
		{
			this.InitializeComponent();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager componentResourceManager = new System.ComponentModel.ComponentResourceManager(typeof(lornevia.application.mirror.ui.reportpage.CustomizeReportEditor));
			this.drNotesLabel = new Label();
			this.richTextBoxDrNotes = new RichTextBox();
			this.btnOK = new Button();
			this.btnCancel = new Button();
			this.SuspendLayout();
			// drNotesLabel
			componentResourceManager.ApplyResources(this.drNotesLabel, "drNotesLabel");
			this.drNotesLabel.Name = "drNotesLabel";
			// richTextBoxDrNotes
			componentResourceManager.ApplyResources(this.richTextBoxDrNotes, "richTextBoxDrNotes");
			this.richTextBoxDrNotes.BackColor = SystemColors.Window;
			this.richTextBoxDrNotes.Name = "richTextBoxDrNotes";
			// btnOK
			componentResourceManager.ApplyResources(this.btnOK, "btnOK");
			this.btnOK.Name = "btnOK";
			this.btnOK.Click += new EventHandler(this.btnOK_Click);
			// btnCancel
			componentResourceManager.ApplyResources(this.btnCancel, "btnCancel");
			this.btnCancel.DialogResult = DialogResult.Cancel;
			this.btnCancel.Name = "btnCancel";
			// this
			componentResourceManager.ApplyResources(this, "$this");
			this.AutoScaleMode = AutoScaleMode.Font;
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.richTextBoxDrNotes);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.drNotesLabel);
			this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
			this.Name = "CustomizeReportEditor";
			this.Load += new EventHandler(this.CustomizeReportEditor_Load);
			this.ResumeLayout(false);
		}

		public virtual bool drNotesChanged()
		{
			int num = (richTextBoxDrNotes.Tag.ToString() != richTextBoxDrNotes.Text) ? 1 : 0;
			return num != 0;
		}

		public virtual void setDrNotes(string address)
		{
			// Empty input leaves Text unchanged but sets Tag to empty, while null input throws.
			if (address.Length > 0)
			{
				richTextBoxDrNotes.Text = address;
				richTextBoxDrNotes.Tag = address;
				return;
			}
			richTextBoxDrNotes.Tag = "";
		}

		public virtual string getDrNotes()
		{
			return richTextBoxDrNotes.Text;
		}

		private void btnOK_Click(object sender, EventArgs e)
		{
			this.DialogResult = DialogResult.OK;
			this.Hide();
		}

		private void CustomizeReportEditor_Load(object sender, EventArgs e)
		{
		}
	}
}
