namespace lornevia.imaging.hardcopy
{
	using Hashtable = java.util.Hashtable;
	using ArrayList = java.util.ArrayList;
	using Timer = java.util.Timer;
	using TimerTask = java.util.TimerTask;
	using LocaleResourceManager = lornevia.util.LocaleResourceManager;
	using Logger = lornevia.util.Logger;
	using Tokenizer = lornevia.util.Tokenizer;
	using HardcopyConnection = lornevia.toolkit.hardcopy.HardcopyConnection;
	using Printer = lornevia.toolkit.hardcopy.Printer;
	using Proxy = lornevia.toolkit.Proxy;
	using ContextBroker = lornevia.core.ContextBroker;
	using Config = lornevia.data.Config;
	using DataSet = lornevia.data.model.DataSet;
	using Ordinal = lornevia.toolkit.utility.Ordinal;
	using System;
	using System.Collections;
	using System.Runtime.CompilerServices;

	/// <summary>
	/// Tracks the printers of a hardcopy connection and relays their events to listeners.
	/// </summary>
	public sealed partial class PrinterManager
	{
		///<summary>Use this attribute to identify the locally stored PrinterManager instance</summary>
		///<seealso cref="lornevia.toolkit.Connection.getAssociation()">
		///</seealso>
		public const System.String PRINTER_MANAGER_INSTANCE = "PrinterManager";

		///<summary>Logging instance</summary>
		private static readonly Logger logger = lornevia.util.Logger.getLogger(java.lang.Class.FromType(typeof(PrinterManager)));

		//Data set key under which printer names are stored.
		private const int PRINTER_NAME_TAG = 1074221060;

		private HardcopyConnection connection = null;

		//Handle to the data object returned from a getPrinter request via the Connection Constructor. The array is populated with references to Printers.
		private Device[] devices = new Device[0];

		private lornevia.util.EventMulticaster multicaster = null;

		//Timer that schedules resume attempts.
		private Timer resumeTimer = null;

		//May we attempt to resume suspended printers and if so at what interval.
		private int resumeInterval = 0;

		//Timer task that performs the resume.
		private ResumerTask resumeTask = null;


		//a list of the printers we have attempted to resume.
		private ArrayList suspendedPrinters = new ArrayList();

		/// <summary>
		/// Defines the Listener interface, which must be implemented by components
		/// interested in printer events.
		/// </summary>
		public interface Listener : java.util.EventListener
		{
			// source is the Printer object that has had an error.
			// details contains probably more speicfic information about the error
			void printerSuspended(Printer source, System.String details);

			// source is the Printer object that has important operator info.
			// details contains probably more speicfic information about the error
			void printerOperatorInfo(Printer source, System.String details);

			// source is the Printer object that has important operator info.
			void printerStatusChange(Printer source);

			// source is the Printer object that has just finished printing.
			// jobId is the JobID of the job just finished.
			void jobFinish(Printer source, int jobId);

			//Before the printer manager is rebound it will prewarn any listeners of the fact
			//that their printer objects that they have been tracking will cease to exist.
			void preRebind();

			//After the printer manager is rebound it will inform the widget that any callbacks registered
			//have been removed.
			void postRebind();
		}

		/// <summary>
		///  Constructor is hidden.  Use PrinterManager.getInstance ()
		/// </summary>
		/// <seealso cref="PrinterManager.getInstance">
		/// </seealso>
		private PrinterManager(HardcopyConnection connection)
		{
			this.connection = connection;
			// The instance is stored on the connection before bind runs, so getInstance finds this
			// manager from then on and never builds a second one for the same connection.
			connection.getAssociation().put(PRINTER_MANAGER_INSTANCE, this);
			// Resume attempts start out disabled; bind below may meet suspended printers, and
			// attemptResume drops them while the interval is 0.
			this.setResumeInterval(0);
			this.bind();
		}
		/// <summary>
		/// Return the instance of the printer manager that is associated with this
		/// connection.
		/// </summary>
		/// <param name="connection">
		/// the Connection to be found.
		/// <see cref="HardcopyResource.getHardcopyConnection">
		/// </see>
		/// </param>
		/// <returns>
		/// the printer managaer instance
		/// </returns>
		public static PrinterManager getInstance(HardcopyConnection connection)
		{
			// One manager per connection: the connection's association table is the only registry,
			// keyed by PRINTER_MANAGER_INSTANCE.
			PrinterManager printerManager = (PrinterManager) connection.getAssociation().get(PRINTER_MANAGER_INSTANCE);

			// Two threads calling at once can both see null here and each build a manager, the
			// later one replacing the earlier in the association.
			if (printerManager == null)
			{
				printerManager = new PrinterManager(connection);
			}

			return printerManager;
		}

