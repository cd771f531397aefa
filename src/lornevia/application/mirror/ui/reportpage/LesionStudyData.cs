/*
 * Builds and fills an ADO.NET DataSet for a lesion analysis report. CreateDataSet defines seven
 * tables, FillDataSet copies localized labels, patient fields and per-series measurement data into
 * rows, and getDataSet returns the result. The calls must run in that order: the tables are null
 * until CreateDataSet runs, and FillDataSet adds rows without clearing any. Per-series data sits
 * in parallel ArrayLists indexed by series position. Each of the three measurement kinds (Recist,
 * Crosshair, Volume) yields one row per lesion plus a total row for each series.
 */
using System;
using System.Collections;
using System.Data;

using lornevia.application.core.utilities;
using lornevia.core;
using lornevia.util;

namespace lornevia.application.mirror.ui.reportpage
{
    /// <summary> Creates the DataSet for the Lesion Analysis study report.
    ///           </summary>
    public partial class LesionStudyData : StudyData
    {
#region Member Variables

        /// <summary>
        /// Resource bundle name passed with the executing assembly to the locale resource manager
        /// for every label lookup in the constructor.
        /// </summary>
        private const String REPORT_RESOURCE_BUNDLE = "lornevia.application.mirror.ui.reportpage.resources.ReportsRes";

        /// <summary>
        /// Holds every table below. It stays null until CreateDataSet runs, so getDataSet returns
        /// null before then.
        /// </summary>
        private DataSet m_lesionReportDataSet;

        /// <summary>
        /// Each table field is assigned by CreateDataSet and written by FillDataSet; calling
        /// FillDataSet first throws on the first table access.
        /// </summary>
        private DataTable m_lesionPatientDt;
        private DataTable m_lesionSeriesDt;
        private DataTable m_recistInfoDt;
        private DataTable m_crosshairInfoDt;
        private DataTable m_volumeInfoDt;
        private DataTable m_lesionReportInfoDt;      
        /// <summary>
        /// Single-row table that carries the localized captions, so the report layout can bind its
        /// headings by column name.
        /// </summary>
        private DataTable m_reportLabelsDt;

        private String m_patientName;
        private String m_patientID;
        private String m_patientBirthDate;
        private String m_patientGender;
        private String m_layerName;
        private String m_userName;
        private String m_studyDate;

        /// <summary>
        /// Parallel per-series lists: its Count sets how many series FillDataSet processes, and
        /// every other per-series list must hold at least that many entries.
        /// </summary>
        private ArrayList m_seriesDescriptionList;
        private ArrayList m_studyDateList;
        /// <summary>
        /// Each element is cast to String[] in FillDataSet and must hold at least
        /// m_numRecistLesions lesion names for that series; the crosshair and volume ID lists
        /// follow the same rule with their own counts.
        /// </summary>
        private ArrayList m_recistIDsList;
        private ArrayList m_crosshairIDsList;
        private ArrayList m_volumeIDsList;
        /// <summary>
        /// Each element is a String[] of displayed values for one series. A "-" entry makes that
        /// series' total row show "-".
        /// </summary>
        private ArrayList m_recistValuesList;
        private ArrayList m_crosshairValuesList;
        private ArrayList m_volumeValuesList;
        /// <summary>
        /// One total string per series, used as given in the total row; FillDataSet does no
        /// summing.
        /// </summary>
        private ArrayList m_recistList;
        private ArrayList m_crosshairList;
        private ArrayList m_volumeList;

        /// <summary>
        /// Units appended to the total, indexed by series; these arrays start null and are only
        /// read when a total is shown.
        /// </summary>
        private String[] m_lesionCalibrationUnitsList;
        private String[] m_crosshairCalibrationUnitsList;
        private String[] m_volumeCalibrationUnitsList;

        private String m_studyDescription;
        private String m_physician;
        private String m_institution;

        /// <summary>
        /// Lesion count shared by all series for this measurement kind; zero skips the whole table
        /// for every series, totals included.
        /// </summary>
        private int m_numRecistLesions;
        private int m_numCrosshairLesions;
        private int m_numVolumeLesions;
        private String m_hospitalDemographics;

