using System;
using lornevia.core;
using lornevia.util;

namespace lornevia.application.mirror.ui.reportpage
{
	/// <summary> The data of one kind of report: reads the report values from the report data of the
	/// report page's model and builds the report's data set from them. CreateDataSet makes the
	/// empty tables, FillDataSet loads the values and fills the tables, getDataSet returns them.
	/// </summary>
	public abstract class StudyData
	{
		/// <summary>Resource bundle of the report labels.</summary>
		protected const String REPORTS_RES = "lornevia.application.mirror.ui.reportpage.resources.ReportsRes";
		
		/// <summary>The report data element of the report page's model that the values are read from.</summary>
		protected lornevia.data.model.DataSet m_reportData = null;
		
		public abstract void CreateDataSet();
		
		public abstract void FillDataSet();
		
		public abstract System.Data.DataSet getDataSet();
		
		public virtual void setReportData(lornevia.data.model.DataSet reportData)
		{
			m_reportData = reportData;
		}
		
		/// <summary>A label of the report, from the report resources.</summary>
		protected static String getLabel(String key)
		{
			LocaleResourceManager stringManage = (LocaleResourceManager) ContextBroker.bindToObject("#LocaleResourceManager");
			return (String) stringManage.getResource(System.Reflection.Assembly.GetExecutingAssembly(), REPORTS_RES, key);
		}
		
		/// <summary>The hospital text printed on every report (the preference "HospitalDemographics").</summary>
		protected static String getHospitalDemographics()
		{
			return Preference.getString(java.lang.Class.FromType(typeof(StudyData)), "HospitalDemographics", "");
		}
		
		/// <summary>The values of a multi-valued string attribute of the report data.</summary>
		protected String[] getStrings(int tag)
		{
			String[] values = new String[m_reportData.sizeOf(tag, 0)];
			for (int i = 0; i < values.Length; i++)
				values[i] = m_reportData.getStringAt(tag, i, "");
			return values;
		}
		
		/// <summary>The values of a multi-valued number attribute of the report data, at least
		/// count of them (missing ones are 0).</summary>
		protected double[] getDoubles(int tag, int count)
		{
			double[] values = new double[Math.Max(count, m_reportData.sizeOf(tag, 0))];
			for (int i = 0; i < values.Length; i++)
				values[i] = m_reportData.getDoubleAt(tag, i, 0.0);
			return values;
		}
	}
}
