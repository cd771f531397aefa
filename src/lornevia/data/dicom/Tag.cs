namespace lornevia.data.dicom
{
	/// <summary>
	/// Tags of the DICOM data elements under their keywords in the standard's data dictionary
	/// (PS3.6): group number in the upper 16 bits, element number in the lower 16 bits.
	/// </summary>
	public sealed class Tag
	{
		public const int SOPInstanceUID = 0x00080018;
		public const int PatientName = 0x00100010;
		public const int PatientID = 0x00100020;
		public const int StudyInstanceUID = 0x0020000D;
		public const int SeriesInstanceUID = 0x0020000E;
		public const int SamplesPerPixel = 0x00280002;
		public const int PhotometricInterpretation = 0x00280004;
		public const int PlanarConfiguration = 0x00280006;
		public const int Rows = 0x00280010;
		public const int Columns = 0x00280011;
		public const int BitsAllocated = 0x00280100;
		public const int BitsStored = 0x00280101;
		public const int HighBit = 0x00280102;
		public const int PixelRepresentation = 0x00280103;
		public const int GraphicAnnotationSequence = 0x00700001;
		public const int GraphicObjectSequence = 0x00700009;
		public const int TextObjectSequence = 0x00700008;
		public const int PixelData = 0x7FE00010;
	}
}
