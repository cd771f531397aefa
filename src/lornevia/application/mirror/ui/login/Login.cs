using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Imaging;

using lornevia.core;
using lornevia.util;
using lornevia.application.core.utilities;
using lornevia.application.core.interfaces;
using lornevia.data.model;

using lornevia.c4;
using lornevia.c4.services;
using lornevia.c4.utilities;

namespace lornevia.application.mirror.ui.login
{

//******************************************************************************************
// Login Component Interface
//******************************************************************************************
/// <jdoc name="Login.interface" version="1.5.0">
///     <abstract/>
///     <channels>
///        <port name="#Model" provider='true'>
///           <receives name="Model"/>
///        </port>
///        <port name="#Host" provider='false'>
///           <expects name="Host"/>
///        </port>
///     </channels>
///     <interface type="lornevia.application.mirror.ui.login.LoginCLR">
///        <constructor/>
///     </interface>
/// </jdoc>
//******************************************************************************************
/// <summary>
/// A loginCLR component.
/// </summary>
public interface Login : lornevia.core.Actor, lornevia.core.Portal, lornevia.core.Viewable
{
    // Interface ports.

    public const string MODEL = "#ModelPort";
    public const string HOST  = "#HostPort";

    // Component support classes.

    /// <jdoc name="Login.Model" version="1.5.0">
    ///   <abstract/>
    ///   <fields>
    ///     <field name="loginMoniker">
    ///       <abstract>
    ///         'Login' action moniker.
    ///       </abstract>
    ///     </field>
    ///     <field name="shutdownMoniker">
    ///       <abstract>
    ///         'Shutdown' action moniker.
    ///       </abstract>
    ///     </field>
    ///   </fields>
    /// </jdoc>
    public sealed class Model
    {
        // Model domain tags.
        public static readonly int backgroundImage = Login.Infoset.tag("backgroundImage");
        public static readonly int logoImage = Login.Infoset.tag("logoImage");
        public static readonly int action = Login.Infoset.tag("action");
        public static readonly int userID = Login.Infoset.tag("userID");
        public static readonly int accessToken = Login.Infoset.tag("accessToken");

        // Action monikers.
        public const string loginMoniker    = "login";
        public const string shutdownMoniker = "shutdown";

        // Component model and its accessors.
        private static readonly DataSet _template = Preference.getTemplate(Login.Infoset.klass(), "Login.template", "Login.graft", "login.xml");
        /// <summary>
        /// Hands out a copy so that callers completing or editing the result never alter the shared
        /// template held in _template.
        /// </summary>
        public static DataSet template() { return (DataSet)_template.copy(); }
    }

    /// <jdoc name="Login.Infoset" version="1.5.0">
    ///   <abstract/>
    ///   <fields>
    ///     <field name="prefix">
    ///       <abstract>
    ///         Infoset prefix.
    ///       </abstract>
    ///     </field>
    ///   </fields>
    /// </jdoc>
    public sealed class Infoset
    {
        // Infoset prefix.
        public const string prefix = "login";

        // Infoset class.
        public static java.lang.Class klass() { return java.lang.Class.FromType(typeof(Login.Infoset)); }

        // Infoset definition: the one of the application's login (prefix "login"), which both logins' models share.
        public static readonly lornevia.data.model.Infoset instance = lornevia.application.ui.login.Login.Infoset.instance;

        // Infoset initialization.
        public static void init()
        {
        }

        // Infoset accessors.
        public static int tag(string name) { return instance.getAttributeDefinition(name).getTag(); }

    }
}

//******************************************************************************************
// Login Component Implementation
//******************************************************************************************
/// <jdoc name="LoginCLR" version="1.5.0">
///     <abstract/>
///     <interface type="lornevia.application.mirror.ui.login.Login">
///        <props/>
///     </interface>
/// </jdoc>
/// <summary>
/// A login UI control.
/// </summary>
public class LoginCLR : System.Windows.Forms.UserControl, Login, LoginUI
{
    /// <summary>
    /// All port and model handling is delegated to this core. The control itself only holds the
    /// text boxes and buttons.
    /// </summary>
    private readonly LoginCore core;

    private readonly lornevia.application.core.interfaces.Logger logger;

    public LoginCLR()
    {
        logger = Log.getLogger(this);

        // initialize the GUI control and the Core
        InitializeComponent();
        // The core is created after InitializeComponent, so every control exists before the core
        // or any of its listeners can call back into the UI.
        core = new LoginCore(this);

        // This reads txtUserID, so it has to follow InitializeComponent. It sets the Login
        // button's initial enabled state.
        updateButtons();

        reset();
    }

