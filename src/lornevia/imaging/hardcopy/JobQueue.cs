/*
 * Keeps all queue state (the jobs by cookie, their order, the FIFO of pending sheet protocols and
 * the running sheets by sheet cookie) behind `lock(this)`. Status events are fired only after the
 * lock is released, so listeners may call back into the queue without deadlocking. A sheet's job
 * is always found through the job cookie stored in its job options, and a running sheet is found
 * through its sheet cookie. The expected order of calls is `openJob`, `submit` for each sheet,
 * `closeJob`, then `startNext` followed by `commit` or `rollback` for each sheet.
 */
namespace lornevia.imaging.hardcopy
{
	using System;
	using lornevia.data.model;
	using lornevia.util;

	/// <summary>
	/// The print queue: jobs are opened, given their sheets and closed; each sheet waits as a
	/// protocol holding its job and sheet options until a pump starts it, and the pump commits
	/// or rolls it back. Listeners hear of every job status change.
	/// </summary>
	public class JobQueue : AsyncQueue
	{
		/// <summary>
		/// The key of the list of completed sheet cookies kept in each job's options.
		/// </summary>
		private const string COMPLETED = "#Completed";

		private readonly java.util.Map jobs = new java.util.HashMap();	// job cookie -> JobDetails
		private readonly java.util.List order = new java.util.ArrayList();	// job cookies, oldest first
		private readonly java.util.LinkedList pending = new java.util.LinkedList();	// sheet protocols
		private readonly java.util.Map running = new java.util.HashMap();	// sheet cookie -> protocol
		/// <summary>
		/// Counts the jobs opened; it is pre-incremented under the lock, so cookies run "job.1",
		/// "job.2", and so on.
		/// </summary>
		private int next = 0;

		public JobQueue()
		{
		}

		public override string openJob(DataSet jobOptions)
		{
			JobDetails job;
			lock (this)
			{
				string cookie = "job." + (++next);
				DataSet root = (DataSet) jobOptions.copy();
				root.set(Job.Model.jobCookie, cookie);
				// The completed-sheets list starts empty; `commit` appends to it.
				ConfigHelper.setProperty(root, 1074221060, COMPLETED, new string[0]);
				job = new JobDetails(cookie, root);
				jobs.put(cookie, job);
				order.add(cookie);
			}
			// `openJob` does not set a status, so listeners receive the job's initial `UNKNOWN`
			// status.
			fire(job.cookie, job.status);
			return job.cookie;
		}

		public override void submit(string jobId, DataSet sheet, DataSet sheetOptions)
		{
			lock (this)
			{
				JobDetails job = getJobDetails(jobId);
				// Submitting to an unknown or already closed job throws `IllegalStateException`.
				if (job == null || job.closed)
				{
					throw new java.lang.IllegalStateException("job not open: " + jobId);
				}
				DataSet options = sheetOptions == null ? lornevia.core.ContextBroker.infospace().createDataSet(lornevia.data.Config.Element) : (DataSet) sheetOptions.copy();
				// Sheet cookies are numbered within the job; the second sheet of "job.3" becomes
				// "job.3.sheet.2". `commit` and `rollback` take this cookie.
				options.set(Job.Model.sheetCookie, jobId + ".sheet." + (++job.sheets));
				// Every sheet of a job refers to the same `jobRoot`, which is how `jobCookie`
				// finds the owning job and how `commit` records completed sheets.
				sheet.set(Job.Model.jobOptions, job.jobRoot);
				sheet.set(Job.Model.sheetOptions, options);
				pending.add(sheet);
				// The status becomes PENDING on each new sheet, even while another sheet of the
				// job is printing.
				job.status = Queue.Status.PENDING;
			}
			fire(jobId, Queue.Status.PENDING);
		}

		public override void closeJob(string jobId)
		{
			java.util.List done = new java.util.ArrayList();
			lock (this)
			{
				for (java.util.Iterator i = order.iterator(); i.hasNext(); )
				{
					JobDetails job = getJobDetails((string) i.next());
					// A null `jobId` closes every job. A closed job that still has sheets waiting
					// or printing keeps its status, and `commit` marks it completed later.
					if (jobId == null || job.cookie.Equals(jobId))
					{
						job.closed = true;
						if (isFinished(job))
						{
							job.status = Queue.Status.COMPLETED;
							done.add(job.cookie);
						}
					}
				}
			}
			for (int i = 0; i < done.size(); i++)
			{
				fire((string) done.get(i), Queue.Status.COMPLETED);
			}
		}

		public override string submit(DataSet[] sheets, DataSet[] sheetOptions, DataSet jobOptions)
		{
			string cookie = openJob(jobOptions);
			// When `sheetOptions` is given, it must have at least as many entries as `sheets`.
			for (int i = 0; i < sheets.Length; i++)
			{
				submit(cookie, sheets[i], sheetOptions == null ? null : sheetOptions[i]);
			}
			closeJob(cookie);
			return cookie;
		}

		public override DataSet startNext()
		{
			DataSet protocol;
			string cookie;
			lock (this)
			{
				// Returns null when nothing waits; otherwise sheets are started in the order they
				// were submitted.
				if (pending.isEmpty())
				{
					return null;
				}
				protocol = (DataSet) pending.removeFirst();
				running.put(sheetCookie(protocol), protocol);
				cookie = jobCookie(protocol);
				getJobDetails(cookie).status = Queue.Status.PRINTING;
			}
			fire(cookie, Queue.Status.PRINTING);
			return protocol;
		}

