/*
 * Builds the installer's configuration panel, where the user picks a standalone or web environment
 * and a none, local or remote data source, and hands those choices back to the installer. The
 * constructor takes seven show flags and builds the controls. It hides the panels and group boxes
 * that are turned off, slides the remaining ones up into the freed space, and checks a default
 * radio button. It then wraps itself in a nested Dialog and fills the local host, AE title and
 * port from the machine name and the local DICOM node. After the dialog closes, the get methods
 * turn the checked buttons and text boxes into the constant strings, text and port numbers the
 * installer compares and stores.
 */
using System;
using java.lang;
using java.util;
using System.Windows.Forms;
using lornevia.core;
using lornevia.application.installer;
using lornevia.application.services.iap;
using lornevia.application.ui.dicomnodeeditor;

namespace lornevia.application.plugin.installer
{
    /// <summary>Configuration dialog box.</summary>
    public partial class Configuration : UserControl
    {
        #region variables

        /// <summary>
        /// Returned by getEnvironment and matched with Equals by the installer, so the text must
        /// stay in step with its checks.
        /// </summary>
        public const String ENVIRONMENT_LOCAL = "EnvironmentLocal";
        public const String ENVIRONMENT_WEB = "EnvironmentWeb";

        /// <summary>
        /// Returned by getDataSource; local is the fallback whenever neither none nor remote is
        /// checked.
        /// </summary>
        public const String DATA_SOURCE_NONE = "DataSourceNone";
        public const String DATA_SOURCE_LOCAL = "DataSourceLocal";
        public const String DATA_SOURCE_REMOTE = "DataSourceRemote";

        /// <summary>
        /// Shared by all instances and filled on first use by getLrmInstance.
        /// </summary>
        private static lornevia.util.LocaleResourceManager
            lrm = null;

        /// <summary>
        /// Form that hosts this control, handed out by getDialog.
        /// </summary>
        private Dialog dialog = null;

        private Label promptLabel;
        private RadioButton standaloneRadioButton;
        private RadioButton webRadioButton;
        private Label serverLabel;
        private GroupBox environmentGroupBox;
        private TextBox serverTextBox;
        private GroupBox dataGroupBox;
        private RadioButton localRadioButton;
        private CheckBox checkWindowsService;
        private RadioButton remoteRadioButton;
        private Label remoteHostPortLabel;
        private TextBox remoteAETitleTextBox;
        private Label remoteAETitleLabel;
        private TextBox remotePortTextBox;
        private TextBox remoteHostTextBox;
        private Label remoteDividerLabel;
        private TextBox localAETitleTextBox;
        private Label localAETitleLabel;
        private Button okButton;
        private Label localDividerLabel;
        private TextBox localPortTextBox;
        private Label localHostPortLabel;
        private Label localHostLabel;
        private RadioButton noneRadioButton;
        private Panel webPanel;
        private Panel remotePanel;
        private Panel localPanel;
        private Panel standalonePanel;
        private Panel nonePanel;
        /// <summary>Required designer variable.</summary>
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// The seven show flags keep the constructor arguments; the layout code in the constructor
        /// reads its parameters rather than these fields.
        /// </summary>
        private bool showEnvironment;

        private bool showEnvironmentLocal;

        private bool showEnvironmentWeb;

        private bool showDataSource;

        private bool showDataSourceNone;

        private bool showDataSourceLocal;

        private bool showDataSourceRemote;

        /// <summary>
        /// Running total of vertical pixels freed by hidden controls; the data group box is raised
        /// by the environment part of it before the data part is added.
        /// </summary>
        private int shrink;

        #endregion

        #region interface providers

        /// <summary>
        /// Binds the locale resource manager through ContextBroker once and caches it in the static
        /// field.
        /// </summary>
        private static lornevia.util.LocaleResourceManager getLrmInstance()
        {
            if (lrm == null)
                lrm =
                    (lornevia.util.LocaleResourceManager)ContextBroker.bindToObject(
                    "#LocaleResourceManager");

            return lrm;
        }

        /// <summary>
        /// Looks up a localized string by key in the plugin installer resource bundle; the nested
        /// Dialog uses it for its title and banner.
        /// </summary>
        private static String getStringResource(String key)
        {
            return getLrmInstance().getStringResource(
                java.lang.Class.FromType(typeof(Configuration)),
                "lornevia.application.plugin.installer.PluginInstallerResource", key);
        }

