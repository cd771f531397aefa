/*
 * Windows Forms control with user ID and password boxes, a Login button and a Shutdown button;
 * port, listener and model work is handed to a LoginCore built with this control as its UI, and
 * the core calls back reconfigure. Either button passes the raw entries and an action name to
 * core.setAction, and a false result shows a localized error box. The Login button stays disabled
 * while the trimmed user ID is empty.
 */
using com.ms.vjsharp.cor;
using static com.ms.vjsharp.lang.ObjectImpl;

namespace lornevia.application.ui.login
{
    [JavaInterfaces("2;lornevia/application/ui/login/Login;lornevia/application/ui/login/LoginUI;")]
	public class LoginCLR : System.Windows.Forms.UserControl, Login, LoginUI
	{
		public LoginCLR()
		{
			// klass and fileBase locate the string resources; fileBase is the class name with
			// "Resource" appended.
			klass=getClass(this);
			fileBase=getClass(this).getName()+"Resource";
			components=null;
			logger=lornevia.application.core.utilities.Log.getLogger(this);
			// Controls must exist before the core is built and before updateButtons and reset,
			// which read txtUserID and btnLogin.
			InitializeComponent();
			core=new LoginCore(this);
			updateButtons();
			reset();
		} /*new*/

		private static lornevia.util.LocaleResourceManager getLrmInstance()
		{
            // The one-element static array is both the lock and the holder, so the first caller
            // binds the shared manager and all instances reuse it.
            lock (lrm)
            {
                if (lrm[0] == null)
                    lrm[0] = (lornevia.util.LocaleResourceManager)lornevia.core.ContextBroker.bindToObject("#LocaleResourceManager");
            }

            return lrm[0];
		} /*getLrmInstance*/

		private string getStringResource(string key)
		{
			return getLrmInstance().getStringResource(klass,fileBase,key);
		} /*getStringResource*/

		/// <summary>
		/// The Dispose method calls the Dispose method of each member of the Visual Studio .NET Component Tray. Dispose is the last chance to dispose of anything the component instance needs that's not displayed in the Component Tray. 
		/// </summary>
		[JavaFlags(4)]
		protected override void Dispose(bool disposing)
		{
			// components is set to null in the constructor and not assigned anywhere else here, so
			// this check stops a null dereference.
			if (disposing && components != null)
			{
                components.Dispose();
			}
			base.Dispose(disposing);
		} /*Dispose*/

		[JavaFlags(4)]
		protected override void OnResize(System.EventArgs e)
		{
			base.OnResize(e);
			// Centers the panel; with Height 600 and a panel 200 high, Top becomes 200.
			pnlControls.Top=(this.Height-pnlControls.Height)/2;
			pnlControls.Left=(this.Width-pnlControls.Width)/2;
		} /*OnResize*/

		private void updateButtons()
		{
			// A user ID of spaces only counts as empty, so "  " keeps Login disabled.
			if (txtUserID.Text.Trim().Equals(""))
			{
				btnLogin.Enabled=false;
			} else
			{
				btnLogin.Enabled=true;
			}
		} /*updateButtons*/

		private bool setAction(string action)
		{
			// The entries are passed untrimmed, so the core sees any leading or trailing spaces.
			return core.setAction(txtUserID.Text,txtPassword.Text,action);
		} /*setAction*/

		/// <summary>
		/// The Portal members below only forward to core, which owns the ports and listeners.
		/// </summary>
		public virtual java.util.Iterator ports()
		{
			return core.ports();
		} /*ports*/

		public virtual lornevia.core.Port port(string name)
		{
			return core.port(name);
		} /*port*/

		public virtual void addPort(lornevia.core.Port.Definition defn)
		{
			core.addPort(defn);
		} /*addPort*/

		public virtual bool containsPort(string role)
		{
			return core.containsPort(role);
		} /*containsPort*/

		public virtual void clear()
		{
			core.clear();
		} /*clear*/

		public virtual void addListener(lornevia.core.Portal.Listener listener)
		{
			core.addListener(listener);
		} /*addListener*/

		public virtual void removeListener(lornevia.core.Portal.Listener listener)
		{
			core.removeListener(listener);
		} /*removeListener*/

		public virtual lornevia.data.model.DataSet getModel()
		{
			return core.getModel();
		} /*getModel*/

		public virtual void setModel(lornevia.data.model.DataSet model)
		{
			core.setModel(model);
		} /*setModel*/

		public virtual void reset()
		{
			// Setting txtUserID.Text raises TextChanged, which runs updateButtons again.
			txtUserID.Text="";
			txtPassword.Text="";
		} /*reset*/

		/// <summary>
		/// Shows the model's background image (a file, relative to the program) behind the
		/// controls and clears the entries.
		/// </summary>
		public virtual void reconfigure()
		{
			lornevia.data.model.DataSet model=core.getModel();
			// With no model connected the path is empty, so no image is loaded.
			string file=(model!=null ? model.getStringAt(Login.Model.backgroundImage,0,"") : "");
			if(file.Length>0)
			{
				file=lornevia.application.core.utilities.Locator.getAbsolutePath(file);
				// A missing file, or an empty path, leaves whatever background image was already
				// shown.
				if(System.IO.File.Exists(file))
					this.BackgroundImage=System.Drawing.Image.FromFile(file);
			}
			reset();
			updateButtons();
		} /*reconfigure*/

