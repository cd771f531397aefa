/*
 * Supplies a volume measurement report to a report cache. CreateReport builds a new
 * VolumeMeasReport each time and gives it this component's Site. The three caching properties
 * return fixed values (cacheable, no shared database logon, default timeout), and their setters
 * discard any value assigned.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using CrystalDecisions.Shared;
using CrystalDecisions.ReportSource;
using CrystalDecisions.CrystalReports.Engine;
using CrystalDecisions.CrystalReports;
namespace lornevia.application.mirror.ui.reportpage
{
	[ToolboxBitmap(typeof(ExportOptions), "report.bmp")]
	public class CachedVolumeMeasReport : Component, ICachedReport
	{
		public CachedVolumeMeasReport()
		{
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public virtual bool IsCacheable
		{
			get
			{
				return true;
			}
			// Assignments are ignored, so IsCacheable stays true even after a designer or caller
			// sets it.
			set
			{
			}
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public virtual bool ShareDBLogonInfo
		{
			get
			{
				return false;
			}
			set
			{
			}
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public virtual TimeSpan CacheTimeOut
		{
			get
			{
				return CachedReportConstants.DEFAULT_TIMEOUT;
			}
			set
			{
			}
		}

		public virtual ReportDocument CreateReport()
		{
			VolumeMeasReport rpt = new lornevia.application.mirror.ui.reportpage.VolumeMeasReport();
			rpt.Site = Site;
			return rpt;
		}

		public virtual string GetCustomizedCacheKey(RequestContext request)
		{
			// The key stays null for every request.
			string key = null;
			return key;
		}
	}
}
