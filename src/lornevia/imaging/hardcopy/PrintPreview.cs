using lornevia.data.model;

namespace lornevia.imaging.hardcopy
{
	/// <summary>
	/// Printing preview controller. Provides access to the job's options.
	/// </summary>
	public interface PrintPreview : Context
	{
		/// <summary>
		/// Set the viewing sheet number.
		/// </summary>
		/// <param name="sheet">The sheet number (on a PrintJob).</param>
		void setViewedSheet(int sheet);

		/// <summary>
		/// Get the viewing sheet number.
		/// </summary>
		/// <returns>The sheet number (on a PrintJob).</returns>
		int getViewedSheet();

		/// <summary>
		/// Returns number of sheets/paper in the print job.
		/// </summary>
		/// <returns>The number of sheets on the PrintJob.</returns>
		int getSheetCount();

		/// <summary>
		/// Set the print preview options. Duplicates are overidden.
		/// </summary>
		/// <param name="options">The print job options.</param>
		void setPreviewOptions(DataSet options);

		/// <summary>
		/// Return the print preview options.
		/// </summary>
		/// <returns>The print job options.</returns>
		DataSet getPreviewOptions();

		/// <summary>
		/// The ratio is height divided by width, so a sheet 14 high and 17 wide gives about 0.82.
		/// </summary>
		void setSheetDimensionRatio(double heightOverWidth);

		/// <summary>
		/// Returns the same height over width ratio that was last set.
		/// </summary>
		double getSheetDimensionRatio();

		/// <summary>
		/// The preview's size as a pair of numbers computed from the sheet dimension ratio.
		/// </summary>
		double[] getPreviewSize();
	}
}
