namespace lornevia.application.core.utilities
{
	/// <summary>
	/// Runs a listener on the Postmaster's queue, once or repeatedly, until it is made inactive. At
	/// most one call is posted at a time.
	/// </summary>
	public class WorkProcedure
	{
		public interface Listener
		{
			void  run(WorkProcedure sender);
		}
		
		public interface OneShotListener
		{
			void  run(System.Object data);
		}
		
		/// <summary>
		/// Shared listener behind every one-shot. The pending WorkProcedure's data() holds the
		/// user's OneShotListener, and oneShotData holds the user's argument.
		/// </summary>
		public class OneShotDispatcher : Listener
		{
			
			public void  run(WorkProcedure sender)
			{
				WorkProcedure.OneShotListener nextListener = (WorkProcedure.OneShotListener) sender.data();
				object kluge;
				// fireOneShot holds this lock until oneShotData is set.
				lock (oneShots)
				{
					kluge = sender.oneShotData;
				}
				// fireOneShot stores the nullData sentinel in place of null. Here it is turned
				// back into null before the user sees it.
				if (System.Object.ReferenceEquals(kluge, nullData))
					kluge = null; // special case null 
				// The entry is removed before the callback, so the listener can fire itself again
				// from inside run() without being ignored as a duplicate.
				lock (oneShots)
				{
					oneShots.remove(nextListener);
				}
				// Deactivating here stops performNextCall's finally block from posting this
				// procedure again, which makes it truly one-shot.
				sender.active(false);
				nextListener.run(kluge);
			}
		}
		
		public WorkProcedure(Listener listener):this(listener, 0, null)
		{
		}
		
		public WorkProcedure(Listener listener, int delay):this(listener, delay, null)
		{
		}
		
		public WorkProcedure(Listener listener, System.Object data):this(listener, 0, data)
		{
		}
		
		/// <summary>
		/// The constructor posts the first call right away, so the listener may run as soon as the
		/// message loop gets to it. A null listener throws.
		/// </summary>
		public WorkProcedure(Listener listener, int delay, System.Object data)
		{
			if (listener == null)
			{
				throw new lornevia.application.core.exceptions.AppIllegalArgumentException("Must specify a listener for the work procedure.");
			}
			
			postmaster = (lornevia.toolkit.Postmaster) lornevia.core.ContextBroker.bindToObject("#Postmaster");
			this.listener = listener;
			// A delay of zero or less posts without a delay.
			DELAY = delay;
			DATA = data;
			oneShotData = null;
			enabled = true;
			runnable = null;
			scheduleNextCall();
		}
		
		/// <summary> This method returns the delay that created this work procedure.</summary>
		/// <returns>  the delay period long with a zero suggesting this will run as soon as the system can run it.
		/// </returns>
		virtual public int delay()
		{
			return DELAY;
		}
		
		/// <summary> This method returns the delayed work procedure data arguement.</summary>
		/// <returns>  the delayed work procedure data arguement or nul if no data is associate with this instance.  
		/// </returns>
		virtual public System.Object data()
		{
			return DATA;
		}
		
		/// <summary> This method turns on and off a work procedure so it may be inactivate for a while
		/// and reactivated again at a later time.
		/// 
		/// </summary>
		/// <param name="active">true to reactivate this work procedure and false to inactivate it for a while.
		/// </param>
		virtual public void  active(bool active)
		{
			enabled = active;
			scheduleNextCall();
		}
		
		/// <summary> This method posts the next call to the postmaster when the work procedure
		/// is active and no call is pending.
		/// 
		/// </summary>
		private void  scheduleNextCall()
		{
			// runnable stays non-null while a call is queued. This keeps repeated active(true)
			// calls from posting duplicates.
			if (enabled && runnable == null)
			{
				runnable = new NextCallRunnable(this);
				if (DELAY > 0)
					postmaster.post(runnable, DELAY);
				else
					postmaster.post(runnable);
			}
		}
		
