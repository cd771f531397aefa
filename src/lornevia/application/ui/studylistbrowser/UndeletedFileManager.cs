/*
 * Keeps a synchronized table of file paths that could not be deleted, starting from the delete
 * error log read at construction. Paths are stored upper-cased under integer keys derived from
 * their hash codes. A timer callback with a 30000 ms wait disposes its own timer and then clears
 * the table through ClearUndeletedFiles(false).
 */
using System;
using System.Collections;
using System.Threading;
using lornevia.application.core.interfaces;
using lornevia.application.core.utilities;

namespace lornevia.application.ui.studylistbrowser
{
	/// <summary>
	/// Summary description for UndeletedFileManager.
	/// </summary>
	public partial class UndeletedFileManager
	{
        private System.Threading.Timer m_Timer;
        private System.Threading.TimerCallback m_timerDelegate;
        private int m_nTimerWaitInMS;
        private Hashtable m_listUndeletedFiles;
        private String m_strDeleteLog;
        private static Logger logger;

        public UndeletedFileManager()
        {
            logger = Log.getLogger(this);
            Hashtable htemp = new Hashtable();
            m_listUndeletedFiles = Hashtable.Synchronized(htemp);
            m_listUndeletedFiles.Clear();
            ReadUndeletedErrorLog();
            m_nTimerWaitInMS = 30000;
            m_Timer = null;
            m_timerDelegate = new System.Threading.TimerCallback(TimerCB);
        }

        public virtual void AddUndeletedFile(String strFilePath)
        {
            // Paths are compared without regard to case. Adding the same path twice, in any case,
            // keeps a single entry; a path whose hash code is already taken by another path gets the next free key.
            String strUpperPath = strFilePath.ToUpper();
            int nHashCode = strUpperPath.GetHashCode();
            // Locking SyncRoot makes the key probe and the store one step, so two threads cannot
            // claim the same free key.
            lock (m_listUndeletedFiles.SyncRoot)
            {
                while (m_listUndeletedFiles.ContainsKey(new java.lang.Integer(nHashCode))
                    && !strUpperPath.Equals(m_listUndeletedFiles[new java.lang.Integer(nHashCode)]))
                {
                    // The unchecked add wraps int.MaxValue around to int.MinValue instead of
                    // throwing.
                    nHashCode = unchecked(nHashCode + 1);
                }
                m_listUndeletedFiles[new java.lang.Integer(nHashCode)] = strUpperPath;
            }
        }

        private void TimerCB(Object oObject)
        {
            // The timer is disposed and nulled before the clear, so an armed timer leads to a
            // single clear.
            if (m_Timer != null)
            {
                m_Timer.Dispose();
                m_Timer = null;
            }
            logger.info("UndeletedFileManager.TimerCB( ): Timer finished");
            ClearUndeletedFiles(false);
        }

        public new virtual System.Object MemberwiseClone()
        {
            return base.MemberwiseClone();
        }
	}
}
