/*
 * Keeps DICOM storage volumes under size limits set by a Policy. The constructor starts a
 * DbsMaster worker thread and connects to a database on localhost at the given port. It then
 * resolves tables and attribute definitions and gives each schema volume a DataSizeCalculator
 * holding a CleanupTrigger and the policy's high watermark. startCleaning() queues one DeleteJob
 * on the worker thread and sets running; the job deletes studies until the summed volume size
 * reaches the low watermark, then clears running under the same lock. This allows only one cleanup
 * to be pending or active at a time, and shutdown() stops and joins the worker thread.
 */
using System;
using System.ComponentModel;
using com.ms.vjsharp.cor;
using com.ms.vjsharp.lang;
using com.ms.vjsharp.util;
using java.io;
using java.lang;
using java.text;
using java.util;
using lornevia.core;
using lornevia.data;
using lornevia.data.model;
using lornevia.data.dicom;
using lornevia.toolkit;
using lornevia.toolkit.database;
using lornevia.util;
using Logger=lornevia.util.Logger;

namespace lornevia.data.dbs
{
	public class DbsMonitor
	{
		#region Nested Types
		[InnerAttribute][JavaFlags(0x20)][JavaInterfaces("1;lornevia/data/DataSourceNavigator+ErrorHandler;")]
		public class LoggingErrorHandler : DataSourceNavigator.ErrorHandler
		{
			/// <summary>
			/// Logs the error and returns false, reporting it as not handled.
			/// </summary>
			public virtual bool handle(java.lang.Exception e)
			{
				monitor.logger.error(e);
				bool handled = false;
				
				return handled;
			}
			[EditorBrowsable(EditorBrowsableState.Never)][JavaFlags(0x8002)]
			private DbsMonitor monitor;
			public LoggingErrorHandler(DbsMonitor monitor) : base()
			{
				this.monitor = monitor;
				if(null == monitor)
				{
					ObjectImpl.getClass(monitor);
				}
			}
			[JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")][JavaFlags(0x408005)]
			public virtual object MemberwiseClone()
			{
				ObjectImpl.clone(this);
				return base.MemberwiseClone();
			}
			[JavaFlags(0x408001)]
			public override string ToString()
			{
				return ObjectImpl.jloToString(this);
			}
		}
		#endregion
		#region Nested Types
		[InnerAttribute][JavaInterfaces("1;java/util/Comparator;")][JavaFlags(0x20)]
		public class StudyComparator : Comparator
		{
			public virtual int compare(object o1, object o2)
			{
				// Casts both elements to DbsNavigator and orders them by the policy's compareNodes
				// on their data nodes; any other element type fails the cast.
				int result = monitor.policy.compareNodes((DataNode) ((DbsNavigator) o1).dataEntity(), (DataNode) ((DbsNavigator) o2).dataEntity());
				
				return result;
			}
			[JavaFlags(0x8002)][EditorBrowsable(EditorBrowsableState.Never)]
			private DbsMonitor monitor;
			public StudyComparator(DbsMonitor monitor) : base()
			{
				this.monitor = monitor;
				if(null == monitor)
				{
					ObjectImpl.getClass(monitor);
				}
			}
			[JavaFlags(0x408005)][JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
			public virtual object MemberwiseClone()
			{
				ObjectImpl.clone(this);
				return base.MemberwiseClone();
			}
			[JavaFlags(0x408001)]
			public override string ToString()
			{
				return ObjectImpl.jloToString(this);
			}
		}
		#endregion
		#region Nested Types
		[InnerAttribute][JavaInterfaces("1;java/lang/Runnable;")][JavaFlags(0x20)]
		public class CleanupTrigger : Runnable
		{
			[EditorBrowsable(EditorBrowsableState.Never)][JavaFlags(0x8002)]
			private DbsMonitor monitor;
			public virtual void run()
			{
				// While a cleanup is already pending or running, startCleaning() returns false and
				// no second job is queued.
				monitor.startCleaning();
			}
			public CleanupTrigger(DbsMonitor monitor) : base()
			{
				this.monitor = monitor;
				if(null == monitor)
				{
					ObjectImpl.getClass(monitor);
				}
			}
			[JavaFlags(0x408005)][JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
			public virtual object MemberwiseClone()
			{
				ObjectImpl.clone(this);
				return base.MemberwiseClone();
			}
			[JavaFlags(0x408001)]
			public override string ToString()
			{
				return ObjectImpl.jloToString(this);
			}
		}
		#endregion
		#region Nested Types
		[InnerAttribute][JavaFlags(0x22)][JavaInterfaces("1;java/lang/Runnable;")]
		private class DeleteJob : Runnable
		{
			[EditorBrowsable(EditorBrowsableState.Never)][JavaFlags(0x8002)]
			private DbsMonitor monitor;
			[JavaFlags(0x2)]
			public DeleteJob(DbsMonitor monitor) : base()
			{
				this.monitor = monitor;
				if(null == monitor)
				{
					ObjectImpl.getClass(monitor);
				}
			}
			/// <summary>
			/// Deletes the studies the policy selects, in the policy's order, until the volumes
			/// fall below the low watermark. Locked studies and studies loaded within the policy's
			/// last days are kept; each deletion is confirmed by the policy and audited.
			/// </summary>
			public virtual void run()
			{
				try
				{
					// Nothing to do when total is already at or below the low watermark, e.g. a
					// total of 800 against a low watermark of 1000.
					long low = monitor.policy.getLowWatermark();
					long total = monitor.calcAllVolumesSize();
					if (total <= low)
					{
						return;
					}
					// A new navigator over the dicom infoset picks candidates by the policy's
					// XPath; a null selection is treated as an empty list.
					DataCluster cluster = new DataCluster(new DcmSchema(monitor.infospace.getInfosetByPrefix("dicom")));
					DbsNavigator navy = new DbsNavigator(cluster, new LoggingErrorHandler(monitor), monitor.connection);
					java.util.List selection = navy.select(monitor.policy.getXpathForDeletion());
					ArrayList studies = (selection == null) ? new ArrayList() : new ArrayList(selection);
					Collections.sort(studies, new StudyComparator(monitor));
					// startTime is the seconds count at 1970-01-01, so now is seconds since that
					// date on the local clock; keep turns days into seconds, e.g. 7 days gives
					// 604800.
					long now = monitor.getSystemCurrentTime() - startTime;
					long keep = monitor.policy.getLastDays() * 86400L;
					// Stops once the remeasured total reaches the low watermark, so later studies
					// in the sorted list are left in place.
					for (Iterator i = studies.iterator(); i.hasNext() && total > low; )
					{
						DataNode study = (DataNode) ((DbsNavigator) i.next()).dataEntity();
						// Studies without a study UID (tag 0x0020000D) are skipped.
						string uid = study.getStringAt(0x0020000D, 0, null);
						if (uid == null)
						{
							continue;
						}
						// Single quotes in the UID are doubled for the select expression, e.g. a'b
						// becomes a''b; a study with no matching row is skipped.
						SelectCommand.Result rs = new SelectCommand(monitor.studyTable).select("dicom:studyInstanceUid='" + uid.Replace("'", "''") + "'");
						monitor.sync(rs);
						if (!(rs.state() is Iterator) || !((Iterator) rs.state()).hasNext())
						{
							continue;
						}
						Record record = (Record) ((Iterator) rs.state()).next();
						// One retrieve fetches the keys deleteStudy needs, the lock flag and the
						// load time.
						RetrieveCommand.Result values = new RetrieveCommand(monitor.studyTable).add(monitor.dadSid).add(monitor.dadPid).add(monitor.dadLocked).add(studyLoadTime).retrieve(record);
						monitor.sync(values);
						DataAttribute locked = values.get(monitor.dadLocked);
						// A study counts as locked when the flag exists, has a value and that
						// value is not "0".
						if (locked != null && locked.size() > 0 && !"0".Equals(locked.getAt(0).ToString()))
						{
							continue;
						}
						DataAttribute loaded = values.get(monitor.infospace.getAttributeDefinition(studyLoadTime));
						// Applies only when lastDays is above zero: with keep 604800 and a load
						// 259200 seconds ago, the study stays. A load time that is not a number
						// throws and ends this run through the catch below.
						if (keep > 0 && loaded != null && loaded.size() > 0 && now - Long.parseLong(loaded.getAt(0).ToString()) < keep)
						{
							continue;
						}
						if (!monitor.policy.confirmDeletion(study))
						{
							continue;
						}
						// The study is deleted, audited with the parent node's patient name when
						// there is a parent, and then the total is measured again.
						monitor.deleteStudy(record, values.get(monitor.dadSid), values.get(monitor.dadPid));
						monitor.logger.info(new DbsLogMessage("DbsMonitor", DbsLogMessage.ID.SomeAudit, new string[]{"#Action", DbsLogMessage.AuditActions.Delete, "#PatientName", study.getParent() == null ? null : study.getParent().getStringAt(0x00100010, 0, null), "#StudyUid", uid}));
						total = monitor.calcAllVolumesSize();
					}
				}
				catch (System.Exception e)
				{
					// Any failure ends this run; the remaining studies wait for the next trigger.
					monitor.logger.error(e);
				}
				finally
				{
					// Locks the same object that the synchronized startCleaning() uses, so no new
					// job can be queued until this one has finished.
					lock (monitor)
					{
						monitor.running = false;
					}
				}
			}
			[JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")][JavaFlags(0x408005)]
			public virtual object MemberwiseClone()
			{
				ObjectImpl.clone(this);
				return base.MemberwiseClone();
			}
			[JavaFlags(0x408001)]
			public override string ToString()
			{
				return ObjectImpl.jloToString(this);
			}
		}
		#endregion
		#region Nested Types
		/// <summary>
		/// Supplies every limit and choice DeleteJob and initVolumes use. The high watermark goes
		/// to each DataSizeCalculator and the low watermark ends deletion; getLastDays protects
		/// recent studies, getXpathForDeletion picks candidates, compareNodes orders them and
		/// confirmDeletion can refuse each one.
		/// </summary>
		[JavaInterface][JavaFlags(0x609)]
		public interface Policy
		{
			long getLowWatermark();

