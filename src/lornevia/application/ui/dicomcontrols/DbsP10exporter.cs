/*
 * Queues export jobs for patient, study, series and media-burn requests, and hands each one to a
 * DbsMaster that runs an ExportRunnable in the background. The job list is an ArrayList shared
 * between callers and the worker, and every access to it is locked on the list itself. An
 * ExportHandler receives each exported file, records it in a DICOMDIR writer and picks a unique
 * eight-character file name under a DICOM folder. Burning goes through static CDBurnerProxy calls,
 * which initASPI sets up lazily, and BurnLogger copies burner messages into statusText. No job can
 * be queued until the database connection field is set, and abort clears pending work, cancels
 * burning and stops the master.
 */
namespace lornevia.application.ui.dicomcontrols
{
	using System;
	using System.Runtime.CompilerServices;
	using java.util;
	using com.ms.vjsharp.lang;
	using com.ms.vjsharp.cor;
	
	/// <summary> Thread based DICOM P10 file exporter.
	/// Allows high-performace exports of patient, study, series,
	/// or all records from a given DICOM Part 10 Media Storage file.
	/// More than one exportation job can be queued,
	/// and all queued jobs will be exported by the single background
	/// thread in order: FIFO.
	/// 
	/// Usage:
	/// This method adds a patient export job to the queue
	/// exporter.exportPatient(pid, destinationPath);
	/// </summary>
	public partial class DbsP10exporter
	{
		/// <summary>
		/// Sets the default state; the constructor calls it before the logger exists, so nothing
		/// here may log. Burning defaults to eject and verify on, no erase, label "DICOM" and an
		/// empty status.
		/// </summary>
		private void  InitBlock()
		{
			exportQueue = new ArrayList();
			master = new lornevia.data.dbs.DbsMaster();
			abortExport = false;
			burnTempDir = "C:\\Windows\\Temp";
			extraFilesToBurn = null;
			bEraseRewritable = false;
			bEject = true;
			bVerify = true;
			medialabel = "DICOM";
			statusText = "";
			conflictListener = null;
		}
		
		private lornevia.toolkit.database.DatabaseConnection connection;
		/// <summary>
		/// Returns the last status message, which burnMedia, initASPI and BurnLogger overwrite as
		/// work progresses, so it reflects only the most recent step.
		/// </summary>
		public virtual System.String getStatusText()
		{
			return statusText;
		}
		
		
		//------------------------------------------------------------------------
		//  CD Exporter Properties - CD Burning
		//------------------------------------------------------------------------
		private const System.String libName = "CDBurnerProxy";
		
		/// <summary>
		/// Pending ExportJob objects, locked on the list itself by asyncExport, abort and
		/// getNumQueueItems.
		/// </summary>
		private ArrayList exportQueue;
		private lornevia.data.dbs.DbsMaster master;
		/// <summary>
		/// Set by abort and reset by each export or burn request; ExportHandler.isAborted reports
		/// this flag to the exporter.
		/// </summary>
		private bool abortExport;
		
		private readonly lornevia.application.core.interfaces.Logger logger;
		
		private static int dbConnTimeout;
		private static int mediaWriteTimeout;
		
		//------------------------------------------------------------------------
		//  CD Exporter Members
		//------------------------------------------------------------------------
		private static lornevia.util.cdr.CDBurnerProxy burner;
		private static System.String burnerLib;
		private System.String burnTempDir;
		private System.String extraFilesToBurn;
		private bool bEraseRewritable;
		private bool bEject;
		private bool bVerify;
		private System.String medialabel;
		private System.String statusText;
		private lornevia.data.dicom.DcmDirWriter.ConflictListener conflictListener;
		
		/// <summary>
		/// One-element array whose slot getLrmInstance fills lazily; the array object also serves
		/// as the lock for that initialisation.
		/// </summary>
		private static lornevia.util.LocaleResourceManager[] lrm = new lornevia.util.LocaleResourceManager[1];
		/// <summary>
		/// klass and fileBase are the class and resource base name that getStringResource passes on
		/// every lookup.
		/// </summary>
		private static java.lang.Class klass = java.lang.Class.FromType(typeof(DbsP10exporter));
		private static System.String fileBase = "lornevia.application.ui.dicomcontrols.DicomControlsResource";
		private BurnLogger burnlogger;
		
