/*
 * Runs queued Runnable jobs one at a time on a single daemon thread. queue() appends a job to a
 * shared list and posts the one WorkerTask through the inherited post(). The thread, driven by
 * ThreadRunner, sleeps in snooze() until the inherited empty() turns false or stop() clears
 * running. It then calls the inherited dispatch() until that returns false. The worklist's monitor
 * guards the job list, while this object's monitor guards start/stop and the wait in snooze();
 * join() waits for the thread after stop().
 */
using System.ComponentModel;
using com.ms.vjsharp.cor;
using com.ms.vjsharp.lang;
using com.ms.vjsharp.util;
using java.io;
using java.lang;
using java.util;
using lornevia.data;
using lornevia.data.model;
using lornevia.toolkit;
using lornevia.toolkit.database;
using lornevia.util;
using Logger=lornevia.util.Logger;

namespace lornevia.data.dbs
{
	public class DbsMaster : Postmaster
	{
		private readonly Logger logger;
		/// <summary>
		/// Pending jobs, oldest first; queue() and WorkerTask.run both lock this list itself, not
		/// the DbsMaster.
		/// </summary>
		private readonly LinkedList worklist;
		/// <summary>
		/// The job WorkerTask is running right now, or null between jobs.
		/// </summary>
		private Runnable current;
		/// <summary>
		/// Read by the thread loop without a lock, so it is volatile; written only inside the
		/// synchronized start() and stop().
		/// </summary>
		[JavaFlags(0x42)]
		private volatile bool running;
		/// <summary>
		/// The single WorkerTask instance that queue() posts once for every job added.
		/// </summary>
		private Runnable worker;
		/// <summary>
		/// Body of the thread created in start().
		/// </summary>
		private readonly Runnable runner;
		/// <summary>
		/// Empty: posts are processed on this class's own thread through ThreadRunner.
		/// </summary>
		public override void doEvents()
		{
		}

		/// <summary>
		/// Wakes a thread waiting in snooze() so it rechecks empty() without waiting out its 500 ms
		/// slice.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
		[JavaFlags(0x24)]
		public override void peerNotify()
		{
			ObjectImpl.notifyAll(this);
		}

