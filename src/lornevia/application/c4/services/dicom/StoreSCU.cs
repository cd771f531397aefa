/*
 * Each output call wraps its C4 XML in a Worker and queues it. next moves at most one Worker into
 * current and posts it, and its run builds the DICOM context and starts the store. The store's
 * completion is posted back as a Finisher, which clears current and calls next again, so only one
 * request runs at a time. The port, listener, model, host and context members simply pass through
 * to DicomServiceCore.
 */
namespace lornevia.application.c4.services.dicom
{
	using System;
	using System.Threading;
	using java.util;
	using lornevia.c4;
	using lornevia.c4.services;
	using lornevia.c4.utilities;
	using lornevia.core;
	using lornevia.data;
	using lornevia.data.dicom;
	using lornevia.data.model;
	using DataSet = lornevia.data.model.DataSet;

	/// <summary>
	/// Sends the instances that a C4 XML document describes to the DICOM node its model names
	/// (destination AE and address), calling as the AE its model names (source AE and address),
	/// through the DICOM store service user (DcmStoreSCU). Requests are sent one after another in
	/// the order they were given; their progress and status are told on the application's
	/// postmaster ("#Postmaster").
	/// </summary>
	public class StoreSCU : MarshalByRefObject, DicomService
	{
		private readonly DicomServiceCore core;
		/// <summary>
		/// Holds the workers still waiting; its monitor also guards current.
		/// </summary>
		private readonly LinkedList requestsQueue;
		/// <summary>
		/// Told added when a worker is queued and removed when it leaves the queue to start.
		/// </summary>
		private readonly ArrayList queueListeners;
		/// <summary>
		/// One already-completed result with a null value, shared by the listener add and remove
		/// calls.
		/// </summary>
		private readonly lornevia.c4.AsyncResult voidResult;
		/// <summary>
		/// The running worker, or null; next starts another only while this is null.
		/// </summary>
		private Worker current;

		public StoreSCU() : this(null)
		{
		}

		public StoreSCU(DataSet model)
		{
			this.core = new DicomServiceCore();
			this.requestsQueue = new LinkedList();
			this.queueListeners = new ArrayList();
			this.voidResult = new CompletedResult(this, null);
			// When no model is given, an empty data set of the DICOM service model is created from
			// the infospace.
			this.setModel((model != null) ? model : ContextBroker.infospace().createDataSet(DicomService.Model.Name));
		}

		public virtual Iterator ports()
		{
			return this.core.ports();
		}

		public virtual Port port(String name)
		{
			return this.core.port(name);
		}

		public virtual void addPort(Port.Definition defn)
		{
			this.core.addPort(defn);
		}

		public virtual bool containsPort(String role)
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

		public virtual lornevia.c4.AsyncResult getName()
		{
			return this.core.getName();
		}

		public virtual lornevia.c4.AsyncResult setHost(Host host)
		{
			return this.core.setHost(host);
		}

		public virtual lornevia.c4.AsyncResult getHost()
		{
			return this.core.getHost();
		}

		public virtual lornevia.c4.AsyncResult setContext(lornevia.c4.Context context)
		{
			return this.core.setContext(context);
		}

		public virtual lornevia.c4.AsyncResult getContext()
		{
			return this.core.getContext();
		}

		public virtual lornevia.c4.AsyncResult output(String output)
		{
			return this.output(output, null);
		}

		/// <summary>
		/// Queues the sending of the instances the C4 XML describes; the result completes with
		/// true when all of them were stored.
		/// </summary>
		public virtual lornevia.c4.AsyncResult output(String output, OutputService.OutputStatus.Listener progressListener)
		{
			Worker worker = new Worker(this, output);
			worker.addListener(progressListener);
			lock (this.requestsQueue)
			{
				this.requestsQueue.addLast(worker);
			}
			// The listeners are copied to an array, so a listener that adds or removes listeners
			// during its callback does not change this loop.
			Object[] listeners = this.queueListeners.toArray();
			for (int i = 0; i < listeners.Length; i++)
			{
				((OutputService.Listener) listeners[i]).added(this, worker);
			}
			// next returns at once while another worker is running; this one then starts later
			// from finish.
			this.next();
			return worker.result();
		}