		public virtual void  setExtraFilesToBurn(System.String directoryPath)
		{
			extraFilesToBurn = directoryPath;
		}
		
		public virtual void  setConflictListener(lornevia.data.dicom.DcmDirWriter.ConflictListener conflictListener)
		{
			this.conflictListener = conflictListener;
		}
		
		public virtual void  setEraseRewritable(bool erase)
		{
			bEraseRewritable = erase;
		}
		
		public virtual void  setEjectMedia(bool eject)
		{
			bEject = eject;
		}
		
		public virtual void  setVerifyMedia(bool verify)
		{
			bVerify = verify;
		}
		
		public virtual void  setTempFolder(System.String path)
		{
			burnTempDir = path;
		}
		
		/// <summary>
		/// Calls loadNativeLibrary before the static proxy call, then maps the integer drive type
		/// through Win32DriveType.fromInt.
		/// </summary>
		public static lornevia.util.cdr.Win32DriveType getDriveType(System.String rootPath)
		{
			loadNativeLibrary();
			int type = lornevia.util.cdr.CDBurnerProxy.getDriveType(rootPath);
			return lornevia.util.cdr.Win32DriveType.fromInt(type);
		}
		
		public virtual void  setMediaLabel(System.String medialabel)
		{
			this.medialabel = medialabel;
		}
		
		//------------------------------------------------------------------------
		
		public static void  setBurnerLibName(System.String newLib)
		{
			// If the given name exists as a file it is used as is; otherwise it is treated as a
			// file name inside the toolkit folder of CDBurnerProxy, e.g. "burn.dll" becomes
			// toolkitPath + "\burn.dll".
			java.io.File f = new java.io.File(newLib);
			if (f.exists())
			{
				burnerLib = newLib;
			}
			else
			{
				burnerLib = lornevia.util.Platform.getToolkitPath(java.lang.Class.FromType(typeof(lornevia.util.cdr.CDBurnerProxy))) + "\\" + newLib;
			}
		}
		
		private static lornevia.util.LocaleResourceManager getLrmInstance()
		{
			// Double-checked initialisation: the unlocked test skips locking once the manager is
			// bound, and the second test inside the lock stops two threads from both binding it.
			if (lrm[0] == null)
			{
				System.Threading.Monitor.Enter(lrm);
				try
				{
					if (lrm[0] == null)
					{
						lrm[0] = (lornevia.util.LocaleResourceManager) lornevia.core.ContextBroker.bindToObject("#LocaleResourceManager");
					}
				}
				finally
				{
					System.Threading.Monitor.Exit(lrm);
				}
			}
			
			return lrm[0];
		}
		
		//------------------------------------------------------------------------
		
		private static System.String getStringResource(System.String key)
		{
			return getLrmInstance().getStringResource(klass, fileBase, key);
		}
		
		/// <summary> Create a DBS P10 Exporter, it can be shared by serveral applications.</summary>
		public DbsP10exporter()
		{
			InitBlock();
			// The readonly logger is assigned here rather than in InitBlock because readonly
			// fields can only be set in a constructor.
			logger = lornevia.application.core.utilities.Log.getLogger(this);
			logger.info("DbsP10exporter instanation started.");
			logger.info("DbsP10exporter instantiation completed.");
		}
		
		/// <summary> Exports the DICOM-stored patient records as a specified path hierarchy.</summary>
		/// <param name="qualification">the patient qualification.
		/// </param>
		/// <param name="path">the destination folder for export.
		/// </param>
		public virtual void  exportPatient(System.String qualification, System.String path)
		{
			// Clears any earlier abort so the new job is not cancelled at once; the same reset
			// happens in exportStudy, exportSeries and burn.
			abortExport = false;
			ExportJob job = new ExportJob(this, ExportType.PATIENT, qualification, path);
			asyncExport(job);
		}
		
