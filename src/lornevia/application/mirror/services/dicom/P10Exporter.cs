/*
 * Queues DICOM P10 export requests and runs them one at a time. output wraps each request in a
 * Worker, appends it to requestsQueue, tells the queue listeners it was added and posts the shared
 * QueueRunner to the postmaster. The runner takes the first queued Worker only while no export is
 * busy, marks the exporter busy and runs it. completeRequest clears the flag and posts the runner
 * again to start the next request. The requestsQueue monitor guards both the queue and the busy
 * flag, and the queueListeners monitor guards listener notification. Port, model, host and context
 * calls are passed through to DicomServiceCore.
 */
using System;
using System.ComponentModel;
using System.Threading;
using com.ms.vjsharp.cor;
using com.ms.vjsharp.lang;
using com.ms.vjsharp.util;
using java.io;
using java.lang;
using java.util;
using lornevia.application.c4.services.dicom;
using lornevia.application.c4.services.util;
using lornevia.application.core.interfaces;
using lornevia.c4;
using lornevia.c4.services;
using lornevia.c4.utilities;
using lornevia.core;
using lornevia.data;
using lornevia.data.dicom;
using lornevia.data.model;
using lornevia.toolkit;
using static lornevia.util.Platform.Nio;
using FileChannel = java.nio.channels.FileChannel;

namespace lornevia.application.mirror.services.dicom
{
	[JavaInterfaces("1;lornevia/application/c4/services/dicom/DicomService;")]
	public partial class P10Exporter : MarshalByRefObject, DicomService
	{
		[InnerAttribute, JavaFlags(34), JavaInterfaces("1;java/lang/Runnable;")]
		private partial class Worker : lornevia.application.c4.services.dicom.DicomStatus, Runnable
		{
			/// <summary>
			/// When present, this handle is signalled under the requestsQueue lock once the request
			/// completes, or once it is cancelled while still queued.
			/// </summary>
			private ManualResetEvent handle = null;

			[EditorBrowsable(EditorBrowsableState.Never), JavaFlags(32770)]
			private P10Exporter owner = null;

			public Worker(P10Exporter owner, string output) : base(output, owner)
			{
				this.owner = owner;
			}

			public virtual object getIdentity()
			{
				return this.owner;
			}

			public override AsyncResult cancel()
			{
				// A request that has not completed and whose status is still unknown is withdrawn
				// from the queue. For any other request only base.cancel acts.
				this.owner.getLogger().info("The 'Export' operation has been cancelled. The current status is: " + this.status);
				base.cancel();
				if (!this.completed && this.status == lornevia.application.c4.services.dicom.DicomStatus.Status.unknown)
				{
					// Removal takes the same lock as QueueRunner, so the runner cannot dequeue
					// this request at the same moment.
					object lockObject = this.owner.requestsQueue;
					Monitor.Enter(lockObject);
					try
					{
						this.owner.requestsQueue.remove(this);
					}
					finally
					{
						Monitor.Exit(lockObject);
					}
					object lockObject2 = this.owner.queueListeners;
					Monitor.Enter(lockObject2);
					try
					{
						// Listeners get the same removed notice that QueueRunner sends when it
						// dequeues a request.
						for (int result = 0; result < this.owner.queueListeners.size(); result++)
						{
							((OutputService.Listener)this.owner.queueListeners.get(result)).removed(this.owner, this);
						}
					}
					finally
					{
						Monitor.Exit(lockObject2);
					}
					// Completing here finishes the removed request only; the busy flag and the
					// queue runner belong to the export that is running.
					this.complete();
					// The handle is signalled under the queue lock, as completeRequest does.
					Monitor.Enter(lockObject);
					try
					{
						if (this.handle != null)
						{
							this.handle.Set();
						}
					}
					finally
					{
						Monitor.Exit(lockObject);
					}
				}
				// Cancel always answers with the exporter's shared void result, whether or not the
				// request was withdrawn.
				AsyncResult result2 = this.owner.voidResult;
				return result2;
			}

			[JavaFlags(4)]
			public virtual void completeRequest()
			{
				// busy must be cleared before the runner is posted again. Otherwise the new run
				// sees busy and returns, and the queue stalls.
				this.complete();
				object lockObject = this.owner.requestsQueue;
				Monitor.Enter(lockObject);
				try
				{
					this.owner.busy = false;
					if (this.handle != null)
					{
						this.handle.Set();
					}
				}
				finally
				{
					Monitor.Exit(lockObject);
				}
				this.owner.getPostmaster().post(this.owner.executor);
			}

