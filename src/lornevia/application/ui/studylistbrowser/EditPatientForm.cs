/*
 * Shows one patient's ID, family, given and middle names and procedure description for editing,
 * keeps the values it was opened with in m_OrigData, and on OK checks the edits in a fixed order
 * before setting DialogResult.OK. The checks run as follows: the ID is present and at most 64
 * characters, the family name is present, the composed caret-separated name is at most 64
 * characters, the controller's FindPatient is consulted when the ID or any name part changed, and
 * last the procedure length is checked. A failed check shows a localized warning, focuses the box
 * at fault and leaves the dialog open. After OK, callers read the results through the get methods,
 * which trim the same way the checks did.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Reflection;
using System.Resources;

using lornevia.core;
using lornevia.util;
namespace lornevia.application.ui.studylistbrowser
{
	/// <summary>
	/// Summary description for EditPatientForm.
	/// </summary>
	public class EditPatientForm : System.Windows.Forms.Form
    {
        private System.Windows.Forms.Button m_Cancel;
        private System.Windows.Forms.Button m_OK;
        private System.Windows.Forms.TextBox m_ProcedureEdit;
        private System.Windows.Forms.TextBox m_MiddleNameEdit;
        private System.Windows.Forms.TextBox m_GivenNameEdit;
        private System.Windows.Forms.TextBox m_FamilyNameEdit;
        private System.Windows.Forms.TextBox m_PatientIDEdit;
        private System.Windows.Forms.Label m_Label5;
        private System.Windows.Forms.Label m_Label4;
        private System.Windows.Forms.Label m_Label3;
        private System.Windows.Forms.Label m_Label2;
        private System.Windows.Forms.Label m_Label1;

        /// <summary>
        /// One-element array shared by every instance of this form; it holds the lazily bound
        /// resource manager and is also the lock object used while binding it.
        /// </summary>
        private static LocaleResourceManager[] lrm = new LocaleResourceManager[1];
        /// <summary>
        /// Passed with fileBase on every lookup so the resource manager can find the string table
        /// for a key.
        /// </summary>
        private java.lang.Class klass = java.lang.Class.FromType(typeof(EditPatientForm));
        private string fileBase = "lornevia.application.ui.studylistbrowser.StudyListResource";
		
        private System.ComponentModel.Container components = null;
        /// <summary>
        /// Cleared by Form_Activated the first time the form becomes active.
        /// </summary>
        private bool m_bFirstTimeActivation = true;

        /// <summary>
        /// Copy of the opening values; OK compares the ID and name parts against it to decide
        /// whether a duplicate-patient lookup is needed.
        /// </summary>
        private PatientData m_OrigData = new PatientData();

        /// <summary>
        /// Held as a plain object because FindPatient is looked up by reflection on its runtime
        /// type.
        /// </summary>
        private System.Object m_oController = null;

		public EditPatientForm(CStudyListForm controller, string strPatientName, PatientData patientData)
		{
            InitializeComponent();
            m_oController = controller;
            // Appends the patient name in quotes to the caption taken from the resources, so
            // caption Edit and name Smith^John give Edit "Smith^John".
            Text = Text + " \"" + strPatientName + "\"";
            m_PatientIDEdit.Text = patientData.strPatientID;
            m_OrigData.strPatientID = patientData.strPatientID;
            m_FamilyNameEdit.Text = patientData.strFamilyName;
            m_OrigData.strFamilyName = patientData.strFamilyName;
            m_GivenNameEdit.Text = patientData.strGivenName;
            m_OrigData.strGivenName = patientData.strGivenName;
            m_MiddleNameEdit.Text = patientData.strMiddleName;
            m_OrigData.strMiddleName = patientData.strMiddleName;
            // The procedure and character set are stored too, but neither takes part in the change
            // test on OK, so editing only the procedure never triggers the FindPatient lookup.
            m_OrigData.strProcedure = patientData.strProcedure;
            m_ProcedureEdit.Text = patientData.strProcedure;
            m_OrigData.CharacterSet = patientData.CharacterSet;
		}

        public virtual string getStringResource(string key)
        {
            // Every key is resolved through the shared manager, using this form's class and the
            // StudyListResource base name.
            string val = getLrmInstance().getStringResource(
                klass, fileBase, key);
            return val;
        }

        private static LocaleResourceManager getLrmInstance()
        {
            // Double-checked lazy binding: the unlocked test skips the lock once bound, and the
            // second test inside the lock keeps two threads from both binding.
            if (lrm[0] == null)
            {
                lock (lrm)
                {
                    if (lrm[0] == null)
                        lrm[0] = (LocaleResourceManager)ContextBroker.bindToObject("#LocaleResourceManager");
                }
            }
            return lrm[0];

        }

		/// <summary>
		/// Clean up any resources being used.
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


		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			ComponentResourceManager resources = new ComponentResourceManager(typeof(EditPatientForm));
			this.m_Cancel = new System.Windows.Forms.Button();
			this.m_OK = new System.Windows.Forms.Button();
			this.m_ProcedureEdit = new System.Windows.Forms.TextBox();
			this.m_MiddleNameEdit = new System.Windows.Forms.TextBox();
			this.m_GivenNameEdit = new System.Windows.Forms.TextBox();
			this.m_FamilyNameEdit = new System.Windows.Forms.TextBox();
			this.m_PatientIDEdit = new System.Windows.Forms.TextBox();
			this.m_Label5 = new System.Windows.Forms.Label();
			this.m_Label4 = new System.Windows.Forms.Label();
			this.m_Label3 = new System.Windows.Forms.Label();
			this.m_Label2 = new System.Windows.Forms.Label();
			this.m_Label1 = new System.Windows.Forms.Label();
			this.SuspendLayout();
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
			this.m_OK.Name = "m_OK";
			this.m_OK.Click += new System.EventHandler(this.m_OK_Click);
			// 
			// m_ProcedureEdit
			// 
			resources.ApplyResources(this.m_ProcedureEdit, "m_ProcedureEdit");
			this.m_ProcedureEdit.Name = "m_ProcedureEdit";
			// 
			// m_MiddleNameEdit
			// 
			resources.ApplyResources(this.m_MiddleNameEdit, "m_MiddleNameEdit");
			this.m_MiddleNameEdit.Name = "m_MiddleNameEdit";
			// 
			// m_GivenNameEdit
			// 
			resources.ApplyResources(this.m_GivenNameEdit, "m_GivenNameEdit");
			this.m_GivenNameEdit.Name = "m_GivenNameEdit";
			// 
			// m_FamilyNameEdit
			// 
			resources.ApplyResources(this.m_FamilyNameEdit, "m_FamilyNameEdit");
			this.m_FamilyNameEdit.Name = "m_FamilyNameEdit";
			// 
			// m_PatientIDEdit
			// 
			resources.ApplyResources(this.m_PatientIDEdit, "m_PatientIDEdit");
			this.m_PatientIDEdit.Name = "m_PatientIDEdit";
			// 
			// m_Label5
			// 
			resources.ApplyResources(this.m_Label5, "m_Label5");
			this.m_Label5.Name = "m_Label5";
			// 
			// m_Label4
			// 
			resources.ApplyResources(this.m_Label4, "m_Label4");
			this.m_Label4.Name = "m_Label4";
			// 
			// m_Label3
			// 
			resources.ApplyResources(this.m_Label3, "m_Label3");
			this.m_Label3.Name = "m_Label3";
			// 
			// m_Label2
			// 
			resources.ApplyResources(this.m_Label2, "m_Label2");
			this.m_Label2.Name = "m_Label2";
			// 
			// m_Label1
			// 
			resources.ApplyResources(this.m_Label1, "m_Label1");
			this.m_Label1.Name = "m_Label1";
			// 
			// EditPatientForm
			// 
			this.AcceptButton = this.m_OK;
			resources.ApplyResources(this, "$this");
			this.CancelButton = this.m_Cancel;
			this.Controls.Add(this.m_Cancel);
			this.Controls.Add(this.m_OK);
			this.Controls.Add(this.m_ProcedureEdit);
			this.Controls.Add(this.m_MiddleNameEdit);
			this.Controls.Add(this.m_GivenNameEdit);
			this.Controls.Add(this.m_FamilyNameEdit);
			this.Controls.Add(this.m_PatientIDEdit);
			this.Controls.Add(this.m_Label5);
			this.Controls.Add(this.m_Label4);
			this.Controls.Add(this.m_Label3);
			this.Controls.Add(this.m_Label2);
			this.Controls.Add(this.m_Label1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
			this.Name = "EditPatientForm";
			this.ShowInTaskbar = false;
			this.Activated += new System.EventHandler(this.Form_Activated);
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

        private void m_OK_Click(object sender, System.EventArgs e)
        {
            bool bFound = true;


            string strLocTextWarning = getStringResource("Warning");
            // The ID is trimmed before the checks, so a whitespace-only entry counts as empty and
            // the 64-character limit applies to the trimmed text.
            string strPatientID = m_PatientIDEdit.Text.Trim();
            if( strPatientID.Length == 0 )
			{
                string strLocTextEmpty = getStringResource("EmptyPatientIDWarning");
				MessageBox.Show( this, strLocTextEmpty, strLocTextWarning, MessageBoxButtons.OK, MessageBoxIcon.Warning );
                // Clears the box so leftover spaces are not shown again after the warning.
                m_PatientIDEdit.Text = "";
				m_PatientIDEdit.Focus();
				return;
			}
			if( strPatientID.Length > 64 )
			{
                string strLocTextCase = getStringResource("FieldLengthLimit");
                string strTextCase = String.Format(strLocTextCase, getStringResource("PatientIDField"));
				MessageBox.Show( this, strTextCase, strLocTextWarning, MessageBoxButtons.OK, MessageBoxIcon.Warning );
				m_PatientIDEdit.Focus();
				return;
			}
			
			// change patient's last name (field may not be empty)
			string strValue = m_FamilyNameEdit.Text.Trim();
			if( strValue.Length == 0 )
			{
                string strLocText = getStringResource("EmptyPatientNameWarning");
				MessageBox.Show( this, strLocText, strLocTextWarning, MessageBoxButtons.OK, MessageBoxIcon.Warning );
                m_FamilyNameEdit.Text = "";
				m_FamilyNameEdit.Focus();
				return;
			}				
			//// overwrite lastname
			string strPatientName = strValue + "^";
			//// overwrite firstname
			strPatientName += m_GivenNameEdit.Text.Trim() + "^";
			//// overwrite middlename
			strPatientName += m_MiddleNameEdit.Text.Trim() + "^^";
			if( strPatientName.Length > 64 )
			{
                string strLocTextCase = getStringResource("FieldLengthLimit");
                string strTextCase = String.Format(strLocTextCase, getStringResource("PatientNameField"));
				MessageBox.Show( this, strTextCase, strLocTextWarning, MessageBoxButtons.OK, MessageBoxIcon.Warning );
				m_FamilyNameEdit.Focus();
				return;
			}
			
			// if patient ID or name was changed, check if the new patient is already known
			bool bPatientMerge = false;
			// The originals are compared exactly as stored while the edits are trimmed, so an
			// original value with surrounding spaces counts as changed even if untouched.
			if(!(strPatientID.Equals(m_OrigData.strPatientID) &&
				m_FamilyNameEdit.Text.Trim().Equals(m_OrigData.strFamilyName) &&
				m_GivenNameEdit.Text.Trim().Equals(m_OrigData.strGivenName) &&
				m_MiddleNameEdit.Text.Trim().Equals(m_OrigData.strMiddleName)))
			{
				Type type = m_oController.GetType();
				// If the controller has no public FindPatient, or the call returns anything other
				// than a java.lang.Boolean true, the edit is not treated as a clash and the checks
				// continue.
				MethodInfo FindPatient = type.GetMethod("FindPatient");
				object retObj = null;
				if(FindPatient != null)
				{
					object[] aobjParams = new Object[2];
					aobjParams[0] = strPatientID;
					aobjParams[1] = strPatientName;
					retObj = FindPatient.Invoke(m_oController, aobjParams);
				}
				// bFound is always true here, so this tests for a Boolean true result.
				if(retObj is java.lang.Boolean && ((java.lang.Boolean)retObj).booleanValue() == bFound)
				{
					bPatientMerge = true;
				}
			}
			// a conflict with a known patient requires the Patient Merge function
			if(bPatientMerge)
			{
				string strLocText = getStringResource("EditingIsNotAllowed") + "\n" + getStringResource("UseMergeFunction");
				MessageBox.Show( this, strLocText, strLocTextWarning, MessageBoxButtons.OK, MessageBoxIcon.Exclamation );
				m_PatientIDEdit.Focus();
				return;
			}
			// change procedure description (optional field, but limited to catalogue description size)
			string strPatientProcedure = m_ProcedureEdit.Text.TrimEnd();
			if( strPatientProcedure.Length > 64 )
			{
                string strLocTextCase = getStringResource("FieldLengthLimit");
                string strTextCase = String.Format(strLocTextCase, getStringResource("ProcedureField"));
				MessageBox.Show( this, strTextCase, strLocTextWarning, MessageBoxButtons.OK, MessageBoxIcon.Warning );
				m_ProcedureEdit.Focus();
				return;

			}
			
			// Reached only when every check passed; m_OK has no DialogResult of its own, so this
			// line is what ends a modally shown dialog with OK.
			this.DialogResult = DialogResult.OK;
        }      

        private void Form_Activated(object sender, System.EventArgs e)
        {
            // Flips the flag on the first activation only; later activations do nothing.
            if( m_bFirstTimeActivation )
            {
                m_bFirstTimeActivation = false;
            }
        }
		
		/// <summary>
		/// Read access to patient ID entry.
		/// </summary>
		public virtual string getPatientID()
		{
			// Trimmed like the validated value, so after OK this returns the text that passed the
			// checks.
			return m_PatientIDEdit.Text.Trim();
		}
		
		public virtual string getFamilyName()
		{
			return m_FamilyNameEdit.Text.Trim();
		}
		public virtual string getGivenName()
		{
			return m_GivenNameEdit.Text.Trim();
		}
		public virtual string getMiddleName()
		{
			return m_MiddleNameEdit.Text.Trim();
		}
		public virtual string getProcedure()
		{
			// TrimEnd matches the procedure check, keeping leading spaces.
			return m_ProcedureEdit.Text.TrimEnd();
		}
	}
	
	/// <summary>
	/// Plain holder for one patient's editable fields; the form copies values out of it and keeps
	/// its own copy of the originals.
	/// </summary>
	public class PatientData
    {
		public String strPatientID;
		public String strFamilyName;
		public String strGivenName;
		public String strMiddleName;
		public String strProcedure;
		public String CharacterSet;
	}
}
