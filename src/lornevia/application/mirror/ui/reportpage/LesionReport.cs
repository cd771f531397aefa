/*
 * The Crystal Reports document class for the lesion report, built from the LesionReport.rpt
 * resource. Its properties give typed access to the report definition's sections by position, zero
 * through eight, and are hidden from the designer and serialization.
 */
using System.ComponentModel;
using CrystalDecisions.CrystalReports.Engine;
using CrystalDecisions.ReportSource;
using CrystalDecisions.Shared;

namespace lornevia.application.mirror.ui.reportpage
{
	public class LesionReport : ReportClass
	{
		public LesionReport()
		{
		}

		public override string ResourceName
		{
			get
			{
				// The name is fixed, and the setter ignores any value, so ResourceName always
				// returns this file name.
				return "LesionReport.rpt";
			}
			set
			{
			}
		}

		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public virtual Section Section8
		{
			get
			{
				// Each property indexes Sections directly, so it depends on the section order in
				// the .rpt file. Reordering sections there changes which section each name
				// returns.
				return ReportDefinition.Sections[0];
			}
		}

		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public virtual Section Section1
		{
			get
			{
				return ReportDefinition.Sections[1];
			}
		}

		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public virtual Section Section2
		{
			get
			{
				return ReportDefinition.Sections[2];
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
		public virtual Section Section3
		{
			get
			{
				return ReportDefinition.Sections[3];
			}
		}

		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public virtual Section Section13
		{
			get
			{
				// The names do not match the positions: Section13 is the fifth section, at index
				// 4.
				return ReportDefinition.Sections[4];
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
		public virtual Section ReportFooterSection3
		{
			get
			{
				return ReportDefinition.Sections[5];
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
		public virtual Section ReportFooterSection4
		{
			get
			{
				return ReportDefinition.Sections[6];
			}
		}

		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public virtual Section ReportFooterSection2
		{
			get
			{
				return ReportDefinition.Sections[7];
			}
		}

		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public virtual Section Section5
		{
			get
			{
				// Section5 reads index 8, the highest index these properties use, so it is not the
				// fifth section.
				return ReportDefinition.Sections[8];
			}
		}
	}
}
