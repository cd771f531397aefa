/*
 * A Windows Forms user control that shows a Crystal report in a viewer. It hands port, listener
 * and model handling to a ReportPageCore, which it builds around itself. Reconfigure asks the core
 * for the current report and reloads the viewer while a busy indicator and progress message are
 * shown. The buttons export the report or edit doctor's notes, and the checkbox switches detail
 * display. Both then refresh the viewer. On resize, the viewer's width is held within the primary
 * monitor's maximized window width.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using java.lang;
using java.util;

using lornevia.core;
using lornevia.data.model;
using lornevia.util;

using CrystalDecisions.Windows.Forms;
using CrystalDecisions.Shared;

using System.Reflection;

using lornevia.application.mirror.imaging.utilities;

namespace lornevia.application.mirror.ui.reportpage
{
    public class ReportPageCLR : System.Windows.Forms.UserControl, lornevia.application.mirror.ui.reportpage.ReportPage, lornevia.application.mirror.ui.reportpage.ReportPageUI
    {
        private static String            ALL_TEXT = null;

        private readonly ReportPageCore core;

        private CrystalDecisions.Windows.Forms.CrystalReportViewer crystalReportViewer1;
        private lornevia.application.mirror.ui.reportpage.SingleStudy m_singleReport;
        private lornevia.application.mirror.ui.reportpage.MultiStudyReport m_multiReport;
        private lornevia.application.mirror.ui.reportpage.VolumeMeasReport m_volumeMeasReport;

        private System.Data.DataSet m_singleReportDataSet;
        private System.Data.DataSet m_multiReportDataSet;
        private System.Data.DataSet m_DCEReportDataSet;
        private System.Data.DataSet m_volumeMeasReportDataSet;

        private System.Windows.Forms.Control parent;

        private System.Windows.Forms.Button editNotesButton;
        private System.Windows.Forms.Button exportReportButton;
        private System.Windows.Forms.CheckBox showDetailsCheckBox;

        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components;

        public ReportPageCLR()
        {

            m_singleReport          = null;
            m_multiReport           = null;
            m_volumeMeasReport      = null;
            m_singleReportDataSet   = null;
            m_multiReportDataSet    = null;
            m_DCEReportDataSet      = null;
            m_volumeMeasReportDataSet = null;
            components              = null;
            // InitializeComponent must run before the core is built and before showDetailsCheckBox
            // is read below, since it creates the controls.
            InitializeComponent();

            // initialize report core
            this.core = new ReportPageCore(this);

            // Passes the checkbox's starting state (unchecked by the designer) to the core. The
            // checkbox is enabled only if the core says details are available.
            this.core.showDetails(showDetailsCheckBox.Checked);
            // m_singleReport is still null here, so the viewer starts without a report until
            // Reconfigure assigns one.
            crystalReportViewer1.ReportSource = m_singleReport;
            showDetailsCheckBox.Enabled = this.core.detailsAvailable();
        }


        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
                protected override void Dispose(bool disposing)
        {
            // Child components are disposed only on an explicit Dispose, not from finalization.
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// This method and the port, listener and model members below all forward straight to the
        /// core.
        /// </summary>
        public virtual Iterator ports()
        {
            Iterator i = this.core.ports();
            return i;
            
        }

        public virtual Port port(String name)
        {
            Port p = this.core.port(name);
            return p;
            
        }

        public virtual void addPort(Port.Definition defn)
        {
            this.core.addPort(defn);
            
        }

        public virtual bool containsPort(String role)
        {
            return this.core.containsPort(role);
            
        }

        public virtual void clear()
        {
            this.core.clear();
            
        }

        public virtual void addListener(Portal.Listener listener)
        {
            this.core.addListener(listener);
            
        }

        public virtual void removeListener(Portal.Listener listener)
        {
            this.core.removeListener(listener);
            
        }

        public virtual DataSet getModel()
        {
            DataSet set = this.core.getModel();
            return set;
            
        }

        public virtual void setModel(DataSet model)
        {
            this.core.setModel(model);
            
        }

        public virtual void Reconfigure()
        {

            // Does nothing unless the core exists, a model has been set and the core reports a
            // report is available.
            if (this.core != null &&
               this.getModel() != null &&
               this.core.getReportAvailable())
            {
                ApplicationBusy busyBox = core.getApplicationBusy();

                // Each push is matched by the pop in the finally block, so the busy indicator is
                // released even if loading the report throws.
                busyBox.push();

                this.core.createProgressDataSet();

                LocaleResourceManager lrm =
                    (LocaleResourceManager)
                    ContextBroker.bindToObject("#LocaleResourceManager");
        
                System.String   genReportMsg =
                    lrm.getStringResource(System.Reflection.Assembly.GetExecutingAssembly(),
                                          "lornevia.application.mirror.ui.reportpage.resources.UIreportPageRes",
                                          "GenReportMsg"
                                          );

                // Shows the localized "generating report" message through the core's progress
                // display before the slow refresh. The finally block clears it with zeros and
                // empty text.
                this.core.updateProgress(100, 50, genReportMsg);

                try
                {
                    // The source is assigned before RefreshReport so the viewer reloads whichever
                    // report the core now picks.
                    this.crystalReportViewer1.ReportSource  = this.core.getCurrentReport();
                    this.crystalReportViewer1.RefreshReport();
                    this.crystalReportViewer1.Refresh();
                }
                finally
                {
                    busyBox.pop();
                    this.core.updateProgress(0, 0, "");
                    // Re-syncs the checkbox from the core after the reload. If Checked changes
                    // value, CheckedChanged fires and refreshes the report once more.
                    this.showDetailsCheckBox.Enabled = this.core.detailsAvailable();
                    this.showDetailsCheckBox.Checked = this.core.getShowDetailsStatus();
                }
            }
        }

        /// <summary>
        /// Detaches the viewer from its report.
        /// </summary>
        public virtual void ClearReportSource()
        {
            crystalReportViewer1.ReportSource   = null;
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ReportPageCLR));
            this.crystalReportViewer1 = new CrystalDecisions.Windows.Forms.CrystalReportViewer();
            this.editNotesButton = new System.Windows.Forms.Button();
            this.exportReportButton = new System.Windows.Forms.Button();
            this.showDetailsCheckBox = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();

            // 
            // crystalReportViewer1
            // 
            this.crystalReportViewer1.ActiveViewIndex = -1;
            resources.ApplyResources(this.crystalReportViewer1, "crystalReportViewer1");
            this.crystalReportViewer1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.crystalReportViewer1.Name = "crystalReportViewer1";
            this.crystalReportViewer1.SelectionFormula = "";
            this.crystalReportViewer1.ViewTimeSelectionFormula = "";

            // 
            // editNotesButton
            // 
            resources.ApplyResources(this.editNotesButton, "editNotesButton");
            this.editNotesButton.Name = "editNotesButton";
            this.editNotesButton.Click += new System.EventHandler(this.editNotesButton_Click);
            // 
            // exportReportButton
            // 
            resources.ApplyResources(this.exportReportButton, "exportReportButton");
            this.exportReportButton.Name = "exportReportButton";
            this.exportReportButton.Click += new System.EventHandler(this.exportReportButton_Click);
            // 
            // showDetailsCheckBox
            // 
            this.showDetailsCheckBox.Checked = false;
            this.showDetailsCheckBox.CheckState = System.Windows.Forms.CheckState.Unchecked;
            resources.ApplyResources(this.showDetailsCheckBox, "showDetailsCheckBox");
            this.showDetailsCheckBox.Name = "showDetailsCheckBox";
            this.showDetailsCheckBox.UseVisualStyleBackColor = true;
            this.showDetailsCheckBox.CheckedChanged += new System.EventHandler(this.showDetailsCheckBox_CheckedChanged);
            // 
            // ReportPageCLR
            // 
            this.Controls.Add(this.showDetailsCheckBox);
            this.Controls.Add(this.exportReportButton);
            this.Controls.Add(this.editNotesButton);
            this.Controls.Add(this.crystalReportViewer1);
            this.Name = "ReportPageCLR";
            resources.ApplyResources(this, "$this");
            this.Resize += new System.EventHandler(this.ReportPageCLR_Resize);
            this.ResumeLayout(false);

        }

        private void exportReportButton_Click(object sender, System.EventArgs e)
        {
            this.core.exportReport();
        }

        private void editNotesButton_Click(object sender, System.EventArgs e)
        {
            this.customizeReport();
        }

        private void customizeReport()
        {
            CustomizeReportEditor customizeDialog = new CustomizeReportEditor();

            // The dialog starts with the core's current doctor's notes. The report is refreshed
            // only when the dialog returns OK and the notes changed.
            customizeDialog.setDrNotes(this.core.getDoctorsNotes());

            if (customizeDialog.ShowDialog().Equals(DialogResult.OK))
            {
                bool updateReport = false;

                if(customizeDialog.drNotesChanged()) {
                    updateReport = true;
                    this.core.setDoctorsNotes(customizeDialog.getDrNotes());
                }
                
                if(updateReport) {
                    ApplicationBusy busyBox = core.getApplicationBusy();
                    busyBox.push();

                    try {
                        // The page is captured before the refresh and restored after it, so the
                        // user stays on the same page after editing notes.
                        int currentPageNumber = crystalReportViewer1.GetCurrentPageNumber();

                        crystalReportViewer1.RefreshReport();
                        crystalReportViewer1.Refresh();
                        crystalReportViewer1.ShowNthPage(currentPageNumber);
                    } finally {
                        busyBox.pop();
                    }
                }
            }
        }

        private void ReportPageCLR_Resize(object sender, System.EventArgs e)
        {
            Size rpv_Size = this.Size;
            Size crV_Size = this.crystalReportViewer1.Size;

            // Usable width is the maximized window width less two 3D borders and this control's
            // side margins. For example, 1936 − 2·2 − 3 − 3 = 1926.
            int DisplayWidth = 
                SystemInformation.PrimaryMonitorMaximizedWindowSize.Width
                - 2 * SystemInformation.Border3DSize.Width
                - this.Margin.Left - this.Margin.Right;


            // The viewer takes the smaller of the control's width and that limit, less its own
            // margins. For a 2000-wide control: min(2000, 1926) − 3 − 3 = 1920. Height is left
            // unchanged.
            crV_Size.Width  = java.lang.Math.min(rpv_Size.Width, DisplayWidth)
                                    - this.crystalReportViewer1.Margin.Left
                                    - this.crystalReportViewer1.Margin.Right;

            this.crystalReportViewer1.Size = crV_Size;
        }

        private void showDetailsCheckBox_CheckedChanged(object sender, System.EventArgs e)
        {
            ApplicationBusy busyBox = core.getApplicationBusy();
            busyBox.push();

            try
            {
                // The core switches detail display first, then the viewer reloads and jumps to
                // page 1, unlike the notes edit, which keeps the current page.
                this.core.showDetails(this.showDetailsCheckBox.Checked);

                this.crystalReportViewer1.RefreshReport();
                this.crystalReportViewer1.Refresh();
                this.crystalReportViewer1.ShowNthPage(1);

            } finally {

                busyBox.pop();
            }
        }
    }
}
