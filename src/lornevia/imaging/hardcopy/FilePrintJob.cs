using System;
using java.util;
namespace lornevia.imaging.hardcopy
{
	using Context = lornevia.data.model.Context;
	using DataEntity = lornevia.data.model.DataEntity;
	using DataSet = lornevia.data.model.DataSet;
	using ContextAspect = lornevia.core.ContextAspect;
	using ContextAspectFactory = lornevia.core.ContextAspectFactory;
	using ContextBroker = lornevia.core.ContextBroker;
	using Configurator = lornevia.toolkit.Configurator;
	using VirtualManager = lornevia.imaging.protocol.VirtualManager;
	using ConfigHelper = lornevia.util.ConfigHelper;
	using IntEnum = lornevia.util.IntEnum;
	using LocaleResourceManager = lornevia.util.LocaleResourceManager;
	using Logger = lornevia.util.Logger;

	/// <summary>
	/// Redirects print output to files.
	/// </summary>
	public sealed class FilePrintJob : PrintJobCore, AsyncPrintJob
	{
		sealed private class JobData
		{
			internal DataSet jobOptions;
			internal java.util.HashMap imageCache;
			internal int numSheets;
			internal int nextSheet;
			public JobData(DataSet jobOptions, int numSheets) :  base()
			{
				this.jobOptions = jobOptions;
				this.imageCache = new java.util.HashMap();
				this.numSheets = 0;
				this.nextSheet = 0;
				this.numSheets = numSheets;
				this.jobOptions = jobOptions;
			}
		}

		[com.ms.vjsharp.cor.InnerAttribute(), com.ms.vjsharp.cor.JavaInterfaces("1;lornevia/core/ContextAspect+Factory;"), com.ms.vjsharp.cor.JavaFlags(32)]
		public class AspectFactory : ContextAspect.Factory
		{
		    public AspectFactory():base()
		    {
		    }

		    /// <summary>A job protocol in the imaging context is a file system sheet.</summary>
		    public virtual ContextAspect instantiate(string moniker, DataSet host, ContextAspectFactory factory)
		    {
		        return new FileSystemSheet(host, (ImagingContext) factory);
		    }
		}

		private static readonly Logger logger = Logger.getLogger(java.lang.Class.FromType(typeof(FilePrintJob)).getName());
		private static int trace = Logger.getRootLogger().getLevel().intValue();
		private Queue jobQueue;
		private FilePrintJobModel model;
		private java.util.HashMap openJobs;

		/// <summary>
		/// The aspect factory manufacturing the aspect objects for a given context.
		/// <p>
		/// The manufacturer is given a hashtable of properties at the time it is
		/// constructed. Each time an aspect is manufactured, it is given the host
		/// context. The manufacturer should create an aspect given the properties and
		/// host. There is an underlying association between the aspect and host (this
		/// associationhostname is defined by subclasses of ContextAspect and is usually
		/// the name of the object class to be aspected). Each time the aspected object
		/// is requested from the host, the manufacturer is checked first to make sure
		/// the object can be supported. If the manufacturer can create it, then the
		/// aspect object associationhostname is created and binded to the host (this is
		/// done as part of the factories createAndBind method).
		/// </summary>
		private static readonly ContextAspect.Factory manufacturer = new AspectFactory();

		private static bool isDebug()
		{
			// True only when the class-wide trace level equals DEBUG; trace is set once from the
			// null logger's level, so this check does not follow later level changes on the named
			// logger.
			return trace == Logger.Level.DEBUG.intValue();
		}

		/// <summary>
		/// The default constructor.
		/// </summary>
		public FilePrintJob() :  this(null, null)
		{
		}

		/// <summary>
		/// Instantiates a FilePrintJob job.
		/// </summary>
		/// <param name="imagingContext">the imaging context.</param>
		/// <param name="queue"> the job queue service. If the queue is not supplied (is null),
		/// then the queue is obtained from the context broker
		/// under the #Hardcopy.Queue key</param>
		public FilePrintJob(string imagingContext, Queue queue)
            :  base(imagingContext)
		{
			this.jobQueue = null;
			this.model = null;
			this.openJobs = new java.util.HashMap();
			if (queue == null) {
				this.jobQueue = (JobQueue) lornevia.core.ContextBroker.bindToObject("#Hardcopy.Queue");
			}
			else {
				this.jobQueue = queue;
			}
		}

