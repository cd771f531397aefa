namespace lornevia.c4.services.dicom
{
	/// <summary>
	/// The DICOM elements the C4 services read by name (PS3.6).
	/// </summary>
	public sealed class DicomConstants
	{
		public sealed class DcmElt
		{
			public const int SOP_INSTANCE_UID = 0x00080018;
			public const int MODALITY = 0x00080060;
			public const int SERIES_DESCRIPTION = 0x0008103E;
			public const int SERIES_UID = 0x0020000E;
		}
	}
}
