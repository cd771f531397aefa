namespace lornevia.data.dicom
{
	/// <summary>
	/// Tags (group in the upper 16 bits, element in the lower) and transfer syntax UIDs the
	/// encoders and the file info refer to by name (PS3.5, PS3.6).
	/// </summary>
	public sealed class DicomConstants
	{
		public const int MediaStorageSOPClassUID = 0x00020002;
		public const int MediaStorageSOPInstanceUID = 0x00020003;
		public const int TransferSyntaxUID = 0x00020010;
		public const int SpecificCharacterSet = 0x00080005;
		public const int PixelData = 0x7FE00010;

		public sealed class TS
		{
			public const string ImplicitVRLittleEndian = "1.2.840.10008.1.2";
			public const string ExplicitVRLittleEndian = "1.2.840.10008.1.2.1";
			public const string ExplicitVRBigEndian = "1.2.840.10008.1.2.2";
		}
	}
}