		/// <summary>
		/// Opens an asynchronous print job.
		/// </summary>
		/// <param name="jobOptions"> the Options configurator.</param>
		/// <returns>the job cookie.</returns>
		public string openJob(DataSet jobOptions)
		{
			// Only asynchronous queues can hand out job cookies; this check runs before any state
			// is touched, so a rejected call leaves openJobs unchanged.
			if (!((this.jobQueue is AsyncQueue))) {
				throw new java.lang.UnsupportedOperationException("The bounds job queue does not support asynchronous job submission.");
			}
			if (jobOptions == null) {
				throw new java.lang.IllegalArgumentException("getJobOptions must not be null.");
			}
			try {
				FilePrintJobModel printJobModel = new FilePrintJobModel(jobOptions, null);
				model = printJobModel;
				model.setPrinter("filesystem");
				model.setJobCustodian(java.lang.Class.FromType(typeof(FilePrintJob.JobCustodian)).getName());
				AsyncQueue async = (AsyncQueue) this.jobQueue;
				string cookie = async.openJob(jobOptions);
				// The options are copied before they are stored, so later edits to the caller's
				// DataSet do not reach the stored job data. The sheet count is read from the model
				// built above.
				this.openJobs.put(cookie, new FilePrintJob.JobData((DataSet) jobOptions.copy(), this.model.getNumSheets()));
				return cookie;
			}
			finally {
				// The model field is only meant to hold a value while a job is being opened; it is
				// cleared even when opening fails, so no later call sees a half-built model.
				this.model = null;
			}
		}

		/// <summary>
		///  Closes a print job.
		/// </summary>
		/// <param name="jobCookie">A unique job cookie.</param>
		public void closeJob(string jobCookie)
		{
			object job = this.openJobs.get(jobCookie);
			if (job == null) {
				throw new java.lang.IllegalArgumentException("job does not exist");
			}
			// The entry is removed before the queue is told to close, so a failing queue close
			// still leaves the cookie unknown to this object and a second close throws.
			this.openJobs.remove(jobCookie);
			AsyncQueue async = (AsyncQueue) jobQueue;
			async.closeJob(jobCookie);
			// Reports 100 percent completion only after the queue has accepted the close.
			if (statusSync != null) {
				statusSync.statusUpdate(100);
			}
		}

		/// <summary>
		/// Queues one sheet of an open job, with its sheet options, and reports the share of the
		/// job's sheets queued so far.
		/// </summary>
		public void print(string jobCookie, DataSet sheet, DataSet sheetOptions)
		{
			FilePrintJob.JobData job = (FilePrintJob.JobData) this.openJobs.get(jobCookie);
			if (job == null) {
				throw new java.lang.IllegalArgumentException("job does not exist");
			}
			DataSet options = sheetOptions == null ? null : (DataSet) sheetOptions.copy();
			if (options != null) {
				pruneSheetOptions(options);
				new FilePrintJobModel(job.jobOptions, options).setPageNumValue(job.nextSheet + 1);
			}
			((AsyncQueue) this.jobQueue).submit(jobCookie, sheet, options);
			job.nextSheet++;
			if (statusSync != null && job.numSheets > 0) {
				statusSync.statusUpdate(100 * job.nextSheet / job.numSheets);
			}
		}

		/// <summary>
		/// Prints a whole job to files: opens it, queues every sheet and closes it. A failure
		/// cancels what was queued and cleans the sheets and the job up.
		/// </summary>
		public override string print(DataSet[] sheets, DataSet[] sheetOptions, DataSet jobOptions)
		{
			string cookie = null;
			try {
				cookie = openJob(jobOptions);
				for (int i = 0; i < sheets.Length; i++) {
					print(cookie, sheets[i], sheetOptions == null ? null : sheetOptions[i]);
				}
				closeJob(cookie);
				return cookie;
			}
			catch (System.Exception) {
				fail(cookie, sheets, jobOptions);
				throw;
			}
		}

