/*
 * Hosts a DicomExportControlsCLR that fills a tool window, and hands out one shared form through
 * Instance, which builds a new form when none exists or the old one is disposing and otherwise
 * only swaps in a different controller. Dispose clears the shared reference, so the next Instance
 * call builds a fresh form. The export control gets a data set model whose local AE title starts
 * as "localhost", which setLocalAETitle can overwrite, and a DICOM context through its
 * "#DicomContextPort" port. Closing during an export asks the user first, aborts the export, and
 * defers the real close to a posted FormCloser.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Resources;
using System.Windows.Forms;

using lornevia.application.ui.dicomcontrols;
using lornevia.data;
using lornevia.data.dicom;
using lornevia.data.model;
using lornevia.util;
using lornevia.core;

namespace lornevia.application.ui.studylistbrowser
{
    public class ExportStudiesFormCLR : Form
    {
        // instance fields

        private static LocaleResourceManager[] lrm = new LocaleResourceManager[1];
        private java.lang.Class klass = java.lang.Class.FromType(typeof(ExportStudiesFormCLR));
        private string fileBase = "lornevia.application.ui.studylistbrowser.StudyListResource";

        private IContainer components;
        private DicomExportControlsCLR exportStudiesControl;

        /// <summary>
        /// Held as object; setController forwards the same value to the export control.
        /// </summary>
        private object m_oController = null;

        private DicomContext dicomContext = null;

        // static instances
        private static ExportStudiesFormCLR m_exportStudiesForm = null;

        private bool closing = false; // flag indicating if this dialog has recieved the Closing Event to prevent possible recursion

        private string getStringResource(string key)
        {
            return getLrmInstance().getStringResource(klass, fileBase, key);
        }

        private static LocaleResourceManager getLrmInstance()
        {
            if (lrm[0] == null)
            {
                lock (lrm)
                {
                    if (lrm[0] == null)
                        lrm[0] = (LocaleResourceManager)ContextBroker.bindToObject("#LocaleResourceManager");
                }
            }
            return lrm[0];
        }

        public ExportStudiesFormCLR()
        {
            InitializeComponent();
            // Runs after InitializeComponent so the docked export control is added once the form's
            // resources have been applied.
            createUserControls();
            dicomContext = null;
            // The model must exist before setLocalAETitle is called, otherwise that call has no
            // effect.
            initializeDicomExportModel();
        }
        public static ExportStudiesFormCLR Instance(object oController)
        {
            // A form that is disposing cannot be shown again, so a new one is built and given the
            // controller.
            if (m_exportStudiesForm == null || m_exportStudiesForm.Disposing)
            {
                m_exportStudiesForm = new ExportStudiesFormCLR();
                m_exportStudiesForm.setController(oController);
            }
            // return only one instance. this should be synchronized...
            else
            {
                // controller changed --> set controller
                if (m_exportStudiesForm.m_oController != oController)
                {
                    // Reference comparison: only a different controller object is forwarded to the
                    // export control again.
                    m_exportStudiesForm.setController(oController);
                }
            }
            return m_exportStudiesForm;
        }

        public virtual void setController(System.Object value)
        {
            m_oController = value;
            exportStudiesControl.setController(m_oController);
        }

        public virtual bool IsExporting()
        {
            return exportStudiesControl.IsExporting();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
                // Clears the shared instance so Instance does not hand back a disposed form.
                m_exportStudiesForm = null;
            }
            base.Dispose(disposing);
        }

        private void createUserControls()
        {
            exportStudiesControl = new DicomExportControlsCLR();
            SuspendLayout();
            // 
            // exportStudiesControl
            // 
            this.exportStudiesControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.exportStudiesControl.Location = new System.Drawing.Point(0, 0);
            this.exportStudiesControl.Name = "exportStudiesControl";
            // Starts at the form's current size; Dock Fill then keeps it matching as the form
            // resizes.
            this.exportStudiesControl.Size = this.Size;
            Controls.Add(this.exportStudiesControl);
            ResumeLayout(false);
        }

        private void initializeDicomExportModel()
        {
            DataSet export = ContextBroker.infospace().createDataSet(Config.Element);
            // Writes the default local AE title at index 0 of the model's localAETitle element.
            export.setAt(DicomControls.Model.localAETitle, 0, "localhost");
            exportStudiesControl.setModel(export);
        }

        public virtual void setLocalAETitle(System.String localAETitle)
        {
            // Does nothing when the control has no model.
            if (exportStudiesControl.getModel() != null)
            {
                exportStudiesControl.getModel().setAt(DicomControls.Model.localAETitle, 0, localAETitle);
            }
        }

        public virtual void setDicomContext(DicomContext dicomContext)
        {
            this.dicomContext = dicomContext;
            // The port is cleared before connecting, so each call leaves only the context just
            // given attached to it.
            exportStudiesControl.port("#DicomContextPort").clear();
            exportStudiesControl.port("#DicomContextPort").connect(this.dicomContext);
        }

        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(ExportStudiesFormCLR));
            this.SuspendLayout();
            // 
            // ExportStudiesFormCLR
            // 
            resources.ApplyResources(this, "$this");
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
            this.Name = "ExportStudiesFormCLR";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.ExportStudiesFormCLR_FormClosing);
            this.ResumeLayout(false);

        }

        private void ExportStudiesFormCLR_FormClosing(object sender, FormClosingEventArgs e)
        {
            // While an export runs, the first close asks the user: No cancels the close; Yes
            // aborts the export, sets closing, and cancels this close in favour of a FormCloser
            // posted with a delay of 1000. When that FormCloser runs, FormClosing fires again;
            // closing is set, so nothing is asked, and if the export is still running the close is
            // cancelled and posted again. Once IsExporting returns false the close goes through
            // and closing is reset.
            if (IsExporting())
            {
                if (!closing)
                {
                    string strLocMessage = getStringResource("ExportInProgressWarning");
                    string strLocCaption = getStringResource("ExportInProgress");
                    // Button2 makes No the default, so pressing Enter keeps the form open.
                    if (DialogResult.No.Equals(MessageBox.Show(this, strLocMessage, strLocCaption, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2)))
                    {
                        e.Cancel = true;
                        return;
                    }

                    // abort export
                    exportStudiesControl.abort(true);
                }
                closing = true;
                e.Cancel = true;
                // close form delayed
                new FormCloser(this).post(1000);
            }
            else
            {
                closing = false;
            }
        }

        #region Nested Class: FormCloser

        /// <summary>
        /// Runnable that closes the given form when the postmaster runs it; because it goes through
        /// Close, FormClosing checks the export state again.
        /// </summary>
        private class FormCloser : java.lang.Runnable
        {
            private ExportStudiesFormCLR nc;

            public virtual void run()
            {
                nc.Close();
            }
            public virtual void post(int timeout)
            {
                // get delayed access to post() method in postmaster
                Postable postmaster = (Postable)ContextBroker.bindToObject("#Postmaster");
                // The delay is handed to the postmaster, which later calls run; post itself does
                // not close anything.
                postmaster.post(this, timeout);
            }
            public FormCloser(ExportStudiesFormCLR a)
            {
                this.nc = a;
            }
        }
        #endregion
    }
}
