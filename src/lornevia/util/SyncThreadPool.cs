/*
 * Runs queued Runnable jobs on a bounded set of Worker threads, with the queues, worker set and
 * settings guarded by one lock object. Jobs enter pendingQueue at the tail, or at the head for
 * priority items, or after a delay through a Postable. Each enqueue calls runNext, which starts at
 * most one new worker while work waits and the pool is below capacity. getNext hands out the head
 * job, or null once the pool exceeds capacity or the queue is empty. Shutdown and parking post
 * ShutdownTask or ParkingTask to the postmaster rather than acting inline.
 */
using System;
using ms = System;

namespace lornevia.util
{
	using System;
	using static Platform;
	
	public partial class SyncThreadPool
	{
		public SyncThreadPool() : this(1, 5, null)
		{
		}
		public SyncThreadPool(int capacity, int priority) : this(capacity, priority, null)
		{
		}
		public SyncThreadPool(int capacity, int priority, Postable postable)
		{
			// The lock, queues and worker set are built before the setters run, because
			// setCapacity calls runNext and setPriority iterates workerPool.
			syncLock = new System.Object();
			pendingQueue = new java.util.LinkedList();
			parkingQueue = new java.util.LinkedList();
			workerPool = new java.util.HashSet();
			parkingPost = new ParkingTask(this);
			shutdownPost = new ShutdownTask(this);
			setCapacity(capacity);
			setPriority(priority);
			setPostable(postable);
		}
		public virtual int getCapacity()
		{
			return this.capacity;
		}
		public virtual void setCapacity(int capacity)
		{
			this.capacity = capacity;
			// Raising capacity with work queued starts one worker at once; lowering it stops no
			// running worker, but getNext then returns null to workers beyond the limit.
			runNext();
		}
		public virtual int getPriority()
		{
			return this.priority;
		}
		public virtual void setPriority(int priority)
		{
			lock (syncLock)
			{
				// Out-of-range values are clamped, so 0 becomes 1 and 15 becomes 10, and the
				// result is pushed to every existing worker.
				if (priority < 1)
				{
					priority = 1;
				}
				else if (priority > 10)
				{
					priority = 10;
				}
				this.priority = priority;
				java.util.Iterator workers = workerPool.iterator();
				while (workers.hasNext())
					((SyncThreadPool.Worker) workers.next()).setPriority(priority);
			}
		}
		public virtual Postable getPostable()
		{
			return this.postmaster;
		}
		public virtual void setPostable(Postable postable)
		{
			lock (syncLock)
			{
				// A null postable is replaced by the object ContextBroker binds under that name,
				// so deferred items, parking and shutdown have somewhere to post.
				if (postable == null)
				{
					postable = ((Postable) lornevia.core.ContextBroker.bindToObject("#Postmaster"));
				}
				this.postmaster = postable;
			}
		}
		public virtual int getCount()
		{
			return workItemCount;
		}
		public virtual void addListener(SyncThreadPool.Listener listener)
		{
			lock (syncLock)
			{
				if (listener == null)
				{
					return ;
				}
				if (multicaster == null)
				{
					multicaster = new EventMulticaster();
				}
				multicaster.add(listener);
			}
		}
		public virtual void removeListener(SyncThreadPool.Listener listener)
		{
			lock (syncLock)
			{
				if (listener == null)
				{
					return ;
				}
				if (multicaster == null)
				{
					return ;
				}
				multicaster.remove(listener);
			}
		}
		