    /// <summary>
    /// A one-element array serves both as the lazy holder and as the lock object. The lock object
    /// stays the same even while lrm[0] is still null.
    /// </summary>
    private static LocaleResourceManager[] lrm = new LocaleResourceManager[1];

    private static LocaleResourceManager getLrmInstance()
    {
        // This is double-checked binding. The outer test skips the lock once the manager is bound,
        // and the inner test stops two threads from both binding it.
        if (lrm[0] == null)
            lock (lrm)
                if (lrm[0] == null)
                    lrm[0] = (LocaleResourceManager)lornevia.core.ContextBroker.bindToObject("#LocaleResourceManager");
        return lrm[0];
    }

    private string getStringResource(string key)
    {

        // Strings are looked up in this assembly under the UIloginRes base name, so every key
        // passed here must exist in that resource set.
        return getLrmInstance().getStringResource(global::System.Reflection.Assembly.GetExecutingAssembly(), "lornevia.application.mirror.ui.login.resources.UIloginRes", key);
    }

    #region Windows Forms Designer generated code

    private System.Windows.Forms.TextBox txtUserID;
    private System.Windows.Forms.TextBox txtPassword;
    private System.Windows.Forms.Label lblUserID;
    private System.Windows.Forms.Label lblPassword;
    private System.Windows.Forms.Button btnLogin;
    private System.Windows.Forms.Button btnShutdown;
    private System.Windows.Forms.Panel pnlControls;
    private System.Windows.Forms.PictureBox mergeLogoPictureBox;
    private System.Windows.Forms.PictureBox splashPicBox;
    private System.ComponentModel.Container components = null;

    /// <summary> 
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (disposing && components != null)
        {
            components.Dispose();
        }

        base.Dispose(disposing);
    }

