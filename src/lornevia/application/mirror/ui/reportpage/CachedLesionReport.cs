using System;
using System.ComponentModel;
using System.Drawing;
using CrystalDecisions.CrystalReports.Engine;
using CrystalDecisions.ReportSource;
using CrystalDecisions.Shared;

namespace lornevia.application.mirror.ui.reportpage
{
	[ToolboxBitmap(typeof(ExportOptions), "report.bmp")]
	public class CachedLesionReport : Component, ICachedReport
	{
		public CachedLesionReport()
		{
		}

		/// <summary>
		/// The cache settings are fixed here; the setters drop any value.
		/// </summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public virtual bool IsCacheable
		{
			get
			{
				bool result = true;
				return result;
			}
			set
			{
			}
		}

		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public virtual bool ShareDBLogonInfo
		{
			get
			{
				bool result = false;
				return result;
			}
			set
			{
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
		public virtual TimeSpan CacheTimeOut
		{
			get
			{
				TimeSpan result = CachedReportConstants.DEFAULT_TIMEOUT;
				return result;
			}
			set
			{
			}
		}

		/// <summary>
		/// Builds a new LesionReport on each call and passes on this component's Site.
		/// </summary>
		public virtual ReportDocument CreateReport()
		{
			LesionReport lesionReport = new LesionReport();
			lesionReport.Site = Site;
			ReportDocument result = lesionReport;
			return result;
		}

		/// <summary>
		/// Returns null for every request, so no request gets its own cache key.
		/// </summary>
		public virtual string GetCustomizedCacheKey(RequestContext request)
		{
			string result = null;
			return result;
		}
	}
}
