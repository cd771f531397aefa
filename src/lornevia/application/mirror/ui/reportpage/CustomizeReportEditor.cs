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
			CustomizeReportEditor customizeReportEditor = this;
			customizeReportEditor.InitializeComponent();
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
			CustomizeReportEditor customizeReportEditor = this;
			System.ComponentModel.ComponentResourceManager componentResourceManager = new System.ComponentModel.ComponentResourceManager(typeof(lornevia.application.mirror.ui.reportpage.CustomizeReportEditor));
			customizeReportEditor.drNotesLabel = new Label();
			customizeReportEditor.richTextBoxDrNotes = new RichTextBox();
			customizeReportEditor.btnOK = new Button();
			customizeReportEditor.btnCancel = new Button();
			customizeReportEditor.SuspendLayout();
			// drNotesLabel
			componentResourceManager.ApplyResources(customizeReportEditor.drNotesLabel, "drNotesLabel");
			customizeReportEditor.drNotesLabel.Name = "drNotesLabel";
			// richTextBoxDrNotes
			componentResourceManager.ApplyResources(customizeReportEditor.richTextBoxDrNotes, "richTextBoxDrNotes");
			customizeReportEditor.richTextBoxDrNotes.BackColor = SystemColors.Window;
			customizeReportEditor.richTextBoxDrNotes.Name = "richTextBoxDrNotes";
			// btnOK
			componentResourceManager.ApplyResources(customizeReportEditor.btnOK, "btnOK");
			customizeReportEditor.btnOK.Name = "btnOK";
			customizeReportEditor.btnOK.Click += new EventHandler(customizeReportEditor.btnOK_Click);
			// btnCancel
			componentResourceManager.ApplyResources(customizeReportEditor.btnCancel, "btnCancel");
			customizeReportEditor.btnCancel.DialogResult = DialogResult.Cancel;
			customizeReportEditor.btnCancel.Name = "btnCancel";
			// this
			componentResourceManager.ApplyResources(customizeReportEditor, "$this");
			customizeReportEditor.AutoScaleMode = AutoScaleMode.Font;
			customizeReportEditor.Controls.Add(customizeReportEditor.btnCancel);
			customizeReportEditor.Controls.Add(customizeReportEditor.richTextBoxDrNotes);
			customizeReportEditor.Controls.Add(customizeReportEditor.btnOK);
			customizeReportEditor.Controls.Add(customizeReportEditor.drNotesLabel);
			customizeReportEditor.FormBorderStyle = FormBorderStyle.FixedToolWindow;
			customizeReportEditor.Name = "CustomizeReportEditor";
			customizeReportEditor.Load += new EventHandler(customizeReportEditor.CustomizeReportEditor_Load);
			customizeReportEditor.ResumeLayout(false);
		}

		/// <summary>
		/// Precondition: setDrNotes must have been called first, because Tag is the baseline and
		/// stays null until then.
		/// </summary>
		public virtual bool drNotesChanged()
		{
			int num = (richTextBoxDrNotes.Tag.ToString() != richTextBoxDrNotes.Text) ? 1 : 0;
			return num != 0;
		}

		/// <summary>
		/// An empty value leaves the current text in place but sets the baseline to "", so any
		/// existing text then counts as changed.
		/// </summary>
		public virtual void setDrNotes(string address)
		{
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

		/// <summary>
		/// Hides instead of closing, so getDrNotes still works after the dialog returns.
		/// </summary>
		private void btnOK_Click(object sender, EventArgs e)
		{
			CustomizeReportEditor customizeReportEditor = this;
			customizeReportEditor.DialogResult = DialogResult.OK;
			customizeReportEditor.Hide();
		}

		private void CustomizeReportEditor_Load(object sender, EventArgs e)
		{
		}
	}
}