    /// <summary> 
    /// Required method for Designer support - do not modify 
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LoginCLR));
        this.txtUserID = new System.Windows.Forms.TextBox();
        this.txtPassword = new System.Windows.Forms.TextBox();
        this.lblUserID = new System.Windows.Forms.Label();
        this.lblPassword = new System.Windows.Forms.Label();
        this.btnLogin = new System.Windows.Forms.Button();
        this.btnShutdown = new System.Windows.Forms.Button();
        this.pnlControls = new System.Windows.Forms.Panel();
        this.mergeLogoPictureBox = new System.Windows.Forms.PictureBox();
        this.splashPicBox = new System.Windows.Forms.PictureBox();
        this.pnlControls.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)(this.mergeLogoPictureBox)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.splashPicBox)).BeginInit();
        this.SuspendLayout();
        // 
        // txtUserID
        // 
        resources.ApplyResources(this.txtUserID, "txtUserID");
        this.txtUserID.Name = "txtUserID";
        this.txtUserID.TextChanged += new System.EventHandler(this.txtUserID_TextChanged);
        // 
        // txtPassword
        // 
        resources.ApplyResources(this.txtPassword, "txtPassword");
        this.txtPassword.Name = "txtPassword";
        this.txtPassword.UseSystemPasswordChar = true;
        // 
        // lblUserID
        // 
        this.lblUserID.BackColor = System.Drawing.Color.Transparent;
        resources.ApplyResources(this.lblUserID, "lblUserID");
        this.lblUserID.ForeColor = System.Drawing.Color.White;
        this.lblUserID.Name = "lblUserID";
        // 
        // lblPassword
        // 
        this.lblPassword.BackColor = System.Drawing.Color.Transparent;
        resources.ApplyResources(this.lblPassword, "lblPassword");
        this.lblPassword.ForeColor = System.Drawing.Color.White;
        this.lblPassword.Name = "lblPassword";
        // 
        // btnLogin
        // 
        resources.ApplyResources(this.btnLogin, "btnLogin");
        this.btnLogin.ForeColor = System.Drawing.Color.White;
        this.btnLogin.Name = "btnLogin";
        this.btnLogin.Click += new System.EventHandler(this.btnLogin_Click);
        // 
        // btnShutdown
        // 
        resources.ApplyResources(this.btnShutdown, "btnShutdown");
        this.btnShutdown.ForeColor = System.Drawing.Color.White;
        this.btnShutdown.Name = "btnShutdown";
        this.btnShutdown.Click += new System.EventHandler(this.btnShutdown_Click);
        // 
        // pnlControls
        // 
        this.pnlControls.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
        this.pnlControls.Controls.Add(this.txtUserID);
        this.pnlControls.Controls.Add(this.txtPassword);
        this.pnlControls.Controls.Add(this.lblUserID);
        this.pnlControls.Controls.Add(this.lblPassword);
        this.pnlControls.Controls.Add(this.btnShutdown);
        this.pnlControls.Controls.Add(this.btnLogin);
        resources.ApplyResources(this.pnlControls, "pnlControls");
        this.pnlControls.Name = "pnlControls";
        // 
        // mergeLogoPictureBox
        // 
        resources.ApplyResources(this.mergeLogoPictureBox, "mergeLogoPictureBox");
        this.mergeLogoPictureBox.Name = "mergeLogoPictureBox";
        this.mergeLogoPictureBox.TabStop = false;
        // 
        // splashPicBox
        // 
        resources.ApplyResources(this.splashPicBox, "splashPicBox");
        this.splashPicBox.Name = "splashPicBox";
        this.splashPicBox.TabStop = false;
        // 
        // LoginCLR
        // 
        this.BackColor = System.Drawing.Color.FromArgb(0, 63, 91);
        this.Controls.Add(this.splashPicBox);
        this.Controls.Add(this.mergeLogoPictureBox);
        this.Controls.Add(this.pnlControls);
        this.Name = "LoginCLR";
        resources.ApplyResources(this, "$this");
        this.pnlControls.ResumeLayout(false);
        this.pnlControls.PerformLayout();
        ((System.ComponentModel.ISupportInitialize)(this.mergeLogoPictureBox)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.splashPicBox)).EndInit();
        this.ResumeLayout(false);
        this.PerformLayout();

    }
    #endregion

    protected override void OnResize(System.EventArgs e)
    {
        base.OnResize(e);
        // The panel is kept to the right of the splash image with a 10 px gap. For example, a
        // splash image at X=20 that is 300 wide puts the panel's Left at 330, with its Top aligned
        // to the image.
        this.pnlControls.Top = this.splashPicBox.Location.Y;
        this.pnlControls.Left = splashPicBox.Location.X + splashPicBox.Width + 10;
    }

    private void txtUserID_TextChanged(object sender, System.EventArgs e)
    {
        updateButtons();
    }

    private void btnLogin_Click(object sender, System.EventArgs e)
    {
        // A false result from the core means the action was refused. Both buttons show the same
        // IncorrectLoginInfo text and differ only in the caption.
        if (!setAction("login"))
        {
            string message = getStringResource("IncorrectLoginInfo");
            string caption = getStringResource("LoginError");
            System.Windows.Forms.MessageBox.Show(message, caption);
        }
    }

    private void btnShutdown_Click(object sender, System.EventArgs e)
    {
        if (!setAction("shutdown"))
        {
            string message = getStringResource("IncorrectLoginInfo");
            string caption = getStringResource("ShutdownError");
            System.Windows.Forms.MessageBox.Show(message, caption);
        }
    }
    private void updateButtons()
    {
        // An ID made only of whitespace counts as empty and keeps Login disabled. Shutdown is
        // never disabled here.
        if (this.txtUserID.Text.Trim().Equals(""))
            this.btnLogin.Enabled = false;
        else
            this.btnLogin.Enabled = true;
    }

    private bool setAction(string action)
    {
        // The raw text is passed untrimmed. Surrounding spaces in the ID or password reach the
        // core unchanged, even though updateButtons trims the ID.
        return core.setAction(txtUserID.Text, txtPassword.Text, action);
    }

    /// <summary>
    /// The Portal and model members below forward unchanged to the core.
    /// </summary>
    public virtual java.util.Iterator ports()
    {
        return core.ports();
    }

    public virtual Port port(string name)
    {
        return core.port(name);
    }

    public virtual void addPort(Port.Definition defn)
    {
        core.addPort(defn);
    }

    public virtual bool containsPort(string role)
    {
        return core.containsPort(role);
    }

    public virtual void clear()
    {
        core.clear();
    }

    public virtual void addListener(Portal.Listener listener)
    {
        core.addListener(listener);
    }

    public virtual void removeListener(Portal.Listener listener)
    {
        core.removeListener(listener);
    }

    public virtual DataSet getModel()
    {
        return core.getModel();
    }

    public virtual void setModel(DataSet model)
    {
        core.setModel(model);
    }

    /// <summary>
    /// Shows the background and logo images that the model names (resource paths); with no model
    /// or no name the picture stays empty.
    /// </summary>
    public virtual void reconfigure()
    {
        DataSet model = getModel();
        this.splashPicBox.Image = getImage(model, Login.Model.backgroundImage);
        this.mergeLogoPictureBox.Image = getImage(model, Login.Model.logoImage);
        OnResize(System.EventArgs.Empty);
    }

    private Image getImage(DataSet model, int tag)
    {
        string path = (model == null) ? null : model.getStringAt(tag, 0, null);
        if (path == null || path.Equals(""))
            return null;
        return (Image)lornevia.application.mirror.imaging.utilities.UiUtils.getImageFromResource(path);
    }

    public virtual void reset()
    {
        // Clearing txtUserID raises TextChanged, which in turn disables the Login button through
        // updateButtons.
        this.txtUserID.Text = "";
        this.txtPassword.Text = "";
    }
}