		public virtual lornevia.c4.AsyncResult requests()
		{
			OutputService.OutputStatus[] result;
			lock (this.requestsQueue)
			{
				// The snapshot holds only waiting workers, because the running one was removed
				// from the queue when it started.
				result = (OutputService.OutputStatus[]) this.requestsQueue.toArray(new OutputService.OutputStatus[0]);
			}
			return new CompletedResult(this, result);
		}

		public virtual lornevia.c4.AsyncResult addListener(OutputService.Listener listener)
		{
			this.queueListeners.add(listener);
			return this.voidResult;
		}

		public virtual lornevia.c4.AsyncResult removeListener(OutputService.Listener listener)
		{
			this.queueListeners.remove(listener);
			return this.voidResult;
		}

		public virtual void abort()
		{
			lock (this.requestsQueue)
			{
				// Only waiting requests are dropped; the running worker is already off the queue
				// and is not touched here.
				this.requestsQueue.clear();
			}
		}

		/// <summary>
		/// Starts the first waiting request when none is under way.
		/// </summary>
		private void next()
		{
			Worker worker;
			lock (this.requestsQueue)
			{
				if (this.current != null || this.requestsQueue.isEmpty())
				{
					return;
				}
				// The check and the removal share one lock, so two callers cannot both start a
				// worker.
				worker = this.current = (Worker) this.requestsQueue.removeFirst();
			}
			Object[] listeners = this.queueListeners.toArray();
			for (int i = 0; i < listeners.Length; i++)
			{
				((OutputService.Listener) listeners[i]).removed(this, worker);
			}
			// Posting the worker hands its run to the postmaster.
			getPostmaster().post(worker);
		}

		private static lornevia.util.Postable getPostmaster()
		{
			return (lornevia.util.Postable) ContextBroker.bindToObject(ContextBroker.POSTMASTER);
		}

		/// <summary>
		/// One request: reads the instances out of its C4 XML and stores them on the node.
		/// </summary>
		private class Worker : DicomStatus, java.lang.Runnable, lornevia.util.AsyncResult.Listener
		{
			private readonly StoreSCU service;
			private DcmStoreSCU scu;
			private DcmOperationResult operation;
			/// <summary>
			/// total is the number of instances given to the store, and count is the number stored
			/// so far; ProgressListener raises count atomically.
			/// </summary>
			private int total;
			private int count;
			/// <summary>
			/// The number of stored instances between progress reports, taken from the model; 0
			/// turns reports off.
			/// </summary>
			private int interval;

			public Worker(StoreSCU service, String output) : base(output, service)
			{
				this.service = service;
			}

			public override lornevia.c4.AsyncResult cancel()
			{
				base.cancel();
				// operation is set only once run has started the store, so a worker cancelled
				// earlier relies on the cancelled check in run.
				if (this.operation != null)
				{
					this.operation.cancel();
				}
				return new CompletedResult(this.service, null);
			}

