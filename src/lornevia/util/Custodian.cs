using System;
using java.io;
using java.lang;
using java.util;
using Debug = System.Diagnostics.Debug;
using StringBuffer = java.lang.StringBuffer;
using Int32 = System.Int32;

namespace lornevia.util
{
	/// <summary> A Custodian deletes files and directories, including subdirectories
	/// and files. Files that cannot be deleted right away are scheduled for deletion
	/// and recorded in a log file; a cleaner running on a timer thread removes them later.
	/// </summary>
	/// <version>  2.0
	/// </version>
	/// <see cref="java.util.Timer">
	/// </see>

    public sealed partial class Custodian {
        /// <summary> Default constructor.
        /// <p>
        /// Sets interval=60000 and keeps the deletion log in the file
        /// ./lornevia.util.Custodian.log.xml.
        /// </summary>
        public Custodian() {
            interval = 60000;
            timer = new Timer(true);
            running = false;
            cleaner = new CleanerTask(this);
            running = false;
            listPath = "./lornevia.util.Custodian.log.xml";
        }
        
        /// <summary> Create a Custodian that keeps the deletion log in
        /// "logPath".
        /// <p>
        /// This constructor sets interval=60000.
        /// <p>
        /// This constructor does not schedule this service for execution.
        /// 
        /// </summary>
        /// <param name="logPath">the path to the log file.
        /// </param>
        public Custodian(System.String logPath) {
            interval = 60000;
            timer = new Timer(true);
            running = false;
            cleaner = new CleanerTask(this);
            running = false;
            listPath = logPath;
        }
        
        /// <summary> Path of the log file.</summary>
        public readonly System.String listPath;
        
        /// <summary> Modify the frequency that Custodian is run.
        /// <p>
        /// If (interval <= 0) interval = 60000. (this is a sensible default).
        /// <p>
        /// This method is synchronized to be thread safe.
        /// 
        /// </summary>
        /// <param name="interval">the period in milliseconds between executions of Custodian.
        /// </param>
        public void  setInterval(int interval) {
            lock (this) {
                this.interval = interval;
                // The check uses the argument, so zero or a negative period is replaced by the
                // 60000 ms default before any other thread can read it under the lock.
                if (interval <= 0)
                {
                    this.interval = 60000;
                }
            }
        }
        
        /// <summary> The frequency of cleanup.
        /// <p>
        /// This method is synchronized to be thread safe.
        /// 
        /// </summary>
        /// <returns> the period in milliseconds between executions of Custodian.
        /// </returns>
        public int getInterval() {
            int res;
            lock (this) {
                res = interval;
            }
            return res;
        }
        
        /// <summary> Run the cleaner one time.
        /// <p>
        /// This method is synchronized to be thread safe.
        /// 
        /// </summary>
        /// <see cref="Custodian.cleanup">
        /// </see>
        public void  runOnce() {
            Custodian agent = this;
            // Holding the instance lock serializes this with delete, start and stop.
            lock (this) {
                agent.cleanup();
            }
        }
        
        private bool running;
        
        /// <summary> Start the cleanup service.<p>
        /// This method is synchronized to be thread safe.
        /// </summary>
        /// <see cref="Custodian">
        /// </see>
        public void  start() {
            lock (this) {
                if (running)
                    return ;
                running = true;
                // The first cleanup runs 10 ms after start rather than waiting a full interval;
                // each pass then schedules the next one interval later while the service runs.
                timer.schedule(cleaner, 10);
                if (isInfo()) {
                    logger.info("cleanup service enabled");
                }
            }
        }
        
        /// <summary> Stop the cleanup service.<p>
        /// This method is synchronized to be thread safe.
        /// </summary>
        public void  stop() {
            lock (this) {
                if (!running)
                    return ;
                running = false;
                // Timer.cancel discards the timer for good, so a later start on this instance
                // would try to schedule on a cancelled timer and fail; a new Custodian is needed
                // after stop.
                timer.cancel();
                if (isInfo()) {
                    logger.info("cleanup service disabled");
                }
            }
        }
        
        private bool deleteFileDirectory(File file) {
            if (file.isDirectory()) {
                // File.list returns null when the path cannot be listed, for example a directory
                // removed between the isDirectory check and this call.
                System.String[] children = file.list();
                if (children == null) {
                    return false;
                }
                // Children are deleted depth first because a directory can only be removed once
                // empty; the first failure stops the walk, leaving the remaining children and the
                // directory itself in place.
                for (int i = 0; i < children.Length; i++) {
                    StringBuffer child = new StringBuffer(file.getPath());
                    child.append(File.separatorChar);
                    child.append(children[i]);
                    bool success = deleteFileDirectory(new File(child.ToString()));
                    if (!success) {
                        return false;
                    }
                }
                return file.delete();
            }
            else if (file.isFile()) {
                return file.delete();
            }
            else {
                // A path that is neither a file nor a directory, such as one that no longer
                // exists, counts as a failure to delete.
                return false;
            }
        }
        
        /// <summary> Delete a file or directory now.
        /// <p>
        /// If files or directories cannot be deleted, for any reason,
        /// they are scheduled so that Custodian will try again later.
        /// <p>
        /// This method is synchronized to be thread safe.
        /// 
        /// </summary>
        /// <param name="filepath">the path of the file or directory to be deleted.
        /// </param>
        /// <see cref="Custodian">
        /// </see>
        /// <see cref="Custodian.delete">
        /// </see>
        public void  delete(System.String filepath) {
            Custodian agent = this;
            File file = new File(filepath);
            lock (this) {
                // A missing path is ignored rather than scheduled, so deleting the same path twice
                // is harmless.
                if (!file.exists())
                    return ;
                // On failure the whole original path is scheduled, even when some children were
                // already removed, so the retry walks the remaining tree again.
                if (!agent.deleteFileDirectory(file)) {
                    
                    // OK the file had special permissions or it was being used.
                    // schedule the attempt to try again later
                    agent.scheduleFile(new System.String[] { filepath });
                    if (isInfo()) {
                        logger.info("file " + filepath + " scheduled for deletion");
                    }
                }
                else
                    if (isDebug()) {
                        logger.debug("file " + filepath + " deleted");
                    }
            }
        }
        /// <summary> the static logger of lornevia.util.Custodian</summary>
        private static readonly Logger logger = Logger.getLogger(java.lang.Class.FromType(typeof(Custodian)));
        private static bool isDebug() {
            // Logging is enabled only when trace equals the level exactly, so debug and info
            // messages are never on together.
            return Custodian.trace == (Logger.Level.DEBUG.intValue());
        }
        private static bool isInfo() {
            return Custodian.trace == (Logger.Level.INFO.intValue());
        }
        
        private static int trace = (logger.getLevel() == null) ? 0 : logger.getLevel().intValue();
        //<summary>The execution period.</summary>
        private int interval;
        private readonly Timer timer;
        
        /// <summary> Holds the names used in the deletion log document model.</summary>
        /// <version>  2.0
        /// </version>

        public sealed class Model {
            
            /// <summary> Stores names of Document Model's properties.</summary>
            
            public sealed class Property {
                public const System.String DELETION_LIST = "deletionList";
            }
        }
        
        private readonly TimerTask cleaner;
        
        /// <summary> The timer task that runs the cleanup of files scheduled for
        /// deletion.
        /// </summary>

        public class CleanerTask : TimerTask {
            override public void  run() {
                this.enclosingInstance.cleanup();
            }

            public CleanerTask(Custodian enclosingInstance)
            {
                this.enclosingInstance = enclosingInstance;
            }

            private Custodian enclosingInstance;
        }
    }
}