		public virtual void queueWorkItem(java.lang.Runnable work)
		{
			lock (syncLock)
			{
				if (work == null)
				{
					throw new java.lang.IllegalArgumentException();
				}
				pendingQueue.addLast(work);
				workItemCount++;
				runNext();
			}
		}
		public virtual void queueWorkItem(java.lang.Runnable work, int msec)
		{
			lock (syncLock)
			{
				// The wrapped job is neither counted nor cancellable until the postmaster runs it
				// and it calls queueWorkItem, which is also when a null work is rejected.
				postmaster.post(new DeferredWorkItem(this, work), msec);
			}
		}
		public virtual void queuePriorityWorkItem(java.lang.Runnable work)
		{
			lock (syncLock)
			{
				if (work == null)
				{
					throw new java.lang.IllegalArgumentException();
				}
				// At the head, so getNext returns it before everything already waiting.
				pendingQueue.addFirst(work);
				workItemCount++;
				runNext();
			}
		}
		public virtual bool cancelWorkItem(java.lang.Runnable work)
		{
			lock (syncLock)
			{
				if (work == null)
				{
					throw new java.lang.IllegalArgumentException();
				}
				// Only a job still in pendingQueue can be cancelled; one already handed out gives
				// false.
				if (pendingQueue.remove(work))
				{
					workItemCount--;
					return true;
				}
				return false;
			}
		}
		public virtual void clear()
		{
			lock (syncLock)
			{
				while (!pendingQueue.isEmpty())
				{
					pendingQueue.removeFirst();
					workItemCount--;
				}
			}
		}
		private void runNext()
		{
			lock (syncLock)
			{
				if (!pendingQueue.isEmpty() && (workerPool.size() < capacity))
				{
					SyncThreadPool.Worker worker = newWorker();
					workerPool.add(worker);
					worker.setPriority(priority);
					worker.start();
				}
			}
		}
		private java.lang.Runnable getNext()
		{
			lock (syncLock)
			{
				// Null here means a surplus worker, for example after capacity drops from 3 to 1
				// with three workers still registered.
				if (workerPool.size() > capacity)
				{
					return null;
				}
				return pendingQueue.isEmpty() ? null : (java.lang.Runnable) pendingQueue.removeFirst();
			}
		}
		private void park(java.lang.Runnable job)
		{
			lock (syncLock)
			{
				parkingQueue.addLast(job);
				postmaster.post(parkingPost);
			}
		}
		public interface Parkable
		{
			void  park();
		}
		
		public interface Listener:java.util.EventListener
		{
			void  completed(SyncThreadPool sender, System.Object result);
		}
		
		/// <summary>
		/// Overridable so subclasses can supply their own Worker; runNext registers, prioritises
		/// and starts whatever this returns.
		/// </summary>
		public virtual SyncThreadPool.Worker newWorker()
		{
			return new Worker(this);
		}
		private void  shutdown(SyncThreadPool.Worker worker)
		{
			lock (syncLock)
			{
				workerPool.remove(worker);
				// The worker leaves the pool first, so the posted ShutdownTask's runNext sees a
				// free slot and can start a replacement if jobs remain.
				postmaster.post(shutdownPost);
			}
		}
		public virtual Logger logger()
		{
			return Logger.getLogger(java.lang.Class.FromType(this.GetType()));
		}
		public partial class Worker : Platform.ThreadPoolWorker
		{
			public Worker(SyncThreadPool enclosingInstance)
			{
				this.enclosingInstance = enclosingInstance;
			}
			
			private SyncThreadPool enclosingInstance;
		}
		private readonly System.Object syncLock;
		private readonly java.util.LinkedList pendingQueue;
		private readonly java.util.LinkedList parkingQueue;
		private readonly java.util.Set workerPool;
		private volatile int capacity;
		private volatile int priority;
		/// <summary>
		/// Rises with each queued job and falls on cancel and clear; delayed jobs count only once
		/// they reach the queue.
		/// </summary>
		private volatile int workItemCount;
		private volatile bool parking;
		private Postable postmaster;
		private EventMulticaster multicaster;
		private java.lang.Runnable parkingPost;
		private java.lang.Runnable shutdownPost;
		
		public class DeferredWorkItem:java.lang.Runnable
		{
			private SyncThreadPool enclosingInstance;
			
			public readonly java.lang.Runnable work;
			
			public virtual void  run()
			{
				enclosingInstance.queueWorkItem(work);
			}
			
			public DeferredWorkItem(SyncThreadPool enclosingInstance, java.lang.Runnable work)
			{
				this.enclosingInstance = enclosingInstance;
				this.work = work;
			}
		}
		public partial class ParkingTask:java.lang.Runnable
		{
			public ParkingTask(SyncThreadPool enclosingInstance)
			{
				this.enclosingInstance = enclosingInstance;
			}
			
			private SyncThreadPool enclosingInstance;
		}
		public class ShutdownTask:java.lang.Runnable
		{
			public ShutdownTask(SyncThreadPool enclosingInstance)
			{
				this.enclosingInstance = enclosingInstance;
			}
			
			private SyncThreadPool enclosingInstance;
			
			public virtual void  run()
			{
				enclosingInstance.runNext();
			}
		}
	}
}