			public virtual void run()
			{
				if (this.cancelled)
				{
					// Cancellation is checked before anything is sent, and finish still runs so
					// that the next request starts.
					this.finish(Status.cancelled);
					return;
				}
				this.setStatus(Status.inprocess);
				try
				{
					DataSet model = this.service.getModel();
					String sourceAE = model.getStringAt(DicomService.Model.sourceAE, 0, "");
					String destinationAE = model.getStringAt(DicomService.Model.destinationAE, 0, "");
					// progressInterval defaults to 0 when it is absent, which turns off progress
					// posts.
					this.interval = model.getIntAt(DicomService.Model.progressInterval, 0, 0);

					DataCluster cluster = new DataCluster();
					new C4XmlReader().read(cluster, new java.io.StringReader(this.output));
					List instances = new ArrayList();
					// patient, study, series, instance
					collect(cluster.getRoot(), 0, instances);

					// The default context is cloned under a name built from the source AE, and
					// both AEs and their addresses are added to the clone.
					DicomContext context = DicomContext.getContext("DicomDefault").clone("StoreSCU_" + sourceAE);
					context.addAE(new DicomContext.AEInfo(sourceAE, model.getStringAt(DicomService.Model.sourceAddress, 0, "")));
					context.addAE(new DicomContext.AEInfo(destinationAE, model.getStringAt(DicomService.Model.destinationAddress, 0, "")));
					context.getMessagingService("StoreSCU").addParam("AETitle", sourceAE);
					this.scu = new DcmStoreSCU(context);
					this.scu.setRemoteAE(destinationAE);
					this.scu.setAutoNegotiation(true);
					for (int i = 0; i < instances.size(); i++)
					{
						this.scu.addImage((DataNode) instances.get(i));
					}
					this.total = instances.size();
					// The progress listener is told each time an instance is stored. notify makes
					// completed run when the whole operation ends.
					this.operation = this.scu.store(new ProgressListener(this), true);
					this.operation.notify(this);
				}
				catch (System.Exception e)
				{
					// Any exception while preparing ends the request as failed, so the queue still
					// moves on.
					this.service.core.logger.error("StoreSCU: sending failed (" + e.Message + ").");
					this.finish(Status.failed);
				}
			}

			private static void collect(DataNode node, int level, List instances)
			{
				// Only the children of level-3 nodes are collected. From the root, a patient with
				// one study and two series of 3 images gives 6 instances in tree order, and
				// branches that stop early give none.
				List children = node.children();
				for (int i = 0; i < children.size(); i++)
				{
					if (level == 3)
					{
						instances.add(children.get(i));
					}
					else
					{
						collect((DataNode) children.get(i), level + 1, instances);
					}
				}
			}

			/// <summary>
			/// The store operation has ended (on the association's thread).
			/// </summary>
			public virtual void completed(lornevia.util.AsyncResult result)
			{
				// A refused instance is only logged here; the status comes from succeeded.
				DcmAsyncResult failure = this.operation.getFailedResult();
				if (failure != null)
				{
					this.service.core.logger.error("StoreSCU: the node refused an instance (" + failure.getErrorComment() + ").");
				}
				// Cancellation takes precedence over the operation's outcome.
				Status status = this.cancelled ? Status.cancelled : (this.operation.succeeded() ? Status.succeeded : Status.failed);
				// finish is posted rather than called, so it runs through the postmaster instead
				// of on the association's thread.
				getPostmaster().post(new Finisher(this, status));
			}

			/// <summary>
			/// Tells the status, ends the request and starts the next one.
			/// </summary>
			public virtual void finish(Status status)
			{
				this.setStatus(status);
				this.complete();
				lock (this.service.requestsQueue)
				{
					// current is cleared under the queue lock, so the next call can take the
					// following worker.
					this.service.current = null;
				}
				this.service.next();
			}

			/// <summary>
			/// Counts the stored instances, telling the progress every interval of them.
			/// </summary>
			private class ProgressListener : lornevia.util.AsyncResult.Listener, java.lang.Runnable
			{
				private readonly Worker worker;

				public ProgressListener(Worker worker)
				{
					this.worker = worker;
				}

				public virtual void completed(lornevia.util.AsyncResult result)
				{
					// count is raised with Interlocked because completions arrive on the
					// association's thread while run reads the value.
					int count = Interlocked.Increment(ref this.worker.count);
					// Example with interval 10 and total 25: posts happen at counts 10 and 20, and
					// none at 25, because the final count is left to completion.
					if (this.worker.interval > 0 && count % this.worker.interval == 0 && count < this.worker.total)
					{
						getPostmaster().post(this);
					}
				}

				public virtual void run()
				{
					// count is read when run executes, so it may be higher than it was when
					// posted.
					this.worker.setProgress(this.worker.count, this.worker.total);
				}
			}

			private class Finisher : java.lang.Runnable
			{
				private readonly Worker worker;
				private readonly Status status;

				public Finisher(Worker worker, Status status)
				{
					this.worker = worker;
					this.status = status;
				}

				public virtual void run()
				{
					this.worker.finish(this.status);
				}
			}
		}
	}
}