			long getHighWatermark();

			string getXpathForDeletion();

			int getLastDays();

			long getDbMaxSizeInMB();

			bool confirmDeletion(DataNode studyNode);

			int compareNodes(DataNode studyNode1, DataNode studyNode2);
		}
		#endregion
		private DatabaseConnection connection;
		/// <summary>
		/// Static, so it is shared by all DbsMonitor instances; each constructor assigns a newly
		/// started DbsMaster to it.
		/// </summary>
		private static DbsMaster master;
		private string root;
		private int wakeupInterval = 0;
		/// <summary>
		/// The constructor passes these same tags in decimal, e.g. 2162704 equals tagSid
		/// (0x210010).
		/// </summary>
		private const int tagSid = 0x210010;
		private const int tagPid = 0x210020;
		private const int tagPatPid = 0x110010;
		private const int tagSeriesid = 0x310010;
		private const int tagImgSeriesid = 0x290002;
		private const int tagFileid = 0x651340;
		private const int tagVolumeid = 0x041130;
		private const int tagVolumePath = 0x041131;
		private const int tagLocked = 0x651020;
		/// <summary>
		/// Resolved once in the constructor and reused by every query.
		/// </summary>
		private readonly AttributeDefinition dadSid;
		private readonly AttributeDefinition dadPid;
		private readonly AttributeDefinition dadPatPid;
		private readonly AttributeDefinition dadSeriesid;
		private readonly AttributeDefinition dadImgSeriesid;
		private readonly AttributeDefinition dadFileid;
		private readonly AttributeDefinition dadVolumeid;
		private readonly AttributeDefinition dadVolumePath;
		private readonly AttributeDefinition dadLocked;
		private Infospace infospace = ContextBroker.infospace();
		private Logger logger;
		private Schema schema;
		[JavaFlags(0x0)]
		public Schema.Table studyTable;
		[JavaFlags(0x0)]
		public Schema.Table patientTable;
		[JavaFlags(0x0)]
		public Schema.Table seriesTable;
		[JavaFlags(0x0)]
		public Schema.Table imageTable;
		[JavaFlags(0x0)]
		public Schema.Table p10VolumeInfoTable;
		private DbsMonitor.Policy policy;
		/// <summary>
		/// Seconds from the DateTime origin to 1970-01-01, that is 62135596800.
		/// </summary>
		private static readonly long startTime = getSystemStartTime();
		/// <summary>
		/// Attribute tag of the study load time read in DeleteJob; 6627456 is 0x652080.
		/// </summary>
		private const int studyLoadTime = 6627456;
		/// <summary>
		/// One-element array that serves as both the lazily filled slot and the lock for
		/// getLrmInstance().
		/// </summary>
		private static LocaleResourceManager[] lrm = {null};
		private static Class klass = Class.FromType(typeof (DbsMonitor));
		private static string fileBase = "Dbs.Monitor.resources";
		/// <summary>
		/// True from startCleaning() until the queued DeleteJob finishes.
		/// </summary>
		private bool running;
		/// <summary>
		/// Maps volume id to directory; filled by initVolumes() and used by deleteStudy() to locate
		/// files.
		/// </summary>
		private HashMap volumes;
		/// <summary>
		/// One DataSizeCalculator per volume; calcAllVolumesSize() sums their sizes.
		/// </summary>
		private HashSet calculators;
		private static string getStringResource(string key)
		{
			string resource = getLrmInstance().getStringResource(klass, fileBase, key);
			
			return resource;
		}

