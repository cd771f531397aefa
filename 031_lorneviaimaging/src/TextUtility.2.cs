namespace lornevia.imaging
{
	using CoordinateAlias = lornevia.toolkit.utility.CoordinateAlias;
	using DataSet = lornevia.data.model.DataSet;

	public partial class TextUtility
	{
		/// <summary>
		/// The coordinate space named by an annotation units attribute: PIXEL (the default) is the
		/// image, DISPLAY the displayed area and WINDOW the window the image is shown in.
		/// </summary>
		public static CoordinateAlias alias(DataSet host, int tag)
		{
			string units = host.getStringAt(tag, 0, "PIXEL");
			if (units.Equals("DISPLAY", System.StringComparison.OrdinalIgnoreCase))
				return CoordinateAlias.Display;
			if (units.Equals("WINDOW", System.StringComparison.OrdinalIgnoreCase))
				return CoordinateAlias.Window;
			return CoordinateAlias.Image;
		}
	}
}
