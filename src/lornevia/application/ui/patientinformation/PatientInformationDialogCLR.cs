/*
 * A Windows Forms dialog that shows patient, study and series/image details as caption/value rows
 * in three two-column list views. The constructor first records the form's Java class and resource
 * base name, then builds the controls and fills every row with a localized caption and an empty
 * value. Only after that does it create the core object, handing it this form. Callers then use
 * updatePatientInfo, which passes the viewer to the core before running the three Add steps.
 * Captions come from one LocaleResourceManager that every instance shares; it is bound lazily
 * under a lock.
 */
using System;
using System.Collections.Generic;
using com.ms.vjsharp.cor;
using lornevia.core;
using lornevia.data;
using lornevia.data.dicom;
using lornevia.imaging.viewer;
using lornevia.util;
using java.awt.geom;
using java.lang;
using Array = System.Array;
using Boolean = System.Boolean;
using Byte = System.Byte;
using Double = System.Double;
using Exception = System.Exception;
using Int32 = System.Int32;
using Object = System.Object;
using String = System.String;
namespace lornevia.application.ui.patientinformation
{
    [JavaInterfaces("1;lornevia/application/ui/patientinformation/PatientInformationDialogUI;")]
    public partial class PatientInformationDialogCLR
        : System.Windows.Forms.Form, PatientInformationDialogUI
    {
        #region Constructors
        /// <summary>
        /// The steps must run in this order. getStringResource needs klass and fileBase, and
        /// initializeListViewItems needs the list views that InitializeComponent creates.
        /// </summary>
        public PatientInformationDialogCLR()
            : base()
        {
            // klass and fileBase are passed to the resource manager on every caption lookup, so
            // both must be assigned before any row is generated. fileBase is the class name with
            // "Resource" appended.
            klass = com.ms.vjsharp.lang.ObjectImpl.getClass(this);
            fileBase = klass.getName() + "Resource";

            // Dispose checks components for null, so leaving it null here is tolerated.
            components = null;

            // Creates the three list views and the close button. initializeListViewItems would
            // fail on null list views if it ran before this.
            InitializeComponent();

            initializeListViewItems();

            // Created last, so the core receives a form whose list views already hold every
            // caption row.
            this.core = new PatientInformationDialogCore(this);
        }
        #endregion
        /// <summary>
        /// When disposing is true, the components container is released if one was assigned. The
        /// base Form then disposes itself and its child controls.
        /// </summary>
        [JavaFlags(0x4)]
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The core is updated with the viewer first. Then the patient, study and series/image
        /// sections are added in that fixed order.
        /// </summary>
        public virtual void updatePatientInfo(
            lornevia.imaging.viewer.Viewer viewer)
        {
            this.core.updatePatientInfo(viewer);

            this.AddPatientInfo();

            this.AddStudyInfo();

            this.AddSeriesImageInfo();
        }
        /// <summary>
        /// Builds the controls between SuspendLayout and ResumeLayout(false), so no layout runs
        /// while properties change. Each list view gets its two column headers, grid lines, single
        /// selection and Details view, which shows both columns of each row. Text, size and
        /// position come from the resources keyed by each control's name, and "$this" keys the form
        /// itself. The close button's Click is wired to closeButton_Click.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PatientInformationDialogCLR));

            this.studyListView = ((System.Windows.Forms.ListView)((System.Object)(new System.Windows.Forms.ListView())));
            this.columnHeader3 = ((System.Windows.Forms.ColumnHeader)((System.Object)(new System.Windows.Forms.ColumnHeader())));
            this.columnHeader4 = ((System.Windows.Forms.ColumnHeader)((System.Object)(new System.Windows.Forms.ColumnHeader())));
            this.seriesLabel = ((System.Windows.Forms.Label)((System.Object)(new System.Windows.Forms.Label())));
            this.studyLabel = ((System.Windows.Forms.Label)((System.Object)(new System.Windows.Forms.Label())));
            this.patientLabel = ((System.Windows.Forms.Label)((System.Object)(new System.Windows.Forms.Label())));
            this.seriesListView = ((System.Windows.Forms.ListView)((System.Object)(new System.Windows.Forms.ListView())));
            this.columnHeader5 = ((System.Windows.Forms.ColumnHeader)((System.Object)(new System.Windows.Forms.ColumnHeader())));
            this.columnHeader6 = ((System.Windows.Forms.ColumnHeader)((System.Object)(new System.Windows.Forms.ColumnHeader())));
            this.patientListView = ((System.Windows.Forms.ListView)((System.Object)(new System.Windows.Forms.ListView())));
            this.columnHeader1 = ((System.Windows.Forms.ColumnHeader)((System.Object)(new System.Windows.Forms.ColumnHeader())));
            this.columnHeader2 = ((System.Windows.Forms.ColumnHeader)((System.Object)(new System.Windows.Forms.ColumnHeader())));
            this.closeButton = ((System.Windows.Forms.Button)((System.Object)(new System.Windows.Forms.Button())));
            this.SuspendLayout();

            this.studyListView.Columns.AddRange((System.Windows.Forms.ColumnHeader[])((System.Array)new System.Windows.Forms.ColumnHeader[] { ((System.Windows.Forms.ColumnHeader)((System.Object)(this.columnHeader3))), ((System.Windows.Forms.ColumnHeader)((System.Object)(this.columnHeader4))) }));
            this.studyListView.GridLines = true;
            resources.ApplyResources(this.studyListView, "studyListView");
            this.studyListView.MultiSelect = false;
            this.studyListView.Name = "studyListView";
            this.studyListView.UseCompatibleStateImageBehavior = false;
            this.studyListView.View = System.Windows.Forms.View.Details;

            resources.ApplyResources(this.columnHeader3, "columnHeader3");

            resources.ApplyResources(this.columnHeader4, "columnHeader4");

            resources.ApplyResources(this.seriesLabel, "seriesLabel");
            this.seriesLabel.Name = "seriesLabel";

            resources.ApplyResources(this.studyLabel, "studyLabel");
            this.studyLabel.Name = "studyLabel";

            resources.ApplyResources(this.patientLabel, "patientLabel");
            this.patientLabel.Name = "patientLabel";

            this.seriesListView.Columns.AddRange((System.Windows.Forms.ColumnHeader[])((System.Array)new System.Windows.Forms.ColumnHeader[] { ((System.Windows.Forms.ColumnHeader)((System.Object)(this.columnHeader5))), ((System.Windows.Forms.ColumnHeader)((System.Object)(this.columnHeader6))) }));
            this.seriesListView.GridLines = true;
            resources.ApplyResources(this.seriesListView, "seriesListView");
            this.seriesListView.MultiSelect = false;
            this.seriesListView.Name = "seriesListView";
            this.seriesListView.UseCompatibleStateImageBehavior = false;
            this.seriesListView.View = System.Windows.Forms.View.Details;

            resources.ApplyResources(this.columnHeader5, "columnHeader5");

            resources.ApplyResources(this.columnHeader6, "columnHeader6");

            this.patientListView.Columns.AddRange((System.Windows.Forms.ColumnHeader[])((System.Array)new System.Windows.Forms.ColumnHeader[] { ((System.Windows.Forms.ColumnHeader)((System.Object)(this.columnHeader1))), ((System.Windows.Forms.ColumnHeader)((System.Object)(this.columnHeader2))) }));
            this.patientListView.GridLines = true;
            resources.ApplyResources(this.patientListView, "patientListView");
            this.patientListView.MultiSelect = false;
            this.patientListView.Name = "patientListView";
            this.patientListView.UseCompatibleStateImageBehavior = false;
            this.patientListView.View = System.Windows.Forms.View.Details;

            resources.ApplyResources(this.columnHeader1, "columnHeader1");

            resources.ApplyResources(this.columnHeader2, "columnHeader2");

            resources.ApplyResources(this.closeButton, "closeButton");
            this.closeButton.Name = "closeButton";
            this.closeButton.Click += new System.EventHandler(this.closeButton_Click);

            resources.ApplyResources(this, "$this");

            this.Controls.Add(this.studyListView);
            this.Controls.Add(this.seriesLabel);
            this.Controls.Add(this.studyLabel);
            this.Controls.Add(this.patientLabel);
            this.Controls.Add(this.seriesListView);
            this.Controls.Add(this.patientListView);
            this.Controls.Add(this.closeButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Name = "PatientInformationDialogCLR";
            this.ResumeLayout(false);
        }
        /// <summary>
        /// Looks up a caption by key through the shared manager, using this form's class and
        /// fileBase as the resource location.
        /// </summary>
        private String getStringResource(System.String key)
        {
            System.String s
                = PatientInformationDialogCLR.getLrmInstance().getStringResource(
                klass, fileBase, key);
            return s;
        }
        /// <summary>
        /// Double-checked lazy binding. The one-element static array serves both as the holder and
        /// as the lock object. The first check avoids taking the lock once the manager is set. If
        /// the bind returns null, the slot stays empty and the next call tries again. A bound
        /// object of another type makes the cast throw.
        /// </summary>
        private static lornevia.util.LocaleResourceManager getLrmInstance()
        {
            object objA;

            if (PatientInformationDialogCLR.lrm[0] == null)
            {
                objA = PatientInformationDialogCLR.lrm;
                System.Threading.Monitor.Enter(objA);
                try
                {
                    // Checked again inside the lock. Two threads that both saw an empty slot then
                    // bind only once, because the second thread finds the slot already filled.
                    if (PatientInformationDialogCLR.lrm[0] == null)
                    {
                        PatientInformationDialogCLR.lrm[0]
                            = (lornevia.util.LocaleResourceManager)
                            (lornevia.core.ContextBroker.bindToObject(
                            "#LocaleResourceManager"));
                    }
                }
                finally
                {
                    System.Threading.Monitor.Exit(objA);
                }
            }
            return PatientInformationDialogCLR.lrm[0];
        }
        /// <summary>
        /// Each generated array is appended to its list view. The row order on screen is exactly
        /// the order in the generate methods, and every value column starts as an empty string.
        /// </summary>
        private void initializeListViewItems()
        {
            System.Windows.Forms.ListViewItem[] lvItems;

            lvItems = this.generatePatientItems();
            this.patientListView.Items.AddRange(lvItems);

            lvItems = this.generateStudyItems();
            this.studyListView.Items.AddRange(lvItems);

            lvItems = this.generateSeriesItems();
            this.seriesListView.Items.AddRange(lvItems);
        }
        /// <summary>
        /// Seven patient rows. Each is a two-element string array: a localized caption looked up by
        /// key, then an empty value. The declared length must equal the number of initializers, so
        /// adding a row means changing the 7 as well. Reordering rows moves them to different
        /// indexes in patientListView.
        /// </summary>
        private System.Windows.Forms.ListViewItem[] generatePatientItems()
        {
            System.Windows.Forms.ListViewItem[] lst
                = new System.Windows.Forms.ListViewItem[7]
                { new System.Windows.Forms.ListViewItem(new System.String[2]
                  { this.getStringResource(
                        "PatientName"), ""})
                , new System.Windows.Forms.ListViewItem(new System.String[2]
                  { this.getStringResource(
                        "PatientID"), ""})
                , new System.Windows.Forms.ListViewItem(new System.String[2]
                  { this.getStringResource(
                        "Gender"), ""})
                , new System.Windows.Forms.ListViewItem(new System.String[2]
                  { this.getStringResource(
                        "DateOfBirth"), ""})
                , new System.Windows.Forms.ListViewItem(new System.String[2]
                  { this.getStringResource(
                        "Age"), ""})
                , new System.Windows.Forms.ListViewItem(new System.String[2]
                  { this.getStringResource(
                        "Weight"), ""})
                , new System.Windows.Forms.ListViewItem(new System.String[2]
                  { this.getStringResource(
                        "Height"), ""})
                };
            return lst;
        }
        /// <summary>
        /// Nine study rows in the same caption/empty-value form. The declared length 9 must match
        /// the initializer count, and row positions follow this order.
        /// </summary>
        private System.Windows.Forms.ListViewItem[] generateStudyItems()
        {
            System.Windows.Forms.ListViewItem[] lst
                = new System.Windows.Forms.ListViewItem[9]
                { new System.Windows.Forms.ListViewItem(new System.String[2]
                  { this.getStringResource(
                        "StudyDate"), ""})
                , new System.Windows.Forms.ListViewItem(new System.String[2]
                  { this.getStringResource(
                        "StudyTime"), ""})
                , new System.Windows.Forms.ListViewItem(new System.String[2]
                  { this.getStringResource(
                        "StudyNumber"), ""})
                , new System.Windows.Forms.ListViewItem(new System.String[2]
                  { this.getStringResource(
                        "AccessionNumber"), ""})
                , new System.Windows.Forms.ListViewItem(new System.String[2]
                  { this.getStringResource(
                        "Procedure"), ""})
                , new System.Windows.Forms.ListViewItem(new System.String[2]
                  { this.getStringResource(
                        "ProcedureDescription"), ""})
                , new System.Windows.Forms.ListViewItem(new System.String[2]
                  { this.getStringResource(
                        "ReferringPhysician"), ""})
                , new System.Windows.Forms.ListViewItem(new System.String[2]
                  { this.getStringResource(
                        "Radiologist"), ""})
                , new System.Windows.Forms.ListViewItem(new System.String[2]
                  { this.getStringResource(
                        "Diagnosis"), ""})
                };
            return lst;
        }
        /// <summary>
        /// Forty-one series and image rows in the same caption/empty-value form. The count works
        /// out as 20 rows through NumberOfImages, 10 more through Compression and 11 more through
        /// RadionuclideDose, which gives 41. Changing the list means updating the declared length
        /// to match.
        /// </summary>
        private System.Windows.Forms.ListViewItem[] generateSeriesItems()
        {
            System.Windows.Forms.ListViewItem[] lst
                = new System.Windows.Forms.ListViewItem[41]
                { new System.Windows.Forms.ListViewItem(new System.String[2]
                  { this.getStringResource(
                        "SeriesDate"), ""})
                , new System.Windows.Forms.ListViewItem(new System.String[2]
                  { this.getStringResource(
                        "SeriesTime"), ""})
                , new System.Windows.Forms.ListViewItem(new System.String[2]
                  { this.getStringResource(
                        "SeriesNumber"), ""})
                , new System.Windows.Forms.ListViewItem(new System.String[2]
                  { this.getStringResource(
                        "SeriesDescription"), ""})
                , new System.Windows.Forms.ListViewItem(new System.String[2]
                  { this.getStringResource(
                        "Modality"), ""})
                , new System.Windows.Forms.ListViewItem(new System.String[2]
                  { this.getStringResource(
                        "Institution"), ""})
                , new System.Windows.Forms.ListViewItem(new System.String[2]
                  { this.getStringResource(
                        "InstitutionAddress"), ""})
                , new System.Windows.Forms.ListViewItem(new System.String[2]
                  { this.getStringResource(
                        "Department"), ""})
                , new System.Windows.Forms.ListViewItem(new System.String[2]
                  { this.getStringResource(
                        "Station"), ""})
                , new System.Windows.Forms.ListViewItem(new System.String[2]
                  { this.getStringResource(
                        "Operator"), ""})
                , new System.Windows.Forms.ListViewItem(new System.String[2]
                  { this.getStringResource(
                        "Manufacturer"), ""})
                , new System.Windows.Forms.ListViewItem(new System.String[2]
                  { this.getStringResource(
                        "Scanner"), ""})
                , new System.Windows.Forms.ListViewItem(new System.String[2]
                  { this.getStringResource(
                        "PatientPosition"), ""})
                , new System.Windows.Forms.ListViewItem(new System.String[2]
                  { this.getStringResource(
                        "PatientOrientation"), ""})
                , new System.Windows.Forms.ListViewItem(new System.String[2]
                  { this.getStringResource(
                        "BodyPart"), ""})
                , new System.Windows.Forms.ListViewItem(new System.String[2]
                  { this.getStringResource(
                        "Protocol"), ""})
                , new System.Windows.Forms.ListViewItem(new System.String[2]
                  { this.getStringResource(
                        "FrameUID"), ""})
                , new System.Windows.Forms.ListViewItem(new System.String[2]
                  { this.getStringResource(
                        "ScanMode"), ""})
                , new System.Windows.Forms.ListViewItem(new System.String[2]
                  { this.getStringResource(
                        "PixelSize"), ""})
                , new System.Windows.Forms.ListViewItem(new System.String[2]
                  { this.getStringResource(
                        "NumberOfImages"), ""})
                , new System.Windows.Forms.ListViewItem(new System.String[2]
                  { this.getStringResource(
                        "ImageNumber"), ""})
                , new System.Windows.Forms.ListViewItem(new System.String[2]
                  { this.getStringResource(
                        "ImagePosition"), ""})
                , new System.Windows.Forms.ListViewItem(new System.String[2]
                  { this.getStringResource(
                        "ImageOrientation"), ""})
                , new System.Windows.Forms.ListViewItem(new System.String[2]
                  { this.getStringResource(
                        "AnatomicalReference"), ""})
                , new System.Windows.Forms.ListViewItem(new System.String[2]
                  { this.getStringResource(
                        "Contrast"), ""})
                , new System.Windows.Forms.ListViewItem(new System.String[2]
                  { this.getStringResource(
                        "Matrix"), ""})
                , new System.Windows.Forms.ListViewItem(new System.String[2]
                  { this.getStringResource(
                        "ReconstructionAlgorithm"), ""})
                , new System.Windows.Forms.ListViewItem(new System.String[2]
                  { this.getStringResource(
                        "SliceThickness"), ""})
                , new System.Windows.Forms.ListViewItem(new System.String[2]
                  { this.getStringResource(
                        "GantryTilt"), ""})
                , new System.Windows.Forms.ListViewItem(new System.String[2]
                  { this.getStringResource(
                        "Compression"), ""})
                , new System.Windows.Forms.ListViewItem(new System.String[2]
                  { this.getStringResource(
                        "CompressionRatio"), ""})
                , new System.Windows.Forms.ListViewItem(new System.String[2]
                  { this.getStringResource(
                        "ImageComments"), ""})
                , new System.Windows.Forms.ListViewItem(new System.String[2]
                  { this.getStringResource(
                        "PhotoInterpretation"), ""})
                , new System.Windows.Forms.ListViewItem(new System.String[2]
                  { this.getStringResource(
                        "SamplesPerPixel"), ""})
                , new System.Windows.Forms.ListViewItem(new System.String[2]
                  { this.getStringResource(
                        "PixelAspectRatio"), ""})
                , new System.Windows.Forms.ListViewItem(new System.String[2]
                  { this.getStringResource(
                        "BitsAllocated"), ""})
                , new System.Windows.Forms.ListViewItem(new System.String[2]
                  { this.getStringResource(
                        "BitsStored"), ""})
                , new System.Windows.Forms.ListViewItem(new System.String[2]
                  { this.getStringResource(
                        "HighBit"), ""})
                , new System.Windows.Forms.ListViewItem(new System.String[2]
                  { this.getStringResource(
                        "RescaleSlope"), ""})
                , new System.Windows.Forms.ListViewItem(new System.String[2]
                  { this.getStringResource(
                        "RescaleIntercept"), ""})
                , new System.Windows.Forms.ListViewItem(new System.String[2]
                  { this.getStringResource(
                        "RadionuclideDose"), ""})
                };
            return lst;
        }
        /// <summary>
        /// Closes the form in response to the close button.
        /// </summary>
        private void closeButton_Click(
            System.Object sender, System.EventArgs e)
        {
            this.Close();
        }
        /// <summary>
        /// Calls ObjectImpl.clone on this form and discards its result. It then returns the shallow
        /// copy made by the base MemberwiseClone, so control and field references are shared with
        /// the original.
        /// </summary>
        [JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
        [JavaFlags(4227077)]
        public virtual Object MemberwiseClone()
        {
            com.ms.vjsharp.lang.ObjectImpl.clone(this);
            return base.MemberwiseClone();
        }
        #region Variables
        /// <summary>
        /// The controls that InitializeComponent creates. columnHeader1 and 2 belong to
        /// patientListView, 3 and 4 to studyListView, and 5 and 6 to seriesListView.
        /// </summary>
        private System.Windows.Forms.ListView studyListView;
        private System.Windows.Forms.ColumnHeader columnHeader3;
        private System.Windows.Forms.ColumnHeader columnHeader4;
        private System.Windows.Forms.Label seriesLabel;
        private System.Windows.Forms.Label studyLabel;
        private System.Windows.Forms.Label patientLabel;
        private System.Windows.Forms.ListView seriesListView;
        private System.Windows.Forms.ColumnHeader columnHeader5;
        private System.Windows.Forms.ColumnHeader columnHeader6;
        private System.Windows.Forms.ListView patientListView;
        private System.Windows.Forms.ColumnHeader columnHeader1;
        private System.Windows.Forms.ColumnHeader columnHeader2;
        private System.Windows.Forms.Button closeButton;
        #endregion
        #region Properties
        /// <summary>
        /// Assigned once at the end of the constructor. updatePatientInfo passes each viewer to it.
        /// </summary>
        private readonly PatientInformationDialogCore core;
        /// <summary>
        /// Static, so every dialog instance shares the one manager. The array object itself is the
        /// lock target in getLrmInstance, and its only slot stays null until a bind succeeds.
        /// </summary>
        private static lornevia.util.LocaleResourceManager[] lrm
            = new lornevia.util.LocaleResourceManager[1];
        /// <summary>
        /// The form's Java class, set in the constructor and passed on every caption lookup.
        /// </summary>
        private java.lang.Class klass;
        /// <summary>
        /// The resource base name used with klass to locate captions.
        /// </summary>
        private System.String fileBase;
        /// <summary>
        /// Not assigned in the constructor or in InitializeComponent, so Dispose finds it null
        /// unless something else sets it.
        /// </summary>
        private System.ComponentModel.Container components;
        #endregion
    }
}