		/// <summary> Exports the DICOM-stored study records as a specified path hierarchy.
		/// 
		/// </summary>
		/// <param name="studyInstanceUid">the unique identifier of the study to export.
		/// </param>
		/// <param name="path">the destination folder for export.
		/// </param>
		public virtual void  exportStudy(System.String studyInstanceUid, System.String path)
		{
			abortExport = false;
			ExportJob job = new ExportJob(this, ExportType.STUDY, studyInstanceUid, path);
			asyncExport(job);
		}
		
		/// <summary> Exports the DICOM-stored series records as a specified path hierarchy.
		/// 
		/// </summary>
		/// <param name="seriesInstanceUid">the unique identifier of the series to export.
		/// </param>
		/// <param name="path">the destination folder for export.
		/// </param>
		public virtual void  exportSeries(System.String seriesInstanceUid, System.String path)
		{
			abortExport = false;
			ExportJob job = new ExportJob(this, ExportType.SERIES, seriesInstanceUid, path);
			asyncExport(job);
		}
		
		public virtual void  burn(System.String sourcePath, System.String destPath)
		{
			abortExport = false;
			// The destination path travels in the job's record-ID slot and the source path in its
			// path slot.
			ExportJob job = new ExportJob(this, ExportType.BURN, destPath, sourcePath);
			asyncExport(job);
		}
		
		public virtual void  abort()
		{
			// The flag is set first so an export already running sees isAborted as true while the
			// queue is being cleared.
			abortExport = true;
			System.Threading.Monitor.Enter(exportQueue);
			try
			{
				exportQueue.clear();
			}
			finally
			{
				System.Threading.Monitor.Exit(exportQueue);
			}
			
			if (burner != null)
			{
				// The shared proxy object is used as the lock while the static abortBurning call
				// is made.
				System.Object burnerLock;
				burnerLock = burner;
				System.Threading.Monitor.Enter(burnerLock);
				try
				{
					lornevia.util.cdr.CDBurnerProxy.abortBurning();
				}
				finally
				{
					System.Threading.Monitor.Exit(burnerLock);
				}
			}
			
			// Stops the master after the queue is empty; the next asyncExport calls master.start
			// again.
			master.stop();
		}
		
		/// <summary>
		/// Counts jobs still waiting in the queue, read under the same lock that adders and abort
		/// use.
		/// </summary>
		public virtual int getNumQueueItems()
		{
			System.Threading.Monitor.Enter(exportQueue);
			try
			{
				return exportQueue.size();
			}
			finally
			{
				System.Threading.Monitor.Exit(exportQueue);
			}
		}
		
		public virtual bool eraseCD()
		{
			// Erasing needs the burner proxy started; on failure initASPI has already set
			// statusText and this returns false without touching the drive.
			if (!initASPI())
				return false;
			
			return lornevia.util.cdr.CDBurnerProxy.eraseCD();
		}
		
		/// <summary>
		/// Synchronized on this instance; creates the shared proxy once and, if startASPI fails,
		/// puts burner back to null so a later call tries again.
		/// </summary>
		[MethodImplAttribute(MethodImplOptions.Synchronized)]
		private bool initASPI()
		{
			if (burner == null)
			{
				loadNativeLibrary();
				burner = new lornevia.util.cdr.CDBurnerProxy();
				
				bool started = lornevia.util.cdr.CDBurnerProxy.startASPI(burnerLib);
				if (!started)
				{
					logger.error("Can't start ASPI for burning (" + burnerLib + ")");
					statusText = getStringResource("ErrorInitDrivers");
					burner = null;
					return false;
				}
				// The BurnLogger is created once per exporter and then registered with the proxy,
				// so progress and errors update this exporter's statusText.
				if (burnlogger == null)
				{
					burnlogger = new BurnLogger(this);
				}
				lornevia.util.cdr.CDBurnerProxy.initLogging(burnlogger);
			}
			return true;
		}
		
