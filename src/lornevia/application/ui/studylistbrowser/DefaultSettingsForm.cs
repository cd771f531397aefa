/*
 * Builds a fixed-border tool-window dialog, kept out of the taskbar, that arranges one drop-down
 * and nine check boxes in four group boxes, plus two closing buttons. All controls are created in
 * InitializeComponent, which the constructor calls once. It suspends layout on the form and on
 * each group box while children are added and resources applied, then resumes them all at the end.
 * The form wires no event handlers of its own.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace lornevia.application.ui.studylistbrowser
{
	/// <summary>
	/// Summary description for DefaultSettingsForm.
	/// </summary>
	public class DefaultSettingsForm : System.Windows.Forms.Form
	{
        /// <summary>
        /// Dialog for default data source, search, worklist and permission options. Texts,
        /// positions and sizes come from the form's resources.
        /// </summary>
        private System.Windows.Forms.GroupBox m_GBDefaultDS;
        /// <summary>
        /// InitializeComponent adds no entries to this list, so it is empty after construction.
        /// </summary>
        private System.Windows.Forms.ComboBox m_CBDefaultDS;
        private System.Windows.Forms.GroupBox m_GBSearch;
        /// <summary>
        /// The only check box inside m_GBSearch.
        /// </summary>
        private System.Windows.Forms.CheckBox m_PriorsEnabled;
        private System.Windows.Forms.GroupBox m_GBWorkList;
        /// <summary>
        /// This box and the next two are the children of m_GBWorkList.
        /// </summary>
        private System.Windows.Forms.CheckBox m_SkipLockedStudies;
        private System.Windows.Forms.CheckBox m_SkipReadStudies;
        private System.Windows.Forms.CheckBox m_AutoAddToWorklist;
        /// <summary>
        /// Holds the five check boxes from m_AuditReviewStatus to m_EditPatient.
        /// </summary>
        private System.Windows.Forms.GroupBox m_GroupBox;
        private System.Windows.Forms.CheckBox m_AuditReviewStatus;
        private System.Windows.Forms.CheckBox m_ChangeReviewStatus;
        private System.Windows.Forms.CheckBox m_DeleteStudies;
        private System.Windows.Forms.CheckBox m_MergePatients;
        private System.Windows.Forms.CheckBox m_EditPatient;
        private System.Windows.Forms.Button m_Cancel;
        private System.Windows.Forms.Button m_Accept;
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;

		/// <summary>
		/// Accept returns DialogResult.OK and Cancel returns DialogResult.Cancel. They are also the
		/// form's AcceptButton and CancelButton, so Enter and Esc close the dialog with those
		/// results. The data source box is a DropDownList, so only listed entries can be picked.
		/// </summary>
		public DefaultSettingsForm()
		{
			// This call is required by the Windows Form Designer.
			InitializeComponent();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
        protected override void Dispose(bool disposing)
		{
            if (disposing)
            {
                // InitializeComponent never assigns components, so it stays null and only
                // base.Dispose does work here.
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
		}

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DefaultSettingsForm));
            this.m_GBDefaultDS = new System.Windows.Forms.GroupBox();
            this.m_CBDefaultDS = new System.Windows.Forms.ComboBox();
            this.m_GBSearch = new System.Windows.Forms.GroupBox();
            this.m_PriorsEnabled = new System.Windows.Forms.CheckBox();
            this.m_GBWorkList = new System.Windows.Forms.GroupBox();
            this.m_SkipLockedStudies = new System.Windows.Forms.CheckBox();
            this.m_SkipReadStudies = new System.Windows.Forms.CheckBox();
            this.m_AutoAddToWorklist = new System.Windows.Forms.CheckBox();
            this.m_GroupBox = new System.Windows.Forms.GroupBox();
            this.m_AuditReviewStatus = new System.Windows.Forms.CheckBox();
            this.m_ChangeReviewStatus = new System.Windows.Forms.CheckBox();
            this.m_DeleteStudies = new System.Windows.Forms.CheckBox();
            this.m_MergePatients = new System.Windows.Forms.CheckBox();
            this.m_EditPatient = new System.Windows.Forms.CheckBox();
            this.m_Cancel = new System.Windows.Forms.Button();
            this.m_Accept = new System.Windows.Forms.Button();
            this.m_GBDefaultDS.SuspendLayout();
            this.m_GBSearch.SuspendLayout();
            this.m_GBWorkList.SuspendLayout();
            this.m_GroupBox.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_GBDefaultDS
            // 
            this.m_GBDefaultDS.Controls.Add(this.m_CBDefaultDS);
            resources.ApplyResources(this.m_GBDefaultDS, "m_GBDefaultDS");
            this.m_GBDefaultDS.Name = "m_GBDefaultDS";
            this.m_GBDefaultDS.TabStop = false;
            // 
            // m_CBDefaultDS
            // 
            this.m_CBDefaultDS.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.m_CBDefaultDS, "m_CBDefaultDS");
            this.m_CBDefaultDS.Name = "m_CBDefaultDS";
            // 
            // m_GBSearch
            // 
            this.m_GBSearch.Controls.Add(this.m_PriorsEnabled);
            resources.ApplyResources(this.m_GBSearch, "m_GBSearch");
            this.m_GBSearch.Name = "m_GBSearch";
            this.m_GBSearch.TabStop = false;
            // 
            // m_PriorsEnabled
            // 
            resources.ApplyResources(this.m_PriorsEnabled, "m_PriorsEnabled");
            this.m_PriorsEnabled.Name = "m_PriorsEnabled";
            // 
            // m_GBWorkList
            // 
            this.m_GBWorkList.Controls.Add(this.m_SkipLockedStudies);
            this.m_GBWorkList.Controls.Add(this.m_SkipReadStudies);
            this.m_GBWorkList.Controls.Add(this.m_AutoAddToWorklist);
            resources.ApplyResources(this.m_GBWorkList, "m_GBWorkList");
            this.m_GBWorkList.Name = "m_GBWorkList";
            this.m_GBWorkList.TabStop = false;
            // 
            // m_SkipLockedStudies
            // 
            resources.ApplyResources(this.m_SkipLockedStudies, "m_SkipLockedStudies");
            this.m_SkipLockedStudies.Name = "m_SkipLockedStudies";
            // 
            // m_SkipReadStudies
            // 
            resources.ApplyResources(this.m_SkipReadStudies, "m_SkipReadStudies");
            this.m_SkipReadStudies.Name = "m_SkipReadStudies";
            // 
            // m_AutoAddToWorklist
            // 
            resources.ApplyResources(this.m_AutoAddToWorklist, "m_AutoAddToWorklist");
            this.m_AutoAddToWorklist.Name = "m_AutoAddToWorklist";
            // 
            // m_GroupBox
            // 
            this.m_GroupBox.Controls.Add(this.m_AuditReviewStatus);
            this.m_GroupBox.Controls.Add(this.m_ChangeReviewStatus);
            this.m_GroupBox.Controls.Add(this.m_DeleteStudies);
            this.m_GroupBox.Controls.Add(this.m_MergePatients);
            this.m_GroupBox.Controls.Add(this.m_EditPatient);
            resources.ApplyResources(this.m_GroupBox, "m_GroupBox");
            this.m_GroupBox.Name = "m_GroupBox";
            this.m_GroupBox.TabStop = false;
            // 
            // m_AuditReviewStatus
            // 
            resources.ApplyResources(this.m_AuditReviewStatus, "m_AuditReviewStatus");
            this.m_AuditReviewStatus.Name = "m_AuditReviewStatus";
            // 
            // m_ChangeReviewStatus
            // 
            resources.ApplyResources(this.m_ChangeReviewStatus, "m_ChangeReviewStatus");
            this.m_ChangeReviewStatus.Name = "m_ChangeReviewStatus";
            // 
            // m_DeleteStudies
            // 
            resources.ApplyResources(this.m_DeleteStudies, "m_DeleteStudies");
            this.m_DeleteStudies.Name = "m_DeleteStudies";
            // 
            // m_MergePatients
            // 
            resources.ApplyResources(this.m_MergePatients, "m_MergePatients");
            this.m_MergePatients.Name = "m_MergePatients";
            // 
            // m_EditPatient
            // 
            resources.ApplyResources(this.m_EditPatient, "m_EditPatient");
            this.m_EditPatient.Name = "m_EditPatient";
            // 
            // m_Cancel
            // 
            this.m_Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            resources.ApplyResources(this.m_Cancel, "m_Cancel");
            this.m_Cancel.Name = "m_Cancel";
            // 
            // m_Accept
            // 
            this.m_Accept.DialogResult = System.Windows.Forms.DialogResult.OK;
            resources.ApplyResources(this.m_Accept, "m_Accept");
            this.m_Accept.Name = "m_Accept";
            // 
            // DefaultSettingsForm
            // 
            this.AcceptButton = this.m_Accept;
            resources.ApplyResources(this, "$this");
            this.CancelButton = this.m_Cancel;
            this.Controls.Add(this.m_GBDefaultDS);
            this.Controls.Add(this.m_GBSearch);
            this.Controls.Add(this.m_GBWorkList);
            this.Controls.Add(this.m_GroupBox);
            this.Controls.Add(this.m_Cancel);
            this.Controls.Add(this.m_Accept);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Name = "DefaultSettingsForm";
            this.ShowInTaskbar = false;
            this.m_GBDefaultDS.ResumeLayout(false);
            this.m_GBSearch.ResumeLayout(false);
            this.m_GBWorkList.ResumeLayout(false);
            this.m_GroupBox.ResumeLayout(false);
            this.ResumeLayout(false);
        }
        #endregion

        /// <summary>
        /// Makes the protected Object.MemberwiseClone public. The copy is shallow, so it shares
        /// every control field with this form.
        /// </summary>
        public new virtual System.Object MemberwiseClone()
        {
            return base.MemberwiseClone();
        }
    }
}