		/// <summary>
		/// Stop all activity, and release references. Run this before discarding this
		/// object.
		/// </summary>
		public void dispose()
		{
			if (resumeTimer != null)
			{
				resumeTimer.cancel();
			}
			resumeTimer = null;
			// After dispose, devices is null, so getPrinters and getPrinter throw if called on
			// this instance.
			if (devices != null)
			{
				for (int i = 0; i < devices.Length; i++)
				{
					if (devices[i] != null)
						devices[i].dispose();
				}
			}
			devices = null;
			resumeTask = null;
			suspendedPrinters = null;
			// Dropping the multicaster means no listener hears events that still arrive from
			// printers.
			multicaster = null;

			// Removing the entry lets the next getInstance on this connection build a fresh
			// manager instead of returning this disposed one.
			connection.getAssociation().remove(PRINTER_MANAGER_INSTANCE);
		}

		/// <summary>
		/// Bind to the array of existing printer objects that are currently present.  
		/// This insures that the total set of printer objects are always known by the queue manager.
		/// </summary>
		private void bind()
		{
			// i is shared by both loops so that the log message of either block is written after
			// the loop has stopped.
			int i = 0;
			//first retry to dispose any printers that may exist, objects in the devices array may have been created if the Printer Manager has been used before.
			//if that is the case then lets show make sure that each of those objects sinks any resources that are being used.
			try
			{
				// Each old Device drops its four listeners from its printer; one that throws ends
				// the loop, and the devices after it keep their listeners.
				for (i = 0; i < devices.Length; i++)
				{
					devices[i].dispose();
				}
			}
			catch (System.Exception e)
			{
				logger.error("bind: " + e);
			}

			// A failure part way leaves devices the full new length with null entries past the
			// failing printer, which getPrinter would then dereference.
			try
			{
				// Create a Printer set of our own so that we cannot be forced to recreate the same printer if someoneone else removes them from their own set.
				DataSet printerSet = ContextBroker.infospace().createDataSet(Config.Property);

				// Get all printer information
				Printer[] printers = connection.getPrinters();

				//Initiate the devices array with the appropriate size.
				devices = new Device[printers.Length];

				for (i = 0; i < printers.Length; i++)
				{
					// Printer names go into a data set owned by this manager, so another component
					// removing names from its own set does not force the printers to be recreated.
					printerSet.add(PRINTER_NAME_TAG, printers[i].name);
					devices[i] = new Device(this, printers[i]);

					// attempt to resume again if we find a suspended printer
					if (printers[i].status.Equals(Printer.Status.ErrorSuspend))
					{
						// A printer already suspended at bind time is queued for a resume the same
						// way as one reporting an error later.
						this.attemptResume(printers[i]);
					}
				}
			}
			catch (System.Exception e)
			{
				logger.error("bind: " + e);
			}
		}

		/// <summary> 
		/// Return an array holding all printers associated with the current connection.
		/// </summary>
		/// <returns>
		/// Reference to an array of printer objects
		/// </returns>
		public Device[] getPrinters()
		{
			// Callers get a shallow copy of the array: replacing entries in it does not touch the
			// manager's list, but the Device objects are shared.
			return (Device[]) devices.Clone();
		}

		/// <summary>
		/// Return the hardcopy connection this printer manager is bound to.
		/// </summary>
		public HardcopyConnection hardcopy()
		{
			return connection;
		}

		/// <summary>
		/// Translate a printer name into a printer handle.
		/// </summary>
		/// <param name="name">
		/// Printer name 
		/// </param>
		/// <returns>
		/// Printer object, or null if there is no match.
		/// </returns>
		public Device getPrinter(System.String name)
		{
			for (int i = 0; i < devices.Length; i++)
			{
				// Names are matched exactly and case-sensitively; the first match wins, so
				// duplicate names return only the earlier device.
				if (String.Equals(devices[i].printer().name, name))
				{
					return devices[i];
				}
			}
			return null;
		}