		/// <summary>
		/// Synchronized on the instance, like initASPI, so two burns from one exporter do not
		/// interleave.
		/// </summary>
		[MethodImplAttribute(MethodImplOptions.Synchronized)]
		private void  burnMedia(System.String rootFolder, System.String destFolder)
		{
			statusText = getStringResource("BurningMedia");
			if (!initASPI())
				return ;
			
			//set CD Label (disc name)
			lornevia.util.cdr.CDBurnerProxy.setDiscLabel(medialabel);
			
			//Check if media exists and it's empty
			if (!lornevia.util.cdr.CDBurnerProxy.isReady() || !isMediaEmpty(destFolder))
			{
				statusText = getStringResource("MediaIsNotWritable");
				logger.error("Burn operation fail:" + statusText);
			}
			else
			{
				// Passes the temp folder and the erase, eject and verify options set through the
				// setters; on failure the proxy's last error text is appended to the localized
				// "Error" string.
				bool burned = lornevia.util.cdr.CDBurnerProxy.burn(rootFolder, burnTempDir, bEraseRewritable, bEject, bVerify);
				
				if (!burned)
				{
					statusText = getStringResource("Error") + ": " + lornevia.util.cdr.CDBurnerProxy.getLastBurnError();
					logger.error("Burn operation fail:" + lornevia.util.cdr.CDBurnerProxy.getLastBurnError());
				}
				else
				{
					statusText = getStringResource("MediaBurnedSuccessfully");
				}
            }
        }

        /// <summary>
        /// Deletes everything inside the folder but leaves the folder itself; subfolders are
        /// emptied by recursion first so their own delete can succeed. Throws if the path does not
        /// exist or any entry cannot be deleted, leaving whatever was already removed gone.
        /// </summary>
        public static void deepCleanFilder(string path)
        {
            java.io.File d = new java.io.File(path);
            if (!d.exists())
            {
                throw new java.lang.IllegalArgumentException("Invalid Path:" + path);
            }
            System.String[] list = d.list();
            for (int i = 0; i < list.Length; ++i)
            {
                java.io.File entry = new java.io.File(d, list[i]);
                if (entry.isDirectory())
                {
                    deepCleanFilder(entry.getAbsolutePath());
                }
                if (!entry.delete())
                {
                    throw new java.lang.IllegalStateException("Can't delete:" + entry.getPath());
                }
            }
        }
		
		/// <summary>
		/// Copies the tree recursively, creating missing destination folders with mkdirs; a missing
		/// source throws with a localized message.
		/// </summary>
		private static void  copyFiles(System.String srcPath, System.String destPath)
		{
			java.io.File source = new java.io.File(srcPath);
			java.io.File dest = new java.io.File(destPath);
			
			if (!source.exists())
			{
				throw new java.lang.IllegalArgumentException(getStringResource("CopyFilesInvalidPath") + " " + srcPath);
			}
			
			if (!dest.exists())
			{
				dest.mkdirs();
			}
			System.String[] list = source.list();
			
			for (int i = 0; i < list.Length; ++i)
			{
				java.io.File entry = new java.io.File(source, list[i]);
				
				if (entry.isDirectory())
				{
					copyFiles(entry.getAbsolutePath(), dest.getAbsolutePath() + java.io.File.separator + entry.getName());
				}
				else
				{
					copyFile(entry.getAbsolutePath(), dest.getAbsolutePath() + java.io.File.separator + entry.getName());
				}
			}
		}
		
		/// <summary>
		/// Copies one file with a single channel transferFrom of the whole source size; both
		/// channels are closed in finally even when opening the second one fails.
		/// </summary>
		private static void  copyFile(System.String srcPath, System.String destPath)
		{
			java.nio.channels.FileChannel inChannel = null;
			java.nio.channels.FileChannel outChannel = null;
			
			try
			{
				inChannel = lornevia.util.Platform.Nio.Channels.getChannel(new java.io.FileInputStream(srcPath));
				outChannel = lornevia.util.Platform.Nio.Channels.getChannel(new java.io.FileOutputStream(destPath));
				outChannel.transferFrom(inChannel, 0, inChannel.size());
			}
			finally
			{
				if (inChannel != null)
					inChannel.close();
				if (outChannel != null)
					outChannel.close();
			}
		}
		
		/// <summary>
		/// Throws before anything is queued if no database connection is set; otherwise starts the
		/// master, adds the job under the queue lock and hands the master a new ExportRunnable.
		/// </summary>
		private void  asyncExport(ExportJob job)
		{
			if (connection == null)
			{
				throw new java.lang.IllegalStateException(getStringResource("DatabaseConnectionNotOpened"));
			}
			
			master.start();
			System.Threading.Monitor.Enter(exportQueue);
			try
			{
				exportQueue.add(job);
			}
			finally
			{
				System.Threading.Monitor.Exit(exportQueue);
			}
			
			master.queue(new ExportRunnable(this));
		}