		private void fail(string cookie, DataSet[] sheets, DataSet jobOptions)
		{
			// A null cookie means the job never reached the queue, so only local cleanup is done.
			if (cookie != null) {
				this.queue().cancel(cookie);
			}
			// The sheets array may be partly filled; cleanup stops at the first null entry, so any
			// entries after a gap are left alone.
			for (int i = 0; i < sheets.Length; i++) {
				if (sheets[i] == null) {
					break;
				}
				FilePrintJob.cleanupSheet(sheets[i], jobOptions);
			}
			FilePrintJob.cleanupJob(jobOptions);
		}

		private static void pruneSheetOptions(DataSet sheetOptions)
		{
			ConfigHelper.removeProperty(sheetOptions, "#HeaderData");
			ConfigHelper.removeProperty(sheetOptions, "#FooterData");
		}

		public Queue queue()
		{
			return this.jobQueue;
		}

		public static void init()
		{
		}

		/// <summary>
		/// The file system sheet aspect..
		/// <p>
		/// The system manages jobs and sheets. This class implements the sheet aspect
		/// supporting the File Printer.
		/// </summary>
		[com.ms.vjsharp.cor.JavaInterfaces("1;lornevia/imaging/hardcopy/Job+Sheet;"), com.ms.vjsharp.cor.JavaFlags(57)]
		public sealed class FileSystemSheet : ImagingAspect, Job.Sheet
		{
			[com.ms.vjsharp.cor.InnerAttribute(), com.ms.vjsharp.cor.JavaInterfaces("1;java/lang/Runnable;"), com.ms.vjsharp.cor.JavaFlags(32)]
			public class InstantatorTask : java.lang.Runnable
			{
				[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never), com.ms.vjsharp.cor.JavaFlags(32770)]
				private FilePrintJob.FileSystemSheet sheet;

				/// <summary>
				/// Instantiates the sheet's protocol in a presentation engine and posts the
				/// generator; a failure fails the sheet.
				/// </summary>
				public virtual void run()
				{
					try {
						if (this.sheet.isDisposed) {
							return ;
						}
						this.sheet.engine = new lornevia.imaging.protocol.PresentationEngine(this.sheet.softcopy);
						this.sheet.engine.setModel(this.sheet.host());
						this.sheet.adjustFixedFontFamily();
						this.sheet.adjustFixedLineWidthFamily();
						lornevia.toolkit.Postmaster post = (lornevia.toolkit.Postmaster) this.sheet.factory().get("#Postmaster");
						post.post(this.sheet.generator, POST_DELAY);
					}
					catch (System.Exception e) {
						java.lang.Throwable t = com.ms.vjsharp.lang.ThrowableWrapper.wrapThrowable(e);
						FilePrintJob.logger.error(t);
						this.sheet.pump.fail(this.sheet, t.ToString());
					}
				}

				public InstantatorTask(FilePrintJob.FileSystemSheet sheet) :  base()
				{
					this.sheet = sheet;
				}
			}

			[com.ms.vjsharp.cor.InnerAttribute(), com.ms.vjsharp.cor.JavaInterfaces("1;java/lang/Runnable;"), com.ms.vjsharp.cor.JavaFlags(32)]
			public class GeneratorTask : java.lang.Runnable
			{
				[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never), com.ms.vjsharp.cor.JavaFlags(32770)]
				private FilePrintJob.FileSystemSheet sheet;

