namespace lornevia.imaging.hardcopy
{
	/// <summary>
	/// The relationship of Queue to QueuePump is inverse to the relationship of
	/// PrinterInfo to Printer.  The Pump is used by the internal device management
	/// inside AsyncPrintJob objects rather than as an external client protocol.
	///
	/// This code assumes elsewhere it is single threaded (even with the pump) but
	/// you should call finish only in the same context where retrievePrintRequest
	/// is called - somewhere where it's safe to be blocked for a while
	/// </summary>
	public interface QueuePump
	{
		/// <summary>
		/// convert the sheet into it's printable form.
		///
		/// No-op if not a raster queue
		/// </summary>
		void retrieve();

		/// <summary>
		/// The sheet is complete.
		/// </summary>
		/// <param name="sheet">the successfully printed sheet</param>
		void finish(Job.Sheet sheet);

		/// <summary>
		/// The sheet is in error.
		/// </summary>
		/// <param name="sheet">the unsuccessfully printed sheet</param>
		/// <param name="reason">reason why the print failed</param>
		void fail(Job.Sheet sheet, string reason);

		/// <summary>
		/// Return the queue from which this QueuePump is retrieving requests.
		/// </summary>
		/// <returns>the queue</returns>
		Queue queue();
	}
}
