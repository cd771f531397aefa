/*
 * Shows a dialog listing candidate patients by ID, formatted name and character set, lets the user
 * pick one row, and returns that row's MergePatientInfo after a Yes/No confirmation. Localized
 * confirmation text comes from a LocaleResourceManager that is bound once through ContextBroker
 * and shared by all instances. Each row keeps its source MergePatientInfo in Tag, so the returned
 * reference is the caller's own array element. The OK button's enabled state follows the list
 * selection.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

using lornevia.util;
using lornevia.core;
using java.lang;


namespace lornevia.application.ui.studylistbrowser
{
	public class MergePatientForm : System.Windows.Forms.Form
    {
        private System.Windows.Forms.ColumnHeader PatientName;
        private System.Windows.Forms.ColumnHeader PatientID;
        private System.Windows.Forms.ColumnHeader CharacterSet;
        private System.Windows.Forms.Button m_Cancel;
        private System.Windows.Forms.Button m_OK;
        private System.Windows.Forms.Label m_Label;
        private System.Windows.Forms.ColumnHeader columnHeader1;
        private System.Windows.Forms.ColumnHeader columnHeader2;
        private System.Windows.Forms.ColumnHeader columnHeader3;
        private System.Windows.Forms.ListView m_ListView;

        // resource file setup
        private static LocaleResourceManager[] lrm = new LocaleResourceManager[1];
        /// <summary>
        /// Java class handle of the runtime type; it is passed with fileBase so that string lookups
        /// resolve against the bundle named there.
        /// </summary>
        private java.lang.Class klass;
        private System.String fileBase = "lornevia.application.ui.studylistbrowser.StudyListResource";

        public virtual System.String getStringResource(System.String key)
        {
            return getLrmInstance().getStringResource(this.klass, this.fileBase, key);
        }

        /// <summary>
        /// Lazily binds the shared manager with double-checked locking: the outer null test skips
        /// the lock once the manager is set, and the inner test stops two threads that both saw
        /// null from binding twice.
        /// </summary>
        private static LocaleResourceManager getLrmInstance()
        {
            if (lrm[0] == null)
            {
                lock (lrm.SyncRoot)
                {
                    if (lrm[0] == null)
                        lrm[0] = (lornevia.util.LocaleResourceManager)lornevia.core.ContextBroker.bindToObject("#LocaleResourceManager");
                }
            }
            return (lrm[0]);
        }
        // end resource file setup

		private System.ComponentModel.Container components = null;

		public MergePatientForm()
		{
            // This must be set before any getStringResource call. It uses the actual runtime type,
            // so a subclass passes its own class.
            this.klass = java.lang.Class.FromType(this.GetType());
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

        /// <summary>
        /// Fills the list, shows the form modally and returns the chosen entry, or null on Cancel,
        /// on no selection, or on a No answer. For example, a three-element array with one null
        /// entry yields two rows; picking the second row and answering Yes returns that exact array
        /// element. Rows are appended without clearing, so a second call on the same form shows the
        /// rows from both lists.
        /// </summary>
        public virtual MergePatientForm.MergePatientInfo selectPatient(MergePatientInfo[] list)
        {
            // BeginUpdate and EndUpdate suppress repainting while the rows are added.
            m_ListView.BeginUpdate();
            System.Windows.Forms.ListViewItem tItem = null; // Used for all list updates

            // Patient IDs, Names, Character sets
            for (int i = 0; i < list.Length; ++i)
            {
                // Null entries are skipped, so an empty or all-null array shows an empty list and
                // the method ends with null.
                if (list[i] == null)
                    continue;

                tItem = new System.Windows.Forms.ListViewItem(list[i].getPatientID());
                tItem.SubItems.Add(list[i].getFormatedPatientName());
                tItem.SubItems.Add(list[i].getCharacterSet());
                tItem.Tag = list[i];
                m_ListView.Items.Add(tItem);
            }

            m_ListView.EndUpdate();

            // The count check covers closing with OK while no row is selected.
            if (!ShowDialog().Equals(System.Windows.Forms.DialogResult.OK) || m_ListView.SelectedItems.Count == 0)
            {
                return null;
            }
            else if (MessageBox.Show(getStringResource("MergeQuestion"), getStringResource("MergeConfirmation"), MessageBoxButtons.YesNo).Equals(System.Windows.Forms.DialogResult.Yes))
            {
                // MultiSelect is off, so index 0 is the only selected row.
                tItem = m_ListView.SelectedItems[0];
                if (tItem == null)
                    return null;

                return (MergePatientForm.MergePatientInfo)tItem.Tag;
            }
            return null;
        }

        /// <summary>
        /// Holds one patient row. The name is stored raw and is formatted only for display.
        /// </summary>
        public class MergePatientInfo
        {
            public System.String patientID;
            public System.String patientName;
            public System.String characterSet;
            [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
            private MergePatientForm __outer = null;

            public MergePatientInfo( MergePatientForm parent, System.String patientID, System.String patientName, System.String characterSet)
            {
                this.__outer = parent;

                this.patientID = patientID;
                this.patientName = patientName;
                this.characterSet = characterSet;
            }

            public virtual System.String getPatientID()
            {
                return patientID;
            }

            public virtual System.String getPatientName()
            {
                return patientName;
            }

            public virtual System.String getFormatedPatientName()
            {
                // Formats the raw name using the stored character set; the tag key and both true
                // flags are passed straight to FormatUtil.
                return FormatUtil.TagSpecificFormat("T00100010", patientName, characterSet, true, true);
            }

            public virtual System.String getCharacterSet()
            {
                return characterSet;
            }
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MergePatientForm));
            this.PatientName = new System.Windows.Forms.ColumnHeader();
            this.PatientID = new System.Windows.Forms.ColumnHeader();
            this.CharacterSet = new System.Windows.Forms.ColumnHeader();
            this.m_Cancel = new System.Windows.Forms.Button();
            this.m_OK = new System.Windows.Forms.Button();
            this.m_Label = new System.Windows.Forms.Label();
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader3 = new System.Windows.Forms.ColumnHeader();
            this.m_ListView = new System.Windows.Forms.ListView();
            this.SuspendLayout();
            // 
            // PatientName
            // 
            resources.ApplyResources(this.PatientName, "PatientName");
            // 
            // PatientID
            // 
            resources.ApplyResources(this.PatientID, "PatientID");
            // 
            // CharacterSet
            // 
            resources.ApplyResources(this.CharacterSet, "CharacterSet");
            // 
            // m_Cancel
            // 
            resources.ApplyResources(this.m_Cancel, "m_Cancel");
            this.m_Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.m_Cancel.Name = "m_Cancel";
            // 
            // m_OK
            // 
            resources.ApplyResources(this.m_OK, "m_OK");
            this.m_OK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.m_OK.Name = "m_OK";
            // 
            // m_Label
            // 
            resources.ApplyResources(this.m_Label, "m_Label");
            this.m_Label.Name = "m_Label";
            // 
            // columnHeader1
            // 
            resources.ApplyResources(this.columnHeader1, "columnHeader1");
            // 
            // columnHeader2
            // 
            resources.ApplyResources(this.columnHeader2, "columnHeader2");
            // 
            // columnHeader3
            // 
            resources.ApplyResources(this.columnHeader3, "columnHeader3");
            // 
            // m_ListView
            // 
            resources.ApplyResources(this.m_ListView, "m_ListView");
            this.m_ListView.AutoArrange = false;
            this.m_ListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.PatientID,
            this.PatientName,
            this.CharacterSet});
            this.m_ListView.FullRowSelect = true;
            this.m_ListView.GridLines = true;
            this.m_ListView.HideSelection = false;
            this.m_ListView.MultiSelect = false;
            this.m_ListView.Name = "m_ListView";
            this.m_ListView.UseCompatibleStateImageBehavior = false;
            this.m_ListView.View = System.Windows.Forms.View.Details;
            this.m_ListView.SelectedIndexChanged += new System.EventHandler(this.m_ListView_SelectedIndexChanged);
            // 
            // MergePatientForm
            // 
            this.AcceptButton = this.m_OK;
            resources.ApplyResources(this, "$this");
            this.CancelButton = this.m_Cancel;
            this.Controls.Add(this.m_ListView);
            this.Controls.Add(this.m_Cancel);
            this.Controls.Add(this.m_OK);
            this.Controls.Add(this.m_Label);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
            this.Name = "MergePatientForm";
            this.ShowInTaskbar = false;
            this.ResumeLayout(false);

		}
		#endregion

        private void m_ListView_SelectedIndexChanged(object sender, EventArgs e)
        {
            // OK is usable only while a row is selected.
            m_OK.Enabled = m_ListView.SelectedItems.Count > 0;
        }

    }
}
