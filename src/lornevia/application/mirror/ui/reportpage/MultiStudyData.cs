/*
 * Builds the tabular data behind a multi-study report page, with one reference series and any
 * number of compare series. The constructor loads localized label and title texts; CreateDataSet
 * then defines an empty DataSet of eleven tables, and FillDataSet calls loadData and writes one
 * row of labels, one patient row, one report-info row and, per series, rows for study info,
 * measurements, images and scatter-graph points. CreateDataSet must run before FillDataSet,
 * because FillDataSet writes into the table fields it sets. Series 0 reads the scalar reference
 * fields; every other index reads slot i of the per-series arrays. getDataSet hands the result to
 * the caller, and getReportTitle and imagesAvailable answer questions about it.
 */
#pragma warning disable 108

using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Reflection;
using lornevia.application.core.interfaces;
using lornevia.application.core.utilities;
using lornevia.core;
using lornevia.util;

namespace lornevia.application.mirror.ui.reportpage
{
	/// <summary> Collects and manages the study data and supporting data for the report page. Converts the data into a form the
	/// report page can use. Inherits from StudyData so the report frame can call the appropriate methods in this class if it
	/// is provided an instance of StudyData.
	/// *
	/// </summary>
	public partial class MultiStudyData : StudyData
	{
		/// <summary>
		/// Owns every table below; stays null until CreateDataSet runs, so getDataSet returns null
		/// before that.
		/// </summary>
		private System.Data.DataSet m_multiReportDataSet = null;
		
		/// <summary>Demographic info table </summary>
		private System.Data.DataTable m_multiPatientDt = null;
		
		/// <summary>Demographic info table </summary>
		private System.Data.DataTable m_multiStudyDt = null;
		
		/// <summary>Series Volume measurments table </summary>
		private System.Data.DataTable m_multiVolumeMeasDt = null;
		
		/// <summary>Series ADC measurements Table </summary>
		private System.Data.DataTable m_multiADCMeasurementsDt = null;
		
		/// <summary>Series ScatterGraph Table </summary>
		private System.Data.DataTable m_multiScatterGraphDt = null;
		
		/// <summary>Volume measurement Info Table </summary>
		private System.Data.DataTable m_measurementInfoDt = null;
		
		/// <summary>ADC measurement Info Table </summary>
		private System.Data.DataTable m_ADCmeasurementInfoDt = null;
		
		/// <summary>Report Demographics </summary>
		private System.Data.DataTable m_multiReportInfoDt = null;
		
		/// <summary>Report Labels </summary>
		private System.Data.DataTable m_reportLabelsDt = null;
		
		/// <summary>Reference Series Demographics Table</summary>
		private System.Data.DataTable m_refSeriesDemographicsDt = null;
		
		/// <summary>info about the images of each series </summary>
		private System.Data.DataTable m_imageInfoDt = null;
		
		/// <summary>patient Info</summary>
		private double m_surfaceArea = 0.0;
		
		/// <summary>
		/// Number of series the fill loops walk, with the reference series at index 0; at 0 both
		/// loops are skipped and only the label, patient and report-info rows are written.
		/// </summary>
		private int m_numSeries = 0;
		
		/// <summary>
		/// Patient and session texts copied into the single PatientDemographics row.
		/// </summary>
		private string m_patientName;
		private string m_patientID;
		private string m_layerName;
		private string m_userName;
		
		/// <summary>
		/// Values for the reference series (index 0); apart from the gender and birth date,
		/// FillDataSet reads them only when i is 0.
		/// </summary>
		private string m_patientBirthDate;
		private string m_patientGender;
		private string m_studyDate;
		private string m_accessionNum;
		private string m_seriesDescription;
		private string m_studyDescription;
		private string m_physician;
		private string m_institution;
		
		/// <summary>
		/// Per-series texts indexed by series number. They start with one slot each, so they must
		/// be replaced by arrays of at least m_numSeries entries before FillDataSet indexes past
		/// slot 0. Slot 0 is still read for the reference series' description, institution and
		/// physician.
		/// </summary>
		private string[] m_compareStudyDate = new string[1];
		private string[] m_compareSeriesDescription = new string[1];
		private string[] m_compareStudyDescription = new string[1];
		private string[] m_comparePhysician = new string[1];
		private string[] m_compareInstitution = new string[1];
		private string[] m_compareAccessionNum = new string[1];
		
		/// <summary>
		/// One flat float array per series, read as consecutive triples of (index, reference value,
		/// compare value); a null value makes FillDataSet log an error and skip the scatter-graph
		/// rows.
		/// </summary>
		private float[][] m_scatterPlotData = null;
		private int[] m_scatterPlotOffsets = null;
		/// <summary>
		/// Per-series measurement values indexed like the compare arrays, with slot 0 used for the
		/// reference series; each needs at least m_numSeries entries once FillDataSet runs.
		/// </summary>
		private double[] m_volume = new double[1];
		private double[] m_maxDiameter = new double[1];
		private double[] m_increasingTumorVoxels = new double[1];
		private double[] m_decreasingTumorVoxels = new double[1];
		private double[] m_stableTumorVoxels = new double[1];
		private double[] m_WHOMeasurement = new double[1];
		private double[] m_min = new double[1];
		private double[] m_max = new double[1];
		private double[] m_mean = new double[1];
		private double[] m_standardDeviation = new double[1];
		int m_unitDecimals;
		/// <summary>
		/// Unit text put into the {0} placeholder of the unit labels and into the Unit column of
		/// the patient row.
		/// </summary>
		string m_unitLabel;
		/// <summary>
		/// Written as a double into the Threshold column of the patient row.
		/// </summary>
		private double m_threshold;
		
		/// <summary>Global logger </summary>
		private lornevia.application.core.interfaces.Logger m_logger = null;
		
		/// <summary>Bitmaps of each series </summary>
		private List<List<Image>> m_seriesImages = null;
		

		
		
