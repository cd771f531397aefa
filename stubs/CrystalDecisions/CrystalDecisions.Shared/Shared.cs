// Stand-in for CrystalDecisions.Shared (Crystal Reports for .NET, which can't be had): the export settings, the
// parameter field and the request context that the report page names.
namespace CrystalDecisions.Shared
{
    /// <summary>The formats a report is exported to.</summary>
    public enum ExportFormatType
    {
        WordForWindows,
        PortableDocFormat
    }

    /// <summary>Where an export goes.</summary>
    public enum ExportDestinationType
    {
        DiskFile
    }

    /// <summary>What ReportDocument.Export writes: the format, and the destination with its options.</summary>
    public class ExportOptions
    {
        public ExportFormatType ExportFormatType { get; set; }

        public ExportDestinationType ExportDestinationType { get; set; }

        public object FormatOptions { get; set; }

        public object DestinationOptions { get; set; }
    }

    /// <summary>The file a disk export writes.</summary>
    public class DiskFileDestinationOptions
    {
        public string DiskFileName { get; set; }
    }

    /// <summary>A parameter field of a report.</summary>
    public interface IParameterField
    {
    }

    /// <summary>The request a cached report is asked for.</summary>
    public class RequestContext
    {
    }
}
