using java.lang;
using java.util.concurrent;
using java.util;
using lornevia.util;
using System.Windows.Forms;
using System;
namespace lornevia.toolkit
{
	
	/// <summary>
	/// Queues Runnables and runs them one at a time on the thread that created this object. That
	/// thread is taken to be the dispatch thread.
	/// </summary>
	public abstract class Postmaster : Postable, java.util.concurrent.Executor
	{
		#region Protected Methods
		/// <summary>
		/// Runs dispatch() on the postmaster it was created for.
		/// </summary>
		public class DispatchJob:java.lang.Runnable
		{
			[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
			private Postmaster master;
			public virtual void  run()
			{
				// Each call runs at most one queued job.
				master.dispatch();
			}
			
			public DispatchJob(Postmaster a)
			{
				master = a;
				if (a == null)
				{
					throw new System.NullReferenceException();
				}
			}
			
			[com.ms.vjsharp.cor.JavaFlags(4227077)]
			[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
			public  virtual  object MemberwiseClone()
			{
				com.ms.vjsharp.lang.ObjectImpl.clone(this);
				return base.MemberwiseClone();
			}
			
			[com.ms.vjsharp.cor.JavaFlags(4227073)]
			public sealed override System.String ToString()
			{
				return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
			}
		}

		/// <summary>
		/// Immediately dispatch the next waiting job. Exposed for nondefault implementations
		/// of Postmasters. Must be called on the dispatch thread.
		/// </summary>
		/// <returns>true if more jobs are waiting.</returns>
		public virtual bool dispatch()
		{
			// Jobs must run on the thread captured in the constructor. Any other thread is
			// refused.
			if (!isDispatchThread())
			{
				throw new java.lang.IllegalAccessError("dispatch() can be called only from UI thread.");
			}
			java.lang.Runnable job = (java.lang.Runnable) dequeue();

			if (job == null)
			{
				return false;
			}
			try
			{
				job.run();
			}
			catch (System.Exception e)
			{
				// An error from the handler itself is swallowed, so a failing job or a failing
				// logger never stops the dispatch loop.
				try
				{
					handleDispatchError(job, com.ms.vjsharp.lang.ThrowableWrapper.wrapThrowable(e));
				}
				catch (System.Exception)
				{
				}
			}
			// The queue is read again after the job runs, so jobs that this job posted count as
			// waiting.
			return !empty();
		}

		/// <summary>
		/// Log an error thrown by a dispatched job.
		/// </summary>
		public virtual void handleDispatchError(java.lang.Runnable @event, java.lang.Throwable e)
		{
			lornevia.util.Logger.getLogger(com.ms.vjsharp.lang.ObjectImpl.getClass(this)).error(e);
		}
		#endregion Protected Methods
		#region Public Fields
		// The following are  implemmentation-specified protected fields.
		// We justify exposing them in a Java way, for Extreme Speed!
		public java.lang.Thread thread;
		public readonly java.util.Timer timer;
		#endregion Public Fields
		#region Protected Constructor(s)
		/// <summary>
		/// 131071 slots. Growth stops with an exception once the array is longer than this.
		/// </summary>
		private const int HIGHWATER_MARK = System.Int32.MaxValue >> 14;

		private System.Object[] queue;
		
		// Please join us in not synchronizing on volatile fields.
		private volatile int tail; // Index of next dequeued object.
		private volatile int head; // Index of next object to enqueue.
		private int waterMark; // Current high water mark.

		// The following are  implemmentation-specified protected fields.
		// We justify exposing them in a Java way, for Extreme Speed!
		public java.lang.Runnable dispatcher;
		private int _nesting;

		public Postmaster():base()
		{
            Postmaster postmaster = this;
            // The queue starts with 1024 slots. Its capacity is one less, because one slot is
            // always left empty.
            int start = 1024;

            if (start < 0)
            {
                throw new java.lang.NegativeArraySizeException();
            }
            postmaster.queue = new System.Object[start];
            postmaster.tail = 0;
            postmaster.head = 0;
            postmaster.waterMark = 0;
            postmaster.dispatcher = new DispatchJob(this);
            postmaster._nesting = 0;

			// "cast" Thread.currentThread() as our dispatch thread.
			thread = java.lang.Thread.currentThread();
			// The timer uses a daemon thread, so pending delayed posts do not keep the process
			// alive.
			timer = new java.util.Timer(true);
		}
		#endregion Protected Constructor(s)
		#region Public Methods
		/// <summary>
		/// Process the events that are waiting for the user interface.
		/// </summary>
		public abstract void doEvents();

		/// <summary>
		/// Tell the dispatch thread that jobs are waiting.
		/// </summary>
		public abstract void peerNotify();

		[System.Runtime.InteropServices.DllImport("ixtevio.dll", EntryPoint = "Postmaster_milliwait")]
		public static extern void milliwait();

		/// <summary>
		/// Return true if the calling thread is the dispatch thread.
		/// </summary>
		public virtual bool isDispatchThread()
		{
			// Uses the thread captured at construction. Changing the public field thread changes
			// which thread may dispatch.
			return java.lang.Thread.currentThread().Equals(thread);
		}

		public virtual java.lang.Thread getDispatchThread()
		{
			return thread;
		}

		/// <summary>
		/// Queue the job for the dispatch thread.
		/// </summary>
		public virtual void post(java.lang.Runnable job)
		{
			Postmaster postmaster = this;

			// Null jobs are dropped without any notice, and the peer is told only when something
			// was queued.
			if (job != null && postmaster.enqueue(job))
			{
				peerNotify();
			}
		}

		public virtual void execute(java.lang.Runnable job)
		{
			post(job);
		}

		/// <summary>
		/// Queue the job for the dispatch thread after msec milliseconds.
		/// </summary>
		public virtual void post(java.lang.Runnable job, int msec)
		{
			if (job == null)
			{
				return;
			}
			// A zero or negative delay queues the job at once instead of starting a timer.
			if (msec <= 0)
			{
				post(job);
			}
			else
			{
				// The timer thread only posts the job. It still runs later on the dispatch thread.
				timer.schedule(new Task(this, job), (long) msec);
			}
		}

		/// <summary>
		/// Queue the job for the dispatch thread after delay milliseconds, then every period
		/// milliseconds.
		/// </summary>
		/// <returns>the scheduled task, or null if the job is null.</returns>
		public virtual java.util.TimerTask post(java.lang.Runnable job, int delay, int period)
		{
			if (job == null)
			{
				return null;
			}
			java.util.TimerTask task = new Task(this, job);
			// Each period posts the job again. If dispatch falls behind, the same job can be
			// queued several times.
			timer.schedule(task, (long) delay, (long) period);
			return task;
		}
		#endregion Public Methods
		#region Private Final Methods
		/// <summary>
		/// If the job is non-null, add it to the queue.
		/// </summary>
		/// <param name="obj">the data to enqueue.</param>
		/// <returns>true if the job was enqueued.</returns>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
		private bool enqueue(System.Object obj)
		{
            Postmaster postmaster = this;

            if (obj == null)
            {
                return false;
            }
			// The queue is full with no wrap: data fills 0..head-1. It is copied as it stands, and
			// the new slots go after head.
			if (head == queue.Length - 1 && tail == 0)
			{
				System.Object[] bigger = postmaster.expand();
				java.lang.System.arraycopy(queue, 0, bigger, 0, queue.Length);
				queue = bigger;
			}
            else
                if (head + 1 == tail)
			{
				// The queue is full and wrapped. The front part stays at the start, and the tail
				// part moves to the end of the bigger array. With 1024 slots, head 9 and tail 10,
				// the 1014 tail items move to slots 522..1535 of the 1536-slot array, and tail
				// becomes 522.
				System.Object[] bigger = postmaster.expand();
				java.lang.System.arraycopy(queue, 0, bigger, 0, head);
				int overhead = queue.Length - tail;
				java.lang.System.arraycopy(queue, tail, bigger, bigger.Length - overhead, overhead);
				tail = bigger.Length - overhead;
				queue = bigger;
			}
			// If expand() throws at the high water mark, the job is not queued and the exception
			// reaches the caller of post().
			queue[head] = obj;
			head = postmaster.advance(head);
			return true;
		}
		//----------------------------------- empty
		/// <summary>
		/// Return true if there are no jobs to be dispatched.
		/// </summary>
		public virtual bool empty()
		{
			// Not synchronized. It reads the volatile indices and so gives only a snapshot.
			return (tail == head)?true:false;
		}
		//----------------------------------- dequeue
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
		private System.Object dequeue()
		{
            Postmaster postmaster = this;
            System.Object obj;

            if (postmaster.empty())
            {
                return null;
            }
			obj = queue[tail];
			// Clears the slot so the finished job is no longer referenced.
			queue[tail] = (System.Object) null;
			tail = postmaster.advance(tail);
			return obj;
		}
		//----------------------------------- advance
		private int advance(int i)
		{
			return ((i + 1 >= queue.Length))?0:i + 1;
		}
		//----------------------------------- expand
		private System.Object[] expand()
		{
			// Ouch! High water mark.
			if (queue.Length > HIGHWATER_MARK)
			{
				throw new java.lang.IllegalStateException(com.ms.vjsharp.lang.ObjectImpl.getClass(this).getName() + " - high water mark!");
			}

			// Grows by half: 1024 becomes 1536, then 2304.
			waterMark = queue.Length + queue.Length / 2;
			int len = waterMark;

			if (len < 0)
			{
				throw new java.lang.NegativeArraySizeException();
			}
			return new System.Object [len];
		}
		//----------------------------------- wait
		/// <summary>
		/// Do not return until msec milliseconds have elapsed.
		/// </summary>
		/// <param name="msec">the maximum milliseconds to wait; no limit if it's negative.</param>
		/// <param name="blockUI">if true, don't dispatch any events until the waiting is over.
		/// Otherwise, process pending events in the background as much as feasible.</param>
		public virtual void wait(int msec, bool blockUI)
		{
			wait(null, msec, blockUI);
		}

		/// <summary>
		/// Returns the current nesting depth of waits on the dispatch thread.
		/// </summary>
		public virtual int WaitDepth
		{
			get
			{
				return _nesting;
			}

		}

		/// <summary>
		/// This method suspends the calling thread until either (a) the passed AsyncResult object
		/// completes or (b) the indicated timeout has expired. On the dispatch thread, posted jobs
		/// keep being dispatched while waiting.
		/// </summary>
		/// <param name="result">the result to wait for. If it's null, only the timeout ends the wait.</param>
		/// <param name="msec">the timeout that expires this wait; no limit if it's negative.</param>
		/// <param name="blockUI">for the dispatch thread: if true, pending events are not processed
		/// while waiting. Otherwise they are processed between dispatched jobs.
		/// </param>
		public virtual void wait(lornevia.util.AsyncResult result, int msec, bool blockUI)
		{
			long endTime;

            try
            {
                if (result != null && result.isCompleted())
                {
                    return;
                }
                // Int64.MinValue is the marker for no limit. Any negative msec means wait until
                // the result completes.
                endTime = (msec < 0)?System.Int64.MinValue:java.lang.System.currentTimeMillis() + msec;
                if (isDispatchThread())
                {
                    // WaitDepth counts nested waits. Jobs run here may call wait() again, and the
                    // finally keeps the count right even when something throws.
                    _nesting++;
                    try
                    {
                        for (; ; )
                        {
                            if (!blockUI)
                            {
                                // When the UI is not blocked, window messages are pumped as well,
                                // so the interface keeps responding during the wait.
                                doEvents();
                            }
                            dispatch();
                            if (result != null && result.isCompleted())
                            {
                                break;
                            }
                            if (endTime != System.Int64.MinValue && java.lang.System.currentTimeMillis() >= endTime)
                            {
                                break;
                            }
                            if (empty())
                            {
                                // Sleeps in native code only when nothing is queued, which avoids
                                // a busy spin while still checking the result and the timeout
                                // often.
                                Postmaster.milliwait();
                            }
                        }
                    }
                    finally
                    {
                        _nesting += - 1;
                    }
                }
                else
                {
                    // Off the dispatch thread it waits on the result's monitor, or on this object
                    // when there is no result. Whoever completes the result must notify that same
                    // object to end the wait early.
                    System.Object __object = (result != null)?result:this;
                    System.Object __localObject = __object;
                    lock (__localObject)
                    {
                        for (; ; )
                        {
                            if (result != null && result.isCompleted())
                            {
                                break;
                            }
                            // With no limit it sleeps in slices of 32767 ms and checks completion
                            // again after each one.
                            msec = (endTime == System.Int64.MinValue)?System.Int16.MaxValue:(int) (endTime - java.lang.System.currentTimeMillis());
                            if (msec <= 0)
                            {
                                break;
                            }
                            // An interrupt ends the wait quietly through the outer catch, and the
                            // interrupt is not passed on.
                            com.ms.vjsharp.lang.ObjectImpl.wait(__object, msec);
                        }
                    }
                    // ! sync(lock)
                }
            }
            catch (java.lang.InterruptedException e)
            {
            }			// ! try catch
		}

		[com.ms.vjsharp.cor.JavaFlags(4227077)]
		[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
		public  virtual  object MemberwiseClone()
		{
			com.ms.vjsharp.lang.ObjectImpl.clone(this);
			return base.MemberwiseClone();
		}

		[com.ms.vjsharp.cor.JavaFlags(4227073)]
		public override System.String ToString()
		{
			return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
		}
		#endregion Private Final Methods
	
		#region Helper AsyncTask class definition

		[com.ms.vjsharp.cor.InnerAttribute()]
		[com.ms.vjsharp.cor.JavaFlags(34)]
		private class Task:java.util.TimerTask
		{
			public sealed override void  run()
			{
				// Runs on the timer thread and only hands the job to the queue.
				this.m_outer.post(job);
			}
			private readonly java.lang.Runnable job;
			
			[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
			[com.ms.vjsharp.cor.JavaFlags(32770)]
			private Postmaster m_outer;
			
			public Task(Postmaster a, java.lang.Runnable job)
			{
				m_outer = a;
				if (a == null)
				{
					throw new System.NullReferenceException();
				}
				this.job = job;
			}
			
			[com.ms.vjsharp.cor.JavaFlags(4227077)]
			[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
			public sealed override System.Object MemberwiseClone()
			{
				com.ms.vjsharp.lang.ObjectImpl.clone(this);
				return base.MemberwiseClone();
			}
			
			[com.ms.vjsharp.cor.JavaFlags(4227073)]
			public sealed override System.String ToString()
			{
				return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
			}
		}

		#endregion
	}

}
