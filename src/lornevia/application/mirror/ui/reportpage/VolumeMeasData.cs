/*
 * Builds the dataset behind the volume measurement report. CreateDataSet makes an empty
 * ReportsDataset, FillDataSet fills it from m_reportData, and getDataSet hands that same instance
 * out, so CreateDataSet has to run before the other two. FillDataSet writes one row each for
 * labels, patient demographics and report info, then one StudyInfo row and one VolumeMeasurements
 * row per series. getTitleKey and getSeriesCount are virtual, so a subclass can change the title
 * and the number of series listed without touching the fill logic.
 */
using System;
using lornevia.application.mirror.data;
using lornevia.application.mirror.ui.segmentcontrols;
using lornevia.data.dicom;

namespace lornevia.application.mirror.ui.reportpage
{
	/// <summary> The data of the volume measurement report: the patient, and for every segmented
	/// series (slot 0 is the reference) its study and its volume measurements, in a
	/// ReportsDataset.
	/// </summary>
	public class VolumeMeasData : StudyData
	{
		/// <summary>
		/// Null until CreateDataSet runs; FillDataSet and getDataSet both work on this one
		/// instance.
		/// </summary>
		protected ReportsDataset m_reportsDataset = null;
		
		public override void CreateDataSet()
		{
			m_reportsDataset = new ReportsDataset();
		}
		
		/// <summary>The labels' key of the report title.</summary>
		protected virtual String getTitleKey()
		{
			return "VolumeMeasReport";
		}
		
		/// <summary>The number of series the report shows.</summary>
		protected virtual int getSeriesCount()
		{
			// The series count is read from the compareStudyDate entry of m_reportData. Every
			// per-series array in FillDataSet is indexed up to this count.
			return m_reportData.sizeOf(SegmentControls.Model.compareStudyDate, 0);
		}
		
		public override void FillDataSet()
		{
			// Read once: it fills the Unit column of the demographics row and every _Unit label,
			// and it is empty when no unit is stored.
			String unit = m_reportData.getStringAt(MirrorDictionary.Attributes.displayUnits, 0, "");
			
			// One row of labels, each taken by its column name; the unit labels are formats of the
			// unit.
			System.Data.DataRow dr = m_reportsDataset.ReportLabels.NewRow();
			foreach (System.Data.DataColumn column in m_reportsDataset.ReportLabels.Columns)
			{
				// The StandardDeviation_Unit column takes its text from the StdDeviation_Unit
				// label key; every other column uses its own name as the key.
				String label = getLabel(column.ColumnName == "StandardDeviation_Unit" ? "StdDeviation_Unit" : column.ColumnName);
				// Only non-null labels whose column ends in _Unit are formatted. For example, a
				// label "Volume ({0})" with unit "cm" gives "Volume (cm)". A null label is stored
				// unformatted.
				dr[column] = (label != null && column.ColumnName.EndsWith("_Unit")) ? String.Format(label, unit) : label;
			}
			// Set after the loop, so the title key's label replaces whatever the loop wrote into
			// the SingleStudyReport column.
			dr["SingleStudyReport"] = getLabel(getTitleKey());
			m_reportsDataset.ReportLabels.Rows.Add(dr);
			
			dr = m_reportsDataset.PatientDemographics.NewRow();
			dr["PatientName"] = m_reportData.getStringAt(Dicom.PatientName, 0, "");
			dr["PatientID"] = m_reportData.getStringAt(Dicom.PatientID, 0, "");
			dr["Gender"] = m_reportData.getStringAt(Dicom.PatientSex, 0, "");
			dr["BirthDate"] = FormattingUtils.getFormattedDate(m_reportData.getStringAt(Dicom.PatientBirthDate, 0, ""));
			dr["LayerName"] = m_reportData.getStringAt(MirrorDictionary.Attributes.activeLayerName, 0, "");
			dr["User"] = m_reportData.getStringAt(MirrorDictionary.Attributes.activeUserName, 0, "");
			dr["Unit"] = unit;
			m_reportsDataset.PatientDemographics.Rows.Add(dr);
			
			dr = m_reportsDataset.ReportInfo.NewRow();
			dr["DoctorsNotes"] = "";
			dr["HospitalDemographics"] = getHospitalDemographics();
			m_reportsDataset.ReportInfo.Rows.Add(dr);
			
			// Each array below is read at indexes 0 to count - 1, so each must hold at least count
			// entries. Rows are appended, so a second FillDataSet call adds a second set of rows.
			int count = getSeriesCount();
			String[] physician = getStrings(SegmentControls.Model.comparePhysician);
			String[] institution = getStrings(SegmentControls.Model.compareInstitution);
			String[] studyDate = getStrings(SegmentControls.Model.compareStudyDate);
			String[] seriesDescription = getStrings(SegmentControls.Model.compareSeriesDescription);
			String[] studyDescription = getStrings(SegmentControls.Model.compareStudyDescription);
			String[] accessionNum = getStrings(SegmentControls.Model.compareAccessionNum);
			double[] volume = getDoubles(SegmentControls.Model.tumorVolume, count);
			double[] maxDiameter = getDoubles(SegmentControls.Model.maxDiameter, count);
			double[] whoMeasurement = getDoubles(SegmentControls.Model.whoMeasurement, count);
			double[] min = getDoubles(SegmentControls.Model.min, count);
			double[] max = getDoubles(SegmentControls.Model.max, count);
			double[] mean = getDoubles(SegmentControls.Model.mean, count);
			double[] standardDeviation = getDoubles(SegmentControls.Model.standardDeviation, count);
			// The study and measurement rows of a series stand at the same position in their
			// tables.
			for (int i = 0; i < count; i++)
			{
				dr = m_reportsDataset.StudyInfo.NewRow();
				dr["Physician"] = physician[i];
				dr["Institution"] = institution[i];
				dr["StudyDate"] = FormattingUtils.getFormattedDate(studyDate[i]);
				dr["SeriesDescription"] = seriesDescription[i];
				dr["StudyDescription"] = studyDescription[i];
				dr["AccessionNum"] = accessionNum[i];
				m_reportsDataset.StudyInfo.Rows.Add(dr);
				
				dr = m_reportsDataset.VolumeMeasurements.NewRow();
				dr["Volume"] = volume[i];
				dr["MaxDiameter"] = maxDiameter[i];
				dr["WHOMeasurement"] = whoMeasurement[i];
				dr["Min"] = min[i];
				dr["Max"] = max[i];
				dr["Mean"] = mean[i];
				dr["StandardDeviation"] = standardDeviation[i];
				m_reportsDataset.VolumeMeasurements.Rows.Add(dr);
			}
		}
		
		public override System.Data.DataSet getDataSet()
		{
			// Returns null if CreateDataSet has not run yet.
			return m_reportsDataset;
		}
	}
}
