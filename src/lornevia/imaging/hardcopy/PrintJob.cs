using lornevia.data.model;

namespace lornevia.imaging.hardcopy
{
	/// <summary>
	/// A synchronous print job interface. The sheets are printed one at a time.
	/// The job options may include information to set up a printer for example.
	/// The sheet options may include the owner of the image being printed.
	/// </summary>
	public interface PrintJob
	{
		/// <summary>
		/// Starts a sync job on a printer which blocks the calling thread
		/// until prints are finished executing and all printers are closed.
		/// </summary>
		/// <param name="sheets">collection of sheets of images</param>
		/// <param name="sheetOptions">options for each sheet</param>
		/// <param name="jobOptions">job level options</param>
		/// <returns>the printer's queue name</returns>
		string print(DataSet[] sheets, DataSet[] sheetOptions, DataSet jobOptions);

		/// <summary>
		/// Returns the imaging context the job draws its images and state from.
		/// </summary>
		ImagingContext getImagingContext();
	}
}
