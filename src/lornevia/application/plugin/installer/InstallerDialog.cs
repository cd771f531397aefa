/*
 * A fixed-size, topmost dialog with a white banner panel, a separator and a caller's content
 * control, stacked in a flow panel. All constructors lead to the four-argument one, and the
 * shorter ones use the title as the banner text. When no image path is passed, the banner image
 * comes from the installer's banner property; a relative name that does not exist is looked for
 * under the source directory. A missing or unreadable image just leaves the banner without a
 * picture.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using com.ms.vjsharp.cor;
using lornevia.application.installer;
using lornevia.c4.utilities;
using lornevia.util;

namespace lornevia.application.plugin.installer
{
    /// <summary>
    /// Base dialog for the installer: a banner on top and a content control below.
    /// </summary>
    public abstract class InstallerDialog : Form
    {
        private Panel bannerPanel;
        private Label bannerLabel;
        private GroupBox separator;
        private System.ComponentModel.Container components;
        private FlowLayoutPanel mainPanel;
        private Panel placeHolder;

        /// <summary>
        /// The control given to the constructor, reachable from subclasses after construction.
        /// </summary>
        [JavaFlags(4)]
        public Control contentControl;

        public InstallerDialog(string text, UserControl contentControl)
            : this(text, text, contentControl, (string)null)
        {
        }

        public InstallerDialog(string text, UserControl contentControl, string bannerImage)
            : this(text, text, contentControl, bannerImage)
        {
        }

        public InstallerDialog(string titleText, string bannerText, UserControl contentControl)
            : this(titleText, bannerText, contentControl, (string)null)
        {
        }

        public InstallerDialog(string titleText, string bannerText, UserControl contentControl, string bannerImage)
        {
            components = null;
            InitializeComponent();

            this.Text = titleText;
            bannerLabel.Text = bannerText;
            this.contentControl = contentControl;

            SuspendLayout();
            mainPanel.SuspendLayout();
            // The content goes into the flow panel after the placeholder; hiding the placeholder
            // lets the content take its place in the layout.
            mainPanel.Controls.Add(contentControl);
            placeHolder.Visible = false;
            mainPanel.ResumeLayout(false);
            ResumeLayout(false);

            // The property lookup happens only for null; an empty string passed in skips it and
            // shows no image.
            if (bannerImage == null)
            {
                java.lang.Class rootClass = java.lang.Class.FromType(typeof(Root));
                bannerImage = Preference.getString(rootClass, BaseInstallerProperties.BANNER_IPROPERTY, "").Trim();

                // For example, a banner property of "banner.bmp" that is not found from the
                // working directory, with source directory "D:\src", becomes "D:\src\banner.bmp".
                // It is dropped to null if that file is missing too.
                if (!string.IsNullOrEmpty(bannerImage) && !File.Exists(bannerImage))
                {
                    string sourceDir = Preference.getString(rootClass, BaseInstallerProperties.SOURCEDIR_IPROPERTY, "");
                    if (!string.IsNullOrEmpty(sourceDir))
                    {
                        bannerImage = Path.Combine(sourceDir, bannerImage);
                    }

                    if (!File.Exists(bannerImage))
                    {
                        bannerImage = null;
                    }
                }
            }

            if (!string.IsNullOrEmpty(bannerImage))
            {
                try
                {
                    // FromFile throws for a missing file or one that is not an image; the catch
                    // below keeps the dialog working without a banner.
                    Image image = Image.FromFile(bannerImage);
                    if (image != null)
                    {
                        bannerPanel.BackgroundImage = image;
                    }
                }
                catch (Exception)
                {
                    // the banner image is optional
                }
            }
        }

        [JavaFlags(4)]
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(InstallerDialog));
            this.bannerPanel = new Panel();
            this.bannerLabel = new Label();
            this.separator = new GroupBox();
            this.mainPanel = new FlowLayoutPanel();
            this.placeHolder = new Panel();
            this.bannerPanel.SuspendLayout();
            this.mainPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // bannerPanel
            // 
            resources.ApplyResources(this.bannerPanel, "bannerPanel");
            this.bannerPanel.BackColor = Color.White;
            this.bannerPanel.Controls.Add(this.bannerLabel);
            this.bannerPanel.Name = "bannerPanel";
            // 
            // bannerLabel
            // 
            resources.ApplyResources(this.bannerLabel, "bannerLabel");
            this.bannerLabel.Name = "bannerLabel";
            // 
            // separator
            // 
            resources.ApplyResources(this.separator, "separator");
            this.separator.Name = "separator";
            this.separator.TabStop = false;
            // 
            // mainPanel
            // 
            resources.ApplyResources(this.mainPanel, "mainPanel");
            this.mainPanel.Controls.Add(this.bannerPanel);
            this.mainPanel.Controls.Add(this.separator);
            this.mainPanel.Controls.Add(this.placeHolder);
            this.mainPanel.Name = "mainPanel";
            // 
            // placeHolder
            // 
            resources.ApplyResources(this.placeHolder, "placeHolder");
            this.placeHolder.Name = "placeHolder";
            // 
            // InstallerDialog
            // 
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.mainPanel);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "InstallerDialog";
            this.TopMost = true;
            this.Shown += new EventHandler(this.InstallDialog_Shown);
            this.bannerPanel.ResumeLayout(false);
            this.mainPanel.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private void InstallDialog_Shown(object sender, EventArgs e)
        {
            // Runs once the window is first shown and has a handle to pass.
            WindowingUtil.setTopMost(this.Handle);
        }
    }
}