				public virtual void run()
				{
					DataSet sheetOptions = this.sheet.sheetOptions();
					DataSet jobOptions = this.sheet.jobOptions();

					FilePrintJobModel printJobModel = new FilePrintJobModel(jobOptions, sheetOptions);
					string path = printJobModel.getFilePathPrefix();
					string name = printJobModel.getFileNamePrefix();
					string suffix = printJobModel.getFilePathSuffix();
					string comment = printJobModel.getSheetComment();
					int pageNumber = printJobModel.getPageNumValue();
					// The model already falls back to its own default prefix, so these null checks
					// only matter when an option holds an explicit null.
					if ((object) path == null) {
						path = FilePrintJobModel.getPropertyValue("PATH");
					}
					if ((object) path == null) {
						path = "c:";
					}
					if ((object) name == null) {
						name = "print_";
					}
					// The file name is plain concatenation with no separator added: path
					// "c:/out/", name "print_", page 3, suffix ".bmp" and empty comment give
					// "c:/out/print_3.bmp". A path without a trailing separator runs into the
					// name.
					string file = path + name + pageNumber + suffix + comment;

					string format = printJobModel.getFileFormat();
					// The saver renders the sheet and reports to the sheet's listener.
					SheetSaver.save(this.sheet.engine, file, format, this.sheet.saverListener);
				}

				public GeneratorTask(FilePrintJob.FileSystemSheet sheet) :  base()
				{
					this.sheet = sheet;
				}
			}

			[com.ms.vjsharp.cor.InnerAttribute(), com.ms.vjsharp.cor.JavaInterfaces("1;lornevia/imaging/hardcopy/SheetSaver+Listener;"), com.ms.vjsharp.cor.JavaFlags(32)]
			public class SaverListener : SheetSaver.Listener
			{
				[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never), com.ms.vjsharp.cor.JavaFlags(32770)]
				private FilePrintJob.FileSystemSheet sheet;

				public virtual void complete(string filename)
				{
					this.sheet.pump.finish(this.sheet);
				}

				public virtual void failed(string filename, string reason)
				{
					FilePrintJob.logger.error(reason);
					this.sheet.pump.fail(this.sheet, reason);
				}