        private lornevia.application.core.interfaces.Logger m_logger;
#endregion Member Variables

        #region Labels
        // Report Labels
        private String m_lesionAnalysisReportLabel;
        private String m_patientNameLabel;
        private String m_patientIDLabel;
        private String m_genderLabel;
        private String m_dateOfBirthLabel;
        private String m_layerLabel;
        private String m_userLabel;
        private String m_recistLabel;
        private String m_seriesVsLesionValuesLabel;
        private String m_crosshairLabel;
        private String m_volumeLabel;
        private String m_notesLabel;
        private String m_totalLabel;
        private String m_institutionLabel;
        private String m_physicianLabel;
        private String m_studyDescriptionLabel;
        private String m_mdLabel;
        private String m_dateLabel;
        private String m_reportDateLabel;
        #endregion Labels

        /// <summary>Constructor.
        ///        </summary>  
        public LesionStudyData()
        {
            // Tables and the DataSet start null; CreateDataSet replaces them.
            m_lesionReportDataSet = null;
            m_lesionPatientDt = null;
            m_lesionSeriesDt = null;
            m_recistInfoDt = null;
            m_crosshairInfoDt = null;
            m_volumeInfoDt = null;
            m_lesionReportInfoDt = null;
            m_reportLabelsDt = null;

            // Units arrays start null.
            m_lesionCalibrationUnitsList = null;
            m_crosshairCalibrationUnitsList = null;
            m_volumeCalibrationUnitsList = null;

            // Lists start empty, so a FillDataSet with nothing loaded into them writes no series
            // or measurement rows.
            m_seriesDescriptionList = new ArrayList();
            m_studyDateList = new ArrayList();
            m_recistIDsList = new ArrayList();
            m_crosshairIDsList = new ArrayList();
            m_volumeIDsList = new ArrayList();
            m_recistValuesList = new ArrayList();
            m_crosshairValuesList = new ArrayList();
            m_volumeValuesList = new ArrayList();
            m_recistList = new ArrayList();
            m_crosshairList = new ArrayList();
            m_volumeList = new ArrayList();

            // The cast throws if the broker returns another type; every label below depends on
            // this lookup.
            LocaleResourceManager resourceManager = (LocaleResourceManager)ContextBroker.bindToObject("#LocaleResourceManager");
            // Labels are fetched once here and reused by every FillDataSet call, so they keep the
            // locale in effect at construction.
            m_lesionAnalysisReportLabel = (String)resourceManager.getResource(
                    System.Reflection.Assembly.GetExecutingAssembly(),
                    REPORT_RESOURCE_BUNDLE, "LesionAnalysisReport");
            m_patientNameLabel = (String)resourceManager.getResource(
                    System.Reflection.Assembly.GetExecutingAssembly(),
                    REPORT_RESOURCE_BUNDLE, "PatientName");
            m_patientIDLabel = (String)resourceManager.getResource(
                    System.Reflection.Assembly.GetExecutingAssembly(),
                    REPORT_RESOURCE_BUNDLE, "PatientID");
            m_genderLabel = (String)resourceManager.getResource(
                    System.Reflection.Assembly.GetExecutingAssembly(),
                    REPORT_RESOURCE_BUNDLE, "Gender");
            m_dateOfBirthLabel = (String)resourceManager.getResource(
                    System.Reflection.Assembly.GetExecutingAssembly(),
                    REPORT_RESOURCE_BUNDLE, "DateOfBirth");
            m_layerLabel = (String)resourceManager.getResource(
                    System.Reflection.Assembly.GetExecutingAssembly(),
                    REPORT_RESOURCE_BUNDLE, "Layer");
            m_userLabel = (String)resourceManager.getResource(
                    System.Reflection.Assembly.GetExecutingAssembly(),
                    REPORT_RESOURCE_BUNDLE, "User");
            m_recistLabel = (String)resourceManager.getResource(
                    System.Reflection.Assembly.GetExecutingAssembly(),
                    REPORT_RESOURCE_BUNDLE, "Recist");
            m_seriesVsLesionValuesLabel = (String)resourceManager.getResource(
                    System.Reflection.Assembly.GetExecutingAssembly(),
                    REPORT_RESOURCE_BUNDLE, "SeriesVsLesionValues");
            m_crosshairLabel = (String)resourceManager.getResource(
                    System.Reflection.Assembly.GetExecutingAssembly(),
                    REPORT_RESOURCE_BUNDLE, "Crosshair");
            m_volumeLabel = (String)resourceManager.getResource(
                    System.Reflection.Assembly.GetExecutingAssembly(),
                    REPORT_RESOURCE_BUNDLE, "Volume");
            m_notesLabel = (String)resourceManager.getResource(
                    System.Reflection.Assembly.GetExecutingAssembly(),
                    REPORT_RESOURCE_BUNDLE, "Notes");
            // Used as the LesionName of each total row, not as a column of the labels table.
            m_totalLabel = (String)resourceManager.getResource(
                    System.Reflection.Assembly.GetExecutingAssembly(),
                    REPORT_RESOURCE_BUNDLE, "Total");
            m_institutionLabel = (String)resourceManager.getResource(
                    System.Reflection.Assembly.GetExecutingAssembly(),
                    REPORT_RESOURCE_BUNDLE, "Institution");
            m_physicianLabel = (String)resourceManager.getResource(
                    System.Reflection.Assembly.GetExecutingAssembly(),
                    REPORT_RESOURCE_BUNDLE, "Physician");
            m_studyDescriptionLabel = (String)resourceManager.getResource(
                    System.Reflection.Assembly.GetExecutingAssembly(),
                    REPORT_RESOURCE_BUNDLE, "StudyDescription");
            m_mdLabel = (String)resourceManager.getResource(
                    System.Reflection.Assembly.GetExecutingAssembly(),
                    REPORT_RESOURCE_BUNDLE, "MD");
            m_dateLabel = (String)resourceManager.getResource(
                    System.Reflection.Assembly.GetExecutingAssembly(),
                    REPORT_RESOURCE_BUNDLE, "Date");
            m_reportDateLabel = (String)resourceManager.getResource(
                    System.Reflection.Assembly.GetExecutingAssembly(),
                    REPORT_RESOURCE_BUNDLE, "ReportDate");

            // Logger bound to this instance.
            m_logger = Log.getLogger(this);

        } // LesionStudyData()         

