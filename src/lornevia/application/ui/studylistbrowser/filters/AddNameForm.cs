/*
 * Collects a last name and an optional first name and hands them, joined as "Last, First", to the
 * controller's public AddEntryToList through reflection. The first-name box is enabled only while
 * the last-name box has text, kept in step by the TextChanged handler, so a first name alone can
 * never be sent. Add leaves the window open for further entries; Cancel closes it through its
 * DialogResult.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Reflection;
using System.Resources;

using java = com.ms.vjsharp;
namespace lornevia.application.ui.studylistbrowser.filters
{
	/// <summary>
	/// Summary description for AddNameForm.
	/// </summary>
	public class AddNameForm : System.Windows.Forms.Form
    {
        private System.Windows.Forms.TextBox m_FirstName;
        private System.Windows.Forms.TextBox m_LastName;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button m_CancelButton;
        private System.Windows.Forms.Button m_AddButton;
        private System.ComponentModel.IContainer components;

        private System.Object m_oController = null;

        public AddNameForm(System.Object controller, String strTitle)
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
            // Sets the starting state here because the resources apply the last-name text before
            // the TextChanged handler is attached.
            m_FirstName.Enabled = m_LastName.Text.Length > 0;
            m_oController = controller;
            Visible = false;
            Text = strTitle;
        }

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
			ComponentResourceManager resources = new ComponentResourceManager(typeof(AddNameForm));
			this.m_FirstName = new System.Windows.Forms.TextBox();
			this.m_LastName = new System.Windows.Forms.TextBox();
			this.label2 = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			this.m_CancelButton = new System.Windows.Forms.Button();
			this.m_AddButton = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// m_FirstName
			// 
			resources.ApplyResources(this.m_FirstName, "m_FirstName");
			this.m_FirstName.Name = "m_FirstName";
			// 
			// m_LastName
			// 
			this.m_LastName.AcceptsReturn = true;
			resources.ApplyResources(this.m_LastName, "m_LastName");
			this.m_LastName.Name = "m_LastName";
			this.m_LastName.TextChanged += new System.EventHandler(this.m_LastName_TextChanged);
			// 
			// label2
			// 
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// m_CancelButton
			// 
			resources.ApplyResources(this.m_CancelButton, "m_CancelButton");
			this.m_CancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.m_CancelButton.Name = "m_CancelButton";
			// 
			// m_AddButton
			// 
			resources.ApplyResources(this.m_AddButton, "m_AddButton");
			this.m_AddButton.Name = "m_AddButton";
			this.m_AddButton.Click += new System.EventHandler(this.m_AddButton_Click);
			// 
			// AddNameForm
			// 
			this.AcceptButton = this.m_AddButton;
			resources.ApplyResources(this, "$this");
			this.CancelButton = this.m_CancelButton;
			this.CausesValidation = false;
			this.Controls.Add(this.m_FirstName);
			this.Controls.Add(this.m_LastName);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.m_CancelButton);
			this.Controls.Add(this.m_AddButton);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "AddNameForm";
			this.ShowInTaskbar = false;
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
			this.ResumeLayout(false);
			this.PerformLayout();

        }
        #endregion

        private void m_AddButton_Click(object sender, System.EventArgs e)
        {
            string strValue = null;
            // Example: Smith and John give "Smith, John"; Smith with an empty first name gives
            // "Smith"; an empty last name leaves strValue null and nothing is sent.
            if (m_LastName.Text != null && m_LastName.Text.Length > 0)
            {
                strValue = m_LastName.Text;
            }
            // Checking Enabled means text left in a disabled first-name box is ignored.
            if (m_FirstName.Enabled && m_FirstName.Text != null && m_FirstName.Text.Length > 0)
            {
                strValue = strValue + ", " + m_FirstName.Text;
            }
            if (strValue != null)
            {
                // using reflection to find method, since not available, anymore...
                Type type = m_oController.GetType();
                // Without a public AddEntryToList on the controller, nothing happens.
                MethodInfo AddEntryToList = type.GetMethod("AddEntryToList");
                if (AddEntryToList != null)
                {
                    object[] aobjParams = new Object[1];
                    aobjParams[0] = strValue;
                    AddEntryToList.Invoke(m_oController, aobjParams);
                }
            }
        }

        private void m_LastName_TextChanged(object sender, System.EventArgs e)
        {
            // Emptying the last name disables the first-name box but keeps its text.
            if (m_LastName.Text.Length == 0)
            {
                m_FirstName.Enabled = false;
            }
            else
            {
                m_FirstName.Enabled = true;
            }
        }
   }
}