		public virtual void start()
		{
			// Default priority 4.
			start(4);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
		public virtual void start(int priority)
		{
			// A call while running is true is ignored and creates no second thread.
			bool alreadyRunning = running;
			
			if (alreadyRunning)
			{
				return;
			}
			// Named after the runtime class; as a daemon it does not keep the process alive.
			thread = new Thread(runner, ObjectImpl.getClass(this).getName());
			thread.setDaemon(true);
			Platform.setSTAState(thread);
			int requested = priority;
			
			// Clamps to the Java thread range: 0 becomes MIN_PRIORITY (1), 15 becomes MAX_PRIORITY
			// (10), and 5 is kept.
			if (requested < Thread.MIN_PRIORITY)
			{
				priority = Thread.MIN_PRIORITY;
			}
			else
			{
				int requestedHigh = priority;
				
				if (requestedHigh > Thread.MAX_PRIORITY)
				{
					priority = Thread.MAX_PRIORITY;
				}
			}
			thread.setPriority(priority);
			// Set before thread.start() so the loop in ThreadRunner.run sees true on its first
			// check instead of exiting at once.
			running = true;
			thread.start();
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
		public virtual void stop()
		{
			bool notRunning = !running;
			
			if (notRunning)
			{
				return;
			}
			// The notify wakes snooze() at once; the thread then leaves its main loop and drains
			// what is left.
			running = false;
			ObjectImpl.notifyAll(this);
		}

		public virtual void queue(Runnable work)
		{
			object target = worker;
			
			if (null == target)
			{
				throw new IllegalArgumentException();
			}
			// Appending and posting under one lock keeps posts in step with jobs, and each job is
			// in the list before its post can be dispatched.
			LinkedList lockObject = this.worklist;
			System.Threading.Monitor.Enter(lockObject);
			try
			{
				worklist.addLast(work);
				post(worker);
			}
			finally
			{
				System.Threading.Monitor.Exit(lockObject);
			}
		}

		[JavaThrownExceptions("1;java/lang/InterruptedException;")]
		public virtual void join()
		{
			// Does nothing if start() was never called.
			Thread workerThread = thread;
			
			if (null != workerThread)
			{
				thread.join();
			}
		}

		[JavaThrownExceptions("1;java/lang/InterruptedException;")]
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
		private void snooze()
		{
			// Waits in 500 ms slices, so a missed notify costs at most half a second; returns once
			// posts are pending or running is false.
			while (this.empty() && running)
			{
				ObjectImpl.wait(this, 500L);
			}
		}

		public DbsMaster() : base()
		{
			logger = Logger.getLogger(Class.FromType(typeof (DbsMaster)));
			worklist = new LinkedList();
			current = null;
			running = false;
			worker = new WorkerTask(this);
			runner = new ThreadRunner(this);
		}
		#region Nested Types
		[JavaFlags(0x20)][JavaInterfaces("1;java/lang/Runnable;")][InnerAttribute]
		public class WorkerTask : Runnable
		{
			[EditorBrowsable(EditorBrowsableState.Never)][JavaFlags(0x8002)]
			private DbsMaster outer;
			public WorkerTask(DbsMaster outer) : base()
			{
				this.outer = outer;
				if(null == outer)
				{
					ObjectImpl.getClass(outer);
				}
			}
			/// <summary>
			/// Runs the oldest queued job; each queue() posts this task once per job.
			/// </summary>
			public virtual void run()
			{
				// Only the removal is locked; the job runs outside the lock so queue() is not
				// blocked by a long job.
				System.Threading.Monitor.Enter(outer.worklist);
				try
				{
					if (outer.worklist.isEmpty())
					{
						return;
					}
					outer.current = (Runnable) outer.worklist.removeFirst();
				}
				finally
				{
					System.Threading.Monitor.Exit(outer.worklist);
				}
				try
				{
					// Exceptions are logged and swallowed so one failing job does not end the
					// dispatch loop.
					outer.current.run();
				}
				catch (System.Exception e)
				{
					outer.logger.error(e);
				}
				finally
				{
					outer.current = null;
				}
			}
			[JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")][JavaFlags(0x408005)]
			public virtual object MemberwiseClone()
			{
				ObjectImpl.clone(this);
				return base.MemberwiseClone();
			}
			[JavaFlags(0x408001)]
			public override string ToString()
			{
				return ObjectImpl.jloToString(this);
			}
		}
		#endregion
		#region Nested Types
		[InnerAttribute][JavaInterfaces("1;java/lang/Runnable;")][JavaFlags(0x20)]
		public class ThreadRunner : Runnable
		{
			[EditorBrowsable(EditorBrowsableState.Never)][JavaFlags(0x8002)]
			private DbsMaster outer;
			public ThreadRunner(DbsMaster outer) : base()
			{
				this.outer = outer;
				if(null == outer)
				{
					ObjectImpl.getClass(outer);
				}
			}
			/// <summary>
			/// The worker thread's loop: sleeps until jobs are posted, then dispatches them; after
			/// stop() the jobs still waiting are run before the thread ends.
			/// </summary>
			public virtual void run()
			{
				try
				{
					while (outer.running)
					{
						// After snooze() returns, dispatch() is called until it reports false,
						// then running is checked again.
						outer.snooze();
						while (outer.dispatch())
						{
						}
					}
					while (outer.dispatch())
					{
					}
				}
				catch (InterruptedException e)
				{
					// An interrupt during snooze() ends the thread and is logged at debug level
					// only.
					outer.logger.debug(e);
				}
			}
			[JavaFlags(0x408005)][JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
			public virtual object MemberwiseClone()
			{
				ObjectImpl.clone(this);
				return base.MemberwiseClone();
			}
			[JavaFlags(0x408001)]
			public override string ToString()
			{
				return ObjectImpl.jloToString(this);
			}
		}
		#endregion

		[JavaFlags(0x408005)]
		[JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
		public override object MemberwiseClone()
		{
			ObjectImpl.clone(this);
			return base.MemberwiseClone();
		}

		[JavaFlags(0x408001)]
		public override string ToString()
		{
			return ObjectImpl.jloToString(this);
		}
	}
}