		/// <summary>
		/// Localized label texts. Most are read from the ReportsRes resources in the constructor
		/// and copied into the ReportLabels row; the *_Unit ones are format strings that
		/// combineLabel completes with the unit text.
		/// </summary>
		private System.String m_reportLabel;
		private System.String m_patientNameLabel;
		private System.String m_patientIDLabel;
		private System.String m_medicalRecordNumLabel;
		private System.String m_genderLabel;
		private System.String m_dateOfBirthLabel;
		private System.String m_layerLabel;
		private System.String m_userLabel;
		private System.String m_reportDateLabel;
		private System.String m_studyDateLabel;
		private System.String m_accessionNumLabel;
		private System.String m_physicianLabel;
		private System.String m_studyDescriptionLabel;
		private System.String m_stableLabel;
		private System.String m_increasing_Unit_PercentageLabel;
		private System.String m_stable_Unit_PercentageLabel;
		private System.String m_decreasing_Unit_PercentageLabel;
		private System.String m_percentageLabel;
		private System.String m_unit_PercentageLabel;
		private System.String m_thresholdLabel;
		private System.String m_institutionLabel;
		private System.String m_seriesDescriptionLabel;
		private System.String m_volumeUnitLabel;
		private System.String m_recistUnitLabel;
		private System.String m_crosshairUnitLabel;
		private System.String m_minLabel;
		private System.String m_maxLabel;
		private System.String m_meanLabel;
		private System.String m_min_UnitLabel;
		private System.String m_max_UnitLabel;
		private System.String m_mean_UnitLabel;
		private System.String m_standardDeviation_UnitLabel;
		private System.String m_compareLabel;
		private System.String m_referenceLabel;
		private System.String m_compare_UnitLabel;
		private System.String m_reference_UnitLabel;
		private System.String m_functionalMeasurementsLabel;
		private System.String m_volumeMeasurementsLabel;
		private System.String m_notesLabel;
		private System.String m_stdDevLabel;
		private System.String m_recistLabel;
		private System.String m_crosshairLabel;
		private System.String m_volumeLabel;
		private System.String m_increaseLabel;
		private System.String m_decreaseLabel;
		private System.String m_refLabel;
		/// <summary>
		/// Copied into the HospitalDemographics column of the single ReportInfo row.
		/// </summary>
		private System.String m_hospitalDemographics;
		private System.String m_mdLabel;
		private System.String m_dateLabel;
		
		
		
		
		/// <summary>
		/// Localized fallback titles that getReportTitle uses when no preference overrides them,
		/// one for each recognized unit.
		/// </summary>
		private System.String m_defaultADCTitle;
		
		private System.String m_defaultPETTitle;
		private System.String m_defaultHUTitle;
		
		
		/// <summary>
		/// Title returned for any unit that getReportTitle does not recognize; no preference lookup
		/// applies to it.
		/// </summary>
		private System.String m_defaultReportTitle;
		