		/// <summary>
		/// listen to printer manager events
		/// </summary>
		public void addListener(Listener listener)
		{
			// A null listener is ignored instead of being stored in the multicaster.
			if (listener == null)
			{
				return ;
			}

			if (multicaster == null)
			{
				multicaster = new lornevia.util.EventMulticaster();
			}

			multicaster.add(listener);
		}

		/// <summary>
		/// Remove a listener from printer manager events
		/// </summary>
		public void removeListener(Listener listener)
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
			// The multicaster is released once empty, so a null multicaster stands for having no
			// listeners.
			if (multicaster.isEmpty())
				multicaster = null;
		}

		/// <summary> 
		/// Local Runnable to process exceptions from the Printer objects.
		/// </summary>
		/// <param name="prn">
		/// printer that has error
		/// </param>
		/// <param name="reason">
		/// error description
		/// </param>
		private void printerError(Device prn, System.String reason)
		{
			// Listeners hear of the suspension before a resume is queued for the printer.
			this.firePrinterSuspended(prn, reason);
			this.attemptResume(prn.printer());
		}

		/// <summary> 
		/// Local Runnable to process operator messages from the Printer objects.
		/// </summary>
		/// <param name="prn">
		/// printer that has error
		/// </param>
		/// <param name="message">
		/// error description
		/// </param>
		private void operatorInfo(Device prn, System.String message)
		{
			this.firePrinterOperatorInfo(prn, message);
		}

		/// <summary> 
		/// Local Runnable to process status change message from the Printer objects.
		/// </summary>
		/// <param name="prn">
		/// printer that has error
		/// </param>
		private void statusChange(Device prn)
		{
			this.firePrinterStatusChange(prn);
		}

		/// <summary> 
		/// Local Runnable to process job finish messages from the Printer objects.
		/// </summary>
		/// <param name="prn">
		/// printer that has error
		/// </param>
		/// <param name="id">
		/// finish report's job id
		/// </param>
		[MethodImpl(MethodImplOptions.Synchronized)]
		private void finish(Device prn, int id)
		{
			this.fireJobFinish(prn, id);
		}

		/// <summary> 
		/// This method actual attemptsa resume by attempting to gain access to the queue manger.
		/// </summary>
		/// <param name="printer">
		/// the printer to attempt resume on
		/// </param>
		private void attemptResume(Printer printer)
		{
			// After dispose the list is gone, and no resume is queued for an event still arriving.
			if (suspendedPrinters == null)
				return;
			// Locking the list keeps the add and the size check together, so two printers reported
			// at once cannot both see a size of 1 and both restart the timer.
			lock (suspendedPrinters)
			{
				// With resumeInterval at 0, which the constructor sets, suspended printers are
				// neither recorded nor retried.
				if (resumeInterval > 0)
				{
					suspendedPrinters.add(printer);
					// Only the first entry starts the timer; later entries join the attempt list
					// while the running schedule keeps going, so a repeat call does not restart
					// it.
					if (suspendedPrinters.size() == 1)
					{
						// if the attempt list is empty set the timer off, otherwise it is ongoing.
						this.setResumeInterval(resumeInterval);
					}
				}
			}
		}

		/// <summary>
		/// The ResumerTask is used to shedule resume attempts at a fixed interval.  
		/// This timer task can also be canceled.
		/// </summary>
		private partial class ResumerTask : TimerTask
		{
			public ResumerTask(PrinterManager enclosingInstance)
			{
				manager = enclosingInstance;
			}

			private PrinterManager manager;
		}


		/// <summary>
		/// Wraps a printer and relays its events to the printer manager.
		/// </summary>
		public sealed class Device
		{
			/// <summary>
			/// Each Device registers one sink per monitor type on its printer; dispose removes the
			/// same four sink objects, so they are kept in fields.
			/// </summary>
			public Device(PrinterManager enclosingInstance, Printer printer)
			{
				manager = enclosingInstance;

				errorSink = new ErrorListener(this);
				finishSink = new FinishListener(this);
				operatorSink = new OperatorListener(this);
				statusSink = new StatusListener(this);

				this.hardcopyPrinter = printer;

				printer.addEventListener(this.errorSink, Printer.Monitor.Error);
				printer.addEventListener(this.finishSink, Printer.Monitor.Finish);
				printer.addEventListener(this.operatorSink, Printer.Monitor.Operator);
				printer.addEventListener(this.statusSink, Printer.Monitor.Status);
			}