        /// <summary>
        /// Calls ObjectImpl.clone(this) and then returns the shallow copy from
        /// Object.MemberwiseClone; the nested classes repeat this pattern.
        /// </summary>
        public virtual System.Object MemberwiseClone()
        {
            ObjectImpl.clone(this);
            return base.MemberwiseClone();
		}
		
		public override System.String ToString()
		{
			return ObjectImpl.jloToString(this);
		}
		
		/// <summary> Interface for specialized exported records access from a media.</summary>
		public class ExportHandler : lornevia.data.dbs.DbsExporter.Handler
		{
            /// <summary>
            /// DICOMDIR writer for the export target; commited adds each finished file to it and
            /// close closes it.
            /// </summary>
            public lornevia.data.dicom.DcmDirWriter dir;
			/// <summary>
			/// Offset added to instance numbers; grows by 1000 each time a generated file name is
			/// already taken, and is reset when a series starts.
			/// </summary>
			private int baseNumber;
			private DbsP10exporter enclosingInstance;
			
		public virtual void  close()
		{
                dir.close();
		}

        public ExportHandler(DbsP10exporter enclosingInstance, System.String path)
            : base()
        {
            this.enclosingInstance = enclosingInstance;
            baseNumber = 0;
            // The directory is written as "DICOMDIR" directly under the export path, with file
            // writing turned off and the exporter's conflict listener attached.
            System.String p = path + java.io.File.separator + "DICOMDIR";
            dir = new lornevia.data.dicom.DcmDirWriter(p);
            dir.setWriteFile(false);
            dir.setConflictListener(enclosingInstance.conflictListener);
		}
		
		public override void  committing(java.io.File file, System.String sopInstance, lornevia.data.DataTransformer writer)
		{
		}
		
		/// <summary>
		/// Each committed file is added to the DICOMDIR by its absolute path.
		/// </summary>
		public override void  commited(java.io.File file, System.String sopInstance)
		{
			dir.addImage(file.getAbsolutePath());
		}
		
		/// <summary>
		/// Builds an eight-character name from the parent's Modality (0008,0060), default "OT",
		/// padded with zeros, plus the Instance Number (0020,0013), default sopNumber + 1. Example:
		/// modality "CT" and instance 42 give "CT000000" and "42", so the name is "CT0000" + "42" =
		/// "CT000042". If that file exists, baseNumber becomes 1000 and the name is "CT001042".
		/// </summary>
		public override java.io.File file(lornevia.data.model.DataNode node, int sopNumber, java.io.File path)
		{
			if (sopNumber == 0)
			{
				baseNumber = 0; //SOP index is 0, new series
			}
			//building filename based on series modality
			System.String prefix = node.getParent().getStringAt(0x00080060, 0, "OT"); //modality
			//require min 8 chars in a filename
			System.String filename = prefix + "00000000".Substring(prefix.Length);
			java.io.File new_file;
			java.io.File dicom = new java.io.File(path, "DICOM");
			if (!dicom.exists())
			{
				dicom.mkdir();
			}
			System.Int32 number;
			System.String file_number;
			for (; ; )
			{
				number = node.getIntAt(0x00200013, 0, sopNumber + 1) + baseNumber;
				file_number = System.Convert.ToString(number);

                // Keeps at most the last six digits, so 1234567 becomes "234567" and the name is
                // "CT234567".
                if (file_number.Length > 6)
                {
                    file_number = file_number.Substring(file_number.Length - 6);
                }

                // Takes as many leading characters of the padded prefix as the digits leave room
                // for, so each name is eight characters long when the prefix has at most two
                // characters and the number has at least as many digits as the prefix has
                // characters short of eight.
                file_number = filename.Substring(0, 8 - file_number.Length) + file_number;

                new_file = new java.io.File(dicom, file_number);

                if (!new_file.exists())
                    break;

                baseNumber += 1000;
            }

            return new_file;
		}
		
