namespace lornevia.data.model
{
	public partial class InfosetWriter
	{
		/// <summary>
		/// A tag as group and element in hexadecimal, "gggg,eeee" (0x00100020 gives "0010,0020").
		/// </summary>
		public static string formatTag(int tag)
		{
			return ((uint)tag >> 16).ToString("X4") + "," + (tag & 0xFFFF).ToString("X4");
		}
	}
}
