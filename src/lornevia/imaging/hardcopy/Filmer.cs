/*
 * Pulls jobs from a hardcopy queue one at a time and drives each through a sheet bound from the
 * job's protocol. A retrieve request posts a Retriever to the context's postmaster. The retriever
 * starts the next job, binds its sheet and submits it, and the sheet later reports back through
 * finish or fail, which commit or roll back the job and, while auto-retrieve is on, ask for the
 * next. Two listeners restart retrieval when the model's auto-retrieve setting or a job's queue
 * status changes.
 */
namespace lornevia.imaging.hardcopy
{
	using System;

	using com.ms.vjsharp.lang;
	using com.ms.vjsharp.util;

	using lornevia.core;
	using lornevia.data;
	using lornevia.data.model;
	using lornevia.toolkit;
	using lornevia.util;
	
	
	/// <summary> This filmer attempts to take any available job and turn it into hardcopy.
	/// </summary>
	public partial class Filmer : QueuePump, Actor
	{
		public sealed class Infoset
		{
			public const string prefix = "filmer";
			
			public static readonly lornevia.data.model.Infoset instance;
			
			public static java.lang.Class init()
			{
				return java.lang.Class.FromType(typeof(Filmer.Infoset));
			}
			
			public Infoset()
			{
				{
				}
			}
		}
		
		public sealed class Model
		{
			public static DataSet template()
			{
				return (DataSet) Filmer._template.copy();
			}
			
			public const string AutoRetrieve = "filmer:autoRetrieve";

			public const int autoRetrieve = 0x400753F5;
		}

		private class Retriever : java.lang.Runnable
		{
			public Retriever(Filmer filmer)
			{
				this.filmer = filmer;
			}
			

			public virtual void run()
			{
				try
				{
					if (Filmer.isDebug())
					{
						Filmer.logger.debug("running retriever");
					}
					// startNext yields null when there is nothing to do; the finally block below
					// still clears the retriever.
					filmer.protocol = filmer.jobQueue.startNext();
					if (filmer.protocol == null)
					{
						return;
					}
					// A null sheet rolls the job back through the private fail, which clears
					// protocol.
					filmer.currentSheet = (Job.Sheet) filmer.factory.bind(filmer.protocol);
					if (filmer.currentSheet == null)
					{
						filmer.fail(filmer.protocol, "error creating sheet class specified in job");
						return;
					}

					if (Filmer.isDebug())
					{
						Filmer.logger.debug("submitting sheet");
					}
					filmer.currentSheet.submit(filmer, "#ImagingContext");
				}
				finally
				{
					// Cleared in finally so an exception from the queue, factory or sheet does not
					// leave retrieve thinking a retriever is still pending.
					filmer.retriever = null;
				}
				// Protocol is null here when the queue had no job, the sheet could not be made, or
				// the job ended during submit. Retrieve calls made meanwhile did nothing because
				// retriever was still set, so this call picks up the next job.
				if (filmer.protocol == null && filmer.autoRetrieve)
				{
					filmer.retrieve();
				}
			}

					
			private  Filmer filmer;
		}
		
		public class AutoRetrieveListener : lornevia.data.model.StateChangeListener
		{
			public AutoRetrieveListener(Filmer filmer)
			{
				this.filmer = filmer;
			}
			
			/// <summary>Tracks changes of the auto-retrieve setting in the model and starts
			/// retrieving jobs when it is switched on.</summary>
			public virtual void occurred(object source, StateChangeEvent e)
			{
				for (int i = 0; i < e.size(); i++)
				{
					StateChange c = e.get(i);
					if (!(c is AttributeStateChange))
					{
						continue;
					}
					AttributeStateChange asc = (AttributeStateChange) c;
					if (asc.tag() != Model.autoRetrieve)
					{
						continue;
					}
					int ordinal = 0;
					// A removed attribute counts as 0, so auto-retrieve is on only when the stored
					// value is exactly 1; a value of 2 switches it off.
					if (c.transition() != StateTransition.Removed)
					{
						ordinal = filmer.model.getDataSet().getIntAt(Model.autoRetrieve, 0, 0);
					}
					filmer.autoRetrieve = (ordinal == 1);
					if (filmer.autoRetrieve)
					{
						filmer.retrieve();
					}
				}
			}

					
			private  Filmer filmer;
		}
		
