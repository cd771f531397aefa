/*
 * Builds a settings panel with five font rows (header, controls, status bar, list view and
 * toolbar), each made of a label, a read-only text box and a button, plus one more button and a
 * font dialog. The constructor calls InitializeComponent, which creates every control and applies
 * its text, size and position from the resource file under its own name. All of this happens
 * between SuspendLayout and ResumeLayout, so layout runs once at the end. Dispose then releases
 * the container and the base control.
 */
using System;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Drawing.Text;

namespace lornevia.application.ui.studylistbrowser
{
  
    /// <summary>
    /// Settings panel listing the header, controls, status bar, list view and toolbar fonts, each
    /// with a read-only text box and a button.
    /// </summary>
    public class FontUserControl : System.Windows.Forms.UserControl
    {

        
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button m_HeaderFontBtn;
        /// <summary>
        /// The header, status bar, list view and toolbar text boxes are given the Control back
        /// colour in code; the controls text box is not.
        /// </summary>
        private System.Windows.Forms.TextBox m_HeaderFontText;
        private System.Windows.Forms.Label m_HeaderFontLabel;
        private System.Windows.Forms.Button m_Default;
        private System.Windows.Forms.Button m_ControlsFontBtn;
        private System.Windows.Forms.TextBox m_ControlsFontText;
        private System.Windows.Forms.Label m_ControlsFontLabel;
        private System.Windows.Forms.TextBox m_StatusBarFontText;
        private System.Windows.Forms.TextBox m_ListViewFontText;
        private System.Windows.Forms.TextBox m_ToolBarFontText;
        private System.Windows.Forms.Label m_StatusBarFontLabel;
        private System.Windows.Forms.Label m_ListViewFontLabel;
        /// <summary>
        /// This is the only label given FlatStyle.System in code.
        /// </summary>
        private System.Windows.Forms.Label m_ToolBarFontLabel;
        private System.Windows.Forms.Button m_StatusBarFontBtn;
        private System.Windows.Forms.Button m_ListViewFontBtn;
        private System.Windows.Forms.Button m_ToolBarFontBtn;
        private System.Windows.Forms.FontDialog m_FontDialog;
        /// <summary>
        /// The constructor sets this to null, and InitializeComponent never assigns it.
        /// </summary>
        private System.ComponentModel.Container components;
        
        /// <summary>
        /// Default Constructor.
        /// </summary>
        public FontUserControl()
        {
            // While this stays null, Dispose skips the container branch.
            components = null;
            
            // Required for Windows Form Designer support.
            this.InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            // Only managed components are disposed, and only when called from Dispose rather than
            // a finalizer.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            // This runs whether or not disposing is true, so the base control always gets its own
            // cleanup.
            base.Dispose(disposing);
        }