		/// <summary>
		/// Resets the table fields and per-series arrays, then reads each title and label text from
		/// the same resource base name in the executing assembly.
		/// </summary>
		public MultiStudyData()
		{
			LocaleResourceManager stringManage;
			
			// Repeats the field initializers: all tables null and each per-series array a single
			// slot, so an instance starts empty.
			m_multiReportDataSet = null;
			m_multiPatientDt = null;
			m_multiStudyDt = null;
			m_multiVolumeMeasDt = null;
			m_multiADCMeasurementsDt = null;
			m_multiScatterGraphDt = null;
			m_measurementInfoDt = null;
			m_ADCmeasurementInfoDt = null;
			m_multiReportInfoDt = null;
			m_reportLabelsDt = null;
			m_refSeriesDemographicsDt = null;
			m_imageInfoDt = null;
			m_surfaceArea = 0.0;
			
			m_compareStudyDate = new string[1];
			m_compareSeriesDescription = new string[1];
			m_compareStudyDescription = new string[1];
			m_comparePhysician = new string[1];
			m_compareInstitution = new string[1];
			m_compareAccessionNum = new string[1];
			
			m_volume = new double[1];
			m_maxDiameter = new double[1];
			m_increasingTumorVoxels = new double[1];
			m_decreasingTumorVoxels = new double[1];
			m_stableTumorVoxels = new double[1];
			m_WHOMeasurement = new double[1];
			m_min = new double[1];
			m_max = new double[1];
			m_mean = new double[1];
			m_standardDeviation = new double[1];
			
			//Get the string manager
			stringManage = (LocaleResourceManager) ContextBroker.bindToObject("#LocaleResourceManager");
			
			// The manager is looked up by name through ContextBroker, and each result is cast to
			// string, so a non-string resource value throws InvalidCastException here.
			m_defaultReportTitle = (string) stringManage.getResource(System.Reflection.Assembly.GetExecutingAssembly(), "lornevia.application.mirror.ui.reportpage.resources.ReportsRes", "DefaultMultiStudyTitle");
			
			m_defaultADCTitle = (string) stringManage.getResource(System.Reflection.Assembly.GetExecutingAssembly(), "lornevia.application.mirror.ui.reportpage.resources.ReportsRes", "DefaultMultiStudyTitleADC");
			
			m_defaultPETTitle = (string) stringManage.getResource(System.Reflection.Assembly.GetExecutingAssembly(), "lornevia.application.mirror.ui.reportpage.resources.ReportsRes", "DefaultMultiStudyTitlePET");
			m_defaultHUTitle = (string) stringManage.getResource(System.Reflection.Assembly.GetExecutingAssembly(), "lornevia.application.mirror.ui.reportpage.resources.ReportsRes", "DefaultMultiStudyTitleHU");
			
			
			m_mdLabel = (string) stringManage.getResource(System.Reflection.Assembly.GetExecutingAssembly(), "lornevia.application.mirror.ui.reportpage.resources.ReportsRes", "MD");
			m_dateLabel = (string) stringManage.getResource(System.Reflection.Assembly.GetExecutingAssembly(), "lornevia.application.mirror.ui.reportpage.resources.ReportsRes", "Date");
			
			m_patientNameLabel = (string) stringManage.getResource(System.Reflection.Assembly.GetExecutingAssembly(), "lornevia.application.mirror.ui.reportpage.resources.ReportsRes", "PatientName");
			m_patientIDLabel = (string) stringManage.getResource(System.Reflection.Assembly.GetExecutingAssembly(), "lornevia.application.mirror.ui.reportpage.resources.ReportsRes", "PatientID");
			m_medicalRecordNumLabel = (string) stringManage.getResource(System.Reflection.Assembly.GetExecutingAssembly(), "lornevia.application.mirror.ui.reportpage.resources.ReportsRes", "MedicalRecordNum");
			m_genderLabel = (string) stringManage.getResource(System.Reflection.Assembly.GetExecutingAssembly(), "lornevia.application.mirror.ui.reportpage.resources.ReportsRes", "Gender");
			m_dateOfBirthLabel = (string) stringManage.getResource(System.Reflection.Assembly.GetExecutingAssembly(), "lornevia.application.mirror.ui.reportpage.resources.ReportsRes", "DateOfBirth");
			m_layerLabel = (string) stringManage.getResource(System.Reflection.Assembly.GetExecutingAssembly(), "lornevia.application.mirror.ui.reportpage.resources.ReportsRes", "Layer");
			m_userLabel = (string) stringManage.getResource(System.Reflection.Assembly.GetExecutingAssembly(), "lornevia.application.mirror.ui.reportpage.resources.ReportsRes", "User");
			m_reportDateLabel = (string) stringManage.getResource(System.Reflection.Assembly.GetExecutingAssembly(), "lornevia.application.mirror.ui.reportpage.resources.ReportsRes", "ReportDate");
			m_studyDateLabel = (string) stringManage.getResource(System.Reflection.Assembly.GetExecutingAssembly(), "lornevia.application.mirror.ui.reportpage.resources.ReportsRes", "StudyDate");
			m_accessionNumLabel = (string) stringManage.getResource(System.Reflection.Assembly.GetExecutingAssembly(), "lornevia.application.mirror.ui.reportpage.resources.ReportsRes", "AccessionNum");
			m_physicianLabel = (string) stringManage.getResource(System.Reflection.Assembly.GetExecutingAssembly(), "lornevia.application.mirror.ui.reportpage.resources.ReportsRes", "Physician");
			m_studyDescriptionLabel = (string) stringManage.getResource(System.Reflection.Assembly.GetExecutingAssembly(), "lornevia.application.mirror.ui.reportpage.resources.ReportsRes", "StudyDescription");
			m_stableLabel = (string) stringManage.getResource(System.Reflection.Assembly.GetExecutingAssembly(), "lornevia.application.mirror.ui.reportpage.resources.ReportsRes", "Stable");
			m_increasing_Unit_PercentageLabel = (string) stringManage.getResource(System.Reflection.Assembly.GetExecutingAssembly(), "lornevia.application.mirror.ui.reportpage.resources.ReportsRes", "Increasing_Unit_Percentage");
			m_stable_Unit_PercentageLabel = (string) stringManage.getResource(System.Reflection.Assembly.GetExecutingAssembly(), "lornevia.application.mirror.ui.reportpage.resources.ReportsRes", "Stable_Unit_Percentage");
			m_decreasing_Unit_PercentageLabel = (string) stringManage.getResource(System.Reflection.Assembly.GetExecutingAssembly(), "lornevia.application.mirror.ui.reportpage.resources.ReportsRes", "Decreasing_Unit_Percentage");
			m_unit_PercentageLabel = (string) stringManage.getResource(System.Reflection.Assembly.GetExecutingAssembly(), "lornevia.application.mirror.ui.reportpage.resources.ReportsRes", "Unit_Percentage");
			m_percentageLabel = (string) stringManage.getResource(System.Reflection.Assembly.GetExecutingAssembly(), "lornevia.application.mirror.ui.reportpage.resources.ReportsRes", "Percentage");
			m_thresholdLabel = (string) stringManage.getResource(System.Reflection.Assembly.GetExecutingAssembly(), "lornevia.application.mirror.ui.reportpage.resources.ReportsRes", "Threshold");
			m_institutionLabel = (string) stringManage.getResource(System.Reflection.Assembly.GetExecutingAssembly(), "lornevia.application.mirror.ui.reportpage.resources.ReportsRes", "Institution");
			m_seriesDescriptionLabel = (string) stringManage.getResource(System.Reflection.Assembly.GetExecutingAssembly(), "lornevia.application.mirror.ui.reportpage.resources.ReportsRes", "SeriesDescription");
			m_volumeUnitLabel = (string) stringManage.getResource(System.Reflection.Assembly.GetExecutingAssembly(), "lornevia.application.mirror.ui.reportpage.resources.ReportsRes", "VolumeUnit");
			m_recistUnitLabel = (string) stringManage.getResource(System.Reflection.Assembly.GetExecutingAssembly(), "lornevia.application.mirror.ui.reportpage.resources.ReportsRes", "RecistUnit");
			m_crosshairUnitLabel = (string) stringManage.getResource(System.Reflection.Assembly.GetExecutingAssembly(), "lornevia.application.mirror.ui.reportpage.resources.ReportsRes", "CrosshairUnit");
			m_minLabel = (string) stringManage.getResource(System.Reflection.Assembly.GetExecutingAssembly(), "lornevia.application.mirror.ui.reportpage.resources.ReportsRes", "Min");
			m_maxLabel = (string) stringManage.getResource(System.Reflection.Assembly.GetExecutingAssembly(), "lornevia.application.mirror.ui.reportpage.resources.ReportsRes", "Max");
			m_meanLabel = (string) stringManage.getResource(System.Reflection.Assembly.GetExecutingAssembly(), "lornevia.application.mirror.ui.reportpage.resources.ReportsRes", "Mean");
			m_min_UnitLabel = (string) stringManage.getResource(System.Reflection.Assembly.GetExecutingAssembly(), "lornevia.application.mirror.ui.reportpage.resources.ReportsRes", "Min_Unit");
			m_max_UnitLabel = (string) stringManage.getResource(System.Reflection.Assembly.GetExecutingAssembly(), "lornevia.application.mirror.ui.reportpage.resources.ReportsRes", "Max_Unit");
			m_mean_UnitLabel = (string) stringManage.getResource(System.Reflection.Assembly.GetExecutingAssembly(), "lornevia.application.mirror.ui.reportpage.resources.ReportsRes", "Mean_Unit");
			m_standardDeviation_UnitLabel = (string) stringManage.getResource(System.Reflection.Assembly.GetExecutingAssembly(), "lornevia.application.mirror.ui.reportpage.resources.ReportsRes", "StdDeviation_Unit");
			m_compareLabel = (string) stringManage.getResource(System.Reflection.Assembly.GetExecutingAssembly(), "lornevia.application.mirror.ui.reportpage.resources.ReportsRes", "Compare");
			m_referenceLabel = (string) stringManage.getResource(System.Reflection.Assembly.GetExecutingAssembly(), "lornevia.application.mirror.ui.reportpage.resources.ReportsRes", "Reference");
			m_compare_UnitLabel = (string) stringManage.getResource(System.Reflection.Assembly.GetExecutingAssembly(), "lornevia.application.mirror.ui.reportpage.resources.ReportsRes", "Compare_Unit");
			m_reference_UnitLabel = (string) stringManage.getResource(System.Reflection.Assembly.GetExecutingAssembly(), "lornevia.application.mirror.ui.reportpage.resources.ReportsRes", "Reference_Unit");
			m_functionalMeasurementsLabel = (string) stringManage.getResource(System.Reflection.Assembly.GetExecutingAssembly(), "lornevia.application.mirror.ui.reportpage.resources.ReportsRes", "FunctionalMeasurements");
			m_volumeMeasurementsLabel = (string) stringManage.getResource(System.Reflection.Assembly.GetExecutingAssembly(), "lornevia.application.mirror.ui.reportpage.resources.ReportsRes", "VolumeMeasurements");
			m_notesLabel = (string) stringManage.getResource(System.Reflection.Assembly.GetExecutingAssembly(), "lornevia.application.mirror.ui.reportpage.resources.ReportsRes", "Notes");
			m_stdDevLabel = (string) stringManage.getResource(System.Reflection.Assembly.GetExecutingAssembly(), "lornevia.application.mirror.ui.reportpage.resources.ReportsRes", "StdDev");
			m_recistLabel = (string) stringManage.getResource(System.Reflection.Assembly.GetExecutingAssembly(), "lornevia.application.mirror.ui.reportpage.resources.ReportsRes", "Recist");
			m_crosshairLabel = (string) stringManage.getResource(System.Reflection.Assembly.GetExecutingAssembly(), "lornevia.application.mirror.ui.reportpage.resources.ReportsRes", "Crosshair");
			m_volumeLabel = (string) stringManage.getResource(System.Reflection.Assembly.GetExecutingAssembly(), "lornevia.application.mirror.ui.reportpage.resources.ReportsRes", "Volume");
			m_increaseLabel = (string) stringManage.getResource(System.Reflection.Assembly.GetExecutingAssembly(), "lornevia.application.mirror.ui.reportpage.resources.ReportsRes", "Increase");
			m_decreaseLabel = (string) stringManage.getResource(System.Reflection.Assembly.GetExecutingAssembly(), "lornevia.application.mirror.ui.reportpage.resources.ReportsRes", "Decrease");
			m_refLabel = (string) stringManage.getResource(System.Reflection.Assembly.GetExecutingAssembly(), "lornevia.application.mirror.ui.reportpage.resources.ReportsRes", "REF");
			
			// Obtained last. FillDataSet uses it to report missing scatter-plot data.
			m_logger = Log.getLogger(this);
		}
		
		
		/// <summary> create report dataset
		/// *
		/// </summary>
		public override void  CreateDataSet()
		{
			
			// Each call makes a new DataSet and new tables, so any rows from an earlier fill are
			// dropped.
			m_multiReportDataSet = new System.Data.DataSet("MultiStudyDataset");
			m_reportLabelsDt = m_multiReportDataSet.Tables.Add("ReportLabels");
			
			// Column names here must match the keys FillDataSet writes, because DataRow indexing
			// by an unknown name throws ArgumentException.
			m_reportLabelsDt.Columns.Add("Report", System.Type.GetType("System.String"));
			m_reportLabelsDt.Columns.Add("PatientName", System.Type.GetType("System.String"));
			m_reportLabelsDt.Columns.Add("PatientID", System.Type.GetType("System.String"));
			m_reportLabelsDt.Columns.Add("MedicalRecordNum", System.Type.GetType("System.String"));
			m_reportLabelsDt.Columns.Add("Gender", System.Type.GetType("System.String"));
			m_reportLabelsDt.Columns.Add("DateOfBirth", System.Type.GetType("System.String"));
			m_reportLabelsDt.Columns.Add("Layer", System.Type.GetType("System.String"));
			m_reportLabelsDt.Columns.Add("User", System.Type.GetType("System.String"));
			m_reportLabelsDt.Columns.Add("ReportDate", System.Type.GetType("System.String"));
			m_reportLabelsDt.Columns.Add("StudyDate", System.Type.GetType("System.String"));
			m_reportLabelsDt.Columns.Add("AccessionNum", System.Type.GetType("System.String"));
			m_reportLabelsDt.Columns.Add("Physician", System.Type.GetType("System.String"));
			m_reportLabelsDt.Columns.Add("StudyDescription", System.Type.GetType("System.String"));
			
			m_reportLabelsDt.Columns.Add("Increasing_Unit_Percentage", System.Type.GetType("System.String"));
			m_reportLabelsDt.Columns.Add("Stable_Unit_Percentage", System.Type.GetType("System.String"));
			m_reportLabelsDt.Columns.Add("Decreasing_Unit_Percentage", System.Type.GetType("System.String"));
			m_reportLabelsDt.Columns.Add("Unit_Percentage", System.Type.GetType("System.String"));
			m_reportLabelsDt.Columns.Add("Threshold", System.Type.GetType("System.String"));
			m_reportLabelsDt.Columns.Add("Institution", System.Type.GetType("System.String"));
			m_reportLabelsDt.Columns.Add("SeriesDescription", System.Type.GetType("System.String"));
			m_reportLabelsDt.Columns.Add("VolumeUnit", System.Type.GetType("System.String"));
			m_reportLabelsDt.Columns.Add("RecistUnit", System.Type.GetType("System.String"));
			m_reportLabelsDt.Columns.Add("CrosshairUnit", System.Type.GetType("System.String"));
			m_reportLabelsDt.Columns.Add("Mean_Unit", System.Type.GetType("System.String"));
			m_reportLabelsDt.Columns.Add("Min_Unit", System.Type.GetType("System.String"));
			m_reportLabelsDt.Columns.Add("Max_Unit", System.Type.GetType("System.String"));
			m_reportLabelsDt.Columns.Add("StandardDeviation_Unit", System.Type.GetType("System.String"));
			m_reportLabelsDt.Columns.Add("Compare", System.Type.GetType("System.String"));
			m_reportLabelsDt.Columns.Add("Reference", System.Type.GetType("System.String"));
			m_reportLabelsDt.Columns.Add("Compare_Unit", System.Type.GetType("System.String"));
			m_reportLabelsDt.Columns.Add("Reference_Unit", System.Type.GetType("System.String"));
			m_reportLabelsDt.Columns.Add("FunctionalMeasurements", System.Type.GetType("System.String"));
			m_reportLabelsDt.Columns.Add("VolumeMeasurements", System.Type.GetType("System.String"));
			m_reportLabelsDt.Columns.Add("Notes", System.Type.GetType("System.String"));
			m_reportLabelsDt.Columns.Add("MD", System.Type.GetType("System.String"));
			m_reportLabelsDt.Columns.Add("Date", System.Type.GetType("System.String"));
			
			// Holds the single patient row. Threshold is typed as double and the remaining columns
			// as strings.
			m_multiPatientDt = m_multiReportDataSet.Tables.Add("PatientDemographics");
			
			m_multiPatientDt.Columns.Add("PatientName", System.Type.GetType("System.String"));
			m_multiPatientDt.Columns.Add("PatientID", System.Type.GetType("System.String"));
			m_multiPatientDt.Columns.Add("Gender", System.Type.GetType("System.String"));
			m_multiPatientDt.Columns.Add("BirthDate", System.Type.GetType("System.String"));
			m_multiPatientDt.Columns.Add("Layer", System.Type.GetType("System.String"));
			m_multiPatientDt.Columns.Add("User", System.Type.GetType("System.String"));
			m_multiPatientDt.Columns.Add("Unit", System.Type.GetType("System.String"));
			m_multiPatientDt.Columns.Add("Threshold", System.Type.GetType("System.Double"));
			
			// One row per series, keyed by SeriesID. The same key appears in the volume, ADC,
			// measurement-info and scatter tables.
			m_multiStudyDt = m_multiReportDataSet.Tables.Add("StudyInfo");
			m_multiStudyDt.Columns.Add("SeriesID", System.Type.GetType("System.String"));
			m_multiStudyDt.Columns.Add("SeriesDescription", System.Type.GetType("System.String"));
			m_multiStudyDt.Columns.Add("StudyDescription", System.Type.GetType("System.String"));
			m_multiStudyDt.Columns.Add("StudyDate", System.Type.GetType("System.String"));
			m_multiStudyDt.Columns.Add("AccessionNum", System.Type.GetType("System.String"));
			// Holds the raw study date text followed by the series index, which keeps two series
			// from the same date apart and links rows in the measurement-info and ImageInfo
			// tables.
			m_multiStudyDt.Columns.Add("DicomStudyDate", System.Type.GetType("System.String")); //StudyDate + Index
			
			m_multiStudyDt.Columns.Add("Institution", System.Type.GetType("System.String"));
			m_multiStudyDt.Columns.Add("Physician", System.Type.GetType("System.String"));
			
			// One row per series, including the reference, holding its change percentages and size
			// and intensity statistics.
			m_multiVolumeMeasDt = m_multiReportDataSet.Tables.Add("VolumeMeasurements");
			m_multiVolumeMeasDt.Columns.Add("IncreasingADCPercentage", System.Type.GetType("System.Double"));
			m_multiVolumeMeasDt.Columns.Add("DecreasingADCPercentage", System.Type.GetType("System.Double"));
			m_multiVolumeMeasDt.Columns.Add("StableADCPercentage", System.Type.GetType("System.Double"));
			m_multiVolumeMeasDt.Columns.Add("Volume", System.Type.GetType("System.Double"));
			m_multiVolumeMeasDt.Columns.Add("SeriesID", System.Type.GetType("System.String"));
			
			m_multiVolumeMeasDt.Columns.Add("MaxDiameter", System.Type.GetType("System.Double"));
			m_multiVolumeMeasDt.Columns.Add("WHOMeasurement", System.Type.GetType("System.Double"));
			m_multiVolumeMeasDt.Columns.Add("Min", System.Type.GetType("System.Double"));
			m_multiVolumeMeasDt.Columns.Add("Max", System.Type.GetType("System.Double"));
			m_multiVolumeMeasDt.Columns.Add("Mean", System.Type.GetType("System.Double"));
			m_multiVolumeMeasDt.Columns.Add("StandardDeviation", System.Type.GetType("System.Double"));
			
			
			// Receives only the reference series (index 0), with its descriptive texts and its
			// measurements in one row.
			m_refSeriesDemographicsDt = m_multiReportDataSet.Tables.Add("RefSeriesDemographics");
			
			m_refSeriesDemographicsDt.Columns.Add("SeriesID", System.Type.GetType("System.String"));
			m_refSeriesDemographicsDt.Columns.Add("SeriesDescription", System.Type.GetType("System.String"));
			m_refSeriesDemographicsDt.Columns.Add("StudyDescription", System.Type.GetType("System.String"));
			m_refSeriesDemographicsDt.Columns.Add("StudyDate", System.Type.GetType("System.String"));
			m_refSeriesDemographicsDt.Columns.Add("AccessionNum", System.Type.GetType("System.String"));
			m_refSeriesDemographicsDt.Columns.Add("SeriesDateDesc", System.Type.GetType("System.String"));
			m_refSeriesDemographicsDt.Columns.Add("DicomStudyDate", System.Type.GetType("System.String")); //StudyDate + Index
			m_refSeriesDemographicsDt.Columns.Add("Institution", System.Type.GetType("System.String"));
			m_refSeriesDemographicsDt.Columns.Add("Physician", System.Type.GetType("System.String"));
			
			m_refSeriesDemographicsDt.Columns.Add("Volume", System.Type.GetType("System.Double"));
			
			m_refSeriesDemographicsDt.Columns.Add("MaxDiameter", System.Type.GetType("System.Double"));
			m_refSeriesDemographicsDt.Columns.Add("WHOMeasurement", System.Type.GetType("System.Double"));
			m_refSeriesDemographicsDt.Columns.Add("Min", System.Type.GetType("System.Double"));
			m_refSeriesDemographicsDt.Columns.Add("Max", System.Type.GetType("System.Double"));
			m_refSeriesDemographicsDt.Columns.Add("Mean", System.Type.GetType("System.Double"));
			m_refSeriesDemographicsDt.Columns.Add("StandardDeviation", System.Type.GetType("System.Double"));
			
			// Gets rows only for compare series (index above 0). The reference series has no row
			// here.
			m_multiADCMeasurementsDt = m_multiReportDataSet.Tables.Add("ADCMeasurements");
			m_multiADCMeasurementsDt.Columns.Add("IncreasingADCPercentage", System.Type.GetType("System.Double"));
			m_multiADCMeasurementsDt.Columns.Add("DecreasingADCPercentage", System.Type.GetType("System.Double"));
			m_multiADCMeasurementsDt.Columns.Add("StableADCPercentage", System.Type.GetType("System.Double"));
			m_multiADCMeasurementsDt.Columns.Add("SeriesID", System.Type.GetType("System.String"));
			
			// Scatter points per series. Key holds the series index, and Index holds either the
			// first value of a triple or a negative marker for the three range rows FillDataSet
			// adds.
			m_multiScatterGraphDt = m_multiReportDataSet.Tables.Add("VolumeScatterGraph");
			m_multiScatterGraphDt.Columns.Add("Index", System.Type.GetType("System.Int32"));
			m_multiScatterGraphDt.Columns.Add("ReferenceValue", System.Type.GetType("System.Double"));
			m_multiScatterGraphDt.Columns.Add("CompareValue", System.Type.GetType("System.Double"));
			m_multiScatterGraphDt.Columns.Add("Key", System.Type.GetType("System.Int32"));
			m_multiScatterGraphDt.Columns.Add("SeriesID", System.Type.GetType("System.String"));
			
			// Long-form measurement rows, seven per series. The UInt16 Index column takes values 0
			// to 6.
			m_measurementInfoDt = m_multiReportDataSet.Tables.Add("MeasurementInfo");
			m_measurementInfoDt.Columns.Add("MeasurementType", System.Type.GetType("System.String"));
			m_measurementInfoDt.Columns.Add("SeriesID", System.Type.GetType("System.String"));
			m_measurementInfoDt.Columns.Add("DicomStudyDate", System.Type.GetType("System.String"));
			m_measurementInfoDt.Columns.Add("MeasurementValue", System.Type.GetType("System.Double"));
			m_measurementInfoDt.Columns.Add("Index", System.Type.GetType("System.UInt16"));
			m_measurementInfoDt.Columns.Add("SeriesDateDesc", System.Type.GetType("System.String"));
			
			// Long-form change rows, three per series (increase, decrease, stable), with no
			// ordering column.
			m_ADCmeasurementInfoDt = m_multiReportDataSet.Tables.Add("ADCMeasurementInfo");
			m_ADCmeasurementInfoDt.Columns.Add("ADCMeasurementType", System.Type.GetType("System.String"));
			m_ADCmeasurementInfoDt.Columns.Add("SeriesID", System.Type.GetType("System.String"));
			m_ADCmeasurementInfoDt.Columns.Add("DicomStudyDate", System.Type.GetType("System.String"));
			m_ADCmeasurementInfoDt.Columns.Add("ADCMeasurementValue", System.Type.GetType("System.Double"));
			m_ADCmeasurementInfoDt.Columns.Add("SeriesDateDesc", System.Type.GetType("System.String"));
			
			// Single row with empty doctor's notes and the hospital demographics text.
			m_multiReportInfoDt = m_multiReportDataSet.Tables.Add("ReportInfo");
			m_multiReportInfoDt.Columns.Add("DoctorsNotes", System.Type.GetType("System.String"));
			m_multiReportInfoDt.Columns.Add("HospitalDemographics", System.Type.GetType("System.String"));
			
			
			m_imageInfoDt = m_multiReportDataSet.Tables.Add("ImageInfo");
			// Holds each series image encoded as BMP bytes. DicomStudyDate ties the image to its
			// series' rows in the other tables.
			m_imageInfoDt.Columns.Add("Image", System.Type.GetType("System.Byte[]"));
			m_imageInfoDt.Columns.Add("DicomStudyDate", System.Type.GetType("System.String"));
		}
		
		
		/// <summary>
		/// Puts insert into the {0} placeholder of body with String.Format. For example, a body of
		/// "Min ({0})" with insert "HU" gives "Min (HU)". A null body throws ArgumentNullException,
		/// and a {1} placeholder throws FormatException because only one argument is passed.
		/// </summary>
		private string combineLabel(string body, string insert)
		{
			String s;
			Object[] args;
			
			args = new Object[1];
			
			args[0] = insert;
			
			s = System.String.Format(body, args);
			
			return s;
		}
		
		
		/// <summary>
		/// Two-argument form: insert1 fills {0} and insert2 fills {1}, so a body of "Increasing
		/// ({0} {1})" gives "Increasing (HU %)" for "HU" and "%". Placeholders above {1} throw
		/// FormatException.
		/// </summary>
		private string combineLabel(string body, string insert1, string insert2)
		{
			String s;
			Object[] args;
			
			args = new Object[2];
			
			args[0] = insert1;
			args[1] = insert2;
			
			s = System.String.Format(body, args);
			
			return s;
		}
		
