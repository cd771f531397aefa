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

		/// <summary>
		/// Always the embedded layout name; values given to the setter are dropped.
		/// </summary>
		public override string ResourceName
		{
			get
			{
				string result = "LesionReport.rpt";
				return result;
			}
			set
			{
			}
		}

		/// <summary>
		/// Each section property reads by position in ReportDefinition.Sections, and the names do
		/// not follow that order: Section8 is index 0 and Section13 is index 4. Reordering sections
		/// in the layout changes what each property returns. The attributes keep these properties
		/// out of the property grid and out of designer serialization.
		/// </summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public virtual Section Section8
		{
			get
			{
				Section result = ReportDefinition.Sections[0];
				return result;
			}
		}

		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public virtual Section Section1
		{
			get
			{
				Section result = ReportDefinition.Sections[1];
				return result;
			}
		}

		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public virtual Section Section2
		{
			get
			{
				Section result = ReportDefinition.Sections[2];
				return result;
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
		public virtual Section Section3
		{
			get
			{
				Section result = ReportDefinition.Sections[3];
				return result;
			}
		}

		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public virtual Section Section13
		{
			get
			{
				Section result = ReportDefinition.Sections[4];
				return result;
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
		public virtual Section ReportFooterSection3
		{
			get
			{
				Section result = ReportDefinition.Sections[5];
				return result;
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
		public virtual Section ReportFooterSection4
		{
			get
			{
				Section result = ReportDefinition.Sections[6];
				return result;
			}
		}

		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public virtual Section ReportFooterSection2
		{
			get
			{
				Section result = ReportDefinition.Sections[7];
				return result;
			}
		}

		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public virtual Section Section5
		{
			get
			{
				Section result = ReportDefinition.Sections[8];
				return result;
			}
		}
	}
}
