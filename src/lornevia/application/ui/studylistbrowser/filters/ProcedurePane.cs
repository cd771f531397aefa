/*
 * Multi-value filter pane for procedures that reuses GenericMultiValuesPane as is, supplying only
 * localized captions, its display name and the filter key "T00081030", the same key PriorsPane's
 * procedure box uses.
 */
namespace lornevia.application.ui.studylistbrowser.filters
{
	/// <summary>
	/// Used for selecting which procedures you wish to filter on.
	/// </summary>
	public class ProcedurePane:GenericMultiValuesPane
	{
		private string m_strFieldName;
		
		public ProcedurePane(object controller, Filter filter):base(controller, filter)
		{
			m_strFieldName = this.getStringResource("ProcedurePane");
			m_GroupBox.Text = this.getStringResource("SelectProcedureFilter");
			m_Any.Text = this.getStringResource("AnyProcedure");
			m_JustThese.Text = this.getStringResource("SpecificProcedure");
			Name = "ProcedurePane";
		}
		
		public override string getFieldName()
		{
			return m_strFieldName;
		}
		
		public override string getFieldIdent()
		{
			return "T00081030";
		}
	}
}
