// Stand-in for CrystalDecisions.Windows.Forms (Crystal Reports for .NET, which can't be had): the report viewer
// control, showing a report's text pages one at a time and printing them.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Forms;
using CrystalDecisions.CrystalReports.Engine;

namespace CrystalDecisions.Windows.Forms
{
    /// <summary>Shows the pages of its report source, with page buttons and a print button.</summary>
    public class CrystalReportViewer : UserControl
    {
        private readonly TextBox text = new TextBox();
        private readonly ToolStrip tools = new ToolStrip();
        private readonly ToolStripLabel pageLabel = new ToolStripLabel();
        private object reportSource;
        private List<string> pages = new List<string>();
        private int page = 1;

        public CrystalReportViewer()
        {
            text.Multiline = true;
            text.ReadOnly = true;
            text.ScrollBars = ScrollBars.Both;
            text.WordWrap = false;
            text.Font = new Font(FontFamily.GenericMonospace, 9f);
            text.Dock = DockStyle.Fill;
            tools.Items.Add("Print", null, delegate { PrintReport(); });
            tools.Items.Add("<", null, delegate { ShowNthPage(page - 1); });
            tools.Items.Add(">", null, delegate { ShowNthPage(page + 1); });
            tools.Items.Add(pageLabel);
            tools.Dock = DockStyle.Top;
            Controls.Add(text);
            Controls.Add(tools);
        }

        public int ActiveViewIndex { get; set; }

        public string SelectionFormula { get; set; }

        public string ViewTimeSelectionFormula { get; set; }

        /// <summary>The report shown (a ReportDocument, or nothing).</summary>
        public object ReportSource
        {
            get { return reportSource; }
            set
            {
                reportSource = value;
                RefreshReport();
            }
        }

        /// <summary>Lays the report out anew from its data and shows the first page.</summary>
        public void RefreshReport()
        {
            pages = reportSource is ReportDocument ? ((ReportDocument)reportSource).RenderPages() : new List<string>();
            page = 1;
            ShowNthPage(1);
        }

        public int GetCurrentPageNumber()
        {
            return page;
        }

        /// <summary>Shows the page of that number (from 1), kept within the report's pages.</summary>
        public void ShowNthPage(int pageNumber)
        {
            page = Math.Max(1, Math.Min(pageNumber, pages.Count));
            text.Text = pages.Count == 0 ? "" : pages[page - 1].Replace("\n", Environment.NewLine);
            pageLabel.Text = pages.Count == 0 ? "" : page + " / " + pages.Count;
        }

        /// <summary>Prints every page on the default printer, a report page a sheet.</summary>
        public void PrintReport()
        {
            int next = 0;
            using (PrintDocument document = new PrintDocument())
            {
                document.PrintPage += delegate(object sender, PrintPageEventArgs e)
                {
                    e.Graphics.DrawString(pages.Count == 0 ? "" : pages[next], text.Font, Brushes.Black, e.MarginBounds);
                    e.HasMorePages = ++next < pages.Count;
                };
                document.Print();
            }
        }
    }
}
