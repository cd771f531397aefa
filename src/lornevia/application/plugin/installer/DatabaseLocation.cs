/*
 * Provides a folder-picking panel for choosing a database directory, shown inside an installer
 * dialog. The constructor builds the controls and then wraps the panel in a nested InstallerDialog
 * subclass, which callers get through getDialog. The text box holds the current choice:
 * InitialDirectory seeds it and remembers the starting value, Directory reads or overwrites it,
 * and the browse button replaces it with a folder picked in a system dialog. Localized strings
 * come through a locale resource manager that is looked up once and then cached for all instances.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using lornevia.core;
using lornevia.util;

using lornevia.application.installer;

using Class = java.lang.Class;

namespace lornevia.application.plugin.installer
{
    public class DatabaseLocation : System.Windows.Forms.UserControl
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Button okButton;
        private System.Windows.Forms.Button cancelButton;
        private System.Windows.Forms.TextBox textBox;
        private System.Windows.Forms.Button browseButton;
        private System.ComponentModel.Container components = null;
        private static lornevia.util.LocaleResourceManager lrm;
        private Dialog dialog = null;
        private String initialDirectory;

        /// <summary>
        /// Binds the manager through the context broker on first use and keeps it in the static
        /// field, so every later call and every instance share the same object.
        /// </summary>
        private static lornevia.util.LocaleResourceManager getLrmInstance()
        {
            if (lrm == null)
            {
                DatabaseLocation.lrm = (lornevia.util.LocaleResourceManager)lornevia.core.ContextBroker.bindToObject("#LocaleResourceManager");
            }
            return DatabaseLocation.lrm;
        }

        private static String getStringResource(String key)
        {
            // Strings are looked up in the plugin installer resource bundle, with the KeepDatabase
            // class as the lookup context.
            String value = DatabaseLocation.getLrmInstance().getStringResource(Class.FromType(typeof(KeepDatabase)), "lornevia.application.plugin.installer.PluginInstallerResource", key);
            return value;
        }

        public DatabaseLocation()
        {

            // This call is required by the Win Form Designer.
            this.InitializeComponent();

            // Must come after InitializeComponent, because the Dialog constructor reads okButton
            // to set its accept button and would get null before the controls exist.
            this.dialog = new DatabaseLocation.Dialog(this);
            this.initialDirectory = null;
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        public virtual Form getDialog()
        {
            return this.dialog;
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DatabaseLocation));
            this.label1 = new System.Windows.Forms.Label();
            this.okButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.textBox = new System.Windows.Forms.TextBox();
            this.browseButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // label1
            // 
            resources.ApplyResources(label1, "label1");
            this.label1.Name = "label1";
            // 
            // okButton
            // 
            resources.ApplyResources(okButton, "okButton");
            this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.okButton.Name = "okButton";
            // 
            // cancelButton
            // 
            resources.ApplyResources(cancelButton, "cancelButton");
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Name = "cancelButton";
            // 
            // groupBox1
            // 
            resources.ApplyResources(groupBox1, "groupBox1");
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // textBox
            // 
            resources.ApplyResources(textBox, "textBox");
            this.textBox.Name = "textBox";
            // 
            // browseButton
            // 
            resources.ApplyResources(browseButton, "browseButton");
            this.browseButton.Name = "browseButton";
            this.browseButton.Click += new System.EventHandler(this.browseButton_Click);
            // 
            // DatabaseLocation
            // 
            this.Controls.Add(this.browseButton);
            this.Controls.Add(this.textBox);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.label1);
            resources.ApplyResources(this, "$this");
            this.Name = "DatabaseLocation";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        /// <summary>
        /// Setting stores the value and copies it into the text box. Later typing or browsing
        /// changes only the text box, so this property still reports the starting directory after
        /// the user picks another one.
        /// </summary>
        public virtual String InitialDirectory
        {
            set
            {
                this.initialDirectory = value;
                this.textBox.Text = this.initialDirectory;
            }
            get
            {
                return this.initialDirectory;
            }
        }

        /// <summary>
        /// Reads and writes the text box directly with no backing field, so it returns whatever is
        /// shown, including a path typed by hand without browsing.
        /// </summary>
        public virtual String Directory
        {
            set
            {
                this.textBox.Text = value;
            }
            get
            {
                String result = this.textBox.Text;
                return result;
            }
        }

        private void browseButton_Click(object sender, System.EventArgs e)
        {

            // The panel is disabled while the picker is open and enabled again afterwards. An
            // empty result means the picker was not confirmed, and the text box keeps its previous
            // contents.
            this.Enabled = false;
            String result = this.showFolderBrowser(this.Directory);
            if (!result.Equals(""))
            {
                this.Directory = result;
            }
            this.Enabled = true;
        }

        private String showFolderBrowser(String initialPath)
        {
            String directory = "";

            FolderBrowserDialog folderBrowserDialog = new FolderBrowserDialog();
            folderBrowserDialog.Description = DatabaseLocation.getStringResource("SelectDatabaseDirectory");
            folderBrowserDialog.SelectedPath = initialPath;
            folderBrowserDialog.RootFolder = System.Environment.SpecialFolder.MyComputer;

            // The picker is first shown owned by this control. If that throws
            // InvalidOperationException, it is shown again with no owner. In both cases only an OK
            // result replaces the empty string that is returned by default.
            try
            {
                if (folderBrowserDialog.ShowDialog((this)).Equals(System.Windows.Forms.DialogResult.OK))
                {
                    directory = folderBrowserDialog.SelectedPath;
                }
            }
            catch (System.InvalidOperationException)
            {
                if (folderBrowserDialog.ShowDialog().Equals(System.Windows.Forms.DialogResult.OK))
                {
                    directory = folderBrowserDialog.SelectedPath;
                }
            }

            return directory;
        }

        /// <summary>
        /// Installer dialog that hosts the outer panel, taking its title and banner from the plugin
        /// installer resource bundle.
        /// </summary>
        private class Dialog : InstallerDialog
        {
            [System.ComponentModel.EditorBrowsable(EditorBrowsableState.Never)]
            private DatabaseLocation _outer;

            public Dialog(DatabaseLocation outer)
                : base(DatabaseLocation.getStringResource("DatabaseLocationTitle"),
                        DatabaseLocation.getStringResource("DatabaseLocationBanner"), outer)
            {
                this._outer = outer;
                // Making okButton the accept button lets the Enter key confirm. okButton and
                // cancelButton carry DialogResult OK and Cancel, which a click passes to the
                // hosting form.
                this.AcceptButton = outer.okButton;
            }
        }
    }
}
