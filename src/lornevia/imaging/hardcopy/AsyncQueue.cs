namespace lornevia.imaging.hardcopy
{
	using com.ms.vjsharp.lang;
	using com.ms.vjsharp.util;

	using lornevia.core;
	using lornevia.data.model;
	using lornevia.imaging.protocol;
	using lornevia.imaging.viewer;
	using lornevia.toolkit;
	
	
	/// <summary>This is the base class for all asynchronous queues and should be used to create new concrete
	/// queue types.</summary>
	public abstract class AsyncQueue : Queue
	{
		/// <summary>
		/// Returns the job id later passed to submit and closeJob.
		/// </summary>
		public abstract string openJob(DataSet jobOptions);

		public abstract void submit(string jobId, DataSet sheet, DataSet sheetOptions);

		// When jobId is non-null, it will be the non-null return value from openJob.
		// When jobId is null, all outstanding jobs are to be closed.
		public abstract void closeJob(string jobId);

		/// <summary>
		/// Takes a job cookie rather than the id from openJob.
		/// </summary>
		public abstract DataSet getJobOptions(string jobCookie);
	}
}
