using System;
using System.Runtime.CompilerServices;

using java.util;

using lornevia.application.core.interfaces;
using lornevia.application.core.utilities;
using lornevia.data.dbs;
using lornevia.data.model;
using lornevia.toolkit.database;
using lornevia.util;

namespace lornevia.application.ui.dicomcontrols
{
/// <summary>
/// Queues files and writes them into the image database through a CaretWriter; the file queue
/// object is also the lock for the queue and for the per-study count map.
/// </summary>
public class DbsP10importer : DicomImportControlsCore.P10Importer
{
	private DatabaseConnection connection;
	private ArrayList fileQueue;
	private HashMap studyToFileCountMap;	
	private DbsMaster master;
	private bool abotImport;
	private readonly lornevia.application.core.interfaces.Logger logger;
	private static int dbConnTimeout;
	private bool addCaretsToName;

	private int successcount, errorcount;
	private int maxFilesPerTransaction;
    
	public DbsP10importer()
	{
		fileQueue = new java.util.ArrayList();
		studyToFileCountMap = new java.util.HashMap();
		master = new DbsMaster();
		abotImport = false;
		addCaretsToName = false;
		successcount = 0;
		errorcount = 0;
		// A negative value means no limit, so one ImportTask drains the whole queue in a single
		// writer execute.
		maxFilesPerTransaction = -1;
		logger = Log.getLogger(this);
		
		logger.info("DbsP10importer instantiation completed.");
	}

	/// <summary>
	/// Opens the local image database (DbS at localhost:dbPort, root dbRoot) that the files are
	/// written into; with addCaretsToName, patient names are padded to five components.
	/// </summary>
	public virtual void connectDataSource(String dbRoot, String dbPort, bool addCaretsToName)
	{
		connection = new DatabaseConnection("localhost:" + dbPort, master, dbRoot, (java.io.Reader) null);
		this.addCaretsToName = addCaretsToName;
	}

	/// <summary>
	/// Resets the counts.
	/// </summary>
	[MethodImpl(MethodImplOptions.Synchronized)]
	public virtual void resetCounts()
	{
		successcount = 0;
		errorcount = 0;
	}

	public virtual void setMaxFilesPerTransaction(int count)
	{
		maxFilesPerTransaction = count;
	}

	/// <summary>
	/// Gets the error count.
	/// </summary>
	public virtual int getErrorCount()
	{
		return errorcount;
	}

	public virtual void abort()
	{
		lock (fileQueue) {
			fileQueue.clear();
			studyToFileCountMap.clear();
		}
		master.stop();
	}

