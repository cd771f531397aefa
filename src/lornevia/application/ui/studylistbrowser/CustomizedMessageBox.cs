using System;
using System.ComponentModel;
using System.Windows.Forms;
using Microsoft.Win32;
using System.Runtime.InteropServices;

using lornevia.core;
using lornevia.c4;
using lornevia.c4.utilities;

namespace lornevia.application.ui.studylistbrowser
{
	/// <summary>
	/// Summary description for CustomizedMessageBox.
	/// </summary>
	public class CustomizedMessageBox : System.Windows.Forms.Form
	{
		[DllImport("USER32")] static extern int GetForegroundWindow();

		public CustomizedMessageBox()
		{
			InitializeComponent();

			// The caption stays empty unless an application object bound in the context broker is
			// a Product.
			string strProductName = "";
			// get the name of the starter
			if( ContextBroker.isBound("@Application.Application") )
			{
				object ObjProduct = ContextBroker.bindToObject("@Application.Application");
                if (ObjProduct is Product)
                {
                    Product product = (Product)ObjProduct;
                    // This cast throws if the product information does not resolve to an
                    // Information object.
                    Information p_Information = (Information)
                        Result.resolve(product.getInformation());
                    strProductName = Result.resolveAsString(p_Information.getProductName());
                }
				
			}
			Text = strProductName;
		}

		/// <summary>
		/// retruns the text constcuted from the messages of the wrtten messages
		/// </summary>
		public virtual string getLabel() 
		{
			return(m_Label.Text);
		}

		/// <summary>
		/// sets the text constcuted from the messages of the wrtten messages
		/// </summary>
		public virtual void setLabel(string value)
		{
			// Available width is the form width minus the label's left edge and a margin of 5
			// pixels.
			int iWidth = Width - m_Label.Left - 5;
			m_Label.Text = value;
			int iNewWidth = m_Label.Width;
			// The form only grows, never shrinks. For example, with a form width of 400, label
			// left 60 and a new label width of 400, the available width is 335, so the form widens
			// by 65 to 465.
			if( iNewWidth > iWidth )
			{
				Width += iNewWidth - iWidth;
			}
		}

		/// <summary>
		/// Shows a CustomizedMessageBox box with message strMessage and this method
		/// does not return until the user clicks Yes, No, Yes to all or No to all
		/// </summary>
		/// <param name="strMessage">a textual message to display</param>
		/// <returns>One of the DialogResult constants of the Windows.Forms
		/// namespace</returns>
		public static DialogResult Show(String strMessage)
		{
			// A new dialog is built for each call and is not disposed once it closes.
			CustomizedMessageBox MessageBox = new CustomizedMessageBox();
			MessageBox.setLabel(strMessage);
			// The buttons map to Yes, No, OK (yes to all) and Cancel (no to all); callers must
			// read OK and Cancel as the "to all" answers, and Esc or closing the window gives
			// Cancel.
			return MessageBox.ShowDialog();
		}


		#region Protected Methods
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
		#endregion

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CustomizedMessageBox));
			this.m_NoAll = new System.Windows.Forms.Button();
			this.m_No = new System.Windows.Forms.Button();
			this.m_YesAll = new System.Windows.Forms.Button();
			this.m_Yes = new System.Windows.Forms.Button();
			this.m_Label = new System.Windows.Forms.Label();
			this.m_PictureBox = new System.Windows.Forms.PictureBox();
			((System.ComponentModel.ISupportInitialize)(this.m_PictureBox)).BeginInit();
			this.SuspendLayout();
			// 
			// m_NoAll
			// 
			resources.ApplyResources(this.m_NoAll, "m_NoAll");
			this.m_NoAll.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.m_NoAll.Name = "m_NoAll";
			// 
			// m_No
			// 
			resources.ApplyResources(this.m_No, "m_No");
			this.m_No.DialogResult = System.Windows.Forms.DialogResult.No;
			this.m_No.Name = "m_No";
			// 
			// m_YesAll
			// 
			resources.ApplyResources(this.m_YesAll, "m_YesAll");
			this.m_YesAll.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.m_YesAll.Name = "m_YesAll";
			// 
			// m_Yes
			// 
			resources.ApplyResources(this.m_Yes, "m_Yes");
			this.m_Yes.DialogResult = System.Windows.Forms.DialogResult.Yes;
			this.m_Yes.Name = "m_Yes";
			// 
			// m_Label
			// 
			resources.ApplyResources(this.m_Label, "m_Label");
			this.m_Label.Name = "m_Label";
			// 
			// m_PictureBox
			// 
			resources.ApplyResources(this.m_PictureBox, "m_PictureBox");
			this.m_PictureBox.Name = "m_PictureBox";
			this.m_PictureBox.TabStop = false;
			// 
			// CustomizedMessageBox
			// 
			this.AcceptButton = this.m_No;
			resources.ApplyResources(this, "$this");
			this.CancelButton = this.m_NoAll;
			this.Controls.Add(this.m_NoAll);
			this.Controls.Add(this.m_No);
			this.Controls.Add(this.m_YesAll);
			this.Controls.Add(this.m_Yes);
			this.Controls.Add(this.m_Label);
			this.Controls.Add(this.m_PictureBox);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MinimizeBox = false;
			this.Name = "CustomizedMessageBox";
			this.ShowInTaskbar = false;
			((System.ComponentModel.ISupportInitialize)(this.m_PictureBox)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion
		#region attributes
		/// <summary>
		/// The "NoAll" button
		/// </summary>
		private System.Windows.Forms.Button m_NoAll;
		/// <summary>
		/// The "No" button
		/// </summary>
		private System.Windows.Forms.Button m_No;
		/// <summary>
		/// The "YesAll" button
		/// </summary>
		private System.Windows.Forms.Button m_YesAll;
		/// <summary>
		/// The "Yes" button
		/// </summary>
		private System.Windows.Forms.Button m_Yes;
		/// <summary>
		/// The unique label containing the complete message
		/// </summary>
		private System.Windows.Forms.Label m_Label;
		/// <summary>
		/// The warning picture box
		/// </summary>
		private System.Windows.Forms.PictureBox m_PictureBox;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		#endregion
	}
}
