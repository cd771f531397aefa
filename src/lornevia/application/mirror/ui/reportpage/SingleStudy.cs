using CrystalDecisions.CrystalReports.Engine;

namespace lornevia.application.mirror.ui.reportpage
{
	/// <summary>
	/// The single-study report, over a ReportsDataset (SingleStudyData).
	/// </summary>
	public class SingleStudy : ReportClass
	{
		public SingleStudy()
		{
		}

		/// <summary>
		/// Always the embedded layout name; values given to the setter are dropped.
		/// </summary>
		public override string ResourceName
		{
			get
			{
				return "SingleStudy.rpt";
			}
			set
			{
			}
		}
	}
}
