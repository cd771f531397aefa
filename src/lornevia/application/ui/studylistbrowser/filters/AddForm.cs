/*
 * A small fixed tool window with one text box, used to add a value to a controller's list. Add
 * passes the text as typed to the controller's public AddEntryToList, found by reflection, and
 * leaves the window open with the text in place; Cancel closes it through its DialogResult.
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
	/// Summary description for AddForm.
	/// </summary>
	public class AddForm : System.Windows.Forms.Form
    {
        private System.Windows.Forms.TextBox m_NewValue;
        private System.Windows.Forms.Button m_CancelButton;
        private System.Windows.Forms.Button m_AddButton;
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Typed as object since AddEntryToList is found at run time on its actual type.
        /// </summary>
        private System.Object m_oController = null;
    
		public AddForm(System.Object controller, String strTitle)
		{
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
            m_oController = controller;
            // The form starts hidden; the caller decides when to show it.
            Visible = false;
            Text = strTitle;
        }

        private void Add_Click(System.Object sender, System.EventArgs e)
        {
            // Only empty text is skipped; the text is not trimmed, so spaces alone are passed on.
            if (m_NewValue.Text != null && m_NewValue.Text.Length > 0)
            {
                // using reflection to find method, since not available, anymore...
                Type type = m_oController.GetType();
                MethodInfo AddEntryToList = type.GetMethod("AddEntryToList");
                // A controller without a public AddEntryToList makes Add do nothing.
                if (AddEntryToList != null)
                {
                    object[] aobjParams = new Object[1];
                    aobjParams[0] = m_NewValue.Text;
                    AddEntryToList.Invoke(m_oController, aobjParams);
                }
            }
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
			ComponentResourceManager resources = new ComponentResourceManager(typeof(AddForm));
			this.m_NewValue = new System.Windows.Forms.TextBox();
			this.m_CancelButton = new System.Windows.Forms.Button();
			this.m_AddButton = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// m_NewValue
			// 
			this.m_NewValue.AcceptsReturn = true;
			resources.ApplyResources(this.m_NewValue, "m_NewValue");
			this.m_NewValue.Name = "m_NewValue";
			// 
			// m_CancelButton
			// 
			this.m_CancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			resources.ApplyResources(this.m_CancelButton, "m_CancelButton");
			this.m_CancelButton.Name = "m_CancelButton";
			// 
			// m_AddButton
			// 
			resources.ApplyResources(this.m_AddButton, "m_AddButton");
			this.m_AddButton.Name = "m_AddButton";
			this.m_AddButton.Click += new System.EventHandler(this.Add_Click);
			// 
			// AddForm
			// 
			this.AcceptButton = this.m_AddButton;
			this.CancelButton = this.m_CancelButton;
			this.CausesValidation = false;
			resources.ApplyResources(this, "$this");
			this.Controls.Add(this.m_NewValue);
			this.Controls.Add(this.m_CancelButton);
			this.Controls.Add(this.m_AddButton);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "AddForm";
			this.ShowInTaskbar = false;
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
			this.ResumeLayout(false);
			this.PerformLayout();

        }
        #endregion

    }
}