		/// <summary>Fills dataset with values.  Note that in the 
		/// measurementinfo and ADCMeasurementInfo table
		/// the Index is used to define the row order for the datagrids on the report. </summary>
		public override void  FillDataSet()
		{
			string desc, key;
			
			System.Data.DataRow dr = null;
			
			// Loads the source fields first; everything below reads only what this leaves in the
			// fields, and the tables must already exist from CreateDataSet.
			loadData();
			
			dr = m_reportLabelsDt.NewRow();
			
			dr["Report"] = m_reportLabel;
			dr["PatientName"] = m_patientNameLabel;
			dr["PatientID"] = m_patientIDLabel;
			dr["MedicalRecordNum"] = m_medicalRecordNumLabel;
			dr["Gender"] = m_genderLabel;
			dr["DateOfBirth"] = m_dateOfBirthLabel;
			dr["Layer"] = m_layerLabel;
			dr["User"] = m_userLabel;
			dr["ReportDate"] = m_reportDateLabel;
			dr["StudyDate"] = m_studyDateLabel;
			dr["AccessionNum"] = m_accessionNumLabel;
			dr["Physician"] = m_physicianLabel;
			dr["StudyDescription"] = m_studyDescriptionLabel;
			
			// The three change labels take both the unit text and the percentage text; the other
			// *_Unit labels take only the unit.
			dr["Increasing_Unit_Percentage"] = combineLabel(m_increasing_Unit_PercentageLabel, m_unitLabel, m_percentageLabel);
			dr["Stable_Unit_Percentage"] = combineLabel(m_stable_Unit_PercentageLabel, m_unitLabel, m_percentageLabel);
			dr["Decreasing_Unit_Percentage"] = combineLabel(m_decreasing_Unit_PercentageLabel, m_unitLabel, m_percentageLabel);
			dr["Unit_Percentage"] = combineLabel(m_unit_PercentageLabel, m_unitLabel);
			dr["Threshold"] = m_thresholdLabel;
			dr["Institution"] = m_institutionLabel;
			dr["SeriesDescription"] = m_seriesDescriptionLabel;
			dr["VolumeUnit"] = m_volumeUnitLabel;
			dr["RecistUnit"] = m_recistUnitLabel;
			dr["CrosshairUnit"] = m_crosshairUnitLabel;
			dr["Min_Unit"] = combineLabel(m_min_UnitLabel, m_unitLabel);
			dr["Max_Unit"] = combineLabel(m_max_UnitLabel, m_unitLabel);
			dr["Mean_Unit"] = combineLabel(m_mean_UnitLabel, m_unitLabel);
			dr["StandardDeviation_Unit"] = combineLabel(m_standardDeviation_UnitLabel, m_unitLabel);
			dr["Compare"] = m_compareLabel;
			dr["Reference"] = m_referenceLabel;
			dr["Compare_Unit"] = combineLabel(m_compare_UnitLabel, m_unitLabel);
			dr["Reference_Unit"] = combineLabel(m_reference_UnitLabel, m_unitLabel);
			dr["FunctionalMeasurements"] = m_functionalMeasurementsLabel;
			dr["VolumeMeasurements"] = m_volumeMeasurementsLabel;
			dr["Notes"] = m_notesLabel;
			dr["MD"] = m_mdLabel;
			dr["Date"] = m_dateLabel;
			
			
			m_reportLabelsDt.Rows.Add(dr);
			
			
			//Add patient demographics information
			dr = m_multiPatientDt.NewRow();
			dr["PatientName"] = m_patientName;
			dr["PatientID"] = m_patientID;
			dr["Gender"] = m_patientGender;
			dr["BirthDate"] = m_patientBirthDate;
			dr["Layer"] = m_layerName;
			dr["User"] = m_userName;
			
			dr["Unit"] = m_unitLabel;
			dr["Threshold"] = m_threshold;
			
			m_multiPatientDt.Rows.Add(dr);
			
			dr = m_multiReportInfoDt.NewRow();
			// Notes always start empty in the dataset.
			dr["DoctorsNotes"] = "";
			dr["HospitalDemographics"] = m_hospitalDemographics;
			
			m_multiReportInfoDt.Rows.Add(dr);
			
			// Series 0 is the reference, taken from the scalar fields, and 1..m_numSeries-1 are
			// compare series from the arrays. Every per-series array must have at least
			// m_numSeries entries, or indexing throws IndexOutOfRangeException.
			for (int i = 0; i < m_numSeries; i++)
			{
				
				
				// Decimal text of the series index, appended to keys and dates so each series'
				// values stay distinct.
				String numStr = (new java.lang.Integer(i)).ToString();
				
				
				dr = m_multiStudyDt.NewRow();
				
				// The description is the formatted study date followed by the series description
				// in parentheses. It becomes the SeriesDateDesc column and the start of the key.
				if (i == 0)
				{
					desc = FormattingUtils.getFormattedDate(m_studyDate) + " (" + m_seriesDescription + ")";
				}
				else
				{
					desc = FormattingUtils.getFormattedDate(m_compareStudyDate[i]) + " (" + m_compareSeriesDescription[i] + ")";
				}
				
				
				// Key shared by this series' rows across tables. With formatted date D and
				// description "Axial", series 2 gets "D (Axial)_2".
				key = desc + "_" + numStr;
				
				
				dr["SeriesID"] = key;
				dr["SeriesDescription"] = m_compareSeriesDescription[i];
				dr["StudyDescription"] = m_compareStudyDescription[i];
				
				// Only the reference row's StudyDate gets the REF label appended. DicomStudyDate
				// is the raw date text plus the index, for example the raw date followed by "1"
				// for series 1.
				if (i == 0)
				{
					dr["DicomStudyDate"] = m_studyDate + numStr;
					dr["StudyDate"] = FormattingUtils.getFormattedDate(m_studyDate) + m_refLabel;
				}
				else
				{
					dr["DicomStudyDate"] = m_compareStudyDate[i] + numStr;
					dr["StudyDate"] = FormattingUtils.getFormattedDate(m_compareStudyDate[i]);
				}
				
				
				
				dr["AccessionNum"] = m_compareAccessionNum[i];
				
				dr["Institution"] = m_compareInstitution[i];
				dr["Physician"] = m_comparePhysician[i];
				
				m_multiStudyDt.Rows.Add(dr);
				
				// The reference series is left out of ADCMeasurements; compare series get one row
				// each here.
				if (i > 0)
				{
					dr = m_multiADCMeasurementsDt.NewRow();
					dr["IncreasingADCPercentage"] = m_increasingTumorVoxels[i];
					dr["DecreasingADCPercentage"] = m_decreasingTumorVoxels[i];
					dr["StableADCPercentage"] = m_stableTumorVoxels[i];
					dr["SeriesID"] = key;
					
					m_multiADCMeasurementsDt.Rows.Add(dr);
				}
				
				
				//Add data for currently selected series and all compare series
				dr = m_multiVolumeMeasDt.NewRow();
				dr["IncreasingADCPercentage"] = m_increasingTumorVoxels[i];
				dr["DecreasingADCPercentage"] = m_decreasingTumorVoxels[i];
				dr["StableADCPercentage"] = m_stableTumorVoxels[i];
				dr["Volume"] = m_volume[i];
				dr["SeriesID"] = key;
				
				
				// Same value that went into this series' DicomStudyDate column, reused to link the
				// measurement-info and image rows.
				String sdate = "";
				if (i == 0)
				{
					sdate = m_studyDate + numStr;
				}
				else
				{
					sdate = m_compareStudyDate[i] + numStr;
				}
				
				dr["MaxDiameter"] = m_maxDiameter[i];
				dr["WHOMeasurement"] = m_WHOMeasurement[i];
				dr["Min"] = m_min[i];
				dr["Max"] = m_max[i];
				dr["Mean"] = m_mean[i];
				dr["StandardDeviation"] = m_standardDeviation[i];
				
				
				m_multiVolumeMeasDt.Rows.Add(dr);
				
				
				//Add reference series demographics only if i == 0
				if (i == 0)
				{
					
					// Unlike StudyInfo, this row takes the accession number from the scalar
					// m_accessionNum, and the formatted study date without the REF label.
					dr = m_refSeriesDemographicsDt.NewRow();
					dr["SeriesID"] = key;
					dr["SeriesDescription"] = m_compareSeriesDescription[i];
					dr["StudyDescription"] = m_compareStudyDescription[i];
					dr["DicomStudyDate"] = m_studyDate + numStr;
					dr["StudyDate"] = FormattingUtils.getFormattedDate(m_studyDate);
					dr["AccessionNum"] = m_accessionNum;
					dr["SeriesDateDesc"] = desc;
					
					dr["Institution"] = m_compareInstitution[i];
					dr["Physician"] = m_comparePhysician[i];
					
					dr["Volume"] = m_volume[i];
					
					dr["MaxDiameter"] = m_maxDiameter[i];
					dr["WHOMeasurement"] = m_WHOMeasurement[i];
					dr["Min"] = m_min[i];
					dr["Max"] = m_max[i];
					dr["Mean"] = m_mean[i];
					dr["StandardDeviation"] = m_standardDeviation[i];
					
					m_refSeriesDemographicsDt.Rows.Add(dr);
				}
				
				//Add information into measurement info datatable
				
				dr = m_measurementInfoDt.NewRow();
				dr["SeriesID"] = key;
				dr["DicomStudyDate"] = sdate;
				dr["MeasurementType"] = m_meanLabel;
				dr["MeasurementValue"] = m_mean[i];
				dr["Index"] = (System.UInt16) 0;
				dr["SeriesDateDesc"] = desc;
				
				m_measurementInfoDt.Rows.Add(dr);
				
				dr = m_measurementInfoDt.NewRow();
				dr["SeriesID"] = key;
				dr["DicomStudyDate"] = sdate;
				dr["MeasurementType"] = m_stdDevLabel;
				dr["MeasurementValue"] = m_standardDeviation[i];
				dr["Index"] = (System.UInt16) 1;
				dr["SeriesDateDesc"] = desc;
				
				m_measurementInfoDt.Rows.Add(dr);
				
				dr = m_measurementInfoDt.NewRow();
				dr["SeriesID"] = key;
				dr["DicomStudyDate"] = sdate;
				dr["MeasurementType"] = m_minLabel;
				dr["MeasurementValue"] = m_min[i];
				dr["Index"] = (System.UInt16) 2;
				dr["SeriesDateDesc"] = desc;
				
				m_measurementInfoDt.Rows.Add(dr);
				
				dr = m_measurementInfoDt.NewRow();
				dr["SeriesID"] = key;
				dr["DicomStudyDate"] = sdate;
				dr["MeasurementType"] = m_maxLabel;
				dr["MeasurementValue"] = m_max[i];
				dr["Index"] = (System.UInt16) 3;
				dr["SeriesDateDesc"] = desc;
				
				m_measurementInfoDt.Rows.Add(dr);
				
				dr = m_measurementInfoDt.NewRow();
				dr["SeriesID"] = key;
				dr["DicomStudyDate"] = sdate;
				// The RECIST row carries the max-diameter value, and the crosshair row below
				// carries the WHO measurement.
				dr["MeasurementType"] = m_recistLabel;
				dr["MeasurementValue"] = m_maxDiameter[i];
				dr["Index"] = (System.UInt16) 4;
				dr["SeriesDateDesc"] = desc;
				
				m_measurementInfoDt.Rows.Add(dr);
				
				dr = m_measurementInfoDt.NewRow();
				dr["SeriesID"] = key;
				dr["DicomStudyDate"] = sdate;
				dr["MeasurementType"] = m_crosshairLabel;
				dr["MeasurementValue"] = m_WHOMeasurement[i];
				dr["Index"] = (System.UInt16) 5;
				dr["SeriesDateDesc"] = desc;
				
				m_measurementInfoDt.Rows.Add(dr);
				
				dr = m_measurementInfoDt.NewRow();
				dr["SeriesID"] = key;
				dr["DicomStudyDate"] = sdate;
				dr["MeasurementType"] = m_volumeLabel;
				dr["MeasurementValue"] = m_volume[i];
				dr["Index"] = (System.UInt16) 6;
				dr["SeriesDateDesc"] = desc;
				
				m_measurementInfoDt.Rows.Add(dr);
				
				//ADC Measurement Info Table
				dr = m_ADCmeasurementInfoDt.NewRow();
				dr["SeriesID"] = key;
				dr["DicomStudyDate"] = sdate;
				dr["ADCMeasurementType"] = m_increaseLabel;
				dr["ADCMeasurementValue"] = m_increasingTumorVoxels[i];
				dr["SeriesDateDesc"] = desc;
				
				m_ADCmeasurementInfoDt.Rows.Add(dr);
				
				
				dr = m_ADCmeasurementInfoDt.NewRow();
				dr["SeriesID"] = key;
				dr["DicomStudyDate"] = sdate;
				dr["ADCMeasurementType"] = m_decreaseLabel;
				dr["ADCMeasurementValue"] = m_decreasingTumorVoxels[i];
				dr["SeriesDateDesc"] = desc;
				
				m_ADCmeasurementInfoDt.Rows.Add(dr);
				
				dr = m_ADCmeasurementInfoDt.NewRow();
				dr["SeriesID"] = key;
				dr["DicomStudyDate"] = sdate;
				dr["ADCMeasurementType"] = m_stableLabel;
				dr["ADCMeasurementValue"] = m_stableTumorVoxels[i];
				dr["SeriesDateDesc"] = desc;
				
				m_ADCmeasurementInfoDt.Rows.Add(dr);
				
				// Images apply only to compare series and are stored one step behind the series
				// index, so series i uses list entry i-1. Count >= i keeps i-1 inside the list,
				// and the reference series never gets image rows.
				if (m_seriesImages != null && m_seriesImages.Count >= i && i > 0)
				{
					List<Image> l = m_seriesImages[i - 1];
					foreach (Image bm in l)
					{
						// Each image is encoded as BMP into its own stream; ToArray copies the
						// bytes out before the using block disposes the stream.
						using (MemoryStream mem = new MemoryStream())
						{
							bm.Save(mem, ImageFormat.Bmp);
							dr = m_imageInfoDt.NewRow();
							dr["Image"] = mem.ToArray();
							dr["DicomStudyDate"] = sdate;
							m_imageInfoDt.Rows.Add(dr);
						}
					}
				}
				
				
			}
			
			// Runs after all other tables are filled, so a missing scatter array still leaves a
			// complete report apart from the graph.
			if (m_scatterPlotData == null)
			{
				m_logger.error("NO SCATTER PLOT DATA");
				return ;
			}
			
			
			// Second pass over the same series; key2 is built the same way as the first loop's
			// key, so scatter rows join the StudyInfo rows by SeriesID.
			for (int i = 0; i < m_numSeries; i++)
			{
				
				
				
				String numStr = (new java.lang.Integer(i)).ToString();
				
				String key2 = "";
				
				if (i == 0)
				{
					key2 = FormattingUtils.getFormattedDate(m_studyDate) + " (" + m_seriesDescription + ")" + "_" + numStr;
				}
				else
				{
					key2 = FormattingUtils.getFormattedDate(m_compareStudyDate[i]) + " (" + m_compareSeriesDescription[i] + ")" + "_" + numStr;
				}
				
				
				
				// This is the element count, not the number of triples. The step of 3 assumes a
				// multiple of three, since a leftover one or two elements would make j+1 or j+2
				// run past the end.
				int numTriples = m_scatterPlotData[i].Length;
				
				
				// high starts at 0, so it never drops below 0 even when every value is negative.
				// hlow starts at Double.MaxValue so the first value always replaces it.
				double high = 0;
				double hlow = System.Double.MaxValue;
				
				for (int j = 0; j < numTriples; j += 3)
				{
					
					
					
					dr = m_multiScatterGraphDt.NewRow();
					// The float index is cast to int, which truncates toward zero (12.7 becomes
					// 12).
					dr["Index"] = (int) m_scatterPlotData[i][j];
					
					double rv = m_scatterPlotData[i][j + 1];
					double cv = m_scatterPlotData[i][j + 2];
					
					dr["ReferenceValue"] = rv;
					dr["CompareValue"] = cv;
					
					// high and hlow track the extremes over both the reference and compare values,
					// giving one range for both axes.
					if (rv > high)
					{
						high = rv;
					}
					if (cv > high)
					{
						high = cv;
					}
					
					if (rv < hlow)
					{
						hlow = rv;
					}
					if (cv < hlow)
					{
						hlow = cv;
					}
					
					
					
					dr["SeriesID"] = key2;
					dr["Key"] = i;
					m_multiScatterGraphDt.Rows.Add(dr);
					
				}
				
				// Range rows are added only when the series had values, which avoids writing
				// MaxValue as a point.
				if (numTriples > 0)
				{
					// A lowest value strictly between 0 and 100 is lowered to 0. For example,
					// values 150, 220 and 80 give hlow 0 and high 220, so the rows below are
					// (0,0), (220,0) and (0,220). A lowest value of 100 or more, or of 0 or below,
					// is kept as is.
					if (hlow < 100 && hlow > 0)
					{
						hlow = 0;
					}
					
					// Index -1 marks the low corner, with both coordinates at the shared minimum.
					dr = m_multiScatterGraphDt.NewRow();
					dr["Index"] = -1;
					dr["ReferenceValue"] = hlow;
					dr["CompareValue"] = hlow;
					dr["SeriesID"] = key2;
					dr["Key"] = i;
					m_multiScatterGraphDt.Rows.Add(dr);
					
					// Index -2 pairs the maximum reference value with the minimum compare value.
					dr = m_multiScatterGraphDt.NewRow();
					dr["Index"] = -2;
					dr["ReferenceValue"] = high;
					dr["CompareValue"] = hlow;
					dr["SeriesID"] = key2;
					dr["Key"] = i;
					m_multiScatterGraphDt.Rows.Add(dr);
					
					
					// Index -3 pairs the minimum reference value with the maximum compare value.
					dr = m_multiScatterGraphDt.NewRow();
					dr["Index"] = -3;
					dr["ReferenceValue"] = hlow;
					dr["CompareValue"] = high;
					dr["SeriesID"] = key2;
					dr["Key"] = i;
					m_multiScatterGraphDt.Rows.Add(dr);
				}
				
				
				
			}
		}
		
		
		/// <summary>
		/// return the created dataset
		/// <returns> System.Data.DataSet patient dataset </returns>
		/// *
		/// </summary>
		public override System.Data.DataSet getDataSet()
		{
			// Null until CreateDataSet has run, and it holds only the empty schema until
			// FillDataSet has run.
			return m_multiReportDataSet;
		}
		
		
		/// <summary>
		/// Picks the report title from the units attribute of the page dataset.
		/// </summary>
		public virtual System.String getReportTitle(lornevia.data.model.DataSet reportPageDataSet)
		{
			// Reads the first value of the units attribute, with "" as the fallback, so a missing
			// value ends in the default title.
			String units = reportPageDataSet.getStringAt(lornevia.application.mirror.data.MirrorDictionary.Attributes.units, 0, "");
			
			// Units are matched case-insensitively against "adc", "suv" and "hu" under the current
			// culture. Each match asks Preference for its own key under this class, passing the
			// localized title as the fallback.
			if ("adc".Equals(units, StringComparison.CurrentCultureIgnoreCase))
			{
				return Preference.getString(java.lang.Class.FromType(typeof(MultiStudyData)), "MultiStudyReportTitleADC", m_defaultADCTitle);
			}
			else if ("suv".Equals(units, StringComparison.CurrentCultureIgnoreCase))
			{
				return Preference.getString(java.lang.Class.FromType(typeof(MultiStudyData)), "MultiStudyReportTitlePET", m_defaultPETTitle);
			}
			else if ("hu".Equals(units, StringComparison.CurrentCultureIgnoreCase))
			{
				return Preference.getString(java.lang.Class.FromType(typeof(MultiStudyData)), "MultiStudyReportTitleHU", m_defaultHUTitle);
			}
			else
			{
				// Unmatched units skip the preference lookup and return the constructor's default
				// title directly.
				return m_defaultReportTitle;
			}
		}
		
		
		/// <summary>check the availability of images </summary>
		public virtual bool imagesAvailable()
		{
			
			// Reports true as soon as the outer list has an entry, even if every inner list is
			// empty. FillDataSet still never writes images for the reference series.
			if (m_seriesImages == null || m_seriesImages.Count == 0)
			{
				return false;
			}
			else
			{
				return true;
			}
		}
	}
}
