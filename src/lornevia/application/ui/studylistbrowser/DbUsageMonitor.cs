/*
 * Holds the latest database usage percentage and notifies registered listeners through an event
 * multicaster, with each event carrying the percentage as text. The folder size and the
 * unprocessed file path are kept as boxed objects swapped with Interlocked.Exchange, so a writer
 * replaces the whole value in one step. Constructing a monitor replaces the static undeleted-file
 * manager and deleted-file table for all instances, and binds TimerCB as the timer callback.
 * Shutdown disposes the timer, resets the stored values to their unset state, and shuts down the
 * shared manager and the file watcher.
 */
using System;
using System.Collections;
using System.IO;
using System.Management;
using lornevia.application.core.interfaces;
using lornevia.application.core.utilities;
using lornevia.util;

namespace lornevia.application.ui.studylistbrowser
{
	/// <summary>
	/// Summary description for DbUsageMonitor2.
	/// </summary>
	public partial class DbUsageMonitor
	{
        private FileSystemWatcher m_watcher;
        /// <summary>
        /// -1 means no usage value is held; the constructor and Shutdown both set it.
        /// </summary>
        private int m_iLastUsagePercent;
        private Object m_oFolderSizeInBytes;
        private Object m_oUnprocessedFilePath;
        private int m_iMaxVolSizeInMB;
        private String m_strDirectoryPath;
        private static UndeletedFileManager s_undeletedManager;
        private System.Threading.Timer m_Timer;
        private System.Threading.TimerCallback m_timerDelegate;
        private int m_nTimerWaitInMS;
        private static Hashtable s_listDeletedFiles;
        private EventMulticaster multicaster;
        private static lornevia.application.core.interfaces.Logger logger;

		public DbUsageMonitor()
		{
            m_watcher = null;
            m_iLastUsagePercent = -1;
            m_oFolderSizeInBytes = null;
            m_oUnprocessedFilePath = null;
            m_iMaxVolSizeInMB = -1;
            m_strDirectoryPath = "";
            // logger, s_undeletedManager and s_listDeletedFiles are static, so each new monitor
            // overwrites what earlier instances set.
            logger = Log.getLogger(this);
            multicaster = null;
            s_undeletedManager = new UndeletedFileManager();
            Hashtable htemp = new Hashtable();
            // Hashtable.Synchronized makes single operations on the table thread-safe.
            s_listDeletedFiles = Hashtable.Synchronized(htemp);
            s_listDeletedFiles.Clear();

            // The wait is 60000 ms, one minute.
            m_nTimerWaitInMS = 60000;
            m_Timer = null;
            m_timerDelegate = new System.Threading.TimerCallback(TimerCB);
		}

        public virtual void addListener(Listener listener)
        {
            if(listener != null)
            {
                // The multicaster is created for the first listener and dropped in removeListener
                // once empty, so raiseEvent treats null as having no listeners.
                if(multicaster == null)
                    multicaster = new EventMulticaster();
                multicaster.add(listener);
            }
        }

        public virtual void removeListener(Listener listener)
        {
            if(listener != null && multicaster != null)
            {
                multicaster.remove(listener);
                if(multicaster.isEmpty())
                    multicaster = null;
            }
        }

        public virtual int getDbUsage()
        {
            return m_iLastUsagePercent;
        }

        public virtual void setFolderSizeInBytes(double value)
        {
            Object value2 = new java.lang.Double(value);
            System.Threading.Interlocked.Exchange(ref m_oFolderSizeInBytes, value2 );
        }

        public virtual double getFolderSizeInBytes()
        {
            // The field starts null, so this throws before the first setFolderSizeInBytes call;
            // Shutdown stores 0, so reads after it return 0.
            return ((java.lang.Double) m_oFolderSizeInBytes).doubleValue();
        }

        public virtual void setUnprocessedFilePath(String value)
        {
            Object value2 = value;
            System.Threading.Interlocked.Exchange(ref m_oUnprocessedFilePath, value2);
        }

        public virtual String getUnprocessedFilePath()
        {
            return (String) m_oUnprocessedFilePath;
        }

        private void raiseEvent(DbUsageEvent e)
        {
            if(multicaster != null)
            {
                // Listeners are called one after another on the calling thread, and one that
                // throws stops the rest.
                foreach (java.util.EventListener listener in multicaster.invocations())
                {
                    Listener l = (Listener) listener;
                    l.occurred(e);
                }
            }
        }

        public virtual void Shutdown()
        {
            // The timer is disposed before the state is reset, so no further callbacks are
            // scheduled against the cleared values.
            if (m_Timer != null)
            {
                m_Timer.Dispose();
                m_Timer = null;
            }
            setFolderSizeInBytes(0);
            m_iLastUsagePercent = -1;
            m_iMaxVolSizeInMB = -1;
            m_strDirectoryPath = "";
            s_undeletedManager.Shutdown();
            UninitFileSystemWatcher();
        }

        public virtual void ClearUndeletedFiles()
        {
            s_undeletedManager.ClearUndeletedFiles(true);
        }

        public new virtual System.Object MemberwiseClone()
        {
            return base.MemberwiseClone();
        }

        public class DbUsageEvent : java.util.EventObject
        {
            private DbUsageMonitor m_monitor = null;
			public String percentUsage; //it is a string so we can do GUI like 99.9%...

            public DbUsageEvent(DbUsageMonitor monitor, String percentUsage) : base(monitor)
            {
                m_monitor = monitor;
                this.percentUsage = percentUsage;
            }

            public virtual String getPercentUsage()
            {
                return percentUsage;
            }

            public override System.Object MemberwiseClone()
            {
                return base.MemberwiseClone();
            }
        }

        public interface Listener : java.util.EventListener
        {
            void occurred(DbUsageEvent e);
        }
    }
}