		/// <summary>
		/// Logs the exception and returns true for every error.
		/// </summary>
		public override bool error(java.lang.Exception e)
		{
			enclosingInstance.logger.error(e);
			return true; //continue or not
		}
		
		public override bool isAborted()
		{
			return enclosingInstance.abortExport;
		}
		
		public new virtual System.Object MemberwiseClone()
		{
			ObjectImpl.clone(this);
			return base.MemberwiseClone();
		}
		
		public override System.String ToString()
		{
			return ObjectImpl.jloToString(this);
		}
	}

    /// <summary>
    /// Receives progress and error text from the burner proxy, writes it to its own logger and
    /// copies it into the exporter's statusText.
    /// </summary>
    private class BurnLogger : lornevia.util.cdr.CDWriterLog
    {
        private readonly lornevia.application.core.interfaces.Logger logger;
        private DbsP10exporter enclosingInstance;

        public BurnLogger(DbsP10exporter enclosingInstance)
        {
            this.enclosingInstance = enclosingInstance;
            logger = lornevia.application.core.utilities.Log.getLogger(this);
        }

        public virtual void logProgress(System.String logStr)
        {
            logger.info("CD Burner info:" + logStr);
            // Only the first line of a multi-line message becomes the status; a message that
            // starts with a newline (index 0) is kept whole.
            int ln = logStr.IndexOf('\n');
            if (ln > 0)
                logStr = logStr.Substring(0, ln);
            enclosingInstance.statusText = logStr;
        }

        public virtual void logError(System.String logStr)
        {
            logger.error("CD Burner Error:" + logStr);
            enclosingInstance.statusText = logStr;
        }

        public virtual System.Object MemberwiseClone()
        {
            ObjectImpl.clone(this);
            return base.MemberwiseClone();
        }

        public override System.String ToString()
        {
            return ObjectImpl.jloToString(this);
        }
    }

    /// <summary>
    /// Fixed set of four job kinds with a private constructor, so jobs are compared by instance;
    /// ToString returns the readable name.
    /// </summary>
    private class ExportType
    {
        public static readonly ExportType PATIENT = new ExportType("Record Exporter Type: Patient");
        public static readonly ExportType STUDY = new ExportType("Record Exporter Type: Examination");
        public static readonly ExportType SERIES = new ExportType("Record Exporter Type: Series");
        public static readonly ExportType BURN = new ExportType("Record Exporter Type: Media Burning");
        private readonly System.String myName;
        private ExportType(System.String name)
        {
            myName = name;
        }

        public override System.String ToString()
        {
            return myName;
        }

        public virtual System.Object MemberwiseClone()
        {
            ObjectImpl.clone(this);
            return base.MemberwiseClone();
        }
    }

    /// <summary> Class holding basic info about queued export operation.</summary>
    private class ExportJob
    {
        private readonly ExportType jobType;
        private readonly System.String recordID;
        private readonly System.String path;
        private DbsP10exporter enclosingInstance;
        public ExportJob(DbsP10exporter enclosingInstance, ExportType jobType, System.String recordID, System.String path)
        {
            this.enclosingInstance = enclosingInstance;
            this.jobType = jobType;
            this.recordID = recordID;
            this.path = path;
        }

        public virtual ExportType getJobType()
        {
            return jobType;
        }

        public virtual System.String getRecordID()
        {
            return recordID;
        }

        public virtual System.String getPath()
        {
            return path;
        }

        public virtual System.Object MemberwiseClone()
        {
            ObjectImpl.clone(this);
            return base.MemberwiseClone();
        }

        public override System.String ToString()
        {
            return ObjectImpl.jloToString(this);
        }
    }

    //------------------------------------------------------------------------

    /// <summary> A background export service thread class.</summary>
    private partial class ExportRunnable : java.lang.Runnable
    {
        private DbsP10exporter enclosingInstance;

        public ExportRunnable(DbsP10exporter enclosingInstance)
        {
            this.enclosingInstance = enclosingInstance;
        }

        public virtual System.Object MemberwiseClone()
        {
            ObjectImpl.clone(this);
            return base.MemberwiseClone();
        }

        public override System.String ToString()
        {
            return ObjectImpl.jloToString(this);
        }
    }
	}
}
