namespace lornevia.imaging
{
	public partial class ImagingUtility
	{
		/// <summary>Constructs an RGB int color ($FFFFFF) from 8 bit red, green and blue values.
		/// </summary>
		public static System.Int32 dicomRGB(System.Int32 red, System.Int32 green, System.Int32 blue)
		{
			System.Int32 retVal = ((red & 255) << 16) | ((green & 255) << 8) | (blue & 255);
			
			return retVal;
		}
		
		/// <summary>Constructs an RGB long color ($FFFFFFFFFFFF) from 16 bit red, green and blue values.
		/// </summary>
		public static System.Int64 dicomRGB(System.Int64 red, System.Int64 green, System.Int64 blue)
		{
			System.Int64 retVal = ((red & 65535) << 32) | ((green & 65535) << 16) | (blue & 65535);
			
			return retVal;
		}
		
		/// <summary>Extracts the unsigned red byte ($00FF0000) from a RGB Java color.
		/// </summary>
		public static System.Int32 dicomRed(System.Int32 val)
		{
			System.Int32 retVal = (val >> 16) & 255;
			
			return retVal;
		}
		
		/// <summary>Extracts the unsigned green byte ($0000FF00) from a RGB Java color.
		/// </summary>
		public static System.Int32 dicomGreen(System.Int32 val)
		{
			System.Int32 retVal = (val >> 8) & 255;
			
			return retVal;
		}
		
		/// <summary>Extracts the unsigned red component ($FFFF00000000) from a RGB color.
		/// </summary>
		public static System.Int64 dicomRed(System.Int64 val)
		{
			System.Int64 retVal = (val >> 32) & 65535;
			
			return retVal;
		}
		
		/// <summary>Extracts the unsigned green component ($0000FFFF0000) from a RGB color.
		/// </summary>
		public static System.Int64 dicomGreen(System.Int64 val)
		{
			System.Int64 retVal = (val >> 16) & 65535;
			
			return retVal;
		}
	}
}