        #endregion

        #region methods

        /// <summary>Default no-arg constructor.</summary>
        public Configuration()
            : this(true, true, true, true, true, true, true)
        {
        }

        /// <summary>Main constructor.</summary>
        public Configuration(bool showEnvironment,
                              bool showEnvironmentLocal,
                              bool showEnvironmentWeb,
                              bool showDataSource,
                              bool showDataSourceNone,
                              bool showDataSourceLocal,
                              bool showDataSourceRemote)
        {
            this.showEnvironment = showEnvironment;
            this.showEnvironmentLocal = showEnvironmentLocal;
            this.showEnvironmentWeb = showEnvironmentWeb;
            this.showDataSource = showDataSource;
            this.showDataSourceNone = showDataSourceNone;
            this.showDataSourceLocal = showDataSourceLocal;
            this.showDataSourceRemote = showDataSourceRemote;
            this.shrink = 0;

            //Required designer method:
            InitializeComponent();

            // Must follow InitializeComponent, since the Dialog constructor reads okButton.
            dialog = new Dialog(this);

            // def tracks the radio button to check by default; locationShrink is the height freed
            // inside the environment group.
            Control def;
            bool envLocalRadioButton;
            int locationShrink = 0;
            if (showEnvironmentLocal)
            {
                def = standaloneRadioButton;
                envLocalRadioButton = true;
            }
            else
            {
                def = webRadioButton;
                envLocalRadioButton = false;
                standalonePanel.Visible = false;
                // For example, with standalonePanel.Top 10 and webPanel.Top 40, locationShrink is
                // 30 and the web panel later moves up to 10.
                locationShrink += webPanel.Top - standalonePanel.Top;
            }
            if (showEnvironmentWeb)
            {
                webPanel.Top = webPanel.Top - locationShrink;
            }
            else
            {
                // With web hidden, standalone becomes the default even if it is hidden too; the
                // whole group box is then hidden below.
                def = standaloneRadioButton;
                envLocalRadioButton = true;
                webPanel.Visible = false;
            }
            // The environment group stays only when it is wanted and the web option is shown;
            // otherwise it is hidden and its full height is added to shrink.
            if (showEnvironment && showEnvironmentWeb)
            {
                environmentGroupBox.Height = environmentGroupBox.Height - locationShrink;
                shrink += locationShrink;
            }
            else
            {
                environmentGroupBox.Visible = false;
                shrink += environmentGroupBox.Height;
            }
            // Setting Checked raises environmentRadioButtonChanged, which makes serverTextBox
            // read-only unless web is chosen.
            standaloneRadioButton.Checked = envLocalRadioButton ? true : false;
            webRadioButton.Checked = !envLocalRadioButton ? true : false;

            int dataShrink = 0;
            def = localRadioButton;
            // Hiding none frees the gap between the none and local panels, and the panels below
            // move up by it.
            if (!showDataSourceNone)
            {
                nonePanel.Visible = false;
                dataShrink += localPanel.Top - nonePanel.Top;
            }
            if (showDataSourceLocal)
            {
                localPanel.Top = localPanel.Top - dataShrink;
                // The Windows service check box shows only when neither the database service nor
                // the DC service is already installed.
                checkWindowsService.Visible = !(IAPMgr.hasService(IAPMgr.getDbServiceName())
                    || IAPMgr.hasService(IAPMgr.getDcServiceName()));
            }
            else
            {
                // With local hidden, none is preferred as the default, then remote; the
                // local-to-remote gap is added, so remote moves up over every hidden slot above
                // it.
                if (showDataSourceNone)
                    def = noneRadioButton;
                else if (showDataSourceRemote)
                    def = remoteRadioButton;
                localPanel.Visible = false;
                dataShrink += remotePanel.Top - localPanel.Top;
            }
            if (showDataSourceRemote)
            {
                remotePanel.Top = remotePanel.Top - dataShrink;
            }
            else
            {
                // With both none and remote hidden, local stays the default even if local is
                // hidden as well.
                if (!showDataSourceNone)
                    def = localRadioButton;
                remotePanel.Visible = false;
                dataShrink += remotePanel.Height;
            }
            // The data group stays only when it is wanted and local or remote remains; a lone none
            // option hides it. Example: an environment shrink of 30 and a dataShrink of 25 raise
            // the group by 30, shorten it by 25, and bring shrink to 55.
            if (showDataSource && (showDataSourceLocal || showDataSourceRemote))
            {
                dataGroupBox.Top = dataGroupBox.Top - shrink;
                dataGroupBox.Height = dataGroupBox.Height - dataShrink;
                shrink += dataShrink;
            }
            else
            {
                dataGroupBox.Visible = false;
                shrink += dataGroupBox.Height;
            }
            // Each Checked setter fires dataRadioButtonChanged, which sets the read-only and
            // enabled states of the local and remote fields.
            noneRadioButton.Checked = (def == noneRadioButton);
            localRadioButton.Checked = (def == localRadioButton);
            remoteRadioButton.Checked = (def == remoteRadioButton);

            localHostLabel.Text = lornevia.application.core.utilities.SystemInfoBase.getMachineName();
            // The AE title defaults to the machine name in upper case.
            localAETitleTextBox.Text =
                lornevia.application.core.utilities.SystemInfoBase.getMachineName().ToUpper();
            // Runs last so the local port comes from the configured local DICOM node when one
            // exists.
            initFromDcConfig();
        }

