// Stand-in for CrystalDecisions.ReportSource (Crystal Reports for .NET, which can't be had): the cached-report
// interface that the report components implement and its default timeout.
using System;
using CrystalDecisions.CrystalReports.Engine;
using CrystalDecisions.Shared;

namespace CrystalDecisions.ReportSource
{
    /// <summary>A component that makes its report on request and says how long it may be cached.</summary>
    public interface ICachedReport
    {
        bool IsCacheable { get; set; }

        bool ShareDBLogonInfo { get; set; }

        TimeSpan CacheTimeOut { get; set; }

        ReportDocument CreateReport();

        string GetCustomizedCacheKey(RequestContext request);
    }

    public class CachedReportConstants
    {
        /// <summary>How long a cached report is kept by default.</summary>
        public static readonly TimeSpan DEFAULT_TIMEOUT = TimeSpan.FromHours(1);
    }
}