		/// <summary> This method returns whether the work procedure is active or not.
		/// 
		/// </summary>
		/// <returns> true if the work procedure is active and false if it is not.
		/// </returns>
		virtual public bool isActive()
		{
			return enabled;
		}
		
		// class-scoped attributes, etc. 
		
		private static readonly java.util.Map oneShots = new java.util.HashMap();
		private static readonly string nullData = "__WorkProcedure_null__";
		private static Listener oneShotListener = new OneShotDispatcher();
		
		private readonly lornevia.toolkit.Postmaster postmaster;
		
		private readonly Listener listener;
		private readonly int DELAY;
		private readonly System.Object DATA;
		private System.Object oneShotData;
		private bool enabled;
		private java.lang.Runnable runnable;
		
		/// <summary> This method fires off a work procedure that can only be called once.  
		/// Subsequent calls to this method with the same listener argument are ignored while
		/// the first call is pending.
		/// 
		/// </summary>
		/// <param name="listener">a class that implements the work procedure listener interface.
		/// </param>
		public static void fireOneShot(OneShotListener listener)
		{
			fireOneShot(listener, 0);
		}
		
		/// <summary> This method fires off a work procedure that can only be called once.  
		/// Subsequent calls to this method with the same listener argument are ignored while
		/// the first call is pending.
		/// 
		/// </summary>
		/// <param name="listener">a class that implements the work procedure listener interface.
		/// </param>
		/// <param name="delay">the delay before the listener is called.
		/// </param>
		public static void fireOneShot(OneShotListener listener, int delay)
		{
			fireOneShot(listener, delay, null);
		}
		
		/// <summary> This method fires off a delayed work procedure that can only be called once.  
		/// Subsequent calls to this method with the same listener argument are ignored while
		/// the first call is pending.
		/// 
		/// </summary>
		/// <param name="listener">a class that implements the work procedure listener interface.
		/// </param>
		/// <param name="delay">the delay before the listener is called.
		/// </param>
		/// <param name="data">Any data that once restored in the delayed work procedrue runnable the user
		/// may require.
		/// </param>
		public static void  fireOneShot(OneShotListener listener, int delay, System.Object data)
		{
			WorkProcedure wp;
			System.Object sync_Renamed_Object = oneShots;
			
			System.Threading.Monitor.Enter(sync_Renamed_Object);
			try
			{
				if (!oneShots.containsKey(listener))
				{
					wp = new WorkProcedure(oneShotListener, delay, listener);
					// A sentinel is stored rather than null, so null data is kept apart from "not
					// set".
					wp.oneShotData = (data != null) ? data : nullData; // special case null 
					oneShots.put(listener, wp);
				}
			}
			finally
			{
				System.Threading.Monitor.Exit(sync_Renamed_Object);
			}
		}
		/// <summary>
		/// Clearing runnable first lets the listener call active(true) or change state during run()
		/// without being treated as still pending.
		/// </summary>
		private void  performNextCall()
		{
			runnable = null; // remove from the postmaster post until scheduled again 
			
			// Call the user back. An exception in run() must not stop future
			// calls to scheduleNextCall().
			try
			{
				// Exceptions from the listener are swallowed. The procedure keeps repeating while
				// it stays active.
				listener.run(this); // the user goes busy-busy 
			}
			catch (System.Exception e)
			{
			}
			finally
			{
				// Re-posts after every call while active. A repeating procedure runs once per
				// Postmaster turn, or once per delay, until active(false) is called.
				scheduleNextCall();
			}
		}

		/// <summary>
		/// Runnable handed to the Postmaster. Each post gets a new instance bound to its
		/// WorkProcedure.
		/// </summary>
		public class NextCallRunnable : java.lang.Runnable
		{
			private void  InitBlock(WorkProcedure enclosingInstance)
			{
				this.enclosingInstance = enclosingInstance;
			}
			virtual public void  run()
			{
				enclosingInstance.performNextCall();
			}
			public NextCallRunnable(WorkProcedure enclosingInstance)
			{
				InitBlock(enclosingInstance);
			}
			private WorkProcedure enclosingInstance;
		}
	}
}