        public virtual Form getDialog()
        {
            return dialog;
        }

        public virtual String getEnvironment()
        {
            // Any state other than standalone checked counts as web.
            return standaloneRadioButton.Checked ? ENVIRONMENT_LOCAL : ENVIRONMENT_WEB;
        }

        public virtual String getWebAddress()
        {
            String retval = "";
            if (!standaloneRadioButton.Checked)
            {
                retval = "http://"+serverTextBox.Text+"/C4Services";
            }
            return retval;
        }

        public virtual String getDataSource()
        {
            String retval = DATA_SOURCE_LOCAL;
            if (noneRadioButton.Checked)
            {
                retval = DATA_SOURCE_NONE;
            }
            else if (remoteRadioButton.Checked)
            {
                retval = DATA_SOURCE_REMOTE;
            }
            return retval;
        }

        public virtual String getLocalAETitle()
        {
            return localAETitleTextBox.Text;
        }

        public virtual bool getAsWindowsServices()
        {
            return checkWindowsService.Checked;
        }

        public virtual int getLocalPort()
        {
            // The box is read-only, so its text comes from resources or initFromDcConfig;
            // Integer.parseInt throws NumberFormatException on non-numeric text.
            return Integer.parseInt(localPortTextBox.Text);
        }

        public virtual String getRemoteAETitle()
        {
            // The remote getters return empty text, or 0 for the port, unless remote is the chosen
            // source.
            return remoteRadioButton.Checked ? remoteAETitleTextBox.Text : "";
        }

        public virtual String getRemoteHost()
        {
            return remoteRadioButton.Checked ? remoteHostTextBox.Text : "";
        }

        public virtual int getRemotePort()
        {
            return remoteRadioButton.Checked ? Integer.parseInt(remotePortTextBox.Text) : 0;
        }

        /// <summary>Clean up any resources being used.</summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
                components.Dispose();
            base.Dispose(disposing);
        }

        #region Designer generated code

