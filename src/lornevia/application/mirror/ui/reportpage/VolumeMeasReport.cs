using CrystalDecisions.CrystalReports.Engine;

namespace lornevia.application.mirror.ui.reportpage
{
	/// <summary>
	/// The volume measurement report, over a ReportsDataset (VolumeMeasData).
	/// </summary>
	public class VolumeMeasReport : ReportClass
	{
		public VolumeMeasReport()
		{
		}

		/// <summary>
		/// Always the embedded layout name; values given to the setter are dropped.
		/// </summary>
		public override string ResourceName
		{
			get
			{
				return "VolumeMeasReport.rpt";
			}
			set
			{
			}
		}
	}
}
