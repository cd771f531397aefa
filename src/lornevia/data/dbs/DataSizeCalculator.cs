/*
 * Keeps a running byte total for all files under a folder. calcSize fills the total and a
 * path-to-length map by walking the folder recursively when nothing is cached or the cache is
 * stale. Between walks, file-system events in onChanged and onRenamed adjust the total by the
 * recorded lengths. An event that arrives during a walk only marks the cache stale for the next
 * calcSize. After a tracked file is changed or deleted, an optional cleanup task is posted to the
 * Postmaster once the total passes a threshold.
 */
using System.Collections;
using com.ms.vjsharp.cor;

namespace lornevia.data.dbs
{
[JavaFlags(32)]
public partial class DataSizeCalculator
{
   private long dataSize;
   private java.io.File folder;
   /// <summary>
   /// Delay passed to master.wait after each directory entry during a walk.
   /// </summary>
   private int sleep = 0;
   [JavaFlags(0)]
   public lornevia.toolkit.Postmaster master;
   private System.IO.FileSystemWatcher watcher;
   private lornevia.util.Logger logger;
   /// <summary>
   /// Maps each counted file's absolute path to its last known length, used for the deltas on
   /// change, delete and rename.
   /// </summary>
   private java.util.Hashtable fileSet = new java.util.Hashtable();
   private bool changed = true;
   /// <summary>
   /// Set by events that arrive during a walk, so the next calcSize walks again instead of trusting
   /// the running total.
   /// </summary>
   private bool updateCache = true;
   /// <summary>
   /// Static, so a walk in any instance makes the event handlers of every instance mark their cache
   /// stale.
   /// </summary>
   private static int calculating = 0;
   private java.lang.Runnable cleanupTask = null;
   /// <summary>
   /// Total above which the cleanup task is posted; zero disables it.
   /// </summary>
   private long cleanupThreshold = 0L;

   public DataSizeCalculator(lornevia.toolkit.Postmaster master, string folderName)
            : this(master, new java.io.File(folderName))
   {
      
   }
   public DataSizeCalculator(lornevia.toolkit.Postmaster master, java.io.File folder)
   {
      logger = lornevia.util.Logger.getLogger(com.ms.vjsharp.lang.ObjectImpl.getClass(this));
      this.folder = folder;
      this.master = master;
      // Watching starts at once, so events can arrive before the first calcSize.
      startFolderWatcher();
   }

   public virtual void setCleanupTask(java.lang.Runnable cleanupTask, long cleanupThreshold)
   {
      this.cleanupTask = cleanupTask;
      this.cleanupThreshold = cleanupThreshold;
   }

   /// <summary>
   /// Walks from scratch when fileSet is empty or updateCache is set, and otherwise returns the
   /// running total. An empty folder leaves fileSet empty, so it is walked again on every call.
   /// </summary>
   public virtual long calcSize()
   {
      DataSizeCalculator _this = this;
      lock (folder)
      {
         if (changed)
         {
            System.Threading.Interlocked.Exchange(ref calculating, 1);
            if (fileSet.isEmpty() || updateCache)
            {
               logger.debug("Traversing...");
               updateCache = false;
               fileSet.clear();
               dataSize = 0L;
               _this.traverse(folder);
            }
            else
            {
               logger.debug("Size is updated.");
            }
            System.Threading.Interlocked.Exchange(ref calculating, 0);
         }
         return dataSize;
      }
   }

   private void traverse(java.io.File folder)
   {
      DataSizeCalculator _this = this;
      // java.io.File.list returns null when the path is not a readable directory, which ends this
      // branch.
      string[] list = folder.list();
      if (list == null)
      {
         return;
      }
      for (int i = 0; i < list.Length; i++)
      {
         java.io.File f = new java.io.File(folder, list[i]);
         if (f.isDirectory())
         {
            _this.traverse(f);
         }
         else
         {
            dataSize += f.length();
            lock (fileSet)
	         {
	            fileSet.put(f.getAbsolutePath(), new java.lang.Long(f.length()));
	         }
         }

         // Hands control to the Postmaster between entries, with sleep as the wait.
         master.wait(sleep, false);
      }
   }

   private void onChanged(object source, System.IO.FileSystemEventArgs e)
   {
      java.io.File f = new java.io.File(e.FullPath);
      // A file created while a traversal runs marks the cache stale, as the other changes do:
      // the traversal may count it too. Otherwise created files are added to the total.
      if (calculating == 1 && e.ChangeType == System.IO.WatcherChangeTypes.Created)
      {
         updateCache = true;
      }
      else if (((System.Enum)e.ChangeType).Equals(((System.Enum)System.IO.WatcherChangeTypes.Created)))
      {
         dataSize += f.length();

	        lock (fileSet)
	        {
	            fileSet.put(f.getAbsolutePath(), new java.lang.Long(f.length()));
	        }

         logger.debug("File " + f.getName() + " size " + java.lang.Long.toString(f.length()) + " created. New total size is " + java.lang.Long.toString(dataSize));
      }
      else if (fileSet.containsKey(f.getAbsolutePath()))
      {
         long backup = ((java.lang.Long) fileSet.get(f.getAbsolutePath())).longValue();

         if (calculating == 1)
         {
            updateCache = true;
         }
         else
         {
            if (e.ChangeType == System.IO.WatcherChangeTypes.Changed)
            {
               // Adds the size difference: a file recorded at 100 bytes that is now 150 adds 50.
               dataSize += f.length() - backup;

	            lock (fileSet)
	            {
	                fileSet.remove(f.getAbsolutePath());
	                fileSet.put(f.getAbsolutePath(), new java.lang.Long(f.length()));
	            }

               logger.debug("File " + f.getName() + " size " + java.lang.Long.toString(f.length()) + " changed. New total size: " + java.lang.Long.toString(dataSize));
            }
            else if (e.ChangeType == System.IO.WatcherChangeTypes.Deleted)
            {
               dataSize -= backup;
               logger.debug("File " + f.getName() + " size " + java.lang.Long.toString(backup) + " deleted. New total size: " + java.lang.Long.toString(dataSize));
	            lock (fileSet)
	            {
	                fileSet.remove(f.getAbsolutePath());
	            }

            }

            // The threshold is checked only after a change or delete of a tracked file, never
            // after a creation.
            if (cleanupThreshold > 0 && cleanupTask != null && dataSize > cleanupThreshold)
            {
               master.post(cleanupTask);
            }
         }
      }
   }

   /// <summary>
   /// Moves the entry to the new path with the file's current length; the running total is not
   /// adjusted.
   /// </summary>
   private void onRenamed(object source, System.IO.RenamedEventArgs e)
   {
      if (calculating == 1)
      {
	        updateCache = true;
      }
      else
      {
	        java.io.File oldFile = new java.io.File(e.OldFullPath);
	
	        if (fileSet.containsKey(oldFile.getAbsolutePath()))
	        {
	            java.io.File newFile = new java.io.File(e.FullPath);
	
	            lock (fileSet)
	            {
	                fileSet.remove(oldFile.getAbsolutePath());
	                fileSet.put(newFile.getAbsolutePath(), new java.lang.Long(newFile.length()));
	            }
	        }
      }
   }
}

}