        /// <summary>Required method for Designer support - do not modify.</summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources =
                new System.ComponentModel.ComponentResourceManager(typeof(Configuration));
            this.promptLabel = new System.Windows.Forms.Label();
            this.standaloneRadioButton = new System.Windows.Forms.RadioButton();
            this.webRadioButton = new System.Windows.Forms.RadioButton();
            this.serverLabel = new System.Windows.Forms.Label();
            this.environmentGroupBox = new System.Windows.Forms.GroupBox();
            this.standalonePanel = new System.Windows.Forms.Panel();
            this.webPanel = new System.Windows.Forms.Panel();
            this.serverTextBox = new System.Windows.Forms.TextBox();
            this.dataGroupBox = new System.Windows.Forms.GroupBox();
            this.localPanel = new System.Windows.Forms.Panel();
            this.checkWindowsService = new System.Windows.Forms.CheckBox();
            this.localRadioButton = new System.Windows.Forms.RadioButton();
            this.localHostLabel = new System.Windows.Forms.Label();
            this.localAETitleLabel = new System.Windows.Forms.Label();
            this.localDividerLabel = new System.Windows.Forms.Label();
            this.localAETitleTextBox = new System.Windows.Forms.TextBox();
            this.localPortTextBox = new System.Windows.Forms.TextBox();
            this.localHostPortLabel = new System.Windows.Forms.Label();
            this.nonePanel = new System.Windows.Forms.Panel();
            this.noneRadioButton = new System.Windows.Forms.RadioButton();
            this.remotePanel = new System.Windows.Forms.Panel();
            this.remoteAETitleTextBox = new System.Windows.Forms.TextBox();
            this.remoteRadioButton = new System.Windows.Forms.RadioButton();
            this.remoteHostPortLabel = new System.Windows.Forms.Label();
            this.remoteDividerLabel = new System.Windows.Forms.Label();
            this.remotePortTextBox = new System.Windows.Forms.TextBox();
            this.remoteHostTextBox = new System.Windows.Forms.TextBox();
            this.remoteAETitleLabel = new System.Windows.Forms.Label();
            this.okButton = new System.Windows.Forms.Button();
            this.environmentGroupBox.SuspendLayout();
            this.standalonePanel.SuspendLayout();
            this.webPanel.SuspendLayout();
            this.dataGroupBox.SuspendLayout();
            this.localPanel.SuspendLayout();
            this.nonePanel.SuspendLayout();
            this.remotePanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // promptLabel
            // 
            resources.ApplyResources(this.promptLabel, "promptLabel");
            this.promptLabel.Name = "promptLabel";
            // 
            // standaloneRadioButton
            // 
            resources.ApplyResources(this.standaloneRadioButton, "standaloneRadioButton");
            this.standaloneRadioButton.Name = "standaloneRadioButton";
            this.standaloneRadioButton.TabStop = true;
            this.standaloneRadioButton.UseVisualStyleBackColor = true;
            this.standaloneRadioButton.CheckedChanged += new EventHandler(this.environmentRadioButtonChanged);
            // 
            // webRadioButton
            // 
            resources.ApplyResources(this.webRadioButton, "webRadioButton");
            this.webRadioButton.Name = "webRadioButton";
            this.webRadioButton.TabStop = true;
            this.webRadioButton.UseVisualStyleBackColor = true;
            this.webRadioButton.CheckedChanged += new EventHandler(this.environmentRadioButtonChanged);
            // 
            // serverLabel
            // 
            resources.ApplyResources(this.serverLabel, "serverLabel");
            this.serverLabel.Name = "serverLabel";
            // 
            // environmentGroupBox
            // 
            this.environmentGroupBox.Controls.Add(this.standalonePanel);
            this.environmentGroupBox.Controls.Add(this.webPanel);
            resources.ApplyResources(this.environmentGroupBox, "environmentGroupBox");
            this.environmentGroupBox.Name = "environmentGroupBox";
            this.environmentGroupBox.TabStop = false;
            // 
            // standalonePanel
            // 
            this.standalonePanel.Controls.Add(this.standaloneRadioButton);
            resources.ApplyResources(this.standalonePanel, "standalonePanel");
            this.standalonePanel.Name = "standalonePanel";
            // 
            // webPanel
            // 
            this.webPanel.Controls.Add(this.webRadioButton);
            this.webPanel.Controls.Add(this.serverTextBox);
            this.webPanel.Controls.Add(this.serverLabel);
            resources.ApplyResources(this.webPanel, "webPanel");
            this.webPanel.Name = "webPanel";
            // 
            // serverTextBox
            // 
            resources.ApplyResources(this.serverTextBox, "serverTextBox");
            this.serverTextBox.Name = "serverTextBox";
            // 
            // dataGroupBox
            // 
            this.dataGroupBox.Controls.Add(this.localPanel);
            this.dataGroupBox.Controls.Add(this.nonePanel);
            this.dataGroupBox.Controls.Add(this.remotePanel);
            resources.ApplyResources(this.dataGroupBox, "dataGroupBox");
            this.dataGroupBox.Name = "dataGroupBox";
            this.dataGroupBox.TabStop = false;
            // 
            // localPanel
            // 
            this.localPanel.Controls.Add(this.checkWindowsService);
            this.localPanel.Controls.Add(this.localRadioButton);
            this.localPanel.Controls.Add(this.localHostLabel);
            this.localPanel.Controls.Add(this.localAETitleLabel);
            this.localPanel.Controls.Add(this.localDividerLabel);
            this.localPanel.Controls.Add(this.localAETitleTextBox);
            this.localPanel.Controls.Add(this.localPortTextBox);
            this.localPanel.Controls.Add(this.localHostPortLabel);
            resources.ApplyResources(this.localPanel, "localPanel");
            this.localPanel.Name = "localPanel";
            // 
            // checkWindowsService
            // 
            resources.ApplyResources(this.checkWindowsService, "checkWindowsService");
            this.checkWindowsService.Name = "checkWindowsService";
            this.checkWindowsService.UseVisualStyleBackColor = true;
            // 
            // localRadioButton
            // 
            resources.ApplyResources(this.localRadioButton, "localRadioButton");
            this.localRadioButton.Name = "localRadioButton";
            this.localRadioButton.TabStop = true;
            this.localRadioButton.UseVisualStyleBackColor = true;
            this.localRadioButton.CheckedChanged += new EventHandler(this.dataRadioButtonChanged);
            // 
            // localHostLabel
            // 
            resources.ApplyResources(this.localHostLabel, "localHostLabel");
            this.localHostLabel.Name = "localHostLabel";
            // 
            // localAETitleLabel
            // 
            resources.ApplyResources(this.localAETitleLabel, "localAETitleLabel");
            this.localAETitleLabel.Name = "localAETitleLabel";
            // 
            // localDividerLabel
            // 
            resources.ApplyResources(this.localDividerLabel, "localDividerLabel");
            this.localDividerLabel.Name = "localDividerLabel";
            // 
            // localAETitleTextBox
            // 
            resources.ApplyResources(this.localAETitleTextBox, "localAETitleTextBox");
            this.localAETitleTextBox.Name = "localAETitleTextBox";
            // 
            // localPortTextBox
            // 
            resources.ApplyResources(this.localPortTextBox, "localPortTextBox");
            this.localPortTextBox.Name = "localPortTextBox";
            this.localPortTextBox.ReadOnly = true;
            // 
            // localHostPortLabel
            // 
            resources.ApplyResources(this.localHostPortLabel, "localHostPortLabel");
            this.localHostPortLabel.Name = "localHostPortLabel";
            // 
            // nonePanel
            // 
            this.nonePanel.Controls.Add(this.noneRadioButton);
            resources.ApplyResources(this.nonePanel, "nonePanel");
            this.nonePanel.Name = "nonePanel";
            // 
            // noneRadioButton
            // 
            resources.ApplyResources(this.noneRadioButton, "noneRadioButton");
            this.noneRadioButton.Name = "noneRadioButton";
            this.noneRadioButton.TabStop = true;
            this.noneRadioButton.UseVisualStyleBackColor = true;
            this.noneRadioButton.CheckedChanged += new EventHandler(this.dataRadioButtonChanged);
            // 
            // remotePanel
            // 
            this.remotePanel.Controls.Add(this.remoteAETitleTextBox);
            this.remotePanel.Controls.Add(this.remoteRadioButton);
            this.remotePanel.Controls.Add(this.remoteHostPortLabel);
            this.remotePanel.Controls.Add(this.remoteDividerLabel);
            this.remotePanel.Controls.Add(this.remotePortTextBox);
            this.remotePanel.Controls.Add(this.remoteHostTextBox);
            this.remotePanel.Controls.Add(this.remoteAETitleLabel);
            resources.ApplyResources(this.remotePanel, "remotePanel");
            this.remotePanel.Name = "remotePanel";
            // 
            // remoteAETitleTextBox
            // 
            resources.ApplyResources(this.remoteAETitleTextBox, "remoteAETitleTextBox");
            this.remoteAETitleTextBox.Name = "remoteAETitleTextBox";
            // 
            // remoteRadioButton
            // 
            resources.ApplyResources(this.remoteRadioButton, "remoteRadioButton");
            this.remoteRadioButton.Name = "remoteRadioButton";
            this.remoteRadioButton.TabStop = true;
            this.remoteRadioButton.UseVisualStyleBackColor = true;
            this.remoteRadioButton.CheckedChanged += new EventHandler(this.dataRadioButtonChanged);
            // 
            // remoteHostPortLabel
            // 
            resources.ApplyResources(this.remoteHostPortLabel, "remoteHostPortLabel");
            this.remoteHostPortLabel.Name = "remoteHostPortLabel";
            // 
            // remoteDividerLabel
            // 
            resources.ApplyResources(this.remoteDividerLabel, "remoteDividerLabel");
            this.remoteDividerLabel.Name = "remoteDividerLabel";
            // 
            // remotePortTextBox
            // 
            resources.ApplyResources(this.remotePortTextBox, "remotePortTextBox");
            this.remotePortTextBox.Name = "remotePortTextBox";
            // 
            // remoteHostTextBox
            // 
            resources.ApplyResources(this.remoteHostTextBox, "remoteHostTextBox");
            this.remoteHostTextBox.Name = "remoteHostTextBox";
            // 
            // remoteAETitleLabel
            // 
            resources.ApplyResources(this.remoteAETitleLabel, "remoteAETitleLabel");
            this.remoteAETitleLabel.Name = "remoteAETitleLabel";
            // 
            // okButton
            // 
            resources.ApplyResources(this.okButton, "okButton");
            this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.okButton.Name = "okButton";
            this.okButton.UseVisualStyleBackColor = true;
            // 
            // Configuration
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.dataGroupBox);
            this.Controls.Add(this.environmentGroupBox);
            this.Controls.Add(this.promptLabel);
            this.Name = "Configuration";
            this.environmentGroupBox.ResumeLayout(false);
            this.standalonePanel.ResumeLayout(false);
            this.standalonePanel.PerformLayout();
            this.webPanel.ResumeLayout(false);
            this.webPanel.PerformLayout();
            this.dataGroupBox.ResumeLayout(false);
            this.localPanel.ResumeLayout(false);
            this.localPanel.PerformLayout();
            this.nonePanel.ResumeLayout(false);
            this.nonePanel.PerformLayout();
            this.remotePanel.ResumeLayout(false);
            this.remotePanel.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        #region Event Handling

        /// <summary>Event handling for environmentRadioButton.</summary>
        private void environmentRadioButtonChanged(object sender, EventArgs e)
        {
            // Each radio button sits in its own panel, so WinForms does not clear the others
            // automatically; the handler unchecks them, and those nested changes re-enter with an
            // unchecked sender that only refreshes ReadOnly.
            serverTextBox.ReadOnly = !webRadioButton.Checked;
            if (((RadioButton)sender).Checked)
            {
                standaloneRadioButton.Checked = (sender == standaloneRadioButton);
                webRadioButton.Checked = (sender == webRadioButton);
            }
        }

        /// <summary>Event handling for dataRadioButton.</summary>
        private void dataRadioButtonChanged(object sender, EventArgs e)
        {
            // Only the chosen data source keeps its fields editable, and the service check box
            // applies to local only.
            localAETitleTextBox.ReadOnly = !localRadioButton.Checked;
            checkWindowsService.Enabled = localRadioButton.Checked;

            remoteAETitleTextBox.ReadOnly = !remoteRadioButton.Checked;
            remoteHostTextBox.ReadOnly = !remoteRadioButton.Checked;
            remotePortTextBox.ReadOnly = !remoteRadioButton.Checked;
            if (((RadioButton)sender).Checked)
            {
                noneRadioButton.Checked = (sender == noneRadioButton);
                localRadioButton.Checked = (sender == localRadioButton);
                remoteRadioButton.Checked = (sender == remoteRadioButton);
            }
        }

        #endregion

        private void initFromDcConfig()
        {
            DicomNode node = DicomNodeUtility.getLocalAE();
            // With no valid local node, the port box keeps its resource text.
            if (node == null || !node.isValidNode()) return;

            localPortTextBox.Text = Integer.toString(node.getPort());
        }

        private partial class Dialog : InstallerDialog
        {
            public Dialog(Configuration container)
                : base(getStringResource("ConfigurationTitle"),
            getStringResource("ConfigurationBanner"),
            container)
            {
                // OK is the accept button, so Enter closes the dialog with DialogResult.OK.
                AcceptButton = container.okButton;

                this.FormClosing += new FormClosingEventHandler(ConfigurationDialog_FormClosing);
            }
        }

        #endregion
    }
}
