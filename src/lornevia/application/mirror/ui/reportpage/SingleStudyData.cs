using System;
using lornevia.application.mirror.ui.segmentcontrols;

namespace lornevia.application.mirror.ui.reportpage
{
	/// <summary> The data of the single-study report: the volume measurement report of the
	/// reference series alone, with the histogram of its tumour values (histogramBins counts
	/// from histogramStart to histogramStop).
	/// </summary>
	public class SingleStudyData : VolumeMeasData
	{
		protected override String getTitleKey()
		{
			return "SingleStudyReport";
		}
		
		protected override int getSeriesCount()
		{
			return Math.Min(1, base.getSeriesCount());
		}
		
		public override void FillDataSet()
		{
			base.FillDataSet();
			int start = m_reportData.getIntAt(SegmentControls.Model.histogramStart, 0, 0);
			int stop = m_reportData.getIntAt(SegmentControls.Model.histogramStop, 0, 0);
			int bins = m_reportData.sizeOf(SegmentControls.Model.histogramBins, 0);
			for (int i = 0; i < bins; i++)
			{
				System.Data.DataRow dr = m_reportsDataset.VolumeHistogram.NewRow();
				dr["Value"] = start + i * (stop - start) / bins;
				dr["Frequency"] = m_reportData.getIntAt(SegmentControls.Model.histogramBins, i, 0);
				m_reportsDataset.VolumeHistogram.Rows.Add(dr);
			}
		}
	}
}