//******************************************************************************************
// Login Core Implementation
//******************************************************************************************
/// <jdoc name="LoginCore" version="1.5.0">
///     <abstract/>
///     <interface type="lornevia.application.mirror.ui.login.Login">
///        <props/>
///     </interface>
///     <model>
///         <import name="lornevia.application.mirror.ui.login.Login.Model">
///             <deltas>
///                 <add tag="backgroundImage"/>
///                 <add tag="logoImage"/>
///                 <add tag="action"/>
///                 <add tag="accessToken"/>
///             </deltas>
///         </import>
///     </model>
///     <channels>
///        <port name="#Model" provider='true'>
///           <receives name="Model"/>
///        </port>
///        <port name="#Host" provider='false'>
///           <expects name="Host"/>
///        </port>
///     </channels>
/// </jdoc>
/// <summary>
/// This component is a View and/or site that allows
/// accepts humna actions to initiate login and application
/// startup (ie interactivity)
/// </summary>
public class LoginCore : Login
{
    private AuthenticationService authenticationService = null;

    // Component ports.
    private lornevia.core.PortalImpl portal;

    private Portal.Listener modelPortSink;
    private Portal.Listener hostPortSink;
    private StateChangeListener modelSink;
    // Component model and its accessors.
    private readonly DataSentry model;

    private readonly LoginUI ui;

    public LoginCore(LoginUI ui)
    {
        // Declares both ports. Their names must match the strings later passed to port(), and
        // wires are typed as DataSet for the model port and Host for the host port.
        this.portal = new PortalImpl(this, new[] { new Port.Definition(Login.MODEL, true, 1, new[] { java.lang.Class.FromType(typeof(DataSet)) }), new Port.Definition(Login.HOST, true, 1, new[] { java.lang.Class.FromType(typeof(lornevia.c4.Host)) }) });
        modelPortSink = new ModelPortSink(this);
        hostPortSink = new HostPortSink(this);
        model = new DataDomainSentry(new ModelQualifier(this));
        modelSink = new ModelSink(this);

        this.ui = ui;
        // Listeners are attached only after the portal and the sinks exist, so a connection made
        // through these ports always finds its handlers.
        port("#ModelPort").addListener(modelPortSink);
        port("#HostPort").addListener(hostPortSink);
        // Model change events reach ModelSink from here on. Only backgroundImage changes are acted
        // upon.
        model.addListener(modelSink);

        Login.Infoset.init();
    }
    private void reconfigure()
    {
        this.ui.reconfigure();
    }

    /// <summary>
    /// Ports's listener for model connections (i.e, receives push
    /// connections from a application model container component).
    /// </summary>
    public class ModelPortSink : Portal.Listener
    {/// <summary>
        /// Notifies this component that it's port was just connected.
        /// Inits model based on connection and restores state as much 
        /// as possible, then publishes interface based on the model.
        /// </summary>
        public virtual void connected(Pin pin)
        {
            // A null wire is ignored. The previously held dataset and the UI are left as they
            // were.
            DataSet candidate = (DataSet)pin.wire();
            if (candidate == null)
                return;

            // Fills in whatever the incoming dataset lacks from a fresh template copy before it
            // becomes the model, so the Model tags can be looked up on it.
            candidate.complete(Login.Model.template());
            outer.model.setDataSet(candidate);
            // The UI is reconfigured only after the model holds the new dataset.
            outer.reconfigure();
        }

        /// <summary>
        /// Notifies this component that it's port was just disconnected.
        /// Clears model, then clears out the interface accordingly.
        /// </summary>
        public virtual void disconnected(Pin pin)
        {
            // On disconnect the model drops its dataset first, so reconfigure sees no data.
            outer.model.setDataSet(null);
            outer.reconfigure();
        }

        public ModelPortSink(LoginCore t)
        { outer = t; }
        private LoginCore outer;
    }