        /// <summary>Create the Lesion Analysis Report dataset.
        ///          </summary> 
        public override void CreateDataSet() 
        {
            #region Lesion Analysis Report Dataset
            // Calling CreateDataSet again discards the previous DataSet and its rows, giving a
            // fresh empty set.
            m_lesionReportDataSet = new DataSet("LesionStudyDataset");

            // Patient table structure
            m_lesionPatientDt = m_lesionReportDataSet.Tables.Add("PatientDemographics");
            // Type.GetType("System.String") yields the string type; the column names here must
            // match the keys FillDataSet writes.
            m_lesionPatientDt.Columns.Add("PatientName", Type.GetType("System.String"));
            m_lesionPatientDt.Columns.Add("PatientID", Type.GetType("System.String"));
            m_lesionPatientDt.Columns.Add("Gender", Type.GetType("System.String"));
            m_lesionPatientDt.Columns.Add("BirthDate", Type.GetType("System.String"));
            m_lesionPatientDt.Columns.Add("LayerName", Type.GetType("System.String"));
            m_lesionPatientDt.Columns.Add("User", Type.GetType("System.String"));

            // Series Info table structure.
            m_lesionSeriesDt = m_lesionReportDataSet.Tables.Add("SeriesInfo");
            // SeriesID here holds the series position as text, while the measurement tables put
            // the formatted series description under their SeriesID column.
            m_lesionSeriesDt.Columns.Add("SeriesID", Type.GetType("System.String"));
            m_lesionSeriesDt.Columns.Add("SeriesDescription", Type.GetType("System.String"));
            m_lesionSeriesDt.Columns.Add("StudyDescription", Type.GetType("System.String"));
            m_lesionSeriesDt.Columns.Add("StudyDate", Type.GetType("System.String"));
            m_lesionSeriesDt.Columns.Add("Institution", Type.GetType("System.String"));
            m_lesionSeriesDt.Columns.Add("Physician", Type.GetType("System.String"));

            // Recist table structure.
            m_recistInfoDt = m_lesionReportDataSet.Tables.Add("RecistInfo");
            // Index orders rows within one series: 0 to count-1 for lesions, count for the total
            // row.
            m_recistInfoDt.Columns.Add("Index", Type.GetType("System.UInt16"));
            // DicomStudyDate holds the study date with the series position appended, giving a
            // value distinct per series.
            m_recistInfoDt.Columns.Add("DicomStudyDate", Type.GetType("System.String"));
            m_recistInfoDt.Columns.Add("SeriesID", Type.GetType("System.String"));
            m_recistInfoDt.Columns.Add("LesionName", Type.GetType("System.String"));
            m_recistInfoDt.Columns.Add("LesionValue", Type.GetType("System.String"));

            // Crosshair table structure.
            m_crosshairInfoDt = m_lesionReportDataSet.Tables.Add("CrosshairInfo");
            // Same layout as RecistInfo, so one report section design can serve each measurement
            // kind.
            m_crosshairInfoDt.Columns.Add("Index", Type.GetType("System.UInt16"));
            m_crosshairInfoDt.Columns.Add("DicomStudyDate", Type.GetType("System.String"));
            m_crosshairInfoDt.Columns.Add("SeriesID", Type.GetType("System.String"));
            m_crosshairInfoDt.Columns.Add("LesionName", Type.GetType("System.String"));
            m_crosshairInfoDt.Columns.Add("LesionValue", Type.GetType("System.String"));

            // Volume table structure.
            m_volumeInfoDt = m_lesionReportDataSet.Tables.Add("VolumeInfo");
            // Same layout as RecistInfo.
            m_volumeInfoDt.Columns.Add("Index", Type.GetType("System.UInt16"));
            m_volumeInfoDt.Columns.Add("DicomStudyDate", Type.GetType("System.String"));
            m_volumeInfoDt.Columns.Add("SeriesID", Type.GetType("System.String"));
            m_volumeInfoDt.Columns.Add("LesionName", Type.GetType("System.String"));
            m_volumeInfoDt.Columns.Add("LesionValue", Type.GetType("System.String"));

            // Report Info table structure.
            m_lesionReportInfoDt = m_lesionReportDataSet.Tables.Add("ReportInfo");
            // Free-text notes column plus hospital details for the report footer.
            m_lesionReportInfoDt.Columns.Add("DoctorsNotes", Type.GetType("System.String"));
            m_lesionReportInfoDt.Columns.Add("HospitalDemographics", Type.GetType("System.String"));

            // Report Labels table
            m_reportLabelsDt = m_lesionReportDataSet.Tables.Add("ReportLabels");
            // Each column here receives one label from the constructor in FillDataSet.
            m_reportLabelsDt.Columns.Add("LesionAnalysisReport", Type.GetType("System.String"));
            m_reportLabelsDt.Columns.Add("PatientName", Type.GetType("System.String"));
            m_reportLabelsDt.Columns.Add("PatientID", Type.GetType("System.String"));
            m_reportLabelsDt.Columns.Add("Gender", Type.GetType("System.String"));
            m_reportLabelsDt.Columns.Add("DateOfBirth", Type.GetType("System.String"));
            m_reportLabelsDt.Columns.Add("Layer", Type.GetType("System.String"));
            m_reportLabelsDt.Columns.Add("User", Type.GetType("System.String"));
            m_reportLabelsDt.Columns.Add("Recist", Type.GetType("System.String"));
            m_reportLabelsDt.Columns.Add("SeriesVsLesionValues", Type.GetType("System.String"));
            m_reportLabelsDt.Columns.Add("Crosshair", Type.GetType("System.String"));
            m_reportLabelsDt.Columns.Add("Volume", Type.GetType("System.String"));
            m_reportLabelsDt.Columns.Add("Notes", Type.GetType("System.String")); 
            // MD, Date and ReportDate follow Notes; the layout reads them by name, so their order
            // does not matter.
            m_reportLabelsDt.Columns.Add("MD", Type.GetType("System.String")); 
            m_reportLabelsDt.Columns.Add("Date", Type.GetType("System.String")); 
            m_reportLabelsDt.Columns.Add("ReportDate", Type.GetType("System.String")); 
          
            #endregion Lesion Analysis Report Dataset
        }// CreateDataSet()
        
