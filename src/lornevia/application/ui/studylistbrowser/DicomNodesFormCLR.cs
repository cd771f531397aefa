/*
 * Hosts the DICOM node editor control in a dialog with OK and Cancel buttons. The constructor
 * builds the buttons and stores the archive flag, then adds the editor. The editor is scaled by
 * the factor recorded in ScaleControl and told whether to show its archive UI. OK closes directly
 * when the editor reports no changes; otherwise it asks for confirmation, optionally adding a
 * message from preferences, and saves the nodes before closing.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using lornevia.core;
using lornevia.data;
using lornevia.util;

namespace lornevia.application.ui.studylistbrowser
{
    public class DicomNodesFormCLR : Form
    {
        private lornevia.application.ui.dicomnodeeditor.DicomNodeEditorCLR dicomNodeEditorCLR;
        private System.Windows.Forms.Button buttonCancel;
        private System.Windows.Forms.Button buttonOK;
        private bool enableArchive;
        private System.Drawing.SizeF scaleFactor;
        private static LocaleResourceManager[] lrm = { null };
        private System.Type klass;
        private string fileBase;
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Records the last scale factor so that controls created afterwards can be scaled to
        /// match.
        /// </summary>
        protected override void ScaleControl(System.Drawing.SizeF scale, System.Windows.Forms.BoundsSpecified bounds)
        {
            base.ScaleControl(scale, bounds);
            scaleFactor = scale;
        }

        /// <summary>
        /// Only children whose AutoScaleMode is Inherit are scaled; a null child or any other mode
        /// is left alone. With no scaling recorded, the factor is (1, 1).
        /// </summary>
        private void scaleNewChild(System.Windows.Forms.UserControl child)
        {
            if ((child == null) || (child.AutoScaleMode != System.Windows.Forms.AutoScaleMode.Inherit))
            {
                return;
            }
            child.Scale(scaleFactor);
        }

        public DicomNodesFormCLR()
            : this(false)
        {
        }

        public DicomNodesFormCLR(bool enableArchive)
        {
            this.enableArchive = false;
            this.scaleFactor = new System.Drawing.SizeF(1f, 1f);
            klass = GetType();
            fileBase = "lornevia.application.ui.studylistbrowser.StudyListResource";
            components = null;
            InitializeComponent();
            // Assigned after InitializeComponent and before createUserControls, which passes it to
            // updateArchiveUI.
            this.enableArchive = enableArchive;
            createUserControls();
        }

        private string getStringResource(string key)
        {
            // The runtime type is converted to a java.lang.Class for the resource manager lookup.
            return getLrmInstance().getStringResource(java.lang.Class.FromType(klass), fileBase, key);
        }

        /// <summary>
        /// Double-checked lazy binding, locked on the static array, so the manager is bound once
        /// and shared by every instance.
        /// </summary>
        private static LocaleResourceManager getLrmInstance()
        {
            if (lrm[0] == null)
            {
                lock (lrm)
                {
                    if (lrm[0] == null)
                    {
                        lrm[0] = (LocaleResourceManager)lornevia.core.ContextBroker.bindToObject("#LocaleResourceManager");
                    }
                }
            }
            return lrm[0];
        }

        private void createUserControls()
        {
            this.dicomNodeEditorCLR = new lornevia.application.ui.dicomnodeeditor.DicomNodeEditorCLR();
            this.SuspendLayout();
            this.dicomNodeEditorCLR.Location = new Point(8, 8);
            this.dicomNodeEditorCLR.Name = "dicomNodeEditorCLR";
            this.dicomNodeEditorCLR.Size = new Size(536, 480);
            this.dicomNodeEditorCLR.TabIndex = 0;
            // The archive UI state is set before the editor is scaled and added.
            this.dicomNodeEditorCLR.updateArchiveUI(enableArchive);
            this.scaleNewChild(this.dicomNodeEditorCLR);
            base.Controls.Add(this.dicomNodeEditorCLR);
            this.ResumeLayout(false);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DicomNodesFormCLR));
            this.buttonCancel = new System.Windows.Forms.Button();
            this.buttonOK = new System.Windows.Forms.Button();
            this.SuspendLayout();
            //
            // buttonCancel
            //
            resources.ApplyResources(this.buttonCancel, "buttonCancel");
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
            //
            // buttonOK
            //
            resources.ApplyResources(this.buttonOK, "buttonOK");
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.UseVisualStyleBackColor = true;
            this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
            //
            // DicomNodesFormCLR
            //
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.buttonCancel);
            this.Name = "DicomNodesFormCLR";
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.DicomNodesFormCLR_FormClosing);
            this.ResumeLayout(false);
        }

        private void buttonCancel_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void buttonOK_Click(object sender, EventArgs e)
        {
            // An unmodified editor closes without asking.
            if (!dicomNodeEditorCLR.get_Modified())
                this.Close();
            else
            {
                var caption = getStringResource("SaveChangesQuestion");
                var messageAdd = getStringResource("AdditionalMessage");
                // The extra message is appended only when showDicomNodeSaveMsg is true (default
                // true); a dicomNodeSaveMsg preference replaces the localized AdditionalMessage
                // text.
                bool showDicomNodeMsg = Preference.getBoolean(klass, "showDicomNodeSaveMsg", true);
                if (showDicomNodeMsg == true)
                {
                    messageAdd = Preference.getString(klass, "dicomNodeSaveMsg", messageAdd);
                    caption += ("\n\n" + messageAdd);
                }

                var title = getStringResource("DicomNodesConfirmation");
                // Answering No leaves the form open with the edits still in place.
                if (DialogResult.Yes.Equals(MessageBox.Show(this, caption, title, MessageBoxButtons.YesNo)))
                {
                    dicomNodeEditorCLR.saveNodes(null);
                    this.Close();
                }
            }
        }

        private void DicomNodesFormCLR_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Disposes the form and its components once closing begins.
            Dispose();
        }     
    } // class DicomNodesFormCLR
}