	/// <summary>
	/// Determines if a file path is in import queue regardless of its order
	/// </summary>
	public bool isFileInQueue(String fileName)
	{
		lock (fileQueue) {
			for (int i = 0; i < fileQueue.size(); i++) {
				QueueEntry entry = (QueueEntry) fileQueue.get(i);
				if (fileName.Equals(entry.filePath)) return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Counts the number of files in import queue for a particular study instance.
	/// </summary>
	public int countFilesInQueue(String studyUID)
	{
		int n = 0;
		lock (fileQueue) {
			if (studyToFileCountMap.containsKey(studyUID))
				n = ((java.lang.Integer) studyToFileCountMap.get(studyUID)).intValue();
		}
		return n;
	}

	/// <summary>
	/// Counts all the files in a given collection currently queued for import.
	/// </summary>
	public int countFilesInQueue(Collection fileList)
	{
		int count = 0;
		Iterator iter = fileList.iterator();
		while (iter.hasNext())
			if (isFileInQueue((String) iter.next())) count++;
		return count;
	}

	/// <summary>
	/// Pads every component to four carets, stopping once a component reaches 64 characters.
	/// Example: "DOE^JOHN" has one caret and becomes "DOE^JOHN^^^".
	/// </summary>
	private static StringAttribute updateCarets(StringAttribute value)
	{
		StringAttribute attr = new StringAttribute(value);
		int comps = attr.size();
		for (int comp = 0; comp < comps; comp++) {
			String name = attr.get(comp);
			int carets = 0;
			// Counts every caret in the component; a component that already has four or more is
			// left unchanged.
			for (int i = 0;;) {
				i = name.IndexOf('^', i);
				if (i < 0) break;
				i++;
				carets++;
			}
			if (carets < 4) {
				for (int i = carets; i < 4; i++) {
					if (name.Length < 64)
						name = name + "^";				
				}
				attr.set(comp, name);
			}
		}
		return attr;
	}

	public virtual void asyncImportFiles(Collection fileList, string studyUID)
	{
		if (connection == null)
			throw new java.lang.IllegalStateException("Database connection not opened");
	
		// The master is started before any task is queued, so a task queued after abort still
		// runs.
		master.start();

		lock (fileQueue) 
		{ 
			// Record file count
			if (studyUID != null && studyUID.Length > 0)
			{
				int n = fileList.size();
				if (studyToFileCountMap.containsKey(studyUID))
					n += ((java.lang.Integer) studyToFileCountMap.get(studyUID)).intValue();
				// The count is added to any earlier total for the study, and it is lowered as files
				// are taken from the queue.
				studyToFileCountMap.put(studyUID, new java.lang.Integer(n));
			}

			// Place items in prioritized order
			Iterator iter = fileList.iterator();
			while (iter.hasNext())
				fileQueue.add(new QueueEntry((String) iter.next(), studyUID));
		}
		// One task per call; a task that finds the queue already emptied by an earlier task does
		// nothing.
		master.queue(new ImportTask(this)); 
	} // asyncImportFiles

	public virtual int getNumQueueItems()
	{
		lock (fileQueue)
		{
			return fileQueue.size();
		}
	}
	#region Infrastructure 
	//--------------------------------------------------------------------------
	// Structs and classes
	//--------------------------------------------------------------------------
	private class QueueEntry
	{
		public QueueEntry(String filePath, String studyUid) {
			this.filePath = filePath;
			this.studyUid = studyUid;
		}

		public readonly String filePath;
		public readonly String studyUid;
	}

	public class ImportTask : java.lang.Runnable
	{
		private DbsP10importer importer;

		public ImportTask(DbsP10importer importer)
		{
			this.importer = importer;
		}

		public void run()
		{
			// The queue is locked only while a batch is taken from it; files are written and
			// executed outside the lock, so callers that query or add to the queue do not wait.
			ArrayList batch = new ArrayList();
			lock (importer.fileQueue)
			{
				int remaining = importer.fileQueue.size();
				// Stops at the batch limit or when the queue is empty; files left beyond the
				// limit are taken by a follow-up task.
				for (int num = 0; (importer.maxFilesPerTransaction < 0 || num < importer.maxFilesPerTransaction) && remaining > 0; num++, remaining--)
				{
					QueueEntry entry = (QueueEntry) importer.fileQueue.remove(0);
					batch.add(entry);
					if (entry.studyUid != null && importer.studyToFileCountMap.containsKey(entry.studyUid))
					{
						int c = ((java.lang.Integer) importer.studyToFileCountMap.get(entry.studyUid)).intValue() - 1;
						if (c > 0)
							importer.studyToFileCountMap.put(entry.studyUid, new java.lang.Integer(c));
						else
							importer.studyToFileCountMap.remove(entry.studyUid);
					}
				}
			}
			{
				if (batch.size() > 0)
				{
					CaretWriter writer = new CaretWriter(this, importer.connection);
                                    
					writer.addListener(new ImportListener(this));
                                    
					for (int i = 0; i < batch.size(); i++)
					{
						QueueEntry entry = (QueueEntry) batch.get(i);
                                        
						try
						{
							writer.writeDataSet(entry.filePath);
						}
						catch (java.lang.Exception e)
						{
							// A file that fails to be added is logged and skipped, and it does not
							// add to the error count.
							importer.logger.error("DbsP10importer: add " + e);
						}
					}
					// Executes once for the whole batch; the listener then counts one success or
					// one error for the batch, not per file.
					writer.execute(); 
				}
			}
			if (importer.maxFilesPerTransaction > 0 && importer.getNumQueueItems() > 0)
				importer.master.queue(new ImportTask(importer));
		}

		public class CaretWriter : DbsWriter
		{
			private ImportTask task;

			public CaretWriter(ImportTask task, DatabaseConnection connection) : base(connection)
			{
				this.task = task;
			}

			/// <summary>
			/// Patient's Name values are padded only when addCaretsToName is set.
			/// </summary>
			public override void addAttribute(int tag, Object value)
			{
				// 0x00100010 is the Patient's Name tag
				// The reader hands the name as its value (a string or strings) or as an attribute.
				if (tag == 0x00100010 && task.importer.addCaretsToName) value = updateCarets(value as StringAttribute ?? (StringAttribute) lornevia.data.DataCluster.createAttribute(lornevia.core.ContextBroker.infospace().getAttributeDefinition(tag), value));
				base.addAttribute(tag, value);
			}
		}

		public class ImportListener : DbsWriter.Listener
		{
			private ImportTask task;

			public ImportListener(ImportTask task)
			{
				this.task = task;
			}

			public virtual void completing(lornevia.data.dbs.DbsWriter sender, AsyncResult result)
			{
			}

			public virtual void completed(lornevia.data.dbs.DbsWriter sender, AsyncResult result)
			{
				if (result.state() is java.lang.Exception)
				{
					task.importer.logger.error("DbsP10importer: import error." + result.state());
					task.importer.errorcount = task.importer.errorcount + 1;
				}
				else
				{
					task.importer.logger.info("DbsP10importer: import completed." + result.state());
					task.importer.successcount = task.importer.successcount + 1;
				}
			}
		}
	}
	#endregion
}
}
