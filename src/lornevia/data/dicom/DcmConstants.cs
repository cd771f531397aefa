namespace lornevia.data.dicom
{
	/// <summary>
	/// DIMSE status values (DICOM PS3.7 Annex C).
	/// </summary>
	public sealed class DcmConstants
	{
		/// <summary>Status of a successful operation.</summary>
		public const int DIMSE_S_SUCCESS = 0x0000;
	}
}