			[JavaThrownExceptions("1;java/io/IOException;")]
			private void copyFile(string srcPath, string destPath)
			{
				FileChannel fileChannel = null;
				FileChannel fileChannel2 = null;
				try
				{
					FileInputStream src = new FileInputStream(srcPath);
					fileChannel = (Channels.getChannel(src));
					FileOutputStream src2 = new FileOutputStream(destPath);
					fileChannel2 = (Channels.getChannel(src2));
					fileChannel2.transferFrom(fileChannel, 0L, fileChannel.size());
				}
				finally
				{
					if (fileChannel != null)
					{
						fileChannel.close();
					}
					if (fileChannel2 != null)
					{
						fileChannel2.close();
					}
				}
			}
		}

		[JavaFlags(32), JavaInterfaces("1;java/lang/Runnable;"), InnerAttribute]
		public class QueueRunner : Runnable
		{
			[JavaFlags(32770), EditorBrowsable(EditorBrowsableState.Never)]
			private P10Exporter owner = null;

			public virtual void run()
			{
				// Example: requests A and B are posted back to back. The first run takes A and
				// sets busy. The second run returns because busy is set. When A completes,
				// completeRequest clears busy and posts again, and that run takes B.
				P10Exporter.Worker worker = null;
				object lockObject = this.owner.requestsQueue;
				Monitor.Enter(lockObject);
				try
				{
					if (this.owner.busy)
					{
						return;
					}
					if (!this.owner.requestsQueue.isEmpty())
					{
						worker = ((P10Exporter.Worker)this.owner.requestsQueue.removeFirst());
					}
					if (worker == null)
					{
						return;
					}
					this.owner.busy = true;
				}
				finally
				{
					Monitor.Exit(lockObject);
				}
				object lockObject2 = this.owner.queueListeners;
				Monitor.Enter(lockObject2);
				try
				{
					// Listeners are notified after the queue lock is released, so a listener never
					// runs while holding requestsQueue.
					for (int num = 0; num < this.owner.queueListeners.size(); num++)
					{
						((OutputService.Listener)this.owner.queueListeners.get(num)).removed(this.owner, worker);
					}
				}
				finally
				{
					Monitor.Exit(lockObject2);
				}
				// The export runs on whichever thread executes this runner, with neither lock
				// held.
				worker.run();
			}

			public QueueRunner(P10Exporter owner)
			{
				this.owner = owner;
			}
		}

		private readonly DicomServiceCore core = null;

		private ServiceMaster master = null;

		/// <summary>
		/// True from the moment a worker is dequeued until its completeRequest. It is read and
		/// written only under the requestsQueue monitor.
		/// </summary>
		private bool busy = false;

		/// <summary>
		/// A shared completed result with a null value, returned by operations that give back no
		/// data.
		/// </summary>
		private AsyncResult voidResult = null;

		private LinkedList requestsQueue = null;

		private ArrayList queueListeners = null;

		private const string SOP_EXISTS = "The SOP Instance already exists in the directory";

		/// <summary>
		/// The one QueueRunner instance that is posted to the postmaster after every enqueue and
		/// every completion.
		/// </summary>
		[JavaFlags(20)]
		public readonly Runnable executor = null;

		public P10Exporter() : this(null)
		{
		}

		public P10Exporter(DataSet model)
		{
			// The queue, listeners and core are created before anything else, because getLogger
			// reads the logger from core.
			this.requestsQueue = new LinkedList();
			this.queueListeners = new ArrayList();
			this.executor = new P10Exporter.QueueRunner(this);
			this.voidResult = new CompletedResult(this, null);
			this.core = new DicomServiceCore();
			this.getLogger().info("P10Exporter instantiation started.");
			// With no model given, a data set named after DicomService.Model.Name is created from
			// the infospace.
			DataSet dataSet2 = (model != null) ? model : ContextBroker.infospace().createDataSet(lornevia.application.c4.services.dicom.DicomService.Model.Name);
			this.setModel(dataSet2);
			this.getLogger().info("P10Exporter instantiation completed.");
		}

		public virtual void abort()
		{
			object lockObject = this.requestsQueue;
			Monitor.Enter(lockObject);
			try
			{
				// Only pending requests are dropped. The postmaster is then stopped.
				this.requestsQueue.clear();
			}
			finally
			{
				Monitor.Exit(lockObject);
			}
			this.getPostmaster().stop();
		}

