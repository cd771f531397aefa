/*
 * Sends groups of files to a DICOM storage destination, set by setDestination, on one background
 * daemon thread. Each asyncImportFiles call wraps its files in an ImportJob, records it by study
 * UID and hands it to the ImportWorker, which runs jobs one at a time in submission order. A job
 * keeps unsent file names in remainingFiles and drops each as its store result arrives, so the
 * count methods report what is still unsent. setDestination must be called before any import, and
 * abort clears the job list and asks the running job to abort.
 */
using System;

using java.util;

using lornevia.application.core.interfaces;
using lornevia.application.core.utilities;

using lornevia.data.dicom;
using lornevia.util;

namespace lornevia.application.ui.dicomcontrols
{
	public partial class DcsP10importer : DicomImportControlsCore.P10Importer
	{
		private DicomContext dcmContext;
		private string destinationAE;
		private int maxFilesPerTransaction;
		
		private ImportWorker worker;
		private int errorCount;
		
		private readonly lornevia.application.core.interfaces.Logger logger;
		
		/// <summary>
		/// jobMap finds a job by study UID for countFilesInQueue; jobs is the worker's run list,
		/// and its lock also guards the worker's started flag.
		/// </summary>
		private HashMap jobMap;
		private ArrayList jobs;

		public DcsP10importer()
		{
			dcmContext = null;
			maxFilesPerTransaction = -1;
			worker = new ImportWorker(this);
			errorCount = 0;
			
			jobMap = new HashMap();
			jobs = new ArrayList();
			
			logger = Log.getLogger(this);
			logger.info("DcsP10importer created.");
		}
		
		public virtual void setDestination(DicomContext context, string AEtitle) 
		{
			dcmContext = context;
			destinationAE = AEtitle;
			
			logger.info("DcsP10importer context set.");
		}

		public virtual void setMaxFilesPerTransaction(int count)
		{
			maxFilesPerTransaction = count;
		}
			
		/// <summary>
		/// Resets the counts.
		/// </summary>
		public virtual void resetCounts()
		{
			errorCount = 0;
		}
		
/// <summary>
/// Transmits a collection of files to the storage device specified by
/// DicomContext and AEtitle in the setDestination call. All the files
/// in the collection should relate to one entire DICOM study.
/// </summary>
		public virtual void asyncImportFiles(Collection fileList, string studyUID)
		{
			if (dcmContext == null)
				throw new java.lang.IllegalStateException("Dicom context not set");
				
			ImportJob job = new ImportJob(this, fileList, studyUID);
			
			// A later call with the same study UID replaces the earlier entry, so
			// countFilesInQueue(studyUID) then sees only the newest job.
			jobMap.put(studyUID, job);
			worker.submit(job);
		}

			
		public virtual int countFilesInQueue(String studyUID)
		{
			ImportJob job =(ImportJob)jobMap.get(studyUID);
			
			if (job == null) return(0);

			// Failed files are counted with the unsent ones, so a study whose files failed still
			// reports a nonzero count.
			return(job.getRemainingAndFailedCount());			
		}

		public virtual int countFilesInQueue(Collection fileList)
		{
			int count = 0;
			lock(jobs) {
				for (int i = 0; i < jobs.size(); i++) {
					ImportJob j = (ImportJob)jobs.get(i);
					// The running job stays at the head of jobs until the worker takes the next
					// one, so its unsent files are included.
					count += j.getRemaining(fileList);
				}
			}
				
			return(count);
		}

		public virtual void abort()
		{
			worker.terminate();
		}

		public virtual int getNumQueueItems()
		{
			// A null collection makes each job count all its remaining files, giving the total
			// unsent across every listed job.
			return countFilesInQueue((Collection) null);
		}

		public virtual int getErrorCount()
		{
			return errorCount;
		}

private class ImportWorker : java.lang.Runnable 
{
	bool started;
	java.lang.Thread thread;
	bool terminated;
	DcsP10importer.ImportJob currentJob;
	DcsP10importer importer;
	
	public void submit(ImportJob job)
	{
		lock(importer.jobs) {
			importer.jobs.add(job);

			// Only one worker thread runs at a time; run clears started under this same lock
			// before it exits, so a later submit starts a fresh thread.
			if (!started)  {
				terminated = false;

				thread = new java.lang.Thread(this);
				thread.setDaemon(true);
				thread.start();
				
				started = true;
			}
		}
	}
	
	public void terminate()
	{
		// Set before taking the lock, so the worker loop stops once the job it is running returns.
		terminated = true;
		lock(importer.jobs) {
			importer.jobs.clear();
			if (currentJob != null) {
				currentJob.abort();	
			}
		}
	}
	
