/*
 * Lays out a user control of colour-setting widgets: two check boxes checked by default, buttons,
 * label swatches and a colour dialog. InitializeComponent creates each control and applies its
 * text and layout from the class's resources. The dialog opens fully expanded, allows any colour
 * and starts at the system Info colour.
 */
namespace lornevia.application.ui.studylistbrowser
{
	/// <summary>
	/// Summary description for ColorUserControl.
	/// </summary>
	public class ColorUserControl : System.Windows.Forms.UserControl
	{
		private System.Windows.Forms.CheckBox m_SortedColCB;
		private System.Windows.Forms.Button m_SortedColBtn;
		private System.Windows.Forms.Label m_SortedColBmp;
		/// <summary>
		/// ColorDialog is a component rather than a Control, so it is created but never added to
		/// Controls.
		/// </summary>
		private System.Windows.Forms.ColorDialog m_ColorDialog;
		private System.Windows.Forms.Label m_Label4;
		private System.Windows.Forms.Button m_PriorsBtn;
		private System.Windows.Forms.Label m_PriorsBmp;
		private System.Windows.Forms.Label m_Label3;
		private System.Windows.Forms.Button m_Default;
		private System.Windows.Forms.Button m_ShadeBtn;
		private System.Windows.Forms.Label m_ShadeBmp;
		private System.Windows.Forms.Label m_Label2;
		private System.Windows.Forms.Label m_ColorBmp;
		private System.Windows.Forms.CheckBox m_ShadingCB;
		private System.Windows.Forms.Button m_ColorBtn;
		private System.Windows.Forms.Label m_Label1;
	
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
        
		public ColorUserControl()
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
			if( disposing && components != null )
				components.Dispose();
			base.Dispose( disposing );
		}
		#region Windows Form Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ColorUserControl));
			this.m_SortedColCB = new System.Windows.Forms.CheckBox();
			this.m_SortedColBtn = new System.Windows.Forms.Button();
			this.m_SortedColBmp = new System.Windows.Forms.Label();
			this.m_ColorDialog = new System.Windows.Forms.ColorDialog();
			this.m_Label4 = new System.Windows.Forms.Label();
			this.m_PriorsBtn = new System.Windows.Forms.Button();
			this.m_PriorsBmp = new System.Windows.Forms.Label();
			this.m_Label3 = new System.Windows.Forms.Label();
			this.m_Default = new System.Windows.Forms.Button();
			this.m_ShadeBtn = new System.Windows.Forms.Button();
			this.m_ShadeBmp = new System.Windows.Forms.Label();
			this.m_Label2 = new System.Windows.Forms.Label();
			this.m_ColorBmp = new System.Windows.Forms.Label();
			this.m_ShadingCB = new System.Windows.Forms.CheckBox();
			this.m_ColorBtn = new System.Windows.Forms.Button();
			this.m_Label1 = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// m_SortedColCB
			// 
			this.m_SortedColCB.Checked = true;
			this.m_SortedColCB.CheckState = System.Windows.Forms.CheckState.Checked;
			resources.ApplyResources(this.m_SortedColCB, "m_SortedColCB");
			this.m_SortedColCB.Name = "m_SortedColCB";
			// 
			// m_SortedColBtn
			// 
			resources.ApplyResources(this.m_SortedColBtn, "m_SortedColBtn");
			this.m_SortedColBtn.Name = "m_SortedColBtn";
			// 
			// m_SortedColBmp
			// 
			resources.ApplyResources(this.m_SortedColBmp, "m_SortedColBmp");
			this.m_SortedColBmp.Name = "m_SortedColBmp";
			// 
			// m_ColorDialog
			// 
			this.m_ColorDialog.AnyColor = true;
			this.m_ColorDialog.Color = System.Drawing.SystemColors.Info;
			this.m_ColorDialog.FullOpen = true;
			// 
			// m_Label4
			// 
			resources.ApplyResources(this.m_Label4, "m_Label4");
			this.m_Label4.Name = "m_Label4";
			// 
			// m_PriorsBtn
			// 
			resources.ApplyResources(this.m_PriorsBtn, "m_PriorsBtn");
			this.m_PriorsBtn.Name = "m_PriorsBtn";
			// 
			// m_PriorsBmp
			// 
			resources.ApplyResources(this.m_PriorsBmp, "m_PriorsBmp");
			this.m_PriorsBmp.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.m_PriorsBmp.Name = "m_PriorsBmp";
			// 
			// m_Label3
			// 
			resources.ApplyResources(this.m_Label3, "m_Label3");
			this.m_Label3.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.m_Label3.Name = "m_Label3";
			// 
			// m_Default
			// 
			resources.ApplyResources(this.m_Default, "m_Default");
			this.m_Default.Name = "m_Default";
			// 
			// m_ShadeBtn
			// 
			resources.ApplyResources(this.m_ShadeBtn, "m_ShadeBtn");
			this.m_ShadeBtn.Name = "m_ShadeBtn";
			// 
			// m_ShadeBmp
			// 
			resources.ApplyResources(this.m_ShadeBmp, "m_ShadeBmp");
			this.m_ShadeBmp.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.m_ShadeBmp.Name = "m_ShadeBmp";
			// 
			// m_Label2
			// 
			resources.ApplyResources(this.m_Label2, "m_Label2");
			this.m_Label2.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.m_Label2.Name = "m_Label2";
			// 
			// m_ColorBmp
			// 
			resources.ApplyResources(this.m_ColorBmp, "m_ColorBmp");
			this.m_ColorBmp.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.m_ColorBmp.Name = "m_ColorBmp";
			// 
			// m_ShadingCB
			// 
			this.m_ShadingCB.Checked = true;
			this.m_ShadingCB.CheckState = System.Windows.Forms.CheckState.Checked;
			resources.ApplyResources(this.m_ShadingCB, "m_ShadingCB");
			this.m_ShadingCB.Name = "m_ShadingCB";
			// 
			// m_ColorBtn
			// 
			resources.ApplyResources(this.m_ColorBtn, "m_ColorBtn");
			this.m_ColorBtn.Name = "m_ColorBtn";
			// 
			// m_Label1
			// 
			resources.ApplyResources(this.m_Label1, "m_Label1");
			this.m_Label1.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.m_Label1.Name = "m_Label1";
			// 
			// ColorUserControl
			// 
			this.Controls.Add(this.m_SortedColBtn);
			this.Controls.Add(this.m_SortedColBmp);
			this.Controls.Add(this.m_Label4);
			this.Controls.Add(this.m_PriorsBtn);
			this.Controls.Add(this.m_PriorsBmp);
			this.Controls.Add(this.m_Label3);
			this.Controls.Add(this.m_Default);
			this.Controls.Add(this.m_ShadeBtn);
			this.Controls.Add(this.m_ShadeBmp);
			this.Controls.Add(this.m_Label2);
			this.Controls.Add(this.m_ColorBmp);
			this.Controls.Add(this.m_ShadingCB);
			this.Controls.Add(this.m_ColorBtn);
			this.Controls.Add(this.m_Label1);
			this.Controls.Add(this.m_SortedColCB);
			this.Name = "ColorUserControl";
			resources.ApplyResources(this, "$this");
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion
	}
}
