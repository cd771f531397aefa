namespace lornevia.application.mirror.ui.reportpage
{
	/// <summary>
	/// Formats report values for display.
	/// </summary>
	public class FormattingUtils
	{
		public FormattingUtils()
		{
		}

		/// <summary>
		/// A DICOM date (yyyyMMdd) as a short date of the current culture; anything else is
		/// returned as it is.
		/// </summary>
		public static string getFormattedDate(string dicomDate)
		{
			System.DateTime date;
			if (System.DateTime.TryParseExact(dicomDate, "yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out date))
				return date.ToString("d", System.Globalization.CultureInfo.CurrentCulture);
			return dicomDate;
		}
	}
}
