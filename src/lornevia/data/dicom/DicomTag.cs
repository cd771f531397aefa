namespace lornevia.data.dicom
{
	/// <summary>
	/// Tags of DICOM data elements (PS3.6), group number in the upper 16 bits and element number
	/// in the lower 16 bits. AETitle is the Retrieve AE Title element, the title of an application
	/// entity holding the data.
	/// </summary>
	public sealed class DicomTag
	{
		public const int AETitle = 0x00080054;
		public const int GraphicLayer = 0x00700002;
		public const int GraphicLayerOrder = 0x00700062;
	}
}
