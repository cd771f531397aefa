namespace lornevia.util
{
	public partial class SyncThreadPool
	{
		/// <summary>
		/// Counts a work item as done and tells the listeners, with the item as the result.
		/// </summary>
		private void completed(java.lang.Runnable work)
		{
			java.util.EventListener[] listeners = null;
			lock (syncLock)
			{
				workItemCount--;
				if (multicaster != null)
				{
					listeners = multicaster.invocations();
				}
			}
			if (listeners != null)
			{
				for (int i = 0; i < listeners.Length; i++)
					((SyncThreadPool.Listener) listeners[i]).completed(this, work);
			}
		}
		
		public partial class Worker
		{
			/// <summary>
			/// Runs queued items until none is left for this worker. A Parkable item is then
			/// parked, to finish on the postmaster's thread; any other item is done at once.
			/// </summary>
			public override void  run()
			{
				for (java.lang.Runnable job = enclosingInstance.getNext(); job != null; job = enclosingInstance.getNext())
				{
					try
					{
						job.run();
					}
					catch (System.Exception e)
					{
						enclosingInstance.logger().error(e);
					}
					if (job is SyncThreadPool.Parkable)
						enclosingInstance.park(job);
					else
						enclosingInstance.completed(job);
				}
				enclosingInstance.shutdown(this);
			}
		}
		
		public partial class ParkingTask
		{
			/// <summary>
			/// On the postmaster's thread: finishes every parked item, in the order they were
			/// parked.
			/// </summary>
			public virtual void  run()
			{
				for (;;)
				{
					java.lang.Runnable job;
					lock (enclosingInstance.syncLock)
					{
						if (enclosingInstance.parkingQueue.isEmpty())
							return ;
						job = (java.lang.Runnable) enclosingInstance.parkingQueue.removeFirst();
					}
					((SyncThreadPool.Parkable) job).park();
					enclosingInstance.completed(job);
				}
			}
		}
	}
}