				public SaverListener(FilePrintJob.FileSystemSheet sheet) :  base()
				{
					this.sheet = sheet;
				}
			}

			[com.ms.vjsharp.cor.InnerAttribute(), com.ms.vjsharp.cor.JavaInterfaces("1;lornevia/data/model/DataEntity+TraverseHandler;"), com.ms.vjsharp.cor.JavaFlags(32)]
			public class ManagerSeeker : DataEntity.TraverseHandler
			{
				[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never), com.ms.vjsharp.cor.JavaFlags(32770)]
				private FilePrintJob.FileSystemSheet sheet;

				public virtual object handle(DataEntity candidate, object relay, java.util.List path)
				{
					// Matches by reference equality on the name string, so this depends on names
					// being the same interned constant.
					if (candidate.name() == lornevia.imaging.protocol.PresentationEngine.Model.Composite.Name) {
						DataSet composite = (DataSet) candidate;
						if (composite.contains(this.sheet.engine)) {
							string compositeName =
								composite.getStringAt(lornevia.imaging.protocol.PresentationEngine.Model.Composite.name, 0, "");
							// With no relay name, the first composite holding this engine is
							// accepted; otherwise the composite's name must equal the relay. A
							// null return means no match.
							if (relay == null) {
								return composite.aspects(this.sheet.engine).get(lornevia.imaging.protocol.PresentationEngine.Model.Context.windowManagerInstance);
							}
							else if(relay.Equals(compositeName)) {
								return composite.aspects(this.sheet.engine).get(lornevia.imaging.protocol.PresentationEngine.Model.Context.windowManagerInstance);
							}
						}
					}
					return null;
				}

				public ManagerSeeker(FilePrintJob.FileSystemSheet sheet) :  base()
				{
					this.sheet = sheet;
				}
			}

			/// <summary>
			/// The time to wait between posting the page painter and the printer job.
			/// </summary>
			static private readonly int POST_DELAY = 100;
			private QueuePump pump;	// associated with a printerJob
			private string softcopy;	// moniker of the imaging context the protocol is instantiated in
			private bool isDisposed;
			private lornevia.imaging.protocol.PresentationEngine engine; 
			private readonly java.lang.Runnable instantator;
			private readonly java.lang.Runnable generator;
			private SheetSaver.Listener saverListener;
			private readonly DataEntity.TraverseHandler mgrseeker;

			/// <summary>
			/// Instantiates a new sheet aspect.
			/// </summary>
			/// <param name="host">The host ordered drop-out container.</param>
			/// <param name="factory">The aspect factory.</param>
			public FileSystemSheet(DataSet host, ImagingContext factory) :  base(host, factory)
			{
				this.isDisposed = false;
				this.engine = null;
				this.instantator = new FilePrintJob.FileSystemSheet.InstantatorTask(this);
				this.generator = new FilePrintJob.FileSystemSheet.GeneratorTask(this);
				this.saverListener = new FilePrintJob.FileSystemSheet.SaverListener(this);
				this.mgrseeker = new FilePrintJob.FileSystemSheet.ManagerSeeker(this);
			}

			/// <summary>
			/// Unbind the sheet from the presentation engine.
			/// </summary>
			public void dispose()
			{
				// Makes dispose idempotent; cleanup of the instantiated sheet runs at most once.
				if (isDisposed) {
					return ;
				}
				isDisposed = true;
				if (FilePrintJob.isDebug()) {
					FilePrintJob.logger.debug("sheet disposed");
				}
				if (this.engine != null) {
					DataSet jobOptions = (DataSet) this.engine.getModel().getAt(Job.Model.jobOptions, 0, null);
					cleanupInstantiatedSheet(this.engine, jobOptions);
				}
				this.engine = null;
                // Clearing the pump lets submit accept this sheet again after disposal.
                this.pump = null;
			}

			/// <summary>
			/// Submit this sheet for printer.
			/// </summary>
			/// <param name="pump">the printer iput queue pump </param>
			/// <param name="softcopy">The softcopy protocol factory.</param>
			public void submit(QueuePump pump, string softcopy)
			{
				if (softcopy == null) {
					throw new java.lang.NullPointerException("softcopy factory must be supplied");
				}
				// A sheet can be submitted only once while it holds a pump; a repeat call throws
				// before the postmaster is looked up.
				if (this.pump != null) {
					throw new java.lang.IllegalStateException("sheet has already been submitted");
				}
				// The pump is stored before the postmaster lookup, so a missing postmaster leaves
				// the sheet marked as submitted.
				this.pump = pump;
				this.softcopy = softcopy;
				lornevia.toolkit.Postmaster post = (lornevia.toolkit.Postmaster) factory().get("#Postmaster");
				if (post == null) {
					throw new java.lang.IllegalStateException("postmaster not found");
				}
				if (FilePrintJob.isDebug()) {
					FilePrintJob.logger.debug("posting instantator");
				}
				// The instantator runs POST_DELAY milliseconds later on the postmaster, not inside
				// this call.
				post.post(this.instantator, POST_DELAY);
			}

			private DataSet jobOptions()
			{
				return host().getDataSetAt(Job.Model.jobOptions, 0, null);
			}

			private DataSet sheetOptions()
			{
				return host().getDataSetAt(Job.Model.sheetOptions, 0, null);
			}

			private VirtualManager manager(string name)
			{
				// The handler receives the name as its relay; null selects the first composite
				// that contains the engine.
				return (VirtualManager) this.engine.getModel().traverse(this.mgrseeker, name);
			}

			private void adjustFixedFontFamily()
			{
				string fontName = Configurator.getInstance(this.connection()).getItem("VwPr.FixedFontFamily");
				this.manager(null).canvas().setFixedFontFamily(fontName);
			}

			private void adjustFixedLineWidthFamily()
			{
				// Pairs appear to be read as a value followed by a width. The string is passed to
				// the canvas unchanged, so its format is whatever the canvas expects.
				string lineWidths = "1,1.0,999,1.0, 1000,2.0,1499,2.0, 1500,2.5,1999,2.5, 2000,3.0,2499,3.0, 2500,3.5,2999,3.5, 3000,4.0,3499,4.0, 3500,4.5,3999,4.5, 4000,5.0,4499,5.0, 4500,5.5";
				this.manager(null).canvas().setFixedLineWidthFamily(lineWidths);
			}

			public new object MemberwiseClone()
			{
				// The clone call is made and its result discarded; the returned object comes from
				// the memberwise copy.
				com.ms.vjsharp.lang.ObjectImpl.clone(this);
				return base.MemberwiseClone();
			}

		}
	}
}
