/*
 * Listens for new associations for one AE title. start launches a daemon thread running a Worker,
 * which holds a socket, the port looked up for that AE title and, when the context has one, a TLS
 * context. New associations go to the AcceptListener, and AssocNotifier aborts them when no
 * listener is set. start is serialized on the starter monitor and waits up to five seconds before
 * returning the worker. stop disposes the worker so a later start can create another.
 */
namespace lornevia.data.dicom
{
	using System;
	using lornevia.util;
	using lornevia.core;
	
	/// <summary>
	/// DcmListener
	/// </summary>
	public partial class DcmListener
	{
		private DicomContext context;
		private Worker worker;
		private AcceptListener assocListener = null;
		/// <summary> Sets accept listener for new associations.</summary>
		/// <remarks>If no listener is set, association is rejected</remarks>
		public virtual void  setAcceptListener(AcceptListener listener)
		{
			assocListener = listener;
		}
		private void  notifyOnNewAssoc(DicomAssociation assoc)
		{
			if (assocListener != null)
				assocListener.onNewAssociation(assoc);
		}
		
		/// <summary>
		/// Monitor object for start; the timed wait needs it held.
		/// </summary>
		private readonly java.lang.Boolean starter = new java.lang.Boolean(false);
		private readonly System.String aeTitle;
		
		
		public DcmListener(DicomContext ctx, System.String aeTitle)
		{
			this.aeTitle = aeTitle;
			context = ctx;
		}
		
		private DcmListener me()
		{
			return this;
		}
		
		/// <summary>
		/// Return the AsyncResult object for the server job.
		/// </summary>
		public virtual AsyncResult start()
		{
			System.Object locked;
			locked = starter;
			System.Threading.Monitor.Enter(locked);
			try
			{
				// A new worker is made only if there is none or the previous one completed.
				// Otherwise the running worker is returned.
				if (worker == null || worker.isCompleted())
				{
					// The Worker constructor throws for an unknown AE title before any thread
					// starts.
					worker = new Worker(this);
					java.lang.Thread t = new java.lang.Thread(worker);
					t.setDaemon(true);
					t.start();
					try
					{
						// The wait releases the monitor for up to 5000 ms and returns early if
						// notified. An interrupt is ignored.
						com.ms.vjsharp.lang.ObjectImpl.wait(starter, 5000);
					}
					catch (java.lang.InterruptedException)
					{
					}
					// A worker that already ended with an exception is logged and reported as
					// IllegalStateException. One still running after the timeout is returned as
					// is.
					if (worker.isCompleted() && worker.state() is java.lang.Exception)
					{
						lornevia.util.Logger.getLogger("lornevia.data.dicom").error(worker.state());
						throw new java.lang.IllegalStateException(worker.state().ToString());
					}
				}
			}
			finally
			{
				System.Threading.Monitor.Exit(locked);
			}
			
			return worker;
		}
		
		/// <summary>
		/// Stops the server from accepting new assocations
		/// </summary>
		public virtual void  stop()
		{
			if (worker != null)
			{
				worker.dispose();
				worker = null;
			}
		}
		private partial class Worker:AbstractAsyncResult, java.lang.Runnable
		{
			private java.lang.Exception exception = null;
			private volatile bool finished = false;
			private DcmSocket socket;
			private int port;
			private DcmListener enclosingInstance;
			
			public Worker(DcmListener enclosingInstance)
			{
				this.enclosingInstance = enclosingInstance;
				this.finished = false;
				this.socket = new DcmSocket();
				DicomContext.AEInfo ae = enclosingInstance.context.getAE(enclosingInstance.aeTitle);
				if (ae == null)
				{
					throw new java.lang.IllegalStateException("Unknown AE title " + enclosingInstance.aeTitle + " in " + enclosingInstance.context.name + " context");
				}
				this.port = ae.getPortNo();
				
				DcmTLSContext sslCtx = enclosingInstance.context.getTransportLayerSecurityContext();
				if (sslCtx != null)
				{
					this.socket.setSSLContext(sslCtx.getServerTLSContextHandle());
				}
			}
			/// <summary>
			/// Marks the worker finished and stops the socket's wait.
			/// </summary>
			public virtual void  dispose()
			{
				finished = true;
				socket.stopWait();
			}
			public override System.Object state()
			{
				return exception;
			}
			public override System.Object identity()
			{
				return enclosingInstance.me();
			}
		}
		private class AssocNotifier:java.lang.Runnable
		{
			private DcmListener enclosingInstance;
			public AssocNotifier(DcmListener enclosingInstance, DicomAssociation assoc)
			{
				this.enclosingInstance = enclosingInstance;
				this.assoc = assoc;
			}
			private DicomAssociation assoc;
			/// <summary>
			/// Without a listener the association is aborted, which is how an unaccepted
			/// association gets rejected.
			/// </summary>
			public virtual void  run()
			{
				if (enclosingInstance.assocListener != null)
				{
					enclosingInstance.assocListener.onNewAssociation(assoc);
				}
				else
				{
					assoc.abort();
				}
			}
		}
		
		public interface AcceptListener
		{
			void  onNewAssociation(DicomAssociation assoc);
		}
	}
}
