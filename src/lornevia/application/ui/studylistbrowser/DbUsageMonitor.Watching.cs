using System;
using System.IO;
using lornevia.application.core.utilities;

namespace lornevia.application.ui.studylistbrowser
{
	public partial class DbUsageMonitor
	{
		/// <summary>
		/// Sets the largest size the database may take and (re)starts watching its folder (the
		/// preference DbRoot of the IAP manager): every change of the folder recounts its size a
		/// timer period later, and listeners hear of each new usage percentage.
		/// </summary>
		public virtual void updateMaxVolSize(double sizeInMB)
		{
			m_iMaxVolSizeInMB = (int)sizeInMB;
			if (m_strDirectoryPath.Length == 0)
			{
				String root = lornevia.util.Preference.getString(java.lang.Class.FromType(typeof(lornevia.application.services.iap.IAPMgr)), "DbRoot", "data/dbase/p10dbase");
				m_strDirectoryPath = Locator.getAbsolutePath(root);
			}
			UninitFileSystemWatcher();
			if (Directory.Exists(m_strDirectoryPath))
			{
				m_watcher = new FileSystemWatcher(m_strDirectoryPath);
				m_watcher.IncludeSubdirectories = true;
				FileSystemEventHandler changed = new FileSystemEventHandler(folderChanged);
				m_watcher.Created += changed;
				m_watcher.Deleted += changed;
				m_watcher.Changed += changed;
				m_watcher.EnableRaisingEvents = true;
			}
			TimerCB(null);
		}

		private void folderChanged(Object sender, FileSystemEventArgs e)
		{
			if (e.ChangeType == WatcherChangeTypes.Deleted)
				s_listDeletedFiles[e.FullPath.ToUpper()] = e.FullPath;
			lock (this)
			{
				if (m_Timer == null)
					m_Timer = new System.Threading.Timer(m_timerDelegate, null, m_nTimerWaitInMS, System.Threading.Timeout.Infinite);
			}
		}

		/// <summary>Recounts the size of the database folder and reports a changed usage.</summary>
		private void TimerCB(Object state)
		{
			lock (this)
			{
				if (m_Timer != null)
				{
					m_Timer.Dispose();
					m_Timer = null;
				}
			}
			double bytes = 0;
			if (m_strDirectoryPath.Length > 0 && Directory.Exists(m_strDirectoryPath))
			{
				foreach (String file in Directory.GetFiles(m_strDirectoryPath, "*", SearchOption.AllDirectories))
				{
					try
					{
						bytes += new FileInfo(file).Length;
					}
					catch (IOException)
					{
						setUnprocessedFilePath(file);
					}
				}
			}
			setFolderSizeInBytes(bytes);
			if (m_iMaxVolSizeInMB <= 0)
				return;
			int percent = (int)Math.Round(bytes * 100.0 / (m_iMaxVolSizeInMB * 1024.0 * 1024.0));
			if (percent != m_iLastUsagePercent)
			{
				m_iLastUsagePercent = percent;
				logger.debug("Database usage " + percent + "% of " + m_iMaxVolSizeInMB + " MB");
				raiseEvent(new DbUsageEvent(this, System.Convert.ToString(percent)));
			}
		}

		private void UninitFileSystemWatcher()
		{
			if (m_watcher != null)
			{
				m_watcher.EnableRaisingEvents = false;
				m_watcher.Dispose();
				m_watcher = null;
			}
		}
	}
}
