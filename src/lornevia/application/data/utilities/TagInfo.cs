namespace lornevia.application.data.utilities
{
	/// <summary>
	/// Tags of the DICOM image plane attributes (PS3.6), group number in the upper 16 bits and
	/// element number in the lower 16 bits.
	/// </summary>
	public sealed class TagInfo
	{
		public const int ImagePositionPatient = 0x00200032;
	}
}