		private static LocaleResourceManager getLrmInstance()
		{
			object bound;
			LocaleResourceManager instance;
			object lockObject;
			// Double-checked: the unlocked read skips the lock once bound, and the second read
			// under the lock keeps two threads from both binding.
			instance = lrm[0];
			
			if (null == instance)
			{
				lockObject=lrm;
				System.Threading.Monitor.Enter(lockObject);
				try
				{
					instance = lrm[0];
					
					if (null == instance)
					{
						bound = ContextBroker.bindToObject("#LocaleResourceManager");
						lrm[0] = (LocaleResourceManager)bound;
					}
				}
				finally
				{
					System.Threading.Monitor.Exit(lockObject);
				}
			}
			return lrm[0];
		}

		private static long getSystemStartTime()
		{
			// DateTime ticks count 100 ns units from 0001-01-01, so dividing by 10000000 gives
			// seconds.
			System.DateTime epoch = new System.DateTime(1970, 1, 1);
			long ticks = epoch.Ticks;
			
			return ticks / 10000000L;
		}

		private long getSystemCurrentTime()
		{
			// Local time, on the same seconds scale as getSystemStartTime().
			long ticks = System.DateTime.Now.Ticks;
			
			return ticks / 10000000L;
		}

		public virtual void setWakeupInterval(int wakeupInterval)
		{
			this.wakeupInterval = wakeupInterval;
		}