		public override void commit(string cookie)
		{
			JobDetails job;
			lock (this)
			{
				// A sheet cookie that is unknown or already committed or rolled back is ignored,
				// and no event is fired.
				DataSet protocol = (DataSet) running.remove(cookie);
				if (protocol == null)
				{
					return;
				}
				job = getJobDetails(jobCookie(protocol));
				DataSet completed = ConfigHelper.getPropertyDataSet(job.jobRoot, COMPLETED);
				completed.add(1074221060, cookie);
				// In a closed job of three sheets, the first two commits give SHEET_COMPLETED and
				// the third gives COMPLETED. Commits in a job that is still open never give
				// COMPLETED.
				job.status = isFinished(job) ? Queue.Status.COMPLETED : Queue.Status.SHEET_COMPLETED;
			}
			fire(job.cookie, job.status);
		}

		public override void rollback(string cookie, string reason)
		{
			JobDetails job;
			lock (this)
			{
				DataSet protocol = (DataSet) running.remove(cookie);
				if (protocol == null)
				{
					return;
				}
				job = getJobDetails(jobCookie(protocol));
				job.status = Queue.Status.FAILED;
				job.reason = reason;
				// One failed sheet removes the job's other waiting sheets; sheets of the job that
				// are already running stay in `running`.
				dropPending(job.cookie);
			}
			fire(job.cookie, Queue.Status.FAILED);
		}

		public override void cancel(string cookie)
		{
			lock (this)
			{
				JobDetails job = getJobDetails(cookie);
				if (job == null)
				{
					return;
				}
				job.status = Queue.Status.CANCELLED;
				// Only waiting sheets are removed; running sheets are left to `commit` or
				// `rollback`.
				dropPending(cookie);
			}
			fire(cookie, Queue.Status.CANCELLED);
		}

		public override int size()
		{
			lock (this)
			{
				// Counts only waiting sheets, not running ones.
				return pending.size();
			}
		}

		public override string[] getRunningJobs()
		{
			lock (this)
			{
				// A set, so that a job with several running sheets is listed once.
				java.util.Set cookies = new java.util.HashSet();
				for (java.util.Iterator i = running.values().iterator(); i.hasNext(); )
				{
					cookies.add(jobCookie((DataSet) i.next()));
				}
				return (string[]) cookies.toArray(new string[cookies.size()]);
			}
		}

		public override DataSet getJobOptions(string jobCookie)
		{
			JobDetails job = getJobDetails(jobCookie);
			return job == null ? null : job.jobRoot;
		}

		/// <returns>the cookies of the queue's jobs, oldest first</returns>
		public virtual string[] getJobSet()
		{
			lock (this)
			{
				return (string[]) order.toArray(new string[order.size()]);
			}
		}

		public virtual JobDetails getJobDetails(string jobCookie)
		{
			lock (this)
			{
				return (JobDetails) jobs.get(jobCookie);
			}
		}

		/// <summary>A closed job none of whose sheets waits or prints is finished.</summary>
		private bool isFinished(JobDetails job)
		{
			// An open job is never finished, because more sheets may still arrive.
			if (!job.closed)
			{
				return false;
			}
			for (java.util.Iterator i = pending.iterator(); i.hasNext(); )
			{
				if (job.cookie.Equals(jobCookie((DataSet) i.next())))
				{
					return false;
				}
			}
			for (java.util.Iterator i = running.values().iterator(); i.hasNext(); )
			{
				if (job.cookie.Equals(jobCookie((DataSet) i.next())))
				{
					return false;
				}
			}
			return true;
		}

		private void dropPending(string cookie)
		{
			// Removes through the iterator while walking the list; callers already hold the lock.
			for (java.util.Iterator i = pending.iterator(); i.hasNext(); )
			{
				if (cookie.Equals(jobCookie((DataSet) i.next())))
				{
					i.remove();
				}
			}
		}

		private static string jobCookie(DataSet protocol)
		{
			// Both cookie lookups read the first entry of the protocol's options data set.
			return protocol.getDataSetAt(Job.Model.jobOptions, 0, null).getStringAt(Job.Model.jobCookie, 0, null);
		}

		private static string sheetCookie(DataSet protocol)
		{
			return protocol.getDataSetAt(Job.Model.sheetOptions, 0, null).getStringAt(Job.Model.sheetCookie, 0, null);
		}

		/// <summary>What the queue knows of one job.</summary>
		public class JobDetails
		{
			public readonly string cookie;
			/// <summary>The job options, with the job cookie and the cookies of its completed sheets.</summary>
			public readonly DataSet jobRoot;
			public Queue.Status status = Queue.Status.UNKNOWN;
			public string reason;
			public bool closed;
			public int sheets;

			public JobDetails(string cookie, DataSet jobRoot)
			{
				this.cookie = cookie;
				this.jobRoot = jobRoot;
			}

			public virtual Queue.Status getStatus()
			{
				return status;
			}

			public virtual int getNumSheets()
			{
				return sheets;
			}

			public virtual string getPrinter()
			{
				return ConfigHelper.getString(jobRoot, 1074221089, PrintJobModel.Property.PRINTER, "");
			}
		}
	}
}
