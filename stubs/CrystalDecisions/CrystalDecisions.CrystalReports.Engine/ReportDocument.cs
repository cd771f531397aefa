// Stand-in for CrystalDecisions.CrystalReports.Engine (Crystal Reports for .NET, which can't be had): a report
// document holds the data set it is given and lays its tables out as plain text pages, which the viewer shows and
// prints and Export writes to a Word (RTF) or PDF file. There are no .rpt layouts: sections and parameter fields are
// kept as settings only.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using CrystalDecisions.Shared;

[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("CrystalDecisions.Windows.Forms")]

namespace CrystalDecisions.CrystalReports.Engine
{
    /// <summary>A report: its data source and its layout settings.</summary>
    public class ReportDocument : System.ComponentModel.Component
    {
        private System.Data.DataSet dataSource;
        private readonly ReportDefinition reportDefinition = new ReportDefinition();
        private readonly DataDefinition dataDefinition = new DataDefinition();

        /// <summary>The name of the report's layout.</summary>
        public virtual string ResourceName { get; set; }

        public ReportDefinition ReportDefinition
        {
            get { return reportDefinition; }
        }

        public DataDefinition DataDefinition
        {
            get { return dataDefinition; }
        }

        /// <summary>The data the report shows: every table of the data set.</summary>
        public virtual void SetDataSource(System.Data.DataSet dataSet)
        {
            dataSource = dataSet;
        }

        /// <summary>Writes the report to the disk file of the options, as RTF (Word) or PDF.</summary>
        public virtual void Export(ExportOptions options)
        {
            string file = ((DiskFileDestinationOptions)options.DestinationOptions).DiskFileName;
            List<string> pages = RenderPages();
            if (options.ExportFormatType == ExportFormatType.PortableDocFormat)
                File.WriteAllBytes(file, Pdf(pages));
            else
                File.WriteAllText(file, Rtf(pages), Encoding.ASCII);
        }

        /// <summary>
        /// The report as text pages, one a table of the data source: the report's title, the table's name, a line
        /// of its column names and a line a row (images are named, not drawn).
        /// </summary>
        internal List<string> RenderPages()
        {
            List<string> pages = new List<string>();
            string title = ResourceName == null ? GetType().Name : Path.GetFileNameWithoutExtension(ResourceName);
            if (dataSource == null)
                return pages;
            foreach (System.Data.DataTable table in dataSource.Tables)
            {
                StringBuilder page = new StringBuilder();
                page.Append(title).Append("\n\n").Append(table.TableName).Append('\n');
                List<string> names = new List<string>();
                foreach (System.Data.DataColumn column in table.Columns)
                    names.Add(column.ColumnName);
                page.Append(string.Join(" | ", names)).Append('\n');
                foreach (System.Data.DataRow row in table.Rows)
                {
                    List<string> values = new List<string>();
                    foreach (object value in row.ItemArray)
                        values.Add(value is byte[] ? "(image, " + ((byte[])value).Length + " bytes)" : Convert.ToString(value, CultureInfo.InvariantCulture));
                    page.Append(string.Join(" | ", values)).Append('\n');
                }
                pages.Add(page.ToString());
            }
            return pages;
        }

        private static string Rtf(List<string> pages)
        {
            StringBuilder rtf = new StringBuilder("{\\rtf1\\ansi\\deff0{\\fonttbl{\\f0 Courier New;}}\\f0\\fs18\n");
            for (int i = 0; i < pages.Count; i++)
            {
                if (i > 0)
                    rtf.Append("\\page\n");
                foreach (string line in pages[i].Split('\n'))
                {
                    foreach (char c in line)
                    {
                        if (c == '\\' || c == '{' || c == '}')
                            rtf.Append('\\').Append(c);
                        else if (c > 127)
                            rtf.Append("\\u").Append((int)(short)c).Append('?');
                        else
                            rtf.Append(c);
                    }
                    rtf.Append("\\par\n");
                }
            }
            return rtf.Append('}').ToString();
        }

