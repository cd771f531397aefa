using lornevia.data.model;

namespace lornevia.imaging.hardcopy
{
	/// <summary>
	/// Asynchronous printing.
	/// openJob() returns a unique job identifier string.
	/// print() is called for each sheet of the job with that identifier.
	/// Lastly, the job is closed with closeJob().
	/// </summary>
	public interface AsyncPrintJob : PrintJob
	{
		/// <summary>
		/// Starts the job in preparation for printing.
		/// </summary>
		/// <param name="jobOptions">job level options</param>
		/// <returns>the job's handle</returns>
		string openJob(DataSet jobOptions);

		/// <summary>
		/// print a sheet on the printer
		/// </summary>
		/// <param name="jobCookie">the job's handle</param>
		/// <param name="sheet">the collection of images for a sheet</param>
		/// <param name="sheetOptions">the properties to apply to the sheet</param>
		void print(string jobCookie, DataSet sheet,
				DataSet sheetOptions);

		/// <summary>
		/// Done with a job. Close all the devices and free data structures.
		/// </summary>
		/// <param name="jobCookie">the job's handle</param>
		void closeJob(string jobCookie);
	}
}
