using System;
using lornevia.application.mirror.data;
using lornevia.data.model;

namespace lornevia.application.mirror.ui.reportpage {
public partial class ReportPageCore
{
	/// <summary>
	/// Builds the data set of the report that the model's report data asks for (its report
	/// type; the lesion report reads the lesion data), hands it to that report and makes both
	/// the current ones. With no report type there is no current report.
	/// </summary>
	private void updateReport()
	{
		DataSet reportData = getReportElement("ReportData");
		m_reportType = reportData == null ? ReportPage.Model.ReportType.None
			: reportData.getIntAt(MirrorDictionary.Attributes.reportType, 0, ReportPage.Model.ReportType.None);

		StudyData studyData;
		switch (m_reportType)
		{
			case ReportPage.Model.ReportType.Volume:
				studyData = m_volumeMeasData = m_volumeMeasData ?? new VolumeMeasData();
				m_currentReport = m_volumeMeasReport = m_volumeMeasReport ?? new VolumeMeasReport();
				break;
			case ReportPage.Model.ReportType.Diffusion:
			case ReportPage.Model.ReportType.DCE:
				studyData = m_multiStudyData = m_multiStudyData ?? new MultiStudyData();
				m_currentReport = m_multiReport = m_multiReport ?? new MultiStudyReport();
				break;
			case ReportPage.Model.ReportType.Single:
				studyData = m_singleStudyData = m_singleStudyData ?? new SingleStudyData();
				m_currentReport = m_singleReport = m_singleReport ?? new SingleStudy();
				break;
			case ReportPage.Model.ReportType.Lesion:
				studyData = m_lesionStudyData = m_lesionStudyData ?? new LesionStudyData();
				m_currentReport = m_lesionReport = m_lesionReport ?? new LesionReport();
				reportData = getReportElement("LesionData");
				break;
			default:
				m_currentReport = null;
				m_currentDataSet = null;
				return;
		}

		studyData.setReportData(reportData);
		studyData.CreateDataSet();
		studyData.FillDataSet();
		m_currentDataSet = studyData.getDataSet();
		if (studyData == m_volumeMeasData)
			m_volumeMeasReportDataSet = m_currentDataSet;
		else if (studyData == m_multiStudyData)
			m_multiReportDataSet = m_currentDataSet;
		else if (studyData == m_singleStudyData)
			m_singleReportDataSet = m_currentDataSet;
		else
			m_lesionReportDataSet = m_currentDataSet;
		m_currentReport.SetDataSource(m_currentDataSet);
		// A new multi-study report takes the details choice made so far.
		showDetails(m_showDetailsStatus);
	}

	/// <summary>
	/// The element of the model of that name, null when it has none.
	/// </summary>
	private DataSet getReportElement(String name)
	{
		DataSet model = getModel();
		if (model == null)
		{
			return null;
		}
		DataEntity[] elements = model.select("//config:element/config:Element[config:name='" + name + "']");
		return elements.Length > 0 ? (DataSet)elements[0] : null;
	}
}
}