		public DbsMonitor(string root, string port, DbsMonitor.Policy policy, int priority) : base()
		{
			logger = Logger.getLogger(ObjectImpl.getClass(this));
			running = false;
			volumes = new HashMap();
			calculators = new HashSet();
			this.root = root;
			this.policy = policy;
			master = new DbsMaster();
			// The worker is started with the caller's priority before it is handed to the
			// connection and to the size calculators.
			master.start(priority);
			Reader reader = null;
			connection = new DatabaseConnection(new StringBuffer().append("localhost:").append(port).ToString(), master, root, reader);
			connection.setAutoshutdown(false, 0);
			schema = connection.schema;
			studyTable = connection.schema.table("Study");
			patientTable = connection.schema.table("Patient");
			seriesTable = connection.schema.table("Series");
			imageTable = connection.schema.table("Image");
			p10VolumeInfoTable = connection.schema.table("P10VolumeInfo");
			// The same values as the tag constants above, in decimal; the volume id comes from
			// Dicom.filesetID instead of tagVolumeid.
			dadSid = infospace.getAttributeDefinition(2162704);
			dadPid = infospace.getAttributeDefinition(2162720);
			dadPatPid = infospace.getAttributeDefinition(1114128);
			dadSeriesid = infospace.getAttributeDefinition(3211280);
			dadImgSeriesid = infospace.getAttributeDefinition(2686978);
			dadFileid = infospace.getAttributeDefinition(6624064);
			dadVolumeid = infospace.getAttributeDefinition(Dicom.filesetID);
			dadVolumePath = infospace.getAttributeDefinition(266545);
			dadLocked = infospace.getAttributeDefinition(6623264);
			// Runs last because it needs schema, master and policy.
			initVolumes();
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
		public virtual bool startCleaning()
		{
			bool started;
			DbsLogMessage message;
			// Returns false without queueing while a cleanup is pending or running.
			if (running)
			{
				started = false;
			}
			else
			{
				message = new DbsLogMessage("DbsMonitor", DbsLogMessage.ID.SomeAudit, new string[]{"#Action", DbsLogMessage.AuditActions.Clean});
				logger.info(message);
				// running is set in the same locked block, so two triggers arriving together
				// cannot both queue a job.
				master.queue(new DeleteJob(this));
				running = true;
				started = true;
			}
			return started;
		}

		/// <summary>
		/// Removes a study's instances (with their files), its series and the study; the patient
		/// goes too when no other study refers to it. All in one update transaction.
		/// </summary>
		private void deleteStudy(Record study, DataAttribute sid, DataAttribute pid)
		{
			// Every select and retrieve below is awaited with sync() before its state() is read.
			Transaction transaction = connection.beginTransaction(Transaction.Type.UPDATE);
			try
			{
				// The study's series are found as children through sid.
				SelectCommand.Result series = new SelectCommand(studyTable).selectChildren(sid, seriesTable);
				sync(series);
				for (Iterator s = (Iterator) series.state(); s.hasNext(); )
				{
					Record seriesRecord = (Record) s.next();
					RetrieveCommand.Result seriesValues = new RetrieveCommand(seriesTable).add(dadSeriesid).retrieve(seriesRecord);
					sync(seriesValues);
					DataAttribute serid = seriesValues.get(dadSeriesid);
					// The series id is copied into an image-series attribute to find the
					// instances; a series without one is deleted with no instance lookup.
					if (serid != null && serid.size() > 0)
					{
						IntAttribute imgSerid = (IntAttribute) infospace.createDataAttribute(dadImgSeriesid);
						imgSerid.add(((IntAttribute) serid).get(0));
						SelectCommand.Result sops = selectSop(imgSerid);
						if (sops != null)
						{
							for (Iterator i = (Iterator) sops.state(); i.hasNext(); )
							{
								Record sop = (Record) i.next();
								RetrieveCommand.Result files = new RetrieveCommand(sops.table).add(dadFileid).add(dadVolumeid).retrieve(sop);
								sync(files);
								DataAttribute fileId = files.get(dadFileid);
								DataAttribute volumeId = files.get(dadVolumeid);
								if (fileId != null && fileId.size() > 0 && volumeId != null && volumeId.size() > 0)
								{
									// Files are removed from disk as each instance is visited,
									// before commit; if the volume id is unknown the file stays,
									// but the record is still deleted.
									File directory = (File) volumes.get(volumeId.getAt(0).ToString());
									if (directory != null)
									{
										new File(directory, fileId.getAt(0).ToString()).delete();
									}
								}
								sop.delete();
							}
						}
					}
					seriesRecord.delete();
				}
				study.delete();
				// Checked after the study delete; the patient records are deleted only when no
				// study with this pid is found.
				if (pid != null && pid.size() > 0)
				{
					SelectCommand.Result others = new SelectCommand(studyTable).select(pid);
					sync(others);
					if (!((Iterator) others.state()).hasNext())
					{
						IntAttribute patPid = (IntAttribute) infospace.createDataAttribute(dadPatPid);
						patPid.add(((IntAttribute) pid).get(0));
						SelectCommand.Result patients = new SelectCommand(patientTable).select(patPid);
						sync(patients);
						for (Iterator p = (Iterator) patients.state(); p.hasNext(); )
						{
							((Record) p.next()).delete();
						}
					}
				}
				transaction.commit();
			}
			catch (System.Exception e)
			{
				// Aborts, then rethrows to DeleteJob, which logs it.
				transaction.abort();
				throw e;
			}
		}

		private long mbToBytes(double valueInMB)
		{
			// e.g. 1.5 MB times 1048576 gives 1572864 bytes; the product is rounded to the nearest
			// long.
			long rounded = java.lang.Math.round((valueInMB * 1048576L));
			long bytes = rounded;
			
			return bytes;
		}

		[JavaFlags(0x0)]
		public virtual void sync(AsyncResult reply)
		{
			// Blocks until the reply completes, passing 30000 as the wait limit; every query in
			// this class calls it before reading state().
			connection.wait(reply, 30000, false);
		}

		private SelectCommand.Result selectSop(IntAttribute imgSeridAttr)
		{
			string[] tableNames;
			string tabname;
			Schema.Table table;
			SelectCommand.Result rslt;
			// Tables are tried in this order, and missing ones are skipped. The first with a
			// matching row wins: if Image has none but StructReport does, its result is returned
			// and Waveform is not queried. Returns null when none match.
			tableNames = new string[]{"Image", "Gspss", "StructReport", "Waveform"};
			
			for (int i = 0; i < tableNames.Length; i++)
			{
				tabname = tableNames[i];
				table = schema.table(tabname);
				if (null == table)
				{
					continue;
				}
				rslt = new SelectCommand(table).select(imgSeridAttr);
				sync(rslt);
				if (((Iterator) rslt.state()).hasNext())
				{
					return rslt;
				}
			}
			return null;
		}

		private void initVolumes()
		{
			Iterator it = schema.getVolumes().iterator();
			
			while (it.hasNext())
			{
				Schema.Volume volume = (Schema.Volume) it.next();
				File directory = new File(volume.path());
				volumes.put(volume.id(), directory);
				// Each calculator runs on the shared master and gets its own CleanupTrigger with
				// the policy's high watermark.
				DataSizeCalculator calculator = new DataSizeCalculator(master, directory);
				calculator.setCleanupTask(new CleanupTrigger(this), policy.getHighWatermark());
				calculators.add(calculator);
			}
		}

		private long calcAllVolumesSize()
		{
			// Sum over all volumes, 0 when the schema has none; DeleteJob calls it before and
			// after each deletion.
			long total = 0L;
			Iterator it = calculators.iterator();
			
			while (it.hasNext())
			{
				DataSizeCalculator calculator = (DataSizeCalculator) it.next();
				total += calculator.calcSize();
			}
			return total;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
		public virtual void shutdown()
		{
			// Stops the worker, then joins it, so the call normally returns only after queued jobs
			// have run; an interrupt while waiting is ignored.
			master.stop();
			try
			{
				master.join();
			}
			catch (InterruptedException)
			{
			}
		}

		[JavaFlags(0x408005)]
		[JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
		public virtual object MemberwiseClone()
		{
			ObjectImpl.clone(this);
			return base.MemberwiseClone();
		}

		[JavaFlags(0x408001)]
		public override string ToString()
		{
			return ObjectImpl.jloToString(this);
		}
	}
}