    /// <summary>
    /// Ports's listener for host connections (i.e, receives push
    /// connections from a host container component).
    /// </summary>
    public class HostPortSink : Portal.Listener
    {/// <summary>
        /// Notifies this component that it's port was just connected; it
        /// allocates credentials for service registration; subsequent port
        /// connections are allowed.
        /// </summary>
        public virtual void connected(Pin pin)
        {
            lornevia.c4.Host candidate = (lornevia.c4.Host)pin.wire();
            if (candidate == null)
            {
                // A connection carrying no host is handled as a disconnection, which drops any
                // authentication service held from before.
                disconnected(null);
                return;
            }

            lornevia.c4.Service authService =
                (lornevia.c4.Service)Result.resolve(candidate.getService("AuthenticationService", null));
            // If the host offers no AuthenticationService, the field keeps whatever it held
            // before.
            if (authService != null)
                // get a reference to the authentication service
                outer.authenticationService = (AuthenticationService)authService;
        }

        /// <summary>
        /// Notifies this component that it's port was just disconnected. It
        /// clears the credentials for service registration.
        /// </summary>
        public virtual void disconnected(Pin pin)
        {
            outer.authenticationService = null;
        }

        public HostPortSink(LoginCore t)
        { outer = t; }
        private LoginCore outer;
    }

    /// <summary>
    /// Qualifier for data model tree component
    /// </summary>
    public class ModelQualifier : DataDomainSentry.Qualifier
    {
        /// <summary>
        /// Every dataset is accepted, so the sentry imposes no structure on the model.
        /// </summary>
        public virtual bool belongs(DataSet candidate, DataSet parent)
        {
            // Ignore any structural requirements on the model,
            // since we just want any kind of data to be represented.
            return true;
        }
        public ModelQualifier(LoginCore t)
        { outer = t; }
        private LoginCore outer;
    }

    public class ModelSink : StateChangeListener
    {
        public virtual void occurred(object source, StateChangeEvent e)
        {
            // Each attribute change to backgroundImage triggers its own reconfigure, so one event
            // holding several such changes reconfigures several times.
            for (int i = 0; i < e.size(); i++)
            {
                if (e.get(i) is AttributeStateChange)
                {
                    AttributeStateChange change = (AttributeStateChange)e.get(i);
                    if (change.tag() == Login.Model.backgroundImage)
                    {
                        outer.reconfigure();
                    }
                }
            }
        }
        public ModelSink(LoginCore t)
        { outer = t; }
        private LoginCore outer;
    }
    #region Core Model Access

    /// <summary>
    /// Checks the credentials with the host's authentication service and, when they are accepted,
    /// puts the user, the token and the action into the model (the action last, since the
    /// workflow acts on its change). Returns false when they are refused or no model is connected.
    /// </summary>
    public virtual bool setAction(string userID, string password, string action)
    {
        DataSet dataSet = model.getDataSet();
        if (dataSet == null)
            return false;
        string token;
        try
        {
            token = validateUser(userID, password);
        }
        catch (System.Exception)
        {
            return false;
        }
        if (token == null)
            return false;
        dataSet.setAt(Login.Model.userID, 0, userID);
        dataSet.setAt(Login.Model.accessToken, 0, token);
        dataSet.setAt(Login.Model.action, 0, action);
        return true;
    }

    private string validateUser(string userID, string password)
    {
        // With no host service connected, the result is an empty token instead of a call.
        if (authenticationService != null)
        {
            string token = Result.resolveAsString(authenticationService.authenticate(userID, password));
            return token;
        }
        else
        {
            return "";
        }
    }

    #endregion

    #region Portal

    public virtual java.util.Iterator ports()
    {
        return portal.ports();
    }

    public virtual Port port(string name)
    {
        return portal.port(name);
    }

    public virtual void addPort(Port.Definition defn)
    {
        portal.addPort(defn);
    }

    public virtual bool containsPort(string role)
    {
        return portal.containsPort(role);
    }

    public virtual void clear()
    {
        portal.clear();
    }

    public virtual void addListener(Portal.Listener listener)
    {
        portal.addListener(listener);
    }

    public virtual void removeListener(Portal.Listener listener)
    {
        portal.removeListener(listener);
    }

    public virtual DataSet getModel()
    {
        Port modelPort = port("#ModelPort");
        // Only the first pin is read. The result is null when nothing is connected to the model
        // port.
        return modelPort.count() > 0 ? (DataSet)modelPort.pin(0).wire() : null;
    }

    public virtual void setModel(DataSet model)
    {
        DataSet oldModel = getModel();
        // Compares by reference, so passing in the already connected dataset does nothing.
        if (oldModel == model)
            return;
        // The old model is disconnected before the new one is connected, so the port never holds
        // two models at once.
        if (oldModel != null)
            port("#ModelPort").disconnect(oldModel);
        if (model != null)
            port("#ModelPort").connect(model);
    }
    #endregion
}

}