			/// <summary> 
			/// Expose our obejct handle
			/// </summary>
			/// <returns>
			/// object
			/// </returns>
			public Printer printer()
			{
				return hardcopyPrinter;
			}

			/// <summary> 
			/// Expose the owning printer manager
			/// </summary>
			/// <returns>
			/// object
			/// </returns>
			public PrinterManager printerManager()
			{
				return manager;
			}

			private Printer hardcopyPrinter;

			private Proxy.Listener errorSink;

			private Proxy.Listener finishSink;

			private Proxy.Listener operatorSink;

			private Proxy.Listener statusSink;

			private PrinterManager manager;

			/*
			* Done with this printer handle. 
			*/

			public void  dispose()
			{
				// Safe to call when no printer was set; only the listeners are removed and the
				// printer itself is left open.
				if (this.hardcopyPrinter != null)
				{
					this.hardcopyPrinter.removeEventListener(this.errorSink, Printer.Monitor.Error);
					this.hardcopyPrinter.removeEventListener(this.finishSink, Printer.Monitor.Finish);
					this.hardcopyPrinter.removeEventListener(this.operatorSink, Printer.Monitor.Operator);
					this.hardcopyPrinter.removeEventListener(this.statusSink, Printer.Monitor.Status);
				}
			}

			public class ErrorListener : Proxy.Listener
			{
				public virtual void occurred(Proxy.Message m)
				{
					Printer.ErrorEvent ee = (Printer.ErrorEvent) m;
					//  Process detailed printer exception codes into a something a little more tangiable...
					Tokenizer tokenizer = new Tokenizer(ee.message, ",");
					System.Text.StringBuilder buffer = new System.Text.StringBuilder();
					// An empty message gives an empty details string to the listeners.
					while (tokenizer.hasMoreTokens())
					{
						buffer.Append(HardcopyConnection.errorLookup(tokenizer.nextToken())).Append("\n");
					}
					// Error events go through printerError, which both notifies listeners and
					// queues a resume attempt.
					this.device.printerManager().printerError(this.device, buffer.ToString());
				}
				public ErrorListener(Device enclosingInstance)
				{
					this.device = enclosingInstance;
				}
				private Device device;
			}

			public class FinishListener : Proxy.Listener
			{
				public virtual void occurred(Proxy.Message m)
				{
					Printer.FinishEvent fe = (Printer.FinishEvent) m;
					this.device.printerManager().finish(this.device, fe.jobid);
				}
				public FinishListener(Device enclosingInstance)
				{
					this.device = enclosingInstance;
				}
				private Device device;
			}

			public class OperatorListener : Proxy.Listener
			{
				public virtual void occurred(Proxy.Message m)
				{
					Printer.OperatorEvent oe = (Printer.OperatorEvent) m;
					//  Process detailed printer exception codes into a something a little more tangiable...
					Tokenizer tokenizer = new Tokenizer(oe.message, ",");
					System.Text.StringBuilder buffer = new System.Text.StringBuilder();
					while (tokenizer.hasMoreTokens())
					{
						buffer.Append(HardcopyConnection.errorLookup(tokenizer.nextToken())).Append("\n");
					}

					// Operator messages are decoded like errors but only notify listeners; no
					// resume is queued.
					this.device.printerManager().operatorInfo(this.device, buffer.ToString());
				}

				public OperatorListener(Device enclosingInstance)
				{
					this.device = enclosingInstance;
				}
				private Device device;
			}

