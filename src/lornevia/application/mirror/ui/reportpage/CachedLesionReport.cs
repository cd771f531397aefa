/*
 * Supplies LesionReport documents to a report cache through the ICachedReport members. Its
 * settings are fixed: cacheable, no shared database logon and the default timeout constant, with
 * every setter discarding its value. Each CreateReport call builds a fresh LesionReport carrying
 * this component's Site, and no request-specific cache key is given.
 */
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

		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public virtual bool IsCacheable
		{
			get
			{
				return true;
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
				return false;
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
				return CachedReportConstants.DEFAULT_TIMEOUT;
			}
			set
			{
			}
		}

		public virtual ReportDocument CreateReport()
		{
			LesionReport lesionReport = new LesionReport();
			// Copying Site gives the new report the same container, or null when this component is
			// unsited.
			lesionReport.Site = Site;
			return lesionReport;
		}

		public virtual string GetCustomizedCacheKey(RequestContext request)
		{
			return null;
		}
	}
}