		public virtual Iterator ports()
		{
			return this.core.ports();
		}

		public virtual Port port(string name)
		{
			return this.core.port(name);
		}

		public virtual void addPort(Port.Definition defn)
		{
			this.core.addPort(defn);
		}

		public virtual bool containsPort(string role)
		{
			return this.core.containsPort(role);
		}

		public virtual void clear()
		{
			this.core.clear();
		}

		public virtual void addListener(Portal.Listener listener)
		{
			this.core.addListener(listener);
		}

		public virtual void removeListener(Portal.Listener listener)
		{
			this.core.removeListener(listener);
		}

		public virtual DataSet getModel()
		{
			return this.core.getModel();
		}

		public virtual void setModel(DataSet model)
		{
			this.core.setModel(model);
		}

		public virtual AsyncResult getName()
		{
			return this.core.getName();
		}

		public virtual AsyncResult setHost(lornevia.c4.Host host)
		{
			return this.core.setHost(host);
		}

		public virtual AsyncResult getHost()
		{
			return this.core.getHost();
		}

		public virtual AsyncResult setContext(lornevia.c4.Context context)
		{
			return this.core.setContext(context);
		}

		public virtual AsyncResult getContext()
		{
			return this.core.getContext();
		}

		public virtual AsyncResult output(string output)
		{
			return this.output(output, null);
		}

		public virtual AsyncResult output(string output, OutputService.OutputStatus.Listener progressListener)
		{
			// The worker is fully set up, including its progress listener, before it is queued, so
			// the runner never sees a partly built request.
			Worker worker = new Worker(this, output);
			worker.addListener(progressListener);
			object lockObject = this.requestsQueue;
			Monitor.Enter(lockObject);
			try
			{
				this.requestsQueue.addLast(worker);
			}
			finally
			{
				Monitor.Exit(lockObject);
			}
			object lockObject2 = this.queueListeners;
			Monitor.Enter(lockObject2);
			try
			{
				for (int num = 0; num < this.queueListeners.size(); num++)
				{
					((OutputService.Listener)this.queueListeners.get(num)).added(this, worker);
				}
			}
			finally
			{
				Monitor.Exit(lockObject2);
			}
			// Posting happens after the listeners hear of the addition. If an export is busy, the
			// runner returns and this request waits for the next completion.
			this.getPostmaster().post(this.executor);
			// The caller gets the worker's result immediately, while the request may still be
			// waiting in the queue.
			AsyncResult result = worker.result();
			return result;
		}

		public virtual AsyncResult requests()
		{
			OutputService.OutputStatus[] result = null;
			object lockObject = this.requestsQueue;
			Monitor.Enter(lockObject);
			try
			{
				LinkedList linkedList = this.requestsQueue;
				// This returns a snapshot of the requests still waiting. A request the runner has
				// already dequeued is not in it, and an empty queue gives an empty array.
				result = ((OutputService.OutputStatus[])linkedList.toArray(new OutputService.OutputStatus[0]));
			}
			finally
			{
				Monitor.Exit(lockObject);
			}
			AsyncResult result2 = new CompletedResult(this, result);
			return result2;
		}

		public virtual AsyncResult addListener(OutputService.Listener listener)
		{
			this.queueListeners.add(listener);
			return this.voidResult;
		}

		public virtual AsyncResult removeListener(OutputService.Listener listener)
		{
			this.queueListeners.remove(listener);
			return this.voidResult;
		}

		public virtual void setPostmaster(ServiceMaster postmaster)
		{
			this.master = postmaster;
		}

		private lornevia.application.core.interfaces.Logger getLogger()
		{
			return this.core.logger;
		}

		private string getExportDestination()
		{
			// Example: a destination of "D:\out" becomes "D:\out\". A missing value reads as "",
			// which becomes "\".
			string text = this.getModel().getStringAt(lornevia.application.c4.services.dicom.DicomService.Model.p10ExportDestination, 0, "");
			if (!text.EndsWith("\\", StringComparison.Ordinal))
			{
				text = text + "\\";
			}
			return text;
		}

		private int getProgressInterval()
		{
			// The interval is read from index 0 of the progressInterval field, with 10 passed as
			// the fallback.
			return this.getModel().getIntAt(lornevia.application.c4.services.dicom.DicomService.Model.progressInterval, 0, 10);
		}
	}
}
