/*
 * Builds a warning dialog that lists studies in a four-column detail view (UID, ID, who opened it,
 * date/time) and offers two radio options, with read-only preselected. Text, sizes and positions
 * come from the form's resource file via ApplyResources, and OK is the Enter-key accept button.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

namespace lornevia.application.ui.studylistbrowser
{
	public class LockWarningForm : System.Windows.Forms.Form
	{
        private System.Windows.Forms.GroupBox groupBox1;
        /// <summary>
        /// Both radio buttons sit in groupBox1, so checking one clears the other.
        /// </summary>
        private System.Windows.Forms.RadioButton m_TakeOwnershipRB;
        private System.Windows.Forms.RadioButton m_RORB;
        private System.Windows.Forms.Button m_OK;
        private System.Windows.Forms.Label m_WarnLabel;
        private System.Windows.Forms.Label m_Label2;
        private System.Windows.Forms.ColumnHeader StudyID;
        private System.Windows.Forms.ColumnHeader StudyUID;
        /// <summary>
        /// Rows are kept sorted ascending by the first column's text, the headers are not clickable
        /// and only one row can be selected.
        /// </summary>
        private System.Windows.Forms.ListView m_ListView;
        private System.Windows.Forms.ColumnHeader OpenedBy;
        private System.Windows.Forms.ColumnHeader StudyDateTime;
        private System.Windows.Forms.Label m_Label;

		private System.ComponentModel.Container components = null;

		public LockWarningForm()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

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

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LockWarningForm));
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.m_TakeOwnershipRB = new System.Windows.Forms.RadioButton();
            this.m_RORB = new System.Windows.Forms.RadioButton();
            this.m_OK = new System.Windows.Forms.Button();
            this.m_WarnLabel = new System.Windows.Forms.Label();
            this.m_Label2 = new System.Windows.Forms.Label();
            this.StudyUID = new System.Windows.Forms.ColumnHeader();
            this.StudyID = new System.Windows.Forms.ColumnHeader();
            this.OpenedBy = new System.Windows.Forms.ColumnHeader();
            this.StudyDateTime = new System.Windows.Forms.ColumnHeader();
            this.m_ListView = new System.Windows.Forms.ListView();
            this.m_Label = new System.Windows.Forms.Label();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Controls.Add(this.m_TakeOwnershipRB);
            this.groupBox1.Controls.Add(this.m_RORB);
            this.groupBox1.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // m_TakeOwnershipRB
            // 
            resources.ApplyResources(this.m_TakeOwnershipRB, "m_TakeOwnershipRB");
            this.m_TakeOwnershipRB.Name = "m_TakeOwnershipRB";
            // 
            // m_RORB
            // 
            this.m_RORB.Checked = true;
            resources.ApplyResources(this.m_RORB, "m_RORB");
            this.m_RORB.Name = "m_RORB";
            this.m_RORB.TabStop = true;
            // 
            // m_OK
            // 
            resources.ApplyResources(this.m_OK, "m_OK");
            this.m_OK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.m_OK.Name = "m_OK";
            // 
            // m_WarnLabel
            // 
            resources.ApplyResources(this.m_WarnLabel, "m_WarnLabel");
            this.m_WarnLabel.Name = "m_WarnLabel";
            // 
            // m_Label2
            // 
            resources.ApplyResources(this.m_Label2, "m_Label2");
            this.m_Label2.Name = "m_Label2";
            // 
            // StudyUID
            // 
            resources.ApplyResources(this.StudyUID, "StudyUID");
            // 
            // StudyID
            // 
            resources.ApplyResources(this.StudyID, "StudyID");
            // 
            // OpenedBy
            // 
            resources.ApplyResources(this.OpenedBy, "OpenedBy");
            // 
            // StudyDateTime
            // 
            resources.ApplyResources(this.StudyDateTime, "StudyDateTime");
            // 
            // m_ListView
            // 
            resources.ApplyResources(this.m_ListView, "m_ListView");
            this.m_ListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.StudyUID,
            this.StudyID,
            this.OpenedBy,
            this.StudyDateTime});
            this.m_ListView.GridLines = true;
            this.m_ListView.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this.m_ListView.MultiSelect = false;
            this.m_ListView.Name = "m_ListView";
            this.m_ListView.Sorting = System.Windows.Forms.SortOrder.Ascending;
            this.m_ListView.UseCompatibleStateImageBehavior = false;
            this.m_ListView.View = System.Windows.Forms.View.Details;
            // 
            // m_Label
            // 
            resources.ApplyResources(this.m_Label, "m_Label");
            this.m_Label.Name = "m_Label";
            // 
            // LockWarningForm
            // 
            this.AcceptButton = this.m_OK;
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.m_OK);
            this.Controls.Add(this.m_WarnLabel);
            this.Controls.Add(this.m_Label2);
            this.Controls.Add(this.m_ListView);
            this.Controls.Add(this.m_Label);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
            this.Name = "LockWarningForm";
            this.ShowInTaskbar = false;
            this.groupBox1.ResumeLayout(false);
            this.ResumeLayout(false);

		}
		#endregion
	}
}