        /// <summary>A PDF of the pages in Courier, 60 lines a sheet.</summary>
        private static byte[] Pdf(List<string> pages)
        {
            List<List<string>> sheets = new List<List<string>>();
            foreach (string page in pages)
            {
                string[] lines = page.Split('\n');
                for (int i = 0; i < lines.Length; i += 60)
                    sheets.Add(new List<string>(lines).GetRange(i, Math.Min(60, lines.Length - i)));
            }
            if (sheets.Count == 0)
                sheets.Add(new List<string>());
            List<string> objects = new List<string>();
            StringBuilder kids = new StringBuilder();
            for (int i = 0; i < sheets.Count; i++)
                kids.Append(4 + 2 * i).Append(" 0 R ");
            objects.Add("<< /Type /Catalog /Pages 2 0 R >>");
            objects.Add("<< /Type /Pages /Kids [" + kids + "] /Count " + sheets.Count + " >>");
            objects.Add("<< /Type /Font /Subtype /Type1 /BaseFont /Courier >>");
            for (int i = 0; i < sheets.Count; i++)
            {
                StringBuilder text = new StringBuilder("BT /F1 9 Tf 11 TL 36 806 Td\n");
                foreach (string line in sheets[i])
                {
                    text.Append('(');
                    foreach (char c in line)
                        text.Append(c == '\\' || c == '(' || c == ')' ? "\\" + c : c > 126 ? "?" : c.ToString());
                    text.Append(") Tj T*\n");
                }
                text.Append("ET");
                objects.Add("<< /Type /Page /Parent 2 0 R /MediaBox [0 0 595 842] /Resources << /Font << /F1 3 0 R >> >> /Contents " + (5 + 2 * i) + " 0 R >>");
                objects.Add("<< /Length " + text.Length + " >>\nstream\n" + text + "\nendstream");
            }
            StringBuilder pdf = new StringBuilder("%PDF-1.4\n");
            List<int> offsets = new List<int>();
            for (int i = 0; i < objects.Count; i++)
            {
                offsets.Add(pdf.Length);
                pdf.Append(i + 1).Append(" 0 obj\n").Append(objects[i]).Append("\nendobj\n");
            }
            int xref = pdf.Length;
            pdf.Append("xref\n0 ").Append(objects.Count + 1).Append("\n0000000000 65535 f \n");
            foreach (int offset in offsets)
                pdf.Append(offset.ToString("D10")).Append(" 00000 n \n");
            pdf.Append("trailer\n<< /Size ").Append(objects.Count + 1).Append(" /Root 1 0 R >>\nstartxref\n").Append(xref).Append("\n%%EOF\n");
            return Encoding.ASCII.GetBytes(pdf.ToString());
        }
    }

    /// <summary>A report class generated from a layout.</summary>
    public class ReportClass : ReportDocument
    {
    }

    /// <summary>The layout of a report: its sections.</summary>
    public class ReportDefinition
    {
        private readonly Sections sections = new Sections();

        public Sections Sections
        {
            get { return sections; }
        }
    }

    /// <summary>The sections of a layout, by position; with no layout file a section is made when first asked for.</summary>
    public class Sections
    {
        private readonly List<Section> sections = new List<Section>();

        public Section this[int index]
        {
            get
            {
                while (sections.Count <= index)
                    sections.Add(new Section());
                return sections[index];
            }
        }
    }

    public class Section
    {
        private readonly SectionFormat format = new SectionFormat();

        public SectionFormat SectionFormat
        {
            get { return format; }
        }
    }

    public class SectionFormat
    {
        /// <summary>Whether the section is left out of the report.</summary>
        public bool EnableSuppress { get; set; }
    }

    /// <summary>The data side of a layout: its parameter fields.</summary>
    public class DataDefinition
    {
        private readonly ParameterFieldDefinitions parameterFields = new ParameterFieldDefinitions();

        public ParameterFieldDefinitions ParameterFields
        {
            get { return parameterFields; }
        }
    }

    /// <summary>The parameter fields of a layout, by position; made when first asked for.</summary>
    public class ParameterFieldDefinitions
    {
        private readonly List<ParameterFieldDefinition> fields = new List<ParameterFieldDefinition>();

        public ParameterFieldDefinition this[int index]
        {
            get
            {
                while (fields.Count <= index)
                    fields.Add(new ParameterFieldDefinition());
                return fields[index];
            }
        }
    }

    public class ParameterFieldDefinition : IParameterField
    {
    }
}
