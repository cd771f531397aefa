namespace lornevia.application.mirror.ui.reportpage
{
	/// <summary>
	/// Has no state or members, so creating one does nothing.
	/// </summary>
	public class FormattingUtils
	{
		public FormattingUtils()
		{
		}
	}
}