		public class JobStatusListener : Queue.Listener
		{
			public JobStatusListener(Filmer filmer)
			{
				this.filmer = filmer;
			}
			
			/// <summary>Model queue listener. Called some time after the states are changed in the queue. </summary>
			public virtual void occurred(Queue source, string jobCookie, Queue.Status status)
			{
				bool retrieve = false;
				// A new pending job triggers retrieval. A cancellation counts only when its cookie
				// matches the job being filmed; the current sheet is then dropped and the filmer
				// is freed for the next job.
				if (status == Queue.Status.PENDING)
				{
					retrieve = true;
				}
				else if (status == Queue.Status.CANCELLED)
				{
					if (filmer.protocol != null && jobCookie.Equals(filmer.jobCookie(filmer.protocol)))
					{
						retrieve = true;
						filmer.protocol = null;
						filmer.cleanupSheet();
					}
				}
				if (retrieve && filmer.autoRetrieve)
				{
					filmer.retrieve();
				}
			}

					
			private  Filmer filmer;
		}

		
		public Filmer() : this("#ImagingContext", "#Hardcopy.Queue")
		{
		}
		
		public Filmer(string context, string queue) : this(context, (Queue) lornevia.core.ContextBroker.bindToObject(queue))
		{
		}
		
		public Filmer(string context, Queue queue)
		{
			
			isDisposed = false;
			autoRetrieve = true;
			retriever = null;
			currentSheet = null;
			modelListener = new Filmer.AutoRetrieveListener(this);
			updater = new Filmer.JobStatusListener(this);
			model = new lornevia.data.model.DataSentry();
			initialised = false;
			// A null context falls back to the default imaging context moniker, whereas a null
			// queue is rejected.
			if (context == null)
			{
				context = "#ImagingContext";
			}

			if (queue == null)
			{
				throw new java.lang.IllegalArgumentException("invalid job queue");
			}

			Filmer.Infoset.init();
			
			factory = (ContextAspectFactory) lornevia.core.ContextBroker.bindToObject(context);
			if (factory == null)
			{
				throw new java.lang.IllegalArgumentException("invalid context: " + context);
			}
			
			jobQueue = queue;
			// Listeners are added last, after the factory lookup that can throw, so a rejected
			// constructor leaves nothing attached to the queue or model.
			queue.addListener(updater);
			model.addListener(modelListener);
		}
		
		///<summary>Release the filmer for destruction. Disable all events from the
		/// model and the queue.
		///</summary>
		public virtual void dispose()
		{
			// Repeated calls do nothing; only the listeners are detached, and a sheet in progress
			// is left as it is.
			if (isDisposed)
			{
				return ;
			}
			isDisposed = true;
			model.removeListener(modelListener);
			jobQueue.removeListener(updater);
		}
		
		private string sheetCookie(DataSet protocol)
		{
			return sheetOptions(protocol).getStringAt(Job.Model.sheetCookie, 0, null);
		}
		
		private string jobCookie(DataSet protocol)
		{
			return jobOptions(protocol).getStringAt(Job.Model.jobCookie, 0, null);
		}
		
		/// <summary>If a retriever is not currently running, launch one.</summary>
		public virtual void retrieve()
		{
			lock (this)
			{
				// At most one retriever is pending at a time, and none is posted while a job's
				// protocol is held; the postmaster runs it after POST_DELAY.
				if (retriever == null)
				{
					if (protocol != null)
					{
						return ;
					}
					if (isDebug())
					{
						logger.debug("posting retriever");
					}
					lornevia.toolkit.Postmaster postmaster = (Postmaster) factory.get("#Postmaster");
					retriever = new Filmer.Retriever(this);
					postmaster.post(retriever, POST_DELAY);
				}
			}
		}
		
