namespace lornevia.application.ui.studylistbrowser
{
	/// <summary>
	/// Summary description for CancelLongTermForm.
	/// </summary>
	public class CancelLongTermForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label m_Label;
		private System.Windows.Forms.Button m_Cancel;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Button button1;
	
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// A small fixed tool window with no taskbar entry. Both buttons return Cancel, so whoever
		/// shows it gets Cancel from either one.
		/// </summary>
		public CancelLongTermForm()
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CancelLongTermForm));
			this.m_Label = new System.Windows.Forms.Label();
			this.m_Cancel = new System.Windows.Forms.Button();
			this.label1 = new System.Windows.Forms.Label();
			this.button1 = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// m_Label
			// 
			resources.ApplyResources(this.m_Label, "m_Label");
			this.m_Label.Name = "m_Label";
			// 
			// m_Cancel
			// 
			this.m_Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			resources.ApplyResources(this.m_Cancel, "m_Cancel");
			this.m_Cancel.Name = "m_Cancel";
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// button1
			// 
			this.button1.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			resources.ApplyResources(this.button1, "button1");
			this.button1.Name = "button1";
			// 
			// CancelLongTermForm
			// 
			resources.ApplyResources(this, "$this");
			this.Controls.Add(this.label1);
			this.Controls.Add(this.button1);
			this.Controls.Add(this.m_Label);
			this.Controls.Add(this.m_Cancel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.Name = "CancelLongTermForm";
			this.ShowInTaskbar = false;
			this.ResumeLayout(false);

		}
		#endregion
      
		
	}
}