        /// <summary> Fills the DataSet.
        ///           </summary> 
        public override void FillDataSet() 
        {
            // Runs before any row is built, because every row below copies member fields and
            // lists, and those lists are empty after construction.
            loadData();

            // One row variable is reused for each table; each NewRow must be added before it is
            // replaced.
            DataRow row = null;

            #region Report Labels Table
            // Exactly one label row is added per FillDataSet call; calling it twice leaves two.
            row = m_reportLabelsDt.NewRow(); 
            row["LesionAnalysisReport"] = m_lesionAnalysisReportLabel;
            row["PatientName"] = m_patientNameLabel;
            row["PatientID"] = m_patientIDLabel;
            row["Gender"] = m_genderLabel;
            row["DateOfBirth"] = m_dateOfBirthLabel;
            row["Layer"] = m_layerLabel;
            row["User"] = m_userLabel;
            row["Recist"] = m_recistLabel;
            row["SeriesVsLesionValues"] = m_seriesVsLesionValuesLabel;
            row["Crosshair"] = m_crosshairLabel;
            row["Volume"] = m_volumeLabel;
            row["Notes"] = m_notesLabel;
            row["MD"] = m_mdLabel;
            row["Date"] = m_dateLabel;
            row["ReportDate"] = m_reportDateLabel;
            m_reportLabelsDt.Rows.Add(row);
            #endregion Report Labels Table

            #region Patient Table Creation
            // One patient row, copied from the fields loadData prepared.
            row = m_lesionPatientDt.NewRow(); 
            row["PatientName"] = m_patientName;
            row["PatientID"] = m_patientID;
            row["Gender"] = m_patientGender;
            row["BirthDate"] = m_patientBirthDate;
            row["LayerName"] = m_layerName;      
            row["User"] = m_userName;
            m_lesionPatientDt.Rows.Add(row); 
            #endregion Patient Table Creation

            #region Report Info
            // Notes start blank; only the hospital details come from member state.
            row = m_lesionReportInfoDt.NewRow();
            row["DoctorsNotes"] = "";
            // A null value here makes DataRow throw, since it accepts DBNull rather than null.
            row["HospitalDemographics"] = m_hospitalDemographics;
            m_lesionReportInfoDt.Rows.Add(row);
            #endregion Report Info

            #region Series and Measurement Tables Creation

            // Iterate the selected lesion studies dataset
            for (int i = 0; i < m_seriesDescriptionList.Count; i++)
            {
                // Series position as text, appended to the study date in every measurement row so
                // series that share a date still differ.
                string j = i.ToString();

                // One SeriesInfo row per series, added before its measurement rows.
                row = m_lesionSeriesDt.NewRow(); 

                // SeriesID
                row["SeriesID"] = i.ToString();

                // StudyDate
                row["StudyDate"] = (string)m_studyDateList[i];

                // Institution
                row["Institution"] = m_institution;

                // Physician
                row["Physician"] = m_physician;

                // SeriesDescription
                String serieDescription = FormattingUtils.getFormattedDate((String)m_studyDateList[i]) + " "
                         + (String)m_seriesDescriptionList[i];
                // Formatted study date, a space, then the description; this same text goes into
                // the SeriesID column of every measurement row for this series.
                row["SeriesDescription"] = serieDescription;

                // StudyDescription
                row["StudyDescription"] = m_studyDescription;

                // Added before the measurement tables so that SeriesInfo rows stay in series
                // order.
                m_lesionSeriesDt.Rows.Add(row); // Add this Serie to the table.

                // Stays true until any lesion value is "-"; it then picks "-" for the total row.
                bool hasValue = true;

                // Recist table
                if (m_numRecistLesions > 0)
                {
                    // Recist ID's and Lesion Values.
                    String[] tempIDs = (String[])m_recistIDsList[i];
                    // Both arrays are indexed by k up to m_numRecistLesions - 1; a shorter array
                    // throws IndexOutOfRangeException.
                    String[] tempVals = (String[])m_recistValuesList[i];
                    // Total comes precomputed per series and is shown only if every value is
                    // present.
                    String totalMeasurementValue = (String)m_recistList[i];

                    // Iterate the measurements for this Study.
                    for (int k = 0; k < m_numRecistLesions; k++)
                    {
                       // Fill in the Recist values.
                        row = m_recistInfoDt.NewRow();
                        // The cast to ushort truncates in an unchecked context, so counts above
                        // 65535 would wrap the Index.
                        row["Index"] = (ushort)k;
                        row["SeriesID"] = serieDescription;
                        // ArrayList element plus string concatenates: a study date "D" at series 2
                        // gives "D2".
                        row["DicomStudyDate"] = m_studyDateList[i] + j;

                        // Lesion names and values keep their array order, so row k pairs
                        // tempIDs[k] with tempVals[k].
                        row["LesionName"] = tempIDs[k];
                        row["LesionValue"] = tempVals[k];

                        // Check if any of the values is "-".
                        if ((hasValue == true) && (tempVals[k].Equals("-") == true))
                        {
                            // The flag never goes back to true within this table, so one "-" is
                            // enough to suppress the total.
                            hasValue = false;
                        }

                        // Each lesion row is added inside the loop, so rows appear in k order
                        // before the total.
                        m_recistInfoDt.Rows.Add(row);
                    }


                    /* Fill in the sum of the measurement values + units. If there was
                    * no measurement data, then fill in the"-" in the report instead. */
                    row = m_recistInfoDt.NewRow();
                    // Total row Index equals the lesion count: with 3 lesions, rows 0, 1 and 2 are
                    // lesions and row 3 is the total.
                    row["Index"] = (ushort)(m_numRecistLesions);
                    // Same series text as the lesion rows, so the total groups with them.
                    row["SeriesID"] = serieDescription;
                    row["DicomStudyDate"] = m_studyDateList[i] + j;
                    row["LesionName"] = m_totalLabel;
                    // With values "12.5" and "8.0", total "20.5" and units "mm", this gives "20.5
                    // mm"; if either value were "-" it gives "-" and the units array is not read.
                    row["LesionValue"] = !hasValue ? "-" : totalMeasurementValue + " "
                        + m_lesionCalibrationUnitsList[i];

                    // Added after all lesion rows of this series, keeping the total last.
                    m_recistInfoDt.Rows.Add(row);
                }


                // Reset so that a "-" in Recist values does not hide the Crosshair total.
                hasValue = true;

                // Crosshair table
                if (m_numCrosshairLesions > 0)
                {
                    // Crosshair ID's and Lesion Values.
                    String[] tempCrosshairIDs = (String[])m_crosshairIDsList[i];
                    // Arrays must hold at least m_numCrosshairLesions entries for this series.
                    String[] tempCrosshairVals = (String[])m_crosshairValuesList[i];
                    String totalMeasurementValue = (String)m_crosshairList[i];
                    
                    // Iterate the measurements for this Series.
                    for (int k = 0; k < m_numCrosshairLesions; k++)
                    {
                        // Fill in the Crosshair values. 
                        row = m_crosshairInfoDt.NewRow();
                        // Same Index scheme as Recist: lesions 0 to count-1, total at count.
                        row["Index"] = (ushort)(k);
                        row["SeriesID"] = serieDescription;
                        row["DicomStudyDate"] = m_studyDateList[i] + j;
                        row["LesionName"] = tempCrosshairIDs[k];
                        row["LesionValue"] = tempCrosshairVals[k];

                        // Only this series' crosshair values decide the crosshair total.
                        if ((hasValue == true) && (tempCrosshairVals[k].Equals("-") == true))
                        {
                            hasValue = false;
                        }

                        // Rows land in lesion order ahead of the total.
                        m_crosshairInfoDt.Rows.Add(row);
                    }

                    /* Fill in the sum of the measurement values + units. If there was
                    * no measurement data, then fill in the"-" in the report instead. */
                    row = m_crosshairInfoDt.NewRow();
                    // Total Index equals the crosshair lesion count.
                    row["Index"] = (ushort)(m_numCrosshairLesions);
                    row["SeriesID"] = serieDescription;
                    row["DicomStudyDate"] = m_studyDateList[i] + j;

                    row["LesionName"] = m_totalLabel;
                    // Units come from the crosshair array at the series index and are read only
                    // when every value is present.
                    row["LesionValue"] = !hasValue ? "-" : totalMeasurementValue + " "
                           + m_crosshairCalibrationUnitsList[i];

                    // One total row per series for crosshair data.
                    m_crosshairInfoDt.Rows.Add(row);
                }

                // Reset again so the Volume total depends only on volume values.
                hasValue = true;

                // Volume table
                if (m_numVolumeLesions > 0)
                {
                    // Volume ID's and Lesion Values.
                    String[] tempVolumeIds = (String[])m_volumeIDsList[i];
                    // Arrays must hold at least m_numVolumeLesions entries for this series.
                    String[] tempVolumeVals = (String[])m_volumeValuesList[i];
                    String totalMeasurementValue = (String)m_volumeList[i];

                    // Iterate the measurements for this Study.
                    for (int k = 0; k < m_numVolumeLesions; k++)
                    {
                        // Fill in the Volume values. 
                        row = m_volumeInfoDt.NewRow();
                        // Same Index scheme: lesions first, total at the count.
                        row["Index"] = (ushort)(k);
                        row["SeriesID"] = serieDescription;
                        row["DicomStudyDate"] = m_studyDateList[i] + j;
                        row["LesionName"] = tempVolumeIds[k];
                        row["LesionValue"] = tempVolumeVals[k];

                        // Any "-" among this series' volume values turns the total into "-".
                        if ((hasValue == true) && (tempVolumeVals[k].Equals("-") == true))
                        {
                            hasValue = false;
                        }

                        // Lesion rows are added in k order.
                        m_volumeInfoDt.Rows.Add(row);
                    }

                    /* Fill in the sum of the measurement values + units. If there was
                    * no measurement data, then fill in the"-" in the report instead. */
                    row = m_volumeInfoDt.NewRow();
                    // Total Index equals the volume lesion count.
                    row["Index"] = (ushort)(m_numVolumeLesions);
                    row["SeriesID"] = serieDescription;
                    row["DicomStudyDate"] = m_studyDateList[i] + j;
                    row["LesionName"] = m_totalLabel;
                    // Volume total plus units, or "-" when a value is missing; the units array is
                    // read only in the first case.
                    row["LesionValue"] = !hasValue ? "-" : totalMeasurementValue + " "
                                + m_volumeCalibrationUnitsList[i];

                    // Last row written for this series; the loop then moves to the next series
                    // position.
                    m_volumeInfoDt.Rows.Add(row);
                }
            }
            #endregion Series and Measurement Tables Creation
            // DataSet is now set.
        } // FillDataSet()

        /// Returns the LesionStudy DataSet.
        public override DataSet getDataSet()
        {
            // Returns the live DataSet, not a copy; null before CreateDataSet, and empty tables
            // until FillDataSet.
            return m_lesionReportDataSet;

        } // getDataSet()
    }
}
