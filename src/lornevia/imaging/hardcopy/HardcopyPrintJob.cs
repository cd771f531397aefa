using lornevia.util;
using lornevia.core;

using lornevia.data;
using lornevia.data.model;
using lornevia.imaging;
using lornevia.toolkit.hardcopy;
using com.ms.vjsharp.lang;
using com.ms.vjsharp.cor;
using java.lang;
using java.util;

namespace lornevia.imaging.hardcopy
{
    /** PrintJob services using HardcopyConnection for printing.
        The expected supporting toolkit service is a Printer Driver, so the hardcopyMoniker should
        connect to an object that will answer to the methods defined in lornevia.toolkit.hardcopy.Printer.
     */
    [com.ms.vjsharp.cor.JavaInterfaces("1;lornevia/imaging/hardcopy/AsyncPrintJob;")]
    public class HardcopyPrintJob
            : PrintJobCore, AsyncPrintJob
    {
        #region Default constructors

        /// <summary>
        /// All defaults: default imaging context, default hardcopy connection and broker queue.
        /// </summary>
        public HardcopyPrintJob() :
            this(null, null, null)
        {
        }

        public HardcopyPrintJob(string imagingContext, string hardcopyConnection, Queue queue)
            : base(imagingContext)
        {
            this.hardcopyMoniker = null;
            this.jobQueue = null;
            this.openJobs = new HashMap();

            if (hardcopyConnection == null)
            {
                // The default connection moniker is used when none is given.
                this.hardcopyMoniker = "#Toolkit.Hardcopy";
            }
            else
            {
                this.hardcopyMoniker = hardcopyConnection;
            }

            // Resolved once, at construction; changing hardcopyMoniker later does not rebind this
            // connection.
            this.hardcopy = (HardcopyConnection)getImagingContext().get(hardcopyMoniker);

            if (queue == null)
            {
                // With no queue given, the shared hardcopy queue from the broker is used.
                this.jobQueue = (JobQueue)ContextBroker.bindToObject("#Hardcopy.Queue");
            }
            else
            {
                this.jobQueue = queue;
            }

            // The imaging context makes the hardcopy sheets of the queued job protocols.
            lock (manufacturer)
            {
                if (!contexts.contains(this.imaging))
                {
                    contexts.add(this.imaging);
                    this.imaging.add(manufacturer);
                }
            }
        }

        #endregion Default constructors

        public virtual string openJob(DataSet jobOptions)
        {
            // The queue type is checked first, so a synchronous queue fails before any model or
            // printer status work is done.
            if (!(this.jobQueue is AsyncQueue))
            {
                throw new UnsupportedOperationException("The bounds job queue does not "
                        + "support asynchronous job submission.");
            }
            if (jobOptions == null)
            {
                throw new IllegalArgumentException("getJobOptions must not be null.");
            }

            // The null sheetOptions means this model carries only job-level settings. It is used
            // here to tag the job and find its printer.
            HardcopyPrintJobModel job = new HardcopyPrintJobModel(
                    this.imaging, this.hardcopy, jobOptions, null);

            // This is a hack to get around the problem of not being able
            // to serialize the interface class.
            job.setJobCustodian(Class.FromType(typeof(PrintJobCore.JobCustodian)).getName());
            // The moniker is written into the job options so the job records which hardcopy
            // connection it was opened against.
            job.setHardcopyMoniker(hardcopyMoniker);

            // The status is read synchronously at open time; a later suspension is not seen here.
            PrinterSync prt = new PrinterSync(this.hardcopy, job.getPrinter());
            Printer.Status prtStat = prt.getStatus();

            string cookie;
            // A suspended printer gets no queue job: the method returns a null cookie and records
            // nothing in openJobs, so callers must check for null before passing the cookie to
            // closeJob.
            if (prtStat == Printer.Status.ErrorSuspend)
            {
                cookie = null;
            }
            else
            {
                var aq = (AsyncQueue)this.jobQueue;
                cookie = aq.openJob(jobOptions);
                // The stored options are a copy, so later changes to the caller's jobOptions do
                // not affect the recorded job. numSheets is captured once, at open time.
                this.openJobs.put(cookie, new JobData(
                        (DataSet)jobOptions.copy(), job.getNumSheets()));
            }

            return cookie;
        }

        /// <summary>
        /// Queues one sheet of an open job, with its sheet options, and reports the share of the
        /// job's sheets queued so far.
        /// </summary>
        public virtual void print(string jobCookie, DataSet sheet, DataSet sheetOptions)
        {
            JobData journal = (JobData)this.openJobs.get(jobCookie);
            if (journal == null)
            {
                throw new IllegalArgumentException("job does not exist");
            }
            DataSet options = sheetOptions == null ? null : (DataSet)sheetOptions.copy();
            if (options != null)
            {
                pruneSheetOptions(options);
            }
            // The sheet is drawn at the printer's frame size for its medium (in its first format),
            // as far as the toolkit's memory pool holds a picture of that shape.
            HardcopyPrintJobModel model = new HardcopyPrintJobModel(this.imaging, this.hardcopy, journal.jobOptions, options);
            PrinterSync printer = new PrinterSync(this.hardcopy, model.getPrinter());
            int[] frame = printer.getFrameInfo(model.getMediumType(), model.getMediumSize(), printer.getMediumFormats()[0].id, new int[] { 0, 0 }).framesize;
            int[] limit = determineMemoryLimitedResolution((double) frame[1] / frame[0], lornevia.toolkit.imaging.VirtualWindow.Format.TrueColor32);
            new ProtocolWrapper(sheet, null).setResolution(System.Math.Min(frame[0], limit[0]), System.Math.Min(frame[1], limit[1]));
            // The queue holds the sheet as a hardcopy sheet with the protocol's content, which
            // the imaging context binds to a HardcopySheet.
            DataSet host = ContextBroker.infospace().createDataSet(Infoset.Model.HardcopySheet);
            host.replace(sheet);
            ((AsyncQueue)this.jobQueue).submit(jobCookie, host, options);
            journal.nextSheet++;
            if (statusSync != null && journal.numSheets > 0)
            {
                statusSync.statusUpdate(100 * journal.nextSheet / journal.numSheets);
            }
        }

        /// <summary>
        /// Prints a whole job: opens it, queues every sheet and closes it. A failure cancels what
        /// was queued and cleans the sheets and the job up. Returns the job cookie, null when the
        /// printer is suspended.
        /// </summary>
        public override string print(DataSet[] sheets, DataSet[] sheetOptions, DataSet jobOptions)
        {
            string cookie = null;
            try
            {
                cookie = openJob(jobOptions);
                if (cookie == null)
                {
                    return null;
                }
                for (int i = 0; i < sheets.Length; i++)
                {
                    print(cookie, sheets[i], sheetOptions == null ? null : sheetOptions[i]);
                }
                closeJob(cookie);
                return cookie;
            }
            catch (System.Exception)
            {
                fail(cookie, sheets, jobOptions);
                throw;
            }
        }

        /// <summary>
        /// Per-job state kept between openJob and closeJob, keyed by cookie in openJobs.
        /// </summary>
        private sealed class JobData
        {
            public DataSet jobOptions = null;
            public HashMap imageCache = new HashMap();
            /** Total number of sheets queued for printing. */
            public int numSheets = 0;
            /** Number of queued sheets processed so far. */
            public int nextSheet = 0;

            /// <summary>
            /// nextSheet starts at 0 and counts up towards numSheets as sheets are processed.
            /// </summary>
            public JobData(DataSet jobOptions, int numSheets)
            {
                this.numSheets = numSheets;
                this.jobOptions = jobOptions;
            }
        }

        //---------------------------------------------------------------------
        // <p>description: Closes the job
        //---------------------------------------------------------------------
        public virtual void closeJob(string jobCookie)
        {
            // Unknown cookies, including the null returned for a suspended printer, are rejected
            // before the queue is touched.
            JobData journal = (JobData)this.openJobs.get(jobCookie);
            if (journal == null)
            {
                throw new IllegalArgumentException("job does not exist");
            }
            // The entry is removed before the queue is told to close, so a second closeJob with
            // the same cookie throws instead of closing twice.
            this.openJobs.remove(jobCookie);

            // The cast cannot fail for cookies issued by openJob, because openJob refuses any
            // queue that is not an AsyncQueue.
            var aq = (AsyncQueue)this.jobQueue;
            aq.closeJob(jobCookie);

            if (statusSync != null)
            {
                // 100 reports the job as fully done to the status listener, if one is attached.
                statusSync.statusUpdate(100);
            }
        }

        /// <summary>
        /// Undoes a partly submitted job. The queue job is cancelled only when a cookie was issued,
        /// then each prepared sheet is cleaned up, then the job itself.
        /// </summary>
        private void fail(
                string cookie, DataSet[] sheets, DataSet jobOptions)
        {
            if (cookie != null)
            {
                queue().cancel(cookie);
            }

            // The sheets array is filled from the front, so the first null marks the end of the
            // prepared sheets. For example, {s0, s1, null, s3} cleans only s0 and s1.
            for (int i = 0; i < sheets.Length; i++)
            {
                if (sheets[i] == null)
                {
                    break;
                }
                cleanupSheet(sheets[i], jobOptions);
            }
            cleanupJob(jobOptions);
        }

        //--------------------------------------------------------------------
        //! Removes bindings from sheetOptions that PrintJobCore will leave.
        // @param sheetOptions printing information for current image
        //--------------------------------------------------------------------
        public static void pruneSheetOptions(DataSet sheetOptions)
        {
            // Header and footer data are removed so they do not stay in the sheet options once the
            // sheet is handled.
            ConfigHelper.removeProperty(sheetOptions, "#HeaderData");
            ConfigHelper.removeProperty(sheetOptions, "#FooterData");
#pragma warning disable 0618
            ConfigHelper.removeProperty(sheetOptions, HardcopyPrintJobModel.Property.PORTRAIT_ROOT);
            ConfigHelper.removeProperty(sheetOptions, HardcopyPrintJobModel.Property.LANDSCAPE_ROOT);
#pragma warning restore 0618
        }

        //--------------------------------------------------------------------
        //**Required for interface Printjob (provided by PrintJobCore)
        //--------------------------------------------------------------------
        public virtual Queue queue()
        {
            return this.jobQueue;
        }

        /// <summary>
        /// The synchronous view of a printer of this job's connection; null for a printer the
        /// connection does not have.
        /// </summary>
        public virtual PrinterInfo getPrinterInfo(string printer)
        {
            if (printer == null || PrinterManager.getInstance(this.hardcopy).getPrinter(printer) == null)
            {
                return null;
            }
            return new PrinterSync(this.hardcopy, printer);
        }

        //--------------------------------------------------------------------
        //**Required for Hardcopy Print Job (used in HardcopyPrinterUI)
        //--------------------------------------------------------------------
        public virtual HardcopyConnection getHardcopyConnection()
        {
            return this.hardcopy;
        }

        public static void init()
        {
        }

        /** Logger for debugging */
        private static readonly Logger logger = lornevia.util.Logger.getLogger(java.lang.Class.FromType(typeof(HardcopyPrintJob)));
        /** hardcopyMoniker tells where to access the HardcopyConnection object */
        public string hardcopyMoniker;
        /** Connection to the actual hardcopy device. */
        public readonly HardcopyConnection hardcopy = null;
        //. Queue a reference to a JobQueue implementation.
        private Queue jobQueue;

        /** Maps job cookies to JobData objects. */
        private HashMap openJobs;

        /**@property private; Used to get access to io and toolkit interface properties*/
        private static readonly ContextAspect.Factory manufacturer = new ImagingAspectFactory();

        /** The imaging contexts the manufacturer is added to. */
        private static readonly List contexts = new ArrayList();

        [com.ms.vjsharp.cor.JavaFlags(32)]
        [com.ms.vjsharp.cor.JavaInterfaces("1;lornevia/core/ContextAspect+Factory;")]
        [com.ms.vjsharp.cor.InnerAttribute]
        public class ImagingAspectFactory : ContextAspect.Factory
        {
            public ImagingAspectFactory()
            {
            }

            /// <summary>A hardcopy sheet in the imaging context is a HardcopySheet; others are not made here.</summary>
            public virtual ContextAspect instantiate(string moniker, DataSet host, ContextAspectFactory factory)
            {
                return Infoset.Model.HardcopySheet.Equals(moniker) ? new HardcopySheet(host, (ImagingContext)factory) : null;
            }
        }

    }
}