			public class StatusListener : Proxy.Listener
			{
				public virtual void occurred(Proxy.Message m)
				{
					// The message content is not read; listeners are told only which printer
					// changed.
					this.device.printerManager().statusChange(this.device);
				}
				public StatusListener(Device enclosingInstance)
				{
					this.device = enclosingInstance;
				}
				private Device device;
			}
		}
	}
	/// <summary>
	/// Base class of print job queues.
	/// </summary>
	public abstract class Queue : lornevia.data.model.Context
	{
		//Logging instance
		private static readonly Logger logger = lornevia.util.Logger.getLogger(java.lang.Class.FromType(typeof(Queue)));

		//operations code
		public abstract System.String submit (DataSet[] sheets, DataSet[] sheetOptions, DataSet jobOptions);

		public abstract DataSet startNext ();

		public abstract void  rollback (System.String cookie, System.String reason);

		public abstract void  commit (System.String cookie);

		public abstract void  cancel (System.String cookie);

		public abstract int size ();

		public abstract System.String[] getRunningJobs ();


		private lornevia.util.EventMulticaster multicaster = null;

		public sealed class Status : lornevia.util.IntEnum
		{
			public static readonly Status UNKNOWN = new Status("UNKNOWN", 0);
			public static readonly Status PENDING = new Status("PENDING", 1);
			public static readonly Status PRINTING = new Status("PRINTING", 2);
			public static readonly Status SHEET_COMPLETED = new Status("SHEET_COMPLETED", 3);
			public static readonly Status COMPLETED = new Status("COMPLETED", 4);
			public static readonly Status FAILED = new Status("FAILED", 5);
			public static readonly Status CANCELLED = new Status("CANCELLED", 6);
			/// <summary>
			/// parse looks names up in this table, so a new Status value is found by parse only
			/// once it is added here.
			/// </summary>
			private static readonly lornevia.util.IntEnum[] enums = new lornevia.util.IntEnum[] { UNKNOWN, PENDING, PRINTING, SHEET_COMPLETED, COMPLETED, FAILED, CANCELLED };

			public Status(System.String name, int value) : base(name, value)
			{
			}

			public static Status parse(System.String format)
			{
				return (Status) lornevia.util.IntEnum.parse(enums, format);
			}
		}

		/// <summary>  Defines the Listener interface, which must be implemented by components
		/// interested in queue events.
		/// </summary>
		public interface Listener:java.util.EventListener
		{
			void  occurred (Queue sender, System.String jobCookie, Status status);
		}
			
		//Resource manipulation variables
		private static readonly lornevia.util.LocaleResourceManager[] lrm = new lornevia.util.LocaleResourceManager[1];
		private const System.String resourceFileBaseName = "lornevia.imaging.hardcopy.resources.HardCopyResource";
		
		/*
		* Pre-declaring LRM crashes the Java link step as it is not fully initialised
		*/
		private static lornevia.util.LocaleResourceManager getLrmInstance()
		{
			// Checked twice: the outer test avoids taking the lock once the manager is bound, and
			// the inner test stops two threads from both binding it.
			if (null == lrm[0])
			{
				lock(lrm)
				{
					if (null == lrm[0]) 
					{
						// Bound on first use instead of at type load, because early initialisation
						// fails while the Java runtime is still starting.
						lrm[0] = (lornevia.util.LocaleResourceManager) lornevia.core.ContextBroker.bindToObject("#LocaleResourceManager");
					}
				}
			}
			return lrm[0];
		}

		/*
		* return the appropriate resource for the current locale. Note that the base bundle name and key for the resource
		* to be retrieved should be of the enclosing class to permit i18n changes.
		*/
		private static System.String getStringResource(System.String key)
		{
			// Strings are looked up through the Queue type and fixed base name, so subclasses
			// share one resource bundle.
			return getLrmInstance().getStringResource(java.lang.Class.FromType(typeof(Queue)), resourceFileBaseName, key);
		}

		/// <summary>
		/// listen to Queue events
		/// </summary>
		public virtual void addListener(Listener listener)
		{
			if (listener == null)
			{
				return ;
			}
			
			if (multicaster == null)
			{
				multicaster = new lornevia.util.EventMulticaster();
			}

			multicaster.add(listener);
		}


		/// <summary>
		/// Tells the listeners that a job changed its status.
		/// </summary>
		protected virtual void fire(System.String jobCookie, Status status)
		{
			if (multicaster == null)
			{
				return ;
			}
			foreach (Listener listener in multicaster.invocations())
			{
				listener.occurred(this, jobCookie, status);
			}
		}

		/// <summary>
		/// Remove a listener from Queue events
		/// </summary>
		public virtual void removeListener(Listener listener)
		{
			// A null listener or an absent multicaster means there is nothing to remove.
			if (multicaster == null || listener == null)
			{
				return ;
			}
			
			multicaster.remove(listener);

			// Releasing an empty multicaster keeps null as the sign that no listener is
			// registered.
			if (multicaster.isEmpty())
				multicaster = null;
		}
	}
}
