using lornevia.toolkit.hardcopy;

namespace lornevia.imaging.hardcopy
{
	/// <summary>
	/// A utility interface to retrieve printer information. The medium types
	/// and formats are DICOM typed and medium sizes can be either format specific
	/// or format independent.
	/// </summary>
	public interface PrinterInfo
	{
		/// <summary>
		/// The name of this printer. This must be its name as seen in the SunOS lpstat
		/// output.
		/// </summary>
		/// <returns>This printer's name.</returns>
		string getName();

		/// <summary>
		/// The type of this printer.
		/// </summary>
		/// <returns>This printer's type.</returns>
		Printer.PrinterType getType();

		/// <summary>
		/// The status of this printer.
		/// </summary>
		/// <returns>This printer's status.</returns>
		Printer.Status getStatus();

		/// <summary>
		/// The sizes supported by this printer in a dicom or gdi format.
		/// </summary>
		/// <param name="dicomTypeOrGDIFormat">The dicom or gdi format name to be queried.</param>
		/// <returns>The sizes by dicom or gdi name.</returns>
		string[] getMediumSizes(string dicomTypeOrGDIFormat);

		/// <summary>
		/// The supported (DICOM) types of media of this printer.
		/// </summary>
		/// <returns>The types by dicom name.</returns>
		string[] getMediumTypes();

		/// <summary>
		/// The supported formats of this printer.
		/// </summary>
		/// <returns>A list of dicom format objects.</returns>
		Printer.FormatReply.Format[] getMediumFormats();

		/// <summary>
		/// Resolution bounds for one medium size and format, identified by its format ID.
		/// </summary>
		int[] getResolutionBounds(string mediumSize, int formatID);

		/// <summary>
		/// Height over width of a sheet for the given medium type, size and format; names may be
		/// DICOM or GDI.
		/// </summary>
		double getDimensionRatio(string dicomMediumType, string dicomOrGDIMediumSize,
					string dicomOrGDIFormat);

		/// <summary>
		/// Medium details for one combination of type, size and format ID.
		/// </summary>
		Printer.MediumInfoReply.MediumInfo getMediumInfo(string mediumType, string mediumSize, int formatID);

		/// <summary>
		/// Frame details for one frame size on the given medium and format; frameSize holds the
		/// frame's dimensions.
		/// </summary>
		Printer.FrameReply.FrameInfo getFrameInfo(string mediumType, string mediumSize,
			int formatID, int[] frameSize);
	}
}