        /// <summary>
        /// Layout, text and sizes come from the resource file, so keep each control's Name in step
        /// with its resource key.
        /// </summary>
        private void  InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FontUserControl));
            this.label1 = new System.Windows.Forms.Label();
            this.m_HeaderFontBtn = new System.Windows.Forms.Button();
            this.m_HeaderFontText = new System.Windows.Forms.TextBox();
            this.m_HeaderFontLabel = new System.Windows.Forms.Label();
            this.m_Default = new System.Windows.Forms.Button();
            this.m_ControlsFontBtn = new System.Windows.Forms.Button();
            this.m_ControlsFontText = new System.Windows.Forms.TextBox();
            this.m_ControlsFontLabel = new System.Windows.Forms.Label();
            this.m_StatusBarFontText = new System.Windows.Forms.TextBox();
            this.m_ListViewFontText = new System.Windows.Forms.TextBox();
            this.m_ToolBarFontText = new System.Windows.Forms.TextBox();
            this.m_StatusBarFontLabel = new System.Windows.Forms.Label();
            this.m_ListViewFontLabel = new System.Windows.Forms.Label();
            this.m_ToolBarFontLabel = new System.Windows.Forms.Label();
            this.m_StatusBarFontBtn = new System.Windows.Forms.Button();
            this.m_ListViewFontBtn = new System.Windows.Forms.Button();
            this.m_ToolBarFontBtn = new System.Windows.Forms.Button();
            this.m_FontDialog = new System.Windows.Forms.FontDialog();
            this.SuspendLayout();
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            resources.ApplyResources(this.m_HeaderFontBtn, "m_HeaderFontBtn");
            this.m_HeaderFontBtn.Name = "m_HeaderFontBtn";
            resources.ApplyResources(this.m_HeaderFontText, "m_HeaderFontText");
            this.m_HeaderFontText.BackColor = System.Drawing.SystemColors.Control;
            this.m_HeaderFontText.Name = "m_HeaderFontText";
            this.m_HeaderFontText.ReadOnly = true;
            resources.ApplyResources(this.m_HeaderFontLabel, "m_HeaderFontLabel");
            this.m_HeaderFontLabel.Name = "m_HeaderFontLabel";
            resources.ApplyResources(this.m_Default, "m_Default");
            this.m_Default.Name = "m_Default";
            resources.ApplyResources(this.m_ControlsFontBtn, "m_ControlsFontBtn");
            this.m_ControlsFontBtn.Name = "m_ControlsFontBtn";
            resources.ApplyResources(this.m_ControlsFontText, "m_ControlsFontText");
            this.m_ControlsFontText.Name = "m_ControlsFontText";
            this.m_ControlsFontText.ReadOnly = true;
            resources.ApplyResources(this.m_ControlsFontLabel, "m_ControlsFontLabel");
            this.m_ControlsFontLabel.Name = "m_ControlsFontLabel";
            resources.ApplyResources(this.m_StatusBarFontText, "m_StatusBarFontText");
            this.m_StatusBarFontText.BackColor = System.Drawing.SystemColors.Control;
            this.m_StatusBarFontText.Name = "m_StatusBarFontText";
            this.m_StatusBarFontText.ReadOnly = true;
            resources.ApplyResources(this.m_ListViewFontText, "m_ListViewFontText");
            this.m_ListViewFontText.BackColor = System.Drawing.SystemColors.Control;
            this.m_ListViewFontText.Name = "m_ListViewFontText";
            this.m_ListViewFontText.ReadOnly = true;
            resources.ApplyResources(this.m_ToolBarFontText, "m_ToolBarFontText");
            this.m_ToolBarFontText.BackColor = System.Drawing.SystemColors.Control;
            this.m_ToolBarFontText.Name = "m_ToolBarFontText";
            this.m_ToolBarFontText.ReadOnly = true;
            resources.ApplyResources(this.m_StatusBarFontLabel, "m_StatusBarFontLabel");
            this.m_StatusBarFontLabel.Name = "m_StatusBarFontLabel";
            resources.ApplyResources(this.m_ListViewFontLabel, "m_ListViewFontLabel");
            this.m_ListViewFontLabel.Name = "m_ListViewFontLabel";
            resources.ApplyResources(this.m_ToolBarFontLabel, "m_ToolBarFontLabel");
            this.m_ToolBarFontLabel.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.m_ToolBarFontLabel.Name = "m_ToolBarFontLabel";
            resources.ApplyResources(this.m_StatusBarFontBtn, "m_StatusBarFontBtn");
            this.m_StatusBarFontBtn.Name = "m_StatusBarFontBtn";
            resources.ApplyResources(this.m_ListViewFontBtn, "m_ListViewFontBtn");
            this.m_ListViewFontBtn.Name = "m_ListViewFontBtn";
            resources.ApplyResources(this.m_ToolBarFontBtn, "m_ToolBarFontBtn");
            this.m_ToolBarFontBtn.Name = "m_ToolBarFontBtn";
            this.m_FontDialog.AllowScriptChange = false;
            this.m_FontDialog.ShowEffects = false;
            this.Controls.Add(this.m_HeaderFontBtn);
            this.Controls.Add(this.m_HeaderFontText);
            this.Controls.Add(this.m_HeaderFontLabel);
            this.Controls.Add(this.m_Default);
            this.Controls.Add(this.m_ControlsFontBtn);
            this.Controls.Add(this.m_ControlsFontText);
            this.Controls.Add(this.m_ControlsFontLabel);
            this.Controls.Add(this.m_StatusBarFontText);
            this.Controls.Add(this.m_ListViewFontText);
            this.Controls.Add(this.m_ToolBarFontText);
            this.Controls.Add(this.m_StatusBarFontLabel);
            this.Controls.Add(this.m_ListViewFontLabel);
            this.Controls.Add(this.m_ToolBarFontLabel);
            this.Controls.Add(this.m_StatusBarFontBtn);
            this.Controls.Add(this.m_ListViewFontBtn);
            this.Controls.Add(this.m_ToolBarFontBtn);
            this.Controls.Add(this.label1);
            this.Name = "FontUserControl";
            resources.ApplyResources(this, "$this");
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        /// <summary>
        /// This method clones the Control.
        /// </summary>
        /// <returns></returns>
        public new virtual System.Object MemberwiseClone()
        {
            // The copy shares every child control and the font dialog with the original.
            return base.MemberwiseClone();
            
        }
    }
}