		/// <summary>Called by the sheet - just clears up the display and closes the job. </summary>
		public virtual void finish(Job.Sheet sheet)
		{
			lock (this)
			{
				Filmer f = this;
				// A sheet that is no longer current, such as one dropped after a cancellation,
				// cannot commit the job now in progress.
				if (sheet != currentSheet)
				{
					return ;
				}
				// Protocol is cleared before retrieve, which returns early while a protocol is
				// held, so the next retriever can be posted.
				string jobCookie = f.sheetCookie(this.protocol);
				this.protocol = null;
				jobQueue.commit(jobCookie);
				cleanupSheet();
				if (autoRetrieve)
				{
					retrieve();
				}
			}
		}
		
		/// <summary>Called by the sheet when it cannot be printed: clears up the display and
		/// closes the job in a failure state.</summary>
		public virtual void fail(Job.Sheet sheet, string reason)
		{
			lock (this)
			{
				// Calls from a sheet that is no longer current are ignored, as in finish.
				if (sheet != currentSheet)
				{
					return ;
				}
				DataSet host = this.protocol;
				cleanupSheet();
				fail(host, reason);
			}
		}

		/// <summary>Releases the current sheet.</summary>
		private void cleanupSheet()
		{
			if (currentSheet != null)
			{
				currentSheet.dispose();
				currentSheet = null;
			}
		}

		/// <summary>Close the job in a failure state. </summary>
		private void fail(DataSet host, string reason)
		{
			lock (this)
			{
				Filmer f = this;
				// The cookie is read from the host's sheet options before protocol is cleared; the
				// queue rollback receives the reason text.
				string jobCookie = f.sheetCookie(host);
				this.protocol = null;
				jobQueue.rollback(jobCookie, reason);
				if (autoRetrieve)
				{
					retrieve();
				}
			}
		}
		
		private static DataSet sheetOptions(DataSet protocol)
		{
			return protocol.getDataSetAt(Job.Model.sheetOptions, 0, null);
		}
		
		private static DataSet jobOptions(DataSet protocol)
		{
			return protocol.getDataSetAt(Job.Model.jobOptions, 0, null);
		}
		
		public virtual DataSet getModel()
		{
			return model.getDataSet();
		}
		
		public virtual void setModel(DataSet model)
		{
			// Installing the same data set again returns early without retrieving; otherwise the
			// new model is completed against a fresh template copy before the sentry takes it.
			if (this.model.getDataSet() == model)
			{
				return ;
			}
			model.complete(Model.template());
			this.model.setDataSet(model);
			if (autoRetrieve)
			{
				retrieve();
			}
		}
		
		public virtual Queue queue()
		{
			return jobQueue;
		}

		private static readonly Logger logger = Logger.getLogger("lornevia.imaging.hardcopy.Filmer");
		
		private static int trace = Logger.Level.DEBUG.intValue();
		
		private static readonly int POST_DELAY = 100;
		
		private bool isDisposed = false;
		
		private bool autoRetrieve = true;
		
		private Filmer.Retriever retriever = null;
		
		private readonly ContextAspectFactory factory;
		
		private readonly Queue jobQueue;
		
		private DataSet protocol;
		
		private Job.Sheet currentSheet = null;
		
		private static readonly DataSet _template;
		
		private StateChangeListener modelListener;
		
		private readonly Queue.Listener updater;
		
		private readonly DataSentry model = new lornevia.data.model.DataSentry();
		
		public bool initialised;
		
		static Filmer()
		{
			{
				{
					// The template sets auto-retrieve to 1, which is on, and one more attribute to
					// 5; Model.template hands out copies, so callers do not change this instance.
					Filmer._template = lornevia.core.ContextBroker.infospace().createDataSet(lornevia.data.Config.Element);
					Filmer._template.set(Filmer.Model.autoRetrieve, new java.lang.Integer(1));
					Filmer._template.set(2097443, new java.lang.Integer(5));
				}
			}
		}
		
		private static bool isDebug()
		{
			return trace == Logger.Level.DEBUG.intValue();
		}
	}
}