	public void run()
	{
		while (!terminated) {
			lock(importer.jobs) {
				// The finished job is removed here rather than when taken, so it counts as queued
				// while it runs; on the first pass currentJob is null.
				importer.jobs.remove(currentJob);
				if (importer.jobs.size() == 0) {
					started = false;
					return; // Important: the return clause must come after clearing started
				}
				currentJob = (ImportJob)importer.jobs.get(0);	// peek the job at head of queue
			}
			// Runs outside the lock so that submit, terminate and the count methods are not
			// blocked while files are sent.
			currentJob.execute();
		}
		lock(importer.jobs) {
			// terminate already emptied the queue; any job found here was submitted since then.
			started = false;
			terminated = false;
			// Without this restart, jobs submitted after terminate would have no thread, because
			// submit saw started still true and did not start one.
			if (importer.jobs.size() > 0) {
				thread = new java.lang.Thread(this);
				thread.setDaemon(true);
				thread.start();
				started = true;
			}
		}
	}
	
	public ImportWorker(DcsP10importer enclosing_instance)
	{
		importer = enclosing_instance;
		started = false;
		terminated = false;
		currentJob = null;
	}
}

private partial class ImportJob : AsyncResult.Listener
{
	DcmStoreSCU scu;
	DcmOperationResult sendOperation;
	java.lang.Exception exception;
	int failedCount;
	public readonly string studyUID;
	/// <summary>
	/// Holds unsent file names in submission order; completed removes from the front, which relies
	/// on store results arriving in that same order.
	/// </summary>
	ArrayList remainingFiles;
	HashMap results;
	bool aborted;
	DcsP10importer importer;
		
	public ImportJob(DcsP10importer enclosing_instance, Collection fileList, string studyUID)
	{
		importer = enclosing_instance;
		scu = null;
		sendOperation = null;
		exception = null;
		failedCount = 0;
		remainingFiles = new ArrayList();
		results = new HashMap();
		aborted = false;

		this.studyUID = studyUID;
		
		Iterator iter = fileList.iterator();
		while (iter.hasNext()) {
			string fileName = (string) iter.next();
			remainingFiles.add(fileName);
		}
	}
	
	public int getRemainingAndFailedCount()
	{
		return(failedCount + getRemaining());
	}

	public int getRemaining(Collection fileList)
	{
		int count = 0;
		if (fileList != null) {
			lock(remainingFiles) {
				for (int i = 0; i < remainingFiles.size(); i++) {
					String fileName = (String) remainingFiles.get(i);
					if (fileList.contains(fileName)) {
						count++;
					}
				}
			}
		}
		else {
			count = getRemaining();
		}
		return(count);
	}
		
	public int getRemaining()
	{
		lock(remainingFiles) {
			return remainingFiles.size();
		}
	}
		
	public void completed(AsyncResult result)
	{
		if (result is DcmStoreCmd) {
			DcmStoreCmd store = (DcmStoreCmd) result;
			string fileName = null;
			lock (remainingFiles) {
				fileName = (string) remainingFiles.remove(0);
				results.put(fileName, store);
			}
			
			// A failed store is counted on the job and also in the importer's errorCount, which
			// resetCounts clears.
			if (!store.succeded()) {
				importer.logger.error(
					"Import failed, status: 0x" + java.lang.Integer.toHexString(store.getStatusCode()) +
					" comment: " + store.getErrorComment() +
					" file: " + fileName
					);
				importer.errorCount++;
				failedCount++;
			}
		}
		else if (result is DcmAssocCmd) {
			DcmAssocCmd assoc = (DcmAssocCmd) result;
			if (!assoc.succeded()) {
				importer.logger.error(
					"Association failed, status: 0x" + java.lang.Integer.toHexString(assoc.getStatusCode()) +
					" comment: " + assoc.getErrorComment()
					);	
				// With no association no file can be sent, so every unsent file is failed at once;
				// for example, 10 unsent files add 10 to failedCount and errorCount and leave
				// remainingFiles empty.
				failAll();
			}			
		}
		else if (result is DcmReleaseCmd) {
			DcmReleaseCmd release = (DcmReleaseCmd) result;
			// A failed release is only logged; files already stored keep their results.
			if (!release.succeded()) {
				importer.logger.error(
					"Release failed, status: 0x" + java.lang.Integer.toHexString(release.getStatusCode()) +
					" comment: " + release.getErrorComment()
					);
			}			
		}
	}
		
	private void failAll()
	{
		lock(remainingFiles) {
			failedCount += remainingFiles.size();
			importer.errorCount += remainingFiles.size();
			remainingFiles.clear();
		}
		importer.logger.info("DcsP10importer failAll.");
	}
	
	public void abort()
	{
		aborted = true;
		// If no send is under way, only the aborted flag is set.
		if (sendOperation != null) {
			sendOperation.abort();
		}
	}
}

	}
}