		/// <summary>
		/// Required method for Designer support - do not modify the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources=new System.ComponentModel.ComponentResourceManager(typeof(LoginCLR));
			this.picBackground=new System.Windows.Forms.PictureBox();
			this.txtUserID=new System.Windows.Forms.TextBox();
			this.txtPassword=new System.Windows.Forms.TextBox();
			this.lblUserID=new System.Windows.Forms.Label();
			this.lblPassword=new System.Windows.Forms.Label();
			this.btnLogin=new System.Windows.Forms.Button();
			this.btnShutdown=new System.Windows.Forms.Button();
			this.pnlControls=new System.Windows.Forms.Panel();
			((System.ComponentModel.ISupportInitialize)(this.picBackground)).BeginInit();
			this.pnlControls.SuspendLayout();
			this.SuspendLayout();
			// 
			// picBackground
			// 
			resources.ApplyResources(this.picBackground,"picBackground");
			this.picBackground.Name="picBackground";
			this.picBackground.TabStop=false;
			// 
			// txtUserID
			// 
			resources.ApplyResources(this.txtUserID,"txtUserID");
			this.txtUserID.Name="txtUserID";
			this.txtUserID.TextChanged+=new System.EventHandler(this.txtUserID_TextChanged);
			// 
			// txtPassword
			// 
			resources.ApplyResources(this.txtPassword,"txtPassword");
			this.txtPassword.Name="txtPassword";
			// 
			// lblUserID
			// 
			this.lblUserID.BackColor=System.Drawing.Color.Transparent;
			resources.ApplyResources(this.lblUserID,"lblUserID");
			this.lblUserID.Name="lblUserID";
			// 
			// lblPassword
			// 
			this.lblPassword.BackColor=System.Drawing.Color.Transparent;
			resources.ApplyResources(this.lblPassword,"lblPassword");
			this.lblPassword.Name="lblPassword";
	
			// 
			// btnLogin
			// 
			resources.ApplyResources(this.btnLogin,"btnLogin");
			this.btnLogin.Name="btnLogin";
			this.btnLogin.Click+=new System.EventHandler(this.btnLogin_Click);
			// 
			// btnShutdown
			// 
			resources.ApplyResources(this.btnShutdown,"btnShutdown");
			this.btnShutdown.Name="btnShutdown";
			this.btnShutdown.Click+=new System.EventHandler(this.btnShutdown_Click);
			// 
			// pnlControls
			// 
			this.pnlControls.BorderStyle=System.Windows.Forms.BorderStyle.FixedSingle;
			this.pnlControls.Controls.Add(this.txtUserID);
			this.pnlControls.Controls.Add(this.txtPassword);
			this.pnlControls.Controls.Add(this.lblUserID);
			this.pnlControls.Controls.Add(this.lblPassword);
			this.pnlControls.Controls.Add(this.btnShutdown);
			this.pnlControls.Controls.Add(this.btnLogin);
			resources.ApplyResources(this.pnlControls,"pnlControls");
			this.pnlControls.Name="pnlControls";
			// 
			// LoginCLR
			// 
			this.Controls.Add(this.pnlControls);
			this.Controls.Add(this.picBackground);
			this.Name="LoginCLR";
			resources.ApplyResources(this,"$this");
			((System.ComponentModel.ISupportInitialize)(this.picBackground)).EndInit();
			this.pnlControls.ResumeLayout(false);
			this.pnlControls.PerformLayout();
			this.ResumeLayout(false);
		} /*InitializeComponent*/

		private void txtUserID_TextChanged(object sender, System.EventArgs e)
		{
			updateButtons();
		} /*txtUserID_TextChanged*/

		private void btnLogin_Click(object sender, System.EventArgs e)
		{
			// setAction returns false when the user is refused, no authentication service is
			// connected, or the check throws; the entries stay in place.
			if(!setAction(Login.Model.loginMoniker))
			{
				string msg=getStringResource("IncorrectLoginInfo");
				string title=getStringResource("LoginError");
				System.Windows.Forms.MessageBox.Show(msg,title);
			}
		} /*btnLogin_Click*/

		private void btnShutdown_Click(object sender, System.EventArgs e)
		{
			
			// Shutdown needs accepted credentials too, and reuses the login-failure message under
			// a different title.
			if(!setAction(Login.Model.shutdownMoniker))
			{
				string msg=getStringResource("IncorrectLoginInfo");
				string title=getStringResource("ShutdownError");
				System.Windows.Forms.MessageBox.Show(msg,title);
			}
		} /*btnShutdown_Click*/

        /// <summary>
        /// Creates a new generic "MemberwiseClone" that is the same type as the calling object
        /// </summary>
        public virtual new object MemberwiseClone()
        {
            clone(this);
            return base.MemberwiseClone();
        } /*MemberwiseClone*/

        [JavaFlags(4)]
        private System.Windows.Forms.PictureBox picBackground;
	    [JavaFlags(4)]
	    private System.Windows.Forms.TextBox txtUserID;
	    [JavaFlags(4)]
	    private System.Windows.Forms.TextBox txtPassword;
	    [JavaFlags(4)]
	    private System.Windows.Forms.Label lblUserID;
	    [JavaFlags(4)]
	    private System.Windows.Forms.Label lblPassword;
	    [JavaFlags(4)]
	    private System.Windows.Forms.Button btnLogin;
	    [JavaFlags(4)]
	    private System.Windows.Forms.Button btnShutdown;
	    /// <summary>
	    /// Set once in the constructor; every Portal call and action goes through it.
	    /// </summary>
	    readonly private LoginCore core;
	    [JavaFlags(4)]
	    private System.Windows.Forms.Panel pnlControls;
	    readonly private lornevia.application.core.interfaces.Logger logger;
	    [JavaFlags(8)]
	    private static lornevia.util.LocaleResourceManager[] lrm = new lornevia.util.LocaleResourceManager[1];
	    private java.lang.Class klass;
	    private string fileBase;
	    [JavaFlags(128)]
	    private System.ComponentModel.Container components;
	} /*LoginCLR*/
}
