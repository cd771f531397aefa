namespace lornevia.imaging
{
	using CoordinateAlias = lornevia.toolkit.utility.CoordinateAlias;
	using DataSet = lornevia.data.model.DataSet;

	public partial class TextUtility
	{
		/// <summary>
		/// The coordinate space named by an annotation units attribute: PIXEL (the default) is the
		/// image, DISPLAY the displayed area and WINDOW the window the image is shown in, in fractions of
		/// it (the measurement lines stack from 0.85 up, the magnifier's zoom sits at 0.05 0.1).
		/// </summary>
		public static CoordinateAlias alias(DataSet host, int tag)
		{
			string units = host.getStringAt(tag, 0, "PIXEL");
			if (units.Equals("DISPLAY", System.StringComparison.OrdinalIgnoreCase))
				return CoordinateAlias.Display;
			if (units.Equals("WINDOW", System.StringComparison.OrdinalIgnoreCase))
				return CoordinateAlias.WindowF;
			return CoordinateAlias.Image;
		}
	}
}
