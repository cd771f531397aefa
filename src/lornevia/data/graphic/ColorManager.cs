namespace lornevia.data.graphic
{
	/// <summary>
	/// Graphic colours as RGB ints ($RRGGBB), the form the graphic colour attributes hold.
	/// </summary>
	public class ColorManager
	{
		public sealed class NAMED
		{
			public const int RED = 0xFF0000;
			public const int GREEN = 0x00FF00;
			public const int GRAY = 0x808080;
		}

		/// <summary>
		/// The colour with each channel scaled by intensity (0 to 1), e.g. GRAY at 0.8 gives $666666.
		/// </summary>
		public static int colourInt(int colour, float intensity)
		{
			return lornevia.imaging.ImagingUtility.dicomRGB((int) (((colour >> 16) & 255) * intensity), (int) (((colour >> 8) & 255) * intensity), (int) ((colour & 255) * intensity));
		}
	}
}
